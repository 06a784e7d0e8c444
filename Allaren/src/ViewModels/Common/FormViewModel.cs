using System.ComponentModel;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using Allaren.DB;
using Allaren.HrDB;
using Allaren.ViewModels.Common.Controllers;

namespace Allaren.ViewModels.Common
{
    /// <summary>
    /// The form of an entity, shown as a dialog: OK runs SaveCommand and closes it; the caller
    /// then saves with SaveFormData.
    /// </summary>
    [UIWindow(UIWindowType.Dialog)]
    public abstract class FormViewModel<TEntity> : BaseViewModel where TEntity : BaseEntity, new()
    {
        private int _version;

        [Browsable(false)]
        [UIBrowsable(false)]
        public TEntity Entity { get; set; }

        internal virtual void SetFormView() { }

        public virtual void SaveCommand() { }

        /// <summary>The count of changes made in the form; OK needs one.</summary>
        protected void ResetVersion(int version) => _version = version;

        public virtual IUICommandStatus CanSaveCommand() => _version > 0 || !Entity.IsNew ? UICommandStatus.Available : UICommandStatus.Unavailable;

        [UICommand(UICommandSection.Common, 90), DisplayName("OK")]
        public IUICommandResult OkCommand()
        {
            SaveCommand();
            return UICommand.RequestOk();
        }
        public IUICommandStatus CanOkCommand() => CanSaveCommand();

        internal virtual bool SaveFormData()
        {
            DbUnit<TEntity>.Repository.UpsertOne(Entity);
            return true;
        }
    }
}
