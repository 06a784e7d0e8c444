/*
 * Describes an argument's type as a source kind, a type name and a collection flag. For Value
 * sources the name is resolved and normalized to the CLR full name at construction, while
 * dictionary and record sources map to string and int. Equality and hashing use all three values,
 * and ToString adds a prefix for the source kind.
 */
using System;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public class ReportViewArgumentType
    {
        public ReportViewArgumentSource Source { get; }
        public string TypeName { get; }
        public bool IsCollection { get; }

        /// <summary>
        /// Resolved from TypeName on every read unless the source fixes the type.
        /// </summary>
        public Type NetBaseType
        {
            get
            {
                switch (Source)
                {
                    case ReportViewArgumentSource.Dictionary:
                        return typeof(string);
                    case ReportViewArgumentSource.Record:
                        return typeof(int);
                    default:
                        return TypeHelper.GetType(TypeName, true);
                }
            }
        }
        public Type NetType => IsCollection ? NetBaseType.MakeArrayType() : NetBaseType;


        /// <summary>
        /// Array types are stored as their item type with IsCollection set, so int[] gives
        /// System.Int32 as a collection.
        /// </summary>
        public ReportViewArgumentType(Type type) : this(ReportViewArgumentSource.Value, type.IsArray ? type.GetItemType().FullName : type.FullName, type.IsArray) { }
        public ReportViewArgumentType(ReportViewArgumentSource source, string typeName, bool isCollection)
        {
            Guard.ArgumentNotNullOrEmpty(typeName, nameof(typeName));

            if (source == ReportViewArgumentSource.Value)
            {
                var type = TypeHelper.GetType(typeName, true);
                if (type == null)
                    throw new ArgumentException("Type not found.", nameof(typeName));
                // String is excluded here because it is itself IEnumerable: a collection of
                // List<int> throws, while a collection of string does not.
                if (isCollection && type != typeof(string) && typeof(System.Collections.IEnumerable).IsAssignableFrom(type))
                    throw new ArgumentException("Collection of collections are not supported.", nameof(typeName));
                typeName = type.FullName;
            }

            Source = source;
            TypeName = typeName;
            IsCollection = isCollection;
        }

        public override int GetHashCode() => Source.GetHashCode() ^ TypeName.GetHashCode() ^ IsCollection.GetHashCode();
        public override bool Equals(object obj) => obj is ReportViewArgumentType t && t.Source == Source && t.TypeName == TypeName && t.IsCollection == IsCollection;
        public override string ToString() => ToString(TypeName);
        public string ToString(ReportUnit unit)
        {
            Guard.ArgumentNotNull(unit, nameof(unit));

            return ToString(TypeName);
        }
        /// <summary>
        /// For example, a Record source named Orders that is a collection gives Table - Orders
        /// [many]; Value sources get no prefix.
        /// </summary>
        private string ToString(string typeDisplayName)
        {
            var result = new System.Text.StringBuilder();
            switch (Source)
            {
                case ReportViewArgumentSource.Dictionary:
                    result.Append("Dictionary - ");
                    break;
                case ReportViewArgumentSource.Record:
                    result.Append("Table - ");
                    break;
            }

            result.Append(typeDisplayName);

            if (IsCollection)
                result.Append(" [many]");

            return result.ToString();
        }
    }
}
