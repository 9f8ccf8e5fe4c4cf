/*
 * Holds multi-apartment intercom settings (door open time, call and talk timeouts, concierge
 * apartment, keep-doors-open flags, door code) as plain properties. Only ToString has logic: it
 * renders them as one line of text for display or logging.
 */
using System.Collections.Generic;
using System.Text;

namespace VideoSource
{
    public class MultiuserIntercomOptions
    {
        public int DoorOpenTime { get; set; }

        public  int CallTimeout { get; set; }
        public int TalkTimeout { get; set; }
        public int ConciergeApartment { get; set; }
        public bool? IsKeepDoorsOpenEnabled { get; set; }

        public List<bool> KeepDoorsOpen { get; set; }

        public string DoorCode { get; set; }
        public bool IsDoorCodeEnabled { get; set; }

        public bool IsAutoCollectKeysEnabled { get; set; }

        /// <summary>
        /// KeepDoorsOpen is rendered as "{ True False }" for [true, false], or as nothing when the
        /// list is null. A null IsKeepDoorsOpenEnabled prints as empty text.
        /// IsAutoCollectKeysEnabled is not part of the output.
        /// </summary>
        public override string ToString()
        {
            StringBuilder keepDoorsOpen = KeepDoorsOpen == null ? new StringBuilder() : new StringBuilder("{");
            if (KeepDoorsOpen != null)
            {
                foreach (bool open in KeepDoorsOpen)
                {
                    keepDoorsOpen.AppendFormat(" {0}", open);
                }

                keepDoorsOpen.Append(" }");
            }

            StringBuilder s = new StringBuilder();
            s.AppendFormat("{0}(", GetType().Name);
            s.AppendFormat("{0}={1}", nameof(DoorOpenTime), DoorOpenTime);
            s.AppendFormat(", {0}={1}", nameof(CallTimeout), CallTimeout);
            s.AppendFormat(", {0}={1}", nameof(TalkTimeout), TalkTimeout);
            s.AppendFormat(", {0}={1}", nameof(ConciergeApartment), ConciergeApartment);
            s.AppendFormat(", {0}={1}", nameof(IsKeepDoorsOpenEnabled), IsKeepDoorsOpenEnabled);
            s.AppendFormat(", {0}={1}", nameof(KeepDoorsOpen), keepDoorsOpen.ToString());
            s.AppendFormat(", {0}={1}", nameof(DoorCode), DoorCode);
            s.AppendFormat(", {0}={1}", nameof(IsDoorCodeEnabled), IsDoorCodeEnabled);
            s.Append(")");
            return s.ToString();
        }
    }
}
