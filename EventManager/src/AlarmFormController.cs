/*
 * Keeps at most one alarm popup per camera and reports through IsPopupFormsDisplayed when a popup
 * opens or when a window closes, with true while any remain. Every public operation is marshalled
 * through EventManager.InvokeOnUI. formsLock guards the forms map, the pending map and the paused
 * flag, and the counters also take it when read. While paused, new alarms are kept in pending, one
 * entry per camera, and Resume replays them through ShowForm. A form removes itself from the map
 * when it closes and is then disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Camera;

namespace EventManager
{
    /// <summary>
    /// Показаны ли всплывающие окна тревоги (displayed) и для какой камеры окно открылось
    /// (при закрытии окна камеры нет: её видео в главном окне не останавливается)
    /// </summary>
    public delegate void IsPopupFormsDisplayedHandler(bool displayed, IAMCamera cam = null);

    /// <summary>
    /// Всплывающие окна тревоги, по одному на камеру. Окна создаются в потоке окон программы
    /// (EventManager.InvokeOnUI); на время модальных окон программы их показ приостанавливается
    /// (Pause), тревоги за это время показываются после Resume.
    /// </summary>
    public static class AlarmFormController
    {
        private static readonly object formsLock = new object();
        private static readonly Dictionary<IAMCamera, AlarmForm> forms = new Dictionary<IAMCamera, AlarmForm>();
        /// <summary>
        /// The show time in seconds and the audio flag of alarms raised during a pause, keyed by
        /// camera.
        /// </summary>
        private static readonly Dictionary<IAMCamera, Tuple<int, bool>> pending = new Dictionary<IAMCamera, Tuple<int, bool>>();
        private static bool paused;

        public static event IsPopupFormsDisplayedHandler IsPopupFormsDisplayed;

        public static int DisplayFormCount
        {
            get
            {
                lock (formsLock)
                {
                    return forms.Count;
                }
            }
        }

        public static List<IAMCamera> AllAlarmCameras
        {
            get
            {
                lock (formsLock)
                {
                    // A copy taken under the lock, so callers can iterate it while windows open
                    // and close.
                    return forms.Keys.ToList();
                }
            }
        }

        internal static void ShowForm(IAMCamera camera, int showTime, bool audioOn)
        {
            EventManager.Instance.InvokeOnUI(() =>
            {
                AlarmForm form;
                lock (formsLock)
                {
                    if (paused)
                    {
                        // Indexer assignment rather than Add, so repeated alarms for one camera
                        // during a pause keep only the latest settings instead of throwing on a
                        // duplicate key.
                        pending[camera] = Tuple.Create(showTime, audioOn);
                        return;
                    }
                    // A further alarm for a camera whose window is already open restarts that
                    // window's countdown and activates it instead of opening a second window.
                    if (forms.TryGetValue(camera, out form))
                    {
                        form.Restart(showTime);
                        form.Activate();
                        return;
                    }
                    form = new AlarmForm(camera, showTime, audioOn);
                    form.FormClosed += (sender, e) => Form_FormClosed((AlarmForm)sender);
                    forms.Add(camera, form);
                }
                // Showing the form and raising the event happen after the lock is released, so the
                // form's load and the subscribers run without holding formsLock.
                form.Show();
                OnIsPopupFormsDisplayed(true, camera);
            });
        }

        internal static void CloseForm(IAMCamera camera)
        {
            EventManager.Instance.InvokeOnUI(() =>
            {
                AlarmForm form;
                lock (formsLock)
                {
                    // Any pending alarm for the camera is dropped as well, so Resume does not
                    // reopen the window.
                    pending.Remove(camera);
                    if (!forms.TryGetValue(camera, out form))
                    {
                        return;
                    }
                }
                // Closing raises FormClosed, and Form_FormClosed then removes the map entry.
                form.Close();
            });
        }

        private static void Form_FormClosed(AlarmForm form)
        {
            lock (formsLock)
            {
                // After removal, the event reports whether any windows remain: closing one of two
                // windows reports true, and closing the last one reports false.
                forms.Remove(form.Camera);
            }
            form.Dispose();
            OnIsPopupFormsDisplayed(DisplayFormCount != 0, null);
        }

        /// <summary>
        /// Приостанавливает показ: открытые окна скрываются, новые откладываются до Resume
        /// </summary>
        public static void Pause()
        {
            EventManager.Instance.InvokeOnUI(() =>
            {
                List<AlarmForm> shown;
                lock (formsLock)
                {
                    // Repeated Pause calls do nothing, so a single Resume ends a pause however
                    // many times Pause was called.
                    if (paused)
                    {
                        return;
                    }
                    paused = true;
                    shown = forms.Values.ToList();
                }
                foreach (AlarmForm form in shown)
                {
                    form.PauseDisplay();
                }
            });
        }

        /// <summary>
        /// Снимает паузу; повторный вызов ничего не делает
        /// </summary>
        public static void Resume()
        {
            EventManager.Instance.InvokeOnUI(() =>
            {
                List<AlarmForm> shown;
                List<KeyValuePair<IAMCamera, Tuple<int, bool>>> waiting;
                lock (formsLock)
                {
                    if (!paused)
                    {
                        return;
                    }
                    paused = false;
                    shown = forms.Values.ToList();
                    waiting = pending.ToList();
                    pending.Clear();
                }
                foreach (AlarmForm form in shown)
                {
                    form.ResumeDisplay();
                }
                // Replay goes back through ShowForm and is queued again on the UI thread. Because
                // paused is already false by then, each replayed alarm opens or restarts its
                // window.
                foreach (var item in waiting)
                {
                    ShowForm(item.Key, item.Value.Item1, item.Value.Item2);
                }
            });
        }

        /// <summary>
        /// Закрывает все окна и снимает паузу
        /// </summary>
        public static void Dispose()
        {
            EventManager.Instance.InvokeOnUI(() =>
            {
                List<AlarmForm> shown;
                lock (formsLock)
                {
                    // Pause and pending are cleared first, so nothing is replayed; each window
                    // then closes and removes itself through FormClosed.
                    paused = false;
                    pending.Clear();
                    shown = forms.Values.ToList();
                }
                foreach (AlarmForm form in shown)
                {
                    form.Close();
                }
            });
        }

        private static void OnIsPopupFormsDisplayed(bool displayed, IAMCamera camera)
        {
            IsPopupFormsDisplayedHandler handler = IsPopupFormsDisplayed;
            if (handler == null)
            {
                return;
            }
            // Each subscriber is called separately, so one that throws is published and the rest
            // are still notified.
            foreach (IsPopupFormsDisplayedHandler subscriber in handler.GetInvocationList())
            {
                try
                {
                    subscriber(displayed, camera);
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(ex);
                }
            }
        }
    }
}
