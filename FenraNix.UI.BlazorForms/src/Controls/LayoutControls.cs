/*
 * Layout containers and simple widgets, all rendered as div markup. The simple layouts differ only
 * in the class added to their div and render their children in list order. The grid layout keeps
 * each child's cell info in a dictionary and turns it into CSS grid placement. The split layout
 * keeps its two panels among its children. The progress, spinner and chart widgets write fixed
 * markup.
 */
namespace FenraNix.UI.BlazorForms.Controls
{
    /// <summary>
    /// Renders its children one after another in a div with the given class.
    /// </summary>
    public abstract class SimpleLayoutControl : LayoutControlBase
    {
        /// <summary>
        /// The class is appended in ResolveAttributes after the base classes.
        /// </summary>
        protected abstract string LayoutClass { get; }

        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            builder.OpenElement("div");
            RenderAttributes(builder);
            // Each child is resolved to its web control at render time, so Children may hold
            // abstract controls.
            builder.Foreach(Children, x => RenderChild(builder, GetChildControl(x)));
            builder.CloseElement();
        }
        protected override void ResolveAttributes(BlazorWebControlAttributes attributes)
        {
            base.ResolveAttributes(attributes);
            attributes.Class = ClassAttributeValue.Combine(attributes.Class, LayoutClass);
        }
    }

    public class StackLayoutControl : SimpleLayoutControl, IStackLayoutControl
    {
        protected override string LayoutClass => "fnx-stack";
    }

    /// <summary>
    /// The buttons of a view (its commands) in one row.
    /// </summary>
    public class ButtonGroupControl : SimpleLayoutControl, IContainerControl
    {
        protected override string LayoutClass => "fnx-buttons";
    }

    /// <summary>
    /// Label and editor rows of a form.
    /// </summary>
    public class FormGroupLayoutControl : SimpleLayoutControl, IFromGroupLayoutControl
    {
        protected override string LayoutClass => "fnx-form";
    }

    public class AbsoluteLayoutControl : SimpleLayoutControl, IAbsoluteLayoutControl
    {
        /// <summary>
        /// The new modifier hides the protected base property with a public one over the same list,
        /// so outside additions still pass through the insert and remove hooks that set parents.
        /// </summary>
        public new IList<object> Children => base.Children;
        protected override string LayoutClass => "fnx-absolute";
    }

    /// <summary>
    /// A CSS grid; each child's layout info is its grid cell (UIGridLayoutChildInfo or null).
    /// </summary>
    public class GridLayoutControl : LayoutControlBase, IGridLayoutControl
    {
        /// <summary>
        /// The dictionary is keyed by the child object, and only children inserted with non-null
        /// info have an entry; inserting the same child again with new info overwrites the old
        /// entry.
        /// </summary>
        private readonly Dictionary<object, object> _layoutInfos = new();

        public override object GetChildLayoutInfo(object child) => _layoutInfos.TryGetValue(child, out var info) ? info : null;
        public override void InsertChild(object child, object childLayoutInfo)
        {
            if (childLayoutInfo != null)
                _layoutInfos[child] = childLayoutInfo;
            // The info is stored before the child is added, so it is already there when the insert
            // hook asks for a render.
            base.InsertChild(child, childLayoutInfo);
        }
        public override bool RemoveChild(object child)
        {
            // The info is removed even when the child is not in the list; the result is the
            // base's.
            _layoutInfos.Remove(child);
            return base.RemoveChild(child);
        }

        /// <summary>
        /// Each child sits in its cell (row, column and spans), in as many equal columns as the
        /// cells use.
        /// </summary>
        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            builder.OpenElement("div");
            RenderAttributes(builder);
            builder.Foreach(Children, x =>
            {
                builder.OpenElement("div");
                // Only UIGridLayoutCell info places a child; any other info, or none, gives the
                // wrapper div no style.
                var cell = GetChildLayoutInfo(x) as FenraNix.UI.Design.Views.UIGridLayoutCell;
                // Grid lines start at 1, so a cell with Row 0, RowSpan 2, Column 1 and ColumnSpan
                // 1 gives "grid-row: 1 / span 2; grid-column: 2 / span 1".
                builder.AddAttribute("style", cell == null ? null : $"grid-row: {cell.Row + 1} / span {cell.RowSpan}; grid-column: {cell.Column + 1} / span {cell.ColumnSpan}");
                RenderChild(builder, GetChildControl(x));
                builder.CloseElement();
            });
            builder.CloseElement();
        }
        protected override void ResolveAttributes(BlazorWebControlAttributes attributes)
        {
            base.ResolveAttributes(attributes);
            attributes.Class = ClassAttributeValue.Combine(attributes.Class, "fnx-grid");
            // The column count is the largest Column + ColumnSpan: cells at column 0 span 2 and
            // column 1 span 2 give max(2, 3) = 3, and no cells gives 1.
            var columns = _layoutInfos.Values.OfType<FenraNix.UI.Design.Views.UIGridLayoutCell>().Select(x => x.Column + x.ColumnSpan).DefaultIfEmpty(1).Max();
            attributes.Add("style", $"grid-template-columns: repeat({columns}, 1fr)");
        }
    }

    /// <summary>
    /// Two panels side by side (or one when collapsed).
    /// </summary>
    public class SplitLayoutControl : LayoutControlBase, ISplitLayoutControl
    {
        private IContentControl _panel1;
        private IContentControl _panel2;

        /// <summary>
        /// The setters are used, so both default panels are added to Children and get this control
        /// as parent.
        /// </summary>
        public SplitLayoutControl()
        {
            Panel1 = new ContentControl();
            Panel2 = new ContentControl();
        }

        public IContentControl Panel1 { get => _panel1; set => SetPanel(ref _panel1, value); }
        public IContentControl Panel2 { get => _panel2; set => SetPanel(ref _panel2, value); }
        public bool AllowCollapse { get; set; }
        public bool IsCollapsed { get => _isCollapsed; set => SetValue(ref _isCollapsed, value); }
        private bool _isCollapsed;
        public bool SplitterVisible { get; set; } = true;
        public double SplitterPosition { get; set; }

        /// <summary>
        /// The old panel is removed from Children before the new one is added; a null value only
        /// removes.
        /// </summary>
        private void SetPanel(ref IContentControl field, IContentControl value)
        {
            if (field != null)
                Children.Remove(field);
            field = value;
            if (field != null)
                Children.Add(field);
        }

        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            builder.OpenElement("div");
            RenderAttributes(builder);
            // A collapsed split does not render Panel1, and Skip(2) fills the positions its
            // RenderChild would take, so Panel2 keeps the same sequence numbers.
            if (!IsCollapsed)
                RenderChild(builder, GetChildControl(Panel1));
            else
                builder.Skip(2);
            RenderChild(builder, GetChildControl(Panel2));
            builder.CloseElement();
        }
        protected override void ResolveAttributes(BlazorWebControlAttributes attributes)
        {
            base.ResolveAttributes(attributes);
            attributes.Class = ClassAttributeValue.Combine(attributes.Class, "fnx-split");
        }
    }
}

namespace FenraNix.UI.BlazorForms.Controls.Widgets
{
    public class ProgressBarControl : WebControl, IProgressBarControl
    {
        private double _value;
        public double Value { get => _value; set => SetValue(ref _value, value); }

        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            builder.OpenElement("div");
            builder.AddAttribute("class", "progress");
            builder.OpenElement("div");
            builder.AddAttribute("class", "progress-bar");
            // "0.##" keeps up to two decimals with a dot: 42.5 gives "width: 42.5%;" and 33.333
            // gives "width: 33.33%;". Values outside 0 to 100 are written as they are.
            builder.AddAttribute("style", "width: " + Value.ToString("0.##", CultureInfo.InvariantCulture) + "%;");
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    public class MarqueeProgressBarControl : WebControl, IMarqueeProgressBarControl
    {
        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            builder.OpenElement("div");
            builder.AddAttribute("class", "progress");
            builder.OpenElement("div");
            builder.AddAttribute("class", "progress-bar progress-bar-striped progress-bar-animated");
            // The bar always fills the full width and uses the striped, animated classes, since
            // there is no value to show.
            builder.AddAttribute("style", "width: 100%;");
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    public class SpinnerControl : WebControl, ISpinnerControl
    {
        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            builder.OpenElement("div");
            builder.AddAttribute("class", "spinner-border");
            builder.AddAttribute("role", "status");
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Charts are not drawn in the browser; the control keeps its place empty.
    /// </summary>
    public class ChartControl : WebControl, IChartControl
    {
        public object DataSource { get; set; }

        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            builder.OpenElement("div");
            RenderAttributes(builder);
            builder.CloseElement();
        }
    }
}
