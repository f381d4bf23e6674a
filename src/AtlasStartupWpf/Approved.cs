using System;
using Microsoft.Win32;

namespace AtlasStartupWpf {
    // Windows records the "Startup" tab toggle in the StartupApproved key:
    //   ...\StartupApproved\Run          (HKCU / HKLM)
    //   ...\StartupApproved\Run32        (HKLM 32-bit)
    //   ...\StartupApproved\StartupFolder (per-user & common startup folder)
    // Binary value: first byte 0x02 = enabled, 0x03 = disabled (a disable also
    // stores an 8-byte FILETIME at offset 4).
    public static class Approved {
        const string BasePath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\StartupApproved\";

        public static string SubKeyFor(string source) {
            if (source == "HKCU_RUN" || source == "HKLM_RUN") return "Run";
            if (source == "HKLM_RUN32") return "Run32";
            if (source == "FOLDER_USER" || source == "FOLDER_ALL") return "StartupFolder";
            return null; // other sources have no approval key
        }

        static RegistryKey ApprovalKeyFor(string source, bool writable) {
            // Only these sources live under HKLM; writing them needs rights to the machine hive,
            // otherwise the catch returns null.
            bool machine = (source == "HKLM_RUN" || source == "HKLM_RUN32" || source == "FOLDER_ALL");
            string sub = SubKeyFor(source);
            if (sub == null) return null;
            RegistryKey hive = machine ? Registry.LocalMachine : Registry.CurrentUser;
            // For writing, the approval key is created when absent, since Windows only makes it
            // after a first toggle.
            try { return writable ? (hive.OpenSubKey(BasePath + sub, true) ?? hive.CreateSubKey(BasePath + sub))
                                  : hive.OpenSubKey(BasePath + sub); }
            catch { return null; }
        }

        // Does Windows currently have this entry switched off?
        public static bool IsDisabled(string source, string valueName) {
            try {
                using (var k = ApprovalKeyFor(source, false)) {
                    // No key or no value means Windows has never toggled the entry, which reads as
                    // enabled.
                    if (k == null) return false;
                    var data = k.GetValue(valueName) as byte[];
                    if (data == null || data.Length == 0) return false;
                    // Only the low bit is tested, so 0x03 and other odd first bytes count as
                    // disabled and 0x02 as enabled.
                    return (data[0] & 1) != 0; // 0x03 = disabled
                }
            } catch { return false; }
        }

        // Can this entry be toggled by flipping an approval value?
        public static bool Supported(string source) { return SubKeyFor(source) != null; }

        public static bool SetEnabled(string source, string valueName, bool enabled) {
            try {
                using (var k = ApprovalKeyFor(source, true)) {
                    if (k == null) return false;
                    // Always 12 bytes: flag byte, three zero bytes, then the 8-byte FILETIME at
                    // offset 4 left zero when enabling.
                    var data = new byte[12];
                    data[0] = enabled ? (byte)0x02 : (byte)0x03;
                    if (!enabled) {
                        // Local time converted to UTC FILETIME ticks; BitConverter writes
                        // little-endian on Windows, as the registry value expects.
                        long ft = DateTime.Now.ToFileTime();
                        Array.Copy(BitConverter.GetBytes(ft), 0, data, 4, 8);
                    }
                    k.SetValue(valueName, data, RegistryValueKind.Binary);
                    return true;
                }
            } catch { return false; }
        }
    }
}
