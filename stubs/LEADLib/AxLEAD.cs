// Stand-in for the LEADTOOLS ActiveX control (AxLEADLib.AxLEAD), which no registry serves: only the members that
// 012's WfScanControl calls. The page is a System.Drawing bitmap; load, save (TIF, 1-bit TIF, multi-page append,
// JPEG), rotate, flip, reverse, trim and the rubber band work on it. All coordinates are pixels (ScaleMode 3).
// The TWAIN scanner is in AxLEAD.Twain.cs.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LEADLib;

namespace AxLEADLib
{
    public partial class AxLEAD : Control, ISupportInitialize
    {
        // Bitmap hands out the control's number; assigning a number copies that control's page.
        private static readonly Dictionary<int, AxLEAD> Alle = new Dictionary<int, AxLEAD>();
        private static int _letzteNummer;

        private readonly int _nummer;
        private Bitmap _bild;
        private short _bits;
        private float _dstLeft, _dstTop, _dstWidth, _dstHeight, _dstClipWidth, _dstClipHeight;
        private short _mousePointer;
        private Point? _bandStart;
        private Rectangle _band;

        public AxLEAD()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            lock (Alle)
            {
                _nummer = ++_letzteNummer;
                Alle[_nummer] = this;
            }
        }

        public event EventHandler RubberBand;

        public AxHost.State OcxState { get; set; }

        public short ScaleMode { get; set; }

        public bool AutoRubberBand { get; set; }

        /// <summary>
        /// 2 shows a cross for drawing the rubber band, anything else the arrow.
        /// </summary>
        public short MousePointer
        {
            get => _mousePointer;
            set
            {
                _mousePointer = value;
                Cursor = value == 2 ? Cursors.Cross : Cursors.Default;
            }
        }

        public int hWnd => (int)Handle;

        /// <summary>
        /// 0 when no page is loaded. Assigning 0 clears the page; assigning another control's value copies its page
        /// and shows it at its own size.
        /// </summary>
        public int Bitmap
        {
            get => _bild == null ? 0 : _nummer;
            set
            {
                if (value == Bitmap)
                    return;
                AxLEAD quelle;
                lock (Alle)
                    quelle = value == 0 ? null : Alle[value];
                SetzeBild(quelle?._bild == null ? null : (Bitmap)quelle._bild.Clone(), quelle?._bits ?? 0);
            }
        }

        public float BitmapWidth => _bild?.Width ?? 0;

        public float BitmapHeight => _bild?.Height ?? 0;

        public short BitmapBits => _bild == null ? (short)0 : _bits;

        public float DstLeft { get => _dstLeft; set { _dstLeft = value; Invalidate(); } }
        public float DstTop { get => _dstTop; set { _dstTop = value; Invalidate(); } }
        public float DstWidth { get => _dstWidth; set { _dstWidth = value; Invalidate(); } }
        public float DstHeight { get => _dstHeight; set { _dstHeight = value; Invalidate(); } }
        public float DstClipWidth { get => _dstClipWidth; set { _dstClipWidth = value; Invalidate(); } }
        public float DstClipHeight { get => _dstClipHeight; set { _dstClipHeight = value; Invalidate(); } }

        public float RubberBandLeft { get; private set; }
        public float RubberBandTop { get; private set; }
        public float RubberBandWidth { get; private set; }
        public float RubberBandHeight { get; private set; }

        public void BeginInit() { }

        public void EndInit() { }

        /// <summary>
        /// Loads page lPage (1 is the first; 0 also means the first) of the file. iBitsPerPixel 0 keeps the file's
        /// bits per pixel; 1, 8 or 24 turns the page into black and white, grey or colour.
        /// </summary>
        public short Load(string pszName, short iBitsPerPixel, int lPage, int lPages)
        {
            int seite = Math.Max(lPage, 1) - 1;
            var inhalt = File.ReadAllBytes(pszName);
            using (var datei = Image.FromStream(new MemoryStream(inhalt)))
            {
                if (seite > 0)
                    datei.SelectActiveFrame(FrameDimension.Page, seite);
                var bild = new Bitmap(datei.Width, datei.Height, PixelFormat.Format32bppArgb);
                using (var g = Graphics.FromImage(bild))
                    g.DrawImage(datei, 0, 0, datei.Width, datei.Height);
                short bits = iBitsPerPixel != 0 ? iBitsPerPixel : Tif.Bits(inhalt, seite) ?? (short)Image.GetPixelFormatSize(datei.PixelFormat);
                if (iBitsPerPixel != 0)
                    Tif.Umwandeln(bild, bits);
                SetzeBild(bild, bits);
            }
            return 0;
        }

        /// <summary>
        /// Writes the page as JPEG or TIF with iBitsPerPixel (1, 8 or 24; 0 keeps the page's). iQuality is LEAD's
        /// quality factor for JPEG, from 2 (best) to 255 (most compression); 0 and 1 (lossless) write the best JPEG
        /// that System.Drawing has. SAVE_APPEND adds the page to an existing TIF.
        /// </summary>
        public short Save(string pszName, short iFormat, short iBitsPerPixel, short iQuality, short iModify)
        {
            if (_bild == null)
                throw new InvalidOperationException("Es ist kein Bild geladen.");
            var format = (FileConstants)iFormat;
            short bits = format == FileConstants.FILE_TIF_1BIT ? (short)1 : iBitsPerPixel != 0 ? iBitsPerPixel : _bits;
            switch (format)
            {
                case FileConstants.FILE_TIF:
                case FileConstants.FILE_TIF_1BIT:
                    Tif.Schreibe(pszName, _bild, bits, iModify == (short)SaveModifyConstants.SAVE_APPEND);
                    break;
                case FileConstants.FILE_JPEG:
                    using (var bild = (Bitmap)_bild.Clone())
                    {
                        Tif.Umwandeln(bild, bits <= 8 ? (short)8 : (short)24);
                        var jpeg = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
                        var parameter = new EncoderParameters(1);
                        parameter.Param[0] = new EncoderParameter(Encoder.Quality, JpegQualitaet(iQuality));
                        bild.Save(pszName, jpeg, parameter);
                    }
                    break;
                default:
                    throw new ArgumentException("Dateiformat " + iFormat + " wird nicht unterstützt.", nameof(iFormat));
            }
            return 0;
        }

        // LEAD's factor 2..255 onto System.Drawing's JPEG quality 100..1.
        private static long JpegQualitaet(short faktor)
        {
            long f = Math.Min(Math.Max((int)faktor, 2), 255);
            return 100 - (f - 2) * 99 / 253;
        }

        /// <summary>
        /// Turns the page by iAngle hundredths of a degree, positive clockwise. Quarter turns only.
        /// </summary>
        public short Rotate(int iAngle, short uFlags, int crFill)
        {
            if (iAngle % 9000 != 0)
                throw new NotSupportedException("Nur Vierteldrehungen werden unterstützt.");
            switch ((iAngle / 9000 % 4 + 4) % 4)
            {
                case 1: _bild?.RotateFlip(RotateFlipType.Rotate90FlipNone); break;
                case 2: _bild?.RotateFlip(RotateFlipType.Rotate180FlipNone); break;
                case 3: _bild?.RotateFlip(RotateFlipType.Rotate270FlipNone); break;
            }
            Invalidate();
            return 0;
        }

        /// <summary>
        /// Top to bottom.
        /// </summary>
        public short Flip()
        {
            _bild?.RotateFlip(RotateFlipType.RotateNoneFlipY);
            Invalidate();
            return 0;
        }

        /// <summary>
        /// Left to right.
        /// </summary>
        public short Reverse()
        {
            _bild?.RotateFlip(RotateFlipType.RotateNoneFlipX);
            Invalidate();
            return 0;
        }

        /// <summary>
        /// Keeps the given part of the page (in bitmap pixels, cut to the page). The display rectangle stays.
        /// </summary>
        public short Trim(float fLeft, float fTop, float fWidth, float fHeight)
        {
            if (_bild == null)
                return 0;
            var teil = Rectangle.Intersect(Rectangle.Round(new RectangleF(fLeft, fTop, fWidth, fHeight)), new Rectangle(Point.Empty, _bild.Size));
            if (teil.Width < 1 || teil.Height < 1)
                return 0;
            var alt = _bild;
            _bild = alt.Clone(teil, alt.PixelFormat);
            alt.Dispose();
            Invalidate();
            return 0;
        }

        private void SetzeBild(Bitmap bild, short bits)
        {
            _bild?.Dispose();
            _bild = bild;
            _bits = bits;
            // The page is shown at its own size until the caller sets the display rectangle.
            _dstLeft = _dstTop = 0;
            _dstWidth = _dstClipWidth = BitmapWidth;
            _dstHeight = _dstClipHeight = BitmapHeight;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_bild != null)
            {
                e.Graphics.SetClip(new RectangleF(_dstLeft, _dstTop, _dstClipWidth, _dstClipHeight));
                e.Graphics.DrawImage(_bild, _dstLeft, _dstTop, _dstWidth, _dstHeight);
                e.Graphics.ResetClip();
            }
            if (_bandStart != null)
            {
                using (var stift = new Pen(Color.Black) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash })
                    e.Graphics.DrawRectangle(stift, _band);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (AutoRubberBand && e.Button == MouseButtons.Left)
            {
                _bandStart = e.Location;
                _band = new Rectangle(e.Location, Size.Empty);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_bandStart != null)
            {
                _band = Band(_bandStart.Value, e.Location);
                Invalidate();
            }
        }

        /// <summary>
        /// Releasing the button ends the rectangle and raises RubberBand, unless nothing was drawn.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (_bandStart == null)
                return;
            _band = Band(_bandStart.Value, e.Location);
            _bandStart = null;
            Invalidate();
            if (_band.Width < 1 || _band.Height < 1)
                return;
            RubberBandLeft = _band.Left;
            RubberBandTop = _band.Top;
            RubberBandWidth = _band.Width;
            RubberBandHeight = _band.Height;
            RubberBand?.Invoke(this, EventArgs.Empty);
        }

        private static Rectangle Band(Point a, Point b)
        {
            return Rectangle.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (Alle)
                    Alle.Remove(_nummer);
                _bild?.Dispose();
                _bild = null;
            }
            base.Dispose(disposing);
        }
    }
}
