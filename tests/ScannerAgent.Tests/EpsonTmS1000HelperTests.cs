/*
 * Drives EpsonTM_S1000Helper against a temporary TestFeeder folder, which the helper finds through
 * SCANNER_FEEDER. Each test calls Initialize before Scan and reads the results from Images, one
 * ImageData per cheque in feeder order. The last test shows Initialize failing when the variable
 * is unset or names a folder that does not exist.
 */
using Bank.Remittance.Web.RMS.WeldeRia.ImageScan;
using System;
using System.IO;
using Xunit;

namespace ScannerAgent.Tests
{
    public class EpsonTmS1000HelperTests
    {
        [Fact]
        public void InitializeAndScan_CollectEachChequesImagesAndMicr()
        {
            // Cheque 1 is 830 × 440 with a MICR file; cheque 2 has none, so its MICR fields take
            // the unread values checked below.
            using (new TestFeeder().AddCheque("1", 830, 440, "<12345< 678>").AddCheque("2", 300, 140))
            {
                var helper = new EpsonTM_S1000Helper();
                string message = "";
                Assert.Equal(ScannerError.NoError, helper.Initialize(ref message));
                Assert.Equal(ScanResult.ScanSuccessful, helper.Scan());

                Assert.Equal(2, helper.Images.Count);
                ImageData first = helper.Images[0], second = helper.Images[1];
                Assert.Equal("<12345< 678>", first.Micr);
                Assert.False(first.ErrorInMicr);
                Assert.Equal(100, first.MicrConfidence);
                // The front keeps the PNG's pixel size and is reported at 200 dpi in both
                // directions.
                Assert.Equal(new[] { 830, 440, 200, 200 }, new[] { first.FImageWidth, first.FImageHeight, (int)first.FHorizontalResoultion, (int)first.FVerticalResolution });
                Assert.Equal(new[] { 300, 140 }, new[] { second.RImageWidth, second.RImageHeight });
                // The stored image is not the source PNG: the rear starts with these four bytes,
                // which the agent's tests expect of every image too.
                Assert.Equal(new byte[] { 0x49, 0x49, 0x2A, 0x00 }, new ArraySegment<byte>(first.RearImageData, 0, 4));
                Assert.True(second.FrontImageData.Length > 0);
                Assert.Equal("", second.Micr);
                Assert.True(second.ErrorInMicr);
                Assert.Equal(0, second.MicrConfidence);
            }
        }

        [Fact]
        public void Scan_ReportsAnEmptyFeeder()
        {
            using (new TestFeeder())
            {
                var helper = new EpsonTM_S1000Helper();
                string message = "";
                Assert.Equal(ScannerError.NoError, helper.Initialize(ref message));
                Assert.Equal(ScanResult.ChecksNotLoaded, helper.Scan());
                Assert.Empty(helper.Images);
            }
        }

        [Fact]
        public void Initialize_ReportsAMissingDriverOrDevice()
        {
            using (var feeder = new TestFeeder())
            {
                string message = "";
                // With the variable removed the helper finds no feeder at all and reports
                // ScannerNotInstalled; the feeder's Dispose still restores the earlier value.
                Environment.SetEnvironmentVariable("SCANNER_FEEDER", null);
                Assert.Equal(ScannerError.ScannerNotInstalled, new EpsonTM_S1000Helper().Initialize(ref message));

                Environment.SetEnvironmentVariable("SCANNER_FEEDER", Path.Combine(feeder.Folder, "absent"));
                Assert.Equal(ScannerError.InitializationError, new EpsonTM_S1000Helper().Initialize(ref message));
                Assert.StartsWith("Unable to connect to printer", message);
            }
        }
    }
}
