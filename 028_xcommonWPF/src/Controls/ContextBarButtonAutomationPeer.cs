using System.Windows.Automation.Peers;

namespace x.common.WPF.Controls
{
    /// <summary>Knopf der Kontextleiste: sein Text ist der Name.</summary>
    internal class ContextBarButtonAutomationPeer : ButtonAutomationPeer
    {
        public ContextBarButtonAutomationPeer(ContextBarButton owner) : base(owner) { }

        protected override string GetNameCore()
        {
            string name = base.GetNameCore();
            return string.IsNullOrEmpty(name) ? ((ContextBarButton)Owner).Text : name;
        }
    }
}
