namespace Peldatro.Camera
{
    /// <summary>
    /// Camera/Server type
    /// </summary>
    public enum B900DeviceType
    {
        /// <summary>
        /// b900 series, MPEG-4 single camera
        /// </summary>
        b900Series = 0,
        /// <summary>
        /// Server up to 8 inputs, MPEG-4
        /// </summary>
        b900Server,
        /// <summary>
        /// Server up to 8 inputs, MPEG-4
        /// </summary>
        b1000Server,
        /// <summary>
        /// Megapixel camera, MPEG-4
        /// </summary>
        b900Megapixel,
        /// <summary>
        /// B2970 megapixel camera, MPEG-4
        /// </summary>
        b2970Megapixel,
        /// <summary>
        ///     B2980 megapixel camera, MPEG-4
        /// </summary>
        b2980Megapixel,
        /// <summary>
        /// b9003512 with intercom, MPEG-4
        /// </summary>
        b9003512CI,
        /// <summary>
        /// B130
        /// </summary>
        b130,
		/// <summary>
		/// B1210 camera/encoder series
		/// </summary>
		b1210Series,
        /// <summary>
        /// B1710 camera/encoder series
        /// </summary>
		b1710Series,
        /// <summary>
        /// 	B2710 Dome Camera series
        /// </summary>
        b2710Series,
        /// <summary>
        /// 	B2720 Dome Camera series
        /// </summary>
        b2720Series,
        /// <summary>
        /// DS03 camera/encoder series
        /// </summary>
		DS03Series,
        /// <summary>
        /// Undefine
        /// </summary>
        undefine
    }
}
