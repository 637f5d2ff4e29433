/*
 * Holds a person's display data as dependency properties for the control's default style, which
 * WPF finds through the DefaultStyleKey override in the static constructor. Two values are derived
 * rather than set: every change to one of the five name parts rebuilds FullName through
 * PersonNameHelper.GetDisplayName, and every change to AgeString rebuilds the read-only
 * FullAgeString with a German year unit. The remaining properties, such as gender, birthday, the
 * right-hand title and value pair and IsPatientMode, are stored as given with no logic attached.
 */
using x.common.Net.DataHelpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace x.common.WPF.Controls
{
    public class PersonDataControl : Control
    {
        /// <summary>
        /// Has no change callback and can be set directly, but any later change to a name part
        /// overwrites it.
        /// </summary>
        public static readonly DependencyProperty FullNameProperty = DependencyProperty.Register(nameof(FullName), typeof(string), typeof(PersonDataControl), new UIPropertyMetadata((PropertyChangedCallback)null));
        public string FullName { get => (string)GetValue(FullNameProperty); set => SetValue(FullNameProperty, value); }
        /// <summary>
        /// FirstName, LastName, NameZusatz, NamePrefix and AcademicTitle share the NamePartChanged
        /// callback, so setting any one of them recomputes FullName from the current values of all
        /// five.
        /// </summary>
        public static readonly DependencyProperty FirstNameProperty = DependencyProperty.Register(nameof(FirstName), typeof(string), typeof(PersonDataControl), new UIPropertyMetadata(null, new PropertyChangedCallback(NamePartChanged)));
        public string FirstName { get => (string)GetValue(FirstNameProperty); set => SetValue(FirstNameProperty, value); }
        public static readonly DependencyProperty LastNameProperty = DependencyProperty.Register(nameof(LastName), typeof(string), typeof(PersonDataControl), new UIPropertyMetadata(null, new PropertyChangedCallback(NamePartChanged)));
        public string LastName { get => (string)GetValue(LastNameProperty); set => SetValue(LastNameProperty, value); }
        public static readonly DependencyProperty NameZusatzProperty = DependencyProperty.Register(nameof(NameZusatz), typeof(string), typeof(PersonDataControl), new UIPropertyMetadata(null, new PropertyChangedCallback(NamePartChanged)));
        public string NameZusatz { get => (string)GetValue(NameZusatzProperty); set => SetValue(NameZusatzProperty, value); }
        public static readonly DependencyProperty NamePrefixProperty = DependencyProperty.Register(nameof(NamePrefix), typeof(string), typeof(PersonDataControl), new UIPropertyMetadata(null, new PropertyChangedCallback(NamePartChanged)));
        public string NamePrefix { get => (string)GetValue(NamePrefixProperty); set => SetValue(NamePrefixProperty, value); }
        public static readonly DependencyProperty AcademicTitleProperty = DependencyProperty.Register(nameof(AcademicTitle), typeof(string), typeof(PersonDataControl), new UIPropertyMetadata(null, new PropertyChangedCallback(NamePartChanged)));
        public string AcademicTitle { get => (string)GetValue(AcademicTitleProperty); set => SetValue(AcademicTitleProperty, value); }
        public static readonly DependencyProperty GenderProperty = DependencyProperty.Register(nameof(Gender), typeof(Net.Enums.GenderEnum), typeof(PersonDataControl), new UIPropertyMetadata(Net.Enums.GenderEnum.Undefined));
        public Net.Enums.GenderEnum Gender { get => (Net.Enums.GenderEnum)GetValue(GenderProperty); set => SetValue(GenderProperty, value); }
        public static readonly DependencyProperty BirthdayStringProperty = DependencyProperty.Register(nameof(BirthdayString), typeof(string), typeof(PersonDataControl), new UIPropertyMetadata((PropertyChangedCallback)null));
        public string BirthdayString { get => (string)GetValue(BirthdayStringProperty); set => SetValue(BirthdayStringProperty, value); }
        /// <summary>
        /// The lambda forwards to the instance method; like any dependency property callback it
        /// fires only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty AgeStringProperty = DependencyProperty.Register(nameof(AgeString), typeof(string), typeof(PersonDataControl), new UIPropertyMetadata(null, (o, e) => ((PersonDataControl)o).UpdateFullAgeString()));
        public string AgeString { get => (string)GetValue(AgeStringProperty); set => SetValue(AgeStringProperty, value); }
        /// <summary>
        /// Registered read-only so that only this class, which holds the private key, can write it;
        /// outside code sees the public FullAgeStringProperty and can only read it.
        /// </summary>
        private static readonly DependencyPropertyKey FullAgeStringPropertyKey = DependencyProperty.RegisterReadOnly(nameof(FullAgeString), typeof(string), typeof(PersonDataControl), new PropertyMetadata());
        public static readonly DependencyProperty FullAgeStringProperty = FullAgeStringPropertyKey.DependencyProperty;
        public string FullAgeString { get => (string)GetValue(FullAgeStringProperty); private set => SetValue(FullAgeStringPropertyKey, value); }
        public static readonly DependencyProperty RightDataTitleProperty = DependencyProperty.Register(nameof(RightDataTitle), typeof(string), typeof(PersonDataControl), new UIPropertyMetadata((PropertyChangedCallback)null));
        public string RightDataTitle { get => (string)GetValue(RightDataTitleProperty); set => SetValue(RightDataTitleProperty, value); }
        public static readonly DependencyProperty RightDataValueProperty = DependencyProperty.Register(nameof(RightDataValue), typeof(string), typeof(PersonDataControl), new UIPropertyMetadata((PropertyChangedCallback)null));
        public string RightDataValue { get => (string)GetValue(RightDataValueProperty); set => SetValue(RightDataValueProperty, value); }
        /// <summary>
        /// Unlike the other string properties, these two automation strings default to string.Empty
        /// instead of null.
        /// </summary>
        public static readonly DependencyProperty RightDataAutomationIdProperty = DependencyProperty.Register(nameof(RightDataAutomationId), typeof(string), typeof(PersonDataControl), new UIPropertyMetadata(string.Empty));
        public string RightDataAutomationId { get => (string)GetValue(RightDataAutomationIdProperty); set => SetValue(RightDataAutomationIdProperty, value); }
        public static readonly DependencyProperty RightDataAutomationNameProperty = DependencyProperty.Register(nameof(RightDataAutomationName), typeof(string), typeof(PersonDataControl), new UIPropertyMetadata(string.Empty));
        public string RightDataAutomationName { get => (string)GetValue(RightDataAutomationNameProperty); set => SetValue(RightDataAutomationNameProperty, value); }
        public static readonly DependencyProperty IsPatientModeProperty = DependencyProperty.Register(nameof(IsPatientMode), typeof(bool), typeof(PersonDataControl), new UIPropertyMetadata(true));
        public bool IsPatientMode { get => (bool)GetValue(IsPatientModeProperty); set => SetValue(IsPatientModeProperty, value); }
        /// <summary>
        /// Static bridge required by PropertyChangedCallback; the cast holds because the callback
        /// is registered only on this type's own properties.
        /// </summary>
        private static void NamePartChanged(DependencyObject source,
                                            DependencyPropertyChangedEventArgs args)
        {
            ((PersonDataControl)source).NamePartChanged();
        }
        private void NamePartChanged()
        {
            // FullName is cleared only when all five parts are null; empty strings count as
            // present and still go through the helper.
            if (FirstName == null && LastName == null && AcademicTitle == null && NamePrefix == null && NameZusatz == null)
                FullName = null;
            else
                FullName = PersonNameHelper.GetDisplayName(LastName, FirstName, AcademicTitle, NameZusatz, NamePrefix);
        }

        static PersonDataControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PersonDataControl), new FrameworkPropertyMetadata(typeof(PersonDataControl)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        public PersonDataControl()
        {
        }
        /// <summary>
        /// Turns AgeString into display text: null, blank or "0" give null, "1" gives "1 Jahr",
        /// "34" gives "34 Jahre", and a value that already contains an inner space, such as one
        /// carrying its own unit, is used unchanged.
        /// </summary>
        private void UpdateFullAgeString()
        {
            if (string.IsNullOrWhiteSpace(AgeString) || AgeString == "0")
                FullAgeString = null;
            else
            {
                // Trimming first means surrounding spaces alone do not count as an existing unit.
                if (AgeString.Trim().Contains(" "))
                    FullAgeString = AgeString;
                else if (AgeString == "1")
                    FullAgeString = AgeString + " Jahr";
                else
                    FullAgeString = AgeString + " Jahre";
            }
        }
    }
}
