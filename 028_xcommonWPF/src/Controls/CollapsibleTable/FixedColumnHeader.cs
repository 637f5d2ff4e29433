/*
 * Provides the header control for a fixed column: it shows a Title string that defaults to empty,
 * takes its look from the default style keyed to its own type, and reports every change of its
 * Visibility through the VisibilityChanged event with the old and new values. The static
 * constructor adds a change callback to Visibility's metadata. The static handler casts the sender
 * to this type and forwards both values to the instance method, which passes them to
 * CallIfNotNull.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using x.common.Net.Extensions;

namespace x.common.WPF.Controls.CollapsibleTable {

	internal class FixedColumnHeader : Control {
		#region Public dependency property declarations

		/// <summary>
		/// Dependency property for <see cref="Title"/> property.
		/// </summary>
		public static readonly DependencyProperty TitleProperty;

		#endregion

		#region Static constructor

		static FixedColumnHeader() {
			TitleProperty = DependencyProperty.Register( nameof( Title ), typeof( string ), typeof( FixedColumnHeader ), new UIPropertyMetadata( string.Empty ) );
			DefaultStyleKeyProperty.OverrideMetadata( typeof( FixedColumnHeader ), new FrameworkPropertyMetadata( typeof( FixedColumnHeader ) ) );
			// Overriding the metadata for this type only adds the callback here, so other
			// controls' Visibility behaviour is untouched.
			VisibilityProperty.OverrideMetadata( typeof( FixedColumnHeader ), new PropertyMetadata( OnVisibilityChanged ) );
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when visibility of the header is changed.
		/// </summary>
		public event Action<FixedColumnHeader, Visibility, Visibility> VisibilityChanged;

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets the displayed text.
		/// </summary>
		public string Title {
			get => (string)GetValue( TitleProperty );
			set => SetValue( TitleProperty, value );
		}

		#endregion

		#region Event handling

		private static void OnVisibilityChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
			( (FixedColumnHeader)d ).OnVisibilityChanged( (Visibility)e.OldValue, (Visibility)e.NewValue );
		}

		private void OnVisibilityChanged( Visibility oldValue, Visibility newValue ) {
			VisibilityChanged.CallIfNotNull( this, oldValue, newValue );
		}

		#endregion
	}
}
