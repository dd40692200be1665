/*
 * Code-behind of the optional components view; it only loads its XAML layout and has no logic of
 * its own.
 */
using System.Windows.Controls;

namespace MWInstallManager.OMInstallUI.InstallationSteps
{
    /// <summary>
    /// Interaction logic for OptionalComponentsControl.xaml
    /// </summary>
    public partial class OptionalComponentsControl : UserControl
    {
        public OptionalComponentsControl()
        {
            InitializeComponent();
        }
    }
}
