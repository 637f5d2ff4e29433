using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;

namespace Prilaria.WebView2
{
    /// <summary>
    /// Sets up the WebView2 runtime for a program of EL: one user data folder per program under
    /// the station's local folder (ElWinLoc), emptied at start, and a browser that shows
    /// documents only (no context menu, dev tools, scripts from outside or downloads).
    /// </summary>
    public interface IWebViewHelper
    {
        string DataPath { get; }
        void CreateDataPath(string elWinLoc);
        void CleanUserdata();
        Task<CoreWebView2Environment> Init(string elWinLoc, string elPfad, string name);
        CoreWebView2ControllerOptions SetControllerOptions(CoreWebView2Environment environment);
        void SetSecuritySettings(Microsoft.Web.WebView2.Wpf.WebView2 webView, bool nurAnzeige);
    }

    public class WebViewHelper : IWebViewHelper
    {
        public string DataPath { get; private set; }

        public void CreateDataPath(string elWinLoc)
        {
            var basis = string.IsNullOrWhiteSpace(elWinLoc) ? Path.GetTempPath() : elWinLoc;
            DataPath = Path.Combine(basis, "WebView2");
            Directory.CreateDirectory(DataPath);
        }

        /// <summary>Removes what earlier sessions left in the user data folder (cache, cookies).</summary>
        public void CleanUserdata()
        {
            if (DataPath == null || !Directory.Exists(DataPath)) return;
            foreach (var ordner in Directory.GetDirectories(DataPath))
            {
                try { Directory.Delete(ordner, true); }
                catch (IOException) { } // held by another running EL program
                catch (UnauthorizedAccessException) { }
            }
        }

        /// <summary>
        /// A fixed runtime shipped with EL (ElPfad\WebView2) is used when present, else the
        /// installed Evergreen runtime.
        /// </summary>
        public Task<CoreWebView2Environment> Init(string elWinLoc, string elPfad, string name)
        {
            if (DataPath == null) CreateDataPath(elWinLoc);
            var userData = Path.Combine(DataPath, name);
            var fest = string.IsNullOrWhiteSpace(elPfad) ? null : Path.Combine(elPfad, "WebView2");
            var browserPfad = fest != null && Directory.Exists(fest) ? fest : null;
            return CoreWebView2Environment.CreateAsync(browserPfad, userData);
        }

        public CoreWebView2ControllerOptions SetControllerOptions(CoreWebView2Environment environment)
        {
            var optionen = environment.CreateCoreWebView2ControllerOptions();
            optionen.IsInPrivateModeEnabled = true;
            return optionen;
        }

        public void SetSecuritySettings(Microsoft.Web.WebView2.Wpf.WebView2 webView, bool nurAnzeige)
        {
            var settings = webView.CoreWebView2.Settings;
            settings.AreDevToolsEnabled = false;
            settings.AreDefaultContextMenusEnabled = !nurAnzeige;
            settings.IsStatusBarEnabled = false;
            settings.IsPasswordAutosaveEnabled = false;
            settings.IsGeneralAutofillEnabled = false;
            settings.AreHostObjectsAllowed = false;
            settings.IsWebMessageEnabled = false;
            settings.IsScriptEnabled = !nurAnzeige;
            if (nurAnzeige)
            {
                // Only local files are shown; links elsewhere and downloads are refused.
                webView.CoreWebView2.NavigationStarting += (s, e) =>
                {
                    if (!e.Uri.StartsWith("file:", StringComparison.OrdinalIgnoreCase) && !e.Uri.StartsWith("data:", StringComparison.OrdinalIgnoreCase)
                        && !e.Uri.StartsWith("about:", StringComparison.OrdinalIgnoreCase))
                        e.Cancel = true;
                };
                webView.CoreWebView2.DownloadStarting += (s, e) => e.Cancel = true;
                webView.CoreWebView2.NewWindowRequested += (s, e) => e.Handled = true;
            }
        }
    }
}
