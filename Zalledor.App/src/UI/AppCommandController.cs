/*
 * Exposes a window's commands and command groups as generated properties and methods of a type
 * descriptor, each carrying section, order and group attributes for the UI. A subclass supplies
 * the provider, which is fetched lazily. Loading sets each command's Owner to the window model,
 * and a rebuild releases the previous commands. Attribute-declared callbacks drive the lifecycle:
 * OnRefresh runs on a 500 ms interval, menu attach subscribes to the provider's CollectionChanged
 * so changes force a rebuild, and detach unsubscribes. A forced rebuild raises PropertyChanged
 * with a null name, which signals that all properties changed.
 */
using Zalledor.App.Commands;
using Zalledor.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.UI.ComponentModel;

namespace Zalledor.App.UI
{
    [UIAutoRefresh(Interval = 500, OnRefresh = nameof(OnRefresh))]
    [UIControllerEvents(OnMenuAttaching = nameof(OnMenuAttaching), OnMenuAttached = nameof(OnMenuAttached), OnMenuDetached = nameof(OnMenuDetached))]
    abstract class AppCommandController : System.ComponentModel.INotifyPropertyChanged, ICustomTypeDescriptorProvider
    {
        /// <summary>
        /// The lock is re-entrant, so BuildTypeDescriptor can call RebuildCommands while already
        /// holding it.
        /// </summary>
        private readonly object _locker = new object();
        /// <summary>
        /// Records that GetCommandProvider was already called, so a null provider is not requested
        /// again on every access.
        /// </summary>
        private bool _commandProviderLoaded;
        private AllarenAppCommandProvider _commandProvider;
        /// <summary>
        /// Set between menu attach and detach. RefreshCommands stops iterating whenever it is
        /// false.
        /// </summary>
        private bool _commandsAttached;
        private IList<AllarenAppCommandInfo> _commands;
        protected IList<IAllarenAppCommandGroup> Groups;

        protected object WindowModel { get; }
        protected AllarenAppCommandProvider CommandProvider
        {
            get
            {
                if (_commandProvider == null && !_commandProviderLoaded)
                {
                    _commandProvider = GetCommandProvider();
                    _commandProviderLoaded = true;
                }

                return _commandProvider;
            }
        }
        protected bool HasCommands => CommandProvider != null;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public AppCommandController(object windowModel)
        {
            this.WindowModel = windowModel ?? throw new ArgumentNullException(nameof(windowModel));
        }

        /// <summary>
        /// The flag is raised only for this one refresh, so commands refresh before the menu
        /// appears. The previous value is then restored, because real attachment happens in
        /// OnMenuAttached.
        /// </summary>
        public void OnMenuAttaching()
        {
            if (!HasCommands)
                return;

            var wasAttached = _commandsAttached;
            _commandsAttached = true;
            RefreshCommands();
            _commandsAttached = wasAttached;
        }
        public void OnMenuAttached()
        {
            if (!HasCommands)
                return;

            // This flag must be set before subscribing so that OnMenuDetached later unsubscribes.
            _commandsAttached = true;
            this.CommandProvider.CollectionChanged += CommandProvider_CollectionChanged;
            OnMenuAttachedCore();
        }
        public void OnMenuDetached()
        {
            // Returning early makes a detach without a prior attach, or a repeated detach, do
            // nothing.
            if (!_commandsAttached)
                return;

            _commandsAttached = false;
            this.CommandProvider.CollectionChanged -= CommandProvider_CollectionChanged;
        }

        protected virtual void OnMenuAttachedCore()
        {
        }

        public virtual void OnRefresh()
        {
            // Subclasses can force a full reload on a timer tick through NeedRebuildCommands.
            // Otherwise only commands that support auto-refresh are refreshed.
            AllarenTaskManager.RunWithNewDbContext(() =>
            {
                if (NeedRebuildCommands())
                    RebuildCommands(true);
                else
                    RefreshCommands();
            });
        }
        protected virtual bool NeedRebuildCommands()
        {
            return false;
        }

        private void RebuildCommands(bool force = false)
        {
            lock (_locker)
            {
                // Parsed as (!force && _commands != null) || !HasCommands. An unforced call loads
                // only when nothing is loaded yet, and any call returns early without a provider.
                if (!force && this._commands != null || !HasCommands)
                    return;

                // Unloading first releases the old commands' Owner before the new list is
                // assigned.
                UnloadCommands();
                LoadCommands();
            }

            // Refreshing and notifying run outside the lock.
            RefreshCommands();

            if (force)
                this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(null));

            void LoadCommands()
            {
                this.Groups = this.CommandProvider.GetGroups();
                this._commands = this.CommandProvider.GetCommands();

                foreach (var command in this._commands)
                    command.Command.Owner = this.WindowModel;
            }
            void UnloadCommands()
            {
                if (this._commands == null)
                    return;

                foreach (var command in this._commands)
                {
                    // Owner is cleared only while it still points at this window model, so a
                    // command now owned elsewhere keeps its owner.
                    if (command.Command.Owner == this.WindowModel)
                        command.Command.Owner = null;
                }

                this._commands = null;
                this.Groups = null;
            }
        }
        private void RefreshCommands()
        {
            // The local copy keeps the loop on a stable list even if a rebuild sets _commands to
            // null meanwhile.
            var commands = _commands;
            if (commands == null)
                return;

            foreach (var command in commands)
            {
                if (!_commandsAttached)
                    break;

                // An exception from one command's Refresh is swallowed so the remaining commands
                // still refresh. Commands without IAllarenAppCommandWithAutoRefresh are skipped.
                try
                {
                    (command.Command as IAllarenAppCommandWithAutoRefresh)?.Refresh();
                }
                catch { }
            }
        }

        private void CommandProvider_CollectionChanged(object sender, EventArgs e)
        {
            RebuildCommands(true);
        }

        ITypeDescriptor ICustomTypeDescriptorProvider.GetTypeDescriptor()
        {
            var builder = new TypeDescriptorBuilder(GetType());
            BuildTypeDescriptor(builder);
            return builder.Create();
        }
        protected abstract AllarenAppCommandProvider GetCommandProvider();
        protected virtual void BuildTypeDescriptor(TypeDescriptorBuilder builder)
        {
            lock (_locker)
            {
                if (!HasCommands)
                    return;

                // Ensures commands and groups are loaded, without forcing a reload.
                RebuildCommands(false);

                // Groups are deduplicated by Id before ToDictionary, which throws on a duplicate
                // key.
                var groupsDict = CollectionHelper.DistinctBy(Groups, x => x.Id).ToDictionary(x => x.Id);
                foreach (var group in Groups)
                {
                    // The "N" format gives 32 hex digits without hyphens, so the name is "G"
                    // followed by those digits.
                    var groupName = "G" + group.Id.ToString("N");
                    // A group whose parent Id is one of the special Ids lands in that section. Any
                    // other group falls into Other.
                    var section = GetSection(group.ParentId, UICommandSection.Other);

                    // When no group matches the parent Id, the default null is returned and the
                    // group has no parent name.
                    var parentGroup = CollectionHelper.TryGetValueDefault(groupsDict, group.ParentId, null);
                    var parentGroupName = parentGroup != null ? "G" + parentGroup.Id.ToString("N") : null;

                    AddCommandGroup(builder, group, groupName, section, parentGroupName);
                }
                foreach (var command in this._commands)
                {
                    // Commands in a special group go straight to that section. The rest get None
                    // and are attached by name to their group below.
                    var section = GetSection(command.Command.GroupId, UICommandSection.None);

                    var group = CollectionHelper.TryGetValueDefault(groupsDict, command.Command.GroupId, null);
                    var groupName = group != null && section == UICommandSection.None ? "G" + group.Id.ToString("N") : null;

                    AddCommand(builder, command, section, groupName);
                }
            }

            UICommandSection GetSection(Guid groupId, UICommandSection defaultSection)
            {
                // Maps each known group Id to the UI section it represents.
                if (groupId == AllarenAppCommandGroupIds.Menu)
                    return UICommandSection.Menu;
                if (groupId == AllarenAppCommandGroupIds.NaglowekZakladek)
                    return UICommandSection.TabsHeader;
                if (groupId == AllarenAppCommandGroupIds.StatusGlowny)
                    return UICommandSection.MainStatus;
                if (groupId == AllarenAppCommandGroupIds.Status)
                    return UICommandSection.Status;
                if (groupId == AllarenAppCommandGroupIds.SzybkiDostep)
                    return UICommandSection.QuickAccess;

                return defaultSection;
            }
        }

        private void AddCommandGroup(TypeDescriptorBuilder builder, IAllarenAppCommandGroup group, string groupName, UICommandSection section, string parentGroupName)
        {
            // The generated property reads the group's caption. Order is scaled by 100 and
            // truncated, so 1.25 becomes 125 and 1.259 also becomes 125.
            var property = DelegatePropertyDescriptor.Create(groupName
                , (AppCommandController x) => group.Caption
                , null
                , new Attribute[]
                {
                    new UIOrderAttribute((int)(group.Order * 100)),
                    new UIGroupAttribute(parentGroupName, true),
                    new UICommandSectionAttribute(section)
                });

            builder.Properties.Add(property);
        }
        private void AddCommand(TypeDescriptorBuilder builder, AllarenAppCommandInfo command, UICommandSection section, string groupName)
        {
            // Names the command method "C" plus its Id in "N" format. The status, icon and display
            // methods share that prefix with suffixes, and the UICommandAttribute points to them
            // by these names.
            var commandName = $"C{command.Id:N}";
            var iconName = $"{commandName}_Icon";
            var exName = $"{commandName}_Display";
            var statusName = $"{commandName}_Status";
            var shortcut = command.Command.Shortcut;

            // Method
            {
                var customAttributes = new List<Attribute>();

                // The same ×100 truncating scale as for groups applies here, for example Order 2.5
                // gives 250.
                var attribute = new UICommandAttribute(section, UIKey.None, (int)(command.Command.Order * 100)) { StatusMethod = statusName, IconMethod = iconName, DisplayNameMethod = exName, Shortcut = shortcut };
                customAttributes.Add(attribute);

                if (!string.IsNullOrEmpty(groupName))
                    customAttributes.Add(new UIGroupAttribute(groupName));

                // Each delegate captures its own command, so invoking the generated method
                // executes that command.
                var methodDescriptor = DelegateMethodDescriptor.Create(commandName, () => command.Command.InvokeExecuteInternal(), customAttributes.ToArray());
                builder.Methods.Add(methodDescriptor);
            }

            // Status
            {
                // The status is read inside PermissionManager.ExecuteWithSkipAccessLogging.
                var methodDescriptor = DelegateMethodDescriptor.Create(statusName, () => Security.PermissionManager.ExecuteWithSkipAccessLogging(() => command.Command.Status));
                builder.Methods.Add(methodDescriptor);
            }

            // Icon
            {
                var methodDescriptor = DelegateMethodDescriptor.Create(iconName, () => command.Command.Image);
                builder.Methods.Add(methodDescriptor);
            }

            // Ex
            {
                var methodDescriptor = DelegateMethodDescriptor.Create(exName, () => command.Command.Caption);
                builder.Methods.Add(methodDescriptor);
            }
        }
    }
}
