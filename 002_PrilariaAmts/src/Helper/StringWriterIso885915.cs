/*
 * A StringWriter that reports ISO-8859-15 as its Encoding instead of UTF-16; the text stays in the
 * StringBuilder.
 */
using System.Text;
using System.IO;

namespace Prilaria.Amts.Helper {
  internal class StringWriterIso885915 : StringWriter {
    public StringWriterIso885915(StringBuilder sb)
      : base(sb) {

    }

    public override Encoding Encoding {
      get { return System.Text.Encoding.GetEncoding("ISO-8859-15"); }
    }
  }
}
