/*
 * Dialog for attaching actions to camera events, grouped by camera group. On load it reads the
 * settings table from EventManager and the groups that have monitored cameras. Choosing a group
 * rebuilds a two-level tree of cameras and their events, and choosing an event fills the action
 * grid. Two hashtables link tree nodes to their connection or event. Adding, editing and removing
 * actions updates both the event object and the settings table, whose rows are matched by camera
 * ID, signal type and action type. Ok and Cancel either switch the current group or restore the
 * one active at load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Peldatro.Camera;
using Peldatro.Camera.Helpers;
using Peldatro.CamManager;
using EventManager;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace RenveBex
{
	public partial class EventForm : Form
	{
		private IContainer components;

		/// <summary>
		/// Set by Cancel_Click so FormClosingEv knows the group restore has already run and does
		/// not click Cancel again.
		/// </summary>
		private bool CancelClick;

		private System.Windows.Forms.Button Cancel;

		private System.Windows.Forms.Button Ok;

		/// <summary>
		/// One row per configured action, keyed by CameraID, CameraSignalType and SignalActionType.
		/// Rows are added, updated and deleted in place.
		/// </summary>
		private DataTable settings;

		/// <summary>
		/// Name of the group flagged as selected when the form loaded. Cancel switches back to it;
		/// it stays null if no listed group carries the flag.
		/// </summary>
		private string initialSelectedGroup;

		private ToolTip btnToolTip;

		private System.Windows.Forms.Button btShowDeviceSettingsWindow;

		private System.Windows.Forms.Label lblUserRestricted;

		/// <summary>
		/// Maps each level-0 camera node to its CamConnection. GetCamFromTree uses it to find the
		/// camera for any selected node.
		/// </summary>
		private System.Collections.Hashtable TreeNodeConnection = new System.Collections.Hashtable();

		/// <summary>
		/// Maps each level-1 event node to the ICamEvent that holds that event's actions. Every
		/// add, edit, remove and test handler looks up the selected node here.
		/// </summary>
		private System.Collections.Hashtable TreeNodeICamEvent = new System.Collections.Hashtable();

		private System.Windows.Forms.Label label13;

		/// <summary>
		/// The same table this form edits, so callers see every add, edit and delete made in the
		/// dialog.
		/// </summary>
		public DataTable Settings => settings;

		private System.Windows.Forms.ComboBox cbEventsGroups;

		private System.Windows.Forms.Button btEditAction;

		private XCtrls.BitmapButton bbR4Start;

		private XCtrls.BitmapButton bbR2Start;

		private XCtrls.BitmapButton bbR3Start;

		private XCtrls.BitmapButton bbR5Start;

		private XCtrls.BitmapButton bbR1Start;

		private System.Windows.Forms.DataGridView ActionView;

		private System.Windows.Forms.Button btRemoveAction;

		private DataGridViewTextBoxColumn colAction;

		private DataGridViewTextBoxColumn colActionType;

		private DataGridViewTextBoxColumn colDescription;

		private System.Windows.Forms.Button btInsAction;

		private System.Windows.Forms.TreeView CamTreeView;

		public EventForm()
		{
			InitializeComponent();
			Icon = OEMResources.Items.FormIcon;
		}

		private void InitForm(object sender, EventArgs e)
		{
			// Loaded before the combo box is filled, because selecting a combo item rebuilds the
			// tree, and that reads this table through GetEventForCameraByType.
			settings = EventManager.EventManager.Instance.GetSettings();
			List<string> list = new List<string>();
			DataView dataViewForTable = Peldatro.ViewManager.ViewManager.instance.GetDataViewForTable("Groups");
			dataViewForTable.Sort = "GroupName ASC";
			for (int i = 0; i < dataViewForTable.Count; i++)
			{
				DataRowView dataRowView = dataViewForTable[i];
				// Only groups with at least one CameraMonitor row are offered. Empty groups are
				// skipped even when flagged as selected.
				if (Peldatro.ViewManager.ViewManager.instance.FindTableRow("CameraMonitor", "GroupID = " + Convert.ToString(dataRowView["GroupID"])))
				{
					list.Add(Convert.ToString(dataRowView["GroupName"]));
					// If several listed groups carry the flag, the last one in GroupName order
					// wins.
					if (Convert.ToInt32(dataRowView["IsSelected"]) == 1)
					{
						initialSelectedGroup = list[list.Count - 1];
					}
				}
			}
			// The GroupName sort above only sets the scan order. The displayed order comes from
			// CompareGroupsNames.
			list.Sort((string s1, string s2) => Peldatro.ViewManager.ViewManager.CompareGroupsNames(s1, s2));
			foreach (string item in list)
			{
				cbEventsGroups.Items.Add(item);
			}
			if (initialSelectedGroup != null)
			{
				// Setting the selection raises SelectedIndexChanged, which builds the camera tree
				// for this group.
				cbEventsGroups.SelectedItem = initialSelectedGroup;
			}
			else if (cbEventsGroups.Items.Count > 0)
			{
				cbEventsGroups.SelectedIndex = 0;
			}
			InitActionGrid();
			InitToolTip();
			TestButton();
		}

		private void InitToolTip()
		{
			btnToolTip.SetToolTip(btEditAction, MainAppMessages.EventEditToolTip);
			btnToolTip.SetToolTip(btInsAction, MainAppMessages.EventAddToolTip);
			btnToolTip.SetToolTip(btRemoveAction, MainAppMessages.EventRemoveToolTip);
			btnToolTip.SetToolTip(btShowDeviceSettingsWindow, MainAppMessages.EventOptionsToolTip);
			btnToolTip.SetToolTip(bbR1Start, MainAppMessages.EventTestToolTip);
			btnToolTip.SetToolTip(bbR2Start, MainAppMessages.EventTestToolTip);
			btnToolTip.SetToolTip(bbR3Start, MainAppMessages.EventTestToolTip);
			btnToolTip.SetToolTip(bbR4Start, MainAppMessages.EventTestToolTip);
			btnToolTip.SetToolTip(bbR5Start, MainAppMessages.EventTestToolTip);
			// Delay in milliseconds before a tooltip shows again when the pointer moves to another
			// button.
			btnToolTip.ReshowDelay = 1000;
		}

		private void InitActionGrid()
		{
			// Any change in grid row count keeps the five test buttons matched to the rows.
			ActionView.RowsAdded += ActionView_RowsAdded;
			ActionView.RowsRemoved += ActionView_RowsRemoved;
			ShowHideTestActionBtn();
		}

		private void ActionView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
		{
			ShowHideTestActionBtn();
		}

		private void ActionView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
		{
			ShowHideTestActionBtn();
		}

		private void ShowHideTestActionBtn()
		{
			// Each of the five test buttons sits beside one grid row and is found by its Name.
			// With 3 rows, bbR1Start to bbR3Start are shown and bbR4Start and bbR5Start are
			// hidden. With more than 5 rows, visibility is left unchanged.
			if (ActionView.Rows.Count <= 5)
			{
				for (int i = 0; i < 5; i++)
				{
					if (i <= ActionView.Rows.Count - 1)
					{
						Controls["bbR" + Convert.ToString(i + 1) + "Start"].Visible = true;
					}
					else
					{
						Controls["bbR" + Convert.ToString(i + 1) + "Start"].Visible = false;
					}
				}
			}
		}

		private void TestButton()
		{
			// Recomputes every action button's enabled state from the tree selection and grid
			// selection. It runs after each selection, click, add and remove.
			TreeNode selectedNode = CamTreeView.SelectedNode;
			IAMCamera camFromTree = GetCamFromTree(CamTreeView);
			ICamEvent camEvent = (ICamEvent)TreeNodeICamEvent[selectedNode];
			// Adding needs an event node (one with a parent) and at least one action type that the
			// event does not already have.
			btInsAction.Enabled = selectedNode != null && selectedNode.Parent != null && camEvent != null && GetActionsToAdd(camEvent).Count > 0;
			btRemoveAction.Enabled = false;
			btEditAction.Enabled = false;
			// The grid allows one selected row, so that row alone decides Remove and Edit. Rows
			// with no action name keep both disabled.
			foreach (DataGridViewRow selectedRow in ActionView.SelectedRows)
			{
				if (selectedRow.Cells[0].Value != null)
				{
					btRemoveAction.Enabled = true;
					btEditAction.Enabled = true;
				}
				else
				{
					btRemoveAction.Enabled = false;
					btEditAction.Enabled = false;
				}
				// On intercom devices, ShowMessage rows can be neither removed nor edited.
				if (camFromTree.IsIntercom && selectedRow.Cells[1].Value is SignalActionType && (SignalActionType)selectedRow.Cells[1].Value == SignalActionType.ShowMessage)
				{
					btRemoveAction.Enabled = false;
					btEditAction.Enabled = false;
				}
			}
			// The device settings button works only for CGF events, or for AudioDetect events on
			// cameras whose type is in BSeries.
			btShowDeviceSettingsWindow.Enabled = camEvent != null && camFromTree != null && (camEvent.Type == CameraSignalType.CGF || (camEvent.Type == CameraSignalType.AudioDetect && camFromTree.type.In(VideoSource.CamType.BSeries)));
		}

		private void SelectTreeItem(object sender, TreeViewEventArgs e)
		{
			TreeView treeView = sender as TreeView;
			// Row removal fires RowsRemoved, which hides the test buttons before the grid is
			// refilled.
			ActionView.Rows.Clear();
			if (treeView != null && treeView.SelectedNode.Level == 1)
			{
				ICamEvent camEvent = (ICamEvent)TreeNodeICamEvent[treeView.SelectedNode];
				// Only the administrator level (all rights) may change actions. Any other level gets the
				// restriction label and a disabled grid. The early return skips TestButton, so all
				// three buttons stay off.
				bool canEditActions = camEvent.Camera.SecurityLevel == UserSecurityLevelType.Administrator;
				lblUserRestricted.Visible = !canEditActions;
				ActionView.Enabled = canEditActions;
				if (!canEditActions)
				{
					btInsAction.Enabled = false;
					btRemoveAction.Enabled = false;
					btEditAction.Enabled = false;
					return;
				}
				// Each added row fires RowsAdded, which reveals the matching test button.
				List<IEventAction> actions = camEvent.GetActions();
				bool hasPopupWindow = false;
				foreach (IEventAction item in actions)
				{
					int index = ActionView.Rows.Add();
					ActionView.Rows[index].Cells["colAction"].Value = item.Name;
					ActionView.Rows[index].Cells["colDescription"].Value = item.Settings.ToString();
					ActionView.Rows[index].Cells["colActionType"].Value = item.Type;
					if (camEvent.Camera.IsIntercom && item.Type == SignalActionType.PopupWindow)
					{
						hasPopupWindow = true;
					}
				}
				// On an intercom with a PopupWindow action, ShowMessage rows are drawn in light
				// gray.
				if (hasPopupWindow)
				{
					foreach (DataGridViewRow row in ActionView.Rows)
					{
						if ((SignalActionType)row.Cells["colActionType"].Value == SignalActionType.ShowMessage)
						{
							DataGridViewCellStyle style = row.Cells["colAction"].Style;
							DataGridViewCellStyle style2 = row.Cells["colDescription"].Style;
							style.ForeColor = style2.ForeColor = row.Cells["colActionType"].Style.ForeColor = Color.LightGray;
						}
					}
				}
			}
			else
			{
				// A camera node, or no node, leaves the grid empty and hides the restriction
				// label.
				ActionView.Rows.Clear();
				lblUserRestricted.Visible = false;
			}
			TestButton();
		}

		/// <summary>
		/// Shows a warning and returns true when CheckRestrictiveCloudEnabled reports either of the
		/// two cloud types handled here. Any other result returns false, and the caller proceeds.
		/// </summary>
		private bool ShowMessageIfZenrorelEnabled(IAMCamera device)
		{
			CloudType cloudType = new CloudType();
			if (Peldatro.Camera.Helpers.CameraHelper.CheckRestrictiveCloudEnabled(device, out cloudType))
			{
				if (cloudType == CloudType.ZenroRel)
				{
					MessageBox.Show(string.Format(MainAppMessages.Msg_CloudNotSupported, MainAppMessages.Zenrorel), Peldatro.Camera.Messages.WarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					return true;
				}
				if (cloudType == CloudType.KtoTam)
				{
					MessageBox.Show(string.Format(MainAppMessages.Msg_CloudNotSupported, MainAppMessages.KtoTam), Peldatro.Camera.Messages.WarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					return true;
				}
			}
			return false;
		}

		private void DoubleClick_TreeViewNode(object sender, TreeNodeMouseClickEventArgs e)
		{
			// Reuses the settings button's enabled state, so a double-click follows the same rules
			// TestButton applies.
			if (e.Button == MouseButtons.Left && btShowDeviceSettingsWindow.Enabled)
			{
				ShowDeviceEventSettingsForm();
			}
		}

		private void btShowDeviceSettingsWindow_Click(object sender, EventArgs e)
		{
			ShowDeviceEventSettingsForm();
		}

		private void ShowDeviceEventSettingsForm()
		{
			IAMCamera camera = GetCamFromTree(CamTreeView);
			// Stops when no camera is selected or a restrictive cloud mode was reported. The
			// warning has already been shown in that case.
			if (camera == null || ShowMessageIfZenrorelEnabled(camera))
				return;
			ISettingsChangedNotifier form;
			// Opens the video options form modally, and only when the camera provides one that is
			// a Form.
			if (camera.TryGetForm(SettingsCategory.VideoOptions, out form) && form is Form)
				((Form)form).ShowDialog(this);
		}

		private List<IEventAction> GetActionsToAdd(ICamEvent camEvent)
		{
			// Intercom devices and plain cameras get their candidate lists from different
			// EventManager calls. Types the event already has are then dropped, so a candidate
			// list of PopupWindow and ShowMessage becomes just ShowMessage when PopupWindow is
			// present.
			List<IEventAction> list = ((!camEvent.Camera.IsIntercom) ? EventManager.EventManager.Instance.GetAvaliableActionsForCamEvent(camEvent) : EventManager.EventManager.Instance.GetAvaliableActionsForIntercomEvent(camEvent));
			list.RemoveAll((IEventAction ev) => camEvent.GetActionByType(ev.Type) != null);
			return list;
		}

		private void ShowAddActionForm(object sender, EventArgs e)
		{
			IAMCamera camFromTree = GetCamFromTree(CamTreeView);
			AddEventForm addEventForm = null;
			try
			{
				ICamEvent camEvent = (ICamEvent)TreeNodeICamEvent[CamTreeView.SelectedNode];
				addEventForm = new AddEventForm(GetActionsToAdd(camEvent));
				if (addEventForm.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				foreach (DataGridViewRow selectedRow in addEventForm.SelectedRows)
				{
					// An existing action of the chosen type is reused. Otherwise a new one is
					// created, and types EventManager cannot create are skipped.
					IEventAction actionByType = camEvent.GetActionByType((SignalActionType)selectedRow.Cells["colActionType"].Value);
					if (actionByType == null)
					{
						actionByType = EventManager.EventManager.Instance.CreateActionByType((SignalActionType)selectedRow.Cells["colActionType"].Value, camEvent);
					}
					if (actionByType == null)
					{
						continue;
					}
					// Processes pending window messages before the settings editor opens.
					Application.DoEvents();
					if (camFromTree.IsOutAudioSupported && actionByType is PopupWindowAction)
					{
						((PopupWindowAction)actionByType).IsAudioSupported = true;
					}
					// If the user cancels the editor, the remaining selections are dropped.
					// Actions added earlier in this loop stay, and TestButton is not run.
					if (!actionByType.EditSettings(this))
					{
						Focus();
						return;
					}
					camEvent.AddAction(actionByType);
					bool appendRow = true;
					// The grid row for this action is the first row with the same type, or else
					// the first row with no type. Only when neither exists is a new row appended.
					foreach (DataGridViewRow row in ActionView.Rows)
					{
						if ((SignalActionType)row.Cells["colActionType"].Value == actionByType.Type)
						{
							row.Cells["colAction"].Value = actionByType.Name;
							row.Cells["colDescription"].Value = actionByType.Settings.ToString();
							appendRow = false;
							break;
						}
						if (row.Cells["colActionType"].Value == null)
						{
							row.Cells["colAction"].Value = actionByType.Name;
							row.Cells["colDescription"].Value = actionByType.Settings.ToString();
							row.Cells["colActionType"].Value = actionByType.Type;
							appendRow = false;
							break;
						}
					}
					if (appendRow)
					{
						int index = ActionView.Rows.Add();
						ActionView.Rows[index].Cells["colAction"].Value = actionByType.Name;
						ActionView.Rows[index].Cells["colDescription"].Value = actionByType.Settings.ToString();
						ActionView.Rows[index].Cells["colActionType"].Value = actionByType.Type;
					}
					// Adding a popup to an intercom AudioDetect event grays each ShowMessage row's
					// first cell, and a notice is shown once per such row.
					if (camFromTree.IsIntercom && actionByType.Parent.Type == CameraSignalType.AudioDetect && actionByType.Type == SignalActionType.PopupWindow)
					{
						foreach (DataGridViewRow row2 in ActionView.Rows)
						{
							if ((SignalActionType)row2.Cells["colActionType"].Value == SignalActionType.ShowMessage)
							{
								row2.Cells[0].Style.ForeColor = Color.LightGray;
								MessageBox.Show(MainAppMessages.NoticeWindowSwitchToPopupWindow, Peldatro.Camera.Messages.WarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
							}
						}
					}
					// Writes the action's settings into the settings table once the grid reflects
					// it.
					AddActionData(actionByType);
				}
				TestButton();
			}
			catch (Exception exceptionToHandle)
			{
				// Any failure is published with the selected camera's connection string. The
				// finally block still disposes the dialog.
				ExceptionManager.Publish(new AddEventActionException(camFromTree.conString, exceptionToHandle));
			}
			finally
			{
				addEventForm?.Dispose();
			}
		}

		private IAMCamera GetCamFromTree(TreeView tv)
		{
			try
			{
				if (tv.SelectedNode != null)
				{
					TreeNode treeNode = tv.SelectedNode;
					// Climbs from any selected node to its root camera node, since only roots are
					// keyed in TreeNodeConnection.
					while (treeNode.Level > 0)
					{
						treeNode = treeNode.Parent;
					}
					CamConnection camConnection = (CamConnection)TreeNodeConnection[treeNode];
					if (camConnection != null)
					{
						return camConnection.Camera;
					}
					return null;
				}
				return null;
			}
			catch
			{
				return null;
			}
		}

		private void Ok_Click(object sender, EventArgs e)
		{
			// Acts only when a group is chosen and it differs from the current one. That group
			// then becomes current, and the camera monitor settings are refreshed.
			if (cbEventsGroups.SelectedItem != null && Peldatro.ViewManager.ViewManager.instance.GetCurrentGroupID() != Peldatro.ViewManager.ViewManager.instance.GetGroupIDByName(cbEventsGroups.SelectedItem.ToString()))
			{
				Peldatro.ViewManager.ViewManager.instance.SetCurrentGroup(cbEventsGroups.SelectedItem.ToString());
				Peldatro.ViewManager.ViewManager.instance.SetCameraMonitorSettings(false, false);
			}
		}

		private void Cancel_Click(object sender, EventArgs e)
		{
			// Switches back to the group active at load if it was changed while the dialog was
			// open.
			if (Peldatro.ViewManager.ViewManager.instance.GetCurrentGroupID() != Peldatro.ViewManager.ViewManager.instance.GetGroupIDByName(initialSelectedGroup))
			{
				Peldatro.ViewManager.ViewManager.instance.SetCurrentGroup(initialSelectedGroup);
				Peldatro.ViewManager.ViewManager.instance.SetCameraMonitorSettings(false, false);
			}
			CancelClick = true;
		}

		private void btRemoveAction_Click(object sender, EventArgs e)
		{
			bool removedPopupWindow = false;
			if (MessageBox.Show(MainAppMessages.AcceptRemoveActionMessage, MainAppMessages.Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
			{
				return;
			}
			IAMCamera camFromTree = GetCamFromTree(CamTreeView);
			try
			{
				for (int i = 0; i < ActionView.SelectedRows.Count; i++)
				{
					// Records whether this row was the popup window action. With single selection,
					// that is the one removed row.
					removedPopupWindow = (SignalActionType)ActionView.SelectedRows[i].Cells["colActionType"].Value == SignalActionType.PopupWindow;
					ICamEvent camEvent = (ICamEvent)TreeNodeICamEvent[CamTreeView.SelectedNode];
					IEventAction actionByType = camEvent.GetActionByType((SignalActionType)ActionView.SelectedRows[i].Cells["colActionType"].Value);
					// Removes the action from the settings table and from the event. Removing the
					// grid row then fires RowsRemoved, which hides one test button.
					RemoveAction(camFromTree, camEvent, actionByType);
					ActionView.Rows.Remove(ActionView.SelectedRows[i]);
				}
				TestButton();
				// With the popup gone from an intercom, ShowMessage rows get black text in their
				// first cell again.
				if (camFromTree.IsIntercom && removedPopupWindow)
				{
					foreach (DataGridViewRow row in ActionView.Rows)
					{
						if ((SignalActionType)row.Cells["colActionType"].Value == SignalActionType.ShowMessage)
						{
							row.Cells[0].Style.ForeColor = Color.Black;
						}
					}
				}
			}
			catch (Exception exceptionToHandle)
			{
				ExceptionManager.Publish(new RemoveEventActionException(camFromTree.conString, exceptionToHandle));
			}
		}

		private void ActionView_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			TestButton();
		}

		private void FormClosingEv(object sender, FormClosingEventArgs e)
		{
			// Closing by other means than the Cancel button, such as the title bar, still runs
			// Cancel's group restore.
			if (DialogResult == DialogResult.Cancel && !CancelClick)
			{
				Cancel.PerformClick();
			}
		}

		private ICamEvent GetEventForCameraByType(IAMCamera camera, CameraSignalType type)
		{
			if (settings != null)
			{
				// Each matching settings row is one saved action for this camera and event type.
				// Without matching rows it returns null, and the caller falls back to the fresh
				// event.
				DataRow[] rows = settings.Select("CameraID=" + Convert.ToString(camera.CameraID) + " and CameraSignalType='" + type.ToString() + "'");
				if (rows.Length != 0)
				{
					ICamEvent camEvent = EventManager.EventManager.Instance.CreateEventByType(type, camera);
					foreach (DataRow dataRow in rows)
					{
						// The stored action type name is parsed back into the enum. A row whose
						// type cannot be created is skipped.
						IEventAction eventAction = EventManager.EventManager.Instance.CreateActionByType((SignalActionType)Enum.Parse(typeof(SignalActionType), dataRow["SignalActionType"].ToString()), camEvent);
						if (eventAction != null)
						{
							eventAction.LoadSettings(dataRow);
							camEvent.AddAction(eventAction);
						}
					}
					return camEvent;
				}
				return null;
			}
			return null;
		}

		private void AddActionData(IEventAction action)
		{
			IAMCamera camera = action.Parent.Camera;
			CameraSignalType signalType = action.Parent.Type;
			SignalActionType actionType = action.Type;
			// A deleted row for the same key is brought back and overwritten first. Removing and
			// re-adding an action in one session therefore changes a row instead of adding a
			// second one.
			DataRow dataRow = RestoreIfDeleted(camera, signalType, actionType);
			if (dataRow == null)
			{
				// Select skips deleted rows, so this finds only a live row for the same camera,
				// event and action type.
				DataRow[] rows = settings.Select("CameraID=" + Convert.ToString(camera.CameraID) + " and CameraSignalType='" + signalType.ToString() + "' and SignalActionType='" + actionType.ToString() + "'");
				if (rows.Length != 0)
				{
					action.SaveSettings(rows[0]);
					return;
				}
				dataRow = settings.NewRow();
				// Key columns are filled only if the table has them. SaveSettings then fills the
				// action's own columns.
				if (settings.Columns.Contains("CameraID"))
				{
					dataRow["CameraID"] = camera.CameraID;
				}
				if (settings.Columns.Contains("CameraSignalType"))
				{
					dataRow["CameraSignalType"] = signalType.ToString();
				}
				if (settings.Columns.Contains("SignalActionType"))
				{
					dataRow["SignalActionType"] = actionType.ToString();
				}
				action.SaveSettings(dataRow);
				settings.Rows.Add(dataRow);
			}
			else
			{
				action.SaveSettings(dataRow);
			}
		}

		public void RemoveAction(IAMCamera cam, ICamEvent ev, IEventAction action)
		{
			// Only the first matching row is deleted. The action is removed from the event only
			// when such a row exists.
			DataRow[] rows = settings.Select("CameraID=" + Convert.ToString(cam.CameraID) + " and CameraSignalType='" + ev.Type.ToString() + "' and SignalActionType='" + action.Type.ToString() + "'");
			if (rows.Length != 0)
			{
				rows[0].Delete();
				ev.RemoveAction(action);
			}
		}

		public DataRow RestoreIfDeleted(IAMCamera camera, CameraSignalType sType, SignalActionType aType)
		{
			foreach (DataRow row in settings.Rows)
			{
				if (row.RowState != DataRowState.Deleted)
				{
					continue;
				}
				// A deleted row's values can be read only after undoing the delete. RejectChanges
				// restores its original values, so non-matching rows are deleted again right away.
				row.RejectChanges();
				if (Convert.ToInt32(row["CameraID"]) == camera.CameraID && Convert.ToString(row["CameraSignalType"]) == sType.ToString() && Convert.ToString(row["SignalActionType"]) == aType.ToString())
				{
					return row;
				}
				row.Delete();
			}
			return null;
		}

		private void EventStartStopBtnClick(object sender, EventArgs e)
		{
			if (!(sender is Control control))
			{
				return;
			}
			// The test button's center point is passed in so the handler can find the grid row
			// beside the button.
			DataGridViewRow gridRowByControlCenter = GetGridRowByControlCenter(new Point(control.Location.X + control.Width / 2, control.Location.Y + control.Height / 2));
			if (gridRowByControlCenter != null)
			{
				ICamEvent camEvent = (ICamEvent)TreeNodeICamEvent[CamTreeView.SelectedNode];
				// The row's action type picks the event's action, whose RunTest is then called.
				IEventAction actionByType = camEvent.GetActionByType((SignalActionType)gridRowByControlCenter.Cells["colActionType"].Value);
				actionByType.RunTest();
			}
		}

		private DataGridViewRow GetGridRowByControlCenter(Point ControlCenter)
		{
			for (int i = 0; i < ActionView.Rows.Count; i++)
			{
				// The cell rectangle is relative to the grid, so the grid's Y position is added to
				// compare in form coordinates. With the grid at Y=100 and row 0 spanning 25 to 47,
				// a button centered at Y=136 matches row 0.
				Rectangle cellDisplayRectangle = ActionView.GetCellDisplayRectangle(0, i, cutOverflow: false);
				if (ControlCenter.Y > cellDisplayRectangle.Top + ActionView.Location.Y && ControlCenter.Y < cellDisplayRectangle.Bottom + ActionView.Location.Y)
				{
					return ActionView.Rows[i];
				}
			}
			return null;
		}

		private void btEditAction_Click(object sender, EventArgs e)
		{
			IAMCamera camFromTree = GetCamFromTree(CamTreeView);
			try
			{
				for (int i = 0; i < ActionView.SelectedRows.Count; i++)
				{
					IEventAction actionByType = ((ICamEvent)TreeNodeICamEvent[CamTreeView.SelectedNode]).GetActionByType((SignalActionType)ActionView.SelectedRows[i].Cells["colActionType"].Value);
					if (actionByType != null)
					{
						if (camFromTree.IsOutAudioSupported && actionByType is PopupWindowAction)
						{
							((PopupWindowAction)actionByType).IsAudioSupported = true;
						}
						// Settings are saved and the description is refreshed whatever
						// EditSettings returns.
						actionByType.EditSettings(this);
						AddActionData(actionByType);
						ActionView.SelectedRows[i].Cells["colDescription"].Value = actionByType.Settings.ToString();
					}
				}
			}
			catch (Exception exceptionToHandle)
			{
				ExceptionManager.Publish(new EditEventActionException(camFromTree.conString, exceptionToHandle));
			}
		}

		private void ActionView_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			// Row index -1 is the column header, which does not open the editor.
			if (e.RowIndex >= 0)
			{
				btEditAction_Click(btEditAction, null);
			}
		}

		private void ActionView_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			// PerformClick does nothing on a disabled button, so these keys follow TestButton's
			// rules.
			if (e.KeyCode == Keys.Delete)
			{
				btRemoveAction.PerformClick();
			}
			if (e.KeyCode == Keys.Oemplus || e.KeyCode == Keys.Add)
			{
				btInsAction.PerformClick();
			}
		}

		private void cbEventsGroups_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Ignores the deselection case, when no group is chosen.
			if (cbEventsGroups.SelectedIndex == -1)
			{
				return;
			}
			Cursor current = Cursor.Current;
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				string name = cbEventsGroups.SelectedItem.ToString();
				List<CamConnection> displayedConnectionList = Peldatro.ViewManager.ViewManager.instance.GetDisplayedConnectionList(name);
				// Camera nodes are labelled "Cam" plus a number counting from 1 in connection
				// order, then the channel name and the IP in parentheses.
				CamTreeView.Nodes.Clear();
				int cameraNumber = 1;
				foreach (CamConnection item in displayedConnectionList)
				{
					List<ICamEvent> availableEventsForCam = EventManager.EventManager.Instance.GetAvailableEventsForCam(item.Camera);
					CamTreeView.BeginUpdate();
					System.Windows.Forms.TreeNode cameraNode = new System.Windows.Forms.TreeNode("Cam" + cameraNumber + " " + item.Camera.ChannelName + "(" + item.Camera.conString.ip + ")");
					TreeNodeConnection.Add(cameraNode, item);
					foreach (ICamEvent availableEvent in availableEventsForCam)
					{
						System.Windows.Forms.TreeNode eventNode = new System.Windows.Forms.TreeNode(availableEvent.Name);
						cameraNode.Nodes.Add(eventNode);
						// Events with saved settings rows are rebuilt from them. The rest keep the
						// fresh event from the available list, which may have no actions.
						ICamEvent camEvent = GetEventForCameraByType(item.Camera, availableEvent.Type);
						if (camEvent == null)
						{
							camEvent = availableEvent;
						}
						TreeNodeICamEvent.Add(eventNode, camEvent);
						// Camera nodes are expanded when at least one of their events has actions.
						if (camEvent.GetActions().Count > 0)
						{
							cameraNode.Expand();
						}
					}
					CamTreeView.Nodes.Add(cameraNode);
					CamTreeView.EndUpdate();
					cameraNumber++;
				}
				ShowHideTestActionBtn();
				if (CamTreeView.Nodes.Count > 0)
				{
					// Selecting the first camera node runs SelectTreeItem at level 0, which clears
					// the grid.
					CamTreeView.SelectedNode = CamTreeView.Nodes[0];
				}
				CamTreeView.Select();
				// The group name is shown as a tooltip only when it is too wide to fit the combo
				// box.
				if (!IsTextWider(cbEventsGroups, cbEventsGroups.SelectedItem.ToString()))
				{
					btnToolTip.SetToolTip(cbEventsGroups, "");
				}
				else
				{
					btnToolTip.SetToolTip(cbEventsGroups, cbEventsGroups.SelectedItem.ToString());
				}
			}
			finally
			{
				Cursor.Current = current;
			}
		}

		private bool IsTextWider(Control ctrl, string text)
		{
			bool result = false;
			int textWidth;
			using (Graphics graphics = ctrl.CreateGraphics())
			{
				// Width in pixels, truncated, with the control's own font. The result is true only
				// when this strictly exceeds the control's width.
				textWidth = (int)graphics.MeasureString(text, ctrl.Font).Width;
			}
			if (ctrl.Width < textWidth)
			{
				result = true;
			}
			return result;
		}

		private void combobox_DropDown(object sender, EventArgs e)
		{
			if (sender is ComboBox comboBox)
			{
				Graphics graphics = comboBox.CreateGraphics();
				int dropDownWidth = comboBox.DropDownWidth;
				for (int i = 0; i < comboBox.Items.Count; i++)
				{
					// Widens the drop-down to the widest item. It never narrows it below the
					// current DropDownWidth.
					int itemWidth = (int)graphics.MeasureString(comboBox.Items[i].ToString(), comboBox.Font).Width;
					if (dropDownWidth < itemWidth)
					{
						dropDownWidth = itemWidth;
					}
				}
				graphics.Dispose();
				comboBox.DropDownWidth = dropDownWidth;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls and wires the form's flow. Load runs InitForm and FormClosing runs
		/// FormClosingEv. Tree selection runs SelectTreeItem, and all five test buttons share
		/// EventStartStopBtnClick. The grid allows a single full-row selection, and its
		/// colActionType column holds the action's SignalActionType value. Ok and Cancel close the
		/// dialog through their DialogResult values.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(EventForm));
			Cancel = new System.Windows.Forms.Button();
			Ok = new System.Windows.Forms.Button();
			btnToolTip = new ToolTip(components);
			lblUserRestricted = new System.Windows.Forms.Label();
			label13 = new System.Windows.Forms.Label();
			cbEventsGroups = new System.Windows.Forms.ComboBox();
			ActionView = new System.Windows.Forms.DataGridView();
			colAction = new DataGridViewTextBoxColumn();
			colActionType = new DataGridViewTextBoxColumn();
			colDescription = new DataGridViewTextBoxColumn();
			CamTreeView = new System.Windows.Forms.TreeView();
			btShowDeviceSettingsWindow = new System.Windows.Forms.Button();
			btEditAction = new System.Windows.Forms.Button();
			bbR4Start = new XCtrls.BitmapButton();
			bbR2Start = new XCtrls.BitmapButton();
			bbR3Start = new XCtrls.BitmapButton();
			bbR5Start = new XCtrls.BitmapButton();
			bbR1Start = new XCtrls.BitmapButton();
			btRemoveAction = new System.Windows.Forms.Button();
			btInsAction = new System.Windows.Forms.Button();
			((ISupportInitialize)ActionView).BeginInit();
			SuspendLayout();
			Cancel.DialogResult = DialogResult.Cancel;
			resources.ApplyResources(Cancel, "Cancel");
			Cancel.Name = "Cancel";
			Cancel.UseVisualStyleBackColor = true;
			Cancel.Click += new System.EventHandler(Cancel_Click);
			Ok.DialogResult = DialogResult.OK;
			resources.ApplyResources(Ok, "Ok");
			Ok.Name = "Ok";
			Ok.UseVisualStyleBackColor = true;
			Ok.Click += new System.EventHandler(Ok_Click);
			resources.ApplyResources(lblUserRestricted, "lblUserRestricted");
			lblUserRestricted.BackColor = Color.White;
			lblUserRestricted.ForeColor = Color.Black;
			lblUserRestricted.Name = "lblUserRestricted";
			resources.ApplyResources(label13, "label13");
			label13.Name = "label13";
			cbEventsGroups.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(cbEventsGroups, "cbEventsGroups");
			cbEventsGroups.Name = "cbEventsGroups";
			cbEventsGroups.DropDown += new System.EventHandler(combobox_DropDown);
			cbEventsGroups.SelectedIndexChanged += new System.EventHandler(cbEventsGroups_SelectedIndexChanged);
			ActionView.AllowUserToAddRows = false;
			ActionView.AllowUserToDeleteRows = false;
			ActionView.AllowUserToResizeRows = false;
			ActionView.BackgroundColor = Color.White;
			ActionView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			ActionView.CellBorderStyle = DataGridViewCellBorderStyle.None;
			ActionView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			ActionView.Columns.AddRange(colAction, colActionType, colDescription);
			resources.ApplyResources(ActionView, "ActionView");
			ActionView.MultiSelect = false;
			ActionView.Name = "ActionView";
			ActionView.RowHeadersVisible = false;
			ActionView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			ActionView.CellClick += new DataGridViewCellEventHandler(ActionView_CellClick);
			ActionView.CellMouseDoubleClick += new DataGridViewCellMouseEventHandler(ActionView_CellMouseDoubleClick);
			ActionView.PreviewKeyDown += new PreviewKeyDownEventHandler(ActionView_PreviewKeyDown);
			colAction.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			colAction.FillWeight = 50f;
			resources.ApplyResources(colAction, "colAction");
			colAction.Name = "colAction";
			colAction.ReadOnly = true;
			resources.ApplyResources(colActionType, "colActionType");
			colActionType.Name = "colActionType";
			colDescription.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(colDescription, "colDescription");
			colDescription.Name = "colDescription";
			colDescription.ReadOnly = true;
			CamTreeView.HideSelection = false;
			resources.ApplyResources(CamTreeView, "CamTreeView");
			CamTreeView.Name = "CamTreeView";
			CamTreeView.AfterSelect += new TreeViewEventHandler(SelectTreeItem);
			CamTreeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(DoubleClick_TreeViewNode);
			btShowDeviceSettingsWindow.BackgroundImage = global::RenveBex.Properties.Resources.settings;
			resources.ApplyResources(btShowDeviceSettingsWindow, "btShowDeviceSettingsWindow");
			btShowDeviceSettingsWindow.Name = "btShowDeviceSettingsWindow";
			btShowDeviceSettingsWindow.UseVisualStyleBackColor = true;
			btShowDeviceSettingsWindow.Click += new System.EventHandler(btShowDeviceSettingsWindow_Click);
			btEditAction.BackgroundImage = global::RenveBex.Properties.Resources.edit;
			resources.ApplyResources(btEditAction, "btEditAction");
			btEditAction.Name = "btEditAction";
			btEditAction.UseVisualStyleBackColor = true;
			btEditAction.Click += new System.EventHandler(btEditAction_Click);
			((Control)bbR4Start).BackColor = Color.FromArgb(236, 233, 216);
			bbR4Start.BackgroundDisplayed = false;
			bbR4Start.BorderColor = Color.DarkBlue;
			bbR4Start.BorderDisplayed = false;
			bbR4Start.FocusRectangleEnabled = true;
			resources.ApplyResources(bbR4Start, "bbR4Start");
			bbR4Start.ImageBorderColor = Color.Chocolate;
			bbR4Start.ImageBorderEnabled = true;
			bbR4Start.ImageDropShadow = true;
			bbR4Start.ImageFocused = null;
			bbR4Start.ImageInactive = null;
			bbR4Start.ImageMouseOver = null;
			bbR4Start.ImageNormal = global::RenveBex.Properties.Resources.test_event_action;
			bbR4Start.ImagePressed = null;
			bbR4Start.InnerBorderColor = Color.LightGray;
			bbR4Start.InnerBorderColor_Focus = Color.LightBlue;
			bbR4Start.InnerBorderColor_MouseOver = Color.Gold;
			((Control)bbR4Start).Name = "bbR4Start";
			bbR4Start.OffsetPressedContent = true;
			bbR4Start.StretchImage = true;
			bbR4Start.TextDropShadow = true;
			((ButtonBase)bbR4Start).UseVisualStyleBackColor = false;
			((Control)bbR4Start).Click += new System.EventHandler(EventStartStopBtnClick);
			((Control)bbR2Start).BackColor = Color.FromArgb(236, 233, 216);
			bbR2Start.BackgroundDisplayed = false;
			bbR2Start.BorderColor = Color.DarkBlue;
			bbR2Start.BorderDisplayed = false;
			bbR2Start.FocusRectangleEnabled = true;
			resources.ApplyResources(bbR2Start, "bbR2Start");
			bbR2Start.ImageBorderColor = Color.Chocolate;
			bbR2Start.ImageBorderEnabled = true;
			bbR2Start.ImageDropShadow = true;
			bbR2Start.ImageFocused = null;
			bbR2Start.ImageInactive = null;
			bbR2Start.ImageMouseOver = null;
			bbR2Start.ImageNormal = global::RenveBex.Properties.Resources.test_event_action;
			bbR2Start.ImagePressed = null;
			bbR2Start.InnerBorderColor = Color.LightGray;
			bbR2Start.InnerBorderColor_Focus = Color.LightBlue;
			bbR2Start.InnerBorderColor_MouseOver = Color.Gold;
			((Control)bbR2Start).Name = "bbR2Start";
			bbR2Start.OffsetPressedContent = true;
			bbR2Start.StretchImage = true;
			bbR2Start.TextDropShadow = true;
			((ButtonBase)bbR2Start).UseVisualStyleBackColor = false;
			((Control)bbR2Start).Click += new System.EventHandler(EventStartStopBtnClick);
			((Control)bbR3Start).BackColor = Color.FromArgb(236, 233, 216);
			bbR3Start.BackgroundDisplayed = false;
			bbR3Start.BorderColor = Color.DarkBlue;
			bbR3Start.BorderDisplayed = false;
			bbR3Start.FocusRectangleEnabled = true;
			resources.ApplyResources(bbR3Start, "bbR3Start");
			bbR3Start.ImageBorderColor = Color.Chocolate;
			bbR3Start.ImageBorderEnabled = true;
			bbR3Start.ImageDropShadow = true;
			bbR3Start.ImageFocused = null;
			bbR3Start.ImageInactive = null;
			bbR3Start.ImageMouseOver = null;
			bbR3Start.ImageNormal = global::RenveBex.Properties.Resources.test_event_action;
			bbR3Start.ImagePressed = null;
			bbR3Start.InnerBorderColor = Color.LightGray;
			bbR3Start.InnerBorderColor_Focus = Color.LightBlue;
			bbR3Start.InnerBorderColor_MouseOver = Color.Gold;
			((Control)bbR3Start).Name = "bbR3Start";
			bbR3Start.OffsetPressedContent = true;
			bbR3Start.StretchImage = true;
			bbR3Start.TextDropShadow = true;
			((ButtonBase)bbR3Start).UseVisualStyleBackColor = false;
			((Control)bbR3Start).Click += new System.EventHandler(EventStartStopBtnClick);
			((Control)bbR5Start).BackColor = Color.FromArgb(236, 233, 216);
			bbR5Start.BackgroundDisplayed = false;
			bbR5Start.BorderColor = Color.DarkBlue;
			bbR5Start.BorderDisplayed = false;
			bbR5Start.FocusRectangleEnabled = true;
			resources.ApplyResources(bbR5Start, "bbR5Start");
			bbR5Start.ImageBorderColor = Color.Chocolate;
			bbR5Start.ImageBorderEnabled = true;
			bbR5Start.ImageDropShadow = true;
			bbR5Start.ImageFocused = null;
			bbR5Start.ImageInactive = null;
			bbR5Start.ImageMouseOver = null;
			bbR5Start.ImageNormal = global::RenveBex.Properties.Resources.test_event_action;
			bbR5Start.ImagePressed = null;
			bbR5Start.InnerBorderColor = Color.LightGray;
			bbR5Start.InnerBorderColor_Focus = Color.LightBlue;
			bbR5Start.InnerBorderColor_MouseOver = Color.Gold;
			((Control)bbR5Start).Name = "bbR5Start";
			bbR5Start.OffsetPressedContent = true;
			bbR5Start.StretchImage = true;
			bbR5Start.TextDropShadow = true;
			((ButtonBase)bbR5Start).UseVisualStyleBackColor = false;
			((Control)bbR5Start).Click += new System.EventHandler(EventStartStopBtnClick);
			((Control)bbR1Start).BackColor = Color.FromArgb(236, 233, 216);
			bbR1Start.BackgroundDisplayed = false;
			bbR1Start.BorderColor = Color.DarkBlue;
			bbR1Start.BorderDisplayed = false;
			bbR1Start.FocusRectangleEnabled = true;
			resources.ApplyResources(bbR1Start, "bbR1Start");
			bbR1Start.ImageBorderColor = Color.Chocolate;
			bbR1Start.ImageBorderEnabled = true;
			bbR1Start.ImageDropShadow = true;
			bbR1Start.ImageFocused = null;
			bbR1Start.ImageInactive = null;
			bbR1Start.ImageMouseOver = null;
			bbR1Start.ImageNormal = global::RenveBex.Properties.Resources.test_event_action;
			bbR1Start.ImagePressed = null;
			bbR1Start.InnerBorderColor = Color.LightGray;
			bbR1Start.InnerBorderColor_Focus = Color.LightBlue;
			bbR1Start.InnerBorderColor_MouseOver = Color.Gold;
			((Control)bbR1Start).Name = "bbR1Start";
			bbR1Start.OffsetPressedContent = true;
			bbR1Start.StretchImage = true;
			bbR1Start.TextDropShadow = true;
			((ButtonBase)bbR1Start).UseVisualStyleBackColor = false;
			((Control)bbR1Start).Click += new System.EventHandler(EventStartStopBtnClick);
			btRemoveAction.BackgroundImage = global::RenveBex.Properties.Resources.delete;
			resources.ApplyResources(btRemoveAction, "btRemoveAction");
			btRemoveAction.Name = "btRemoveAction";
			btRemoveAction.UseVisualStyleBackColor = true;
			btRemoveAction.Click += new System.EventHandler(btRemoveAction_Click);
			btInsAction.BackgroundImage = global::RenveBex.Properties.Resources.add;
			resources.ApplyResources(btInsAction, "btInsAction");
			btInsAction.Name = "btInsAction";
			btInsAction.UseVisualStyleBackColor = true;
			btInsAction.Click += new System.EventHandler(ShowAddActionForm);
			AcceptButton = Ok;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(btShowDeviceSettingsWindow);
			Controls.Add(lblUserRestricted);
			Controls.Add(label13);
			Controls.Add(cbEventsGroups);
			Controls.Add(btEditAction);
			Controls.Add(bbR4Start);
			Controls.Add(bbR2Start);
			Controls.Add(bbR3Start);
			Controls.Add(bbR5Start);
			Controls.Add(bbR1Start);
			Controls.Add(ActionView);
			Controls.Add(btRemoveAction);
			Controls.Add(btInsAction);
			Controls.Add(CamTreeView);
			Controls.Add(Cancel);
			Controls.Add(Ok);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "EventForm";
			FormClosing += new FormClosingEventHandler(FormClosingEv);
			Load += new System.EventHandler(InitForm);
			((ISupportInitialize)ActionView).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
