/*
 * Code-behind for a content dialog whose own buttons close it and record in Result which one was
 * pressed: Primary for OK and Secondary for Cancel.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;

namespace ContentDialog_WinUI3
{
    public sealed partial class UserAgreementDialog : ContentDialog
    {
        
        /// <summary>
        /// Result stays None if the dialog closes without either button handler running.
        /// </summary>
        public ContentDialogResult Result { get; set; }

        public UserAgreementDialog()
        {
            this.InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Result = ContentDialogResult.Primary;
            this.Hide();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Result = ContentDialogResult.Secondary;
            this.Hide();
        }
    }
}
