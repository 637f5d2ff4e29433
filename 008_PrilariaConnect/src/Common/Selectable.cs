/*
 * Change-notifying, non-generic counterpart of Selectable<T> that holds an object item, its
 * display name and a selection flag. Every setter passes its backing field, the new value and the
 * property name to BindableBase.SetProperty, so all writes, including those made in the
 * constructor, go through the same path.
 */
using Prilaria.Common;

namespace Prilaria.Connect.Common
{
    public class Selectable : BindableBase
    {
        private string _displayname;
        private object _item;
        private bool _isSelected;

        public string Displayname
        {
            get
            {
                return _displayname;
            }
            set
            {
                base.SetProperty(ref _displayname, value, "Displayname");
            }
        }

        public object Item
        {
            get
            {
                return _item;
            }
            set
            {
                base.SetProperty(ref _item, value, "Item");
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                base.SetProperty<bool>(ref _isSelected, value, "IsSelected");
            }
        }

        /// <summary>
        /// Assigns through the properties rather than the fields, so construction also runs
        /// SetProperty; selected defaults to false.
        /// </summary>
        public Selectable(object item, string displayname, bool selected = false)
        {
            this.Item = item;
            this.Displayname = displayname;
            this.IsSelected = selected;
        }

        /// <summary>
        /// Uses item.ToString() as the display name, so passing a null item throws a
        /// NullReferenceException here.
        /// </summary>
        public Selectable(object item) : this(item, item.ToString(), false)
        {
        }
    }
}
