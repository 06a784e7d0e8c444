/*
 * Wraps the DevExpress chart so it can be fed from an arbitrary data source through a
 * ChartDataSourceAdapter. Assigning DataSource loads the source into the adapter asynchronously,
 * rebuilds the series, rebinds the base chart and then adjusts the diagram and legend.
 * RefreshItems rebinds without rebuilding series. OnBoundDataChanged recolours series after
 * DevExpress generates them. Layout is kept as a string through the stream save and restore
 * methods. A right-click offers the designer and wizard only while DataSource is unset.
 */
using System;
using System.Linq;
using DevExpress.Utils.Menu;
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Charts;
using FenraNix.UI.WinForms.Controls;
using FenraNix.Utils;
using FenraNix.UI.WinForms.Utils;
using StreamHelper = FenraNix.UI.WinForms.Utils.StreamHelper;
using DevExpress.XtraCharts;
using DevExpress.XtraCharts.Designer;
using DevExpress.XtraCharts.Native;
using DevExpress.XtraCharts.Wizard;

namespace FenraNix.UI.DevForms.Controls.Charts
{
    public class DvChartControl : ChartControl, IChartControl, IVisualControl, IControl, IControlWithLayoutState, IChartControlOld, IControlWithRefreshItems
    {
        public IControlVisualController VisualController { get; }
        public UIChartViewType ViewType { get; set; }
        public bool Rotated { get; set; }
        public bool ContentOnly { get; set; }

        /// <summary>
        /// These preferred members only go into the adapter. ApplySeries binds with the adapter's
        /// own SeriesMember, ArgumentMember and ValueMember, while ApplyViewSettings and
        /// OnBoundDataChanged compare these preferred values.
        /// </summary>
        public string SeriesMember { get => DataSourceAdapter.PreferredSeriesMember; set => DataSourceAdapter.PreferredSeriesMember = value; }
        public string ArgumentMember { get => DataSourceAdapter.PreferredArgumentMember; set => DataSourceAdapter.PreferredArgumentMember = value; }
        public string ValueMember { get => DataSourceAdapter.PreferredValueMember; set => DataSourceAdapter.PreferredValueMember = value; }

        private ChartDataSourceAdapter DataSourceAdapter { get; } = new ChartDataSourceAdapter();

        private object _dataSource;
        public object DataSource
        {
            get => _dataSource;
            set
            {
                // The comparison is by reference, so assigning the same instance again starts no
                // reload.
                if (_dataSource != value)
                {
                    _dataSource = value;
                    OnDataSourceChanged();
                }
            }
        }
        /// <summary>
        /// The explicit interface member reads and writes ChartControl's own binding directly,
        /// skipping the adapter, the series rebuild and the view settings.
        /// </summary>
        object IChartControlOld.DataSource
        {
            get { return base.DataSource; }
            set { base.DataSource = value; }
        }

        public DvChartControl()
        {
            VisualController = new WinFormsControlInfo(this);
            AllowGesture = true;
        }

        /// <summary>
        /// Because this is async void, the DataSource setter returns before loading finishes. A
        /// failure in the adapter or in series setup is caught here and shown as the empty-chart
        /// text instead of being thrown.
        /// </summary>
        private async void OnDataSourceChanged()
        {
            BeginInit();
            try
            {
                await DataSourceAdapter.SetDataSourceAsync(DataSource);

                // The old binding and series are cleared first so stale series never mix with new
                // ones. A null adapter source leaves the chart empty.
                base.DataSource = null;
                Series.Clear();
                if (DataSourceAdapter.DataSource != null)
                {
                    ApplySeries();
                    // The binding is set only after the series or template is configured, so
                    // DevExpress binds with the right members.
                    base.DataSource = CreateDataSource();
                }
            }
            catch (Exception ex)
            {
                base.DataSource = null;
                Series.Clear();
                EmptyChartText.Text = ex.Message;
            }
            finally
            {
                EndInit();
            }

            // This runs after EndInit so the diagram reflects the new series, and it runs even
            // when loading failed. It is outside the catch, so an exception here is not caught.
            ApplyViewSettings();
        }
        public void RefreshItems()
        {
            // This rebinds only when the adapter reports a change. Series are not rebuilt, so
            // changed member names take effect only through a new DataSource.
            if (DataSourceAdapter.UpdateDataSource())
                base.DataSource = CreateDataSource();
        }

        private void ApplySeries()
        {
            // With a series member, the template makes one series per distinct series value.
            // Pie-like views label legend items with series name and argument.
            if (!string.IsNullOrEmpty(DataSourceAdapter.SeriesMember))
            {
                SeriesTemplate.LegendTextPattern = ViewType.In(UIChartViewType.Pie, UIChartViewType.Doughnut, UIChartViewType.NestedDoughnut, UIChartViewType.Funnel) ? "{S} - {A}" : null;
                SeriesTemplate.SeriesDataMember = DataSourceAdapter.SeriesMember;
                SeriesTemplate.ArgumentDataMember = DataSourceAdapter.ArgumentMember;
                SeriesTemplate.Value1 = DataSourceAdapter.ValueMember;
                SeriesTemplate.View = SeriesViewFactory.CreateInstance(GetSeriesViewType());
                return;
            }

            // Without a series member there is one series named "Series". Its legend shows only
            // the argument, and only for pie-like views.
            var series1 = new DevExpress.XtraCharts.Series("Series", GetSeriesViewType());
            series1.ArgumentDataMember = DataSourceAdapter.ArgumentMember;
            series1.LegendTextPattern = ViewType.In(UIChartViewType.Pie, UIChartViewType.Doughnut, UIChartViewType.NestedDoughnut, UIChartViewType.Funnel) ? "{A}" : null;
            series1.ValueDataMembers.AddRange(DataSourceAdapter.ValueMember);
            Series.Add(series1);
        }
        private void ApplyViewSettings()
        {
            var diagram = Diagram;
            var xyDiagram = diagram as XYDiagram;
            var simpleDiagram = diagram as SimpleDiagram;

            // ContentOnly strips background, padding, margins, borders, grid lines and axes,
            // leaving just the plotted data.
            if (ContentOnly)
            {
                Chart.BackColor = System.Drawing.Color.Transparent;
                if (xyDiagram != null)
                    xyDiagram.DefaultPane.BackColor = System.Drawing.Color.Transparent;

                Chart.Padding.All = 0;
                if (xyDiagram != null)
                    xyDiagram.Margins.All = 0;
                else if (simpleDiagram != null)
                    simpleDiagram.Margins.All = 0;

                BorderOptions.Visibility = DevExpress.Utils.DefaultBoolean.False;
                if (xyDiagram != null)
                    xyDiagram.DefaultPane.BorderVisible = false;

                if (xyDiagram != null)
                {
                    xyDiagram.AxisX.GridLines.Visible = false;
                    xyDiagram.AxisY.GridLines.Visible = false;
                    xyDiagram.AxisX.Visibility = DevExpress.Utils.DefaultBoolean.False;
                    xyDiagram.AxisY.Visibility = DevExpress.Utils.DefaultBoolean.False;
                }
            }

            if (xyDiagram != null)
                xyDiagram.AxisX.DateTimeScaleOptions.ScaleMode = ScaleMode.Manual;
            // For DateTime arguments on an XY diagram, the side margin value is set to zero.
            if (xyDiagram != null && DataSourceAdapter.ArgumentType == typeof(DateTime))
            {
                xyDiagram.AxisX.WholeRange.AutoSideMargins = true;
                xyDiagram.AxisX.WholeRange.SideMarginsValue = 0.0;
            }
            if (xyDiagram != null)
            {
                xyDiagram.Rotated = Rotated;

                // Rotated bars are widened 3.5 times; for example, a width of 0.6 becomes 2.1.
                if (Rotated)
                    foreach (DevExpress.XtraCharts.Series series in Series)
                    {
                        if (series.View is BarSeriesView view1)
                            view1.BarWidth *= 3.5;
                    }
            }
            
            // The legend shows for several series, for none, or for pie-like views. For example,
            // one line series hides it and three series show it.
            bool visible = Series.Count > 1 || Series.Count == 0 || ViewType.In(UIChartViewType.Pie, UIChartViewType.Doughnut, UIChartViewType.NestedDoughnut, UIChartViewType.Funnel);
            // A bar chart whose series member equals its argument member has one bar per series,
            // so the legend is hidden and series are told apart by the colours set in
            // OnBoundDataChanged.
            if (ViewType == UIChartViewType.Bar && SeriesMember == ArgumentMember)
                visible = false;
            Chart.Legend.Visibility = visible ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
        }
        private object CreateDataSource()
        {
            var dataSource = DataSourceAdapter.ActiveDataSource;

            // Tuple items of length 2 or 3 are read dynamically and copied into System.Tuple
            // objects. Other lengths and non-tuple items pass through unchanged.
            var type = CollectionHelper.GetItemType(dataSource);
            if (type != null && type.IsTuple(true))
            {
                switch (type.GetTupleLength(true))
                {
                    case 2: return dataSource.Cast<dynamic>().Select(x => Tuple.Create(x.Item1, x.Item2)).ToList();
                    case 3: return dataSource.Cast<dynamic>().Select(x => Tuple.Create(x.Item1, x.Item2, x.Item3)).ToList();
                }
            }

            return dataSource;
        }
        private ViewType GetSeriesViewType()
        {
            // Any unmapped view type throws. Inside OnDataSourceChanged this ends as empty-chart
            // text.
            return ViewType switch
            {
                UIChartViewType.Line => DevExpress.XtraCharts.ViewType.Line,
                UIChartViewType.Spline => DevExpress.XtraCharts.ViewType.Spline,
                UIChartViewType.StepLine => DevExpress.XtraCharts.ViewType.StepLine,
                UIChartViewType.StackedLine => DevExpress.XtraCharts.ViewType.StackedLine,
                UIChartViewType.StackedLineFull => DevExpress.XtraCharts.ViewType.FullStackedLine,
                UIChartViewType.Area => DevExpress.XtraCharts.ViewType.Area,
                UIChartViewType.SplineArea => DevExpress.XtraCharts.ViewType.SplineArea,
                UIChartViewType.StepArea => DevExpress.XtraCharts.ViewType.StepArea,
                UIChartViewType.StackedArea => DevExpress.XtraCharts.ViewType.StackedArea,
                UIChartViewType.StackedSplineArea => DevExpress.XtraCharts.ViewType.StackedSplineArea,
                UIChartViewType.StackedStepArea => DevExpress.XtraCharts.ViewType.StackedStepArea,
                UIChartViewType.StackedAreaFull => DevExpress.XtraCharts.ViewType.FullStackedArea,
                UIChartViewType.StackedSplineAreaFull => DevExpress.XtraCharts.ViewType.FullStackedSplineArea,
                UIChartViewType.StackedStepAreaFull => DevExpress.XtraCharts.ViewType.FullStackedStepArea,
                UIChartViewType.Bar => DevExpress.XtraCharts.ViewType.Bar,
                UIChartViewType.StackedBar => DevExpress.XtraCharts.ViewType.StackedBar,
                UIChartViewType.StackedBarFull => DevExpress.XtraCharts.ViewType.FullStackedBar,
                UIChartViewType.Point => DevExpress.XtraCharts.ViewType.Point,
                UIChartViewType.Pie => DevExpress.XtraCharts.ViewType.Pie,
                UIChartViewType.Doughnut => DevExpress.XtraCharts.ViewType.Doughnut,
                UIChartViewType.NestedDoughnut => DevExpress.XtraCharts.ViewType.NestedDoughnut,
                UIChartViewType.Funnel => DevExpress.XtraCharts.ViewType.Funnel,
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        protected override void OnBoundDataChanged(EventArgs e)
        {
            base.OnBoundDataChanged(e);
            // Each series takes the colour DevExpress gave the series whose index equals its
            // name's alphabetical rank. For example, with series ordered C, A, B: A gets
            // Series[0]'s colour, B gets Series[1]'s and C gets Series[2]'s. Colours are all
            // collected by ToList before any is assigned, so reads see the original colours.
            // Duplicate series names make ToDictionary throw.
            if (!string.IsNullOrEmpty(SeriesMember) && SeriesMember == ArgumentMember && Series.Count > 1)
            {
                var names = Series.Select(x => x.Name).OrderBy(x => x).Select((x, i) => (x, i)).ToDictionary(x => x.x, x => x.i);
                foreach (var (series, color) in Series.Select(x => (Series: (DevExpress.XtraCharts.Series)x, Color: (System.Drawing.Color)Series[names[x.Name]].View.GetPropertyValue("ActualColor", true))).ToList())
                    series.View.Color = color;
            }
        }

        public object Layout
        {
            // Setting a non-string value is ignored.
            get => StreamHelper.SaveToString(SaveLayoutToStream);
            set
            {
                if (value is string txt)
                    StreamHelper.RestoreFromString(RestoreLayoutFromStream, txt);
            }
        }

        /// <summary>
        /// Returns true only when the designer closes with OK.
        /// </summary>
        public bool ShowDesigner()
        {
            if (new ChartDesigner(this).ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return false;

            return true;
        }
        /// <summary>
        /// Returns true only when the wizard closes with OK.
        /// </summary>
        public bool ShowWizard()
        {
            if (new ChartWizard(this).ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return false;

            return true;
        }

        public void SaveLayoutToStream(System.IO.Stream stream)
        {
            SaveToStream(stream);
        }
        public void RestoreLayoutFromStream(System.IO.Stream stream)
        {
            LoadFromStream(stream);
        }

        #region Actions

        /// <summary>
        /// A right button press never reaches the base handler.
        /// </summary>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
                ShowPopupMenu(e.Location);
            else
                base.OnMouseDown(e);
        }

        private void ShowPopupMenu(System.Drawing.Point location)
        {
            // Only the public DataSource is checked, so a chart bound through the IChartControlOld
            // member still shows the menu.
            if (DataSource != null)
                return;

            ((IDXDropDownControl)new DXPopupMenu()
            {
                Items =
                {
                    new DXMenuItem("Show Designer", (s2, e2) => ShowDesigner()),
                    new DXMenuItem("Show Wizard", (s2, e2) => ShowWizard())
                }
            }).Show(new SkinMenuManager(DevExpress.LookAndFeel.UserLookAndFeel.Default), this, location);
        }

        #endregion
    }
}
