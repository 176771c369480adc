using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;

using HarmonyProviders;
using HarmonyIndex;
using gma.System.Windows;


namespace Harmony
{
    /// <summary>
    /// Interaction logic for MainForm.xaml
    /// </summary>
    public partial class MainForm : System.Windows.Window
    {
        #region Variables
        private UserActivityHook actHook;
        
        private bool altDown = false;
        private bool ctrlDown = false;
        private bool shiftDown = false;
        private bool searchOnKeyPress = false;

        private string currentEntry = "";
        #endregion

        public MainForm()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }

            // Try to load up the Harmony Index from the default location.  If it fails, we can't go much
            // farther than this.  Create a default index and re-index.
            try
            {
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Harmony");
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Harmony\\Plugins");
                Index.LoadDatabase(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Harmony\\index.xml");
            }
            catch
            {
                System.Windows.MessageBox.Show("No index found.  Creating new index.");
                
                // On Windows major version 6 the default watch folders are under C:\Users, and on
                // any other version under C:\Documents and Settings. Both watch Start Menu
                // shortcuts and Favorites links, including subfolders.
                string index = "";

                if (Environment.OSVersion.Version.Major == 6)
                {
                    index = "<harmonyIndex><folders><HarmonyWatchFolder><path>C:\\Users\\All Users\\Start Menu</path><extensions><string>*.lnk</string></extensions><watchSubfolders>true</watchSubfolders></HarmonyWatchFolder><HarmonyWatchFolder><path>C:\\Users\\All Users\\Favorites</path><extensions><string>*.url</string></extensions><watchSubfolders>true</watchSubfolders></HarmonyWatchFolder></folders><items></items></harmonyIndex>";
                }
                else
                {
                    index = "<harmonyIndex><folders><HarmonyWatchFolder><path>C:\\Documents and Settings\\All Users\\Start Menu</path><extensions><string>*.lnk</string></extensions><watchSubfolders>true</watchSubfolders></HarmonyWatchFolder><HarmonyWatchFolder><path>C:\\Documents and Settings\\All Users\\Favorites</path><extensions><string>*.url</string></extensions><watchSubfolders>true</watchSubfolders></HarmonyWatchFolder></folders><items></items></harmonyIndex>";
                }

                // Any failure while loading, such as a missing or unreadable file, leads here and
                // overwrites index.xml with the default watch list.
                StreamWriter sw = new StreamWriter(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Harmony\\index.xml");
                sw.Write(index);
                sw.Close();

                // load the index now that it is built
                HarmonyIndex.Index.LoadDatabase(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Harmony\\index.xml");
                // The new file has no items, so the index must be rebuilt before searches can find
                // anything.
                HarmonyIndex.Index.RebuildIndex();
            }

            try
            {
                // Attempt to initialize all the providers in the Plugin folder
                ProviderManager.Initialize(true, Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Harmony\\Plugins");
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("The plugins could not all be loaded: " + ex.Message);
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Harmony\\Plugins");
            }

            // Without a default provider, searchOnKeyPress stays false and typing shows no
            // results.
            if (ProviderManager.GetDefaultProvider() != null)
            {
                searchOnKeyPress = ((ISearchProvider)ProviderManager.GetDefaultProvider()).SearchOnKeyPress;
            }
            
            // Topmost keeps the popup above the program that had focus when the hotkey was
            // pressed.
            this.Topmost = true;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            this.Loaded += new RoutedEventHandler(MainForm_Loaded);
        }

        private void MainForm_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Focusable = true;
            // The window is hidden right after loading and waits for the hotkey. The handlers
            // below are attached afterwards, so this hide doesn't run the visibility handler
            // before actHook exists.
            this.Hide();

            #region Events
            
            this.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(MainForm_IsVisibleChanged);
            this.Closing += new System.ComponentModel.CancelEventHandler(MainForm_Closing);

            txtSearch.KeyDown += new System.Windows.Input.KeyEventHandler(txtSearch_KeyDown);
            txtSearch.TextChanged += new TextChangedEventHandler(txtSearch_TextChanged);

            // Make sure we keep an eye on a few things for focus
            this.LostFocus += new System.Windows.RoutedEventHandler(MainForm_LostFocus);
            txtSearch.LostFocus += new System.Windows.RoutedEventHandler(txtSearch_LostFocus);

            // Hook to the user acitivty event handler so we can process the 
            // global hotkey
            actHook = new UserActivityHook();
            actHook.KeyDown += new System.Windows.Forms.KeyEventHandler(actHook_KeyDown);
            actHook.KeyUp += new System.Windows.Forms.KeyEventHandler(actHook_KeyUp);
            
            #endregion
        }

        /// <summary>
        /// Keeps track of when the form closes, closing all the providers and releasing their locks
        /// </summary>
        void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Providers are released on every close, including the deferred close after an index
            // build.
            ProviderManager.ReleaseProviders();
        }

        #region Click outside event
        /// <summary>
        /// Monitors if the user clicks outside the main form if the form is active
        /// and hides it from view.
        /// 
        /// Acts essentially as a popup form.
        /// </summary>
        void actHook_OnMouseActivity(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            //only do this if a mouse button is pressed
            if (e.Button != MouseButtons.None)
            {
                // Window position and size are converted from device-independent units to screen
                // pixels and checked against the click point. Any button press outside it hides
                // the popup.
                System.Windows.Media.Matrix toPixels = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
                Rectangle bounds = new Rectangle((int)(this.Left * toPixels.M11), (int)(this.Top * toPixels.M22), (int)(this.Width * toPixels.M11), (int)(this.Height * toPixels.M22));
                if(!bounds.Contains(e.Location))
                {
                    this.Hide();
                }
            }
        }

        /// <summary>
        /// Event handler for when the search box loses focus, attempts to 
        /// hide the form, since its like a popup
        /// </summary>
        void txtSearch_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                this.Hide();
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Event handler for when the form loses focus, attempts to 
        /// hide the form, since its like a popup
        /// </summary>
        void MainForm_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                this.Hide();
            }
            catch
            {
            }
        }
        #endregion

        /// <summary>
        /// Event handler for whenever the text inside the QuickRun search box changes
        /// </summary>
        void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A "  |  " separator means the text before it names a provider, so no
            // default-provider search runs and the label only shows that provider's name.
            if (!txtSearch.Text.Contains("  |  "))
            {
                if (txtSearch.Text.Length > 0)
                {
                    if (searchOnKeyPress && ProviderManager.GetDefaultProvider() != null)
                    {
                        // The pattern is rebuilt from scratch on every change.
                        currentEntry = "";

                        string processedEntry = txtSearch.Text;

                        // Each backslash is doubled and then every backslash is skipped below, so
                        // backslashes never reach the pattern.
                        processedEntry = processedEntry.Replace(@"\", @"\\");
                        
                        // This turns the typed text into a loose pattern: each character is
                        // escaped and followed by ".*", and '*' becomes a literal "\*". For example
                        // "nt" becomes "n.*t.*", which matches "Notepad" if the provider compares
                        // without case.
                        for (int i = 0; i < processedEntry.Length; i++)
                        {
                            if (processedEntry[i] != '\\')
                            {
                                if (processedEntry[i] != '*')
                                {
                                    currentEntry += Regex.Escape(processedEntry[i].ToString()) + ".*";
                                }
                                else
                                {
                                    currentEntry += @"\*";
                                }
                            }
                        }
                        
                        // The cast assumes the default provider returns a HarmonyFileInfo; a null
                        // result is handled below as no match.
                        HarmonyFileInfo info = (HarmonyFileInfo)ProviderManager.GetDefaultProvider().Search(currentEntry);
                        if (info != null)
                        {
                            if (info.FileName != "")
                            {
                                lblResult.Content = info.Name;
                            }
                            else
                            {
                                // An empty FileName is the provider's "nothing matched" result, so
                                // the old icon is cleared as well as the label.
                                imgIcon.Source = null;
                                lblResult.Content = "No Results";
                            }
                        }
                        else
                        {
                            lblResult.Content = "No Results";
                        }
                    }
                }
                else
                {
                    // Empty text happens on open and on every hide, because hiding clears the box.
                    lblResult.Content = "Type to search";
                    return;
                }
            }
            else
            {
                // this is a provider we are typing in to

                IProvider prov = ProviderManager.GetProvider(txtSearch.Text.Split(new char[] { '|' })[0].Trim());
                if (prov != null)
                {
                    lblResult.Content = prov.Name;
                }
            }
        }
        
        /// <summary>
        /// Event handler for when a key is released.  Also checks to see that we release the
        /// alt/control/shift keys when they are released
        /// </summary>
        void actHook_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.RMenu || e.KeyCode == Keys.LMenu)
            {
                this.altDown = false;
            }

            if (e.KeyCode == Keys.LControlKey || e.KeyCode == Keys.RControlKey)
            {
                this.ctrlDown = false;
            }

            if (e.KeyCode == Keys.LShiftKey || e.KeyCode == Keys.RShiftKey)
            {
                this.shiftDown = false;
            }
        }
        
        /// <summary>
        /// Event handler that handle global key presses, processing that keyboard input
        /// to check for the alt-space key (hot key) and checking arrow key input and
        /// support for option switching.
        /// </summary>
        void actHook_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Arrow keys move the default provider's selection only while the box is visible and
            // focused and a default provider is loaded. Otherwise they pass through to other
            // programs.
            if (this.IsVisible)
            {
                if (txtSearch.IsFocused && ProviderManager.GetDefaultProvider() != null)
                {
                    if (e.KeyCode == Keys.Up)
                    {
                        HarmonyFileInfo info = ((ISearchProvider)ProviderManager.GetDefaultProvider()).DecrementSelection();
                        if (info.FileName != "")
                        {
                            lblResult.Content = info.Name;
                        }
                        else
                        {
                            lblResult.Content = "No results";
                        }
                    }

                    if (e.KeyCode == Keys.Down)
                    {
                        HarmonyFileInfo info = ((ISearchProvider)ProviderManager.GetDefaultProvider()).IncrementSelection();
                        if (info.FileName != "")
                        {
                            lblResult.Content = info.Name;
                        }
                        else
                        {
                            lblResult.Content = "No results";
                        }
                    }
                }
            }

            // The global hook sees every key system-wide, so the modifier flags follow the
            // physical keys whether or not the window is shown. They are cleared only in
            // actHook_KeyUp.
            if (e.KeyCode == Keys.RMenu || e.KeyCode == Keys.LMenu)
            {
                this.altDown = true;
            }

            if (e.KeyCode == Keys.LControlKey || e.KeyCode == Keys.RControlKey)
            {
                this.ctrlDown = true;
            }

            if (e.KeyCode == Keys.LShiftKey || e.KeyCode == Keys.RShiftKey)
            {
                this.shiftDown = true;
            }

            // Alt+Space is the hotkey. The mouse hook is attached only while the window is shown
            // and is detached in MainForm_IsVisibleChanged, so clicks elsewhere are ignored while
            // hidden.
            if (altDown && e.KeyCode == Keys.Space)
            {
                this.Show();

                actHook.OnMouseActivity -= new System.Windows.Forms.MouseEventHandler(actHook_OnMouseActivity);
                actHook.OnMouseActivity += new System.Windows.Forms.MouseEventHandler(actHook_OnMouseActivity);
                // Clearing first means each opening starts with "Type to search" and a fresh
                // selection.
                txtSearch.Text = "";
                // The window is focused before the text box so that keyboard focus lands in the
                // search box.
                this.Focus();

                txtSearch.Focus();
            }

            // Escape is marked handled only when it closes the popup.
            if (e.KeyCode == Keys.Escape && this.IsVisible)
            {
                Hide();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles focus and the mouse hook when the quicklaunch control is visible/invisible.
        /// </summary>
        void MainForm_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            
            if ((bool)e.NewValue)
            {
                txtSearch.Focus();
            }
            else
            {
                // Clearing the text on hide raises TextChanged, which resets the label.
                this.txtSearch.Text = "";
                // Removing a new delegate works because delegates for the same method and target
                // are equal. Alt+Space keeps a single subscription, so this hide removes it.
                actHook.OnMouseActivity -= new System.Windows.Forms.MouseEventHandler(actHook_OnMouseActivity);
            }
        }
        
        /// <summary>
        /// Handles key presses withing the txtSearch textBox
        /// </summary>
        void txtSearch_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // With Alt held, WPF reports keys as Key.System. Handling them stops the window's
            // system menu from taking Alt+Space.
            if (e.Key == Key.System)
            {
                e.Handled = true;
            }
            
            // Every Ctrl chord is swallowed in the box. Ctrl+Backspace clears the whole entry.
            if (e.KeyboardDevice.IsKeyDown(System.Windows.Input.Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(System.Windows.Input.Key.RightCtrl))
            {
                if (e.Key == Key.Back)
                {
                    txtSearch.Text = "";
                }

                e.Handled = true;
            }
            
            // Tab adds the provider separator at most once and moves the caret past it, so the
            // search term is typed after it.
            if (e.Key == Key.Tab && !txtSearch.Text.Contains("  |  "))
            {
                txtSearch.Text += "  |  ";
                txtSearch.SelectionStart = txtSearch.Text.Length;
            }

            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                string entry = txtSearch.Text;

                string provider;
                string searchTerm;

                // "notes  |  milk" gives provider "notes" and term "milk". Text without '|' is a
                // default search with an empty provider.
                string[] split = entry.Split(new char[] { '|' });
                if (split.Length > 1)
                {
                    provider = split[0].Trim();
                    searchTerm = split[1].Trim();
                }
                else
                {
                    provider = "";
                    searchTerm = split[0].Trim();
                }


                // Built-in commands apply only without a provider, so "x  |  exit" goes to
                // provider x.
                if (searchTerm == "exit" && provider == "")
                {
                    // close the form.
                    if (Index.BuildingIndex)
                    {
                        Index.CloseWhenFree(this);
                        this.Hide();
                        actHook.Stop();
                    }
                    else
                    {
                        this.Close();
                    }
                }
                else if (searchTerm == "hconfig" && provider == "")
                {
                    // The popup is hidden before the modal config dialog opens, because ShowDialog
                    // blocks until that dialog closes.
                    e.Handled = true;
                    this.Hide();

                    Config conf = new Config();
                    conf.ShowDialog();
                }
                else if (searchTerm == "re-index" && provider == "")
                {
                    Index.RebuildIndex();
                    this.Hide();
                }
                else
                {
                    // The popup hides before running the command, so the launched program isn't
                    // covered by this topmost window.
                    this.Hide();
                    ProviderManager.Execute(provider, searchTerm);
                }
            }
        }
    }
}
