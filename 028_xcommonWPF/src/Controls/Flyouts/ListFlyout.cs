/*
 * ListFlyout supplies the popup content of a focus-taking flyout: a bubble with a close button
 * that wraps a list of links. When the base asks for content through GetContent, it builds that
 * bubble and hooks mouse and key handlers onto the link list. It also gives the bubble automation
 * identifiers derived from the flyout's own. A one-shot Closed handler detaches the list's
 * ItemsSource when the flyout closes. UpdatePositionInformation places the bubble's arrow tip and
 * then lets the base class do its positioning, reading the bubble that GetContent stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using x.common.WPF.Controls.Internal;

namespace x.common.WPF.Controls.Flyouts
{
    /// <summary>
    /// Flyout that presents a title and a list of links.
    /// </summary>
    public class ListFlyout : FocusedFlyoutBase
    {
        /// <summary>
        /// Null until GetContent runs and replaced by each later call; read by
        /// UpdatePositionInformation to place the arrow tip.
        /// </summary>
        private FlyoutContentBubble _flyoutContentBubble;

        /// <summary>
        /// Initializes static properties to override defaults.
        /// </summary>
        static ListFlyout()
        {
            // These defaults apply only to ListFlyout and its subclasses: it does not stay open,
            // Escape closes it, and it auto-hides. Instances can still set these values
            // themselves.
            FlyoutBase.StaysOpenProperty.OverrideMetadata(typeof(ListFlyout), new FrameworkPropertyMetadata(false));
            FlyoutBase.IsClosingOnEscapeProperty.OverrideMetadata(typeof(ListFlyout), new FrameworkPropertyMetadata(true));
            FlyoutBase.IsAutoHidingProperty.OverrideMetadata(typeof(ListFlyout), new FrameworkPropertyMetadata(true));
        }

        /// <summary>
        /// Called when a new instance of the <see cref="ListFlyout"/> class is created.
        /// </summary>
        public ListFlyout()
        {
        }

        #region Dependency Properties
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ListFlyout),
            new PropertyMetadata(null));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ListFlyout),
            new PropertyMetadata(null));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty HasToCloseOnClickedLinkProperty = DependencyProperty.Register("HasToCloseOnClickedLink", typeof(bool), typeof(ListFlyout),
            new PropertyMetadata(false));

        public bool HasToCloseOnClickedLink
        {
            get { return (bool)GetValue(HasToCloseOnClickedLinkProperty); }
            set { SetValue(HasToCloseOnClickedLinkProperty, value); }
        }

        public static readonly DependencyProperty LinkButtonWithMenuProperty = DependencyProperty.Register("LinkButtonWithMenu", typeof(HyperlinkButton), typeof(ListFlyout),
            new PropertyMetadata(null));

        public HyperlinkButton LinkButtonWithMenu
        {
            get { return (HyperlinkButton)GetValue(LinkButtonWithMenuProperty); }
            set { SetValue(LinkButtonWithMenuProperty, value); }
        }

        #endregion

        protected override Control GetContent()
        {
            // Create flyout content
            ListFlyoutContent flyoutContent = new ListFlyoutContent();
            // Tunnelling preview events on the list see input aimed at any link in it, and
            // OriginalSource tells the handlers whether that link was a HyperlinkButton.
            flyoutContent.Items.PreviewMouseLeftButtonUp += Items_PreviewMouseLeftButtonUp;
            flyoutContent.Items.PreviewKeyUp += Items_PreviewKeyUp;

            // The arrow brush is chosen once, from Title as it stands at this call: White when the
            // title is empty, LightBackgroundBrush otherwise.
            _flyoutContentBubble = new FlyoutContentBubble(flyoutContent)
            {
                HasCloseButton = true,
                DataContext = this,
                TopArrowBrush = String.IsNullOrEmpty(Title) ? Brushes.White : Colors.LightBackgroundBrush
            };

            string controlId = AutomationProperties.GetAutomationId(this);
            string controlName = AutomationProperties.GetName(this);

            // For example, AutomationId "Save" gives "SaveFlyout", and an empty id gives
            // "ListFlyout". The automation name falls back to this id.
            controlId = string.IsNullOrEmpty(controlId) ? "ListFlyout" : controlId + "Flyout";

            AutomationProperties.SetAutomationId(_flyoutContentBubble, controlId);
            AutomationProperties.SetName(_flyoutContentBubble, string.IsNullOrEmpty(controlName) ? controlId : controlName);

            // The delegate is declared before it is assigned so the lambda can remove itself,
            // firing only once per built content.
            Action onClosed = null;
            onClosed = () =>
            {
                flyoutContent.Items.ItemsSource = null;
                Closed -= onClosed;
            };
            Closed += onClosed;
            return _flyoutContentBubble;
        }

        private void Items_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // This is the keyboard counterpart of the mouse handler below: Return or Space on a
            // link closes the flyout when HasToCloseOnClickedLink is set.
            if (HasToCloseOnClickedLink && e.OriginalSource is HyperlinkButton && (e.Key == Key.Return || e.Key == Key.Space))
            {
                CloseFlyout();
            }
        }

        private void Items_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (HasToCloseOnClickedLink && e.OriginalSource is HyperlinkButton)
            {
                CloseFlyout();
            }
        }

        /// <summary>
        /// Updates the position information.
        /// </summary>
        protected internal override void UpdatePositionInformation()
        {
            // When the flyout opens to the left, the tip is aligned to this control at offset 0.
            // Otherwise it is centred on a menu link that fits. For example, a link 80 wide with a
            // bubble 200 wide and a left margin of 0 passes the test 80 <= 175 and gets offset
            // 80/2 - 5 = 35. Any other case leaves the tip as it is.
            if (OpenToLeftSide)
            {
                _flyoutContentBubble?.ArrangeTipRelativeTo(this, 0);
            }
            else if (LinkButtonWithMenu != null && LinkButtonWithMenu.HasMenu && LinkButtonWithMenu.ActualWidth <= _flyoutContentBubble.ActualWidth + Margin.Left - 25)
            {
                _flyoutContentBubble?.ArrangeTipRelativeTo(LinkButtonWithMenu, LinkButtonWithMenu.ActualWidth / 2 - 5);
            }

            base.UpdatePositionInformation();
        }
    }
}
