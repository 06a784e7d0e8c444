using System.Collections.Generic;
using Zalledor.Security;

namespace Zalledor.UI
{
    /// <summary>
    /// A view model that lists the pages it can open.
    /// </summary>
    public interface IViewModelWithPages
    {
        IList<IViewModelPageDefinition> GetDefinedPages();
    }

    /// <summary>
    /// One page a view model can open, with its group and access.
    /// </summary>
    public interface IViewModelPageDefinition
    {
        string ID { get; }
        string GroupCaption { get; }
        string Caption { get; }
        bool CanAccess { get; }
        PermissionRule AccessPermission { get; }
        void Open();
    }
}
