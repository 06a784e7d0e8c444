/*
 * Carries the set of contract types whose exports changed to ExportCollectionChanged handlers.
 */
using System;
using System.Collections.Generic;

namespace FenraNix.ComponentModel.Composition
{
    public class ExportCollectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Contract types whose exports were added or removed.
        /// </summary>
        public ICollection<Type> ChangedContractsTypes { get; }

        public ExportCollectionChangedEventArgs(ICollection<Type> changedContractsTypes)
        {
            // A null set throws, so handlers always get a collection, which may be empty.
            ChangedContractsTypes = changedContractsTypes ?? throw new ArgumentNullException(nameof(changedContractsTypes));
        }
    }
}
