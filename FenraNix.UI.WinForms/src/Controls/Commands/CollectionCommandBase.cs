/*
 * Base for list-control commands that add, move or remove items in the control's data source.
 * Commands run only through ExecuteAsync(arguments), which needs Owner to be an IListBaseControl
 * and passes it to the subclass's Execute; Refresh likewise stores GetStatus(control) in Status.
 * Each operation has a check-only form and an acting form that share one private routine, so
 * availability and action follow the same rules. Data sources are unwrapped first, and after a
 * change the control's items are refreshed and the affected item is focused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.WinForms.Collections;
using FenraNix.UI.WinForms.Utils;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Controls.Commands
{
    abstract class CollectionCommandBase : IUIAsyncCommandWithResult, IUIMenuItemWithOwner, IUIMenuItemWithRefresh
    {
        /// <summary>
        /// Caches the first concrete type found by HasAddTypes; a later query whose item type
        /// accepts this type answers true without scanning the assembly again.
        /// </summary>
        private Type m_firtsAddType;

        public object Owner { get; set; }

        public string Caption => null;
        public object Icon { get; set; }
        public virtual UIColor Color => UIColor.Default;


        /// <summary>
        /// Only the argument-taking ExecuteAsync is supported; both parameterless execute forms
        /// throw.
        /// </summary>
        public void Execute()
        {
            throw new NotSupportedException();
        }
        Task IUIAsyncCommand.ExecuteAsync()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Runs synchronously and returns a completed task whose result is null when Owner is not a
        /// list control.
        /// </summary>
        public Task<IUICommandResult> ExecuteAsync(object arguments)
        {
            if (Owner is IListBaseControl control)
                return Task.FromResult(Execute(control));

            return Task.FromResult<IUICommandResult>(null);
        }
        public abstract IUICommandResult Execute(IListBaseControl parameter);

        /// <summary>
        /// When Owner is not a list control, Status keeps its previous value, which starts as
        /// Available.
        /// </summary>
        public virtual void Refresh()
        {
            if (Owner is IListBaseControl control)
                Status = GetStatus(control);
        }
        public virtual IUICommandStatus GetStatus(IListBaseControl parameter)
        {
            return UICommandStatus.Available;
        }

        protected bool CanAdd(object dataSource)
        {
            return CheckOrAdd(null, dataSource, true, out _);
        }
        protected IUICommandResult Add(IListBaseControl control, object dataSource)
        {
            return CheckOrAdd(control, dataSource, false, out var commandResult) ? commandResult : null;
        }
        /// <summary>
        /// Picks the first way to add that works. An IBindingList that allows new items creates and
        /// focuses one at once, and commandResult stays null. Otherwise, an item type with a public
        /// parameterless constructor yields one add action. Failing that, concrete subtypes yield
        /// one action, or a menu sorted by display name when there are several: an abstract Shape
        /// with Circle and Square gives a two-entry menu. In check-only mode nothing is created,
        /// and for subtypes only their existence is tested.
        /// </summary>
        private bool CheckOrAdd(IListBaseControl control, object dataSource, bool checkOnly, out IUICommandResult commandResult)
        {
            commandResult = null;
            dataSource = GetRealDataSorce(dataSource);

            if (!CollectionHelper.AllowAdd(dataSource, false))
                return false;

            if (dataSource is IBindingList bindingList && bindingList.AllowNew)
            {
                if (!checkOnly)
                    SelectItem(control, bindingList.AddNew());
                return true;
            }

            var itemType = CollectionHelper.GetItemType(dataSource);
            // An unknown item type or object gives no type to instantiate.
            if (itemType == null || itemType == typeof(object))
                return false;

            if (CanAddNewInstance(itemType))
            {
                if (!checkOnly)
                    commandResult = UICommand.Action(() => AddItem(control, dataSource, itemType));
                return true;
            }
            else
            {
                if (checkOnly)
                    return HasAddTypes(itemType);

                var types = GetAddTypes(itemType)
                    .Select(i => Tuple.Create(i, UIMemberDisplayDescriptorProvider.GetDescriptor(i)))
                    .OrderBy(i => i.Item2.DisplayName)
                    .ToArray();

                if (types.Length == 1)
                {
                    commandResult = UICommand.Action(() => AddItem(control, dataSource, types[0].Item1));
                }
                else
                {
                    var menu = new UIMenu();
                    foreach (var i in types)
                    {
                        var type = i.Item1;
                        menu.Items.Add(new UIMenuItem(i.Item2.GetImage().ToImage(), i.Item2.DisplayName, () => AddItem(control, dataSource, type)));
                    }
                    commandResult = menu;
                }
                return true;
            }
        }
        /// <summary>
        /// Creates the item with the type's parameterless constructor, then adds and focuses it.
        /// </summary>
        private void AddItem(IListBaseControl control, object dataSource, Type itemType)
        {
            var item = Activator.CreateInstance(itemType);
            AddItem(control, dataSource, item);
        }
        private void AddItem(IListBaseControl control, object dataSource, object item)
        {
            dataSource = GetRealDataSorce(dataSource);
            CollectionHelper.Add(dataSource, item);
            SelectItem(control, item);
        }
        /// <summary>
        /// Refreshes before focusing, so a new or moved item is among the refreshed items when
        /// focus is set.
        /// </summary>
        protected void SelectItem(IListBaseControl control, object item)
        {
            control.RefreshItems();
            control.FocusedItem = item;
        }

        /// <summary>
        /// Rules out interfaces, abstract types and types without a public parameterless
        /// constructor, which the add path can't create.
        /// </summary>
        private bool CanAddNewInstance(Type itemType)
        {
            return !itemType.IsInterface && !itemType.IsAbstract && itemType.GetConstructor(Type.EmptyTypes) != null;
        }
        private bool HasAddTypes(Type itemType)
        {
            if (itemType == null)
                return false;

            if (m_firtsAddType != null && itemType.IsAssignableFrom(m_firtsAddType))
                return true;

            m_firtsAddType = GetAddTypes(itemType).FirstOrDefault();
            return m_firtsAddType != null;
        }
        /// <summary>
        /// Searches only the item type's own assembly, so subtypes declared elsewhere are not
        /// offered.
        /// </summary>
        private IEnumerable<Type> GetAddTypes(Type itemType)
        {
            return itemType.Assembly.GetTypes().Where(i => itemType.IsAssignableFrom(i) && CanAddNewInstance(i));
        }

        protected bool CanMoveUp(object dataSource, object item)
        {
            return CheckOrMove(null, dataSource, item, -1, true);
        }
        protected bool CanMoveDown(object dataSource, object item)
        {
            return CheckOrMove(null, dataSource, item, 1, true);
        }
        protected void MoveUp(IListBaseControl control, object dataSource, object item)
        {
            CheckOrMove(control, dataSource, item, -1, false);
        }
        protected void MoveDown(IListBaseControl control, object dataSource, object item)
        {
            CheckOrMove(control, dataSource, item, 1, false);
        }
        /// <summary>
        /// A move is a remove followed by an insert, so the list must allow both. For [A, B, C],
        /// moving B down gives index 1 and newIndex 2: RemoveAt(1) leaves [A, C], and Insert(2, B)
        /// gives [A, C, B]. Moving A up gives newIndex -1 and returns false.
        /// </summary>
        private bool CheckOrMove(IListBaseControl control, object dataSource, object item, int offset, bool checkOnly)
        {
            var realDataSorce = GetRealDataSorce(dataSource);

            if (!(realDataSorce is IList list))
                return false;

            if (item == null)
                return false;

            if (!CollectionHelper.AllowAdd(list, false) || !CollectionDescriptorHelper.AllowRemove(list))
                return false;

            var index = list.IndexOf(item);
            var newIndex = index + offset;
            if (newIndex < 0 || newIndex >= list.Count)
                return false;

            if (!checkOnly)
            {
                // EndSelection sits in finally, so it still pairs with BeginSelection when the
                // list throws during the move.
                try
                {
                    if (control is IGridViewLegacy c)
                        c.BeginSelection();

                    list.RemoveAt(index);
                    list.Insert(newIndex, item);

                    SelectItem(control, item);
                }
                finally
                {
                    if (control is IGridViewLegacy c)
                        c.EndSelection();
                }
            }

            return true;
        }

        protected object GetRealDataSorce(IListBaseControl control)
        {
            return GetRealDataSorce(control.DataSource);
        }
        /// <summary>
        /// Unwraps one proxy level, keeping the proxy when its Real is null, then one adapter
        /// level. A proxy whose Real is an adapter is unwrapped through both.
        /// </summary>
        protected object GetRealDataSorce(object dataSource)
        {
            object result = dataSource;

            if (result is ObservableCollectionToBindingListProxy proxy)
                result = proxy.Real ?? dataSource;
            if (result is DataSourceAdapter adapter)
                result = adapter.DataSource;

            return result;
        }

        protected IUICommandStatus CreateRemovePromptStatus()
        {
            return UICommandStatus.CreatePrompt("Czy na pewno usunąć zaznaczoną pozycję?");
        }


        public IUICommandStatus Status { get; private set; } = UICommandStatus.Available;
    }
}
