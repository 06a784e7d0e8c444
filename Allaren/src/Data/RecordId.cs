/*
 * Identifies a record by its type plus a key, treating an int key as a numeric Id. Equality and
 * hashing use Id when it is set and fall back to Key otherwise. Key is filled lazily from Id for
 * instances built with an int.
 */
using System;

namespace Allaren.Data
{
    /// <summary>Unique record id.</summary>
    [JetBrains.Annotations.PublicAPI]
    public sealed class RecordId : IRecordId
    {
        /// <summary>
        /// Null when built from an int id, until Key first stores the boxed Id here.
        /// </summary>
        private object _key;

        /// <inheritdoc />
        public RecordType Type { get; }

        /// <inheritdoc />
        public object Key => _key ?? (_key = Id);

        /// <inheritdoc />
        public int? Id { get; }

        /// <summary>Initialize <see cref="RecordId"/> base on <paramref name="type"/> and <paramref name="key"/>.</summary>
        public RecordId(RecordType type, object key)
        {
            Type = type;
            _key = key;
            // An int key also sets Id, so building with 5 or with (object)5 gives equal ids.
            Id = key is int i ? i : (int?) null;
        }

        /// <summary>Initialize <see cref="RecordId"/> base on <paramref name="type"/> and <paramref name="id"/>.</summary>
        public RecordId(RecordType type, int id)
        {
            Type = type;
            Id = id;
        }

        #region Equals

        private bool Equals(RecordId other)
        {
            // When Id is set, only the Id values are compared; otherwise the keys are compared
            // with object.Equals.
            return Type == other.Type && (Id != null
                       ? Id.Value == other.Id
                       : Equals(Key, other.Key));
        }
        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is RecordId other && Equals(other);
        }
        public override int GetHashCode()
        {
            unchecked
            {
                // Example: Id 5 and Type value 2 give (5 * 397) ^ 2 = 1985 ^ 2 = 1987.
                return ((Id?.GetHashCode() ?? Key.GetHashCode()) * 397) ^ (int) Type;
            }
        }

        #endregion

        /// <inheritdoc />
        public override string ToString()
        {
            // The D format prints the enum's number, so type 2 with id 5 gives "2:5".
            return $"{Type:D}:{(Id != null ? Id.GetValueOrDefault().ToString() : Key)}";
        }

        #region Operators

        public static bool operator ==(RecordId left, RecordId right) => Equals(left, right);
        public static bool operator !=(RecordId left, RecordId right) => !Equals(left, right);

        #endregion
    }
}
