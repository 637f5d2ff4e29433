/*
 * Lets a RichTextBox's content be set through bindings, either as a whole FlowDocument or as a
 * list of inlines that is wrapped into a new single-paragraph document. Both properties write
 * Document in their change callbacks, so whichever changed last wins. The control also supplies
 * its own automation peer.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Documents;
using x.common.WPF.Controls.Automation;

namespace x.common.WPF.Controls
{
    public class BindableRichTextBox : RichTextBox
    {
        public static readonly DependencyProperty FlowDocumentProperty =
            DependencyProperty.Register(
                "FlowDocument",
                typeof(FlowDocument),
                typeof(BindableRichTextBox),
                new PropertyMetadata(null, OnDocumentChanged));

        public static readonly DependencyProperty InlinesProperty =
            DependencyProperty.Register(
                "Inlines",
                typeof(IEnumerable<Inline>),
                typeof(BindableRichTextBox),
                new PropertyMetadata(null, OnInlinesChanged));
        
        
        static BindableRichTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BindableRichTextBox), new FrameworkPropertyMetadata(typeof(BindableRichTextBox)));
        }

        public FlowDocument FlowDocument
        {
            get => (FlowDocument) GetValue(FlowDocumentProperty);
            set => SetValue(FlowDocumentProperty, value);
        }

        public IEnumerable<Inline> Inlines
        {
            get => (IEnumerable<Inline>) GetValue(InlinesProperty);
            set => SetValue(InlinesProperty, value);
        }

        private static void OnDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Null or a value of another type is ignored, leaving the current Document in place.
            if (d is BindableRichTextBox rtb && e.NewValue is FlowDocument flowDocument)
            {
                // A FlowDocument can only have one parent, so a different RichTextBox still
                // holding it is given an empty document first to release it.
                if (flowDocument.Parent is RichTextBox previousRtb && previousRtb != rtb)
                {
                    previousRtb.Document = new FlowDocument();
                }
                rtb.Document = flowDocument;
            }
        }
        
        private static void OnInlinesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BindableRichTextBox rtb && e.NewValue is IEnumerable<Inline> inlines)
            {
                // Zero margin removes the default paragraph spacing around the text; each change
                // builds a fresh document rather than editing the current one.
                var paragraph = new Paragraph { Margin = new Thickness(0) };
                paragraph.Inlines.AddRange(inlines);
                rtb.Document = new FlowDocument(paragraph);
            }
        }

        /// <summary>
        /// Returns a custom peer type for UI automation in place of the default RichTextBox peer.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ValueRichTextBoxAutomationPeer(this);
        }

    }
}
