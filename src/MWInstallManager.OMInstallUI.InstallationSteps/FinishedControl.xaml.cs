/*
 * Backs the final step's view with a button that reboots the machine at once through the install
 * manager's static Reboot method. It also has a one-way converter that puts a bound name into a
 * localized format string read from the finished-step resources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using LANRITOR.Common;
using MWInstallManager.OMInstall;
using MWInstallManager.OMInstallUI.Assets;

namespace MWInstallManager.OMInstallUI.InstallationSteps
{
    /// <summary>
    /// Interaction logic for FinishedControl.xaml
    /// </summary>
    public partial class FinishedControl : UserControl
    {
        public FinishedControl()
        {
            InitializeComponent();
        }

        private void RebootNowButton_Click(object sender, RoutedEventArgs e)
        {
            MWInstallManager.OMInstall.OmInstallManager.Reboot();
        }
    }

    public class OnsiteManagerNameInServiceCenterConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string format = ResourceWrapper.FinishedControlResourceManager.GetString("OnsiteManagerNameInServiceCenter");
            // The value is cast to string, so a value of another type throws InvalidCastException,
            // while null formats as an empty insert.
            return string.Format(format, (string)value);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Always returns null, so converting back yields no usable value.
            return null;
        }
    }
}
