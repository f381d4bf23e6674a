/*
 * Checks how ProgramDb matches a startup entry, given as an exe name, a value name and a command
 * line, and how IsNoisy flags one. Lookup returns a DbEntry or null. The cases fix the order of
 * matching, the six-character minimum for substring matches, and the looser matching IsNoisy uses.
 */
using AtlasStartupWpf;
using Xunit;

// The journal, the memory file and the registry are shared by the program's classes, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AtlasStartupWpf.Tests
{
    public class ProgramDbTests
    {
        [Fact]
        public void KnownProgramIsExplained_AndUpdaterIsNoisy()
        {
            // A full path with arguments still resolves to the OneDrive entry.
            DbEntry e = ProgramDb.Lookup("OneDrive", "OneDrive", @"C:\Users\a\AppData\Local\Microsoft\OneDrive\OneDrive.exe /background");
            Assert.Equal("OneDrive", e.Name);
            Assert.Equal("K", e.Level);
            Assert.NotEmpty(e.What);
            Assert.NotEmpty(e.IfOff);
            Assert.True(ProgramDb.IsNoisy("jusched", "SunJavaUpdateSched", @"C:\Program Files\Common Files\Java\Java Update\jusched.exe"));
        }

        [Fact]
        public void ExactNameBeatsAnySubstring_ExeBeforeValueName()
        {
            // "line" equals a key exactly, so it wins even though the path also contains the
            // longer "googleupdate".
            Assert.Equal("LINE", ProgramDb.Lookup("line", "", @"c:\apps\googleupdate\line.exe").Name);
            // Both names match exactly, and the exe name is tried first, so "discord" beats
            // "line".
            Assert.Equal("Discord", ProgramDb.Lookup("discord", "line", "").Name);
            // An empty exe name falls through to the value name, and "LINE" matches as "line" does
            // in the line above.
            Assert.Equal("LINE", ProgramDb.Lookup("", "LINE", "").Name);
        }

        [Fact]
        public void SubstringNeedsSixCharacters_AndTheLongestKeyWins()
        {
            // "pipeline" contains "line", but that key is under six characters, so there is no
            // match and the result is null.
            Assert.Null(ProgramDb.Lookup("pipeline", "", @"c:\tools\pipeline.exe"));
            // "chrome" (Google Chrome) and "googleupdate" (Google's updater) are both in the path.
            Assert.Equal("U", ProgramDb.Lookup("run", "", @"c:\apps\chrome\googleupdate\run.exe").Level);
        }

        [Fact]
        public void NoisyMatchesShortKeysAnywhere_ButNotPlainPrograms()
        {
            // A short key anywhere in the command line is enough for IsNoisy, where Lookup would
            // refuse it.
            Assert.True(ProgramDb.IsNoisy("", "", @"D:\Games\Steam\steam.exe -silent"));
            // Null parts are accepted, and the value name alone can make an entry noisy.
            Assert.True(ProgramDb.IsNoisy(null, "V380 Pro", null));
            Assert.False(ProgramDb.IsNoisy("notepad", "Notepad", @"C:\Windows\notepad.exe"));
            // All-null input gives false rather than throwing.
            Assert.False(ProgramDb.IsNoisy(null, null, null));
        }
    }
}
