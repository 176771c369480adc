/*
 * Rebuilds the index that TestHome writes and checks the saved file: which watched files become
 * items, how they are typed, and that access counts survive a rebuild.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using HarmonyIndex;
using Xunit;

namespace HarmonyTests
{
    public class IndexTests
    {
        /// <summary>
        /// Gives the FileType of each item in the saved index, by name
        /// </summary>
        static ILookup<string, string> SavedItems(string index)
        {
            return XDocument.Load(index).Descendants("item").ToLookup(i => i.Element("Name").Value, i => i.Element("FileType").Value);
        }

        [Fact]
        public void ReindexFindsWatchedFilesAndKeepsAccessCounts()
        {
            string appData = TestHome.Start();
            string index = TestHome.WriteIndex(appData);

            TestHome.Reindex(index);

            ILookup<string, string> items = SavedItems(index);
            // Start Menu is searched with subfolders, so Accessories/Paint is included. Favorites
            // is searched without them, so Old/Stale.url is left out. The Missing folder adds
            // nothing.
            Assert.Equal(new[] { "News", "Notepad", "Paint", "Snipping Tool" }, items.Select(i => i.Key).OrderBy(n => n));
            Assert.Equal("Application", items["Paint"].Single());
            // Paint.lnk is an Application; News.url has neither .lnk nor .exe, so it is a File.
            Assert.NotEqual("Application", items["News"].Single());

            Index.IncrementAccessCount(Path.Combine(appData, "Start Menu", "Notepad.lnk"));
            Assert.Equal(1, TestHome.SavedAccessCount(index, "Notepad"));

            // The rebuild carries each count over by full path, so Notepad stays at 1 instead of
            // going back to 0.
            TestHome.Reindex(index);
            Assert.Equal(1, TestHome.SavedAccessCount(index, "Notepad"));
        }

        [Fact]
        public void MissingIndexThrowsSoTheDefaultIsWritten()
        {
            string appData = TestHome.Start();

            // The Harmony folder exists but index.xml does not, so the load throws a
            // FileNotFoundException, which is an IOException.
            Assert.ThrowsAny<IOException>(() => Index.LoadDatabase(Path.Combine(appData, "Harmony", "index.xml")));
        }
    }
}
