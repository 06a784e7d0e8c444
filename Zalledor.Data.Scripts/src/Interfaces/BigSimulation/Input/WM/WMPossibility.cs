/*
 * One placement option whose base quantity stays fixed while a delta tracks consumption. Ilosc,
 * Waga and Objetosc are recomputed from base plus delta on each read.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Input.WM {
	using AllarenObjectID = Allaren.AllarenObjectID;
	using PartiaObjectID = Allaren.PartiaObjectID;
	using System;
	using Math = System.Math;

	public class WMPossibility : IWMPossibility {
		protected AllarenObjectID? _idmiejscadst;
		protected PartiaObjectID? _idpartii;
		protected decimal _ilosc;

		//Informacja łączna, czasowe zmiany
		protected decimal _deltailosci=0;


		protected decimal _objetoscbazowa;
		protected decimal _wagabazowa;

		//Obliczone

		public decimal Ilosc => _ilosc + _deltailosci;
		public decimal Waga => Ilosc * WagaBazowa;
		public decimal WagaBazowa => _wagabazowa;
		public decimal Objetosc => Ilosc * ObjetoscBazowa;
		public decimal ObjetoscBazowa => _objetoscbazowa;

		public AllarenObjectID? IDMiejscaDst => _idmiejscadst;
		public PartiaObjectID? IDPartiiPZ => _idpartii;

		/// <summary>
		/// Undo limit is the amount consumed so far (minus the delta), capped at the request. With
		/// delta -4 and request 6 it returns 4.
		/// </summary>
		internal decimal IleMoznaCofnac(decimal maxExpectedIlosc) => Math.Min(maxExpectedIlosc, -_deltailosci);

		//przy minupsie w rec
		internal void UwzglednijIlosc(decimal ilosc) {
			// Subtracting means a positive argument consumes quantity and a negative one returns
			// it.
			_deltailosci -= ilosc;
		}
	}
}
