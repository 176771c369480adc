/*
 * Turns a command string into a Live Search web, image, video, news or maps URL and opens it with
 * Process.Start. Settings round-trip through an XML file named after the class under the user's
 * application data folder. Initialize loads from that file or falls back to defaults, and
 * SaveConfiguration overwrites it with the current instance. Search does nothing and returns null,
 * and Execute returns null after launching.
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
    public class LiveSearchProvider : IProvider
    {
        #region PROPERTIES

        public string Name {get; set; }
        public string Author {get; set; }
        public string URL { get; set; }
        public string ProviderIdentifier { get; set; }
        public string ShortIdentifier { get; set; }
        /// <summary>
        /// Computed from the assembly holding this class, and has no setter, so it is never stored
        /// in or read from the config XML.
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
            // The same path is rebuilt in every method:
            // AppData\Harmony\Plugins\WebSearchProvider.LiveSearchProvider.config.
            if ( File.Exists( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\Harmony\\Plugins\\" + GetType() + ".config" ) )
            {
                try
                {
                    XmlSerializer SerializerObj = new XmlSerializer( GetType() );

                    // To read the file, create a StreamReader.
                    using ( StreamReader ReadFileStream = new StreamReader( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\Harmony\\Plugins\\" + GetType() + ".config" ) )
                    {
                        // The result is a separate instance built from the XML. A malformed file
                        // or an IO error is swallowed by the empty catch, so the defaults below
                        // are returned instead.
                        IProvider LoadedProvider = (IProvider) SerializerObj.Deserialize( ReadFileStream );

                        ReadFileStream.Close();

                        return LoadedProvider;
                    }
                }
                catch
                {}
            }

            // These defaults give the identifiers "live" and "l" when no saved configuration could
            // be loaded.
            LiveSearchProvider Provider = new LiveSearchProvider();

            Provider.Name = "Live Search Provider";
            Provider.Author = "Jordan Miles";
            Provider.URL = "";
            Provider.ProviderIdentifier = "live";
            Provider.ShortIdentifier = "l";

            return Provider;
        }
        public void SaveConfiguration()
        {
            if ( File.Exists( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\Harmony\\Plugins\\" + GetType() + ".config" ) )
            {
                File.Delete( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\Harmony\\Plugins\\" + GetType() + ".config" );
            }

            // Throws if the Plugins directory does not exist, because StreamWriter does not create
            // folders.
            StreamWriter WriteFileStream = new StreamWriter( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\Harmony\\Plugins\\" + GetType() + ".config" );
            // Serializes the public settable properties of this instance, which are the same ones
            // Initialize reads back.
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
            string SearchURL = @"search.live.com/";
            string AdditionalSearch = "results.aspx?q=";

            if ( _commandString.ToLower().StartsWith( "images:" ) )
            {
                AdditionalSearch = "images/results.aspx?q=";
                _commandString = _commandString.Remove( 0, "images:".Length );
            }

            if ( _commandString.ToLower().StartsWith( "videos:" ) )
            {
                AdditionalSearch = "videos/results.aspx?q=";
                _commandString = _commandString.Remove( 0, "videos:".Length );
            }

            if ( _commandString.ToLower().StartsWith( "news:" ) )
            {
                AdditionalSearch = "news/results.aspx?q=";
                _commandString = _commandString.Remove( 0, "news:".Length );
            }

            if ( _commandString.ToLower().StartsWith( "maps:" ) )
            {
                SearchURL = @"maps.live.com/";
                AdditionalSearch = "?q=";
                _commandString = _commandString.Remove( 0, "maps:".Length );
            }

            // Uri.EscapeDataString encodes spaces and reserved characters, so "a&b" is sent as
            // a%26b and cannot break the query string.
            Process.Start( "http://" + SearchURL + AdditionalSearch + Uri.EscapeDataString( _commandString ) );

            return null;
        }

        #endregion
    }
}
