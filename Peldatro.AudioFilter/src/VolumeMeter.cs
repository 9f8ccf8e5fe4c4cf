using System;

namespace Peldatro.AudioFilter
{
    /// <summary>
    /// публичный класс VolumeMeter - измеритель громкости звука
    /// </summary>
    public class VolumeMeter
    {
        /// <summary>
        /// Включен/выключен микрофон
        /// </summary>
        public bool TalkOn = false;

        /// <summary>
        /// Задержка после включения
        /// </summary>
        public int turnMicOnLatency = 300;

        /// <summary>
        /// Период обновления (в кадрах)
        /// </summary>
        public int buffer_frames = 1;

        /// <summary>
        /// Порог аудиодетекции
        /// </summary>
        public double PC_mic_threshold = -45;

        /// <summary>
        /// Минимальный уровень громкости
        /// </summary>
        public double min_volume = 0.0;

        /// <summary>
        /// Never read by GetVolume.
        /// </summary>
        public bool verbose = false;

        /// <summary>
        /// Включен/выключен микрофон
        /// </summary>
        public bool micstate = true;

        /// <summary>
        /// Smallest nonzero peak seen so far, starting at 10.0; it stands in for a silent buffer so
        /// Log10 never sees zero. Before any peak is seen, silence reads as one 16-bit step.
        /// </summary>
        double min_energy = 10.0;

        /// <summary>
        /// Конструктор класса ипо умолчанию
        /// </summary>
        public VolumeMeter()
        {

        }

        /// <summary>
        /// Открытый метод GetVolume для получения текущего уровня громкости 
        /// </summary>
        /// <param name="bufferPtr">адрес буфера в памяти</param>
        /// <param name="length">длина буфера</param>
        /// <returns>громкость</returns>
        unsafe public double GetVolume(IntPtr bufferPtr, int length)
        {
            double samp, val, db;

            // Any real peak is 0 or more, so a buffer that holds no samples reads as silence.
            double max = 0;

            // Two bytes per 16-bit sample; an odd trailing byte is skipped.
            int len = length / 2;

            byte* buffer = (byte*)bufferPtr;

            for (int i = 0; i < len; i++)
            {
                // Little-endian signed sample: bytes 0x00, 0x80 give -32768, whose magnitude is
                // 1.0.
                samp = (Int16)((buffer[1] << 8) + buffer[0]);
                val = Math.Abs(samp / 32768.0);
                buffer += 2;

                if (val > max)
                {
                    max = val;
                }
            }

            if (max < min_energy && max != 0)
            {
                min_energy = max;
            }

            // Peak in dBFS: a peak of 0.5 gives 20*log10(0.5), about -6 dB; full scale gives 0 dB.
            db = Math.Log10(max == 0 ? (min_energy > 1 ? 1.0 / 32768 : min_energy) : max) * 20;

            // Despite its name, min_volume keeps the highest level returned so far.
            if (min_volume < db)
            {
                min_volume = db;
            }

            return db;
        }
    }
}
