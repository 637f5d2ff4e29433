/*
 * Base for tree items kept in one flat IList, where Indentation expresses depth. Expanding inserts
 * the items from GetChildren right after this item, and collapsing removes the deeper items that
 * follow it. Only a real change of IsExpanded triggers either; the initial state passed to the
 * constructor inserts nothing. When a collapse hides a selected descendant, this item becomes
 * selected instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using x.common.WPF.Interfaces;

namespace x.common.WPF.ViewModel
{
    public abstract class VirtualizingTreeViewItemViewModelBase : ViewModelBase, IVirtualizingTreeViewItemData
    {
        private bool _isExpandable;
        private bool _isExpanded;
        private bool _isSelected;


        public string AutomationId { get; protected set; } = string.Empty;
        public string AutomationStatus { get; protected set; } = string.Empty;


        protected abstract IEnumerable<IVirtualizingTreeViewItemData> GetChildren();
        public abstract void CleanUp();

        public bool IsExpandable
        {
            get { return _isExpandable; }
            protected set { SetProperty(nameof(IsExpandable), ref _isExpandable, value); }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (SetProperty(nameof(IsExpanded), ref _isExpanded, value))
                {
                    if (value) Expand(); else Collapse();
                }
            }
        }

        /// <summary>
        /// Items are always enabled.
        /// </summary>
        public bool IsEnabled => true;

        protected virtual void Collapse()
        {
            // An item that is missing from List, or a null List, leaves the list unchanged.
            int index = List?.IndexOf(this) ?? -1;
            int lastIndexOfSubitem = -1;
            bool subitemIsSelected = false;
            if (index > -1)
            {
                for (int i = index + 1; i < List.Count; i++)
                {
                    IVirtualizingTreeViewItemData ivtv = List[i] as IVirtualizingTreeViewItemData;
                    // Stops at the first item at the same or a shallower depth; entries that do
                    // not implement the interface count as descendants and are removed.
                    if (ivtv != null && ivtv.Indentation <= Indentation) break;
                    bool ivtvIsSelected = ivtv?.IsSelected == true;
                    subitemIsSelected |= ivtvIsSelected;
                    if (ivtvIsSelected) ivtv.IsSelected = false;
                    lastIndexOfSubitem = i;
                }
            }
            if (lastIndexOfSubitem >= 0)
            {
                // Remove all children
                for (int i = lastIndexOfSubitem; i > index; i--) List.RemoveAt(i);
            }
            // Moves the selection up so that collapsing a branch does not leave it with no visible
            // selected item.
            if (subitemIsSelected) IsSelected = true;
        }

        protected event Action FinishedExpanding;

        protected virtual void Expand()
        {
            int index = List?.IndexOf(this) ?? -1;
            if (index > -1)
            {
                bool hasChildren = false;
                IEnumerable<IVirtualizingTreeViewItemData> children = GetChildren();
                if (children != null)
                {
                    foreach (var child in children)
                    {
                        // Inserting each child one position further keeps the order GetChildren
                        // returned.
                        index++;
                        List.Insert(index, child);
                        hasChildren = true;
                    }
                }
                // An expansion that finds no children marks the item as not expandable.
                if (!hasChildren) IsExpandable = false;
                FinishedExpanding?.Invoke();
            }
        }

        public int Indentation { get; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (SetProperty(nameof(IsSelected), ref _isSelected, value)) OnIsSelectedChanged();
            }
        }

        protected virtual void OnIsSelectedChanged()
        {
        }

        public IList List { get; protected set; }

        protected VirtualizingTreeViewItemViewModelBase(IList list, int indentation, bool isExpandable, bool isExpanded)
        {
            List = list;
            Indentation = indentation;
            _isExpandable = isExpandable;
            _isExpanded = isExpanded;
        }
    }
}
