/*
 * Hosts one site in a WinForms window with an embedded WebView2 view, taking the window title and
 * start address from the first two lines of app.info beside the executable. Main builds the
 * toolbar and view, and the window's Shown handler then creates the browser environment, sets up
 * the navigation filters and loads the start page. Navigation to any other address is cancelled
 * and, if the user started it, sent to the system browser. The toolbar stays visible until a page
 * loads successfully.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

internal static class EltarioApp {
    static bool IsEltario(Uri uri) => uri.Scheme == "https" && uri.Host == "eltario.com" && uri.IsDefaultPort && uri.UserInfo.Length == 0;
    static void OpenBrowser(string address) {
        Uri uri;
        // Anything that is not absolute https or mailto without user info is dropped without a
        // message, so a relative path fails TryCreate.
        if (Uri.TryCreate(address, UriKind.Absolute, out uri) && (uri.Scheme == "https" || uri.Scheme == "mailto") && uri.UserInfo.Length == 0) Process.Start(new ProcessStartInfo(uri.AbsoluteUri){UseShellExecute=true});
    }
    [STAThread] static void Main() {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        // A file with fewer than two lines throws here, before any window exists.
        var lines = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "app.info"));
        var start = new Uri(lines[1]);
        // A start address outside the allowed site ends the program without showing a window.
        if (!IsEltario(start)) return;
        var window = new Form { Text = lines[0], Width = 1220, Height = 900, MinimumSize = new Size(360,480), StartPosition = FormStartPosition.CenterScreen };
        var status = new Label { Text = "Opening Eltario…", AutoSize = true, Margin = new Padding(10) };
        var retry = new Button { Text = "Retry", AutoSize = true, Enabled = false };
        var openBrowser = new Button { Text = "Open Eltario in browser", AutoSize = true };
        var tools = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
        tools.Controls.AddRange(new Control[] { status, retry, openBrowser });
        var view = new WebView2 { Dock = DockStyle.Fill };
        window.Controls.Add(view); window.Controls.Add(tools);
        openBrowser.Click += (_, __) => OpenBrowser(start.AbsoluteUri);
        // Retry does nothing until the Shown handler has created the view's core.
        retry.Click += (_, __) => { if (view.CoreWebView2 != null) view.CoreWebView2.Navigate(start.AbsoluteUri); };
        window.Shown += async (shownSender, shownArgs) => {
            try {
                var profile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Eltario", "DesktopApps", "BrowserProfile");
                var environment = await CoreWebView2Environment.CreateAsync(null, profile);
                // The window can close during the await, and returning here avoids touching
                // disposed controls.
                if (window.IsDisposed) return;
                await view.EnsureCoreWebView2Async(environment);
                if (window.IsDisposed) return;
                var web = view.CoreWebView2;
                web.Settings.AreHostObjectsAllowed = false;
                web.Settings.IsWebMessageEnabled = false;
                web.Settings.AreDevToolsEnabled = false;
                web.PermissionRequested += (_, e) => e.State = CoreWebView2PermissionState.Deny;
                // Script-driven navigations elsewhere are cancelled without opening anything.
                web.NavigationStarting += (_, e) => { Uri uri; if (Uri.TryCreate(e.Uri, UriKind.Absolute, out uri) && IsEltario(uri)) return; e.Cancel=true; if(e.IsUserInitiated)OpenBrowser(e.Uri); };
                web.NewWindowRequested += (_, e) => { e.Handled=true; if(e.IsUserInitiated)OpenBrowser(e.Uri); };
                // A failed load shows the toolbar again with this message, and a successful one
                // hides it.
                web.NavigationCompleted += (_, e) => { tools.Visible=!e.IsSuccess; if(!e.IsSuccess)status.Text="Eltario couldn’t load. Check your connection and retry."; };
                retry.Enabled = true;
                web.Navigate(start.AbsoluteUri);
            } catch (WebView2RuntimeNotFoundException) {
                status.Text = "Microsoft Edge WebView2 Runtime is required.";
                var get = new Button { Text = "Get WebView2", AutoSize = true }; get.Click += (_, __) => OpenBrowser("https://developer.microsoft.com/microsoft-edge/webview2/"); tools.Controls.Add(get);
            } catch (Exception) { status.Text = "The app window couldn’t open. You can still open Eltario in your browser."; }
        };
        Application.Run(window);
    }
}
