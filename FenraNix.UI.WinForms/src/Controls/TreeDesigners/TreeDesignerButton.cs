/*
 * Defines a tree designer element that records a button type and whose layout object always
 * reports a fixed 12 by 12 size.
 */
namespace FenraNix.UI.WinForms.Controls.TreeDesigners
{
    public class TreeDesignerButton : TreeDesignerElement
    {
        public TreeDesignerButtonType ButtonType { get; private set; }

        public TreeDesignerButton(TreeDesignerButtonType buttonType, bool isReadOnly)
        {
            ButtonType = buttonType;
        }

        /// <summary>
        /// Casts the base layout to the nested LayoutInfo that CreateLayoutInfo supplies; a layout
        /// of any other type would make this cast throw.
        /// </summary>
        internal new LayoutInfo Layout => (LayoutInfo)base.Layout;

        internal override LayoutInfoBase CreateLayoutInfo()
        {
            return new LayoutInfo(this);
        }

        internal class LayoutInfo : LayoutInfoBase
        {
            public override int Width => 12;
            public override int Height => 12;

            public LayoutInfo(TreeDesignerButton owner) : base(owner)
            { }
        }
    }
}
