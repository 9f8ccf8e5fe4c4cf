using Peldatro.AVIWrapper;

namespace Peldatro.BDSeries 
{
    public enum FishEyeProjection
    {
        /// <summary>
        /// Equidistant projection
        /// </summary>
        Equidistant,

        /// <summary>
        /// StereoGraphic projection
        /// </summary>
        StereoGraphic
    }
	
	/// <summary>
	/// Rotation modes
	/// </summary>
	public enum FISHEYE_ROTATION 
	{
		/// <summary>
		/// Rotation is off
		/// </summary>
		FISHEYE_NORMAL ,		// Rotation is off   ;

		/// <summary>
		/// Vertical mirror
		/// </summary>
		FISHEYE_FLIP ,			// Vertical mirror

		/// <summary>
		/// Horizontal mirror
		/// </summary>
		FISHEYE_MIRROR,		    // Horizontal mirror

		/// <summary>
		/// ccw on 180 degrees
		/// </summary>
		FISHEYE_ROTATE,		    // ccw on 180 degrees 

		/// <summary>
		/// cw on 90 degrees
		/// </summary>
		FISHEYE_CLOCKWISE ,	    // cw on 90 degrees

		/// <summary>
		/// ccw on 90 degrees
		/// </summary>
		FISHEYE_COUNTERCLOCKWISE   // ccw on 90 degrees

	} 



	#region  EPTZFunction
	/// <summary>
	/// EPTZ functions
	/// </summary>
    public enum EPTZFunction {
		Pan		= 1,
		Tilt	= 2
	};
	#endregion
}
