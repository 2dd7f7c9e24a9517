/*
 * Carries one scanned item's front and rear image bytes, dimensions and resolutions plus its MICR
 * text, and derives a MICR confidence score.
 */
namespace Bank.Remittance.Web.RMS.WeldeRia.ImageScan
{
    public class ImageData
    {
        public int FImageHeight { get; set; }
        public int FImageWidth { get; set; }
        public float FHorizontalResoultion { get; set; }
        public float FVerticalResolution { get; set; }

        public int RImageHeight { get; set; }
        public int RImageWidth { get; set; }
        public float RHorizontalResoultion { get; set; }
        public float RVerticalResolution { get; set; }

        public byte[] FrontImageData { get; set; }
        public byte[] RearImageData { get; set; }

        public bool ErrorInMicr { get; set; }

        /// <summary>
        /// Scores 100 only for non-empty MICR text of at most 128 characters with ErrorInMicr
        /// false; for example, 129 characters give 0.
        /// </summary>
        public int MicrConfidence { get { return (!string.IsNullOrEmpty(this.Micr) && this.Micr.Length > 0 && this.Micr.Length <= 128 && ErrorInMicr == false) ? 100 : 0; } }

        public string Micr { get; set; }

    }
}
