/*
 * Wraps a native lot-level stock object (CStanyPartii) and a native element identifier behind the
 * IStanTowaru and IStanZamowienia interfaces. MStanTowaru keeps the native pointer together with
 * flags for whether stock is viewed per lot. Those flags are set in the constructor and in the
 * TrybWidokuPoPartiach setter. Its nested classes do not copy the product or warehouse
 * identifiers; they read them through a back-reference to the owning MStanTowaru. MStanZamowienia
 * parses its element ID once, when it is constructed.
 */
using System;
using System.ComponentModel.Composition;

namespace Zalledor.Data.DB.DataProviders.StanTowaru
{
    using Misc;
    using Interfaces;
    using Helpers;
    using ATL;
    using System.Runtime.ExceptionServices;
    internal unsafe partial class MStanTowaru: IStanTowaru, IDisposable
    {
        /// <summary>
        /// Native lot data passed in by the caller. The TrybWidokuPoPartiach setter needs it
        /// non-null before it can turn the lot view on.
        /// </summary>
        private CStanyPartii* m_sp;
        private CDataNC* m_ttm;
        private CDataNC* m_ttw;
        private int? m_tmg_idmagazynu;
        private MStanTowaruInner m_g, m_gr;
        private MStanTowaruInnerTM m_m, m_mr;
        /// <summary>
        /// True while the lot object is the data source. It is set whenever the lot view is
        /// requested and cleared when the lot view is turned off.
        /// </summary>
        private bool m_useSPObject;
        private bool m_viewByPartie, m_noTowMag;

        public MStanTowaru(CStanyPartii* sp)
        {
            this.m_sp = sp;
            this.m_ttm = null;
            this.m_ttw = null;

            this.m_useSPObject = true;
            this.m_noTowMag = false;
           
           // The lot view is the negation of the native showAll result. When the native side
           // reports show-all, per-lot viewing starts off.
           this.m_viewByPartie = !Module1.__clrHandle2_CStanyPartii_showAll (sp, true);
            // Keeps this object reachable until the native call has returned, so finalization
            // cannot run while the native data is in use.
            GC.KeepAlive(this);
        }
        public virtual bool TrybWidokuPoPartiach
        {
            get
            {
                
                return m_viewByPartie;
            }
            set
            {
                // A request for the lot view can still leave the flag false. For example, with
                // value true and showAll returning true, m_useSPObject becomes true but
                // m_viewByPartie becomes false.
                if (value)
                {
                    CStanyPartii* sp = m_sp;
                    if (sp == null)
                        throw new ArgumentException(
                            "Przełączyć na widok po partiach można tylko mając dane partii!");
                        
                    
                    this.m_useSPObject = true;
                    this.m_viewByPartie = !Module1.__clrHandle2_CStanyPartii_showAll (sp, true);
                }
                else
                {
                    // Turning the view off leaves m_sp untouched, so a later request for the lot
                    // view reuses the same native object.
                    this.m_useSPObject = false;
                    this.m_viewByPartie = false;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Holds a reference to the owning MStanTowaru, so IDTowaru always reflects the owner's
        /// current value rather than a copy.
        /// </summary>
        public class MStanTowaruInner: IStanTowaruStan
        {
            protected MStanTowaru m_st;
            protected bool m_isGlobal;
            protected eHowCountStan m_howCnt;

            /// <summary>
            /// howCnt is dereferenced, so it must not be null. Its value is copied, so later
            /// changes at that address are not seen.
            /// </summary>
            public MStanTowaruInner( MStanTowaru st, bool isGlobal, eHowCountStan* howCnt)
            {
                this.m_st = st;
                this.m_isGlobal = isGlobal;
                this.m_howCnt = *howCnt;
            }

            public virtual int IDTowaru
            {
                get
                {
                    return m_st.IDTowaru;
                }
            }

        }
        public partial class MStanTowaruInnerTM : MStanTowaruInner, IStanTowaruStanTM
        {
            /// <summary>
            /// Delegates to the owner in the same way IDTowaru does.
            /// </summary>
            public virtual int IDMagazynu
            {
                get
                {
                    return m_st.IDMagazynu;
                }
            }
        }

        /// <summary>
        /// Both branches call ReleaseResources, so explicit disposal and the finalizer path do the
        /// same work.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseResources();
            }
            else
            {
                ReleaseResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }

    internal unsafe partial class MStanZamowienia : IStanZamowienia, IDisposable
    {
        private int tel_idelem;
      
        public MStanZamowienia( CW* tel_idelem )
        {
            // Converts the native string to a wide-character pointer and parses it with _wtoi. For
            // example, "123" gives 123, and text that is not numeric gives 0.
            this.tel_idelem = Module1._wtoi(Module1.__clrHandle2_X_CW_ToPWCHAR(tel_idelem));
        }
        private void __nc__Dispose()
        {
        
        }
        public virtual  int IDTransElemu
        {
            get { return this.tel_idelem;  }
        }

        /// <summary>
        /// Computed on each access through GetIlosc(false); nothing is cached here.
        /// </summary>
        public virtual  decimal IloscAktualna
        {
            get { return GetIlosc(false); }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Only the disposing == false path calls __nc__Dispose, and that method is empty. An
            // explicit Dispose() therefore only suppresses finalization.
            if (!disposing)
            {
                __nc__Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
