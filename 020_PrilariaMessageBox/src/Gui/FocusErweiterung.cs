using System.Windows;
using System.Windows.Input;

namespace Prilaria.MessageBox.Gui
{
	/// <summary>
	/// Attached property that moves keyboard focus to the element when it is set to true. Setting
	/// it to false does nothing.
	/// </summary>
	public static class FocusErweiterung
	{
		/// <summary>
		/// The callback runs only when the value changes, so setting true again while it is already
		/// true does not refocus.
		/// </summary>
		public static readonly DependencyProperty IsFocusedProperty = DependencyProperty.RegisterAttached(
				"IsFocused", typeof(bool), typeof(FocusErweiterung), new FrameworkPropertyMetadata(OnIsFocusedPropertyChanged));

		public static bool GetIsFocused(DependencyObject dependencyObject)
		{
			return (bool)dependencyObject.GetValue(IsFocusedProperty);
		}

		public static void SetIsFocused(DependencyObject dependencyObject, bool focused)
		{
			dependencyObject.SetValue(IsFocusedProperty, focused);
		}

		private static void OnIsFocusedPropertyChanged(DependencyObject dependencyObject,
				DependencyPropertyChangedEventArgs e)
		{
			// Only UIElements may carry this property; other objects throw InvalidCastException.
			var uiElement = (UIElement)dependencyObject;
			if ((bool)e.NewValue)
			{
				uiElement.Focus(); //Zuerst Focus setzen für Button auf den gelickt wird
				Keyboard.Focus(uiElement); //nötig, da sich das Fenster mit Alt-Tab wiederherstellen ansonsten ohne Focus ist
			}
		}
	}
}
