/*
 * Exercises UndoStore, which keeps turned-off startup entries in a JSON journal under
 * UndoStore.Dir(). Each test deletes the journal first, so Add, Load, Save, MarkRestored and
 * DisabledKeys start from a known state. The tests show newest-first order, a cap of 500 entries,
 * and that restored entries leave DisabledKeys while staying in the journal. They also show that a
 * blank or unparsable file reads as empty and is overwritten on the next Add.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AtlasStartupWpf;
using Xunit;

namespace AtlasStartupWpf.Tests
{
    public class UndoStoreTests
    {
        /// <summary>
        /// This is the file UndoStore reads and writes, so tests can corrupt or delete it directly.
        /// </summary>
        static string Journal { get { return Path.Combine(UndoStore.Dir(), "undo-journal.json"); } }

        /// <summary>
        /// xUnit creates a new instance for every test, so this runs before each one.
        /// </summary>
        public UndoStoreTests() { File.Delete(Journal); }

        /// <summary>
        /// The Id doubles as Name, and only Id, Source and KeyName vary between tests.
        /// </summary>
        static UndoEntry Entry(string id, string source, string keyName)
        {
            return new UndoEntry { Id = id, Name = id, Source = source, KeyName = keyName, Value = "x.exe", Method = "approved", When = "2026-12-13 10:00" };
        }

        [Fact]
        public void TurnOffIsJournalled_ThenRestored()
        {
            UndoStore.Add(Entry("a", "HKCU_RUN", "Foo"));
            UndoStore.Add(Entry("b", "FOLDER_USER", "bar.lnk"));
            Assert.Equal(new[] { "b", "a" }, UndoStore.Load().Select(x => x.Id));
            // The upper-case key is found although the line below shows the stored case, so this
            // containment check ignores case.
            Assert.Contains("FOLDER_USER||BAR.LNK", UndoStore.DisabledKeys());

            // The entry stays in the journal with Restored set, and its key leaves DisabledKeys.
            UndoStore.MarkRestored("a");
            Assert.True(UndoStore.Load().Single(x => x.Id == "a").Restored);
            Assert.Equal(new[] { "FOLDER_USER||bar.lnk" }, UndoStore.DisabledKeys());
        }

        [Fact]
        public void JournalKeepsTheNewest500()
        {
            // Saving 500 entries old0 to old499 fills the journal to the cap.
            UndoStore.Save(Enumerable.Range(0, 500).Select(i => Entry("old" + i, "HKCU_RUN", "k" + i)).ToList());
            UndoStore.Add(Entry("new", "HKCU_RUN", "n"));
            List<UndoEntry> l = UndoStore.Load();
            Assert.Equal(500, l.Count);
            Assert.Equal("new", l[0].Id);
            // The new entry goes in front and old499 is dropped, so old498 becomes the last of the
            // 500.
            Assert.Equal("old498", l[499].Id);
        }

        [Fact]
        public void JournalPastTheSerializersDefaultLengthStillReadsBack()
        {
            // 300 values of 8000 characters give about 2.4 million characters, more than the
            // serializer's default maximum length.
            List<UndoEntry> big = Enumerable.Range(0, 300).Select(i => Entry("old" + i, "HKCU_RUN", "k" + i)).ToList();
            big.ForEach(x => x.Value = new string('x', 8000));
            UndoStore.Save(big);
            UndoStore.Add(Entry("new", "HKCU_RUN", "n"));
            // 300 plus 1 is below the cap, so nothing is dropped.
            Assert.Equal(301, UndoStore.Load().Count);
        }

        [Fact]
        public void EmptyOrBrokenJournalReadsAsEmpty_AndIsReplaced()
        {
            File.WriteAllText(Journal, "  ");
            Assert.Empty(UndoStore.Load());
            File.WriteAllText(Journal, "not json");
            Assert.Empty(UndoStore.Load());
            // A broken journal also yields no disabled keys.
            Assert.Empty(UndoStore.DisabledKeys());
            UndoStore.Add(Entry("a", "HKCU_RUN", "Foo"));
            // Add replaces the broken file with a journal of one entry.
            Assert.Single(UndoStore.Load());
        }
    }
}
