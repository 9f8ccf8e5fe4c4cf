using System.Runtime.InteropServices;

namespace Peldatro.Dravinia
{
    public struct DRAVINIA_FILE_HEAD_STORE_BEG
    {
        /// <summary>
        /// IP-адрес устройства записи
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] ip;
        /// <summary>
        /// Имя устройства, на котором осуществлялась запись файла
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = DraviniaRecordConstant.DRAVINIA_DEVICE_NAME_LENGTH)]
        public byte[] device_name;
        /// <summary>
        /// Информация о стриме видеопотока
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = DraviniaRecordConstant.DRAVINIA_MAX_STREAM_NUM)]
        public DRAVINIA_STREAM_HEAD_STORE[] streams;
        /// <summary>
        /// Канал видеозаписи, на котором производилась запись DRAVINIA-файла
        /// </summary>
        public byte channel;
        /// <summary>
        /// Основной номер версии Файла
        /// </summary>
        public byte VersionMajor;
        /// <summary>
        /// Дополнительный номер версии Файла
        /// </summary>
        public byte VersionMinor;				//номера версии формата Файла 

        /// <summary>
        /// Резерв
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = DraviniaRecordConstant.DRAVINIA_FILE_HEAD_STORE_BEG_RESERVE_LENGTH)]
        public byte[] reserve;				    //резерв
    }

    public struct DRAVINIA_FILE_HEAD_STORE_END
    {
        /// <summary>
        /// Метка времени последнего видеокадра (ms)
        /// </summary>
        public long last_video_frame_timestamp;
        /// <summary>
        /// Метка времени последнего аудиокадра (ms)
        /// </summary>
        public long last_audio_frame_timestamp;
        /// <summary>
        /// Позиция начала массива данных индекса DRAVINIA-файла
        /// </summary>
        public long frame_index_position;
        /// <summary>
        /// Длина массива данных индекса DRAVINIA-файла
        /// </summary>
        public int frame_index_length;
        /// <summary>
        /// Общее количество видеокадров в видеопотоке
        /// </summary>
        public int videoFramesTotalCount;
        /// <summary>
        /// Общее количество I-кадров в видеопотоке
        /// </summary>
        public int intraFramesTotalCount;
        /// <summary>
        /// Общее количество аудиокадров в видеопотоке
        /// </summary>
        public int audioFramesTotalCount;
        /// <summary>
        /// Количество кадров в группе кадров для секунды видео (GOP)
        /// </summary>
        public int gopGroupSize;
    }

    public struct DRAVINIA_FRAME_HEAD_STORE
    {
        /// <summary>
        /// метка времени (ms)
        /// </summary>
        public long timestamp;					
        /// <summary>
        /// тип потока
        /// </summary>
        public short stream_num;				
        /// <summary>
        /// тип кадра (значения из FRAME_TYPE)
        /// </summary>
        public short frame_type;					
        /// <summary>
        /// длина
        /// </summary>
        public int content_legth;
        /// <summary>
        /// длина дополнительных данных
        /// </summary>
        public int title_data_length;
        /// <summary>
        /// Резерв
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = DraviniaRecordConstant.DRAVINIA_FRAME_HEAD_STORE_RESERVE_LENGTH)]
        public byte[] reserve;					 
    }

    /// <summary>
    /// Структура, организующая хранение информации о стриме видеопотока
    /// </summary>
    public struct DRAVINIA_STREAM_HEAD_STORE
    {
        /// <summary>
        /// Номер потока
        /// </summary>
        public short stream_number;
        /// <summary>
        /// Тип потока (видео или аудио)
        /// </summary>
        public bool is_video;
        /// <summary>
        /// Количество кадров в секунду
        /// </summary>
        public double fps;
        /// <summary>
        /// Ширина видеокадра в пикселах
        /// </summary>
        public int video_width;
        /// <summary>
        /// Высота видеокадра в пикселах
        /// </summary>
        public int video_height;
        /// <summary>
        /// Размер сэмпла
        /// </summary>
        public int audio_bits_per_sample;
        /// <summary>
        /// Количество каналов
        /// </summary>
        public int audio_channels;
        /// <summary>
        /// Количество сэмплов в секунду
        /// </summary>
        public int audio_samples_per_sec;
        /// <summary>
        /// Тип кодека
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = DraviniaRecordConstant.DRAVINIA_STREAM_FORMAT_LENGTH)]
        public byte[] format;
    }
}
