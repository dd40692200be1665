/*
 * Code-behind for the installation-folder step's view; the XAML-generated InitializeComponent
 * builds its controls and bindings.
 */
using System.Windows.Controls;

namespace MWInstallManager.OMInstallUI.InstallationSteps
{
    /// <summary>
    /// Interaction logic for InstallationFolderControl.xaml
    /// </summary>
    public partial class InstallationFolderControl : UserControl
    {
        public InstallationFolderControl()
        {
            InitializeComponent();
        }
    }
}
