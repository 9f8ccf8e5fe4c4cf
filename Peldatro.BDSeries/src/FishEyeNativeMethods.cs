/*
 * P/Invoke declarations for the native FishEye.dll dewarping library. Fisheye_NewObj returns an
 * int handle, and every other function, Fisheye_Free included, takes that handle as its first
 * argument. Frames cross the boundary as a BITMAPINFOHEADER passed by ref plus an IntPtr to pixel
 * data, so the caller allocates the input and output buffers and keeps them alive for the call.
 * All entries set SetLastError, so Marshal.GetLastWin32Error can be read after a call.
 */
using System;
using System;
using Peldatro.AVIWrapper;
using System.Runtime.InteropServices;

namespace Peldatro.BDSeries 
{
    internal static class FishEyeNativeMethods
    {
    
        public const string FishEyeDll = "FishEye.dll";
    
        #region Внешние функции
        [DllImport("FishEye.dll", EntryPoint = "Fisheye_NewObj", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern  int Fisheye_NewObj();
    
        [DllImport("FishEye.dll", EntryPoint = "Fisheye_Free", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern  int Fisheye_Free(int handle);
    
        /// <summary>
        /// Describes the source circle by its centre cx, cy and its diameter, together with the
        /// view size, lens and orientation values and the input frame header.
        /// </summary>
        [DllImport("FishEye.dll", EntryPoint = "Fisheye_SetParameters", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern  int Fisheye_SetParameters(int handle, int view_w, int view_h, int cx, int cy, int diameter, float focalLength, int projection, int rotation, ref global::Peldatro.AVIWrapper.Avi.BITMAPINFOHEADER input_header);
    
        [DllImport("FishEye.dll", EntryPoint = "Fisheye_Dewarp", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern  int Fisheye_Dewarp(int handle, int pan, int tilt, float zoom, ref global::Peldatro.AVIWrapper.Avi.BITMAPINFOHEADER input_header, IntPtr input_bmp, ref global::Peldatro.AVIWrapper.Avi.BITMAPINFOHEADER output_header, IntPtr output, int out_imgW, int out_imgH);
    
        [DllImport("FishEye.dll", EntryPoint = "Fisheye_Wall_Dewarp", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern  int Fisheye_Wall_Dewarp(int handle, int longtitude, int latitude, float zoom, ref global::Peldatro.AVIWrapper.Avi.BITMAPINFOHEADER input_header, IntPtr input_bmp, ref global::Peldatro.AVIWrapper.Avi.BITMAPINFOHEADER output_header, IntPtr output, int dstWidth, int dstHeight);
    
        /// <summary>
        /// The ref ints are written by native code. C# requires them to be assigned before the
        /// call, so callers must initialise them first, for example to 0.
        /// </summary>
        [DllImport("FishEye.dll", EntryPoint = "Fisheye_GetPTFromOutImg", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern  int Fisheye_GetPTFromOutImg(int handle, int x, int y, ref int panPt, ref int tiltPt);
    
        [DllImport("FishEye.dll", EntryPoint = "Fisheye_GetPTValue", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern  int Fisheye_GetPTValue(int handle, int x, int y, ref int panPt, ref int tiltPt);
    
        [DllImport("FishEye.dll", EntryPoint = "Fisheye_360_Standard", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern  int Fisheye_360_Standard(int handle, int alpha, int beta, int isClockwise, int inStart, int inEnd, ref global::Peldatro.AVIWrapper.Avi.BITMAPINFOHEADER input_header, IntPtr input_bmp, ref global::Peldatro.AVIWrapper.Avi.BITMAPINFOHEADER output_header, IntPtr output, int out_imgW, int out_imgH);
    
        /// <summary>
        /// Given out_imgH, reports the matching output width through out_imgWPt for the same beta
        /// and input range, so a buffer can be sized before calling Fisheye_360_Standard. The next
        /// function does the reverse.
        /// </summary>
        [DllImport("FishEye.dll", EntryPoint = "Fisheye_360_Standard_Get_OutImgW", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern  int Fisheye_360_Standard_Get_OutImgW(int handle, int beta, int inStart, int inEnd, int out_imgH, ref int out_imgWPt);
    
        [DllImport("FishEye.dll", EntryPoint = "Fisheye_360_Standard_Get_OutImgH", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern  int Fisheye_360_Standard_Get_OutImgH(int handle, int beta, int inStart, int inEnd, int out_imgW, ref int out_imgHPt);
    
        #endregion
    }
    
}
