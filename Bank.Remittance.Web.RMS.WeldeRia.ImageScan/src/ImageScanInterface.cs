/*
 * Carries one scan request as a serializable bag of values: who asked and from which machine,
 * which scanner, the job, transaction, lockbox and group it belongs to, and the scanned front and
 * rear image bytes with per-image check flags and MICR text and confidence. Action picks between a
 * new job and a rescan of one detail record. String properties read back as an empty string when
 * never set or set to null, and nullable numeric fields read back as 0. The array properties
 * return whatever was stored, null included.
 */
using System;

namespace Bank.Remittance.Web.RMS.WeldeRia.ImageScan
{

    [Serializable()]
    public class ImageScanInterface
    {
        public ImageScanInterface()
        {
            
        }

        /// <summary>
        /// Defaults to RequestType.Invalid, the zero member, until a caller assigns a request type.
        /// </summary>
        private RequestType _action;
        private long _userId;
        private string _userName;
        private string _ipAddress;
        private string _machineName;
        private string _scannerName;
        private string _scannerSerial;
        private long _transactionId;
        private long _jobId;
        private long _lockboxId;
        private string _modeId;
        private long _groupNumber;
        private long _rescanDetailId;
        /// <summary>
        /// Each outer array element holds the bytes of one image; the setters store the array
        /// references given, without copying.
        /// </summary>
        private byte[][] _frontImages;
        private byte[][] _rearImages;
        private bool[] _isCheckImage;
        private bool _automaticCheckDetection;
        /// <summary>
        /// These nullable fields keep unset distinct from 0 in the serialized fields, although the
        /// properties below report both as 0.
        /// </summary>
        private int? _sourceCode;
        private long? _ddaId;
        private long? _countryId;
        private long? _currencyId;
        private int? _maxChkImgSize;
        private string[] _micr;
        private int[] _micrConfidence;
        private long? _custId;

        public RequestType Action { get => _action; set => _action = value; }
        public long UserId { get => _userId; set => _userId = value; }
        public string UserName { get => _userName ?? string.Empty; set => _userName = value; }
        public string IpAddress { get => _ipAddress ?? string.Empty; set => _ipAddress = value; }
        public string MachineName { get => _machineName ?? string.Empty; set => _machineName = value; }
        public string ScannerName { get => _scannerName ?? string.Empty; set => _scannerName =value; }
        public string ScannerSerial { get => _scannerSerial ?? string.Empty; set => _scannerSerial = value; }
        public long TransactionId { get => _transactionId; set => _transactionId = value; }
        public long JobId { get => _jobId; set => _jobId = value; }
        public long LockboxId { get => _lockboxId; set => _lockboxId = value; }
        public string ModeId { get => _modeId ?? string.Empty; set => _modeId = value; }
        public long GroupNumber { get => _groupNumber; set => _groupNumber = value; }
        public long RescanDetailId { get => _rescanDetailId; set => _rescanDetailId = value; }
        public byte[][] FrontImages { get => _frontImages; set => _frontImages = value; }
        public byte[][] RearImages { get => _rearImages; set => _rearImages = value; }
        public bool[] IsCheckImage { get => _isCheckImage; set => _isCheckImage = value; }
        public bool AutomaticCheckDetection { get => _automaticCheckDetection; set => _automaticCheckDetection = value; }
        /// <summary>
        /// Reads 0 when the field is null, so a caller cannot tell an explicit 0 from a missing
        /// value through the property.
        /// </summary>
        public int SourceCode { get => _sourceCode??0; set => _sourceCode = value; }
        public long DdaId { get => _ddaId??0; set => _ddaId = value; }
        public long CountryId { get => _countryId??0; set => _countryId = value; }
        public long CurrencyId { get => _currencyId??0; set => _currencyId = value; }
        public int MaximumCheckImageSize { get => _maxChkImgSize??0; set => _maxChkImgSize = value; }
        public string[] Micr { get => _micr; set => _micr = value; }
        public int[] MicrConfidence { get => _micrConfidence; set => _micrConfidence = value; }
        public long CustId { get => _custId??0; set => _custId = value; }

        public enum RequestType
        {
            Invalid = 0,
            NewJob = 1,
            RescanDetail = 2
        }
    }
}
