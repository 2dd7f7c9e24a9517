using Bank.Remittance.Web.RMS.WeldeRia.ImageScan;
using Leadtools.Codecs;
using Leadtools.Twain;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ScannerAgentWcfLib
{
    /// <summary>
    /// Scans the cheques in the scanner that the request names and fills the request with their
    /// images, MICR lines and check flags. A failure throws, with a message that says what failed,
    /// and the caller gets it as a fault.
    /// </summary>
    public class ScannerSvc : IScannerSvc
    {
        /// <summary>
        /// The long name under which EpsonTM_S1000Helper opens the Epson device through its bank
        /// driver; every other name is a TWAIN source.
        /// </summary>
        private const string EpsonTmS1000LongName = "TM-S1000U";

        public ImageScanInterface Scan(ImageScanInterface request)
        {
            // Only this exact name, ignoring case, uses the Epson driver; any other name
            // containing TM-S1000 is scanned through TWAIN with TwainEpsonTms1000Setting.
            if (string.Equals(request.ScannerName, EpsonTmS1000LongName, StringComparison.OrdinalIgnoreCase))
                ScanWithEpsonDriver(request);
            else
                ScanWithTwain(request);
            // The same request object is returned, now filled in.
            return request;
        }

        public void GetOptions()
        {
        }

        private static void ScanWithEpsonDriver(ImageScanInterface request)
        {
            IScannerHelper helper = new EpsonTM_S1000Helper();
            string message = string.Empty;
            // The helper fills message; on failure the device is closed before the throw.
            ScannerError error = helper.Initialize(ref message);
            if (error != ScannerError.NoError)
            {
                helper.Close();
                throw new InvalidOperationException("Initializing " + request.ScannerName + " failed: " + error + (message.Length > 0 ? ": " + message : ""));
            }

            ScanResult result = helper.Scan();
            if (result != ScanResult.ScanSuccessful)
                throw new InvalidOperationException("Scanning with " + request.ScannerName + " failed: " + result);

            List<ImageData> images = helper.Images;
            // The arrays run in parallel: index i is the same cheque in each.
            request.FrontImages = images.Select(image => image.FrontImageData).ToArray();
            request.RearImages = images.Select(image => image.RearImageData).ToArray();
            request.Micr = images.Select(image => image.Micr).ToArray();
            request.MicrConfidence = images.Select(image => image.MicrConfidence).ToArray();
            // With detection off every flag is false; otherwise each flag comes from the front
            // image's size and resolution.
            request.IsCheckImage = images.Select(image => request.AutomaticCheckDetection
                && ImageValidator.IsImageACheck(image.FImageHeight, image.FImageWidth, (int)image.FHorizontalResoultion, (int)image.FVerticalResolution)).ToArray();
        }

        private static void ScanWithTwain(ImageScanInterface request)
        {
            TwainSession session = new TwainSession();
            try
            {
                session.Startup(IntPtr.Zero, "ScannerAgentWcf");
                session.SelectSource(request.ScannerName);

                TwainSettingBase setting = CreateSetting(request.ScannerName);
                // The session must be set before the checks below, which query the scanner through
                // it.
                setting.Session = session;
                if (!setting.IsScannerOnline())
                    throw new InvalidOperationException("Scanner " + request.ScannerName + " is not online.");
                if (!setting.IsFeederLoaded())
                    throw new InvalidOperationException("No cheques are loaded in the feeder of " + request.ScannerName + ".");
                request.ScannerSerial = setting.GetScannerSerial();
                setting.ApplySettings(0, true, TwainSettingBase.CHECK_RESOLUTION_VALUE);
                bool readMicr = setting.IsMicrReadSupported();

                var fronts = new List<byte[]>();
                var rears = new List<byte[]>();
                var micrs = new List<string>();
                var confidences = new List<int>();
                var isCheckImage = new List<bool>();
                // With duplex on, pages alternate front and rear, so pages 0, 1, 2, 3 give front,
                // rear, front, rear; with it off every page is a front and RearImages stays empty.
                var codecs = new RasterCodecs();
                int page = 0;
                session.AcquirePage += (sender, e) =>
                {
                    bool isRear = session.EnableDuplexScanning && page % 2 == 1;
                    page++;
                    using (var stream = new MemoryStream())
                    {
                        codecs.Save(e.Image, stream, RasterImageFormat.Tif);
                        (isRear ? rears : fronts).Add(stream.ToArray());
                    }
                    if (isRear)
                        return;

                    int confidence = 0;
                    // Read on the front page, while the driver's extra image information still
                    // belongs to this cheque; confidence stays 0 when MICR is not read.
                    micrs.Add(readMicr ? setting.MicrCodeline(session, out confidence) : string.Empty);
                    confidences.Add(confidence);
                    isCheckImage.Add(request.AutomaticCheckDetection && ImageValidator.ValidateCheck(e.Image) == CheckImageError.NoErrors);
                };
                // The lists are read only after Acquire returns.
                session.Acquire();

                request.FrontImages = fronts.ToArray();
                request.RearImages = rears.ToArray();
                request.Micr = micrs.ToArray();
                request.MicrConfidence = confidences.ToArray();
                request.IsCheckImage = isCheckImage.ToArray();
            }
            finally
            {
                // In finally, so a throw at any step still ends the session.
                session.Shutdown();
            }
        }

        /// <summary>
        /// Picks the settings class by a word of the scanner's name, case-insensitive; a scanner
        /// with none of them gets the default settings.
        /// </summary>
        private static TwainSettingBase CreateSetting(string scannerName)
        {
            // The first match wins, so a name containing both BUIC and MICROTEK gets the BUIC
            // settings; a null name throws here.
            string name = scannerName.ToUpperInvariant();
            if (name.Contains("BUIC")) return new TwainBuicSetting();
            if (name.Contains("DOCUCAP")) return new TwainDocuCapSetting();
            if (name.Contains("DS-760")) return new TwainEpsonDS760Setting();
            if (name.Contains("TM-S1000")) return new TwainEpsonTms1000Setting();
            if (name.Contains("MICROEX")) return new TwainMicroExSetting();
            if (name.Contains("MICROTEK")) return new TwainMicrotekSetting();
            if (name.Contains("UNISYS")) return new TwainUnisysSetting();
            return new TwainSettingBase();
        }
    }
}
