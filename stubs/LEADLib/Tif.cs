// Part of the LEADTOOLS stand-in (AxLEADLib.AxLEAD): writes uncompressed TIF pages with 1, 8 or 24 bits per pixel,
// adds pages to an existing TIF, and reads a TIF page's bits per pixel. System.Drawing under Mono can write neither
// 1-bit nor multi-page TIF, and reads every TIF page as colour.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace AxLEADLib
{
    internal static class Tif
    {
        /// <summary>
        /// Turns a colour page into grey (bits 2..8) or black and white (bits 1) in place; more bits leave it.
        /// </summary>
        internal static void Umwandeln(Bitmap bild, short bits)
        {
            if (bits > 8)
                return;
            var pixel = Lies(bild, out int breite);
            for (int y = 0; y < bild.Height; y++)
                for (int i = y * breite; i < y * breite + bild.Width * 4; i += 4)
                {
                    var grau = Grau(pixel, i);
                    pixel[i] = pixel[i + 1] = pixel[i + 2] = bits == 1 ? (grau < 128 ? (byte)0 : (byte)255) : grau;
                }
            var daten = bild.LockBits(new Rectangle(Point.Empty, bild.Size), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(pixel, 0, daten.Scan0, pixel.Length);
            bild.UnlockBits(daten);
        }

        /// <summary>
        /// Writes the page as the only page of the file, or with anhaengen as a new last page of an existing file.
        /// </summary>
        internal static void Schreibe(string pfad, Bitmap bild, short bits, bool anhaengen)
        {
            bits = bits == 1 ? (short)1 : bits <= 8 ? (short)8 : (short)24;
            var pixel = Lies(bild, out int breite);
            int zeile = (bild.Width * bits + 7) / 8;
            var seite = new byte[zeile * bild.Height];
            for (int y = 0; y < bild.Height; y++)
                for (int x = 0; x < bild.Width; x++)
                {
                    int i = y * breite + x * 4;
                    if (bits == 24)
                    {
                        seite[y * zeile + x * 3] = pixel[i + 2];
                        seite[y * zeile + x * 3 + 1] = pixel[i + 1];
                        seite[y * zeile + x * 3 + 2] = pixel[i];
                    }
                    else if (bits == 8)
                        seite[y * zeile + x] = Grau(pixel, i);
                    else if (Grau(pixel, i) >= 128)
                        seite[y * zeile + x / 8] |= (byte)(0x80 >> (x % 8));
                }

            using (var datei = new FileStream(pfad, anhaengen ? FileMode.OpenOrCreate : FileMode.Create, FileAccess.ReadWrite))
            using (var leser = new BinaryReader(datei))
            using (var schreiber = new BinaryWriter(datei))
            {
                // zeiger is where the offset of the new page's directory goes: the header, or the last page's link.
                long zeiger = 4;
                if (datei.Length == 0)
                {
                    schreiber.Write(new byte[] { (byte)'I', (byte)'I', 42, 0, 0, 0, 0, 0 });
                }
                else
                {
                    if (leser.ReadUInt16() != 0x4949 || leser.ReadUInt16() != 42)
                        throw new InvalidDataException(pfad + " ist keine TIF-Datei, an die angehängt werden kann.");
                    for (uint ifd = leser.ReadUInt32(); ifd != 0; ifd = leser.ReadUInt32())
                    {
                        datei.Position = ifd;
                        zeiger = ifd + 2 + 12 * leser.ReadUInt16();
                        datei.Position = zeiger;
                    }
                }
                datei.Seek(0, SeekOrigin.End);
                uint datenStart = (uint)datei.Position;
                schreiber.Write(seite);
                if (datei.Position % 2 == 1)
                    schreiber.Write((byte)0);
                uint bitsStart = (uint)datei.Position;
                for (int i = 0; i < 3; i++)
                    schreiber.Write((ushort)8);
                uint ifdStart = (uint)datei.Position;
                schreiber.Write((ushort)9);
                Eintrag(schreiber, 256, 4, 1, (uint)bild.Width);
                Eintrag(schreiber, 257, 4, 1, (uint)bild.Height);
                Eintrag(schreiber, 258, 3, bits == 24 ? 3u : 1u, bits == 24 ? bitsStart : (uint)bits);
                Eintrag(schreiber, 259, 3, 1, 1);
                Eintrag(schreiber, 262, 3, 1, bits == 24 ? 2u : 1u);
                Eintrag(schreiber, 273, 4, 1, datenStart);
                Eintrag(schreiber, 277, 3, 1, bits == 24 ? 3u : 1u);
                Eintrag(schreiber, 278, 4, 1, (uint)bild.Height);
                Eintrag(schreiber, 279, 4, 1, (uint)seite.Length);
                schreiber.Write(0u);
                datei.Position = zeiger;
                schreiber.Write(ifdStart);
            }
        }

        /// <summary>
        /// Bits per pixel of page seite (0 is the first), or null if the data are no TIF or have no such page.
        /// </summary>
        internal static short? Bits(byte[] daten, int seite)
        {
            bool intel = daten.Length > 8 && daten[0] == 'I' && daten[1] == 'I';
            if (!intel && !(daten.Length > 8 && daten[0] == 'M' && daten[1] == 'M'))
                return null;
            Func<long, int> u16 = p => intel ? daten[p] | daten[p + 1] << 8 : daten[p] << 8 | daten[p + 1];
            Func<long, long> u32 = p => intel ? (uint)(u16(p) | u16(p + 2) << 16) : (uint)(u16(p) << 16 | u16(p + 2));
            long ifd = u32(4);
            for (int i = 0; i < seite && ifd != 0; i++)
                ifd = u32(ifd + 2 + 12 * u16(ifd));
            if (ifd == 0)
                return null;
            int bitsProKanal = 1, kanaele = 1;
            for (long e = ifd + 2; e < ifd + 2 + 12 * u16(ifd); e += 12)
            {
                if (u16(e) == 258)
                    bitsProKanal = u32(e + 4) <= 2 ? u16(e + 8) : u16(u32(e + 8));
                else if (u16(e) == 277)
                    kanaele = u16(e + 8);
            }
            return (short)(bitsProKanal * kanaele);
        }

        private static void Eintrag(BinaryWriter schreiber, ushort tag, ushort typ, uint anzahl, uint wert)
        {
            schreiber.Write(tag);
            schreiber.Write(typ);
            schreiber.Write(anzahl);
            schreiber.Write(wert);
        }

        private static byte[] Lies(Bitmap bild, out int breite)
        {
            var daten = bild.LockBits(new Rectangle(Point.Empty, bild.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            var pixel = new byte[daten.Stride * bild.Height];
            Marshal.Copy(daten.Scan0, pixel, 0, pixel.Length);
            bild.UnlockBits(daten);
            breite = daten.Stride;
            return pixel;
        }

        private static byte Grau(byte[] bgr, int i)
        {
            return (byte)((bgr[i + 2] * 299 + bgr[i + 1] * 587 + bgr[i] * 114) / 1000);
        }
    }
}
