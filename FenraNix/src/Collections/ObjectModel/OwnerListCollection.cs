using System;
using FenraNix.Utils;

namespace FenraNix.Collections.ObjectModel
{
    /// <summary>
    /// List that sets each inserted item's owner to its own owner and clears it on removal,
    /// through the given accessors. An item that still has an owner is rejected.
    /// </summary>
    public class OwnerListCollection<TOwner, T> : ListCollection<T>
        where TOwner : class
    {
        private readonly Func<T, TOwner> _getOwner;
        private readonly Action<T, TOwner> _setOwner;

        protected TOwner Owner { get; }

        public OwnerListCollection(TOwner owner, Func<T, TOwner> getOwner, Action<T, TOwner> setOwner)
        {
            Guard.ArgumentNotNull(owner, nameof(owner));
            Guard.ArgumentNotNull(getOwner, nameof(getOwner));
            Guard.ArgumentNotNull(setOwner, nameof(setOwner));

            Owner = owner;
            _getOwner = getOwner;
            _setOwner = setOwner;
        }

        protected override void OnItemInserting(int index, T item)
        {
            Guard.ArgumentNotNull(item, nameof(item));
            if (_getOwner(item) != null)
                throw new InvalidOperationException("Item already has an owner.");

            base.OnItemInserting(index, item);
        }
        protected override void OnItemInserted(int index, T item)
        {
            _setOwner(item, Owner);
            base.OnItemInserted(index, item);
        }
        protected override void OnItemRemoved(int index, T item)
        {
            _setOwner(item, null);
            base.OnItemRemoved(index, item);
        }
    }
}
