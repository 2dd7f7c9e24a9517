/*
 * Sets up and tears down the local HTTPS agent as a Windows installer. On commit, it generates a
 * self-signed localhost certificate for this machine, puts the pfx with its private key in the
 * LocalMachine My store and the public certificate in Root, then registers the URL reservation and
 * SSL binding for port 9091. It also drops the public certificate for the add-certs.cmd script in
 * the firefox_add_cert folder and starts the agent. After uninstall, it kills the agent, removes
 * matching certificates from both stores and deletes both netsh registrations. RunDosCommand never
 * waits, so fixed sleeps are the only spacing between steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.IO;
using System.Diagnostics;
using System.ServiceProcess;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace ScannerAgentWcf
{
    [RunInstaller(true)]
    public class ScannerAgentConsoleInstaller : Installer
    {

        private System.ComponentModel.IContainer components = null;

        string certPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\ScannerAgentCert.pfx";
        string certPassword = "<certificate-password>";

        public ScannerAgentConsoleInstaller()
        {
            InitializeComponent();
        }

        private void ScannerAgentConsoleInstaller_Committed(object sender, InstallEventArgs e)
        {
            byte[] machineCertificate = CreateMachineCertificate();
            // Loading the pfx gives the thumbprint for the SSL binding and the DER bytes, without
            // the private key, for the Root store and the .cer file.
            X509Certificate2 certificate = new X509Certificate2(machineCertificate, certPassword);
            InstallCertificateOnLocalMachine(StoreName.My, machineCertificate, certPassword);
            Thread.Sleep(2000);
            // Root receives only the public certificate, so the private key lives solely in the My
            // store entry.
            InstallCertificateOnLocalMachine(StoreName.Root, certificate.RawData, certPassword);

            // RunDosCommand returns as soon as cmd.exe starts, so these pauses are what keep one
            // netsh call from racing the next.
            RunDosCommand(@"/c netsh http add urlacl https://+:9091/ user=INTERACTIVE");
            Thread.Sleep(5000);
            // Binds this certificate's thumbprint to every IPv4 address on port 9091, matching the
            // host address used by Program.
            RunDosCommand("/c netsh http add sslcert ipport=0.0.0.0:9091 " + "certhash=" + certificate.Thumbprint + " " + "appid={00000000-0000-0000-0000-000000000000}");
            Thread.Sleep(5000);
            // The firefox_add_cert folder must already exist next to the assembly, or
            // WriteAllBytes throws.
            File.WriteAllBytes(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "firefox_add_cert", "ScannerAgentCert.cer"), certificate.RawData);
            string arg = @"/c " + "\"" + Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + "firefox_add_cert\\add-certs.cmd" + "\"";
            RunDosCommand(arg);
            Thread.Sleep(1000);
            // The agent started next inherits this as its working directory.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            Process.Start(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ScannerAgentWcf.exe"));
        }

        protected override void OnAfterUninstall(IDictionary savedState)
        {
            // Every process with this name is killed so the port is released before the netsh
            // entries are deleted.
            foreach (Process proc in Process.GetProcessesByName("ScannerAgentWcf"))
            {
                proc.Kill();
            }
            RemoveCertificateOnLocalMachine(StoreName.My, certPath);
            Thread.Sleep(2000);
            RemoveCertificateOnLocalMachine(StoreName.Root, certPath);
            RunDosCommand(@"/c netsh http delete sslcert ipport=0.0.0.0:9091");
            RunDosCommand(@"/c netsh http delete urlacl url=https://+:9091/");
        }

        private void InstallCertificateOnLocalMachine(StoreName storeName, byte[] certificateData, string certificatePassword)
        {
            X509Store x509Store = new X509Store(storeName, StoreLocation.LocalMachine);
            // MachineKeySet and PersistKeySet keep the private key in a machine key container
            // after this object is gone, where the SSL binding can use it.
            X509Certificate2 x509 = new X509Certificate2(certificateData, certificatePassword, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            x509Store.Open(OpenFlags.ReadWrite | OpenFlags.MaxAllowed);
            x509Store.Add(x509);
            x509Store.Close();
        }

        /// <summary>
        /// Makes this machine's own certificate for localhost, with the subject of the shipped one,
        /// as a pfx under certPassword, so that no two installations trust the same key.
        /// </summary>
        private byte[] CreateMachineCertificate()
        {
            SecureRandom random = new SecureRandom();
            RsaKeyPairGenerator keyGenerator = new RsaKeyPairGenerator();
            keyGenerator.Init(new KeyGenerationParameters(random, 2048));
            AsymmetricCipherKeyPair keys = keyGenerator.GenerateKeyPair();

            // Reads the subject from the shipped pfx, so that file must exist at certPath and open
            // with certPassword, or this throws.
            X509Name subject = new X509Name(new X509Certificate2(certPath, certPassword).Subject);
            X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
            // A random non-negative serial of up to 64 bits.
            generator.SetSerialNumber(new BigInteger(64, random));
            generator.SetIssuerDN(subject);
            generator.SetSubjectDN(subject);
            // Starting validity a day early lets clocks that lag slightly still accept the
            // certificate.
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddYears(20));
            generator.SetPublicKey(keys.Public);
            // Critical BasicConstraints(false) marks it as an end-entity certificate, not a CA.
            generator.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(false));
            generator.AddExtension(X509Extensions.ExtendedKeyUsage, false, new ExtendedKeyUsage(KeyPurposeID.id_kp_serverAuth));
            generator.AddExtension(X509Extensions.SubjectAlternativeName, false, new GeneralNames(new GeneralName(GeneralName.DnsName, "localhost")));

            Pkcs12Store pfx = new Pkcs12StoreBuilder().Build();
            // Signing with the certificate's own private key makes it self-signed; the key and
            // certificate are stored under the alias "localhost".
            pfx.SetKeyEntry("localhost", new AsymmetricKeyEntry(keys.Private), new[] { new X509CertificateEntry(generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keys.Private, random))) });
            using (MemoryStream stream = new MemoryStream())
            {
                pfx.Save(stream, certPassword.ToCharArray(), random);
                return stream.ToArray();
            }
        }

        private void RemoveCertificateOnLocalMachine(StoreName storeName, string certificatePath)
        {
            X509Store x509Store = new X509Store(storeName, StoreLocation.LocalMachine);
            x509Store.Open(OpenFlags.ReadWrite | OpenFlags.IncludeArchived);
            // With validOnly false, expired or untrusted certificates whose subject name contains
            // the search string also match. Every match is removed, including ones this
            // installation did not create.
            X509Certificate2Collection certificates = x509Store.Certificates.Find(X509FindType.FindBySubjectName, @"ReceivablesEdge", false);
            foreach (X509Certificate2 cert in certificates)
            {
                x509Store.Remove(cert);
            }
            x509Store.Close();
        }

        private void RunDosCommand(string cmd)
        {
            // Starts cmd.exe hidden with the given arguments. Callers pass "/c" so the shell exits
            // after one command. Output and exit code are never read, so a failed command goes
            // unnoticed.
            System.Diagnostics.Process proc = new System.Diagnostics.Process(); System.Diagnostics.ProcessStartInfo pi = new System.Diagnostics.ProcessStartInfo();
            pi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            pi.FileName = "cmd.exe";
            pi.Arguments = cmd;
            proc.StartInfo = pi;
            proc.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Committed += new System.Configuration.Install.InstallEventHandler(this.ScannerAgentConsoleInstaller_Committed);
        }

        #endregion

    }
}
