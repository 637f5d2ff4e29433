/*
 * Defines a templated control that stores two observable lists of person data items, three command
 * slots (contact, Kartei, Labor), each with a tooltip string and a parameter, and a flag for the
 * contact button's menu arrow. The theme style keyed on the control's type supplies the visuals,
 * and the class itself only holds values. Each instance creates its own two collections and
 * listens to their changes. Incoming items become logical children and outgoing ones are detached.
 * The LogicalChildren override then reports those same items, so both views of the logical tree
 * agree.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;

#nullable enable

namespace x.common.WPF.Controls
{
    /// <summary>
    /// Control for displaying data belonging to a person, such as additional 
    /// telephone numbers and a flag to specify the contact status of the person. 
    /// </summary>
    /// <example>
    /// <code language="XML">
    /// <![CDATA[
    /// <Controls:AdditionalPersonDataControl>
    ///     <Controls:AdditionalPersonDataItem Title="Alternativ" />
    ///     <Controls:AdditionalPersonDataItem Title="Privat" />
    ///     <Controls:AdditionalPersonDataItem Title="Büro" />
    /// </Controls:AdditionalPersonDataControl>
    /// ]]>
    /// </code>
    /// </example>    
    public class AdditionalPersonDataControl : Control
    {
        /// <summary>
        /// Identifies the <see cref="DataItems"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DataItemsProperty = DependencyProperty.Register(
            nameof(DataItems), typeof(ObservableCollection<AdditionalPersonDataItem>), typeof(AdditionalPersonDataControl), new UIPropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="RightAlignedDataItems"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RightAlignedDataItemsProperty = DependencyProperty.Register(
            nameof(RightAlignedDataItems), typeof(ObservableCollection<AdditionalPersonDataItem>), typeof(AdditionalPersonDataControl), new UIPropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="ContactCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContactCommandProperty = DependencyProperty.Register(nameof(ContactCommand), typeof(ICommand), typeof(AdditionalPersonDataControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="KarteiCommand"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty KarteiCommandProperty = DependencyProperty.Register(nameof(KarteiCommand), typeof(ICommand), typeof(AdditionalPersonDataControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="LaborCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LaborCommandProperty = DependencyProperty.Register(nameof(LaborCommand), typeof(ICommand), typeof(AdditionalPersonDataControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Tooltip texts for the three buttons; all three default to null, and the class never
        /// reads them itself.
        /// </summary>
        public static readonly DependencyProperty ContactCommandToolTipProperty = DependencyProperty.Register(nameof(ContactCommandToolTip), typeof(string), typeof(AdditionalPersonDataControl),
            new PropertyMetadata(null));
        public static readonly DependencyProperty KarteiCommandToolTipProperty = DependencyProperty.Register(nameof(KarteiCommandToolTip), typeof(string), typeof(AdditionalPersonDataControl),
            new PropertyMetadata(null));
        public static readonly DependencyProperty LaborCommandToolTipProperty = DependencyProperty.Register(nameof(LaborCommandToolTip), typeof(string), typeof(AdditionalPersonDataControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Object-typed parameters paired by name with the three commands, null by default; this
        /// class stores them without using them.
        /// </summary>
        public static readonly DependencyProperty ContactCommandParameterProperty = DependencyProperty.Register(nameof(ContactCommandParameter), typeof(object), typeof(AdditionalPersonDataControl), new PropertyMetadata(null));
        public static readonly DependencyProperty KarteiCommandParameterProperty = DependencyProperty.Register(nameof(KarteiCommandParameter), typeof(object), typeof(AdditionalPersonDataControl), new PropertyMetadata(null));
        public static readonly DependencyProperty LaborCommandParameterProperty = DependencyProperty.Register(nameof(LaborCommandParameter), typeof(object), typeof(AdditionalPersonDataControl), new PropertyMetadata(null));


        /// <summary>
        /// The true default in this metadata is what makes the menu arrow appear unless a caller
        /// turns it off.
        /// </summary>
        public static readonly DependencyProperty ContactCommandHasMenuArrowProperty = DependencyProperty.Register(nameof(ContactCommandHasMenuArrow), typeof(bool),
                typeof(AdditionalPersonDataControl),
            new PropertyMetadata(true));


        /// <summary>
        /// Main item list; it is not null after construction because the constructor assigns a new
        /// collection, but a caller can still set null or another collection through the setter.
        /// </summary>
        public ObservableCollection<AdditionalPersonDataItem> DataItems
        {
            get { return (ObservableCollection<AdditionalPersonDataItem>)GetValue(DataItemsProperty); }
            set { SetValue(DataItemsProperty, value); }
        }

        /// <summary>
        /// Second item list, kept apart from DataItems; the constructor wires it to the same change
        /// handler, and LogicalChildren enumerates it after DataItems.
        /// </summary>
        public ObservableCollection<AdditionalPersonDataItem> RightAlignedDataItems
        {
            get { return (ObservableCollection<AdditionalPersonDataItem>)GetValue(RightAlignedDataItemsProperty); }
            set { SetValue(RightAlignedDataItemsProperty, value); }
        }

        /// <summary>
        /// Command that is executed when the contact button is clicked. 
        /// </summary>
        public ICommand ContactCommand
        {
            get { return (ICommand)GetValue(ContactCommandProperty); }
            set { SetValue(ContactCommandProperty, value); }
        }

        /// <summary>
        /// Command that is executed when the Kartei button is clicked. 
        /// </summary>
        public ICommand KarteiCommand
        {
            get { return (ICommand)GetValue(KarteiCommandProperty); }
            set { SetValue(KarteiCommandProperty, value); }
        }

        /// <summary>
        /// Command that is executed when the Labor button is clicked. 
        /// </summary>
        public ICommand LaborCommand
        {
            get { return (ICommand)GetValue(LaborCommandProperty); }
            set { SetValue(LaborCommandProperty, value); }
        }

        public string ContactCommandToolTip
        {
            get { return (string)GetValue(ContactCommandToolTipProperty); }
            set { SetValue(ContactCommandToolTipProperty, value); }
        }

        public string KarteiCommandToolTip
        {
            get { return (string)GetValue(KarteiCommandToolTipProperty); }
            set { SetValue(KarteiCommandToolTipProperty, value); }
        }

        public string LaborCommandToolTip
        {
            get { return (string)GetValue(LaborCommandToolTipProperty); }
            set { SetValue(LaborCommandToolTipProperty, value); }
        }


        public object ContactCommandParameter
        {
            get { return GetValue(ContactCommandParameterProperty); }
            set { SetValue(ContactCommandParameterProperty, value); }
        }

        public object KarteiCommandParameter
        {
            get { return GetValue(KarteiCommandParameterProperty); }
            set { SetValue(KarteiCommandParameterProperty, value); }
        }

        public object LaborCommandParameter
        {
            get { return GetValue(LaborCommandParameterProperty); }
            set { SetValue(LaborCommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets if the contact button has a tiny menu arrow. 
        /// </summary>
        /// <value>
        /// This property is <c>true</c> by default. Setting it to <c>false</c> makes the contact button render as a normal one. 
        /// </value>
        public bool ContactCommandHasMenuArrow
        {
            get { return (bool)GetValue(ContactCommandHasMenuArrowProperty); }
            set { SetValue(ContactCommandHasMenuArrowProperty, value); }
        }

        /// <summary>
        /// Each instance gets its own collections here rather than through property metadata,
        /// because a collection given as a metadata default would be one object shared by every
        /// control. Change tracking is attached only to these two instances, so adding an item to
        /// either list makes it a logical child at once.
        /// </summary>
        public AdditionalPersonDataControl()
        {
            DataItems = new ObservableCollection<AdditionalPersonDataItem>();
            RightAlignedDataItems = new ObservableCollection<AdditionalPersonDataItem>();

            DataItems.CollectionChanged += ItemsCollectionChanged;
            RightAlignedDataItems.CollectionChanged += ItemsCollectionChanged;
        }

        /// <summary>
        /// Keeps logical parenting in step with both lists: outgoing items are detached before
        /// incoming ones are attached. That order matters for a Move, where the same item is in
        /// both OldItems and NewItems; detaching then attaching leaves it a child, while the
        /// reverse would end with it detached. A Replace of item A by item B detaches A and
        /// attaches B. Entries that are not AdditionalPersonDataItem are skipped.
        /// </summary>
        private void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                {
                    if (item is AdditionalPersonDataItem dataItem)
                    {
                        RemoveLogicalChild(dataItem);
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (object item in e.NewItems)
                {
                    if (item is AdditionalPersonDataItem dataItem)
                    {
                        // AddLogicalChild makes this control the item's logical parent, so the
                        // item inherits values such as DataContext and resolves resources and
                        // bindings through the control.
                        AddLogicalChild(dataItem);
                    }
                }
            }
        }

        /// <summary>
        /// Points DefaultStyleKey at this type, so WPF looks up the implicit style keyed by
        /// AdditionalPersonDataControl in the theme dictionaries instead of the plain Control
        /// style.
        /// </summary>
        static AdditionalPersonDataControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AdditionalPersonDataControl), new FrameworkPropertyMetadata(typeof(AdditionalPersonDataControl)));
        }

        /// <summary>
        /// Reports the logical children WPF walks for inheritance, resource lookup and tree
        /// helpers: first whatever the base class yields, then every DataItems entry, then every
        /// RightAlignedDataItems entry. It has to list the same items the change handler attaches;
        /// an attached item missing here would have a parent that does not report it.
        /// </summary>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                // The base may return null when it has no children, so the guard avoids calling
                // MoveNext on null.
                IEnumerator baseChildren = base.LogicalChildren;
                if (baseChildren != null)
                {
                    while (baseChildren.MoveNext())
                    {
                        yield return baseChildren.Current;
                    }
                }

                // Either list can be null after a caller sets it so through the property setter; a
                // null list contributes nothing.
                if (DataItems != null)
                {
                    foreach (AdditionalPersonDataItem item in DataItems)
                    {
                        yield return item;
                    }
                }

                if (RightAlignedDataItems != null)
                {
                    foreach (AdditionalPersonDataItem item in RightAlignedDataItems)
                    {
                        yield return item;
                    }
                }
            }
        }

    }
}
