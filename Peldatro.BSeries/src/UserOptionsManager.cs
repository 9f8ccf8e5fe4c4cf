/*
 * Manages camera user accounts in two ways, through CGI requests or direct SDK calls, behind a
 * shared base. The base works out the connected account's security level from whichever user list
 * the subclass returns. The SDK variant reads fixed user slots, and on writing it compares the new
 * list with the stored one and sends only changed or removed slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldatro.BSeries.API;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.BSeries.Support;
using Peldatro.Camera;
using VideoSource;

namespace Peldatro.BSeries
{
	public abstract class UserOptionsManagerBSeries : BaseSettingsManager, IUserOptionsManager
	{
		public abstract List<UserOptions> GetUserOptions();
		public abstract void SetUserOptions(List<UserOptions> opt);


		protected UserOptionsManagerBSeries(BSeriesBaseCamera camera) : base(camera)
		{
		}


		public UserSecurityLevelType GetUserSecurityLevel()
		{
			List<UserOptions> optionsList = new List<UserOptions>();

			try
			{
				optionsList = GetUserOptions();
			}
			catch (Exception ex)
			{
				// Only a forbidden response maps to Viewer; any other failure is wrapped and
				// rethrown.
				if (ex.CheckInnerException(item => item is CameraForbiddenResponseException))
				{
					// If forbidden occured then we have the lowest security level
					return UserSecurityLevelType.Viewer;
				}

				throw new GetUserSecurityLevelException(camera.conString, ex);
			}

			try
			{
				// Single throws InvalidOperationException when no entry has the login, or when
				// more than one does, and that gives Unknown; Level 1 means Administrator, and
				// every other level means Viewer.
				UserOptions thisUser = optionsList.Single(uo => uo.Username == camera.conString.login);
				return thisUser.Level == 1 ? UserSecurityLevelType.Administrator : UserSecurityLevelType.Viewer;
			}
			catch (InvalidOperationException)
			{
				return UserSecurityLevelType.Unknown;
			}
		}
	}


	public class UserOptionsManagerCgi : UserOptionsManagerBSeries
	{
		/// <summary>
		/// Null unless given, and passed to every PwdgrpCgiRequest.
		/// </summary>
		private HttpAuthenticationProtocol? authProtocol;


		public UserOptionsManagerCgi(BSeriesBaseCamera camera, HttpAuthenticationProtocol? authProtocol = null) : base(camera)
		{
			this.authProtocol = authProtocol;
		}


		public override List<UserOptions> GetUserOptions()
		{
			PwdgrpCgiRequest request = new PwdgrpCgiRequest(camera.conString, camera.NetworkTimeouts, authProtocol);
			return request.GetUserOptions();
		}


		public override void SetUserOptions(List<UserOptions> opt)
		{
			PwdgrpCgiRequest request = new PwdgrpCgiRequest(camera.conString, camera.NetworkTimeouts, authProtocol);
			request.SetUserOptions(opt);
		}
	}


	#region UserOptionsManagerSDK

	public class UserOptionsManagerSdk : UserOptionsManagerBSeries
	{
		public UserOptionsManagerSdk(BSeriesBaseCamera camera) : base(camera)
		{
		}


		public override List<UserOptions> GetUserOptions()
		{
			List<UserOptions> result = new List<UserOptions>();
			try
			{
				// Reads slots 0 to 2. The device level is inverted, so a stored 3 gives Level 1.
				for (uint i = 0; i < 3; i++)
				{
					USER_CONFIG ucfg;
					DirectSDK.GetServerConfig(camera.conString, HHCMD_NET.HHCMD_GET_USER_CONFIG, i, out ucfg);

					UserOptions user = new UserOptions()
					{
						Level = 4 - ucfg.Level,
						Username = ToolsClass.ByteToStr(ucfg.Name).Split('\x00')[0],
						Password = ToolsClass.ByteToStr(ucfg.Password).Split('\x00')[0],
					};
					result.Add(user);
				}
			}
			catch (System.Threading.ThreadAbortException)
			{
				// do nothing if its an abort
			}
			catch (Exception ex)
			{
				// Failures are wrapped with the "UserOptions" label.
				throw new CameraParamsReceptionException(camera.conString, "UserOptions", ex);
			}

			return result;
		}


		public override void SetUserOptions(List<UserOptions> newOptions)
		{
			try
			{
				// The stored list locates the slot of the connected account by login and password;
				// without a match, the InvalidOperationException is wrapped by the catch below.
				List<UserOptions> storedOptions = GetUserOptions();

				int sameUserIndex = -1;
				for (int i = 0; i < storedOptions.Count; i++)
				{
					if (storedOptions[i].Username == camera.conString.login && storedOptions[i].Password == camera.conString.password)
					{
						sameUserIndex = i;
						break;
					}
				}

				if (sameUserIndex < 0)
				{
					throw new InvalidOperationException();
				}

				// Covers every index in either list, capped at 5. For example, 3 stored and 4 new
				// gives i = 0 to 3.
				for (int i = 0; (i < newOptions.Count || i < storedOptions.Count) && i < 5; i++)
				{
					UserOptions user = storedOptions.Count > i ? storedOptions[i] : null;
					UserOptions new_ = newOptions.Count > i ? newOptions[i] : null;

					//  Отличается - перезаписываем
					if (new_ != null && !new_.Equals(user))
					{
						// A slot is written only when the new entry differs from the stored one.
						// The level is inverted back (Level 1 becomes 3), and the name and
						// password become 17-byte fields.
						USER_CONFIG ucfg = new USER_CONFIG()
						{
							Level = 4 - new_.Level,
							Name = ToolsClass.StrToByte(new_.Username, 17),
							Password = ToolsClass.StrToByte(new_.Password, 17),
						};

						DirectSDK.SetServerConfig(camera.conString, HHCMD_NET.HHCMD_SET_USER_CONFIG, ucfg, (uint)i);

						// If the connected account's own slot changes, the connection string takes
						// the new credentials so that later writes in this loop use them.
						if (i == sameUserIndex)
						{
							camera.conString.login = newOptions[i].Username;
							camera.conString.password = newOptions[i].Password;
						}
					}
					else if (user != null && new_ == null)
					{
						// Удаляем
						USER_CONFIG ucfg = new USER_CONFIG()
						{
							Level = 4 - i,
							Name = new byte[17],
							Password = new byte[17],
						};

						// A stored slot missing from the new list is cleared with zero-filled name
						// and password, and its level is set to 4 - i (slot 2 gets 2).
						DirectSDK.SetServerConfig(camera.conString, HHCMD_NET.HHCMD_SET_USER_CONFIG, ucfg, (uint)i);
					}
				}
			}
			catch (System.Threading.ThreadAbortException)
			{
				// do nothing if its an abort
			}
			catch (Exception ex)
			{
				throw new CameraParamsSetException(camera.conString, "UserOptions", ex);
			}
		}
	}

	#endregion
}
