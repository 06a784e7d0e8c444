using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using FenraNix.UI.Controls.Menus;

namespace FenraNix.UI.Controls
{
    public static class ControlHelpers
    {
        /// <summary>
        /// The visual controller of the control's parent; null at the top.
        /// </summary>
        public static IControlVisualController GetParentLayout(this IControlVisualController info)
        {
            var parent = info?.Parent;
            return parent == null ? null : info.Platform.ControlManager.GetControlInfo(parent);
        }

        /// <summary>
        /// A click on the button shows the items as a context menu under it.
        /// </summary>
        public static void RegisterShowContextMenu(this IButton button, IList<MenuSourceItem> items)
        {
            button.Click += (s, e) => UIAppContext.Current.ShowContextMenuAsync(s, items);
        }

        /// <summary>
        /// Suspends the control's layout until the result is disposed; it then resumes it (laying
        /// out when performLayout).
        /// </summary>
        public static IDisposable BeginLayoutUpdate(object control, bool performLayout)
        {
            var manager = UIPlatform.Current.ControlManager;
            var suspended = manager.SuspendLayout(control);
            return new LayoutUpdate(() =>
            {
                if (suspended)
                    manager.ResumeLayout(control, performLayout);
            });
        }

        private class LayoutUpdate : IDisposable
        {
            private Action _end;

            public LayoutUpdate(Action end)
            {
                _end = end;
            }

            public void Dispose()
            {
                _end?.Invoke();
                _end = null;
            }
        }
    }
}

namespace FenraNix.UI.Controls.Views
{
    /// <summary>
    /// A request a web view asks its resource filter to answer.
    /// </summary>
    public class WebComponentResourceRequest
    {
        public string Uri { get; }
        public string Method { get; }
        public Stream Content { get; }

        public WebComponentResourceRequest(string uri, string method, Stream content)
        {
            Uri = uri;
            Method = method;
            Content = content;
        }
    }

    public class WebComponentResourceResponse
    {
        public Stream Content { get; set; }
        public int StatusCode { get; set; } = 200;
        public string ReasonPhrase { get; set; } = "OK";
        /// <summary>
        /// Raw header lines ("Name: value", one a line).
        /// </summary>
        public string Headers { get; set; }
    }

    public static class UIEventArgsExtensions
    {
        /// <summary>
        /// Raises the event for the section controller.
        /// </summary>
        public static Task InvokeAsync(this EventHandler<UIEventArgs> handler, object sender, object sectionController)
        {
            handler?.Invoke(sender, new UIEventArgs(sectionController));
            return Task.CompletedTask;
        }
        /// <summary>
        /// Raises the event for the section controller; false when a handler cancelled it.
        /// </summary>
        public static Task<bool> InvokeAsync<T>(this EventHandler<T> handler, object sender, T e, object sectionController)
            where T : UIEventArgs
        {
            e.SectionController = sectionController;
            handler?.Invoke(sender, e);
            return Task.FromResult(!e.Cancel);
        }
    }
}

namespace FenraNix.UI.Controls.Lists
{
    using FenraNix.UI.ComponentModel;
    using FenraNix.UI.Drawing;

    /// <summary>
    /// A list column described in code, added to a list control's Columns.
    /// </summary>
    public class ListColumn : IListColumn
    {
        public IPropertyDescriptor Descriptor { get; set; }
        public string Name { get; set; }
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public Func<object, bool> CanWrite { get; set; }
        public Type ColumnType { get; set; }
        public bool Editable { get; set; } = true;
        public bool Visible { get; set; } = true;
        public int VisibleIndex { get; set; } = -1;
        public bool Fixed { get; set; }
        public int GroupIndex { get; set; } = -1;
        public bool AutoSize { get; set; }
        public int Width { get; set; } = 100;
        public int MinimumWidth { get; set; } = 10;
        public UIAlignment HorizontalAlignment { get; set; }
        public UIAlignment VerticalAlignment { get; set; } = UIAlignment.Center;
        public string DisplayFormat { get; set; }
        public IList<Attribute> Attributes { get; set; } = Array.Empty<Attribute>();
        public bool IsIconOnly { get; set; }
        public IImageProvider CustomImageProvider { get; set; }
        public ILinkProvider CustomLinkProvider { get; set; }
        public bool UseInSearch { get; set; }
    }
}

namespace FenraNix.UI.Controls.Editors
{
    /// <summary>
    /// The menu of a colour editor: the palette colours, no colour, and a custom colour picker.
    /// </summary>
    public static class ColorEditMenuBuilder
    {
        private static readonly (string Name, UIColor Color)[] s_palette =
        {
            ("White", UIColors.White), ("Gray", UIColors.Gray), ("Red", UIColors.Red), ("Orange", UIColors.Orange),
            ("Green", UIColors.Green), ("Teal", UIColors.Teal), ("Blue", UIColors.Blue), ("Purple", UIColors.Purple)
        };

        /// <param name="getImage">The platform image of a colour swatch.</param>
        /// <param name="select">Sets the picked colour.</param>
        /// <param name="custom">Lets the user pick any colour.</param>
        public static UIMenu Build(Func<UIColor, object> getImage, Action<UIColor> select, Func<IUICommandResult> custom)
        {
            var menu = new UIMenu();
            foreach (var (name, color) in s_palette)
                menu.Add(getImage(color), name, () => select(color));
            menu.Add(null, "None", () => select(UIColor.Default));
            menu.Add(null, "Custom...", custom);
            return menu;
        }
    }
}
