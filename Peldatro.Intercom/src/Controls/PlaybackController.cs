/*
 * Draws a three-button playback bar (previous frame, play/pause, next frame) from image resources,
 * without child controls. The mouse handlers move each RuntimeButton through ButtonStateEx states
 * and invalidate only that button's rectangle. A left release over a pressed or clamped button
 * becomes a PlaybackControllerAction, raised through ActionRequested. Play/pause clamps: it stays
 * drawn pressed after a click until it is unclamped, and Set_IsPlaying lets the host match it to
 * the real playback state. OnResize keeps each button square with a side equal to the control
 * height.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.Intercom.EventManagement;

namespace Peldatro.Intercom.Controls
{
    public delegate void PlaybackControllerActionRequestedHandler(PlaybackControllerAction action);

    public class PlaybackController : UserControl
    {
        public event PlaybackControllerActionRequestedHandler ActionRequested;

        /// <summary>
        /// The keys "btPrevFrame", "btNextFrame" and "btPlayPause" are fixed; Set_IsPlaying,
        /// OnResize and the switch in MouseUp look buttons up by these names.
        /// </summary>
        private Dictionary<String, RuntimeButton> _buttons;

        /// <summary>
        /// Set only when the current press is what clamped the button, so MouseUp can undo that
        /// clamp if the release happens outside it.
        /// </summary>
        private RuntimeButton _clampedByPress;

        /// <summary>
        /// Calls each subscriber separately and swallows its exceptions, so one failing handler
        /// does not stop the rest or break mouse handling.
        /// </summary>
        private void OnPlaybackControllerActionRequested(PlaybackControllerAction action)
        {
            if (ActionRequested != null)
            {
                foreach (PlaybackControllerActionRequestedHandler evn in ActionRequested.GetInvocationList())
                {
                    try
                    {
                        evn(action);
                    }
                    catch { }
                }
            }
        }

        internal class RuntimeButton
        {
            public bool IsClamped = false;
            public Control Parent;
            /// <summary>
            /// Stored state after remapping by the State setter; Unclamp writes it directly to
            /// bypass that remapping.
            /// </summary>
            private ButtonStateEx _state;
            /// <summary>
            /// Time of the last clamp, which Unclamp compares against its 200 ms window.
            /// </summary>
            private DateTime _clampTime = DateTime.MinValue;

            public Rectangle ClientRectangle { get; set; }
            public Image ImageInactive { get; set; }
            public Image ImageNormal { get; set; }
            public Image ImageOver { get; set; }
            public Image ImagePressed { get; set; }
            public Image ImagePressedOver { get; set; }
            public Boolean ClampOnClick { get; set; }

            public ButtonStateEx State 
            {
                get
                {
                    return _state;
                }
                set
                {
                    // Pressing a ClampOnClick button that is not yet clamped clamps it and records
                    // the time. Pressing an already clamped button leaves the time unchanged.
                    if ((value == ButtonStateEx.Pressed) &&
                        ClampOnClick &&
                        !IsClamped)
                    {
                        IsClamped = true;
                        _clampTime = System.DateTime.Now;
                    }
                    
                    // While clamped, hover is shown as ClampedOver and Normal is turned back into
                    // Pressed, so moving over or off the button does not release its pressed look.
                    if ((value == ButtonStateEx.Over) &&
                        IsClamped)
                    {
                        value = ButtonStateEx.ClampedOver;
                    }
                    else
                        if (value == ButtonStateEx.Normal &&
                            IsClamped)
                        {
                            value = ButtonStateEx.Pressed;
                        }
                    

                    _state = value;
                }
            }

            /// <summary>
            /// Does nothing within 200 ms of the clamp. For a click that clamps at t and releases
            /// at t+100 ms, the release keeps the clamp. A second click released at t+2 s unclamps
            /// it and returns the state to Normal.
            /// </summary>
            public void Unclamp()
            {
                if (System.DateTime.Now.Subtract(_clampTime).TotalMilliseconds > 200) {
                    IsClamped = false;
                    _state = ButtonStateEx.Normal;
                }
            }

            public RuntimeButton(Control parent)
            {
                Parent = parent;
            }

            /// <summary>
            /// Does nothing when the button has no parent control.
            /// </summary>
            private void Invalidate()
            {
                if (Parent == null)
                {
                    return;
                }
                
                Parent.Invalidate(ClientRectangle);
            }

            /// <summary>
            /// Chooses the image for the current state and falls back to ImageNormal when that
            /// image is missing. If ImageNormal is also null, nothing is drawn.
            /// </summary>
            public void Paint(Graphics g)
            {
                switch (State)
                {
                    case ButtonStateEx.Inactive:
                        if (ImageInactive != null)
                        {
                            g.DrawImage(ImageInactive, ClientRectangle);
                        }
                        else
                        {
                            if (ImageNormal != null)
                            {
                                g.DrawImage(ImageNormal, ClientRectangle);
                            }
                        }
                        break;
                    case ButtonStateEx.Normal:
                        if (ImageNormal != null)
                        {
                            g.DrawImage(ImageNormal, ClientRectangle);
                        }
                        break;
                    case ButtonStateEx.Over:
                        if (ImageOver != null)
                        {
                            g.DrawImage(ImageOver, ClientRectangle);
                        }
                        else
                            if (ImageNormal != null)
                            {
                                g.DrawImage(ImageNormal, ClientRectangle);
                            }
                        break;
                    case ButtonStateEx.Pressed:
                        if (ImagePressed != null)
                        {
                            g.DrawImage(ImagePressed, ClientRectangle);
                        }
                        else
                            if (ImageNormal != null)
                            {
                                g.DrawImage(ImageNormal, ClientRectangle);
                            }
                        break;
                    case ButtonStateEx.ClampedOver:
                        if (ImagePressedOver != null)
                        {
                            g.DrawImage(ImagePressedOver, ClientRectangle);
                        }
                        else
                            if (ImageNormal != null)
                            {
                                g.DrawImage(ImageNormal, ClientRectangle);
                            }
                        break;
                }
            }
        }

        /// <summary>
        /// ClampedOver is only reached through the State setter, which substitutes it for Over
        /// while the button is clamped.
        /// </summary>
        internal enum ButtonStateEx
        {
            Normal,
            Over,
            Pressed,
            Inactive,
            ClampedOver
        }

        /// <summary>
        /// The rectangles set here use the control's size before InitializeComponent runs.
        /// Assigning Size there raises OnResize, which recomputes them for the designer size.
        /// </summary>
        public PlaybackController()
        {
            _buttons = new Dictionary<String, RuntimeButton>(3);

            Size buttonSize = new Size(Height, Height);

            RuntimeButton button = new RuntimeButton(this);
            button.ClientRectangle = new Rectangle(Point.Empty, buttonSize);
            button.ImageNormal = Peldatro.Intercom.Properties.Resources.PlayerLeftNormal;
            button.ImageOver = Peldatro.Intercom.Properties.Resources.PlayerLeftOver;
            button.ImageInactive = Peldatro.Intercom.Properties.Resources.PlayerLeftInactive;
            button.ClampOnClick = false;
            _buttons.Add("btPrevFrame", button);

            button = new RuntimeButton(this);
            button.ClientRectangle = new Rectangle(new Point(Width - buttonSize.Width, 0), buttonSize);
            button.ImageNormal = Peldatro.Intercom.Properties.Resources.PlayerRightNormal;
            button.ImageOver = Peldatro.Intercom.Properties.Resources.PlayerRightOver;
            button.ImageInactive = Peldatro.Intercom.Properties.Resources.PlayerRightInactive;
            button.ClampOnClick = false;
            _buttons.Add("btNextFrame", button);

            button = new RuntimeButton(this);
            button.ClientRectangle = new Rectangle(new Point(Width / 2 - buttonSize.Width / 2, 0), buttonSize);
            button.ImageNormal = Peldatro.Intercom.Properties.Resources.PlayPauseNormal;
            button.ImageOver = Peldatro.Intercom.Properties.Resources.PlayPauseOver;
            button.ImageInactive = Peldatro.Intercom.Properties.Resources.PlayPauseInactive;
            button.ImagePressed = Peldatro.Intercom.Properties.Resources.PlayPausePressed;
            button.ImagePressedOver = Peldatro.Intercom.Properties.Resources.PlayPausePressedOver;
            button.ClampOnClick = true;
            _buttons.Add("btPlayPause", button);

            InitializeComponent();

            // Double buffering together with painting everything in WM_PAINT avoids flicker from
            // the separate background pass. ResizeRedraw repaints the whole control on every
            // resize.
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        /// <summary>
        /// Passing true sets Pressed, which clamps play/pause because it has ClampOnClick. Passing
        /// false calls Unclamp, which is ignored if the clamp is under 200 ms old.
        /// </summary>
        public void Set_IsPlaying(bool isPlaying)
        {
            if (isPlaying)
                _buttons["btPlayPause"].State = ButtonStateEx.Pressed;
            else
                _buttons["btPlayPause"].Unclamp();

            Invalidate(_buttons["btPlayPause"].ClientRectangle);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Example: at 100 x 25 every button is 25 x 25. Previous sits at x=0, next at
            // x=100-25=75, and play/pause at x=100/2-25/2=50-12=38.
            Size buttonSize = new Size(Height, Height);
            // Only the size of the previous button changes; its location stays at the origin.
            _buttons["btPrevFrame"].ClientRectangle = new Rectangle(_buttons["btPrevFrame"].ClientRectangle.Location, buttonSize);
            _buttons["btNextFrame"].ClientRectangle = new Rectangle(new Point(Width - buttonSize.Width, 0), buttonSize);
            _buttons["btPlayPause"].ClientRectangle = new Rectangle(new Point(Width / 2 - buttonSize.Width / 2, 0), buttonSize);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Only the buttons are painted. base.OnPaint is not called, so handlers of the Paint
            // event are not raised.
            foreach (RuntimeButton button in _buttons.Values)
            {
                button.Paint(e.Graphics);
            }
        }

        private void PlaybackController_MouseLeave(object sender, EventArgs e)
        {
            foreach (RuntimeButton button in _buttons.Values)
            {
                // A clamped button maps Normal back to Pressed, so leaving the control keeps
                // play/pause pressed.
                if (button.State != ButtonStateEx.Normal)
                {
                    button.State = ButtonStateEx.Normal;
                    Invalidate(button.ClientRectangle);
                }
            }
        }

        private void PlaybackController_MouseMove(object sender, MouseEventArgs e)
        {
            // Hover is tracked with no mouse button held or with the left one held; moves made
            // with other buttons held are ignored.
            if (e.Button == MouseButtons.Left || e.Button == MouseButtons.None)
            {
                foreach (RuntimeButton button in _buttons.Values)
                {
                    if (button.ClientRectangle.Contains(e.Location))
                    {
                        if (button.State != ButtonStateEx.Over)
                        {
                            button.State = ButtonStateEx.Over;
                            Invalidate(button.ClientRectangle);
                        }
                    }
                    else
                        if (button.State != ButtonStateEx.Normal)
                        {
                            button.State = ButtonStateEx.Normal;
                            Invalidate(button.ClientRectangle);
                        }
                }
            }
        }

        private void PlaybackController_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }


            // Cleared on every left press, so only a clamp made by this press can be undone by the
            // matching release.
            _clampedByPress = null;
            foreach (RuntimeButton button in _buttons.Values)
            {
                if (button.ClientRectangle.Contains(e.Location))
                {
                    if (button.State != ButtonStateEx.Pressed)
                    {
                        // The check runs before the state is set, because setting Pressed is what
                        // clamps the button.
                        if (!button.IsClamped && button.ClampOnClick)
                            _clampedByPress = button;
                        button.State = ButtonStateEx.Pressed;
                        Invalidate(button.ClientRectangle);
                    }
                }
                else
                    if (button.State != ButtonStateEx.Normal)
                    {
                        button.State = ButtonStateEx.Normal;
                        Invalidate(button.ClientRectangle);
                    }
            }
        }

        private void PlaybackController_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            // A release outside the button that this press clamped resets IsClamped and the state
            // directly, bypassing Unclamp's 200 ms window, so dragging off cancels the clamp.
            if (_clampedByPress != null && !_clampedByPress.ClientRectangle.Contains(e.Location))
            {
                _clampedByPress.IsClamped = false;
                _clampedByPress.State = ButtonStateEx.Normal;
                Invalidate(_clampedByPress.ClientRectangle);
            }
            _clampedByPress = null;

            // Only the button under the release point produces an action, and at most one action
            // is raised for it.
            foreach(KeyValuePair<string, RuntimeButton> kvp in _buttons)
            {
                RuntimeButton button = kvp.Value;
                if (button.ClientRectangle.Contains(e.Location))
                {
                    PlaybackControllerAction action = PlaybackControllerAction.None;

                    // Any clamped button, which here can only be play/pause, yields PlayPause even
                    // if Unclamp leaves it in Normal and the branch below is skipped.
                    if (button.IsClamped)
                    {
                        button.Unclamp();
                        action = PlaybackControllerAction.PlayPause;
                    }

                    // A button still pressed or hovered gives the action for its key. For a
                    // clamping click, setting Normal is remapped to Pressed, so the button stays
                    // pressed while PlayPause is raised.
                    if (button.State != ButtonStateEx.Normal)
                    {
                        button.State = ButtonStateEx.Normal;
                        Invalidate(button.ClientRectangle);
                        switch (kvp.Key)
                        {
                            case "btPrevFrame":
                                action = PlaybackControllerAction.PrevFrame;
                                break;
                            case "btNextFrame":
                                action = PlaybackControllerAction.NextFrame;
                                break;
                            case "btPlayPause":
                                action = PlaybackControllerAction.PlayPause;
                                break;
                        }
                    }

                    // Releasing over a button that is already Normal and not clamped raises
                    // nothing.
                    if (action != PlaybackControllerAction.None)
                    {
                        OnPlaybackControllerActionRequested(action);
                    }
                }
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container when present, then the base control.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PlaybackController
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "PlaybackController";
            this.Size = new System.Drawing.Size(100, 25);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PlaybackController_MouseDown);
            this.MouseLeave += new System.EventHandler(this.PlaybackController_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PlaybackController_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PlaybackController_MouseUp);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
