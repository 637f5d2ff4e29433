/*
 * A WinForms user control that scans pages from a TWAIN source into a LEAD ActiveX control, fits
 * them to the view, and lets the user rotate, zoom and crop them before saving. IniHelper and
 * Station must be set before Init, which hooks the rubber-band crop handler and reads the stored
 * TWAIN source name; TwainSelect writes that name back. A second LEAD control keeps a copy of the
 * bitmap so that a crop can be undone. Save picks the file format from the bit depth and from
 * whether pages are appended. Append saves into the current document, counts the page and scans
 * the next one.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LEADLib;

namespace Prilaria.Dokumentscan.WinForms
{
    public class WfScanControl : UserControl
    {
        #region private Instanzvariablen

        /// <summary>
        /// These are passed as the format argument of the LEAD Save call: the first for 1-bit
        /// pages, the other two for the TIFF and JPEG branches of SaveColorOrGrey.
        /// </summary>
        private const short FormatSchwarzWeiss = 29;
        private const short FormatTif = 22;
        private const short FormatJpeg = 21;
        /// <summary>
        /// Flag argument passed to every Rotate call.
        /// </summary>
        private const short RotateFlags = 1;

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Settings of the page last stored by Append. Together with _gespeicherteSeitenZahl it
        /// decides in SaveMode whether the next save appends to that file. Save clears both when it
        /// is given a different base path.
        /// </summary>
        private SaveSettings _aktuellesDokument;
        /// <summary>
        /// Number of pages stored through Append since the last reset in Save.
        /// </summary>
        private int _gespeicherteSeitenZahl;
        /// <summary>
        /// TWAIN source name read in Init or set by TwainSelect. TwainAcquire looks for it among
        /// the enumerated sources, and a null or blank value makes it open the selection dialog.
        /// </summary>
        private string _twainTreiber;

        #endregion

        #region public Ereignisse

        /// <summary>
        /// Raised by TwainAcquire when no TWAIN source is available; that call then returns 0
        /// without scanning.
        /// </summary>
        public event EventHandler NoScannerEvent;

        #endregion

        #region Designer

        public WfScanControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// axLEAD1 fills the control, and every image operation acts on it. axLEADcopy only keeps a
        /// copy of its bitmap, which UndoCrop restores.
        /// </summary>
        private AxLEADLib.AxLEAD axLEAD1;
        private AxLEADLib.AxLEAD axLEADcopy;

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(WfScanControl));
            this.axLEAD1 = new AxLEADLib.AxLEAD();
            this.axLEADcopy = new AxLEADLib.AxLEAD();
            ((System.ComponentModel.ISupportInitialize)(this.axLEAD1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.axLEADcopy)).BeginInit();
            this.SuspendLayout();
            // 
            // axLEAD1
            // 
            this.axLEAD1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axLEAD1.Location = new System.Drawing.Point(0, 0);
            this.axLEAD1.Name = "axLEAD1";
            this.axLEAD1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axLEAD1.OcxState")));
            this.axLEAD1.TabIndex = 0;
            // 
            // axLEADcopy
            // 
            this.axLEADcopy.Location = new System.Drawing.Point(0, 0);
            this.axLEADcopy.Name = "axLEADcopy";
            this.axLEADcopy.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axLEADcopy.OcxState")));
            this.axLEADcopy.TabIndex = 1;
            // 
            // WfScanControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.axLEAD1);
            this.Controls.Add(this.axLEADcopy);
            this.Name = "WfScanControl";
            this.Size = new System.Drawing.Size(800, 450);
            ((System.ComponentModel.ISupportInitialize)(this.axLEAD1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.axLEADcopy)).EndInit();
            this.ResumeLayout(false);

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region öffentliche Eigenschaften

        private LEADLib.SaveModifyConstants SaveMode
        {
            get
            {
                // Appends only after Append has counted at least one page and the current document
                // has a path; otherwise the save overwrites. Example: the first Append saves with
                // count 0, so it overwrites. The second Append finds count 1 and appends to the
                // same file.
                if (_gespeicherteSeitenZahl > 0 && _aktuellesDokument != null && !string.IsNullOrEmpty(_aktuellesDokument.Path))
                {
                    return LEADLib.SaveModifyConstants.SAVE_APPEND;
                }
                return LEADLib.SaveModifyConstants.SAVE_OVERWRITE;
            }
        }

        /// <summary>
        /// Der IniHelper muss zugewiesen werden bevor Init aufgerufen wird!
        /// </summary>
        public IniHelfer IniHelper { get; set; }

        /// <summary>
        /// Muss zugewiesen werden bevor Init aufgerufen wird!
        /// </summary>
        public string Station { private get; set; }

        #endregion

        #region öffentliche Methoden

        /// <summary>
        /// Bild laden
        /// </summary>
        /// <param name="pszName"></param>
        /// <param name="iBitsPerPixel"></param>
        /// <param name="lPage"></param>
        /// <param name="lPages"></param>
        /// <returns></returns>
        public short LoadPic(string pszName, short iBitsPerPixel, int lPage, int lPages)
        {
            // Forwards every argument unchanged to the LEAD Load call and returns its result code.
            // No fitting to the view happens here, unlike after a scan.
            return axLEAD1.Load(pszName, iBitsPerPixel, lPage, lPages);
        }

        /// <summary>
        /// Twainscanner auswählen
        /// </summary>
        /// <returns></returns>
        public short TwainSelect()
        {
            // Stays 0 if the selection dialog throws; the exception is only written to the
            // console.
            short ret = 0;
            try
            {
                ret = axLEAD1.TwainSelect(axLEAD1.hWnd);
            }
            catch (Exception)
            {
                Console.WriteLine("Oh, oh..");
            }

            // Runs even after a failed dialog. It stores the current source name in section
            // "<Station>-SysOptions" under the key Init reads. Without IniHelper or Station the
            // name is neither stored nor kept in _twainTreiber.
            if (IniHelper != null && !string.IsNullOrWhiteSpace(Station))
            {
                IniHelper.WriteValue(Station + "-SysOptions", "Twain-Treiber", axLEAD1.TwainSourceName);
                _twainTreiber = axLEAD1.TwainSourceName;
            }
            return ret;
        }

        /// <summary>
        /// TwainScanner Seite einlesen
        /// </summary>
        /// <returns></returns>
        public short TwainAcquire()
        {
            // Copies the current bitmap to axLEADcopy, empties axLEAD1 and copies it back, so that
            // axLEADcopy holds the last image before a new page is acquired.
            axLEADcopy.Bitmap = axLEAD1.Bitmap;
            axLEAD1.Bitmap = 0; // Bitmap leeren
            axLEAD1.Bitmap = axLEADcopy.Bitmap;

            // Without any TWAIN source the method raises NoScannerEvent and returns 0.
            if (axLEAD1.IsTwainAvailable(axLEAD1.hWnd))
            {
                // With no remembered source the user picks one. Otherwise the remembered name must
                // exactly match an enumerated entry, or the selection dialog is shown.
                if (string.IsNullOrWhiteSpace(_twainTreiber))
                    TwainSelect();
                else
                {
                    bool istTreiberVorhanden = false;
                    // Enumeration fills TwainSourceCount and TwainSourceList, which the loop
                    // reads.
                    axLEAD1.TwainEnumSources(axLEAD1.hWnd);
                    for (int i = 0; i < axLEAD1.TwainSourceCount; i++)
                    {
                        string entry = axLEAD1.get_TwainSourceList(((short)i));
                        if (entry == _twainTreiber)
                        {
                            axLEAD1.TwainSourceName = entry;
                            istTreiberVorhanden = true;
                            break;
                        }
                    }
                    if(!istTreiberVorhanden)
                        TwainSelect();
                }

                short ret = 0;
                try
                {
                    // A successful scan is fitted into the view. If acquisition throws, FitDoc is
                    // skipped, the result stays 0 and the error only goes to the console.
                    ret = axLEAD1.TwainAcquire(axLEAD1.hWnd);

                    FitDoc(false);
                }
                catch (COMException ex)
                {
                    Console.WriteLine("Oh, oh.." + ex);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Oh, oh.." + ex);
                }
                return ret;
            }
            NoScannerEvent?.Invoke(this, EventArgs.Empty);
            return 0;
        }

        /// <summary>
        /// Spiegeln (entlang der horizontalen Achse)
        /// </summary>
        public void Flip()
        {
            axLEAD1.Flip();
        }

        /// <summary>
        /// Dreht das Dokument im Spiegel um 180 Grad
        /// </summary>
        public void Reverse()
        {
            axLEAD1.Reverse();
        }

        /// <summary>
        /// Rotiert das Dokument
        /// </summary>
        /// <param name="left"></param>
        public void Rotate(bool left)
        {
            // The display size is taken before rotating and written back with width and height
            // exchanged, so the page keeps its scale with its sides swapped; for example a 600×800
            // display becomes 800×600. Passing true for left selects the negative angle.
            var width = axLEAD1.DstWidth;
            var height = axLEAD1.DstHeight;

            axLEAD1.Rotate(left ? -9000 : 9000, RotateFlags, 0);
            axLEAD1.DstWidth = height;
            axLEAD1.DstHeight = width;
            axLEAD1.DstClipHeight = width;
            axLEAD1.DstClipWidth = height;
        }

        /// <summary>
        /// Anzeige des Dokumentes im vorhandenen Anzeigefenster
        /// </summary>
        public void FitDoc(bool max)
        {
            // Bei hochgeladenen Bildern kommt sonst eine Exception im letzen else
            if (axLEAD1.Bitmap == 0)
                return;

            // With max, the page is scaled by the larger of the two ratios, so it fills one side
            // and may overflow the other. Otherwise the smaller ratio is used, so the whole page
            // fits. Example: a control 800×600 and a display 400×200 give a height ratio of 3 and
            // a width ratio of 2. The fitting branch uses 2, giving 800×400.
            if (max)
            {
                // Scroll-bar sizes are subtracted first so the scaled page leaves room for the
                // bars.
                int vertScrollWidth = SystemInformation.VerticalScrollBarWidth;
                int horzScrollHeight = SystemInformation.HorizontalScrollBarHeight;
                float vertRatio = ((axLEAD1.Height - horzScrollHeight) / axLEAD1.DstHeight);
                float horzRatio = ((axLEAD1.Width - vertScrollWidth) / axLEAD1.DstWidth);
                if (vertRatio > horzRatio)
                {
                    axLEAD1.DstWidth = axLEAD1.DstWidth * vertRatio;
                    axLEAD1.DstHeight = axLEAD1.DstHeight * vertRatio;
                    axLEAD1.DstClipWidth = axLEAD1.DstClipWidth * vertRatio;
                    axLEAD1.DstClipHeight = axLEAD1.DstClipHeight * vertRatio;
                }
                else
                {
                    axLEAD1.DstWidth = axLEAD1.DstWidth * horzRatio;
                    axLEAD1.DstHeight = axLEAD1.DstHeight * horzRatio;
                    axLEAD1.DstClipWidth = axLEAD1.DstClipWidth * horzRatio;
                    axLEAD1.DstClipHeight = axLEAD1.DstClipHeight * horzRatio;
                }
            }
            else
            {
                // Scaling is skipped when the height ratio is infinite, as a zero display height
                // under a positive control height gives.
                float ratio = axLEAD1.Height / axLEAD1.DstHeight;
                float ratiow = axLEAD1.Width / axLEAD1.DstWidth;
                if (!(ratio == float.PositiveInfinity || ratio == float.NegativeInfinity ||
                      ratiow == float.PositiveInfinity || ratio == float.NegativeInfinity))
                {
                    if (ratio < ratiow)
                    {
                        axLEAD1.DstWidth = axLEAD1.DstWidth * ratio;
                        axLEAD1.DstHeight = axLEAD1.DstHeight * ratio;
                        axLEAD1.DstClipWidth = axLEAD1.DstClipWidth * ratio;
                        axLEAD1.DstClipHeight = axLEAD1.DstClipHeight * ratio;
                    }
                    else
                    {
                        axLEAD1.DstWidth = axLEAD1.DstWidth * ratiow;
                        axLEAD1.DstHeight = axLEAD1.DstHeight * ratiow;
                        axLEAD1.DstClipWidth = axLEAD1.DstClipWidth * ratiow;
                        axLEAD1.DstClipHeight = axLEAD1.DstClipHeight * ratiow;
                    }
                }
            }
        }

        /// <summary>
        /// Vergrößerung oder Verkleinerung des Dokumentes
        /// </summary>
        /// <param name="prozent"></param>
        public void Zoom(float prozent)
        {
            // Without a bitmap there is nothing to scale.
            if (axLEAD1.Bitmap == 0)
                return;

            // The percentage is relative to the current size, so 10 multiplies every display
            // dimension by 1.1 and -10 by 0.9. Calls compound: +10 then -10 leaves 0.99 of the
            // start, and -100 shrinks the display to zero.
            var zoomfactor = 1 + (prozent / 100);
            axLEAD1.DstWidth *= zoomfactor;
            axLEAD1.DstHeight *= zoomfactor;
            axLEAD1.DstClipWidth *= zoomfactor;
            axLEAD1.DstClipHeight *= zoomfactor;
        }

        public bool IsPicturePresent()
        {
            // A bitmap handle of 0 means no image, the same test FitDoc and Zoom use.
            return axLEAD1.Bitmap != 0;
        }

        public void Init()
        {
            axLEAD1.ScaleMode = 3; // rucksetzen des Scallengmodus // Damit die richtigen Koordinaten für Cropping nutzte gewählt werden können.

            // Each Init call adds one more subscription, so the crop handler runs once for every
            // Init call made.
            axLEAD1.RubberBand += AxLEAD1_RubberBand;
            // Without IniHelper or Station no source is remembered, so the first TwainAcquire
            // opens the selection dialog.
            _twainTreiber = IniHelper == null || string.IsNullOrWhiteSpace(Station) ? null : IniHelper.ReadValue(Station + "-SysOptions", "Twain-Treiber");
        }

        /// <summary>
        /// Zuschneidefunktion im Dokumentfenster
        /// </summary>
        /// <param name="activate"></param>
        public void Crop(bool activate)
        {
            // Turning this on lets the user drag a rubber band, and finishing the drag runs
            // AxLEAD1_RubberBand. Turning it off stops that and resets the mouse pointer.
            if (activate)
            {
                axLEAD1.AutoRubberBand = true;
                axLEAD1.MousePointer = 2;
            }
            else
            {
                axLEAD1.AutoRubberBand = false;
                axLEAD1.MousePointer = 1;
            }
        }

        #endregion

        #region öffentliche Ereignisse

        /// <summary>
        /// Raised after AxLEAD1_RubberBand has trimmed the bitmap and reshaped the display.
        /// </summary>
        public event EventHandler CroppedEvent;

        #endregion

        #region Ereignisbehandlung

        private void AxLEAD1_RubberBand(object sender, EventArgs e)
        {
            axLEADcopy.Bitmap = 0;
            axLEADcopy.Bitmap = axLEAD1.Bitmap; // UndoCrop benötigt die Informationen auf dem X-Copy.


            // The dragged rectangle's aspect ratio in display units; the display is reshaped to it
            // after trimming.
            float seitenverhaeltnis = axLEAD1.RubberBandWidth / axLEAD1.RubberBandHeight;
            float seitenverhaeltnisInvers = axLEAD1.RubberBandHeight / axLEAD1.RubberBandWidth;
            // Converts the band from display to bitmap pixels by the bitmap-to-display scale,
            // after subtracting the display origin. Example: a bitmap 2000 wide shown 500 wide at
            // DstLeft 10, with the band at left 110 and width 100, gives left (110−10)×4 = 400 and
            // width 400.
            var gewaehltBreite = axLEAD1.RubberBandWidth * (axLEAD1.BitmapWidth / axLEAD1.DstWidth);
            var gewaehltHoehe = axLEAD1.RubberBandHeight * (axLEAD1.BitmapHeight / axLEAD1.DstHeight);
            var left = (axLEAD1.RubberBandLeft - axLEAD1.DstLeft) * (axLEAD1
                          .BitmapWidth / axLEAD1.DstWidth);
            var top = (axLEAD1.RubberBandTop - axLEAD1.DstTop) * (axLEAD1
                          .BitmapHeight / axLEAD1.DstHeight);

            axLEAD1.Trim(left, top, gewaehltBreite, gewaehltHoehe);
            // The display is then given the band's aspect ratio. If it is relatively taller, its
            // height is derived from the width; if it is wider, its width is derived from the
            // height; equal ratios change nothing. Example: band 200×100 (ratio 2) and display
            // 400×400 (ratio 1) make the height 400×0.5 = 200.
            float aktuellesSeitenverhaeltnis = axLEAD1.DstWidth / axLEAD1.DstHeight;

            if (aktuellesSeitenverhaeltnis < seitenverhaeltnis)
            {
                axLEAD1.DstHeight = axLEAD1.DstWidth * seitenverhaeltnisInvers;
                axLEAD1.DstClipHeight = axLEAD1.DstClipWidth * seitenverhaeltnisInvers;
            }

            if (seitenverhaeltnis < aktuellesSeitenverhaeltnis)
            {
                axLEAD1.DstWidth = axLEAD1.DstHeight * seitenverhaeltnis;
                axLEAD1.DstClipWidth = axLEAD1.DstClipHeight * seitenverhaeltnis;
            }
            CroppedEvent?.Invoke(this, EventArgs.Empty);
        }

        // Crop undo
        public void UndoCrop()
        {
            // Zurückschreiben = RückgangigMachen
            axLEAD1.Bitmap = axLEADcopy.Bitmap;
            // Restores the bitmap last copied to axLEADcopy by a crop or by TwainAcquire. The
            // display size is left as it is.
            axLEAD1.Bitmap = axLEADcopy.Bitmap;
        }

        #endregion


        #region public Methods

        /// <summary>
        /// Scannen auf festen Namen
        /// </summary>
        /// <param name="pathWithoutExtension"></param>
        /// <param name="multiPage"></param>
        public SaveSettings Save(string pathWithoutExtension, bool multiPage = false)
        {
            // A base path other than the current document's path without its extension starts a
            // new document. The count and the current document are cleared, so SaveMode
            // overwrites. Example: with scan\a.tif current, saving to scan\b resets, while scan\a
            // keeps appending.
            try
            {
                if (_aktuellesDokument != null && !string.IsNullOrEmpty(_aktuellesDokument.Path) && pathWithoutExtension != Path.Combine(Path.GetDirectoryName(_aktuellesDokument.Path), Path.GetFileNameWithoutExtension(_aktuellesDokument.Path)))
                {
                    _gespeicherteSeitenZahl = 0;
                    _aktuellesDokument = null;
                }
                // 1-bit pages always go to TIFF through SaveBlackWhite, which ignores multiPage.
                // Every other depth goes to SaveColorOrGrey. Any exception is logged and null is
                // returned, which Append treats as a failed save.
                if (axLEAD1.BitmapBits == 1)
                {
                    return SaveBlackWhite(pathWithoutExtension);
                }
                return SaveColorOrGrey(pathWithoutExtension, multiPage);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Oh, oh.. " + ex);
            }

            return null;
        }

        private SaveSettings SaveBlackWhite(string pathWithoutExtension)
        {
            const int quality = 0;
            const short bitPerPixel = 1;
            const short format = FormatSchwarzWeiss;
            // SaveMode decides whether this page is appended to the file or overwrites it.
            axLEAD1.Save(pathWithoutExtension + ".tif", format, bitPerPixel, quality, (short)SaveMode);

            return new SaveSettings
            {
                Format = (FileConstants)format,
                BitPerPixel = bitPerPixel,
                Path = pathWithoutExtension + ".tif",
                Quality = quality
            };
        }

        private SaveSettings SaveColorOrGrey(string pathWithoutExtension, bool multiPage)
        {
            // Depths up to 16 bits are saved at 8 bits with quality 255, deeper ones at 24 bits
            // with quality 128. For example, a 24-bit scan stays 24-bit and a 16-bit scan becomes
            // 8-bit.
            var bitPerPixel = (short)(axLEAD1.BitmapBits <= 16 ? 8 : 24);
            var quality = (short)(axLEAD1.BitmapBits <= 16 ? 255 : 128);

            var isMultiPage = SaveMode == LEADLib.SaveModifyConstants.SAVE_APPEND || multiPage;

            short format;
            // save settings
            bool isBestResolution = (SaveMode == SaveModifyConstants.SAVE_APPEND || isMultiPage);
            string path;
            // TIFF is used when appending or when multiPage is requested; a single overwriting
            // save goes to JPEG. Because Append passes multiPage true, even its first page, saved
            // with SAVE_OVERWRITE, becomes a .tif.
            if (isBestResolution)
            {
                path = pathWithoutExtension + ".tif";
                format = FormatTif;
            }
            else
            {
                path = pathWithoutExtension + ".jpg";
                format = FormatJpeg;
            }
            axLEAD1.Save(path, format, bitPerPixel, quality, (short)SaveMode);

            return new SaveSettings
            {
                Format = (FileConstants)FormatTif,
                BitPerPixel = bitPerPixel,
                Quality = quality,
                Path = path
            };
        }

        public void Append(string path)
        {
            // Targets the current document's base path when there is one, so later pages go to the
            // first page's file; otherwise the given path is used. Forcing multiPage makes the
            // first save a TIFF.
            SaveSettings neuername = Save(_aktuellesDokument != null && !string.IsNullOrEmpty(_aktuellesDokument.Path) ? Path.Combine(Path.GetDirectoryName(_aktuellesDokument.Path), Path.GetFileNameWithoutExtension(_aktuellesDokument.Path)) : path, true);
            // A failed save keeps the page in the control: nothing is counted and no next page is
            // scanned, so the page can be saved again.
            if (neuername == null)
                return;
            _aktuellesDokument = neuername;
            // Counting the page switches SaveMode to append from the next save on.
            _gespeicherteSeitenZahl++;
            // Scanning right away chains pages: each Append stores the page on screen and fetches
            // the next one.
            TwainAcquire();
        }

        #endregion
    }
}
