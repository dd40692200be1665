using System.Windows;
using System.Windows.Controls;

namespace MWInstallManager.OMInstallUI.InstallationSteps
{
    /// <summary>
    /// Interaction logic for ServiceAccountControl.xaml
    /// </summary>
    public partial class ServiceAccountControl : UserControl
    {
        public ServiceAccountControl()
        {
            InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Keeps the Tag binding, which hands the password on to the summary.
            PasswordBox.SetCurrentValue(TagProperty, PasswordBox.Password);
        }
    }
}
