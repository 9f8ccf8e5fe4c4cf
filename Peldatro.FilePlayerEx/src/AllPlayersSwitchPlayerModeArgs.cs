/*
 * Pairs a DateTime position with a PlayerMode; the constructor sets both, and both stay writable
 * through public properties.
 */
using System;

namespace Peldatro.FilePlayerEx
{
    public class AllPlayersSwitchPlayerModeArgs
    {
        /// <summary>
        /// The MaxValue default is always overwritten, since the only constructor assigns the
        /// position.
        /// </summary>
        private DateTime nearPosition = DateTime.MaxValue;
        private PlayerMode mode;

        public DateTime NearPosition
        {
            get { return nearPosition; }
            set { nearPosition = value; }
        }

        public PlayerMode Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        public AllPlayersSwitchPlayerModeArgs(DateTime position, PlayerMode mode)
        {
            this.nearPosition = position;
            this.mode = mode;
        }
    }
}
