/*
 * TBehavior must name the deriving class itself, so each subclass gets its own static attached
 * property. The change handler then creates that concrete type with new(). A style only has to set
 * the property, and the behavior follows the element's value from then on.
 */
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;

namespace Prilaria.Style.Wpf.Behavior
{
    /// <summary>
    /// Behavior, das sich über einen Style anhängen lässt: die angehängte Eigenschaft
    /// IsEnabledForStyle=True fügt dem Element eine neue Instanz von TBehavior hinzu, False entfernt sie.
    /// </summary>
    public class AttachableForStyleBehavior<TComponent, TBehavior> : Behavior<TComponent>
        where TComponent : DependencyObject
        where TBehavior : AttachableForStyleBehavior<TComponent, TBehavior>, new()
    {
        /// <summary>
        /// The default is false, so an element whose style never sets it gets no behavior. The
        /// callback runs only when the value really changes.
        /// </summary>
        public static readonly DependencyProperty IsEnabledForStyleProperty =
            DependencyProperty.RegisterAttached("IsEnabledForStyle", typeof(bool), typeof(AttachableForStyleBehavior<TComponent, TBehavior>),
                new FrameworkPropertyMetadata(false, OnIsEnabledForStyleChanged));

        public static bool GetIsEnabledForStyle(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledForStyleProperty);
        }

        public static void SetIsEnabledForStyle(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledForStyleProperty, value);
        }

        private static void OnIsEnabledForStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behaviors = Interaction.GetBehaviors(d);
            // Looking for an existing instance first keeps a style that is applied again from
            // attaching a second behavior of the same type.
            var vorhanden = behaviors.OfType<TBehavior>().FirstOrDefault();
            if ((bool)e.NewValue)
            {
                if (vorhanden == null)
                {
                    behaviors.Add(new TBehavior());
                }
            }
            else if (vorhanden != null)
            {
                behaviors.Remove(vorhanden);
            }
        }
    }
}
