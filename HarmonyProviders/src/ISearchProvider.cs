namespace HarmonyProviders
	{
	/// <summary>
	/// Represents a search provider
	/// </summary>
	public interface ISearchProvider : IProvider
		{
		/// <summary>
		/// Gets whether the command will execute at every key press
		/// </summary>
		bool SearchOnKeyPress { get; }
		/// <summary>
		/// Gets the newly selected file upon a selection increment
		/// </summary>
		/// <returns>HarmonyFileInfo</returns>
		HarmonyIndex.HarmonyFileInfo IncrementSelection();
		/// <summary>
		/// Gets the newly selected file upon a selection decrement
		/// </summary>
		/// <returns>HarmonyFileInfo</returns>
		HarmonyIndex.HarmonyFileInfo DecrementSelection();
		}
	}
