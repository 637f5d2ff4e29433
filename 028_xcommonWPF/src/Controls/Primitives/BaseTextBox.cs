/*
 * Extends TextBox with select-all on focus, arrow-key moves to neighbouring controls, and two
 * string mirrors of Text. CurrentText follows every edit. FinalText is committed when keyboard
 * focus leaves, or when Text changes while the box has no keyboard focus. Key handling raises
 * PrePreviewKeyDown first, and a subscriber that marks the key handled turns off arrow navigation
 * for that key. On an AdvancedTextBox, writing either mirror copies the value into Text; equality
 * checks end the round trip.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace x.common.WPF.Controls.Primitives
{
	public class BaseTextBox : TextBox
    {
        static BaseTextBox()
        {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(BaseTextBox), new FrameworkPropertyMetadata(typeof(BaseTextBox)));
        }
		public BaseTextBox()
		{
			PreviewKeyDown += HandlePreviewKeyDown;
        }

		/// <summary>
		/// Raised at the start of HandlePreviewKeyDown with the same arguments, before arrow
		/// navigation runs.
		/// </summary>
		public event KeyEventHandler PrePreviewKeyDown;

        #region SelectAllOnFocus DependencyProperty
        public static readonly DependencyProperty SelectAllOnFocusProperty =
            DependencyProperty.Register(nameof(SelectAllOnFocus),
                typeof(bool), typeof(BaseTextBox),
                new UIPropertyMetadata(false));

        public bool SelectAllOnFocus
        {
            get { return (bool)GetValue(SelectAllOnFocusProperty); }
            set { SetValue(SelectAllOnFocusProperty, value); }
        }
        #endregion

        #region IsDirectionalNavigationToOtherControlsAllowed DependencyProperty
        public static readonly DependencyProperty IsDirectionalNavigationToOtherControlsAllowedProperty =
            DependencyProperty.Register(nameof(IsDirectionalNavigationToOtherControlsAllowed),
                typeof(bool), typeof(BaseTextBox),
                new UIPropertyMetadata(false));

        public bool IsDirectionalNavigationToOtherControlsAllowed
        {
            get { return (bool)GetValue(IsDirectionalNavigationToOtherControlsAllowedProperty); }
            set { SetValue(IsDirectionalNavigationToOtherControlsAllowedProperty, value); }
        }
        #endregion

        #region IsInPromptWithResetButton DependencyProperty
        public static readonly DependencyProperty IsInPromptWithResetButtonProperty =
            DependencyProperty.Register(nameof(IsInPromptWithResetButton),
                typeof(bool), typeof(BaseTextBox),
                new UIPropertyMetadata(false));

        public bool IsInPromptWithResetButton
        {
            get { return (bool)GetValue(IsInPromptWithResetButtonProperty); }
            set { SetValue(IsInPromptWithResetButtonProperty, value); }
        }
        #endregion

        /// <summary>
        ///     If true, the TextBox will select all text on focus
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The first click on an unfocused box focuses it and is marked handled, so the press
            // does not place the caret and undo the selection made in OnGotFocus. The flag then
            // swallows the matching button-up.
            if (!IsFocused && SelectAllOnFocus)
            {
                Focus();
                _ignoreMouseUp = true;
                e.Handled = true;
            }

            base.OnPreviewMouseLeftButtonDown(e);
        }

        /// <summary>
        ///     If true, the TextBox will ignore the LeftMouseButtonUp event
        /// </summary>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Consumes exactly one button-up after the focusing click, then clears the flag.
            if (_ignoreMouseUp)
            {
                e.Handled = true;
                _ignoreMouseUp = false;
            }

            base.OnPreviewMouseLeftButtonUp(e);
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            if (SelectAllOnFocus)
                SelectAll();

            base.OnGotFocus(e);
        }

        private bool _ignoreMouseUp;

		private void HandlePreviewKeyDown(object o, KeyEventArgs e)
		{
			PrePreviewKeyDown?.Invoke(o, e);

			if (IsDirectionalNavigationToOtherControlsAllowed && !e.Handled)
            {
	            // Shift plus an arrow is left to the TextBox, so selections can still be extended.
	            var hasShift = e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift);
	            if (e.Key == Key.Down && !hasShift)
                {
                    var lastLineIndex = 0;
                    if (Text.Length > 0)
                        lastLineIndex = GetLineIndexFromCharacterIndex(Text.Length - 1);
                    if (GetLineIndexFromCharacterIndex(CaretIndex) == lastLineIndex)
                    {
	                    var downTarget = PredictFocus(FocusNavigationDirection.Down) as UIElement;
						// The target gets the same caret index, limited to its text by
						// MoveCaretTo. The key is marked handled even when PredictFocus finds no
						// neighbour.
						MoveFocusTo(downTarget, CaretIndex);
						e.Handled = true;
                    }
	            }
	            else if (e.Key == Key.Up && !hasShift)
                {
                    if (GetLineIndexFromCharacterIndex(CaretIndex) == 0)
                    {
	                    var upTarget = PredictFocus(FocusNavigationDirection.Up) as UIElement;
	                    MoveFocusTo(upTarget, CaretIndex);
					    e.Handled = true;
                    }
	            }
	            else if (e.Key == Key.Right && !hasShift)
	            {
		            // At the end of the text Right moves on with the caret at the start of the
		            // next box. Left at index 0 passes -1, which MoveCaretTo turns into the end of
		            // the previous box.
		            if (CaretIndex == Text.Length)
		            {
			            var rightTarget = PredictFocus(FocusNavigationDirection.Right) as UIElement;
						MoveFocusTo(rightTarget, 0);
						e.Handled = true;
		            }
	            }
	            else if (e.Key == Key.Left && !hasShift)
	            {
		            if (CaretIndex == 0)
		            {
						var leftTarget = PredictFocus(FocusNavigationDirection.Left) as UIElement;
						MoveFocusTo(leftTarget, -1);
						e.Handled = true;
		            }
	            }
            }
		}

        private void MoveFocusTo(UIElement focusedBox, int caretIndex)
		{
			if (focusedBox != null)
			{
				focusedBox.Focus();
				var textBox = focusedBox as TextBox;
                if (textBox != null)
					MoveCaretTo(textBox, caretIndex);
			}
		}

        private void MoveCaretTo(TextBox focusedBox, int caretIndex)
        {
			// Any index outside 0 to Length puts the caret at the end: -1, or caret 8 in a
			// five-character box, both give 5.
			if (caretIndex < 0 || caretIndex > focusedBox.Text.Length)
				focusedBox.Select(focusedBox.Text.Length, 0);
			else
				focusedBox.Select(caretIndex, 0);
		}

		#region FinalText DependencyProperty
		/// <summary>
		/// Two-way by default and pushed to the source on every change, so a bound source receives
		/// the committed text as soon as UpdateFinalText sets it.
		/// </summary>
		public static readonly DependencyProperty FinalTextProperty =
            DependencyProperty.Register(nameof(FinalText),
                typeof(string), typeof(BaseTextBox),
                new FrameworkPropertyMetadata(null, FinalTextChanged)
                {
                    DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    BindsTwoWayByDefault = true
                });

        public string FinalText
        {
            get { return (string)GetValue(FinalTextProperty); }
            set { SetValue(FinalTextProperty, value); }
        }

        private static void FinalTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only an AdvancedTextBox gets its Text replaced and its hook called; on other
            // instances the value is just stored. SetCurrentValue keeps any binding on Text in
            // place.
            var textBox = d as AdvancedTextBox;
            if (textBox != null)
            {
                if (textBox.FinalText != textBox.Text)
                    textBox.SetCurrentValue(TextProperty, textBox.FinalText);
                textBox.OnFinalTextChanged(textBox.FinalText);
            }
        }
        #endregion

        #region CurrentText DependencyProperty
        public static readonly DependencyProperty CurrentTextProperty =
            DependencyProperty.Register(nameof(CurrentText),
                typeof(string), typeof(BaseTextBox),
                new FrameworkPropertyMetadata(null, CurrentTextChanged)
                {
                    DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    BindsTwoWayByDefault = true
                });

        public string CurrentText
        {
            get { return (string)GetValue(CurrentTextProperty); }
            set { SetValue(CurrentTextProperty, value); }
        }

        private static void CurrentTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // After OnTextChanged copies Text here the two already match, so Text is not written
            // again and only the hook runs.
            var textBox = d as AdvancedTextBox;
            if (textBox != null)
            {
                if (textBox.CurrentText != textBox.Text)
                    textBox.SetCurrentValue(TextProperty, textBox.CurrentText);
                textBox.OnCurrentTextChanged(textBox.CurrentText);
            }
        }

        protected virtual void OnCurrentTextChanged(string newText)
        {
        }

        protected virtual void OnFinalTextChanged(string newText)
        {
	    }
		#endregion

		protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // Edits made while keyboard focus is inside only update CurrentText; text changes
            // without that focus are committed to FinalText at once.
            if (!IsKeyboardFocusWithin)
                UpdateFinalText();
            SetCurrentValue(CurrentTextProperty, Text);
        }

        internal void UpdateFinalText()
        {
            SetCurrentValue(FinalTextProperty, Text);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // This and the focus-within change both commit. A second commit of the same string
            // raises no further change callback.
            UpdateFinalText();
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            var oldValue = (bool)e.OldValue;
            var newValue = (bool)e.NewValue;
            // Commits only when keyboard focus leaves the box and everything inside it.
            if (oldValue && !newValue)
                UpdateFinalText();
        }

        public static void UpdateCurrentTextBoxFinalText(DependencyObject objectInFocusScope)
        {
            // Commits the text of whichever BaseTextBox holds logical focus in the given element's
            // focus scope, without moving focus. Nothing happens if there is no scope or the
            // focused element is not a BaseTextBox.
            var focusScope = FocusManager.GetFocusScope(objectInFocusScope);
            if (focusScope != null)
            {
                var focusedElement = FocusManager.GetFocusedElement(focusScope) as BaseTextBox;
                if (focusedElement != null)
                    focusedElement.UpdateFinalText();
            }
        }
    }
}
