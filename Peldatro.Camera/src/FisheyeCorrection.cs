namespace Peldatro.Camera
{
    /// <summary>
    /// Коррекция изображения объектива "рыбий глаз"
    /// </summary>
    public enum FisheyeCorrection
    {
        /// <summary>
        /// Не поддерживается
        /// </summary>
        None,
        /// <summary>
        /// На устройстве выключена: изображение исправляется программно
        /// </summary>
        [ResourceKey("fishEye_inSoftware")]
        Off,
        Grid,
        [ResourceKey("fishEye_onDevice")]
        OnWall,
        PanoramicAndOnWall
    }
}
