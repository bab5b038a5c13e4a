/*
 * Holds the settings for one state of MainWindow's flow: the panel to show, the button texts,
 * visibility flags and progress panel state.
 */
using System.Windows.Forms;

namespace WeakPasswords
{
    public class StateDescription
    {
        public Panel Panel { get; set; }

        public string NextButtonText { get; set; }

        public string BackButtonText { get; set; }

        public bool HideBackButton { get; set; }

        public bool HideSocialShare { get; set; }

        public MainWindow.ProgressPanelState ProgressPanelState { get; set; }
    }
}
