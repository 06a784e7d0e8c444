/*
 * Holds placement possibilities and one free fallback. It applies a put order's quantity in a
 * fixed priority: first exact destination-and-batch matches, then batch-free entries with the same
 * destination, then any batch-free entry with a destination, and finally the fallback. A positive
 * factor consumes quantity; a negative one gives back at most what was consumed. Orders that are
 * not puts are ignored.
 */
namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Input.WM {
	using IOutputOrder = Output.IOutputOrder;
	using IOutputOrderPut = Output.IOutputOrderPut;
	using System.Linq;
	using Math = System.Math;
	using List = System.Collections.Generic.List<WMPossibility>;
	public class WMPossibilities : IWMPossibilities {
		protected List _possibilities = new List();
		protected WMFreePossibility _freepossibility;


		public System.Collections.Generic.IEnumerator<IWMPossibility> GetEnumerator() {
			return _possibilities.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return _possibilities.GetEnumerator();
		}

		public InputOutput.IOrderMiary DowolneRozmieszczenie => _freepossibility;


		protected void Add(WMPossibility p) {
			_possibilities.Add(p);
		}

		/// <summary>
		/// Example: a put of 4 against a matching entry of 10 leaves it at 6. Calling again with -1
		/// restores 10, because IleMoznaCofnac caps the return at the 4 consumed.
		/// </summary>
		internal void UwzglednijOutOrder(IOutputOrder o, int wspolczynnik) {
			var ilosc = o.Ilosc;
			//Nie interesuje mnie wycofanie
			var opg = (o as IOutputOrderPut);
			if (opg == null)
				return;
			var cofanie = wspolczynnik < 0;
			//Specjalny przypadek podróży z rozklejką w przód
			foreach (var p in _possibilities.Where(x => x.IDMiejscaDst != null && x.IDPartiiPZ != null && x.IDMiejscaDst == opg.IDMiejscaDst && x.IDPartiiPZ == o.IDPartiiPZ).ToList()) {
				var ileZrobic = Math.Min(ilosc, cofanie ? p.IleMoznaCofnac(ilosc) : p.Ilosc);
				p.UwzglednijIlosc(ileZrobic * wspolczynnik);
				ilosc -= ileZrobic;
			}

			if (ilosc == 0)
				return;
			foreach (var p in _possibilities.Where(x => x.IDMiejscaDst != null && x.IDPartiiPZ == null && x.IDMiejscaDst == opg.IDMiejscaDst).ToList()) {
				var ileZrobic = Math.Min(ilosc, cofanie ? p.IleMoznaCofnac(ilosc) : p.Ilosc);
				p.UwzglednijIlosc(ileZrobic * wspolczynnik);
				ilosc -= ileZrobic;
			}

			if (ilosc == 0)
				return;
			// Accepts batch-free entries for any destination, so leftovers spill to other places.
			// Entries exhausted in the previous pass add zero here.
			foreach (var p in _possibilities.Where(x => x.IDMiejscaDst != null && x.IDPartiiPZ == null).ToList()) {
				var ileZrobic = Math.Min(ilosc, cofanie ? p.IleMoznaCofnac(ilosc) : p.Ilosc);
				p.UwzglednijIlosc(ileZrobic * wspolczynnik);
				ilosc -= ileZrobic;
			}

			if (ilosc == 0)
				return;

			{
				var ileZrobic = Math.Min(ilosc, cofanie ? _freepossibility.IleMoznaCofnac(ilosc) : _freepossibility.Ilosc);
				_freepossibility.UwzglednijIlosc(ileZrobic * wspolczynnik);
				ilosc -= ileZrobic;
				if (ilosc == 0)
					return;
				// Reached only when the fallback could not absorb the remainder.
				throw new BigSimulationException("Nie ma na czym uwzglednic ilosci wolnej przy WM!");
			}
		}
	}
}
