// Stand-in for the Leadtools TWAIN session (no TWAIN source here): one simulated cheque scanner
// fed from the SCANNER_FEEDER folder, with only the members that the library and the agent call.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Leadtools.Twain
{
    public class TwainAcquirePageEventArgs : EventArgs
    {
        public TwainAcquirePageEventArgs(RasterImage image)
        {
            Image = image;
        }

        public RasterImage Image { get; }
    }

    public class TwainSession
    {
        /// <summary>The driver's extended image information id that carries the MICR codeline.</summary>
        private const int MicrInformationId = 4675;
        private const uint GMEM_MOVEABLE = 0x0002;

        private readonly Dictionary<TwainCapabilityType, object> _values = new Dictionary<TwainCapabilityType, object>
        {
            { TwainCapabilityType.DUPLEXENABLED, false },
            { TwainCapabilityType.MICRENABLED, false },
            { TwainCapabilityType.XFERCOUNT, -1 }
        };
        private FeederCheque _currentCheque;

        public event EventHandler<TwainAcquirePageEventArgs> AcquirePage;

        public SizeF Resolution { get; set; } = new SizeF(200, 200);

        public string SourceName { get; private set; }

        public bool EnableDuplexScanning
        {
            get { return Convert.ToBoolean(_values[TwainCapabilityType.DUPLEXENABLED]); }
            set { _values[TwainCapabilityType.DUPLEXENABLED] = value; }
        }

        public void Startup(IntPtr windowHandle, string applicationName)
        {
            if (!Feeder.Exists)
                throw new InvalidOperationException("No TWAIN source is installed (SCANNER_FEEDER is not a folder).");
        }

        public void SelectSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public TwainCapabilityType[] QuerySupportedCapabilities()
        {
            return Enum.GetValues(typeof(TwainCapabilityType)).Cast<TwainCapabilityType>().Distinct()
                .Where(type => type != TwainCapabilityType.SERIALNUMBER || Feeder.Serial != null)
                .ToArray();
        }

        public TwainCapability GetCapability(TwainCapabilityType type, TwainGetCapabilityMode mode)
        {
            return QueryCapability(type);
        }

        public TwainCapability QueryCapability(TwainCapabilityType type)
        {
            var cap = new TwainCapability();
            cap.Information.Type = type;
            cap.Information.ContainerType = TwainContainerType.Onevalue;
            switch (type)
            {
                case TwainCapabilityType.DEVICEONLINE: cap.OneValueCapability.Value = true; break;
                case TwainCapabilityType.FEEDERLOADED: cap.OneValueCapability.Value = Feeder.Cheques().Count > 0; break;
                case TwainCapabilityType.SERIALNUMBER: cap.OneValueCapability.Value = Feeder.Serial; break;
                default: _values.TryGetValue(type, out object value); cap.OneValueCapability.Value = value; break;
            }
            return cap;
        }

        public void SetCapability(TwainCapability capability, TwainSetCapabilityMode mode)
        {
            _values[capability.Information.Type] = capability.OneValueCapability.Value;
        }

        /// <summary>
        /// Pages go front then rear (while duplex is on) for each cheque, stopping after XFERCOUNT
        /// transfers when that holds a positive count.
        /// </summary>
        public void Acquire()
        {
            long transfers = Convert.ToInt64(_values[TwainCapabilityType.XFERCOUNT]);
            var pages = Feeder.Cheques().SelectMany(cheque =>
                (EnableDuplexScanning ? new[] { cheque.FrontPath, cheque.RearPath } : new[] { cheque.FrontPath })
                .Select(path => new { Cheque = cheque, Path = path }));
            if (transfers > 0)
                pages = pages.Take((int)Math.Min(transfers, int.MaxValue));
            foreach (var page in pages)
            {
                _currentCheque = page.Cheque;
                using (Bitmap bitmap = Feeder.Load(page.Path))
                {
                    var image = new RasterImage(bitmap, Image.GetPixelFormatSize(bitmap.PixelFormat), (int)Resolution.Width, (int)Resolution.Height);
                    AcquirePage?.Invoke(this, new TwainAcquirePageEventArgs(image));
                }
            }
            _currentCheque = null;
        }

        /// <summary>
        /// Answers the MICR id with the current cheque's codeline in global memory (a 32-bit
        /// handle); any other id, or no codeline, gets a nonzero condition code.
        /// </summary>
        public void UpdateExtraImageInformation(TwainExtraImageInformation information)
        {
            string micr = Convert.ToBoolean(_values[TwainCapabilityType.MICRENABLED]) ? _currentCheque?.Micr : null;
            for (int i = 0; i < information.Count; i++)
            {
                TwainInformation info = information.GetInformation(i);
                if ((int)info.InfoId != MicrInformationId || micr == null)
                {
                    info.ConditionCode = 1;
                    continue;
                }
                byte[] text = Encoding.ASCII.GetBytes(micr + "\0");
                IntPtr handle = GlobalAlloc(GMEM_MOVEABLE, (UIntPtr)text.Length);
                Marshal.Copy(text, 0, GlobalLock(handle), text.Length);
                GlobalUnlock(handle);
                info.ItemType = TwainItemType.HANDLE;
                info.Item = (uint)handle.ToInt64();
                info.ConditionCode = 0;
            }
        }

        /// <summary>Ends the session; the global memory of each answer is the caller's to free.</summary>
        public void Shutdown()
        {
        }

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalAlloc(uint flags, UIntPtr bytes);
        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr handle);
        [DllImport("kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr handle);
    }
}
