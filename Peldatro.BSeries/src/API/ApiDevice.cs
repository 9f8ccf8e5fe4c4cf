/*
 * Declares three property holders for the API layer. The first two have the same four DisplayText
 * positions, and the third has ten integer histogram slots. Each class has a parameterless
 * constructor and a copy constructor that assigns every property from a source instance. The copy
 * constructors read from the source, so passing null throws NullReferenceException. Whether copied
 * DisplayText values are shared or duplicated depends on whether DisplayText is a class or a
 * struct. Each class also gets its own static log4net logger.
 */
using log4net;

using Peldatro.Log4net.Extensions;
using Peldatro.WebSourceView;
using Peldatro.Camera;
using Peldatro.MotionDetection;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.BSeries.API
{
	/// <summary>
	/// Paratext/Addit
	/// </summary>
	public class Paratext
	{
		#region fields

		/// <summary>
		/// Inside a static initializer, GetCurrentMethod().DeclaringType resolves to the enclosing
		/// class, so the logger is named after Paratext.
		/// </summary>
		private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		#endregion //fields

		#region Properties

	    public DisplayText ParatextPosition { get; set; }

        public DisplayText TimePosition { get; set; }

        public DisplayText DevnamenextPosition { get; set; }

        public DisplayText AdditPosition { get; set; }

	    #endregion //Properties

        #region .ctor

        public Paratext() { }

		/// <summary>
		/// Copies all four positions one by one from src. A null src throws before any property is
		/// set.
		/// </summary>
		public Paratext(Paratext src)
		{
            AdditPosition = src.AdditPosition;
            DevnamenextPosition = src.DevnamenextPosition;
            ParatextPosition = src.ParatextPosition;
            TimePosition = src.TimePosition;
		}

        #endregion //.ctor

	};

    /// <summary>
    /// WatermarkPaste
    /// </summary>
    public class WatermarkPaste
    {
        #region fields

        private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion //fields

        #region Properties

        public DisplayText ParatextPosition { get; set; }

        public DisplayText TimePosition { get; set; }

        public DisplayText DevnamenextPosition { get; set; }

        public DisplayText AdditPosition { get; set; }

        #endregion //Properties

        #region .ctor

        public WatermarkPaste() { }

        /// <summary>
        /// Same member-by-member copy as the Paratext copy constructor, over the same four
        /// positions. A null src throws NullReferenceException.
        /// </summary>
        public WatermarkPaste(WatermarkPaste src)
        {
            AdditPosition = src.AdditPosition;
            DevnamenextPosition = src.DevnamenextPosition;
            ParatextPosition = src.ParatextPosition;
            TimePosition = src.TimePosition;
        }

        #endregion //.ctor
    }

    /// <summary>
    /// Holds ten independent integer slots, Histogram0 through Histogram9, with no array behind
    /// them. Adding a slot means touching the property list and the copy constructor together.
    /// </summary>
    public class ExposureChart
    {
        #region fields

        private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion //fields

        #region Properties

        public int Histogram0 { get; set; }

        public int Histogram1 { get; set; }

        public int Histogram2 { get; set; }

        public int Histogram3 { get; set; }

        public int Histogram4 { get; set; }


        public int Histogram5 { get; set; }

        public int Histogram6 { get; set; }

        public int Histogram7 { get; set; }

        public int Histogram8 { get; set; }

        public int Histogram9 { get; set; }
        #endregion //Properties

        #region .ctor

        public ExposureChart() { }

        /// <summary>
        /// Assigns each of the ten slots from src in index order. Plain ints are copied by value,
        /// so later changes to src do not affect this instance.
        /// </summary>
        public ExposureChart(ExposureChart src)
        {
            Histogram0 = src.Histogram0;
            Histogram1 = src.Histogram1;
            Histogram2 = src.Histogram2;
            Histogram3 = src.Histogram3;
            Histogram4 = src.Histogram4;

            Histogram5 = src.Histogram5;
            Histogram6 = src.Histogram6;
            Histogram7 = src.Histogram7;
            Histogram8 = src.Histogram8;
            Histogram9 = src.Histogram9;
        }

        #endregion //.ctor

    };
}
