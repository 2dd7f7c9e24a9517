/*
 * Drives one scanner type through TWAIN. ApplySettings pushes duplex, resolution and a fixed set
 * of capabilities (border detection, auto scan and feed, TIFF with Group 4 compression, black and
 * white pixels, deskew, transfer count and MICR) into the session. IsMicrReadSupported asks the
 * driver whether MICR is on, and MicrCodeline pulls the MICR text from the session's extended
 * image information. Errors are routed through Utils.DisplayErrorMsgBox, which shows a box and
 * then throws, so any failure stops the current method. The static Global wrappers give
 * MicrCodeline access to the driver-allocated memory handle.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using Leadtools;
using Leadtools.Twain;

namespace Bank.Remittance.Web.RMS.WeldeRia.ImageScan
{
    public class TwainUnisysSetting : TwainSettingBase
    {
        public TwainUnisysSetting()
        { }
        public TwainUnisysSetting(TwainSession twainSession) : base(twainSession)
        { }

        /// <summary>
        /// Applies settings in a fixed order. Every catch calls DisplayErrorMsgBox, which throws,
        /// so the first failing step shows a box and ends the method and the steps after it are not
        /// applied. For example, if border detection is refused, auto scan, auto feed, format,
        /// pixel type, flavor, deskew, compression, transfer count and MICR stay as the driver had
        /// them.
        /// </summary>
        public override void ApplySettings(int maxCount, bool isDuplex, int scannerResolution)
        {
            TwainCapability cap = new TwainCapability();
            // The same value is used for both axes, so 200 gives 200 by 200 dpi.
            SizeF res = new SizeF(scannerResolution, scannerResolution);
            try
            { _twainSession.EnableDuplexScanning = isDuplex; }
            catch (Exception ex)
            { Utils.DisplayErrorMsgBox("Setting enable duplex mode failed: " + ex.Message); }

            // Set outside any try, so a failure here propagates as the session's own exception
            // without a message box.
            _twainSession.Resolution = res;

            try
            {
                // Duplex is also set as a raw capability after the session property, so the driver
                // gets it both ways.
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
                cap = TwainHelper.SetCustomCapability(TwainCapabilityType.AUTOSCAN,
                                                      TwainContainerType.Onevalue,
                                                      TwainItemType.BOOL,
                                                      true);
                _twainSession.SetCapability(cap, TwainSetCapabilityMode.Default);
            }
            catch (Exception ex)
            { Utils.DisplayErrorMsgBox("Setting Auto Scan failed: " + ex.Message); }

            try
            {
                cap = TwainHelper.SetCustomCapability(TwainCapabilityType.AUTOFEED,
                                                      TwainContainerType.Onevalue,
                                                      TwainItemType.BOOL,
                                                      true);
                _twainSession.SetCapability(cap, TwainSetCapabilityMode.Default);
            }
            catch (Exception ex)
            { Utils.DisplayErrorMsgBox("Setting Auto Feed failed: " + ex.Message); }

            try
            {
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
                // Chocolate flavor means a zero pixel is black, per the TWAIN pixel flavor values.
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
                cap = TwainHelper.SetCustomCapability(TwainCapabilityType.ICAPCOMPRESSION,
                                                      TwainContainerType.Onevalue,
                                                      TwainItemType.UINT16,
                                                    TwainCapabilityValue.ICAPCOMPRESSION_GROUP4);
                _twainSession.SetCapability(cap, TwainSetCapabilityMode.Default);
            }
            catch (Exception ex)
            { Utils.DisplayErrorMsgBox("Setting image compression format failed: " + ex.Message); }
               
            // When maxCount is zero or less the count stays -1, TWAIN's count for all pages, meaning
            // there is no fixed limit on transfers.
            int countExpected = -1;
            // Duplex doubles the count because each document gives a front and a rear image:
            // maxCount 25 with duplex on asks for 50 transfers.
            if (maxCount > 0)
            {
                countExpected = maxCount;
                // Reads the duplex state back from the session rather than using isDuplex, so the
                // count follows what the session reports.
                if (_twainSession.EnableDuplexScanning)
                    countExpected *= 2;
            }

            try
            {
                // The count is declared as INT16, the capability's own type, while countExpected can
                // be larger, for example 40000 for 20000 duplex documents.
                cap = TwainHelper.SetCustomCapability(TwainCapabilityType.XFERCOUNT,
                                                      TwainContainerType.Onevalue,
                                                      TwainItemType.INT16,
                                                      countExpected);
                _twainSession.SetCapability(cap, TwainSetCapabilityMode.Default);
            }
            catch (Exception ex)
            { Utils.DisplayErrorMsgBox("Setting Transfer Count failed: " + ex.Message); }

            try
            {
                // IsMicrReadSupported reads back this same MICRENABLED capability.
                cap = TwainHelper.SetCustomCapability(TwainCapabilityType.MICRENABLED,
                                                      TwainContainerType.Onevalue,
                                                      TwainItemType.BOOL,
                                                      true);
                _twainSession.SetCapability(cap, TwainSetCapabilityMode.Default);
            }
            catch (Exception ex)
            { Utils.DisplayErrorMsgBox("Enable MICR Codeline failed: " + ex.Message); }
        }

        /// <summary>
        /// Reports whether the driver's MICRENABLED value reads as "true" in any case. The finally
        /// disposes the capability even when the catch throws through DisplayErrorMsgBox, so a
        /// failure reaches the caller as an ApplicationException, not as false.
        /// </summary>
        public override bool IsMicrReadSupported()
        {
            bool retVal = false;
            TwainCapability cap = null;
            try
            {
                cap = _twainSession.GetCapability(TwainCapabilityType.MICRENABLED,
                                                  TwainGetCapabilityMode.Default);
                if (cap != null && cap.Information.ContainerType == TwainContainerType.Onevalue)
                {
                    retVal = cap.OneValueCapability.Value.ToString().ToLower().Equals("true");
                }
            }
            catch (Exception ex)
            {
                Utils.DisplayErrorMsgBox("IsMicrReadSupported failed: " + ex.Message);
            }
            finally
            {
                if (cap != null) cap.Dispose();
            }
            return retVal;
        }

        /// <summary>
        /// Static forwards to NativeMethods, used by MicrCodeline to read and release the driver's
        /// memory handle.
        /// </summary>
        public static IntPtr GlobalLock(IntPtr handle) { return NativeMethods.GlobalLock(handle); }
        public static bool GlobalUnlock(IntPtr handle) { return NativeMethods.GlobalUnlock(handle); }
        public static IntPtr GlobalFree(IntPtr handle) { return NativeMethods.GlobalFree(handle); }

        /// <summary>
        /// Reads the MICR codeline through the given session ts, not the stored one. It returns an
        /// empty string with confidence 0 when the driver reports a nonzero condition code or
        /// returns something other than a UInt32 handle. Otherwise it copies the ANSI text out of
        /// the handle's memory, releases the handle and trims the text.
        /// </summary>
        public override string MicrCodeline(TwainSession ts, out int micrConfidence)
        {
            string retVal = string.Empty;
            micrConfidence = 0;

            IntPtr hPtr = IntPtr.Zero;
            IntPtr Ptr = IntPtr.Zero;

            // Room for exactly one information item, disposed in finally.
            TwainExtraImageInformation info = new TwainExtraImageInformation(1);

            try
            {
                // The request asks for one item whose value comes back as a memory handle;
                // UpdateExtraImageInformation lets the driver fill in the condition code and
                // value.
                info.GetInformation(0).InfoId = (TwainExtendedImage)4675;
                info.GetInformation(0).ItemType = TwainItemType.HANDLE;
                ts.UpdateExtraImageInformation(info);

                TwainInformation information = info.GetInformation(0);
                // A condition code of 0 is TWAIN's success code; any other code leaves the empty
                // result.
                if (information.ConditionCode == 0)
                {
                    information.ItemType = TwainItemType.HANDLE;
                    Object o = information.GetItem(0, 0);
                    if (o is System.UInt32)
                    {
                        UInt32 position = (UInt32)o;
                        // Zero-extends the 32-bit handle value through unsigned types into a
                        // pointer-sized IntPtr.
                        hPtr = (IntPtr)(long)(ulong)(UIntPtr)position;
                        Ptr = GlobalLock(hPtr);

                        // Copies the text up to its first zero byte while the memory is locked;
                        // the handle is then unlocked and freed here, so this method owns its
                        // release.
                        retVal = Marshal.PtrToStringAnsi(Ptr);
                        GlobalUnlock(hPtr);
                        GlobalFree(hPtr);

                        // Clearing the pointers stops finally from unlocking or freeing the handle
                        // again.
                        hPtr = IntPtr.Zero;
                        Ptr = IntPtr.Zero;

                        retVal = retVal.Trim();
                        // Confidence is all or nothing: after trimming, "  0123 " becomes "0123",
                        // 4 characters with no "!", giving 100; an empty result, more than 128
                        // characters or any "!" leaves 0.
                        if (retVal.Length > 0 && retVal.Length <= 128 && !retVal.Contains("!"))
                            micrConfidence = 100;
                    }
                }
            }
            catch (Exception ex)
            {
                // The message adds the stack trace, and DisplayErrorMsgBox then throws, so finally
                // runs and the exception leaves the method.
                string msg = ex.Message + Environment.NewLine;
                msg += ex.StackTrace.ToString();
                Utils.DisplayErrorMsgBox("Micr read failed in TwainUnisysSetting.MicrCodeline: " + msg);
            }
            finally
            {
                // This cleanup runs only when the read failed between the lock and the reset; the
                // driver's handle is then freed here.
                if (Ptr != IntPtr.Zero) { GlobalUnlock(hPtr); Ptr = IntPtr.Zero; }
                if (hPtr != IntPtr.Zero) { GlobalFree(hPtr); hPtr = IntPtr.Zero; }

                if (info != null) info.Dispose();
            }

            return retVal;
        }
    }
}
