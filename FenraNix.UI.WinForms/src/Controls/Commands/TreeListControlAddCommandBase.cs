/*
 * Shared status and execution for tree add commands: both require a tree control that allows
 * collection edits, and a subclass picks the target collection. Status is Available only if the
 * base class reports it can add there; otherwise Execute returns null.
 */
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls.Lists;

namespace FenraNix.UI.WinForms.Controls.Commands
{
    internal abstract class TreeListControlAddCommandBase : CollectionCommandBase
    {
        protected abstract object GetDataSource(ITreeListControl control);

        public override IUICommandStatus GetStatus(IListBaseControl parameter)
        {
            if (parameter is ITreeListControl tree && parameter.AllowEditCollection)
            {
                var d = GetDataSource(tree);
                if (CanAdd(d))
                    return UICommandStatus.Available;
            }

            return UICommandStatus.Unavailable;
        }
        public override IUICommandResult Execute(IListBaseControl parameter)
        {
            if (parameter is ITreeListControl tree && parameter.AllowEditCollection)
            {
                var d = GetDataSource(tree);
                return Add(parameter, d);
            }

            return null;
        }
    }
}
