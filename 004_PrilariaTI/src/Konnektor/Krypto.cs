/*
 * Loads certificates from files and keeps a process-wide list of accepted certificates for a TLS
 * validation callback to check. Callers load a certificate with LadeZertifikat, register it with
 * hinterlegeZertifikat, and hand RemoteCertificateValidationCallback to the TLS stack.
 * Registration has to happen before the handshake, because the callback only reads the shared
 * static list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Prilaria.TI.Konnektor
{
    public class Krypto
    {
        public enum AuthLevel { Stufe1, Stufe2, Stufe3, Stufe4 }

        /// <summary>
        /// Shared by all callers and created on the first registration; it stays null until then.
        /// </summary>
        private static List<System.Security.Cryptography.X509Certificates.X509Certificate> _lstCert;

        /// <summary>
        /// Matches the RemoteCertificateValidationCallback delegate of System.Net.Security. With no
        /// policy errors the certificate is accepted directly. Otherwise it is accepted only if it
        /// is in the registered list, and Contains decides this through X509Certificate.Equals,
        /// which compares issuer and serial number. Both outcomes log the served serial next to all
        /// registered serials.
        /// </summary>
        public static bool RemoteCertificateValidationCallback(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            bool result = false;

            if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
            {
                Logger.Write("RemoteCertificateValidationCallback() liefert true, SslPolicyErrors.None", LogLevel.Debug);
                result = true;
            }
            else if (certificate == null)
            {
                Logger.Write("Vom Konnektor erhaltenes Zertifikat ist null.", LogLevel.Fehler);
            }
            else if (_lstCert == null || _lstCert.Count < 0)
            {
                Logger.Write("Im Kontext angegebenes Zertifikat ist null.", LogLevel.Fehler);
            }
            else
            {
                if (_lstCert.Contains(certificate))
                {
                    result = true;
                    string serials = string.Join(", ", _lstCert.Select(a => a.GetSerialNumberString()));

                    Logger.Write("Zertifikatsseriennummern: vom Konnektor benutzt - " + certificate.GetSerialNumberString() + ", in EL gesetzt - " + serials, LogLevel.Debug);
                }
                else
                {
                    string serials = string.Join(", ", _lstCert.Select(a => a.GetSerialNumberString()));

                    Logger.Write("Zertifikatsseriennummern: vom Konnektor benutzt - " + certificate.GetSerialNumberString() + ", in EL gesetzt - " + serials, LogLevel.Fehler);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null for a blank file name or a missing file. A blank password selects the
        /// constructor without a password. Errors from the X509Certificate2 constructor, such as a
        /// wrong password, propagate to the caller.
        /// </summary>
        public static System.Security.Cryptography.X509Certificates.X509Certificate2 LadeZertifikat(string fileName, string password)
        {
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                FileInfo fi = new FileInfo(fileName);
                if (!fi.Exists)
                {

                    Logger.Write("Kann Zertifikat " + fileName + " nicht laden. Datei existiert nicht.", LogLevel.Fehler);
                    return null;
                }
                return (string.IsNullOrWhiteSpace(password))?new X509Certificate2(fileName) : new X509Certificate2(fileName, password);

            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A null certificate is ignored, and a certificate already in the list (by Equals) is not
        /// added twice. Nothing shown here removes entries.
        /// </summary>
        public static void hinterlegeZertifikat(System.Security.Cryptography.X509Certificates.X509Certificate2 cert)
        {
            if (null != cert)
            {
                if (null == _lstCert)
                {
                    _lstCert = new List<System.Security.Cryptography.X509Certificates.X509Certificate>();
                }
                if (!_lstCert.Contains(cert))
                {
                    _lstCert.Add(cert);
                }
            }
        }
    }
}
