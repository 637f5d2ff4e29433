/*
 * Keeps an element registered as a sticky item with its nearest AdvancedScrollViewer ancestor, and
 * scrolls that viewer to bring the element into place. Registration happens during measuring. Each
 * measure pass looks up the ancestor, and when it differs from the stored one, unregisters from
 * the old viewer and registers with the new one. ScrollToMe works only through that stored viewer,
 * so it does nothing until the element has been measured inside one.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using x.common.WPF.Animation;
using x.common.WPF.Commands;
using x.common.WPF.Tools;

namespace x.common.WPF.Controls
{
	public class StickyItemInScrollViewer : VisualChildSource
	{
		/// <summary>
		/// The docking flags are read-only outside this assembly; only the internal setters below
		/// can change them.
		/// </summary>
		private static readonly DependencyPropertyKey _isDockedAtTopPropertyKey =
			DependencyProperty.RegisterReadOnly(nameof(IsDockedAtTop), typeof(bool), typeof(StickyItemInScrollViewer), new UIPropertyMetadata(false));
		public static readonly DependencyProperty IsDockedAtTopProperty = _isDockedAtTopPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey _isDockedAtBottomPropertyKey =
			DependencyProperty.RegisterReadOnly(nameof(IsDockedAtBottom), typeof(bool), typeof(StickyItemInScrollViewer), new UIPropertyMetadata(false));
		public static readonly DependencyProperty IsDockedAtBottomProperty = _isDockedAtBottomPropertyKey.DependencyProperty;

		private AdvancedScrollViewer _containingScrollViewer;

		public StickyItemInScrollViewer()
		{
			ScrollToMeCommand = new RelayCommand(ScrollToMe, null);
		}

		public bool IsDockedAtTop
		{
			get => (bool)GetValue(IsDockedAtTopProperty);
			internal set => SetValue(_isDockedAtTopPropertyKey, value);
		}
		public bool IsDockedAtBottom
		{
			get => (bool)GetValue(IsDockedAtBottomProperty);
			internal set => SetValue(_isDockedAtBottomPropertyKey, value);
		}

		public RelayCommand ScrollToMeCommand { get; }

		/// <summary>
		/// The comparison is by reference, so repeated measures inside the same viewer cause no
		/// re-registration. A null ancestor unregisters from the previous viewer and clears the
		/// stored one.
		/// </summary>
		private void OnContainingScrollViewerChanged(AdvancedScrollViewer newScrollViewer)
		{
			if (newScrollViewer != _containingScrollViewer)
			{
				_containingScrollViewer?.RemoveStickyItem(this);
				newScrollViewer?.AddStickyItem(this);
				_containingScrollViewer = newScrollViewer;
			}
		}

		protected override Size MeasureOverride(Size constraint)
		{
			Size result;
			if (IsAtTarget && Child != null)
			{
				// We're locked into our desired size.
				result = Child.DesiredSize;
			}
			else
			{
				result = base.MeasureOverride(constraint);
			}

			var containingScrollViewerAncestor = this.GetVisualParent<AdvancedScrollViewer>(includeSelf: true);

			OnContainingScrollViewerChanged(containingScrollViewerAncestor);

			return result;
		}

		public void ScrollToMe()
		{
			ScrollToMe(true);
		}

		public void ScrollToMe(bool animateIfPossible)
		{
			if (_containingScrollViewer != null)
			{
				var point = TranslatePoint(new Point(0, 0), _containingScrollViewer);
				// The target offset is the position relative to the viewer plus the current
				// offset, minus the heights of the sticky items found before this one. For
				// example, Y 120, offset 300 and 40 of earlier sticky items give 380.
				var yOffset = point.Y + _containingScrollViewer.VerticalOffset - GetHeightOfEarlierStickyItems();

				if (animateIfPossible && AnimationManager.Instance.IsUsingAnimations)
				{
					var animation = new DoubleAnimation(_containingScrollViewer.VerticalOffset, yOffset, TimeSpan.FromMilliseconds(300))
					{
						EasingFunction = AnimationManager.SineEase
					};
					_containingScrollViewer.BeginAnimation(AdvancedScrollViewer.BindableVerticalOffsetProperty, animation, HandoffBehavior.SnapshotAndReplace);
				}
				else
				{
					// Removes any animation on the bindable offset before jumping, so an animation
					// started by an earlier call stops first.
					_containingScrollViewer.BeginAnimation(AdvancedScrollViewer.BindableVerticalOffsetProperty, null);
					_containingScrollViewer.ScrollToVerticalOffset(yOffset);
				}
			}
		}

		/// <summary>
		/// Sums the ActualHeight of each StickyItemInScrollViewer that the viewer's visual walk
		/// reaches before this instance; the flag stops adding once it is found. If this instance
		/// is never reached, all of them are counted.
		/// </summary>
		private double GetHeightOfEarlierStickyItems()
		{
			var alreadyFound = false;
			var heightSum = 0.0;
			_containingScrollViewer.ForEachVisualChild<StickyItemInScrollViewer>(child =>
			{
				if (!alreadyFound)
				{
					if (child == this)
					{
						alreadyFound = true;
					}
					else
					{
						heightSum += child.ActualHeight;
					}
				}
			});
			return heightSum;
		}
	}
}
