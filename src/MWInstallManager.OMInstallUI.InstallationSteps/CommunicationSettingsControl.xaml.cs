using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MWInstallManager.OMInstall;

namespace MWInstallManager.OMInstallUI.InstallationSteps
{
    /// <summary>
    /// Interaction logic for CommunicationSettingsControl.xaml
    /// </summary>
    public partial class CommunicationSettingsControl : UserControl
    {
        public CommunicationSettingsControl()
        {
            InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Keeps the Tag binding, which hands the password on to the summary.
            PasswordBox.SetCurrentValue(TagProperty, PasswordBox.Password);
        }
    }

    /// <summary>
    /// Binds one radio button per authentication scheme; the binding parameter holds that button's
    /// scheme name in lower case.
    /// </summary>
    public class AuthenticationModeConverter : IValueConverter
    {
        /// <summary>
        /// The parameter must be lower case, since the enum name is lowered before comparing.
        /// Digest gives "digest" and checks the "digest" button. A combined value gives "basic,
        /// digest" and checks none.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Convert the input value to compare with the parameter of the binding.
            return value.ToString().ToLower() == (string)parameter;
        }

        /// <summary>
        /// Any parameter other than "none", "basic" or "digest" maps to Negotiate.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Convert back radio button current state to target type; an unchecked button leaves the source as it is.
            if(!(bool)value)
                return Binding.DoNothing;
            else if(parameter.Equals("none"))
                return AuthenticationSchemes.None;
            else if(parameter.Equals("basic"))
                return AuthenticationSchemes.Basic;
            else if(parameter.Equals("digest"))
                return AuthenticationSchemes.Digest;
            else
                return AuthenticationSchemes.Negotiate;
        }
    }
}
