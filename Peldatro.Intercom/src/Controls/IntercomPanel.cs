/*
 * Shows one intercom as a tile in a list: a centred snapshot area, the intercom's name beneath it,
 * and an optional call icon at the left. The owning Intercom pushes snapshots, name changes and
 * status text into the panel through events subscribed in the constructor, and each change
 * repaints the area it affects. A left press followed by a move of more than 8 pixels starts a
 * drag whose cursor is a scaled picture of the panel. Panels dragged over report Above or Below
 * through SpaceRequested and PanelDropped so the container can reorder them. Releasing on the
 * missed-call icon opens the call log or unpublishes the related events.
 */
namespace Peldatro.Intercom.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Collections;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;

	using Peldatro.Intercom.Components;
	using Peldatro.Intercom.Forms;
	using Peldatro.Intercom.EventManagement;
	using Peldatro.Intercom.Recording;
	using ErrorMessages = Peldatro.Intercom.ErrorMessages;
	using Messages = Peldatro.Intercom.Messages;
	using Microsoft.ApplicationBlocks.ExceptionManagement;

	/// <summary>
	/// Signature of DraggedAway; the panel passes itself as sender.
	/// </summary>
	public delegate void DraggedAwayHandler(IntercomPanel sender);
	/// <summary>
	/// Signature of PanelDropped: the panel being moved, the panel it landed on, and which half of
	/// that panel it landed in.
	/// </summary>
	public delegate void PanelDroppedHandler(
		IntercomPanel dragged,
		IntercomPanel droppedOn,
		SpaceRequestDirection place);

	/// <summary>
	/// Selects the bitmap drawn in _btIconRect; None draws nothing, and only MissedCall reacts to
	/// hover, press and release.
	/// </summary>
	public enum IntercomPanelIcon { None, IncomingCall , MissedCall }

	public partial class IntercomPanel : UserControl
	{
		#region Events

		/// <summary>
		/// Fires if panel is dragged away from its parent control.
		/// </summary>
		public event DraggedAwayHandler DraggedAway;

		/// <summary>
		/// Fires if a panel is dragged over another panel and you need space to make a
		/// drop place (if you release mouse button, panel is moved to new place).
		/// </summary>
		public event SpaceRequestedHandler SpaceRequested;

		/// <summary>
		/// Fires if a panel is dragged over another panel and you dropped it (released
		/// left mouse button).
		/// </summary>
		public event PanelDroppedHandler PanelDropped;

		/// <summary>
		/// Calls if panel is dragged away from its parent control.
		/// </summary>
		private void OnDraggedAway(IntercomPanel sender)
		{
			// Handler exceptions are caught and published wrapped, so a failing subscriber does
			// not escape into the drag or mouse handler that raised the event; the two raisers
			// below follow the same rule.
			if (DraggedAway != null)
			{
				try { DraggedAway(sender); }
				catch (Exception e)
				{
					ExceptionManager.Publish(new Exception(
						ErrorMessages.IntercomPanelOnDraggedAwayError, e));
				}
			}
		}

		/// <summary>
		/// Calls if a panel is dragged over another panel and you need space to make a
		/// drop place (if you release mouse button, panel is moved to new place).
		/// </summary>
		private void OnSpaceRequested(IntercomPanel sender, SpaceRequestDirection place)
		{
			if (SpaceRequested != null)
			{
				try { SpaceRequested(sender, place); }
				catch (Exception e)
				{
					ExceptionManager.Publish(new Exception(
						ErrorMessages.IntercomPanelOnSpaceRequestedError, e));
				}
			}
		}

		/// <summary>
		/// Calls if a panel is dragged over another panel and you dropped it (released
		/// left mouse button).
		/// </summary>
		/// <param name="dragged">IntercomPanel that has been dragged.</param>
		/// <param name="droppedOn">IntercomPanel that has been dropped on.</param>
		/// <param name="place">Drop above or below IntercomPanel.</param>
		private void OnPanelDropped(
			IntercomPanel dragged,
			IntercomPanel droppedOn,
			SpaceRequestDirection place)
		{
			if (PanelDropped != null)
			{
				try { PanelDropped(dragged, droppedOn, place); }
				catch (Exception e)
				{
					ExceptionManager.Publish(new Exception(
						ErrorMessages.IntercomPanelOnPanelDroppedError, e));
				}
			}
		}

		#endregion


		/// <summary>
		/// Guards _snapshot, which is replaced and disposed when snapshots arrive and read while
		/// painting.
		/// </summary>
		private object _imgLockObj = new object();
		private Bitmap _snapshot;

		private string _intercomName;
		public Intercom ParentIntercom { get; private set; }
		public IntercomPanelIcon Icon { get; set; }

		/// <summary>
		/// Storing a non-null bitmap keeps a copy scaled to _snapshotSize (130x93) and disposes the
		/// previous copy, so the caller keeps ownership of the bitmap it passed; null just drops
		/// the reference. Only the snapshot rectangle is repainted.
		/// </summary>
		public Bitmap Snapshot
		{
			get
			{
				lock (_imgLockObj)
				{
					return _snapshot;
				}
			}
			set
			{
				try
				{
					if (value == null)
					{
						lock (_imgLockObj)
						{
							_snapshot = value;
						}
					}
					else
					{
						// Scaling happens before the lock is taken, so the lock is held only for
						// the swap.
						Bitmap img = new Bitmap(value, _snapshotSize);
						lock (_imgLockObj)
						{
							if (_snapshot != null) _snapshot.Dispose();
							_snapshot = img;
						}
					}
					Invalidate(new Rectangle(_snapshotLocation, _snapshotSize));
				}
				catch (Exception e)
				{
					ExceptionManager.Publish(new Exception(
						ErrorMessages.IntercomPanelSetSnapshot, e));
				}
			}
		}

		/// <summary>
		/// Current position in the list; compared by NumInListComparer and shown next to the stored
		/// Settings.NumInList in ToString.
		/// </summary>
		public int NumInList { get; set; }
		public string IntercomName
		{
			get { return _intercomName; }
			set
			{
				_intercomName = value;
				// Only the label strip is repainted.
				Invalidate(new Rectangle(_labelLocation, _labelSize));
			}
		}

		#region Inner

		/// <summary>
		/// Orders panels by ascending NumInList; equal numbers compare as 0.
		/// </summary>
		public class NumInListComparer : IComparer<IntercomPanel>
		{
			public int Compare(IntercomPanel x, IntercomPanel y)
			{
				int xNumInList = x.NumInList;
				int yNumInList = y.NumInList;
				if (xNumInList == yNumInList)
					return 0;
				else if (xNumInList <= yNumInList)
					return -1;
				else
					return 1;
			}
		}

		#endregion


		#region Initialization

		/// <summary>
		/// Screen point of the last left press while a drag may still start; null once the drag has
		/// begun or the button is released.
		/// </summary>
		Point? _mouseDownCoord = null;

		/// <summary>
		/// HICON behind _dragCursor; both exist only from CreateDragDropPreview until
		/// ReleaseDragDropPreview.
		/// </summary>
		private IntPtr _dragIconHandle = IntPtr.Zero;
		private Cursor _dragCursor;

		#region Rendering

		Bitmap _loadingGif = Properties.Resources.Loading;

		Color _normalColor = Color.FromArgb(81, 81, 81);
		Color _highlightedColor = Color.FromArgb(153, 153, 153);
		Font _labelFont = new Font("Segoe UI", 12.8f, FontStyle.Regular);
		Brush _labelBrush = new SolidBrush(SystemColors.Control);
		/// <summary>
		/// Only the Y value of 8 is kept; X is recomputed from the width in the constructor and on
		/// resize.
		/// </summary>
		Point _snapshotLocation = new Point(60, 8);
		Size _snapshotSize = new Size(130, 93);

		/// <summary>
		/// Both the hit area and the drawing area of the call icon; its position is derived from
		/// the snapshot location.
		/// </summary>
		Rectangle _btIconRect = new Rectangle(0, 0, 28, 28);
		private string _statusString;
		private bool _displayLoadingAnimation;
		private bool _isHighlighted;
		private bool _hasMouseFocus;

		private Point _labelLocation;
		private Size _labelSize;

		/// <summary>
		/// Visual state of the missed-call icon: Normal, Over while hovered, Pressed while the left
		/// button is down on it.
		/// </summary>
		ButtonState _btIconState = ButtonState.Normal;

		#endregion

		public IntercomPanel(Intercom _parent)
		{
			try
			{
				InitializeComponent();

                // Layout follows the width InitializeComponent applied: the label is as wide as
                // the panel and 1.5 font sizes tall (12.8 × 1.5 gives 19), 4 pixels under the
                // snapshot at Y 8 + 93 + 4 = 105. For a width of 250 the snapshot starts at X 125
                // − 65 = 60, and the 28-pixel icon is centred in the left margin at X 60/2 − 14 =
                // 16, Y 8 + 46 − 14 = 40.
                _labelSize = new Size(Width, (int)(_labelFont.Size * 1.5));
                _labelLocation = new Point(0, _snapshotLocation.Y + _snapshotSize.Height + 4);
                _snapshotLocation = new Point((Width / 2) - (_snapshotSize.Width / 2), _snapshotLocation.Y);
                _btIconRect.X = (_snapshotLocation.X / 2) - (_btIconRect.Width / 2);
                _btIconRect.Y = _snapshotLocation.Y + (_snapshotSize.Height/2) - (_btIconRect.Height/2);

				IntercomName = _parent.Settings.Name;
				Icon = IntercomPanelIcon.None;
				ParentIntercom = _parent;
				// These subscriptions drive all content changes: snapshot, name and status
				// handlers below.
				ParentIntercom.GotSnapshot += new GotSnapshotHandler(ParentIntercom_GotSnapshot);
				ParentIntercom.NameChanged += new Action(ParentIntercom_NameChanged);
				ParentIntercom.StatusStringChanged += new StatusStringChangedHandler(ParentIntercom_StatusStringChanged);
				QueryContinueDrag += new QueryContinueDragEventHandler(IntercomPanel_QueryContinueDrag);
			}
			catch (Exception e)
			{
				ExceptionManager.Publish(new Exception(
					string.Format(ErrorMessages.IntercomPanelCreateError, _parent.ToString()), e));
			}
		}


		/// <summary>
		/// The current copy is dropped first, so the Snapshot setter finds nothing to dispose and
		/// stores a fresh scaled copy; the loading animation stops once an image arrives.
		/// </summary>
		void ParentIntercom_GotSnapshot(Intercom sender, Bitmap snapshot)
		{
			lock (_imgLockObj)
			{
				if (_snapshot != null) { _snapshot.Dispose(); _snapshot = null; }
			}
			Snapshot = snapshot;
			this._displayLoadingAnimation = false;
			Invalidate();
		}

		void ParentIntercom_NameChanged()
		{
			IntercomName = ParentIntercom.Settings.Name;
			Invalidate();
		}

		/// <summary>
		/// Events from another intercom are ignored. The loading message is never drawn as text: it
		/// switches on the animation and empties _statusString, while any other non-empty status
		/// covers the snapshot area in Paint.
		/// </summary>
		void ParentIntercom_StatusStringChanged(Intercom sender, string status)
		{
			if (sender == this.ParentIntercom)
			{
				if (status == Messages.ImageLoading)
					_displayLoadingAnimation = true;
				else
					_displayLoadingAnimation = false;
				_statusString = status == Messages.ImageLoading ? "" : status;
				this.Invalidate();
			}
		}

		#endregion

		#region Event Handling

		/// <summary>
		/// Recentres label, snapshot and icon horizontally; Y values and sizes stay as set in the
		/// constructor, and the label keeps the width it had at construction.
		/// </summary>
		private void IntercomPanel_SizeChanged(object sender, EventArgs e)
		{
			try
			{
				_labelLocation = new Point((Width / 2) - (_labelSize.Width / 2), _labelLocation.Y);
				_snapshotLocation = new Point((Width / 2) - (_snapshotSize.Width / 2), _snapshotLocation.Y);
				_btIconRect.X = (_snapshotLocation.X / 2) - (_btIconRect.Width / 2);
				this.Invalidate();
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new Exception(
					ErrorMessages.IntercomPanel_SizeChangedError, ex));
			}
		}

		/// <summary>
		/// Called by ImageAnimator for each new GIF frame; the repaint lets Paint advance the frame
		/// with UpdateFrames.
		/// </summary>
		private void LoadingGif_FrameChanged(Object o, EventArgs e)
		{
			this.Invalidate();
		}

		/// <summary>
		/// Draws back to front: background (highlighted if selected or hovered), call icon, then
		/// one of loading animation, status text on black, or snapshot, in that priority, and
		/// finally the name label.
		/// </summary>
		private void IntercomPanel_Paint(object sender, PaintEventArgs e)
		{
			try
			{
				Rectangle labelRect = new Rectangle(_labelLocation, _labelSize);
				StringFormat labelSF = new StringFormat();
				labelSF.Alignment = StringAlignment.Center;
				labelSF.LineAlignment = StringAlignment.Center;

				e.Graphics.Clear(
					_isHighlighted || _hasMouseFocus ? _highlightedColor : _normalColor);

				//Render bt Icon
				using (Bitmap bitmap = GetBtIconBitmap())
				{
					if(bitmap != null)
						e.Graphics.DrawImage(bitmap, _btIconRect);
				}

				lock (_imgLockObj)
				{
					if (_displayLoadingAnimation)
					{
						ImageAnimator.UpdateFrames(this._loadingGif);
						Size size = new Size(50, 50);
						// The 50x50 animation is centred horizontally in the panel and vertically
						// in the snapshot area, e.g. Y = 8 + (93 − 50)/2 = 29.
						Point location = new Point(Width / 2 - size.Width / 2, _snapshotLocation.Y + (_snapshotSize.Height - size.Height) / 2);
						e.Graphics.DrawImage(this._loadingGif, new Rectangle(location, size));
					}
					else if (!string.IsNullOrEmpty(_statusString))
					{
						e.Graphics.FillRectangle(Brushes.Black, new Rectangle(_snapshotLocation, _snapshotSize));
						e.Graphics.DrawString(
							this._statusString,
							this._labelFont, Brushes.Gray,
							new RectangleF((float)_snapshotLocation.X, _snapshotLocation.Y, _snapshotSize.Width, _snapshotSize.Height),
							labelSF);
					}
					else if (Snapshot != null && Snapshot.PixelFormat != PixelFormat.DontCare)
						e.Graphics.DrawImage(Snapshot, new Rectangle(_snapshotLocation, _snapshotSize));
				}
				e.Graphics.DrawString(
					IntercomName,
					_labelFont, _labelBrush, labelRect, labelSF);

			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new Exception(
					string.Format(ErrorMessages.IntercomPanel_PaintError, ParentIntercom.ToString()), ex));
			}
		}

		/// <summary>
		/// Возвращает битмап иконки для текущего состояния
		/// </summary>
		private Bitmap GetBtIconBitmap()
		{
			// IncomingCall uses one bitmap whatever the state; MissedCall picks by _btIconState
			// and falls back to the normal image for Normal.
			switch (Icon)
			{
				case IntercomPanelIcon.None:
					return null;
				case IntercomPanelIcon.IncomingCall:
					return Properties.Resources.IncomingCallIcon;
				case IntercomPanelIcon.MissedCall:
					switch (_btIconState)
					{
						case ButtonState.Over:
							return Properties.Resources.CallmissedOver;
						case ButtonState.Pressed:
							return Properties.Resources.CallmissedPressed;
					}
					return Properties.Resources.CallmissedNormal;
			}
			return null;
		}

		/// <summary>
		/// Click is raised before MouseUp, so a press that began on the missed-call icon is still
		/// Pressed here; swallowing it keeps an icon click from also counting as a click on the
		/// panel.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			if (_btIconRect.Contains(this.PointToClient(Cursor.Position)) &&
				Icon == IntercomPanelIcon.MissedCall && _btIconState == ButtonState.Pressed)
				return;
			else
				base.OnClick(e);
		}

		private void IntercomPanel_MouseEnter(object sender, EventArgs e)
		{
			_hasMouseFocus = true;
			Invalidate();
		}

		/// <summary>
		/// Also handles MouseLeave. The hover flag is cleared only when the cursor is really
		/// outside the panel's screen bounds, so a Leave raised while the cursor is still over the
		/// panel keeps the highlight.
		/// </summary>
		private void IntercomPanel_Leave(object sender, EventArgs e)
		{
			if (!RectangleToScreen(new Rectangle(0, 0, Width, Height)).Contains(Cursor.Position))
			{
				_hasMouseFocus = false;
				Invalidate();
			}
		}

		private void IntercomPanel_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button != System.Windows.Forms.MouseButtons.Left) return;
			// Stored in screen coordinates so MouseMove can measure the distance moved.
			_mouseDownCoord = (sender as Control).PointToScreen(e.Location);

			if (Icon == IntercomPanelIcon.MissedCall && _btIconRect.Contains(e.Location) && _btIconState != ButtonState.Pressed)
			{
				_btIconState = ButtonState.Pressed;
				Invalidate(_btIconRect);
			}
		}

		/// <summary>
		/// Releasing over the icon moves it to Over; for a missed call MainForm is asked for
		/// records to show, opening the call log with them, or otherwise unpublishing each returned
		/// event. Releasing elsewhere returns the icon to Normal.
		/// </summary>
		private void IntercomPanel_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button != System.Windows.Forms.MouseButtons.Left) return;
			_mouseDownCoord = null;

			// The action runs only when the state was not already Over, such as after a press that
			// left it Pressed.
			if (_btIconRect.Contains(e.Location))
			{
				if (_btIconState != ButtonState.Over)
				{
					_btIconState = ButtonState.Over;
					Invalidate(_btIconRect);

					if(Icon == IntercomPanelIcon.MissedCall)
					{
						Cursor = Cursors.WaitCursor;
						List<BaseRecord> records;
						List<BaseEvent> events;
						List<Intercom> parents = new List<Intercom>() { ParentIntercom };
						if (MainForm.HasMissedCallsRecordsToShowInCallLog(parents, out records, out events))
						{
							CallLogForm.Instance.ShowUp(records, ParentIntercom.Settings.Name);
						}
						else
						{
							foreach (BaseEvent ev in events)
							{
								EventManager.Unpublish(ev, false, true);
							}
						}
						Cursor = Cursors.Default;
					}
				}
			}
			else if (_btIconState != ButtonState.Normal)
			{
				_btIconState = ButtonState.Normal;
				Invalidate(_btIconRect);
			}
		}

		#region Drag & Drops

		/// <summary>
		/// Once the cursor is more than 8 pixels from the press point (squared distance above 64,
		/// e.g. 6 right and 6 down gives 72), the press point is cleared so the drag starts once;
		/// DoDragDrop blocks until the drag ends and the preview is released in finally. Afterwards
		/// the icon state follows hover and the left button.
		/// </summary>
		private void IntercomPanel_MouseMove(object sender, MouseEventArgs e)
		{
			if (_mouseDownCoord != null)
			{
				try
				{
					Point mouseCoord = (sender as Control).PointToScreen(e.Location);
					if (DistSq(_mouseDownCoord.Value, mouseCoord) > 64)
					{
						_mouseDownCoord = null;
						CreateDragDropPreview();
						try { DoDragDrop(this, DragDropEffects.Move); }
						finally { ReleaseDragDropPreview(); }
					}
				}
				catch (Exception ex)
				{
					ExceptionManager.Publish(new Exception(
						string.Format(ErrorMessages.IntercomPanel_MouseMoveError, ParentIntercom.ToString()), ex));
				}
			}

			if (_btIconRect.Contains(e.Location))
			{
				if (e.Button == System.Windows.Forms.MouseButtons.None && _btIconState != ButtonState.Over)
				{
					_btIconState = ButtonState.Over;
					Invalidate(_btIconRect);
				}
				else if (e.Button == System.Windows.Forms.MouseButtons.Left && _btIconState != ButtonState.Pressed)
				{
					_btIconState = ButtonState.Pressed;
					Invalidate(_btIconRect);
				}
			}
			else if (_btIconState != ButtonState.Normal)
			{
				_btIconState = ButtonState.Normal;
				Invalidate(_btIconRect);
			}
		}

		/// <summary>
		/// Squared distance avoids a square root; the caller compares it with 64.
		/// </summary>
		private int DistSq(Point p1, Point p2)
		{
			int distX = p2.X - p1.X;
			int distY = p2.Y - p1.Y;
			return distX * distX + distY * distY;
		}

		[DllImport("user32.dll")]
		private static extern bool DestroyIcon(IntPtr handle);

		private void ReleaseDragDropPreview()
		{
			Cursor.Current = this.Cursor;
			if (_dragCursor != null) { _dragCursor.Dispose(); _dragCursor = null; }
			// No user32 (Mono): the handle is left to the runtime.
			if (_dragIconHandle != IntPtr.Zero && Environment.OSVersion.Platform == PlatformID.Win32NT) DestroyIcon(_dragIconHandle);
			_dragIconHandle = IntPtr.Zero;
		}

		/// <summary>
		/// Bit 1 of KeyState is the left mouse button. While it is held the drag continues; on
		/// release it drops when the cursor is inside the parent's client area and cancels
		/// otherwise.
		/// </summary>
		private void IntercomPanel_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{
			if ((e.KeyState & 0x0001) != 1)
			{
				try
				{
					Point panelLocation = (sender as IntercomPanel).Parent.PointToClient(Cursor.Position);
					Rectangle parentRect = new Rectangle(new Point(), (sender as IntercomPanel).Parent.Size);
					if (parentRect.Contains(panelLocation))
						e.Action = DragAction.Drop;
					else
						e.Action = DragAction.Cancel;
				}
				catch (Exception ex)
				{
					ExceptionManager.Publish(new Exception(
						string.Format(ErrorMessages.IntercomPanel_QueryContinueDragError, ParentIntercom.ToString()), ex));
				}
			}
			else
				e.Action = DragAction.Continue;
		}

		/// <summary>
		/// Only the Y coordinate of the converted point is used: middle is the screen Y of the
		/// panel's vertical centre, and e.Y is in screen coordinates too. A panel dragged over
		/// itself requests no space.
		/// </summary>
		private void IntercomPanel_DragOver(object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.Move;
			int middle = (sender as IntercomPanel).PointToScreen(
				new Point(Left, this.Height / 2)).Y;

			if (sender != e.Data.GetData(typeof(IntercomPanel)))
			{
				OnSpaceRequested(this, e.Y <= middle ?
					SpaceRequestDirection.Above : SpaceRequestDirection.Below);
			}
		}

		/// <summary>
		/// Uses the same halfway rule as DragOver, so the drop side matches the space last
		/// requested.
		/// </summary>
		private void IntercomPanel_DragDrop(object sender, DragEventArgs e)
		{
			int middle = (sender as IntercomPanel).PointToScreen(
				new Point(Left, this.Height / 2)).Y;
			OnPanelDropped((IntercomPanel)e.Data.GetData(typeof(IntercomPanel)),
						   (IntercomPanel)sender,
						   e.Y <= middle ?
						   SpaceRequestDirection.Above :
						   SpaceRequestDirection.Below);
		}

		/// <summary>
		/// Reports the panel the drag has just left.
		/// </summary>
		private void IntercomPanel_DragLeave(object sender, EventArgs e)
		{
			if (this == (sender as IntercomPanel))
				OnDraggedAway((sender as IntercomPanel));
		}

		/// <summary>
		/// Turning off the default cursors keeps the preview cursor set in CreateDragDropPreview
		/// during the drag.
		/// </summary>
		private void IntercomPanel_GiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			e.UseDefaultCursors = false;
		}

		/// <summary>
		/// Create a drag-and-drop preview.
		/// </summary>
		private void CreateDragDropPreview()
		{
			try
			{
				// Scales the preview to 100 pixels high: a 250x150 panel gives scale 0.667 and a
				// 166x100 cursor.
				double scale = 100.0f / this.Height;

				//Create a bitmap of the panel
				Bitmap panelBitmap = new Bitmap(this.Width, this.Height);
				//Draw the panel on the Bitmap
				DrawToBitmap(panelBitmap, new Rectangle(Point.Empty, panelBitmap.Size));

				//Create a reduced size version of the panelBitmap
				Bitmap ddBackBitmap = new Bitmap(panelBitmap, (int)(this.Width * scale), (int)(this.Height * scale));

				// The HICON and cursor must outlive this method; ReleaseDragDropPreview frees them
				// after DoDragDrop returns, while both bitmaps are disposed here.
				_dragIconHandle = ddBackBitmap.GetHicon();
				_dragCursor = new Cursor(_dragIconHandle);
				Cursor.Current = _dragCursor;

				panelBitmap.Dispose();
				ddBackBitmap.Dispose();
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new Exception(
					string.Format(ErrorMessages.IntercomPanelCreateDragDropPreviewError, ParentIntercom.ToString()), ex));
			}
		}

		#endregion

		#endregion

		/// <summary>
		/// Selection highlight, kept apart from hover, so either one lights the background.
		/// </summary>
		internal void Highlight()
		{
			_isHighlighted = true;
			Invalidate();
		}

		internal void Unhighlight()
		{
			_isHighlighted = false;
			Invalidate();
		}

		/// <summary>
		/// Shows the name with stored and current list numbers, e.g. "Door Num (DB/Cur): 3/2".
		/// </summary>
		public override string ToString()
		{
			if (ParentIntercom == null) return "ParentIntercom not set!";

			return ParentIntercom.Settings.Name + " Num (DB/Cur): " +
				   ParentIntercom.Settings.NumInList + "/" + NumInList;
		}

		/// <summary>
		/// The loading GIF animates only while the panel is visible; becoming visible also picks up
		/// a name that changed while hidden.
		/// </summary>
		private void IntercomPanel_VisibleChanged(object sender, EventArgs e)
		{
			if (this.Visible)
			{
				if (ImageAnimator.CanAnimate(this._loadingGif))
					ImageAnimator.Animate(this._loadingGif, new EventHandler(LoadingGif_FrameChanged));

				if (IntercomName != ParentIntercom.Settings.Name)
				{
					IntercomName = ParentIntercom.Settings.Name;
				}
			}
			else
			{
				ImageAnimator.StopAnimate(this._loadingGif, new EventHandler(LoadingGif_FrameChanged));
			}
		}
	}
}
