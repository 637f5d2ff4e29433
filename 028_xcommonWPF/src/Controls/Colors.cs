/*
 * Defines an application palette as read-only static properties: each Color is built once from
 * red, green and blue bytes, and each Brush wraps one of those colors in a SolidColorBrush made by
 * CreateBrush. The values are assigned during the class's static initialization in declaration
 * order, so each brush relies on its color having been assigned above it. Every read of a brush
 * property returns the same shared instance, while every read of a color property returns a copy
 * of the struct.
 */
using System.Windows.Media;

namespace x.common.WPF.Controls
{
    /// <summary>
    /// Static and without instance state, so the palette is read straight from the properties in
    /// code rather than from a resource dictionary lookup.
    /// </summary>
    public static class Colors
    {
        // Original colors
        public static Color WelsarixPetrolColor { get; } = Color.FromRgb(0x00, 0x7a, 0x95);
        /// <summary>
        /// Color.FromRgb sets the alpha channel to 255, so every color here is fully opaque, and
        /// any change to transparency needs Color.FromArgb instead. Color is a struct, so callers
        /// that change a returned value change only their own copy, never the palette.
        /// </summary>
        public static Color WelsarixGreenColor { get; } = Color.FromRgb(0xb8, 0xc5, 0x19);
        public static Color MediumWelsarixGreenColor { get; } = Color.FromRgb(0xD8, 0xDF, 0x81);
        public static Color LightWelsarixPetrolColor { get; } = Color.FromRgb(0xcc, 0xe4, 0xea);
        public static Color LightWelsarixGreenColor { get; } = Color.FromRgb(0xf2, 0xf4, 0xd5);
        public static Color UltraLightWelsarixPetrolColor { get; } = Color.FromRgb(0xe1, 0xef, 0xf2);
        public static Color UltraLightWelsarixGreenColor { get; } = Color.FromRgb(0xf9, 0xf9, 0xeb);
        public static Color MediumLightWelsarixGreenColor { get; } = Color.FromRgb(0xe3, 0xe8, 0xa3);
        public static Color GreenerLightWelsarixGreenColor { get; } = Color.FromRgb(0xeb, 0xf1, 0xd5);
        public static Color DarkWelsarixGreenColor { get; } = Color.FromRgb(0x73, 0x7a, 0x0f);
        public static Color LightBackgroundColor { get; } = Color.FromRgb(0xfa, 0xfa, 0xfa);
        public static Color InactiveTabBackgroundColor { get; } = Color.FromRgb(0xea, 0xea, 0xea);
        public static Color LightBorderColor { get; } = Color.FromRgb(0xdd, 0xdd, 0xdd);
        public static Color LightTextColorOnWhite { get; } = Color.FromRgb(0x88, 0x88, 0x88);
        public static Color LightTextColorOnGray { get; } = Color.FromRgb(0x77, 0x77, 0x77);
        public static Color PrintAccentColor { get; } = Color.FromRgb(0x00, 0x79, 0x93);
        public static Color PrintLightBackgroundColor { get; } = Color.FromRgb(0xf2, 0xf2, 0xf2);
        public static Color LinkTextColor { get; } = Color.FromRgb(0x09, 0x42, 0xc4);
        public static Color LinkTextHoverColor { get; } = Color.FromRgb(0x1e, 0x5c, 0xe3);
        public static Color MessageDialogMainTextColor { get; } = Color.FromRgb(0x00, 0x33, 0x99);
        /// <summary>
        /// The Line colors form a set of states (available, hint, warning, disabled, error,
        /// success), and each has a matching brush further down; a new state needs both a color and
        /// a brush entry.
        /// </summary>
        public static Color LineColorAvailable { get; } = Color.FromRgb(0x1b, 0x65, 0xfd);
        public static Color LineColorHint { get; } = Color.FromRgb(0x70, 0xa7, 0xFF);
        public static Color LineColorWarning { get; } = Color.FromRgb(0xff, 0xb4, 0x00);
        public static Color LineColorDisabled { get; } = Color.FromRgb(0x99, 0x99, 0x99);
        public static Color LineColorError { get; } = Color.FromRgb(0xff, 0x00, 0x00);
        public static Color LineColorSuccess { get; } = Color.FromRgb(0x17, 0xd1, 0x17);
        public static Color VerticalSeparatorColor { get; } = Color.FromRgb(0xcc, 0xcc, 0xcc);
        /// <summary>
        /// Hint, warning, error and success each have a background color here and a border color
        /// below, paired by name; keep the four states aligned when adding or renaming one.
        /// </summary>
        public static Color HintBackgroundColor { get; } = Color.FromRgb(0xd7, 0xe2, 0xed);
        public static Color WarningBackgroundColor { get; } = Color.FromRgb(0xff, 0xff, 0xc0);
        public static Color ErrorBackgroundColor { get; } = Color.FromRgb(0xf8, 0xcd, 0xcf);
        public static Color SuccessBackgroundColor { get; } = Color.FromRgb(0xb6, 0xea, 0xaf);
        public static Color HintBorderColor { get; } = Color.FromRgb(0xa0, 0xbc, 0xd7);
        public static Color WarningBorderColor { get; } = Color.FromRgb(0xcb, 0xcb, 0x6f);
        public static Color ErrorBorderColor { get; } = Color.FromRgb(0xd1, 0x59, 0x60);
        public static Color SuccessBorderColor { get; } = Color.FromRgb(0x56, 0xbe, 0x49);

        // Brushes for colors
        public static Brush WelsarixPetrolBrush { get; } = CreateBrush(WelsarixPetrolColor);
        /// <summary>
        /// These initializers read the color properties above, and static auto-property
        /// initializers run in textual order; moving a brush above its color would make CreateBrush
        /// receive the default Color value rather than the palette entry.
        /// </summary>
        public static Brush WelsarixGreenBrush { get; } = CreateBrush(WelsarixGreenColor);
        public static Brush MediumWelsarixGreenBrush { get; } = CreateBrush(MediumWelsarixGreenColor);
        public static Brush LightWelsarixPetrolBrush { get; } = CreateBrush(LightWelsarixPetrolColor);
        public static Brush LightWelsarixGreenBrush { get; } = CreateBrush(LightWelsarixGreenColor);
        public static Brush UltraLightWelsarixPetrolBrush { get; } = CreateBrush(UltraLightWelsarixPetrolColor);
        public static Brush UltraLightWelsarixGreenBrush { get; } = CreateBrush(UltraLightWelsarixGreenColor);
        public static Brush MediumLightWelsarixGreenBrush { get; } = CreateBrush(MediumLightWelsarixGreenColor);
        public static Brush GreenerLightWelsarixGreenBrush { get; } = CreateBrush(GreenerLightWelsarixGreenColor);
        public static Brush DarkWelsarixGreenBrush { get; } = CreateBrush(DarkWelsarixGreenColor);
        public static Brush LightBackgroundBrush { get; } = CreateBrush(LightBackgroundColor);
        public static Brush InactiveTabBackgroundBrush { get; } = CreateBrush(InactiveTabBackgroundColor);
        public static Brush LightBorderBrush { get; } = CreateBrush(LightBorderColor);
        public static Brush LightTextBrushOnWhite { get; } = CreateBrush(LightTextColorOnWhite);
        public static Brush LightTextBrushOnGray { get; } = CreateBrush(LightTextColorOnGray);
        public static Brush PrintAccentBrush { get; } = CreateBrush(PrintAccentColor);
        public static Brush PrintLightBackgroundBrush { get; } = CreateBrush(PrintLightBackgroundColor);
        public static Brush LinkTextBrush { get; } = CreateBrush(LinkTextColor);
        public static Brush LinkTextHoverBrush { get; } = CreateBrush(LinkTextHoverColor);
        public static Brush MessageDialogMainTextBrush { get; } = CreateBrush(MessageDialogMainTextColor);
        /// <summary>
        /// Each brush is a single instance created once and handed to every caller, so nothing may
        /// change it after creation; that is why CreateBrush freezes it.
        /// </summary>
        public static Brush LineBrushAvailable { get; } = CreateBrush(LineColorAvailable);
        public static Brush LineBrushHint { get; } = CreateBrush(LineColorHint);
        public static Brush LineBrushWarning { get; } = CreateBrush(LineColorWarning);
        public static Brush LineBrushDisabled { get; } = CreateBrush(LineColorDisabled);
        public static Brush LineBrushError { get; } = CreateBrush(LineColorError);
        public static Brush LineBrushSuccess { get; } = CreateBrush(LineColorSuccess);
        public static Brush VerticalSeparatorBrush { get; } = CreateBrush(VerticalSeparatorColor);
        public static Brush HintBackgroundBrush { get; } = CreateBrush(HintBackgroundColor);
        public static Brush WarningBackgroundBrush { get; } = CreateBrush(WarningBackgroundColor);
        public static Brush ErrorBackgroundBrush { get; } = CreateBrush(ErrorBackgroundColor);
        public static Brush SuccessBackgroundBrush { get; } = CreateBrush(SuccessBackgroundColor);
        public static Brush HintBorderBrush { get; } = CreateBrush(HintBorderColor);
        public static Brush WarningBorderBrush { get; } = CreateBrush(WarningBorderColor);
        public static Brush ErrorBorderBrush { get; } = CreateBrush(ErrorBorderColor);
        /// <summary>
        /// The last brush in the list; every brush property is typed as the base Brush, so callers
        /// see no SolidColorBrush members unless they cast.
        /// </summary>
        public static Brush SuccessBorderBrush { get; } = CreateBrush(SuccessBorderColor);

        // Helper method to create a brush from a color
        private static Brush CreateBrush(Color color)
        {
            var brush = new SolidColorBrush(color);

            // Freeze the Brush to make it immutable and suitable for reuse
            if (brush.CanFreeze)
            {
                // A frozen Freezable cannot be modified, so one caller setting Color on a shared
                // brush cannot recolor everything else that uses it, and the brush can be read
                // from threads other than the one that created it. CanFreeze is checked first
                // because Freeze throws InvalidOperationException when the object cannot be
                // frozen; a new brush from a plain color has no bindings or animations, so here it
                // is expected to freeze.
                brush.Freeze();
            }

            // Returned whether or not it was frozen, so the property is never left null.
            return brush;
        }
    }
}
