/*
 * Declares a templated content control whose look comes from the default style keyed to its type.
 * It exposes two brushes and a DogEarSize. Each change to DogEarSize recomputes three read-only
 * sizes as fixed offsets from it, so that a template can use all four without doing arithmetic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace x.common.WPF.Controls
{
    public class StickyNoteBorder : ContentControl
    {
        public static readonly DependencyProperty BackgroundBehindProperty = DependencyProperty.Register(
            nameof(BackgroundBehind), typeof(Brush), typeof(StickyNoteBorder),
            new PropertyMetadata(SystemColors.ControlBrush));

        public static readonly DependencyProperty DogEarBackgroundProperty = DependencyProperty.Register(
            nameof(DogEarBackground), typeof(Brush), typeof(StickyNoteBorder),
            new PropertyMetadata(Brushes.LightGray));

        public static readonly DependencyProperty DogEarSizeProperty = DependencyProperty.Register(
            nameof(DogEarSize), typeof(double), typeof(StickyNoteBorder),
            new PropertyMetadata(20.0, DogEarSizeChanged));

        /// <summary>
        /// The defaults 30, 21 and 22 equal the formulas in DogEarSizeChanged applied to the
        /// default DogEarSize of 20. They must be written out here because the change callback does
        /// not run for a default value.
        /// </summary>
        private static readonly DependencyPropertyKey _dogEarMaskSizePropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(DogEarMaskSize), typeof(double), typeof(StickyNoteBorder),
                new PropertyMetadata(30.0));

        public static readonly DependencyProperty DogEarMaskSizeProperty =
            _dogEarMaskSizePropertyKey.DependencyProperty;


        private static readonly DependencyPropertyKey _dogEarShadowSize1PropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(DogEarShadowSize1), typeof(double), typeof(StickyNoteBorder),
                new PropertyMetadata(21.0));

        public static readonly DependencyProperty DogEarShadowSize1Property =
            _dogEarShadowSize1PropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey _dogEarShadowSize2PropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(DogEarShadowSize2), typeof(double), typeof(StickyNoteBorder),
                new PropertyMetadata(22.0));

        public static readonly DependencyProperty DogEarShadowSize2Property =
            _dogEarShadowSize2PropertyKey.DependencyProperty;

        /// <summary>
        /// Points the default style key at this type, so the style for StickyNoteBorder supplies
        /// its template instead of the ContentControl one.
        /// </summary>
        static StickyNoteBorder()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StickyNoteBorder),
                new FrameworkPropertyMetadata(typeof(StickyNoteBorder)));
        }

        public Brush BackgroundBehind
        {
            get => (Brush)GetValue(BackgroundBehindProperty);
            set => SetValue(BackgroundBehindProperty, value);
        }

        public Brush DogEarBackground
        {
            get => (Brush)GetValue(DogEarBackgroundProperty);
            set => SetValue(DogEarBackgroundProperty, value);
        }

        public double DogEarSize
        {
            get => (double)GetValue(DogEarSizeProperty);
            set => SetValue(DogEarSizeProperty, value);
        }

        /// <summary>
        /// Runs only when DogEarSize actually changes. It sets the mask size to DogEarSize plus 10
        /// and the two shadow sizes to plus 1 and plus 2, so 15 gives 25, 16 and 17.
        /// </summary>
        private static void DogEarSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is StickyNoteBorder stickyNoteBorder)
            {
                stickyNoteBorder.DogEarMaskSize = stickyNoteBorder.DogEarSize + 10;
                stickyNoteBorder.DogEarShadowSize1 = stickyNoteBorder.DogEarSize + 1;
                stickyNoteBorder.DogEarShadowSize2 = stickyNoteBorder.DogEarSize + 2;
            }
        }

        /// <summary>
        /// The private setter means only DogEarSizeChanged writes this value; setting it anywhere
        /// else would break its tie to DogEarSize.
        /// </summary>
        public double DogEarMaskSize
        {
            get => (double)GetValue(DogEarMaskSizeProperty);
            private set => SetValue(_dogEarMaskSizePropertyKey, value);
        }

        public double DogEarShadowSize1
        {
            get => (double)GetValue(DogEarShadowSize1Property);
            private set => SetValue(_dogEarShadowSize1PropertyKey, value);
        }

        public double DogEarShadowSize2
        {
            get => (double)GetValue(DogEarShadowSize2Property);
            private set => SetValue(_dogEarShadowSize2PropertyKey, value);
        }
    }
}
