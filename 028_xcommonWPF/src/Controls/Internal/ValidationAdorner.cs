/*
 * Draws a red one-pixel border around a control that has validation errors and hosts a
 * ValidationErrorFlyout as its only visual child. Create wires the control's events and binds
 * SourceElementValidationErrors to the control's Validation.Errors. Each change to that collection
 * instance, or to its contents through a weak listener, runs UpdateValidationState.
 * UpdateValidationState prefers non-empty custom errors over WPF validation errors and pushes the
 * strings to the control's callback. It then reads the control's ValidationErrors and
 * ValidateWithBubble to decide whether to draw the border and open the bubble. The adorner adds
 * itself to the adorner layer when the control loads and removes itself when it unloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using x.common.WPF.Controls.Flyouts;
using x.common.WPF.Controls.Validation;
using x.common.WPF.Interfaces;
using x.common.WPF.Tools;

namespace x.common.WPF.Controls.Internal
{
    internal class ValidationAdorner : Adorner, IWeakEventListener
    {
        private ValidationErrorFlyout _flyout;
        private Pen _redPen;

        public string[] ValidationErrors
        {
            get { return (string[])GetValue(ValidationErrorsProperty); }
            set { SetValue(ValidationErrorsProperty, value); }
        }
        public ReadOnlyObservableCollection<ValidationError> SourceElementValidationErrors
        {
            get { return (ReadOnlyObservableCollection<ValidationError>)GetValue(SourceElementValidationErrorsProperty); }
            set { SetValue(SourceElementValidationErrorsProperty, value); }
        }

        private bool _showBubble;
        private bool _hasError;

        private bool _adornerAdded;
        /// <summary>
        /// A deferred Where query over the array passed to SetCustomValidationErrors, so each Any
        /// or ToArray call filters it again.
        /// </summary>
        private IEnumerable<string> _customValidationErrors;
        /// <summary>
        /// Holds the collection currently listened to, so the weak listener can be detached when
        /// Validation.Errors returns a different instance.
        /// </summary>
        private INotifyCollectionChanged _previousValidationErrors;

        private IAdvancedValidationControl _validationControl;

        /// <summary>
        /// The control's callback, which receives the chosen error strings on every state update.
        /// </summary>
        private Action<string[]> _setValidationErrors;

        public static readonly DependencyProperty ValidationErrorsProperty = DependencyProperty.Register(nameof(ValidationErrors), typeof(string[]), typeof(ValidationAdorner),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty SourceElementValidationErrorsProperty = DependencyProperty.Register(nameof(SourceElementValidationErrors), typeof(ReadOnlyObservableCollection<ValidationError>), typeof(ValidationAdorner),
            new UIPropertyMetadata(null, SourceElementValidationErrorsChanged));
        bool _isFlyoutSuppressed;

        /// <summary>
        /// The control and the callback are stored before SetBinding, because a resolved binding
        /// can raise SourceElementValidationErrorsChanged, and UpdateValidationState uses both. The
        /// explicit ErrorsPropertyChanged call then sets the initial state even if the binding
        /// raised no change.
        /// </summary>
        internal static ValidationAdorner Create<T>(T control, Action<string[]> setValidationErrors) where T : Control, IAdvancedValidationControl
        {
            var adorner = new ValidationAdorner(control);
            adorner._validationControl = control;
            adorner._setValidationErrors = setValidationErrors;
            control.Loaded += adorner.OnControlLoaded;

            control.IsKeyboardFocusWithinChanged += (o, e) => adorner.UpdateFlyout();
            // Visibility affects only the border drawn in OnRender, so a redraw is enough.
            control.IsVisibleChanged += (o, e) => adorner.InvalidateVisual();
            adorner.SetBinding(SourceElementValidationErrorsProperty, new Binding("(Validation.Errors)") { Source = control });
            adorner.ErrorsPropertyChanged();

            return adorner;
        }

        private void AddAdornerToLayer()
        {
            // The _adornerAdded and Parent checks stop the adorner from being added twice when
            // Loaded fires again.
            if (!_adornerAdded && Parent == null)
            {
                // The layer can be null when the control has no adorner decorator above it. The
                // adorner then stays unattached until a later Loaded finds one.
                var adornerLayer = AdornerLayer.GetAdornerLayer((Visual)_validationControl);
                if (adornerLayer != null)
                {
                    adornerLayer.Add(this);
                    _adornerAdded = true;
                }
            }
        }

        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            AddAdornerToLayer();
        }

        private ValidationAdorner(UIElement adornedElement) : base(adornedElement)
        {
            _flyout = new ValidationErrorFlyout();
            AddVisualChild(_flyout);

            _redPen = new Pen(Brushes.Red, 1);
            _redPen.Freeze();

            // Clearing the flag on Unloaded lets the next Loaded add the adorner again.
            Unloaded += (o, e) =>
            {
                _adornerAdded = false;
                (Parent as AdornerLayer)?.Remove(this);
            };
        }

        private static void SourceElementValidationErrorsChanged(object o, DependencyPropertyChangedEventArgs args)
        {
            ((ValidationAdorner)o).ErrorsPropertyChanged();
        }

        private void ErrorsPropertyChanged()
        {
            var newValidationErrors = System.Windows.Controls.Validation.GetErrors(AdornedElement);

            // Compares references, so the listener is swapped only when a new collection instance
            // appears.
            if (_previousValidationErrors != newValidationErrors)
            {
                if (_previousValidationErrors != null)
                {
                    // CollectionChangedEventManager delivers changes through ReceiveWeakEvent
                    // without the collection keeping a strong handler reference to this adorner.
                    CollectionChangedEventManager.RemoveListener(_previousValidationErrors, this);
                }

                _previousValidationErrors = newValidationErrors;

                if (_previousValidationErrors != null)
                {
                    CollectionChangedEventManager.AddListener(_previousValidationErrors, this);
                }
            }

            // Runs even when the instance is unchanged, so a property change always refreshes the
            // state.
            UpdateValidationState();
        }

        private void ErrorsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateValidationState();
        }

        internal void SetCustomValidationErrors(params string[] customValidationErrors)
        {
            _customValidationErrors = customValidationErrors.Where(s => !string.IsNullOrEmpty(s));
            UpdateValidationState();
        }

        internal void ValidateWithBubbleChanged()
        {
            UpdateValidationState();
        }

        private void UpdateValidationState()
        {
            // Custom errors win only if at least one is non-empty. For example, {"", "Required"}
            // sends ["Required"], while {""} falls back to the WPF errors.
            if (_customValidationErrors != null && _customValidationErrors.Any())
            {
                _setValidationErrors(_customValidationErrors.ToArray());
            }
            else
            {
                var validationErrors = System.Windows.Controls.Validation.GetErrors(AdornedElement);
                _setValidationErrors(validationErrors.Select(e => e.ErrorContent.ToString()).ToArray());
            }

            // The displayed state comes from the control's own properties, read after the callback
            // has run.
            SetErrors(_validationControl.ValidationErrors, _validationControl.ValidateWithBubble);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (_hasError && AdornedElement.IsVisible)
            {
                var size = new Rect(AdornedElement.RenderSize);
                // The rectangle grows by half a pixel on each side, so the 1-wide pen falls just
                // outside the element. A 100x20 control gives the rectangle (-0.5, -0.5, 101, 21).
                drawingContext.DrawRectangle(null, _redPen, new Rect(-0.5, -0.5, size.Width + 1, size.Height + 1));
            }
        }

        protected override int VisualChildrenCount => 1;
        protected override Visual GetVisualChild(int index)
        {
            if (index != 0)
                throw new ArgumentOutOfRangeException();

            return _flyout;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // The flyout gets the adorned height minus 10, clamped at zero. Together with the Y
            // offset of 5 in ArrangeOverride, this leaves 5 units above and below. For example, a
            // height of 30 gives a 20-high flyout at Y 5.
            _flyout.Measure(new Size(AdornedElement.RenderSize.Width, Math.Max(0, AdornedElement.RenderSize.Height - 10)));
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _flyout.Arrange(new Rect(new Point(0, 5), new Size(finalSize.Width, Math.Max(0, finalSize.Height - 10))));
            return finalSize;
        }

        private void SetErrors(string[] errors, bool showBubble)
        {
            _showBubble = showBubble;

            var oldHasError = _hasError;
            // Error presence is the array length alone. Any non-empty array counts, whatever its
            // strings contain.
            _hasError = errors.Length > 0;

            ValidationErrors = errors;

            UpdateFlyout();

            // The border is redrawn only when error presence flips, not on every change of
            // message.
            if (oldHasError != _hasError)
            {
                InvalidateVisual();
            }
        }

        private void UpdateFlyout()
        {
            _flyout.ValidationErrors = ValidationErrors;
            UpdateFlyoutOpenState();
        }

        private void UpdateFlyoutOpenState()
        {
            // The bubble opens only when all four conditions hold: an error exists, bubbles are
            // enabled, keyboard focus is inside the control, and the flyout is not suppressed.
            var isOpen = _hasError && _showBubble && AdornedElement.IsKeyboardFocusWithin && !IsFlyoutSuppressed;

            // Marks a closed-to-open transition where the flyout had no height yet. If it has a
            // height right after opening, its popup is repositioned once.
            var updatePopupPosition = (_flyout.IsOpen == false && isOpen) && _flyout.ActualHeight == 0D;

            _flyout.IsOpen = isOpen;
            if (updatePopupPosition && _flyout.ActualHeight > 0D && _flyout.Content is Popup popup)
            {
                PopupHelper.UpdatePopupPosition(popup);
            }
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            var handled = false;
            // Events from other managers are reported as not handled.
            if (managerType == typeof(CollectionChangedEventManager))
            {
                var collectionChangedEventArgs = (NotifyCollectionChangedEventArgs)e;
                ErrorsCollectionChanged(sender, collectionChangedEventArgs);

                handled = true;
            }

            return handled;
        }

        public bool IsFlyoutSuppressed
        {
            get { return _isFlyoutSuppressed; }
            set
            {
                // Open state is re-evaluated only when the flag actually changes.
                if (value != _isFlyoutSuppressed)
                {
                    _isFlyoutSuppressed = value;
                    UpdateFlyoutOpenState();
                }
            }
        }
    }
}
