/*
 * Drives the WinForms scan control through loading, rotating, cropping, appending, acquiring and
 * saving, then checks the saved files' paths, formats, sizes and pixel colours. Bild writes a 400
 * x 300 JPEG that is red on the left and blue on the right, so orientation and cropping can be
 * read back from colours. Maus calls the control's protected mouse handlers to draw a crop
 * rectangle without real input. Only the first test shows the control in a form; the others use it
 * on its own.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Prilaria.Dokumentscan.WinForms;
using Xunit;

namespace Backend.Tests
{
    // WfScanControl is a WinForms control: these tests need a display (xvfb-run under Mono).
    public class DokumentscanTests
    {
        // Left half red, right half blue.
        private static string Bild(string name)
        {
            // A new GUID in each name keeps repeated or parallel runs from writing the same file.
            var pfad = Path.Combine(Path.GetTempPath(), name + Guid.NewGuid().ToString("N") + ".jpg");
            using (var bild = new Bitmap(400, 300))
            {
                using (var g = Graphics.FromImage(bild))
                {
                    g.Clear(Color.Blue);
                    // Fills x 0 to 200 over the full height, which is the left half of the
                    // 400-pixel width.
                    g.FillRectangle(Brushes.Red, 0, 0, 200, 300);
                }
                bild.Save(pfad, ImageFormat.Jpeg);
            }
            return pfad;
        }

        private static void Maus(Control control, string ereignis, int x, int y)
        {
            // OnMouseDown and OnMouseUp are protected on Control, so they are looked up with
            // NonPublic and invoked directly; coordinates are client pixels of the target control.
            typeof(Control).GetMethod(ereignis, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        [Fact]
        public void Bild_gedreht_zugeschnitten_und_als_Jpeg_und_Tif_gespeichert()
        {
            using (var form = new Form { ClientSize = new Size(800, 450) })
            {
                var scan = new WfScanControl { Dock = DockStyle.Fill };
                form.Controls.Add(scan);
                form.Show();
                scan.Init();
                bool zugeschnitten = false;
                // Records that the crop actually finished; it should fire after the mouse-up
                // below.
                scan.CroppedEvent += (s, e) => zugeschnitten = true;
                var bild = Bild("scan");
                scan.LoadPic(bild, 0, 0, 1);
                scan.FitDoc(false); // 600 x 450 on screen
                scan.Rotate(false); // 300 x 400 pixels, red on top, 450 x 600 on screen
                scan.Crop(true);
                // Traced at the display scale of 1.5 (300 x 400 shown as 450 x 600): the drag
                // spans 225 x 150 screen pixels, which is 150 x 100 image pixels. The asserted
                // colours match image rows 160 to 260, whose top 40 rows are red and the rest
                // blue.
                Maus(scan.Controls[0], "OnMouseDown", 30, 240);
                Maus(scan.Controls[0], "OnMouseUp", 255, 390);

                var ziel = Path.ChangeExtension(bild, null) + "_neu";
                // Without the flag Save writes a JPEG; with true it writes a TIF. Each call adds
                // its own extension to ziel.
                var jpeg = scan.Save(ziel);
                var tif = scan.Save(ziel, true);

                Assert.True(zugeschnitten);
                Assert.Equal(ziel + ".jpg", jpeg.Path);
                Assert.Equal(ziel + ".tif", tif.Path);
                foreach (var pfad in new[] { jpeg.Path, tif.Path })
                    using (var gespeichert = new Bitmap(pfad))
                    {
                        // Both files must hold the same 150 x 100 crop. JPEG colours are lossy, so
                        // channels are compared against a threshold of 200, not exact values.
                        Assert.Equal(new Size(150, 100), gespeichert.Size);
                        Assert.True(gespeichert.GetPixel(75, 10).R > 200);
                        Assert.True(gespeichert.GetPixel(75, 90).B > 200);
                    }
            }
        }

        [Fact]
        public void Schwarzweiss_Seite_wird_als_1bit_Tif_gespeichert()
        {
            using (var scan = new WfScanControl())
            {
                var bild = Bild("sw");
                // The second argument is 1 here and 0 elsewhere. Per the test name, it marks a
                // black-and-white page, and Save then picks TIF with no TIF flag.
                scan.LoadPic(bild, 1, 0, 1);
                var gespeichert = scan.Save(Path.ChangeExtension(bild, null));

                Assert.Equal(Path.ChangeExtension(bild, ".tif"), gespeichert.Path);
                // The page's BitsPerSample tag (258); System.Drawing under Mono reads every TIF page as colour.
                var tif = File.ReadAllBytes(gespeichert.Path);
                // In a TIFF, bytes 4 to 7 hold the offset of the first directory. The directory
                // starts with a 2-byte entry count, so +2 reaches the first 12-byte entry.
                // BitConverter reads little-endian here, matching a little-endian file.
                int eintrag = BitConverter.ToInt32(tif, 4) + 2;
                // Each entry begins with its 2-byte tag, so stepping by 12 visits the tags in
                // turn.
                while (BitConverter.ToUInt16(tif, eintrag) != 258)
                    eintrag += 12;
                // A single SHORT value is stored inline at entry offset 8, so 1 means one bit per
                // sample.
                Assert.Equal(1, BitConverter.ToUInt16(tif, eintrag + 8));
            }
        }

        [Fact]
        public void Speichern_unter_anderem_Pfad_nach_Anhaengen_beginnt_ein_neues_Dokument()
        {
            using (var scan = new WfScanControl())
            {
                var bild = Bild("neu");
                scan.LoadPic(bild, 0, 0, 1);
                // Appends the page to a multi-page file at that path. Saving later under a
                // different name must not add to it; it starts a fresh single-page JPEG, as the
                // expected .jpg shows.
                scan.Append(Path.ChangeExtension(bild, null) + "_mehrseitig");
                var ziel = Path.ChangeExtension(bild, null) + "_einzeln";
                var gespeichert = scan.Save(ziel);

                Assert.Equal(ziel + ".jpg", gespeichert.Path);
            }
        }

        [Fact]
        public void Scannen_holt_die_Seiten_aus_dem_Scanner_Ordner_und_speichert_sie_als_Tif()
        {
            // The TWAIN stand-in's source: the image files in "Scanner" beside the program, in name order.
            var ordner = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scanner");
            Directory.CreateDirectory(ordner);
            // The folder sits beside the test binaries and would feed later runs, so it is deleted
            // in finally even when an assertion fails.
            try
            {
                // Pages are read in name order: seite1 (400 x 300) comes first and seite2 (200 x
                // 100) second, which the frame sizes below check.
                File.Copy(Bild("seite"), Path.Combine(ordner, "seite1.jpg"));
                using (var zweite = new Bitmap(200, 100))
                    zweite.Save(Path.Combine(ordner, "seite2.png"), ImageFormat.Png);
                using (var scan = new WfScanControl())
                {
                    scan.Init();
                    bool keinScanner = false;
                    // Must stay false: acquiring found the Scanner folder as its source.
                    scan.NoScannerEvent += (s, e) => keinScanner = true;
                    var ziel = Path.Combine(Path.GetTempPath(), "scan" + Guid.NewGuid().ToString("N"));

                    scan.TwainAcquire();
                    scan.Append(Path.Combine(ziel, "fehlt", "x")); // no such folder: the first page stays
                    scan.Append(ziel); // saves the first page, scans the second
                    var gespeichert = scan.Save(ziel);

                    Assert.False(keinScanner);
                    Assert.Equal(ziel + ".tif", gespeichert.Path);
                    using (var tif = Image.FromFile(gespeichert.Path))
                    {
                        // Two frames show that both pages were collected into one TIF even though
                        // an append failed in between.
                        Assert.Equal(2, tif.GetFrameCount(FrameDimension.Page));
                        Assert.Equal(new Size(400, 300), tif.Size);
                        tif.SelectActiveFrame(FrameDimension.Page, 1);
                        Assert.Equal(new Size(200, 100), tif.Size);
                    }
                }
            }
            finally
            {
                Directory.Delete(ordner, true);
            }
        }
    }
}
