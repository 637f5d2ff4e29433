/*
 * A WPF control for editing a dosage in one of two modes: as four parts (morning, noon, evening,
 * night) in separate ConnectedTextBox template parts, or as a single free-text AdvancedTextBox.
 * String dependency properties hold the values, and hand-written "pseudo bindings" copy them to
 * and from the template boxes in both directions, guarded by one TemporaryFlag so that a write
 * from one side is not echoed back. While typing, dash-separated free text is split into the
 * parts, and a part that stops being potentially valid joins all parts back into free text,
 * carrying the caret across either way. When focus leaves the control, values are trimmed and the
 * mode may be switched again. The template must be applied before any box is touched; until then,
 * most methods only change the properties.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using x.common.Net.DataHelpers;
using x.common.Net.Tools;
using x.common.WPF.Controls.Automation;
using x.common.WPF.Controls.Flyouts;
using x.common.WPF.Dialogs.Internal;

namespace x.common.WPF.Controls
{
    /// <summary>
    /// Its default style is looked up by this type (see the static constructor), so that style's
    /// template supplies the PART_ elements that OnApplyTemplate searches for.
    /// </summary>
    public class DosageTextBox : Control
    {
        /// <summary>
        /// Two-way by default. The change callback copies the new value into _morningBox unless the
        /// guard flag is set or the box has not been found yet.
        /// </summary>
        public static readonly DependencyProperty MorningProperty =
            DependencyProperty.Register("Morning", typeof(string), typeof(DosageTextBox),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (o, e) => DependencyPropertyChanged(o, ((DosageTextBox)o)._morningBox, MorningProperty)));

        public static readonly DependencyProperty NoonProperty =
            DependencyProperty.Register("Noon", typeof(string), typeof(DosageTextBox),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (o, e) => DependencyPropertyChanged(o, ((DosageTextBox)o)._noonBox, NoonProperty)));

        public static readonly DependencyProperty EveningProperty =
            DependencyProperty.Register("Evening", typeof(string), typeof(DosageTextBox),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (o, e) => DependencyPropertyChanged(o, ((DosageTextBox)o)._eveningBox, EveningProperty)));

        public static readonly DependencyProperty NightProperty =
            DependencyProperty.Register("Night", typeof(string), typeof(DosageTextBox),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (o, e) => DependencyPropertyChanged(o, ((DosageTextBox)o)._nightBox, NightProperty)));

        /// <summary>
        /// Holds the free text. It is mirrored into _textBox, not into one of the ConnectedTextBox
        /// parts.
        /// </summary>
        public static readonly DependencyProperty UnstructuredProperty =
            DependencyProperty.Register("Unstructured", typeof(string), typeof(DosageTextBox),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (o, e) => DependencyPropertyChanged(o, ((DosageTextBox)o)._textBox, UnstructuredProperty)));

        /// <summary>
        /// Read-only to outside code; only this class writes it, through the private setter. The
        /// default false means the control starts in free-text mode.
        /// </summary>
        private static readonly DependencyPropertyKey _isStructuredPropertyKey =
            DependencyProperty.RegisterReadOnly("IsStructured", typeof(bool), typeof(DosageTextBox),
                new PropertyMetadata(false));
        public static readonly DependencyProperty IsStructuredProperty = _isStructuredPropertyKey.DependencyProperty;

        /// <summary>
        /// Recomputed only by UpdateCouldBeStructured. Until that first runs, the default true
        /// holds.
        /// </summary>
        private static readonly DependencyPropertyKey _couldBeStructuredPropertyKey =
            DependencyProperty.RegisterReadOnly("CouldBeStructured", typeof(bool), typeof(DosageTextBox),
                new PropertyMetadata(true));
        public static readonly DependencyProperty CouldBeStructuredProperty = _couldBeStructuredPropertyKey.DependencyProperty;

        /// <summary>
        /// Used by Trim as a cap on every value it trims, including the four structured parts, not
        /// only the free text. The default is 20 characters.
        /// </summary>
        public static readonly DependencyProperty MaxLengthUnstructuredProperty =
            DependencyProperty.Register("MaxLengthUnstructured", typeof(int), typeof(DosageTextBox),
                new PropertyMetadata(20));

        public static readonly DependencyProperty HeaderBackgroundProperty =
            DependencyProperty.Register("HeaderBackground", typeof(Brush), typeof(DosageTextBox),
                new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// While set (inside a using scope), TextChanged handlers and property callbacks return
        /// early. This stops the two-way copying between boxes and properties from looping, and it
        /// keeps programmatic box rewrites from counting as typing.
        /// </summary>
        private readonly TemporaryFlag _ignoreTextUpdate = new TemporaryFlag(nameof(_ignoreTextUpdate));

        public string Morning
        {
            get { return (string)GetValue(MorningProperty); }
            set { SetValue(MorningProperty, value); }
        }
        public string Noon
        {
            get { return (string)GetValue(NoonProperty); }
            set { SetValue(NoonProperty, value); }
        }
        public string Evening
        {
            get { return (string)GetValue(EveningProperty); }
            set { SetValue(EveningProperty, value); }
        }
        public string Night
        {
            get { return (string)GetValue(NightProperty); }
            set { SetValue(NightProperty, value); }
        }
        public string Unstructured
        {
            get { return (string)GetValue(UnstructuredProperty); }
            set { SetValue(UnstructuredProperty, value); }
        }

        public bool IsStructured
        {
            get { return (bool)GetValue(IsStructuredProperty); }
            private set { SetValue(_isStructuredPropertyKey, value); }
        }
        public bool CouldBeStructured
        {
            get { return (bool)GetValue(CouldBeStructuredProperty); }
            private set { SetValue(_couldBeStructuredPropertyKey, value); }
        }

        public int MaxLengthUnstructured
        {
            get { return (int)GetValue(MaxLengthUnstructuredProperty); }
            set { SetValue(MaxLengthUnstructuredProperty, value); }
        }

        public Brush HeaderBackground
        {
            get { return (Brush)GetValue(HeaderBackgroundProperty); }
            set { SetValue(HeaderBackgroundProperty, value); }
        }

        /// <summary>
        /// Raised after every content change, including programmatic ones and changes arriving
        /// through bindings.
        /// </summary>
        public event Action<DosageTextBox> ContentChanged;
        /// <summary>
        /// Raised in addition to ContentChanged after typing in a box, after a focus-driven switch
        /// to structured mode, and after a mode switch on losing focus. Set methods called from
        /// code do not raise it.
        /// </summary>
        public event Action<DosageTextBox> ContentManuallyChanged;

        public static readonly DependencyProperty ValueSelectionFlyoutProperty =
            DependencyProperty.Register("ValueSelectionFlyout", typeof(NonFocusedFlyoutBase), typeof(DosageTextBox),
                new PropertyMetadata((PropertyChangedCallback)null));

        public NonFocusedFlyoutBase ValueSelectionFlyout
        {
            get { return (NonFocusedFlyoutBase)GetValue(ValueSelectionFlyoutProperty); }
            set { SetValue(ValueSelectionFlyoutProperty, value); }
        }

        /// <summary>
        /// Template parts. They stay null until OnApplyTemplate runs, and stay null afterwards if
        /// the template lacks them.
        /// </summary>
        private ConnectedTextBox _morningBox;
        private ConnectedTextBox _noonBox;
        private ConnectedTextBox _eveningBox;
        private ConnectedTextBox _nightBox;

        private AdvancedTextBox _textBox;

        /// <summary>
        /// True only when all five boxes were found. Code that dereferences the boxes without null
        /// checks is gated on this.
        /// </summary>
        private bool _hasAllTextBoxes;

        static DosageTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DosageTextBox), new FrameworkPropertyMetadata(typeof(DosageTextBox)));
        }

        /// <summary>
        /// If any of the five parts is missing, none of the wiring below happens and the control
        /// only keeps its properties. The morning box gets no focus handler, so only entering noon,
        /// evening or night switches free text into structured mode.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _morningBox = GetTemplateChild("PART_Morning") as ConnectedTextBox;
            _noonBox = GetTemplateChild("PART_Noon") as ConnectedTextBox;
            _eveningBox = GetTemplateChild("PART_Evening") as ConnectedTextBox;
            _nightBox = GetTemplateChild("PART_Night") as ConnectedTextBox;
            _textBox = GetTemplateChild("PART_TextBox") as AdvancedTextBox;
            _hasAllTextBoxes = _morningBox != null && _noonBox != null && _eveningBox != null && _nightBox != null && _textBox != null;

            if (_hasAllTextBoxes)
            {
                _morningBox.IsDeletingCharsOverBoundaries = false;
                _noonBox.IsDeletingCharsOverBoundaries = false;
                _eveningBox.IsDeletingCharsOverBoundaries = false;
                _nightBox.IsDeletingCharsOverBoundaries = false;

                RegisterFocusEvent(_noonBox);
                RegisterFocusEvent(_eveningBox);
                RegisterFocusEvent(_nightBox);

                // Each registration also copies the current property value into its box once.
                RegisterPseudoBinding(_morningBox, MorningProperty);
                RegisterPseudoBinding(_noonBox, NoonProperty);
                RegisterPseudoBinding(_eveningBox, EveningProperty);
                RegisterPseudoBinding(_nightBox, NightProperty);
                RegisterPseudoBinding(_textBox, UnstructuredProperty);

                AddLabelClickEvent("PART_HeaderMorning", _morningBox);
                AddLabelClickEvent("PART_HeaderNoon", _noonBox);
                AddLabelClickEvent("PART_HeaderEvening", _eveningBox);
                AddLabelClickEvent("PART_HeaderNight", _nightBox);

                // Copies all values again, then raises ContentChanged and derives both mode flags
                // from the properties, because the callbacks may have skipped while the boxes were
                // still null.
                InitializePseudoBindings();
            }
        }

        /// <summary>
        /// The box writes happen under the flag so that the TextChanged handlers do not push the
        /// same values back into the properties.
        /// </summary>
        private void InitializePseudoBindings()
        {
            using (_ignoreTextUpdate.Set())
            {
                _morningBox.Text = Morning;
                _noonBox.Text = Noon;
                _eveningBox.Text = Evening;
                _nightBox.Text = Night;
                _textBox.Text = Unstructured;
            }

            ContentChanged?.Invoke(this);

            UpdateIsStructured();
            UpdateCouldBeStructured();
        }

        /// <summary>
        /// Clicking a header label focuses its part. When that part is not visible, the click
        /// focuses the free-text box instead. Marking the event handled stops the click from going
        /// further.
        /// </summary>
        private void AddLabelClickEvent(string templateChildName, ConnectedTextBox box)
        {
            if (GetTemplateChild(templateChildName) is TextBlock label)
            {
                label.MouseLeftButtonDown +=
                    (o, e) =>
                    {
                        if (box.IsVisible)
                        {
                            box.Focus();
                        }
                        else
                        {
                            _textBox.Focus();
                        }
                        e.Handled = true;
                    };
            }
        }

        /// <summary>
        /// Box-to-property half of the mirroring. Typing writes the box text into the property with
        /// SetCurrentValue, which keeps any binding on the property in place. The flag stops the
        /// property callback from writing the text back into the box. The mode checks run inside
        /// the flag scope, so their own box rewrites are ignored by these handlers. The events are
        /// raised only after the flag is released.
        /// </summary>
        private void RegisterPseudoBinding(AdvancedTextBox box, DependencyProperty property)
        {
            box.TextChanged +=
                (o, e) =>
                {
                    if (!_ignoreTextUpdate)
                    {
                        using (_ignoreTextUpdate.Set())
                        {
                            SetCurrentValue(property, box.Text);

                            if (box == _textBox)
                            {
                                UnstructuredTextManuallyChanged();
                            }
                            else
                            {
                                StructuredTextManuallyChanged();
                            }
                            UpdateCouldBeStructured();
                        }
                        ContentChanged?.Invoke(this);
                        ContentManuallyChanged?.Invoke(this);
                    }
                };

            using (_ignoreTextUpdate.Set())
            {
                box.Text = (string)GetValue(property);
            }
        }

        /// <summary>
        /// IsKeyboardFocusWithinChanged fires both on gaining and on losing focus.
        /// OnStructuredBoxFocusChanged filters for gaining it.
        /// </summary>
        private void RegisterFocusEvent(ConnectedTextBox box)
        {
            if (box != null)
            {
                box.IsKeyboardFocusWithinChanged += (o, e) => OnStructuredBoxFocusChanged(box);
            }
        }

        /// <summary>
        /// Called while the flag is held. In structured mode, if any part is no longer potentially
        /// valid, the parts are joined with dashes into free text. The caret moves to the matching
        /// offset, which counts each earlier part's length plus one for its dash. Example: Morning
        /// "1" and Noon "x" with the caret at 1 in the noon box gives 1+1+1 = 3, the end of "1-x".
        /// </summary>
        private void StructuredTextManuallyChanged()
        {
            if (IsStructured)
            {
                bool toUnstructured =
                    !(MedPlanDosageHelper.IsPotentiallyValidStructuredPart(Morning) &&
                      MedPlanDosageHelper.IsPotentiallyValidStructuredPart(Noon) &&
                      MedPlanDosageHelper.IsPotentiallyValidStructuredPart(Evening) &&
                      MedPlanDosageHelper.IsPotentiallyValidStructuredPart(Night));
                if (toUnstructured)
                {
                    string unstructuredText = GetUnstructuredTextFromStructured();

                    int caretPosition = -1;
                    int selectLength = -1;
                    if (_hasAllTextBoxes)
                    {
                        if (_morningBox.IsKeyboardFocusWithin)
                        {
                            caretPosition = _morningBox.SelectionStart;
                            selectLength = _morningBox.SelectionLength;
                        }
                        else
                        {
                            // The +1 is for the dash that follows each earlier part. Empty parts
                            // are counted too, so the offset can run past a joined text whose
                            // trailing parts were dropped. The length check further down catches
                            // that case.
                            caretPosition = GetBoxTextLength(_morningBox) + 1;
                            if (_noonBox.IsKeyboardFocusWithin)
                            {
                                caretPosition += _noonBox.SelectionStart;
                                selectLength = _noonBox.SelectionLength;
                            }
                            else
                            {
                                caretPosition += GetBoxTextLength(_noonBox) + 1;
                                if (_eveningBox.IsKeyboardFocusWithin)
                                {
                                    caretPosition += _eveningBox.SelectionStart;
                                    selectLength = _eveningBox.SelectionLength;
                                }
                                else
                                {
                                    caretPosition += GetBoxTextLength(_eveningBox) + 1;
                                    if (_nightBox.IsKeyboardFocusWithin)
                                    {
                                        caretPosition += _nightBox.SelectionStart;
                                        selectLength = _nightBox.SelectionLength;
                                    }
                                }
                            }
                        }
                    }

                    JustSetUnstructuredText(unstructuredText);
                    // The selection is restored only when a box had focus and the offset fits
                    // inside the new text. Otherwise the free-text box is just focused.
                    // SelectAllOnFocus is switched off around Focus so that focusing does not
                    // select everything, then switched back on.
                    if (selectLength >= 0 && caretPosition >= 0 && caretPosition <= GetBoxTextLength(_textBox))
                    {
                        _textBox.SelectAllOnFocus = false;
                        _textBox.Focus();
                        _textBox.Select(caretPosition, selectLength);
                        _textBox.SelectAllOnFocus = true;
                    }
                    else
                    {
                        _textBox.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Called while the flag is held. Free text becomes structured when it splits on '-' into 2
        /// to 4 parts that are all potentially valid. Text without a dash stays free text. Example:
        /// "1-0-1" sets Morning "1", Noon "0", Evening "1" and an empty Night.
        /// </summary>
        private void UnstructuredTextManuallyChanged()
        {
            string[] parts = Unstructured?.Split('-');
            bool toStructured = parts != null && parts.Length > 1 && parts.Length <= 4 &&
                parts.All(MedPlanDosageHelper.IsPotentiallyValidStructuredPart);

            if (toStructured)
            {
                int caretPosition = -1;
                int caretPart = -1;

                // Caret mapping: subtract each earlier part's length plus its dash until the caret
                // falls inside a part. Example: caret 3 in "1-0-1": 3 > 1, so the caret becomes 1
                // and the loop moves on; then 1 <= 1, so it lands at position 1 in the noon box.
                // With a selection, caretPart stays -1 and the morning box is focused.
                if (_hasAllTextBoxes && _textBox.SelectionLength == 0)
                {
                    // do not preserve selection as it would be confusing
                    caretPosition = _textBox.SelectionStart;
                    for (int i = 0; i < parts.Length; i++)
                    {
                        if (caretPosition <= parts[i].Length)
                        {
                            caretPart = i;
                            break;
                        }
                        else {
                            caretPosition -= parts[i].Length + 1;
                        }
                    }
                }

                // The property callbacks skip under the held flag, so the boxes are refreshed
                // explicitly afterwards. IsStructured is set directly rather than derived.
                SetCurrentValue(UnstructuredProperty, string.Empty);
                SetCurrentValue(MorningProperty, parts[0]);
                SetCurrentValue(NoonProperty, parts[1]);
                SetCurrentValue(EveningProperty, (parts.Length > 2) ? parts[2] : string.Empty);
                SetCurrentValue(NightProperty, (parts.Length > 3) ? parts[3] : string.Empty);

                UpdateAllBoxesFromProperties();
                IsStructured = true;

                switch (caretPart)
                {
                    case -1:
                        _morningBox?.Focus();
                        break;
                    case 0:
                        SetCaretInBox(_morningBox, caretPosition);
                        break;
                    case 1:
                        SetCaretInBox(_noonBox, caretPosition);
                        break;
                    case 2:
                        SetCaretInBox(_eveningBox, caretPosition);
                        break;
                    case 3:
                        SetCaretInBox(_nightBox, caretPosition);
                        break;
                }
            }
        }

        /// <summary>
        /// Property-to-box half of the mirroring, used for changes made from outside, such as
        /// bindings or setters. Both mode flags are then re-derived from the values. So a value
        /// arriving from a binding can flip the mode without any caret handling. Nothing at all
        /// happens while the box is still null.
        /// </summary>
        private static void DependencyPropertyChanged(DependencyObject obj, AdvancedTextBox box, DependencyProperty property)
        {
            DosageTextBox self = (DosageTextBox)obj;
            if (!self._ignoreTextUpdate && box != null)
            {
                using (self._ignoreTextUpdate.Set())
                {
                    box.Text = (string)self.GetValue(property);
                }

                self.UpdateIsStructured();
                self.UpdateCouldBeStructured();
                self.ContentChanged?.Invoke(self);
            }
        }

        /// <summary>
        /// Structured exactly when at least one of the four parts is non-empty. With all four empty
        /// the control is in free-text mode, whatever Unstructured holds.
        /// </summary>
        private void UpdateIsStructured()
        {
            bool newIsStructured = !(string.IsNullOrEmpty(Morning) && string.IsNullOrEmpty(Noon) &&
                string.IsNullOrEmpty(Evening)) || !string.IsNullOrEmpty(Night);
            if (newIsStructured != IsStructured)
            {
                IsStructured = newIsStructured;
            }
        }

        /// <summary>
        /// Clears the parts, sets the free text, rewrites the boxes and drops structured mode. It
        /// raises no events. Each caller holds the flag, so neither the callbacks nor the
        /// TextChanged handlers react to these writes.
        /// </summary>
        private void JustSetUnstructuredText(string unstructuredText)
        {
            SetCurrentValue(MorningProperty, string.Empty);
            SetCurrentValue(NoonProperty, string.Empty);
            SetCurrentValue(EveningProperty, string.Empty);
            SetCurrentValue(NightProperty, string.Empty);
            SetCurrentValue(UnstructuredProperty, unstructuredText);
            UpdateAllBoxesFromProperties();
            IsStructured = false;
        }

        /// <summary>
        /// Public switch to free-text mode. It focuses the free-text box and raises only
        /// ContentChanged, not ContentManuallyChanged.
        /// </summary>
        public void SetUnstructuredText(string unstructuredText)
        {
            using (_ignoreTextUpdate.Set())
            {
                JustSetUnstructuredText(unstructuredText);
                UpdateCouldBeStructured();
                _textBox?.Focus();
            }
            ContentChanged?.Invoke(this);
        }

        /// <summary>
        /// Null parts become empty strings. IsStructured is set to true even when all four parts
        /// are empty; in that case AdaptOnLostFocus later turns the value into free text. The caret
        /// is placed at the end of the night box.
        /// </summary>
        public void SetStructuredText(string morning, string noon, string evening, string night)
        {
            using (_ignoreTextUpdate.Set())
            {
                SetCurrentValue(MorningProperty, morning ?? string.Empty);
                SetCurrentValue(NoonProperty, noon ?? string.Empty);
                SetCurrentValue(EveningProperty, evening ?? string.Empty);
                SetCurrentValue(NightProperty, night ?? string.Empty);
                SetCurrentValue(UnstructuredProperty, string.Empty);
                UpdateAllBoxesFromProperties();
                IsStructured = true;

                UpdateCouldBeStructured();
                _nightBox?.Focus();
                _nightBox?.Select(_nightBox?.Text?.Length ?? 0, 0);
            }
            ContentChanged?.Invoke(this);
        }

        /// <summary>
        /// Does nothing unless all five boxes exist.
        /// </summary>
        private void UpdateAllBoxesFromProperties()
        {
            if (!_hasAllTextBoxes)
            {
                return;
            }
            _morningBox.Text = Morning;
            _noonBox.Text = Noon;
            _eveningBox.Text = Evening;
            _nightBox.Text = Night;
            _textBox.Text = Unstructured;
        }

        /// <summary>
        /// Built from Night backwards, so empty trailing parts add no dash while an empty part
        /// before a filled one keeps its dash. Nulls count as empty. Examples: Morning "1" with the
        /// rest empty gives "1". Morning "1", Noon empty and Evening "2" give "1--2".
        /// </summary>
        private string GetUnstructuredTextFromStructured()
        {
            string unstructuredText = Night ?? string.Empty;
            if (!string.IsNullOrEmpty(unstructuredText))
            {
                unstructuredText = "-" + unstructuredText;
            }
            unstructuredText = (Evening ?? string.Empty) + unstructuredText;
            if (!string.IsNullOrEmpty(unstructuredText))
            {
                unstructuredText = "-" + unstructuredText;
            }
            unstructuredText = (Noon ?? string.Empty) + unstructuredText;
            if (!string.IsNullOrEmpty(unstructuredText))
            {
                unstructuredText = "-" + unstructuredText;
            }
            unstructuredText = (Morning ?? string.Empty) + unstructuredText;
            return unstructuredText;
        }

        /// <summary>
        /// Returns the joined form in structured mode and the free text otherwise. Never returns
        /// null.
        /// </summary>
        public string GetAsString()
        {
            string text = IsStructured ? GetUnstructuredTextFromStructured() : Unstructured;
            if (text == null)
            {
                text = string.Empty;
            }
            return text;
        }

        /// <summary>
        /// In free-text mode, keyboard focus landing on the noon, evening or night box moves the
        /// free text into Morning. Focus changes made while the flag is held are ignored.
        /// </summary>
        private void OnStructuredBoxFocusChanged(ConnectedTextBox box)
        {
            if (!IsStructured && !_ignoreTextUpdate && box.IsKeyboardFocused)
            {
                SwitchToStructuredWithJustMorning();
            }
        }

        /// <summary>
        /// The whole free text goes into Morning unsplit. The events are raised after the flag
        /// scope ends.
        /// </summary>
        private void SwitchToStructuredWithJustMorning()
        {
            using (_ignoreTextUpdate.Set())
            {
                SetCurrentValue(MorningProperty, Unstructured);
                SetCurrentValue(UnstructuredProperty, string.Empty);
                UpdateAllBoxesFromProperties();
                IsStructured = true;
            }
            UpdateCouldBeStructured();
            ContentChanged?.Invoke(this);
            ContentManuallyChanged?.Invoke(this);
        }

        /// <summary>
        /// In structured mode this is true only while noon, evening and night are empty and none of
        /// them holds focus, so only Morning is in use. In free-text mode it is true when the whole
        /// text passes IsPotentiallyValidStructuredPart.
        /// </summary>
        private void UpdateCouldBeStructured()
        {
            if (IsStructured)
            {
                CouldBeStructured = string.IsNullOrEmpty(Noon) && string.IsNullOrEmpty(Evening) &&
                    string.IsNullOrEmpty(Night) && !(_noonBox?.IsKeyboardFocusWithin ?? false) &&
                    !(_eveningBox?.IsKeyboardFocusWithin ?? false) && !(_nightBox?.IsKeyboardFocusWithin ?? false);
            }
            else
            {
                CouldBeStructured = MedPlanDosageHelper.IsPotentiallyValidStructuredPart(Unstructured);
            }
        }

        /// <summary>
        /// Fires only when focus leaves the control as a whole, not when it moves between the inner
        /// boxes.
        /// </summary>
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);

            if (!IsKeyboardFocusWithin)
            {
                AdaptOnLostFocus();
            }
        }

        /// <summary>
        /// Trims the values of the active mode. Trim writes without the flag, so the callbacks
        /// refresh the boxes and raise ContentChanged. Then a structured value with any part
        /// failing the strict IsValidStructuredPart check, or with all parts empty, is joined into
        /// free text. Non-blank free text that is itself a valid part moves into Morning; blank
        /// free text stays as it is.
        /// </summary>
        public void AdaptOnLostFocus()
        {
            if (IsStructured)
            {
                Trim(MorningProperty);
                Trim(NoonProperty);
                Trim(EveningProperty);
                Trim(NightProperty);
            }
            else if (!IsStructured)
            {
                Trim(UnstructuredProperty);
            }

            if (IsStructured && (!MedPlanDosageHelper.IsValidStructuredPart(Morning) ||
                !MedPlanDosageHelper.IsValidStructuredPart(Noon) ||
                !MedPlanDosageHelper.IsValidStructuredPart(Evening) ||
                !MedPlanDosageHelper.IsValidStructuredPart(Night) ||
                AreAllPartsEmpty()))
            {
                // Switch to unstructured
                using (_ignoreTextUpdate.Set())
                {
                    JustSetUnstructuredText(GetUnstructuredTextFromStructured());
                }
                UpdateCouldBeStructured();
                ContentChanged?.Invoke(this);
                ContentManuallyChanged?.Invoke(this);
            }
            else if (!IsStructured && MedPlanDosageHelper.IsValidStructuredPart(Unstructured) &&
                 !string.IsNullOrWhiteSpace(Unstructured))
            {
                // Switch for leading trailing space trimmed text
                SwitchToStructuredWithJustMorning();
            }
        }

        /// <summary>
        /// Trims whitespace and then cuts to MaxLengthUnstructured characters. Example: "  1/2 "
        /// becomes "1/2". The value is written only when it changed, so an unchanged value triggers
        /// no callback or event.
        /// </summary>
        private void Trim(DependencyProperty property)
        {
            string originalText = (string)GetValue(property) ?? string.Empty;
            string newText = originalText.Trim();
            if (newText.Length > MaxLengthUnstructured)
            {
                newText = newText.Substring(0, MaxLengthUnstructured);
            }
            if (newText != originalText)
            {
                SetCurrentValue(property, newText);
            }
        }

        private bool AreAllPartsEmpty()
        {
            return string.IsNullOrEmpty(Morning) && string.IsNullOrEmpty(Noon) &&
                string.IsNullOrEmpty(Evening) && string.IsNullOrEmpty(Night);
        }

        /// <summary>
        /// A position outside 0..text length falls back to a plain Focus. Otherwise
        /// SelectAllOnFocus is suspended so that the caret lands exactly at the position with
        /// nothing selected.
        /// </summary>
        private void SetCaretInBox(ConnectedTextBox box, int caretPosition)
        {
            if (box != null)
            {
                if (caretPosition >= 0 && caretPosition <= GetBoxTextLength(box))
                {
                    box.SelectAllOnFocus = false;
                    box.Focus();
                    box.Select(caretPosition, 0);
                    box.SelectAllOnFocus = true;
                }
                else
                {
                    box.Focus();
                }
            }
        }

        /// <summary>
        /// Gives 0 for a null box or null text.
        /// </summary>
        private int GetBoxTextLength(TextBox box)
        {
            return box?.Text?.Length ?? 0;
        }

        /// <summary>
        /// In structured mode with all parts present, Home and End jump across the boxes to the
        /// start of morning or the end of night. F1 opens help in either mode. The base handler
        /// still runs after these keys are marked handled.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (IsStructured && e.Key == Key.Home && _hasAllTextBoxes)
            {
                e.Handled = true;
                SetCaretInBox(_morningBox, 0);
            }
            else if (IsStructured && e.Key == Key.End && _hasAllTextBoxes)
            {
                e.Handled = true;
                SetCaretInBox(_nightBox, _nightBox.Text?.Length ?? 0);
            }
            else if (e.Key == Key.F1)
            {
                e.Handled = true;
                ShowHelpDialog();
            }
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Opens the help window modally, owned by the window that contains this control.
        /// </summary>
        public void ShowHelpDialog()
        {
            DosageTextBoxHelpWindow helpWindow = new DosageTextBoxHelpWindow();
            helpWindow.ShowModalToOwner(Window.GetWindow(this));
        }

        /// <summary>
        /// Supplies the control's own UI Automation peer instead of the default one.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new DosageTextBoxAutomationPeer(this);
        }
    }
}
