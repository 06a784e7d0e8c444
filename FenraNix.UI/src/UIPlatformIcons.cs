/*
 * Looks up icons by name for a platform. The indexer gives an icon already built, else builds one
 * from a registered factory and caches it, else asks the resolvers in order without caching their
 * answer. Default icons are registered by PrepareDefaultIcons, which a platform overrides and
 * which runs once, on the first lookup. SetDefaultIcon keeps a factory already registered, while
 * SetIcon replaces it and drops the cached icon. The static properties give UIPlatformIcon names
 * that compare equal by name.
 */
using System;
using System.Collections.Generic;

namespace FenraNix.UI
{
    /// <summary>
    /// The icons a platform supplies by name. The static members name the common icons; the
    /// platform's instance resolves a name to its image.
    /// </summary>
    public class UIPlatformIcons
    {
        /// <summary>
        /// Factories by icon name; what they build is cached in _icons.
        /// </summary>
        private readonly Dictionary<string, Func<object>> _factories = new Dictionary<string, Func<object>>();
        /// <summary>
        /// Built icons; SetIcon removes an entry so the next lookup builds it again from the new
        /// factory.
        /// </summary>
        private readonly Dictionary<string, object> _icons = new Dictionary<string, object>();
        private readonly List<Func<string, object>> _resolvers = new List<Func<string, object>>();
        /// <summary>
        /// Set before PrepareDefaultIcons runs, so a lookup made from inside it does not start
        /// preparation a second time.
        /// </summary>
        private bool _prepared;

        /// <summary>
        /// Each access creates a new instance; since Equals compares Name, two instances read from
        /// Add are equal.
        /// </summary>
        public static UIPlatformIcon Add => new UIPlatformIcon(nameof(Add));
        public static UIPlatformIcon AddChild => new UIPlatformIcon(nameof(AddChild));
        public static UIPlatformIcon Remove => new UIPlatformIcon(nameof(Remove));
        public static UIPlatformIcon Edit => new UIPlatformIcon(nameof(Edit));
        public static UIPlatformIcon Save => new UIPlatformIcon(nameof(Save));
        public static UIPlatformIcon Search => new UIPlatformIcon(nameof(Search));
        public static UIPlatformIcon More => new UIPlatformIcon(nameof(More));
        public static UIPlatformIcon Functions => new UIPlatformIcon(nameof(Functions));
        public static UIPlatformIcon ContentCopy => new UIPlatformIcon(nameof(ContentCopy));
        public static UIPlatformIcon FileDownload => new UIPlatformIcon(nameof(FileDownload));
        public static UIPlatformIcon ArrowUp => new UIPlatformIcon(nameof(ArrowUp));
        public static UIPlatformIcon ArrowDown => new UIPlatformIcon(nameof(ArrowDown));
        public static UIPlatformIcon ArrowRight => new UIPlatformIcon(nameof(ArrowRight));
        public static UIPlatformIcon ArrowBack => new UIPlatformIcon(nameof(ArrowBack));
        public static UIPlatformIcon ExpandMore => new UIPlatformIcon(nameof(ExpandMore));
        public static UIPlatformIcon ExpandLess => new UIPlatformIcon(nameof(ExpandLess));

        /// <summary>
        /// Gives the icon registered under the name, created on first request; null when none is.
        /// </summary>
        public object this[string name]
        {
            get
            {
                // Defaults are prepared on the first lookup, not in the constructor.
                if (!_prepared)
                {
                    _prepared = true;
                    PrepareDefaultIcons();
                }

                if (_icons.TryGetValue(name, out var icon))
                    return icon;
                // Resolver answers are not cached, so the resolvers are asked again on every
                // lookup of such a name.
                if (!_factories.TryGetValue(name, out var factory))
                    return ResolveIcon(name);

                // After SetIcon("Save", f), the first lookup of "Save" calls f and stores the
                // result; later lookups return that same object without calling f.
                return _icons[name] = factory();
            }
        }

        /// <summary>
        /// Looks up by the enum's name, so UIMessageType.Warning asks for "Warning".
        /// </summary>
        public object GetMessageIcon(UIMessageType type) => this[type.ToString()];

        /// <summary>
        /// Registers the icon unless the name already has one, so the first registration wins.
        /// </summary>
        protected void SetDefaultIcon(string name, Func<object> factory)
        {
            // Since preparation waits for the first lookup, an icon set by SetIcon before that
            // keeps its factory and the default for that name is ignored.
            if (!_factories.ContainsKey(name))
                _factories[name] = factory;
        }
        protected virtual void PrepareDefaultIcons()
        {
        }

        /// <summary>
        /// Registers the icon for the name, replacing any registered before.
        /// </summary>
        public void SetIcon(string name, Func<object> factory)
        {
            _factories[name] = factory;
            _icons.Remove(name);
        }

        /// <summary>
        /// Adds a resolver asked for names with no registered icon; the first non-null answer wins.
        /// </summary>
        public void RegisterResolver(Func<string, object> resolver)
        {
            _resolvers.Add(resolver);
        }

        /// <summary>
        /// Asks the resolvers in registration order; gives null when every one answers null or none
        /// is registered.
        /// </summary>
        private object ResolveIcon(string name)
        {
            foreach (var resolver in _resolvers)
            {
                var icon = resolver(name);
                if (icon != null)
                    return icon;
            }

            return null;
        }
    }

    public sealed class UIPlatformIcon
    {
        public string Name { get; }

        public UIPlatformIcon(string name)
        {
            Name = name;
        }

        public override bool Equals(object obj) => obj is UIPlatformIcon other && other.Name == Name;
        /// <summary>
        /// The constructor accepts a null name, and then this throws NullReferenceException while
        /// Equals still works.
        /// </summary>
        public override int GetHashCode() => Name.GetHashCode();
        public override string ToString() => Name;
    }

    public static class UIPlatformIconsNames
    {
        public const string Class = nameof(Class);
        public const string Interface = nameof(Interface);
        public const string Element = nameof(Element);
        public const string FieldPrivate = nameof(FieldPrivate);
        public const string FieldPrivateStatic = nameof(FieldPrivateStatic);
        public const string FieldProtected = nameof(FieldProtected);
        public const string FieldProtectedStatic = nameof(FieldProtectedStatic);
        public const string FieldPublic = nameof(FieldPublic);
        public const string FieldPublicStatic = nameof(FieldPublicStatic);
        public const string PropertyPrivate = nameof(PropertyPrivate);
        public const string PropertyPrivateStatic = nameof(PropertyPrivateStatic);
        public const string PropertyProtected = nameof(PropertyProtected);
        public const string PropertyProtectedStatic = nameof(PropertyProtectedStatic);
        public const string PropertyPublic = nameof(PropertyPublic);
        public const string PropertyPublicStatic = nameof(PropertyPublicStatic);
    }
}
