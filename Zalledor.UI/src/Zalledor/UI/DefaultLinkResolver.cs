using System;
using System.Diagnostics;
using FenraNix.UI;
using FenraNix.UI.Components;

namespace Zalledor.UI
{
    /// <summary>
    /// Turns a link into its action: "allaren://dialog/{name}" opens the managed dialog exported
    /// under that name (see DialogManager), a web, mail or file link opens in its program.
    /// Anything else gives null.
    /// </summary>
    public class DefaultLinkResolver : ILinkResolver
    {
        public static DefaultLinkResolver Instance { get; } = new DefaultLinkResolver();

        public UIAction Resolve(object link)
        {
            var uri = link as Uri;
            if (uri == null && !(link is string text && Uri.TryCreate(text, UriKind.Absolute, out uri)))
                return null;

            if (uri.Scheme == "allaren" && uri.Host == "dialog")
            {
                var name = uri.AbsolutePath.Trim('/');
                return new UIAction(() => DialogManager.Show(name));
            }
            if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeMailto || uri.IsFile)
                return new UIAction(() => Process.Start(uri.IsFile ? uri.LocalPath : uri.AbsoluteUri));

            return null;
        }
    }
}
