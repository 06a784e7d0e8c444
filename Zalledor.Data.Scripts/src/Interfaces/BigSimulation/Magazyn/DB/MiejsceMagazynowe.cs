/*
 * Abstract base for a storage place whose ID, number, totals, limits and batch marker come from
 * protected fields that subclasses fill; nothing here changes them. Invalidation passes from
 * MarkInvalid to the subclass hook, which MagazynView reaches by place ID.
 */
using System;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Allaren;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.DB {
#pragma warning disable CS0436 // Type conflicts with imported type
    public abstract class MiejsceMagazynowe : IMiejsceMagazynoweSimple {
        public AllarenObjectID IDMiejsca {
            get {
                return _id;
            }
        }

        public string NumerMiejsca {
            get {
                return _pelnyNumer;
            }
        }

        public decimal SumaIlosci {
            get {
                return _sumaIlosci;
            }
        }

        public decimal SumaWagi {
            get {
                return _sumaWagi;
            }
        }

        public decimal SumaObjetosci{
            get {
                return _sumaObjetosci;
            }
        }

        public decimal MaxWaga {
            get {
                return _maxWaga;
            }
        }

        public decimal MaxObjetosc {
            get {
                return _maxObjetosc;
            }
        }

        /// <summary>
        /// Every place reports itself available; no field affects this.
        /// </summary>
        public bool Dostepne {
            get {
                return true;
            }
        }

        public string ZnacznikPartii {
            get {
                return _znacznikPartii;
            }
        }

        /// <summary>
        /// As an internal entry point, it keeps code outside the assembly from flagging a place
        /// directly, while subclasses decide what being invalid means.
        /// </summary>
        internal void MarkInvalid() {
            MarkInvalidProtected();
        }

        protected abstract void MarkInvalidProtected();

        protected AllarenObjectID _id;
        protected string _pelnyNumer;
        protected decimal _sumaObjetosci;
        protected decimal _sumaWagi;
        protected decimal _sumaIlosci;
        protected decimal _maxObjetosc;
        protected decimal _maxWaga;
        protected string _znacznikPartii;
    }
#pragma warning restore CS0436 // Type conflicts with imported type
}
