/*
 * Attached properties that set a single side of an element's Margin or Padding, so XAML or styles
 * can change one side without restating the other three. Each change callback reads the current
 * Thickness, replaces one side with the new value and writes the whole struct back. Margin is
 * always FrameworkElement.Margin. For Padding, GetPaddingProperty picks the matching dependency
 * property by element type, falling back to reflection, and GetPadding and SetPadding read and
 * write through it.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using Panel = System.Windows.Controls.Panel;

namespace x.common.WPF.Tools
{
    public static class ThicknessHelper
    {
        #region Margin

        /// <summary>
        /// With the default of 0.0, the callback does not run until a value other than 0 is set, so
        /// the element's existing left margin stays until then. Setting MarginLeft back to 0
        /// afterwards does write 0.
        /// </summary>
        public static readonly DependencyProperty MarginLeftProperty =
            DependencyProperty.RegisterAttached("MarginLeft", typeof(double), typeof(ThicknessHelper),
            new PropertyMetadata(0.0, MarginLeftChanged));

        public static double GetMarginLeft(FrameworkElement obj)
        {
            return (double)obj.GetValue(MarginLeftProperty);
        }

        public static void SetMarginLeft(FrameworkElement obj, double value)
        {
            obj.SetValue(MarginLeftProperty, value);
        }

        /// <summary>
        /// Thickness is a struct, so the local copy is edited and then assigned back; without that
        /// assignment the change would be lost. Example: Margin 5,5,5,5 with MarginLeft set to 10
        /// becomes 10,5,5,5. The cast limits the property to FrameworkElements.
        /// </summary>
        private static void MarginLeftChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Thickness margin = ((FrameworkElement)d).Margin;
            margin.Left = (double)e.NewValue;
            ((FrameworkElement)d).Margin = margin;
        }

        /// <summary>
        /// Same pattern as MarginLeft, applied to the top side.
        /// </summary>
        public static readonly DependencyProperty MarginTopProperty =
            DependencyProperty.RegisterAttached("MarginTop", typeof(double), typeof(ThicknessHelper),
            new PropertyMetadata(0.0, MarginTopChanged));

        public static double GetMarginTop(FrameworkElement obj)
        {
            return (double)obj.GetValue(MarginTopProperty);
        }

        public static void SetMarginTop(FrameworkElement obj, double value)
        {
            obj.SetValue(MarginTopProperty, value);
        }

        /// <summary>
        /// Only Top is replaced. A Margin assigned directly after MarginTop keeps its own top until
        /// MarginTop changes again.
        /// </summary>
        private static void MarginTopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Thickness margin = ((FrameworkElement)d).Margin;
            margin.Top = (double)e.NewValue;
            ((FrameworkElement)d).Margin = margin;
        }

        public static readonly DependencyProperty MarginRightProperty =
            DependencyProperty.RegisterAttached("MarginRight", typeof(double), typeof(ThicknessHelper),
            new PropertyMetadata(0.0, MarginRightChanged));

        public static double GetMarginRight(FrameworkElement obj)
        {
            return (double)obj.GetValue(MarginRightProperty);
        }

        public static void SetMarginRight(FrameworkElement obj, double value)
        {
            obj.SetValue(MarginRightProperty, value);
        }

        /// <summary>
        /// Only Right is replaced; e.g. Margin 0,0,0,0 with MarginRight 8 becomes 0,0,8,0.
        /// </summary>
        private static void MarginRightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Thickness margin = ((FrameworkElement)d).Margin;
            margin.Right = (double)e.NewValue;
            ((FrameworkElement)d).Margin = margin;
        }

        /// <summary>
        /// Same pattern for the bottom side, with the same 0.0 default and change-only callback.
        /// </summary>
        public static readonly DependencyProperty MarginBottomProperty =
            DependencyProperty.RegisterAttached("MarginBottom", typeof(double), typeof(ThicknessHelper),
            new PropertyMetadata(0.0, MarginBottomChanged));

        public static double GetMarginBottom(FrameworkElement obj)
        {
            return (double)obj.GetValue(MarginBottomProperty);
        }

        public static void SetMarginBottom(FrameworkElement obj, double value)
        {
            obj.SetValue(MarginBottomProperty, value);
        }

        private static void MarginBottomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Thickness margin = ((FrameworkElement)d).Margin;
            margin.Bottom = (double)e.NewValue;
            ((FrameworkElement)d).Margin = margin;
        }

        #endregion

        #region Padding

        /// <summary>
        /// Padding counterpart of MarginLeft, with the same 0.0 default and the same rule that the
        /// callback runs only on an actual change. The target must expose a padding property that
        /// GetPaddingProperty can find.
        /// </summary>
        public static readonly DependencyProperty PaddingLeftProperty =
            DependencyProperty.RegisterAttached("PaddingLeft", typeof(double), typeof(ThicknessHelper),
            new PropertyMetadata(0.0, PaddingLeftChanged));

        public static double GetPaddingLeft(FrameworkElement obj)
        {
            return (double)obj.GetValue(PaddingLeftProperty);
        }

        public static void SetPaddingLeft(FrameworkElement obj, double value)
        {
            obj.SetValue(PaddingLeftProperty, value);
        }

        /// <summary>
        /// Goes through GetPadding and SetPadding instead of a fixed property, because Border,
        /// Control and TextBlock each declare their own PaddingProperty. For an element without
        /// one, GetPaddingProperty throws InvalidOperationException from inside this callback, i.e.
        /// when the attached value is set.
        /// </summary>
        private static void PaddingLeftChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Thickness padding = GetPadding(d);
            padding.Left = (double)e.NewValue;
            SetPadding(d, padding);
        }

        public static readonly DependencyProperty PaddingTopProperty =
            DependencyProperty.RegisterAttached("PaddingTop", typeof(double), typeof(ThicknessHelper),
            new PropertyMetadata(0.0, PaddingTopChanged));

        public static double GetPaddingTop(FrameworkElement obj)
        {
            return (double)obj.GetValue(PaddingTopProperty);
        }

        public static void SetPaddingTop(FrameworkElement obj, double value)
        {
            obj.SetValue(PaddingTopProperty, value);
        }

        /// <summary>
        /// Replaces only Top of the resolved padding, keeping Left, Right and Bottom.
        /// </summary>
        private static void PaddingTopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Thickness padding = GetPadding(d);
            padding.Top = (double)e.NewValue;
            SetPadding(d, padding);
        }

        public static readonly DependencyProperty PaddingRightProperty =
            DependencyProperty.RegisterAttached("PaddingRight", typeof(double), typeof(ThicknessHelper),
            new PropertyMetadata(0.0, PaddingRightChanged));

        public static double GetPaddingRight(FrameworkElement obj)
        {
            return (double)obj.GetValue(PaddingRightProperty);
        }

        public static void SetPaddingRight(FrameworkElement obj, double value)
        {
            obj.SetValue(PaddingRightProperty, value);
        }

        /// <summary>
        /// Replaces only Right; e.g. Padding 2,2,2,2 with PaddingRight 6 becomes 2,2,6,2.
        /// </summary>
        private static void PaddingRightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Thickness padding = GetPadding(d);
            padding.Right = (double)e.NewValue;
            SetPadding(d, padding);
        }

        public static readonly DependencyProperty PaddingBottomProperty =
            DependencyProperty.RegisterAttached("PaddingBottom", typeof(double), typeof(ThicknessHelper),
            new PropertyMetadata(0.0, PaddingBottomChanged));

        public static double GetPaddingBottom(FrameworkElement obj)
        {
            return (double)obj.GetValue(PaddingBottomProperty);
        }

        public static void SetPaddingBottom(FrameworkElement obj, double value)
        {
            obj.SetValue(PaddingBottomProperty, value);
        }

        /// <summary>
        /// Replaces only Bottom, resolving the padding property again just as the other sides do.
        /// </summary>
        private static void PaddingBottomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Thickness padding = GetPadding(d);
            padding.Bottom = (double)e.NewValue;
            SetPadding(d, padding);
        }

        #endregion

        /// <summary>
        /// Resolves the padding property on every call, so elements found through reflection pay
        /// one field lookup per read.
        /// </summary>
        private static Thickness GetPadding(DependencyObject dependencyObject)
        {
            DependencyProperty paddingProperty = GetPaddingProperty(dependencyObject);
            return (Thickness)dependencyObject.GetValue(paddingProperty);
        }

        /// <summary>
        /// Resolves the same property as GetPadding, so the read and the write in each callback
        /// always hit one property.
        /// </summary>
        private static void SetPadding(DependencyObject dependencyObject, Thickness padding)
        {
            DependencyProperty paddingProperty = GetPaddingProperty(dependencyObject);
            dependencyObject.SetValue(paddingProperty, padding);
        }

        /// <summary>
        /// Checks the three known WPF types first, then looks for a public static field named
        /// PaddingProperty on the runtime type. Because FlattenHierarchy is not passed, a field
        /// declared only on a base class is not found. If no field exists, or it doesn't hold a
        /// DependencyProperty, an InvalidOperationException names the class.
        /// </summary>
        private static DependencyProperty GetPaddingProperty(DependencyObject dependencyObject)
        {
            DependencyProperty paddingProperty;

            // The is checks also match subclasses; e.g. a Button resolves to
            // Control.PaddingProperty.
            if (dependencyObject is Border)
            {
                paddingProperty = Border.PaddingProperty;
            }
            else if (dependencyObject is Control)
            {
                paddingProperty = Control.PaddingProperty;
            }
            else if (dependencyObject is TextBlock)
            {
                paddingProperty = TextBlock.PaddingProperty;
            }
            else
            {
                FieldInfo paddingPropertyInfo = dependencyObject.GetType().GetField("PaddingProperty", BindingFlags.Static | BindingFlags.Public);
                if (paddingPropertyInfo != null && paddingPropertyInfo.GetValue(null) is DependencyProperty p)
                {
                    paddingProperty = p;
                }
                else
                {
                    throw new InvalidOperationException($"Klasse {dependencyObject.GetType().Name} hat kein Padding-Property");
                }
            }

            return paddingProperty;
        }
    }
}
