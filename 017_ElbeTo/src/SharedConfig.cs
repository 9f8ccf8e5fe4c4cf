/*
 * Holds process-wide application settings and helpers for the main window: search subnets and
 * interval, keyboard shortcuts, the journal windows, and opening a device's web page in Internet
 * Explorer. A single, lazily created instance loads its values from the application Settings when
 * it is constructed. The configuration dialog changes those values and saves them, and Dispose
 * saves them again. The error and event journal windows are each kept as one non-modal instance,
 * and their references are cleared when they close.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using log4net;
using Peldatro.ApplicationEnviroment;
using Peldatro.ErrorHandling;
using Peldatro.NetworkDeviceInfo;
using Peldatro;
using VisualComponents;
using VideoSource;
using Microsoft.ApplicationBlocks.ExceptionManagement;

using Settings = ElbeTo.Properties.Settings;

namespace ElbeTo
{
  internal class SharedConfig : IDisposable
  {

    #region  Private fields

    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private static SharedConfig instance = null;
    private static object syncObj = new object();

    private List<IPAddress> searchSubnets = null;
    private List<ShortKeyItem> shortKeys = null;
    private DevicesList devices = new DevicesList(); 
    /// <summary>
    /// This default applies only until LoadSettings overwrites it from the stored seconds value.
    /// </summary>
    private uint searchInterval = 10 * 1000; //in milliseconds
    private ErrorLogForm errLogForm = null;
    private LogViewer.LogViewer logViewer = null;
    private NotifyIcon notifyIcon = new NotifyIcon();

    private StringCollection excludeSubnets = null;
    private readonly string version;

    #endregion Private fields


    #region  Static properties

    public static SharedConfig Instance
    {
      get
      {
        // Double-checked locking: the outer check skips the lock once the instance exists, and the
        // inner check stops two threads that both saw null from each creating an instance.
        if (instance == null)
        {
          lock (syncObj)
          {
            if (instance == null)
            {
              instance = new SharedConfig();
            }
          }
        }
        return instance;
      }
    }

    #endregion Static properties



    #region  Properties

    public List<IPAddress> SearchSubnets
    {
      get
      {
        // With filtering on, returns the stored list with excluded addresses removed. With
        // filtering off, builds a fresh list of every local IPv4 address on each call and ignores
        // the exclusions.
        if ((false == this.IsSubnetFilteringDisabled) && (null != searchSubnets))
        {
          return searchSubnets;
        }
        else
        {
          List<IPAddress> localSubnets = new List<IPAddress>();
          foreach (IPAddress addr in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
          {
            if (addr.AddressFamily == AddressFamily.InterNetwork)
            {
              localSubnets.Add(addr);
            }
          }
          return localSubnets;
        }
      }
    }


    public DevicesList Devices
    {
      get
      {
        return devices;
      }
    }


    public uint SearchInterval
    {
      get
      {
        return searchInterval;
      }
    }


    public bool IsSubnetFilteringDisabled
    {
      get;
      private set;
    }

    public NotifyIcon NotifyIcon
    {
      get
      {
        return notifyIcon;
      }
      set
      {
        notifyIcon = value;
      }
    }

    #endregion Properties



    protected SharedConfig()
    {
      // The version must be read before LoadSettings, which compares it with the stored one.
      version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
      LoadSettings();
    }



    private void LoadSettings()
    {
      Settings settings = Settings.Default;

      try
      {
        // A stored version that differs from the running assembly's version triggers Upgrade,
        // which carries settings over from the previous version's user configuration. Errors from
        // it are ignored, and loading continues with the current values.
        if (version != settings.AssemblyVersion)
        {
          settings.Upgrade();
        }
      }
      catch { }

      // Stored in seconds and used in milliseconds: a stored 10 gives 10000.
      searchInterval = settings.SearchTimeOut * 1000;
      excludeSubnets = settings.ExcludeSubnets;
      // Must follow the excludeSubnets assignment, because the filter reads that field.
      LoadSearchSubnets();
      try
      {
        // If reading the stored shortcuts fails, shortKeys stays null and InitShortKeys falls back
        // to the defaults.
        shortKeys = settings.ShortKeys;
      }
      catch { }
      InitShortKeys();

      IsSubnetFilteringDisabled = settings.IsSubnetFilteringDisabled;
    }


    private void LoadSearchSubnets()
    {
      searchSubnets = new List<IPAddress>();
      foreach (IPAddress addr in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
      {
        if (addr.AddressFamily == AddressFamily.InterNetwork)
        {
          if (!(null != excludeSubnets && excludeSubnets.Contains(addr.ToString())))
          {
            searchSubnets.Add(addr);
          }
        }
      }
    }

    private void SaveSettings()
    {
      Settings settings = Settings.Default;
      // Integer division back to seconds drops any remainder: 10500 ms is saved as 10.
      settings.SearchTimeOut = searchInterval / 1000;

      // A null list leaves the stored exclusions unchanged.
      if (null != excludeSubnets)
      {
        settings.ExcludeSubnets = excludeSubnets;
      }

      // Storing the current version stops LoadSettings from calling Upgrade on the next start.
      settings.AssemblyVersion = version;
      settings.ShortKeys = shortKeys;
      settings.IsSubnetFilteringDisabled = IsSubnetFilteringDisabled;
      settings.Save();
    }

    public void ShowErrorJournal()
    {
      // Only one error journal is open at a time; a second request brings the existing window to
      // the front.
      if (null == errLogForm)
      {
        errLogForm = ErrorLog.ShowNotDialog(ErrorLog.GetProtocol(),
                                            new ErrorLogCleanUp(ErrorLog.CleanUpProtocol),
                                            new RefreshErrorLog(ErrorLog.GetProtocol));
        errLogForm.FormClosed += new FormClosedEventHandler(errLogForm_FormClosed);
      }
      else
      {
        errLogForm.Activate();
      }
    }


    private void errLogForm_FormClosed(object sender, FormClosedEventArgs e)
    {
      // Clearing the reference lets the next ShowErrorJournal call create a new window.
      errLogForm = null;
      ErrorLog.Close();
    }


    public void ShowEventJournal()
    {
      if (null == logViewer)
      {
        // Subscribed only when a new viewer is created. Any earlier subscription is removed first,
        // so a reopen after a close keeps a single subscription.
        LogViewer.MainLogViewer.KillIntervalChanged -= new LogViewer.KillIntervalChangedHandler(this.MainLogViewer_KillIntervalChanged);
        LogViewer.MainLogViewer.KillIntervalChanged += new LogViewer.KillIntervalChangedHandler(this.MainLogViewer_KillIntervalChanged);
        logViewer = LogViewer.MainLogViewer.ShowViewerNotDialog(ConstantApp.SysLogDB);
        logViewer.FormClosed += new FormClosedEventHandler(logViewer_FormClosed);
      }
      else
      {
        logViewer.Activate();
      }
    }

    private void logViewer_FormClosed(object sender, FormClosedEventArgs e)
    {
      // Cleared so the next ShowEventJournal call opens a new viewer instead of activating a
      // closed one.
      logViewer = null;
    }

    void MainLogViewer_KillIntervalChanged(int newInterval)
    {
      // When the viewer changes the retention interval, the log cleaner is told to read it again.
      LogCleaner.LogCleaner.instance.RefreshKillInterval();
    }

    public void OpenWithIE(DeviceNode deviceNode, bool newTab = false)
    {
      try
      {
        Exception exception = null;
        IEnumerable<DeviceInfo> infoList = deviceNode.GetDeviceInfo(false, true);
        // Prefers Ethernet. Only the first Ethernet entry is tried, and if it fails, each
        // non-Ethernet entry is tried in order until one opens.
        if (infoList.Count() > 0)
        {
          IEnumerable<DeviceInfo> ethInfoClause =
                from i in infoList
                where i.MainNetworkInterfaceType == ConnectionType.Ethernet
                select i;
          if (ethInfoClause.Count() > 0)
          {
            try
            {
              OpenWithIE(ethInfoClause.First(), newTab);
              return;
            }
            catch (ThreadAbortException)
            {
              return;
            }
            catch (Exception exc)
            {
              exception = exc;
            }
          }

          // Leaves out all Ethernet entries, so the other Ethernet entries are not retried after
          // the first one fails.
          IEnumerable<DeviceInfo> remainingInfoForConnecting = 
            (from i in deviceNode.GetDeviceInfo(false, true) where !ethInfoClause.Contains(i) select i);

          foreach (DeviceInfo info in remainingInfoForConnecting)
          {
            try
            {
              // Cleared before each attempt, so a later success discards an earlier failure and
              // only the last failure is published.
              exception = null;
              OpenWithIE(info, newTab);
              break;
            }
            catch (ThreadAbortException)
            {
              break;
            }
            catch (Exception exc)
            {
              exception = exc;
            }
          }
          // Still set when every attempt failed, including when the Ethernet attempt failed and no
          // other entries exist.
          if (null != exception)
          {
            ExceptionManager.Publish(exception);
          }
        }
      }
      catch (ThreadAbortException){}
      catch (Exception exc)
      {
        ExceptionManager.Publish(exc);
      }
    }

    private void OpenWithIE(DeviceInfo deviceInfo, bool newTab)
    {
      string url = "";
      try
      {
        if (null != deviceInfo)
        {
          Microsoft.Win32.RegistryKey RegKey = Microsoft.Win32.Registry.LocalMachine;
          // The App Paths entry gives the browser folder; semicolons are stripped before the file
          // name is appended. Without that key, the Program Files location is assumed.
          RegKey = RegKey.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\IEXPLORE.EXE");
          string strIEPath = "";
          if (RegKey != null)
          {
            using (RegKey)
            {
              strIEPath = ((string)(RegKey.GetValue("Path"))).Replace(";", "") + "\\iexplore.exe";
            }
          }
          else
          {
            strIEPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\Internet Explorer\\iexplore.exe";
          }
          url = "http://" + deviceInfo.IPAddress;
          if (deviceInfo.WebPort > 0 && 80 != deviceInfo.WebPort)
          {
            url += ":" + deviceInfo.WebPort;
          }

          // Adds a static ARP entry for the device's MAC when the table does not already map this
          // address to it.
          if (false == ToolsClass.CompareMacWithARP(deviceInfo.IPAddress, deviceInfo.MacAddress, log))
          {
            Win32NetApi.Add2ARPTable(deviceInfo.IPAddress, deviceInfo.MacAddress, log);
          }
            
          // newTab is used only by the fallback taken when the executable is not found.
          if (System.IO.File.Exists(strIEPath))
          {
            System.Diagnostics.Process.Start("IExplore.exe", url);
          }
          else
          {
            InternetExplorer.OpenURL(url, newTab);
          }
        }
      }
      catch (Exception exc)
      {
        // Any failure is rethrown with the URL attached. The URL is empty if the failure happened
        // before it was built.
        throw new OpenWithIEException(url, exc);
      }
    }



    public DialogResult ShowAppConfig(Form parentForm)
    {
      DialogResult result = DialogResult.Cancel;
      using (ApplicationConfigForm config = new ApplicationConfigForm())
      {
        config.ExcludeSubnets = excludeSubnets;
        config.ShortKeys = shortKeys;
        config.IsSubnetFilteringDisabled = IsSubnetFilteringDisabled;
        config.UserInretfaceCulture = ApplicationEnviroment.AppCulture;
        config.Owner = parentForm;
        config.StartPosition = FormStartPosition.CenterParent;
        // Changes apply only when the dialog returns OK; Cancel leaves every setting as it was.
        if (DialogResult.OK == (result = config.ShowDialog()))
        {
          if ((null != config.UserInretfaceCulture) && (!config.UserInretfaceCulture.Equals(ApplicationEnviroment.AppCulture)))
          {
            VideoSource.AppEvents.OnLanguageChanged(null);

            // Switches the resource culture briefly to fetch the language-change text in the new
            // language, then restores it, so the message box shows the notice in both languages.
            Messages.Culture = config.UserInretfaceCulture;
            string newLangMessage = Messages.Msg_LanguageChange;
            Messages.Culture = ApplicationEnviroment.AppCulture;

            MessageBox.Show(Messages.Msg_LanguageChange + "\n\n" + newLangMessage,
                            Messages.InterfaceLanguageChanging, MessageBoxButtons.OK, MessageBoxIcon.Information);

            // The application culture is switched only after the notice is shown.
            ApplicationEnviroment.AppCulture = config.UserInretfaceCulture;
          }

          excludeSubnets = config.ExcludeSubnets;
          // Recomputed because the exclusions just changed. The settings are saved right away
          // instead of only at Dispose.
          LoadSearchSubnets();
          shortKeys = new List<ShortKeyItem>(config.ShortKeys);
          IsSubnetFilteringDisabled = config.IsSubnetFilteringDisabled;
          SaveSettings();
        }
        // Owner is cleared before the using block disposes the form.
        config.Owner = null;
      }
      return result;
    }


    private void InitShortKeys()
    {
      List<ShortKeyItem> defaultShortKeys = new List<ShortKeyItem>();

      // The defaults have no key assigned. They set the order of the shortcut list and its current
      // localized text.
      defaultShortKeys.Add(
        new ShortKeyItem("tsmiExit", 
                         Messages.Exit,
                         Keys.None, 
                         string.Format(Messages.WorkingInOne, Messages.MainWindow)));

      defaultShortKeys.Add(
        new ShortKeyItem("tsmiOpenIE", 
                         Messages.OpenIE, 
                         Keys.None, 
                         string.Format(Messages.WorkingInOne, Messages.MainWindow)));

      defaultShortKeys.Add(
        new ShortKeyItem("tsmiAppConfiguration", 
                         Messages.Parameters, 
                         Keys.None, 
                         string.Format(Messages.WorkingInOne, Messages.MainWindow)));

      defaultShortKeys.Add(
        new ShortKeyItem("tsmiEventsJournal", 
                         Messages.EventLog, 
                         Keys.None, 
                         string.Format(Messages.WorkingInOne, Messages.MainWindow)));

      defaultShortKeys.Add(
        new ShortKeyItem("tsmiErrorsJournal", 
                         Messages.ErrorLog, 
                         Keys.None, 
                         string.Format(Messages.WorkingInOne, Messages.MainWindow)));


      if (null == shortKeys)
      {
        shortKeys = new List<ShortKeyItem>(defaultShortKeys);
      }
      else
      {
        // Merges stored shortcuts into the defaults by Name. A stored item keeps its keys but
        // takes the default's current Text and Note, a missing item is added from the defaults,
        // and stored items with no matching default are dropped. For example, a stored tsmiExit
        // bound to Alt+X stays bound to Alt+X.
        List<ShortKeyItem> oldShortKeys = new List<ShortKeyItem>(shortKeys);
        shortKeys = new List<ShortKeyItem>();
        foreach (ShortKeyItem shKey in defaultShortKeys)
        {
          if (oldShortKeys.Contains(shKey))
          {
            shortKeys.Add(oldShortKeys[oldShortKeys.IndexOf(shKey)]);
            // Index of the item just added, whose texts are refreshed next.
            int name = shortKeys.Count - 1;
            shortKeys[name].Text = shKey.Text;
            shortKeys[name].Note = shKey.Note;
          }
          else
          {
            shortKeys.Add(shKey);
          }
        }
      }
    }

    public ShortKeyItem GetShortKeyByName(string name)
    {
      // Case-sensitive exact match on Name, returning null when no item matches or the list is
      // null.
      if (null != shortKeys)
      {
        foreach(ShortKeyItem item in shortKeys)
        {
          if (item.Name == name)
          {
            return item;
          }
        }
      }
      return null;
    }




    #region Члены IDisposable

    public void Dispose()
    {
      // Writes all current values back to the application settings and saves them.
      SaveSettings();
    }

    #endregion
  }
}
