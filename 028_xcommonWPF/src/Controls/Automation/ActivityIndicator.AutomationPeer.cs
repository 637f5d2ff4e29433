/*
 * Reports an activity indicator to UI Automation as a ProgressBar with class name
 * "ActivityIndicator". It returns false for both the content-element and control-element checks
 * and null instead of a child peer list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;


namespace x.common.WPF.Controls.Automation
{
    internal class ActivityIndicatorAutomationPeer : FrameworkElementAutomationPeer
    {
        public ActivityIndicatorAutomationPeer(FrameworkElement owner)
            : base(owner)
        {
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.ProgressBar;
        }

        protected override string GetClassNameCore()
        {
            return "ActivityIndicator";
        }

        protected override bool IsContentElementCore()
        {
            return false;
        }

        protected override bool IsControlElementCore()
        {
            return false;
        }

        protected override List<AutomationPeer> GetChildrenCore()
        {
            return null;
        }
    }
}
