/*
 * Chains text boxes into one segmented input, such as an IP address, where each box reaches its
 * neighbours through NextBox and PreviousBox. Typed or pasted text longer than FixedLength is
 * spread along the chain by PasteRest, which keeps a prefix in the current box and hands the
 * remainder to the next box. The TextChanged handler then moves the caret to whichever box now
 * holds the character it followed. Arrow, Backspace and Delete keys at a box edge, and a typed
 * separator, move focus between boxes. The _ignoreTextChange flag keeps PasteRest's own writes
 * from re-entering the TextChanged handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace x.common.WPF.Controls
{
    /*
     * Connected text boxes are used to input an ip address. A span of four text boxes
     * are connected. When a key is pressed which cursor key it is, if, after this key is
     * processed, the cursor is at the beginning or end of the text box, focus is set to
     * the previous or next connects box respectively.
     */
    public class ConnectedTextBox : AdvancedTextBox
    {
        /// <summary>
        /// Null marks the end of the chain: PasteRest drops any remainder and forward navigation
        /// does nothing. Setting NextBox does not set the other box's PreviousBox, so backward
        /// links must be set on their own.
        /// </summary>
        public static readonly DependencyProperty NextBoxProperty = DependencyProperty.Register(
            "NextBox", typeof(ConnectedTextBox), typeof(ConnectedTextBox), new UIPropertyMetadata(null));

        public static readonly DependencyProperty PreviousBoxProperty = DependencyProperty.Register(
            "PreviousBox", typeof(ConnectedTextBox), typeof(ConnectedTextBox), new UIPropertyMetadata(null));

        /// <summary>
        /// The default empty string turns off separator handling, so boxes are split by FixedLength
        /// alone.
        /// </summary>
        public static readonly DependencyProperty SeparatorProperty = DependencyProperty.Register(
            "Separator", typeof(string), typeof(ConnectedTextBox), new UIPropertyMetadata(""));
        
        /// <summary>
        /// Each character listed here is removed from text that passes through PasteRest; removed
        /// characters are not counted in its returned skip count.
        /// </summary>
        public static readonly DependencyProperty IgnoreCharsProperty = DependencyProperty.Register(
            "IgnoreChars", typeof(string), typeof(ConnectedTextBox), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Text longer than this value triggers redistribution over the chain, and a caret that
        /// reaches exactly this position jumps to the next box.
        /// </summary>
        public static readonly DependencyProperty FixedLengthProperty = DependencyProperty.Register(
            "FixedLength", typeof(int), typeof(ConnectedTextBox), new UIPropertyMetadata(4));

        /// <summary>
        /// When true, Backspace or Delete at a box edge moves focus but leaves the key event
        /// unhandled; when false, the key is marked handled after the move.
        /// </summary>
        public static readonly DependencyProperty IsDeletingCharsOverBoundariesProperty = DependencyProperty.Register(
            "IsDeletingCharsOverBoundaries", typeof(bool), typeof(ConnectedTextBox), new PropertyMetadata(true));

        /// <summary>
        /// True only around PasteRest's own write to Text, so that write is not redistributed a
        /// second time.
        /// </summary>
        private bool _ignoreTextChange;

        public ConnectedTextBox()
        {
            // Preview events run before the TextBox's own key and text handling, so the handlers
            // can move focus or cancel input first.
            PreviewKeyDown += OnConnectedTextBoxPreviewKeyDown;
            TextChanged += OnConnectedTextBoxTextChanged;
            PreviewTextInput += OnConnectedTextBoxPreviewTextInput;
            SelectAllOnFocus = true;
        }
        public ConnectedTextBox NextBox
        {
            get { return (ConnectedTextBox)GetValue(NextBoxProperty); }
            set { SetValue(NextBoxProperty, value); }
        }

        public ConnectedTextBox PreviousBox
        {
            get { return (ConnectedTextBox)GetValue(PreviousBoxProperty); }
            set { SetValue(PreviousBoxProperty, value); }
        }

        public string Separator
        {
            get { return (string)GetValue(SeparatorProperty); }
            set { SetValue(SeparatorProperty, value); }
        }

        public string IgnoreChars
        {
            get { return (string)GetValue(IgnoreCharsProperty); }
            set { SetValue(IgnoreCharsProperty, value); }
        }
     
        public int FixedLength
        {
            get { return (int)GetValue(FixedLengthProperty); }
            set { SetValue(FixedLengthProperty, value); }
        }

        public bool IsDeletingCharsOverBoundaries
        {
            get => (bool)GetValue(IsDeletingCharsOverBoundariesProperty);
            set => SetValue(IsDeletingCharsOverBoundariesProperty, value);
        }

        /// <summary>
        /// Sets some text to the first box so it is inserted over all boxes
        /// </summary>
        /// <param name="text">The text to be inserted</param>
        /// <param name="overwrite">Overwrite current text or insert it before the current text</param>
        /// <returns>Skipped chars</returns>
        private int PasteRest(string text, bool overwrite)
        {
            int splitIndex;
            int skippedChars = 0;
            
            // Ignored characters are stripped first, so they neither count toward FixedLength nor
            // end up in any box.
            foreach (char ignoreChar in IgnoreChars)
            {
                text = text.Replace(ignoreChar.ToString(), string.Empty);
            }

            // A following box is called with overwrite false, so the incoming remainder goes in
            // front of that box's existing text, which is then pushed further down the chain.
            if (!overwrite)
            {
                text = text + Text;
            }

            // A leading separator is the one left over from the previous box's split. Its first
            // character is dropped and counted, so the caller can move its caret back by the
            // removed characters.
            if (Separator.Length > 0)
            {
                if (text.StartsWith(Separator))
                {
                    text = text.Substring(1);
                    skippedChars++;
                }

                splitIndex = text.IndexOf(Separator, System.StringComparison.InvariantCulture);
                
                // A separator inside the first FixedLength characters ends this box early. A
                // missing separator (-1), one at index 0, or one beyond the limit falls back to
                // FixedLength, capped at the text length so Substring stays in range. Example:
                // FixedLength 3, text "192.168" gives "192" here and ".168" for the next box,
                // which drops the "." and keeps "168".
                if (FixedLength > 0)
                {
                    if ((splitIndex <= 0) || (splitIndex >= FixedLength))
                    {
                        splitIndex = System.Math.Min(FixedLength, text.Length);
                    }
                }
                else if ((splitIndex <= 0) || (NextBox == null))
                {
                    splitIndex = text.Length;
                }
            }
            else
            {
                // Without a separator the text is cut into fixed chunks. Example: FixedLength 4
                // and "12345678" leave "1234" here and pass "5678" on.
                splitIndex = System.Math.Min(FixedLength, text.Length);
            }
            
            _ignoreTextChange = true;
            // SetCurrentValue changes Text without replacing a binding on it.
            SetCurrentValue(TextBox.TextProperty, text.Substring(0, splitIndex));
            _ignoreTextChange = false;
            text = text.Substring(splitIndex);

            // A remainder with no next box is dropped. The recursion adds up the separators
            // removed along the whole chain.
            if ((text.Length > 0) && (NextBox != null))
            {
                skippedChars += NextBox.PasteRest(text, false);
            }
            
            return skippedChars;
        }

        // this event is triggered BEFORE the text has actually been added.
        // it is triggered on every text input.
        private void OnConnectedTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only input whose whole text equals Separator is handled here.
            if ((Separator.Length > 0) && (e.Text == Separator))
            {
                // This applies in any box, whenever the caret or a selection starts at index 0.
                if (SelectionStart == 0)
                {
                    // leading "." on the first empty box:
                    // cancel this event
                    e.Handled = true;
                }
                else if (SelectionStart > 0 && SelectionLength == 0)
                {
                    // another "." in one of the boxes that does not contain a 
                    // selection:
                    // go to the next box
                    if (NextBox != null)
                    {
                        // With no next box, or when a selection is present, the separator is left
                        // unhandled here.
                        NextBox.Focus();
                        NextBox.SelectAll();
                        e.Handled = true;
                    }
                }
            }
        }

        // triggered when the text within this textbox has been changed
        private void OnConnectedTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_ignoreTextChange)
            {
                // Text grows past FixedLength when a full box is typed into or text is pasted. The
                // text is spread over the chain, and the caret follows the character it was after.
                if (Text.Length > FixedLength)
                {
                    // The caret is reduced by the separators PasteRest removed, because those
                    // characters no longer exist in any box.
                    var carretIndex = SelectionStart;
                    
                    // rearrange chars over all boxes
                    carretIndex = carretIndex - PasteRest(Text, true);

                    // got to box which contains the carret index
                    ConnectedTextBox connectedBox = this;
                    ConnectedTextBox lastNextBox = this;

                    // The loop walks forward, subtracting each box's length until the caret falls
                    // inside a box. Example: FixedLength 3, typing "4" at the end of "123" leaves
                    // the caret at 4. After redistribution this box holds "123" and the next box
                    // starts with "4", so 4 − 3 = 1 puts the caret after the "4".
                    while ((connectedBox != null) && (carretIndex > connectedBox.Text.Length))
                    {
                        lastNextBox = connectedBox;
                        carretIndex -= lastNextBox.Text.Length;
                        connectedBox = lastNextBox.NextBox;
                    }

                    // A caret beyond the last box's text is placed at the end of the last box
                    // reached.
                    if (connectedBox == null)
                    {
                        connectedBox = lastNextBox;
                        carretIndex = lastNextBox.Text.Length;
                    }

                    // A negative caret, possible after skipped separators are subtracted, leaves
                    // focus where it is.
                    if (carretIndex >= 0)
                    {
                        connectedBox.Focus();
                        connectedBox.Select(carretIndex, 0);
                    }
                }
                else if ((FixedLength > 0) && (SelectionStart == FixedLength))
                {
                    // When the box is filled exactly to FixedLength with the caret at its end,
                    // focus moves on and the next box's text is selected, ready to be overwritten.
                    if (NextBox != null)
                    {
                        NextBox.Focus();
                        NextBox.SelectAll();
                    }
                }
            }
        }

        // this event is triggered on every key down (even white space and function chars)
        private void OnConnectedTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Shift is excluded so Shift+Left and Shift+Right still extend a selection within the
            // box. Only a plain caret at the very start moves to the previous box, landing at its
            // end.
            if (!Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) && (e.Key == Key.Left) && (SelectionStart == 0) && (SelectionLength == 0))
            {
                if (PreviousBox != null)
                {
                    PreviousBox.Focus();
                    PreviousBox.Select(PreviousBox.Text.Length, 0);
                    e.Handled = true;
                }
            }
            else if (!Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) && (e.Key == Key.Right) && (SelectionStart == Text.Length) && (SelectionLength == 0))
            {
                if (NextBox != null)
                {
                    // Right at the end of the text selects all of the next box, as other forward
                    // moves in this class do.
                    NextBox.Focus();
                    NextBox.SelectAll();
                    e.Handled = true;
                }
            }
            else if ((e.Key == Key.Back) && (SelectionStart == 0) && (SelectionLength == 0))
            {
                if (PreviousBox != null)
                {
                    // Focus moves even when the key is left unhandled;
                    // IsDeletingCharsOverBoundaries decides whether the key is marked handled.
                    PreviousBox.Focus();
                    PreviousBox.Select(PreviousBox.Text.Length, 0);

                    if (!IsDeletingCharsOverBoundaries)
                    {
                        e.Handled = true;
                    }
                }
            }
            else if ((e.Key == Key.Delete) && (SelectionStart == Text.Length) && (SelectionLength == 0))
            {
                if (NextBox != null)
                {
                    NextBox.Focus();
                    // Delete at the end puts the caret at the start of the next box instead of
                    // selecting all of it, unlike the Right key.
                    NextBox.Select(0, 0);

                    if (!IsDeletingCharsOverBoundaries)
                    {
                        e.Handled = true;
                    }
                }
            }
        }
    }
}
