/*
 * Turns a command string into a Google web, image, video, maps or news search URL and opens it
 * with Process.Start. The provider's descriptive settings are kept as XML in a per-type file under
 * the user's application data folder. Initialize builds an instance from that file, or from
 * built-in defaults when the file is absent or unreadable. SaveConfiguration writes the current
 * instance back to the same path. Search is a stub that returns null, and Execute also returns
 * null once the URL has been launched.
 */
using System;
using System.Collections.Generic;
using HarmonyProviders;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;


namespace WebSearchProvider
{
    [Provider( HarmonyProviders.ProviderTypes.Command )]
    public class GoogleSearchProvider : IProvider
    {
        #region PROPERTIES

        public string Name {get; set; }
        public string Author {get; set; }
        public string URL { get; set; }
        public string ProviderIdentifier { get; set; }
        public string ShortIdentifier { get; set; }
        /// <summary>
        /// Read-only, so XmlSerializer leaves it out of the config file. It reports the version of
        /// the assembly that contains this class, never a stored value.
        /// </summary>
        public string Version
        {
            get
            {
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        #endregion

        #region FUNCTIONS
        
        public IProvider Initialize()
        {
            // The path is the AppData folder plus \Harmony\Plugins\ plus the full type name and
            // .config, e.g. ...\Harmony\Plugins\WebSearchProvider.GoogleSearchProvider.config, so
            // each provider class keeps its own file.
            if ( File.Exists( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\Harmony\\Plugins\\" + GetType() + ".config" ) )
            {
                try
                {
                    XmlSerializer SerializerObj = new XmlSerializer( GetType() );

                    // To read the file, create a StreamReader.
                    using ( StreamReader ReadFileStream = new StreamReader( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\Harmony\\Plugins\\" + GetType() + ".config" ) )
                    {
                        // Yields a new deserialized object rather than filling this one. Any read
                        // or XML error goes to the empty catch and falls through to the defaults
                        // below.
                        IProvider LoadedProvider = (IProvider) SerializerObj.Deserialize( ReadFileStream );

                        ReadFileStream.Close();

                        return LoadedProvider;
                    }
                }
                catch
                {}
            }

            // Reached when there is no config file or loading threw. These values apply until
            // SaveConfiguration writes a file that the next Initialize reads.
            GoogleSearchProvider Provider = new GoogleSearchProvider();

            Provider.Name = "Google Search Provider";
            Provider.Author = "Jordan Miles";
            Provider.URL = "";
            Provider.ProviderIdentifier = "google";
            Provider.ShortIdentifier = "g";

            return Provider;
        }
        public void SaveConfiguration()
        {
            if ( File.Exists( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\Harmony\\Plugins\\" + GetType() + ".config" ) )
            {
                File.Delete( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\Harmony\\Plugins\\" + GetType() + ".config" );
            }

            // The Plugins folder must already exist, or this constructor throws before anything is
            // written.
            StreamWriter WriteFileStream = new StreamWriter( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\Harmony\\Plugins\\" + GetType() + ".config" );
            // Only public read/write properties are written: Name, Author, URL, ProviderIdentifier
            // and ShortIdentifier.
            XmlSerializer SerializerObj = new XmlSerializer( GetType() );

            // Serialize this provider instance.
            SerializerObj.Serialize( WriteFileStream, this );
            WriteFileStream.Close();
        }
        
        public object Search( string _commandString )
        {
            return null;
        }

        public object Execute( string _commandString )
        {
            string SearchURL = @"www.google.com/";
            string AdditionalSearch = "search?q=";
            
            if ( _commandString.ToLower().StartsWith( "images:" ) )
            {
                AdditionalSearch = "images?q=";
                _commandString = _commandString.Remove( 0, "images:".Length );
            }
            if ( _commandString.ToLower().StartsWith( "videos:" ) )
            {
                AdditionalSearch = "videosearch?q=";
                SearchURL = @"videos.google.com/";                
                
                _commandString = _commandString.Remove( 0, "videos:".Length );
            }
            if ( _commandString.ToLower().StartsWith( "maps:" ) )
            {
                AdditionalSearch = "maps?q=";
                SearchURL = @"maps.google.com/";

                _commandString = _commandString.Remove( 0, "maps:".Length );
            }
            if ( _commandString.ToLower().StartsWith( "news:" ) )
            {
                AdditionalSearch = "news?q=";
                SearchURL = @"news.google.com/";

                _commandString = _commandString.Remove( 0, "news:".Length );
            }

            // EscapeDataString percent-encodes the query, so "red fox" becomes red%20fox before
            // the full http URL is launched.
            Process.Start( "http://" + SearchURL + AdditionalSearch + Uri.EscapeDataString( _commandString ) );

            return null;
        }

        #endregion
    }
}
