/*
 * Declares a managed mirror of the Win32 DEVMODE structure in its display-settings form, so screen
 * position, orientation, colour depth, resolution and refresh rate can be marshalled to and from
 * native display calls. The layout depends entirely on field order and field types.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Peldatro.Camera;
using Peldatro.CamManager;
using Peldatro.Player;
using Peldatro.VideoDisplay;
using Peldatro.AudioVideoFormats;


namespace Peldatro.ViewManager
{
    #region Display Settings

    /// <summary>
    /// With sequential layout and the ANSI charset, each string becomes a single-byte inline
    /// buffer. Adding, removing or reordering a field shifts every field after it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DEVMODE
    {
        private const int CCHDEVICENAME = 32;
        private const int CCHFORMNAME = 32;

        /// <summary>
        /// ByValTStr with SizeConst 32 embeds a fixed 32-character buffer inline, so longer names
        /// are truncated.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHDEVICENAME)]
        public string dmDeviceName;
        public Int16 dmSpecVersion;  
        public Int16 dmDriverVersion;
        public Int16 dmSize;
        public Int16 dmDriverExtra;
        public int dmFields;

        public int dmPositionX;
        public int dmPositionY;
        /// <summary>
        /// ScreenOrientation is an int-backed enum, so it takes the same four bytes as the native
        /// field.
        /// </summary>
        public ScreenOrientation dmDisplayOrientation;
        public int dmDisplayFixedOutput;

        public Int16 dmColor;
        public Int16 dmDuplex;
        public Int16 dmYResolution;
        public Int16 dmTTOption;
        public Int16 dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHFORMNAME)]
        public string dmFormName;
        public Int16 dmLogPixels;
        public int dmBitsPerPel;
        public int dmPelsWidth;
        public int dmPelsHeight;

        public int dmDisplayFlags;
        public int dmDisplayFrequency;

        public int dmICMMethod;
        public int dmICMIntent;
        public int dmMediaType;
        public int dmDitherType;
        public int dmReserved1;
        public int dmReserved2;

        public int dmPanningWidth;
        public int dmPanningHeight;
    };

    #endregion Display Settings
}
