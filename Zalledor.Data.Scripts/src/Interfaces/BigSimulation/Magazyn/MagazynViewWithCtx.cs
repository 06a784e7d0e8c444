/*
 * Wraps a simple warehouse view so that each storage location it hands out carries a per-location
 * simulation context, which adds order effects on top of the stored sums. Lookups by ID or by
 * number go through caches. On a miss, the location is fetched from the main view, wrapped, and
 * registered, and one context object per ID is kept in _ctxes. Every location returned passes
 * through NalozOgraniczenieKontekstu, which asks the optional limiter whether the location is out
 * of context, returns null if so, and stores that verdict in the context. UwzglednijOutOrder
 * applies an output order to its source location (get), its destination location (put) and the
 * placement possibilities of its input order, all with the same factor. ID 0 maps to a special
 * empty location that has no underlying data and reports int.MaxValue as its capacity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Input;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.InputOutput;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.CTX;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.DB;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.NumerObcy;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.StanMiejsca;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Output;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Priv;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Allaren;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Input.WM;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn
{
    /// <summary>
    /// Domyslne wsparcie kontekstu na widoku magazynowym.
    /// </summary>
    public class MagazynViewWithCtx : IMagazynView
    {
        /// <summary>
        /// Set on the first ReadAll call and never cleared here, so later predicate searches reuse
        /// whatever was loaded then.
        /// </summary>
        private bool _allreaded = false;
        /// <summary>
        /// One context per location ID, reused whenever a wrapper for that ID is created. The
        /// dictionary also serves as the lock object for the ID and number lookups.
        /// </summary>
        private readonly Dictionary<int, MiejsceMagazynoweCTX> _ctxes = new Dictionary<int, MiejsceMagazynoweCTX>();
        private readonly MagazynView _mainMagazynView;
        /// <summary>
        /// Cache of wrappers for locations that come from the main view, keyed by ID; predicate
        /// searches scan only this cache.
        /// </summary>
        private readonly Dictionary<int, MiejsceMagazynoweWithCtx> _miejscaMagazynoweByID;
        /// <summary>
        /// Shared by ordinary and special locations, so every registered location needs a distinct
        /// NumerMiejsca.
        /// </summary>
        private readonly Dictionary<string, MiejsceMagazynoweWithCtx> _miejscaMagazynoweByNumer;
        private readonly IOgranicznikMiejscMagazynowych _ogranicznikMiejsc;
        private SimulationContext _simCtx;
        /// <summary>
        /// Cache of wrappers for special locations, such as the zero location, that have no
        /// underlying entry in the main view.
        /// </summary>
        private readonly Dictionary<int, MiejsceMagazynoweWithCtx> _specialmiejscaMagazynoweByID;

        public MagazynViewWithCtx(IMagazynViewSimple mainView, IOgranicznikMiejscMagazynowych ogranicznikMiejsc)
        {
            // Is null when the passed view is not a MagazynView; only the SimCTX setter checks for
            // that.
            _mainMagazynView = mainView as MagazynView;
            _ogranicznikMiejsc = ogranicznikMiejsc;

            _miejscaMagazynoweByID = new Dictionary<int, MiejsceMagazynoweWithCtx>();
            _specialmiejscaMagazynoweByID = new Dictionary<int, MiejsceMagazynoweWithCtx>();
            _miejscaMagazynoweByNumer = new Dictionary<string, MiejsceMagazynoweWithCtx>();
        }

        internal SimulationContext SimCTX
        {
            get
            {
                return _simCtx;
            }
            // Wrappers created earlier keep the context they were given at creation, so a later
            // assignment does not reach them.
            set
            {
                _simCtx = value;
                //ustawiam widoku kontekst.
                if (_mainMagazynView != null)
                {
                    // Keeps the main view on the same simulation context as this wrapper.
                    _mainMagazynView._simctx = value;
                }
            }
        }
        #region IMagazyn Members

        public int IDMagazynu
        {
            get
            {
                return _mainMagazynView.IDMagazynu;
            }
        }

        public IMiejsceMagazynowe FindMiejsceByID(int IDMiejsca)
        {
            return FindMiejsceByIDEx(IDMiejsca);
        }

        /// <summary>
        /// Looks up the number cache first and otherwise wraps the location from the main view, all
        /// under the same lock as the ID lookup.
        /// </summary>
        IMiejsceMagazynowe IMagazynView.FindMiejsceByNumer(string numerMiejsca)
        {
            lock (_ctxes)
            {
                MiejsceMagazynoweWithCtx ret;
                if (_miejscaMagazynoweByNumer.TryGetValue(numerMiejsca, out ret))
                {
                    return NalozOgraniczenieKontekstu(ret);
                }
                // If the main view finds nothing, CreateAndRegisterMiejsceMagazynowe returns null,
                // and the restriction passes that null through unchanged.
                ret = CreateAndRegisterMiejsceMagazynowe(_mainMagazynView.FindMiejsceByNumer(numerMiejsca));
                return NalozOgraniczenieKontekstu(ret);
            }
        }

        /// <summary>
        /// Loads every location, then takes the first match among ordinary locations only. First
        /// throws when nothing matches. If that first match is out of context, the result is null
        /// rather than the next match.
        /// </summary>
        public IMiejsceMagazynowe FindMiejsce(Func<IMiejsceMagazynowe, bool> predicate)
        {
            ReadAll();
            return NalozOgraniczenieKontekstu(_miejscaMagazynoweByID.First(x => predicate(x.Value)).Value);
        }

        public IEnumerable<IMiejsceMagazynowe> FindMiejsca(Func<IMiejsceMagazynowe, bool> predicate)
        {
            ReadAll();
            // The query is lazy: the predicate and the restriction run only when the result is
            // enumerated. Out-of-context locations are dropped after the predicate has accepted
            // them.
            return _miejscaMagazynoweByID.Where(x => predicate(x.Value)).Where(x => NalozOgraniczenieKontekstu(x.Value) != null).Select(x => x.Value);
        }

        public IMiejsceMagazynowe NextMiejsce(IMiejsceMagazynowe miejsceSimple)
        {
            // Picks the smallest foreign number that is greater than the given one. First throws
            // when the given location is the last one.
            return this.FindMiejsca(x => x.NumerObcy.CompareTo(miejsceSimple.NumerObcy) > 0).OrderBy(x => x.NumerObcy).First();
        }

        public IMiejsceMagazynowe PrevMiejsce(IMiejsceMagazynowe miejsceSimple)
        {
            // Mirror of NextMiejsce: picks the largest foreign number that is smaller than the
            // given one.
            return this.FindMiejsca(x => x.NumerObcy.CompareTo(miejsceSimple.NumerObcy) < 0).OrderByDescending(x => x.NumerObcy).First();
        }

        public IMiejsceMagazynowe MiejsceZerowe
        {
            get
            {
                // ID 0 never reaches the main view; FindMiejsceByIDEx builds the special zero
                // location for it instead.
                return FindMiejsceByID(0);
            }
        }
        #endregion
        #region IMagazynView Members
        /// <summary>
        /// Works directly on the main view's objects, so the results are not cached wrappers and
        /// carry no context sums. The restriction is still applied, but its verdict is not stored
        /// for these objects.
        /// </summary>
        public IEnumerable<IMiejsceMagazynoweSimple> FindMiejsca(Func<IMiejsceMagazynoweSimple, bool> predicate)
        {
            return _mainMagazynView.FindMiejsca(predicate).Where(x => NalozOgraniczenieKontekstu(x) != null);
        }

        public IMiejsceMagazynoweSimple FindMiejsce(Func<IMiejsceMagazynoweSimple, bool> predicate)
        {
            return NalozOgraniczenieKontekstu(_mainMagazynView.FindMiejsce(predicate));
        }

        #endregion

        /// <summary>
        /// Checks the ordinary cache, then the special cache, and only then creates a wrapper. For
        /// example, the first call with 0 creates the zero location and registers it under ID 0 and
        /// number "&lt;PUSTE&gt;"; every later call returns it from the special cache.
        /// </summary>
        internal MiejsceMagazynoweWithCtx FindMiejsceByIDEx(int IDMiejsca)
        {
            lock (_ctxes)
            {
                MiejsceMagazynoweWithCtx ret;
                if (_miejscaMagazynoweByID.TryGetValue(IDMiejsca, out ret))
                {
                    return NalozOgraniczenieKontekstu(ret);
                }
                if (_specialmiejscaMagazynoweByID.TryGetValue(IDMiejsca, out ret))
                {
                    return NalozOgraniczenieKontekstu(ret);
                }
                if (IDMiejsca == 0)
                {
                    ret = CreateAndRegisterMiejsceMagazynowe(eSpecjalneMiejscaMagazynowe.MIEJSCEMAG_ZEROWE);
                }
                else
                {
                    ret = CreateAndRegisterMiejsceMagazynowe(_mainMagazynView.FindMiejsceByID(IDMiejsca));
                }
                return NalozOgraniczenieKontekstu(ret);
            }
        }

        /// <summary>
        /// An order can implement both get and put, as in a move from one location to another. In
        /// that case the source and the destination are both updated, each with the same factor.
        /// </summary>
        internal void UwzglednijOutOrder(IOutputOrder o, int wspolczynnik)
        {
            var givergetordr = o as IOutputOrderGet;
            if (givergetordr != null)
            {
                FindMiejsceByIDEx((int)givergetordr.IDMiejscaSrc).UwzglednijOutOrder(givergetordr, wspolczynnik);
            }
            var givergetput = o as IOutputOrderPut;
            if (givergetput != null)
            {
                FindMiejsceByIDEx((int)givergetput.IDMiejscaDst).UwzglednijOutOrder(givergetput, wspolczynnik);
            }
            // The placement possibilities of the originating WM order also record this order, so
            // later placement decisions see it.
            if (o.SrcInputOrder != null)
            {
                var wmorder = o.SrcInputOrder as IWMOrder;
                if (wmorder != null)
                {
                    var wmordr = wmorder.MozliwosciRozmieszczenia as WMPossibilities;
                    if (wmordr != null)
                    {
                        wmordr.UwzglednijOutOrder(o, wspolczynnik);
                    }
                }
            }
        }

        /// <summary>
        /// Reuses an existing context for the enum value, so a new wrapper keeps whatever effects
        /// have already been accumulated for that ID.
        /// </summary>
        private MiejsceMagazynoweWithCtx CreateAndRegisterMiejsceMagazynowe(eSpecjalneMiejscaMagazynowe mmag)
        {
            MiejsceMagazynoweCTX ctx;
            if (!_ctxes.TryGetValue((int)mmag, out ctx))
            {
                ctx = new MiejsceMagazynoweCTX(_simCtx, (int)mmag);
                _ctxes.Add((int)mmag, ctx);
            }
            var ret = new SpecialMiejsceMagazynoweWithCtx(SimCTX, mmag, ctx);
            return RegisterMiejsceMagazynowe(ret, true);
        }

        /// <summary>
        /// A null location becomes null so that a not-found result reaches the callers unchanged.
        /// </summary>
        private MiejsceMagazynoweWithCtx CreateAndRegisterMiejsceMagazynowe(IMiejsceMagazynoweSimple mmag)
        {
            if (mmag == null)
            {
                return null;
            }

            MiejsceMagazynoweCTX ctx;
            if (!_ctxes.TryGetValue((int)mmag.IDMiejsca, out ctx))
            {
                ctx = new MiejsceMagazynoweCTX(_simCtx, (int)mmag.IDMiejsca);
                _ctxes.Add((int)mmag.IDMiejsca, ctx);
            }
            var ret = new MiejsceMagazynoweWithCtx(SimCTX, mmag, ctx);
            return RegisterMiejsceMagazynowe(ret, false);
        }

        /// <summary>
        /// Decides whether a location is hidden from this simulation. A null location, or the
        /// absence of a limiter, counts as in context.
        /// </summary>
        private bool IsOutOfContext(IMiejsceMagazynoweSimple retMiejsce)
        {
            if (retMiejsce == null || _ogranicznikMiejsc == null)
            {
                return false;//domyslnie kontekst jest brak, wiec zywy.
            }
            MiejsceMagazynoweWithCtx ret = null;
            IMiejsceMagazynoweSimple retMmag = retMiejsce;
            if (retMiejsce is MiejsceMagazynoweWithCtx)
            {
                ret = retMiejsce as MiejsceMagazynoweWithCtx;
                // A verdict already stored in the shared context is returned without asking the
                // limiter again, and it holds for every wrapper of that ID.
                if (ret.IsOutOfContext.HasValue)
                {
                    return ret.IsOutOfContext.Value;
                }
                retMmag = ret.MiejsceMagazynoweSimple;
            }
            // The limiter receives the wrapper, or null for a bare main-view location, together
            // with the underlying simple location.
            if (_ogranicznikMiejsc.IsOutOfContext(ret, retMmag))
            {
                if (ret != null)
                {
                    ret.IsOutOfContext = true;
                }
                return true;
            }
            if (ret != null)
            {
                ret.IsOutOfContext = false;
            }
            return false;
        }

        private MiejsceMagazynoweWithCtx NalozOgraniczenieKontekstu(MiejsceMagazynoweWithCtx retMiejsce)
        {
            if (IsOutOfContext(retMiejsce))
            {
                return null;
            }
            return retMiejsce;
        }

        private IMiejsceMagazynoweSimple NalozOgraniczenieKontekstu(IMiejsceMagazynoweSimple retMiejsce)
        {
            if (IsOutOfContext(retMiejsce))
            {
                return null;
            }
            return retMiejsce;
        }

        /// <summary>
        /// Makes FindMiejsce and FindMiejsca see every location of the main view by wrapping and
        /// caching each one by ID.
        /// </summary>
        private void ReadAll()
        {
            if (this._allreaded)
            {
                return;
            }
            // The flag is set before the loop, so a failure partway through is not retried on the
            // next call.
            this._allreaded = true;
            var lst = _mainMagazynView.FindMiejsca(x => true);
            foreach (var mag in lst)
            {
                FindMiejsceByID((int)mag.IDMiejsca);
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so registering the same ID twice, or two
        /// locations that share a number, raises an ArgumentException.
        /// </summary>
        private MiejsceMagazynoweWithCtx RegisterMiejsceMagazynowe(MiejsceMagazynoweWithCtx ret, bool isSpecial)
        {
            // Overrides the context passed to the constructor with this view's current one.
            ret._simCtx = _simCtx;
            if (isSpecial)
            {
                this._specialmiejscaMagazynoweByID.Add((int)ret.IDMiejsca, ret);
            }
            else
            {
                this._miejscaMagazynoweByID.Add((int)ret.IDMiejsca, ret);
            }
            this._miejscaMagazynoweByNumer.Add(ret.NumerMiejsca, ret);
            return ret;
        }
    }

    /// <summary>
    /// Location wrapper that combines the stored values of the underlying location with the running
    /// changes kept in its context.
    /// </summary>
    internal class MiejsceMagazynoweWithCtx : IMiejsceMagazynowe
    {
        private INumerObcy _numerObcy;
        internal SimulationContext _simCtx;

        public MiejsceMagazynoweWithCtx(SimulationContext simctx, IMiejsceMagazynoweSimple mmag, MiejsceMagazynoweCTX ctx)
        {
            _simCtx = simctx;
            MiejsceMagazynoweSimple = mmag;
            CTX = ctx;
        }

        protected MiejsceMagazynoweCTX CTX
        {
            get;
        }

        /// <summary>
        /// True once the context holds a loaded detail list.
        /// </summary>
        internal bool StanMiejscaDetailsObjectReaded
        {
            get
            {
                if (CTX.StanDetails != null)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Stored in the shared context; null means the limiter has not been asked yet.
        /// </summary>
        internal bool? IsOutOfContext
        {
            get
            {
                return CTX.IsOutOfContext;
            }
            set
            {
                CTX.IsOutOfContext = value;
            }
        }

        internal IMiejsceMagazynoweSimple MiejsceMagazynoweSimple
        {
            get;
        }

        #region IMiejsceMagazynoweSimple Members

        public virtual AllarenObjectID IDMiejsca
        {
            get
            {
                return MiejsceMagazynoweSimple.IDMiejsca;
            }
        }

        public virtual string NumerMiejsca
        {
            get
            {
                return MiejsceMagazynoweSimple.NumerMiejsca;
            }
        }

        public virtual decimal SumaIlosci
        {
            get
            {
                // Stored total plus the context's change, e.g. 10 stored and 5 from applied orders
                // gives 15. The weight and volume sums below work the same way.
                return MiejsceMagazynoweSimple.SumaIlosci + CTX.SumaIlosci;
            }
        }

        public virtual decimal SumaWagi
        {
            get
            {
                return MiejsceMagazynoweSimple.SumaWagi + CTX.SumaWagi;
            }
        }

        public virtual decimal SumaObjetosci
        {
            get
            {
                return MiejsceMagazynoweSimple.SumaObjetosci + CTX.SumaObjetosci;
            }
        }

        public virtual decimal MaxWaga
        {
            get
            {
                // Capacities come from the underlying location only; applied orders do not change
                // them.
                return MiejsceMagazynoweSimple.MaxWaga;
            }
        }

        public virtual decimal MaxObjetosc
        {
            get
            {
                return MiejsceMagazynoweSimple.MaxObjetosc;
            }
        }

        /// <summary>
        /// With nothing on the location there is nothing to load, so a zero combined quantity
        /// counts as read.
        /// </summary>
        public virtual bool StanMiejscaDetailsReaded
        {
            get
            {
                if (StanMiejscaDetailsObjectReaded == true)
                {
                    return true;
                }
                if (SumaIlosci == decimal.Zero)
                {//jezeli suma ilosci = 0 to nie ma co czytac - i tak nic na takim miejscu nie ma
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the cached list if there is one. When nothing needs loading, it returns a new
        /// empty list that is not cached, so additions to it are not kept. Otherwise it loads the
        /// details for this location once and caches them in the context.
        /// </summary>
        public StanMiejscaDetailsList StanMiejscaDetails
        {
            get
            {
                if (CTX.StanDetails != null)
                {
                    return CTX.StanDetails;
                }
                if (StanMiejscaDetailsReaded)
                {
                    return new StanMiejscaDetailsList();
                }
                //czytamy detale ze stanu miejsca
                //uwaga tutaj sie odrebnie na kazde miejsce czyta
                CTX.StanDetails = _simCtx.StanMiejsca.GetDetailsForMiejsceInternal((int)IDMiejsca, true);
                return CTX.StanDetails;
            }
            internal set
            {
                CTX.StanDetails = value;
            }
        }

        #endregion

        #region IMiejsceMagazynowe Members

        /// <summary>
        /// Created lazily, at most once. While the simulation has no generator, the getter returns
        /// null and tries again on the next call.
        /// </summary>
        public INumerObcy NumerObcy
        {
            get
            {
                if (_numerObcy != null)
                {
                    return _numerObcy;
                }
                if (_simCtx.NumerObcyGenerator != null)
                {
                    _numerObcy = _simCtx.NumerObcyGenerator.Utworz(this);
                }
                return _numerObcy;
            }
        }

        public bool Dostepne
        {
            get
            {
                // A special location, which has no underlying location, counts as available on
                // that side; a null foreign number also counts as available.
                return (MiejsceMagazynoweSimple == null || MiejsceMagazynoweSimple.Dostepne) && (NumerObcy == null || NumerObcy.Dostepne);
            }
        }

        public string ZnacznikPartii
        {
            get
            {
                // Null for special locations.
                return MiejsceMagazynoweSimple?.ZnacznikPartii;
            }
        }

        #endregion

        #region some useful functions

        /// <summary>
        /// uwzglednia IOutputOrderGet.
        /// Dodaje odpowiednie rzeczy;
        /// 1. Miejsce Magazynowe
        /// </summary>
        internal void UwzglednijOutOrder(IOutputOrderGet o, int wspolczynnik)
        {
            // The order must take from this location; otherwise the measures and details would be
            // charged to the wrong place.
            if (o.IDMiejscaSrc != IDMiejsca)
            {
                throw new BigSimulationException("ID Miejsc magazynowych sie nie zgadzaja!");
            }
            // Measures and stock details both record the order as a pick-up, scaled by the same
            // factor.
            CTX.UwzglednijMiare((o as IOrderMiary), eMiejsceWplyw.POBRANIEZMIEJSCA, wspolczynnik);
            CTX.UwzglednijStanDetails(o as IOutputOrder, eMiejsceWplyw.POBRANIEZMIEJSCA, wspolczynnik);
        }

        /// <summary>
        /// uwzglednia IOutputOrderPut.
        /// Dodaje odpowiednie rzeczy;
        /// 1. Miejsce Magazynowe
        /// </summary>
        internal void UwzglednijOutOrder(IOutputOrderPut o, int wspolczynnik)
        {
            // The order must put onto this location, with the same check as for a get.
            if (o.IDMiejscaDst != IDMiejsca)
            {
                throw new BigSimulationException("ID Miejsc magazynowych sie nie zgadzaja!");
            }
            // Measures and stock details both record the order as a put-away, scaled by the same
            // factor.
            CTX.UwzglednijMiare((o as IOrderMiary), eMiejsceWplyw.ODLOZENIENAMIEJSCE, wspolczynnik);
            CTX.UwzglednijStanDetails(o as IOutputOrder, eMiejsceWplyw.ODLOZENIENAMIEJSCE, wspolczynnik);
        }

        #endregion
    }

    /// <summary>
    /// Special location built from an enum value with no underlying location; its sums come only
    /// from the context.
    /// </summary>
    internal class SpecialMiejsceMagazynoweWithCtx : MiejsceMagazynoweWithCtx
    {
        private readonly eSpecjalneMiejscaMagazynowe _idMiejsca;

        public SpecialMiejsceMagazynoweWithCtx(SimulationContext simctx, eSpecjalneMiejscaMagazynowe idMiejsca, MiejsceMagazynoweCTX ctx) : base(simctx, null, ctx)
        {
            _idMiejsca = idMiejsca;
        }

        public override AllarenObjectID IDMiejsca
        {
            get
            {
                // The ID is built from the enum value, so the zero location gets ID 0 and is
                // stored under that key.
                return new AllarenObjectID(Zalledor.Internal.Enums.eDataType.MIEJADRMAGAZYNOWY0, (int)_idMiejsca);
            }
        }

        public override string NumerMiejsca
        {
            get
            {
                if (_idMiejsca == eSpecjalneMiejscaMagazynowe.MIEJSCEMAG_ZEROWE)
                {
                    // Only the zero location has a number; every other special location returns an
                    // empty string.
                    return "<PUSTE>";
                }
                return string.Empty;
            }
        }

        public override bool StanMiejscaDetailsReaded
        {
            get
            {
                // Unlike the base class, a zero quantity does not count as read here; only a
                // loaded list does.
                return StanMiejscaDetailsObjectReaded;
            }
        }

        public override decimal SumaIlosci
        {
            get
            {
                return CTX.SumaIlosci;
            }
        }

        public override decimal SumaWagi
        {
            get
            {
                return CTX.SumaWagi;
            }
        }

        public override decimal SumaObjetosci
        {
            get
            {
                return CTX.SumaObjetosci;
            }
        }

        public override decimal MaxWaga
        {
            get
            {
                // int.MaxValue, widened to decimal, stands for a capacity with no practical limit.
                return int.MaxValue;
            }
        }

        public override decimal MaxObjetosc
        {
            get
            {
                return int.MaxValue;
            }
        }
    }
}
