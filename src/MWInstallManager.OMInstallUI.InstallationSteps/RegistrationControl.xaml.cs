/*
 * Code-behind for another wizard step's control. It has no logic beyond the constructor's
 * InitializeComponent call, which loads its XAML.
 */
using System.Windows.Controls;

namespace MWInstallManager.OMInstallUI.InstallationSteps
{
    /// <summary>
    /// Interaction logic for RegistrationControl.xaml
    /// </summary>
    public partial class RegistrationControl : UserControl
    {
        public RegistrationControl()
        {
            InitializeComponent();
        }
    }
}
