namespace Peldatro.AudioFilter
{
    /// <summary>
    /// Повторяет функционал компонента DScalar Gate, только написано в ООП
    /// </summary>
    public abstract class BaseGate
    { 
        #region --- timing variables ---

        /// <summary>
        /// количество образцов в секунду
        /// </summary>
        protected uint samplesPerSec = 0;
        /// <summary>
        /// длительность одного образца
        /// </summary>
        protected long sampleDuration;

        /// <summary>
        /// количество бит на образец
        /// </summary>
        protected int pcmBitsPerSample;


        /// <summary>
        /// длительность атаки
        /// </summary>
        public long attackDuration;
        /// <summary>
        /// длительность релиза
        /// </summary>
        public long releaseDuration;

        #endregion

        #region --- public properties ---

        /// <summary>
        /// Возвращает и устанавливает samplesPerSecond
        /// </summary>
        public uint SamplesPerSec
        {
            get
            {
                return this.samplesPerSec;
            }
            set
            {
                this.samplesPerSec = value;

                // Sample period in microseconds: 8000 samples/s gives 125. Integer division drops
                // the remainder, so 44100 gives 22.
                this.sampleDuration = this.samplesPerSec > 0 ? 1000000 / this.samplesPerSec : 0;
            }
        }

        /// <summary>
        /// возвращает нужно ли пропускать образец
        /// </summary>
        public bool IsOpen { get; set; }

        /// <summary>
        /// Возвращает количество циклов длительностью секунду
        /// </summary>
        public long TotalSeconds { get; protected set; }

        #endregion
    }
}
