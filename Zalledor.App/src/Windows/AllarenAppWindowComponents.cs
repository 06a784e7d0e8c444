/*
 * Describes the main window's menus and menu groups as a template. Each public getter forwards to
 * a protected abstract Core method that a subclass supplies, so callers see one fixed surface
 * while the lookup lives in the subclass. Menus and groups are both plain id and caption pairs,
 * set once in their constructors.
 */
using System.Collections.Generic;

namespace Zalledor.App
{
    /// <summary>
    /// The menus of the main window and the window groups they list (the host exports the
    /// implementation).
    /// </summary>
    public abstract class AllarenAppWindowComponents
    {
        public IList<AllarenAppWindowMenuInfo> GetMenus() => GetMenusCore();
        public AllarenAppWindowMenuInfo GetMenu(string menuId) => GetMenuCore(menuId);
        public IList<AllarenAppWindowMenuGroupInfo> GetMenuGroups() => GetMenuGroupsCore();
        public AllarenAppWindowMenuGroupInfo GetMenuGroup(string groupId) => GetMenuGroupCore(groupId);

        /// <summary>
        /// The public getters add no checks, so what an unknown id or an empty list gives is
        /// decided by the subclass alone.
        /// </summary>
        protected abstract IList<AllarenAppWindowMenuInfo> GetMenusCore();
        protected abstract AllarenAppWindowMenuInfo GetMenuCore(string menuId);
        protected abstract IList<AllarenAppWindowMenuGroupInfo> GetMenuGroupsCore();
        protected abstract AllarenAppWindowMenuGroupInfo GetMenuGroupCore(string groupId);
    }

    /// <summary>
    /// Immutable id and caption of one menu; the id is the key GetMenu takes.
    /// </summary>
    public class AllarenAppWindowMenuInfo
    {
        public string Id { get; }
        public string Caption { get; }

        public AllarenAppWindowMenuInfo(string id, string caption)
        {
            Id = id;
            Caption = caption;
        }
    }

    public class AllarenAppWindowMenuGroupInfo
    {
        public string Id { get; }
        public string Caption { get; }

        public AllarenAppWindowMenuGroupInfo(string id, string caption)
        {
            Id = id;
            Caption = caption;
        }
    }
}
