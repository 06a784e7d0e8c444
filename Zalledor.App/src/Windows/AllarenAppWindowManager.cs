/*
 * Central access point for application windows. A lazily resolved singleton subclass creates
 * module windows. Static helpers query the component manager for window groups and module window
 * definitions, and rename window tabs. A rename stores a custom caption in settings for default
 * windows or passes it to the document manager for favorite-based instances, then raises
 * InstanceRenamed.
 */
using Zalledor.App.Windows.Documents;
using Zalledor.App.Windows.ModuleWindows;
using Zalledor.App.Windows.Native;
using Zalledor.Settings;
using Zalledor.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using ELMEVEX.App.Windows;
using FenraNix.ComponentModel.Composition;

namespace Zalledor.App.Windows
{
    public abstract class AllarenAppWindowManager
    {
        #region Static

        /// <summary>
        /// Cached by Instance and never cleared, so the first resolved manager is used from then
        /// on.
        /// </summary>
        private static AllarenAppWindowManager _instance;

        /// <summary>
        /// Raised after every rename that passes the argument checks, whichever store took the
        /// caption; subscribers get no arguments and must reread captions themselves.
        /// </summary>
        public static event Action InstanceRenamed;

        /// <summary>
        /// The first access resolves the instance from the first exported AllarenAppWindowManager
        /// that is a Allaren component and caches it; First throws if none qualifies. The lazy
        /// assignment is not locked, so concurrent first calls may each resolve an instance.
        /// </summary>
        public static AllarenAppWindowManager Instance => _instance ?? (_instance = ApplicationComponentManager.GetExports<AllarenAppWindowManager>().First(ApplicationComponentManager.IsAllarenComponent).Instance);

        public static IList<IAppWindowGroup> GetWindowsGroups()
        {
            return ApplicationComponentManager.GetExportInstances<IAppWindowGroup>().ToList();
        }
        public static AllarenAppModuleWindowDefinitionInfo GetModuleWindowsDefinition(Guid windowId)
        {
            // Linear search over a freshly built export list on each call; returns the first
            // definition whose Id matches, or null when none does, which IsModuleWindow relies on.
            foreach (var definition in ApplicationComponentManager.GetExports<IAllarenAppModuleWindowDefinition>().ToList())
            {
                if (definition.Instance.Id == windowId)
                    return new AllarenAppModuleWindowDefinitionInfo(definition.Instance, definition.Location);
            }

            return null;
        }
        public static IList<AllarenAppModuleWindowDefinitionInfo> GetModuleWindowsDefinitions()
        {
            return ApplicationComponentManager.GetExports<IAllarenAppModuleWindowDefinition>().Select(definition => new AllarenAppModuleWindowDefinitionInfo(definition.Instance, definition.Location)).ToList();
        }

        /// <summary>
        /// A window counts as default unless its identity's definition is a
        /// FavoriteWindowDefinition, so any other definition type, and a null definition, yields
        /// true.
        /// </summary>
        public static bool IsDefaultWindowInstance(AppDesktopWindow window)
        {
            return !(window.Identity.Definition is FavoriteWindowDefinition);
        }
        public static bool IsModuleWindow(Guid windowId)
        {
            return GetModuleWindowsDefinition(windowId) != null;
        }

        /// <summary>
        /// The contract name is just the Guid's default string form, lowercase hex digits with
        /// hyphens.
        /// </summary>
        public static string GetModuleWindowContractName(Guid windowId)
        {
            return windowId.ToString();
        }

        /// <summary>
        /// The string overload fails through the Guid constructor with FormatException for a
        /// malformed id and ArgumentNullException for null.
        /// </summary>
        public static void ShowModuleWindow(string windowId)
        {
            ShowModuleWindow(new Guid(windowId));
        }
        public static void ShowModuleWindow(Guid windowId)
        {
            Instance.CreateModuleWindow(windowId);
        }

        public static string GetCustomCaption(Uri definitionAddress)
        {
            return AllarenSettings.NiestandardowaNazwaZakladki(definitionAddress.ToString());
        }
        public static void RenameInstance(AppDesktopWindow window, string newCaption)
        {
            Zalledor.AllarenGuard.ArgumentNotNull(window, nameof(window));
            Zalledor.AllarenGuard.ArgumentNotNullOrEmpty(newCaption, nameof(newCaption));

            // Default windows keep their caption in settings keyed by the string form of their
            // identity address; favorite-based windows are renamed through the document manager
            // instead.
            if (IsDefaultWindowInstance(window))
            {
                SettingsManager.SetValue(AllarenSettings.Locations.NiestandardoweNazwyZakladek, window.Identity.Address.ToString(), newCaption);
            }
            else
            {
                AllarenAppDocumentManager.RenameUserInstance(window, newCaption);
            }

            InstanceRenamed?.Invoke();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Implemented by the concrete manager; ShowModuleWindow calls it on Instance and discards
        /// the returned main window.
        /// </summary>
        protected abstract IAppMainWindow CreateModuleWindow(Guid windowId);

        #endregion
    }
}
