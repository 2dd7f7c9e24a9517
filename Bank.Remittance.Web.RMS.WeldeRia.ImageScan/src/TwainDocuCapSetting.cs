/*
 * Prepares a scanner's TWAIN session for black-and-white capture. ApplySettings sets duplex and
 * resolution on the session, then sends a fixed series of single-value capabilities, each built by
 * TwainHelper.SetCustomCapability and passed to SetCapability. Every step except resolution has
 * its own try, so a rejected setting is reported through Utils.DisplayErrorMsgBox and, if that
 * call returns, the next step still runs. The capability list the base class queried is never
 * consulted here, so an unsupported capability shows up only as a failure report.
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
    /// Settings for this scanner model: border detection, duplex, Group 4 TIFF black-and-white
    /// output, deskew and brightness 0. There is no threshold, transfer count or MICR.
    /// </summary>
    public class TwainDocuCapSetting : TwainSettingBase
    {
        /// <summary>
        /// Leaves the session null, so Session must be set before ApplySettings; otherwise the
        /// duplex step reports a null-reference failure and, if that report returns, the resolution
        /// assignment throws.
        /// </summary>
        public TwainDocuCapSetting()
        { }
        /// <summary>
        /// The base constructor stores the session and asks it at once for its supported
        /// capabilities, which fills the list that IsCapabilitySupported searches.
        /// </summary>
        public TwainDocuCapSetting(TwainSession twainSession) : base(twainSession)
        { }
        /// <summary>
        /// Nothing is rolled back, so a setting that succeeds stays applied on the driver even when
        /// a later step fails.
        /// </summary>
        public override void ApplySettings(int maxCount, bool isDuplex, int scannerResolution)
        {
            // This first object only keeps cap assigned before the tries run; the first successful
            // build replaces it.
            TwainCapability cap = new TwainCapability();
            // Both axes take the same value, so a scannerResolution of 200 gives SizeF(200, 200).
            SizeF res = new SizeF(scannerResolution, scannerResolution);
            // isDuplex is applied twice: here through the session property, and again further down
            // as the DUPLEXENABLED capability.
            try
            { _twainSession.EnableDuplexScanning = isDuplex; }
            catch (Exception ex)
            { Utils.DisplayErrorMsgBox("Setting enable duplex mode failed: " + ex.Message); }

            // Resolution is set outside any try, so a failure here goes straight to the caller.
            _twainSession.Resolution = res;

            try
            {
                // Border detection is always requested as true, and no argument can switch it off.
                cap = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAPAUTOMATICBORDERDETECTION,
                                                    TwainContainerType.Onevalue,
                                                    TwainItemType.BOOL,
                                                    true);
                _twainSession.SetCapability(cap, TwainSetCapabilityMode.Default);
            }
            catch (Exception ex)
            { Utils.DisplayErrorMsgBox("Setting Border detection failed: " + ex.Message); }

            try
            {
                // Sends the same isDuplex value as a one-value BOOL capability, so the item type
                // matches the bool argument.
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
                // TIFF is requested as the file format, with the enumeration value declared as
                // UINT16, the type this capability takes.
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
                // The black-and-white pixel type yields 1-bit images, which is the only kind the
                // Group 4 compression below can encode.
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
                // Chocolate flavor makes a zero pixel the darkest shade, so a 0 bit is black in
                // this 1-bit output.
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
                // The driver is asked to straighten skewed pages itself, whatever the arguments.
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
                // Group 4 is CCITT T.6 compression for bilevel images, and it keeps the
                // black-and-white TIFF pages small.
                cap = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAPCOMPRESSION,
                                                      TwainContainerType.Onevalue,
                                                      TwainItemType.UINT16,
                                                      TwainCapabilityValue.ICAPCOMPRESSION_GROUP4);
                _twainSession.SetCapability(cap, TwainSetCapabilityMode.Default);
            }
            catch (Exception ex)
            { Utils.DisplayErrorMsgBox("Setting image compression format failed: " + ex.Message); }

            // Brightness 0 is the neutral middle of TWAIN's brightness range, so no lightening or
            // darkening is asked for.
            try
            {
                // Brightness 0 is a boxed int under a UINT32 item type.
                cap = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAPBRIGHTNESS,
                                                      TwainContainerType.Onevalue,
                                                      TwainItemType.UINT32,
                                                      0);
                _twainSession.SetCapability(cap, TwainSetCapabilityMode.Default);
            }
            catch (Exception ex)
            { Utils.DisplayErrorMsgBox("Setting image brightness failed: " + ex.Message); }
            // Only the last capability made is disposed, and this line is skipped if any step
            // throws.
            cap.Dispose();
        }
    }
}
