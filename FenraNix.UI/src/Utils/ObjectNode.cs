/*
 * Builds a tree for browsing an object's state by reflection. Create makes the root; Children,
 * built on first access, lists the declared fields and properties of the value's runtime type,
 * then the entries of a dictionary or the elements of any other enumerable. Every child copies its
 * parent's choice of static and non-public members, so one setting holds for the whole tree.
 * Values are read once when the children are built, and a getter that throws yields its exception
 * as the node's value instead of failing the listing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FenraNix.UI.Utils
{
    public enum ObjectNodeType
    {
        Object,
        Element,
        BaseType,
        DictionaryEntry,
        Interface,
        Field,
        Property
    }

    public enum ObjectNodeAccessType
    {
        Public,
        Protected,
        FamilyOrAssembly,
        Private,
        Assembly,
        FamilyAndAssembly
    }

    /// <summary>
    /// One value in an object browser: an object, a member, an element of a collection or an
    /// entry of a dictionary. Children (members and elements) are read on first use.
    /// </summary>
    public class ObjectNode
    {
        /// <summary>
        /// Null until Children is first read; the list is then kept, so later changes to the value
        /// are not reflected.
        /// </summary>
        private IList<ObjectNode> _children;

        public ObjectNode Parent { get; }
        public string Name { get; }
        public object Value { get; }
        /// <summary>
        /// The declared type; ValueRealType is the type of the value itself.
        /// </summary>
        public Type ValueType { get; }
        /// <summary>
        /// Falls back to the declared type when the value is null.
        /// </summary>
        public Type ValueRealType => Value?.GetType() ?? ValueType;
        public ObjectNodeType NodeType { get; }
        public ObjectNodeAccessType AccessType { get; }
        public bool IsStatic { get; }
        public bool IncludeStaticMembers { get; }
        public bool IncludeNonPublicMembers { get; }

        public IList<ObjectNode> Children => _children ?? (_children = CreateChildren());

        private ObjectNode(ObjectNode parent, string name, object value, Type valueType, ObjectNodeType nodeType, ObjectNodeAccessType accessType, bool isStatic, bool includeStatic, bool includeNonPublic)
        {
            Parent = parent;
            Name = name;
            Value = value;
            // A null type, as for the root of a null value or a null element, is stored as object.
            ValueType = valueType ?? typeof(object);
            NodeType = nodeType;
            AccessType = accessType;
            IsStatic = isStatic;
            IncludeStaticMembers = includeStatic;
            IncludeNonPublicMembers = includeNonPublic;
        }

        public static ObjectNode Create(object value, string name, bool includeStaticMembers, bool includeNonPublicMembers)
        {
            return new ObjectNode(null, name, value, value?.GetType(), ObjectNodeType.Object, ObjectNodeAccessType.Public, false, includeStaticMembers, includeNonPublicMembers);
        }

        private ObjectNode Child(string name, object value, Type type, ObjectNodeType nodeType, ObjectNodeAccessType access = ObjectNodeAccessType.Public, bool isStatic = false)
            => new ObjectNode(this, name, value, type, nodeType, access, isStatic, IncludeStaticMembers, IncludeNonPublicMembers);

        private IList<ObjectNode> CreateChildren()
        {
            var result = new List<ObjectNode>();
            var value = Value;
            // Null, strings, primitives, decimals, dates and enums are leaves with no children.
            if (value == null || value is string || value.GetType().IsPrimitive || value is decimal || value is DateTime || value is Enum)
                return result;

            var type = value.GetType();
            // DeclaredOnly lists only members declared on the runtime type itself, not those it
            // inherits.
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;
            if (IncludeStaticMembers)
                flags |= BindingFlags.Static;
            if (IncludeNonPublicMembers)
                flags |= BindingFlags.NonPublic;

            // Compiler-generated fields such as auto-property backing fields are skipped, so with
            // non-public members on an auto-property appears once, as its property.
            foreach (var field in type.GetFields(flags).Where(x => !x.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false)))
                result.Add(Child(field.Name, TryGet(() => field.GetValue(field.IsStatic ? null : value)), field.FieldType, ObjectNodeType.Field, GetAccess(field.IsPublic, field.IsFamily, field.IsFamilyOrAssembly, field.IsAssembly, field.IsFamilyAndAssembly), field.IsStatic));

            // Indexers are skipped because reading them needs arguments; GetGetMethod(true) also
            // finds non-public getters, and a property with no getter is left out.
            foreach (var property in type.GetProperties(flags).Where(x => x.GetIndexParameters().Length == 0))
            {
                var getter = property.GetGetMethod(true);
                if (getter == null)
                    continue;
                result.Add(Child(property.Name, TryGet(() => property.GetValue(getter.IsStatic ? null : value)), property.PropertyType, ObjectNodeType.Property, GetAccess(getter.IsPublic, getter.IsFamily, getter.IsFamilyOrAssembly, getter.IsAssembly, getter.IsFamilyAndAssembly), getter.IsStatic));
            }

            // Tested before IEnumerable because a dictionary is enumerable too; an entry with key
            // 5 is named "[5]", and its type is taken from the value, not the declared element
            // type.
            if (value is IDictionary dictionary)
            {
                foreach (DictionaryEntry entry in dictionary)
                    result.Add(Child("[" + entry.Key + "]", entry.Value, entry.Value?.GetType(), ObjectNodeType.DictionaryEntry));
            }
            else if (value is IEnumerable enumerable)
            {
                // Elements are numbered from zero in enumeration order, giving "[0]", "[1]" and so
                // on.
                var index = 0;
                foreach (var item in enumerable)
                    result.Add(Child("[" + index++ + "]", item, item?.GetType(), ObjectNodeType.Element));
            }

            return result;
        }

        /// <summary>
        /// The flags are tested in this order and the first true one wins; with none set the member
        /// counts as private.
        /// </summary>
        private static ObjectNodeAccessType GetAccess(bool isPublic, bool isFamily, bool isFamilyOrAssembly, bool isAssembly, bool isFamilyAndAssembly)
        {
            if (isPublic) return ObjectNodeAccessType.Public;
            if (isFamily) return ObjectNodeAccessType.Protected;
            if (isFamilyOrAssembly) return ObjectNodeAccessType.FamilyOrAssembly;
            if (isAssembly) return ObjectNodeAccessType.Assembly;
            if (isFamilyAndAssembly) return ObjectNodeAccessType.FamilyAndAssembly;
            return ObjectNodeAccessType.Private;
        }

        /// <summary>
        /// Catches everything a read throws so that one failing member does not stop the listing.
        /// </summary>
        private static object TryGet(Func<object> get)
        {
            try
            {
                return get();
            }
            catch (Exception ex)
            {
                // Reflection wraps a getter's exception in an outer one, so the inner exception is
                // shown when present; the node's value is then that exception object.
                return ex.InnerException ?? ex;
            }
        }

        /// <summary>
        /// Gives the name, such as a member name or "[0]", not the value.
        /// </summary>
        public override string ToString() => Name;
    }
}
