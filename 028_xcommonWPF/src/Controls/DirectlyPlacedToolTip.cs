using System.Windows;
using System.Windows.Controls.Primitives;

namespace x.common.WPF.Controls
{
	/// <summary>
	/// Tool tip which is always directly placed on the parent UI element.
	/// </summary>
	public class DirectlyPlacedToolTip : System.Windows.Controls.ToolTip
	{
		/// <summary>
		/// See <see cref="DirectlyPlacedToolTip"/>
		/// </summary>
		static DirectlyPlacedToolTip()
		{
			// Its own default style key makes a style keyed to this type apply instead of the
			// plain ToolTip style.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DirectlyPlacedToolTip), new FrameworkPropertyMetadata(typeof(DirectlyPlacedToolTip)));
		}
	}
}
