/*
 * Opens the English Wikipedia article whose title is the command text, using Process.Start. The
 * same XML configuration scheme as the other providers applies here. Initialize reads a per-class
 * file under the user's application data folder or uses defaults, and SaveConfiguration writes the
 * current properties back. Search is a stub returning null.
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
    public class WikipediaSearchProvider : IProvider
    {
        #region PROPERTIES

        public string Name {get; set; }
        public string Author {get; set; }
        public string URL { get; set; }
        public string ProviderIdentifier { get; set; }
        public string ShortIdentifier { get; set; }
        /// <summary>
        /// Reads the version of the assembly containing this class each time it is accessed. It is
        /// read-only, so it is absent from the saved XML.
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
            // The file path is
            // AppData\Harmony\Plugins\WebSearchProvider.WikipediaSearchProvider.config.
            if ( File.Exists( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\Harmony\\Plugins\\" + GetType() + ".config" ) )
            {
                try
                {
                    XmlSerializer SerializerObj = new XmlSerializer( GetType() );

                    // To read the file, create a StreamReader.
                    using ( StreamReader ReadFileStream = new StreamReader( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\Harmony\\Plugins\\" + GetType() + ".config" ) )
                    {
                        // Produces a new instance from the XML. Any exception while reading falls
                        // into the empty catch, and the defaults are used.
                        IProvider LoadedProvider = (IProvider) SerializerObj.Deserialize( ReadFileStream );

                        ReadFileStream.Close();

                        return LoadedProvider;
                    }
                }
                catch
                {}
            }

            // The defaults use the identifiers "wiki" and "w".
            WikipediaSearchProvider Provider = new WikipediaSearchProvider();

            Provider.Name = "Wikipedia Search Provider";
            Provider.Author = "Jordan Miles";
            Provider.URL = "";
            Provider.ProviderIdentifier = "wiki";
            Provider.ShortIdentifier = "w";

            return Provider;
        }
        public void SaveConfiguration()
        {
            if ( File.Exists( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\Harmony\\Plugins\\" + GetType() + ".config" ) )
            {
                File.Delete( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\Harmony\\Plugins\\" + GetType() + ".config" );
            }

            // Fails if the Plugins directory is missing. Only the public read/write properties are
            // serialized.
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
            string SearchURL = @"http://en.wikipedia.org/wiki/";

            Process.Start( SearchURL + Uri.EscapeDataString( _commandString ?? "" ) );

            return null;
        }

        #endregion
    }
}
