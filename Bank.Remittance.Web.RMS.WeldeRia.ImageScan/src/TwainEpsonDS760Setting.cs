using Leadtools.Twain;
using System;
using System.Drawing;

namespace Bank.Remittance.Web.RMS.WeldeRia.ImageScan
{
    /// <summary>
    /// Settings for an Epson document scanner, adding the vendor text enhancement capability.
    /// </summary>
    public class TwainEpsonDS760Setting : TwainSettingBase
    {
        /// <summary>
        /// Vendor-specific capability number, cast because it is not among the standard TWAIN
        /// enums.
        /// </summary>
        public TwainCapabilityType ICAP_EP_ADE = (TwainCapabilityType)32835;  // (0x8043)

        /// <summary>
        /// Values for the enhancement capability: 0 turns it off and 1 turns it on for documents.
        /// </summary>
        public short TWEP_ADE_NONE = 0;
        public short TWEP_ADE_DOC = 1;

        public TwainEpsonDS760Setting()
        {
        }

        public TwainEpsonDS760Setting(TwainSession twainSession) : base(twainSession)
        {
        }

        /// <summary>
        /// maxCount is not used, so no transfer limit is set for this scanner.
        /// </summary>
        public override void ApplySettings(int maxCount, bool isDuplex, int scannerResolution)
        {
            TwainCapability objCapability = new TwainCapability();
            SizeF resolution = new SizeF(scannerResolution, scannerResolution);

            try
            {
                // Duplex Scanning is supported via TWAIN by specifying the TWAIN_CAPABILITY = CAP_DUPLEXENABLED = 4115 with Value as TRUE (type Boolean Scalar)
                _twainSession.EnableDuplexScanning = isDuplex;
            }
            catch (System.Exception ex)
            {
                Utils.DisplayErrorMsgBox("Setting enable duplex mode failed: " + ex.Message);
                // Exception would probably be thrown below when setting the other caps.
            }

            // Not guarded by a try, so a driver that rejects the resolution throws out before any
            // capability is set.
            _twainSession.Resolution = resolution;
                        try
            {
                // Setting TWAIN_CAPABILITY = ICAP_AUTOMATICDETECTIONBORDERENABLED = 4432 with Value as TRUE (type Boolean Scalar) to enable Border Detection
                objCapability = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAP_AUTOMATICDETECTIONBORDERENABLED, TwainContainerType.TWON_ONEVALUE, TwainItemType.BOOL, true);
                _twainSession.SetCapability(objCapability, TwainSetCapabilityMode.Default);
            }
            catch (System.Exception ex)
            {
                Utils.DisplayErrorMsgBox("Setting Border detection failed: " + ex.Message);
            }

            try
            {
                // Duplex Scanning is supported via TWAIN by specifying the TWAIN_CAPABILITY = CAP_DUPLEXENABLED = 4115 with Value as TRUE (type Boolean Scalar)
                objCapability = TwainHelper.SetCustomCapability(TwainCapabilityType.CAP_DUPLEXENABLED, TwainContainerType.TWON_ONEVALUE, TwainItemType.BOOL, isDuplex);
                _twainSession.SetCapability(objCapability, TwainSetCapabilityMode.Default);
            }
            catch (System.Exception ex)
            {
                Utils.DisplayErrorMsgBox("Setting Duplex failed: " + ex.Message);
            }


            try
            {
                objCapability = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAP_PIXELTYPE, TwainContainerType.TWON_ONEVALUE, TwainItemType.UINT16, TwainCapabilityValue.TWPT_BW);
                _twainSession.SetCapability(objCapability, TwainSetCapabilityMode.Default);
            }
            catch (System.Exception ex)
            {
                Utils.DisplayErrorMsgBox("Setting B/W Pixel Type failed: " + ex.Message);
            }


            try
            {
                // Adds support for deskewing images via TWAIN by specifying the TWAIN_CAPABILITY = ICAP_AUTOMATICDESKEW = 4433 with Value as TRUE (type Boolean Scalar)
                objCapability = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAP_AUTOMATICDESKEW, TwainContainerType.TWON_ONEVALUE, TwainItemType.BOOL, true);
                _twainSession.SetCapability(objCapability, TwainSetCapabilityMode.Default);
            }
            catch (System.Exception ex)
            {
                Utils.DisplayErrorMsgBox("Setting Deskew failed: " + ex.Message);
            }


            try
            {
                objCapability = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAP_COMPRESSION, TwainContainerType.TWON_ONEVALUE, TwainItemType.UINT16, TwainCapabilityValue.TWCP_GROUP4);
                _twainSession.SetCapability(objCapability, TwainSetCapabilityMode.Default);
            }
            catch (System.Exception ex)
            {
                Utils.DisplayErrorMsgBox("Setting image compression format failed: " + ex.Message);
            }


            try
            {
                // Enable Text Enhancement (set TWAIN Capability ICAP_EP_ADE to 1 Default value is 0)
                objCapability = TwainHelper.SetCustomCapability(ICAP_EP_ADE, TwainContainerType.TWON_ONEVALUE, TwainItemType.UINT16, TWEP_ADE_DOC);
                _twainSession.SetCapability(objCapability, TwainSetCapabilityMode.Default);
            }
            catch (System.Exception ex)
            {
                Utils.DisplayErrorMsgBox("Setting custom Epson Text Enhancement failed: " + ex.Message);
            }

            // Only the last capability object is disposed; the earlier ones are simply replaced.
            objCapability.Dispose();
        }
    }
}
