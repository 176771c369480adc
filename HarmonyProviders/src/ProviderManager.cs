using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace HarmonyProviders
{
	/// <summary>
	/// Allows access to the provider framework
	/// </summary>
	public static class ProviderManager
	{
		/// <summary>
		/// Execute falls back to this key when given an empty identifier.
		/// </summary>
		private static string defaultProvider = "default";
		private static System.Collections.Hashtable Providers;
		/// <summary>
		/// Initializes the provider manager
		/// </summary>
		/// <param name="_loadAllPlugins">Specifies whether to load settings
		/// for all plugins</param>
		/// <param name="_pluginDirectory">Specifies the directory to search for
		/// plugins</param>
		public static void Initialize(bool _loadAllPlugins, string _pluginDirectory)
		{
			// Recreated on every call, so a repeat Initialize drops all providers loaded before.
			Providers = new System.Collections.Hashtable();
			if (_loadAllPlugins)
			{
				DirectoryInfo plugins = new DirectoryInfo(_pluginDirectory);
				FileInfo[] files = plugins.GetFiles("*.dll");
				Assembly assembly;
				foreach (FileInfo f in files)
				{
					// Every dll in the folder is loaded; a file that is not a valid assembly
					// throws and stops loading the rest.
					assembly = Assembly.LoadFile(f.FullName);
					foreach (Type T in assembly.GetTypes())
					{
						if (!T.IsAbstract)
						{
							object[] providerAttributes =
									T.GetCustomAttributes(typeof(ProviderAttribute), true);
							if (providerAttributes.Length > 0)
							{
								// A marked class that is not an IProvider yields null here and
								// fails on Initialize.
								IProvider providerObject = Activator.CreateInstance(T)
										as IProvider;
								// The instance returned by Initialize, not the one created, is
								// what gets stored.
								providerObject = providerObject.Initialize();
								// Full identifiers must be unique; a duplicate aborts loading of
								// all later types and files.
								if (Providers.ContainsKey(providerObject.ProviderIdentifier))
								throw new Exception("Duplicate Provider Identifier");
								Providers.Add(providerObject.ProviderIdentifier, 
										providerObject);
							}
						}
					}
				}
			}

		}
		/// <summary>
		/// Sets the full identifier of an existing provider
		/// </summary>
		public static void SetProviderIdentifier(string currentIdentifier,
				string newIdentifier)
		{
			if (Providers[currentIdentifier] != null)
			{
				IProvider currentProvider = (IProvider)Providers[currentIdentifier];
				// Remove before renaming, because the table key must follow the new identifier.
				Providers.Remove(currentIdentifier);
				currentProvider.ProviderIdentifier = newIdentifier;
				Providers.Add(currentProvider.ProviderIdentifier, currentProvider);
			}
		}
		/// <summary>
		/// Sets the short identifier of an existing provider
		/// </summary>
		public static void SetShortIdentifier(string identifier,
					string newShortIdentifier)
		{
			if (Providers[identifier] != null)
			((IProvider)Providers[identifier]).ShortIdentifier = newShortIdentifier;
		}
		/// <summary>
		/// Gets all of the installed providers
		/// </summary>
		public static IProvider[] GetProviders()
		{
			// Array order follows the hashtable and is not stable.
			IProvider[] result = new IProvider[Providers.Count];
			Providers.Values.CopyTo(result, 0);
			return result;
		}
		/// <summary>
		/// Releases all providers
		/// </summary>
		public static void ReleaseProviders()
		{
			// Only saves settings; providers stay registered afterwards.
			foreach (IProvider current in Providers.Values)
			{
				current.SaveConfiguration();
			}
		}
		/// <summary>
		/// Gets the default provider
		/// </summary>
		public static IProvider GetDefaultProvider()
		{
			return (IProvider)Providers[defaultProvider];
		}
		/// <summary>
		/// Executes a command
		/// </summary>
		/// <param name="identifier">The identifier of the provider to execute
		/// (can use the short or full identifier)</param>
		/// <param name="command">The command to execute</param>
		public static void Execute(string identifier, string command)
		{
			if (identifier == "")
				identifier = defaultProvider;
			IProvider provider = GetProvider(identifier);
			if (provider != null)
				provider.Execute(command);
		}
		/// <summary>
		/// Gets a provider
		/// </summary>
		/// <param name="identifier">The identifier of the provider to return 
		/// (can use the short or full identifier)</param>
		public static IProvider GetProvider(string identifier)
		{
			// Full identifier lookup is exact and case-sensitive.
			if (Providers[identifier] != null)
				return (IProvider)Providers[identifier];
			else
			{
				foreach (IProvider current in Providers.Values)
				{
					// Short identifiers match ignoring case, and the first match in table order
					// wins.
					if (current.ShortIdentifier.ToLower() == identifier.ToLower())
						return current;
				}
				return null;
			}
		}
  }
}
