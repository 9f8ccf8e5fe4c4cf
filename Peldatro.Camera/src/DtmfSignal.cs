/*
 * Holds one DTMF signal string with an action index and an optional call-break flag, and checks
 * each character of the string against ValidSymbols whenever it is assigned.
 */
using System;
using System.Text;

namespace Peldatro.Camera
{
    public class DtmfSignal 
    {
        public static char[] ValidSymbols { get; } = new char[]
            {
                '0','1','2','3','4','5','6','7','8','9','A','B','C','D','*','#'
            };

        /// <summary>
        /// Returns the upper-cased signal, so a valid 'a' is stored as 'A'. Null throws
        /// ArgumentNullException, an empty string passes and comes back empty, and the first
        /// rejected character throws InvalidDtmfCharException.
        /// </summary>
        public static string Validate( string signal )
        {
            if( null == signal )
            {
                throw new ArgumentNullException( nameof(signal) );
            }

            var validSignal = signal.ToUpper();
            foreach( var ch in validSignal )
            {
                if( !ch.In( ValidSymbols ) )
                {
                    throw new InvalidDtmfCharException( ch );
                }
            }

            return validSignal;
        }

        private string _signal = string.Empty;

        public int ActionIndex { get; set; }

        public string Signal
        {
            get
            {
                return _signal;
            }
            set
            {
                // Every assignment goes through Validate, so a rejected value throws and the
                // previous signal is kept.
                _signal = Validate( value );
            }
        }

        public bool? BreakCall { get; set; }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendFormat( "{0}(", nameof(DtmfSignal) );
            sb.AppendFormat( "{0}={1}", nameof(ActionIndex), ActionIndex );
            sb.AppendFormat( ", {0}={1}", nameof(Signal), Signal );
            sb.AppendFormat( ", {0}={1}", nameof(BreakCall), BreakCall );
            sb.Append( ")" );
            return sb.ToString();
        }
    }
}
