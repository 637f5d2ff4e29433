using System.Windows;
using System.Windows.Controls;

namespace x.common.WPF.Controls
{
	/// <summary>
	/// Represents a content box that displays a hint, warning, error or success message.
	/// </summary>
	public class InfoBoxControl : ContentControl
	{
		/// <summary>
		/// Identifies the  <see cref="BoxStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty BoxStyleProperty
			= DependencyProperty.Register("BoxStyle", typeof(InfoBoxStyle), typeof(InfoBoxControl), new UIPropertyMetadata(InfoBoxStyle.Hint));

		/// <summary>
		/// Identifies the <see cref="HasBorder"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HasBorderProperty
			= DependencyProperty.Register("HasBorder", typeof(bool), typeof(InfoBoxControl), new UIPropertyMetadata(true));

		/// <summary>
		/// Identifies the <see cref="CornerRadius"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CornerRadiusProperty =
			DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(InfoBoxControl), new UIPropertyMetadata(new CornerRadius(4)));

		/// <summary>
		/// Binds the control to its default theme style, in which the visuals for each BoxStyle are
		/// defined.
		/// </summary>
		static InfoBoxControl()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(InfoBoxControl), new FrameworkPropertyMetadata(typeof(InfoBoxControl)));
		}

		public enum InfoBoxStyle
        {
			Hint,
			Warning,
			/// <summary>
			/// The enum's numeric order is Hint, Warning, Unknown, Error, Success, so inserting or
			/// reordering members changes the stored values of any persisted or numeric use.
			/// </summary>
			Unknown,
			Error,
			Success
		}

		/// <summary>
		/// Gets or sets a value indiciating the style of control. This is a dependency property.
		/// </summary>
		/// <value>The style of the box.</value>
		public InfoBoxStyle BoxStyle
		{
			get => (InfoBoxStyle)GetValue(BoxStyleProperty);
			set => SetValue(BoxStyleProperty, value);
		}

		/// <summary>
		/// Gets or sets a boolean value indicating whether the control has border and a background (the same color as Info).
		/// </summary>
		/// <value><c>true</c> if the control has border; otherwise, <c>false</c>.</value>
		public bool HasBorder
		{
			get => (bool)GetValue(HasBorderProperty);
			set => SetValue(HasBorderProperty, value);
		}

		/// <summary>
		/// Gets or sets the corner radius of the section box.
		/// </summary>
		/// <value>The corner radius.</value>
		public CornerRadius CornerRadius
		{
			get => (CornerRadius)GetValue(CornerRadiusProperty);
			set => SetValue(CornerRadiusProperty, value);
		}
	}
}
