namespace HarmonyProviders
    {
    /// <summary>
    /// Specifies the type of a provider
    /// </summary>
    public enum ProviderTypes
        {
        /// <summary>
        /// Represents a command-only provider
        /// </summary>
        Command,
        /// <summary>
        /// Represents a search-only provider
        /// </summary>
        Search
        }
    }
