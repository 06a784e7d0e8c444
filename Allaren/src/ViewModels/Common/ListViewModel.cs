/*
 * Lists an entity's rows that match Model and edits them through a form dialog. Add opens the form
 * on a new entity and Edit on the focused row's entity; when the dialog returns true and
 * SaveFormData succeeds, UpdateListAfterEdit reloads Items from the database. Delete does nothing
 * and returns false unless a subclass overrides it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using Zalledor.UI;
using Zalledor.UI.Attributes;
using Allaren.DB;
using Allaren.HrDB;
using Allaren.ViewModels.Common.Controllers;

namespace Allaren.ViewModels.Common
{
    /// <summary>
    /// The rows of an entity that match a model (DbUnit GetListFor), with adding through the form
    /// and deleting.
    /// </summary>
    [UIWindow(UIWindowType.Dialog)]
    public abstract class ListViewModel<TItem, TForm, TEntity> : BaseViewModel
        where TItem : ItemViewModel<TEntity>, new()
        where TForm : FormViewModel<TEntity>, new()
        where TEntity : BaseEntity, new()
    {
        private List<TItem> _items;

        protected TEntity Model { get; }

        /// <summary>
        /// setItems false lets a subclass set up its state before it calls SetItems itself, since
        /// this body runs before the subclass constructor body.
        /// </summary>
        protected ListViewModel(TEntity model, bool setItems)
        {
            Model = model;
            if (setItems)
                SetItems();
        }

        [UILayout(0, 0, RowSizeMode = SizeMode.Fill)]
        [UILabel(Show = false)]
        [UIList(FocusedItemProperty = nameof(FocusedItem), Editable = false, ReadOnly = true, ShowFind = true)]
        public List<TItem> Items { get => _items; private set => SetValue(ref _items, value); }

        [Browsable(false)]
        public TItem FocusedItem { get; set; }

        public void SetItems()
        {
            Items = DbUnit<TEntity>.Repository.GetListFor(Model).Select(i => new TItem { Entity = i }).ToList();
        }

        internal virtual void UpdateListAfterEdit() => SetItems();

        protected void SetSelectedItemAfterDel()
        {
            var index = Items.IndexOf(FocusedItem);
            SetItems();
            // Keeps the focus near the deleted row by clamping the old index into the new list:
            // index 4 in a list now of 4 rows focuses row 3, and index -1 focuses row 0.
            FocusedItem = Items.Count == 0 ? null : Items[System.Math.Min(System.Math.Max(index, 0), Items.Count - 1)];
        }

        [UICommand(UICommandSection.Common, 10), AllarenUIIcon(nameof(AllarenIcons.Add)), DisplayName("Dodaj")]
        public void AddCommand()
        {
            var form = new TForm { Entity = new TEntity() };
            form.SetFormView();
            if (AllarenUIManager.ShowViewDialog(form) == true && form.SaveFormData())
                UpdateListAfterEdit();
        }

        [UICommand(UICommandSection.Common, 20), AllarenUIIcon(nameof(AllarenIcons.Edit)), DisplayName("Popraw")]
        public void EditCommand()
        {
            if (FocusedItem == null)
                return;
            // Edit does nothing without a focused row, and the form gets that row's entity object
            // itself, not a new one.
            var form = new TForm { Entity = FocusedItem.Entity };
            form.SetFormView();
            if (AllarenUIManager.ShowViewDialog(form) == true && form.SaveFormData())
                UpdateListAfterEdit();
        }
        public virtual IUICommandStatus CanEdit() => UICommandStatus.Available;
        public IUICommandStatus CanEditCommand() => CanEdit();

        [UICommand(UICommandSection.Common, 30), AllarenUIIcon(nameof(AllarenIcons.Delete)), DisplayName("Usuń")]
        public virtual bool DeleteCommand() => false;
    }
}
