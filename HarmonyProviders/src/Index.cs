using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace HarmonyIndex
{
	/// <summary>
	/// Allows access to the Harmony index: the watched folders and the files found in them
	/// </summary>
	public static class Index
	{
		private static string databasePath;
		private static Task buildTask;
		/// <summary>
		/// Gets the loaded index document
		/// </summary>
		public static XDocument IndexDatabase { get; private set; }
		/// <summary>
		/// Gets whether the index is being rebuilt
		/// </summary>
		public static bool BuildingIndex
		{
			get { return buildTask != null && !buildTask.IsCompleted; }
		}
		/// <summary>
		/// Loads the index; a missing or unreadable file throws
		/// </summary>
		/// <param name="path">The path of the index file</param>
		public static void LoadDatabase(string path)
		{
			IndexDatabase = XDocument.Load(path);
			databasePath = path;
		}
		/// <summary>
		/// Rebuilds the items from the watched folders in the background, then saves the index
		/// </summary>
		public static void RebuildIndex()
		{
			buildTask = Task.Run(new Action(BuildItems));
		}
		private static void BuildItems()
		{
			Dictionary<string, string> accessCounts = new Dictionary<string, string>();
			foreach (XElement item in IndexDatabase.Descendants("item"))
			{
				accessCounts[item.Element("FileName").Value] = item.Element("AccessCount").Value;
			}
			List<string> files = new List<string>();
			foreach (XElement folder in IndexDatabase.Descendants("HarmonyWatchFolder"))
			{
				string path = folder.Element("path").Value;
				// A watch folder that does not exist is passed over.
				if (!Directory.Exists(path))
					continue;
				SearchOption option = (bool)folder.Element("watchSubfolders") ?
						SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
				foreach (XElement extension in folder.Element("extensions").Elements("string"))
				{
					files.AddRange(Directory.GetFiles(path, extension.Value, option));
				}
			}
			IEnumerable<XElement> items = from file in files.Distinct()
					let extension = Path.GetExtension(file).ToLower()
					select new XElement("item",
							new XElement("Name", Path.GetFileNameWithoutExtension(file)),
							new XElement("FileName", file),
							new XElement("FileType", extension == ".lnk" || extension == ".exe" ?
									"Application" : "File"),
							new XElement("AccessCount", accessCounts.ContainsKey(file) ?
									accessCounts[file] : "0"));
			lock (IndexDatabase)
			{
				IndexDatabase.Root.Element("items").ReplaceNodes(items.ToList());
				IndexDatabase.Save(databasePath);
			}
		}
		/// <summary>
		/// Adds one to a file's access count and saves the index
		/// </summary>
		/// <param name="fileName">The full path of the file</param>
		public static void IncrementAccessCount(string fileName)
		{
			lock (IndexDatabase)
			{
				foreach (XElement item in IndexDatabase.Descendants("item"))
				{
					if (item.Element("FileName").Value == fileName)
						item.Element("AccessCount").Value =
								(Convert.ToInt32(item.Element("AccessCount").Value) + 1).ToString();
				}
				IndexDatabase.Save(databasePath);
			}
		}
		/// <summary>
		/// Closes a window on its own thread once the index is no longer being rebuilt
		/// </summary>
		/// <param name="window">The window to close</param>
		public static void CloseWhenFree(System.Windows.Window window)
		{
			(buildTask ?? Task.FromResult(0)).ContinueWith(
					t => window.Dispatcher.BeginInvoke(new Action(window.Close)));
		}
	}
}
