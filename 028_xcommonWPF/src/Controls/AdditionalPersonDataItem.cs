/*
 * Holds a Title and a Value string as dependency properties, both null by default. As a
 * FrameworkContentElement it can become a logical child of AdditionalPersonDataControl, inheriting
 * DataContext so that bindings on Title and Value resolve.
 */
using System.Windows;

#nullable enable

namespace x.common.WPF.Controls
{
    public class AdditionalPersonDataItem : FrameworkContentElement
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(AdditionalPersonDataItem), new UIPropertyMetadata(null));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(string), typeof(AdditionalPersonDataItem), new UIPropertyMetadata(null));

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        } 
    }
}
