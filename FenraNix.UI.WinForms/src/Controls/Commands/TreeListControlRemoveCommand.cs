/*
 * Removes the focused item from the collection that owns it in a tree control.
 */
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.WinForms.Utils;

namespace FenraNix.UI.WinForms.Controls.Commands
{
    internal class TreeListControlRemoveCommand : CollectionCommandBase
    {
        /// <summary>
        /// Available only for a tree control that allows collection edits and has a focused item
        /// whose owner collection exists and allows removal; the status then comes from
        /// CreateRemovePromptStatus.
        /// </summary>
        public override IUICommandStatus GetStatus(IListBaseControl parameter)
        {
            var focusedItem = parameter.FocusedItem;
            if (parameter is ITreeListControl tree)
            {
                if (parameter.AllowEditCollection && focusedItem != null)
                {
                    var col = tree.GetOwnerCollection(focusedItem);
                    if (col != null && CollectionDescriptorHelper.AllowRemove(col))
                        return CreateRemovePromptStatus();
                }
            }

            return UICommandStatus.Unavailable;
        }
        public override IUICommandResult Execute(IListBaseControl parameter)
        {
            // Here only the control type and a focused item are tested before removing it from its
            // owner collection.
            var focusedItem = parameter.FocusedItem;
            if (parameter is ITreeListControl tree)
            {
                if (focusedItem != null)
                {
                    var col = tree.GetOwnerCollection(focusedItem);
                    col.Remove(focusedItem);
                }
            }

            return null;
        }
    }
}
