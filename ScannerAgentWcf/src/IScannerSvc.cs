using Bank.Remittance.Web.RMS.WeldeRia.ImageScan;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace ScannerAgentWcfLib
{
    /// <summary>
    /// The agent's REST endpoint for the bank's web page on the same desktop.
    /// </summary>
    [ServiceContract]
    public interface IScannerSvc
    {
        /// <summary>
        /// Scans the cheques in the named scanner and answers the request filled with their images.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Scan", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        ImageScanInterface Scan(ImageScanInterface request);

        /// <summary>
        /// The browser's CORS preflight; the headers come from CORSEnablingBehavior.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "OPTIONS", UriTemplate = "*")]
        void GetOptions();
    }
}
