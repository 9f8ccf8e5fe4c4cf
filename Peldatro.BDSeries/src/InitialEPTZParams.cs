namespace Peldatro.BDSeries
{
    /// <summary>
    /// Entry point parameters for EPTZ-PTZ calculations.
    /// </summary>
    public struct InitialEPTZParams
    {
        public EPTZCamLocation Location { get; }
        public FishEyeProjection Projection { get; }
        public int Diameter { get; }
        public float FocalLength { get; }

        /// <summary>
        /// Initialize EPTZ-PTZ calculation entry parameters.
        /// </summary>
        /// <param name="location">Camera location.</param>
        /// <param name="projection">Fisheye projection.</param>
        /// <param name="diameter">Diameter of the image (the smaller dimension of the frame).</param>
        /// <param name="fLength">The focal length of the lens in metric terms.</param>
        public InitialEPTZParams(EPTZCamLocation location, FishEyeProjection projection, int diameter, float fLength)
        {
            this.Location = location;
            this.Projection = projection;
            this.Diameter = diameter;
            this.FocalLength = fLength;
        }
    }
}
