using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace x.common.WPF.Controls
{
    /// <summary>
    /// Zeigt Content, solange er gefüllt ist, sonst PromptedContent (z.B. einen Hinweistext).
    /// Der Knopf PART_ResetButton der Vorlage leert den Content.
    /// </summary>
    [TemplatePart(Name = "PART_ResetButton", Type = typeof(ButtonBase))]
    public class Prompt : ContentControl
    {
        public static readonly DependencyProperty PromptedContentProperty = DependencyProperty.Register(
            nameof(PromptedContent), typeof(object), typeof(Prompt), new PropertyMetadata(null));

        private ButtonBase _resetButton;

        static Prompt()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Prompt), new FrameworkPropertyMetadata(typeof(Prompt)));
        }

        public object PromptedContent
        {
            get { return GetValue(PromptedContentProperty); }
            set { SetValue(PromptedContentProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (_resetButton != null)
                _resetButton.Click -= ResetButtonOnClick;
            _resetButton = GetTemplateChild("PART_ResetButton") as ButtonBase;
            if (_resetButton != null)
                _resetButton.Click += ResetButtonOnClick;
        }

        protected virtual void ResetButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            SetCurrentValue(ContentProperty, null);
        }
    }
}
