using System.Windows;

namespace MWInstallManager.OMInstallUI
{
    /// <summary>
    /// The wizard's window: the list of steps, the current step's control and the buttons.
    /// Its DataContext is the OMInstallUIViewModel.
    /// </summary>
    public partial class MasterPage : Window
    {
        public MasterPage()
        {
            InitializeComponent();
        }
    }
}
