/*
 * Supplies the window identities for one desktop or module window. The constructor chooses export
 * contract names by window kind and subscribes to settings, rename, favourite and report-page
 * events, each calling OnCollectionChanged just as Refresh does. CreateIdentities yields, in
 * order: exported definitions with their favourites, native definitions with their favourites,
 * report pages (desktops only), leftover report and report-page favourites, menu toolbars when any
 * document window was seen, then custom-provider identities. User instances are removed once
 * matched, so later stages see only unmatched ones.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Providers;
using Zalledor.App.Windows;
using Zalledor.App.Windows.Documents;
using Zalledor.Data.DB.Custom;
using Zalledor.UI.Reports;
using FenraNix.ComponentModel.Composition;
using FenraNix.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using ELMEVEX.App;
using ELMEVEX.App.Windows;
using ELMEVEX.App.Windows.Toolboxes;
using Zalledor.Settings;

namespace Zalledor.App.Providers
{
    internal class AllarenAppWindowsProvider : AppWindowsProviderBase, IAllarenAppWindowProviderRefreshSupport
    {
        #region Fields

        /// <summary>
        /// Desktop id or module window id. It also selects the user instances and a module's native
        /// definitions.
        /// </summary>
        private readonly Guid m_desktopOrModuleWindowId;
        private readonly bool m_isModuleWindow;
        private readonly bool m_useEmptyGuidAsDefaultInstanceId;

        #endregion
        #region Constructors

        /// <summary>
        /// Module windows derive their contract names from their id string; desktops pass null.
        /// </summary>
        public AllarenAppWindowsProvider(Guid desktopOrModuleWindowId, bool isModuleWindow, bool useEmptyGuidAsDefaultInstanceId)
            : base(ApplicationComponentManager.Manager, AllarenAppElementExportAttribute.GetContractNames(isModuleWindow ? desktopOrModuleWindowId.ToString() : null).ToArray())
        {
            m_desktopOrModuleWindowId = desktopOrModuleWindowId;
            m_isModuleWindow = isModuleWindow;
            m_useEmptyGuidAsDefaultInstanceId = useEmptyGuidAsDefaultInstanceId;

            // Any settings change, rename, favourite registration or report page stored or deleted
            // rebuilds the identity collection.
            AllarenSettings.GeneralSettingsChanged += OnCollectionChanged;
            AllarenAppWindowManager.InstanceRenamed += OnCollectionChanged;
            AllarenAppDocumentManager.UserInstanceRegister += OnCollectionChanged;
            AllarenAppDocumentManager.UserInstanceUnregister += OnCollectionChanged;
            ListReportManager.PagesChanged += OnCollectionChanged;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Per the factory, the primary desktop and every module window get Guid.Empty. Other
        /// desktops use their own id, so the same window opened on two desktops gets distinct
        /// instance ids.
        /// </summary>
        public Guid GetDefaultWindowInstanceId() => m_useEmptyGuidAsDefaultInstanceId ? Guid.Empty : m_desktopOrModuleWindowId;

        protected override IEnumerable<AppWindowIdentity> CreateIdentities(IList<ExportComponent<IAppWindowDefinition>> definitions)
        {
            // The body is an iterator, so these values are read when enumeration starts, not when
            // the method is called.
            var mode = ApplicationInfo.AllarenAppMode;
            var defaultIID = GetDefaultWindowInstanceId();
            // Copied into a list so that matched entries can be removed. Any entries still left
            // after the definition loops are tried below as report favourites.
            var userInstances = AllarenAppDocumentManager.GetUserInstances(m_desktopOrModuleWindowId).ToList();
            var hasFavorites = false;



            foreach (var c in definitions)
            {
                if (c.ValueType == null)
                    continue;

                var item = c.Instance;
                if (!AllarenAppDocumentManager.Instance.IsVisible(item, c.Location))
                    continue;


                if ((item as AllarenAppWindowDefinitionBase)?.Available == false)
                    continue;

                yield return new AppWindowIdentity(item, c.Location, defaultIID, AllarenAppWindowManager.GetCustomCaption(c.Location));

                // Trailing slashes are trimmed, so a Location "x/" matches a stored
                // WindowProviderUri of "x".
                var windowProviderUri = c.Location.ToString().TrimEnd('/');
                // Runs backwards so that RemoveAt(i) cannot shift entries that are still to be
                // visited. Each favourite is therefore yielded by at most one definition.
                for (var i = userInstances.Count - 1; i >= 0; i--)
                {
                    var userInstance = userInstances[i];
                    if (userInstance.WindowProviderUri == windowProviderUri)
                    {
                        // The favourite reuses the definition's location but takes its own
                        // instance id and caption. A stored InstanceID that is not a valid Guid
                        // string makes the Guid constructor throw.
                        yield return new AppWindowIdentity(new FavoriteWindowDefinition(userInstance.ID, item), c.Location,
                             new Guid(userInstance.InstanceID), userInstance.Caption);

                        userInstances.RemoveAt(i);
                    }
                }

                // Set by any document-type definition, whether favourite or not. This flag alone
                // decides whether menu toolbars are emitted.
                hasFavorites |= item.WindowType == AppWindowType.Document;
            }


            {
                IEnumerable<AllarenAppWindowDefinitionInfo> s;
                // Client mode always uses the main-window native definitions, even in a module
                // provider. In other modes, module providers use their own module's definitions.
                if (mode == AllarenAppMode.Client)
                    s = AllarenAppDocumentManager.Instance.GetMainWindowNativeDefinitions();
                else if (!m_isModuleWindow)
                    s = AllarenAppDocumentManager.Instance.GetMainWindowNativeDefinitions();
                else
                    s = AllarenAppDocumentManager.Instance.GetModuleWindowNativeDefinitions(m_desktopOrModuleWindowId);

                // A null set just yields nothing.
                if (s != null)
                {
                    foreach (var sc in s)
                    {
                        var d = sc.Definition;

                        // Uses the same visibility and Available filters as the exported
                        // definitions.
                        if (!AllarenAppDocumentManager.Instance.IsVisible(sc) || d is AllarenAppWindowDefinitionBase && !((AllarenAppWindowDefinitionBase)d).Available)
                            continue;

                            yield return new AppWindowIdentity(sc.Definition, sc.Address, defaultIID, AllarenAppWindowManager.GetCustomCaption(sc.Address));

                        var windowProviderUri = sc.Address.ToString().TrimEnd('/');
                        for (var i = userInstances.Count - 1; i >= 0; i--)
                        {
                            var userInstance = userInstances[i];
                            if (userInstance.WindowProviderUri == windowProviderUri)
                            {
                                yield return new AppWindowIdentity(new FavoriteWindowDefinition(userInstance.ID, d), sc.Address, new Guid(userInstance.InstanceID), userInstance.Caption);
                                userInstances.RemoveAt(i);
                            }
                        }

                        hasFavorites |= d.WindowType == AppWindowType.Document;
                    }
                }
            }

            // Fetched lazily, at most once per enumeration, and shared by the page loop and the
            // report-page favourites. A module provider with no report-page favourites never
            // fetches the pages.
            IList<Data.DB.Entity.Models.ZakladkaRaportowa> reportPages = null;

            IList<Data.DB.Entity.Models.ZakladkaRaportowa> GetReportPages()
            {
                return reportPages ?? (reportPages = ListReportManager.GetPages());
            }

            if (!m_isModuleWindow)
            {
                foreach (var page in GetReportPages())
                {
                    // In Client mode only pages with CzyDostepnaWTrybieCzytnika pass; other modes
                    // skip this check.
                    if (!page.CzyDostepnaWTrybieCzytnika && mode == AllarenAppMode.Client)
                        continue;
                    if (!page.GetPermissionValue().HasUser(AllarenAppContext.UserID))
                        continue;

                    var identity = new ReportPageIdentity(page);
                    var definition = new ReportPageWindowDefinition(identity, false);
                    // The instance id here is the provider's own id, not defaultIID.
                    yield return new AppWindowIdentity(definition, identity.Address, m_desktopOrModuleWindowId, AllarenAppWindowManager.GetCustomCaption(identity.Address));

                    hasFavorites |= definition.WindowType == AppWindowType.Document;
                }
            }

            // Parsed identities are memoized by URI, so several favourites of one report parse it
            // once. A stored null is treated like a miss, so a failed parse is retried for the
            // next favourite with that URI.
            var reports = new Dictionary<string, ReportIdentity>();
            var reportPageIdentities = new Dictionary<string, ReportPageIdentity>();

            // Only favourites unmatched by the earlier loops reach here. Those matching neither
            // prefix are dropped without being yielded.
            for (var i = userInstances.Count - 1; i >= 0; i--)
            {
                var userInstance = userInstances[i];
                if (userInstance.WindowProviderUri.StartsWith("allaren://windows/report?"))
                {
                    var identity = reports.TryGetValueDefault(userInstance.WindowProviderUri);
                    if (identity == null)
                    {
                        // A malformed URI string makes the Uri constructor throw; a well-formed
                        // URI that TryCreateFromUri rejects is skipped.
                        reports[userInstance.WindowProviderUri] = identity = ReportIdentity.TryCreateFromUri(new Uri(userInstance.WindowProviderUri));
                    }

                    if (identity == null)
                        continue;

                    var definition = new ReportWindowDefinition(identity);
                    yield return new AppWindowIdentity(new FavoriteWindowDefinition(userInstance.ID, definition), identity.Address,
                        new Guid(userInstance.InstanceID), userInstance.Caption);

                    hasFavorites |= definition.WindowType == AppWindowType.Document;
                }
                else if (userInstance.WindowProviderUri.StartsWith("allaren://windows/reportpage?"))
                {
                    var identity = reportPageIdentities.TryGetValueDefault(userInstance.WindowProviderUri);
                    if (identity == null)
                    {
                        // Page favourites are resolved against the shared page list fetched by
                        // GetReportPages.
                        reportPageIdentities[userInstance.WindowProviderUri] = identity = ReportPageIdentity.TryCreateFromUri(new Uri(userInstance.WindowProviderUri), GetReportPages());
                    }

                    if (identity == null)
                        continue;

                    // Wrapped as report favourites are, so that the copied tab is renamed and
                    // removed as one, not as the page's own tab.
                    var definition = new ReportPageWindowDefinition(identity, true);
                    yield return new AppWindowIdentity(new FavoriteWindowDefinition(userInstance.ID, definition), identity.Address,
                        new Guid(userInstance.InstanceID), userInstance.Caption);

                    hasFavorites |= definition.WindowType == AppWindowType.Document;
                }
            }

            if (hasFavorites)
            {
                // The main menu is always listed first; the "MenuAnalizy" toolbar is added only
                // for desktops.
                var groups = new List<Tuple<string, string>>();
                groups.Add(Tuple.Create("", ResourcesClasses.Names.Menu));
                if (!m_isModuleWindow)
                    groups.Add(Tuple.Create("MenuAnalizy", Resources.Names.AllarenAppWindowsProvider_CreateIdentities_Menu_Analizy));

                foreach (var g in groups)
                {
                    var id = g.Item1;
                    var iid = !m_isModuleWindow ? defaultIID : m_desktopOrModuleWindowId;
                    // The first group keeps iid, and each later group gets a Guid derived from iid
                    // and its menu id, so the two toolbars never share an instance id.
                    if (!Equals(g, groups[0]))
                        iid = AllarenDataHelper.CreateGuid(iid, g.Item1);

                    // id is declared inside the loop, so each selector captures its own group's
                    // id. A document whose definition is not an AllarenAppDocumentDefinitionBase,
                    // or whose MenuId is null, counts as being in the empty-id menu.
                    yield return new AppWindowIdentity(new NavMenuToolbarDefinition { WindowIdentitySelector = x => x.Definition.WindowType == AppWindowType.Document && (((x.Definition as AllarenAppDocumentDefinitionBase)?.MenuId ?? string.Empty) == id), Caption = g.Item2 }, ExportComponentDefinition.GetDefaultUri(typeof(IAppWindowDefinition), id, typeof(NavMenuToolbarDefinition)), iid);
                }
            }

            // Custom-provider identities are appended last and without filtering, and they do not
            // affect hasFavorites.
            foreach (var cp in ApplicationComponentManager.Manager.GetExports<IAllarenAppWindowCustomProvider>())
                foreach (var i in cp.Instance.GetIdentities())
                    yield return i;
        }
        /// <summary>
        /// Used for a definition outside the enumerated set. Its URI is built from the definition's
        /// type with an empty id, and it gets the provider's default instance id.
        /// </summary>
        protected override AppWindowIdentity CreateIdentity(IAppWindowDefinition definition) =>
            new AppWindowIdentity(definition, ExportComponentDefinition.GetDefaultUri(typeof(IAppWindowDefinition), "", definition.GetType()), GetDefaultWindowInstanceId());

        /// <summary>
        /// Takes the same path as the subscribed events.
        /// </summary>
        public void Refresh() => OnCollectionChanged();
        #endregion

        #region HACK
        /// <summary>
        /// Exposes the base class's InitializeIfNeeded to other code in this assembly.
        /// </summary>
        internal void PrepareData() => InitializeIfNeeded();
        #endregion
    }
}
