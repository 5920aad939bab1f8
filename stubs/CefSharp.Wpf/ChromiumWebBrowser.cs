// Stand-in for CefSharp.Wpf (the embedded Chromium browser), which no registry serves here.
// It renders nothing itself: it hosts WPF's own WebBrowser, navigates it to Address and
// refreshes it on Reload, so the views that use it still show their page.
using System;
using System.Windows;
using System.Windows.Controls;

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

        private readonly WebBrowser browser = new WebBrowser();

        public ChromiumWebBrowser()
        {
            Content = browser;
        }

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public void Reload()
        {
            if (browser.Source == null)
                Navigate();
            else
                browser.Refresh();
        }

        private void Navigate()
        {
            if (!string.IsNullOrEmpty(Address))
                browser.Navigate(new Uri(Address, UriKind.RelativeOrAbsolute));
        }
    }
}
