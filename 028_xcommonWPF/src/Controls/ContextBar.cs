/*
 * Builds a bar control with a generic area and a context area, each filled from its own enumerable
 * source. Each item becomes a child of a named template panel. Setting either source moves the
 * change subscription from the old collection to the new one and rebuilds the matching panel. Any
 * later change to that collection rebuilds the panel again from scratch. The panels exist only
 * after OnApplyTemplate, so earlier rebuilds do nothing and OnApplyTemplate runs both rebuilds
 * once the parts are found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using x.common.WPF.Commands;
using x.common.WPF.Interfaces;

namespace x.common.WPF.Controls
{
    /// <summary>
    /// The template must supply both parts as ContextBarSubPanel; a missing or differently typed
    /// part leaves that area permanently empty, because the lookup uses an as-cast.
    /// </summary>
    [TemplatePart(Name = "PART_GenericPanel", Type = typeof(ContextBarSubPanel))]
    [TemplatePart(Name = "PART_ContextPanel", Type = typeof(ContextBarSubPanel))]
    public class ContextBar : Control
    {
        /// <summary>
        /// Stays null until OnApplyTemplate finds the part, which is what makes the rebuild
        /// handlers skip their work before then.
        /// </summary>
        ContextBarSubPanel _genericPanel;
        ContextBarSubPanel _contextPanel;

        /// <summary>
        /// Runs on every assignment of the source, including through GenericContent, which writes
        /// this same property.
        /// </summary>
        public static readonly DependencyProperty GenericContentSourceProperty = DependencyProperty.Register("GenericContentSource", typeof(IEnumerable), typeof(ContextBar), new UIPropertyMetadata(null, (o, e) =>
        {
            ContextBar cbar = o as ContextBar;
            INotifyCollectionChanged oldvalue = e.OldValue as INotifyCollectionChanged;
            INotifyCollectionChanged newvalue = e.NewValue as INotifyCollectionChanged;
            if (oldvalue != null)
            {
                oldvalue.CollectionChanged -= cbar.genericCollChanged;
            }
            if (newvalue != null)
            {
                newvalue.CollectionChanged += cbar.genericCollChanged;
            }
            // Both arguments can be null because the handler reads neither; this call forces a
            // rebuild even when the new source raises no notifications, such as a plain array.
            cbar.genericCollChanged(null, null);
        }));
        /// <summary>
        /// Mirrors the generic source callback, but targets the context panel and its handler.
        /// </summary>
        public static readonly DependencyProperty ContextContentSourceProperty = DependencyProperty.Register("ContextContentSource", typeof(IEnumerable), typeof(ContextBar), new UIPropertyMetadata(null, (o, e) =>
        {
            ContextBar cbar = o as ContextBar;
            INotifyCollectionChanged oldvalue = e.OldValue as INotifyCollectionChanged;
            INotifyCollectionChanged newvalue = e.NewValue as INotifyCollectionChanged;
            if (oldvalue != null)
            {
                oldvalue.CollectionChanged -= cbar.contextCollChanged;
            }
            if (newvalue != null)
            {
                newvalue.CollectionChanged += cbar.contextCollChanged;
            }
            cbar.contextCollChanged(null, null);
        }));
        public static readonly DependencyProperty SelectedItemsCountProperty = DependencyProperty.Register("SelectedItemsCount", typeof(int), typeof(ContextBar), new UIPropertyMetadata(0));
        public static readonly DependencyProperty ContextBackgroundProperty = DependencyProperty.Register("ContextBackground", typeof(Brush), typeof(ContextBar), new UIPropertyMetadata(Brushes.Transparent));
        public static readonly DependencyProperty ContextBorderBrushProperty = DependencyProperty.Register("ContextBorderBrush", typeof(Brush), typeof(ContextBar), new UIPropertyMetadata(Brushes.Transparent));
        public static readonly DependencyProperty UseRoundStyleProperty = DependencyProperty.Register("UseRoundStyle", typeof(bool), typeof(ContextBar), new UIPropertyMetadata(false));
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(ContextBar), new UIPropertyMetadata(new CornerRadius()));

        static ContextBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ContextBar), new FrameworkPropertyMetadata(typeof(ContextBar)));
        }
        /// <summary>
        /// Each instance gets its own collections, and assigning them runs the changed callbacks,
        /// which subscribe the handlers; the rebuilds do nothing yet because no template is
        /// applied.
        /// </summary>
        public ContextBar()
        {
            if (GenericContent == null)
            {
                GenericContent = new ObservableCollection<FrameworkElement>();
            }
            if (ContextContent == null)
            {
                ContextContent = new ObservableCollection<FrameworkElement>();
            }
        }
        /// <summary>
        /// Ignores the event details and rebuilds the whole panel: adding one item to a three-item
        /// collection clears the panel and re-adds all four.
        /// </summary>
        private void genericCollChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_genericPanel != null)
            {
                _genericPanel.Children.Clear();
                if (GenericContentSource != null)
                {
                    foreach (var item in GenericContentSource)
                    {
                        addItem(_genericPanel, item);
                    }
                }
            }
        }
        private void contextCollChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_contextPanel != null)
            {
                _contextPanel.Children.Clear();
                if (ContextContentSource != null)
                {
                    foreach (var item in ContextContentSource)
                    {
                        addItem(_contextPanel, item);
                    }
                }
            }
        }
        /// <summary>
        /// Turns a source item into a child: elements are added as they are, commands are wrapped
        /// in buttons, null gives a separator, and anything else is shown as text. For example, the
        /// source {cmdA, null, cmdB} yields a button, a separator and a button.
        /// </summary>
        private void addItem(ContextBarSubPanel panel, object item)
        {
            if (item is UIElement)
            {
                panel.Children.Add((UIElement)item);
            }
            else if (item is IVisualCommand)
            {
                // Importance is copied from Priority only when the command also implements
                // IPrioritized; otherwise the button keeps its default importance.
                ContextBarButton b = new ContextBarButton() { Command = (IVisualCommand)item };
                if (item is IPrioritized)
                {
                    b.Importance = ((IPrioritized)item).Priority;
                }
                panel.Children.Add(b);
            }
            else if (item == null)
            {
                panel.Children.Add(new ContextBarSeparator());
            }
            else
            {
                // Fallback for values of any other type, such as strings or numbers, which are
                // shown through their ToString text.
                panel.Children.Add(new TextBlock() { Text = item.ToString() });
            }
        }
        public IEnumerable GenericContentSource
        {
            get { return (IEnumerable)GetValue(GenericContentSourceProperty); }
            set { SetValue(GenericContentSourceProperty, value); }
        }
        public IEnumerable ContextContentSource
        {
            get { return (IEnumerable)GetValue(ContextContentSourceProperty); }
            set { SetValue(ContextContentSourceProperty, value); }
        }
        /// <summary>
        /// Reads and writes the same dependency property as GenericContentSource. The getter
        /// returns null whenever the source is not an ObservableCollection of FrameworkElement, for
        /// example a List.
        /// </summary>
        public ObservableCollection<FrameworkElement> GenericContent
        {
            get { return GetValue(GenericContentSourceProperty) as ObservableCollection<FrameworkElement>; }
            set { SetValue(GenericContentSourceProperty, value); }
        }
        /// <summary>
        /// Shares its storage with ContextContentSource in the same way, so assigning either
        /// property replaces the other.
        /// </summary>
        public ObservableCollection<FrameworkElement> ContextContent
        {
            get { return GetValue(ContextContentSourceProperty) as ObservableCollection<FrameworkElement>; }
            set { SetValue(ContextContentSourceProperty, value); }
        }
        public int SelectedItemsCount
        {
            get { return (int)GetValue(SelectedItemsCountProperty); }
            set { SetValue(SelectedItemsCountProperty, value); }
        }
        public Brush ContextBackground
        {
            get { return (Brush)GetValue(ContextBackgroundProperty); }
            set { SetValue(ContextBackgroundProperty, value); }
        }
        public Brush ContextBorderBrush
        {
            get { return (Brush)GetValue(ContextBorderBrushProperty); }
            set { SetValue(ContextBorderBrushProperty, value); }
        }
        public bool UseRoundStyle
        {
            get { return (bool)GetValue(UseRoundStyleProperty); }
            set { SetValue(UseRoundStyleProperty, value); }
        }
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
        /// <summary>
        /// Fetches both parts after the base template is applied, then rebuilds both panels,
        /// because content set earlier could not be placed while the panels were still null.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _genericPanel = GetTemplateChild("PART_GenericPanel") as ContextBarSubPanel;
            _contextPanel = GetTemplateChild("PART_ContextPanel") as ContextBarSubPanel;
            genericCollChanged(null, null);
            contextCollChanged(null, null);
        }
    }
}
