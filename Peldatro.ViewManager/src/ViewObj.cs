/*
 * Ties one camera connection and its video player to one on-screen VideoPanel, and keeps the
 * panel's status text, border, size and selection in step with them. Connection and stream events
 * from the camera come in through handlers: they set the status text and create, attach, pause or
 * release the player, and the player draws into the panel's cached window handle. Mouse handlers
 * turn clicks into selection, selection into ViewSelecting and SelectedCameraChanged events, and a
 * drag onto a sibling panel into a swap of layout slots. Two locks guard the connection and player
 * fields, and an auto-reset event lets only one status update run at a time and lets Dispose wait
 * for it.
 */
namespace Peldatro.ViewManager
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Runtime.CompilerServices;
  using System.Threading;
  using System.Timers;
  using System.Windows.Forms;
  using AudioVideoFormats;
  using ApplicationEnviroment;
  using VideoSource;
  using Camera;
  using CameraStream;
  using CamManager;
  using Microsoft.ApplicationBlocks.ExceptionManagement;
  using Player;
  using VideoDisplay;
  using VisualComponents;

  /// <summary>
  /// A video panel bound to at most one CamConnection and one IAMPlayer at a time; the owning
  /// ViewList supplies players and the "current" state that decides when a player is created.
  /// </summary>
  public class ViewObj : IAMView
  {
    /// <summary>
    /// Starts signalled and acts as a lock with a timeout: the status handler takes it and gives it
    /// back in finally, and Dispose takes it without giving it back, so status updates after
    /// Dispose wait 500 ms and return without touching the panel.
    /// </summary>
    private readonly AutoResetEvent disposeEvent = new AutoResetEvent(true);

    /// <summary>
    /// Replaced by each Select call and handed to SelectedCameraChanged handlers; a mouse click
    /// reads its Cancel flag afterwards to tell whether a handler refused the selection.
    /// </summary>
    private CancelEventArgs selectedCameraChangedArgs = new CancelEventArgs();

    #region fields

    private VideoPanel visualControl;

    private PanelDescription description;

    private bool allowAdjustment;

    /// <summary>
    /// Cached native handle of the panel that the player renders into; it is refreshed whenever the
    /// window handle is recreated.
    /// </summary>
    private nint visualControlHandle = IntPtr.Zero;

    /// <summary>
    /// Last resolution used by AdjustForNewResolution, reused when it is called without an
    /// argument.
    /// </summary>
    private VideoResolution videoResolution;

    /// <summary>
    /// Guards writes to connection and the removal of its handlers in ClearOldConnection.
    /// </summary>
    private object connectionSync = new object();
    private CamConnection connection;

    /// <summary>
    /// Guards the player field and subscribing to or unsubscribing from its events; Monitor locks
    /// are re-entrant, so nested locks on it from the same thread do not block.
    /// </summary>
    private object playerSync = new object();
    private IAMPlayer player;

    private bool isPreviewMode;

    private bool displayVideo;

    /// <summary>
    /// Number of ConnectionError notifications since the last reset; only the first one sets the
    /// error text, and a Connecting or Reconnect state with the counter at exactly 2 resets it.
    /// </summary>
    private int connectionErrorCounter = 0;
    /// <summary>
    /// Time of the last counter change; the status timer clears the counter once this is more than
    /// 10 seconds old, and ignores the value while it is still MinValue.
    /// </summary>
    private DateTime lastConnectionErrorCounterChangedTime = DateTime.MinValue;
    private System.Timers.Timer updateStatusTimer;

    private ViewList parent;

    private bool isDisposed = false;

    /// <summary>
    /// Click tracking for VisualControl_MouseClick: clicks counts the clicks of a rapid series, and
    /// a gap longer than the system double-click time starts a new series.
    /// </summary>
    private DateTime lastClickTime = DateTime.MinValue;
    private int doubleClickTimeMs = SystemInformation.DoubleClickTime;
    private int clicks = 0;

    /// <summary>
    /// Set by a left mouse-down without Control and cleared by mouse-up; a mouse leave while it is
    /// set starts a drag of this view.
    /// </summary>
    private bool dragDropStarted = false;
    private Point startDragDropPoint;

    /// <summary>
    /// Border colours taken from Settings; they stay transparent until SetSettings receives a
    /// Settings object.
    /// </summary>
    private Color selectedCol = Color.Transparent;
    private Color unselectedCol = Color.Transparent;
    private Color selectedForPlaybackCol = Color.Transparent;

    private ViewActionHandler viewSelecting;
    private ViewParametrizedActionHandler viewDoubleClick;
    private ViewParametrizedActionHandler viewClick;
    private SelectedCameraChangedHandler selectedCameraChanged;
    private ViewParametrizedActionHandler playerCreated;
    private ViewParametrizedActionHandler playerCleared;
    private DisposeEventHandler disposed;
    private ViewDragDropHandler dragDropPanels;
    #endregion 

    #region events

    ///<summary>
    ///<para>Событие возникает при  выборе панели с видео</para>
    ///</summary>
    public event ViewActionHandler ViewSelecting
    {
      // Every add accessor here removes the handler before adding it, so adding the same delegate
      // twice leaves one subscription; Synchronized makes add and remove lock on this instance.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        this.viewSelecting -= value;
        this.viewSelecting += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { this.viewSelecting -= value; }
    }

    ///<summary>
    ///<para>Событие возникает при двойном щелчке по панели с видео</para>
    ///</summary>
    public event ViewParametrizedActionHandler ViewDoubleClick
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        this.viewDoubleClick -= value;
        this.viewDoubleClick += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { this.viewDoubleClick -= value; }
    }

    ///<summary>
    ///<para>Событие возникает при щелчке по панели с видео</para>
    ///</summary>
    public event ViewParametrizedActionHandler ViewClick
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        this.viewClick -= value;
        this.viewClick += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { this.viewClick -= value; }
    }

    public event SelectedCameraChangedHandler SelectedCameraChanged
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        this.selectedCameraChanged -= value;
        this.selectedCameraChanged += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { this.selectedCameraChanged -= value; }
    }

    public event ViewParametrizedActionHandler PlayerCreated
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        this.playerCreated -= value;
        this.playerCreated += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { this.playerCreated -= value; }
    }

    public event ViewParametrizedActionHandler PlayerCleared
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        this.playerCleared -= value;
        this.playerCleared += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { this.playerCleared -= value; }
    }

    public event DisposeEventHandler Disposed
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        this.disposed -= value;
        this.disposed += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { this.disposed -= value; }
    }

    public event ViewDragDropHandler DragDropPanels
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        this.dragDropPanels -= value;
        this.dragDropPanels += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { this.dragDropPanels -= value; }
    }
    #endregion
    #region props

    public Control VisualControl
    {
      get { return this.visualControl; }
    }

    /// <summary>
    /// Layout slot in percent of the parent container (X, Y, Width, Height), read by SetRealSize
    /// and swapped with another panel on drag-and-drop.
    /// </summary>
    public PanelDescription Description
    {
      get { return this.description; }
      set
      {
        this.description = value;
      }
    }

    private VideoPanelStatus status = VideoPanelStatus.Unselected;
    public VideoPanelStatus Status
    {
      get { return this.status; }
    }

    public bool AllowAdjustment
    {
      get { return this.allowAdjustment; }
      set { this.allowAdjustment = value; }
    }

    /// <summary>
    /// Switching connections resets the error counter, unhooks the old connection and drops the
    /// current player reference without stopping it, then stores the new one and wires it up in
    /// InitNewConnection.
    /// </summary>
    public CamConnection Connection
    {
      get { return this.connection; }
      set
      {
        if (value != this.connection)
        {
          this.connectionErrorCounter = 0;
          CamConnection oldConnection = this.connection;

          if (this.connection != null)
          {
            this.ClearOldConnection();
            lock (this.playerSync)
              if (this.player != null)
              {
                this.Subscribe2Player(false);
                this.player = null;
              }
          }

          lock (this.connectionSync)
            this.connection = value;

          // Only a panel selected for show reports the camera change, with the old and new cameras
          // or null for a missing side; the args are fresh here, so a Cancel set by handlers has
          // no effect in this setter.
          if (this.Status == VideoPanelStatus.SelectedForShow)
          {
            CancelEventArgs e = new CancelEventArgs();
            if (oldConnection != null)
            {
              if (value != null)
              {
                this.OnSelectedCameraChanged(oldConnection.Camera, value.Camera, e);
              }
              else
                this.OnSelectedCameraChanged(oldConnection.Camera, null, e);
            }
            else
              this.OnSelectedCameraChanged(null, value == null ? null : value.Camera, e);
          }

          this.InitNewConnection();
        }
      }
    }

    /// <summary>
    /// Stores the player, then attaches it to the panel if the connection is already Connected and
    /// wakes it from Pause or Stop; setting null only clears the field, and any exception is
    /// published rather than thrown.
    /// </summary>
    public IAMPlayer Player
    {
      get { return this.player; }
      set
      {
        try
        {
          if (value != this.player)
          {
            lock (this.playerSync)
            {
              this.player = value;
            }
          }

          if (this.player != null)
          {
            if (this.connection != null && this.connection.Status == ConStatus.Connected)
              this.ConnectToPlayer();

            if (this.player.Status == PlayerStatus.Pause)
              this.player.Resume();
            if (this.player.Status == PlayerStatus.Stop)
              this.player.Start();
          }
        }
        catch (Exception exc)
        {
          ExceptionManager.Publish(exc);
        }
      }
    }

    private int panelNum = -1;
    public int PanelNum
    {
      get { return this.panelNum; }
      set { this.panelNum = value; }
    }

    public bool IsPreviewMode
    {
      get { return this.isPreviewMode; }
    }

    /// <summary>
    /// Without a connection and camera only the flag is stored; otherwise true starts frame
    /// delivery and the stream or player, and false stops delivery, pauses the player and may close
    /// the stream.
    /// </summary>
    public bool DisplayVideo
    {
      get { return this.displayVideo; }
      set
      {
        if (this.connection != null && this.connection.Camera != null)
        {
          if (value)
          {
            // FrameRecived is removed before it is added, so setting true twice still leaves a
            // single subscription.
            this.connection.Camera.FrameRecived -= this.Camera_FrameRecived;
            this.connection.Camera.FrameRecived += this.Camera_FrameRecived;
            // With no player yet, the stream is requested only when it is not running, the
            // camera's stream display state has the Stretch flag and the user did not disconnect;
            // a connection that is not Connected connects with a 30-second timeout.
            if (this.player == null)
            {
              if (this.connection.Camera.VideoStreamState != StreamState.Started && this.connection.Camera.SpecialParams.StreamDisplayState.HasFlag(VideoStreamDisplayState.Stretch)
                  && !this.connection.Camera.UserDisconnectedFlag)
              {
                if (this.connection.Status != ConStatus.Connected)
                  this.connection.ConnectWithVideoStream(new TimeSpan(0, 0, 30));
                else
                  this.connection.Camera.GetVideoStream();
              }
            }
            else
            {
              if (this.player.Status == PlayerStatus.Pause)
                this.player.Resume();
              if (this.player.Status == PlayerStatus.Stop)
                this.player.Start();
            }
          }
          else
          {
            this.connection.Camera.FrameRecived -= this.Camera_FrameRecived;
            if (this.player != null && this.player.Status == PlayerStatus.Play)
              this.player.Pause();
            // DoNotCloseVideoStream acts once: when it is set, the stream stays open this time and
            // the flag is cleared for the next call.
            if (this.connection.Camera.IsNeedCloseVideoStream() && !this.connection.DoNotCloseVideoStream)
              this.connection.Camera.CloseVideoStream();
            else
              this.connection.DoNotCloseVideoStream = false;
          }
        }

        this.displayVideo = value;
      }
    }

    ///<summary>
    ///<para>Родительский ViewCollection</para>
    ///</summary>
    public ViewList Parent
    {
      get
      {
        return this.parent;
      }

      set
      {
        if (this.parent != value)
        {
          if (this.parent != null)
            this.parent.IsCurrentChanged -= this.parent_IsCurrentChanged;

          this.parent = value;

          if (this.parent != null)
            this.parent.IsCurrentChanged += this.parent_IsCurrentChanged;
        }
      }
    }
    #endregion

    /// <summary>
    /// Builds the panel with mouse and drag handlers attached and subscribes to language changes;
    /// Dispose undoes both subscriptions.
    /// </summary>
    public ViewObj()
    {
      this.visualControl = new VideoPanel();
      this.visualControl.ForeColor = Color.Gray;
      this.VideoPanelInit();
      // The handle is read here, which creates the window, and is cached for the player's output
      // window (again whenever the window is recreated).
      visualControlHandle = visualControl.Handle;
      // Reading Handle just above creates the native window if it does not exist yet, so the
      // player has a valid target before the panel is shown.
      visualControl.HandleCreated += (sender, e) => visualControlHandle = visualControl.Handle;
      AppEvents.LanguageChanged += this.AppEvents_LanguageChanged;
    }

    /// <summary>
    /// In preview mode no mouse or drag handlers are attached, so the panel cannot be clicked,
    /// selected or dragged.
    /// </summary>
    public ViewObj(bool isPreviewMode)
    {
      this.isPreviewMode = isPreviewMode;
      this.visualControl = new VideoPanel();
      if (!isPreviewMode)
        this.VideoPanelInit();
      visualControlHandle = visualControl.Handle;
      visualControl.HandleCreated += (sender, e) => visualControlHandle = visualControl.Handle;
      AppEvents.LanguageChanged += this.AppEvents_LanguageChanged;
    }

    /// <summary>
    /// Hooks the player's resolution and failure events, points its output at the panel's window
    /// and, when adjustment is allowed, fits the panel to the player's current overlay resolution.
    /// </summary>
    private void ConnectToPlayer()
    {
      this.Subscribe2Player(true);
      this.player.SetPlayWnd(this.visualControlHandle);
      if (this.AllowAdjustment)
        this.AdjustForNewResolution(player.OverlayResolution);
    }
    #region set size

    /// <summary>
    /// Converts the percent Description into pixels of parentSize and places the panel there; the
    /// panel is made visible first.
    /// </summary>
    public void SetRealSize(Size parentSize)
    {
      //начало резервирования пике для разрывов между экранами
      this.visualControl.Visible = true;
      double sWproc = parentSize.Width * description.Width / 100f;
      double sHproc = parentSize.Height * description.Height / 100f;
      int visW = (int)(Math.Ceiling(parentSize.Width * description.Width / 100f));
      int visH = (int)(Math.Ceiling(parentSize.Height * description.Height / 100f));
      if (sWproc - visW > 0.99)
        visW++;

      if (sHproc - visH > 0.99)
        visH++;

      double SproX = parentSize.Width * description.X / 100f;
      double SproY = parentSize.Height * description.Y / 100f;
      // Positions are rounded up and then pulled back one pixel when rounding moved them by more
      // than 0.01, widening the panel to compensate; e.g. X = 10.25% of 1000 px gives 102.5,
      // ceiling 103, so the panel starts at 102 with one extra pixel of width.
      int visX = (int)(Math.Ceiling(parentSize.Width * description.X / 100f));
      int visY = (int)(Math.Ceiling(parentSize.Height * description.Y / 100f));
      if (visX > SproX && visX - SproX > 0.01)
      {
        visX--;
        visW++;
      }

      if (visY > SproY && visY - SproY > 0.01)
      {
        visY--;
        visH++;
      }

      // A panel ending within 5 px of the parent's right or bottom edge is stretched or cut to end
      // exactly at it; e.g. visX 750 and visW 248 in a 1000 px parent end at 998, so visW becomes
      // 250.
      if (visX + visW > parentSize.Width - 5)
        visW = parentSize.Width - visX;
      if (visY + visH > parentSize.Height - 5)
        visH = parentSize.Height - visY;

      this.visualControl.Size = new Size(visW, visH);
      this.visualControl.Location = new Point(visX, visY);
    }
    #endregion

    #region select and settings

    /// <summary>
    /// Accepts only a Settings instance and ignores anything else; the border colour follows the
    /// current status so a settings change repaints the selection at once.
    /// </summary>
    public void SetSettings(object Settings)
    {
      Settings settings = Settings as Settings;
      if (settings != null)
      {
        selectedCol = settings.activeBorderColor;
        selectedForPlaybackCol = settings.SelectForPlaybackBorderColor;
        unselectedCol = settings.unActiveBorderColor;
        this.visualControl.BorderStyle = BorderStyle.Fixed3D;
        this.visualControl.BorderWidth = settings.borderWidth;
        this.visualControl.BackColor = settings.videoPanelBackColor;
        if (this.Status == VideoPanelStatus.SelectedForShow)
          this.visualControl.BorderColor = selectedCol;
        if (this.Status == VideoPanelStatus.Unselected)
          this.visualControl.BorderColor = unselectedCol;
        if (this.Status == VideoPanelStatus.SelectedForPlayback)
          this.visualControl.BorderColor = selectedForPlaybackCol;
        this.visualControl.Invalidate();
      }
    }

    public void Select()
    {
      Select(false);
    }
   
    /// <summary>
    /// Multi-select (playback) toggles: selecting a panel already selected for playback unselects
    /// it, and the unselected colour then replaces the one set first.
    /// </summary>
    public void Select(bool isMultiSelect)
    {
      // A new args object per call keeps a Cancel from an earlier selection from leaking into this
      // one.
      selectedCameraChangedArgs = new CancelEventArgs();
      if (isMultiSelect)
      {
        visualControl.BorderColor = selectedForPlaybackCol;

        if (this.Status != VideoPanelStatus.SelectedForPlayback)
        {
          this.status = VideoPanelStatus.SelectedForPlayback;
          OnViewSelecting(this);
          // Playback selection reports the change with no cameras, while show selection below
          // reports this connection's camera as the new one.
          OnSelectedCameraChanged(null, null, selectedCameraChangedArgs);
        }
        else
          Unselect();
      }
      else
      {
        visualControl.BorderColor = selectedCol;
        // Selecting an already shown panel raises no events; it only resets the border colour and
        // brings the panel to the front.
        if (this.Status != VideoPanelStatus.SelectedForShow)
        {
          this.status = VideoPanelStatus.SelectedForShow;
          OnViewSelecting(this);

          if (this.connection != null)
            OnSelectedCameraChanged(null, this.connection.Camera, selectedCameraChangedArgs);
          else
            OnSelectedCameraChanged(null, null, selectedCameraChangedArgs);
        }
      }

      this.visualControl.BringToFront();
    }

    /// <summary>
    /// Resets the status and border colour and sends the panel behind its siblings; unlike Select
    /// it raises no events.
    /// </summary>
    public void Unselect()
    {
      this.visualControl.BorderColor = this.unselectedCol;

      if (this.Status != VideoPanelStatus.Unselected)
      {
        this.status = VideoPanelStatus.Unselected;
      }
      this.visualControl.SendToBack();
    }
    #endregion



    #region VideoPanel events realization

    /// <summary>
    /// Attaches every mouse and drag handler; VideoPanelDispose must detach the same set, so both
    /// lists have to change together.
    /// </summary>
    private void VideoPanelInit()
    {
      this.visualControl.MouseClick += this.VisualControl_MouseClick;
      this.visualControl.MouseDoubleClick += this.VisualControl_MouseDoubleClick;

      this.visualControl.AllowDrop = true;
      this.visualControl.DragDrop += this.VisualControl_DragDrop;
      this.visualControl.DragOver += this.VisualControl_DragOver;
      
      this.visualControl.MouseLeave += this.VisualControl_MouseLeave;
      this.visualControl.MouseDown += this.visualControl_MouseDown;
      this.visualControl.MouseUp += this.visualControl_MouseUp;
      this.visualControl.MouseEnter += this.VisualControl_MouseEnter;
    }

    private void VideoPanelDispose()
    {
      this.visualControl.MouseClick -= this.VisualControl_MouseClick;
      this.visualControl.MouseDoubleClick -= this.VisualControl_MouseDoubleClick;

      this.visualControl.DragDrop -= this.VisualControl_DragDrop;
      this.visualControl.DragOver -= this.VisualControl_DragOver;

      this.visualControl.MouseLeave -= this.VisualControl_MouseLeave;
      this.visualControl.MouseDown -= this.visualControl_MouseDown;
      this.visualControl.MouseUp -= this.visualControl_MouseUp;
      this.visualControl.MouseEnter -= this.VisualControl_MouseEnter;
    }

    /// <summary>
    /// The drag starts only when the pointer leaves the panel with the left button still held;
    /// DoDragDrop blocks until the drop ends, and the flag is cleared afterwards. Failures are
    /// rethrown wrapped in VideoPanelDragDropException.
    /// </summary>
    private void VisualControl_MouseLeave(object sender, EventArgs e)
    {
      try
      {
        if (this.dragDropStarted)
        {          
          this.visualControl.DoDragDrop(this, DragDropEffects.All);
          this.dragDropStarted = false;
        }
      }      
      catch (Exception ex)
      {
        throw new VideoPanelDragDropException(ex);
      }

      VisualControl.FindForm().ActiveControl = null;
    }

    private void visualControl_MouseUp(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        this.dragDropStarted = false;
      }
    }

    /// <summary>
    /// Control with the left button is kept for multi-select, so it never arms a drag; the start
    /// point is shifted by the player's picture offset when a player exists.
    /// </summary>
    private void visualControl_MouseDown(object sender, MouseEventArgs e)
    {
      if ((e.Button == MouseButtons.Left) && (Control.ModifierKeys != Keys.Control))
      {
        uint offsetX = 0, offsetY = 0;
        if (this.player != null)
        {
          offsetX = this.player.PictureOffsetX;
          offsetY = this.player.PictureOffsetY;
        }
        this.startDragDropPoint = new Point(e.X - (int)offsetX, e.Y - (int)offsetY);
        this.dragDropStarted = true;
      }
    }

    /// <summary>
    /// Allows a drop only from another ViewObj whose panel sits in the same parent container; data
    /// of any other type leaves the effect unchanged.
    /// </summary>
    private void VisualControl_DragOver(object sender, DragEventArgs e)
    {
      try
      {
        if (e.Data.GetDataPresent(typeof(ViewObj)))
        {
          ViewObj view = (ViewObj)e.Data.GetData(typeof(ViewObj));
          Control visual = (Control)sender;
          if ((visual != view.VisualControl) && (visual.Parent == view.VisualControl.Parent))
          {
            e.Effect = DragDropEffects.All;
          }
          else
            e.Effect = DragDropEffects.None;
        }
      }
      catch (Exception ex)
      {
        throw new VideoPanelDragDropException(ex);
      }
    }

    /// <summary>
    /// Swaps Description, panel number, size and location between the dragged view and this one
    /// while the parent's layout is suspended.
    /// </summary>
    private void VisualControl_DragDrop(object sender, DragEventArgs e)
    {
      try
      {
        if (e.Data.GetDataPresent(typeof(ViewObj)))
        {
          ViewObj view = (ViewObj)e.Data.GetData(typeof(ViewObj));
          if (this.visualControl.Parent != null)
            this.visualControl.Parent.SuspendLayout();

          #region swap data 

          PanelDescription pDesc = view.Description;
          int pNum = view.panelNum;
          view.Description = this.Description;
          view.panelNum = this.panelNum;
          this.Description = pDesc;
          this.panelNum = pNum;

          Size sz;
          Point loc;

          // When this panel is larger in either dimension it is resized and moved first; otherwise
          // the dragged panel goes first.
          if (this.visualControl.Size.Width > view.visualControl.Size.Width || this.visualControl.Size.Height > view.visualControl.Size.Height)
          {
            sz = this.visualControl.Size;
            loc = this.visualControl.Location;
            this.visualControl.Size = view.visualControl.Size;
            this.visualControl.Location = view.visualControl.Location;
            view.visualControl.Location = loc;
            view.visualControl.Size = sz;
          }
          else
          {
            sz = view.visualControl.Size;
            loc = view.visualControl.Location;
            view.visualControl.Size = this.visualControl.Size;
            view.visualControl.Location = this.visualControl.Location;
            this.visualControl.Location = loc;
            this.visualControl.Size = sz;
          }

          #endregion

          if (this.visualControl.Parent != null)
            this.visualControl.Parent.ResumeLayout(false);

          // The numbers are read after the swap, so the event gets the dragged view's new number
          // and then this view's; e.g. this 2 and dragged 5 raise (2, 5).
          this.OnDragDropPanels(view.panelNum, this.panelNum);
        }
      }
      catch (Exception ex)
      {
        throw new VideoPanelDragDropException(ex);
      }
    }
    #endregion

    #region mouse events

    private void VisualControl_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      if (this.viewDoubleClick != null)
        this.viewDoubleClick(this, e);
    }

    /// <summary>
    /// Requires a non-null parent; the previously selected view is read before this click can
    /// change the selection.
    /// </summary>
    private void VisualControl_MouseClick(object sender, MouseEventArgs e)
    {
      IAMView selectedView = this.parent.SelectedView;

      // With a 500 ms double-click time, clicks 100 ms apart count as 1 then 2, so only the first
      // click of the series selects and the rest only raise ViewClick.
      if ((DateTime.UtcNow - this.lastClickTime).TotalMilliseconds > doubleClickTimeMs)
        clicks = 0;
      lastClickTime = DateTime.UtcNow;
      clicks++;

      OnViewClick(this, e);

      if (e.Button == MouseButtons.Left)
      {
        if (clicks == 1)
          Select(Settings.instance.IsMultiplayerMode && Control.ModifierKeys == Keys.Control);
      }

      // If a SelectedCameraChanged handler set Cancel, the earlier view is clicked and selected
      // again; on clicks that did not call Select, the args left by the last Select are checked.
      if (this.selectedCameraChangedArgs.Cancel && selectedView != null)
      {
        OnViewClick(selectedView, e);
        selectedView.Select();
      }
    }

    private void VisualControl_MouseEnter(object sender, EventArgs e)
    {
      this.visualControl.Focus();
    }
    #endregion

    #region connection events

    /// <summary>
    /// Shows the current state, and if the stream is already running handles it as just started
    /// before subscribing, so a player can be created or attached at once.
    /// </summary>
    private void InitNewConnection()
    {
      if (this.connection != null)
      {
        connection_ConnectionStateChanged(this.connection, connection.Status);
        if (this.connection.Camera.VideoStreamState == StreamState.Started)
          this.Camera_StreamStateChanged(this.connection.Camera, this.connection.Camera.VideoStreamState);

        this.connection.ConnectionStateChanged += this.connection_ConnectionStateChanged;
        this.connection.Camera.FrameRecived += this.Camera_FrameRecived;
        this.connection.Camera.StreamStateChanged += this.Camera_StreamStateChanged;
        this.connection.Disposing += this.connection_Disposing;

        // Connects with a 30-second timeout when the stream is not running, the status is neither
        // Connecting nor Rebooting per In, and the user did not disconnect the camera.
        if (connection.Camera.VideoStreamState != StreamState.Started && connection.Status.In(ConStatus.Connecting, ConStatus.Rebooting) == false && !this.connection.Camera.UserDisconnectedFlag)
          this.connection.ConnectWithVideoStream(new TimeSpan(0, 0, 30));
      }

      else
      {
        this.visualControl.statusText = statusText.None;
        this.visualControl.BottomStatusText = statusText.None;
      }
    }

    /// <summary>
    /// Detaches every handler InitNewConnection added; a NullReferenceException is swallowed only
    /// when the connection or camera is null by the time it is caught, otherwise it is rethrown.
    /// </summary>
    private void ClearOldConnection()
    {

      try
      {
        lock (connectionSync)
          if (connection != null)
          {
            connection.ConnectionStateChanged -= connection_ConnectionStateChanged;
            if (connection.Camera != null)
            {
              connection.Camera.FrameRecived -= Camera_FrameRecived;
              connection.Camera.StreamStateChanged -= Camera_StreamStateChanged;
            }
            connection.Disposing -= connection_Disposing;
          }
      }
      catch (NullReferenceException)
      {
        if (connection != null && connection.Camera != null)
          throw;
      }

    }
    #endregion

    #region Player work
    private delegate void CreatePlayerHandler();

    /// <summary>
    /// Does nothing when a player already exists or there is no connection; the player comes from
    /// the parent list, or straight from the camera when there is no parent.
    /// </summary>
    private void CreatePlayer()
    {
      if (this.player == null)
      {
        if (this.connection != null)
        {
          try
          {
            IAMPlayer newPlayer = null;
            if ((parent == null))
              newPlayer = this.connection.Camera.GetVideoPlayer();
            else
              newPlayer = parent.GetPlayer(this.connection);

            lock (playerSync)
              player = newPlayer;

            // A NullReferenceException is swallowed only when the player field is null by the time
            // it is caught.
            try
            {
              if (this.player != null)
              {
                this.player.AudioRenderDevice = ViewManager.instance.AudioRenderDevice;
                this.ConnectToPlayer();

                if (this.player.Status == PlayerStatus.Pause)
                  this.player.Resume();
                else
                  if (this.player.Status != PlayerStatus.Play)
                  this.player.Start();

                this.OnPlayerCreated(this, null);
              }
            }
            catch (NullReferenceException) //перехватить если после того как сохарнится в newPlayer в Member чтото сбило
            {
              if (this.player != null)
                throw;
            }
          }
          catch (ThreadAbortException) //thread aborted break an check
          {
          }
          catch (NullNecessaryReferenceException nnre)
          {
            // Rewrapped as CheckDeviceContent, which Camera_StreamStateChanged catches to show the
            // no-device text; other failures are published with the camera's connection string, or
            // an empty ConString when the connection is gone.
            throw new CheckDeviceContent("player", nnre);
          }
          catch (Exception exc)
          {
            if (connection != null)
              ExceptionManager.Publish(new PlayerRequestException(this.connection.Camera.conString, exc));
            else
              ExceptionManager.Publish(new PlayerRequestException(new ConString(), exc));
          }
        }
      }
    }
    #endregion

    #region eventTarhetFunks

    /// <summary>
    /// Clearing the counter before replaying the current state lets a ConnectionError set its text
    /// again.
    /// </summary>
    private void AppEvents_LanguageChanged(object settings)
    {
      if (this.connection != null)
      {
        connectionErrorCounter = 0;
        connection_ConnectionStateChanged(this.connection, this.connection.Status);
      }
    }


    //ConnectionStatusChanged
    private void connection_ConnectionStateChanged(CamConnection sender, ConStatus status)
    {
      // Waits up to 500 ms for the other status update or for Dispose; if the event is not
      // obtained the update is skipped, and finally always gives the event back after a successful
      // wait.
      if (this.disposeEvent.WaitOne(500, true) == false)
        return;
      try
      {
        if (sender == null || sender.Camera == null)
        {
          this.visualControl.BottomStatusText = statusText.None;
          this.visualControl.statusText = statusText.None;
          return;
        }
        // The bottom line shows the connection string, plus ":ch" and the channel number for
        // channels above 0; a Connected state clears it again.
        this.visualControl.BottomStatusText = sender.Camera.conString.ToString();
        if (sender.Camera.conString.channel > 0)
          this.visualControl.BottomStatusText += ":ch" + sender.Camera.conString.channel.ToString();

        // The text shown follows sender.Camera.status, not the status argument.
        switch (sender.Camera.status)
        {
          case ConStatus.Disconnected:
            this.visualControl.statusText = statusText.CamDisconnected;
            break;
          case ConStatus.Connected:
            connectionErrorCounter = 0;
            this.visualControl.statusText = statusText.None;
            this.visualControl.BottomStatusText = statusText.None;
            break;
          case ConStatus.Connecting:
            this.visualControl.statusText = statusText.Connecting;
            // A single 5-second timer is created on the first Connecting state and later clears
            // the error counter.
            if (updateStatusTimer == null)
            {
              updateStatusTimer = new System.Timers.Timer(5000);
              updateStatusTimer.Elapsed += updateStatusTimer_Elapsed;
              updateStatusTimer.Start();
            }
            // After two ConnectionError states the counter is 2, so the next Connecting or
            // Reconnect resets it to 0 and the following error shows its text again.
            if (this.connectionErrorCounter == 2)
            {
              this.connectionErrorCounter = 0;
              this.lastConnectionErrorCounterChangedTime = DateTime.Now;
            }
            break;
          case ConStatus.VideoLost:
            // Lost video hides the player only while the panel is visible; an Error hides it
            // regardless.
            if (this.Player != null && this.visualControl.Visible)
              this.player.Visible = false;
            this.visualControl.statusText = statusText.VideoLost;
            break;
          case ConStatus.Error:
            if (this.Player != null)
              this.player.Visible = false;
            this.visualControl.statusText = statusText.GetVideoStreamErr;
            break;
          case ConStatus.ConnectionError:
            if (connectionErrorCounter == 0)
              this.visualControl.statusText = statusText.ErrConnect;
            connectionErrorCounter++;
            this.lastConnectionErrorCounterChangedTime = DateTime.Now;
            break;
          case ConStatus.Undefined:
            this.visualControl.statusText = statusText.None;
            break;
          case ConStatus.Reconnect:
            this.visualControl.statusText = statusText.Reconnect;
            if (this.connectionErrorCounter == 2)
            {
              this.connectionErrorCounter = 0;
              this.lastConnectionErrorCounterChangedTime = DateTime.Now;
            }
            break;
          case ConStatus.Rebooting:
            this.visualControl.statusText = statusText.Reboot;
            break;
          case ConStatus.NoDevice:
            this.visualControl.statusText = statusText.NoDevice;
            break;
          case ConStatus.No_StreamON:
            this.visualControl.statusText = statusText.StreamNotFound;
            break;
        }
        visualControl.Invalidate();
      }
      finally
      {
        this.disposeEvent.Set();
      }
    }

    /// <summary>
    /// <para>Меняются видимость ctrl и состояние player. В зависимости от статуса камеры</para>
    /// </summary>
    private void Camera_StreamStateChanged(IAMCamera sender, StreamState state)
    {
      try
      {
        switch (state)
        {
          case StreamState.Started:
            this.visualControl.statusText = statusText.None;
            this.visualControl.BottomStatusText = statusText.None;
            if (!this.visualControl.Disposing && !this.visualControl.IsDisposed)
            {
              if (this.player == null)
              {
                // A new player is created only when there is no parent or the parent list is
                // current; otherwise the panel waits without one.
                if (this.parent != null && this.parent.IsCurrent)
                  this.CreatePlayer();
                else
                  if (this.parent == null)
                  this.CreatePlayer();
              }
              else
              {
                this.ConnectToPlayer();
                if (this.player.Visible == false)
                  this.player.Visible = true;
              }
            }
            break;
          case StreamState.Stopped:
            lock (playerSync)
            {
              if (this.Player != null)
              {
                // Goes through the Player setter, which only stores null; the lock taken here is
                // taken again in the setter on the same thread.
                this.Player = null;
                this.OnPlayerCleared(this, null);
              }
            }
            break;
        }
      }
      catch (CheckDeviceContent dcc)
      {
        ExceptionManager.Publish(dcc);
        this.visualControl.statusText = statusText.NoDevice;
      }
    }

    /// <summary>
    /// Adds or removes both player handlers under playerSync; with no player it does nothing.
    /// </summary>
    private void Subscribe2Player(bool subscribe)
    {
      lock (playerSync)
      {
        if (this.player != null)
        {
          if (subscribe)
          {
            this.player.OverlayResolutionChanged += this.player_OverlayResolutionChanged;
            this.player.PlayerFailed += this.player_PlayerFailed;
          }
          else
          {
            this.player.OverlayResolutionChanged -= this.player_OverlayResolutionChanged;
            this.player.PlayerFailed -= this.player_PlayerFailed;
          }
        }
      }
    }

    private void player_PlayerFailed(object sender, EventArgs e)
    {
      this.visualControl.statusText = statusText.NoDevice;
    }

    private void player_OverlayResolutionChanged(object sender, VideoResolutionChangeEventArgs e)
    {
      if (this.AllowAdjustment)
        this.AdjustForNewResolution(e.Resolution);
    }

    /// <summary>
    /// Every 5 seconds, once an error time is recorded and it is more than 10 seconds old, the
    /// timer stops, the counter is cleared, the status is redrawn and the timer is disposed, so the
    /// next Connecting state creates a new one.
    /// </summary>
    private void updateStatusTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
      if ((e.SignalTime - this.lastConnectionErrorCounterChangedTime) > new TimeSpan(0, 0, 10) && lastConnectionErrorCounterChangedTime != DateTime.MinValue)
      {
        this.updateStatusTimer.Stop();
        this.connectionErrorCounter = 0;
        if (this.connection != null)
          this.connection_ConnectionStateChanged(this.connection, this.connection.Status);
        connectionErrorCounter = 0;
        this.updateStatusTimer.Dispose();
        this.updateStatusTimer = null;
      }
    }

    /// <summary>
    /// Отсреализована при изменении разрешения чтобы контрол подогнать к виду камеры
    /// </summary>
    public void AdjustForNewResolution(VideoResolution vRez = null)
    {
      if (vRez == null)
        vRez = videoResolution;

      // A missing or empty resolution becomes 1x1, which yields a square panel.
      if (vRez == null || vRez.IsEmpty)
        vRez = new VideoResolution(1, 1);      
      videoResolution = vRez;

      // максимальные габариты панелей видео
      int pcontHeight = this.visualControl.Parent.Height;
      int pcontWidth = this.visualControl.Parent.Width;

      //рассчитанные габариты панели видео
      int newWidth = 0;
      int newHeight = 0;

      //разрешение видео
      int NWidth = vRez.Width;
      int NHeight = vRez.Height;

      //текущие размеры панели видео в процентах
      float pWidth = 0;
      float pHeight = 0;
      //позиция панели в процентах
      float pLeft = 0;
      float pTop = 0;

      //высота отображается на максимум, пропорционально ей рассчитывается ширина
      newHeight = pcontHeight;
      float scale = (float)newHeight / NHeight;
      newWidth = (int)System.Math.Round((NWidth * scale), 0);
      if (newWidth > pcontWidth)
      {
        scale = (float)pcontWidth / newWidth;
        newHeight = (int)System.Math.Round((newHeight * scale), 0);
        newWidth = pcontWidth;
      }

      //рассчитывается размер панели по отношению к внешней панели - % 
      pWidth = (float)newWidth / pcontWidth * 100;
      pHeight = (float)newHeight / pcontHeight * 100;
      //рассчитывается позиция панели относительно внешней панели - %
      pLeft = (100 - pWidth) / 2;
      pTop = (100 - pHeight) / 2;

      this.Description = new PanelDescription(pWidth, pHeight, pLeft, pTop);
      SetRealSize(this.visualControl.Parent.Size);
    }

    /// <summary>
    /// Stops frame delivery and clears the display flag without pausing the player or closing the
    /// stream, unlike DisplayVideo = false.
    /// </summary>
    public void ListViewSwitch()
    {
      if (connection != null)
      {
        this.connection.Camera.FrameRecived -= this.Camera_FrameRecived;
        this.displayVideo = false;
      }
    }

    /// <summary>
    /// Frames reach the player only while it is playing; frames that arrive during Pause or Stop
    /// are dropped.
    /// </summary>
    private void Camera_FrameRecived(object sender, object frameData)
    {
      if (this.player != null && this.player.Status == PlayerStatus.Play)
      {
        this.player.PlayFrame(frameData);
      }
    }

    /// <summary>
    /// Setting Connection to null unhooks the closing connection, drops the player and may raise
    /// SelectedCameraChanged.
    /// </summary>
    private void connection_Disposing(object sender, EventArgs e)
    {
      this.Connection = null;
    }

    /// <summary>
    /// When the parent list becomes current the status is replayed from the connection.
    /// </summary>
    private void parent_IsCurrentChanged(object sender, EventArgs e)
    {
      if (this.parent != null && this.parent.IsCurrent && this.connection != null)
        this.connection_ConnectionStateChanged(this.connection, this.connection.Status);
    }
    #endregion

    #region EventsRaisers

    private void OnViewSelecting(IAMView view)
    {
      if (this.viewSelecting != null)
        viewSelecting(view);
    }

    /// <summary>
    /// <para>Событие возникает при щелчке по панели с видео</para>
    /// </summary>
    private void OnViewClick(IAMView sender, object parameter)
    {
      if (this.viewClick != null)
        viewClick(sender, parameter);
    }

    private void OnSelectedCameraChanged(IAMCamera oldCam, IAMCamera newCam, CancelEventArgs args)
    {
      if (selectedCameraChanged != null)
        selectedCameraChanged(oldCam, newCam, args);
    }

    private void OnPlayerCreated(IAMView sender, object Parameter)
    {
      if (playerCreated != null)
        playerCreated.Invoke(sender, Parameter);
    }

    private void OnPlayerCleared(IAMView sender, object Parameter)
    {
      if (playerCleared != null)
        playerCleared.Invoke(sender, Parameter);
    }

    private void OnDragDropPanels(int panelNum1, int panelNum2)
    {
      if (dragDropPanels != null)
        dragDropPanels.Invoke(panelNum1, panelNum2);
    }
    #endregion

    #region disposeworks
    /// <summary>
    /// Runs only once; it takes the dispose event for up to 10 seconds so no status update is in
    /// progress, then removes the timer, connection and player handlers, panel handlers and
    /// language subscription before raising Disposed. The control, player and connection themselves
    /// are not disposed here.
    /// </summary>
    public void Dispose()
    {
      if (isDisposed)
        return;

      this.isDisposed = true;

      this.disposeEvent.WaitOne(10000);

      System.Timers.Timer timer = this.updateStatusTimer;
      if (timer != null)
      {
        timer.Elapsed -= this.updateStatusTimer_Elapsed;
        timer.Stop();
        timer.Dispose();
        this.updateStatusTimer = null;
      }

      if (this.connection != null)
        this.ClearOldConnection();

      if (this.player != null)
      {
        this.Subscribe2Player(false);
        lock (playerSync)
          this.player = null;
      }
      this.VideoPanelDispose();
      AppEvents.LanguageChanged -= this.AppEvents_LanguageChanged;
      this.OnDisposed();
    }

    private void OnDisposed()
    {
      if (this.disposed != null)
        this.disposed();
    }
    #endregion
  }
}
