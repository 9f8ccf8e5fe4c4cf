/*
 * Holds a PTZ action setting: a non-negative pause value, a PresetTour kind and an optional
 * non-negative number. The setters reject negatives, and Clone copies the three backing fields.
 */
using System;

namespace VideoSource
{
    [Serializable]
    public class PTZAction : ICloneable
    {
        private int _PauseIfTourStoped = 0;
        private PresetTour _GoToIfAlarmType;
        private int? _GoToIfAlarmNum;

        /// <summary>
        /// A negative value throws ArgumentException and leaves the stored value unchanged.
        /// </summary>
        public int PauseIfTourStoped
        {
            get { return _PauseIfTourStoped; }
            set 
            {
                if (value >= 0)
                {
                    _PauseIfTourStoped = value;
                }
                else
                {
                    throw new ArgumentException("value must be >= 0");
                }
            }
        }

        public PresetTour GoToIfAlarmType
        {
            get { return _GoToIfAlarmType; }
            set { _GoToIfAlarmType = value; }
        }

        /// <summary>
        /// Null is stored as "no number". Because null &gt;= 0 is false for int?, the explicit null
        /// test is what lets null through.
        /// </summary>
        public int? GoToIfAlarmNum
        {
            get { return _GoToIfAlarmNum; }
            set 
            {
                if (value == null || value >= 0)
                {
                    _GoToIfAlarmNum = value;
                }
                else
                {
                    throw new ArgumentException("value must be >= 0");
                }
            }
        }

        #region ICloneable Members

        /// <summary>
        /// Assigns the backing fields directly, bypassing the setters. The values already passed
        /// through those setters or are the defaults.
        /// </summary>
        public object Clone()
        {
            return new PTZAction()
            {
                _GoToIfAlarmNum = this._GoToIfAlarmNum,
                _GoToIfAlarmType = this._GoToIfAlarmType,
                _PauseIfTourStoped = this._PauseIfTourStoped
            };
        }

        #endregion
    }
}
