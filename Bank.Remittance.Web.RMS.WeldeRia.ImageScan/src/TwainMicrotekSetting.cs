/*
 * Prepares a scanner's TWAIN session for black-and-white capture. ApplySettings sets duplex and
 * resolution on the session, then sends nine single-value capabilities, each built by
 * TwainHelper.SetCustomCapability and passed to SetCapability. Every step but resolution has its
 * own try, so a rejected setting is reported through Utils.DisplayErrorMsgBox and, if that call
 * returns, the later steps still run. The supported-capability list from the base class is not
 * checked first.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Windows.Forms;
using System.Drawing;
using Leadtools;
using Leadtools.Twain;

namespace Bank.Remittance.Web.RMS.WeldeRia.ImageScan
{
    /// <summary>
    /// Settings for this scanner model: border detection, a fixed threshold, duplex, Group 4 TIFF
    /// black-and-white output, deskew and brightness 0. It sets no transfer count and no MICR.
    /// </summary>
    public class TwainMicrotekSetting : TwainSettingBase
    {
        /// <summary>
        /// With no session, ApplySettings cannot work until the Session setter supplies one, which
        /// also loads the supported capability list.
        /// </summary>
        public TwainMicrotekSetting()
        { }
        /// <summary>
        /// Passing the session here makes the base class query its supported capabilities during
        /// construction.
        /// </summary>
        public TwainMicrotekSetting(TwainSession twainSession) : base(twainSession)
        { }

        /// <summary>
        /// Earlier settings stay applied when a later step fails, and nothing is returned to show
        /// which steps worked.
        /// </summary>
        public override void ApplySettings(int maxCount, bool isDuplex, int scannerResolution)
        {
            // This first object only keeps cap assigned before the tries run; the first successful
            // build replaces it.
            TwainCapability cap = new TwainCapability();
            // Horizontal and vertical values are equal, so a scannerResolution of 300 becomes
            // SizeF(300, 300).
            SizeF res = new SizeF(scannerResolution, scannerResolution);
            // This is the session-level duplex switch; the DUPLEXENABLED capability later carries
            // the same isDuplex value.
            try
            { _twainSession.EnableDuplexScanning = isDuplex; }
            catch (Exception ex)
            { Utils.DisplayErrorMsgBox("Setting enable duplex mode failed: " + ex.Message); }

            // Unlike the other steps this assignment has no try, so if the driver rejects the
            // resolution the call throws straight to the caller and none of the following
            // capabilities are sent.
            _twainSession.Resolution = res;

            try
            {
                // Border detection is always on, whatever the arguments.
                cap = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAPAUTOMATICBORDERDETECTION,
                                                    TwainContainerType.Onevalue,
                                                    TwainItemType.BOOL,
                                                    true);
                _twainSession.SetCapability(cap, TwainSetCapabilityMode.Default);
            }
            catch (Exception ex)
            { Utils.DisplayErrorMsgBox("Setting Border detection failed: " + ex.Message); }

            // The threshold is the dividing line between black and white when pixels are reduced
            // to 1 bit; 115 is sent before the pixel type is set to black and white below.
            try
            {
                // Threshold 115 is passed as a boxed int under a FIX32 item type; the library is
                // trusted to convert it.
                cap = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAPTHRESHOLD,
                                                        TwainContainerType.Onevalue,
                                                        TwainItemType.FIX32,
                                                        115);
                _twainSession.SetCapability(cap, TwainSetCapabilityMode.Default);
            }
            catch (Exception ex)
            { Utils.DisplayErrorMsgBox("Setting Image threshold failed: " + ex.Message); }

            try
            {
                // The isDuplex argument goes in again, this time as a BOOL capability, so the
                // driver's duplex setting matches the session flag.
                cap = TwainHelper.SetCustomCapability(TwainCapabilityType.DUPLEXENABLED,
                                                      TwainContainerType.Onevalue,
                                                      TwainItemType.BOOL,
                                                      isDuplex);
                _twainSession.SetCapability(cap, TwainSetCapabilityMode.Default);
            }
            catch (Exception ex)
            { Utils.DisplayErrorMsgBox("Setting Duplex failed: " + ex.Message); }

            try
            {
                // Sets TIFF as the file format, declared UINT16 as this enumerated capability
                // expects.
                cap = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAPIMAGEFILEFORMAT,
                                                      TwainContainerType.Onevalue,
                                                      TwainItemType.UINT16,
                                                      TwainCapabilityValue.ICAPIMAGEFILEFORMAT_TIFF);
                _twainSession.SetCapability(cap, TwainSetCapabilityMode.Default);
            }
            catch (Exception ex)
            { Utils.DisplayErrorMsgBox("Setting Tiff format failed: " + ex.Message); }

            try
            {
                // Black and white gives 1-bit pixels, which both the threshold above and the Group
                // 4 compression below act on.
                cap = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAPPIXELTYPE,
                                                      TwainContainerType.Onevalue,
                                                      TwainItemType.UINT16,
                                                      TwainCapabilityValue.TWPT_BW);
                _twainSession.SetCapability(cap, TwainSetCapabilityMode.Default);
            }
            catch (Exception ex)
            { Utils.DisplayErrorMsgBox("Setting B/W Pixel Type failed: " + ex.Message); }

            try
            {
                // With chocolate flavor a zero pixel is the darkest shade, so a 0 bit means black
                // in the output.
                cap = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAPPIXELFLAVOR,
                                                      TwainContainerType.Onevalue,
                                                      TwainItemType.UINT16,
                                                      TwainCapabilityValue.ICAPPIXELFLAVOR_CHOCOLATE);
                _twainSession.SetCapability(cap, TwainSetCapabilityMode.Default);
            }
            catch (Exception ex)
            { Utils.DisplayErrorMsgBox("Setting Pixel flavor failed: " + ex.Message); }

            try
            {
                cap = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAPAUTOMATICDESKEW,
                                                        TwainContainerType.Onevalue,
                                                        TwainItemType.BOOL,
                                                        true);
                _twainSession.SetCapability(cap, TwainSetCapabilityMode.Default);
            }
            catch (Exception ex)
            { Utils.DisplayErrorMsgBox("Setting Deskew failed: " + ex.Message); }

            try
            {
                // Group 4, which is CCITT T.6 compression, encodes only bilevel images, so it
                // depends on the black-and-white pixel type set earlier.
                cap = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAPCOMPRESSION,
																TwainContainerType.Onevalue,
																TwainItemType.UINT16,
																TwainCapabilityValue.ICAPCOMPRESSION_GROUP4);
                _twainSession.SetCapability(cap, TwainSetCapabilityMode.Default);
            }
            catch (Exception ex)
            { Utils.DisplayErrorMsgBox("Setting image compression format failed: " + ex.Message); }

            try
            {
                // Brightness 0 sits in the middle of TWAIN's brightness scale of -1000 to 1000, so
                // no adjustment is requested.
                cap = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAPBRIGHTNESS,
                                                      TwainContainerType.Onevalue,
                                                      TwainItemType.UINT32,
                                                      0);
                _twainSession.SetCapability(cap, TwainSetCapabilityMode.Default);
            }
            catch (Exception ex)
            { Utils.DisplayErrorMsgBox("Setting image brightness failed: " + ex.Message); }

            // Only the last capability made is disposed; any earlier one created by
            // SetCustomCapability is not. If a step throws, this line is never reached.
            cap.Dispose();
        }
    }
}
