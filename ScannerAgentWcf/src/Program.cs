/*
 * Hosts ScannerSvc as a REST service over HTTPS at localhost port 9091, giving its single endpoint
 * transport security, five-minute timeouts and a CORS behavior. After opening the host, the main
 * thread blocks forever so the listener stays up until the process is killed.
 */
using ScannerAgentWcfLib;
using System;
using System.Configuration.Install;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.Threading;

namespace ScannerAgentWcf
{
    class Program
    {
        static void Main(string[] args)
        {
            // Port 9091 matches the urlacl and sslcert registrations the installer makes, so
            // HTTP.sys can reserve the address and present the installed certificate.
            Uri url = new Uri("https://localhost:9091");
            WebServiceHost host = new WebServiceHost(typeof(ScannerSvc), new Uri[] { url });

            #region Setup binding security
            WebHttpBinding binding = new WebHttpBinding(WebHttpSecurityMode.Transport);
            binding.Security.Mode = WebHttpSecurityMode.Transport;

            binding.OpenTimeout = TimeSpan.FromMinutes(5);
            binding.CloseTimeout = TimeSpan.FromMinutes(5);
            binding.SendTimeout = TimeSpan.FromMinutes(5);
            binding.ReceiveTimeout = TimeSpan.FromMinutes(5);
            #endregion

            var wsCorsEnablingBehavior = new CORSEnablingBehavior();
            ServiceEndpoint e = host.AddServiceEndpoint(typeof(IScannerSvc), binding, "");
            e.Behaviors.Add(wsCorsEnablingBehavior);
            ServiceDebugBehavior sdb = host.Description.Behaviors.Find<ServiceDebugBehavior>();
            sdb.HttpHelpPageEnabled = false;
            // Exception details from service failures are sent back to callers inside faults.
            sdb.IncludeExceptionDetailInFaults = true;
            host.Open();

            // The event is never signaled, so this wait never returns and keeps the process, and
            // with it the open host, alive.
            new System.Threading.ManualResetEvent(false).WaitOne();
        }
    }
}
