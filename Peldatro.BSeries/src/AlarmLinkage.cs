/*
 * Holds one alarm output setting as an on/off switch and a duration that starts at 10. Clone gives
 * a field-by-field copy, and Equals compares the two values.
 */
namespace Peldatro.BSeries
{
    #region Using Directives

    using System;

    #endregion

    public class AlarmLinkage : ICloneable, IEquatable<AlarmLinkage>
    {
        #region Fields (2) 

        private bool outputSwitch;
        private int outputDuration;

        #endregion Fields 

        #region Properties (2)

        public bool OutputSwitch
        {
            get { return this.outputSwitch; }
            set { this.outputSwitch = value; }
        }

        public int OutputDuration
        {
            get { return this.outputDuration; }
            set { this.outputDuration = value; }
        }

        #endregion Properties

        #region Constructors (1) 

        public AlarmLinkage()
        {
            // 10 is the starting duration for a new instance. Its unit is not given here, and the
            // property setter accepts any int.
            this.outputDuration = 10;
        }

        #endregion Constructors 

        #region Public Methods (2)

        public object Clone()
        {
            // Both fields are value types, so the copy shares no state with the original.
            return this.MemberwiseClone();
        }

        public bool Equals(AlarmLinkage other)
        {
            // A null argument gives false. Only the switch and the duration are compared, and
            // GetHashCode is not overridden here.
            return other != null && this.OutputSwitch == other.OutputSwitch && this.OutputDuration == other.OutputDuration;
        }

        #endregion Public Methods 
    }
}
