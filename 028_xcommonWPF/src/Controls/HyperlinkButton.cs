using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Media;
using x.common.WPF.Controls.Automation;
using x.common.WPF.Controls.Internal;

namespace x.common.WPF.Controls
{
	/// <summary>
	/// Represents a hyperlink button control that is similar to Command Link Button with image (green arrow).
	/// </summary>
	public class HyperlinkButton : BaseButton
	{
		/// <summary>
		/// Identifies the <see cref="HasMenu"/> dependency property.
		/// </summary>
		public static DependencyProperty HasMenuProperty
			= DependencyProperty.Register("HasMenu", typeof(bool), typeof(HyperlinkButton), new PropertyMetadata(false));

		/// <summary>
		/// Identifies the ForceFocusRectangle dependency property.
		/// </summary>
		public static readonly DependencyProperty ForceFocusRectangleProperty =
			DependencyProperty.Register(nameof(ForceFocusRectangle), typeof(bool), typeof(HyperlinkButton), new UIPropertyMetadata(false));

		/// <summary>
		/// Identifies the ImageSource dependency property.
		/// </summary>
		public static readonly DependencyProperty ImageSourceProperty =
			DependencyProperty.Register(nameof(ImageSource), typeof(ImageSource), typeof(HyperlinkButton), new UIPropertyMetadata(null));

		/// <summary>
		/// Identifies the ImageSize dependency property.
		/// </summary>
		public static readonly DependencyProperty ImageSizeProperty =
			DependencyProperty.Register(nameof(ImageSize), typeof(double), typeof(HyperlinkButton), new UIPropertyMetadata((double)16));

		/// <summary>
		/// Identifies the TextWrapping dependency property.
		/// </summary>
		public static readonly DependencyProperty TextWrappingProperty =
			DependencyProperty.Register(nameof(TextWrapping), typeof(TextWrapping), typeof(HyperlinkButton), new UIPropertyMetadata(TextWrapping.NoWrap));

		/// <summary>
		/// Identifies the MainFontSize dependency property.
		/// </summary>
		public static readonly DependencyProperty MainFontSizeProperty =
			DependencyProperty.Register(nameof(MainFontSize), typeof(double), typeof(HyperlinkButton), new UIPropertyMetadata((double)0));

		/// <summary>
		/// Identifies the AdditionalText dependency property.
		/// </summary>
		public static readonly DependencyProperty AdditionalTextProperty =
			DependencyProperty.Register(nameof(AdditionalText), typeof(string), typeof(HyperlinkButton), new UIPropertyMetadata(null));

		/// <summary>
		/// Identifies the IsUnderlinedOnlyOnHover dependency property.
		/// </summary>
		public static readonly DependencyProperty IsUnderlinedOnlyOnHoverProperty =
			DependencyProperty.Register(nameof(IsUnderlinedOnlyOnHover), typeof(bool), typeof(HyperlinkButton), new UIPropertyMetadata(false));

		/// <summary>
		/// Identifies the ImageMargin dependency property.
		/// </summary>
		public static readonly DependencyProperty ImageMarginProperty =
			DependencyProperty.Register(nameof(ImageMargin), typeof(Thickness), typeof(HyperlinkButton), new UIPropertyMetadata(new Thickness()));

		/// <summary>
		/// Identifies the HoverForeground dependency property.
		/// </summary>
		public static readonly DependencyProperty HoverForegroundProperty =
			DependencyProperty.Register(nameof(HoverForeground), typeof(Brush), typeof(HyperlinkButton), new PropertyMetadata(null));

		/// <summary>
		/// Identifies the IsRecognizingAccessKey dependency property.
		/// </summary>
		public static readonly DependencyProperty IsRecognizingAccessKeyProperty =
			DependencyProperty.Register(nameof(IsRecognizingAccessKey), typeof(bool), typeof(HyperlinkButton), new PropertyMetadata(true));

		/// <summary>
		/// Binds the control to its default theme style; the template supplies all of the visuals.
		/// </summary>
		static HyperlinkButton()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(HyperlinkButton), new FrameworkPropertyMetadata(typeof(HyperlinkButton)));
		}

		/// <summary>
		/// Gets or sets a boolean value indicating whether the button has menu and draws an icon of a triangle on the right.
		/// </summary>
		/// <value><c>true</c> if the button has menu; otherwise, <c>false</c>.</value>
		public bool HasMenu
		{
			get => (bool)GetValue(HasMenuProperty);
			set => SetValue(HasMenuProperty, value);
		}

		/// <summary>
		/// Gets or sets a boolean value that indicates whether the rectangle focus must be always visible.
		/// </summary>
		/// <value>
		///   <c>true</c> if it must be visible; otherwise, <c>false</c>.
		/// </value>
		public bool ForceFocusRectangle
		{
			get => (bool)GetValue(ForceFocusRectangleProperty);
			set => SetValue(ForceFocusRectangleProperty, value);
		}

		/// <summary>
		/// Gets or sets a ImageSource image.
		/// </summary>
		/// <value>The image source.</value>
		public ImageSource ImageSource
		{
			get => (ImageSource)GetValue(ImageSourceProperty);
			set => SetValue(ImageSourceProperty, value);
		}

		/// <summary>
		/// Gets or sets a preferred image size. The image can be stretched if its size is lower.
		/// </summary>
		/// <value>The image size.</value>
		public double ImageSize
		{
			get => (double)GetValue(ImageSizeProperty);
			set => SetValue(ImageSizeProperty, value);
		}

		/// <summary>
		/// Gets or sets a value indication whether the wrapping is enabled. 
		/// </summary>
		/// <value>The wrapping.</value>
		public TextWrapping TextWrapping
		{
			get => (TextWrapping)GetValue(TextWrappingProperty);
			set => SetValue(TextWrappingProperty, value);
		}

		/// <summary>
		/// Gets or sets the size of the primary text font.
		/// </summary>
		/// <value>The size of the font.</value>
		public double MainFontSize
		{
			get => (double)GetValue(MainFontSizeProperty);
			set => SetValue(MainFontSizeProperty, value);
		}

		/// <summary>
		/// Gets or sets a secondary text of the button.
		/// </summary>
		/// <value>The additional text.</value>
		public string AdditionalText
		{
			get => (string)GetValue(AdditionalTextProperty);
			set => SetValue(AdditionalTextProperty, value);
		}

		/// <summary>
		/// Gets or sets a value indicating whether the primary text is underlined only on hover.
		/// </summary>
		/// <value>
		///   <c>true</c> if it's underlined only on hover; otherwise, <c>false</c>.
		/// </value>
		public bool IsUnderlinedOnlyOnHover
		{
			get => (bool)GetValue(IsUnderlinedOnlyOnHoverProperty);
			set => SetValue(IsUnderlinedOnlyOnHoverProperty, value);
		}

		/// <summary>
		/// Gets or sets a image margin.
		/// </summary>
		/// <value>The image margin.</value>
		public Thickness ImageMargin
		{
			get => (Thickness)GetValue(ImageMarginProperty);
			set => SetValue(ImageMarginProperty, value);
		}

		/// <summary>
		/// Gets or sets a foreground color when the mouse hover the button.
		/// </summary>
		/// <value>The hover foreground.</value>
		public Brush HoverForeground
		{
			get => (Brush)GetValue(HoverForegroundProperty);
			set => SetValue(HoverForegroundProperty, value);
		}

		/// <summary>
		/// Gets or sets a boolean value that determines whether child UIElements have their AccessText properties recognized in order to display access keys.
		/// </summary>
		/// <value>
		///   <c>true</c> if is recognizing access key; otherwise, <c>false</c>.
		/// </value>
		public bool IsRecognizingAccessKey
		{
			get => (bool)GetValue(IsRecognizingAccessKeyProperty);
			set => SetValue(IsRecognizingAccessKeyProperty, value);
		}

		/// <summary>
		/// Supplies a dedicated automation peer so that UI Automation clients see this control as a
		/// hyperlink-style button.
		/// </summary>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			return new HyperlinkButtonAutomationPeer(this);
		}
	}
}
