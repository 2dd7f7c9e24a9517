// Stand-in for the Leadtools TWAIN SDK (not available here): capabilities, their enums with their
// TWAIN numbers, and extended image information, with only the members that the library calls.
using System;

namespace Leadtools.Twain
{
    public enum TwainCapabilityType
    {
        XFERCOUNT = 0x0001, CAP_XFERCOUNT = 0x0001,
        ICAPCOMPRESSION = 0x0100, ICAP_COMPRESSION = 0x0100,
        ICAPPIXELTYPE = 0x0101, ICAP_PIXELTYPE = 0x0101,
        FEEDERLOADED = 0x1002,
        AUTOFEED = 0x1007,
        DEVICEONLINE = 0x100F,
        AUTOSCAN = 0x1010, ICAP_AUTOSCAN = 0x1010,
        DUPLEXENABLED = 0x1013, CAP_DUPLEXENABLED = 0x1013,
        SERIALNUMBER = 0x1024,
        MICRENABLED = 0x1058,
        ICAP_AUTOBRIGHT = 0x1100,
        ICAPBRIGHTNESS = 0x1101, ICAP_BRIGHTNESS = 0x1101,
        ICAPIMAGEFILEFORMAT = 0x110C, ICAP_FILEFORMAT = 0x110C,
        ICAPPIXELFLAVOR = 0x111F, ICAP_PIXELFLAVOR = 0x111F,
        ICAPTHRESHOLD = 0x1123,
        ICAPAUTOMATICBORDERDETECTION = 0x1150, ICAP_AUTOMATICDETECTIONBORDERENABLED = 0x1150,
        ICAPAUTOMATICDESKEW = 0x1151, ICAP_AUTOMATICDESKEW = 0x1151
    }

    public enum TwainCapabilityValue
    {
        TWPT_BW = 0,
        TWFF_TIFF = 0, ICAPIMAGEFILEFORMAT_TIFF = 0,
        TWPF_CHOCOLATE = 0, ICAPPIXELFLAVOR_CHOCOLATE = 0,
        TWPF_VANILLA = 1,
        TWCP_GROUP4 = 5, ICAPCOMPRESSION_GROUP4 = 5
    }

    public enum TwainContainerType
    {
        TWON_ONEVALUE = 5, Onevalue = 5
    }

    public enum TwainItemType
    {
        INT16 = 1,
        INT32 = 2,
        UINT16 = 4,
        UINT32 = 5,
        BOOL = 6,
        FIX32 = 7,
        HANDLE = 15
    }

    public enum TwainGetCapabilityMode
    {
        Default
    }

    public enum TwainSetCapabilityMode
    {
        Default
    }

    /// <summary>Extended image information ids; drivers answer their own numbers too.</summary>
    public enum TwainExtendedImage
    {
    }

    public class TwainCapabilityInformation
    {
        public TwainCapabilityType Type { get; set; }
        public TwainContainerType ContainerType { get; set; }
    }

    public class TwainOneValueCapability
    {
        public TwainItemType ItemType { get; set; }
        public object Value { get; set; }
    }

    public class TwainCapability : IDisposable
    {
        public TwainCapabilityInformation Information { get; } = new TwainCapabilityInformation();
        public TwainOneValueCapability OneValueCapability { get; } = new TwainOneValueCapability();

        public void Dispose()
        {
        }
    }

    public class TwainInformation
    {
        internal object Item;

        public TwainExtendedImage InfoId { get; set; }
        public TwainItemType ItemType { get; set; }
        public int ConditionCode { get; set; }

        public object GetItem(int index, int element)
        {
            return Item;
        }
    }

    public class TwainExtraImageInformation : IDisposable
    {
        private readonly TwainInformation[] _information;

        public TwainExtraImageInformation(int count)
        {
            _information = new TwainInformation[count];
            for (int i = 0; i < count; i++) _information[i] = new TwainInformation();
        }

        internal int Count => _information.Length;

        public TwainInformation GetInformation(int index)
        {
            return _information[index];
        }

        public void Dispose()
        {
        }
    }
}
