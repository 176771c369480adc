using System;

namespace HarmonyProviders
{
    /// <summary>
    /// Represents a command provider
    /// </summary>
    public interface IProvider
        {
        /// <summary>
        /// Gets the command name
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Gets the command version information
        /// </summary>
        string Version { get; }
        /// <summary>
        /// Gets the command author information
        /// </summary>
        string Author { get; }
        /// <summary>
        /// Gets the url
        /// </summary>
        string URL { get; }
        /// <summary>
        /// Gets or sets the command identifier
        /// </summary>
        string ProviderIdentifier { get; set; }
        /// <summary>
        /// Gets or sets the short command identifier
        /// </summary>
        string ShortIdentifier { get; set; }
        /// <summary>
        /// Searches based on a given query and returns an object for display
        /// </summary>
        /// <param name="command">The user's search query</param>
        object Search(string command);
        /// <summary>
        /// Executes a command
        /// </summary>
        /// <param name="command">The command to execute</param>
        object Execute(string command);
        /// <summary>
        /// Initializes the command
        /// </summary>
        IProvider Initialize ();
        /// <summary>
        /// Saves a command's options
        /// </summary>
        void SaveConfiguration ();
        }
    }
