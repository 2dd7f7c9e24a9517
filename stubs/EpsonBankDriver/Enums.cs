// Stand-in for Epson's bank driver (not available here): the enums that the library's TM-S1000
// helper uses.
using System;

namespace com.epson.bank.driver
{
    public enum ErrorCode
    {
        Success = 0,
        ErrorNotOpen = -1,
        ErrorNoStatusBack = -2,
        ErrorNoTransaction = -3,
        ErrorNoMicr = -4,
        ErrorNoImage = -5
    }

    /// <summary>Automatic status bits.</summary>
    [Flags]
    public enum ASB
    {
        Offline = 0x0008,
        Stbi = 0x0100
    }

    public enum Storage { Local }
    public enum OpenType { LongName }
    public enum PrintingStation { Endorsement }
    public enum PrintBuffer { BackClear }

    public enum FunctionType
    {
        Exec,
        BaseGetValue, BaseSetValue,
        ScanFrontGetValue, ScanFrontSetValue,
        ScanBackGetValue, ScanBackSetValue,
        MicrGetValue, MicrSetValue,
        PrintGetValue,
        ProcessGetValue, ProcessSetValue
    }

    public enum MainStatus { Success, ImageError, ErrorOccurred, OpCancelled }
    public enum MfErrorSelect { NoDetect, Detect }
    public enum MfEject { Passbook, Documents, Transfer }
    public enum MfStamp { NoStamp, Stamp }
    public enum MfCancel { NotCancel, Cancel }
    public enum MfEjectType { Cancel }
    public enum MfMicrType { Micr }
    public enum MfMicrFont { E13B, CMC7 }
    public enum ScanSide { Front, Back }
    public enum ColorDepth { Gray }
    public enum Color { Color }
    public enum ExOption { BlackBold }
    public enum Format { TIFF_MH_MMR }

    /// <summary>Scan resolution: a dpi value is its own number; Mono has none.</summary>
    public enum MfScanDpi
    {
        Mono = 0,
        Dpi200 = 200
    }
}
