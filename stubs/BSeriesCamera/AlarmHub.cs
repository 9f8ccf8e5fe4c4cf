// Stands in for the alarm state of a B series device: inputs (call buttons), motion zones, outputs (relays, lock),
// PIR, doorbell and tamper, and the event lines the device's alarm CGIs send for them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace BSeriesCamera
{
    public enum AlarmKind
    {
        Input,
        Motion,
        Output,
        Pir,
        Doorbell,
        Tamper,
    }

    public class AlarmEvent
    {
        public long Seq;
        public AlarmKind Kind;
        public int Index;
        public bool On;
        /// <summary>What the CGI v2 line carries after the colon (room number, "SOS", "RFID:...", "LONG").</summary>
        public string Extra = "";
        public DateTime Time;
    }

    public class AlarmHub
    {
        private readonly object sync = new object();
        private readonly List<AlarmEvent> events = new List<AlarmEvent>();
        private readonly Dictionary<Tuple<AlarmKind, int>, AlarmEvent> active = new Dictionary<Tuple<AlarmKind, int>, AlarmEvent>();
        private readonly Dictionary<Tuple<AlarmKind, int>, Timer> offTimers = new Dictionary<Tuple<AlarmKind, int>, Timer>();
        private long seq;

        /// <summary>The device clock the event times are taken from.</summary>
        public Func<DateTime> Clock = () => DateTime.Now;

        /// <summary>Called for each change (after it is recorded).</summary>
        public event Action<AlarmEvent> Changed;

        public long LastSeq
        {
            get { lock (sync) return seq; }
        }

        /// <summary>Switches an alarm on or off; a switch to the state it already has is ignored.</summary>
        public void Set(AlarmKind kind, int index, bool on, string extra = "")
        {
            AlarmEvent e;
            lock (sync)
            {
                var key = Tuple.Create(kind, index);
                if (offTimers.TryGetValue(key, out Timer timer))
                {
                    timer.Dispose();
                    offTimers.Remove(key);
                }
                bool isOn = active.ContainsKey(key);
                if (isOn == on)
                    return;
                e = new AlarmEvent { Seq = ++seq, Kind = kind, Index = index, On = on, Extra = extra ?? "", Time = Clock() };
                if (on)
                    active[key] = e;
                else
                    active.Remove(key);
                events.Add(e);
                if (events.Count > 1000)
                    events.RemoveRange(0, events.Count - 1000);
                Monitor.PulseAll(sync);
            }
            Changed?.Invoke(e);
        }

        /// <summary>Switches an alarm on now and off after the given time.</summary>
        public void Pulse(AlarmKind kind, int index, TimeSpan duration, string extra = "")
        {
            Set(kind, index, true, extra);
            lock (sync)
            {
                var key = Tuple.Create(kind, index);
                if (offTimers.TryGetValue(key, out Timer old))
                    old.Dispose();
                offTimers[key] = new Timer(_ => Set(kind, index, false), null, duration, Timeout.InfiniteTimeSpan);
            }
        }

        /// <summary>Clears every alarm without events (the device restarted).</summary>
        public void Reset()
        {
            lock (sync)
            {
                foreach (var timer in offTimers.Values)
                    timer.Dispose();
                offTimers.Clear();
                active.Clear();
                Monitor.PulseAll(sync);
            }
        }

        public List<AlarmEvent> Active
        {
            get { lock (sync) return active.Values.OrderBy(e => e.Kind).ThenBy(e => e.Index).ToList(); }
        }

        public bool IsOn(AlarmKind kind, int index)
        {
            lock (sync) return active.ContainsKey(Tuple.Create(kind, index));
        }

        /// <summary>Events after the given number; waits up to the timeout for one when there is none yet.</summary>
        public List<AlarmEvent> WaitEvents(long afterSeq, int timeoutMs)
        {
            lock (sync)
            {
                if (seq <= afterSeq && timeoutMs > 0)
                    Monitor.Wait(sync, timeoutMs);
                return events.Where(e => e.Seq > afterSeq).ToList();
            }
        }

        #region Lines of the alarm CGIs

        /// <summary>alarmstate_cgi (CGI v1r1): one line per active motion or input alarm.</summary>
        public static IEnumerable<string> FormatCgiV1r1(IEnumerable<AlarmEvent> activeAlarms)
        {
            foreach (var e in activeAlarms)
            {
                if (e.Kind == AlarmKind.Motion)
                {
                    yield return "Alarm Type=MotionDetection channel=0 ";
                    yield return string.Format(CultureInfo.InvariantCulture, "Ch_0 DetectArea{0}_AlarmStatus=1 ", e.Index);
                }
                else if (e.Kind == AlarmKind.Input)
                    yield return string.Format(CultureInfo.InvariantCulture, "Alarm Type=SensorAlarm channel={0} ", e.Index);
            }
        }

        /// <summary>CGI v1r2 event line: date;time;type;state;index.</summary>
        public static string FormatCgiV1r2(AlarmEvent e)
        {
            string type;
            switch (e.Kind)
            {
                case AlarmKind.Motion: type = "MotionDetection"; break;
                case AlarmKind.Input: type = "SensorAlarm"; break;
                case AlarmKind.Output: type = "SensorOutAlarm"; break;
                default: return null;
            }
            return string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd;HH:mm:ss};{1};{2};{3}", e.Time, type, e.On ? 1 : 0, e.Index);
        }

        /// <summary>CGI v2r1 event line: I/O/D/T, index, colon, extra, "/" on or "\" off.</summary>
        public static string FormatCgiV2r1(AlarmEvent e)
        {
            string type;
            switch (e.Kind)
            {
                case AlarmKind.Input: type = "I"; break;
                case AlarmKind.Output: type = "O"; break;
                case AlarmKind.Doorbell: type = "D"; break;
                case AlarmKind.Tamper: type = "T"; break;
                default: return null;
            }
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}:{2}{3}", type, e.Index, e.Extra, e.On ? "/" : "\\");
        }

        /// <summary>pir/pirdata.cgi line.</summary>
        public static string FormatPir(bool on)
        {
            return on ? "PIR:/" : "PIR:\\";
        }

        #endregion
    }
}
