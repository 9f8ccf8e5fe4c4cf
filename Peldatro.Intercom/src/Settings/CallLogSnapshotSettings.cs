/*
 * Settings for snapshot call-log actions: how many snapshots to take and the interval between
 * them. Param1 and Param2 map the two numbers to and from strings, and the type tag is "snapshot".
 */
namespace Peldatro.Intercom.Settings
{
    public class CallLogSnapshotSettings : CallLogActionSettings
    {
        #region Проперти

        public int SnapshotNum { get; set; }


        public int SnapshotInterval { get; set; }

        #endregion

        /// <summary>
        /// Установка значений по умолчанию
        /// </summary>
        public override void SetDefault()
        {
            SnapshotNum = 1;
            SnapshotInterval = 2;
        }

        #region Конструкторы класса

        public CallLogSnapshotSettings()
        {
            SetDefault();
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one does not call SetDefault.
        /// </summary>
        public CallLogSnapshotSettings(int snapshotNum, int snapshotInterval)
        {
            SnapshotNum = snapshotNum;
            SnapshotInterval = snapshotInterval;
        }

        #endregion

        public override string GetTypeString()
        {
            return GetTypeString_();
        }

        public static string GetTypeString_()
        {
            return "snapshot";
        }

        public override string Param1
        {
            get
            {
                return SnapshotNum.ToString();
            }
            set
            {
                // int.Parse throws on text that is not a valid integer, leaving the value
                // unchanged.
                SnapshotNum = int.Parse(value);
            }
        }

        public override string Param2
        {
            get
            {
                return SnapshotInterval.ToString();
            }
            set
            {
                SnapshotInterval = int.Parse(value);
            }
        }

        /// <summary>
        /// Copies both values into a new instance.
        /// </summary>
        public override CallLogActionSettings Clone()
        {
            return new CallLogSnapshotSettings(SnapshotNum, SnapshotInterval);
        }
    }
}
