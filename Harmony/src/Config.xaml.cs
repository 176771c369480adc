using System.Windows;
using System.Windows.Controls;

using HarmonyProviders;


namespace Harmony
{
    /// <summary>
    /// Interaction logic for Config.xaml: lists the loaded providers and changes their identifiers
    /// </summary>
    public partial class Config : System.Windows.Window
    {
        public Config()
        {
            InitializeComponent();

            #region Events

            lstProviders.SelectionChanged += new SelectionChangedEventHandler(lstProviders_SelectionChanged);
            btnApply.Click += new RoutedEventHandler(btnApply_Click);

            #endregion

            lstProviders.ItemsSource = ProviderManager.GetProviders();
        }

        /// <summary>
        /// Shows the identifiers of the selected provider for editing
        /// </summary>
        void lstProviders_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IProvider provider = lstProviders.SelectedItem as IProvider;
            if (provider != null)
            {
                txtIdentifier.Text = provider.ProviderIdentifier;
                txtShortIdentifier.Text = provider.ShortIdentifier;
            }
        }

        /// <summary>
        /// Applies the edited identifiers to the selected provider.  They are saved when
        /// MainForm closes and releases the providers.
        /// </summary>
        void btnApply_Click(object sender, RoutedEventArgs e)
        {
            IProvider provider = lstProviders.SelectedItem as IProvider;
            if (provider != null)
            {
                // The short identifier goes first, while the provider is still found under its
                // current full identifier.
                ProviderManager.SetShortIdentifier(provider.ProviderIdentifier, txtShortIdentifier.Text);
                ProviderManager.SetProviderIdentifier(provider.ProviderIdentifier, txtIdentifier.Text);
                lstProviders.ItemsSource = ProviderManager.GetProviders();
            }
        }
    }
}
