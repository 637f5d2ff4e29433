/*
 * A BaseButton that adds only an image source. Its look comes from the style keyed on
 * LightweightImageButton, which the static constructor selects.
 */
using System.Windows;
using System.Windows.Media;
using x.common.WPF.Controls.Internal;

namespace x.common.WPF.Controls
{
    public class LightweightImageButton : BaseButton
	{
		// ------------------------------------------------------------------------------------------------
		// --- Dependency properties
		// ------------------------------------------------------------------------------------------------

		public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(nameof(ImageSource), typeof(ImageSource), typeof(LightweightImageButton), new UIPropertyMetadata(null));
		
		// ------------------------------------------------------------------------------------------------

		public ImageSource ImageSource
		{
			get => (ImageSource)GetValue(ImageSourceProperty);
			set => SetValue(ImageSourceProperty, value);
		}
		
		// ------------------------------------------------------------------------------------------------

		static LightweightImageButton()
		{
			// Makes WPF resolve the LightweightImageButton style rather than the one for
			// BaseButton.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(LightweightImageButton), new FrameworkPropertyMetadata(typeof(LightweightImageButton)));
		}
	}
}
