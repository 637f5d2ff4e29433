using System.Windows;
using System.Windows.Controls;

namespace x.common.WPF.Controls
{
    /// <summary>
    /// A container that, when its item is a StickyGroup, shows a VisualChildTarget in place of the
    /// template content, which marks where the group's header sits in the list.
    /// </summary>
    public class StickyGroupedListBoxItem : AdvancedListBoxItem
    {
        public static readonly DependencyProperty IsStickyItemProperty =
            DependencyProperty.Register(nameof(IsStickyItem),
                typeof(bool), typeof(StickyGroupedListBoxItem), new UIPropertyMetadata(false));

        private ContentPresenter _contentPresenter;
        private VisualChildTarget _visualChildTarget;
        private StickyGroup _group;

        static StickyGroupedListBoxItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StickyGroupedListBoxItem),
                new FrameworkPropertyMetadata(typeof(StickyGroupedListBoxItem)));
        }

        public StickyGroupedListBoxItem()
        {
            DataContextChanged += OnDataContextChanged;
        }

        internal StickyGroupedListBox ParentListBox { get; set; }

        public bool IsStickyItem
        {
            get => (bool)GetValue(IsStickyItemProperty);
            set => SetValue(IsStickyItemProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _contentPresenter = GetTemplateChild("PART_ContentPresenter") as ContentPresenter;

            if (_contentPresenter != null && IsStickyItem)
            {
                CreateStickyContent();
                SetStickyGroup(DataContext as StickyGroup);
            }
        }

        private void CreateStickyContent()
        {
            // The template is cleared first, or the presenter would apply the item template to the
            // VisualChildTarget.
            _contentPresenter.SetValue(ContentPresenter.ContentTemplateProperty, null);
            _visualChildTarget = new VisualChildTarget();
            _contentPresenter.SetValue(ContentPresenter.ContentProperty, _visualChildTarget);
        }

        private void SetStickyGroup(StickyGroup group)
        {
            _group = group;

            if (_group != null)
            {
                _visualChildTarget.ElementForMeasure = _group.Header;

                // The first group's header is always in the top panel, so it must not register an
                // in-list target, or the list box would try to dock it.
                if (group.IsFirstGroup)
                {
                    //First group shouldn't dock 
                    _group.TargetInList = null;
                }
                else
                {
                    _group.TargetInList = _visualChildTarget;
                }
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Containers are recycled, so a container can move between a group item and a normal
            // item, or between groups, and its content has to be rebuilt each time.
            if (e.OldValue != e.NewValue && _contentPresenter != null)
            {
                var wasContainerOfStickyGroup = _group != null;

                var isContainerOfStickyGroup = e.NewValue is StickyGroup;
                if (isContainerOfStickyGroup)
                {
                    if (wasContainerOfStickyGroup)
                    {
                        //WhatsNew (2) for December 2016 works fine but it fails for other solutions
                        //because we are overwriting the group still inside the creating (mostly the first item).
                        //The old one should only lose target if it is still the same as this target.
                        if (_group.TargetInList == _visualChildTarget)
                        {
                            _group.TargetInList = null;
                        }
                    }
                    else
                    {
                        // A container that did not show a group before has no VisualChildTarget,
                        // so one is created before the group is attached.
                        CreateStickyContent();
                    }
                    SetStickyGroup((StickyGroup)e.NewValue);
                }
                else if (wasContainerOfStickyGroup)
                {
                    //We're recycling a container that was used as a StickyItem for a StickyGroup,
                    //so we have to overwrite and clear a few things again.
                    _contentPresenter.ClearValue(ContentPresenter.ContentProperty);
                    _contentPresenter.ClearValue(ContentPresenter.ContentTemplateProperty);
                    if (_group != null)
                    {
                        //WhatsNew (2) for December 2016 works fine but it fails for other solutions
                        //because we are overwriting the group still inside the creating (mostly the first item).
                        //The old one should only lose target if it is still the same as this target.
                        if (_group.TargetInList == _visualChildTarget)
                        {
                            _group.TargetInList = null;
                        }
                        _group = null;
                        _visualChildTarget = null;
                    }
                }
            }
        }
    }
}
