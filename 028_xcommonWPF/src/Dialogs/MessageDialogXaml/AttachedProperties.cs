/*
 * Declares attached properties that elements inside a MessageDialog's XAML content can set.
 * Buttons holds five boolean flags that default to true. Changing any of them on an element that
 * already sits in a MessageDialogInternal window makes that window's MessageDialog re-evaluate
 * which buttons are enabled. Return lets an element carry a variable name and a string value.
 * Nothing in this class reads them.
 */
using System.Windows;

namespace x.common.WPF.Dialogs.MessageDialogXaml
{
    /// <summary>
    /// Im XAML-Inhalt eines MessageDialog (Präfix m:) sperrt ein Element mit z.B. m:Buttons.IsButton1Enabled="False" den
    /// ersten Knopf, solange der Wert false ist.
    /// </summary>
    public static class Buttons
    {
        /// <summary>
        /// All five flags go through the shared Register helper, so they have the same type,
        /// default and change callback.
        /// </summary>
        public static readonly DependencyProperty IsButton1EnabledProperty = Register("IsButton1Enabled");
        public static readonly DependencyProperty IsButton2EnabledProperty = Register("IsButton2Enabled");
        public static readonly DependencyProperty IsButton3EnabledProperty = Register("IsButton3Enabled");
        public static readonly DependencyProperty IsCommandLink1EnabledProperty = Register("IsCommandLink1Enabled");
        public static readonly DependencyProperty IsCommandLink2EnabledProperty = Register("IsCommandLink2Enabled");

        private static DependencyProperty Register(string name)
        {
            // The default of true means an element that never sets a flag never disables a button.
            // The owner type Buttons gives the XAML name, such as m:Buttons.IsButton2Enabled.
            return DependencyProperty.RegisterAttached(name, typeof(bool), typeof(Buttons), new PropertyMetadata(true, OnChanged));
        }

        /// <summary>Ändert sich ein Wert im offenen Dialog, werden die Knöpfe neu gesetzt.</summary>
        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Window.GetWindow yields null while the element is not yet in a window, so values set
            // while the content is being built do nothing here. Changes inside any other kind of
            // window are ignored as well.
            if (d is FrameworkElement element && Window.GetWindow(element) is MessageDialogInternal dialog)
            {
                // The window keeps the MessageDialog it was built from, and the actual enablement
                // logic runs there.
                dialog.MessageDialog.UpdateButtonEnablement();
            }
        }

        /// <summary>
        /// These static Get/Set pairs follow the accessor pattern that XAML needs to set and read
        /// the attached flags.
        /// </summary>
        public static bool GetIsButton1Enabled(DependencyObject obj) => (bool)obj.GetValue(IsButton1EnabledProperty);
        public static void SetIsButton1Enabled(DependencyObject obj, bool value) => obj.SetValue(IsButton1EnabledProperty, value);
        public static bool GetIsButton2Enabled(DependencyObject obj) => (bool)obj.GetValue(IsButton2EnabledProperty);
        public static void SetIsButton2Enabled(DependencyObject obj, bool value) => obj.SetValue(IsButton2EnabledProperty, value);
        public static bool GetIsButton3Enabled(DependencyObject obj) => (bool)obj.GetValue(IsButton3EnabledProperty);
        public static void SetIsButton3Enabled(DependencyObject obj, bool value) => obj.SetValue(IsButton3EnabledProperty, value);
        public static bool GetIsCommandLink1Enabled(DependencyObject obj) => (bool)obj.GetValue(IsCommandLink1EnabledProperty);
        public static void SetIsCommandLink1Enabled(DependencyObject obj, bool value) => obj.SetValue(IsCommandLink1EnabledProperty, value);
        public static bool GetIsCommandLink2Enabled(DependencyObject obj) => (bool)obj.GetValue(IsCommandLink2EnabledProperty);
        public static void SetIsCommandLink2Enabled(DependencyObject obj, bool value) => obj.SetValue(IsCommandLink2EnabledProperty, value);
    }

    /// <summary>
    /// Rückgabewerte aus dem XAML-Inhalt: ein Element mit m:Return.Variable="Name" meldet beim Schließen m:Return.Value
    /// (meist gebunden, z.B. an den Text einer TextBox) über MessageDialog.VariableValueCallback.
    /// </summary>
    public static class Return
    {
        /// <summary>
        /// Defaults to null, so elements without a name stay unmarked.
        /// </summary>
        public static readonly DependencyProperty VariableProperty = DependencyProperty.RegisterAttached(
            "Variable", typeof(string), typeof(Return), new PropertyMetadata(null));

        /// <summary>
        /// The value is two-way by default, so a binding written without a Mode also pushes values
        /// set on Value back into its source, for example a TextBox's Text.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.RegisterAttached(
            "Value", typeof(string), typeof(Return), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Plain accessors for XAML and for code that collects the returned values.
        /// </summary>
        public static string GetVariable(DependencyObject obj) => (string)obj.GetValue(VariableProperty);
        public static void SetVariable(DependencyObject obj, string value) => obj.SetValue(VariableProperty, value);
        public static string GetValue(DependencyObject obj) => (string)obj.GetValue(ValueProperty);
        public static void SetValue(DependencyObject obj, string value) => obj.SetValue(ValueProperty, value);
    }
}
