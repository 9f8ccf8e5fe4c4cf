/*
 * Reboots a camera and reports progress through a string callback. Two temporary handlers drive
 * one reset event: a Connected status sets it, any other status resets it, and an asynchronous
 * call error publishes the exception and sets it. The method first connects if needed and waits,
 * then reboots and waits for the device to reconnect, checking the real status after each wait. A
 * success or failure application event is raised in the finally block, where both handlers are
 * also detached.
 */
using System;
using System.Reflection;
using System.Threading;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using log4net;

using static ElbeTo.LogEvents;

using Peldatro;
using Peldatro.Camera;
using Peldatro.ApplicationLog;

using VideoSource;

namespace ElbeTo
{
    /// <summary>
    /// Класс, включающий метод выполнения перезагрузки устройства.
    /// </summary>
    public static class RebootOperation
    {
        /// <summary>
        /// Выполняет перезагрузку устройства.
        /// </summary>
        /// <param name="device">Объект перезагружаемого устройства.</param>
        public static void Execute(IAMCamera device, CancellationToken operationWaitCancelToken, StateCallback operationState)
        {
            // Signalled means the device reported Connected or an asynchronous error occurred;
            // waits below block on it until then or until cancellation.
            ManualResetEventSlim deviceConnectEvent = new ManualResetEventSlim(false);

            // Starts as the failure event and is replaced only after every step succeeds, so an
            // early return or exception still raises a failure event.
            IAMAppEvent logEvent = new DeviceRebootFailure(device);

            // обработчик события изменения статуса подключения.
            StatusChanged statusChangedHandler = delegate (object sender, object status)
            {
                if (log.IsDebugEnabled)
                    if (sender is IAMCamera c)
                        log.DebugFormat(LogMessages.Log_DeviceStatusChanged, c.conString.ip, MACAddress.MacAddressToString(c.MacAddress, ":"), status);

                // Every status other than Connected, listed or not, clears the signal.
                switch ((ConStatus)status)
                {
                    case ConStatus.Connected:
                        {
                            deviceConnectEvent.Set();
                            break;
                        }

                    case ConStatus.Disconnected:
                    case ConStatus.ConnectionError:
                    case ConStatus.Rebooting:
                        {
                            deviceConnectEvent.Reset();
                            break;
                        }

                    default:
                        {
                            deviceConnectEvent.Reset();
                            break;
                        }
                }
            };

            // обработчик исключений, возникающих в асинхронных вызовах.
            AsyncCallExceptionHandler asyncCallExceptionHandler = delegate (IAMCamera sender, ExceptionDescription description)
            {
                ExceptionManager.Publish(description.Exception);
                // Setting the event here releases a pending wait on error; the status check after
                // the wait then reports failure.
                deviceConnectEvent.Set();
            };

            // Handlers are attached before connecting so no status change during connect or reboot
            // is missed.
            device.CamStatusChanged += statusChangedHandler;
            device.AsyncCallException += asyncCallExceptionHandler;

            try
            {
                if (device.status != ConStatus.Connected)
                {
                    operationState?.Invoke(Messages.Msg_DeviceConnection);
                    device.ConnectWithAdditionalFunction(ConnectAdditionalFunction.None, new TimeSpan(0, 1, 0));
                    // On cancellation this wait throws OperationCanceledException, which the
                    // general catch reports as a reboot failure.
                    deviceConnectEvent.Wait(operationWaitCancelToken);
                }

                // если связь установить не удалось, выход из метода.
                if (device.status != ConStatus.Connected)
                {
                    operationState?.Invoke(Messages.Msg_OperationFailure);
                    return;
                }

                if (device.status != ConStatus.ConnectionError)
                {
                    operationState?.Invoke(Messages.Msg_DeviceRebooting);

                    if (log.IsDebugEnabled)
                        log.DebugFormat(LogMessages.Log_DeviceReboot, device.conString.ip, MACAddress.MacAddressToString(device.MacAddress, ":"));

                    // Clears the signal left from the current connection so the next wait does not
                    // return before the device goes down and reconnects.
                    deviceConnectEvent.Reset();

                    // Uses the device's own reboot and connect intervals.
                    device.Reboot(device.RebootInterval, device.ConnectInterval, true, true);
                    // The wait returns once the device is back online, or on an async error or
                    // cancellation; the status is checked before the success event is recorded.
                    deviceConnectEvent.Wait(operationWaitCancelToken);

                    if (device.status != ConStatus.Connected)
                    {
                        operationState?.Invoke(Messages.Msg_OperationFailure);
                        return;
                    }
                }

                logEvent = new DeviceRebootSuccessful(device);

                operationState?.Invoke(Messages.Msg_OperationSuccess);
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception exception)
            {
                operationState?.Invoke(string.Format(Messages.Msg_DeviceRebootFailure, exception.UnitedMessage()));
            }
            finally
            {
                if (logEvent != null)
                    AppEvents.OnAppEvent(logEvent);

                // Detaching in finally keeps these handlers from staying attached to the device
                // after any exit path.
                device.CamStatusChanged -= statusChangedHandler;

                device.AsyncCallException -= asyncCallExceptionHandler;
            }
        }

        /// <summary>
        /// One logger shared by all calls, named after this class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    }
}
