/*
 * Collapses several alarm indexes into one output that is on while any index is on, and reports
 * only when that combined status changes. The output args carry the triggering event's alarm type,
 * with index 0 and no AlarmID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Peldatro.Camera
{
    /// <summary>
    /// Объединяет сигнализаторы тревоги в один выход
    /// </summary>
    public class MergeIndexesAlarmTransformation
    {
        private readonly EventHandler<AlarmStatusChangedArgs> outputEventHandler;
        private readonly Dictionary<ushort, bool> currentInputAlarmStatuses = new Dictionary<ushort, bool>();

        private bool currentOutputAlarmStatus;

        public MergeIndexesAlarmTransformation(EventHandler<AlarmStatusChangedArgs> outputEventHandler)
        {
            this.outputEventHandler = outputEventHandler ?? throw new ArgumentNullException(nameof(outputEventHandler));
        }

        private int inputEventHandlerRunning;

        public void InputEventHandler(object sender, AlarmStatusChangedArgs e)
        {
            if (e == null)
                throw new ArgumentNullException(nameof(e));

            // This is not a lock: a concurrent or re-entrant call throws instead of waiting. That
            // includes a call from the output handler, which runs synchronously while the flag is
            // set.
            if (Interlocked.Exchange(ref inputEventHandlerRunning, 1) == 1)
                throw new InvalidOperationException("Предыдущий вызов метода еще не завершился.");

            try
            {
                // An index never seen before counts as off, so an initial off event for it is
                // dropped.
                currentInputAlarmStatuses.TryGetValue(e.AlarmIndex, out var currentInputAlarmStatus);

                var newInputAlarmStatus = e.IsAlarmOn;

                if (newInputAlarmStatus == currentInputAlarmStatus)
                    return;

                currentInputAlarmStatuses[e.AlarmIndex] = newInputAlarmStatus;

                // Example: index 1 on turns the output on. Index 2 on, then index 1 off, send
                // nothing. Index 2 off then sends off.
                var newOutputEventArgs = newInputAlarmStatus || currentInputAlarmStatuses.Any(x => x.Value);

                if (newOutputEventArgs == currentOutputAlarmStatus)
                    return;

                currentOutputAlarmStatus = newOutputEventArgs;

                outputEventHandler(sender, new AlarmStatusChangedArgs(e.AlarmType, currentOutputAlarmStatus));
            }
            finally
            {
                Interlocked.Exchange(ref inputEventHandlerRunning, 0);
            }
        }
    }
}
