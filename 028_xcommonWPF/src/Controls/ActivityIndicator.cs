/*
 * A WPF control that keeps a public IsActive flag and a privately set IsReallyActive flag. Each
 * change of IsActive runs IsActiveChanged, which either copies the value across or, when
 * StartDelayed is set and the control turns active, passes a 100 ms span and a callback to
 * DispatcherTools.DoIn.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using x.common.WPF.Controls.Automation;
using x.common.WPF.Tools;

namespace x.common.WPF.Controls
{
    public class ActivityIndicator : Control
    {
        public static readonly DependencyProperty LineThicknessProperty;
        public static readonly DependencyProperty IsActiveProperty;
        public static readonly DependencyProperty IsReallyActiveProperty;
        public static readonly DependencyProperty StartDelayedProperty;

        static ActivityIndicator ()
        {
            LineThicknessProperty = DependencyProperty.Register("LineThickness", typeof (double), typeof (ActivityIndicator), new UIPropertyMetadata (1d));
            IsActiveProperty = DependencyProperty.Register("IsActive", typeof (bool), typeof (ActivityIndicator), new UIPropertyMetadata (true, (o, e) => ((ActivityIndicator)o).IsActiveChanged()));
            IsReallyActiveProperty = DependencyProperty.Register("IsReallyActive", typeof (bool), typeof (ActivityIndicator), new UIPropertyMetadata (true));
            StartDelayedProperty = DependencyProperty.Register("StartDelayed", typeof (bool), typeof (ActivityIndicator), new UIPropertyMetadata (false));

            // Makes WPF look up the default style keyed by this type rather than the one keyed by
            // Control.
            DefaultStyleKeyProperty.OverrideMetadata (typeof(ActivityIndicator), new FrameworkPropertyMetadata (typeof(ActivityIndicator)));
        }

        public double LineThickness
        {
            get { return (double) GetValue (LineThicknessProperty); }
            set { SetValue (LineThicknessProperty, value); }
        }

        public bool IsActive
        {
            get { return (bool) GetValue (IsActiveProperty); }
            set { SetValue (IsActiveProperty, value); }
        }

        public bool IsReallyActive
        {
            get { return (bool) GetValue (IsReallyActiveProperty); }
            private set { SetValue (IsReallyActiveProperty, value); }
        }

        public bool StartDelayed
        {
            get { return (bool) GetValue (StartDelayedProperty); }
            set { SetValue (StartDelayedProperty, value); }
        }

        /// <summary>
        /// StartDelayed is read only here, so changing it alone does nothing until IsActive next
        /// changes. Turning inactive always takes the else branch and clears IsReallyActive at
        /// once.
        /// </summary>
        private void IsActiveChanged ()
        {
            if (IsActive && StartDelayed)
            {
                DispatcherTools.DoIn (TimeSpan.FromMilliseconds (100), () =>
                {
                    // IsActive is checked again because it may have gone false, and IsReallyActive
                    // been cleared, before the callback runs. For example, being active for 50 ms
                    // and then off leaves IsReallyActive false.
                    if (IsActive)
                        IsReallyActive = true;
                });
            }
            else
                IsReallyActive = IsActive;
        }

        protected override AutomationPeer OnCreateAutomationPeer ()
        {
            return new ActivityIndicatorAutomationPeer (this);
        }
    }
}
