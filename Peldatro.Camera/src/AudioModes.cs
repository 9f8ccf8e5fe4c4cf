namespace Peldatro.Camera
{
    /// <summary>
    /// Режим передачи звука
    /// </summary>
    public enum AudioModes
    {
        [ResourceKey("audioModeDisabled")]
        Mute,
        /// <summary>
        /// Только от устройства (микрофон устройства)
        /// </summary>
        [ResourceKey("audioModeGet")]
        INPUT,
        /// <summary>
        /// Только на устройство (динамик устройства)
        /// </summary>
        [ResourceKey("audioModePost")]
        OUTPUT,
        [ResourceKey("audioModeHalf")]
        HalfDuplex,
        [ResourceKey("audioModeFull")]
        INPUT_OUTPUT
    }
}
