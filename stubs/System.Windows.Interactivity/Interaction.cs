// Stand-in for System.Windows.Interactivity (Blend SDK), which no registry serves. Written from
// its callers in 021: Interaction.GetBehaviors and the BehaviorCollection it returns.
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("Behaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        /// <summary>
        /// Die Verhalten des Objekts; beim ersten Abruf wird die Sammlung angelegt.
        /// </summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }

            return behaviors;
        }
    }

    /// <summary>
    /// Verhalten eines Objekts: Hinzufügen hängt an, Entfernen hängt ab.
    /// </summary>
    public class BehaviorCollection : Collection<Behavior>
    {
        private readonly DependencyObject _besitzer;

        internal BehaviorCollection(DependencyObject besitzer)
        {
            _besitzer = besitzer;
        }

        protected override void InsertItem(int index, Behavior item)
        {
            base.InsertItem(index, item);
            item.Attach(_besitzer);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }
    }
}
