using Leadtools.Twain;
using System;
using System.Drawing;

namespace Bank.Remittance.Web.RMS.WeldeRia.ImageScan
{
    /// <summary>
    /// Settings for a MicroEx scanner, including two vendor-specific capabilities identified by
    /// number.
    /// </summary>
    public class TwainMicroExSetting : TwainSettingBase
    {
        /// <summary>
        /// Custom capability numbers outside the standard TWAIN range, so they are cast from raw
        /// integers.
        /// </summary>
        public TwainCapabilityType ICAP_DETECTENDPAGE = (TwainCapabilityType)48129;
        public TwainCapabilityType ICAP_EOP_DETECT_OFFSET = (TwainCapabilityType)48130;
        /// <summary>
        /// Value sent as the end-of-page detection offset; the driver default is 0.
        /// </summary>
        public int TWME_OFFSET = 50;

        public TwainMicroExSetting()
        {
        }

        public TwainMicroExSetting(TwainSession twainSession) : base(twainSession)
        {
        }

        /// <summary>
        /// Session duplex is always turned off here; duplex then follows isDuplex through the
        /// capability.
        /// </summary>
        public override void ApplySettings(int maxCount, bool isDuplex, int scannerResolution)
        {
            TwainCapability objCapability = new TwainCapability();
            var resolution = new SizeF(scannerResolution, scannerResolution);

            // Each setting has its own try so that one capability the driver does not support does
            // not stop the others from being applied.
            try
            {
                // Duplex Scanning is supported via TWAIN by specifying the TWAIN_CAPABILITY = CAP_DUPLEXENABLED = 4115 with Value as TRUE (type Boolean Scalar)
                _twainSession.EnableDuplexScanning = false;
            }
            catch (System.Exception ex)
            {
                Utils.DisplayErrorMsgBox("Setting enable duplex mode failed: " + ex.Message);
                // Exception would probably be thrown below when setting the other caps.
            }

            // Set outside any try, so a failure here throws out of ApplySettings and skips every
            // later capability.
            _twainSession.Resolution = resolution;


            // Duplex is requested as a capability, as isDuplex says, after being turned off on the
            // session.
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
                objCapability = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAP_BRIGHTNESS, TwainContainerType.TWON_ONEVALUE, TwainItemType.UINT32, 50);
                _twainSession.SetCapability(objCapability, TwainSetCapabilityMode.Default);
            }
            catch (System.Exception ex)
            {
                Utils.DisplayErrorMsgBox("Setting image brightness failed: " + ex.Message);
            }

            try
            {
                objCapability = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAP_PIXELFLAVOR, TwainContainerType.TWON_ONEVALUE, TwainItemType.UINT16, TwainCapabilityValue.TWPF_CHOCOLATE);
                _twainSession.SetCapability(objCapability, TwainSetCapabilityMode.Default);
            }
            catch (System.Exception ex)
            {
                Utils.DisplayErrorMsgBox("Setting Pixel flavor failed: " + ex.Message);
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
                // Setting TWAIN_CAPABILITY = ICAP_AUTOMATICDETECTIONBORDERENABLED = 4432 with Value as TRUE (type Boolean Scalar) to enable Border Detection
                objCapability = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAP_AUTOMATICDETECTIONBORDERENABLED, TwainContainerType.TWON_ONEVALUE, TwainItemType.BOOL, true);
                _twainSession.SetCapability(objCapability, TwainSetCapabilityMode.Default);
            }
            catch (System.Exception ex)
            {
                Utils.DisplayErrorMsgBox("Setting Automatic Border Detection failed: " + ex.Message);
            }

            try
            {
                // Enable Detect End of page (set TWAIN Capability ICAP_DETECTENDPAGE to 1 Default value is 0)
                objCapability = TwainHelper.SetCustomCapability(ICAP_DETECTENDPAGE, TwainContainerType.TWON_ONEVALUE, TwainItemType.BOOL, true);
                _twainSession.SetCapability(objCapability, TwainSetCapabilityMode.Default);
            }
            catch (System.Exception ex)
            {
                Utils.DisplayErrorMsgBox("Setting custom MicroEx Detect End Page failed: " + ex.Message);
            }

            try
            {
                // Set End of page offset (set TWAIN Capability ICAP_EOP_DETECT_OFFSET to 50 Default value is 0)
                objCapability = TwainHelper.SetCustomCapability(ICAP_EOP_DETECT_OFFSET, TwainContainerType.TWON_ONEVALUE, TwainItemType.INT32, TWME_OFFSET);
                _twainSession.SetCapability(objCapability, TwainSetCapabilityMode.Default);
            }
            catch (System.Exception ex)
            {
                Utils.DisplayErrorMsgBox("Setting custom MicroEx End of Page Offset failed: " + ex.Message);
            }


            // maxCount of 0 or less means no limit, expressed as -1, TWAIN's count for all pages.
            int transferCount = -1;
            if (maxCount > 0)
            {
                transferCount = maxCount;
                // With duplex each sheet gives two transfers, so 10 sheets ask for 20 transfers.
                if (_twainSession.EnableDuplexScanning)
                {
                    transferCount *= 2;
                }
            }

            // Sent as INT16, the capability's own type, so counts above 32767 may fail and are then
            // reported by the catch below.
            try
            {
                // Setting TWAIN_CAPABILITY = CAP_XFERCOUNT = 1 with Value as the transfer count (type INT16 Scalar)
                objCapability = TwainHelper.SetCustomCapability(TwainCapabilityType.CAP_XFERCOUNT, TwainContainerType.TWON_ONEVALUE, TwainItemType.INT16, transferCount);
                _twainSession.SetCapability(objCapability, TwainSetCapabilityMode.Default);
            }
            catch (System.Exception ex)
            {
                Utils.DisplayErrorMsgBox("Setting Transfer Count failed: " + ex.Message);
            }
        }
    }
}
