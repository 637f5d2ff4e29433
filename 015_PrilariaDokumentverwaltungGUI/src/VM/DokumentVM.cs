/*
 * Wraps one Dokument for the document views: the file path is stored in its ContainerEpaDokument,
 * each assignment rebuilds a preview image, and selection changes are announced through an event.
 */
using Prilaria.Common;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.Logic;
using Prilaria.Dokumentverwaltung.Logic.Contract;
using Prilaria.TI.Konnektor;
using Dokument = Prilaria.Dokumentverwaltung.DataClasses.Dokument;
using System;
using System.IO;
using System.Web;
using System.Windows.Media.Imaging;

namespace Prilaria.Dokumentverwaltung.GUI.VM
{
    public class DokumentVM : BindableBase
    {
        private bool _isSelected;

        public event EventHandler<bool>? SelectedChangedEvent;

        public DokumentVM() 
        {
            this.Dokument = new Dokument() { ContainerEpaDokument = new ContainerEpaDokument()};
        }

        public Dokument Dokument { get; set; }

        public string DateiPfad
        {
            get => Dokument.ContainerEpaDokument.Dateipfad;
            set
            {
                Dokument.ContainerEpaDokument.Dateipfad = value;
                this.ExtractFileIcon();
                RaisePropertyChanged(nameof(DateiPfad));
            }
        }

        /// <summary>
        /// Files whose name maps to an image/ MIME type, or whose extension is exactly lowercase
        /// .webp, are decoded as bitmaps (scan.png maps to image/png); any other file shows its
        /// associated shell icon. The path must be absolute, as it becomes a Uri.
        /// </summary>
        private void ExtractFileIcon()
        {
            if (DateiPfad == null)
            {
                return;
            }
            if (MimeMapping.GetMimeMapping(Path.GetFileName(DateiPfad))!.StartsWith("image/") || Path.GetExtension(DateiPfad) == ".webp"
                
                )
            {
                // OnLoad decodes the whole image into memory at creation.
                DokumentVorschau = BitmapFrame.Create(new Uri(DateiPfad), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
            else
            {
                this.DokumentVorschau = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                            System.Drawing.Icon.ExtractAssociatedIcon(DateiPfad)!.Handle,
                            System.Windows.Int32Rect.Empty,
                            System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }

            // DokumentVorschau is a plain auto-property, so its change is announced here.
            this.RaisePropertyChanged(nameof(DokumentVorschau));
        }

        public object? DokumentVorschau { get; set; }

        public string DateiName
        {
            get
            {
                if (String.IsNullOrWhiteSpace(DateiPfad))
                {
                    return String.Empty;
                }
                return Path.GetFileName(DateiPfad);
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Fires on every assignment, even when the value is unchanged, and always passes
                // true, so the argument does not tell selection from deselection.
                SetProperty(ref _isSelected, value);
                this.SelectedChangedEvent?.Invoke(this, true);
            }
        }

    }

}
