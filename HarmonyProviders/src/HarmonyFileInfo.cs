namespace HarmonyIndex
{
	/// <summary>
	/// Represents a file in the Harmony index. A new instance, with an empty FileName, is the
	/// "nothing found" answer.
	/// </summary>
	public class HarmonyFileInfo
	{
		/// <summary>
		/// Gets or sets the name shown for the file
		/// </summary>
		public string Name { get; set; } = "";
		/// <summary>
		/// Gets or sets the full path of the file
		/// </summary>
		public string FileName { get; set; } = "";
		/// <summary>
		/// Gets or sets how often the file was launched
		/// </summary>
		public int AccessCount { get; set; }
	}
}
