/*
 * Contracts for a window definition, which gives the window's kind, group, order, caption and
 * image and builds its content, and for the groups that definitions point to by GroupId.
 */
using System;
using System.Runtime.InteropServices;

namespace ELMEVEX.App.Windows
{
    /// <summary>
    /// If this type were passed to the export attribute's GetContractName, this Guid value would be
    /// its contract name.
    /// </summary>
    [Guid("096BDD93-1561-40F8-8EB8-EA281136CA14")]
    public interface IAppWindowDefinition
    {
        AppWindowType WindowType { get; }
        Guid GroupId { get; }
        float Order { get; }
        string Caption { get; }
        object Image { get; }

        string VariantId { get; }

        object CreateContent(AppDesktopWindow window);
    }

    public interface IAppWindowGroup
    {
        Guid Id { get; }
        string Caption { get; }
        object Image { get; }
        float Order { get; }
    }
}
