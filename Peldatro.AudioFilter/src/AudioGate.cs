using System;

namespace Peldatro.AudioFilter
{
    /// <summary>
    /// класс-ворота для аудиодетекции - имитация компонента DScalar Gate, классы которого реализованы на чистом С++
    /// </summary>
    public class AudioGate : BaseGate
    {
        #region --- fields ---

        /// <summary>
        /// длительность атаки
        /// </summary>
        private long attack;

        /// <summary>
        /// длительность релиза
        /// </summary>
        private long release;

        /// <summary>
        /// -100 lies outside the 0..1 magnitude range and is averaged away as samples come in.
        /// </summary>
        private double attack_vol = -100;

        private double release_vol = -100;

        #region --- calculated fields ---

        private double totalPacketVolume;

        private double totalSecondVolume;

        /// <summary>
        /// счетчик накопленный сумм громкостей
        /// </summary>
        private int totalSamples;

        private int sample_count;

        private double lastFrameVol;

        #endregion

        #endregion

        #region --- properties ---

        /// <summary>
        /// длительность атаки
        /// </summary>
        public long Attack
        {
            get
            {
                // Stored in microseconds but read and written in samples; at 8000 Hz each sample
                // is 125 µs. A SamplesPerSec of 0 throws DivideByZeroException.
                return this.attack / (1000000 / this.samplesPerSec);
            }
            set
            {
                this.attack = value * (1000000 / this.samplesPerSec);
            }
        }

        /// <summary>
        /// длительность релиза
        /// </summary>
        public long Release
        {
            get
            {
                return this.release / (1000000 / this.samplesPerSec);
            }
            set
            {
                this.release = value * (1000000 / this.samplesPerSec);
            }
        }

        /// <summary>
        /// автосвойство для получения int - порога аудиодетекции
        /// </summary>
        public int Threshold { get; private set; }

        /// <summary>
        /// автосвойство для получения double - порога аудиодетекции по громкости
        /// </summary>
        public double ThresholdVolume { get; private set; }

        /// <summary>
        /// автосвойство для получения double - порога аудиодетекции в db
        /// </summary>
        public double ThresholdDecibels { get; private set; }

        /// <summary>
        /// автосвойство для получения индикатора среднее значение громкости 1 сек
        /// </summary>
        public double AverageVolumePerSecond { get; private set; }

        /// <summary>
        /// возвращает значение индикатора db в виде среднего арифми. значений db за 1 сек
        /// </summary>
        public double AverageDecibelsPerSecond
        {
            get
            {
                return 20 * Math.Log10(this.AverageVolumePerSecond);
            }
        }

        public double LastFrameDecibel
        {
            get
            {
                return 20 * Math.Log10(lastFrameVol);
            }
        }
        #endregion

        #region --- constructor ---

        /// <summary>
        /// конструктор класса AudioGate
        /// </summary>
        /// <param name="isOpen">стартовое состояние тревоги AudioDetectionOn/AudioDetectionOff</param>
        public AudioGate(bool isOpen = false)
        {
            this.IsOpen = isOpen;

            this.SamplesPerSec = 8000;

            pcmBitsPerSample = 16;
        }

        #endregion

        #region --- public methods ---

        /// <summary>
        /// открытый метод PutSample с возвращением статуса тревога нет- тревога есть/тн
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="length"></param>
        /// <param name="initOffset"></param>
        /// <returns></returns>
        public bool PutSample(byte[] buffer, int length, int initOffset = 0)
        {
            int samplesInPacket = Math.Min(length, buffer.Length - initOffset) / 2;

            int counter = initOffset;

            this.totalPacketVolume = 0;

            // преобразуем байты в сэмплы
            for (int i = 0; i < samplesInPacket; i++)
            {
                this.PutLevel((short)((buffer[counter + 1] << 8) + buffer[counter]));
                counter += 2;
            }

            this.AverageVolumePerSecond = samplesInPacket > 0 ? this.totalPacketVolume / samplesInPacket : 0;
            // As in the line above, an empty packet gives a volume of 0.
            lastFrameVol = samplesInPacket > 0 ? totalPacketVolume / samplesInPacket : 0;
            return IsOpen;
        }

        /// <summary>
        /// открытый метод PutSample с возвращением статуса тревога нет- тревога есть/тн
        /// </summary>
        /// <param name="bufferPtr"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        unsafe public bool PutSample(IntPtr bufferPtr, int length)
        {
            int samplesInPacket = length / 2;

            byte* buffer = (byte*)bufferPtr;

            this.totalPacketVolume = 0;

            // преобразуем байты в сэмплы
            for (int i = 0; i < samplesInPacket; i++)
            {
                this.PutLevel((short)((buffer[1] << 8) + buffer[0]));
                buffer += 2;
            }

            this.AverageVolumePerSecond = samplesInPacket > 0 ? this.totalPacketVolume / samplesInPacket : 0;
            lastFrameVol = samplesInPacket > 0 ? totalPacketVolume / samplesInPacket : 0;
            return IsOpen;
        }
        #endregion

        #region --- private methods ---

        private bool PutLevel(short level)
        {
            // флаг для возвращения статуса есть/нет тревоги
            bool isOpen = false;

            // получаем громкость типа double
            double volume = Math.Abs(level / 32768.0);

            // накапливаем сумму громкости образцов в пакете
            this.totalPacketVolume += volume;

            // накапливаем сумму громкости образцов в секунду
            this.totalSecondVolume += volume;

            // наращиваем общее количество образцов
            this.totalSamples++;

            // sample_count stops growing once it covers twice the longer window, so it cannot
            // overflow on long streams.
            if (sample_count * sampleDuration < attack * 2 || sample_count * sampleDuration < release * 2)
            {
                sample_count++;
            }

            if (sample_count * sampleDuration < attack)
            {
                // While the window is still filling this is a plain running mean. After that, each
                // new sample carries a weight of 1/(n+1), where n is the window length in samples.
                attack_vol = (attack_vol * sample_count + volume) / (sample_count + 1);
            }
            else
            {
                attack_vol = (attack_vol * (attack / sampleDuration) + volume) / ((attack / sampleDuration) + 1);
            }

            if (sample_count * sampleDuration < release)
            {
                release_vol = (release_vol * sample_count + volume) / (sample_count + 1);
            }
            else
            {
                release_vol = (release_vol * (release / sampleDuration) + volume) / ((release / sampleDuration) + 1);
            }


            // если набралось количество образцов в секунду,
            if (this.totalSamples == (int)samplesPerSec)
            {
                // считаем среднее значение громкости
                AverageVolumePerSecond = this.totalSecondVolume / this.totalSamples;

                // обнуляем счетчик образцов и накопленной громкости
                totalSamples = 0;
                totalSecondVolume = 0;

                // увеличиваем время сеанса на 1 секунду
                TotalSeconds += 1;
            }

            // Threshold is stored as a 16-bit sample value, so this turns it back into a 0..1
            // magnitude.
            double threshold = Math.Abs(Threshold / 32768.0);

            // если средняя громкость атаки > порога аудиодетекции
            if (attack_vol > threshold)
            {
                // поднимаем флаг событий - не было событий, а включилась тревога- возникло событие
                isOpen = this.IsOpen = true;
            }

            // иначе
            else
            {
                // Between the two averages there is hysteresis: the alarm rises as soon as the
                // attack mean crosses the threshold, but clears only once the release mean is at
                // or below it.
                if (release_vol <= threshold)
                {
                    // поднимаем флаг событий - не было событий, а выключилась тревога- тревога прекратилась
                    isOpen = this.IsOpen = false;
                }
            }
            return isOpen;
        }

        /// <summary>
        /// открытый метод задания параметра заринга в громкости - пересчитываем заринг в db и получаем порог тревоги
        /// </summary>
        /// <param name="volume"></param>
        public void SetThresholdVolume(double volume)
        {
            this.ThresholdVolume = volume;
            // Scaled to 16-bit sample units and truncated: a volume of 0.01 gives 327.
            this.Threshold = (int)(this.ThresholdVolume * 32768);
        }

        /// <summary>
        /// публичный метод задания аудиодетекции в dB
        /// </summary>
        /// <param name="decibels"></param>
        public void SetThresholdDB(double decibels)
        {
            this.ThresholdDecibels = decibels;
            // Converts dB to amplitude: -40 dB gives 0.01.
            this.SetThresholdVolume(Math.Pow(10, this.ThresholdDecibels / 20));
        }
        #endregion
    }
}
