/*
 * Keeps every intercom window on the desktop in step: the tray icon, which window is active, which
 * screen each window sits on, and full-screen mode. Windows are created lazily and reused. Both
 * tray clicks and notification clicks lead to ShowInSeparateForm, or to ShowInActiveForm when a
 * window is maximized. In that case a single window switches between intercoms instead of opening
 * new ones. Two locked collections are shared by every handler: all known forms, and a per-screen
 * map of forms counted as shown. The map drives screen choice and is emptied or pruned on hide,
 * minimize, maximize and close. UIContext must be set before any Show method runs, because their
 * work is posted to it.
 */
using Peldatro.ApplicationEnviroment;
using Peldatro.Intercom.EventManagement;
using Peldatro.Intercom.Forms;
using Peldatro.Intercom.Properties;
using Peldatro.Intercom.Recording;
using Peldatro.Intercom.Settings;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Peldatro.Intercom.Components
{
	public class DisplayManager
	{
		private const int MOUSEEVENTF_MOVE = 1;

		/// <summary>
		/// Lazily created by Instance on first access; the constructor is private, so this is the
		/// only instance.
		/// </summary>
		private static DisplayManager instance;

		private NotifyIcon _trayIcon;

		/// <summary>
		/// Set when a single tray click opens a window; the double-click handler compares against
		/// it.
		/// </summary>
		private DateTime _lastOpened;

		/// <summary>
		/// Incremented on every Activated and decremented on every Deactivate of an intercom form;
		/// IsApplicationActive goes false once it drops below 1.
		/// </summary>
		private int _activeWindowsCount;

		/// <summary>
		/// Every form created here, bound or unbound to an intercom; guarded by _intercomFormsLock.
		/// </summary>
		private List<IntercomForm> _intercomForms = new List<IntercomForm>();

		/// <summary>
		/// Forms counted as shown, keyed by screen. GetPreferredScreen reads the first entry of a
		/// screen's list to decide whether that screen is taken by a maximized window.
		/// </summary>
		private Dictionary<Screen, List<IntercomForm>> _shownForms = new Dictionary<Screen, List<IntercomForm>>();

		private object _intercomFormsLock = new object();

		private object _shownFormsLock = new object();

		private System.Windows.Forms.Timer _switchBackTimer;

		/// <summary>
		/// Intercom to go back to once the switch-back timer fires. Only the first incoming call in
		/// a chain sets it, so the timer returns to the intercom shown before that chain.
		/// </summary>
		private Intercom _switchBackIntercom;

		/// <summary>
		/// Guards the single-click handler against reentry while it is still running; reset in its
		/// finally block.
		/// </summary>
		private bool _processingTrayIconMouseClick;

		/// <summary>
		/// Seeded per screen in the constructor from the saved form size and overwritten per screen
		/// by LayoutForms when it scales windows down.
		/// </summary>
		private Dictionary<Screen, Size> _intercomFormPreferredSizes = new Dictionary<Screen, Size>();

		/// <summary>
		/// While true, IntercomForm_FormMinimized returns at once, so mass hiding does not promote
		/// another visible form to active.
		/// </summary>
		private bool _suppressActivationOn_IntercomForm_FormMinimized;

		private ILog _log = LogManager.GetLogger(typeof(DisplayManager));

		public event CanShowInSeparateWindowChangedHandler CanShowInSeparateWindowChanged;

		public static DisplayManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new DisplayManager();
				}
				return instance;
			}
		}

		public SynchronizationContext UIContext { get; set; }

		public IntercomForm ActiveForm { get; private set; }

		public IntercomForm LastMouseOwner { get; private set; }

		public bool IsFullscreenMode { get; private set; }

		public bool IsApplicationActive { get; set; }

		public bool IsApplicationClosing { get; private set; }

		[DllImport("user32.dll")]
		private static extern void mouse_event(int dwFlags, int dx, int dy, int dwData, UIntPtr dwExtraInfo);

		/// <summary>
		/// Writes only when debug logging is on, and copies the message to the console with a
		/// millisecond timestamp taken before the log call.
		/// </summary>
		private void WriteDebug(string msg)
		{
			if (_log.IsDebugEnabled)
			{
				DateTime now = DateTime.Now;
				_log.Debug(msg);
				Console.WriteLine($"{now.ToString("yyyy-MM-dd HH:mm:ss,fff")} {_log.Logger.Name} - {msg}");
			}
		}

		/// <summary>
		/// Errors are published rather than thrown, so Instance still returns an object even if
		/// setup failed partway.
		/// </summary>
		private DisplayManager()
		{
			try
			{
				IsApplicationClosing = false;
				IntercomForm.InitFirstStartSize();
				IsFullscreenMode = false;
				foreach (Screen screen in Screen.AllScreens)
				{
					// Screens attached after this point have no entry;
					// GetIntercomFormPreferredSize falls back to the saved setting for them.
					_intercomFormPreferredSizes.Add(screen, MainSettingsForm.Instance.AppSettings.IntercomFormSize);
				}
				EventManager.IncomingCallNotificationClicked += new IncomingCallNotificationClickedHandler(IncomingCallNotificationClicked);
				EventManager.MissedCallNotificationClicked += new MissedCallNotificationClickedHandler(MissedCallNotificationClicked);
				// SystemEvents events are static and keep this instance referenced;
				// CloseAllFormsAndExit unsubscribes them.
				SystemEvents.SessionSwitch += new SessionSwitchEventHandler(SystemEvents_SessionSwitch);
				SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);
				// A WinForms timer raises Tick on the UI thread. It is used one-shot: the tick
				// handler stops it first.
				_switchBackTimer = new System.Windows.Forms.Timer();
				_switchBackTimer.Tick += new EventHandler(_switchBackTimer_Tick);
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new Exception(ErrorMessages.DisplayManagerCreateError, ex));
			}
		}

		/// <summary>
		/// Builds a context menu with three entries: missed calls, settings and exit. It then shows
		/// the icon. Unlike the constructor, failure here is rethrown to the caller.
		/// </summary>
		public void CreateTrayIcon()
		{
			try
			{
				ContextMenuStrip contextMenu = new ContextMenuStrip();
				contextMenu.Items.Add(new ToolStripMenuItem(Messages.Missed, Resources.CallmissedGrayNormal, (EventHandler)delegate
				{
					EventManager.SetDisplayedEvents(EventManager.NotificationFormDisplayedEvents.MissedCallsAll);
				}));
				contextMenu.Items.Add(new ToolStripMenuItem(Messages.Settings, Resources.SettingsNormal, (EventHandler)delegate
				{
					if (!MainSettingsForm.Instance.Visible)
					{
						// With a live intercom window, the settings form is shown unowned.
						// Otherwise it is centred on the primary working area and owned by the
						// main window. Example: a 1920x1040 area at (0,0) and a 600x400 form give
						// location (660, 320).
						if (ActiveForm != null && !ActiveForm.IsDisposed)
						{
							MainSettingsForm.Instance.Owner = null;
							MainSettingsForm.Instance.Show();
						}
						else
						{
							Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
							Size size = MainSettingsForm.Instance.Size;
							MainSettingsForm.Instance.Location = new Point(workingArea.X + (workingArea.Width - size.Width) / 2, workingArea.Y + (workingArea.Height - size.Height) / 2);
							MainSettingsForm.Instance.Show(Program.MainWindow);
						}
					}
				}));
				contextMenu.Items.Add(new ToolStripMenuItem(Messages.Exit, null, (EventHandler)delegate
				{
					// Exit runs only after the confirmation dialog returns Yes; the using block
					// disposes the dialog either way.
					using (Form form = new CloseQuestionForm(null))
					{
						if (form.ShowDialog(Program.MainWindow) == DialogResult.Yes)
						{
							CloseAllFormsAndExit();
						}
					}
				}));
				_trayIcon = new NotifyIcon();
				_trayIcon.MouseClick += new MouseEventHandler(_trayIcon_MouseClick);
				_trayIcon.MouseDoubleClick += new MouseEventHandler(_trayIcon_MouseDoubleClick);
				_trayIcon.Icon = OEMResources.Items.NotifyIcon;
				_trayIcon.ContextMenuStrip = contextMenu;
				_trayIcon.Text = Application.ProductName;
				_trayIcon.Visible = true;
			}
			catch (Exception ex)
			{
				throw new Exception(ErrorMessages.DisplayManagerCreateTrayIconError, ex);
			}
		}

		/// <summary>
		/// Returns the size LayoutForms last computed for this screen, or the saved form size for
		/// screens not in the map.
		/// </summary>
		public Size GetIntercomFormPreferredSize(Screen screen)
		{
			if (_intercomFormPreferredSizes.ContainsKey(screen))
			{
				return _intercomFormPreferredSizes[screen];
			}
			return MainSettingsForm.Instance.AppSettings.IntercomFormSize;
		}

		/// <summary>
		/// The event's Source is cast to Intercom without checking, so the notification must come
		/// from an intercom.
		/// </summary>
		private void IncomingCallNotificationClicked(INotificationEvent evt)
		{
			Intercom intercom = (Intercom)(evt as BaseEvent).Source;
			ShowInSeparateForm(intercom, IntercomForm.IntercomFormExpandReason.NotificationClicked);
		}

		/// <summary>
		/// Opens the call log only when the missed call has a previewable record. Otherwise a
		/// warning is shown, but only if missed-call recording was enabled both for this intercom
		/// and globally. When recording is off, a click without a record does nothing.
		/// </summary>
		private void MissedCallNotificationClicked(INotificationEvent evt)
		{
			BaseRecord record = (evt as MissedCallEvent).Record;
			Intercom intercom = (Intercom)(evt as BaseEvent).Source;
			AppSettings appSettings = MainSettingsForm.Instance.AppSettings;
			bool missedCallRecordingEnabled = intercom.Settings.IsCallLogEnabled && appSettings.CallLogRecordMissedCalls;
			if (record != null && record.IsValidForPreviewing)
			{
				CallLogForm.Instance.ShowUp(EventManager.GetMissedCallsRecords(), intercom.Settings.Name);
			}
			else if (missedCallRecordingEnabled)
			{
				MsgBox.Show(null, Messages.FailedToCreateRecordForThisCall, MsgBoxLevel.Warning, null, MessageBoxButtons.OK, null);
			}
		}

		private void _trayIcon_MouseClick(object sender, MouseEventArgs e)
		{
			try
			{
				// Only left clicks are handled, and a click arriving while the previous one is
				// still processed is dropped.
				if (e.Button != MouseButtons.Left || _processingTrayIconMouseClick)
				{
					return;
				}
				_processingTrayIconMouseClick = true;
				// With several intercoms, the click shows the intercom list, placed above the tray
				// icon unless in full-screen mode. It opens a window only if none is visible. With
				// one intercom the click toggles: HideAll reports whether anything was visible,
				// and ShowOne runs only when nothing was.
				if (IntercomManager.Instance.IntercomCount > 1)
				{
					if (!IsFullscreenMode)
					{
						IntercomManager.Instance.SetIntercomListAboveTrayIcon(ActiveForm);
					}
					IntercomManager.Instance.ShowIntercomList();
					bool anyVisible = false;
					lock (_intercomFormsLock)
					{
						foreach (IntercomForm intercomForm in _intercomForms)
						{
							if (intercomForm.Visible)
							{
								anyVisible = true;
								break;
							}
						}
					}
					if (!anyVisible)
					{
						_lastOpened = DateTime.Now;
						ShowOne();
					}
				}
				else if (!HideAll())
				{
					ShowOne();
				}
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new Exception(ErrorMessages.DisplayManagerTrayIconClickError, ex));
			}
			finally
			{
				_processingTrayIconMouseClick = false;
			}
		}

		private void _trayIcon_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			// Hides everything only for a left double click with at least two intercoms. The
			// double click must also come 500 ms or more after the last single click that opened a
			// window, so the click pair that opened one does not close it again.
			if (e.Button == MouseButtons.Left && IntercomManager.Instance.IntercomCount >= 2 && !(DateTime.Now.Subtract(_lastOpened).TotalMilliseconds < 500.0))
			{
				HideAll();
			}
		}

		/// <summary>
		/// Hides the intercom list, the call log and every visible intercom form. It returns true
		/// if at least one form was visible. The per-screen map is cleared only in that case, and
		/// listeners are always told separate windows are allowed again.
		/// </summary>
		private bool HideAll()
		{
			bool anyHidden = false;
			IntercomManager.Instance.HideIntercomList();
			CallLogForm.Instance.Hide();
			try
			{
				_suppressActivationOn_IntercomForm_FormMinimized = true;
				// Exceptions from hiding are swallowed; the finally block still clears the
				// suppression flag so later minimizes behave normally.
				lock (_intercomFormsLock)
				{
					foreach (IntercomForm intercomForm in _intercomForms)
					{
						if (intercomForm.Visible)
						{
							anyHidden = true;
							intercomForm.Hide();
						}
					}
				}
			}
			catch
			{
			}
			finally
			{
				_suppressActivationOn_IntercomForm_FormMinimized = false;
			}
			if (anyHidden)
			{
				lock (_shownFormsLock)
				{
					_shownForms.Clear();
				}
			}
			if (CanShowInSeparateWindowChanged != null)
			{
				CanShowInSeparateWindowChanged(true);
			}
			return anyHidden;
		}

		/// <summary>
		/// Prefers re-showing the current active form if it is still alive and bound. Otherwise it
		/// opens the intercom selected in IntercomManager, and does nothing if none is selected.
		/// </summary>
		private void ShowOne()
		{
			if (ActiveForm != null && !ActiveForm.IsDisposed && ActiveForm.Intercom != null)
			{
				Screen preferredScreen = GetPreferredScreen(ActiveForm.Intercom);
				RegisterNewFormOnScreen(ActiveForm.Intercom, ActiveForm, preferredScreen);
				ActiveForm.ExpandAndRestoreInteraction(null, IntercomForm.IntercomFormExpandReason.TrayIconClick);
			}
			else if (IntercomManager.Instance.Selected != null)
			{
				ShowInSeparateForm(IntercomManager.Instance.Selected);
			}
		}

		/// <summary>
		/// In full-screen mode this defers to ShowInActiveForm, since only one window is used
		/// there. Otherwise the work is posted to UIContext. It reuses, in order: the active form
		/// if bound to inter, then any form bound to inter, then an unbound form, and only then
		/// creates a new one.
		/// </summary>
		public void ShowInSeparateForm(Intercom inter, IntercomForm.IntercomFormExpandReason showReason = IntercomForm.IntercomFormExpandReason.Unknown)
		{
			if (IsFullscreenMode)
			{
				ShowInActiveForm(inter, showReason);
				return;
			}
			UIContext.Post(delegate
			{
				try
				{
					LastMouseOwner = null;
					Screen preferredScreen = GetPreferredScreen(inter);
					if (ActiveForm != null && !ActiveForm.IsDisposed)
					{
						// Same intercom already in the active form: re-expand it if hidden, or
						// just reactivate it, without touching other forms.
						if (ActiveForm.Intercom == inter)
						{
							if (!ActiveForm.Visible)
							{
								RegisterNewFormOnScreen(inter, ActiveForm, preferredScreen);
								ActiveForm.ExpandAndRestoreInteraction(null, showReason);
							}
							else
							{
								ActiveForm.MakeActive(true, showReason);
							}
							return;
						}
						ActiveForm.MakeInactive();
					}
					// Holds the last form in list order whose Intercom is null; it is reused only
					// if no form is bound to inter.
					IntercomForm unboundForm = null;
					lock (_intercomFormsLock)
					{
						foreach (IntercomForm form in _intercomForms)
						{
							if (form.Intercom == inter)
							{
								if (!form.Visible)
								{
									RegisterNewFormOnScreen(inter, form, preferredScreen);
									form.ExpandAndRestoreInteraction(null, showReason);
								}
								ActiveForm = form;
								form.MakeActive(true, showReason);
								return;
							}
							if (form.Intercom == null)
							{
								unboundForm = form;
							}
						}
					}
					if (unboundForm != null)
					{
						ActiveForm = unboundForm;
					}
					else
					{
						ActiveForm = CreateForm(inter);
						lock (_intercomFormsLock)
						{
							_intercomForms.Add(ActiveForm);
						}
					}
					// The callback passed to SetIntercom selects the intercom in IntercomManager
					// and clears the incoming-sound indicator once the form has switched.
					ActiveForm.SetIntercom(inter, delegate(IntercomForm frm, Intercom intr)
					{
						IntercomManager.Instance.Select(intr);
						frm.ShowIncomingSoundState(false);
					});
					// The form is marked active and its screen registered before Show, so it is
					// already in the per-screen map when it appears.
					ActiveForm.MakeActive(false, showReason);
					RegisterNewFormOnScreen(inter, ActiveForm, preferredScreen);
					ActiveForm.Show();
				}
				catch (Exception ex)
				{
					ExceptionManager.Publish(new Exception(string.Format(ErrorMessages.DisplayManagerShowSeperateError, inter.Settings.ToString()), ex));
				}
			}, null);
		}

		/// <summary>
		/// Puts inter into the single active form, creating one if none is alive. In the search, a
		/// visible form already showing inter is only brought forward or made active. A hidden form
		/// bound to inter is released with ResetIntercom, so the active form can take that intercom
		/// over.
		/// </summary>
		public void ShowInActiveForm(Intercom inter, IntercomForm.IntercomFormExpandReason showReason = IntercomForm.IntercomFormExpandReason.Unknown)
		{
			UIContext.Post(delegate
			{
				try
				{
					if (ActiveForm == null || ActiveForm.IsDisposed)
					{
						ActiveForm = CreateForm(inter);
						lock (_intercomFormsLock)
						{
							_intercomForms.Add(ActiveForm);
						}
					}
					else
					{
						lock (_intercomFormsLock)
						{
							foreach (IntercomForm intercomForm in _intercomForms)
							{
								if (intercomForm.Intercom == inter)
								{
									if (ActiveForm == intercomForm)
									{
										// The active form shows inter but is hidden: break out and
										// fall through to rebind and show it.
										if (!ActiveForm.Visible)
										{
											break;
										}
										intercomForm.BringToFront();
										return;
									}
									if (intercomForm.Visible)
									{
										ActiveForm.MakeInactive();
										ActiveForm = intercomForm;
										intercomForm.MakeActive(true, showReason);
										return;
									}
									intercomForm.ResetIntercom();
									break;
								}
							}
						}
					}
					// An incoming call in full-screen mode arms the switch-back timer. The
					// intercom shown before this call is remembered before SetIntercom replaces
					// it. Example: HideOnInactivityTime 30 gives an interval of 30000 ms. Stopping
					// first restarts the countdown on each new call.
					if (IsFullscreenMode && ActiveForm.Visible && showReason == IntercomForm.IntercomFormExpandReason.IncomingCall)
					{
						_switchBackTimer.Stop();
						if (inter.Settings.HideOnInactivity)
						{
							if (_switchBackIntercom == null)
							{
								_switchBackIntercom = ActiveForm.Intercom;
							}
							_switchBackTimer.Interval = inter.Settings.HideOnInactivityTime * 1000;
							_switchBackTimer.Start();
						}
					}
					ActiveForm.SetIntercom(inter, delegate(IntercomForm frm, Intercom intr)
					{
						IntercomManager.Instance.Select(intr);
						frm.ShowIncomingSoundState(false);
					});
					ActiveForm.MakeActive(false, showReason);
					if (!ActiveForm.Visible)
					{
						ActiveForm.Show();
					}
				}
				catch (Exception ex)
				{
					ExceptionManager.Publish(new Exception(string.Format(ErrorMessages.DisplayManagerShowActiveError, inter.Settings.ToString()), ex));
				}
			}, null);
		}

		/// <summary>
		/// Creates a fresh form for every intercom, registers it on its configured screen and
		/// places it so it does not overlap the others. It then shows them and discards unbound
		/// leftovers. Does nothing for an empty list.
		/// </summary>
		public void ShowInSeparateForms(List<Intercom> intercoms)
		{
			try
			{
				if (intercoms.Count == 0)
				{
					return;
				}
				int restoredCount = 0;
				// restoredCount is captured by the callback and also reused by the show loop
				// below. Whenever it reaches intercoms.Count inside the callback, the sending form
				// is made active through UIContext.
				IntercomFormSwitchedToIntercom onSwichedFromSettings = delegate(IntercomForm sender, Intercom intercom)
				{
					restoredCount++;
					if (restoredCount == intercoms.Count)
					{
						UIContext.Post(delegate
						{
							lock (_intercomFormsLock)
							{
								ActiveForm = sender;
								ActiveForm.MakeActive();
							}
						}, null);
					}
				};
				foreach (Intercom inter in intercoms)
				{
					IntercomForm intercomForm = CreateForm(inter);
					Screen screenFromIndex = GetScreenFromIndex(inter.Settings.DisplayId);
					intercomForm.SetIntercom(inter, onSwichedFromSettings);
					lock (_shownFormsLock)
					{
						if (!_shownForms.ContainsKey(screenFromIndex))
						{
							_shownForms.Add(screenFromIndex, new List<IntercomForm>());
						}
						if (!_shownForms[screenFromIndex].Contains(intercomForm))
						{
							_shownForms[screenFromIndex].Add(intercomForm);
						}
					}
					lock (_intercomFormsLock)
					{
						if (!_intercomForms.Contains(intercomForm))
						{
							_intercomForms.Add(intercomForm);
						}
					}
					PlaceNonOverlaping(intercomForm);
				}
				restoredCount = 0;
				lock (_intercomFormsLock)
				{
					// Every matching form but the last one counted is made inactive, so the final
					// one stays active. Unbound forms are closed and removed; i-- keeps the index
					// on the element that shifted into slot i.
					for (int i = 0; i < _intercomForms.Count; i++)
					{
						IntercomForm form = _intercomForms[i];
						if (intercoms.Contains(form.Intercom))
						{
							form.Show();
							restoredCount++;
							if (restoredCount < intercoms.Count)
							{
								form.MakeInactive();
							}
							form.TopMost = MainSettingsForm.Instance.AppSettings.ShowTopMost;
						}
						else if (form.Intercom == null)
						{
							_intercomForms.Remove(form);
							form.Close();
							form.Dispose();
							i--;
						}
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new Exception(ErrorMessages.DisplayManagerShowAllSeperateError, ex));
			}
		}

		/// <summary>
		/// Closes and disposes the form bound to inter and returns it, or returns null if none is
		/// bound. In full-screen mode the active form is not closed; it is rebound to the selected
		/// intercom instead.
		/// </summary>
		public IntercomForm CloseFormFor(Intercom inter)
		{
			Screen screen = null;
			IntercomForm intercomForm = null;
			try
			{
				lock (_intercomFormsLock)
				{
					foreach (IntercomForm form in _intercomForms)
					{
						if (form.Intercom == inter)
						{
							intercomForm = form;
							break;
						}
					}
				}
				if (intercomForm != null)
				{
					if (IsFullscreenMode && intercomForm == ActiveForm && IntercomManager.Instance.Selected != null)
					{
						ShowInActiveForm(IntercomManager.Instance.Selected);
					}
					else
					{
						lock (_intercomFormsLock)
						{
							_intercomForms.Remove(intercomForm);
						}
						lock (_shownFormsLock)
						{
							foreach (Screen key in _shownForms.Keys)
							{
								if (_shownForms[key].Contains(intercomForm))
								{
									_shownForms[key].Remove(intercomForm);
									screen = key;
									break;
								}
							}
						}
						if (screen != null && _shownForms[screen].Count == 0)
						{
							_shownForms.Remove(screen);
						}
						// Detaches the settings form from its owner first, because in WinForms
						// closing an owner also closes its owned forms.
						if (MainSettingsForm.Instance.Owner == intercomForm)
						{
							MainSettingsForm.Instance.Owner = null;
						}
						intercomForm.Close();
						intercomForm.Dispose();
					}
				}
				// If the active form was just disposed, activation moves to the selected
				// intercom's form. Without one, full-screen mode ends, since no maximized window
				// remains.
				if (ActiveForm != null && ActiveForm.IsDisposed)
				{
					ActiveForm = null;
					ActiveForm = GetFormFor(IntercomManager.Instance.Selected);
					if (ActiveForm != null)
					{
						ActiveForm.MakeActive();
					}
					else
					{
						IsFullscreenMode = false;
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new Exception(ErrorMessages.DisplayManagerCloseFormError, ex));
			}
			return intercomForm;
		}

		/// <summary>
		/// One-shot: the timer is stopped on the first tick. The remembered intercom is restored
		/// into the active form only if still in full-screen mode and no talk is in progress. The
		/// remembered intercom is cleared in every case.
		/// </summary>
		private void _switchBackTimer_Tick(object sender, EventArgs e)
		{
			if (_switchBackTimer.Enabled)
			{
				_switchBackTimer.Stop();
				if (IsFullscreenMode && _switchBackIntercom != null && !IntercomManager.Instance.IsTalkOn)
				{
					ActiveForm.SetIntercom(_switchBackIntercom, delegate(IntercomForm frm, Intercom intr)
					{
						// Selection is applied only when the form is visible and not minimizing.
						if (frm.Visible && frm.CurrentState != IntercomForm.IntercomFormState.Minimizing)
						{
							IntercomManager.Instance.Select(intr);
							frm.ShowIncomingSoundState(false);
						}
					});
				}
				_switchBackIntercom = null;
			}
		}

		public IntercomForm GetFormFor(Intercom inter)
		{
			if (inter == null)
			{
				return null;
			}
			lock (_intercomFormsLock)
			{
				foreach (IntercomForm intercomForm in _intercomForms)
				{
					if (intercomForm.Intercom == inter)
					{
						return intercomForm;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Maps a zero-based display index to a screen; out-of-range or negative values fall back
		/// to the primary screen. Example: with two screens, index 2 or -1 gives the primary
		/// screen.
		/// </summary>
		public Screen GetScreenFromIndex(int displayId)
		{
			Screen[] allScreens = Screen.AllScreens;
			if (allScreens.Length > displayId && displayId >= 0)
			{
				return allScreens[displayId];
			}
			return Screen.PrimaryScreen;
		}

		private void RegisterNewFormOnScreen(Intercom inter, IntercomForm form, Screen screen)
		{
			if (!_shownForms.ContainsKey(screen))
			{
				_shownForms.Add(screen, new List<IntercomForm>());
			}
			if (!_shownForms[screen].Contains(form))
			{
				_shownForms[screen].Add(form);
			}
			// Screens are compared by DeviceName, so UsedScreen is reassigned only when the device
			// actually differs.
			if (form.UsedScreen.DeviceName != screen.DeviceName)
			{
				form.UsedScreen = screen;
			}
		}

		/// <summary>
		/// Returns the configured screen unless the first form registered there is maximized. In
		/// that case it returns the first other screen that is free or not maximized. If none is
		/// found, it returns the configured screen anyway. Any exception gives the primary screen.
		/// </summary>
		private Screen GetPreferredScreen(Intercom inter)
		{
			Screen screen = GetScreenFromIndex(inter.Settings.DisplayId);
			try
			{
				lock (_shownFormsLock)
				{
					if (!_shownForms.ContainsKey(screen) || (_shownForms.ContainsKey(screen) && _shownForms[screen][0].WindowState != FormWindowState.Maximized))
					{
						return screen;
					}
				}
				foreach (Screen otherScreen in Screen.AllScreens)
				{
					if (otherScreen != screen)
					{
						lock (_shownFormsLock)
						{
							if (!_shownForms.ContainsKey(otherScreen) || (_shownForms.ContainsKey(otherScreen) && _shownForms[otherScreen][0].WindowState != FormWindowState.Maximized))
							{
								return otherScreen;
							}
						}
					}
				}
				return screen;
			}
			catch
			{
				return Screen.PrimaryScreen;
			}
		}

		/// <summary>
		/// Every form is created here, so each one is wired to this class's handlers for hover,
		/// minimize, maximize, activation, resize and screen changes.
		/// </summary>
		private IntercomForm CreateForm(Intercom inter)
		{
			IntercomForm intercomForm = new IntercomForm();
			intercomForm.UsedScreen = GetPreferredScreen(inter);
			intercomForm.MouseEnter += new EventHandler(IntercomForm_MouseEnter);
			intercomForm.FormMinimized += new FormMinimizedHandler(IntercomForm_FormMinimized);
			intercomForm.FormMaximized += new FormMaximizedHandler(IntercomForm_FormMaximized);
			intercomForm.FormUnmaximized += new FormUnmaximizedHandler(IntercomForm_FormUnmaximized);
			intercomForm.Activated += new EventHandler(IntercomForm_Activated);
			intercomForm.Deactivate += new EventHandler(IntercomForm_Deactivate);
			intercomForm.FormResized += new IntercomFormResizedHandler(IntercomForm_FormResized);
			intercomForm.ScreenChanged += new IntercomFormScreenChangedHandler(IntercomForm_ScreenChanged);
			return intercomForm;
		}

		/// <summary>
		/// Hover activation: when the app has focus, settings are hidden and no talk is running,
		/// pointing at another form makes it the active one. Pointing at the already active
		/// maximized form re-anchors the intercom list for full screen. LastMouseOwner is updated
		/// regardless.
		/// </summary>
		private void IntercomForm_MouseEnter(object sender, EventArgs e)
		{
			try
			{
				LastMouseOwner = sender as IntercomForm;
				if (IsApplicationActive && !MainSettingsForm.Instance.Visible && !IntercomManager.Instance.IsTalkOn)
				{
					IntercomForm intercomForm = sender as IntercomForm;
					if (intercomForm != null && ActiveForm != sender)
					{
						if (ActiveForm != null && !ActiveForm.IsDisposed)
						{
							ActiveForm.MakeInactive();
						}
						ActiveForm = intercomForm;
						ActiveForm.MakeActive();
					}
					else if (ActiveForm == sender && ActiveForm.WindowState == FormWindowState.Maximized)
					{
						IntercomManager.Instance.SetIntercomListFullScreen(ActiveForm);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new Exception(ErrorMessages.DisplayManager_MouseEnterError, ex));
			}
		}

		/// <summary>
		/// Takes the minimized form out of the per-screen map, dropping its screen entry once that
		/// list is empty. The first other visible form then becomes active. With no other visible
		/// form, the active form stays unchanged.
		/// </summary>
		private void IntercomForm_FormMinimized(IntercomForm form)
		{
			try
			{
				if (_suppressActivationOn_IntercomForm_FormMinimized)
				{
					return;
				}
				Screen screen = null;
				lock (_shownFormsLock)
				{
					foreach (KeyValuePair<Screen, List<IntercomForm>> shownForm in _shownForms)
					{
						if (shownForm.Value.Contains(form))
						{
							shownForm.Value.Remove(form);
							screen = shownForm.Key;
							break;
						}
					}
				}
				lock (_shownFormsLock)
				{
					if (screen != null && _shownForms[screen].Count == 0)
					{
						_shownForms.Remove(screen);
					}
				}
				lock (_intercomFormsLock)
				{
					foreach (IntercomForm intercomForm in _intercomForms)
					{
						if (intercomForm != form && intercomForm.Visible)
						{
							form.MakeInactive();
							ActiveForm = intercomForm;
							intercomForm.MakeActive();
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new Exception(ErrorMessages.DisplayManager_FormMinimizedError, ex));
			}
		}

		/// <summary>
		/// Entering full screen: every other visible form is hidden while minimize handling is
		/// suppressed. The per-screen map is cut down to this form on its screen, and other
		/// screens' entries are removed. Notifications move to full-screen placement, and listeners
		/// are told separate windows are not allowed.
		/// </summary>
		private void IntercomForm_FormMaximized(IntercomForm form)
		{
			try
			{
				List<Screen> otherScreens = new List<Screen>();
				lock (_intercomFormsLock)
				{
					try
					{
						_suppressActivationOn_IntercomForm_FormMinimized = true;
						foreach (IntercomForm intercomForm in _intercomForms)
						{
							if (intercomForm != form && intercomForm.Visible)
							{
								intercomForm.Hide();
							}
						}
					}
					catch
					{
					}
					finally
					{
						_suppressActivationOn_IntercomForm_FormMinimized = false;
					}
					if (_shownForms.ContainsKey(form.UsedScreen))
					{
						_shownForms[form.UsedScreen].RemoveAll((IntercomForm x) => x != form);
					}
					// Keys are collected first and removed afterwards, because a Dictionary cannot
					// be modified while it is enumerated.
					foreach (Screen key in _shownForms.Keys)
					{
						if (key.DeviceName != form.UsedScreen.DeviceName)
						{
							otherScreens.Add(key);
						}
					}
					foreach (Screen item in otherScreens)
					{
						_shownForms.Remove(item);
					}
				}
				IsFullscreenMode = true;
				EventManager.SetNotificationFormFullScreen(form);
				if (CanShowInSeparateWindowChanged != null)
				{
					CanShowInSeparateWindowChanged(false);
				}
				if (CallLogForm.Instance.Visible)
				{
					CallLogForm.Instance.Owner = form;
					CallLogForm.Instance.TopMost = true;
				}
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new Exception(ErrorMessages.DisplayManager_FormMaximizedError, ex));
			}
		}

		/// <summary>
		/// Leaving full screen re-places the form so it does not cover others. Notifications return
		/// above the tray icon, and the call log goes back to the saved top-most setting.
		/// </summary>
		private void IntercomForm_FormUnmaximized(IntercomForm form)
		{
			try
			{
				PlaceNonOverlaping(form);
				IsFullscreenMode = false;
				EventManager.SetNotificationFormAboveTrayIcon(form);
				if (CanShowInSeparateWindowChanged != null)
				{
					CanShowInSeparateWindowChanged(true);
				}
				if (CallLogForm.Instance.Visible)
				{
					CallLogForm.Instance.Owner = null;
					CallLogForm.Instance.TopMost = MainSettingsForm.Instance.AppSettings.ShowTopMost;
				}
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new Exception(ErrorMessages.DisplayManager_FormUnmaximizedError, ex));
			}
		}

		/// <summary>
		/// Any form gaining focus marks the app active, unmutes IntercomManager and turns off
		/// call-log audio. During a talk, the active form is only reassigned, without MakeInactive
		/// or MakeActive calls.
		/// </summary>
		private void IntercomForm_Activated(object sender, EventArgs e)
		{
			try
			{
				_activeWindowsCount++;
				IsApplicationActive = true;
				IntercomManager.Instance.IsMute = false;
				CallLogForm.Instance.IsAudioOn = false;
				if (!MainSettingsForm.Instance.Visible && !IntercomManager.Instance.IsTalkOn)
				{
					if (ActiveForm != null && sender != ActiveForm)
					{
						ActiveForm.MakeInactive();
						ActiveForm = sender as IntercomForm;
						ActiveForm.MakeActive();
					}
				}
				else if (!MainSettingsForm.Instance.Visible && IntercomManager.Instance.IsTalkOn)
				{
					ActiveForm = sender as IntercomForm;
				}
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new Exception(ErrorMessages.DisplayManager_ActivatedError, ex));
			}
		}

		private void IntercomForm_Deactivate(object sender, EventArgs e)
		{
			_activeWindowsCount--;
			if (_activeWindowsCount < 1)
			{
				IsApplicationActive = false;
			}
		}

		/// <summary>
		/// The new size is saved to settings and applied to every other form. Each form, the sender
		/// included, is then pulled back inside its used screen.
		/// </summary>
		private void IntercomForm_FormResized(IntercomForm sender)
		{
			try
			{
				MainSettingsForm.Instance.AppSettings.IntercomFormSize = sender.Size;
				lock (_intercomFormsLock)
				{
					foreach (IntercomForm intercomForm in _intercomForms)
					{
						if (intercomForm != sender)
						{
							intercomForm.ResizeTo(sender.Size);
							intercomForm.Update();
						}
						intercomForm.PlaceWindowInUsedScreen();
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new Exception(ErrorMessages.DisplayManager_FormResizedError, ex));
			}
		}

		/// <summary>
		/// Moves the form from the old screen's list to its new UsedScreen list, dropping the old
		/// entry if it became empty.
		/// </summary>
		private void IntercomForm_ScreenChanged(IntercomForm sender, Screen oldScreen)
		{
			try
			{
				lock (_shownFormsLock)
				{
					if (_shownForms.ContainsKey(oldScreen))
					{
						_shownForms[oldScreen].Remove(sender);
						if (_shownForms[oldScreen].Count == 0)
						{
							_shownForms.Remove(oldScreen);
						}
					}
					if (!_shownForms.ContainsKey(sender.UsedScreen))
					{
						_shownForms.Add(sender.UsedScreen, new List<IntercomForm>());
					}
					if (!_shownForms[sender.UsedScreen].Contains(sender))
					{
						_shownForms[sender.UsedScreen].Add(sender);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new Exception(ErrorMessages.DisplayManager_ScreenChangedError, ex));
			}
		}

		/// <summary>
		/// Tiles forms in a square grid of 1, 4, 9 or 16 cells, and shrinks them only if they would
		/// not fit. Example: three 400x300 forms on a 1920x1040 area give 4 cells, 2 columns and 2
		/// rows. Scale is min(1920/400/2, 1040/300/2), about 1.73, which is not below 1, so the
		/// size is kept. The grid starts at x = (1920-800)/2 = 560.
		/// </summary>
		private void LayoutForms(List<IntercomForm> formList, Screen screen)
		{
			try
			{
				if (formList.Count == 0)
				{
					return;
				}
				// Several forms cannot share a screen maximized, so they are restored to windows.
				// A single maximized form is left as it is.
				if (formList.Count > 1)
				{
					foreach (IntercomForm item in formList)
					{
						if (item.WindowState == FormWindowState.Maximized)
						{
							item.ToWindow();
						}
					}
				}
				else if (formList[0].WindowState == FormWindowState.Maximized)
				{
					return;
				}
				int gridCells = 1;
				if (formList.Count > 1 && formList.Count < 5)
				{
					gridCells = 4;
				}
				else if (formList.Count > 4 && formList.Count < 10)
				{
					gridCells = 9;
				}
				else if (formList.Count > 9)
				{
					gridCells = 16;
				}
				int columns = (int)Math.Sqrt(gridCells);
				int rows = (int)Math.Ceiling((double)formList.Count / (double)columns);
				Size size = MainSettingsForm.Instance.AppSettings.IntercomFormSize;
				if (size.Width == 0 || size.Height == 0)
				{
					size = IntercomForm.FirstStartSize;
				}
				Size workingSize = new Size(screen.WorkingArea.Width, screen.WorkingArea.Height);
				double scale = Math.Min((double)workingSize.Width / (double)size.Width / (double)columns, (double)workingSize.Height / (double)size.Height / (double)rows);
				_intercomFormPreferredSizes[screen] = ((!(scale < 1.0)) ? size : new Size((int)((double)size.Width * scale), (int)((double)size.Height * scale)));
				int startX = screen.WorkingArea.X + (workingSize.Width - _intercomFormPreferredSizes[screen].Width * columns) / 2;
				int startY = screen.WorkingArea.Y + (workingSize.Height - _intercomFormPreferredSizes[screen].Height * rows) / 2;
				int x = startX;
				int y = startY;
				int column = 1;
				foreach (IntercomForm form in formList)
				{
					if (!form.Size.Equals(_intercomFormPreferredSizes[screen]))
					{
						form.ResizeTo(_intercomFormPreferredSizes[screen]);
					}
					form.SetLocation(x, y);
					if (column == columns)
					{
						column = 1;
						x = startX;
						// Steps are size minus one pixel, so neighbouring windows share a
						// one-pixel border.
						y += _intercomFormPreferredSizes[screen].Height - 1;
					}
					else
					{
						column++;
						x += _intercomFormPreferredSizes[screen].Width - 1;
					}
				}
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format(ErrorMessages.DisplayManagerLayoutFormsError, screen.DeviceName), ex);
			}
		}

		/// <summary>
		/// Starts from the intercom's saved window location, or (0,0) for an unbound form, at the
		/// saved form size. For each other visible form, a position overlapping more than 95% of
		/// that form is moved diagonally off it. Example: a 400x300 size moves by (20, 15) from the
		/// other form's location.
		/// </summary>
		public void PlaceNonOverlaping(IntercomForm form)
		{
			double maxOverlap = 0.95;
			Size size = MainSettingsForm.Instance.AppSettings.IntercomFormSize;
			if (size.Width == 0 || size.Height == 0)
			{
				size = IntercomForm.FirstStartSize;
			}
			Point point = ((form.Intercom == null) ? Point.Empty : form.Intercom.Settings.WindowLocation);
			lock (_intercomFormsLock)
			{
				foreach (IntercomForm intercomForm in _intercomForms)
				{
					if (intercomForm == form || !intercomForm.Visible)
					{
						continue;
					}
					Rectangle candidate = new Rectangle(point, size);
					Rectangle otherBounds = new Rectangle(intercomForm.Location, size);
					Rectangle overlap = Rectangle.Intersect(candidate, otherBounds);
					double area = (double)(candidate.Width * candidate.Height);
					double overlapArea = (double)(overlap.Width * overlap.Height);
					if (overlapArea / area > maxOverlap)
					{
						double shift = 1.0 - maxOverlap;
						int offsetX = (int)((double)candidate.Width * shift);
						int offsetY = (int)((double)candidate.Height * shift);
						point = new Point(otherBounds.X + offsetX, otherBounds.Y + offsetY);
					}
				}
			}
			Rectangle bounds = new Rectangle(point, size);
			bool movedIntoView = false;
			Rectangle virtualScreen = SystemInformation.VirtualScreen;
			// If the bounds leave the virtual screen, a position past its right or bottom edge is
			// pulled back by one working-area width or height and clamped at 0. Example: X 4000 on
			// a 3840-wide desktop with a 1920 screen becomes 2080.
			if (!virtualScreen.Contains(bounds))
			{
				movedIntoView = true;
				int dx = ((point.X >= virtualScreen.Width) ? (-form.UsedScreen.WorkingArea.Width) : 0);
				int dy = ((point.Y >= virtualScreen.Height) ? (-form.UsedScreen.WorkingArea.Height) : 0);
				if (dx != 0 || dy != 0)
				{
					point = new Point(Math.Max(0, point.X + dx), Math.Max(0, point.Y + dy));
				}
			}
			form.ResizeTo(size);
			form.SetLocation(point.X, point.Y);
			// The video handle is reinitialised whenever the bounds were outside the virtual
			// screen, even if no shift was applied.
			if (movedIntoView && form.Intercom != null)
			{
				form.Intercom.ReinitPlayWndHandle();
			}
		}

		public void UpdateFuncButtonsForIntercom(Intercom inter)
		{
			IntercomForm form = GetFormFor(inter);
			// Skipped when the form has no window handle yet or is disposed.
			if (form != null && form.IsHandleCreated && !form.IsDisposed)
			{
				form.SetFuncButtons();
			}
		}

		private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
		{
			_log.Info("DisplayManager: SessionSwitch -> " + e.Reason);
			switch (e.Reason)
			{
			case SessionSwitchReason.SessionLogoff:
			case SessionSwitchReason.SessionLock:
				// Locking or logging off disconnects every intercom. Unlocking or logging on
				// reconnects them in the background.
				IntercomManager.Instance.DisconnectAll();
				break;
			case SessionSwitchReason.SessionLogon:
			case SessionSwitchReason.SessionUnlock:
				ThreadPool.QueueUserWorkItem(delegate
				{
					// The thread-pool thread gets the application culture, so the localized status
					// text matches the rest of the UI. It then waits 5000 ms before ConnectAll.
					Thread.CurrentThread.CurrentUICulture = (Thread.CurrentThread.CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture);
					lock (_intercomFormsLock)
					{
						foreach (IntercomForm intercomForm in _intercomForms)
						{
							intercomForm.UpdateStatusText(Messages.ImageLoading);
						}
					}
					Thread.Sleep(5000);
					IntercomManager.Instance.ConnectAll();
				}, null);
				break;
			}
		}

		/// <summary>
		/// Re-places visible forms at once. After 5000 ms on a pool thread, it posts back to the UI
		/// context to reinitialise the video handle of every visible bound form.
		/// </summary>
		private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
		{
			lock (_intercomFormsLock)
			{
				foreach (IntercomForm intercomForm in _intercomForms)
				{
					if (intercomForm.Visible)
					{
						PlaceNonOverlaping(intercomForm);
					}
				}
			}
			ThreadPool.QueueUserWorkItem(delegate
			{
				Thread.Sleep(5000);
				UIContext.Post(delegate
				{
					lock (_intercomFormsLock)
					{
						foreach (IntercomForm intercomForm in _intercomForms)
						{
							if (intercomForm.Visible && intercomForm.Intercom != null)
							{
								intercomForm.Intercom.ReinitPlayWndHandle();
							}
						}
					}
				}, null);
			}, null);
		}

		public void TurnScreensOn()
		{
			// No user32 (Mono): nothing to wake.
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				return;
			// A relative mouse move of one pixel down and then back, 40 ms apart, leaves the
			// cursor where it was.
			mouse_event(MOUSEEVENTF_MOVE, 0, 1, 0, UIntPtr.Zero);
			Thread.Sleep(40);
			mouse_event(MOUSEEVENTF_MOVE, 0, -1, 0, UIntPtr.Zero);
		}

		public void UpdateTopMostProperty(bool topMost)
		{
			foreach (IntercomForm intercomForm in _intercomForms)
			{
				intercomForm.TopMost = topMost;
			}
		}

		/// <summary>
		/// Order matters here. Settings are written before the settings form is disposed, and forms
		/// are closed before the managers they use are shut down. The tray icon is hidden before
		/// disposal, which removes it from the notification area straight away.
		/// </summary>
		public void CloseAllFormsAndExit()
		{
			try
			{
				Program.LaunchClosingProcess();
				IsApplicationClosing = true;
				// Static system events would otherwise keep calling into this instance while the
				// application shuts down.
				SystemEvents.SessionSwitch -= new SessionSwitchEventHandler(SystemEvents_SessionSwitch);
				SystemEvents.DisplaySettingsChanged -= new EventHandler(SystemEvents_DisplaySettingsChanged);
				EventManager.IncomingCallNotificationClicked -= new IncomingCallNotificationClickedHandler(IncomingCallNotificationClicked);
				EventManager.MissedCallNotificationClicked -= new MissedCallNotificationClickedHandler(MissedCallNotificationClicked);
				MainSettingsForm.Instance.AppSettings.Write();
				MainSettingsForm.Instance.MainSettingsForm_FormClosing(null, new FormClosingEventArgs(CloseReason.None, false));
				MainSettingsForm.Instance.Dispose();
				CallLogForm.Instance.Close(true);
				lock (_intercomFormsLock)
				{
					foreach (IntercomForm intercomForm in _intercomForms)
					{
						if (!intercomForm.IsDisposed)
						{
							intercomForm.Close();
							intercomForm.Dispose();
						}
					}
				}
				EventManager.ShutDown();
				ArchiveRecordManager.ShutDown();
				RecordingManager.Instance.Deinitialize();
				IntercomManager.Instance.Dispose();
				if (_trayIcon != null)
				{
					_trayIcon.Visible = false;
					_trayIcon.Dispose();
				}
				Application.Exit();
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new Exception(ErrorMessages.DisplayManagerExitError, ex));
			}
		}
	}
}
