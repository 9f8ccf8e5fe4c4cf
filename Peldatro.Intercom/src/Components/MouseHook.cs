/*
 * One shared message filter is installed with the first named subscriber and removed with the
 * last; while installed it raises MouseUp for left, right and middle releases and MouseWheel for
 * wheel turns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Intercom.Components
{
    /// <summary>
    /// Reports the mouse button releases and wheel turns of the application's windows, at screen
    /// coordinates, while at least one subscriber has started it.
    /// </summary>
    public static class MouseHook
    {
        private const int WM_LBUTTONUP = 0x0202, WM_RBUTTONUP = 0x0205, WM_MBUTTONUP = 0x0208, WM_MOUSEWHEEL = 0x020A;

        private static readonly HashSet<string> _subscribers = new HashSet<string>();
        private static readonly Filter _filter = new Filter();

        public static event MouseEventHandler MouseUp;
        public static event MouseEventHandler MouseWheel;

        public static void Start(string subscriber)
        {
            // Names count once: the filter is added only when the name is new and leaves exactly
            // one subscriber, so it is never added twice.
            lock (_subscribers)
                if (_subscribers.Add(subscriber) && _subscribers.Count == 1)
                    Application.AddMessageFilter(_filter);
        }

        public static void Stop(string subscriber)
        {
            lock (_subscribers)
                if (_subscribers.Remove(subscriber) && _subscribers.Count == 0)
                    Application.RemoveMessageFilter(_filter);
        }

        public static void StopForAllSubscribers()
        {
            lock (_subscribers)
            {
                _subscribers.Clear();
                // Removes the filter even when nothing was subscribed.
                Application.RemoveMessageFilter(_filter);
            }
        }

        private class Filter : IMessageFilter
        {
            public bool PreFilterMessage(ref Message m)
            {
                try
                {
                    switch (m.Msg)
                    {
                        case WM_LBUTTONUP:
                            Raise(MouseUp, MouseButtons.Left, 0);
                            break;
                        case WM_RBUTTONUP:
                            Raise(MouseUp, MouseButtons.Right, 0);
                            break;
                        case WM_MBUTTONUP:
                            Raise(MouseUp, MouseButtons.Middle, 0);
                            break;
                        case WM_MOUSEWHEEL:
                            // The wheel delta is the high word of WParam, cast to short to keep
                            // its sign: 0x0078 gives 120, one notch forward, and 0xFF88 gives
                            // -120.
                            Raise(MouseWheel, MouseButtons.None, (short)((m.WParam.ToInt64() >> 16) & 0xFFFF));
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // A handler's exception is published, not rethrown, and the message still
                    // passes on.
                    ExceptionManager.Publish(new Exception(m.Msg == WM_MOUSEWHEEL ? ErrorMessages.MouseHookMouseWheelError : ErrorMessages.MouseHookMouseUpError, ex));
                }
                // False lets every message go on to its window; the filter only watches.
                return false;
            }

            private static void Raise(MouseEventHandler handler, MouseButtons button, int delta)
            {
                if (handler != null)
                {
                    // The cursor's screen position when the event is raised, not the message's own
                    // coordinates; sender is null and clicks is always 1.
                    var pos = Control.MousePosition;
                    handler(null, new MouseEventArgs(button, 1, pos.X, pos.Y, delta));
                }
            }
        }
    }
}
