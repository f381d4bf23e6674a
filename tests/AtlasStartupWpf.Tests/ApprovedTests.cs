using System;
using System.IO;
using AtlasStartupWpf;
using Microsoft.Win32;
using Xunit;

namespace AtlasStartupWpf.Tests
{
    // Under Mono the registry is Mono's own, kept under the test run's temporary HOME.
    public class ApprovedTests
    {
        static byte[] Stored(string subKey, string valueName)
        {
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\StartupApproved\" + subKey))
                return k == null ? null : k.GetValue(valueName) as byte[];
        }

        [Fact]
        public void TurnOffThenOnWritesTheStartupApprovedValue()
        {
            string name = "AtlasTest" + Guid.NewGuid().ToString("N");
            Assert.False(Approved.IsDisabled("HKCU_RUN", name));

            Assert.True(Approved.SetEnabled("HKCU_RUN", name, false));
            Assert.True(Approved.IsDisabled("HKCU_RUN", name));
            byte[] off = Stored("Run", name);
            Assert.Equal(12, off.Length);
            Assert.Equal(0x03, off[0]);
            Assert.NotEqual(0L, BitConverter.ToInt64(off, 4));

            Assert.True(Approved.SetEnabled("HKCU_RUN", name, true));
            Assert.False(Approved.IsDisabled("HKCU_RUN", name));
            byte[] on = Stored("Run", name);
            Assert.Equal(0x02, on[0]);
            Assert.Equal(0L, BitConverter.ToInt64(on, 4));
        }

        [Fact]
        public void StartupFolderEntryIsSwitchedByFileName()
        {
            StartupItem it = new StartupItem { Source = Src.FolderUser, KeyName = Path.Combine(Path.GetTempPath(), "Startup", "Tool.lnk") };
            Assert.Equal("Tool.lnk", it.KeyNameForApproved());
            Assert.Equal(@"Vendor\Updater", new StartupItem { Source = Src.Task, KeyName = @"Vendor\Updater" }.KeyNameForApproved());

            Assert.True(Approved.SetEnabled(it.Source, it.KeyNameForApproved(), false));
            Assert.Equal(0x03, Stored("StartupFolder", "Tool.lnk")[0]);
            Assert.True(Approved.IsDisabled(it.Source, "Tool.lnk"));
        }

        [Fact]
        public void SourcesWithoutAnApprovedKeyAreNeitherReadNorWritten()
        {
            foreach (string source in new[] { Src.HkcuRunOnce, Src.Task, Src.Service, Src.Winlogon, Src.Policy })
            {
                Assert.False(Approved.Supported(source));
                Assert.False(Approved.SetEnabled(source, "Foo", false));
                Assert.False(Approved.IsDisabled(source, "Foo"));
            }
        }
    }
}
