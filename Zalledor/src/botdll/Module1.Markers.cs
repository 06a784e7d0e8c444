/*
 * Gathers small unsafe helpers on Module1 that work on raw pointers to native structures. The
 * HasEnded overloads read the koniec field of many separate state structs and turn it into a
 * boolean. The Forward overloads hand their pointer back unchanged. Each SetShared overload writes
 * an object pointer and a _Ref_count_base pointer into the _Ptr and _Rep fields of a holder
 * struct; every holder type is tied to exactly one CMVInfo type. Each Destroy overload passes a
 * CMVInfo object to its own per-type routine. None of the helpers keeps state of its own, and none
 * checks its pointers for null.
 */
using Zalledor.Data.DT.MultiValues.Declarations;
using NMV;
using std;
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// Returns true for any nonzero koniec, so a value of 1 or 5 gives true and only 0 gives false.
	/// The MarshalAs U1 attribute makes the result cross a native boundary as a single byte holding
	/// 1 or 0, instead of the default four-byte Win32 BOOL.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(pe* state)
	{
		// state is dereferenced without any check, so the caller must pass a valid pointer to a
		// live pe. A null or freed pointer fails at this read.
		return state->koniec != 0;
	}

	/// <summary>
	/// This is the same test as the pe overload. C# structs cannot share a base type, so each state
	/// struct needs its own overload, and the compiler picks one from the pointer's static type.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(pd* state)
	{
		return state->koniec != 0;
	}

	/// <summary>
	/// The overloads differ only in the pointed-to struct. Each struct must declare a field named
	/// koniec whose type can be compared with 0, or that overload would not compile.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(pc* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(pb* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(pa* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(oz* state)
	{
		return state->koniec != 0;
	}

	/// <summary>
	/// Reading koniec does not change it. Repeated calls on the same state therefore give the same
	/// answer until other code writes the field.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(oy* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(ox* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(ow* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(ov* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(ou* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(ot* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(os* state)
	{
		return state->koniec != 0;
	}

	/// <summary>
	/// HasEnded accepts only the pointer types declared in this file. Passing any other pointer
	/// type is a compile error, not a runtime fallback to some default answer.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(oq* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(op* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(oo* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(om* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(ol* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(ok* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(oj* state)
	{
		return state->koniec != 0;
	}

	/// <summary>
	/// No lock or memory barrier is used. If another thread writes koniec at the same moment, the
	/// result reflects whichever value this single read happens to observe.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(oi* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(oh* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(og* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(of* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(oe* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(od* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(oc* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(ob* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(oa* state)
	{
		return state->koniec != 0;
	}

	/// <summary>
	/// For a caller that polls until the state has ended, koniec readings of 0, 0 and then 3 give
	/// false, false and then true; the exact nonzero value is lost in the conversion.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(nz* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(ny* state)
	{
		return state->koniec != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasEnded(nx* state)
	{
		return state->koniec != 0;
	}

	/// <summary>
	/// Returns its argument as is. The pointed-to object is not copied, a null argument comes back
	/// as null, and whoever held the pointer before still holds it.
	/// </summary>
	internal static unsafe IMVValueDeclaration* Forward(IMVValueDeclaration* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// This is the same identity return for CMVInfoTextNazwyDodatkowe. Having one overload per type
	/// lets a typed pointer pass through without a cast and keep its static type.
	/// </summary>
	internal static unsafe CMVInfoTextNazwyDodatkowe* Forward(CMVInfoTextNazwyDodatkowe* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Fills the vm holder with two plain stores. Nothing is added to or taken from the count
	/// reached through _Rx, and whatever the holder held before is overwritten, not released. The
	/// caller must already own the reference that _Rx stands for and must make sure the old
	/// contents need no release.
	/// </summary>
	internal static unsafe void SetShared(vm* pointer, CMVInfoTextNazwyDodatkowe* _Px, _Ref_count_base* _Rx)
	{
		// Between this store and the next, the holder briefly pairs the new _Ptr with the old
		// _Rep. No other thread may read the holder while SetShared runs.
		pointer->_Ptr = _Px;
		// _Rx is stored exactly as given; a null _Rx is written as null without complaint.
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoText* Forward(CMVInfoText* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Each holder type is matched to one CMVInfo type, here vl with CMVInfoText. A pointer to any
	/// other object type is therefore rejected at compile time rather than stored in the wrong
	/// holder.
	/// </summary>
	internal static unsafe void SetShared(vl* pointer, CMVInfoText* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoNumeric* Forward(CMVInfoNumeric* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Both stores always happen. There is no early exit when _Px or _Rx is null, so a holder can
	/// end up with a null _Ptr beside a non-null _Rep, or the reverse.
	/// </summary>
	internal static unsafe void SetShared(vk* pointer, CMVInfoNumeric* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoSlownik* Forward(CMVInfoSlownik* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(vj* pointer, CMVInfoSlownik* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoDateTime* Forward(CMVInfoDateTime* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(vi* pointer, CMVInfoDateTime* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoDate* Forward(CMVInfoDate* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(vh* pointer, CMVInfoDate* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoBool* Forward(CMVInfoBool* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// This follows the same two-store pattern for CMVInfoBool and vg. The holder's previous _Ptr
	/// and _Rep values are not returned, so the caller cannot recover them after this call.
	/// </summary>
	internal static unsafe void SetShared(vg* pointer, CMVInfoBool* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoNSekcji* Forward(CMVInfoNSekcji* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(vf* pointer, CMVInfoNSekcji* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoPlik* Forward(CMVInfoPlik* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(ve* pointer, CMVInfoPlik* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoSkrotPlik* Forward(CMVInfoSkrotPlik* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(vd* pointer, CMVInfoSkrotPlik* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoSkrotKatalog* Forward(CMVInfoSkrotKatalog* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(vb* pointer, CMVInfoSkrotKatalog* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoHTML* Forward(CMVInfoHTML* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(va* pointer, CMVInfoHTML* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoCOLORREF* Forward(CMVInfoCOLORREF* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(uz* pointer, CMVInfoCOLORREF* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoElementRozmiarowki* Forward(CMVInfoElementRozmiarowki* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(uy* pointer, CMVInfoElementRozmiarowki* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoJSONDialog* Forward(CMVInfoJSONDialog* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(ux* pointer, CMVInfoJSONDialog* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoJSON* Forward(CMVInfoJSON* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(uw* pointer, CMVInfoJSON* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoKlient* Forward(CMVInfoKlient* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(uv* pointer, CMVInfoKlient* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoTowar* Forward(CMVInfoTowar* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// _Px and _Rx are stored independently of each other. Nothing checks that _Rx actually belongs
	/// to _Px, and a mismatched pair is accepted silently.
	/// </summary>
	internal static unsafe void SetShared(uu* pointer, CMVInfoTowar* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoTabelaKursow* Forward(CMVInfoTabelaKursow* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(ut* pointer, CMVInfoTabelaKursow* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoPanstwo* Forward(CMVInfoPanstwo* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(us* pointer, CMVInfoPanstwo* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoPracownik* Forward(CMVInfoPracownik* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(ur* pointer, CMVInfoPracownik* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoMagazyn* Forward(CMVInfoMagazyn* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(uq* pointer, CMVInfoMagazyn* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoDzial* Forward(CMVInfoDzial* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(up* pointer, CMVInfoDzial* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoZlecenie* Forward(CMVInfoZlecenie* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(uo* pointer, CMVInfoZlecenie* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoZdarzenie* Forward(CMVInfoZdarzenie* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(un* pointer, CMVInfoZdarzenie* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoObiekt* Forward(CMVInfoObiekt* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(um* pointer, CMVInfoObiekt* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoZasob* Forward(CMVInfoZasob* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(ul* pointer, CMVInfoZasob* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoDokument* Forward(CMVInfoDokument* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(uk* pointer, CMVInfoDokument* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoTechnologia* Forward(CMVInfoTechnologia* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(uj* pointer, CMVInfoTechnologia* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoKKW* Forward(CMVInfoKKW* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(ui* pointer, CMVInfoKKW* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoSpinaczOperacji* Forward(CMVInfoSpinaczOperacji* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(uh* pointer, CMVInfoSpinaczOperacji* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoOperacjaTechnologicznaMRP* Forward(CMVInfoOperacjaTechnologicznaMRP* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Calling this twice with the same arguments leaves the holder exactly as after one call,
	/// because only assignments take place and no count changes.
	/// </summary>
	internal static unsafe void SetShared(ug* pointer, CMVInfoOperacjaTechnologicznaMRP* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoPartiaPZ* Forward(CMVInfoPartiaPZ* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(uf* pointer, CMVInfoPartiaPZ* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoAbonament* Forward(CMVInfoAbonament* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(ue* pointer, CMVInfoAbonament* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoAbonamentElem* Forward(CMVInfoAbonamentElem* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(ud* pointer, CMVInfoAbonamentElem* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoWaluta* Forward(CMVInfoWaluta* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(uc* pointer, CMVInfoWaluta* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoTowarGrupaI* Forward(CMVInfoTowarGrupaI* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(ub* pointer, CMVInfoTowarGrupaI* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoTowarGrupaII* Forward(CMVInfoTowarGrupaII* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(ua* pointer, CMVInfoTowarGrupaII* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoTowarGrupaWWW* Forward(CMVInfoTowarGrupaWWW* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(tz* pointer, CMVInfoTowarGrupaWWW* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoLudzieKlienta* Forward(CMVInfoLudzieKlienta* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(ty* pointer, CMVInfoLudzieKlienta* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoPozycjaDokumentu* Forward(CMVInfoPozycjaDokumentu* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(tx* pointer, CMVInfoPozycjaDokumentu* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoPlanZlecenia* Forward(CMVInfoPlanZlecenia* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(tw* pointer, CMVInfoPlanZlecenia* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoJednostka* Forward(CMVInfoJednostka* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(tv* pointer, CMVInfoJednostka* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoOPK* Forward(CMVInfoOPK* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(tu* pointer, CMVInfoOPK* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoMiejsceMagazynowe* Forward(CMVInfoMiejsceMagazynowe* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(tt* pointer, CMVInfoMiejsceMagazynowe* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoKlientGrupaI* Forward(CMVInfoKlientGrupaI* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(ts* pointer, CMVInfoKlientGrupaI* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoSpedytor* Forward(CMVInfoSpedytor* _Val)
	{
		return _Val;
	}

	internal static unsafe void SetShared(tr* pointer, CMVInfoSpedytor* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	internal static unsafe CMVInfoPlugged* Forward(CMVInfoPlugged* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// This is the holder setter for CMVInfoPlugged, tq. It has the same two plain stores and the
	/// same caller-managed reference rules as every SetShared above.
	/// </summary>
	internal static unsafe void SetShared(tq* pointer, CMVInfoPlugged* _Px, _Ref_count_base* _Rx)
	{
		pointer->_Ptr = _Px;
		pointer->_Rep = _Rx;
	}

	/// <summary>
	/// Passes the object to knx and does nothing else. There is no null check and the caller's
	/// pointer is not cleared, so the caller decides whether _Obj may still be used afterwards.
	/// </summary>
	internal static unsafe void Destroy(CMVInfoPlugged* _Obj)
	{
		knx(_Obj);
	}

	/// <summary>
	/// The routine for each Destroy overload is fixed at compile time from the static pointer type.
	/// A pointer cast to a different CMVInfo type would be passed to that other type's routine.
	/// </summary>
	internal static unsafe void Destroy(CMVInfoSpedytor* _Obj)
	{
		knw(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoKlientGrupaI* _Obj)
	{
		knv(_Obj);
	}

	/// <summary>
	/// As with the other overloads, the only effect is the knu call. Nothing here touches any
	/// holder's _Ptr or _Rep, so a holder pointing at this object keeps pointing at it.
	/// </summary>
	internal static unsafe void Destroy(CMVInfoMiejsceMagazynowe* _Obj)
	{
		knu(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoOPK* _Obj)
	{
		knt(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoJednostka* _Obj)
	{
		kns(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoPlanZlecenia* _Obj)
	{
		knr(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoPozycjaDokumentu* _Obj)
	{
		knq(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoLudzieKlienta* _Obj)
	{
		knp(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoTowarGrupaWWW* _Obj)
	{
		kno(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoTowarGrupaII* _Obj)
	{
		knn(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoTowarGrupaI* _Obj)
	{
		knm(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoWaluta* _Obj)
	{
		knl(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoAbonamentElem* _Obj)
	{
		knk(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoAbonament* _Obj)
	{
		knj(_Obj);
	}

	/// <summary>
	/// This method keeps no record of objects already handled. Calling Destroy twice on the same
	/// CMVInfoPartiaPZ passes it to kni twice.
	/// </summary>
	internal static unsafe void Destroy(CMVInfoPartiaPZ* _Obj)
	{
		kni(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoOperacjaTechnologicznaMRP* _Obj)
	{
		knh(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoSpinaczOperacji* _Obj)
	{
		kng(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoKKW* _Obj)
	{
		knf(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoTechnologia* _Obj)
	{
		kne(_Obj);
	}

	/// <summary>
	/// Passes a CMVInfoDokument to knd with no pre-check. Any validation the object needs must
	/// happen before this call or inside knd.
	/// </summary>
	internal static unsafe void Destroy(CMVInfoDokument* _Obj)
	{
		knd(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoZasob* _Obj)
	{
		knc(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoObiekt* _Obj)
	{
		knb(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoZdarzenie* _Obj)
	{
		kna(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoZlecenie* _Obj)
	{
		kmz(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoDzial* _Obj)
	{
		kmy(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoMagazyn* _Obj)
	{
		kmx(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoPracownik* _Obj)
	{
		kmw(_Obj);
	}

	internal static unsafe void Destroy(CMVInfoPanstwo* _Obj)
	{
		kmv(_Obj);
	}

	/// <summary>
	/// Returns nothing and reports no outcome. Any exception raised inside kmu reaches the caller
	/// unchanged, because none is caught here.
	/// </summary>
	internal static unsafe void Destroy(CMVInfoTabelaKursow* _Obj)
	{
		kmu(_Obj);
	}
}
