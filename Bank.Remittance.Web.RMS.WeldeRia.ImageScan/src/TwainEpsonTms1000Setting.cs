/*
 * TWAIN settings for one scanner type built on TwainSettingBase: applying settings does nothing,
 * the MICR codeline is always empty with confidence 0, and only the MICR support check talks to
 * the driver.
 */
using System;
using System.Web;
using System.Web.Security;
using Leadtools;
using Leadtools.Twain;

namespace Bank.Remittance.Web.RMS.WeldeRia.ImageScan
{
    public class TwainEpsonTms1000Setting : TwainSettingBase
    {
        public TwainEpsonTms1000Setting()
        { }

        public TwainEpsonTms1000Setting(TwainSession twainSession) : base(twainSession)
        { }

        public override void ApplySettings(int maxCount, bool isDuplex, int scannerResolution)
        {
        }

        /// <summary>
        /// Thin static wrappers that forward to NativeMethods.
        /// </summary>
        public static IntPtr GlobalLock(IntPtr handle) { return NativeMethods.GlobalLock(handle); }
        public static bool GlobalUnlock(IntPtr handle) { return NativeMethods.GlobalUnlock(handle); }

        public override bool IsMicrReadSupported()
        {
            bool retVal = false;
            try
            {
                TwainCapability cap;
                cap = _twainSession.GetCapability(TwainCapabilityType.MICRENABLED,
                                                   TwainGetCapabilityMode.Default);
                // Treats the value as true when its text matches "true" in any case, so a boxed
                // bool or a string value both work.
                if (cap != null && cap.Information.ContainerType == TwainContainerType.Onevalue)
                {
                    retVal = cap.OneValueCapability.Value.ToString().ToLower().Equals("true");
                }
            }
            catch (Exception ex)
            {
                // DisplayErrorMsgBox throws after showing the box, so a failure propagates instead
                // of returning false.
                Utils.DisplayErrorMsgBox("IsMicrReadSupported failed: " + ex.Message);
            }
            return retVal;
        }

        public override string MicrCodeline(TwainSession ts, out int micrConfidence)
        {
            micrConfidence = 0;
            return "";
        }
    }
}
