// Stand-in for CefSharp.Wpf (the embedded Chromium browser), which no registry serves here.
// It renders nothing itself: it hosts Microsoft.Web.WebView2's WebView2CompositionControl, which
// draws into WPF's own visuals (under the canvases laid over it, scaled by a Viewbox) and runs the
// pages' scripts in Chromium; it navigates to Address and reloads on Reload.
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Wpf;

namespace CefSharp
{
    /// <summary>Namespace the studio's files import beside CefSharp.Wpf.</summary>
    internal static class NamespaceDoc { }
}

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : ContentControl
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
            "Address", typeof(string), typeof(ChromiumWebBrowser),
            new PropertyMetadata(null, (d, e) => ((ChromiumWebBrowser)d).Navigate()));

        private readonly WebView2CompositionControl browser = new WebView2CompositionControl();

        public ChromiumWebBrowser()
        {
            Content = browser;
        }

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        /// <summary>
        /// May be called from any thread: the work runs on the control's Dispatcher. Before a page
        /// has loaded it navigates to Address.
        /// </summary>
        public void Reload()
        {
            browser.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (browser.CoreWebView2 == null)
                    Navigate();
                else
                    browser.Reload();
            }));
        }

        private void Navigate()
        {
            if (!string.IsNullOrEmpty(Address))
                browser.Source = new Uri(Address);
        }
    }
}
