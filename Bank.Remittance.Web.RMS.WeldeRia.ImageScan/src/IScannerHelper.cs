using System.Collections.Generic;

namespace Bank.Remittance.Web.RMS.WeldeRia.ImageScan
{
    /// <summary>
    /// Result of IScannerHelper.Initialize.
    /// </summary>
    public enum ScannerError
    {
        NoError,
        ScannerNotInstalled,
        InitializationError,
        FunctionalityNotSupported
    }

    /// <summary>
    /// Result of IScannerHelper.Scan.
    /// </summary>
    public enum ScanResult
    {
        ScanSuccessful,
        ChecksNotLoaded,
        ScanErrored,
        ScanTimeOut
    }

    /// <summary>
    /// A cheque scanner driven outside TWAIN: Initialize, then Scan a batch, then read Images.
    /// </summary>
    public interface IScannerHelper
    {
        List<ImageData> Images { get; }

        ScannerError Initialize(ref string message);

        ScanResult Scan();

        void Close();
    }
}
