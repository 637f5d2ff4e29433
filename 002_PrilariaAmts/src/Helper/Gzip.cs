/*
 * Measures how many bytes an XML string takes after gzip compression, encoded as ISO-8859-15; the
 * compressed data itself is discarded.
 */
using System.IO;
using System.IO.Compression;
using System.Text;


namespace Prilaria.Amts.Helper {
  class Gzip {

    public static int GibGroesseKomprimiert(string xml) {
      int GespeicherteGroesse = -1;
      // Empty input returns 0 without compressing; null input throws.
      if (xml.Length == 0) {
        return 0;
      }

      GZipStream Kompritionsstrom = null;
      MemoryStream ms = null;
      try {
        byte[] TextByteArray = System.Text.Encoding.GetEncoding("ISO-8859-15").GetBytes(xml);
        ms = new MemoryStream();
        Kompritionsstrom = new GZipStream(ms, CompressionMode.Compress);
          Kompritionsstrom.Write(TextByteArray, 0, TextByteArray.Length);
          // Closing writes the gzip trailer into ms before it is measured; ToArray still works on
          // a closed MemoryStream.
          Kompritionsstrom.Close();
          GespeicherteGroesse = ms.ToArray().Length;
      } finally {
        if (Kompritionsstrom != null) {
          Kompritionsstrom.Close();
        }
        if (ms != null) {
          ms.Close();
        }
      }
      return GespeicherteGroesse;
    }

  }
}
