/*
 * A draggable label that marks a time on a time scale drawn in a backing control. The label's
 * right edge (Left + Width) maps to a time offset from LeftTimeBound, at IntervalWidth pixels per
 * IntervalMinutes. Dragging with the left button runs a move drag-drop, shows the backing's
 * "lblMessage" label for the duration, and then raises CurrentDateTimeChanged with the time at the
 * resulting position. SetCurrentTime moves the marker from code, re-invoking itself on the UI
 * thread when needed. The DateTime overload keeps the exact time in manualAssignedTime so the
 * tooltip shows it, until the marker is moved by anything other than that call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Peldatro.FilePlayer
{
	/// <summary>
	/// Summary description for TimeScaleFinger.
	/// </summary>
	public class TimeScaleFinger : System.Windows.Forms.Label
	{
		/// <summary>
		/// Found by name among the backing's children; DrawMessage does nothing while it is null.
		/// </summary>
		private System.Windows.Forms.Label messageLabel = null;
		/// <summary>
		/// True only inside SetCurrentTime(DateTime), so OnLocationChanged keeps the exact time
		/// that call just stored.
		/// </summary>
		private bool isProgramLocationChanged = false;

		private System.Windows.Forms.Control backing;

		private System.DateTime leftTimeBound;

		private int intervalMinutes;
		private int intervalWidth;

		private ToolTip toolTip = new ToolTip();
		/// <summary>
		/// DateTime.MinValue means no exact time; the tooltip then shows the time computed from the
		/// position.
		/// </summary>
		private System.DateTime manualAssignedTime = DateTime.MinValue;

		public Control Backing
		{
			// Only direct children are searched. A backing with no child controls skips the loop
			// and keeps any previously found label.
			set
			{
				backing = value;
				if(backing != null)
				{
					foreach(Control cntrl in backing.Controls)
					{
						if(cntrl is Label && cntrl.Name == "lblMessage")
						{
							messageLabel = (Label)cntrl;
							break;
						}
						else
							messageLabel = null;
					}
					this.toolTip.SetToolTip(this, this.CurrentTimeText);
				}
			}
			get{ return backing;}
		}

		public DateTime LeftTimeBound
		{
			set{ leftTimeBound = value;}
			get{ return leftTimeBound;}
		}

		public int IntervalMinutes
		{
			set{ intervalMinutes = value;}
			get{ return intervalMinutes;}
		}

		public int IntervalWidth
		{
			set{ intervalWidth = value;}
			get{ return intervalWidth;}
		}

		public event Action<DateTime> CurrentDateTimeChanged;

		public TimeScaleFinger()
		{
			toolTip.Active = true;
			// The tooltip stays up for 15 000 ms, or 15 seconds.
			toolTip.AutoPopDelay = 15000;		}

		protected override void OnLocationChanged(EventArgs e)
		{
			base.OnLocationChanged (e);

			if(!isProgramLocationChanged)
				this.manualAssignedTime = DateTime.MinValue;
		}

		/// <summary>
		/// DoDragDrop blocks until the drop ends. Any result other than Move puts the marker back
		/// at its starting point. The event is raised after every left-button drag, even when the
		/// position was restored.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if((e.Button & MouseButtons.Left) == MouseButtons.Left)
			{				
				Point prevPoint = this.Location;
				if(messageLabel != null)
				{
					messageLabel.Visible = true;
				}

				this.manualAssignedTime = DateTime.MinValue;

				if(this.DoDragDrop(this, DragDropEffects.Move) != DragDropEffects.Move)
					this.Location = prevPoint;
				else
					if(this.toolTip.GetToolTip(this) != this.CurrentTimeText)
						this.toolTip.SetToolTip(this, this.CurrentTimeText);

				if(messageLabel != null)
				{
					messageLabel.Visible = false;
				}				

				if(CurrentDateTimeChanged != null)
					CurrentDateTimeChanged(GetCurrentTime());
			}
			else
			{
				// Resetting only on a changed text avoids re-setting the tooltip on every mouse
				// move.
				if(this.toolTip.GetToolTip(this) != this.CurrentTimeText)
					toolTip.SetToolTip(this, this.CurrentTimeText);				
			}
		}

		private string CurrentTimeText
		{
			get
			{
				DateTime time = GetCurrentTime();
                if (manualAssignedTime != DateTime.MinValue)
                    time = manualAssignedTime;

                return String.Format(Messages.TimeScaleFingerToolTipText, time.Hour.ToString(), time.Minute.ToString(), time.Second.ToString());
            }
		}

		/// <summary>
		/// The local names are swapped: messageLeft holds the vertical coordinate and messageTop
		/// the horizontal one, matching SetBounds(x, y). The label sits 10 px right of and 15 px
		/// below the mouse, and is pulled 2 px inside the backing's right or bottom edge when it
		/// would overflow.
		/// </summary>
		public void DrawMessage(Point mousePoint)
		{
			if(messageLabel != null)
			{
				messageLabel.Text = CurrentTimeText;

				int messageLeft = (mousePoint.Y + 15 + messageLabel.Height) <= this.backing.DisplayRectangle.Height ? mousePoint.Y + 15 :
					this.backing.Height - messageLabel.Height - 2;
				int messageTop  = (mousePoint.X + 10 + messageLabel.Width) <= this.backing.DisplayRectangle.Width ? mousePoint.X + 10:
					this.backing.Width - messageLabel.Width - 2;
				messageLabel.SetBounds(messageTop, messageLeft, messageLabel.Width, messageLabel.Height);
			}
		}

		public DateTime GetCurrentTime()
		{
			return GetTimeByPos(this.Left);
		}

		/// <summary>
		/// A zero IntervalWidth returns the bound rather than dividing by zero. Example: width 40
		/// per 60 minutes, marker width 10, left 115: (115+10)/40*60 = 187.5 gives 187 minutes and
		/// 30 seconds, so 3:07:30 after the bound.
		/// </summary>
		public DateTime GetTimeByPos(int left)
		{
			if(intervalWidth == 0)
				return leftTimeBound;

			int pos_h = (int)((double)(left + this.Width) / (double)intervalWidth * intervalMinutes);
			double pos_min = (double)(left + this.Width) / (double)intervalWidth * intervalMinutes - pos_h;
			int pos_sec = (int)(60 * pos_min);
			// Left 0 reads exactly as the bound. The last position before 24 intervals (60-minute
			// scale) or 30 intervals (otherwise) reads as the last second. Example: 40 px, width
			// 10, left 949: (949+10+1)/40*60-1 = 1439 minutes, 59 seconds, which is 23:59:59.
			if(left == 0) // Left Bound
			{
				pos_h = 0;
				pos_sec = 0;
			}
			else if( (intervalMinutes == 60 && left == (intervalWidth * 24 - this.Width - 1)) || (intervalMinutes != 60 && left == intervalWidth * 30 - this.Width - 1))// Right Bound
			{
				pos_h = (int)(((double)left + (double)this.Width + 1.0) / (double)intervalWidth * intervalMinutes - 1.0);
				pos_sec = 59;
			}

			// pos_h holds total minutes here; it is split into hours and minutes for the TimeSpan.
			int intValue = pos_h/60;
			pos_h = pos_h - intValue * 60;

			return leftTimeBound.Add(new TimeSpan(intValue,pos_h, pos_sec));
		}
	    
		/// <summary>
		/// Inverse of GetTimeByPos: the right edge goes at the time, so Width is subtracted and the
		/// result clamped at 0. Example: 60-minute scale, 40 px, width 10, 03:00 gives 180/60*40-10
		/// = 110. On a 60-minute scale the time of day is used directly; otherwise minutes are
		/// counted from LeftTimeBound's hour.
		/// </summary>
		public int GetPosByTime(DateTime dateTime)
		{
			int curLeft = this.Left;

			TimeSpan dt = dateTime.TimeOfDay;

			if(intervalMinutes == 60)
			{
				curLeft = Math.Max((int)(((double)dt.TotalMinutes) / intervalMinutes * intervalWidth) - this.Width, 0);
			}
			else
			{
				curLeft = Math.Max((int)(((double)(dt.TotalMinutes - (leftTimeBound.Hour*60))) / intervalMinutes * intervalWidth) - this.Width, 0);
			}
			return curLeft;
		}

		private delegate void SetCurrentTimeMinutesDelegate(int curMinutes);
		/// <summary>
		/// curMinutes counts minutes from midnight. This overload clears any exact time, and raises
		/// the event with the position-derived time only when Left actually changed.
		/// </summary>
		public void SetCurrentTime(int curMinutes)
		{
			if(this.InvokeRequired)
			{
				this.Invoke(new SetCurrentTimeMinutesDelegate(SetCurrentTime), new object[]{curMinutes});
				return;
			}

			this.manualAssignedTime = DateTime.MinValue;

			int curLeft = this.Left;

			if(intervalMinutes == 60)
			{
				this.Left = Math.Max((int)(((double)curMinutes) / intervalMinutes * intervalWidth) - this.Width, 0);
			}
			else
			{
				this.Left = Math.Max((int)(((double)(curMinutes - (leftTimeBound.Hour*60))) / intervalMinutes * intervalWidth) - this.Width, 0);
			}

			if(curLeft != this.Left && CurrentDateTimeChanged != null)
			{
				CurrentDateTimeChanged(GetCurrentTime());
			}
		}

		private delegate void SetCurrentTimeDateTimeDelegate(DateTime dateTime);
		/// <summary>
		/// The flag brackets the Left change so OnLocationChanged keeps manualAssignedTime. The
		/// event reports the given dateTime, not the coarser time read back from pixels.
		/// </summary>
		public void SetCurrentTime(DateTime dateTime)
		{
			if(this.InvokeRequired)
			{
				this.Invoke(new SetCurrentTimeDateTimeDelegate(SetCurrentTime), new object[]{dateTime});
				return;
			}

			this.manualAssignedTime = dateTime;

			isProgramLocationChanged = true;
			int curLeft = this.Left;

			TimeSpan dt = dateTime.TimeOfDay;

			if(intervalMinutes == 60)
			{
				this.Left = Math.Max((int)(((double)dt.TotalMinutes) / intervalMinutes * intervalWidth) - this.Width, 0);
			}
			else
			{
				this.Left = Math.Max((int)(((double)(dt.TotalMinutes - (leftTimeBound.Hour*60))) / intervalMinutes * intervalWidth) - this.Width, 0);
			}

			if(curLeft != this.Left && CurrentDateTimeChanged != null)
			{
				CurrentDateTimeChanged(dateTime);
			}
			isProgramLocationChanged = false;
		}

	}
}
