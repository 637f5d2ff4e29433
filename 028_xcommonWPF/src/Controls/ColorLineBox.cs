/*
 * A content control whose only state is a line style (default None) and a line side (default
 * Left). Its look comes from the theme style keyed on its type.
 */
using System.Windows;
using System.Windows.Controls;
using x.common.WPF.Enums;

namespace x.common.WPF.Controls
{
	public class ColorLineBox : ContentControl
	{
		public static readonly DependencyProperty LineStyleProperty = DependencyProperty.Register(nameof(LineStyle), typeof(ColorLineStyle), typeof(ColorLineBox), new UIPropertyMetadata(ColorLineStyle.None));
		public static readonly DependencyProperty LineSideProperty = DependencyProperty.Register(nameof(LineSide), typeof(ColorLineSide), typeof(ColorLineBox), new UIPropertyMetadata(ColorLineSide.Left));

		public ColorLineStyle LineStyle
		{
			get => (ColorLineStyle)GetValue(LineStyleProperty);
			set => SetValue(LineStyleProperty, value);
		}

		public ColorLineSide LineSide
		{
			get => (ColorLineSide)GetValue(LineSideProperty);
			set => SetValue(LineSideProperty, value);
		}

		static ColorLineBox()
		{
			// Points the default style key at this type so WPF looks up a style for ColorLineBox
			// instead of reusing ContentControl's.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorLineBox), new FrameworkPropertyMetadata(typeof(ColorLineBox)));
		}
	}
}
