/*
 * Applies the same DatePicker input rules as DatePickerSeperatorBehavior: it filters keystrokes
 * and inserts date separators as the user types. This version is internal and derives from
 * AttachableForStyleBehavior<DatePicker, DatePickerSeperatorStyleBehavior> instead of
 * Behavior<DatePicker>. The PreviewTextInput handler reads the caret and selection of the
 * template's PART_TextBox, and when it writes a digit plus "." itself it marks the event handled.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;


namespace Prilaria.Style.Wpf.Behavior
{
    internal class DatePickerSeperatorStyleBehavior : AttachableForStyleBehavior<DatePicker, DatePickerSeperatorStyleBehavior>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewTextInput += AssociatedObject_PreviewTextInput;
        }

        private void AssociatedObject_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {       

            var textBox = AssociatedObject.Template.FindName("PART_TextBox", AssociatedObject) as DatePickerTextBox;

            // Rejects any text that neither parses as an int nor equals "." and returns at once,
            // so the separator checks below only ever see digits or dots.
            if ((!int.TryParse(e.Text, out int _)) && (e.Text != "."))
            {
                e.Handled = true;
                return;
            }

            // After a single undotted day digit with the caret at the end, a second digit is
            // appended together with ".", for example "0" then "7" gives "07.".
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

            // With "dd.m" typed and only one dot present, the next digit finishes the month and
            // adds the second dot: "24.1" plus "2" gives "24.12.".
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

            // Same completion for a one-digit day, where the dot sits at index 1: "3.0" plus "9"
            // gives "3.09.".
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

            // Ten characters fill "dd.mm.yyyy". Input beyond that is refused when nothing is
            // selected and allowed when it would replace selected text.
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
