/*
 * Code-behind for a wizard step's user control. Its constructor only runs InitializeComponent,
 * which loads the control's XAML content.
 */
using System.Windows.Controls;

namespace MWInstallManager.OMInstallUI.InstallationSteps
{
    /// <summary>
    /// Interaction logic for PreInstallationControl.xaml
    /// </summary>
    public partial class PreInstallationControl : UserControl
    {
        public PreInstallationControl()
        {
            InitializeComponent();
        }
    }
}
