/*
 * Wraps a factory for one export, with a shared instance created lazily under a lock and a way to
 * make new ones on demand. The generic subclass adapts a typed factory and casts the results back
 * to T.
 */
using System;
using System.Reflection;
using FenraNix.Utils;

namespace FenraNix.ComponentModel.Composition
{
    /// <summary>
    /// One export: its contract type, the type that implements it, its location and a factory.
    /// Instance is created once on first use; CreateInstance calls the factory every time.
    /// </summary>
    public class ExportComponent
    {
        private readonly Func<object> _factory;
        private readonly object _locker = new object();
        /// <summary>
        /// The _created flag, not a null check, marks creation, so a factory that returns null is
        /// still called only once.
        /// </summary>
        private bool _created;
        private object _instance;

        public object Owner { get; }
        public Type ContractType { get; }
        public Type ValueType { get; }
        public string ValueTypeFullName => ValueType?.FullName;
        public Uri Location { get; }
        public Assembly Assembly { get; }

        public object Instance
        {
            get
            {
                // The factory runs inside the lock, so concurrent first reads do not run it twice.
                // If it throws, _created stays false and the next read tries again.
                lock (_locker)
                {
                    if (!_created)
                    {
                        _instance = _factory();
                        _created = true;
                    }

                    return _instance;
                }
            }
        }

        protected ExportComponent(object owner, Type contractType, Type valueType, Uri location, Func<object> factory, Assembly assembly)
        {
            Guard.ArgumentNotNull(contractType, nameof(contractType));
            Guard.ArgumentNotNull(location, nameof(location));
            Guard.ArgumentNotNull(factory, nameof(factory));

            Owner = owner;
            ContractType = contractType;
            ValueType = valueType;
            Location = location;
            _factory = factory;
            Assembly = assembly;
        }

        /// <summary>
        /// Skips the cached Instance and takes no lock.
        /// </summary>
        public object CreateInstance() => _factory();

        public override string ToString() => Location.ToString();
    }

    public class ExportComponent<T> : ExportComponent
    {
        public new T Instance => (T)base.Instance;

        public ExportComponent(object owner, Type contractType, Type valueType, Uri location, Func<T> factory, Assembly assembly)
            : base(owner, contractType, valueType, location, factory == null ? null : (Func<object>)(() => factory()), assembly)
        {
        }

        public new T CreateInstance() => (T)base.CreateInstance();
    }
}
