/*
 * A button with an image source, a preferred image size and a subtitle, all held as dependency
 * properties so a style can bind to them. Click behaviour comes from BaseButton, and the static
 * constructor makes WPF apply the style keyed on ImageButton.
 */
using System.Windows;
using System.Windows.Media;
using x.common.WPF.Controls.Internal;

namespace x.common.WPF.Controls
{
    public class ImageButton : BaseButton
	{
		// ------------------------------------------------------------------------------------------------
		// --- Dependency properties
		// ------------------------------------------------------------------------------------------------

		public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(nameof(ImageSource), typeof(ImageSource), typeof(ImageButton), new UIPropertyMetadata(null));
		/// <summary>
		/// With no value set, the image size is 16.
		/// </summary>
		public static readonly DependencyProperty ImageSizeProperty = DependencyProperty.Register(nameof(ImageSize), typeof(double), typeof(ImageButton), new UIPropertyMetadata((double)16));
		/// <summary>
		/// Defaults to an empty string rather than null, so a binding to Subtitle gets a string
		/// even before one is set.
		/// </summary>
		public static readonly DependencyProperty SubtitleProperty = DependencyProperty.Register(nameof(Subtitle), typeof(string), typeof(ImageButton), new UIPropertyMetadata(string.Empty));


		// ------------------------------------------------------------------------------------------------

		public ImageSource ImageSource
		{
			get => (ImageSource)GetValue(ImageSourceProperty);
			set => SetValue(ImageSourceProperty, value);
		}

		public double ImageSize
		{
			get => (double)GetValue(ImageSizeProperty);
			set => SetValue(ImageSizeProperty, value);
		}

		public string Subtitle
		{
			get => (string)GetValue(SubtitleProperty);
			set => SetValue(SubtitleProperty, value);
		}

		// ------------------------------------------------------------------------------------------------

		static ImageButton()
		{
			// Without this override the control would take BaseButton's style instead of an
			// ImageButton style.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
		}
	}
}
