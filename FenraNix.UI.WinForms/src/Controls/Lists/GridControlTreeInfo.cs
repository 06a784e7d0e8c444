/*
 * Holds three member names for tree-shaped grid data: the item ID, the parent ID and the tree
 * member. The constructor validates each name with Guard and refuses an ID name that equals the
 * parent ID name, and the names cannot change after construction.
 */
using System;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Controls.Lists
{
    public class GridControlTreeInfo
    {
        #region Properties

        public string IDPropertyName => _idPropertyName;
        public string ParentIDPropertyName => _parentIDPropertyName;
        public string TreePropertyName => _treePropertyName;

        #endregion
        #region Fields

        private readonly string _idPropertyName;
        private readonly string _parentIDPropertyName;
        private readonly string _treePropertyName;

        #endregion

        public GridControlTreeInfo(string idPropertyName, string parentIDPropertyName, string treePropertyName)
        {
            Guard.ArgumentIsValidMemberName(idPropertyName, nameof(idPropertyName));
            Guard.ArgumentIsValidMemberName(parentIDPropertyName, nameof(parentIDPropertyName));
            Guard.ArgumentIsValidMemberName(treePropertyName, nameof(treePropertyName));

            // This is an ordinal, case-sensitive comparison, so names such as "Id" and "ID" are
            // accepted as different.
            if (idPropertyName == parentIDPropertyName)
                throw new ArgumentException($"{nameof(idPropertyName)} == {nameof(parentIDPropertyName)}", nameof(parentIDPropertyName));

            _idPropertyName = idPropertyName;
            _parentIDPropertyName = parentIDPropertyName;
            _treePropertyName = treePropertyName;
        }
    }
}
