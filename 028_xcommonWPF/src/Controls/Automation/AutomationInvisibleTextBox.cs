/*
 * A TextBox that creates no automation peer, so UI Automation does not expose it.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace x.common.WPF.Controls.Automation
{
    public class AutomationInvisibleTextBox : TextBox
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return null;
        }
    }
}
