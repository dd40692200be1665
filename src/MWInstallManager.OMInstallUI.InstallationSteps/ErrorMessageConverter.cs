using System.Windows.Data;
using MWInstallManager.OMInstallUI.Assets;

namespace MWInstallManager.OMInstallUI.InstallationSteps
{
    /// <summary>
    /// shows the message of the Errors resource for a summary's error key; no message for no key
    /// </summary>
    public class ErrorMessageConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string key = value as string;
            return string.IsNullOrEmpty(key) ? "" : ResourceWrapper.ErrorsResourceManager.GetString(key);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
