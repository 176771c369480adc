/*
 * Opens a weather.com location search for the command text through Process.Start. Settings are
 * kept in an XML file named after this class under the user's application data folder. Initialize
 * loads that file or falls back to defaults, and SaveConfiguration writes the current instance
 * back to it. Search returns null without doing anything.
 */
using System;
using HarmonyProviders;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;


namespace WebSearchProvider
{
    [Provider( HarmonyProviders.ProviderTypes.Command )]
    public class WeatherProvider : IProvider
    {
        #region PROPERTIES

        public string Name {get; set; }
        public string Author {get; set; }
        public string URL { get; set; }
        public string ProviderIdentifier { get; set; }
        public string ShortIdentifier { get; set; }
        /// <summary>
        /// Taken from the assembly version of this class at read time. It has no setter, so
        /// XmlSerializer skips it.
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
            // The config file lives at
            // AppData\Harmony\Plugins\WebSearchProvider.WeatherProvider.config.
            if ( File.Exists( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\Harmony\\Plugins\\" + GetType() + ".config" ) )
            {
                try
                {
                    XmlSerializer SerializerObj = new XmlSerializer( GetType() );

                    // To read the file, create a StreamReader.
                    using ( StreamReader ReadFileStream = new StreamReader( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\Harmony\\Plugins\\" + GetType() + ".config" ) )
                    {
                        // Returns the deserialized copy, not this object. Failures are silently
                        // caught, so a corrupt file behaves like a missing one.
                        IProvider LoadedProvider = (IProvider) SerializerObj.Deserialize( ReadFileStream );

                        ReadFileStream.Close();

                        return LoadedProvider;
                    }
                }
                catch
                {}
            }

            // The defaults use "weather" as the identifier and "r" as the short identifier.
            WeatherProvider Provider = new WeatherProvider();

            Provider.Name = "Weather Provider";
            Provider.Author = "Jordan Miles";
            Provider.URL = "";
            Provider.ProviderIdentifier = "weather";
            Provider.ShortIdentifier = "r";

            return Provider;
        }
        public void SaveConfiguration()
        {
            if ( File.Exists( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\Harmony\\Plugins\\" + GetType() + ".config" ) )
            {
                File.Delete( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\Harmony\\Plugins\\" + GetType() + ".config" );
            }

            // The Plugins folder has to exist already. Only the five read/write string properties
            // end up in the XML.
            StreamWriter WriteFileStream = new StreamWriter( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\Harmony\\Plugins\\" + GetType() + ".config" );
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
            // A null command becomes an empty query instead of throwing. "New York" is encoded as
            // New%20York after where=.
            string URL = @"http://www.weather.com/search/enhanced?where=" + Uri.EscapeDataString( _commandString ?? "" );


            Process.Start( URL );

            return null;
        }

        #endregion
    }
}
