/*
 * Changes identifiers as the Config dialog does, then releases and reinitialises the providers
 * from the same plug-in folder and checks what the next start finds.
 */
using System.IO;
using HarmonyProviders;
using Xunit;

namespace HarmonyTests
{
    /// <summary>
    /// Changes identifiers through ProviderManager as the Config dialog does, and restarts as
    /// MainForm does: ReleaseProviders on closing, Initialize on the next start
    /// </summary>
    public class ConfigTests
    {
        [Fact]
        public void ChangedIdentifiersLastAfterRestart()
        {
            string plugins = Path.Combine(TestHome.Start(), "Harmony", "Plugins");
            ProviderManager.SetShortIdentifier("weather", "wx");
            ProviderManager.SetProviderIdentifier("wiki", "encyclopedia");

            ProviderManager.ReleaseProviders();
            ProviderManager.Initialize(true, plugins);

            Assert.Equal("weather", ProviderManager.GetProvider("wx").ProviderIdentifier);
            // The old short identifier "r" and the old full identifier "wiki" must no longer find
            // anything.
            Assert.Null(ProviderManager.GetProvider("r"));
            Assert.Equal("w", ProviderManager.GetProvider("encyclopedia").ShortIdentifier);
            Assert.Null(ProviderManager.GetProvider("wiki"));
        }

        [Fact]
        public void UnreadableSettingsGiveDefaults()
        {
            string plugins = Path.Combine(TestHome.Start(), "Harmony", "Plugins");
            ProviderManager.SetShortIdentifier("weather", "wx");
            ProviderManager.ReleaseProviders();
            // This overwrites the file after ReleaseProviders has written it, so Initialize reads
            // "not xml". The weather provider must then fall back to its default short identifier
            // "r" instead of the saved "wx".
            File.WriteAllText(Path.Combine(plugins, "WebSearchProvider.WeatherProvider.config"), "not xml");

            ProviderManager.Initialize(true, plugins);

            Assert.Equal("r", ProviderManager.GetProvider("weather").ShortIdentifier);
        }
    }
}
