using System;

namespace x.common.WPF.ViewModel
{
    /// <summary>
    /// Holds the parent only through a weak reference, so a child view model never keeps its parent
    /// alive by itself.
    /// </summary>
    public abstract class ViewModelBaseWithParent<TParent> : ViewModelBase where TParent : class
    {
        private readonly WeakReference<TParent> _parentReference;

        /// <summary>
        /// Try to get an instance of the parent. May fail if the instance was not passed
        /// to this instance originally. May also fail if the object was designed to only
        /// keep a weak reference and the parent object was garbage collected. This can
        /// only happen if it is not referenced elsewhere and does not happen if it is part
        /// of a hierarchy.
        /// </summary>
        public TParent TryGetParent()
        {
            return _parentReference != null && _parentReference.TryGetTarget(out TParent parent) ? parent : default(TParent);
        }

        protected ViewModelBaseWithParent(TParent parent)
        {
            // A null parent leaves the reference null, and TryGetParent then returns null without
            // touching a WeakReference.
            if (parent != null) _parentReference = new WeakReference<TParent>(parent);
        }
    }
}
