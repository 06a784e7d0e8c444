using System.Collections.Generic;
using FenraNix.UI.Design.Controls;
using FenraNix.UI.Design.Descriptors;

namespace FenraNix.UI.Design.Views
{
    /// <summary>
    /// A node of the visual model the model resolver makes and the view resolver visits.
    /// </summary>
    public abstract class UIVisualModel
    {
        public string Id { get; set; }
    }

    public enum UIWrapDirection
    {
        Right,
        Left
    }

    /// <summary>
    /// The size of a grid row or column; Value counts pixels or star shares.
    /// </summary>
    public class UIGridLength
    {
        public GridUnitType UnitType { get; set; }
        public double Value { get; set; }
    }

    public class UIGridLayoutCell
    {
        public int Row { get; set; }
        public int Column { get; set; }
        public int RowSpan { get; set; } = 1;
        public int ColumnSpan { get; set; } = 1;
        public UIVisualModel Content { get; set; }
    }

    public class UIGridLayoutModel : UIVisualModel
    {
        public List<UIGridLength> RowDefinitions { get; } = new List<UIGridLength>();
        public List<UIGridLength> ColumnDefinitions { get; } = new List<UIGridLength>();
        public List<UIGridLayoutCell> Children { get; } = new List<UIGridLayoutCell>();
        public bool AutoSize { get; set; }
    }

    public class UIStackLayoutModel : UIVisualModel
    {
        public List<UIVisualModel> Children { get; } = new List<UIVisualModel>();
    }

    public class UIWrapLayoutModel : UIVisualModel
    {
        public UIWrapDirection Direction { get; set; }
        public bool AutoSize { get; set; }
        public List<UIVisualModel> Children { get; } = new List<UIVisualModel>();
    }

    public class UIGroupViewModel : UIVisualModel
    {
        public string Caption { get; set; }
        public bool ShowBorder { get; set; } = true;
        public UIVisualModel Content { get; set; }
    }

    public class UIContentPageModel : UIVisualModel
    {
        public string Caption { get; set; }
        public UIVisualModel Content { get; set; }
    }

    /// <summary>
    /// Tabs: each page one child group.
    /// </summary>
    public class UIMultiPageModel : UIVisualModel
    {
        public List<UIContentPageModel> Pages { get; } = new List<UIContentPageModel>();
    }

    public class UIButtonModel : UIVisualModel
    {
        public UIElementCommand Command { get; set; }
    }

    /// <summary>
    /// The control of one member: an editor, list, tree or nested view as its Kind says.
    /// </summary>
    public class UIDataControlModel : UIVisualModel
    {
        public UIProperty Property { get; set; }
    }

    /// <summary>
    /// A list (Content) beside the details of its focused item.
    /// </summary>
    public class UICollectionMasterDetailViewModel : UIVisualModel
    {
        public UIVisualModel Content { get; set; }
        public UIDataControlModel CollectionMemberModel { get; set; }
        public ListControlSettings CollectionSettings { get; set; }
    }

    /// <summary>
    /// A list (Content) with the view of its filters (the member FilterViewProperty) beside it.
    /// </summary>
    public class UICollectionWithFiltersViewModel : UIVisualModel
    {
        public string FilterViewProperty { get; set; }
        public UIVisualModel Content { get; set; }
    }
}
