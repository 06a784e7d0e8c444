/*
 * Renders a captioned panel whose body is its single content control, choosing between bordered
 * and borderless template sets by ShowBorder. Render wraps RenderCore in the outer template along
 * with the control's attributes. RenderCore adds the header section only when Caption is
 * non-empty, and it always adds the content section. The header shows the caption followed by a
 * toolbox menu control, which is created and added to Children the first time
 * ContextMenuController is read.
 */
using FenraNix.UI.BlazorForms.Controls.Menus;
using FenraNix.UI.BlazorForms.Utils;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Controls.Panels;

namespace FenraNix.UI.BlazorForms.Controls
{
    public class GroupPanelControl : ContentControlBase, IGroupPanelControl, IControlWithContextMenu
    {
        private string _caption;
        public string Caption { get => _caption; set => SetValue(ref _caption, value); }

        private bool _showBorder = true;
        public bool ShowBorder { get => _showBorder; set => SetValue(ref _showBorder, value); }

        public IContextMenuController ContextMenuController => Toolbox.ContextMenuController;

        private ToolboxMenuControl _toolbox;

        private ToolboxMenuControl Toolbox
        {
            get
            {
                if (_toolbox == null)
                {
                    _toolbox = new ToolboxMenuControl();
                    // The getter re-enters here, but _toolbox is already assigned, so it returns
                    // the new instance instead of creating a second one.
                    Children.Add(Toolbox);
                }

                return _toolbox;
            }
        }

        /// <summary>
        /// Templates are keyed by this type and a part name, and the NoBorder set mirrors the
        /// bordered set part for part.
        /// </summary>
        internal static readonly RenderTemplate RenderTemplate = new RenderTemplate(typeof(GroupPanelControl));
        internal static readonly RenderTemplate RenderHeaderTemplate = new RenderTemplate(typeof(GroupPanelControl), "Header");
        internal static readonly RenderTemplate RenderContentTemplate = new RenderTemplate(typeof(GroupPanelControl), "Content");
        internal static readonly RenderTemplate RenderNoBorderTemplate = new RenderTemplate(typeof(GroupPanelControl), "NoBorder");
        internal static readonly RenderTemplate RenderNoBorderHeaderTemplate = new RenderTemplate(typeof(GroupPanelControl), "NoBorder.Header");
        internal static readonly RenderTemplate RenderNoBorderContentTemplate = new RenderTemplate(typeof(GroupPanelControl), "NoBorder.Content");

        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            (ShowBorder ? RenderTemplate : RenderNoBorderTemplate)
             .Render(builder, RenderCore, GetAttributes());
        }
        protected void RenderCore(DynamicRenderTreeBuilder builder)
        {
            // A null or empty Caption skips the whole header section, toolbox included.
            if (!string.IsNullOrEmpty(Caption))
                (ShowBorder ? RenderHeaderTemplate : RenderNoBorderHeaderTemplate)
                 .Render(builder, RenderHeader);

            (ShowBorder ? RenderContentTemplate : RenderNoBorderContentTemplate)
             .Render(builder, RenderContent);
        }
        protected void RenderHeader(DynamicRenderTreeBuilder builder)
        {
            builder.AddContent(Caption);
            // Reads the field rather than the property, so rendering never creates the toolbox; it
            // stays null until ContextMenuController has been read.
            RenderChild(builder, _toolbox);
        }

        protected void RenderContent(DynamicRenderTreeBuilder builder)
        {
            RenderChild(builder, GetChildControl(Content));
        }
    }
}
