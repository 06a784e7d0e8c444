using System;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.InputOutput;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Input.WM {
    /// <summary>
    /// Free capacity of a placement option. Quantity used so far is subtracted, and weight and
    /// volume scale with it.
    /// </summary>
    public class WMFreePossibility : IOrderMiary {
        public decimal Ilosc => _ilosc + _deltailosci;

        public decimal Waga => Ilosc * WagaBazowa;

        public decimal WagaBazowa => _wagabazowa;

        public decimal Objetosc => Ilosc * ObjetoscBazowa;

        public decimal ObjetoscBazowa => _objetoscbazowa;

        /// <summary>
        /// Returns the smaller of the request and the quantity used so far. Example: with 5 used, a
        /// request of 3 returns 3.
        /// </summary>
        internal decimal IleMoznaCofnac(decimal maxExpectedIlosc) {
            return Math.Min(maxExpectedIlosc, -_deltailosci);
        }

        /// <summary>
        /// A positive ilosc uses capacity, and a negative one gives it back.
        /// </summary>
        internal void UwzglednijIlosc(decimal ilosc) {
            _deltailosci -= ilosc;
        }

        protected decimal _deltailosci;
        protected decimal _ilosc;
        protected decimal _objetoscbazowa;
        protected decimal _wagabazowa;
    }
}
