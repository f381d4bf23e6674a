// AtlasAI — Atlas AI engine + persistent memory
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using AtlasPlatform;

namespace AtlasPlatform
{
    public struct AtlasAiResult
    {
        public bool Success;
        public string Reply;
        public int CreditsLeft;
        public string Error;
    }
}

namespace AtlasStartupWpf
{
    /// <summary>
    /// Per-user AI memory is a flat string map in one JSON file, with keys prefixed by app id so
    /// several apps can share the file.
    /// </summary>
    public static class AtlasAI
    {
        // ── Memory (persistent ต่อผู้ใช้ เก็บใน Roaming AppData) ──
        static string _appId = "atlas";          // ตั้งผ่าน Initialize(appId) ตอน launch
        static string _licKey = "";              // license key (ตั้งผ่าน SetLicense)
        static readonly string MemDir = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "RenreTor", "Atlas");

        /// <summary>เรียกครั้งเดียวตอนเปิด app — ตั้ง app id + บันทึกว่า "เห็น" เมื่อไหร่</summary>
        public static void Initialize(string appId)
        {
            _appId = appId;
            // Forces TLS 1.2 for the AI requests; .NET Framework 4.5 may not pick it by default.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            EnsureDir();
            Remember("lastSeen", DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
        }

        /// <summary>ตั้ง license key</summary>
        public static void SetLicense(string key) { _licKey = key ?? ""; }

        /// <summary>ถาม AI — แปะ App Context + ความจำทุกโปรแกรม ไปกับ request</summary>
        public static AtlasAiResult Ask(string licKey, string message, string appContext)
        {
            // แทรกความจำข้ามโปรแกรม
            string crossApp = CrossAppSummary();
            string ctx = appContext ?? "";
            // Memory from every app is added to the request context, not just this app's own keys.
            if (!string.IsNullOrEmpty(crossApp)) ctx += "\n\n[ATLAS Memory — ข้อมูลจากทุกโปรแกรม]\n" + crossApp;
            return AtlasApiService.AskAtlasAi(licKey, message, ctx);
        }

        /// <summary>จำข้อมูล (persistent) — key อยู่ใต้ชื่อ app ของตัวเอง</summary>
        public static void Remember(string key, string value)
        {
            // Each call reads and rewrites the whole file, so two writers can lose each other's
            // changes; the last save wins.
            var mem = Load(true);
            if (mem == null) return;
            mem[_appId + "." + key] = value;
            Save(mem);
        }

        /// <summary>อ่านความจำ ของ app ตัวเอง</summary>
        public static string Recall(string key)
        {
            var mem = Load();
            string full = _appId + "." + key;
            // A missing key returns an empty string, not null, so callers cannot tell a missing
            // key from a stored empty value.
            return mem.ContainsKey(full) ? mem[full] : "";
        }

        /// <summary>อ่านความจำ ของโปรแกรมอื่น (แยกคอนเท็กต์)</summary>
        public static string RecallFrom(string appId, string key)
        {
            var mem = Load();
            string full = appId + "." + key;
            return mem.ContainsKey(full) ? mem[full] : "";
        }

        /// <summary>ลบความจำ 1 รายการ ของ app ตัวเอง</summary>
        public static void Forget(string key)
        {
            var mem = Load(true);
            if (mem == null) return;
            mem.Remove(_appId + "." + key);
            Save(mem);
        }

        /// <summary>ดึงความจำทั้งหมด (ทุกโปรแกรม)</summary>
        public static Dictionary<string, string> GetAllMemory() { return Load(); }

        /// <summary>สรุปความจำ "ข้ามโปรแกรม" ไว้แปะบริบท AI — ข้าม timeline เหตุการณ์</summary>
        public static string CrossAppSummary()
        {
            var mem = Load();
            if (mem.Count == 0) return "";
            var sb = new StringBuilder();
            foreach (var kv in mem)
            {
                // Timeline events are stored as "<app>.evt.<stamp>.<name>" and are left out of the
                // summary to keep it short.
                if (kv.Key.Contains(".evt.")) continue; // ข้ามเหตุการณ์ timeline
                sb.AppendLine(kv.Key + ": " + kv.Value);
            }
            return sb.ToString().Trim();
        }

        /// <summary>บันทึกเหตุการณ์ลง Memory (timeline)</summary>
        public static void LogEvent(string name, string detail)
        {
            // The stamp is minute-precision, so the same event name logged twice in one minute
            // overwrites the first.
            string stamp = DateTime.Now.ToString("yyyyMMddHHmm");
            // Detail is cut to 80 characters, and null becomes empty.
            Remember("evt." + stamp + "." + name, detail != null && detail.Length > 80 ? detail.Substring(0, 80) : (detail ?? ""));
        }

        // ── memory file ──
        static void EnsureDir() { if (!Directory.Exists(MemDir)) Directory.CreateDirectory(MemDir); }
        static string MemFile { get { return Path.Combine(MemDir, "memory.json"); } }

        /// <summary>
        /// A parse failure gives an empty map, and the next Save then overwrites the unreadable
        /// file. A read failure (another app is writing the file) gives an empty map too, but null
        /// when forWrite is set, so Remember and Forget then write nothing.
        /// </summary>
        static Dictionary<string, string> Load(bool forWrite = false)
        {
            try
            {
                if (!File.Exists(MemFile)) return new Dictionary<string, string>();
                string json = File.ReadAllText(MemFile, Encoding.UTF8);
                var s = new JavaScriptSerializer();
                return s.Deserialize<Dictionary<string, string>>(json) ?? new Dictionary<string, string>();
            }
            catch (IOException) { return forWrite ? null : new Dictionary<string, string>(); }
            catch { return new Dictionary<string, string>(); }
        }

        static void Save(Dictionary<string, string> mem)
        {
            try
            {
                EnsureDir();
                var s = new JavaScriptSerializer();
                // Write failures are ignored, so memory only lasts as long as the disk write
                // succeeds.
                File.WriteAllText(MemFile, s.Serialize(mem), Encoding.UTF8);
            }
            catch { /* best-effort local write */ }
        }
    }
}
