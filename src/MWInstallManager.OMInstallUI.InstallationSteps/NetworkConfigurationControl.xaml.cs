/*
 * Code-behind of the network configuration view; it only loads its XAML layout and has no logic of
 * its own.
 */
using System.Windows.Controls;

namespace MWInstallManager.OMInstallUI.InstallationSteps
{
    /// <summary>
    /// Interaction logic for NetworkConfigurationControl.xaml
    /// </summary>
    public partial class NetworkConfigurationControl : UserControl
    {
        public NetworkConfigurationControl()
        {
            InitializeComponent();
        }
    }
}
