using System;
using System.Collections.Generic;
using Peldatro.Net;
using Microsoft.Win32;
using System.Windows.Forms;
using VideoSource;
using System.Xml.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Camera.Helpers
{
  public sealed class CameraHelper
  {
    public const string UnknownModel = "unknown";

    /// <summary>
    /// определение необходимости смены пароля по умолчанию для камер форм-фактора домофон
    /// </summary>
    /// <param name="camera"></param>
    /// <returns></returns>
    public static bool IsNeedToChangeDefaultPasswordForIntercom(IAMCamera camera)
    {
      return (camera.IsIntercom && !CheckRestrictiveCloudEnabled(camera, out CloudType cloudType) && camera.conString.password == camera.GetDefaultConnectOptions().DefaultConString.password);
    }

    /// <summary>
    /// Определение того, включён ли какой либо вариант облачного сервиса
    /// </summary>
    /// <param name="camera"></param>
    /// <param name="cloudType"></param>
    /// <returns></returns>
    public static bool CheckRestrictiveCloudEnabled(IAMCamera camera, out CloudType cloudType)
    {
      cloudType = CloudType.None;
      if (camera.GetUserSecurityLevel() == UserSecurityLevelType.Administrator
        && camera.Capabilities.CloudSettingsManagerSupported)
      {
        var cloudSettings = camera.CloudSettingsManager.GetCloudSettings();
        cloudType = cloudSettings.CloudServiceType;
        return cloudSettings.ConnectEnabled &&
            cloudSettings.CloudServiceType.In(CloudType.ZenroRel, CloudType.KtoTam);
      }
      else if (camera.IsZenrorelEnabled)
      {
        cloudType = CloudType.ZenroRel;
        return true;
      }
      return false;
    }

    public static CloudType GetCloudType(IAMCamera camera)
    {
      if (camera.GetUserSecurityLevel() == UserSecurityLevelType.Administrator
        && camera.Capabilities.CloudSettingsManagerSupported)
      {
        var cloudSettings = camera.CloudSettingsManager.GetCloudSettings();
        if (cloudSettings.ConnectEnabled)
          return cloudSettings.CloudServiceType;
      }
      else if (camera.IsZenrorelEnabled)
      {
        return CloudType.ZenroRel;
      }
      return CloudType.None;
    }

    /// <summary>
    /// Смена пароля для подключения к камере.
    /// </summary>
    /// <param name="cam">Камера</param>
    /// <param name="password">Новый пароль</param>
    /// <returns></returns>
    public static bool ChangePasswordForIntercom(IAMCamera cam, string password)
    {
      try
      {
        //  Выбираем ТОЛЬКО те конфигурации которые совпадают с именем юзера, под которым мы в данный момент подключились к девайсу
        List<VideoSource.UserOptions> userOptions = cam.GetUserConfig();
        VideoSource.UserOptions currentUser = userOptions.Find(item => item.Username == cam.conString.login);
        if (currentUser != null)
        {
          currentUser.Password = password;
          cam.SetUserConfig(userOptions);
        }
        else
          return false;
      }
      catch (Exception ex)
      {
        ExceptionManager.Publish(ex);
        MessageBox.Show(ErrorMessages.CameraHelper_ChangePasswordForCamera_ErrorSetUserConfig);
        return false;
      }
      return true;
    }
  }
}
