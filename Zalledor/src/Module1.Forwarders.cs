/*
 * Provides native-callable helpers for four kinds of data: carrier capability queries, a raw array
 * of carrier pointers, a managed forwarder-scheme root held in a GCHandle, and version and license
 * lookups. The carrier capability queries never read their CSpedytorInfo pointer and return fixed
 * answers. The array helpers read a data pointer and a count straight from fixed offsets, and
 * serialize the 4-byte pointer slots through an MFC CArchive in size-capped blocks. Each version
 * query follows the pointer at offset 8, passes the field 4 bytes into it to dbz, and forwards one
 * call to the resulting IAllarenLicenseInfo. ForwarderSchemeRootInit must run on a root before
 * ForwarderSchemeRootAssign, because Assign rebuilds the handle from the word that Init stored.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// Answers false for every carrier without reading f. The U1 attribute returns the bool to
	/// native callers as a single byte, and each bool-returning method in this file carries the
	/// same attribute.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SpedytorSupportsLabels(CSpedytorInfo* f)
	{
		return false;
	}

	/// <summary>
	/// Returns a limit of zero packages whatever carrier is passed in.
	/// </summary>
	internal static unsafe int SpedytorGetMaxPackageCount(CSpedytorInfo* f)
	{
		return 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SpedytorSupportsTracking(CSpedytorInfo* f)
	{
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SpedytorSupportsCancel(CSpedytorInfo* f)
	{
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SpedytorSupportsPickupOrder(CSpedytorInfo* f)
	{
		return false;
	}

	/// <summary>
	/// Returns the raw value -1 cast to eEDIExportType for every carrier, and the return-export
	/// query below returns the same value. Callers comparing the result against other enum values
	/// must allow for -1.
	/// </summary>
	internal static unsafe eEDIExportType SpedytorGetExportType(CSpedytorInfo* f)
	{
		return (eEDIExportType)(-1);
	}

	internal static unsafe eEDIExportType SpedytorGetReturnExportType(CSpedytorInfo* f)
	{
		return (eEDIExportType)(-1);
	}

	/// <summary>
	/// The only capability query here that answers true unconditionally; the other fixed queries
	/// answer false or zero.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SpedytorIsEnabled(CSpedytorInfo* f)
	{
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SpedytorRequiresCashOnDelivery(CSpedytorInfo* f)
	{
		return false;
	}

	/// <summary>
	/// Accepts package types 1, 2 and 4; any other value, for example 3, falls out of the switch
	/// and yields false. typ is dereferenced, so it must point at a valid value, while f is never
	/// read.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SpedytorSupportsPackageType(CSpedytorInfo* f, ePaczkaPrzewozowaTyp* typ)
	{
		switch ((int)(*typ))
		{
			case 1:
			case 2:
			case 4:
				return true;
		}
		return false;
	}

	/// <summary>
	/// The default 2 is one of the values accepted by SpedytorSupportsPackageType, so this default
	/// always passes that check.
	/// </summary>
	internal static unsafe ePaczkaPrzewozowaTyp SpedytorGetDefaultPackageType(CSpedytorInfo* f)
	{
		return (ePaczkaPrzewozowaTyp)2;
	}

	/// <summary>
	/// Rejects every property group without dereferencing grupaWlasciwosci.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SpedytorSupportsPropertyGroup(CSpedytorInfo* f, ePaczkaPrzewozowaGrupaWlasciwosci* grupaWlasciwosci)
	{
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SpedytorRequiresDimensions(CSpedytorInfo* f)
	{
		return false;
	}

	/// <summary>
	/// Rebuilds a GCHandle from the first 32-bit word of f, which ForwarderSchemeRootInit must
	/// already have filled, and retargets that handle to t. The handle value in f stays the same,
	/// and f is returned so calls can be chained.
	/// </summary>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe gd* ForwarderSchemeRootAssign(gd* f, Zalledor.Data.DT.Helpers.Logistic.IForwarderScheme t)
	{
		IntPtr handlePtr = new IntPtr(*(int*)(f));
		GCHandle handle = (GCHandle)handlePtr;
		handle.Target = (System.Object)t;
		return f;
	}

	/// <summary>
	/// Allocates a GCHandle with no target and writes its value, narrowed to 32 bits, into the
	/// first word of f. Until ForwarderSchemeRootAssign sets a target, the handle refers to
	/// nothing.
	/// </summary>
	[System.Security.SecuritySafeCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe gd* ForwarderSchemeRootInit(gd* f)
	{
		IntPtr handlePtr = (IntPtr)(GCHandle.Alloc(null));
		*(int*)(f) = (int)handlePtr;
		return f;
	}

	/// <summary>
	/// The element count lives at byte offset 8 of the array structure, and the data pointer lives
	/// at offset 4.
	/// </summary>
	internal static unsafe int SpedytorArrayGetSize(aah* f)
	{
		return *(int*)((int)f + 8);
	}

	/// <summary>
	/// Returns the address of slot nIndex, not its contents. Slots are 4 bytes wide, so index 2
	/// yields the data pointer plus 8. An index equal to the count is rejected along with negative
	/// ones. The null return is reached only if AfxThrowInvalidArgException comes back.
	/// </summary>
	internal static unsafe CSpedytorInfo** SpedytorArrayElementAt(aah* f, int nIndex)
	{
		if ((nIndex >= 0) && (nIndex < *(int*)((int)f + 8)))
		{
			return ((((CSpedytorInfo**)((*(int*)((int)f + 4)) + (nIndex * 4)))));
		}
		AfxThrowInvalidArgException();
		return ((CSpedytorInfo**)(0));
	}

	/// <summary>
	/// When bit 1 of the archive word at offset 24 is clear, the current count goes out through
	/// dfh. When the bit is set, a count obtained from dfg is handed to cwa with -1. Either way,
	/// the slots are then processed.
	/// </summary>
	internal static unsafe void SpedytorArraySerialize(aah* f, CArchive* A_0)
	{
		if ((*(int*)((int)A_0 + 24) & 1) == 0)
		{
			dfh(A_0, (uint)(*(int*)((int)f + 8)));
		}
		else
		{
			uint nNewCount = dfg(A_0);
			cwa(f, (int)nNewCount, -1);
		}
		// The data pointer and count are reread here rather than cached earlier, because in the
		// set-bit path cwa has just run on the array.
		SerializeSpedytorElements(A_0, (CSpedytorInfo**)(*(int*)((int)f + 4)), *(int*)((int)f + 8));
	}

	/// <summary>
	/// Performs the same bounds check and slot-address arithmetic as SpedytorArrayElementAt.
	/// </summary>
	internal static unsafe CSpedytorInfo** SpedytorArrayGetAt(aah* f, int nIndex)
	{
		if ((nIndex >= 0) && (nIndex < *(int*)((int)f + 8)))
		{
			return ((((CSpedytorInfo**)((*(int*)((int)f + 4)) + (nIndex * 4)))));
		}
		AfxThrowInvalidArgException();
		return ((CSpedytorInfo**)(0));
	}

	/// <summary>
	/// A null element pointer is rejected only when nCount is nonzero, so an empty array with no
	/// storage passes. Bit 1 of the archive word at offset 24 selects the dfd branch when clear and
	/// the dfc branch when set.
	/// </summary>
	internal static unsafe void SerializeSpedytorElements(CArchive* ar, CSpedytorInfo** pElements, int nCount)
	{
		if ((nCount != 0) && (pElements == null))
		{
			AfxThrowInvalidArgException();
		}
		if ((*(int*)((int)ar + 24) & 1) == 0)
		{
			uint i = (uint)(nCount);
			CSpedytorInfo** pData = pElements;
			if ((((uint)(nCount))) > 0)
			{
				do
				{
					// Caps each block at 536870911 slots, which is 2147483644 bytes and stays
					// below the largest int, so the byte count and the pointer step cannot
					// overflow. For example, 600000000 slots go out as 536870911 and then
					// 63129089.
					uint nBigBlock = ((i >= 536870911) ? 536870911 : ((((uint)(i)))));
					dfd(ar, (void*)(pData), nBigBlock * 4);
					i -= nBigBlock;
					// Moves the cursor past the bytes just handled, so the next block starts where
					// this one ended.
					pData = (CSpedytorInfo**)((int)(nBigBlock * 4) + (int)pData);
				}
				while (i > 0);
			}
		}
		else
		{
			uint i = (uint)(nCount);
			CSpedytorInfo** pData = pElements;
			if ((((uint)(nCount))) > 0)
			{
				do
				{
					uint nBigBlock = ((i >= 536870911) ? 536870911 : ((((uint)(i)))));
					uint nBytes = nBigBlock * 4;
					// A short transfer from dfc raises an archive exception with code 3. The break
					// stops the loop if that call ever returns, so the remaining slots are left
					// untouched.
					if (dfc(ar, (void*)(pData), nBytes) != nBytes)
					{
						AfxThrowArchiveException(3, 0);
						break;
					}
					i -= nBigBlock;
					pData = (CSpedytorInfo**)((int)(nBigBlock * 4) + (int)pData);
				}
				while (i > 0);
			}
		}
	}

	internal static unsafe void delete(void* A_0, void* A_1, j.__clr_placement_new_t A_2)
	{
	}

	/// <summary>
	/// Ignores the size and returns _Where unchanged, so construction happens in storage the caller
	/// already owns.
	/// </summary>
	internal static unsafe void* @new(uint __unnamed000, void* _Where, j.__clr_placement_new_t __unnamed002)
	{
		return (_Where);
	}

	/// <summary>
	/// Copies only the words at offsets 4 and 8; offset 0 of f is left as it was. Afterwards both
	/// objects hold the same pointer at offset 8, so their version queries read the same license
	/// data. Returns f to allow chaining.
	/// </summary>
	internal static unsafe CVersjeInfo* VersjeInfoAssign(CVersjeInfo* f, CVersjeInfo* A_0)
	{
		*(int*)((int)f + 4) = *(int*)((int)A_0 + 4);
		*(int*)((int)f + 8) = *(int*)((int)A_0 + 8);
		return (f);
	}

	/// <summary>
	/// Stores the hash through the static pointer buu without any range check; any int is accepted.
	/// </summary>
	internal static unsafe void DTTTypeID_setKDBHash(int KDBHash)
	{
		*buu = KDBHash;
	}

	/// <summary>
	/// Passes the address of the field at offset 4 of the data block to dbz and returns whatever
	/// dbz produces.
	/// </summary>
	internal static unsafe Zalledor.Internal.IAllarenLicenseInfo VersjeDataGetLicenseInfo(CVersjeInfo.CData* f)
	{
		return (dbz(((aaj*)((int)f + 4))));
	}

	/// <summary>
	/// Reinterprets the raw word at offset 4 as eVersionType without checking whether it is in
	/// range.
	/// </summary>
	internal static unsafe eVersionType VersjeGetVersionType(CVersjeInfo* f)
	{
		return (eVersionType)(*(int*)((int)f + 4));
	}

	/// <summary>
	/// Treats the word at offset 8 as a pointer and passes the address 4 bytes into it to dbz, the
	/// same step VersjeDataGetLicenseInfo takes on a CData pointer. dbz runs again on every query;
	/// nothing is cached.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasElement(CVersjeInfo* f, eAllarenLicenseElement element)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasElement((int)element);
	}

	/// <summary>
	/// Module 8 is answered false, and modules 11, 14, 15, 22 and 25 are answered true without
	/// consulting the license. The rest map to element numbers, and some share one: 2 and 4 both
	/// map to 3, 6 and 20 to 7, 9 and 18 to 16, and 23 and 27 to 19.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasModule(CVersjeInfo* f, eUPRMODULBitMask modul)
	{
		// Module 3, and any value outside 1 to 29, leaves this at its default of 0, so those
		// modules end up asking HasElement(0).
		eAllarenLicenseElement element = default(eAllarenLicenseElement);
		switch ((int)modul)
		{
			case 1:
				element = (eAllarenLicenseElement)21;
				break;
			case 2:
				element = (eAllarenLicenseElement)3;
				break;
			case 3:
				break;
			case 4:
				element = (eAllarenLicenseElement)3;
				break;
			case 5:
				element = (eAllarenLicenseElement)24;
				break;
			case 6:
				element = (eAllarenLicenseElement)7;
				break;
			case 7:
				element = (eAllarenLicenseElement)10;
				break;
			case 8:
				return false;
			case 9:
				element = (eAllarenLicenseElement)16;
				break;
			case 10:
				element = (eAllarenLicenseElement)22;
				break;
			case 11:
				return true;
			case 12:
				element = (eAllarenLicenseElement)25;
				break;
			case 13:
				element = (eAllarenLicenseElement)20;
				break;
			case 14:
				return true;
			case 15:
				return true;
			case 16:
				element = (eAllarenLicenseElement)18;
				break;
			case 17:
				element = (eAllarenLicenseElement)13;
				break;
			case 18:
				element = (eAllarenLicenseElement)16;
				break;
			case 19:
				element = (eAllarenLicenseElement)17;
				break;
			case 20:
				element = (eAllarenLicenseElement)7;
				break;
			case 21:
				element = (eAllarenLicenseElement)26;
				break;
			case 22:
				return true;
			case 23:
				element = (eAllarenLicenseElement)19;
				break;
			case 24:
				element = (eAllarenLicenseElement)29;
				break;
			case 25:
				return true;
			case 26:
				element = (eAllarenLicenseElement)11;
				break;
			case 27:
				element = (eAllarenLicenseElement)19;
				break;
			case 28:
				element = (eAllarenLicenseElement)8;
				break;
			case 29:
				element = (eAllarenLicenseElement)5;
				break;
		}
		// The mapped element goes through the same lookup that VersjeHasElement uses.
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasElement((int)element);
	}

	/// <summary>
	/// Each count is read fresh from the license object on every call, using the same pointer path
	/// as the element queries.
	/// </summary>
	internal static unsafe int VersjeGetAppLicencesCount(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).AppLicencesCount;
	}

	internal static unsafe int VersjeGetAppReaderLicencesCount(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).AppReaderLicencesCount;
	}

	/// <summary>
	/// Takes the same element number as VersjeHasElement; the next method returns the used quantity
	/// for that element, and no difference between the two is computed here.
	/// </summary>
	internal static unsafe int VersjeGetElementQuantity(CVersjeInfo* f, eAllarenLicenseElement element)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).ElementQuantity((int)element);
	}

	internal static unsafe int VersjeGetElementQuantityUsed(CVersjeInfo* f, eAllarenLicenseElement element)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).ElementQuantityUsed((int)element);
	}

	/// <summary>
	/// From here on, each module query forwards to the parameterless method on the license object
	/// whose name matches its own suffix, and returns that result unchanged.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasZlecenia(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasZlecenia();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasAbonamenty(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasAbonamenty();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasDokumenty(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasDokumenty();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasMagazyn(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasMagazyn();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasPlatnosci(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasPlatnosci();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasProdukcjaMRP(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasProdukcjaMRP();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasLogistyka(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasLogistyka();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasProdukcjaWithMES(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasProdukcjaWithMES();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasProductionPlannerAI(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasProductionPlannerAI();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasProdukcja(CVersjeInfo* f)
	{
		// The general production check is a separate call from the MRP and MES variants above.
		// Nothing here combines them, so one being true does not make another true.
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasProdukcja();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasBadania(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasBadania();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasSerwis(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasSerwis();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasWynajem(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasWynajem();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasTurystyka(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasTurystyka();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasSerwisMRP(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasSerwisMRP();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasKasaOperatora(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasKasaOperatora();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasNierozliczoneZaliczki(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasNierozliczoneZaliczki();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasKlienci(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasKlienci();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasPracownicy(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasPracownicy();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasKalkulacje(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasKalkulacje();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasAnalizy(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasAnalizy();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasPrintEtykietyTowarow(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasPrintEtykietyTowarow();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasControlling(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasControlling();
	}

	/// <summary>
	/// The KH, NWKH and PredekretacjaKH queries each ask the license separately; none of them
	/// implies another in this code.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasKH(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasKH();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasNWKH(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasNWKH();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasPredekretacjaKH(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasPredekretacjaKH();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasRejestrVat(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasRejestrVat();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasSrodkiTrwale(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasSrodkiTrwale();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasDokumentyNalZob(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasDokumentyNalZob();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasKPiR(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasKPiR();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasCRM(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasCRM();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasSystemBiletowy(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasSystemBiletowy();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasZleceniaTransportowe(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasZleceniaTransportowe();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasSwiadectwa(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasSwiadectwa();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasDelegacje(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasDelegacje();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasChat(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasChat();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasRozdzieleniePZodFZ(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasRozdzieleniePZodFZ();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasStatystykaTow(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasStatystykaTow();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasRabatyKwotowe(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasRabatyKwotowe();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasProcedury(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasProcedury();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasPorownanieDokZlec(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasPorownanieDokZlec();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasAnalizyProdukcji(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasAnalizyProdukcji();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasReceptury(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasReceptury();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasProdukcjaPrace(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasProdukcjaPrace();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasCzynnosc(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasCzynnosc();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasRozliczenieBudzetu(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasRozliczenieBudzetu();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasKontrolaJakosci(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasKontrolaJakosci();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasObiekty(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasObiekty();
	}

	/// <summary>
	/// Calls dgr on rodzaj and then answers true whatever dgr produced. f is not read, so the
	/// license is never consulted for this query.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasRodzaj(CVersjeInfo* f, CMyString* rodzaj)
	{
		dgr(rodzaj);
		return true;
	}

	/// <summary>
	/// Returns to the usual pattern of one forwarded call per module.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasWyszukiwarka(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasWyszukiwarka();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasDokumentyRolnik(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasDokumentyRolnik();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasGantt(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasGantt();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasNaleznosciZobowiazania(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasNaleznosciZobowiazania();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasEdycjaKartotekMagazynowych(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasEdycjaKartotekMagazynowych();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasRezerwacje(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasRezerwacje();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasCenyIndywidualne(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasCenyIndywidualne();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasGenZamowien(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasGenZamowien();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasInwentaryzacja(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasInwentaryzacja();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasBilansTK(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasBilansTK();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasRapMagazynowePodst(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasRapMagazynowePodst();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasRapMagazynoweSzczegolowe(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasRapMagazynoweSzczegolowe();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasRaportyKTowarow(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasRaportyKTowarow();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasRozliczenieWgKontrahenta(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasRozliczenieWgKontrahenta();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasBilanseDnia(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasBilanseDnia();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasSaldaRozrachunkow(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasSaldaRozrachunkow();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasOdsetki(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasOdsetki();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasLudzieKlienta(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasLudzieKlienta();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasRaportyKlientow(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasRaportyKlientow();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasAnalizaSprzedazy(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasAnalizaSprzedazy();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasAnalizaKosztow(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasAnalizaKosztow();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasAnalizaZakupow(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasAnalizaZakupow();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasRaportyPracownikow(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasRaportyPracownikow();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasStatusy(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasStatusy();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasWartosciDowolne(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasWartosciDowolne();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasZamienniki(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasZamienniki();
	}

	/// <summary>
	/// EDI availability comes only from the license object here; the carrier export-type getters
	/// above do not consult it.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasEDI(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasEDI();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasWielowalutowosc(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasWielowalutowosc();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasWieloscSerii(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasWieloscSerii();
	}

	/// <summary>
	/// The last module query follows the same pointer path as the others, so a CVersjeInfo whose
	/// offset-8 pointer is not valid fails here just as in every other Versje query.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VersjeHasWieloscMagazynow(CVersjeInfo* f)
	{
		return dbz((aaj*)(*(int*)((int)f + 8) + 4)).HasWieloscMagazynow();
	}
}
