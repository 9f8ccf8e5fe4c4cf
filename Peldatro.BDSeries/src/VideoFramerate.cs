namespace Peldatro.BDSeries
{
    /// <summary>
    /// Частоты кадров (кадр/с), к которым приводится максимальная частота профиля по телевизионному стандарту
    /// </summary>
    public static class VideoFramerate
    {
        public const int FPS_13 = 13;
        public const int FPS_15 = 15;
        public const int FPS_25 = 25;
        public const int FPS_30 = 30;
        public const int FPS_50 = 50;
    }
}
