/*
 * Lists and edits the device's user accounts through pwdgrp_cgi. Reading the list also detects the
 * reply's layout and whether names and passwords travel Base64-encoded, and stores both in fields
 * that the request builders read; SetUserOptions therefore reads the device list before building
 * any request. It sorts both lists by username, compares them position by position to build
 * update, add and remove sets, and sends them in that order. If the device answers 400 Bad Request
 * to Base64-encoded values, the whole batch is retried once with plain URL escaping.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Peldatro.BSeries.Support;
using Peldatro.WebSourceView;
using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;
using VideoSource;

namespace Peldatro.BSeries.API
{
  internal class PwdgrpCgiRequest : UrlAuthCgiRequest
  {
    internal enum DataFormat
    {
      Unknown,
      UsernamePasswordLevel,
      UsernameCapabilities
    }
    
    internal enum UserPassEncoding
    {
      Unknown,
      None,
      Base64
    }


    #region Constructor

    /// <summary>
    /// Set by ParseGetResponse. It decides which parser reads the user lines and whether add
    /// requests carry a level.
    /// </summary>
    private DataFormat _dataFormat;
    /// <summary>
    /// Starts as Unknown and is set to Base64 during parsing. SetUserOptions may lower it to None
    /// after a Bad Request, and every request builder reads it.
    /// </summary>
    private UserPassEncoding _userPassEncoding;

    public PwdgrpCgiRequest(
      ConString conString, INetworkTimeoutAggregator networkTimeouts, HttpAuthenticationProtocol? authProtocol = null) :
      base(conString, networkTimeouts, authProtocol)
    {
    }

    #endregion


    # region Interface methods UsersManagment.cs

    public List<UserOptions> GetUserOptions()
    {
      List<UserOptions> users = null;
      string request = "";

      try
      {
        request = "/cgi-bin/pwdgrp_cgi?action=get";
        request = AppendAuthIfNeeded(request);

        CameraResponse resp = HttpSource.GetCameraResponse(request, conString, networkTimeouts, 0);
        ThrowExceptionIfErrorRespose(conString, request, resp.BodyLinesStr, resp.ResponseCode);

        users = ParseGetResponse(resp.BodyLines);
      }
      catch (System.Threading.ThreadAbortException)
      {
        // ignored
      }
      catch (System.Exception ex)
      {
        throw new CameraParamsReceptionException(conString, nameof(GetUserOptions), HandleCommonException(ex, request));
      }

      // Sorting by username gives the stable order that SetUserOptions relies on for its
      // positional comparison.
      return users.OrderBy(o => o.Username).ToList();
    }


    public void SetUserOptions(List<UserOptions> options)
    {
      try
      {
        // Sorted the same way as GetUserOptions, so that index i in both lists refers to
        // comparable users.
        options = options.OrderBy(o => o.Username).ToList();

        var requestBegin = "/cgi-bin/pwdgrp_cgi?";

        // This call also refreshes the format and encoding fields that the Create*Request builders
        // read.
        List<UserOptions> deviceOpts = GetUserOptions();

        List<UserOptions> updateUsers = GetUsersToUpdate(deviceOpts, options);

        List<UserOptions> addUsers = GetUsersToAddRemove(deviceOpts, options, out var removeUsers);

        // Two passes allow one retry after switching from Base64 to plain encoding. Success sets
        // the counter to 0, and a failure once plain encoding is in use is rethrown, so the loop
        // runs at most twice. A retry resends the whole batch, including updates the device
        // already accepted.
        int iterations = 2; // UserPassEncodingBase64 scenario exists for causiton - iterations must be equal or more than 2


        // ?action=update&username=aaa&password=bbb
        // ?action=add&username=aaa1&password=bbb1&level=3
        // ?action=remove&username=aaa

        do
        {
          try
          {
            foreach (var user in updateUsers)
            {
              string request = AppendAuthIfNeeded(CreateUpdateRequest(user, requestBegin));
              CameraResponse resp = HttpSource.GetCameraResponse(request, conString, networkTimeouts, 0);
              ThrowExceptionIfErrorAddRemoveUpdateRespose(conString, request, resp.BodyLinesStr, resp.ResponseCode);

              // Keeps the connection's password in step when the logged-in user's own password
              // changes, so later requests still authenticate.
              if (conString.login == user.Username)
                conString.password = user.Password;
            }

            // Adds and removes are paired by index. With adds [d, e] and removes [b], pass 0 adds
            // d and then removes b, and pass 1 only adds e.
            for (int userIndex = 0; userIndex < System.Math.Max(addUsers.Count, removeUsers.Count); userIndex++)
            {
              string request;
              CameraResponse resp;
              if (userIndex < addUsers.Count)
              {
                request = AppendAuthIfNeeded(CreateAddRequest(addUsers[userIndex], requestBegin));
                resp = HttpSource.GetCameraResponse(request, conString, networkTimeouts, 0);
                ThrowExceptionIfErrorAddRemoveUpdateRespose(conString, request, resp.BodyLinesStr, resp.ResponseCode);
              }

              if (userIndex >= removeUsers.Count)
                continue;

              // Before the account the connection is logged in with is deleted, the connection
              // switches to the account just added at the same index. This lets the remove request
              // and all later requests still authenticate.
              if (userIndex < addUsers.Count && conString.login == removeUsers[userIndex].Username)
              {
                conString.login = addUsers[userIndex].Username;
                conString.password = addUsers[userIndex].Password;
              }

              request = AppendAuthIfNeeded(CreateRemoveRequest(removeUsers[userIndex], requestBegin));
              resp = HttpSource.GetCameraResponse(request, conString, networkTimeouts, 0);
              ThrowExceptionIfErrorAddRemoveUpdateRespose(conString, request, resp.BodyLinesStr, resp.ResponseCode);
            }
            iterations = 0;
          }
          catch (System.Exception ex)
          {
            // Only a Bad Request while Base64 is in use triggers the fallback. Any other error, or
            // any error once the encoding is no longer Base64, propagates.
            if (_userPassEncoding == UserPassEncoding.Base64)
            {
              if (ex.CheckInnerException(item =>
              {
                WebException webEx = item as WebException;
                if (webEx != null && ((webEx.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.BadRequest) )
                {
                  return true;
                }

                return false;
              }))
              {
                _userPassEncoding = UserPassEncoding.None;
                iterations--;
              }
              else
                throw;
            }
            else
              throw;
          }
        }
        while (iterations > 0);

      }
      catch (System.Threading.ThreadAbortException)
      {
        // ignored
      }
      catch (System.Exception ex)
      {
        throw new CameraParamsSetException(conString, nameof(UserOptions), ex);
      }
    }


    /// <summary>
    /// Add, update and remove replies must also contain "ok" in any case. Otherwise the flattened
    /// body becomes a CameraErrorResponseException.
    /// </summary>
    private void ThrowExceptionIfErrorAddRemoveUpdateRespose(
      ConString conString, string request, string response, HttpStatusCode statusCode)
    {
      ThrowExceptionIfErrorRespose(conString, request, response, statusCode);

      if (!response.ToLower().Contains("ok"))
        throw new CameraErrorResponseException(conString, request, response.Replace('\r', ' ').Replace('\n', ' '), statusCode);
    }


    private List<UserOptions> ParseGetResponse(Hashtable bodyLines)
    {
      // The header line names the layout and is removed so that the parsers see only user entries.
      // If neither header appears, the layout from an earlier call is reused, and a first call
      // with no header throws.
      var keyName = "Username:password:level";
      if (bodyLines.ContainsKey(keyName))
      {
        _dataFormat = DataFormat.UsernamePasswordLevel;

        bodyLines.Remove(keyName);
      }

      keyName = "username:capabilities";
      if (bodyLines.ContainsKey(keyName))
      {
        _dataFormat = DataFormat.UsernameCapabilities;

        bodyLines.Remove(keyName);
      }

      switch (_dataFormat)
      {
        case DataFormat.UsernamePasswordLevel:
          return ParseUsernamePasswordLevel(bodyLines);

        case DataFormat.UsernameCapabilities:
          return ParseUsernameCapabilities(bodyLines);

        default:
          throw new EnumValueIsUnexpectedException<DataFormat>(_dataFormat);
      }
    }


    private List<UserOptions> ParseUsernamePasswordLevel(Hashtable bodyLines)
    {
      List<UserOptions> list = new List<UserOptions>();
      foreach (string key in bodyLines.Keys)
      {
        UserOptions opts = new UserOptions();

        // A null value means the whole "name:password:level" line is held in the key, so "a:b:3"
        // gives user a, password b and level 3. Otherwise the value holds a Base64 name and
        // password with a plain level, and one such entry marks the device as using Base64.
        if (bodyLines[key] == null)
        {
          string[] items = key.Split(':');
          opts.Username = items[0];
          opts.Password = items[1];
          opts.Level = System.Convert.ToInt32(items[2]);
        }
        else
        {
          string[] items = bodyLines[key].ToString().Split(':');
          opts.Username = Encoding.Default.GetString(System.Convert.FromBase64String(items[0]));
          opts.Password = Encoding.Default.GetString(System.Convert.FromBase64String(items[1]));
          opts.Level = System.Convert.ToInt32(items[2]);

          _userPassEncoding = UserPassEncoding.Base64;
        }

        list.Add(opts);
      }

      return list;
    }


    private List<UserOptions> ParseUsernameCapabilities(Hashtable bodyLines)
    {
      List<UserOptions> list = new List<UserOptions>();
      foreach (string key in bodyLines.Keys)
      {
        UserOptions opts = new UserOptions();

        if (bodyLines[key] == null)
        {
          string[] items = key.Split(':');
          // This layout returns no passwords, so they are left empty. Keys that split into
          // anything other than two parts are skipped.
          if (items.Length != 2)
            continue;

          opts.Username = items[0];
          opts.Password = "";
          // The Count here no longer includes the header line, so a lone remaining entry gets
          // level 2 even when it is the login. For example, entries admin and guest with login
          // admin give levels 1 and 2.
          opts.Level = bodyLines.Count != 1 && opts.Username == conString.login ? 1 : 2; // admin level for username in connStr ; else staff level
        }

        list.Add(opts);
      }

      // This layout has no password data to inspect, so it defaults to Base64 unless an encoding
      // was already chosen, such as None after a Bad Request.
      if (_userPassEncoding == UserPassEncoding.Unknown)
        _userPassEncoding = UserPassEncoding.Base64;

      return list;
    }


    private string CreateAddRequest(UserOptions opts, string requestBegin)
    {
      string request = requestBegin + "action=add";

      string username = opts.Username, password = opts.Password;

      if (_userPassEncoding == UserPassEncoding.Base64)
      {
        username = ToBase64EscapedString(username);
        password = ToBase64EscapedString(password);
      }
      else
      {
        username = System.Uri.EscapeDataString(username);
        password = System.Uri.EscapeDataString(password);
      }

      request += "&username=" + username;
      request += "&password=" + password;

      // The level parameter is sent only in the layout that reports levels.
      if (_dataFormat == DataFormat.UsernamePasswordLevel)
        request += $"&level={opts.Level}";

      return request;
    }


    private string CreateUpdateRequest(UserOptions opts, string requestBegin)
    {
      string request = requestBegin + "action=update";

      string username = opts.Username, password = opts.Password;

      if (_userPassEncoding == UserPassEncoding.Base64)
      {
        username = ToBase64EscapedString(username);
        password = ToBase64EscapedString(password);
      }
      else
      {
        username = System.Uri.EscapeDataString(username);
        password = System.Uri.EscapeDataString(password);
      }

      request += "&username=" + username;
      request += "&password=" + password;

      return request;
    }


    private string CreateRemoveRequest(UserOptions opts, string requestBegin)
    {
      string request = requestBegin + "action=remove";

      string username = opts.Username;

      if (_userPassEncoding == UserPassEncoding.Base64)
      {
        username = ToBase64EscapedString(username);
      }

      // Only the username identifies the account to delete.
      request += "&username=" + username;

      return request;
    }

    // for compatibility with old devices
    private List<UserOptions> GetUsersToUpdate(List<UserOptions> deviceOpts, List<UserOptions> requestedOpts)
    {
      List<UserOptions> list = new List<UserOptions>();

      // The comparison is positional. A user is updated only when the same name sits at the same
      // index in both sorted lists with a different password, and the requested entry carrying the
      // new password is sent.
      for (int i = 0; i < System.Math.Min(deviceOpts.Count, requestedOpts.Count); i++)
      {
        if (deviceOpts[i].Password != requestedOpts[i].Password && deviceOpts[i].Username == requestedOpts[i].Username)
          list.Add(requestedOpts[i]);
      }

      return list;
    }


    // for compatibility with old devices
    private List<UserOptions> GetUsersToAddRemove(List<UserOptions> deviceOpts, List<UserOptions> requestedOpts, out List<UserOptions> usersToRemove)
    {
      List<UserOptions> list = new List<UserOptions>();
      usersToRemove = new List<UserOptions>();

      // Device [a, b, c] and requested [a, d] give adds [d] and removes [b, c]: index 1 differs by
      // name and index 2 exists only on the device. A changed name at an index produces both an
      // add and a remove.
      for (int i = 0; i < System.Math.Max(deviceOpts.Count, requestedOpts.Count); i++)
      {
        if (i >= deviceOpts.Count)
          list.Add(requestedOpts[i]);
        else if (i >= requestedOpts.Count)
          usersToRemove.Add(deviceOpts[i]);
        else if (deviceOpts[i].Username != requestedOpts[i].Username)
        {
          list.Add(requestedOpts[i]);
          usersToRemove.Add(deviceOpts[i]);
        }
      }

      return list;
    }


    #endregion
  }
}
