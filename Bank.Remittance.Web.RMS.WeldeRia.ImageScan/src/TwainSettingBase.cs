/*
 * Base for per-scanner TWAIN settings: holds the session and the list of capabilities its driver
 * reports, and gives do-nothing virtual defaults for applying settings, endorsement and MICR
 * reading that subclasses can override. The serial and feeder checks look in the cached list
 * before asking the driver. The list is filled whenever a session is supplied through the
 * constructor or Session, so a session must come in through those paths for the two to stay in
 * step.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Windows.Forms;
using Leadtools;
using Leadtools.Twain;

namespace Bank.Remittance.Web.RMS.WeldeRia.ImageScan
{
    public class TwainSettingBase
    {
        public const int CHECK_RESOLUTION_VALUE = 200;
        protected TwainSession _twainSession;
        protected TwainCapabilityType[] _twainCapabilities;
        /// <summary>
        /// Leaves the session and capability list null; IsCapabilitySupported then returns false
        /// until Session is set.
        /// </summary>
        public TwainSettingBase()
        { }
        public TwainSettingBase(TwainSession twainSession)
        {
            _twainSession = twainSession;
            _twainCapabilities = _twainSession.QuerySupportedCapabilities();
        }

        public TwainSession Session
        {
            get { return _twainSession; }
            // Re-queries supported capabilities so the cache matches the new session.
            set { _twainSession = value; _twainCapabilities = _twainSession.QuerySupportedCapabilities(); }
        }

        public TwainCapabilityType[] TwainCapabilities
        {
            get { return _twainCapabilities; }
        }

        /// <summary>
        /// Linear search of the cached list; returns false when no list was loaded.
        /// </summary>
        public bool IsCapabilitySupported(TwainCapabilityType capability)
        {
            if (_twainCapabilities != null)
            {
                foreach (TwainCapabilityType cap in _twainCapabilities)
                {
                    if (cap == capability) return true;
                }
            }
            return false;
        }

        public virtual void ApplySettings(int maxCount, bool isDuplex, int scannerResolution)
        {
        }

        public virtual string GetScannerSerial()
        {

            // Returns the fixed text "Not known" when the driver lacks the capability or does not
            // answer with a single value.
            if (!IsCapabilitySupported(TwainCapabilityType.SERIALNUMBER))
                return "Not known";

            TwainCapability cap = _twainSession.QueryCapability(TwainCapabilityType.SERIALNUMBER);
            if (cap != null && cap.Information.ContainerType == TwainContainerType.Onevalue)
            {
                string str = cap.OneValueCapability.Value.ToString();
                cap.Dispose();
                return str;
            }

            return "Not known";
        }

        public virtual void SetEndorsementString(string endorsement)
        {
        }

        public virtual bool IsMicrReadSupported()
        {
            return false;
        }

        public virtual string MicrCodeline(TwainSession ts, out int micrConfidence)
        {
            micrConfidence = 0;
            return string.Empty;
        }

        /// <summary>
        /// Asks the driver directly without checking the cached list; any failure, including a
        /// non-bool value failing the cast, yields false.
        /// </summary>
        public virtual bool IsScannerOnline()
        {
            try
            {
                TwainCapability cap;
                cap = _twainSession.GetCapability(TwainCapabilityType.DEVICEONLINE,
                                                  TwainGetCapabilityMode.Default);
                if (cap != null && cap.Information.ContainerType == TwainContainerType.Onevalue)
                {
                    bool retVal = (bool)cap.OneValueCapability.Value;
                    cap.Dispose();
                    return retVal;
                }
            }
            catch (Exception)
            { }
            return false;
        }

        public virtual bool IsFeederLoaded()
        {
            // A driver that cannot report feeder state is treated as loaded, while a query that
            // fails or returns another container type reads as not loaded.
            if (!IsCapabilitySupported(TwainCapabilityType.FEEDERLOADED))
                return true;

            try
            {
                TwainCapability cap;
                cap = _twainSession.GetCapability(TwainCapabilityType.FEEDERLOADED,
                                                  TwainGetCapabilityMode.Default);
                if (cap != null && cap.Information.ContainerType == TwainContainerType.Onevalue)
                {
                    bool retVal = (bool)cap.OneValueCapability.Value;
                    cap.Dispose();
                    return retVal;
                }
            }
            catch (Exception)
            { }
            return false;
        }
    }
}
