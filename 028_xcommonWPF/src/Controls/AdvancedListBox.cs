/*
 * Extends the list box so every generated item container is an AdvancedListBoxItem, and exposes
 * selection, hover, padding and divider-line styling as dependency properties. After the template
 * is applied, it keeps the ScrollViewer that VisualTreeTools returns. It keeps VerticalOffset and
 * that viewer in step in both directions, using a shared flag so that each side's write does not
 * echo back to the other. It also re-raises the viewer's own scroll changes as ScrollChanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using x.common.WPF.Tools;

namespace x.common.WPF.Controls
{
	/// <summary>派生列表控件。 </summary>
	/// <remarks>
	/// 使用自定义的项目容器；提供选中、悬停、补白与分隔线等式样属性；
	///	转发内部滚动查看器的ScrollChanged事件，并提供可绑定的垂直偏移。
	/// </remarks>
	public class AdvancedListBox : ListBox
	{
		/// <summary>选中边界粗细依赖属性。 </summary>
		public static readonly DependencyProperty SelectionBorderThicknessProperty= DependencyProperty.Register("SelectionBorderThickness", typeof(Thickness), typeof(AdvancedListBox), new UIPropertyMetadata(new Thickness(0)));
		/// <summary>选中背景画刷依赖属性。 </summary>
		public static readonly DependencyProperty SelectionBrushProperty = DependencyProperty.Register("SelectionBrush", typeof(Brush), typeof(AdvancedListBox), new UIPropertyMetadata(Brushes.Transparent));
		/// <summary>选中边界画刷依赖属性。 </summary>
		public static readonly DependencyProperty SelectionBorderBrushProperty = DependencyProperty.Register("SelectionBorderBrush", typeof(Brush), typeof(AdvancedListBox), new UIPropertyMetadata(Brushes.Transparent));
		/// <summary>鼠标悬停画刷依赖属性。 </summary>
		public static readonly DependencyProperty HoverBrushProperty = DependencyProperty.Register("HoverBrush", typeof(Brush), typeof(AdvancedListBox), new UIPropertyMetadata(Brushes.Transparent));
		/// <summary>项目内补白依赖属性。 </summary>
		public static readonly DependencyProperty ItemPaddingProperty = DependencyProperty.Register("ItemPadding", typeof(Thickness), typeof(AdvancedListBox), new UIPropertyMetadata(new Thickness(0)));
		/// <summary>是否有线依赖属性。 </summary>
		public static readonly DependencyProperty HasLinesProperty = DependencyProperty.Register("HasLines", typeof(bool), typeof(AdvancedListBox), new UIPropertyMetadata(false));
		/// <summary>线的画刷依赖属性。 </summary>
		public static readonly DependencyProperty LineBrushProperty = DependencyProperty.Register("LineBrush", typeof(Brush), typeof(AdvancedListBox), new UIPropertyMetadata(Brushes.Transparent));
		/// <summary>滚动条的垂直偏移依赖属性。 </summary>
		public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(AdvancedListBox), new UIPropertyMetadata(0d, VerticalOffsetChanged));
		/// <summary>选中边界粗细属性。 </summary>
		public Thickness SelectionBorderThickness
		{
			get { return (Thickness)GetValue(SelectionBorderThicknessProperty); }
			set { SetValue(SelectionBorderThicknessProperty, value); }
		}
		/// <summary>选中背景画刷属性。 </summary>
		public Brush SelectionBrush
		{
			get { return (Brush)GetValue(SelectionBrushProperty); }
			set { SetValue(SelectionBrushProperty, value); }
		}
		/// <summary>选中边框画刷属性。 </summary>
		public Brush SelectionBorderBrush
		{
			get { return (Brush)GetValue(SelectionBorderBrushProperty); }
			set { SetValue(SelectionBorderBrushProperty, value); }
		}
		/// <summary>鼠标悬停画刷属性。 </summary>
		public Brush HoverBrush
		{
			get { return (Brush)GetValue(HoverBrushProperty); }
			set { SetValue(HoverBrushProperty, value); }
		}
		/// <summary>项目内补白属性。 </summary>
		public Thickness ItemPadding
		{
			get { return (Thickness)GetValue(ItemPaddingProperty); }
			set { SetValue(ItemPaddingProperty, value); }
		}
		/// <summary>是否有线属性。 </summary>
		public bool HasLines
		{
			get { return (bool)GetValue(HasLinesProperty); }
			set { SetValue(HasLinesProperty, value); }
		}
		/// <summary>线的画刷属性。 </summary>
		public Brush LineBrush
		{
			get { return (Brush)GetValue(LineBrushProperty); }
			set { SetValue(LineBrushProperty, value); }
		}
		/// <summary>是否忽略垂直偏移的改变。 </summary>
		private bool _ignoreVerticalOffsetChange;
		/// <summary>滚动条查看器。 </summary>
		private ScrollViewer? _scrollViewer;
		/// <summary>静态构造函数。 </summary>
		static AdvancedListBox()
		{
			// Makes the default style keyed on AdvancedListBox apply to this control, not the
			// inherited ListBox style.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AdvancedListBox), new FrameworkPropertyMetadata(typeof(AdvancedListBox)));
		}
		/// <summary>是否为其自身的项目容器。 </summary>
		/// <param name="item">项目。</param>
		/// <returns>是否为其自身的项目容器。</returns>
		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			// An item that is already an AdvancedListBoxItem is shown as it is; any other item
			// gets a new container from GetContainerForItemOverride.
			return item is AdvancedListBoxItem;
		}
		/// <summary>获取项目的容器。 </summary>
		protected override DependencyObject GetContainerForItemOverride() => new AdvancedListBoxItem();
		/// <summary>当滚动条改变时。 </summary>
		/// <param name="scrollChangedEventArgs">滚动条改变事件参数。</param>
		protected virtual void OnScrollChanged(ScrollChangedEventArgs scrollChangedEventArgs)
		{
			// The flag is set while VerticalOffsetChanged is scrolling the viewer, and this check
			// skips the write-back during that time. For example, when a user scroll moves the
			// viewer to 40, the property becomes 40 while the flag is set, so
			// VerticalOffsetChanged does not call ScrollToVerticalOffset again.
			if (!_ignoreVerticalOffsetChange)
			{
				_ignoreVerticalOffsetChange = true;
				// SetCurrentValue changes the value without removing a binding on VerticalOffset.
				// The null-forgiving operator relies on this method being called only from the
				// handler that is attached once _scrollViewer is set.
				SetCurrentValue(VerticalOffsetProperty, _scrollViewer!.VerticalOffset);
				_ignoreVerticalOffsetChange = false;
			}
			// Subscribers are notified even when the offset write was skipped.
			ScrollChanged?.Invoke(this, scrollChangedEventArgs);
		}
		/// <summary>
		/// Raised only for scroll changes whose original source is the template's own ScrollViewer.
		/// </summary>
		public event ScrollChangedEventHandler? ScrollChanged;
		private static void VerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var advancedListBox = (AdvancedListBox)d;
			// Skipped while OnScrollChanged is pushing the viewer's offset into the property,
			// which stops the loop from scrolling the viewer back to a value it already has.
			if (!advancedListBox._ignoreVerticalOffsetChange)
			{
				advancedListBox._ignoreVerticalOffsetChange = true;
				// Until a template with a ScrollViewer has been applied, _scrollViewer is null, so
				// a new value is only stored and nothing is scrolled.
				advancedListBox._scrollViewer?.ScrollToVerticalOffset(advancedListBox.VerticalOffset);
				advancedListBox._ignoreVerticalOffsetChange = false;
			}
		}
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// Whatever VisualTreeTools returns here becomes the viewer that both sync directions
			// use.
			_scrollViewer = VisualTreeTools.GetVisualChild<ScrollViewer>(this);
			if (_scrollViewer is not null)
				_scrollViewer.ScrollChanged += (ScrollChangedEventHandler)((object o, ScrollChangedEventArgs e) =>
				{
					//确保只处理滚动查看器的滚动条改变事件。 
					var sameObject = e.OriginalSource == _scrollViewer;
					// ScrollChanged is a routed event, so scroll viewers nested inside items
					// bubble their changes up to here. Comparing OriginalSource filters those out.
					if (sameObject)
						OnScrollChanged(e);
				});
		}
		/// <summary>垂直偏移。 </summary>
		/// <remarks>对应依赖属性。 </remarks>
		public double VerticalOffset
		{
			get => (double)GetValue(VerticalOffsetProperty);
			// A new value runs VerticalOffsetChanged, which scrolls the viewer to that offset.
			set => SetValue(VerticalOffsetProperty, value);
		}
	}
}
