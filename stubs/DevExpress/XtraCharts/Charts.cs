// Plain stand-in for DevExpress v19.2 WinForms (not served here): DevExpress.XtraCharts.
// The chart holds series bound to its data source (a series template makes one series per
// distinct value of SeriesDataMember). It draws nothing of its own (no chart renderer); the
// wizard and designer are property-grid dialogs over the chart.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.Utils;

namespace DevExpress.XtraCharts
{
    /// <summary>
    /// Imitates the XtraCharts chart API: a ChartControl holds its series, series template and
    /// diagram objects, and when its data source is set outside a BeginInit/EndInit pair, or the
    /// last EndInit closes, it rebuilds one series for each distinct SeriesDataMember value (only
    /// when the template names one) and colours every series from a fixed palette. Unlike
    /// DevExpress, the control paints no chart, and its wizard and designer are a property grid
    /// over the control.
    /// </summary>
    public enum ViewType
    {
        Bar, StackedBar, FullStackedBar, Point, Line, Spline, StepLine, StackedLine, FullStackedLine, Area, SplineArea, StepArea,
        StackedArea, StackedSplineArea, StackedStepArea, FullStackedArea, FullStackedSplineArea, FullStackedStepArea, Pie, Doughnut, NestedDoughnut, Funnel,
    }
    public enum ScaleMode { Automatic, Manual, Continuous }

    public class SeriesViewBase
    {
        internal SeriesViewBase(ViewType type) { Type = type; }
        public ViewType Type { get; }
        // Read by name (reflection): the colour the series is drawn with.
        internal Color ActualColor { get; set; }
        public Color Color { get; set; }
    }

    public class BarSeriesView : SeriesViewBase
    {
        public BarSeriesView() : base(ViewType.Bar) { }
        internal BarSeriesView(ViewType type) : base(type) { }
        public double BarWidth { get; set; } = 0.6;
    }

    public static class SeriesViewFactory
    {
        public static SeriesViewBase CreateInstance(ViewType type) =>
            type == ViewType.Bar || type == ViewType.StackedBar || type == ViewType.FullStackedBar ? new BarSeriesView(type) : new SeriesViewBase(type);
    }

    public class ValueDataMemberCollection : List<string>
    {
        public void AddRange(params string[] members) => base.AddRange(members);
    }

    public class SeriesBase
    {
        private SeriesViewBase _view = SeriesViewFactory.CreateInstance(ViewType.Bar);
        public string ArgumentDataMember { get; set; }
        public string SeriesDataMember { get; set; }
        public string LegendTextPattern { get; set; }
        public ValueDataMemberCollection ValueDataMembers { get; } = new ValueDataMemberCollection();
        /// <summary>The first value data member.</summary>
        public string Value1
        {
            get => ValueDataMembers.Count > 0 ? ValueDataMembers[0] : null;
            set { if (ValueDataMembers.Count > 0) ValueDataMembers[0] = value; else ValueDataMembers.Add(value); }
        }
        public SeriesViewBase View { get => _view; set => _view = value ?? SeriesViewFactory.CreateInstance(ViewType.Bar); }
    }

    public class Series : SeriesBase
    {
        public Series() { }
        public Series(string name, ViewType viewType) { Name = name; View = SeriesViewFactory.CreateInstance(viewType); }
        public string Name { get; set; }
        public object DataFilter { get; set; }
    }

    public class SeriesCollection : CollectionBase, IEnumerable<Series>
    {
        public Series this[int index] => (Series)List[index];
        public int Add(Series series) => List.Add(series);
        public new IEnumerator<Series> GetEnumerator() => InnerList.Cast<Series>().GetEnumerator();
    }

    public class RectangleIndents { public int All { get; set; } }
    public class GridLines { public bool Visible { get; set; } = true; }
    public class DateTimeScaleOptions { public ScaleMode ScaleMode { get; set; } }
    public class WholeRange { public bool AutoSideMargins { get; set; } = true; public double SideMarginsValue { get; set; } }

    public class Axis
    {
        public GridLines GridLines { get; } = new GridLines();
        public DefaultBoolean Visibility { get; set; }
        public DateTimeScaleOptions DateTimeScaleOptions { get; } = new DateTimeScaleOptions();
        public WholeRange WholeRange { get; } = new WholeRange();
    }

    public class XYDiagramPane { public Color BackColor { get; set; } public bool BorderVisible { get; set; } = true; }

    public class Diagram { }
    public class SimpleDiagram : Diagram { public RectangleIndents Margins { get; } = new RectangleIndents(); }
    public class XYDiagram : Diagram
    {
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
        public XYDiagramPane DefaultPane { get; } = new XYDiagramPane();
        public RectangleIndents Margins { get; } = new RectangleIndents();
        public bool Rotated { get; set; }
    }

    public class Legend { public DefaultBoolean Visibility { get; set; } }
    public class ChartElement { public Color BackColor { get; set; } public RectangleIndents Padding { get; } = new RectangleIndents(); public Legend Legend { get; } = new Legend(); }
    public class BorderOptions { public DefaultBoolean Visibility { get; set; } }
    public class ChartTitle { public string Text { get; set; } }
    public class ChartHitInfo { public Point HitPoint { get; internal set; } }

    /// <summary>A chart: series over a data source.</summary>
    public class ChartControl : Control, ISupportInitialize
    {
        private static readonly Color[] Palette = { Color.SteelBlue, Color.DarkOrange, Color.SeaGreen, Color.IndianRed, Color.MediumPurple, Color.Sienna, Color.HotPink, Color.Gray, Color.Olive, Color.Teal };
        private object _dataSource;
        private int _initCount;

        public SeriesCollection Series { get; } = new SeriesCollection();
        public SeriesBase SeriesTemplate { get; } = new SeriesBase();
        public ChartElement Chart { get; } = new ChartElement();
        public BorderOptions BorderOptions { get; } = new BorderOptions();
        public ChartTitle EmptyChartText { get; } = new ChartTitle();
        public bool AllowGesture { get; set; }

        public object DataSource
        {
            get => _dataSource;
            set { _dataSource = value; if (_initCount == 0) BindData(); }
        }

        /// <summary>XY charts get an XY diagram; pie, doughnut and funnel a simple one.</summary>
        public Diagram Diagram
        {
            get
            {
                var type = Series.Cast<Series>().Select(s => (ViewType?)s.View.Type).FirstOrDefault() ?? SeriesTemplate.View.Type;
                if (type == ViewType.Pie || type == ViewType.Doughnut || type == ViewType.NestedDoughnut || type == ViewType.Funnel)
                    return _simple ?? (_simple = new SimpleDiagram());
                return _xy ?? (_xy = new XYDiagram());
            }
        }
        private XYDiagram _xy;
        private SimpleDiagram _simple;

        public void BeginInit() => _initCount++;
        public void EndInit() { if (_initCount > 0 && --_initCount == 0) BindData(); }

        /// <summary>
        /// Only returns the point; DevExpress's CalcHitInfo also reports which chart element lies
        /// under it, and this stub never does.
        /// </summary>
        public ChartHitInfo CalcHitInfo(Point point, bool useCache = false) => new ChartHitInfo { HitPoint = point };

        protected virtual void OnBoundDataChanged(EventArgs e) { }

        private void BindData()
        {
            if (_dataSource != null && !string.IsNullOrEmpty(SeriesTemplate.SeriesDataMember))
            {
                var rows = (ListBindingHelper.GetList(_dataSource) as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
                var names = rows.Select(r => Convert.ToString(TypeDescriptor.GetProperties(r).Find(SeriesTemplate.SeriesDataMember, true)?.GetValue(r))).Distinct().ToList();
                Series.Clear();
                foreach (var name in names)
                {
                    var s = new Series(name, SeriesTemplate.View.Type) { ArgumentDataMember = SeriesTemplate.ArgumentDataMember, LegendTextPattern = SeriesTemplate.LegendTextPattern };
                    s.ValueDataMembers.AddRange(SeriesTemplate.ValueDataMembers.ToArray());
                    Series.Add(s);
                }
            }
            var i = 0;
            foreach (Series s in Series) s.View.ActualColor = Palette[i++ % Palette.Length];
            OnBoundDataChanged(EventArgs.Empty);
        }

        /// <summary>Saves the series definitions as XML.</summary>
        public void SaveToStream(Stream stream)
        {
            // Writes only the template and the series names, views and data members in this stub's
            // own XML, not DevExpress's full chart layout.
            var doc = new XDocument(new XElement("Chart",
                new XElement("Template", new XAttribute("view", SeriesTemplate.View.Type), new XAttribute("series", SeriesTemplate.SeriesDataMember ?? ""), new XAttribute("argument", SeriesTemplate.ArgumentDataMember ?? ""), new XAttribute("values", string.Join(";", SeriesTemplate.ValueDataMembers))),
                Series.Cast<Series>().Select(s => new XElement("Series", new XAttribute("name", s.Name ?? ""), new XAttribute("view", s.View.Type), new XAttribute("argument", s.ArgumentDataMember ?? ""), new XAttribute("values", string.Join(";", s.ValueDataMembers))))));
            var w = new StreamWriter(stream);
            doc.Save(w);
            w.Flush();
        }

        public void LoadFromStream(Stream stream)
        {
            XDocument doc;
            try { doc = XDocument.Load(stream); } catch (System.Xml.XmlException) { return; }
            var t = doc.Root?.Element("Template");
            if (t != null)
            {
                if (Enum.TryParse((string)t.Attribute("view"), out ViewType tv)) SeriesTemplate.View = SeriesViewFactory.CreateInstance(tv);
                SeriesTemplate.SeriesDataMember = (string)t.Attribute("series");
                SeriesTemplate.ArgumentDataMember = (string)t.Attribute("argument");
                SeriesTemplate.ValueDataMembers.Clear();
                SeriesTemplate.ValueDataMembers.AddRange(((string)t.Attribute("values") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            }
            Series.Clear();
            foreach (var e in doc.Root?.Elements("Series") ?? Enumerable.Empty<XElement>())
            {
                var s = new Series((string)e.Attribute("name"), Enum.TryParse((string)e.Attribute("view"), out ViewType v) ? v : ViewType.Bar) { ArgumentDataMember = (string)e.Attribute("argument") };
                s.ValueDataMembers.AddRange(((string)e.Attribute("values") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
                Series.Add(s);
            }
            BindData();
        }
    }

    /// <summary>A dialog with a property grid over the chart (wizard and designer).</summary>
    public class ChartPropertiesForm : Form
    {
        public ChartPropertiesForm(ChartControl chart, string title)
        {
            Text = title;
            Size = new Size(600, 500);
            var grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = chart };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(grid);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}

namespace DevExpress.XtraCharts.Wizard
{
    public class ChartWizard
    {
        private readonly DevExpress.XtraCharts.ChartControl _chart;
        public ChartWizard(object chart) { _chart = chart as DevExpress.XtraCharts.ChartControl; }
        /// <summary>
        /// Opens a plain property grid, unlike DevExpress's ChartWizard with its wizard pages.
        /// </summary>
        public DialogResult ShowDialog() { using (var f = new DevExpress.XtraCharts.ChartPropertiesForm(_chart, "Chart Wizard")) return f.ShowDialog(); }
    }
}

namespace DevExpress.XtraCharts.Designer
{
    public class ChartDesigner
    {
        private readonly DevExpress.XtraCharts.ChartControl _chart;
        public ChartDesigner(object chart) { _chart = chart as DevExpress.XtraCharts.ChartControl; }
        public DialogResult ShowDialog() { using (var f = new DevExpress.XtraCharts.ChartPropertiesForm(_chart, "Chart Designer")) return f.ShowDialog(); }
    }
}

namespace DevExpress.XtraCharts.Native
{
    /// <summary>Marks the namespace the project imports; it holds nothing the project calls.</summary>
    internal static class NativeNamespace { }
}
