using System.Windows;

namespace Prilaria.Eau
{
    /// <summary>
    /// Freezable so an instance declared as a resource inherits the DataContext, letting elements
    /// outside the visual tree bind to Data through it.
    /// </summary>
    public class BindingProxy : Freezable
    {
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Data.
        // This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new System.Windows.UIPropertyMetadata(null));

    }
}
