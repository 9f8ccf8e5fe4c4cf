using Peldatro.Net;

namespace Peldatro.BDSeries
{
    /// <summary>
    /// Values come in blocks of four: autoiris NTSC, autoiris PAL, NTSC, PAL. Odd values are NTSC,
    /// even are PAL, so keep that order when adding modes.
    /// </summary>
    public enum TVSystem_NSX
    {
        /// <summary>
        /// Zero means no mode is set, so a default-initialized field reads as None rather than a
        /// real standard.
        /// </summary>
        None = 0,

        ntsc_60_autoiris = 1,      //   NTSC(60Hz)      AUTOIRIS 
        pal_50_autoiris = 2,       //   PAL(50Hz)       AUTOIRIS
        ntsc_60 = 3,               //   NTSC(60Hz)      
        pal_50 = 4,                //   PAL(50Hz)       

        /// <summary>
        /// WDR modes at 30/25Hz run at half the rate of the plain NTSC/PAL modes.
        /// </summary>
        ntsc_wdr_30_autoiris = 5,  //   NTSC WDR(30Hz)  AUTOIRIS
        pal_wdr_25_autoiris = 6,   //   PAL WDR(25Hz)   AUTOIRIS
        ntsc_wdr_30 = 7,           //   NTSC WDR(30Hz)  
        pal_wdr_25 = 8,            //   PAL WDR(25Hz)   

        ntsc_wdr_60_autoiris = 9,  //   NTSC WDR(60Hz)  AUTOIRIS 
        pal_wdr_50_autoiris = 10,  //   PAL WDR(50Hz)   AUTOIRIS
        ntsc_wdr_60 = 11,          //   NTSC WDR(60Hz)      
        pal_wdr_50 = 12,           //   PAL WDR(50Hz)       
    };
}
