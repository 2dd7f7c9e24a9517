/*
 * Decides whether a scanned image has check-sized, landscape dimensions by converting pixels to
 * inches with each axis's own resolution and comparing them with fixed bounds. IsImageACheck
 * returns yes or no from raw numbers; ValidateCheck reads a RasterImage and reports the first rule
 * that fails.
 */
using Leadtools;

namespace Bank.Remittance.Web.RMS.WeldeRia.ImageScan {
    public static class ImageValidator {
        #region My Code

        /// <summary>
        /// The comparisons are strict, so a size exactly on a bound is accepted.
        /// </summary>
        private static float MIN_CHECK_HEIGHT_INCHES = 2.144f;
        private static float MIN_CHECK_WIDTH_INCHES = 4.108f;
        private static float MAX_CHECK_HEIGHT_INCHES = 4.558f;
        private static float MAX_CHECK_WIDTH_INCHES = 9.449f;

        #endregion

        public static float PixelsToInches(int dotsPerInch, int pixels) {
            // The float cast avoids integer division; for example, 1000 pixels at 200 dpi gives
            // 5.0 inches.
            return pixels / (float) dotsPerInch;
        }

        /// <summary>
        /// Example: 1200 by 2400 pixels at 300 dpi gives 4.0 by 8.0 inches, which is inside all
        /// four bounds. An image with equal height and width passes the orientation test.
        /// </summary>
        public static bool IsImageACheck(int imgHeight, int imgWidth, int xRes, int yRes) {
            if (imgHeight > imgWidth) { // Check images shouldn't be portrait
                return false;
            }

            float imageHeightInches = PixelsToInches(yRes, imgHeight);
            float imageWidthInches = PixelsToInches(xRes, imgWidth);

            if (imageHeightInches > MAX_CHECK_HEIGHT_INCHES
             || imageWidthInches > MAX_CHECK_WIDTH_INCHES
             || imageHeightInches < MIN_CHECK_HEIGHT_INCHES
             || imageWidthInches < MIN_CHECK_WIDTH_INCHES) {
                return false;
            }

            return true;
        }

        public static CheckImageError ValidateCheck(RasterImage image) {
            // Returns before the conversions below, so they never divide by a zero resolution.
            if (image.BitsPerPixel == 0 || image.XResolution == 0 || image.YResolution == 0) {
                return CheckImageError.NoDpi;
            }

            float imageHeightInches = PixelsToInches(image.YResolution, image.Height);
            float imageWidthInches = PixelsToInches(image.XResolution, image.Width);

            // The size checks run before the orientation check, so an out-of-range portrait image
            // reports TooLarge or TooSmall, not WrongOrientation.
            if (imageHeightInches > MAX_CHECK_HEIGHT_INCHES || imageWidthInches > MAX_CHECK_WIDTH_INCHES) {
                return CheckImageError.TooLarge;
            }

            if (imageHeightInches < MIN_CHECK_HEIGHT_INCHES || imageWidthInches < MIN_CHECK_WIDTH_INCHES) {
                return CheckImageError.TooSmall;
            }

            if (image.Height > image.Width) { // Check images shouldn't be portrait
                return CheckImageError.WrongOrientation;
            }

            else {
                return CheckImageError.NoErrors;
            }
        }
    }
}
