/*
 * Implements RTowaruHelper by storing the product kind as a native enum and converting it on each
 * access. Availability is derived by masking RTowaru with a bit mask supplied by the native side.
 * Disposal has no resources to release.
 */
using System;
using System.ComponentModel.Composition;

namespace Zalledor.Data.Unmanaged.Helpers
{
    using DB.Helpers;
    using Misc;
    using Internal.Exceptions;
    using System.Runtime.ExceptionServices;

    /// <summary>
    /// Registers this class with MEF as the RTowaruHelper contract.
    /// </summary>
    [Export(typeof(RTowaruHelper))]
    public class MRTowaruHelper : RTowaruHelper, IDisposable
    {
        /// <summary>
        /// The property casts through the underlying integer, so the native enum and the managed
        /// enum must share the same numeric values.
        /// </summary>
        private global::eRodzajTowaru mrodzajTowaru;

        public MRTowaruHelper()
        {
        }

        public override Internal.Enums.eRodzajTowaru RodzajTowaru
        {
            get { return (Internal.Enums.eRodzajTowaru)this.mrodzajTowaru; }
            set { this.mrodzajTowaru = (global::eRodzajTowaru)value; }
        }

        public override bool CzyMaPojecieDostepnosci
        {
            get 
            { 

                 
                // True when RTowaru shares any bit with the native mask. For example, RTowaru 6
                // (binary 110) with mask 4 (binary 100) gives true.
                bool result = ((int)this.RTowaru & Module1.__clrHandle2_getRDi()) != 0;
   
                GC.KeepAlive(this);
                return result;
            }
        }

        private void __nc__Dispose()
        {
            ReleaseResources();
        }

        private void ReleaseResources()
        {
            
        }
        
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing) 
                __nc__Dispose();
            else{ReleaseResources();}
        }

        /// <summary>
        /// ReleaseResources is empty, so disposal here amounts to suppressing finalization. Being
        /// sealed, subclasses cannot change this.
        /// </summary>
        public sealed override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        
    }
}
