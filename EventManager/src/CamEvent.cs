/*
 * One alarm signal of one camera together with the actions to run for it. The action list is
 * locked on every access and handed out as copies, so actions can run while the list is edited.
 * StartMonitoring and StopMonitoring subscribe to and unsubscribe from the camera's alarm events.
 * The camera's audio detector is switched back off only if this object switched it on, and
 * StopMonitoring also stops every action. Each alarm runs the actions one after another; an action
 * that throws is published and the next one still runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Camera;

namespace EventManager
{
    /// <summary>
    /// Тревожный сигнал камеры с его действиями. Во время наблюдения подписан на тревоги камеры:
    /// CGF — детектор движения и тревожный вход, AudioDetect — детектор звука.
    /// </summary>
    public class CamEvent : ICamEvent
    {
        private readonly List<IEventAction> actions = new List<IEventAction>();
        private bool monitoring;
        private bool audioDetectorEnabledHere;

        public CamEvent(CameraSignalType type, IAMCamera camera)
        {
            Type = type;
            Camera = camera;
        }

        public IAMCamera Camera { get; }

        public CameraSignalType Type { get; }

        public string Name => Messages.ResourceManager.GetString("Event_" + Type, Messages.Culture);

        public List<IEventAction> GetActions()
        {
            lock (actions)
            {
                // A copy, so callers can iterate it while actions are added or removed.
                return actions.ToList();
            }
        }

        public IEventAction GetActionByType(SignalActionType type)
        {
            lock (actions)
            {
                return actions.FirstOrDefault(a => a.Type == type);
            }
        }

        /// <summary>
        /// Действие того же типа заменяется
        /// </summary>
        public void AddAction(IEventAction action)
        {
            lock (actions)
            {
                // At most one action per type: adding a second ShowMessage action drops the first
                // before the new one is appended.
                actions.RemoveAll(a => a.Type == action.Type);
                // Setting Parent here gives the action its camera.
                action.Parent = this;
                actions.Add(action);
            }
        }

        public void RemoveAction(IEventAction action)
        {
            lock (actions)
            {
                actions.Remove(action);
            }
        }

        internal void StartMonitoring()
        {
            // The flag keeps repeated starts from subscribing the handler twice, which would run
            // the actions twice per alarm.
            if (monitoring)
            {
                return;
            }
            monitoring = true;
            // Every type other than CGF takes the audio-detector branch.
            if (Type == CameraSignalType.CGF)
            {
                Camera.MotionDetectorAlarm += Camera_Alarm;
                Camera.InputAlarm += Camera_Alarm;
            }
            else
            {
                // Детектор звука камеры работает, только пока он включён
                if (!Camera.IsAudioDetectorEnable)
                {
                    Camera.IsAudioDetectorEnable = true;
                    audioDetectorEnabledHere = true;
                }
                Camera.AudioDetectorAlarm += Camera_Alarm;
            }
        }

        internal void StopMonitoring()
        {
            if (!monitoring)
            {
                return;
            }
            monitoring = false;
            if (Type == CameraSignalType.CGF)
            {
                Camera.MotionDetectorAlarm -= Camera_Alarm;
                Camera.InputAlarm -= Camera_Alarm;
            }
            else
            {
                Camera.AudioDetectorAlarm -= Camera_Alarm;
                // The detector is switched off only if StartMonitoring switched it on, so a
                // detector that was already enabled stays enabled.
                if (audioDetectorEnabledHere)
                {
                    Camera.IsAudioDetectorEnable = false;
                    audioDetectorEnabledHere = false;
                }
            }
            // Actions are stopped from a copy, outside the lock.
            foreach (IEventAction action in GetActions())
            {
                action.Stop();
            }
        }

        private void Camera_Alarm(object sender, AlarmStatusChangedArgs args)
        {
            // An alarm raised after monitoring has stopped is ignored.
            if (monitoring)
            {
                RunActions(args);
            }
        }

        /// <summary>
        /// Выполняет действия события. У домофона всплывающее окно заменяет сообщение.
        /// </summary>
        internal void RunActions(AlarmStatusChangedArgs args)
        {
            List<IEventAction> current = GetActions();
            bool popupWindow = current.Any(a => a.Type == SignalActionType.PopupWindow);
            foreach (IEventAction action in current)
            {
                // On an intercom camera that also has a popup action, the message action is
                // skipped. For example, with ShowMessage and PopupWindow on an intercom, only the
                // popup runs; on other cameras both run.
                if (Camera.IsIntercom && popupWindow && action.Type == SignalActionType.ShowMessage)
                {
                    continue;
                }
                try
                {
                    action.Run(args);
                }
                catch (Exception ex)
                {
                    // Publishing instead of rethrowing lets the remaining actions run.
                    ExceptionManager.Publish(new EventActionException(Camera, action.Type, ex));
                }
            }
        }
    }
}
