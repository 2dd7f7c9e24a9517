/*
 * Configures a TWAIN session through the Leadtools TWAIN wrapper for a scanner. ApplySettings
 * first sets duplex and a square resolution on the session. It then requests border detection,
 * duplex, automatic scanning, TIFF file format, black-and-white vanilla pixels, deskew, Group 4
 * compression, auto brightness and a brightness of 0 as single-value capabilities. Each capability
 * is sent in its own try block, so a failure shows an error box and the remaining capabilities are
 * still attempted. IsScannerOnline always reports the scanner as online.
 */
using Leadtools.Twain;
using System;
using System.Drawing;

namespace Bank.Remittance.Web.RMS.WeldeRia.ImageScan
{
    /// <summary>
    /// The session-taking constructor hands its TwainSession to TwainSettingBase, and ApplySettings
    /// works on the inherited _twainSession.
    /// </summary>
    public class TwainBuicSetting : TwainSettingBase
    {
        public TwainBuicSetting()
        {
        }

        public TwainBuicSetting(TwainSession twainSession) : base(twainSession)
        {
        }

        /// <summary>
        /// Session properties are set before any capability, and duplex follows isDuplex twice:
        /// once through EnableDuplexScanning and once through CAP_DUPLEXENABLED.
        /// </summary>
        public override void ApplySettings(int maxCount, bool isDuplex, int scannerResolution)
        {
            // Starts as an empty capability so that the Dispose at the end has an object even if
            // every SetCustomCapability call throws; each successful call replaces it.
            TwainCapability objCapability = new TwainCapability();
            // The same DPI is used on both axes, so a scannerResolution of 300 gives 300 x 300.
            SizeF resolution = new SizeF(scannerResolution, scannerResolution);

            try
            {
                // Duplex Scanning is supported via TWAIN by specifying the TWAIN_CAPABILITY = CAP_DUPLEXENABLED = 4115 with Value as TRUE (type Boolean Scalar)
                _twainSession.EnableDuplexScanning = isDuplex;
            }
            catch (System.Exception ex)
            {
                // Reports the failure and carries on, so the resolution and capabilities are still
                // applied.
                Utils.DisplayErrorMsgBox("Setting enable duplex mode failed: " + ex.Message);
                // Exception would probably be thrown below when setting the other caps.
            }

            // This assignment has no try block, so an exception here leaves the method before any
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
                // Sends isDuplex as a BOOL capability, repeating the session-level duplex choice
                // at the capability level.
                _twainSession.SetCapability(objCapability, TwainSetCapabilityMode.Default);
            }
            catch (System.Exception ex)
            {
                Utils.DisplayErrorMsgBox("Setting Duplex failed: " + ex.Message);
            }
            

            try
            {
                // Setting TWAIN_CAPABILITY = ICAP_AUTOSCAN = 4112 with Value as TRUE (type Boolean)
                objCapability = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAP_AUTOSCAN, TwainContainerType.TWON_ONEVALUE, TwainItemType.BOOL, true);
                _twainSession.SetCapability(objCapability, TwainSetCapabilityMode.Default);
            }
            catch (System.Exception ex)
            {
                Utils.DisplayErrorMsgBox("Setting Auto Scan failed: " + ex.Message);
            }

            try
            {
                // TWFF_TIFF is sent as UINT16, the type the file format capability is given here.
                objCapability = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAP_FILEFORMAT, TwainContainerType.TWON_ONEVALUE, TwainItemType.UINT16, TwainCapabilityValue.TWFF_TIFF);
                _twainSession.SetCapability(objCapability, TwainSetCapabilityMode.Default);
            }
            catch (System.Exception ex)
            {
                Utils.DisplayErrorMsgBox("Setting Tiff format failed: " + ex.Message);
            }

            try
            {
                // Pixel type is set to black-and-white before the flavor and the compression that
                // follow.
                objCapability = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAP_PIXELTYPE, TwainContainerType.TWON_ONEVALUE, TwainItemType.UINT16, TwainCapabilityValue.TWPT_BW);
                _twainSession.SetCapability(objCapability, TwainSetCapabilityMode.Default);
            }
            catch (System.Exception ex)
            {
                Utils.DisplayErrorMsgBox("Setting B/W Pixel Type failed: " + ex.Message);
            }


            try
            {
                // Vanilla flavor is the TWAIN default of 0 meaning black, unlike chocolate.
                objCapability = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAP_PIXELFLAVOR, TwainContainerType.TWON_ONEVALUE, TwainItemType.UINT16, TwainCapabilityValue.TWPF_VANILLA);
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
                // Group 4 compression is a bitonal scheme, matching the black-and-white pixel type
                // requested above.
                objCapability = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAP_COMPRESSION, TwainContainerType.TWON_ONEVALUE, TwainItemType.UINT16, TwainCapabilityValue.TWCP_GROUP4);
                _twainSession.SetCapability(objCapability, TwainSetCapabilityMode.Default);
            }
            catch (System.Exception ex)
            {
                Utils.DisplayErrorMsgBox("Setting image compression format failed: " + ex.Message);
            }


            try
            {
                // Auto brightness is enabled before the fixed brightness below is sent.
                objCapability = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAP_AUTOBRIGHT, TwainContainerType.TWON_ONEVALUE, TwainItemType.BOOL, true);
                _twainSession.SetCapability(objCapability, TwainSetCapabilityMode.Default);
            }
            catch (System.Exception ex)
            {
                Utils.DisplayErrorMsgBox("Setting image auto bright failed: " + ex.Message);
            }

            try
            {
                // Brightness 0 is sent as UINT32; in TWAIN's brightness range this is the neutral
                // midpoint.
                objCapability = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAP_BRIGHTNESS, TwainContainerType.TWON_ONEVALUE, TwainItemType.UINT32, 0);
                _twainSession.SetCapability(objCapability, TwainSetCapabilityMode.Default);
            }
            catch (System.Exception ex)
            {
                Utils.DisplayErrorMsgBox("Setting image brightness failed: " + ex.Message);
            }
            
            // Disposes the capability object that objCapability holds at this point.
            objCapability.Dispose();
        }

        /// <summary>
        /// No device state is queried; the result is fixed at true.
        /// </summary>
        public override bool IsScannerOnline()
        {
            return true;
        }
    }
}
