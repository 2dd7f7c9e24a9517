// Stand-in for the Leadtools imaging SDK (not available here): a scanned page and its TIFF encoder,
// with only the members that the library and the agent call.
using System.Drawing;
using System.IO;

namespace Leadtools
{
    public class RasterImage
    {
        public RasterImage(Bitmap bitmap, int bitsPerPixel, int xResolution, int yResolution)
        {
            Bitmap = bitmap;
            BitsPerPixel = bitsPerPixel;
            XResolution = xResolution;
            YResolution = yResolution;
        }

        internal Bitmap Bitmap { get; }
        public int BitsPerPixel { get; }
        public int XResolution { get; }
        public int YResolution { get; }
        public int Width => Bitmap.Width;
        public int Height => Bitmap.Height;
    }
}

namespace Leadtools.Codecs
{
    public enum RasterImageFormat
    {
        Tif
    }

    public class RasterCodecs
    {
        /// <summary>Writes the image to the stream as TIFF, carrying its resolution.</summary>
        public void Save(RasterImage image, Stream stream, RasterImageFormat format)
        {
            Feeder.ToTiff(image.Bitmap, image.XResolution).CopyTo(stream);
        }
    }
}
