/*
 * Renders its children in order inside one div, and after each child flagged through SetFlowBreak
 * adds an empty div with class w-100 as a line break.
 */
using System.Collections.Generic;
using FenraNix.UI.Controls.Layouts;

namespace FenraNix.UI.BlazorForms.Controls
{
    public class WrapLayoutControl : LayoutControlBase, IWrapLayoutControl
    {
        /// <summary>
        /// Children flagged to have a break after them; being a set, flagging a child twice adds
        /// nothing more.
        /// </summary>
        private readonly HashSet<object> _newLines = new();

        public new IList<object> Children => base.Children;
        public UIWrapDirection Direction { get; set; }
        public UIAlignment Alignment { get; set; }


        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            builder.OpenElement("div");
            RenderAttributes(builder);

            for (var i = 0; i < Children.Count; i++)
            {
                RenderChild(builder, GetChildControl(Children[i]));

                // The break div goes after the flagged child, so the next child starts the new
                // line.
                if (_newLines.Contains(Children[i]))
                {
                    builder.OpenElement("div");
                    builder.AddAttribute("class", "w-100");
                    builder.CloseElement();
                }
                else builder.Skip(2);
            }

            builder.CloseElement();
        }

        public void SetFlowBreak(object child, bool value)
        {
            // Clearing a child that was never flagged leaves the set unchanged.
            if (value) _newLines.Add(child);
            else _newLines.Remove(child);
        }
    }
}
