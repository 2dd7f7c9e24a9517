// Stand-in support: the feeder folder (SCANNER_FEEDER) that both simulated scanners read.
// Cheque N is N.front.png (or .tif), N.rear.png (or .tif) and optionally N.micr; an optional file
// "serial" holds the device's serial number. Cheques are fed in name order; the folder is left as it is.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Leadtools
{
    internal class FeederCheque
    {
        public string FrontPath;
        public string RearPath;
        public string MicrPath;

        public string Micr => File.Exists(MicrPath) ? File.ReadAllText(MicrPath).TrimEnd('\r', '\n') : null;
    }

    internal static class Feeder
    {
        public static string Folder => Environment.GetEnvironmentVariable("SCANNER_FEEDER");

        public static bool Exists => !string.IsNullOrEmpty(Folder) && Directory.Exists(Folder);

        public static string Serial
        {
            get
            {
                string path = Exists ? Path.Combine(Folder, "serial") : null;
                return path != null && File.Exists(path) ? File.ReadAllText(path).Trim() : null;
            }
        }

        public static List<FeederCheque> Cheques()
        {
            if (!Exists) return new List<FeederCheque>();
            return Directory.GetFiles(Folder, "*.front.*")
                .Where(f => f.EndsWith(".png", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".tif", StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal)
                .Select(f =>
                {
                    string stem = f.Substring(0, f.LastIndexOf(".front.", StringComparison.Ordinal));
                    return new FeederCheque
                    {
                        FrontPath = f,
                        RearPath = new[] { ".rear.png", ".rear.tif" }.Select(ext => stem + ext).FirstOrDefault(File.Exists),
                        MicrPath = stem + ".micr"
                    };
                })
                .ToList();
        }

        /// <summary>Loads an image without keeping its file open.</summary>
        public static Bitmap Load(string path)
        {
            return new Bitmap(new MemoryStream(File.ReadAllBytes(path)));
        }

        /// <summary>Encodes as 24-bit TIFF (Mono's encoder writes no indexed TIFF) at the given dpi.</summary>
        public static MemoryStream ToTiff(Bitmap bitmap, float dpi)
        {
            var stream = new MemoryStream();
            using (var page = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format24bppRgb))
            {
                using (Graphics graphics = Graphics.FromImage(page))
                    graphics.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
                page.SetResolution(dpi, dpi);
                page.Save(stream, ImageFormat.Tiff);
            }
            stream.Position = 0;
            return stream;
        }
    }
}
