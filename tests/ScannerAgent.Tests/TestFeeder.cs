using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

// Tests that set SCANNER_FEEDER, and the agent's and installer's tests (both on port 9091), must not overlap.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ScannerAgent.Tests
{
    /// <summary>
    /// A temporary feeder folder, named by SCANNER_FEEDER while it lives.
    /// </summary>
    public sealed class TestFeeder : IDisposable
    {
        private readonly string _previous = Environment.GetEnvironmentVariable("SCANNER_FEEDER");

        public TestFeeder()
        {
            Folder = Path.Combine(Path.GetTempPath(), "feeder-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("SCANNER_FEEDER", Folder);
        }

        public string Folder { get; }

        /// <summary>Adds cheque <paramref name="name"/>: front and rear PNGs of the given size, and its MICR line when given.</summary>
        public TestFeeder AddCheque(string name, int width, int height, string micr = null)
        {
            WritePng(Path.Combine(Folder, name + ".front.png"), width, height);
            WritePng(Path.Combine(Folder, name + ".rear.png"), width, height);
            if (micr != null) File.WriteAllText(Path.Combine(Folder, name + ".micr"), micr + "\n");
            return this;
        }

        public TestFeeder WithSerial(string serial)
        {
            File.WriteAllText(Path.Combine(Folder, "serial"), serial);
            return this;
        }

        public void Empty()
        {
            foreach (string file in Directory.GetFiles(Folder)) File.Delete(file);
        }

        private static void WritePng(string path, int width, int height)
        {
            using (var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    graphics.DrawRectangle(Pens.Black, 10, 10, width - 20, height - 20);
                }
                bitmap.Save(path, ImageFormat.Png);
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SCANNER_FEEDER", _previous);
            Directory.Delete(Folder, true);
        }
    }
}
