/*
 * Code-behind for the install-options step's view; the XAML-generated InitializeComponent builds
 * its controls.
 */
using System.Windows.Controls;

namespace MWInstallManager.OMInstallUI.InstallationSteps
{
    /// <summary>
    /// Interaction logic for InstallOptionsControl.xaml
    /// </summary>
    public partial class InstallOptionsControl : UserControl
    {
        public InstallOptionsControl()
        {
            InitializeComponent();
        }
    }
}
