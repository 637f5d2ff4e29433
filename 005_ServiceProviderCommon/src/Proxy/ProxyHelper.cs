/*
 * Builds an optional web proxy from a Proxy.ini file. The file is loaded on the first GetWebProxy
 * call, and the result is cached in _webProxy. The file is looked for in the current directory and
 * then two directories up. Its url entry sets the proxy address. A user entry adds credentials
 * whose password is decrypted with CryptoHelper.DeCrypt; without a user, default credentials are
 * used. If there is no file, no url, or building fails, nothing is cached and the next call
 * searches again.
 */
using System.Net;
using ServiceProvider.Common.Interfaces;
using System;
using System.IO;

namespace ServiceProvider.Common.Proxy
{
    public class ProxyHelper
    {
        public const string ProxyFileName = "Proxy.ini";
        private IWebProxy? _webProxy;
        private readonly ILogger _logger;

        public ProxyHelper(ILogger logger)
        {
            _logger = logger;
        }

        public IWebProxy? GetWebProxy()
        {
            if (_webProxy == null)
            {
                LoadProxyInfos();
            }
            return _webProxy;
        }

        public bool IsProxyConfigured()
        {
            // This only reports what has been loaded so far: it is false before the first
            // GetWebProxy call, even if Proxy.ini exists.
            return _webProxy != null;
        }

        /// <summary>
        /// akutelle Datei: Proxy.ini im aktuellen Ordner
        /// </summary>
        private void LoadProxyInfos()
        {
            var pxFile = SearchProxyFile();

            if (pxFile is not null)
            {

                // The file is read before the try block, so an I/O exception here reaches the
                // caller instead of being logged.
                var lines = File.ReadAllLines(pxFile);

                var urlFromFile = ReadLine(lines, "url");
                var userFromFile = ReadLine(lines, "user");
                var passFromFile = ReadLine(lines, "password");

                _logger.LogDebug($"Proxy '{urlFromFile}' mit user '{userFromFile}' aus '{pxFile}' gelesen.");

                if (!string.IsNullOrEmpty(urlFromFile))
                {
                    try
                    {
                        _logger.LogInfo($"Benutze Proxy {urlFromFile}");
                        WebProxy myProxy = new WebProxy(urlFromFile)
                        {
                            BypassProxyOnLocal = true,
                        };
                        if (!string.IsNullOrEmpty(userFromFile))
                        {
                            _logger.LogInfo($"Benutze Proxy mit Authentifizierung als {userFromFile}");
                            // A missing password entry is passed on as an empty string. Any
                            // exception from decryption or from building the proxy is caught below
                            // and leaves _webProxy null.
                            var pass = CryptoHelper.DeCrypt(passFromFile ?? string.Empty);
                            myProxy.Credentials = new NetworkCredential(userFromFile, pass);
                        }
                        else
                        {
                            myProxy.UseDefaultCredentials = true;
                        }

                        _webProxy = myProxy;
                    }
                    catch(Exception ex)
                    {
                        _logger.LogError(ex.ToString());
                    }
                }
            }
            else
            {
                _logger.LogInfo("Keine ProxyDatei gefunden.");
            }
        }

        /// <summary>
        /// Sucht in currentdirectory und in parentdirectory\parentdirectory
        /// </summary>
        private string? SearchProxyFile()
        {
            string? pxFile = null;

            string currentDirectory = Path.Combine(Environment.CurrentDirectory, ProxyFileName);
            // Starting from C:\app\bin\Debug, this path resolves to C:\app\Proxy.ini, two levels
            // above the current directory.
            string parentDirectory = Path.Combine(Environment.CurrentDirectory, @"..\..\", ProxyFileName);

            

            if (File.Exists(currentDirectory))
            {
                pxFile = currentDirectory;
            }
            else if (File.Exists(parentDirectory))
            {
                pxFile = parentDirectory;

            }

            return pxFile;

        }

        private string? ReadLine(string[] lines, string key)
        {
            string? res = null;
            foreach (var l in lines)
            {
                // The match is a prefix test, so key "url" also matches a line such as "urls=x",
                // and the last matching line wins. The value is everything after the first '=',
                // including spaces. A matching line without '=' gives IndexOf -1 + 1 = 0 and
                // returns the whole line.
                if (l.StartsWith(key, StringComparison.InvariantCultureIgnoreCase))
                {
                    res = l.Substring(l.IndexOf('=') + 1);
                }
            }
            return res;
        }

    }
}
