using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Peldatro.Camera
{
    public class DtmfOptions
    {
        /// <summary>
        /// List of supported signals
        /// </summary>
        public List<DtmfSignal> Signals { get; private set; }

        /// <summary>
        /// Max count of signals configurable on the device
        /// </summary>
        public int SignalsMaxCount { get; private set; }

        /// <summary>
        /// Flag, indicating whether on not the call can be controlled only by user (by pressing DTMF signal, configured to break the call)
        ///   false - calls are broken by device timeouts or by user action only
        ///   true - calls can be controlled by camera only (DTMF configuration can still be used to accept incoming calls)
        /// </summary>
        public bool BreakCallSupported { get; private set; }

        public DtmfOptions()
        {
            Signals = new List<DtmfSignal>();
        }

        public DtmfOptions(List<DtmfSignal> list)
        {
            Signals = list;
        }

        public DtmfOptions(List<DtmfSignal> list, int signalsMaxCount)
        {
            Signals = list;
            SignalsMaxCount = signalsMaxCount;
        }

        public DtmfOptions(List<DtmfSignal> list, int signalsMaxCount, bool breakCallSupported)
        {
            Signals = list;
            SignalsMaxCount = signalsMaxCount;
            BreakCallSupported = breakCallSupported;
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.AppendFormat("{0}(", nameof(DtmfOptions));
            builder.AppendFormat("{0}={1}", nameof(SignalsMaxCount), SignalsMaxCount);
            builder.AppendFormat(", {0}={1}", nameof(Signals.Count), Signals.Count);
            builder.AppendFormat(", {0}={1}", nameof(BreakCallSupported), BreakCallSupported);
            builder.Append(")");
            return builder.ToString();
        }
    }
}
