/*
 * Forwards the microphone audio that is sent to a camera during a two-way conversation on to the
 * record service, and marks the start and end of the conversation with DuplexAudioOn and
 * DuplexAudioOff external events keyed by the camera's dash-separated MAC string. Start registers
 * one handler per camera in a shared dictionary under lock, raises the On event and then
 * subscribes. Stop removes the entry, unsubscribes that same handler and raises Off. A second
 * Start for a camera before its Stop does nothing.
 */
using System;
using System.Collections.Generic;
using ControlInterface;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro;
using Peldatro.Camera;
using VideoSource;

namespace EventManager
{
    /// <summary>
    /// Запись разговора с устройством службой записи: служба получает внешнее событие
    /// DuplexAudioOn/Off, звук камеры она принимает сама, а звук микрофона, который уходит на
    /// устройство (CapitureAudioFrameRecived), ей пересылается отсюда.
    /// </summary>
    public static class DuplexAudioRecordingController
    {
        /// <summary>
        /// Maps each camera to the exact delegate subscribed to it, so Stop can unsubscribe that
        /// same instance; it doubles as the set of cameras being recorded and is guarded by locking
        /// the dictionary itself.
        /// </summary>
        private static readonly Dictionary<IAMCamera, FrameRecivedHandler> recordings = new Dictionary<IAMCamera, FrameRecivedHandler>();

        public static void StartDuplexAudioRecording(IAMCamera camera)
        {
            // With the context disabled nothing is registered, so a later Stop for this camera
            // finds no entry and returns quietly.
            if (camera == null || !RecordServiceContext.Instance.IsContextEnabled)
            {
                return;
            }
            // The MAC string is formatted once and captured by the handler, so frames do not
            // reformat it.
            string mac = MACAddress.MacAddressToString(camera.MacAddress, "-");
            FrameRecivedHandler handler;
            lock (recordings)
            {
                // A repeated start keeps the first handler and skips the On event, so frames are
                // not forwarded twice.
                if (recordings.ContainsKey(camera))
                {
                    return;
                }
                handler = (sender, frameData) =>
                {
                    try
                    {
                        // A failing send is published per frame and does not propagate to the code
                        // raising the camera's audio event.
                        RecordServiceContext.Instance.ServiceConfig.SendAudioFrame(mac, frameData);
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(ex);
                    }
                };
                recordings.Add(camera, handler);
            }
            // The On event goes out before subscribing, so frames reach the service only after it
            // has been told the conversation started.
            RecordServiceContext.Instance.ServiceConfig.OnExternalEventRaise(new ExternalEventArgs(mac, ExternalEventType.DuplexAudioOn, null, camera.conString));
            camera.CapitureAudioFrameRecived += handler;
        }

        public static void StopDuplexAudioRecording(IAMCamera camera)
        {
            if (camera == null)
            {
                return;
            }
            FrameRecivedHandler handler;
            lock (recordings)
            {
                // An unknown or already stopped camera returns here, so a repeated Stop raises Off
                // only once.
                if (!recordings.TryGetValue(camera, out handler))
                {
                    return;
                }
                recordings.Remove(camera);
            }
            camera.CapitureAudioFrameRecived -= handler;
            // The entry is removed whatever the context state, but Off is sent only if the context
            // is enabled at stop time.
            if (RecordServiceContext.Instance.IsContextEnabled)
            {
                RecordServiceContext.Instance.ServiceConfig.OnExternalEventRaise(
                    new ExternalEventArgs(MACAddress.MacAddressToString(camera.MacAddress, "-"), ExternalEventType.DuplexAudioOff, null, camera.conString));
            }
        }
    }
}
