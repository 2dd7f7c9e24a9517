// Stand-in for Epson's bank driver (not available here): a TM-S1000 simulated on the SCANNER_FEEDER
// folder, with only the members that the library's TM-S1000 helper calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using Leadtools;

namespace com.epson.bank.driver
{
    public class MFBase { }
    public class MFPrint { }
    public class MFProcess { }

    public class MFImage
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class MFScan
    {
        public MFImage Image { get; set; } = new MFImage();
        public MfScanDpi Resolution { get; set; }
        public Stream Data { get; set; } = new MemoryStream();
    }

    public class MFMicr
    {
        public MfMicrFont Font { get; set; }
        public MfMicrType MicrOcrSelect { get; set; }
        public bool Parsing { get; set; }
        public string MicrStr { get; set; } = "";
        public ErrorCode Ret { get; set; }
    }

    public class MFDevice
    {
        /// <summary>The driver's MICR buffer length: the text is padded with NULs up to it.</summary>
        private const int MicrBufferLength = 128;

        public delegate void SCNMICRStatusCallbackHandler(int transactionNumber, MainStatus mainStatus, ErrorCode subStatus, string portName);

        public event SCNMICRStatusCallbackHandler SCNMICRStatusCallback;

        private bool _open;
        private bool _statusBack;
        private volatile bool _cancelled;
        private ScanSide _face;
        private MfScanDpi _frontDpi = MfScanDpi.Dpi200;
        private MfScanDpi _backDpi = MfScanDpi.Dpi200;
        private MfMicrFont _micrFont = MfMicrFont.E13B;
        private readonly Dictionary<int, FeederCheque> _transactions = new Dictionary<int, FeederCheque>();

        /// <summary>Throws when the driver is not installed (SCANNER_FEEDER unset).</summary>
        public static void ESCNEnable(Storage storage)
        {
            if (string.IsNullOrEmpty(Feeder.Folder))
                throw new InvalidOperationException("The bank driver is not installed (SCANNER_FEEDER is not set).");
        }

        public MFDevice(OpenType openType, string name)
        {
            _open = Feeder.Exists;
            LastError = _open ? ErrorCode.Success : ErrorCode.ErrorNotOpen;
        }

        public ErrorCode LastError { get; private set; }

        public ASB Status
        {
            get
            {
                ASB status = 0;
                if (!_open) status |= ASB.Offline;
                if (Feeder.Cheques().Count == 0) status |= ASB.Stbi;
                return status;
            }
        }

        private ErrorCode OpenResult => _open ? ErrorCode.Success : ErrorCode.ErrorNotOpen;

        public ErrorCode SCNMICRSetStatusBack()
        {
            _statusBack = _open;
            return OpenResult;
        }

        public ErrorCode SCNMICRCancelStatusBack()
        {
            _statusBack = false;
            return ErrorCode.Success;
        }

        public ErrorCode SetPrintStation(PrintingStation station) => OpenResult;

        public ErrorCode BufferedPrint(PrintBuffer buffer) => OpenResult;

        /// <summary>The get calls fill the parameter object, the set calls take it.</summary>
        public ErrorCode SCNMICRFunctionContinuously(object parameters, FunctionType type)
        {
            switch (type)
            {
                case FunctionType.ScanFrontGetValue: ((MFScan)parameters).Resolution = _frontDpi; break;
                case FunctionType.ScanFrontSetValue: _frontDpi = ((MFScan)parameters).Resolution; break;
                case FunctionType.ScanBackGetValue: ((MFScan)parameters).Resolution = _backDpi; break;
                case FunctionType.ScanBackSetValue: _backDpi = ((MFScan)parameters).Resolution; break;
                case FunctionType.MicrGetValue: ((MFMicr)parameters).Font = _micrFont; break;
                case FunctionType.MicrSetValue: _micrFont = ((MFMicr)parameters).Font; break;
            }
            return OpenResult;
        }

        /// <summary>
        /// Exec feeds the cheques on another thread, reporting each as Success (its MICR and images
        /// are ready), or ImageError when it has no rear image, and then OpCancelled after the last one.
        /// </summary>
        public ErrorCode SCNMICRFunctionContinuously(FunctionType type)
        {
            if (!_open) return ErrorCode.ErrorNotOpen;
            if (type != FunctionType.Exec || !_statusBack) return ErrorCode.ErrorNoStatusBack;
            _cancelled = false;
            List<FeederCheque> cheques = Feeder.Cheques();
            new Thread(() =>
            {
                for (int i = 0; i < cheques.Count && !_cancelled; i++)
                {
                    lock (_transactions) _transactions[i + 1] = cheques[i];
                    SCNMICRStatusCallback?.Invoke(i + 1, cheques[i].RearPath == null ? MainStatus.ImageError : MainStatus.Success, ErrorCode.Success, "");
                }
                SCNMICRStatusCallback?.Invoke(0, MainStatus.OpCancelled, ErrorCode.Success, "");
            }) { IsBackground = true }.Start();
            return ErrorCode.Success;
        }

        private FeederCheque Transaction(int transactionNumber)
        {
            lock (_transactions)
            {
                _transactions.TryGetValue(transactionNumber, out FeederCheque cheque);
                return cheque;
            }
        }

        public ErrorCode GetMicrText(int transactionNumber, MFMicr micr)
        {
            FeederCheque cheque = Transaction(transactionNumber);
            if (cheque == null) return ErrorCode.ErrorNoTransaction;
            string text = cheque.Micr;
            micr.MicrStr = text == null ? "" : text.PadRight(Math.Max(MicrBufferLength, text.Length + 1), '\0');
            micr.Ret = text == null ? ErrorCode.ErrorNoMicr : ErrorCode.Success;
            return ErrorCode.Success;
        }

        public ErrorCode SCNSelectScanFace(ScanSide side)
        {
            _face = side;
            return OpenResult;
        }

        public ErrorCode SCNSetImageQuality(ColorDepth depth, int threshold, Color color, ExOption option) => OpenResult;

        public ErrorCode SCNSetImageFormat(Format format) => OpenResult;

        /// <summary>Gives the selected face of the cheque as TIFF, at that face's resolution.</summary>
        public ErrorCode GetScanImage(int transactionNumber, MFScan scan)
        {
            FeederCheque cheque = Transaction(transactionNumber);
            string path = _face == ScanSide.Front ? cheque?.FrontPath : cheque?.RearPath;
            if (path == null) return ErrorCode.ErrorNoImage;
            MfScanDpi dpi = _face == ScanSide.Front ? _frontDpi : _backDpi;
            using (Bitmap bitmap = Feeder.Load(path))
            {
                scan.Image = new MFImage { Width = bitmap.Width, Height = bitmap.Height };
                scan.Resolution = dpi;
                scan.Data = Feeder.ToTiff(bitmap, dpi == MfScanDpi.Mono ? 200 : (int)dpi);
            }
            return ErrorCode.Success;
        }

        public ErrorCode SCNMICRCancelFunction(MfEjectType ejectType)
        {
            _cancelled = true;
            return ErrorCode.Success;
        }

        public ErrorCode CloseMonPrinter()
        {
            _open = false;
            _statusBack = false;
            return ErrorCode.Success;
        }
    }
}
