/*
 * Loads both plug-in assemblies and finds each provider by full and short identifier. Then it runs
 * each web provider against a script placed where its URL points. The assembly attribute stops
 * tests from running in parallel, because they share ProviderManager's static state,
 * XDG_CONFIG_HOME and the current folder.
 */
using System;
using System.IO;
using HarmonyProviders;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HarmonyTests
{
    public class PluginTests
    {
        [Fact]
        public void PluginFolderGivesEveryProvider()
        {
            TestHome.Start();

            foreach (string identifier in new[] { "default", "google", "live", "weather", "wiki" })
            {
                Assert.Equal(identifier, ProviderManager.GetProvider(identifier).ProviderIdentifier);
            }
            // The test expects upper-case "G" to find google, whose short identifier is used as
            // "g" below.
            Assert.Equal("google", ProviderManager.GetProvider("G").ProviderIdentifier);
            Assert.Null(ProviderManager.GetProvider("nothing"));
            Assert.Equal("default", ((ISearchProvider)ProviderManager.GetDefaultProvider()).ProviderIdentifier);
        }

        [Theory]
        [InlineData("g", "images:cats", "http://www.google.com/images?q=cats")]
        [InlineData("l", "maps:paris", "http://maps.live.com/?q=paris")]
        [InlineData("r", "new york", "http://www.weather.com/search/enhanced?where=new%20york")]
        [InlineData("w", "New York", "http://en.wikipedia.org/wiki/New%20York")]
        public void ProviderOpensItsUrl(string identifier, string command, string url)
        {
            string appData = TestHome.Start();
            // Mono's Process.Start runs a URL that stands as an executable under the current folder.
            string browser = Path.Combine(appData, url.Replace("://", ":/"));
            TestHome.WriteProgram(browser);
            Environment.CurrentDirectory = appData;

            ProviderManager.Execute(identifier, command);

            Assert.True(TestHome.Appears(browser + ".ran"));
        }
    }
}
