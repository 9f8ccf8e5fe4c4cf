/*
 * Declares cloneable system identity settings: a name with its own change flag, input count, type
 * codes, a TVSystem standard, a numeric ID, and version and build strings.
 */
using Peldatro.AudioVideoFormats;
using System;

namespace VideoSource {
    public interface IAMSysOptions : ICloneable {
        bool SysNameChanged { get; set; }
        string SysName { get; set; }
        byte SysInputNum { get;set; }
        byte SysType { get; set; }
        byte SysVideoFormat { get; set; }
        byte SysLanguage { get; set; }
        TVSystem SysStandart { get; set; }
        uint SysID { get; set; }
        string SysVer { get; set; }
        string SysBuildDate { get; set; }
        string SysWebVer { get; set; }
        string ControllerFirmwareVersion { get; set; }
    }
}
