using System;
using Peldatro.AudioVideoFormats;

namespace Peldatro.Dravinia.FrameStreamDRAVINIA
{
    /// <summary>
    /// Структура, организующая хранение заголовка кадра видеопотока
    /// </summary>
    public class DRAVINIA_FRAME_HEAD
    {
        public DRAVINIA_FRAME_HEAD_STORE storeHead;

        /// <summary>
        /// Метка времени
        /// </summary>
        public DateTime Timestamp
        {
            get { return DateTime.FromBinary(storeHead.timestamp); }
        }

        /// <summary>
        /// Тип кадра
        /// </summary>
        public FrameType Type
        {
            get { return (FrameType)storeHead.frame_type; }
        }

        private DRAVINIA_FRAME_HEAD() { }
        /// <summary>
        /// Создание экземпляра DRAVINIA_FRAME_HEAD и получение заголовка кадра видеопотока по основным структурам
        /// </summary>
        /// <param name="storeHead">Структура, организующая хранение заголовка кадра видеопотока</param>
        public DRAVINIA_FRAME_HEAD(DRAVINIA_FRAME_HEAD_STORE storeHead)
        {
            this.storeHead = storeHead;
        }
    }
}
