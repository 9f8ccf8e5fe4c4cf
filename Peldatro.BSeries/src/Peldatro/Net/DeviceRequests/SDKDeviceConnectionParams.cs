using Peldatro.BSeries.SDK.Definitions;
using Peldatro.BSeries.SDK.HelpersAndExtensions;
using log4net;
using System.Text;
using System;


namespace Peldatro.Net.DeviceRequests
{
	public class SDKDeviceConnectionParams : DeviceRequestParams
	{
		#region Properties

		public string Login { get; private set; }

		public string Password { get; private set; }

		/// <summary>
		/// Посылать ли сначала учётные данные в шифрованном виде (SDKUtils.EncryptString); при отказе
		/// устройства (HHERR_SDK_ERR_VERIFYNOPASS) вход повторяется с открытыми учётными данными.
		/// </summary>
		public bool EncryptCredentials { get; private set; }

		internal virtual uint Misc => 0;

		#endregion

		#region Methods

		public override string ToString()
		{
			StringBuilder mods = new StringBuilder();
			mods.AppendFormat(", {0}={1}", nameof(Login), Login);
			mods.AppendFormat(", {0}={1}", nameof(Password), string.IsNullOrEmpty(Password) ? Password : "#" + Password.GetHashCode().ToString("X8"));
			mods.AppendFormat(", {0}={1}", nameof(EncryptCredentials), EncryptCredentials);

			string ToStringBase = base.ToString();
			return ToStringBase.Insert(ToStringBase.LastIndexOf(')'), mods.ToString());
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Параметры подключения, которое переподключается к устройству при обрыве.
		/// </summary>
		/// <param name="login">Логин.</param>
		/// <param name="password">Пароль.</param>
		/// <param name="restartMinInterval">Пауза перед переподключением (по умолчанию 2 с).</param>
		/// <param name="encryptCredentials">Ожидает ли устройство сначала шифрованные учётные данные.</param>
		public SDKDeviceConnectionParams(String login, String password, TimeSpan? restartMinInterval = null, bool encryptCredentials = true)
			: base(restartOnError: true, restartOnSuccess: true, restartMinInterval: restartMinInterval, longRunning: true)
		{
			Login = login ?? "";
			Password = password ?? "";
			EncryptCredentials = encryptCredentials;
		}

		#endregion
	}
}
