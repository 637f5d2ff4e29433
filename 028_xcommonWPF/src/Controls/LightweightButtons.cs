/*
 * Two buttons derived from LightweightImageButton: one sets its image in its constructor from a
 * shared image cache, the other only makes its default style key its own type.
 */
using System;
using System.Windows;
using x.common.WPF.Tools;

namespace x.common.WPF.Controls
{
	/// <summary>
	/// See <see cref="LightweightImageButton"/>
	/// </summary>
	public class ClearFieldButton : LightweightImageButton
	{
		public ClearFieldButton()
		{
			try
			{
				// Any exception from loading is only written to the trace, so the button is still
				// created, just without an image.
				ImageSource = ImageSourceCache.Instance.GetImage("/x.common.wpf;component/Images/resetField16.png");
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Fehler beim Laden des Bildes für den ClearFieldButton: " + e);
			}
		}
	}

	/// <summary>
	/// See <see cref="LightweightImageButton"/>
	/// </summary>
	public class CloseButton : LightweightImageButton
	{
		/// <summary>
		/// See <see cref="CloseButton"/>
		/// </summary>
		static CloseButton()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(CloseButton), new FrameworkPropertyMetadata(typeof(CloseButton)));
		}
	}
}
