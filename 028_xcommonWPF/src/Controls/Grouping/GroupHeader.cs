/*
 * View-model for one group row in the flattened list. It holds the group name, the item count set
 * by the owning list, and the expanded and selected states, and raises IsExpandedChanged so the
 * list can rebuild when a group is opened or closed.
 */
using System;
using System.Runtime.CompilerServices;
using x.common.WPF.Converters;
using x.common.WPF.Interfaces;
using x.common.WPF.ViewModel;

namespace x.common.WPF.Controls.Grouping
{
    public class GroupHeader : ViewModelBase, IVirtualizingTreeViewItemData
    {
              
        public object Name { get => _name; }

        public int Count { get => _count; internal set => SetProperty(nameof(Count), ref _count, value); }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                // The event fires only when SetProperty reports a change, so assigning the same
                // value again does not rebuild the list.
                if (SetProperty("IsExpanded", ref _isExpanded, value))
                    IsExpandedChanged?.Invoke(value);
            }
        }
        public bool IsExpandable => true;

        public bool IsEnabled => true;

        public bool IsSelected { get => _isSelected; set => SetProperty(nameof(IsSelected), ref _isSelected, value); }

        public int Indentation => 0;
        public event Action<bool> IsExpandedChanged;

        public virtual string AutomationId => TextToIdConverter.GetIdFromText(_name);
        public virtual string AutomationStatus => IsExpanded ? "Expanded" : "Collapsed";

        object _name;
         int _count;
        /// <summary>
        /// Groups start expanded, so their items show on the first build.
        /// </summary>
        bool _isExpanded = true, _isSelected;
         
        internal GroupHeader(object name)
        {
            _name = name;
        }

        public override string ToString()
        {
            return _name?.ToString();
        }

        public virtual void CleanUp()
        {
        }
    }
}
