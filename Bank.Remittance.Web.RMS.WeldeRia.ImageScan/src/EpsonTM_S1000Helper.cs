using com.epson.bank.driver;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using static com.epson.bank.driver.MFDevice;

namespace Bank.Remittance.Web.RMS.WeldeRia.ImageScan
{
    /// <summary>
    /// Drives one Epson bank device for cheque scanning: Initialize must succeed before Scan, and
    /// Scan always calls Close, so each batch needs a fresh Initialize.
    /// </summary>
    public class EpsonTM_S1000Helper : IScannerHelper
    {
        #region Public Methods

        /// <summary>
        /// List contains ImageData objects
        /// </summary>
        public List<ImageData> Images { get; private set; }

        /// <summary>
        /// Property to Timeout for Scanning from Printer
        /// </summary>
        public long ScanTimeout { get; set; }

        /// <summary>
        /// Object of MFDevice
        /// </summary>
        protected MFDevice m_objmfDevice;

        /// <summary>
        /// Object of MFBase
        /// </summary>
        protected MFBase m_objmfBase;

        /// <summary>
        /// Object of MFScan for Front
        /// </summary>
        protected MFScan m_objmfScanFront;

        /// <summary>
        /// Object of MFScan for Back
        /// </summary>
        protected MFScan m_objmfScanBack;

        /// <summary>
        /// Object of MFMicr
        /// </summary>
        protected MFMicr m_objmfMicr;

        /// <summary>
        /// Object of MFPrint
        /// </summary>
        protected MFPrint m_objmfPrint;

        /// <summary>
        /// Object of MFProcess
        /// </summary>
        protected MFProcess m_objmfProcess;

        /// <summary>
        /// Results of last operation of scanner
        /// </summary>
        protected ErrorCode m_errResultCode;

        /// <summary>
        /// Error Code in scanner
        /// </summary>
        protected ErrorCode m_errErrorOccured;

        /// <summary>
        /// Async Result as IAsyncResult
        /// </summary>
        protected IAsyncResult m_IAar;

        /// <summary>
        /// Set when the scanner has finished transferring data
        /// </summary>
        private bool datatransferComplete;

        /// <summary>
        /// Constructor to initialize the private members
        /// </summary>
        public EpsonTM_S1000Helper()
        {
            // Replaced with a new list at the start of every Scan, so callers must read Images
            // after Scan returns and before the next one starts.
            Images = new List<ImageData>();
            // Milliseconds, so the default wait for a batch is 300000 ms, which is five minutes.
            ScanTimeout = 300000;
        }

        /// <summary>
        /// To initialize the Internal modules for the controller
        /// </summary>
        /// <returns></returns>
        public ScannerError Initialize(ref string message)
        {
            // ESCNEnable throwing is taken to mean the driver is absent; any exception at all maps
            // to ScannerNotInstalled.
            try
            {
                // Verify if Scanner is Installed and its instance could be used.
                MFDevice.ESCNEnable(Storage.Local);
            }
            catch (Exception)
            {
                // Scanner Device is Not Installed.
                return ScannerError.ScannerNotInstalled;
            }

            // Creating object of MFDevice
            m_objmfDevice = new MFDevice(OpenType.LongName, "TM-S1000U");

            // Creating object of MFBase
            m_objmfBase = new MFBase();

            // Creating objects of MFScan for Front and Back
            m_objmfScanFront = new MFScan();
            // Front and back keep separate MFScan objects because each side gets its own
            // parameters and image buffer from the device.
            m_objmfScanBack = new MFScan();

            // Creating object of MFMicr
            m_objmfMicr = new MFMicr();

            // Creating object of MFPrint
            m_objmfPrint = new MFPrint();

            // Creating object of MFProcess
            m_objmfProcess = new MFProcess();

            // Checking responce code of the last operation
            if (CheckResponse(m_objmfDevice.LastError))
            {
                // The device is opened before this check, and LastError reports whether that open
                // by long name succeeded.
                message = "Unable to connect to printer\n\nEnsure Driver installed correctly\nand Printer is powered on";
                // Nothing opened here is released on this path, so callers should call Close on
                // failure.
                return ScannerError.InitializationError;
            }

            // Adding the event handler for SCNMICRStatusCallback to
            // architecture for transaction status inspection
            m_objmfDevice.SCNMICRStatusCallback += new SCNMICRStatusCallbackHandler(SCNMICRSetStatusBack);

            // Setting SCNMICRSetStatusBack method
            m_errResultCode = m_objmfDevice.SCNMICRSetStatusBack();

            // Checking responce code of the last operation
            if (CheckResponse(m_errResultCode))
            {
                // The message names the failing driver call rather than a user-facing sentence.
                message = "SCNMICRSetStatusBack";
                // Without the status callback no MICR or image data would ever be collected, so
                // the helper stops here.
                return ScannerError.FunctionalityNotSupported;
            }

            // Configuration runs only after the callback is registered, and its result becomes the
            // result of Initialize.
            return ConfigureMulti(ref message);
        }

        /// <summary>
        /// To configure MultiDoc
        /// </summary>
        /// <returns></returns>
        private ScannerError ConfigureMulti(ref string message)
        {
            // Setting endorsement printing station
            if (CheckResponse(m_objmfDevice.SetPrintStation(PrintingStation.Endorsement)))
            {
                // Each step returns at its first failure, and message names the driver call so the
                // failing stage can be identified.
                message = "SetPrintStation(MF_ST_E_ENDORSEMENT)";
                return ScannerError.InitializationError;
            }

            // Clearing back print buffer
            if (CheckResponse(m_objmfDevice.BufferedPrint(PrintBuffer.BackClear)))
            {
                message = "BufferedPrint(MF_PRT_CLEAR)";
                return ScannerError.InitializationError;
            }

            // Getting default values of base
            if (CheckResponse(m_objmfDevice.SCNMICRFunctionContinuously(m_objmfBase, FunctionType.BaseGetValue)))
            {
                // Every Set call writes back the object filled by the matching Get, so each Get
                // must come first; otherwise unset fields would be sent.
                message = "SCNMICRFunctionContinuously(m_objmfBase, MF_GET_BASE_DEFAULT)";
                return ScannerError.FunctionalityNotSupported;
            }

            // Setting base values
            if (CheckResponse(m_objmfDevice.SCNMICRFunctionContinuously(m_objmfBase, FunctionType.BaseSetValue)))
            {
                message = "SCNMICRFunctionContinuously(m_objmfBase, MF_SET_BASE_PARAM)";
                return ScannerError.InitializationError;
            }

            // Getting default values of Front Scanner
            if (CheckResponse(m_objmfDevice.SCNMICRFunctionContinuously(m_objmfScanFront, FunctionType.ScanFrontGetValue)))
            {
                message = "SCNMICRFunctionContinuously(m_objmfScanFront, MF_GET_SCAN_FRONT_DEFAULT)";
                return ScannerError.FunctionalityNotSupported;
            }

            // Setting Front Scanner values
            if (CheckResponse(m_objmfDevice.SCNMICRFunctionContinuously(m_objmfScanFront, FunctionType.ScanFrontSetValue)))
            {
                message = "SCNMICRFunctionContinuously(m_objmfScanFront, MF_SET_SCAN_FRONT_PARAM)";
                return ScannerError.InitializationError;
            }

            // Getting default values of Back Scanner
            if (CheckResponse(m_objmfDevice.SCNMICRFunctionContinuously(m_objmfScanBack, FunctionType.ScanBackGetValue)))
            {
                message = "SCNMICRFunctionContinuously(m_objmfScanBack, MF_GET_SCAN_BACK_DEFAULT)";
                return ScannerError.FunctionalityNotSupported;
            }

            // Setting  Back Scanner values 
            if (CheckResponse(m_objmfDevice.SCNMICRFunctionContinuously(m_objmfScanBack, FunctionType.ScanBackSetValue)))
            {
                message = "SCNMICRFunctionContinuously(m_objmfScanBack, MF_SET_SCAN_BACK_PARAM)";
                return ScannerError.InitializationError;
            }

            // Getting default values of MICR
            if (CheckResponse(m_objmfDevice.SCNMICRFunctionContinuously(m_objmfMicr, FunctionType.MicrGetValue)))
            {
                // MICR defaults are read first so that only the font is changed and every other
                // MICR setting keeps the driver default.
                message = "SCNMICRFunctionContinuously(m_objmfMicr, MF_GET_MICR_DEFAULT)";
                return ScannerError.InitializationError;
            }

            // MICR reading character font type
            m_objmfMicr.Font = MfMicrFont.CMC7;

            // Setting MICR values
            if (CheckResponse(m_objmfDevice.SCNMICRFunctionContinuously(m_objmfMicr, FunctionType.MicrSetValue)))
            {
                message = "SCNMICRFunctionContinuously(m_objmfMicr, MF_SET_MICR_PARAM)";
                return ScannerError.InitializationError;
            }

            // Getting default values of print station
            if (CheckResponse(m_objmfDevice.SCNMICRFunctionContinuously(m_objmfPrint, FunctionType.PrintGetValue)))
            {
                // Print values are read but never written back, so the print station keeps its
                // defaults.
                message = "SCNMICRFunctionContinuously(m_objmfPrint, MF_GET_PRINT_DEFAULT)";
                return ScannerError.InitializationError;
            }

            // Getting default values of Process
            if (CheckResponse(m_objmfDevice.SCNMICRFunctionContinuously(m_objmfProcess, FunctionType.ProcessGetValue)))
            {
                message = "SCNMICRFunctionContinuously(m_objmfProcess,MF_GET_PROCESS_DEFAULT)";
                return ScannerError.InitializationError;
            }

            // Setting Process values
            if (CheckResponse(m_objmfDevice.SCNMICRFunctionContinuously(m_objmfProcess, FunctionType.ProcessSetValue)))
            {
                message = "SCNMICRFunctionContinuously(m_objmfProcess, MF_SET_PROCESS_PARAM)";
                return ScannerError.InitializationError;
            }

            // Reached only when every get and set step returned Success.
            return ScannerError.NoError;
        }

        /// <summary>
        /// To Check the status of Scanner
        /// </summary>
        /// <returns></returns>
        public bool isScannerOnline()
        {
            // True - if Printer is power on (Online)
            // False - if Printer is not power on (which not be the case as we initialize in connected state)
            return GetCheck(m_objmfDevice.Status & ASB.Offline) == false;
        }

        /// <summary>
        /// To Check Feed Status
        /// </summary>
        /// <returns></returns>
        public bool isScannerFeeded()
        {
            // True - If Printer is feeded with Cheques
            // False - If Printer is not feeded with Cheques
            return GetCheck(m_objmfDevice.Status & ASB.Stbi) == false;
        }

        /// <summary>
        /// To convert the boolean value to appropiate Enum
        /// </summary>
        /// <param name="bDetect"></param>
        /// <returns></returns>
        private MfErrorSelect GetDetect(bool bDetect)
        {
            // Maps true to Detect and false to NoDetect.
            return bDetect ? MfErrorSelect.Detect : MfErrorSelect.NoDetect;
        }

        /// <summary>
        /// To convert the int value to appropriate Enum
        /// </summary>
        /// <param name="iEject"></param>
        /// <returns></returns>
        private MfEject GetEject(int iEject)
        {
            // Any value other than 0, 1 or 2 falls through to Passbook.
            switch (iEject)
            {
                case 0:     // Passbook
                    return MfEject.Passbook;

                case 1:     // Document
                    return MfEject.Documents;

                case 2:     // Transfer
                    return MfEject.Transfer;
            }

            // Same result as case 0, so out-of-range input is treated as Passbook.
            return MfEject.Passbook;
        }

        /// <summary>
        /// To convert boolean value to appropriate Enum
        /// </summary>
        /// <param name="bStamp"></param>
        /// <returns></returns>
        private MfStamp GetStamp(bool bStamp)
        {
            return bStamp ? MfStamp.Stamp : MfStamp.NoStamp;
        }

        /// <summary>
        /// To convert boolean value to appropriate Enum
        /// </summary>
        /// <param name="bCancel"></param>
        /// <returns></returns>
        private MfCancel GetCancel(bool bCancel)
        {
            return bCancel ? MfCancel.Cancel : MfCancel.NotCancel;
        }

        /// <summary>
        /// To Check the transaction was sucessfull or not
        /// </summary>
        /// <param name="ecError"></param>
        /// <param name="strMethod"></param>
        /// <returns></returns>
        private bool CheckResponse(ErrorCode ecError, string strMethod)
        {
            // Unlike the one-argument overload, this one shows a message box on failure, so it
            // must run on a thread that may show UI.
            if (ecError != ErrorCode.Success)
            {
                Utils.DisplayErrorMsgBox(strMethod, ecError.ToString());
                // Returns true on failure, not on success, so callers branch into their error path
                // when it is true.
                return true;
            }
            return false;
        }

        /// <summary>
        /// To Check the transaction was sucessfull or not
        /// </summary>
        /// <param name="ecError"></param>
        /// <returns></returns>
        private bool CheckResponse(ErrorCode ecError)
        {
            // Silent version: true means failure and nothing is displayed.
            if (ecError != ErrorCode.Success)
                return true;
            return false;
        }

        /// <summary>
        /// To Scan the Images from Printer
        /// </summary>
        /// <returns></returns>
        public ScanResult Scan()
        {
            // Stays ScanSuccessful unless the feeder is empty or the wait times out; device errors
            // reported through the callback do not change it.
            ScanResult result = ScanResult.ScanSuccessful;
            Images = new List<ImageData>();

            bool isScanningErrored = false;
            // Must be reset before Exec, because the callback may set it to true as soon as the
            // device starts reporting.
            datatransferComplete = false;

            bool isTimeOut = false;

            // Check if the feed is on or off            
            if (GetCheck(m_objmfDevice.Status & ASB.Stbi))
            {
                // The Stbi status bit set is read as no cheques in the feeder, so the scan is
                // never started.
                result = ScanResult.ChecksNotLoaded;
            }
            else
            {
                // Executes the OCR, MICR and Scanner commands that are specified in the SCNMICRSetFunction function.
                // open scanner, open MICR, start reading checks
                ErrorCode execResult = m_objmfDevice.SCNMICRFunctionContinuously(FunctionType.Exec);
                // A rejected Exec closes the device before the error box, which throws, so the
                // device is not left open with the callback registered.
                if (CheckResponse(execResult))
                    Close();
                isScanningErrored = CheckResponse(execResult, "SCNMICRFunctionContinuously(MF_EXEC)");
                if (isScanningErrored)
                {
                    // ScanErrored is returned only when the driver rejects Exec.
                    return ScanResult.ScanErrored;
                }

                // wait until one job is done
                DateTime dtStartTime = DateTime.Now;
                // Busy-waits without sleeping; it relies on the driver raising the callback on
                // another thread to set datatransferComplete.
                while (!datatransferComplete)
                {
                    // Measured from when Exec returned, so the whole batch of cheques must finish
                    // within ScanTimeout.
                    if (((DateTime.Now - dtStartTime).TotalMilliseconds >= ScanTimeout))
                    {
                        // Images added before the timeout stay in Images even though a timeout
                        // result is returned.
                        isTimeOut = true;
                        break;
                    }
                }
            }

            if (isTimeOut)
            {
                result = ScanResult.ScanTimeOut;
            }

            // Runs for the empty-feeder, timeout and success paths alike, ending the session after
            // a single batch.
            Close();

            // Returns ChecksNotLoaded, ScanTimeOut or ScanSuccessful; the last two depend only on
            // whether the wait finished in time.
            return result;
        }

        /// <summary>
        /// To Close the Scanner Resources
        /// </summary>
        public void Close()
        {
            // Null when Initialize never got as far as creating the device, so Close is then a
            // no-op.
            if (m_objmfDevice != null)
            {
                // Cancels the SCNMICHSetStatusBack
                m_objmfDevice.SCNMICRCancelStatusBack();

                // Removing the event handler for SCNMICRStatusCallback
                m_objmfDevice.SCNMICRStatusCallback -= new SCNMICRStatusCallbackHandler(SCNMICRSetStatusBack);

                // Canceling currently excuted SCNMICRBeginReadingCmc command
                m_objmfDevice.SCNMICRCancelFunction(MfEjectType.Cancel);

                // Close document scanner and MICR function
                m_objmfDevice.CloseMonPrinter();
            }
        }

        /// <summary>
        /// To Cancel Scanning
        /// </summary>
        public void Cancel()
        {
            // NOT REQUIRED, Its a Multi Doc Feed Scenario
        }

        #endregion Public Methods

        /// <summary>
        /// CallBack Method of a Scanner to invoke
        /// TransactionNumber - Number describing the transaction that was executed.
        /// MainStatus - Indicates the processing status of the bank function.
        /// SubStatus - Error description
        /// PortName - Error descriptions when a MCIC/HOPPER/EJECT error occurs
        /// </summary>
        /// <param name="iTransactionNumber"></param>
        /// <param name="mainStatus"></param>
        /// <param name="subStatus"></param>
        /// <param name="portName"></param>
        private void SCNMICRSetStatusBack(int iTransactionNumber, MainStatus mainStatus, ErrorCode subStatus, string portName)
        {
            // A cancelled status is taken as the end of the batch and is what releases the wait
            // loop in Scan.
            if (mainStatus == MainStatus.OpCancelled)
            {
                // Data transfer finished
                datatransferComplete = true;
            }
            else if (mainStatus == MainStatus.ErrorOccurred)
            {
                // Error Description - Based on the SubStatus
                m_errErrorOccured = subStatus;
            }
            // Each cheque is reported as Success, or as ImageError when a face could not be read.
            else if (mainStatus == MainStatus.Success || mainStatus == MainStatus.ImageError)
            {
                // Get MICR string
                string strMicr = "";
                // Runs once per cheque; the transaction number ties the MICR text and both images
                // to the same document.
                m_objmfMicr.MicrOcrSelect = MfMicrType.Micr;
                m_objmfMicr.Parsing = false;
                bool isErrorInMicr = false;

                m_errResultCode = m_objmfDevice.GetMicrText(iTransactionNumber, m_objmfMicr);
                // The driver's MICR string may carry padding after a NUL character; cutting at the
                // first '\0' keeps only the read characters.
                int terminator = m_objmfMicr.MicrStr.IndexOf('\0');
                strMicr = terminator >= 0 ? m_objmfMicr.MicrStr.Substring(0, terminator) : m_objmfMicr.MicrStr;
                // Only the read status in Ret is checked; a failed GetMicrText result code does
                // not set isErrorInMicr.
                if (!ErrorCode.Success.Equals(m_objmfMicr.Ret))
                {
                    isErrorInMicr = true;
                }

                // front image
                m_errResultCode = m_objmfDevice.SCNSelectScanFace(ScanSide.Front);
                // Quality and format must be set after a face is selected, because both apply to
                // the selected face.
                if (ErrorCode.Success.Equals(m_errResultCode))
                {
                    // get image data
                    m_errResultCode = m_objmfDevice.SCNSetImageQuality(ColorDepth.Gray, 0, Color.Color, ExOption.BlackBold);
                    m_objmfDevice.SCNSetImageFormat(Format.TIFF_MH_MMR);
                    m_errResultCode = m_objmfDevice.GetScanImage(iTransactionNumber, m_objmfScanFront);
                }

                // back image
                m_errResultCode = m_objmfDevice.SCNSelectScanFace(ScanSide.Back);
                if (ErrorCode.Success.Equals(m_errResultCode))
                {
                    m_errResultCode = m_objmfDevice.SCNSetImageQuality(ColorDepth.Gray, 0, Color.Color, ExOption.BlackBold);
                    m_objmfDevice.SCNSetImageFormat(Format.TIFF_MH_MMR);
                    m_errResultCode = m_objmfDevice.GetScanImage(iTransactionNumber, m_objmfScanBack);
                }

                // Added even when a face failed to be read, so that entry may hold that face's
                // data from an earlier cheque or from defaults.
                Images.Add(new ImageData()
                {
                    // Front side image
                    FImageHeight = m_objmfScanFront.Image.Height,
                    FImageWidth = m_objmfScanFront.Image.Width,
                    FHorizontalResoultion = GetResolution(m_objmfScanFront.Resolution),
                    FVerticalResolution = GetResolution(m_objmfScanFront.Resolution),
                    FrontImageData = ReadFromStream(m_objmfScanFront.Data),

                    // Rear side image
                    RImageHeight = m_objmfScanBack.Image.Height,
                    RImageWidth = m_objmfScanBack.Image.Width,
                    RHorizontalResoultion = GetResolution(m_objmfScanBack.Resolution),
                    RVerticalResolution = GetResolution(m_objmfScanBack.Resolution),
                    RearImageData = ReadFromStream(m_objmfScanBack.Data),


                    Micr = strMicr,
                    ErrorInMicr = isErrorInMicr
                });
                // Resets the recorded error after each cheque so a later success is not reported
                // with an earlier error.
                m_errErrorOccured = ErrorCode.Success;
            }
        }

        /// <summary>
        /// The Mono value has no pixel density of its own and is reported as 200; any other value
        /// is used directly as the dpi.
        /// </summary>
        private float GetResolution(MfScanDpi mfScanDpi)
        {
            return mfScanDpi == MfScanDpi.Mono ? 200.0F : (int)mfScanDpi;
        }

        /// <summary>
        /// Copies in 16 KB blocks until Read returns 0; the stream is not rewound first, so reading
        /// starts at its current position.
        /// </summary>
        private byte[] ReadFromStream(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// To check whether any of the given ASB flags is set
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        private bool GetCheck(ASB values)
        {
            // Callers pass status masked with one flag, so this is true when that flag is set; it
            // is false for zero.
            if (Convert.ToBoolean(values))
                return true;
            return false;
        }
    }
}
