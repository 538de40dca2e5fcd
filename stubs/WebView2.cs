// Stand-in for the WebView2 control and runtime outside Windows: shows a fetched page's text, no rendering.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.Core {
    public class WebView2RuntimeNotFoundException : Exception { }
    public enum CoreWebView2PermissionState { Default, Allow, Deny }
    public class CoreWebView2PermissionRequestedEventArgs : EventArgs { public CoreWebView2PermissionState State { get; set; } }
    public class CoreWebView2NavigationStartingEventArgs : EventArgs { public string Uri { get; set; } public bool IsUserInitiated { get; set; } public bool Cancel { get; set; } }
    public class CoreWebView2NewWindowRequestedEventArgs : EventArgs { public string Uri { get; set; } public bool IsUserInitiated { get; set; } public bool Handled { get; set; } }
    public class CoreWebView2NavigationCompletedEventArgs : EventArgs { public bool IsSuccess { get; set; } }
    public class CoreWebView2Settings { public bool AreHostObjectsAllowed { get; set; } public bool IsWebMessageEnabled { get; set; } public bool AreDevToolsEnabled { get; set; } }

    public class CoreWebView2Environment {
        /// <summary>
        /// Always completes here, unlike the real method, which throws
        /// WebView2RuntimeNotFoundException when no runtime is installed.
        /// </summary>
        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder, string userDataFolder) {
            Directory.CreateDirectory(userDataFolder);
            return Task.FromResult(new CoreWebView2Environment());
        }
    }

    public class CoreWebView2 {
        readonly Control view;
        internal CoreWebView2(Control view) { this.view = view; }
        public CoreWebView2Settings Settings { get; } = new CoreWebView2Settings();
        public event EventHandler<CoreWebView2PermissionRequestedEventArgs> PermissionRequested;
        public event EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;
        public event EventHandler<CoreWebView2NewWindowRequestedEventArgs> NewWindowRequested;
        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;

        /// <summary>
        /// Sets the control's text to the downloaded page instead of rendering it; this stub never
        /// raises PermissionRequested or NewWindowRequested.
        /// </summary>
        public async void Navigate(string uri) {
            var starting = new CoreWebView2NavigationStartingEventArgs { Uri = uri };
            NavigationStarting?.Invoke(this, starting);
            if (starting.Cancel) return;
            var completed = new CoreWebView2NavigationCompletedEventArgs();
            using (var client = new WebClient()) try {
                view.Text = await client.DownloadStringTaskAsync(uri);
                completed.IsSuccess = true;
            } catch (WebException) { }
            NavigationCompleted?.Invoke(this, completed);
        }
    }
}

namespace Microsoft.Web.WebView2.WinForms {
    public class WebView2 : TextBox {
        public WebView2() { Multiline = true; ReadOnly = true; ScrollBars = ScrollBars.Both; }
        public CoreWebView2 CoreWebView2 { get; private set; }
        /// <summary>
        /// The environment argument is ignored here, while the real control starts its browser from
        /// it.
        /// </summary>
        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment) {
            CoreWebView2 = new CoreWebView2(this);
            return Task.CompletedTask;
        }
    }
}
