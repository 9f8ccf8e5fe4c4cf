namespace Peldatro.BSeries.CamSettings
{ 
    /// <summary>
    /// Структура: VIDEO_IN_CFG_S
    /// Описание: Видео-вход настроек 
    /// </summary>
    public struct VIDEO_IN_CFG_S
    {
        /// <summary>
        /// dwSize first; the sensor block comes before the scene block.
        /// </summary>
        public uint dwSize;
        public VIDEO_IN_SENSOR_S struViSensor;
        public VIDEO_IN_SCENE_S struViScene;
    }
}
