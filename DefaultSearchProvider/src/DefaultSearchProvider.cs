/*
 * Searches the shared file index for applications and launches them. Search matches the lowercased
 * names of index items of type Application against a pattern, ranks them by access count, stores
 * the result and resets the selection to the first entry. IncrementSelection and
 * DecrementSelection move that selection within the result bounds. Execute launches the selected
 * file and records the access, or, with no results, tries to run the typed text as a command.
 * Initialize and SaveConfiguration read and write the instance's properties as XML in a config
 * file named after the type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using HarmonyProviders;
using System.Reflection;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Linq;
using HarmonyIndex;
using System.Text.RegularExpressions;
using System.Xml.XPath;

namespace DefaultSearchProvider
{
    [Serializable]
    [Provider(ProviderTypes.Search)]
    public class DefaultSearchProvider : ISearchProvider
    {
        #region Config Properties

        public string Name { get; set; }

        public string Author { get; set; }

        public string URL { get; set; }

        public string ProviderIdentifier { get; set; }

        public string ShortIdentifier { get; set; }

        /// <summary>
        /// Read from the assembly at call time. It has no setter, so XmlSerializer neither saves
        /// nor restores it.
        /// </summary>
        public string Version
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }

        }

        /// <summary>
        /// Fixed at true and read-only, so it is also left out of the saved configuration.
        /// </summary>
        public bool SearchOnKeyPress
        {
            get { return true; }
        }
        #endregion
        #region ProviderMethods

        //Initializes the provider, if there is a settings file present, it will load from it.
        public IProvider Initialize()
        {
            // The path is the user's application data folder, then Harmony\Plugins, then the full
            // type name plus ".config", giving
            // "DefaultSearchProvider.DefaultSearchProvider.config".
            if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Harmony\Plugins\" + this.GetType().ToString() + ".config"))
            {
                try
                {
                    // Returns a new deserialized instance rather than filling this one. Any read
                    // or parse error is swallowed and falls through to the defaults below.
                    XmlSerializer xs = new XmlSerializer(this.GetType());
                    using (StreamReader sr = new StreamReader(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Harmony\Plugins\" + this.GetType().ToString() + ".config"))
                    {
                        IProvider p = (IProvider)xs.Deserialize(sr);
                        sr.Close();
                        return p;
                    }
                }
                catch { }
            }
            // Used when there is no file or loading failed, so callers must keep the returned
            // instance.
            return new DefaultSearchProvider() { Name = "Default Search Provider", Author = "Jordan Avery", URL = "", ProviderIdentifier = "default", ShortIdentifier = "def" };
        }

        //Saves the configuration by deleting any present settings files and creating a new one from the values of the current instance
        public void SaveConfiguration()
        {
            if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Harmony\Plugins\" + GetType().ToString() + ".config"))
            {
                File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Harmony\Plugins\" + GetType().ToString() + ".config");
            }
            // Only public read/write properties are written. The Plugins folder must already
            // exist, or StreamWriter throws.
            StreamWriter writer = new StreamWriter(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Harmony\Plugins\" + GetType().ToString() + ".config");
            XmlSerializer xs = new XmlSerializer(GetType());
            xs.Serialize(writer, this);
            writer.Close();
        }

        public object Execute(string _searchString)
        {
            // With results, the text is ignored and the selected entry is started. Its access
            // count is raised, which moves it up in later searches.
            if (currentFiles != null && currentFiles.Count() != 0)
            {
                System.Diagnostics.Process.Start(currentFiles.ElementAt(currentFile).FileName);
                HarmonyIndex.Index.IncrementAccessCount(currentFiles.ElementAt(currentFile).FileName);
            }
            else
            {
                try
                {
                    // For "notepad a.txt" this starts "notepad" with arguments " a.txt", keeping
                    // the leading space. If that throws, the whole text is tried as one target,
                    // and a second failure is ignored.
                    string[] words = _searchString.Split(' ');
                    // First word is the program, the text after it its arguments.
                    System.Diagnostics.Process.Start(words[0], _searchString.Substring(words[0].Length));
                }
                catch
                {
                    try
                    {
                        System.Diagnostics.Process.Start(_searchString);
                    }
                    catch
                    {
                    }
                }
            }
            // Always returns null.
            return null;
        }
        #endregion


        //Increments the selected file in the list
        public HarmonyFileInfo IncrementSelection()
        {
            if (currentFiles != null && currentFiles.Count() > 0)
            {
                // Clamps at the last index: with 3 results at index 2, it goes to 3 and back to 2.
                // With no results, an empty HarmonyFileInfo is returned.
                currentFile++;
                if (currentFile > currentFiles.Count() - 1)
                {
                    --currentFile;
                }
                return currentFiles.ElementAt(currentFile);
            }
            return new HarmonyFileInfo();
        }


        //Decrements the selected file in the list
        public HarmonyFileInfo DecrementSelection()
        {
            if (currentFiles != null && currentFiles.Count() > 0)
            {
                // Clamps at 0, so stepping back from the first entry stays on it.
                currentFile--;
                if (currentFile < 0)
                {
                    currentFile = 0;
                }
                return currentFiles.ElementAt(currentFile);
            }
            return new HarmonyFileInfo();
        }
        //Contains the currently selected file
        private int currentFile;
        /// <summary>
        /// Holds a deferred query, so each Count or ElementAt call reruns it against the index as
        /// it is at that moment.
        /// </summary>
        private IEnumerable<HarmonyFileInfo> currentFiles;
        public object Search(string _searchString)
        {
            _searchString = _searchString.ToLower();
            // Both the pattern and the names are lowercased, so matching ignores case. An invalid
            // pattern such as "(" throws ArgumentException here.
            Regex reg = new Regex(_searchString);
            // The search text is a pattern (MainForm sends "n.*p.*" for "np") matched against the
            // lowercased name; an empty string matches every application.
            currentFiles = from item in HarmonyIndex.Index.IndexDatabase.Descendants("item")
                           where item.Element("FileType").Value == "Application" && reg.IsMatch(item.Element("Name").Value.ToLower())
                           let l = new { item = item, aCount = Convert.ToInt32(item.Element("AccessCount").Value) }
                           orderby l.aCount descending
                           select new HarmonyFileInfo() { Name = l.item.Element("Name").Value, FileName = l.item.Element("FileName").Value, AccessCount = Convert.ToInt32(l.item.Element("AccessCount").Value) };

            // Every new search starts at the highest-ranked match.
            currentFile = 0;
            if (currentFiles.Count() > 0)
            {
                return currentFiles.First();
            }
            return new HarmonyFileInfo();
        }
    }
}
