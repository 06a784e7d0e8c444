/*
 * Keeps named setting values in a dictionary that is filled lazily: the first read or write
 * through the indexer calls Load, which sets Loaded, lets the subclass fill m_data through
 * LoadInner, and then pushes stored values into any bound objects. Save works the other way: it
 * pulls current values from bound objects into the dictionary through the indexer, calls SaveInner
 * and clears NeedSave. A write sets NeedSave only when a value is added, changed or removed.
 * Dispose and the finalizer save pending changes and swallow any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using FenraNix.UI.Components;
using VPhone.Framework;
using VPhone.Framework.Collections;
using VPhone.Framework.Extensions;
using VPhone.Framework.Reflection;

namespace VPhone.Framework.Settings
{
    /// <inheritdoc />
    /// <summary>
    /// Settings Context
    /// </summary>
    public abstract class SettingsContext : ISettingsContext, IStateContainer, IDisposable
    {
        /// <summary>
        /// 0 - Loaded
        /// 1 - NeedSave
        /// </summary>
        private byte m_flag;

        /// <summary>
        /// Stays null until LoadInner assigns it or the indexer stores a first non-null value, so
        /// every reader treats null as an empty set.
        /// </summary>
        protected Dictionary<string, object> m_data;
        /// <summary>
        /// Keyed by setting name, so a second AddBinding for the same name replaces the earlier
        /// binding; created on the first AddBinding.
        /// </summary>
        private Dictionary<string, Binding> m_bindings;

        /// <summary>
        /// Bit 0 of m_flag; once true, the indexer no longer calls Load.
        /// </summary>
        public bool Loaded
        {
            get => m_flag.FlagGetBit(0);
            private set => m_flag = m_flag.FlagSetBit(0, value);
        }
        /// <summary>
        /// Bit 1 of m_flag; Dispose only saves while this is true.
        /// </summary>
        public bool NeedSave
        {
            get => m_flag.FlagGetBit(1);
            private set => m_flag = m_flag.FlagSetBit(1, value);
        }

        #region Access methods

        public IEnumerable<KeyValuePair<string, object>> Values => m_data ?? Enumerable.Empty<KeyValuePair<string, object>>();

        public object this[string settingName]
        {
            get
            {
                AllarenGuard.ArgumentNotNullOrWhiteSpace(settingName, "setting");

                settingName = settingName.Trim();

                // Reading any setting forces the backing store to load first, so values come from
                // storage rather than an empty dictionary.
                if (!Loaded)
                    Load();

                return m_data?.TryGetValueDefault(settingName);
            }
            set
            {
                AllarenGuard.ArgumentNotNullOrWhiteSpace(settingName, "setting");

                settingName = settingName.Trim();

                if (!Loaded)
                    Load();

                // Assigning null deletes the setting; NeedSave is raised only if a key was
                // actually removed.
                if (value is null)
                {
                    if (m_data != null && m_data.Remove(settingName))
                        NeedSave = true;
                }
                else
                {
                    // Values whose type fails CheckType are rejected before the dictionary is
                    // touched.
                    if (!CheckType(value.GetType()))
                        throw new ArgumentException("Type " + value.GetType().Name + " is not supported.", nameof(settingName));

                    if (m_data == null)
                        m_data = new Dictionary<string, object>();

                    // Writing an equal value, such as 5 over a stored 5, leaves NeedSave
                    // unchanged.
                    if (!m_data.TryGetValue(settingName, out var oldValue) ||
                        !Equals(oldValue, value))
                    {
                        m_data[settingName] = value;
                        NeedSave = true;
                    }
                }
            }
        }

        #endregion

        #region Destructor

        ~SettingsContext()
        {
            Dispose(false);
        }

        #endregion

        #region TryGetValue

        public bool TryGetValue<T>(string settingName, out T value)
        {
            return AllarenDataHelper.TryChangeType(this[settingName], out value);
        }
        /// <summary>
        /// Returns defaultValue when the setting is absent, otherwise converts the stored value and
        /// falls back to defaultValue if the conversion fails.
        /// </summary>
        public T TryGetValueDefault<T>(string settingName, T defaultValue = default(T))
        {
            var value = this[settingName];
            if (value is null)
                return defaultValue;

            return AllarenDataHelper.TryChangeTypeDefault(value, defaultValue);
        }

        #endregion

        #region Actions

        public void Save()
        {
            // Bound objects are copied into m_data first so that SaveInner persists their current
            // values; this may raise NeedSave, which is cleared below.
            if (m_bindings != null)
                foreach (var pair in m_bindings)
                    pair.Value.MoveValueToContext(this, pair.Key);

            SaveInner();

            NeedSave = false;
        }
        public void Load()
        {
            // Loaded is set before LoadInner and the binding loop, because those steps read
            // through the indexer, and a false flag would call Load again recursively.
            Loaded = true;

            LoadInner();

            if (m_bindings != null)
                foreach (var pair in m_bindings)
                    pair.Value.MoveValueToDataSource(this, pair.Key);

            // After a load the dictionary matches storage, so there is nothing pending to save.
            NeedSave = false;
        }

        protected abstract void SaveInner();
        protected abstract void LoadInner();

        #endregion

        #region Bindings

        public void AddBinding<T, R>(string setting, T dataSource, Expression<Func<T, R>> dataMember, R defaultValue = default)
        {
            if (m_bindings == null)
                m_bindings = new Dictionary<string, Binding>();

            var binding = new Binding<T, R>(dataSource, dataMember, defaultValue);
            // The new binding immediately receives the stored value, or defaultValue; this goes
            // through the indexer and may trigger Load.
            binding.MoveValueToDataSource(this, setting);
            m_bindings[setting] = binding;
        }
        public void AddBinding<T, R>(string setting, T dataSource, Func<T, R> getDeleagate, Action<T, R> setDelegate, R defaultValue)
        {
            if (m_bindings == null)
                m_bindings = new Dictionary<string, Binding>();

            var binding = new DeleagateBinding<T, R>(dataSource, getDeleagate, setDelegate, defaultValue);
            binding.MoveValueToDataSource(this, setting);
            m_bindings[setting] = binding;
        }
        public bool RemoveBinding(string setting)
        {
            // Unbinding also drops the stored value, but without raising NeedSave, so the removal
            // is written only if another change triggers a save.
            if (m_bindings != null && m_bindings.Remove(setting))
            {
                m_data?.Remove(setting);
                return true;
            }

            return false;
        }

        #endregion

        protected virtual bool CheckType(Type type)
        {
            // Types with a non-Object TypeCode, such as int, string or DateTime, pass directly;
            // any other type must be serializable or carry SerializableAttribute through an
            // assignable type.
            return Type.GetTypeCode(type) != TypeCode.Object ||
                   type.IsSerializable ||
                   type.TryGetFirstAttributeIncludingAssignableTypes<SerializableAttribute>() != null;
        }

        #region Idisposable

        /// <inheritdoc />
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Dispose
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            try
            {
                // The disposing flag is not checked, so the finalizer path also attempts a save.
                if (NeedSave)
                    Save();
            }
            catch
            {
                // ignored
            }
        }

        #endregion

        #region Binding Internal

        /// <summary>
        /// Moves one setting between the context and a member of some object, in either direction.
        /// </summary>
        private abstract class Binding
        {
            public abstract void MoveValueToContext(SettingsContext context, string settingName);
            public abstract void MoveValueToDataSource(SettingsContext context, string settingName);
        }

        private class Binding<T, TR> : Binding
        {
            private T DataSource { get; }
            private Expression<Func<T, TR>> DataMember { get; }
            private TR DefaultValue { get; }

            public Binding(T dataSource, Expression<Func<T, TR>> dataMember, TR defaultValue)
            {
                DataSource = dataSource;
                DataMember = dataMember;
                DefaultValue = defaultValue;
            }

            public override void MoveValueToContext(SettingsContext context, string settingName)
            {
                try
                {
                    // Any failure while reading the member or storing the value is swallowed, so
                    // one bad binding does not stop Save.
                    context[settingName] = Property.SafeGetValue(DataSource, DataMember, DefaultValue);
                }
                catch
                {
                    // ignored
                }
            }
            public override void MoveValueToDataSource(SettingsContext context, string settingName)
            {
                try
                {
                    Property.SafeSetValue(DataSource, DataMember, context.TryGetValueDefault(settingName, DefaultValue));
                }
                catch
                {
                    // ignored
                }
            }
        }

        private class DeleagateBinding<T, TR> : Binding
        {
            private T DataSource { get; }
            private TR DefaultValue { get; }

            private Func<T, TR> GetDeleagate { get; }
            private Action<T, TR> SetDelegate { get; }

            public DeleagateBinding(T dataSource, Func<T, TR> getDeleagate, Action<T, TR> setDelegate, TR defaultValue)
            {
                DataSource = dataSource;
                GetDeleagate = getDeleagate;
                SetDelegate = setDelegate;
                DefaultValue = defaultValue;
            }

            public override void MoveValueToContext(SettingsContext context, string settingName)
            {
                // Unlike the expression binding, exceptions from the delegates here are not caught
                // and reach the caller of Save, Load or AddBinding.
                context[settingName] = GetDeleagate(DataSource);
            }
            public override void MoveValueToDataSource(SettingsContext context, string settingName)
            {
                SetDelegate(DataSource, context.TryGetValueDefault(settingName, DefaultValue));
            }
        }

        #endregion
    }
}
