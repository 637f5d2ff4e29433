/*
 * Filters typing into a DatePicker so that only input that parses as an integer, or a single ".",
 * gets through, and adds the dot separators of a dd.mm.yyyy date while the user types. Once
 * attached, it handles PreviewTextInput and looks up the template's PART_TextBox to read the caret
 * and selection. When a digit arrives where a separator belongs, it marks the event handled,
 * appends the digit and "." itself, and moves the caret to the end.
 */
using System.Windows.Interactivity;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;


namespace Prilaria.Style.Wpf.Behavior
{
    public class DatePickerSeperatorBehavior : Behavior<DatePicker>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewTextInput += AssociatedObject_PreviewTextInput;
        }

        private void AssociatedObject_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {       

            var textBox = AssociatedObject.Template.FindName("PART_TextBox", AssociatedObject) as DatePickerTextBox;

            // Anything else, such as "a", is swallowed here and no later check runs.
            if ((!int.TryParse(e.Text, out int _)) && (e.Text != "."))
            {
                e.Handled = true;
                return;
            }

            // One day digit, no dot yet, caret at the end: with text "3", typing "1" produces
            // "31." instead of "31".
            if (AssociatedObject.Text.Length == "d".Length)
            {
                if (textBox.CaretIndex == "d".Length)
                {
                    if (!AssociatedObject.Text.Contains("."))
                    {
                        if (e.Text != ".")
                        {
                            e.Handled = true;
                            textBox.Text += e.Text + ".";
                            textBox.CaretIndex = textBox.Text.Length;
                        }
                    }
                }
            }

            // A two-digit day plus one month digit: "12.0" followed by "5" becomes "12.05.". The
            // dot count keeps this from firing once the year separator exists.
            if (AssociatedObject.Text.Length == "dd.m".Length)
            {
                if (textBox.CaretIndex == "dd.m".Length)
                {
                    if (AssociatedObject.Text.Contains("."))
                    {                        
                        if (AssociatedObject.Text.Count(c => c == '.') < 2)
                        {
                            if (e.Text != ".")
                            {
                                e.Handled = true;
                                textBox.Text += e.Text + ".";
                                textBox.CaretIndex = textBox.Text.Length;
                            }
                        }
                    }
                }
            }

            // A one-digit day: "1.0" followed by "5" becomes "1.05.". The dot must be at index 1,
            // so "10." does not match.
            if (AssociatedObject.Text.Length == "d.m".Length)
            {
                if (textBox.CaretIndex == "d.m".Length)
                {
                    if (AssociatedObject.Text.IndexOf(".") == 1)
                    {
                        if (e.Text != ".")
                        {
                            e.Handled = true;
                            textBox.Text += e.Text + ".";
                            textBox.CaretIndex = textBox.Text.Length;
                        }
                    }
                }
            }

            // At ten characters, the full "dd.mm.yyyy" length, further input is blocked unless
            // text is selected, so typing over a selection still works.
            if (AssociatedObject.Text.Length >= "dd.mm.yyyy".Length)
            {
                if (textBox.SelectionLength <= 0)
                {
                    e.Handled = true;
                }
            }

        }
    }
}
