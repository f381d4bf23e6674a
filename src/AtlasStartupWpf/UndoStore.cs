using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;

namespace AtlasStartupWpf {
    /// <summary>
    /// Journal and backups share one per-user folder; every method reloads the file, so there is no
    /// cached state to keep in sync.
    /// </summary>
    public static class UndoStore {
        // Folder that holds the journal (+ backups).
        public static string Dir() {
            string d = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                    "RenreTor", "AtlasStartup");
            // Creation failures are swallowed; callers still get the path and later file calls
            // fail inside their own catch blocks.
            try { if (!Directory.Exists(d)) Directory.CreateDirectory(d); } catch { }
            return d;
        }
        static string JournalPath() { return Path.Combine(Dir(), "undo-journal.json"); }
        // Save writes and Load reads with this one length limit, so every journal written reads back.
        const int MaxJsonLength = 8 * 1024 * 1024;

        public static string BackupDir() {
            string d = Path.Combine(Dir(), "backup");
            try { if (!Directory.Exists(d)) Directory.CreateDirectory(d); } catch { }
            return d;
        }

        // forWrite: a journal that exists but cannot be read (locked by another process) gives
        // null, so Add and MarkRestored write nothing instead of replacing it.
        public static List<UndoEntry> Load(bool forWrite = false) {
            try {
                string p = JournalPath();
                if (!File.Exists(p)) return new List<UndoEntry>();
                string json = File.ReadAllText(p, System.Text.Encoding.UTF8);
                // An empty or whitespace file counts as an empty journal rather than a parse
                // error.
                if (string.IsNullOrWhiteSpace(json)) return new List<UndoEntry>();
                var r = new JavaScriptSerializer { MaxJsonLength = MaxJsonLength }.Deserialize<List<UndoEntry>>(json);
                return r ?? new List<UndoEntry>();
            } catch (IOException) { return forWrite ? null : new List<UndoEntry>(); }
            catch { return new List<UndoEntry>(); }
        }

        public static void Save(List<UndoEntry> list) {
            try {
                // The serializer's default length limit is lower; raised to 8 MB so a full
                // 500-entry journal still writes.
                var ser = new JavaScriptSerializer(); ser.MaxJsonLength = MaxJsonLength;
                File.WriteAllText(JournalPath(), ser.Serialize(list), System.Text.Encoding.UTF8);
            } catch { }
        }

        public static void Add(UndoEntry e) {
            var l = Load(true);
            if (l == null) return;
            l.Insert(0, e); // newest first
            // keep the journal bounded (newest 500)
            if (l.Count > 500) l = l.Take(500).ToList();
            Save(l);
        }

        public static void MarkRestored(string id) {
            var l = Load(true);
            if (l == null) return;
            // Marks every entry with a matching id, not just the first; an unknown id still
            // rewrites the file unchanged.
            foreach (var x in l) if (x.Id == id) x.Restored = true;
            Save(l);
        }

        // Keys ("Source||Name") that are currently disabled and not yet restored.
        public static HashSet<string> DisabledKeys() {
            // Keys compare case-insensitively, matching registry value names; null Source or
            // KeyName becomes an empty part.
            var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var x in Load())
                if (!x.Restored) set.Add((x.Source ?? "") + "||" + (x.KeyName ?? ""));
            return set;
        }
    }
}
