using System;

namespace Peldatro.AudioFilter
{
    /// <summary>
    /// класс-ворота для разговора - имитация компонента DScalartalk.Gate, классы которого реализованы на чистом С++
    /// </summary>
    public class TalkGate : BaseGate
    {
        #region --- fields ---

        // порог переключения гейта
        private const double switchThreshold = 12;
        // нижний порог аудиодетекции
        private const double lowVolumeLevel = 8;

        /// <summary>
        /// Above this level difference the attack and release times jump straight to highestLatency
        /// instead of the tangent curve.
        /// </summary>
        private const double limit = 18.1;

        // коэффициент увеличения задержки в цикле при увеличении громкости на 1 дБ свыше лимита
        private const double factorLatency = 150000;

        // максимально возможное значение задержки в цикле
        private const long highestLatency = 2000000;

        // значение задержки для переключения микшера
        private const double switchLatency = 2500000;

        #region --- in and out sample variables ---

        private double totalPacketInVolume;

        private double totalSecondInVolume;

        private double totalPacketOutVolume;

        private double totalSecondOutVolume;

        private int totalInSamples;

        private int totalOutSamples;

        #endregion

        public double AveDeviation;

        public double minInVol;

        public double minOutVol;

        public double AveDiff;

        #endregion

        #region --- properties ---

        /// <summary>
        /// автосвойство типа long
        /// минимально возможная длительность трека при атаке
        /// </summary>
        public long MinAttack { get; set; }

        /// <summary>
        /// автосвойство типа long
        ///  минимально возможная длительность трека при релизе
        /// </summary>
        public long MinRelease { get; set; }

        /// <summary>
        /// автосвойство типа long
        ///  длительность трека при атаке
        /// </summary>
        public long Attack { get; set; }

        /// <summary>
        /// автосвойство типа long
        ///  длительность трека при релизе
        /// </summary>
        public long Release { get; set; }

        /// <summary>
        /// индикатор среднее значение громкости 1 сек на входе IN
        /// </summary>
        public double AverageInVolumePerSecond { get; private set; }

        /// <summary>
        /// индикатор среднее значение громкости 1 сек на входе OUT
        /// </summary>
        public double AverageOutVolumePerSecond { get; private set; }

        /// <summary>
        /// индикатор среднее значение db 1 сек на входе IN
        /// </summary>
        public double AverageInDecibelsPerSecond
        {
            get
            {
                return 20 * Math.Log10(AverageInVolumePerSecond);
            }
        }

        /// <summary>
        /// индикатор среднее значение db 1 сек на входе OUT
        /// </summary>
        public double AverageOutDecibelsPerSecond
        {
            get
            {
                return 20 * Math.Log10(AverageOutVolumePerSecond);
            }
        }
        #endregion

        #region --- constructor ---

        /// <summary>
        /// конструктор класса
        /// </summary>
        /// <param name="isOpen">стартовое значение индикатора открыт/закрыт</param>
        public TalkGate(bool isOpen = false)
        {
            this.IsOpen = isOpen;

            this.SamplesPerSec = 8000;
        
            // Bits per sample of signed 16-bit PCM.
            pcmBitsPerSample = 16;
        }

        #endregion

        #region --- public methods ---

        /// <summary>
        /// метод добавления образца на вход перемычки IN
        /// </summary>
        /// <param name="buffer">образец для анализа</param>
        /// <param name="length">длина образца</param>
        /// <param name="initOffset">стартовое значение, с которого будет делаться анализ относительно всего образца (в байтах)</param>
        /// <returns>true, если образец открыт (он пропускается), false - закрыт (он не пропускается)</returns>
        public bool PutSampleIn(byte[] buffer, int length, int initOffset = 0)
        {
            // Stays within the array starting at initOffset; an offset past the end makes this
            // negative and the loop does not run.
            int samplesInPacket = Math.Min(length, buffer.Length - initOffset) / 2;

            int counter = initOffset;

            this.totalPacketInVolume = 0;

            // преобразуем байты в сэмплы
            for (int i = 0; i < samplesInPacket; i++)
            {
                this.PutLevelIn((short)((buffer[counter + 1] << 8) + buffer[counter]));
                counter += 2;
            }

            // This overwrites the one-second average set in PutLevelIn with the mean magnitude of
            // this packet only, so the property follows the latest packet.
            this.AverageInVolumePerSecond = samplesInPacket > 0 ? this.totalPacketInVolume / samplesInPacket : 0;
            return IsOpen;
        }

        /// <summary>
        /// метод добавления образца на вход перемычки OUT
        /// </summary>
        /// <param name="buffer">образец для анализа</param>
        /// <param name="length">длина образца</param>
        /// <param name="initOffset">стартовое значение, с которого будет делаться анализ относительно всего образца (в байтах)</param>
        /// <returns>true, если образец открыт (он пропускается), false - закрыт (он не пропускается)</returns>
        public bool PutSampleOut(byte[] buffer, int length, int initOffset = 0)
        {
            int samplesInPacket = Math.Min(length, buffer.Length - initOffset) / 2;

            int counter = initOffset;

            this.totalPacketOutVolume = 0;

            // преобразуем байты в сэмплы
            for (int i = 0; i < samplesInPacket; i++)
            {
                this.PutLevelOut((short)((buffer[counter + 1] << 8) + buffer[counter]));
                counter += 2;
            }

            this.AverageOutVolumePerSecond = samplesInPacket > 0 ? this.totalPacketOutVolume / samplesInPacket : 0;

            return IsOpen;
        }

        /// <summary>
        /// метод добавления образца на вход перемычки IN
        /// </summary>
        /// <param name="bufferPtr">образец для анализа</param>
        /// <param name="length">длина образца</param>
        /// <returns>среднее арифметическое db</returns>
        unsafe public double PutSampleIn(IntPtr bufferPtr, int length)
        {
            int samplesInPacket = length / 2;

            byte* buffer = (byte*)bufferPtr;

            this.totalPacketInVolume = 0;

            // преобразуем байты в сэмплы
            for (int i = 0; i < samplesInPacket; i++)
            {
                this.PutLevelIn((short)((buffer[1] << 8) + buffer[0]));
                buffer += 2;
            }

            AverageInVolumePerSecond = samplesInPacket > 0 ? totalPacketInVolume / samplesInPacket : 0;

            // A silent or empty packet gives Log10(0) = -infinity here, and that is what gets
            // returned.
            double sum = Math.Log10(AverageInVolumePerSecond) * 20;

            // minInVol starts at 0, so it only moves once a packet comes in below 0 dBFS. Every
            // real packet does that, so it ends up as the quietest packet seen.
            minInVol = minInVol > sum && !double.IsInfinity(sum) ? sum : minInVol;

            return sum;
        }

        /// <summary>
        /// метод добавления образца на вход перемычки OUT
        /// </summary>
        /// <param name="bufferPtr">образец для анализа</param>
        /// <param name="length">длина образца</param>
        /// <returns>среднее арифметическое db</returns>
        unsafe public double PutSampleOut(IntPtr bufferPtr, int length)
        {
            int samplesInPacket = length / 2;

            byte* buffer = (byte*)bufferPtr;

            this.totalPacketOutVolume = 0;

            // преобразуем байты в сэмплы
            for (int i = 0; i < samplesInPacket; i++)
            {
                this.PutLevelOut((short)((buffer[1] << 8) + buffer[0]));
                buffer += 2;
            }

            this.AverageOutVolumePerSecond = samplesInPacket > 0 ? this.totalPacketOutVolume / samplesInPacket : 0;

            double sum = Math.Log10(AverageOutVolumePerSecond) * 20;

            minOutVol = minOutVol > sum && !double.IsInfinity(sum) ? sum : minOutVol;

            return sum;
        }
        #endregion

        #region --- private methods ---

        /// <summary>
        /// приватный метод расчета громкости на входе IN
        /// </summary>
        /// <param name="level"></param>
        private void PutLevelIn(short level)
        {
            double volume = Math.Abs(level / 32768.0);

            // накапливаем сумму громкости образцов в пакете
            this.totalPacketInVolume += volume;

            // накапливаем сумму громкости образцов в секунду
            this.totalSecondInVolume += volume;

            // наращиваем общее количество образцов
            this.totalInSamples++;

            // если набралось количество образцов в секунду,
            if (this.totalInSamples == samplesPerSec)
            {
                // считаем среднее значение громкости
                AverageInVolumePerSecond = this.totalSecondInVolume / this.totalInSamples;

                // обнуляем счетчик образцов и накопленной громкости
                totalInSamples = 0;
                totalSecondInVolume = 0;

                // увеличиваем время сеанса на 1 секунду
                TotalSeconds += 1;
            }
        }

        /// <summary>
        /// приватный метод расчета громкости на входе OUT
        /// </summary>
        /// <param name="level"></param>
        private void PutLevelOut(short level)
        {
            double volume = Math.Abs(level / 32768.0);

            // накапливаем сумму громкости образцов в пакете
            this.totalPacketOutVolume += volume;

            // накапливаем сумму громкости образцов в секунду
            this.totalSecondOutVolume += volume;

            // наращиваем общее количество образцов
            this.totalOutSamples++;

            // Measured before the one-second block below, so these use the last averages stored,
            // not this sample.
            double amIn = Math.Log10(AverageInVolumePerSecond) * 20;
            double amOut = Math.Log10(AverageOutVolumePerSecond) * 20;

            // если набралось количество образцов в секунду,
            if (this.totalOutSamples == (int)samplesPerSec)
            {
                // считаем среднее значение громкости
                AverageOutVolumePerSecond = this.totalSecondOutVolume / this.totalOutSamples;

                // обнуляем счетчик образцов и накопленной громкости
                totalOutSamples = 0;
                totalSecondOutVolume = 0;

                // Updates the level offset only when both sides are within 8 dB of their quietest
                // level, so speech does not skew the baseline.
                if (amIn - minInVol < lowVolumeLevel && amOut - minOutVol < lowVolumeLevel)
                {
                    if (AveDeviation == 0 || Double.IsNaN(AveDeviation))
                    {
                        AveDeviation = Double.IsNaN(amOut) || Double.IsNaN(amIn) ? 0 : amOut - amIn;
                    }
                    else
                    {
                        // Moves the offset a quarter of the way to the new difference each second:
                        // from 4 to 12 it becomes 6.
                        AveDeviation += (amOut - amIn - AveDeviation) / 4;
                    }
                }

                // увеличиваем время сеанса на 1 секунду
                TotalSeconds += 1;
            }

            try
            {
                // How far the OUT level rises above IN after the learned offset is removed;
                // negatives are clamped to 0.
                AveDiff = amOut - AveDeviation - amIn;
                AveDiff = AveDiff < 0 ? 0 : AveDiff;

                // если текущее среднее значение > порога аудиодетекции
                if (AveDiff > switchThreshold)
                {
                    // обнуляем счетчик длительности релиза
                    releaseDuration = 0;

                    // увеличиваем счетчик длительности атаки
                    attackDuration += sampleDuration;

                    // если длительность атаки > заданной атаки в конфиге,
                    if (IsOpen == false && attackDuration >= Attack)
                    {
                        // Hold times grow with the level difference: factorLatency*tan(AveDiff/12)
                        // gives about 150000*tan(1.25) ≈ 451000 µs at 15 dB, added to MinAttack or
                        // MinRelease.
                        Attack = AveDiff > limit ? highestLatency : MinAttack + (long)Math.Abs(factorLatency * Math.Tan(AveDiff / switchThreshold));
                        Release = AveDiff > limit ? highestLatency : MinRelease + (long)Math.Abs(factorLatency * Math.Tan(AveDiff / switchThreshold));
                        // переключаем перемычку OUT metall 
                        IsOpen = true;
                    }
                }

                // иначе
                else
                {
                    // увеличиваем счетчик длительности релиза
                    releaseDuration += sampleDuration;
                    // обнуляем счетчик длительности атаки
                    attackDuration = 0;
                    
                    // если длительность релиза > заданного релиза в конфиге,
                    if (IsOpen == true && releaseDuration >= Release)
                    {
                        Attack = AveDiff > limit ? highestLatency : MinAttack + (long)Math.Abs(factorLatency * Math.Tan(AveDiff / switchThreshold));
                        Release = AveDiff > limit ? highestLatency : MinRelease + (long)Math.Abs(factorLatency * Math.Tan(AveDiff / switchThreshold));

                        // переключаем перемычку OUT metall 
                        IsOpen = false;
                    }
                }

                // After 2.5 s in one state the gate flips anyway and the counter starts over, so a
                // steady difference cannot hold the direction forever.
                if (attackDuration > switchLatency)
                {
                    Attack = AveDiff > limit ? highestLatency : MinAttack + (long)Math.Abs(factorLatency * Math.Tan(AveDiff / switchThreshold));
                    Release = AveDiff > limit ? highestLatency : MinRelease + (long)Math.Abs(factorLatency * Math.Tan(AveDiff / switchThreshold));
                    attackDuration = 0;
                    IsOpen = IsOpen == true ? false : true;
                }

                if (releaseDuration > switchLatency)
                {
                    Attack = AveDiff > limit ? highestLatency : MinAttack + (long)Math.Abs(factorLatency * Math.Tan(AveDiff / switchThreshold));
                    Release = AveDiff > limit ? highestLatency : MinRelease + (long)Math.Abs(factorLatency * Math.Tan(AveDiff / switchThreshold));
                    releaseDuration = 0;
                    IsOpen = IsOpen == true ? false : true;
                }
            }
            catch { }
        }
        #endregion
    }
}
