/*
 * Names the chart kinds: line, area, bar, point, pie, doughnut and funnel families, with stacked
 * variants and variants suffixed Full.
 */
namespace FenraNix.UI.Controls.Charts
{
    public enum UIChartViewType
    {
        Line,
        Spline,
        StepLine,
        StackedLine,
        StackedLineFull,
        Area,
        SplineArea,
        StepArea,
        StackedArea,
        StackedSplineArea,
        StackedStepArea,
        StackedAreaFull,
        StackedSplineAreaFull,
        StackedStepAreaFull,
        Bar,
        StackedBar,
        StackedBarFull,
        Point,
        Pie,
        Doughnut,
        NestedDoughnut,
        Funnel
    }
}
