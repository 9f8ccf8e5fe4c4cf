/*
 * Builds and runs the right-click menu of one monitor view: which items are visible or enabled,
 * and what each click does. Each time the menu is shown, SetDisplayedItems rebuilds it from the
 * monitor's full-screen state, the view's connection status, the user's role and rights, the
 * connections not already on screen, and the camera groups. Connect and Disconnect change the
 * connection and save the camera row through CamConnectionPool. Picking a camera is passed to
 * subscribers through the SetCamera event. Picking a group switches the current group in
 * ViewManager. A disconnect-state flag pushed by the pool replaces the group submenu with a
 * disabled notice while a disconnect is running.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Peldatro.CamManager;
using Peldatro.ApplicationEnviroment;
using VideoSource;
using System.Drawing;
using System.Runtime.CompilerServices;
using Peldatro.Security;

namespace Peldatro.ViewManager
{
    /// <summary>
    /// класс контекстного меню монитора с колбечными функциями
    /// </summary>
   public class MonitorContextMenu:ContextMenuStrip
   {
      /// <summary>
      /// монитор к которому мы привязаны
      /// </summary>
      public Monitor Monitor {get;private set;}
      /// <summary>
      /// список доступных в данный момент подключений
      /// </summary>
      public List<CamConnection> Connections { get; private set; }
      /// <summary>
      /// список всех камер, находящихся на данный момент в визуальном режиме на мониторах. нужен для проверки и запрета использования одной и той же камеры ддля выбора в качестве новой на одном из мониторов
      /// </summary>
      public ViewList CurrentViews { get; private set; }
      /// <summary>
      /// представление, которое содержит данное контекстное меню. который содержит текущее подключение
      /// </summary>
      public IAMView ParentView { get; private set; }

      /// <summary>
      /// True only when there is both a parent view and a connection on it; every camera-specific
      /// item and the Open with IE click depend on this.
      /// </summary>
      public bool IsTargetExist
      {
          get
          {
              return ((ParentView != null)&&(ParentView.Connection != null));
          }
      }


      /// <summary>
      /// делегат для мониторов по задаче выбора камер при щелчке правой кнопкой мыши в контекстном меню
      /// </summary>
      /// <param name="connection">подключение, вызвавшее  событие</param>
      public delegate void SetCameraHandler(CamConnection connection, IAMView view);
      /// <summary>
      /// событие висит на в мониторе
      /// </summary>
      public event SetCameraHandler SetCamera
      {

          // Add first removes the handler and then adds it, so subscribing the same handler twice
          // still leaves one subscription; Synchronized makes add and remove lock on this
          // instance.
          [MethodImplAttribute(MethodImplOptions.Synchronized)]
          add { this.setCamera -= value; this.setCamera += value; }
          [MethodImplAttribute(MethodImplOptions.Synchronized)]
          remove { this.setCamera -= value; }
      }

      /// <summary>
      /// Creates the items, applies their localized text and layout from the resource file, and
      /// adds them in display order; only openWithIE gets its Click handler here, the others get
      /// theirs in SubscribeToEvents.
      /// </summary>
      private void InitializeComponent() 
      {
          this.menuFullScreenOn = new System.Windows.Forms.ToolStripMenuItem();
          this.menuFullScreenModeOff = new System.Windows.Forms.ToolStripMenuItem();
          this.menuConnect = new System.Windows.Forms.ToolStripMenuItem();
          this.menuDisconnect = new System.Windows.Forms.ToolStripMenuItem();
          this.menuSetcamera = new System.Windows.Forms.ToolStripMenuItem();
          this.menuCapturePicture = new System.Windows.Forms.ToolStripMenuItem();
          this.toolStripCameraName = new System.Windows.Forms.ToolStripLabel();
          this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
          this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
          this.menuSetGroup = new System.Windows.Forms.ToolStripMenuItem();
          this.openWithIE = new System.Windows.Forms.ToolStripMenuItem();

          System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MonitorContextMenu));
          this.SuspendLayout();

          // 
          // menuFullScreenOn
          // 
          this.menuFullScreenOn.Name = "menuFullScreenOn";
          resources.ApplyResources(this.menuFullScreenOn, "menuFullScreenOn");
          // 
          // menuFullScreenModeOff
          // 
          this.menuFullScreenModeOff.Name = "menuFullScreenModeOff";
          resources.ApplyResources(this.menuFullScreenModeOff, "menuFullScreenModeOff");
          // 
          // menuConnect
          // 
          this.menuConnect.Name = "menuConnect";
          resources.ApplyResources(this.menuConnect, "menuConnect");
          // 
          // menuDisconnect
          // 
          this.menuDisconnect.Name = "menuDisconnect";
          resources.ApplyResources(this.menuDisconnect, "menuDisconnect");
          // 
          // menuSetcamera
          // 
          this.menuSetcamera.Name = "menuSetcamera";
          resources.ApplyResources(this.menuSetcamera, "menuSetcamera");
          // 
          // menuCapturePicture
          // 
          this.menuCapturePicture.Name = "menuCapturePicture";
          resources.ApplyResources(this.menuCapturePicture, "menuCapturePicture");
          // 
          // toolStripCameraName
          // 
          resources.ApplyResources(this.toolStripCameraName, "toolStripCameraName");
          this.toolStripCameraName.ForeColor = System.Drawing.SystemColors.ControlText;
          this.toolStripCameraName.Name = "toolStripCameraName";
          // 
          // toolStripSeparator1
          // 
          this.toolStripSeparator1.Name = "toolStripSeparator1";
          resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
          // 
          // toolStripSeparator2
          // 
          this.toolStripSeparator2.Name = "toolStripSeparator2";
          resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
          // 
          // menuSetGroup
          // 
          this.menuSetGroup.Name = "menuSetGroup";
          resources.ApplyResources(this.menuSetGroup, "menuSetGroup");
            //
            // openWithIE
            //
            this.openWithIE.Name = "openWithIE";
            resources.ApplyResources(this.openWithIE, "openWithIE");
            this.openWithIE.Click += OpenWithIE_Click;
          // 
          // MonitorContextMenu
          //
          this.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripCameraName, toolStripSeparator1, menuConnect, menuDisconnect,menuCapturePicture,openWithIE,menuSetcamera, toolStripSeparator2, menuSetGroup, menuFullScreenOn, menuFullScreenModeOff });
          resources.ApplyResources(this, "$this");
          this.ResumeLayout(false);

      }

      /// <summary>
      /// конструктор класса
      /// </summary>
      public MonitorContextMenu(Monitor m, List<CamConnection> avaliableConnections, ViewList curList, IAMView parent)
         : base()
      {
          // The properties are assigned before InitializeComponent, so they are in place before
          // the menu is first shown.
          this.Monitor = m;
          this.Connections = avaliableConnections;
          this.CurrentViews = curList;
          this.ParentView = parent;
          this.InitializeComponent();
          // Turned off so the label's tooltip is the full camera name assigned in
          // SetDisplayedItems, not the shortened label text.
          this.toolStripCameraName.AutoToolTip = false;
          // Read after InitializeComponent because the group item's text comes from resources;
          // MakeGroupsMenu restores it after a disconnect notice has replaced it.
          this.groupsItemText = this.menuSetGroup.Text;
          // Handlers are attached only after InitializeComponent has created the items.
          this.SubscribeToEvents();
      }
      /// <summary>
      /// скрываем или показываем нужные пункты меню в зависимости от полноэкранного режима
      /// </summary>
      protected override void SetDisplayedItems()
      {
          // Hides every ToolStripMenuItem first; the label and separators are not menu items, so
          // they keep whatever visibility they had before.
          MenuItemsVisibleSet(false);
          if (this.Monitor != null)
          {
              // Only one of the two full-screen items is shown, the one that would change the
              // current mode.
              this.menuFullScreenOn.Visible = (!this.Monitor.FullScreenMode);
              this.menuFullScreenModeOff.Visible = this.Monitor.FullScreenMode;
          }
          if (IsTargetExist)
          {
              this.toolStripCameraName.Visible = true;
              this.toolStripSeparator1.Visible = true;
              this.openWithIE.Visible = true;
              // применяем аутентификаци
              // проверяем уровень доступа пользователя
              if (SecuritySettings.CurrentRole == UserRole.Operator)
              {
                  // проверяем есть ли права на использование функции
                  openWithIE.Enabled = SecuritySettings.GetRight(UserFunctions.AccessToOtherProducts);

                  // разреваем отключать/подключать камеры
                  this.menuDisconnect.Enabled = SecuritySettings.GetRight(UserFunctions.DisconnectCameras);
                  // Operators need the DisconnectCameras right for Connect as well as for Disconnect.
                  this.menuConnect.Enabled = SecuritySettings.GetRight(UserFunctions.DisconnectCameras);
              }
              else
              {
                  // Any role other than Operator gets Open with IE, Connect and Disconnect enabled
                  // without a rights check.
                  openWithIE.Enabled = true;
                  this.menuDisconnect.Enabled = true;
                  this.menuConnect.Enabled = true;
              }
              // Any active or failing state shows Disconnect. Undefined and Disconnected show
              // Connect. Any other status leaves both hidden from the reset.
              if ((ParentView.Connection.Status == ConStatus.Connected)
                  || (ParentView.Connection.Status == ConStatus.Connecting)
                  || (ParentView.Connection.Status == ConStatus.ConnectionError)
                  || (ParentView.Connection.Status == ConStatus.Reconnect)
                  || (ParentView.Connection.Status == ConStatus.VideoLost))
              {
                  this.menuConnect.Visible = false;
                  this.menuDisconnect.Visible = true;
              }
              if ((ParentView.Connection.Status == ConStatus.Undefined)
                  || (ParentView.Connection.Status == ConStatus.Disconnected))
              {
                  this.menuConnect.Visible = true;
                  this.menuDisconnect.Visible = false;
              }

          }
          // A view with no connection hides the camera-name label and its separator, since there
          // is no camera to name.
          if ((ParentView != null)&&(ParentView.Connection == null))
          {
              this.toolStripCameraName.Visible = false;
              this.toolStripSeparator1.Visible = false;
          }
          this.menuSetcamera.Visible = false;
          if ((this.Connections != null) && (this.Connections.Count > 0))
          {
                
                // Only connections not already shown on some monitor are offered. If every one is
                // on screen, the submenu stays hidden.
                List<CamConnection> uncheckedList = CheckConnectionList(this.Connections,this.CurrentViews);
                if ((uncheckedList != null) && (uncheckedList.Count > 0))
                {
                    this.menuSetcamera.Visible=true;
                    MakeAvaliableCameraMenu(this.menuSetcamera, uncheckedList);
                }
          }
          // Stays hidden unless a disconnect is running or MakeGroupsMenu finds more than one
          // group that has cameras.
          this.menuSetGroup.Visible = false;
          // Runs even when there is no connection, because the group choice does not depend on the
          // view's camera.
          MakeGroupsMenu(this.menuSetGroup);

          // Capturing a frame needs a player on the view; a connection alone is not enough.
          this.menuCapturePicture.Visible = ((ParentView != null) && (ParentView.Player!=null));
          string nameString = "";
          if ((ParentView != null) && (ParentView.Connection != null) && (ParentView.Connection.Camera != null))
          {
              nameString = CameraTitle();
          }
          else
          {
              // Placeholder text shown when the view has no camera.
              nameString = "<>";
          }
          this.toolStripCameraName.ToolTipText = nameString;
          this.toolStripCameraName.Text = GetShortName(nameString);
          // Called last so the base ToolStrip works from the visibility set above.
          base.SetDisplayedItems();
      }

        private string CameraTitle()
        { 
            // The camera title followed by its connection host in parentheses; the full string
            // becomes the tooltip.
            return (ParentView.Connection.Camera.CameraTitle + " (" + ParentView.Connection.Camera.conString.Host + ")");
        }


        /// <summary>
        /// Cuts one character at a time and appends "...", until the text measured in the label's
        /// font is at most 170 pixels wide. A name that already fits comes back unchanged.
        /// </summary>
        private string GetShortName(string name)
        {
            string result = name;
            try
            {
                string prefix = result;
                // If the prefix runs out, Substring throws; the catch then returns the last result
                // built, which ends in "...".
                while (TextRenderer.MeasureText(result, this.toolStripCameraName.Font).Width > 170)
                {
                    prefix = prefix.Substring(0, prefix.Length - 1);
                    result = prefix + "...";
                }
            }
            catch (Exception) { }
            return result;
        }
      /// <summary>
      /// подписывается на события
      /// </summary>
      private void SubscribeToEvents() 
      {
          this.menuFullScreenOn.Click +=new EventHandler(menuFullScreenOn_Click);
          this.menuFullScreenModeOff.Click +=new EventHandler(menuFullScreenModeOff_Click);
          this.menuConnect.Click += new EventHandler(menuConnect_Click);
          this.menuDisconnect.Click +=new EventHandler(menuDisconnect_Click);
          this.menuSetcamera.DropDownItemClicked+=new ToolStripItemClickedEventHandler(menuSetcamera_DropDownItemClicked);
          this.menuCapturePicture.Click += new EventHandler(menuCapturePicture_Click);
          // The pool reports when a disconnect starts and when it ends; the flag it sets is read
          // in MakeGroupsMenu.
          CamConnectionPool.instance.DisconnectStateChanged += new Action<bool>(instance_DisconnectStateChanged);
      }

      void instance_DisconnectStateChanged(bool obj)
      {
          isDisconnectStarted = obj;
      }

      
      
      /// <summary>
      /// метод, который убирает из списка подключений такие, которые уже отображаются на монитрах
      /// </summary>
      /// <param name="connectionList">исходный полный список подключений</param>
      /// <param name="checkedList">список используемых на мониторах вместе с подключениями</param>
      /// <returns>список подключений, которые не используются и могут быть использованы</returns>
      private List<CamConnection> CheckConnectionList(List<CamConnection> connectionList, ViewList checkedList)
      {
          // If either list is null, the result is an empty list, so the Set camera submenu is then
          // hidden.
          if ((connectionList != null)&&(checkedList != null))
          {
              List<CamConnection> result = new List<CamConnection>();
              // Keeps source order. For example, with connections A, B, C and a view showing B,
              // the result is A, C. Views are matched with ==.
              for (int i = 0; i < connectionList.Count; i++) 
              {
                  bool isUsed = false;
                  foreach (IAMView view in checkedList.Views)
                  {
                      if (view.Connection == connectionList[i])
                      {
                          isUsed = true;
                          break;
                      }
                  
                  }
                  if (!isUsed)
                  {
                      result.Add(connectionList[i]);
                  }
              }
              return result;
          }
          return new List<CamConnection>();
      }
      /// <summary>
      /// заполняет пункт контекстного меню списоком доступных подключений
      /// </summary>
      /// <param name="parent">пункт меню в который надо добавить пункты с подключениями</param>
      /// <param name="avaliableConnections">список подключений</param>
      private void MakeAvaliableCameraMenu(ToolStripMenuItem parent, List<CamConnection> avaliableConnections)
      {
          if ((parent != null)&&(avaliableConnections!=null)&&(avaliableConnections.Count>0))
          {
              // Cleared first because the menu is rebuilt each time it is shown; otherwise entries
              // would pile up.
              parent.DropDownItems.Clear();
              foreach(CamConnection cc in avaliableConnections)
              {
                  ToolStripMenuItem item = new ToolStripMenuItem(cc.Camera.ChannelName+"("+cc.Camera.conString.Host+")");
                  // The connection is stored in Tag so the dropdown click handler can read it back
                  // without a lookup.
                  item.Tag = cc;
                  parent.DropDownItems.Add(item);
              }
          }
      }


      private void MakeGroupsMenu(ToolStripMenuItem parent)
      {
          // While a disconnect runs, the item shows the pool's message, is disabled with no
          // submenu, and is forced visible.
          if (isDisconnectStarted)
          {
              menuSetGroup.Text = Messages.DisconnectInProgress;
              menuSetGroup.Enabled = false;
              menuSetGroup.Visible = true;
              menuSetGroup.DropDownItems.Clear();
              return;
          }
          // Undoes any earlier disconnect notice before the submenu is rebuilt.
          this.menuSetGroup.Enabled = true;
          this.menuSetGroup.Text = this.groupsItemText;
          if (parent != null)
          {
              parent.DropDownItems.Clear();
              string curgrName = ViewManager.instance.GetCurrentGroupName();

              DataRow[] groupList = ViewManager.instance.GetTableRows("Groups", "");
              int enabledNum = 0;
              List<string> groupNames = new List<string>();
              foreach (DataRow groupRow in groupList)
              {
                  string groupName = groupRow["GroupName"].ToString();
                  // A group is listed only if at least one CameraGroup row has its GroupID. The
                  // filter text has the form "GroupID = 5".
                  if (ViewManager.instance.FindTableRow("CameraGroup","GroupID = "+Convert.ToString(groupRow["GroupID"])))
                  {
                      enabledNum++;
                      groupNames.Add(groupName);
                  }
              }
              // Sorted with ViewManager's own group-name comparer, not by plain string order.
              groupNames.Sort(ViewManager.CompareGroupsNames);
              foreach (string groupName in groupNames)
              {
                      ToolStripMenuItem item = new ToolStripMenuItem(groupName);
                      // The current group is marked by comparing names, so it is checked only when
                      // its name matches exactly.
                      if (curgrName == groupName) item.Checked = true;
                      item.Click += new EventHandler(item_Click);
                      parent.DropDownItems.Add(item);
              }
              // Shown only when more than one group has cameras. With a single such group the
              // submenu is still filled but stays hidden.
              if (enabledNum > 1) this.menuSetGroup.Visible = true;
          }
      }

      private void item_Click(object sender, EventArgs e)
      {
          ToolStripMenuItem itSend = sender as ToolStripMenuItem;
          if (itSend == null)
              return;
          // Clicking the group that is already current does nothing, so the monitors are not
          // rebuilt without need.
          if (ViewManager.instance.GetCurrentGroupName() != itSend.Text)
          {
              ViewManager.instance.SetCurrentGroup(itSend.Text);
              
              // монитор меняет проекцию
              ViewManager.instance.SetCameraMonitorSettings(true, false);
          }
      }

      /// <summary>
      /// Changes only ToolStripMenuItem entries; labels and separators are skipped.
      /// </summary>
      private void MenuItemsVisibleSet(bool visible)
      {
          foreach (ToolStripItem item in this.Items)
              if (item is ToolStripMenuItem)
                  item.Visible = visible;
      }


      #region колбчные функции для каждого из пунктов меню

      private void menuFullScreenModeOff_Click(object sender, EventArgs e)
      {
          // Both full-screen handlers call the same toggle, FullScreenModeSet. The mode check
          // makes sure each one only toggles in its own direction.
          if (this.Monitor != null)
              if (this.Monitor.FullScreenMode) 
                  this.Monitor.FullScreenModeSet();
      }

      private void menuFullScreenOn_Click(object sender, EventArgs e)
      {
          if (this.Monitor != null)
              if (!this.Monitor.FullScreenMode) 
                  this.Monitor.FullScreenModeSet();
      }

      private void menuDisconnect_Click(object sender, EventArgs e)
      {
          if ((ParentView != null)&&(ParentView.Connection!=null)) 
          {
              // The flag is set before disconnecting and then written to the camera's row, so the
              // user's choice is stored with SettingsPath.
              ParentView.Connection.Camera.UserDisconnectedFlag = true;
              
                ParentView.Connection.Disconnect();
                CamConnectionPool.instance.UpdateCameraRowFromConnection(ParentView.Connection.Camera, ViewManager.instance.SettingsPath);
          }
      }
      private void menuConnect_Click(object sender, EventArgs e)
      {
          if ((ParentView != null) && (ParentView.Connection != null))
          {
              // Clears the flag and saves it before connecting, with the connection's default
              // timeout.
              ParentView.Connection.Camera.UserDisconnectedFlag = false;
              CamConnectionPool.instance.UpdateCameraRowFromConnection(ParentView.Connection.Camera, ViewManager.instance.SettingsPath);
                  ParentView.Connection.ConnectWithVideoStream(ParentView.Connection.DefaultConnectionTimeOut);
          }
      }

      private void menuSetcamera_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
      {
          // The Tag was set in MakeAvaliableCameraMenu, so every dropdown item carries a
          // CamConnection. The choice goes to SetCamera subscribers together with this view.
          this.OnSetCamera((CamConnection)e.ClickedItem.Tag, this.ParentView);
      }
      private void menuCapturePicture_Click(object sender, EventArgs e)
      {
          if ((ParentView == null) ||(ParentView.Player==null))
              return;
          try
          {
              // Takes the current frame. A null frame ends the handler, and the finally block
              // still runs.
              pictureToPrint=ParentView.Player.GetPicture(false);
              if (pictureToPrint == null)
                  return;
              using (FrameCaptureForm frmCaptureForm = new FrameCaptureForm())
              {
                  // The form gets its own copy of the frame, because the original is disposed in
                  // finally once the dialog closes.
                  frmCaptureForm.Picture = new Bitmap(pictureToPrint);
                  // The default printer is used when printer selection is turned off in Settings.
                  frmCaptureForm.IsDefaultPrinterUsed = (Settings.instance.PrinterSelect == false);
                  frmCaptureForm.PictureDirectory = Settings.instance.FrameStoredFolder ;
                  // The file name has the form ChannelName_yyyy-MM-dd_HH-mm-ss.jpg, in the frame
                  // folder from Settings.
                  frmCaptureForm.FileName = ParentView.Connection.Camera.ChannelName + "_" + DateTime.Now.ToString("yyyy-MM-dd") + "_" + DateTime.Now.ToString("HH-mm-ss") + ".jpg";
                  frmCaptureForm.Title = Messages.Camera + ": " + ParentView.Connection.Camera.ChannelName + ",    " + Messages.PrintingDateTime + ": " + DateTime.Now.ToLongDateString() + ", " + DateTime.Now.ToLongTimeString();
                  frmCaptureForm.ShowDialog();
              }
          }
          catch (Exception ex)
          {
              // Any failure while capturing or showing the dialog is published through the
              // exception manager, not thrown back to the menu.
              Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex);

          }
          finally
          {
              // Releases the frame on every path and clears the field, so no bitmap is kept
              // between captures.
              if (pictureToPrint != null)
              {
                  pictureToPrint.Dispose();
                  pictureToPrint = null;
              }
          }
      }

      /// <summary>
      /// Holds the captured frame only while menuCapturePicture_Click runs.
      /// </summary>
      private Bitmap pictureToPrint;
      /// <summary>
      /// Set from the pool's DisconnectStateChanged event; while true, MakeGroupsMenu shows the
      /// disconnect notice.
      /// </summary>
      private bool isDisconnectStarted;
      /// <summary>
      /// вызов события
      /// </summary>
      /// <param name="connection"></param>
      private void OnSetCamera(CamConnection connection,IAMView view) 
      {
          // Invokes the backing delegate only when at least one handler is attached.
          if (this.setCamera != null)
              this.setCamera(connection,view);
      }

        private void OpenWithIE_Click(object sender, EventArgs e)
        {
            if (IsTargetExist)
            {
                // Checked again at click time, because the view's connection may have changed
                // since the menu was built.
                ParentView.Connection.Camera.OpenWithIE();
            }
        }
   #endregion

      /// <summary>
      /// Public items that other code can reach; their visibility is reset each time
      /// SetDisplayedItems runs.
      /// </summary>
      public ToolStripMenuItem menuFullScreenModeOff;
      public ToolStripMenuItem menuFullScreenOn;
      public ToolStripMenuItem menuConnect;
      public ToolStripMenuItem menuDisconnect;
      public ToolStripMenuItem menuSetcamera;
      private ToolStripMenuItem menuCapturePicture;
      private ToolStripLabel toolStripCameraName;
      private ToolStripSeparator toolStripSeparator1;
      private ToolStripSeparator toolStripSeparator2;
      private ToolStripMenuItem menuSetGroup;
      /// <summary>
      /// Backing delegate for SetCamera; only the event accessors change it.
      /// </summary>
      private SetCameraHandler setCamera;
      /// <summary>
      /// The group item's resource text, saved so it can be restored after a disconnect notice.
      /// </summary>
      private string groupsItemText;

      private ToolStripMenuItem openWithIE;
   }
}
