/*
 * Holds application-wide settings and shared objects behind one lazily created instance: the
 * device list, the search interval, the local IPv4 addresses to search from, the hotkey list and
 * the tray icon. Construction loads the user settings, and Dispose writes them back. The settings
 * dialog changes them and saves at once. It also opens at most one error journal window and one
 * event journal window. It opens a device's web page in a browser, trying its Ethernet interface
 * first and then the others.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Reflection;
using System.Threading;

using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using LogViewer;
using LogCleaner;

using Peldatro.Browser;
using Peldatro.Browser.Windows;
using Peldatro.ErrorHandling;
using Peldatro.NetworkDeviceInfo;
using AppEvents = VideoSource.AppEvents;

namespace ElbeTo
{
  //=====================================
  internal class SharedConfig : IDisposable
  {
    #region Объявление переменных

    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Created on the first read of Instance and kept for the life of the process.
    /// </summary>
    private static SharedConfig instance = null;
    private static object syncObj = new object();

    private List<IPAddress> searchSubnets;
    private DevicesList devices = new DevicesList();

    /// <summary>
    /// Held in milliseconds. LoadSettings replaces this default with the stored value, which is
    /// kept in seconds.
    /// </summary>
    private uint searchInterval = 10000;

    private List<ShortKeyItem> shortKeys;

    private NotifyIcon notifyIcon = new NotifyIcon();

    /// <summary>Окно журнала ошибок</summary>
    private ErrorLogForm errLogForm;
    /// <summary>Окно журнала событий</summary>
    private LogViewer.LogViewer logViewer;

    /// <summary>
    /// Text forms of local addresses that the search must skip while filtering is on.
    /// </summary>
    private StringCollection excludeSubnets;

    /// <summary>
    /// The executing assembly's version, compared with the stored one to decide whether the
    /// settings need upgrading.
    /// </summary>
    private readonly String version;

    #endregion

    #region Конструкторы и деструкторы

    protected SharedConfig()
    {
      version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
      
      LoadSettings();
    }

    public void Dispose()
    {
      SaveSettings();
    }

    #endregion

    #region Свойства

    public static SharedConfig Instance
    {
      get
      {
        // The outer check skips the lock once the instance exists. The inner check stops two
        // threads that both saw null from creating two instances.
        if (instance == null)
        {
          lock (syncObj)
          {
            if (instance == null)
              instance = new SharedConfig();
          }
        }

        return instance;
      }
    }

    public List<IPAddress> SearchSubnets
    {
      get
      {
        // With filtering disabled, or with no stored list, every local IPv4 address is returned,
        // resolved again from the host name on each call. Otherwise the stored list without the
        // excluded addresses is returned.
        if (IsSubnetFilteringDisabled || searchSubnets == null)
        {
          List<IPAddress> adapters = new List<IPAddress>();

          IPHostEntry hostEntry = Dns.GetHostEntry(Dns.GetHostName());

          foreach (IPAddress ipAdr in hostEntry.AddressList)
          {
            if (ipAdr.AddressFamily == AddressFamily.InterNetwork)
              adapters.Add(ipAdr);
          }

          return adapters;
        }

        return searchSubnets;
      }
    }

    public DevicesList Devices
    {
      get { return devices; }
    }

    public uint SearchInterval
    {
      get { return searchInterval; }
    }

    public NotifyIcon NotifyIcon
    {
      get { return notifyIcon; }
      set { notifyIcon = value; }
    }

    public bool IsSubnetFilteringDisabled { get; private set; }

    #endregion

    //-----------------

    #region Вспомогательные методы

    #region Работа с файлом настроек

    private void LoadSettings()
    {
      Properties.Settings sett = Properties.Settings.Default;

      try
      {
        // Upgrade brings in values saved under a different assembly version. Any failure is
        // ignored and loading continues.
        if (version != sett.AssemblyVersion)
          sett.Upgrade();
      }
      catch { }

      // Converts stored seconds to milliseconds: a stored 10 gives 10000.
      searchInterval = sett.SearchTimeOut * 1000;
      excludeSubnets = sett.ExcludeSubnets;

      // Must come after ExcludeSubnets is read, because it filters with that list.
      LoadSearchSubnets();

      try
      {
        // If reading the stored hotkeys fails, shortKeys stays null and InitShortKeys builds the
        // defaults.
        shortKeys = sett.ShortKeys;
      }
      catch { }
      InitShortKeys();

      IsSubnetFilteringDisabled = sett.IsSubnetFilteringDisabled;
    }

    private void LoadSearchSubnets()
    {
      // Rebuilt from scratch on each call, so a changed exclusion list takes effect.
      searchSubnets = new List<IPAddress>();

      IPHostEntry hostEntry = Dns.GetHostEntry(Dns.GetHostName());

      foreach (IPAddress ipAdr in hostEntry.AddressList)
      {
        if (ipAdr.AddressFamily == AddressFamily.InterNetwork &&
            (excludeSubnets == null || !excludeSubnets.Contains(ipAdr.ToString())))
          searchSubnets.Add(ipAdr);
      }
    }

    private void SaveSettings()
    {
      Properties.Settings sett = Properties.Settings.Default;

      // Converts back to seconds: 10000 ms is saved as 10.
      sett.SearchTimeOut = searchInterval / 1000;

      // A null exclusion list leaves the stored value as it was.
      if (excludeSubnets != null)
        sett.ExcludeSubnets = excludeSubnets;

      sett.AssemblyVersion = version;

      sett.ShortKeys = shortKeys;

      sett.IsSubnetFilteringDisabled = IsSubnetFilteringDisabled;
        
      sett.Language = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture.Name;

      sett.Save();
    }

    #endregion

    #region Работа с журналами

    /// <summary>Окно журнала ошибок</summary>
    public void ShowErrorJournal()
    {
      // Only one error journal window is kept; calling again brings the open one to the front.
      if (errLogForm == null)
      {
        errLogForm = ErrorLog.ShowNotDialog(ErrorLog.GetProtocol(), 
                                            new ErrorLogCleanUp(ErrorLog.CleanUpProtocol),
                                            new RefreshErrorLog(ErrorLog.GetProtocol));
        errLogForm.FormClosed += new FormClosedEventHandler(errLogForm_FormClosed);
      }
      else
        errLogForm.Activate();
    }

    private void errLogForm_FormClosed(object sender, FormClosedEventArgs e)
    {
      // Clearing the field lets the next ShowErrorJournal open a fresh window.
      errLogForm = null;
      ErrorLog.Close();
    }

    /// <summary>Окно журнала событий</summary>
    public void ShowEventJournal()
    {
      if (logViewer == null)
      {
        // Removing the handler before adding it keeps it registered at most once, however often
        // the viewer is reopened.
        MainLogViewer.KillIntervalChanged -= new KillIntervalChangedHandler(MainLogViewer_KillIntervalChanged);
        MainLogViewer.KillIntervalChanged += new KillIntervalChangedHandler(MainLogViewer_KillIntervalChanged);
        logViewer = MainLogViewer.ShowViewerNotDialog(ConstantApp.SysLogDB);
        logViewer.FormClosed += new FormClosedEventHandler(logViewer_FormClosed);
      }
      else
        logViewer.Activate();
    }


    private void logViewer_FormClosed(object sender, FormClosedEventArgs e)
    {
      logViewer = null;
    }

    private void MainLogViewer_KillIntervalChanged(Int32 newInterval)
    {
      // A retention interval changed in the event viewer is passed on to the log cleaner.
      LogCleaner.LogCleaner.instance.RefreshKillInterval();
    }

    #endregion

    #region Открытие страницы устройства в браузере

    /// <summary>
    /// Tries only the first Ethernet interface. If there is none or it fails, the remaining
    /// interfaces are tried in order until one opens. Only the last error is published, and only
    /// when no attempt succeeded.
    /// </summary>
    public void OpenDeviceWeb(DeviceNode deviceNode, BrowserWrapper browser = null)
    {
      try
      {
        Exception error = null;
        var ifaceCollection = deviceNode.GetDeviceInfo(false, true);

        if (ifaceCollection.Count() > 0)
        {
          // Сначала попытаемся подключиться через интерфейс к локальной сети, т.к. он более надёжный
          var localIfaces = ifaceCollection.Where(i => i.MainNetworkInterfaceType == ConnectionType.Ethernet);

          if (localIfaces.Count() > 0)
          {
            try
            {
              OpenDeviceWeb(localIfaces.First(), browser);
              return;
            }
            catch (ThreadAbortException) { return; }
            catch (Exception exc)
            {
              error = exc;
            }
          }

          // Подключение через интерфейс локальной сети не получилось, попробуем подключитья через все интерфейсы
          foreach (DeviceInfo info in deviceNode.GetDeviceInfo(false, true))
          {
            if (!localIfaces.Contains(info))
            {
              try
              {
                // Cleared before each attempt, so a later success hides earlier failures.
                error = null;
                OpenDeviceWeb(info, browser);

                break;
              }
              catch (ThreadAbortException) { break; }
              catch (Exception exc)
              {
                error = exc;
              }
            }
          }

          if (error != null)
            ExceptionManager.Publish(error);
        }
      }
      catch (ThreadAbortException) { }
      catch (Exception exc)
      {
        ExceptionManager.Publish(exc);
      }
    }

    private void OpenDeviceWeb(DeviceInfo deviceInfo, BrowserWrapper browser = null)
    {
      try
      {
        if (deviceInfo != null)
        {
          String url = "http://" + deviceInfo.IPAddress;
          if (deviceInfo.WebPort > 0 && deviceInfo.WebPort != 80)
            url += String.Format(":{0}", deviceInfo.WebPort);

          // Проверяем не перезаписываем ли мы MAC-адрес ARP таблицы для запрашиваемого IP-адреса
          if (!VideoSource.ToolsClass.CompareMacWithARP(deviceInfo.IPAddress, deviceInfo.MacAddress, log))
            Peldatro.Win32NetApi.Add2ARPTable(deviceInfo.IPAddress, deviceInfo.MacAddress, log);

          if (browser != null)
          {
            // Only an Internet Explorer wrapper takes the UseCom setting; other browsers just
            // receive the URL.
            InternetExplorerWrapper iePopup = browser as InternetExplorerWrapper;
            if (iePopup != null)
              iePopup.UseCom = Properties.Settings.Default.UseComToOpenIE;

            browser.OpenUrl(url);

          }
          else
            BrowserWrapper.OpenUrlInDefaultBrowser(url);
        }
      }
      catch (Exception exc)
      {
        throw new OpenDeviceWebException(exc);
      }
    }



    #endregion

    #region Настройки пользователя

    public DialogResult ShowAppConfig(Form parentForm)
    {
      // Stays Cancel unless the dialog closes with OK, and in that case no setting changes.
      DialogResult ret = DialogResult.Cancel;

      using (ApplicationConfigForm appConfForm = new ApplicationConfigForm())
      {
        appConfForm.ExcludeSubnets = excludeSubnets;
        appConfForm.ShortKeys = shortKeys;
        appConfForm.IsSubnetFilteringDisabled = IsSubnetFilteringDisabled;
        appConfForm.UserInretfaceCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
        appConfForm.UseComToOpenIE = Properties.Settings.Default.UseComToOpenIE;

        appConfForm.Owner = parentForm;
        appConfForm.StartPosition = FormStartPosition.CenterParent;
        if ((ret = appConfForm.ShowDialog()) == DialogResult.OK)
        {
          if (appConfForm.UserInretfaceCulture != null && !appConfForm.UserInretfaceCulture.Equals(Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture))
          {
            AppEvents.OnLanguageChanged(null);
            
            // The language-change notice is read once in the new culture and once, after restoring
            // the culture, in the current one. Both texts are shown together.
            Messages.Culture = appConfForm.UserInretfaceCulture;
            String msg = Messages.Msg_LanguageChange;

            Messages.Culture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;

            MessageBox.Show(Messages.Msg_LanguageChange + "\n\n" + msg, Messages.InterfaceLanguageChanging,
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            // The new culture is applied only after the message box is closed.
            Peldatro.ApplicationEnviroment.ApplicationEnviroment.SetAppCulture(appConfForm.UserInretfaceCulture, false);
          }

          Properties.Settings.Default.UseComToOpenIE = appConfForm.UseComToOpenIE;

          excludeSubnets = appConfForm.ExcludeSubnets;
          // Recomputes the search addresses at once from the new exclusion list.
          LoadSearchSubnets();
          
          // Copies the list container but not its items.
          shortKeys = new List<ShortKeyItem>(appConfForm.ShortKeys);

          IsSubnetFilteringDisabled = appConfForm.IsSubnetFilteringDisabled;

          // Saves immediately instead of waiting for Dispose.
          SaveSettings();
        }

        appConfForm.Owner = null;
      }

      return ret;
    }

    #endregion

    #region Операции с горячими клавишами

    private void InitShortKeys()
    {
      // The defaults decide which hotkeys exist and in what order; each starts with no key
      // assigned.
      List<ShortKeyItem> defItems = new List<ShortKeyItem>();

      defItems.Add(new ShortKeyItem("tsmiExit", Messages.Exit, Keys.None, String.Format(Messages.WorkingInOne, Messages.MainWindow)));
      defItems.Add(new ShortKeyItem("tsmiOpenIE", Messages.OpenIE, Keys.None, String.Format(Messages.WorkingInOne, Messages.MainWindow)));
      defItems.Add(new ShortKeyItem("tsmiAppConfiguration", Messages.Parameters, Keys.None, String.Format(Messages.WorkingInOne, Messages.MainWindow)));
      defItems.Add(new ShortKeyItem("tsmiEventsJournal", Messages.EventLog, Keys.None, String.Format(Messages.WorkingInOne, Messages.MainWindow)));
      defItems.Add(new ShortKeyItem("tsmiErrorsJournal", Messages.ErrorLog, Keys.None, String.Format(Messages.WorkingInOne, Messages.MainWindow)));

      // With no stored keys, the defaults are used as they are.
      if (shortKeys == null)
        shortKeys = new List<ShortKeyItem>(defItems);
      else
      {
        List<ShortKeyItem> prevKeys = new List<ShortKeyItem>(shortKeys);
        shortKeys = new List<ShortKeyItem>();

        foreach (ShortKeyItem currItem in defItems)
        {
          // Contains and IndexOf use ShortKeyItem.Equals, which compares Name only. A stored item
          // therefore matches its default by name and keeps its stored key, while Text and Note
          // are refreshed from the current language resources. Stored items whose names are not
          // among the defaults are dropped. For example, a stored tsmiExit bound to Alt+X stays
          // bound to Alt+X and takes the current Exit text.
          if (prevKeys.Contains(currItem))
          {
            shortKeys.Add(prevKeys[prevKeys.IndexOf(currItem)]);

            Int32 currIndex = shortKeys.Count - 1;
            shortKeys[currIndex].Text = currItem.Text;
            shortKeys[currIndex].Note = currItem.Note;
          }
          else
            shortKeys.Add(currItem);
        }
      }
    }

    /// <summary>
    /// Returns the first item whose name matches exactly, or null when none matches or the list is
    /// null.
    /// </summary>
    public ShortKeyItem GetShortKeyByName(String name)
    {
      if (shortKeys != null)
      {
        foreach (ShortKeyItem item in shortKeys)
        {
          if (item.Name == name)
            return item;
        }
      }

      return null;
    } 

    #endregion

    #endregion
  }
}
