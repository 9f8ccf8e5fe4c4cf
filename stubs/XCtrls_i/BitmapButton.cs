// Stands in for XCtrls_i.BitmapButton, the intercom build of the outside XCtrls image button (not
// served). On top of the XCtrls button it can be clamped: it stays pressed after a click, and is
// released by a second click (ClampDelay < 0), by MakeUnclamped, or ClampDelay ms after the click
// when AutoUnclampOnTimeout is set. While clamped and hovered it shows ImageClampedMouseOver.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace XCtrls_i
{
    public class BitmapButton : XCtrls.BitmapButton
    {
        private readonly Timer _clampTimer = new Timer();
        private bool _isClamped;

        public BitmapButton()
        {
            _clampTimer.Tick += (s, e) => MakeUnclamped();
        }

        public Image ImageClampedMouseOver { get; set; }
        public bool InnerBorderEnabled { get; set; }
        public bool AutoUnclampOnTimeout { get; set; }
        /// <summary>Ms the button stays clamped after a click; below 0 each click toggles the clamp.</summary>
        public int ClampDelay { get; set; }
        public bool IsClamped { get { return _isClamped; } }

        public void MakeClamped()
        {
            _isClamped = true;
            btnState = BtnState.Pushed;
            Invalidate();
            if (ClampDelay >= 0 && AutoUnclampOnTimeout)
            {
                _clampTimer.Interval = Math.Max(1, ClampDelay);
                _clampTimer.Start();
            }
        }

        public void MakeUnclamped()
        {
            _clampTimer.Stop();
            _isClamped = false;
            btnState = !Enabled ? BtnState.Inactive : ClientRectangle.Contains(PointToClient(MousePosition)) ? BtnState.MouseOver : BtnState.Normal;
            Invalidate();
        }

        /// <summary>Clicks the button as the user would, from any thread.</summary>
        public void SimulateClick()
        {
            if (InvokeRequired)
                Invoke(new MethodInvoker(SimulateClick));
            else
                OnClick(EventArgs.Empty);
        }

        protected override void OnClick(EventArgs e)
        {
            if (ClampDelay < 0 && _isClamped)
                MakeUnclamped();
            else
                MakeClamped();
            base.OnClick(e);
        }

        protected override Image GetImageMouseOver()
        {
            return _isClamped && ImageClampedMouseOver != null ? ImageClampedMouseOver : base.GetImageMouseOver();
        }

        protected override void paint_InnerBorder(PaintEventArgs e)
        {
            if (InnerBorderEnabled)
                base.paint_InnerBorder(e);
        }

        protected override void BeforeMouseUp(MouseEventArgs e)
        {
            base.BeforeMouseUp(e);
            if (_isClamped && btnState == BtnState.Normal) btnState = BtnState.Pushed;
        }

        protected override void BeforeMouseLeave(EventArgs e)
        {
            base.BeforeMouseLeave(e);
            if (_isClamped && btnState == BtnState.Normal) btnState = BtnState.Pushed;
        }

        protected override void BeforeLostFocus(EventArgs e)
        {
            base.BeforeLostFocus(e);
            if (_isClamped && btnState == BtnState.Normal) btnState = BtnState.Pushed;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _clampTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
