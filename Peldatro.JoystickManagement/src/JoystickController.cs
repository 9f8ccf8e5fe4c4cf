/*
 * Polls one shared joystick and turns its state into move and button events for the application. A
 * single instance, created with the type, listens for device notifications: with no joystick it
 * tries ConnectJoystick, otherwise it probes the device and disconnects on failure. A 25 ms timer,
 * started only after a successful connect, calls JoystickCurrentStateCheck. That method reads the
 * offsets and buttons under syncRoot, raises a move event on every poll, and raises down or up
 * only when a button changes against lastItems. Each subscriber is invoked separately and its
 * exceptions are published, so one failing handler does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Timers;
using Peldatro.ApplicationEnviroment;
using VideoSource;

namespace Peldatro.JoystickManagement
{
    public class JoystickController
    {
        #region Definitions

        /// <summary>
        /// Created during type initialization; the private constructor runs then and subscribes to
        /// device notifications.
        /// </summary>
        public static JoystickController instance = new JoystickController();
        /// <summary>
        /// Static and shared; null means no device is open, and ConnectJoystick refuses to run
        /// while it is set.
        /// </summary>
        public static Joystick joystick = null;
        /// <summary>
        /// Elapsed runs on a thread-pool thread unless a synchronizing object is set, so the events
        /// below may reach subscribers off the UI thread.
        /// </summary>
        public Timer joystickTimer; //  таймер слежения за состоянием джойстиком
        // состояние опроса джойстика 
        private static JoystickConnectionState joystickConnectionState = JoystickConnectionState.Disconnected;
        // общий объект блокировки для доступа к устройству из разных потоков
        private static readonly object syncRoot = new object();
        #endregion

        #region Events
        // код нажатия клавиши на джойстике
        protected JoystickButtonEventHandler joystickButtonDown;
        /// <summary>
        /// Backing delegate for JoystickButtonUp; adding through the event keeps any handler in it
        /// only once.
        /// </summary>
        protected JoystickButtonEventHandler joystickButtonUp;
        // движение джойстика
        protected JoystickMoveEventHandler joystickMove;
        #endregion

        #region Constructors
        // вспомогательный объект для обработки события нажатия кнопок на джойстике
        private List<JoystickPressButtons> lastItems = new List<JoystickPressButtons>();

        private JoystickController()
        {
            // подписатья на все события device notification
            DeviceMessageFilter.DeviceNodesChangedEvent += OnDeviceNodesChangedEvent;

            if (this.joystickTimer == null)
            {
                // 25 ms gives about 40 polls a second; a new timer starts disabled and stays
                // stopped until ConnectJoystick finds a device.
                this.joystickTimer = new Timer(25);
            }
            this.joystickTimer.Elapsed += joystickTimer_Elapsed;
        }
        #endregion

        #region JoysticK Methods
        // попытка подключения джойстика
        public void ConnectJoystick()
        {
            // A Working or Connected state blocks a second attempt, including a nested call while
            // one is still in progress.
            if (JoystickController.joystickConnectionState != JoystickConnectionState.Disconnected) return;
            if (JoystickController.joystick != null) return;

            JoystickController.joystickConnectionState = JoystickConnectionState.Working;
            try
            {
                JoystickList joystickList = new JoystickList();
                if (joystickList.Count > 0)
                {
                    // Opens the first listed joystick against the main form's handle and starts
                    // polling; with an empty list nothing is opened and the timer stays stopped.
                    JoystickController.joystick = new Joystick(ApplicationEnviroment.ApplicationEnviroment.MainFormHandle, joystickList.Joysticks[0]);
                    this.joystickTimer.Start();
                }
            }
            catch (Exception ex)
            {
                // Failures are published rather than rethrown, so a notification handler calling
                // this keeps running.
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new JoystickConnectionException(ex));
            }
            finally
            {
                // The state follows the outcome: an empty list or a failure returns to
                // Disconnected, so a later device notification can retry.
                JoystickController.joystickConnectionState = (JoystickController.joystick == null) ? JoystickConnectionState.Disconnected : JoystickConnectionState.Connected;
            }
        }

        // попытка отсоединить джойстик
        public void DisconnectJoystick()
        {
            // Polling stops first, even when the guard below returns.
            joystickTimer.Stop();
            if (joystickConnectionState != JoystickConnectionState.Connected || JoystickController.joystick == null) return;

            JoystickController.joystickConnectionState = JoystickConnectionState.Working;
            try
            {
                JoystickController.joystick.Dispose();
                JoystickController.joystick = null;
            }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new JoystickDisconnectionException(ex));
            }
            finally
            {
                // If Dispose throws, joystick stays set and the state returns to Connected rather
                // than Disconnected.
                JoystickController.joystickConnectionState = (JoystickController.joystick == null) ? JoystickConnectionState.Disconnected : JoystickConnectionState.Connected;
            }

        }


        // если система оповещает об устройствах, проверить на предмет не подключить ли джойстик от XBOX 360
        public void OnDeviceNodesChangedEvent()
        {
            // Shares syncRoot with JoystickCurrentStateCheck, so a probe or reconnect never
            // overlaps a poll.
            lock (syncRoot)
            {
                if (JoystickController.joystick == null)
                {
                    ConnectJoystick();
                }
                else
                {
                    try
                    {
                        // A failing status read is taken as the device being gone.
                        JoystickController.joystick.UpdateStatus();
                    }
                    catch
                    {
                        DisconnectJoystick();
                        // Raised after disconnecting, so the application is told the device was
                        // lost.
                        AppEvents.OnAppEvent(new JoystickAbortedLogEvent());
                    }
                }
            }
        }
        #endregion

        #region Event subscribers
        /// <summary>
        /// Если происходит нажатие кнопок на джойстике
        /// </summary>
        public virtual event JoystickButtonEventHandler JoystickButtonDown
        {
            // Synchronized makes add and remove lock on this instance, so concurrent subscriptions
            // do not lose updates.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Removing first makes adding idempotent: subscribing the same handler twice still
                // leaves one entry, and a single unsubscribe takes it off.
                this.joystickButtonDown -= value;
                this.joystickButtonDown += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.joystickButtonDown -= value;
            }
        }

        public virtual event JoystickButtonEventHandler JoystickButtonUp
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.joystickButtonUp -= value;
                this.joystickButtonUp += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.joystickButtonUp -= value;
            }
        }

        /// <summary>
        /// Если происходит движение джойстика
        /// </summary>
        public virtual event JoystickMoveEventHandler JoystickMove
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.joystickMove -= value;
                this.joystickMove += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.joystickMove -= value;
            }
        }

        #endregion

        #region Event ivokers

        protected virtual void OnJoystickButtonDown(JoystickButtonEventArgs e)
        {
            // The field is read once, so handlers removed during dispatch do not change this loop.
            JoystickButtonEventHandler handler = this.joystickButtonDown;
            if (handler != null)
            {
                foreach (JoystickButtonEventHandler buttondown in handler.GetInvocationList())
                {
                    try
                    {
                        // Called through reflection, so a handler's exception arrives wrapped in
                        // TargetInvocationException. The general catch then publishes it and moves
                        // on to the next handler.
                        buttondown.Method.Invoke(buttondown.Target, new object[] { this, e });
                    }
                    catch (System.Threading.ThreadAbortException)
                    {
                        continue;
                    }
                    catch (Exception ex)
                    {
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex);
                        continue;
                    }
                }
            }
        }

        protected virtual void OnJoystickButtonUp(JoystickButtonEventArgs e)
        {
            // Same dispatch as OnJoystickButtonDown, for released buttons.
            JoystickButtonEventHandler handler = this.joystickButtonUp;
            if (handler != null)
            {
                foreach (JoystickButtonEventHandler buttonup in handler.GetInvocationList())
                {
                    try
                    {
                        buttonup.Method.Invoke(buttonup.Target, new object[] { this, e });
                    }
                    catch (System.Threading.ThreadAbortException)
                    {
                        continue;
                    }
                    catch (Exception ex)
                    {
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex);
                        continue;
                    }
                }
            }
        }

        protected virtual void OnJoystickMove(int offsetX, int offsetY)
        {
            JoystickMoveEventHandler handler = this.joystickMove;
            if (handler != null)
            {
                foreach (JoystickMoveEventHandler moveHandler in handler.GetInvocationList())
                {
                    try
                    {
                        // Move handlers get only the two offsets, with no sender.
                        moveHandler.Method.Invoke(moveHandler.Target, new object[] { offsetX, offsetY });
                    }
                    catch (System.Threading.ThreadAbortException)
                    {
                        continue;
                    }
                    catch (Exception ex)
                    {
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex);
                        continue;
                    }
                }
            }
        }
        #endregion

        #region Event handlers

        // обработчик таймера слежения за состоянием джойстика
        private void joystickTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            JoystickCurrentStateCheck();
        }
        #endregion

        /// <summary>
        /// Polls once. It stops the timer so ticks cannot overlap while handlers run, reads the
        /// device under syncRoot, then raises events outside the lock and restores the previous
        /// timer state. With no joystick it returns early and leaves the timer stopped.
        /// </summary>
        public void JoystickCurrentStateCheck()
        {
            Boolean wasEnabled = joystickTimer.Enabled;
            int joyX = 0;
            int joyY = 0;
            bool[] buttons;
            bool aborted = false;
            joystickTimer.Stop();
            lock (syncRoot)
            {
                if (JoystickController.joystick == null) return;
                try
                {
                    JoystickController.joystick.UpdateStatus();
                    joyX = JoystickController.joystick.OffsetX;
                    joyY = JoystickController.joystick.OffsetY;
                    // The button array is copied inside the lock, so the comparisons below work on
                    // one consistent reading.
                    buttons = (bool[])JoystickController.joystick.Buttons.Clone();
                }
                catch
                {
                    buttons = null;
                    aborted = true;
                    // Disconnect runs while the lock is held; the abort event is raised only after
                    // the lock is released.
                    DisconnectJoystick();
                }
            }
            if (aborted)
            {
                AppEvents.OnAppEvent(new JoystickAbortedLogEvent());
                return;
            }
            // Raised on every poll, including when both offsets are zero.
            this.OnJoystickMove(joyX, joyY);

            for (int i = 0; i < buttons.Length; ++i)
            {
                // Index i is cast straight to JoystickPressButtons, so button positions must match
                // the enum values.
                JoystickPressButtons joybutton = (JoystickPressButtons)i;
                // Edge detection against lastItems: when button 2 reads down on one poll, one
                // ButtonDown fires and 2 is remembered. While it stays down nothing fires, and the
                // first poll that reads it up fires one ButtonUp and forgets it.
                if (buttons[i] == true && !this.lastItems.Contains(joybutton))
                {
                    // нажали кнопку
                    this.lastItems.Add(joybutton);
                    OnJoystickButtonDown(new JoystickButtonEventArgs(joybutton));
                }
                else if (buttons[i] == false && this.lastItems.Contains(joybutton))
                {
                    // отпустили кнопку
                    this.lastItems.Remove(joybutton);
                    OnJoystickButtonUp(new JoystickButtonEventArgs(joybutton));
                }
            }

            // Restores the state saved on entry, so a direct call made while the timer is off does
            // not start it.
            joystickTimer.Enabled = wasEnabled;
        }
        // конец класса JoystickController
    }
}
