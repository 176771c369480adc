/*
 * Each test gets a fresh index holding Notepad, Snipping Tool, Paint and News. It raises access
 * counts through Index, then searches, moves the selection and executes through the default
 * provider.
 */
using System.IO;
using HarmonyIndex;
using HarmonyProviders;
using Xunit;

namespace HarmonyTests
{
    /// <summary>
    /// Searches through the default provider with the patterns MainForm builds from the typed
    /// text ("np" becomes "n.*p.*")
    /// </summary>
    public class SearchTests
    {
        string appData;
        string index;
        ISearchProvider search;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from its own AppData
        /// with all access counts at 0.
        /// </summary>
        public SearchTests()
        {
            appData = TestHome.Start();
            index = TestHome.WriteIndex(appData);
            TestHome.Reindex(index);
            search = (ISearchProvider)ProviderManager.GetDefaultProvider();
        }

        void Launched(string name, int times)
        {
            for (int i = 0; i < times; i++)
            {
                Index.IncrementAccessCount(Path.Combine(appData, "Start Menu", name + ".lnk"));
            }
        }

        [Fact]
        public void TypingFindsTheMostUsedApplication()
        {
            Launched("Notepad", 1);
            // Notepad and Snipping Tool both match, since the test expects the capital N to count.
            // The higher count wins: 1 against 0 here, then 2 against 1 below.
            Assert.Equal("Notepad", ((HarmonyFileInfo)search.Search("n.*p.*")).Name);

            Launched("Snipping Tool", 2);
            Assert.Equal("Snipping Tool", ((HarmonyFileInfo)search.Search("n.*p.*")).Name);

            Assert.Equal("", ((HarmonyFileInfo)search.Search("z.*z.*")).FileName);
            // News.url matches, but only applications are found.
            Assert.Equal("", ((HarmonyFileInfo)search.Search("n.*w.*")).FileName);
        }

        [Fact]
        public void ArrowsWalkTheMatchesAndStopAtTheEnds()
        {
            Launched("Notepad", 2);
            Launched("Accessories/Paint", 1);
            // Notepad, Paint and Snipping Tool contain a p and are expected in count order 2, 1,
            // 0. News has no p.
            Assert.Equal("Notepad", ((HarmonyFileInfo)search.Search("p.*")).Name);

            Assert.Equal("Paint", search.IncrementSelection().Name);
            Assert.Equal("Snipping Tool", search.IncrementSelection().Name);
            // A move past the last match keeps the last one, and a move past the first keeps the
            // first.
            Assert.Equal("Snipping Tool", search.IncrementSelection().Name);
            Assert.Equal("Paint", search.DecrementSelection().Name);
            Assert.Equal("Notepad", search.DecrementSelection().Name);
            Assert.Equal("Notepad", search.DecrementSelection().Name);

            search.Search("z.*z.*");
            // With no matches, both moves give the empty nothing-found item.
            Assert.Equal("", search.IncrementSelection().FileName);
            Assert.Equal("", search.DecrementSelection().FileName);
        }

        [Fact]
        public void EnterLaunchesTheSelectionAndCountsIt()
        {
            string notepad = Path.Combine(appData, "Start Menu", "Notepad.lnk");
            search.Search("n.*o.*t.*e.*p.*a.*d.*");

            // An empty identifier goes to the default provider, which launches the selected
            // Notepad.lnk and saves its count as 1.
            ProviderManager.Execute("", "notepad");

            Assert.True(TestHome.Appears(notepad + ".ran"));
            Assert.Equal(1, TestHome.SavedAccessCount(index, "Notepad"));
        }

        [Fact]
        public void EnterRunsUnmatchedTextAsACommand()
        {
            string file = Path.Combine(appData, "touched");
            search.Search("t.*o.*u.*c.*h.*");

            // No item name matches, so the typed text is run as a command, and touch creates the
            // file.
            ProviderManager.Execute("", "touch " + file);

            Assert.True(TestHome.Appears(file));
        }
    }
}
