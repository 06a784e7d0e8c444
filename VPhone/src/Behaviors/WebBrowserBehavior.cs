/*
 * Attached properties let bindings drive a WPF WebBrowser. Setting HtmlText loads that markup into
 * the browser. Setting CurrentFoundMessageIndex picks an entry from the FoundMessages list and
 * passes it to the page's scrollToMessage script. FoundMessages has no change callback, so it must
 * already hold the list before the index changes, or nothing scrolls.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace VPhone.Behaviors {
    public static class WebBrowserBehavior {
        #region Attached Properties

        public static readonly DependencyProperty HtmlTextProperty =
            DependencyProperty.RegisterAttached("HtmlText", typeof (string), typeof (WebBrowserBehavior),
                new UIPropertyMetadata(null,
                    HtmlTextPropertyChanged));

        public static string GetHtmlText(DependencyObject obj) { return (string) obj.GetValue(HtmlTextProperty); }

        public static void SetHtmlText(DependencyObject obj, string value) { obj.SetValue(HtmlTextProperty, value); }

        public static void HtmlTextPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            var webBrowser = o as WebBrowser;
            if (webBrowser == null)
                return;
            // Null or empty text is ignored, so clearing the bound value leaves the last loaded
            // page on screen.
            if (!(e.NewValue is string htmlText) || string.IsNullOrEmpty(htmlText))
                return;
            webBrowser.NavigateToString(htmlText);
        }
        #region Search Behavior

        public static readonly DependencyProperty CurrentFoundMessageIndexProperty =
            DependencyProperty.RegisterAttached("CurrentFoundMessageIndex", typeof (int?), typeof (WebBrowserBehavior),
                new UIPropertyMetadata(null, CurrentFoundMessageIndexPropertyChanged));

        public static int? GetCurrentFoundMessageIndex(DependencyObject obj) { return (int?) obj.GetValue(CurrentFoundMessageIndexProperty); }

        public static void SetCurrentFoundMessageIndex(DependencyObject obj, int? value) { obj.SetValue(CurrentFoundMessageIndexProperty, value); }

        /// <summary>
        /// WPF raises this only when the value actually changes, so setting the same index twice
        /// does not scroll again.
        /// </summary>
        public static void CurrentFoundMessageIndexPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (!(o is WebBrowser webBrowser))
                return;
            // A null index, such as a cleared search, does nothing.
            if (!(e.NewValue is int index))
                return;
            try
            {
                var list = GetFoundMessages(o);
                if (list != null && list.Count == 0)
                    return;
                // With FoundMessages {12, 40} and index 1, the page receives scrollToMessage(40).
                // An out-of-range index or a script error throws, and the catch below swallows it.
                if (list != null)
                    webBrowser.InvokeScript("scrollToMessage", list[index]);
            }
            catch(System.Exception)
            {
                // ignored
            }
        }

        public static readonly DependencyProperty FoundMessagesProperty =
            DependencyProperty.RegisterAttached("FoundMessages", typeof(IList<int>), typeof(WebBrowserBehavior), new UIPropertyMetadata());

        /// <summary>
        /// The value is read with as, so a value that is not an IList&lt;int&gt; reads as null and
        /// turns scrolling off.
        /// </summary>
        public static IList<int> GetFoundMessages(DependencyObject obj) { return obj.GetValue(FoundMessagesProperty) as IList<int>; }

        public static void SetFoundMessages(DependencyObject obj, IList<int> value) { obj.SetValue(FoundMessagesProperty, value); }
        #endregion
        #endregion
    }
}
