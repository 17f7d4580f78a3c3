/*
 * Shows the version and download link of an available update in a separate window, opens the link
 * through the shell and closes on OK.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace lantetra
{
    /// <summary>
    /// Interaction logic for UpdateDialog.xaml
    /// </summary>
    public partial class UpdateDialog : Window
    {
        public UpdateDialog(Version newVersion, Uri downloadURL)
        {
            // Set before InitializeComponent so bindings in the markup resolve against the dialog
            // itself.
            this.DataContext = this;
            InitializeComponent();

            version_text.Text = newVersion.ToString();
            // Without a URL the link keeps whatever target it already has.
            if(downloadURL != null)
            {
                version_link.NavigateUri = downloadURL;
            }
        }

        private void OnButtonOkClicked(object sender, RoutedEventArgs e)
        {
            this.Close();
            e.Handled = true;
        }
        private void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
