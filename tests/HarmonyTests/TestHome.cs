using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using HarmonyProviders;
using Xunit;

namespace HarmonyTests
{
    /// <summary>
    /// Lays out what Harmony finds when it starts, in a temporary folder that stands for AppData
    /// </summary>
    static class TestHome
    {
        /// <summary>
        /// Makes a new AppData with the built plug-ins in Harmony\Plugins and loads them as
        /// MainForm does
        /// </summary>
        /// <returns>The new AppData folder</returns>
        public static string Start()
        {
            string appData = Path.Combine(Path.GetTempPath(), "harmony-tests", Guid.NewGuid().ToString());
            // Mono reads ApplicationData from XDG_CONFIG_HOME.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            string plugins = Path.Combine(appData, "Harmony", "Plugins");
            Directory.CreateDirectory(plugins);
            foreach (string plugin in new[] { "DefaultSearchProvider.dll", "WebSearchProvider.dll" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, plugin), Path.Combine(plugins, plugin));
            }
            ProviderManager.Initialize(true, plugins);
            return appData;
        }

        /// <summary>
        /// Writes an index.xml that watches appData's Start Menu with subfolders, its Favorites
        /// without them, and a folder that does not exist, and fills those folders with programs
        /// </summary>
        /// <returns>The path of index.xml</returns>
        public static string WriteIndex(string appData)
        {
            foreach (string file in new[] { @"Start Menu/Notepad.lnk", @"Start Menu/Snipping Tool.lnk",
                    @"Start Menu/Accessories/Paint.lnk", @"Favorites/News.url", @"Favorites/Old/Stale.url" })
            {
                WriteProgram(Path.Combine(appData, file));
            }
            string folder = "<HarmonyWatchFolder><path>{0}</path><extensions><string>{1}</string></extensions>"
                    + "<watchSubfolders>{2}</watchSubfolders></HarmonyWatchFolder>";
            string index = Path.Combine(appData, "Harmony", "index.xml");
            File.WriteAllText(index, "<harmonyIndex><folders>"
                    + string.Format(folder, Path.Combine(appData, "Start Menu"), "*.lnk", "true")
                    + string.Format(folder, Path.Combine(appData, "Favorites"), "*.url", "false")
                    + string.Format(folder, Path.Combine(appData, "Missing"), "*.lnk", "true")
                    + "</folders><items></items></harmonyIndex>");
            return index;
        }

        /// <summary>
        /// Loads the index and rebuilds it, waiting until the build ends
        /// </summary>
        public static void Reindex(string index)
        {
            HarmonyIndex.Index.LoadDatabase(index);
            HarmonyIndex.Index.RebuildIndex();
            Assert.True(SpinWait.SpinUntil(() => !HarmonyIndex.Index.BuildingIndex, 10000));
        }

        /// <summary>
        /// Reads a file's AccessCount, by name, from the saved index
        /// </summary>
        public static int SavedAccessCount(string index, string name)
        {
            return (int)XDocument.Load(index).Descendants("item").Single(i => i.Element("Name").Value == name).Element("AccessCount");
        }

        /// <summary>
        /// Writes an executable that, once run, leaves a file named like itself plus ".ran"
        /// </summary>
        public static void WriteProgram(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "#!/bin/sh\ntouch \"$0.ran\"\n");
            Process.Start(new ProcessStartInfo("chmod", "+x \"" + path + "\"") { UseShellExecute = false }).WaitForExit();
        }

        /// <summary>
        /// Waits up to ten seconds for a file to appear
        /// </summary>
        public static bool Appears(string path)
        {
            return SpinWait.SpinUntil(() => File.Exists(path), 10000);
        }
    }
}
