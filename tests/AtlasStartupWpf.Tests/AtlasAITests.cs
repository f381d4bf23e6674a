using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AtlasStartupWpf;
using Xunit;

namespace AtlasStartupWpf.Tests
{
    public class AtlasAITests
    {
        static readonly string MemFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RenreTor", "Atlas", "memory.json");

        public AtlasAITests() { if (File.Exists(MemFile)) File.Delete(MemFile); }

        [Fact]
        public void MemoryIsKeptPerApp_AndReadableFromAnother()
        {
            AtlasAI.Initialize("app-a");
            AtlasAI.Remember("pc", "desk-7");
            Assert.Equal("desk-7", AtlasAI.Recall("pc"));

            AtlasAI.Initialize("app-b");
            Assert.Equal("", AtlasAI.Recall("pc"));
            Assert.Equal("desk-7", AtlasAI.RecallFrom("app-a", "pc"));
            AtlasAI.Remember("pc", "laptop");
            AtlasAI.Forget("pc");
            Assert.Equal("", AtlasAI.Recall("pc"));
            Assert.Equal("desk-7", AtlasAI.RecallFrom("app-a", "pc"));
            Assert.True(AtlasAI.GetAllMemory().ContainsKey("app-b.lastSeen"));
        }

        [Fact]
        public void SummaryLeavesOutEvents_AndEventDetailIsCutTo80()
        {
            AtlasAI.Initialize("app-a");
            AtlasAI.Remember("pc", "desk-7");
            AtlasAI.LogEvent("scan", new string('x', 100));
            AtlasAI.LogEvent("none", null);

            Dictionary<string, string> mem = AtlasAI.GetAllMemory();
            Assert.Equal(80, mem[mem.Keys.Single(k => k.StartsWith("app-a.evt.") && k.EndsWith(".scan"))].Length);
            Assert.Equal("", mem[mem.Keys.Single(k => k.StartsWith("app-a.evt.") && k.EndsWith(".none"))]);
            string summary = AtlasAI.CrossAppSummary();
            Assert.Contains("app-a.pc: desk-7", summary);
            Assert.DoesNotContain(".evt.", summary);
        }

        [Fact]
        public void BrokenMemoryFileReadsAsEmpty_AndIsReplaced()
        {
            AtlasAI.Initialize("app-a");
            File.WriteAllText(MemFile, "not json");
            Assert.Empty(AtlasAI.GetAllMemory());
            Assert.Equal("", AtlasAI.CrossAppSummary());
            AtlasAI.Remember("pc", "desk-7");
            Assert.Equal("desk-7", AtlasAI.Recall("pc"));
            Assert.Single(AtlasAI.GetAllMemory());
        }

        [Fact]
        public void MemoryBusyWithAnotherWriterIsNotOverwritten()
        {
            AtlasAI.Initialize("app-a");
            AtlasAI.Remember("pc", "desk-7");
            using (new FileStream(MemFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                AtlasAI.Remember("os", "win11");
                AtlasAI.Forget("pc");
            }
            Assert.Equal("desk-7", AtlasAI.Recall("pc"));
        }
    }
}
