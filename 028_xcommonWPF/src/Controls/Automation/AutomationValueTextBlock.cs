using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace x.common.WPF.Controls.Automation
{
    /// <summary>
    /// TextBlock, der seinen Text der UI-Automation als Wert (ValuePattern) zeigt, auf Wunsch auch als Hilfetext.
    /// </summary>
    public class AutomationValueTextBlock : TextBlock
    {
        public bool UseValueAsHelpText { get; set; }

        protected override AutomationPeer OnCreateAutomationPeer() => new AutomationValueTextBlockAutomationPeer(this);

        private sealed class AutomationValueTextBlockAutomationPeer : TextBlockAutomationPeer, IValueProvider
        {
            public AutomationValueTextBlockAutomationPeer(AutomationValueTextBlock owner) : base(owner) { }

            private AutomationValueTextBlock TextOwner => (AutomationValueTextBlock)Owner;

            /// <summary>
            /// Returning this makes the peer the ValuePattern provider. All other patterns come
            /// from TextBlock.
            /// </summary>
            public override object GetPattern(PatternInterface patternInterface)
                => patternInterface == PatternInterface.Value ? this : base.GetPattern(patternInterface);

            protected override string GetHelpTextCore() => TextOwner.UseValueAsHelpText ? TextOwner.Text : base.GetHelpTextCore();

            public string Value => TextOwner.Text;

            /// <summary>
            /// The value is read-only, so SetValue always throws.
            /// </summary>
            public bool IsReadOnly => true;

            public void SetValue(string value) => throw new ElementNotEnabledException();
        }
    }

    /// <summary>Stellt den Text einer RichTextBox als Wert (ValuePattern) bereit.</summary>
    internal class ValueRichTextBoxAutomationPeer : RichTextBoxAutomationPeer, IValueProvider
    {
        public ValueRichTextBoxAutomationPeer(RichTextBox owner) : base(owner) { }

        private RichTextBox Box => (RichTextBox)Owner;

        public override object GetPattern(PatternInterface patternInterface)
            => patternInterface == PatternInterface.Value ? this : base.GetPattern(patternInterface);

        /// <summary>
        /// TrimEnd drops the paragraph break that a range over the whole document always ends with.
        /// </summary>
        public string Value => new System.Windows.Documents.TextRange(Box.Document.ContentStart, Box.Document.ContentEnd).Text.TrimEnd();

        public bool IsReadOnly => Box.IsReadOnly;

        public void SetValue(string value)
        {
            if (Box.IsReadOnly) throw new ElementNotEnabledException();
            // Replaces the whole document content with plain text.
            new System.Windows.Documents.TextRange(Box.Document.ContentStart, Box.Document.ContentEnd).Text = value;
        }
    }

    /// <summary>HyperlinkButton als Hyperlink.</summary>
    internal class HyperlinkButtonAutomationPeer : ButtonAutomationPeer
    {
        public HyperlinkButtonAutomationPeer(Button owner) : base(owner) { }

        protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.Hyperlink;

        /// <summary>
        /// Automation clients find the control by this class name, not by the .NET type.
        /// </summary>
        protected override string GetClassNameCore() => "HyperlinkButton";
    }

    /// <summary>Dosierungsfeld: eine Gruppe aus den Eingabefeldern.</summary>
    internal class DosageTextBoxAutomationPeer : FrameworkElementAutomationPeer
    {
        public DosageTextBoxAutomationPeer(FrameworkElement owner) : base(owner) { }

        /// <summary>
        /// A Group, so the individual entry fields appear as its children.
        /// </summary>
        protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.Group;

        protected override string GetClassNameCore() => "DosageTextBox";
    }
}
