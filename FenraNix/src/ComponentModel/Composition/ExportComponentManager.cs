/*
 * Merges the exports found in a MEF catalog with components registered in code, looked up by
 * contract type and an optional contract name. Catalog exports are matched by name and type
 * identity, wrapped as ExportComponent<T> through a generic method closed by reflection, and
 * cached per type and name. Registered components join the answer only for a null name. A catalog
 * change clears the cache and reports the affected contract types, as Register and Unregister do,
 * through ExportCollectionChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel.Composition.ReflectionModel;
using System.Linq;
using FenraNix.Utils;

namespace FenraNix.ComponentModel.Composition
{
    /// <summary>
    /// Registry of exports: those of a MEF catalog and those registered in code. Exports are
    /// looked up by contract type and contract name (null = the contract type's default name,
    /// where registered components live). The same export is returned as the same component
    /// until the catalog changes.
    /// </summary>
    public class ExportComponentManager
    {
        /// <summary>
        /// The attributed model stores an export's type identity under this metadata key; matching
        /// on it keeps out exports that share a name but have a different type.
        /// </summary>
        private const string ExportTypeIdentityKey = "ExportTypeIdentity";

        private readonly object _locker = new object();
        private readonly CompositionContainer _container;
        private readonly List<ExportComponent> _registered = new List<ExportComponent>();
        /// <summary>
        /// Only catalog results are cached, so registrations show up without clearing it.
        /// </summary>
        private readonly Dictionary<Tuple<Type, string>, List<ExportComponent>> _cache = new Dictionary<Tuple<Type, string>, List<ExportComponent>>();

        public ComposablePartCatalog Catalog { get; }

        public event EventHandler<ExportCollectionChangedEventArgs> ExportCollectionChanged;

        public ExportComponentManager(ComposablePartCatalog catalog)
        {
            Guard.ArgumentNotNull(catalog, nameof(catalog));

            Catalog = catalog;
            // The second argument makes the container thread-safe.
            _container = new CompositionContainer(catalog, true);

            // With a catalog that does not report changes, the cached lists stay as first built.
            if (catalog is INotifyComposablePartCatalogChanged notify)
                notify.Changed += Catalog_Changed;
        }

        #region Get

        /// <summary>
        /// The cast needs every registered component for this contract type to be an
        /// ExportComponent&lt;T&gt;, since catalog components are always created as one.
        /// </summary>
        public IEnumerable<ExportComponent<T>> GetExports<T>(string contractName = null)
            => GetExports(contractName, typeof(T)).Cast<ExportComponent<T>>();
        public IEnumerable<ExportComponent> GetExports(string contractName, Type contractType)
        {
            Guard.ArgumentNotNull(contractType, nameof(contractType));

            lock (_locker)
            {
                // A null name and the explicit default name are separate keys. They give the same
                // catalog exports, but only the null one adds registered components.
                var key = Tuple.Create(contractType, contractName);
                if (!_cache.TryGetValue(key, out var result))
                    _cache.Add(key, result = CreateCatalogExports(contractName, contractType).ToList());

                IEnumerable<ExportComponent> registered = contractName == null
                    ? _registered.Where(x => x.ContractType == contractType)
                    : Enumerable.Empty<ExportComponent>();

                // A new list is returned, so callers can enumerate it outside the lock while the
                // registrations change.
                return result.Concat(registered).ToList();
            }
        }
        /// <summary>
        /// A null array is read as one null name, so it returns the default-name exports,
        /// registered ones included.
        /// </summary>
        public IEnumerable<ExportComponent<T>> GetManyExports<T>(string[] contractNames)
            => GetManyExports(contractNames, typeof(T)).Cast<ExportComponent<T>>();
        /// <summary>
        /// Exports of each contract name in turn; one that stands under two names is listed once.
        /// </summary>
        public IEnumerable<ExportComponent> GetManyExports(string[] contractNames, Type contractType)
            => (contractNames ?? new string[1]).SelectMany(x => GetExports(x, contractType)).Distinct().ToList();

        /// <summary>
        /// Each export's shared instance is created the first time this sequence reaches it.
        /// </summary>
        public IEnumerable<T> GetExportInstances<T>(string contractName = null)
            => GetExports<T>(contractName).Select(x => x.Instance);
        public IEnumerable<T> GetManyExportInstances<T>(string[] contractNames)
            => GetManyExports<T>(contractNames).Select(x => x.Instance);

        /// <summary>
        /// Catalog exports come before registered ones, so a catalog export wins when both exist.
        /// </summary>
        public ExportComponent<T> GetDefaultExport<T>() => GetExports<T>().FirstOrDefault();
        public T GetDefaultExportInstance<T>()
        {
            var export = GetDefaultExport<T>();
            return export == null ? default(T) : export.Instance;
        }

        #endregion
        #region Register

        public void Register(ExportComponent component)
        {
            Guard.ArgumentNotNull(component, nameof(component));

            lock (_locker)
                _registered.Add(component);

            // The event is raised outside the lock.
            OnExportCollectionChanged(new[] { component.ContractType });
        }
        public bool Unregister(ExportComponent component)
        {
            Guard.ArgumentNotNull(component, nameof(component));

            lock (_locker)
            {
                // An unknown component returns false and raises no event.
                if (!_registered.Remove(component))
                    return false;
            }

            OnExportCollectionChanged(new[] { component.ContractType });
            return true;
        }

        #endregion
        #region Helpers

        private IEnumerable<ExportComponent> CreateCatalogExports(string contractName, Type contractType)
        {
            // A null name means the default name MEF gives a type exported without a name.
            var defaultContractName = AttributedModelServices.GetContractName(contractType);
            var requiredContractName = contractName ?? defaultContractName;
            var typeIdentity = AttributedModelServices.GetTypeIdentity(contractType);
            // The contract type is known only at run time, so CreateComponent is closed over it by
            // reflection.
            var create = typeof(ExportComponentManager).GetMethod(nameof(CreateComponent), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).MakeGenericMethod(contractType);

            foreach (var part in Catalog.Parts)
            {
                foreach (var export in part.ExportDefinitions)
                {
                    // Exports without type identity metadata are skipped, as are those whose name
                    // or identity does not match.
                    if (export.ContractName != requiredContractName
                        || !export.Metadata.TryGetValue(ExportTypeIdentityKey, out var identity)
                        || !Equals(identity, typeIdentity))
                        continue;

                    var partType = GetPartType(part);
                    // The default name is written as empty in the URI, and a part whose type can't
                    // be read falls back to the contract type.
                    var location = ExportComponentDefinition.GetDefaultUri(contractType, export.ContractName == defaultContractName ? string.Empty : export.ContractName, partType ?? contractType);

                    // The iterator is lazy, but GetExports turns it into a list at once, so the
                    // catalog is scanned inside the lock.
                    yield return (ExportComponent)create.Invoke(this, new object[] { contractType, partType, location, part, export });
                }
            }
        }
        private ExportComponent<T> CreateComponent<T>(Type contractType, Type partType, Uri location, ComposablePartDefinition part, ExportDefinition export)
        {
            return new ExportComponent<T>(this, contractType, partType, location, () =>
            {
                // Each call builds a new part, which is why CreateInstance differs from the cached
                // Instance.
                var instance = part.CreatePart();
                // The container satisfies the part's imports once, before the export value is
                // read.
                _container.SatisfyImportsOnce(instance);
                return (T)instance.GetExportedValue(export);
            }, partType?.Assembly);
        }
        private static Type GetPartType(ComposablePartDefinition part)
        {
            try
            {
                return ReflectionModelServices.GetPartType(part).Value;
            }
            catch (ArgumentException)
            {
                // Not a reflection-based part.
                return null;
            }
        }

        private void Catalog_Changed(object sender, ComposablePartCatalogChangeEventArgs e)
        {
            var types = new HashSet<Type>();
            foreach (var part in e.AddedDefinitions.Concat(e.RemovedDefinitions))
            {
                var partType = GetPartType(part);
                if (partType == null)
                    continue;

                // The contract types are looked for among the part type, its bases and interfaces.
                var candidates = new List<Type>(partType.GetInterfaces());
                // For a part class B : A, IX, this adds IX, then B, A and object.
                for (var type = partType; type != null; type = type.BaseType)
                    candidates.Add(type);

                foreach (var export in part.ExportDefinitions)
                {
                    if (!export.Metadata.TryGetValue(ExportTypeIdentityKey, out var identity))
                        continue;

                    foreach (var candidate in candidates)
                    {
                        // A candidate counts only if one of the part's exports was declared with
                        // its type identity.
                        if (Equals(AttributedModelServices.GetTypeIdentity(candidate), identity))
                            types.Add(candidate);
                    }
                }
            }

            // The whole cache is cleared, not only the changed types, so the next lookup of any
            // type scans the catalog again.
            lock (_locker)
                _cache.Clear();

            // The event is raised after the cache is cleared, so handlers that query see the new
            // catalog; the set is empty when no changed part has a readable type.
            OnExportCollectionChanged(types);
        }
        protected virtual void OnExportCollectionChanged(ICollection<Type> changedContractsTypes)
        {
            ExportCollectionChanged?.Invoke(this, new ExportCollectionChangedEventArgs(changedContractsTypes));
        }

        #endregion
    }
}
