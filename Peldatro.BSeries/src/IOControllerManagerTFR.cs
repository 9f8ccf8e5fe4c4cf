/*
 * Drives the door output of a device over the TFR protocol. Settings come from a door-condition
 * request that yields at most one output sensor configuration, which is returned as a list of zero
 * or one items. Triggering fills in a default duration when none is given and then defers to the
 * base class. The ChangeTriggerState overrides accept only output 0 and send an open-door request
 * only when the status is true.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.BSeries.TFR.Requests;
using Peldatro.Camera;
using System.Collections.Generic;

namespace Peldatro.BSeries
{
    internal class IOControllerManagerTfr: IOControllerManagerBSeries
    {
        public IOControllerManagerTfr(BSeriesBaseCamera camera) : base(camera)
        {

        }

        public override async Task<IEnumerable<IOControllerSettings>> GetIOControllerSettingsAsync(CancellationToken token = default(CancellationToken))
        {
            // A null sensor yields an empty list rather than null, and a found sensor yields a
            // list of one.
            var arr = new List<IOControllerSettings>(0);
            
            var doorConditionRequest = new DoorConditionTFRRequest(camera.conString, camera.NetworkTimeouts);

            var sensor = await doorConditionRequest.GetOutputSensorConfigAsync(token).ConfigureAwait(false);

            if (sensor != null)
            {
                arr.Add(sensor);
            }

            return arr;
        }

        public override IEnumerable<IOControllerSettings> GetIOControllerSettings(CancellationToken token = default(CancellationToken))
        {
            var arr = new List<IOControllerSettings>(0);
            var doorConditionRequest = new DoorConditionTFRRequest(camera.conString, camera.NetworkTimeouts);
            
            var sensor = doorConditionRequest.GetOutputSensorConfig(token);

            if (sensor != null)
            {
                arr.Add(sensor);
            }

            return arr;
        }


        #region trigger

        public override async Task TriggerOutputAsync(bool status = true, int outputIndex = 0, int controllerIndex = 0, int triggeredDurationMs = -1,
            CancellationToken token = default(CancellationToken))
        {
            if (triggeredDurationMs == -1)
            {
                // A value of -1 means no duration was given. The closure duration of the first
                // output contact program is used, cast to int, but never less than 1000 ms: a
                // configured 300 gives 1000, while 2500 stays 2500. The program list must hold at
                // least one entry, or this index throws.
                triggeredDurationMs = Math.Max((int)camera.OutputContactProgramList[0].DurationClosureOnDevice, 1000 /* В даташите SDK сказано однако, чтобы длительность срабатывания реле контакта была 1 с. */);
            }
            await base.TriggerOutputAsync(status, outputIndex, controllerIndex, triggeredDurationMs, token).ConfigureAwait(false);
        }

        public override void TriggerOutput(bool status = true, int outputIndex = 0, int controllerIndex = 0, int triggeredDurationMs = -1,
            CancellationToken token = default(CancellationToken))
        {
            if (triggeredDurationMs == -1)
            {
                // Same default as the async path, so both paths trigger for the same duration.
                triggeredDurationMs = Math.Max((int)camera.OutputContactProgramList[0].DurationClosureOnDevice, 1000 /* В даташите SDK сказано однако, чтобы длительность срабатывания реле контакта была 1 с. */);
            }
            base.TriggerOutput(status, outputIndex, controllerIndex, triggeredDurationMs, token);
        }

        protected override async Task ChangeTriggerStateAsync(bool status = true, int outputIndex = 0, int controllerIndex = 0,
            CancellationToken token = default(CancellationToken))
        {
            // Only output 0 is accepted, while any controller index of zero or above passes.
            if (outputIndex != 0)
            {
                throw new ArgumentInvalidException(nameof(outputIndex));
            }

            if(controllerIndex < 0)
            {
                throw new ArgumentInvalidException(nameof(controllerIndex));
            }

            // A false status returns without sending any request.
            if (status)
            {
                var openDoorTFRRequest = new OpenDoorTFRRequest(camera.conString, camera.NetworkTimeouts);

                await openDoorTFRRequest.OpenDoorAsync(token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Отправляет команду на устройство для управления его входами/выходами и сигналом тревоги тревоги.
        /// </summary>
        /// <param name="outputIndex">Индекс выхода на устройстве</param>
        /// <param name="status">Включен или нет</param>
        protected override void ChangeTriggerState(bool status = true, int outputIndex = 0, int controllerIndex = 0,
            CancellationToken token = default(CancellationToken))
        {
            if (outputIndex != 0)
            {
                throw new ArgumentInvalidException(nameof(outputIndex));
            }

            if(controllerIndex < 0)
            {
                throw new ArgumentInvalidException(nameof(controllerIndex));
            }

            // As in the async version, only a true status reaches the device.
            if (status)
            {
                var openDoorTFRRequest = new OpenDoorTFRRequest(camera.conString, camera.NetworkTimeouts);

                openDoorTFRRequest.OpenDoor();
            }
        }

        #endregion
    }
}
