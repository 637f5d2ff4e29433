/*
 * Draws a rectangle outline, 3 units thick, over the adorned element, sized from that element's
 * layout slot minus a margin. The outline colour depends on the active skin. The skin is loaded
 * through SkinOrganizer on every render, but only when both constructor strings are non-empty;
 * otherwise it stays EASY. Hit testing is turned off, so the outline never catches mouse input
 * meant for the element underneath.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using Prilaria.Style.Wpf.SkinOrganization;

namespace Prilaria.MessageBox.Gui
{
    internal class ButtonImFocusAdorner : Adorner
    {
        private string _elPfad;
        private string _arbeitsPlatz;
        
        internal ButtonImFocusAdorner(UIElement adornedElement, string elPfad, string arbeitsPlatz) : base(adornedElement)
        {
            SnapsToDevicePixels = true;
            // With hit testing off, clicks and hovers pass through the outline to the adorned
            // element.
            IsHitTestVisible = false;
            _elPfad = elPfad;
            _arbeitsPlatz = arbeitsPlatz;
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            Rect adornerRect = LayoutInformation.GetLayoutSlot((FrameworkElement)this.AdornedElement);
            // The outline starts at the adorner's own origin and trims the slot by 10 in width and
            // 5 in height. For example, a 100x30 slot gives a 90x25 rectangle at 0,0. A slot
            // narrower than 10 or lower than 5 gives a negative size, which the Rect constructor
            // rejects with an exception.
            adornerRect = new Rect(0, 0, (adornerRect.Width - 10.0), (adornerRect.Height - 5.0));
            Pen brush;
            Skin skinValue = Skin.EASY;

            // If either string is empty, no skin is read and EASY stays selected.
            if (_elPfad != string.Empty && _arbeitsPlatz != string.Empty)
            {
                SkinOrganizer.ReadSkinValueFromIni(_elPfad, _arbeitsPlatz);
                skinValue = SkinOrganizer.ActiveSkin;
            }

            switch (skinValue)
            {
                case Skin.EASY:
                    brush = new Pen(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#81c700")), 3.0);
                    break;
                case Skin.EAZY:
                    brush = new Pen(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5a8f00")), 3.0);
                    break;
                case Skin.EASYSTYLE_FOR_SOFTSOUND:
                    brush = new Pen(new SolidColorBrush(Color.FromRgb(0X80, 0X80, 0X80)), 3.0);
                    break;
                // Any skin not listed above gets the same colour as EASY.
                default:
                    brush = new Pen(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#81c700")), 3.0);
                    break;
            }

            drawingContext.DrawRectangle(null, brush, adornerRect);
        }
    }
}
