/*
 * Base for the framework's windows, tracking whether a window is open, visible and closed, and
 * raising Opened, Activated, Deactivated, CloseButtonClicked and Closed. Show, Hide and Close
 * change that state. The window manager drives activation through RaiseActivatedInternal and
 * RaiseDeactivatedInternal. Subclasses render their chrome and call RenderContentCore for the
 * content. Escape is registered as a hotkey and acts as a close-button click when more than one
 * window exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components.Rendering;
using FenraNix.UI.BlazorForms.Controls;
using FenraNix.UI.BlazorForms.Controls.Menus;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Windows;

namespace FenraNix.UI.BlazorForms.Windows
{
    internal abstract class BlazorWindow : ContentControlBase, IWindow
    {
        private object _icon;
        private string _caption;
        /// <summary>
        /// True only while Deactivated handlers run, so a manager-driven deactivation triggered
        /// from inside them is ignored instead of raising the event again.
        /// </summary>
        private bool _isDeactivating;

        public event EventHandler Opened;
        public event EventHandler Activated;
        public event EventHandler Deactivated;
        public event EventHandler CloseButtonClicked;
        public event EventHandler Closed;

        public object Container { get; set; }
        public object Icon
        {
            get => _icon;
            set => this.SetValue(ref _icon, value);
        }
        public string Caption
        {
            get => _caption;
            set => this.SetValue(ref _caption, value);
        }
        /// <summary>
        /// Trims first, then joins lines: " Orders\nEdit " becomes "Orders - Edit"; a null caption
        /// stays null.
        /// </summary>
        protected string PreparedCaption => Caption?.Trim()?.Replace("\n", " - ");
        public object Layout { get; set; }

        public bool TopMost { get; set; }
        public virtual bool ShowWithoutActivation => false;
        public bool IsOpen { get; private set; }
        public bool IsClosed { get; private set; }
        public MenuController MenuController { get; } = new();

        protected BlazorWindow()
        {
            MenuController.MenuChanged += (s, e) => OnMenuChanged();
            // Keeps only the letters of a dash-free GUID string, so the id contains no digits or
            // dashes.
            Id = new string(Guid.NewGuid().ToString("N").Where(char.IsLetter).ToArray());
        }

        protected virtual void RenderContentCore(DynamicRenderTreeBuilder builder)
            => RenderChild(builder, GetChildControl(Content));

        public bool TryBringToFront()
            => false;
        public void Show()
        {
            // Showing an open window only makes it visible again, without raising events or
            // requesting a re-render.
            if (IsOpen)
            {
                IsVisible = true;
                return;
            }
            else
            {
                IsOpen = true;
                IsVisible = true;
                OnOpened();
                // Windows that show without activation get Opened but no Activated.
                if (!ShowWithoutActivation)
                    OnActivated();
            }

            StateHasChanged();
        }
        public void Hide()
        {
            // Hiding only clears IsVisible; IsOpen stays true, and no event or re-render follows.
            if (!IsOpen || !IsVisible)
                return;

            IsVisible = false;
        }
        public void Close()
        {
            if (!IsOpen)
                return;

            IsOpen = false;
            IsVisible = false;
            IsClosed = true;

            // Deactivated is raised before Closed, and both run before the re-render.
            OnDeactivated();

            OnClosed();
            StateHasChanged();
        }
        internal void RaiseActivatedInternal()
            => OnActivated();
        internal void RaiseDeactivatedInternal()
        {
            if (!_isDeactivating)
                OnDeactivated();
        }

        protected virtual void OnOpened()
            => Opened?.Invoke(this, EventArgs.Empty);
        protected virtual void OnActivated()
            => Activated?.Invoke(this, EventArgs.Empty);
        protected virtual void OnDeactivated()
        {
            _isDeactivating = true;
            try
            {
                Deactivated?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                // Reset in finally so that a throwing handler does not block all later
                // deactivations.
                _isDeactivating = false;
            }
        }
        protected virtual void OnCloseButtonClicked()
            => CloseButtonClicked?.Invoke(this, EventArgs.Empty);
        protected virtual void OnClosed()
            => Closed?.Invoke(this, EventArgs.Empty);
        protected virtual void OnMenuChanged()
        {
        }

        protected internal override IList<UIKey> GetHotkeys()
            => new[] { UIKey.Escape };
        protected internal override bool ProcessHotkey(UIKey hotkey)
        {
            if (hotkey == UIKey.Escape)
            {
                // With one window or none, Escape is reported as unhandled; otherwise it acts as a
                // close-button click and is consumed.
                if (AppContext.WindowManager.Windows.Count > 1)
                {
                    OnCloseButtonClicked();
                    return true;
                }

                return false;
            }

            return base.ProcessHotkey(hotkey);
        }
    }
}
