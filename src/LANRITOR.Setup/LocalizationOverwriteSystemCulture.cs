using System.Globalization;
using System.Threading;
using LANRITOR.Common;

namespace LANRITOR.Setup
{
    public static class LocalizationOverwriteSystemCulture
    {
        private const string RegKeyManagedWorkplace = @"SOFTWARE\QuaveNo\Managed Workplace";
        private const string RegValueCulture = "Culture";

        /// <summary>
        /// Puts the culture the product is set to (registry value Culture of the Managed Workplace key) on the
        /// current thread in place of the system culture; without that value the system culture stays.
        /// </summary>
        public static void OverwriteSystemCulture()
        {
            string cultureName = Utils.ReadRegistryValue(Utils.RegistryRedirectionFor64bitMode(RegKeyManagedWorkplace), RegValueCulture).Trim();
            if (cultureName.Length > 0)
            {
                CultureInfo culture = new CultureInfo(cultureName);
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }
    }
}
