/*
 * Defines media type strings for the document formats handled and maps each of them to a file
 * extension, so stored or exported content can be given a name that matches its type.
 */
namespace Prilaria.TI.Konnektor
{
    //https://www.iana.org/assignments/media-types/media-types.xhtml
    public static class MimeTypen
    {

        public const string pdf = "application/pdf";
        public const string jpeg = "image/jpeg";
        public const string tiff = "image/tiff";
        public const string png = "image/png";
        public const string text = "text/plain";
        public const string rtf = "text/rtf";
        public const string word = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
        public const string excel = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
        public const string odt = "application/vnd.oasis.opendocument.text";
        public const string ods = "application/vnd.oasis.opendocument.spreadsheet";
        public const string xml = "application/xml";
        public const string hl7 = "application/hl7-v3";
        public const string pkcs7 = "application/pkcs7-mime";
        public const string fhir = "application/fhir+xml";


        /// <summary>
        /// Returns the extension without a leading dot by exact, case-sensitive comparison against
        /// the constants above; for example "image/tiff" gives "tif", and "image/jpeg" gives
        /// "jpeg", not "jpg".
        /// </summary>
        public static string Dateiendung(string mime)
        {
            var endung = "";
            switch (mime)
            {
                case pdf:
                    endung = "pdf";
                    break;
                case jpeg:
                    endung = "jpeg";
                    break;
                case tiff:
                    endung = "tif";
                    break;
                case png:
                    endung = "png";
                    break;
                case text:
                    endung = "txt";
                    break;
                case rtf:
                    endung = "rtf";
                    break;
                case word:
                    endung = "docx";
                    break;
                case excel:
                    endung = "xlsx";
                    break;
                case odt:
                    endung = "odt";
                    break;
                case ods:
                    endung = "ods";
                    break;
                // Plain XML, HL7 v3 and FHIR XML all share the xml extension, so the extension
                // alone cannot tell them apart afterwards.
                case xml:
                case hl7:
                case fhir:
                    endung = "xml";
                    break;
                case pkcs7:
                    endung = "p7m";
                    break;
                // Unknown types, differently cased input, types carrying parameters such as a
                // charset, and null all fall through to the generic dat extension.
                default:
                    endung = "dat";
                    break;

            }
            return endung;
        }
    }
}
