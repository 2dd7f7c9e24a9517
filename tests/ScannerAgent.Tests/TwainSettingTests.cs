/*
 * Exercises the TwainSettingBase family on Leadtools TWAIN sessions that read from a TestFeeder
 * folder. Each test starts a fresh session with StartSession, lets a setting object apply its
 * values, then reads them back as single capability values through Value. The tests cover
 * resolution and duplex, the transfer count, which settings turn on MICR reading, the scanner
 * serial, feeder state, and the MICR line read page by page during an acquire.
 */
using Bank.Remittance.Web.RMS.WeldeRia.ImageScan;
using Leadtools.Twain;
using System;
using System.Collections.Generic;
using System.Drawing;
using Xunit;

namespace ScannerAgent.Tests
{
    public class TwainSettingTests
    {
        private static TwainSession StartSession()
        {
            var session = new TwainSession();
            session.Startup(IntPtr.Zero, "tests");
            return session;
        }

        private static object Value(TwainSession session, TwainCapabilityType type)
        {
            return session.GetCapability(type, TwainGetCapabilityMode.Default).OneValueCapability.Value;
        }

        [Fact]
        public void ApplySettings_SetsEachModelsResolutionDuplexAndCapabilities()
        {
            using (new TestFeeder().AddCheque("1", 100, 50))
            {
                // Each setting class is paired with a check of a capability that its model sets;
                // the numbered capability types are passed as raw values as they stand.
                var checks = new Dictionary<TwainSettingBase, Action<TwainSession>>
                {
                    { new TwainUnisysSetting(), s => Assert.Equal(TwainCapabilityValue.ICAPCOMPRESSION_GROUP4, Value(s, TwainCapabilityType.ICAPCOMPRESSION)) },
                    { new TwainBuicSetting(), s => Assert.Equal(TwainCapabilityValue.TWPF_VANILLA, Value(s, TwainCapabilityType.ICAP_PIXELFLAVOR)) },
                    { new TwainDocuCapSetting(), s => Assert.Equal(0, Value(s, TwainCapabilityType.ICAPBRIGHTNESS)) },
                    { new TwainEpsonDS760Setting(), s => Assert.Equal((short)1, Value(s, (TwainCapabilityType)32835)) },
                    { new TwainMicroExSetting(), s => Assert.Equal(50, Value(s, (TwainCapabilityType)48130)) },
                    { new TwainMicrotekSetting(), s => Assert.Equal(115, Value(s, TwainCapabilityType.ICAPTHRESHOLD)) },
                };
                foreach (var check in checks)
                {
                    // A fresh session per setting keeps one model's values from leaking into the
                    // next model's check.
                    TwainSession session = StartSession();
                    check.Key.Session = session;
                    // Every model asks the device for duplex as isDuplex says.
                    check.Key.ApplySettings(0, true, 300);
                    Assert.True(session.EnableDuplexScanning, check.Key.GetType().Name);
                    // The second call must turn duplex back off and set 300 dpi both ways, so the
                    // last call's values are the ones kept.
                    check.Key.ApplySettings(0, false, 300);
                    Assert.Equal(new SizeF(300, 300), session.Resolution);
                    Assert.False(session.EnableDuplexScanning, check.Key.GetType().Name);
                    check.Value(session);
                }

                TwainSession untouched = StartSession();
                // The TM-S1000 setting applies nothing to the session: duplex stays off and the
                // resolution never becomes 300.
                new TwainEpsonTms1000Setting(untouched).ApplySettings(0, true, 300);
                Assert.False(untouched.EnableDuplexScanning);
                Assert.NotEqual(new SizeF(300, 300), untouched.Resolution);
            }
        }

        [Fact]
        public void ApplySettings_DoublesTheTransferCountForDuplexAndLeavesItOpenWithoutMaximum()
        {
            using (new TestFeeder().AddCheque("1", 100, 50))
            {
                TwainSession session = StartSession();
                // The first argument caps the transfers; with duplex each cheque gives two pages,
                // so 5 becomes 10, while 0 means no cap and is stored as -1.
                new TwainUnisysSetting(session).ApplySettings(5, true, 200);
                Assert.Equal(10, Value(session, TwainCapabilityType.XFERCOUNT));
                new TwainUnisysSetting(session).ApplySettings(0, true, 200);
                Assert.Equal(-1, Value(session, TwainCapabilityType.XFERCOUNT));

                session = StartSession();
                // The same rule holds through CAP_XFERCOUNT: without duplex 4 stays 4, and 0 still
                // gives -1 with duplex on.
                new TwainMicroExSetting(session).ApplySettings(4, false, 200);
                Assert.Equal(4, Value(session, TwainCapabilityType.CAP_XFERCOUNT));
                new TwainMicroExSetting(session).ApplySettings(0, true, 200);
                Assert.Equal(-1, Value(session, TwainCapabilityType.CAP_XFERCOUNT));
            }
        }

        [Fact]
        public void MicrIsEnabledOnlyByTheUnisysSettings()
        {
            using (new TestFeeder().AddCheque("1", 100, 50))
            {
                TwainSession session = StartSession();
                var unisys = new TwainUnisysSetting(session);
                // MICR support depends on state set by ApplySettings, not on the class alone:
                // false before the call, true after; the base and TM-S1000 settings never report
                // it.
                Assert.False(unisys.IsMicrReadSupported());
                Assert.False(new TwainEpsonTms1000Setting(session).IsMicrReadSupported());
                unisys.ApplySettings(0, true, 200);
                Assert.True(unisys.IsMicrReadSupported());
                Assert.False(new TwainSettingBase(session).IsMicrReadSupported());
            }
        }

        [Fact]
        public void GetScannerSerial_ReadsTheSerialOnlyWhereTheDeviceReportsOne()
        {
            using (var feeder = new TestFeeder().AddCheque("1", 100, 50))
            {
                // A fresh session is started after the serial file is written; without that file
                // the fallback text is returned.
                Assert.Equal("Not known", new TwainSettingBase(StartSession()).GetScannerSerial());
                feeder.WithSerial("SN-42");
                Assert.Equal("SN-42", new TwainSettingBase(StartSession()).GetScannerSerial());
            }
        }

        [Fact]
        public void IsFeederLoaded_FollowsTheFeeder()
        {
            using (var feeder = new TestFeeder().AddCheque("1", 100, 50))
            {
                var setting = new TwainSettingBase(StartSession());
                // The same setting object follows the folder's contents on each call, so emptying
                // the feeder flips the result without a new session.
                Assert.True(setting.IsScannerOnline());
                Assert.True(setting.IsFeederLoaded());
                feeder.Empty();
                Assert.False(setting.IsFeederLoaded());
            }
        }

        [Fact]
        public void UnisysMicrCodeline_ReadsEachFrontsCodelineThroughGlobalMemory()
        {
            using (new TestFeeder().AddCheque("1", 100, 50, "  <12345< 678>  ").AddCheque("2", 100, 50, "<12!45<").AddCheque("3", 100, 50))
            {
                TwainSession session = StartSession();
                var setting = new TwainUnisysSetting(session);
                setting.ApplySettings(0, false, 200);
                var read = new List<Tuple<string, int>>();
                // The handler runs once per acquired page and reads that page's MICR line as it
                // arrives.
                session.AcquirePage += (sender, e) =>
                {
                    string micr = setting.MicrCodeline(session, out int confidence);
                    read.Add(Tuple.Create(micr, confidence));
                };
                session.Acquire();
                session.Shutdown();

                // Duplex is off, so each cheque gives one page.
                Assert.Equal(3, read.Count);
                // Surrounding spaces are trimmed and a complete line scores 100; the line with '!'
                // comes back unchanged scoring 0; a cheque without a MICR file gives an empty line
                // and 0.
                Assert.Equal(Tuple.Create("<12345< 678>", 100), read[0]);
                Assert.Equal(Tuple.Create("<12!45<", 0), read[1]);
                Assert.Equal(Tuple.Create("", 0), read[2]);
            }
        }
    }
}
