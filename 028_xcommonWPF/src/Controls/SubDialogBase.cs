/*
 * Hosts a modal window behind a collapsed control. Setting IsOpen to true, directly or through
 * OpenCommand, asks a subclass for a window through GetWindow, gives it a data context, and shows
 * it as a dialog owned by the enclosing window. If GetWindow returns null, the subclass's
 * ShowWindow hook runs instead. The window's Closed event clears the cached window and resets
 * IsOpen, and setting IsOpen to false closes an open window.
 */
using System.Windows;
using System.Windows.Controls;
using x.common.WPF.Commands;
using x.common.WPF.Tools;

namespace x.common.WPF.Controls {
	public abstract class SubDialogBase : Control {

		private Window _window;

		public SubDialogBase() : base() {
			// The control only carries the dialog state, so it takes no layout space.
			Visibility = Visibility.Collapsed;

			OpenCommand = new RelayCommand(
				() => {
					IsOpen = true;
				}
			);
		}

		#region Dependency Properies

		public static readonly DependencyProperty DataContextMethodProperty =
			DependencyProperty.Register("DataContextMethod", typeof(string), typeof(SubDialogBase),
				new UIPropertyMetadata(null));

		/// <summary>
		/// DataContextを独自のメソッドで生成するため、メソッド名を登録する。
		/// </summary>
		public string DataContextMethod {
			get { return (string)GetValue(DataContextMethodProperty); }
			set { SetValue(DataContextMethodProperty, value); }
		}

		/// <summary>
		/// 親ウィンドウで操作できないようにするかどうか(Trueの場合はOwnerウィンドウのみを操作を許可する。)
		/// </summary>
		public static readonly DependencyProperty IsOnlyModalToOwnerProperty =
			DependencyProperty.Register("IsOnlyModalToOwner", typeof(bool), typeof(SubDialogBase), new UIPropertyMetadata(false));
		public bool IsOnlyModalToOwner {
			get { return (bool)GetValue(IsOnlyModalToOwnerProperty); }
			set { SetValue(IsOnlyModalToOwnerProperty, value); }
		}

		/// <summary>
		/// Returning null by default makes OpenWindow fall back to ShowWindow.
		/// </summary>
		protected virtual Window GetWindow() {
			return null;
		}

		protected virtual void ShowWindow(Window owner) { }

		public static readonly DependencyProperty IsOpenProperty =
			DependencyProperty.Register("IsOpen", typeof(bool), typeof(SubDialogBase),
				new UIPropertyMetadata(false,
					new PropertyChangedCallback(
						(o, e) => {
							// The callback runs only when the value changes, so setting true twice
							// does not reopen.
							if ((bool)e.NewValue) {
								((SubDialogBase)o).OpenWindow();
							} else {
								((SubDialogBase)o).CloseWindow();
							}
						}
					)
				)
			);
		public bool IsOpen {
			get { return (bool)GetValue(IsOpenProperty); }
			set { SetValue(IsOpenProperty, value); }
		}

		private void OpenWindow() {
			// A window this control already holds is not shown again.
			if (_window == null) {
				Window owner = WindowTools.FindParentWindow(this);
				CreateWindow();
				if (_window == null) {
					ShowWindow(owner);
				} else {
					if (DataContextMethod == null) {
						_window.DataContext = DataContext;
					} else {
						// Reflection finds a public method with this name on the current
						// DataContext and calls it with no arguments, and its result becomes the
						// window's DataContext.
						_window.DataContext = DataContext.GetType().GetMethod(DataContextMethod).Invoke(DataContext, new object[] { });
					}

					// Clearing _window before resetting IsOpen means the resulting CloseWindow
					// call finds no window and does not close it twice.
					_window.Closed += (o, e) => {
						_window = null;
						IsOpen = false;
					};
					// 個別ウィンドウは、Modal指定のある場合はこが特定処理
					if (
						_window is Dialogs.ModalWindow
					) {
						if (IsOnlyModalToOwner) {
							((Dialogs.ModalWindow)_window).ShowModalToOwner(owner);
						} else {
							_window.Owner = owner;
							((Dialogs.ModalWindow)_window).ShowDialog();
						}
					} else {
						_window.Owner = owner;
						_window.ShowDialog();
					}
				}
			}
		}
		private void CreateWindow() {
			_window = GetWindow();
		}
		private void CloseWindow() {
			if (_window != null) {
				// Close raises Closed, whose handler clears _window, and IsOpen is already false,
				// so no further callback runs.
				_window.Close();
			}
		}
        #endregion

        #region OpenCommand

        public static readonly DependencyProperty OpenCommandProperty =
			DependencyProperty.Register("OpenCommand", typeof(RelayCommand), typeof(SubDialogBase),
				new UIPropertyMetadata(null));
		public RelayCommand OpenCommand {
			get { return (RelayCommand)GetValue(OpenCommandProperty); }
			private set { SetValue(OpenCommandProperty, value); }
		}

        #endregion
    }
}
