/*
 * Holds the CSS class names the Blazor controls put on their markup, grouped by control kind:
 * workspace layout, tabbed containers, input validation state, tables, cells, ribbon, focus,
 * scheduler and data-state borders. The earlier groups are plain string constants, and from the
 * table group on they are ClassAttributeValue instances, so they can be passed straight to the
 * builder's class-attribute overload.
 */
using FenraNix.UI.Utils;

namespace FenraNix.UI.BlazorForms;

internal static class CssClasses
{
    // Workspace
    public const string Workspace = "elmevex-ws";
    /// <summary>
    /// Workspace names carry the "elmevex-ws" prefix, with "-v"/"-h" suffixes for vertical and
    /// horizontal layout; the stylesheet matches these exact strings.
    /// </summary>
    public const string WorkspaceGroup = "elmevex-ws-gr";
    public const string WorkspaceGroupVertical = "elmevex-ws-gr-v";
    public const string WorkspaceGroupHorizontal = "elmevex-ws-gr-h";
    public const string WorkspaceElement = "elmevex-ws-it";

    public const string WorkspaceBackstage = "elmevex-ws-bs";

    public const string WorkspaceSplitter = "elmevex-ws-sp";
    public const string WorkspaceSplitterVertical = "elmevex-ws-sp-v";
    public const string WorkspaceSplitterHorizontal = "elmevex-ws-sp-h";

    // Tabbed
    public const string Tabbed = "elmevex-pc";
    public const string TabbedHeader = "elmevex-pc-h";
    public const string TabbedHeaderItems = "elmevex-pc-nv";
    public const string TabbedHeaderItemsItem = "elmevex-pc-nv-it";
    public const string TabbedContent = "elmevex-pc-c";

    // Input data state
    public const string InputDataStateSuccess = "is-valid";
    /// <summary>
    /// Unlike the prefixed names, the two input-state classes carry no prefix, so they match
    /// whatever stylesheet rules use these bare names.
    /// </summary>
    public const string InputDataStateError = "is-invalid";

    // Table
    public static readonly ClassAttributeValue TableContainer = "elmevex-table-container";
    /// <summary>
    /// ClassAttributeValue cannot be a const type, so these are static readonly fields assigned
    /// from string literals through its implicit conversion.
    /// </summary>
    public static readonly ClassAttributeValue Table = "elmevex-table";
    public static readonly ClassAttributeValue TableColumn = "elmevex-table-column";
    public static readonly ClassAttributeValue TableGroup = "elmevex-table-group";
    public static readonly ClassAttributeValue TableItemTrTop = "elmevex-table-item-tr-top";
    public static readonly ClassAttributeValue TableItemTrBottom = "elmevex-table-item-tr-bottom";
    public static readonly ClassAttributeValue TableItemDetails = "elmevex-table-item-details";

    // Cells
    public static readonly ClassAttributeValue CellIcon = "elmevex-cell-icon";
    public static readonly ClassAttributeValue CellImage = "elmevex-cell-image";

    // Ribbon
    public static readonly ClassAttributeValue Ribbon = "elmevex-ribbon";

    // Focusable
    public static readonly ClassAttributeValue Focusable = "elmevex-focusable";

    // Scheduler
    public static readonly ClassAttributeValue SchedulerCurrentDate = "elmevex-scheduler-currentdate";

    // Design
    public static readonly ClassAttributeValue TabPageDataState = "border-bottom";
    /// <summary>
    /// The data-state markers are also bare class names without the prefix.
    /// </summary>
    public static readonly ClassAttributeValue ListRowDataState = "border-left";
}
