/*
 * A window laid out as an optional navigation pane next to a container holding a header, a ribbon,
 * the window content and the ribbon's status bar, each in its own named template. The ribbon, its
 * status bar and the navigation host are created in the constructor and added as children. Menu
 * changes are pushed to the ribbon through RibbonSynchManager. Navigation is also exposed as a
 * section named "Navigation" whose getter and setter reach the same property.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components.Rendering;
using FenraNix.UI.BlazorForms.Controls;
using FenraNix.UI.BlazorForms.Controls.Menus;
using FenraNix.UI.BlazorForms.Utils;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Ribbons;

namespace FenraNix.UI.BlazorForms.Windows
{
    internal class BlazorRibbonWindow : BlazorWindow, IControlWithSections, IControlWithMenu
    {
        #region Static

        internal static readonly RenderTemplate RenderTemplate = new(typeof(BlazorRibbonWindow));
        internal static readonly RenderTemplate RenderNavigationTemplate = new(typeof(BlazorRibbonWindow), "Navigation");
        internal static readonly RenderTemplate RenderContainerTemplate = new(typeof(BlazorRibbonWindow), "Container");
        internal static readonly RenderTemplate RenderContainerHeaderTemplate = new(typeof(BlazorRibbonWindow), "Container.Header");
        internal static readonly RenderTemplate RenderContainerHeaderTitleTemplate = new(typeof(BlazorRibbonWindow), "Container.Header.Title");
        internal static readonly RenderTemplate RenderContainerHeaderNavButtonsTemplate = new(typeof(BlazorRibbonWindow), "Container.Header.NavButtons");
        internal static readonly RenderTemplate RenderContainerHeaderNavButtonsCloseTemplate = new(typeof(BlazorRibbonWindow), "Container.Header.NavButtons.Close");
        internal static readonly RenderTemplate RenderContainerRibbonTemplate = new(typeof(BlazorRibbonWindow), "Container.Ribbon");
        internal static readonly RenderTemplate RenderContainerContentTemplate = new(typeof(BlazorRibbonWindow), "Container.Content");
        internal static readonly RenderTemplate RenderContainerRibbonStatusBarTemplate = new(typeof(BlazorRibbonWindow), "Container.RibbonStatusBar");

        #endregion

        /// <summary>
        /// Created once per window; its StatusBarContainer is rendered separately at the bottom of
        /// the container.
        /// </summary>
        private RibbonControl Ribbon { get; }
        private RibbonSynchManager RibbonSynchManager { get; }
        private BlazorRibbonWindowNavigationControl NavigationContainer { get; }

        public IList<ControlSectionAccessor> Sections { get; }
        public object Navigation
        {
            get => NavigationContainer.Content;
            set => NavigationContainer.Content = value;
        }

        public BlazorRibbonWindow()
        {
            Ribbon = new RibbonControl();
            // Registering these as children comes before any RenderChild call on them during
            // rendering.
            Children.Add(Ribbon);
            Children.Add(Ribbon.StatusBarContainer);

            NavigationContainer = new BlazorRibbonWindowNavigationControl();
            Children.Add(NavigationContainer);

            RibbonSynchManager = new RibbonSynchManager(this, Ribbon);
            // The accessor's lambdas read and write Navigation, which stores the value in
            // NavigationContainer.Content.
            Sections = new[] { new ControlSectionAccessor("Navigation", () => Navigation, v => Navigation = v) };
        }

        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            if (!IsOpen || !IsVisible)
                return;

            RenderTemplate.Render(builder, RenderContentCore, GetAttributes());
        }
        protected override void RenderContentCore(DynamicRenderTreeBuilder builder)
        {
            // The navigation template is skipped entirely while Navigation is null, so no empty
            // pane is rendered.
            if (Navigation != null)
                RenderNavigationTemplate.Render(builder, x => RenderChild(x, NavigationContainer));
            RenderContainerTemplate.Render(builder, RenderContainer);
        }
        /// <summary>
        /// The order here fixes the layout: header, ribbon, window content, then status bar.
        /// </summary>
        private void RenderContainer(DynamicRenderTreeBuilder builder)
        {
            RenderContainerHeaderTemplate.Render(builder, RenderHeader);
            RenderContainerRibbonTemplate.Render(builder, RenderRibbon);
            RenderContainerContentTemplate.Render(builder, base.RenderContentCore);
            RenderContainerRibbonStatusBarTemplate.Render(builder, RenderRibbonStatusBar);
        }
        private void RenderHeader(DynamicRenderTreeBuilder builder)
        {
            RenderContainerHeaderTitleTemplate.Render(builder, x => x.AddContent(PreparedCaption));

            // Because the close template is given a root-attribute renderer, its Begin always
            // opens an element, and the onclick handler lands on that element even with empty
            // content.
            RenderContainerHeaderNavButtonsTemplate.Render(builder, x =>
                RenderContainerHeaderNavButtonsCloseTemplate.Render(builder, y => { }, null, y => { y.AddAttribute("onclick", OnCloseButtonClicked); })
            );
        }
        private void RenderRibbon(DynamicRenderTreeBuilder x)
            => RenderChild(x, Ribbon);
        private void RenderRibbonStatusBar(DynamicRenderTreeBuilder x)
            => RenderChild(x, Ribbon.StatusBarContainer);

        /// <summary>
        /// Runs the base handling first, then sends the merged menu to the ribbon so its commands
        /// match the current menu.
        /// </summary>
        protected override void OnMenuChanged()
        {
            base.OnMenuChanged();
            RibbonSynchManager.Synchronize(MenuController.MergedMenu);
        }
    }
}
