/*
 * Declares two plain structs of system-info fields; the MarshalAs attributes give the byte arrays
 * fixed lengths so the marshaller can map each struct to a flat unmanaged layout.
 */
using System;

namespace Peldatro.BSVKSeries
{
    //FIND_NVR_SYS_INFO
    struct FIND_NVR_SYS_INFO
    {
        public byte video_chns;			//视频路数		
        public byte audio_chns;			
        public byte alarmin_chns;
        public byte alarmout_chns;

        public byte serial_num;
        public byte dec_pic_size;
        public UInt16 vga_resolution;
        public int version;				    //软件版本
        
        /// <summary>
        /// Marshalled inline as a fixed 12-byte field, not as a pointer.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] str_version;        //软件版本字符串如："v1.0.2".   
        
        /// <summary>
        /// Marshalled inline as a fixed 32-byte field.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] release_date;	
    }

    //FIND_NVR_SYS_INFO_DSP
    struct FIND_NVR_SYS_INFO_DSP
    {
        public uint dspversion;
    }
}
