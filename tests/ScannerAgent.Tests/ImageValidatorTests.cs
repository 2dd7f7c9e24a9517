/*
 * Pins down ImageValidator's size and orientation rules with images whose inch sizes are easy to
 * work out, pixels divided by dots per inch. IsImageACheck gets the numbers directly, while
 * ValidateCheck gets a RasterImage that the Validate helper builds from a blank Bitmap.
 */
using Bank.Remittance.Web.RMS.WeldeRia.ImageScan;
using Leadtools;
using System.Drawing;
using Xunit;

namespace ScannerAgent.Tests
{
    public class ImageValidatorTests
    {
        [Fact]
        public void IsImageACheck_AcceptsLandscapeChequesWithinInclusiveLimits()
        {
            // At 1000 dpi the pixel counts are the limits in thousandths of an inch.
            Assert.True(ImageValidator.IsImageACheck(2144, 4108, 1000, 1000));
            // The first argument is divided by the fourth and must lie in 2.144–4.558 in, the
            // second by the third in 4.108–9.449 in, both ends included.
            Assert.True(ImageValidator.IsImageACheck(4558, 9449, 1000, 1000));
            Assert.False(ImageValidator.IsImageACheck(2143, 4108, 1000, 1000));
            Assert.False(ImageValidator.IsImageACheck(2144, 4107, 1000, 1000));
            Assert.False(ImageValidator.IsImageACheck(4559, 9449, 1000, 1000));
            Assert.False(ImageValidator.IsImageACheck(4558, 9450, 1000, 1000));
            // Width is scaled by the horizontal resolution, height by the vertical one.
            Assert.True(ImageValidator.IsImageACheck(250, 1200, 200, 100));
            // Swapping the resolutions makes the first value 250 / 200 = 1.25 in, below the 2.144
            // floor.
            Assert.False(ImageValidator.IsImageACheck(250, 1200, 100, 200));
            // Portrait fails whatever its size.
            Assert.False(ImageValidator.IsImageACheck(450, 430, 100, 100));
        }

        [Fact]
        public void ValidateCheck_GivesEachErrorAndTestsSizeBeforeOrientation()
        {
            // 1200 × 250 at 200 × 100 dpi is 6 × 2.5 in; swapping the resolutions makes the width
            // 12 in.
            Assert.Equal(CheckImageError.NoErrors, Validate(1200, 250, 24, 200, 100));
            Assert.Equal(CheckImageError.TooLarge, Validate(1200, 250, 24, 100, 200));
            // A zero third value gives NoDpi although 600 × 250 at 100 dpi would be 6 × 2.5 in.
            Assert.Equal(CheckImageError.NoDpi, Validate(600, 250, 0, 100, 100));
            Assert.Equal(CheckImageError.TooLarge, Validate(1000, 250, 24, 100, 100));
            Assert.Equal(CheckImageError.TooSmall, Validate(300, 250, 24, 100, 100));
            Assert.Equal(CheckImageError.WrongOrientation, Validate(430, 450, 24, 100, 100));
            // 430 × 500 is portrait, yet its 5 in height is over 4.558, so TooLarge is reported
            // rather than WrongOrientation.
            Assert.Equal(CheckImageError.TooLarge, Validate(430, 500, 24, 100, 100));
        }

        private static CheckImageError Validate(int width, int height, int bitsPerPixel, int xResolution, int yResolution)
        {
            using (var bitmap = new Bitmap(width, height))
                return ImageValidator.ValidateCheck(new RasterImage(bitmap, bitsPerPixel, xResolution, yResolution));
        }
    }
}
