// Stand-in for System.Windows.Interactivity (Blend SDK), which no registry serves. Written from
// its callers in 021: Behavior<T> with AssociatedObject, OnAttached and OnDetaching.
using System;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Verhalten, das an ein Objekt angehängt wird.
    /// </summary>
    public abstract class Behavior : DependencyObject
    {
        public DependencyObject AssociatedObject { get; private set; }

        protected abstract Type AssociatedType { get; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (!AssociatedType.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException("Behavior passt nicht zu " + dependencyObject.GetType().Name);
            }

            AssociatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    /// <summary>
    /// Verhalten für Objekte vom Typ T.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        public new T AssociatedObject => (T)base.AssociatedObject;

        protected override Type AssociatedType => typeof(T);
    }
}
