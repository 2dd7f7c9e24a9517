/*
 * Runs the built agent as a separate Mono process over HTTPS on port 9091, and runs its installer
 * through installutil with a stub cmd.exe that logs each command line. The agent test points
 * SCANNER_FEEDER at a TestFeeder folder, polls until the agent answers, then posts JSON scan
 * requests through the shared Send helper. The installer test reads the stub's log and the machine
 * certificate stores to check what install sets up and uninstall removes.
 */
using Bank.Remittance.Web.RMS.WeldeRia.ImageScan;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Xunit;

namespace ScannerAgent.Tests
{
    /// <summary>
    /// The built agent as its users run it: a process serving https://localhost:9091 (bound by
    /// httpcfg to ScannerAgentCert.pfx), and its installer under Mono's installutil.
    /// </summary>
    public class ScannerAgentTests
    {
        private const string AgentUrl = "https://localhost:9091/";
        private static readonly string AgentFolder = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string AgentPath = Path.Combine(AgentFolder, "ScannerAgentWcf.exe");
        /// <summary>
        /// Thumbprint of the certificate shipped beside the agent, used to show the installer binds
        /// a different one.
        /// </summary>
        private static readonly string ShippedThumbprint = new X509Certificate2(Path.Combine(AgentFolder, "ScannerAgentCert.pfx"), "<certificate-password>").Thumbprint;

        static ScannerAgentTests()
        {
            // The agent's certificate is self-signed.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
        }

        private static HttpWebResponse Send(string method, string path, byte[] body = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(AgentUrl + path);
            request.Method = method;
            request.Timeout = 120000;
            if (body != null)
            {
                request.ContentType = "application/json";
                using (Stream stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
            }
            // Error statuses come back as responses rather than exceptions so tests can assert on
            // 500 replies; a WebException without a response, such as a refused connection, still
            // escapes, which WaitForAgent relies on.
            try { return (HttpWebResponse)request.GetResponse(); }
            catch (WebException ex) when (ex.Response != null) { return (HttpWebResponse)ex.Response; }
        }

        private static void WaitForAgent()
        {
            // OPTIONS is a probe that needs no body; up to 60 failed attempts 500 ms apart, about
            // 30 s, after which the filter no longer matches and the WebException fails the test.
            for (int tries = 0; ; tries++)
            {
                try { using (Send("OPTIONS", "Scan")) return; }
                catch (WebException) when (tries < 60) { Thread.Sleep(500); }
            }
        }

        private static readonly DataContractJsonSerializer Serializer = new DataContractJsonSerializer(typeof(ImageScanInterface));

        private static HttpWebResponse PostScan(string scannerName)
        {
            var body = new MemoryStream();
            Serializer.WriteObject(body, new ImageScanInterface { ScannerName = scannerName, AutomaticCheckDetection = true, JobId = 7 });
            return Send("POST", "Scan", body.ToArray());
        }

        private static ImageScanInterface Scan(string scannerName)
        {
            using (HttpWebResponse response = PostScan(scannerName))
            {
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                return (ImageScanInterface)Serializer.ReadObject(response.GetResponseStream());
            }
        }

        private static void AssertScanned(ImageScanInterface result)
        {
            Assert.Equal(7, result.JobId);
            Assert.Equal(2, result.FrontImages.Length);
            Assert.Equal(2, result.RearImages.Length);
            // Every front and rear image must start with the same four bytes the helper tests
            // expect of a rear image.
            Assert.All(result.FrontImages.Concat(result.RearImages), image => Assert.Equal(new byte[] { 0x49, 0x49, 0x2A, 0x00 }, image.Take(4)));
            Assert.Equal(new[] { "<12345< 678>", "" }, result.Micr);
            Assert.Equal(new[] { 100, 0 }, result.MicrConfidence);
            // At the 200 dpi the helper reports, cheque 1's 830 × 440 px is 4.15 × 2.2 in, inside
            // the cheque limits, while cheque 2 at 1.5 × 0.7 in is not.
            Assert.Equal(new[] { true, false }, result.IsCheckImage);
        }

        [Fact]
        public void Agent_ScansThroughTwainAndTheEpsonDriverAnswersCorsAndFaults()
        {
            using (var feeder = new TestFeeder().AddCheque("1", 830, 440, "<12345< 678>").AddCheque("2", 300, 140).WithSerial("SN-42"))
            {
                var start = new ProcessStartInfo("mono", "\"" + AgentPath + "\"") { UseShellExecute = false, WorkingDirectory = AgentFolder };
                start.EnvironmentVariables["SCANNER_FEEDER"] = feeder.Folder;
                using (Process agent = Process.Start(start))
                {
                    try
                    {
                        WaitForAgent();

                        // Both scanner names read the same feeder and the first scan leaves the
                        // files in place, so the second still finds two cheques; only the TWAIN
                        // scan is checked for the feeder's serial.
                        ImageScanInterface unisys = Scan("Unisys TWAIN");
                        AssertScanned(unisys);
                        Assert.Equal("SN-42", unisys.ScannerSerial);
                        AssertScanned(Scan("TM-S1000U"));

                        using (HttpWebResponse preflight = Send("OPTIONS", "Scan"))
                        {
                            Assert.Equal(HttpStatusCode.OK, preflight.StatusCode);
                            Assert.Equal("*", preflight.Headers["Access-Control-Allow-Origin"]);
                            Assert.Contains("POST", preflight.Headers["Access-Control-Allow-Methods"]);
                            Assert.Contains("Content-Type", preflight.Headers["Access-Control-Allow-Headers"]);
                        }

                        // With no files left the scan becomes a fault reply whose body carries the
                        // message, readable here because Send returns error responses.
                        feeder.Empty();
                        using (HttpWebResponse fault = PostScan("Unisys TWAIN"))
                        {
                            Assert.Equal(HttpStatusCode.InternalServerError, fault.StatusCode);
                            Assert.Contains("No cheques are loaded", new StreamReader(fault.GetResponseStream()).ReadToEnd());
                        }
                    }
                    finally
                    {
                        // Killed in finally so a failed assertion does not leave the agent holding
                        // port 9091 for the installer test.
                        agent.Kill();
                        agent.WaitForExit();
                    }
                }
            }
        }

        private static string RepositoryFolder()
        {
            // Walks up from the build output until a folder holding stubs/cmd.exe is found; the
            // trailing slash is trimmed because GetDirectoryName of a path ending in '/' returns
            // that same folder.
            string folder = AgentFolder;
            while (!File.Exists(Path.Combine(folder, "stubs", "cmd.exe"))) folder = Path.GetDirectoryName(folder.TrimEnd('/'));
            return folder;
        }

        private static void InstallUtil(string arguments, string log)
        {
            var start = new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe " + arguments) { UseShellExecute = false, WorkingDirectory = AgentFolder };
            // The stubs folder goes first on PATH so the installer's cmd.exe calls reach the stub,
            // which writes each call's arguments to the file named by CMD_EXE_LOG; MONO_IOMAP lets
            // Windows-style paths resolve under Mono.
            start.EnvironmentVariables["PATH"] = Path.Combine(RepositoryFolder(), "stubs") + ":" + Environment.GetEnvironmentVariable("PATH");
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["CMD_EXE_LOG"] = log;
            using (Process process = Process.Start(start))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        private static X509Certificate2[] AgentCertificates(StoreName storeName, string thumbprint)
        {
            var store = new X509Store(storeName, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            // validOnly is false, so the self-signed certificates are found even though no chain
            // validates them.
            X509Certificate2[] found = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false).Cast<X509Certificate2>().ToArray();
            store.Close();
            return found;
        }

        /// <summary>Under Mono the agent's process is "mono": it is found by its command line.</summary>
        private static int[] AgentProcessIds()
        {
            // Keeps each numeric /proc entry other than this process whose NUL-separated command
            // line has AgentPath as one argument; entries that vanish or cannot be read count as
            // no match.
            return Directory.GetDirectories("/proc")
                .Select(folder => int.TryParse(Path.GetFileName(folder), out int id) ? id : 0)
                .Where(id => id > 0 && id != Process.GetCurrentProcess().Id)
                .Where(id =>
                {
                    try { return File.ReadAllText("/proc/" + id + "/cmdline").Split('\0').Contains(AgentPath); }
                    catch (IOException) { return false; }
                    catch (UnauthorizedAccessException) { return false; }
                })
                .ToArray();
        }

        [Fact]
        public void Installer_InstallsCertificateBindingAndAgentThenUninstalls()
        {
            string log = Path.GetTempFileName();
            int[] agents = new int[0];
            string thumbprint = null;
            try
            {
                InstallUtil("ScannerAgentWcf.exe", log);
                // The agent may appear after installutil exits, so the process list is polled up
                // to 40 times 250 ms apart, about 10 s.
                for (int tries = 0; agents.Length == 0 && tries < 40; tries++)
                {
                    Thread.Sleep(250);
                    agents = AgentProcessIds();
                }
                Assert.Single(agents);

                string[] lines = File.ReadAllLines(log);
                Assert.Contains("/c netsh http add urlacl https://+:9091/ user=INTERACTIVE", lines);
                string sslcert = Assert.Single(lines, line => line.StartsWith("/c netsh http add sslcert ipport=0.0.0.0:9091 certhash="));
                thumbprint = sslcert.Split(' ').Single(part => part.StartsWith("certhash=")).Substring("certhash=".Length);
                // The machine's own certificate, not the shipped one, is bound, trusted and handed to Firefox.
                Assert.NotEqual(ShippedThumbprint, thumbprint);
                Assert.Single(AgentCertificates(StoreName.My, thumbprint));
                Assert.Single(AgentCertificates(StoreName.Root, thumbprint));
                Assert.Empty(AgentCertificates(StoreName.Root, ShippedThumbprint));
                Assert.Equal(thumbprint, new X509Certificate2(Path.Combine(AgentFolder, "firefox_add_cert", "ScannerAgentCert.cer")).Thumbprint);
                Assert.Contains(lines, line => line.EndsWith(@"\firefox_add_cert\add-certs.cmd"));
            }
            finally
            {
                // Runs even when an assertion fails so the agent is stopped and uninstall still
                // runs; agents stays empty if install itself failed.
                foreach (int id in agents) Process.GetProcessById(id).Kill();
                InstallUtil("/u ScannerAgentWcf.exe", log);
            }

            // After uninstall the bound certificate must be gone from both stores and the log must
            // show the port binding deleted.
            Assert.Empty(AgentCertificates(StoreName.My, thumbprint));
            Assert.Empty(AgentCertificates(StoreName.Root, thumbprint));
            Assert.Contains("/c netsh http delete sslcert ipport=0.0.0.0:9091", File.ReadAllLines(log));
            File.Delete(log);
        }
    }
}
