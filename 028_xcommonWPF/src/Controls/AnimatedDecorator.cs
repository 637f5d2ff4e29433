/*
 * Wraps one child and animates the size it reports to layout. When the child's desired width or
 * height changes while the control stays visible and animations are enabled, measure returns a
 * value eased from the last rendered size toward the new one instead of jumping. The animated
 * values live in two private dependency properties flagged AffectsMeasure, so each animation tick
 * reruns MeasureOverride, which reports them as the desired size. ArrangeOverride then gives the
 * child no more than that desired size on animated axes. Fixed desired sizes can override the
 * child's own measurement, and the visibility flag makes the first measure after being shown snap
 * rather than animate.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using x.common.WPF.Animation;

namespace x.common.WPF.Controls
{
    public class AnimatedDecorator : Decorator
    {
        public static readonly DependencyProperty IsWidthAnimatedProperty;
        public static readonly DependencyProperty IsHeightAnimatedProperty;
        /// <summary>
        /// Hold the size actually reported from MeasureOverride and are the animation targets;
        /// AffectsMeasure makes every change, including each animation tick, invalidate measure.
        /// </summary>
        private static readonly DependencyProperty _currentWidthProperty;
        private static readonly DependencyProperty _currentHeightProperty;
        public static readonly DependencyProperty DurationProperty;
        /// <summary>
        /// NaN, the default, means use the child's measured size on that axis; any other value
        /// replaces it before change detection, so a change to it can itself start an animation.
        /// </summary>
        public static readonly DependencyProperty FixedDesiredWidthProperty;
        public static readonly DependencyProperty FixedDesiredHeightProperty;

        static AnimatedDecorator()
        {
            IsWidthAnimatedProperty = DependencyProperty.Register(
                "IsWidthAnimated", 
                typeof(bool), 
                typeof(AnimatedDecorator),
                new UIPropertyMetadata(false));

            IsHeightAnimatedProperty = DependencyProperty.Register(
                "IsHeightAnimated", 
                typeof(bool), 
                typeof(AnimatedDecorator),
                new UIPropertyMetadata(true));

            _currentWidthProperty = DependencyProperty.Register(
                "CurrentWidth",
                typeof(double),
                typeof(AnimatedDecorator),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

            _currentHeightProperty = DependencyProperty.Register(
                "CurrentHeight", 
                typeof(double), 
                typeof(AnimatedDecorator),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

            DurationProperty = DependencyProperty.Register(
                "Duration", 
                typeof(Duration), 
                typeof(AnimatedDecorator),
                new UIPropertyMetadata(new Duration(System.TimeSpan.FromMilliseconds(200))));

            FixedDesiredWidthProperty = DependencyProperty.Register(
                "FixedDesiredWidth", 
                typeof(double), 
                typeof(AnimatedDecorator),
                new FrameworkPropertyMetadata(double.NaN) {AffectsMeasure = true});
            
            FixedDesiredHeightProperty = DependencyProperty.Register(
                "FixedDesiredHeight", 
                typeof(double), 
                typeof(AnimatedDecorator),
                new FrameworkPropertyMetadata(double.NaN) {AffectsMeasure = true});

            DefaultStyleKeyProperty.OverrideMetadata(typeof(AnimatedDecorator), new FrameworkPropertyMetadata(typeof(AnimatedDecorator)));
        }

        public AnimatedDecorator()
        {
            // Clearing the flag while hidden makes the next measure after becoming visible take
            // the snap branch, so content that reappears at a new size does not animate from its
            // old one.
            IsVisibleChanged += (o, e) =>
            {
                if (!IsVisible)
                {
                    _wasPreviouslyVisible = false;
                }
            };
        }
        
        public bool IsWidthAnimated
        {
            get => (bool) GetValue(IsWidthAnimatedProperty);
            set => SetValue(IsWidthAnimatedProperty, value);
        }

        public bool IsHeightAnimated
        {
            get => (bool) GetValue(IsHeightAnimatedProperty);
            set => SetValue(IsHeightAnimatedProperty, value);
        }

        private double CurrentWidth => (double) GetValue(_currentWidthProperty);

        private double CurrentHeight => (double) GetValue(_currentHeightProperty);

        public Duration Duration
        {
            get => (Duration) GetValue(DurationProperty);
            set => SetValue(DurationProperty, value);
        }

        public double FixedDesiredWidth
        {
            get => (double) GetValue(FixedDesiredWidthProperty);
            set => SetValue(FixedDesiredWidthProperty, value);
        }

        public double FixedDesiredHeight
        {
            get => (double) GetValue(FixedDesiredHeightProperty);
            set => SetValue(FixedDesiredHeightProperty, value);
        }

        /// <summary>
        /// NaN until the first measure and used as "no previous size", so the first layout always
        /// snaps to the measured size.
        /// </summary>
        private double _previousDesiredWidth = double.NaN;
        private double _previousDesiredHeight = double.NaN;
        private bool _wasPreviouslyVisible;

        protected override Size MeasureOverride(Size constraint)
        {
            Size size = base.MeasureOverride(constraint);

            if(!double.IsNaN(FixedDesiredWidth))
            {
                size.Width = FixedDesiredWidth;
            }

            if (!double.IsNaN(FixedDesiredHeight))
            {
                size.Height = FixedDesiredHeight;
            }

            // A change only counts once a previous size exists. Example: previous width 60, child
            // now wants 100, so hasWidthChanged is true and an animation starts; on later ticks
            // size.Width is still 100, equal to the stored value, so neither branch runs and the
            // running animation is left alone.
            bool hasWidthChanged = !double.IsNaN(_previousDesiredWidth) && (size.Width != _previousDesiredWidth);
            bool hasHeightChanged = !double.IsNaN(_previousDesiredHeight) && (size.Height != _previousDesiredHeight);

            if (hasWidthChanged && IsWidthAnimated && IsVisible && _wasPreviouslyVisible && AnimationManager.Instance.IsUsingAnimations)
            {
                // The base value is set to the last rendered width and the animation starts from
                // CurrentWidth as read back; SnapshotAndReplace replaces any animation already
                // running on the property.
                SetCurrentValue(_currentWidthProperty, RenderSize.Width);
                var widthAnimation = new DoubleAnimation(CurrentWidth, size.Width, Duration)
                {
                    EasingFunction = AnimationManager.SineEase
                };
                BeginAnimation(_currentWidthProperty, widthAnimation, HandoffBehavior.SnapshotAndReplace);
            }
            else if (double.IsNaN(_previousDesiredWidth) | hasWidthChanged)
            {
                BeginAnimation(_currentWidthProperty, null);
                SetCurrentValue(_currentWidthProperty, size.Width);
            }
            _previousDesiredWidth = size.Width;
            
            
            // Same decision as for width, applied to the height axis with its own enable flag.
            if (hasHeightChanged && IsHeightAnimated && IsVisible && _wasPreviouslyVisible && AnimationManager.Instance.IsUsingAnimations)
            {
                SetCurrentValue(_currentHeightProperty, RenderSize.Height);
                var heightAnimation = new DoubleAnimation(CurrentHeight, size.Height, Duration)
                {
                    EasingFunction = AnimationManager.SineEase
                };
                BeginAnimation(_currentHeightProperty, heightAnimation, HandoffBehavior.SnapshotAndReplace);
            }
            else if(double.IsNaN(_previousDesiredHeight) | hasHeightChanged)
            {
                BeginAnimation(_currentHeightProperty, null);
                SetCurrentValue(_currentHeightProperty, size.Height);
            }
            _previousDesiredHeight = size.Height;

            
            // The reported size is whatever the current-size properties hold, which mid-animation
            // is a value between the old and the new size.
            size.Width = CurrentWidth;
            size.Height = CurrentHeight;
            
            // Set only at the end of a visible measure, so an animation needs at least one earlier
            // measure while visible.
            if(IsVisible)
            {
                _wasPreviouslyVisible = true;
            }

            return size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (Child != null)
            {
                double height = finalSize.Height;
                double width = finalSize.Width;
                
                // On an animated axis the child never gets more than the desired, animated size,
                // so it follows the animation; the decorator still returns finalSize and keeps its
                // whole slot.
                if(IsWidthAnimated && finalSize.Width > DesiredSize.Width)
                {
                    width = DesiredSize.Width;
                }

                if (IsHeightAnimated && finalSize.Height > DesiredSize.Height)
                {
                    height = DesiredSize.Height;
                }

                Child.Arrange(new Rect(new Point(0, 0), new Size(width, height)));
            }
            return finalSize;
        }
    }
}
