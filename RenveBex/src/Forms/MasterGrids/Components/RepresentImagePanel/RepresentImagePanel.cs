/*
 * Holds RepresentImageDevice cells and passes their mouse callbacks on through its own Action
 * fields, with the mouse position converted into this panel's coordinates. It subscribes to a
 * device's callbacks when the device is added as a child and unsubscribes when the device is
 * removed. Every child must be a RepresentImageDevice; any other control fails the casts with
 * InvalidCastException.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RenveBex.Forms.MasterGrids.Components.RepresentImagePanel
{
    public class RepresentImagePanel : Panel
    {
        #region Публичные события контрола

        /// <summary>
        /// Invoked with ?., so an unassigned field is skipped rather than throwing.
        /// </summary>
        public Action<object, MouseEventArgs>          MouseMove;
        public Action<Point, object, MouseEventArgs>   MouseDown;
        public Action<Point, object, MouseEventArgs>   MouseUp;
        public Action<Point, object, MouseEventArgs> MouseClick;

        #endregion


        #region Приватные методы

        /// <summary>
        /// Adds the Location of each control from the sender's parent up to, but excluding, this
        /// panel. The sender must lie inside this panel. Example: a device at (200,100) placed
        /// directly in this panel, with a click at (10,5) in the sender, gives (210,105).
        /// </summary>
        private  MouseEventArgs GetMouseEventArgs(object sender, MouseEventArgs mouseEventArgs)
        {
            var point = mouseEventArgs.Location;

            for (var ctrl = ((Control)sender).Parent; ctrl != this; ctrl = ctrl.Parent)
                point.Offset(ctrl.Location.X, ctrl.Location.Y);

            return new MouseEventArgs(mouseEventArgs.Button, mouseEventArgs.Clicks, point.X, point.Y, mouseEventArgs.Delta);
        }


        private void GetVideoPanelMouseMove(object sender, MouseEventArgs mouseEventArgs)
        {
            MouseMove?.Invoke(sender, GetMouseEventArgs(sender, mouseEventArgs));
        }

        private void GetVideoPanelMouseUp(Point point, object sender, MouseEventArgs mouseEventArgs)
        {
            MouseUp?.Invoke(point, sender, GetMouseEventArgs(sender, mouseEventArgs));
        }

        private void GetVideoPanelMouseDown(Point point, object sender, MouseEventArgs mouseEventArgs)
        {
            MouseDown?.Invoke(point, sender, GetMouseEventArgs(sender, mouseEventArgs));
        }

        private void GetVideoPanelMouseClick(Point point, object sender, MouseEventArgs mouseEventArgs)
        {
            MouseClick?.Invoke(point, sender, GetMouseEventArgs(sender, mouseEventArgs));
        }

        #endregion


        #region Переопределенные методы

        /// <summary>
        /// Hooks the device's forwarders so its cell events reach this panel's fields.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);

            ((Components.RepresentImageDevice.RepresentImageDevice)e.Control).MouseMoveByDevice  += GetVideoPanelMouseMove;
            ((Components.RepresentImageDevice.RepresentImageDevice)e.Control).MouseDownByDevice  += GetVideoPanelMouseDown;
            ((Components.RepresentImageDevice.RepresentImageDevice)e.Control).MouseUpByDevice    += GetVideoPanelMouseUp;
            ((Components.RepresentImageDevice.RepresentImageDevice)e.Control).MouseClickByDevice += GetVideoPanelMouseClick;
        }

        /// <summary>
        /// Unhooks the device's callbacks, so a removed device no longer forwards events through
        /// this panel.
        /// </summary>
        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            
            ((Components.RepresentImageDevice.RepresentImageDevice)e.Control).MouseMoveByDevice  -= GetVideoPanelMouseMove;
            ((Components.RepresentImageDevice.RepresentImageDevice)e.Control).MouseDownByDevice  -= GetVideoPanelMouseDown;
            ((Components.RepresentImageDevice.RepresentImageDevice)e.Control).MouseUpByDevice    -= GetVideoPanelMouseUp;
            ((Components.RepresentImageDevice.RepresentImageDevice)e.Control).MouseClickByDevice -= GetVideoPanelMouseClick;
        }
        
        #endregion
    }
}
