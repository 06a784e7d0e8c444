/*
 * Provides low-level helpers behind exchange-scheme and forwarder objects. These include
 * raw-offset accessors for a scheme-info record and its array of pointers, array serialization
 * that picks its branch from bit 0 of the archive word at offset 24, and mapping of CRT result
 * codes to exceptions. It also keeps GCHandle bookkeeping for control creation info and answers
 * capability queries for a forwarder. Most capability queries read the integer at offset 12 of a
 * CSpedytorCustom, pass it to cak to get an IForwarderScheme, and answer from its Characteristic,
 * Packages, Prints, or the extended scheme interfaces it implements. SchemeArraySerialize handles
 * the element count first and then hands the element block to SerializeSchemeElements.
 */
using ATL;
using std;
using Microsoft.VisualC;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Zalledor.Data.DT.Helpers.Logistic;

internal partial class Module1
{
	/// <summary>
	/// Copies a scheme-info record field by field: the part at offset 4 and the string at offset 8
	/// go through helper calls, then the bool at offset 20 is copied directly. Returning self
	/// allows chained assignment.
	/// </summary>
	internal static unsafe CSchematWymianyInfo* SchemeInfoAssign(CSchematWymianyInfo* self, CSchematWymianyInfo* source)
	{
		dfq((ATL.bu*)(4 + (nint)self), (ATL.bu*)(4 + (nint)source));
		dfm((CNString*)(8 + (nint)self), (CNString*)(8 + (nint)source));
		*(bool*)((nint)self + 20) = *(bool*)(20 + (nint)source);
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SchemeInfoFlag(CSchematWymianyInfo* self)
	{
		bvi(self);
		// The flag is the byte at offset 20, the same one SchemeInfoAssign copies; bvi is called
		// on the record before it is read.
		return *(bool*)((nint)self + 20) != false;
	}

	internal static unsafe int SchemeArrayGetSize(cw* self)
	{
		// The element count lives at offset 8 and the element buffer pointer at offset 4; the
		// accessors and serializers below rely on this layout.
		return *(int*)((nint)self + 8);
	}

	internal static unsafe CSchematWymianyInfo** SchemeArrayElementAt(cw* self, int nIndex)
	{
		// Valid indexes run from 0 to count minus 1, so a negative index or one equal to the count
		// is rejected.
		if (nIndex >= 0 && nIndex < *(int*)((nint)self + 8))
		{
			// Elements are 4-byte pointer slots, so index 3 addresses the buffer address plus 12.
			// The result is the address of the slot, not the element it points to.
			return (CSchematWymianyInfo**)(nIndex * 4 + *(int*)((nint)self + 4));
		}
		// An out-of-range index throws an invalid-argument exception; the null return comes after
		// the throwing call.
		AfxThrowInvalidArgException();
		return null;
	}

	internal static unsafe void SchemeArraySerialize(cw* self, CArchive* ar)
	{
		// Bit 0 of the archive word at offset 24 picks the branch, and ArchiveIsStoring returns 1
		// exactly when that bit is clear. When it is clear, the current count is passed to dfh.
		if ((*(int*)(24 + (nint)ar) & 1) == 0)
		{
			dfh(ar, (uint)(*(int*)((nint)self + 8)));
		}
		else
		{
			// When the bit is set, a count is obtained from dfg and passed to bvv with -1 before
			// the elements are handled.
			uint num = dfg(ar);
			bvv(self, (int)num, -1);
		}
		// The buffer pointer and count are read again after the count step, so any change bvv made
		// to offsets 4 and 8 is seen by the element transfer.
		SerializeSchemeElements(ar, (CSchematWymianyInfo**)(*(int*)((nint)self + 4)), *(int*)((nint)self + 8));
	}

	internal static unsafe CSchematWymianyInfo** SchemeArrayGetAt(cw* self, int nIndex)
	{
		if (nIndex >= 0 && nIndex < *(int*)((nint)self + 8))
		{
			return (CSchematWymianyInfo**)(nIndex * 4 + *(int*)((nint)self + 4));
		}
		AfxThrowInvalidArgException();
		return null;
	}

	internal static unsafe void SerializeSchemeElements(CArchive* ar, CSchematWymianyInfo** pElements, int nCount)
	{
		// A null buffer is accepted only with a zero count; in that case both loops below skip at
		// once.
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		uint remaining = (uint)nCount;
		CSchematWymianyInfo** current = pElements;
		if ((*(int*)(24 + (nint)ar) & 1) == 0)
		{
			while (remaining > 0)
			{
				// Chunks are capped at 536870911 elements, so chunk*4 is at most 2147483644 and
				// still fits the int cast that advances the pointer. For example, 600000000
				// elements go as 536870911 and then 63129089.
				uint chunk = remaining >= 536870911u ? 536870911u : remaining;
				dfd(ar, current, chunk * 4);
				remaining -= chunk;
				current = (CSchematWymianyInfo**)((int)(chunk * 4) + (nint)current);
			}
			return;
		}
		while (remaining > 0)
		{
			uint chunk = remaining >= 536870911u ? 536870911u : remaining;
			uint bytes = chunk * 4;
			// A short transfer throws an archive exception with cause 3, so a partial element
			// block is never accepted silently.
			if (dfc(ar, (void*)current, bytes) != bytes)
			{
				AfxThrowArchiveException(3, null);
				return;
			}
			remaining -= chunk;
			current = (CSchematWymianyInfo**)((int)(chunk * 4) + (nint)current);
		}
	}

	internal static unsafe void ObjectDump(CObject* self, CDumpContext* dc)
	{
	}

	internal static unsafe void ObjectAssertValid(CObject* self)
	{
	}

	internal static unsafe void ArchiveEnsureRead(CArchive* self, void* lpBuf, uint nCount)
	{
		// Follows the same short-transfer rule as the element reader: any returned count other
		// than nCount throws.
		if (dfc(self, lpBuf, nCount) != nCount)
		{
			AfxThrowArchiveException(3, null);
		}
	}

	internal static int AfxCrtErrorCheck(int error)
	{
		// Codes 0 and 80 count as success and are returned unchanged. Code 12 raises a memory
		// exception, and every other code raises an invalid-argument exception.
		switch (error)
		{
		case 0:
		case 80:
			break;
		case 12:
			AfxThrowMemoryException();
			AfxThrowInvalidArgException();
			break;
		case 22:
		case 34:
			AfxThrowInvalidArgException();
			break;
		default:
			AfxThrowInvalidArgException();
			return 0;
		}
		return error;
	}

	internal static unsafe void CheckedMemoryCopy(void* _S1, uint _S1max, void* _S2, uint _N)
	{
		// Applies the same result mapping as AfxCrtErrorCheck to bxk's return value, but returns
		// nothing.
		switch (bxk(_S1, _S1max, _S2, _N))
		{
		case 0:
		case 80:
			break;
		case 12:
			AfxThrowMemoryException();
			AfxThrowInvalidArgException();
			break;
		default:
			AfxThrowInvalidArgException();
			break;
		}
	}

	/// <summary>
	/// This placement form allocates nothing and returns the given address, so construction happens
	/// in storage the caller owns.
	/// </summary>
	internal static unsafe void* @new(uint _Size, void* _Where)
	{
		return _Where;
	}

	internal static unsafe int ArchiveIsStoring(CArchive* self)
	{
		// Inverts bit 0 of the word at offset 24, giving 1 when the bit is clear and 0 when it is
		// set; no other bit affects the result.
		return ~*(int*)(24 + (nint)self) & 1;
	}

	internal static unsafe void ObjectSerialize(CObject* self, CArchive* ar)
	{
	}

	internal static unsafe void ObjectDestroy(CObject* self)
	{
	}

	internal static unsafe CObject* ObjectConstruct(CObject* self)
	{
		return self;
	}

	internal static unsafe void FreeMemory(void* p)
	{
		delete(p);
	}

	internal static unsafe void* AllocateMemory(uint nSize)
	{
		return @new(nSize);
	}

	/// <summary>
	/// Zeroes the int at offset 4 and reports success unconditionally.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ResetLockState(ct* self)
	{
		*(int*)((nint)self + 4) = 0;
		return true;
	}

	internal static unsafe void SpinlockUnlock(THREADS.spinlock* self)
	{
		// Stores false into the lock word with release ordering, so writes made while the lock was
		// held become visible to the next thread that acquires it.
		dfk((cv*)self, false, memory_order.memory_order_release);
	}

	internal static void CheckLoadOrder(memory_order _Order)
	{
	}

	internal static unsafe sbyte AtomicLoadByte(bool* _Source)
	{
		return (sbyte)(*(byte*)_Source);
	}

	internal static unsafe sbyte* AtomicStorage(fs* _Source)
	{
		return (sbyte*)_Source;
	}

	internal static unsafe sbyte* AtomicStorageConst(fs* _Source)
	{
		return (sbyte*)_Source;
	}

	internal static void CheckStoreOrder(memory_order _Order)
	{
		switch (_Order)
		{
		case memory_order.memory_order_relaxed:
		case memory_order.memory_order_consume:
		case memory_order.memory_order_acquire:
		case memory_order.memory_order_release:
		case memory_order.memory_order_acq_rel:
		case memory_order.memory_order_seq_cst:
			break;
		}
	}

	/// <summary>
	/// Pairs with the placement new below and releases nothing, because the storage belongs to the
	/// caller.
	/// </summary>
	internal unsafe static void delete(void* pointer, void* place, c.__clr_placement_new_t placement)
	{
	}

	internal unsafe static void* @new(uint _Size, void* _Where, c.__clr_placement_new_t placement)
	{
		return _Where;
	}

	internal static unsafe string CSTOSS(ATL.bu* s)
	{
		return new string(dfu((ATL.fu*)s));
	}

	internal static unsafe IAtlStringMgr* GetStringManager()
	{
		return AfxGetStringManager();
	}

	internal static unsafe int* BufferData(fr* self)
	{
		// A nonzero pointer at offset 8 is returned as the data location. Zero falls back to the
		// inline storage starting at offset 4.
		uint num = (uint)(*(int*)((nint)self + 8));
		if (num != 0)
		{
			return (int*)num;
		}
		return (int*)((nint)self + 4);
	}

	internal static unsafe void BufferDestroy(fr* self)
	{
		bxc(self);
	}

	/// <summary>
	/// bxc always runs first, and bit 0 of flags decides whether the 16-byte block is also freed.
	/// The pointer is returned in both cases.
	/// </summary>
	internal static unsafe void* BufferDeletingDestructor(fr* self, uint flags)
	{
		bxc(self);
		if ((flags & 1) != 0)
		{
			delete(self, 16u);
		}
		return self;
	}

	internal static unsafe void ReleaseBuffer(ct* self)
	{
		// Passes the address of the field at offset 4, together with self, to bxd.
		bxd((fr**)((nint)self + 4), self);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool StringEquals(ATL.bu* str1, ATL.bu* str2)
	{
		// Treats the strings as equal when dfs returns 0 for str1 against str2's character data.
		return dfs(str1, dfu((ATL.fu*)str2)) == 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool StringEqualsCase(ATL.bu* x, ATL.bu* y, [MarshalAs(UnmanagedType.U1)] bool caseSensitive)
	{
		// A true flag compares with dfs and a false flag with dft; both use y's character data and
		// treat 0 as equal.
		if (caseSensitive)
		{
			return dfs(x, dfu((ATL.fu*)y)) == 0;
		}
		return dft(x, dfu((ATL.fu*)y)) == 0;
	}

	internal static unsafe void SingleLockDestroy(CSingleLock* self)
	{
		dfv(self);
	}

	[SpecialName]
	internal static unsafe CMyString* MyStringAssign(CMyString* self, CMyString* source)
	{
		dgc((ATL.bu*)self, (ATL.bu*)source);
		return self;
	}

	internal static unsafe CSpedytorInfo* SpedytorInfoAssign(CSpedytorInfo* self, CSpedytorInfo* source)
	{
		*(int*)((nint)self + 4) = *(int*)(4 + (nint)source);
		dfq((ATL.bu*)(8 + (nint)self), (ATL.bu*)(8 + (nint)source));
		return self;
	}

	internal unsafe static void HandleControlSiteEvent(Microsoft.VisualC.MFC.CWinFormsControlSite* self, object sender, EventArgs e)
	{
		// The control-site pointer is moved back 240 bytes to reach the enclosing object before
		// the call; the OLE handler below uses the same offset.
		dgp((Microsoft.VisualC.MFC.CWinFormsControlSite*)((ulong)((long)self - 240L)));
	}

	internal unsafe static void HandleOleControlSiteEvent(Microsoft.VisualC.MFC.CWinFormsControlSite* self, object sender, EventArgs e)
	{
		dgo((COleControlSite*)((ulong)((nint)self - 240)));
	}

	internal unsafe static void CreationInfoSetHandle(Microsoft.VisualC.MFC.CControlCreationInfoEx* self, object p, CControlCreationInfo.HandleKind hk)
	{
		// The handle at offset 4 must come from CreationInfoConstruct. Its target is replaced in
		// place, and the handle kind is stored at offset 0.
		GCHandle gCHandle = (GCHandle)(IntPtr)(*(int*)((nint)self + 4));
		gCHandle.Target = p;
		*(int*)((nint)self) = (int)hk;
	}

	internal static unsafe void WndDestroy(Microsoft.VisualC.MFC.ga* self)
	{
		dgn((CWnd*)self);
	}

	internal unsafe static Microsoft.VisualC.MFC.CControlCreationInfoEx* CreationInfoConstruct(Microsoft.VisualC.MFC.CControlCreationInfoEx* self)
	{
		dgm((CControlCreationInfo*)self);
		// A handle to null is allocated here so that CreationInfoSetHandle can retarget it later
		// without allocating. The handle is kept as a 32-bit int at offset 4.
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(int*)((nint)self + 4) = (int)(value);
		return self;
	}

	internal unsafe static void CreationInfoDestroy(Microsoft.VisualC.MFC.CControlCreationInfoEx* self)
	{
		// Frees the handle created in CreationInfoConstruct and zeroes its slot, so each
		// constructed object is destroyed once, after any SetHandle calls.
		GCHandle gCHandle = (GCHandle)(IntPtr)(*(int*)((nint)self + 4));
		gCHandle.Free();
		*(int*)((nint)self + 4) = 0;
	}

	internal static unsafe void* DeletingDestructor(gd* self, uint flags)
	{
		// Follows the same pattern as BufferDeletingDestructor: cal always runs, and bit 0 of
		// flags decides whether the 4-byte block is freed.
		cal(self);
		if ((flags & 1) != 0)
		{
			delete(self, 4u);
		}
		return self;
	}

	internal static unsafe eEDIExportType GetExportType(CSpedytorCustom* self)
	{
		return eEDIExportType.eexCustom;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SupportsPayer(CSpedytorCustom* self, eListKtoPlaci lkp)
	{
		// Only the three payer values map to Characteristic flags; any other value returns false.
		switch (lkp)
		{
		case eListKtoPlaci.listPlaciNadawca:
			return cak(*(int*)((nint)self + 12)).Characteristic.SupportPaymentBySender;
		case eListKtoPlaci.listPlaciOdbiorca:
			return cak(*(int*)((nint)self + 12)).Characteristic.SupportPaymentByReceiver;
		case eListKtoPlaci.listPlaciTrzecia:
			return cak(*(int*)((nint)self + 12)).Characteristic.SupportPaymentByThirdPart;
		}
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SupportsTracking(CSpedytorCustom* self)
	{
		return cak(*(int*)((nint)self + 12)).Characteristic.SupportTrackingByWWW;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SupportsExtraOption(CSpedytorCustom* self)
	{
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SupportsPrintFormat(CSpedytorCustom* self, eLPPrintFormat* printFormat, eListPrintPurpose* purpose)
	{
		// Purpose 0 needs only a non-empty print list, and purpose 1 needs at least one print with
		// SupportReader. Any other purpose, or an empty list, returns false.
		IList<ForwarderPrint> prints = cak(*(int*)((nint)self + 12)).Prints;
		if (prints.Count > 0 && *(int*)purpose == 0)
		{
			return true;
		}
		if (prints.Count > 0 && *(int*)purpose == 1)
		{
			// The finally block disposes the enumerator both on the early return and when the list
			// runs out.
			IEnumerator<ForwarderPrint> enumerator = ((IEnumerable<ForwarderPrint>)prints).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					if (enumerator.Current.SupportReader)
					{
						return true;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
		}
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SupportsServicePoints(CSpedytorCustom* self)
	{
		return cak(*(int*)((nint)self + 12)) as IForwarderSchemeWithServicePoints != null;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SupportsNonDefaultSender(CSpedytorCustom* self)
	{
		return cak(*(int*)((nint)self + 12)).Characteristic.SupportNotDefaultSender;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SupportsCancellation(CSpedytorCustom* self)
	{
		return cak(*(int*)((nint)self + 12)) as IForwarderSchemeWithCancellation != null;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool CanCancel(CSpedytorCustom* self)
	{
		return SupportsCancellation(self);
	}

	internal static unsafe eEDIExportType GetEffectiveExportType(CSpedytorCustom* self)
	{
		// Schemes that implement cancellation report eexCustomRoll; all others defer to cva on the
		// same object viewed as CSpedytorInfo.
		return SupportsCancellation(self) ? eEDIExportType.eexCustomRoll : cva((CSpedytorInfo*)self);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SupportsWaybillCollection(CSpedytorCustom* self)
	{
		return cak(*(int*)((nint)self + 12)) as IForwarderSchemeWithWaybillCollection != null;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SupportsCollectivePrintFormat(CSpedytorCustom* self, eZbiorLPPrintFormat* printFormat)
	{
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SupportsMultiFunctions(CSpedytorCustom* self)
	{
		return cak(*(int*)((nint)self + 12)) as IForwarderSchemeWithMultiFunctions != null;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SupportsReaderModeShipping(CSpedytorCustom* self)
	{
		return cak(*(int*)((nint)self + 12)).Characteristic.SupportShippingInReaderMode;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SupportsDefaultOption(CSpedytorCustom* self)
	{
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SupportsOtherOption(CSpedytorCustom* self)
	{
		return false;
	}

	internal static unsafe ePaczkaPrzewozowaTyp GetPackageType(CSpedytorCustom* self, int t)
	{
		// The first package whose ID equals t supplies the type. If no ID matches, ctq supplies it
		// from the base forwarder info.
		IEnumerator<ForwarderPackage> enumerator = ((IEnumerable<ForwarderPackage>)cak(*(int*)((nint)self + 12)).Packages).GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				ForwarderPackage forwarderPackage = enumerator.Current;
				if (forwarderPackage.ID == t)
				{
					return forwarderPackage.Type;
				}
			}
		}
		finally
		{
			if (enumerator != null)
			{
				enumerator.Dispose();
			}
		}
		return ctq((CSpedytorInfo*)self, t);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SupportsPackageType(CSpedytorCustom* self, ePaczkaPrzewozowaTyp* typ)
	{
		IEnumerator<ForwarderPackage> enumerator = ((IEnumerable<ForwarderPackage>)cak(*(int*)((nint)self + 12)).Packages).GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				// Compares the enum values numerically and returns true on the first package with
				// the same type.
				if ((int)enumerator.Current.Type == *(int*)typ)
				{
					return true;
				}
			}
		}
		finally
		{
			if (enumerator != null)
			{
				enumerator.Dispose();
			}
		}
		return false;
	}

	internal static unsafe ePaczkaPrzewozowaTyp GetDefaultPackageType(CSpedytorCustom* self)
	{
		// Returns the type of the first listed package; a null entry at index 0 falls back to
		// pptPakiet.
		ForwarderPackage forwarderPackage = cak(*(int*)((nint)self + 12)).Packages[0];
		return forwarderPackage?.Type ?? ePaczkaPrzewozowaTyp.pptPakiet;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AnyPackageSupportsSize(CSpedytorCustom* self)
	{
		return AnyPackageSupports(self, size: true, weight: false, wartosc: false, niestandard: false);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool PackageSupportsSize(CSpedytorCustom* self, int t)
	{
		return PackageSupports(self, t, size: true, weight: false, wartosc: false, niestandard: false);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AnyPackageSupportsWeight(CSpedytorCustom* self)
	{
		return AnyPackageSupports(self, size: false, weight: true, wartosc: false, niestandard: false);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool PackageSupportsWeight(CSpedytorCustom* self, int t)
	{
		return PackageSupports(self, t, size: false, weight: true, wartosc: false, niestandard: false);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AnyPackageSupportsWorth(CSpedytorCustom* self)
	{
		return AnyPackageSupports(self, size: false, weight: false, wartosc: true, niestandard: false);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool PackageSupportsWorth(CSpedytorCustom* self, int t)
	{
		return PackageSupports(self, t, size: false, weight: false, wartosc: true, niestandard: false);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AnyPackageSupportsNotStandard(CSpedytorCustom* self)
	{
		return AnyPackageSupports(self, size: false, weight: false, wartosc: false, niestandard: true);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool PackageSupportsNotStandard(CSpedytorCustom* self, int t)
	{
		return PackageSupports(self, t, size: false, weight: false, wartosc: false, niestandard: true);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AnyPackageSupports(CSpedytorCustom* self, [MarshalAs(UnmanagedType.U1)] bool size, [MarshalAs(UnmanagedType.U1)] bool weight, [MarshalAs(UnmanagedType.U1)] bool wartosc, [MarshalAs(UnmanagedType.U1)] bool niestandard)
	{
		// Returns true as soon as any package has any requested flag, so several requested flags
		// combine as OR. For example, with size and weight both requested, a package with only
		// SupportWeight returns true.
		IEnumerator<ForwarderPackage> enumerator = ((IEnumerable<ForwarderPackage>)cak(*(int*)((nint)self + 12)).Packages).GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				ForwarderPackage current = enumerator.Current;
				if (size && current.SupportSize)
				{
					return true;
				}
				if (weight && current.SupportWeight)
				{
					return true;
				}
				if (wartosc && current.SupportWorth)
				{
					return true;
				}
				if (niestandard && current.SupportNotStandard)
				{
					return true;
				}
			}
		}
		finally
		{
			if (enumerator != null)
			{
				enumerator.Dispose();
			}
		}
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool PackageSupports(CSpedytorCustom* self, int t, [MarshalAs(UnmanagedType.U1)] bool size, [MarshalAs(UnmanagedType.U1)] bool weight, [MarshalAs(UnmanagedType.U1)] bool wartosc, [MarshalAs(UnmanagedType.U1)] bool niestandard)
	{
		IEnumerator<ForwarderPackage> enumerator = ((IEnumerable<ForwarderPackage>)cak(*(int*)((nint)self + 12)).Packages).GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				ForwarderPackage forwarderPackage = enumerator.Current;
				// Only the first package with ID t is examined. Requested flags take priority in
				// the order size, weight, worth, not-standard, so size=true with weight=true
				// returns SupportSize alone. No matching ID, or no requested flag, gives false.
				if (forwarderPackage.ID != t)
				{
					continue;
				}
				if (size)
				{
					return forwarderPackage.SupportSize;
				}
				else if (weight)
				{
					return forwarderPackage.SupportWeight;
				}
				else if (wartosc)
				{
					return forwarderPackage.SupportWorth;
				}
				else if (niestandard)
				{
					return forwarderPackage.SupportNotStandard;
				}
				return false;
			}
		}
		finally
		{
			if (enumerator != null)
			{
				enumerator.Dispose();
			}
		}
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AnyPackageSupportsInsurance(CSpedytorCustom* self)
	{
		// Uses the same scan over all packages as AnyPackageSupports, here for SupportInsurance
		// alone.
		IEnumerator<ForwarderPackage> enumerator = ((IEnumerable<ForwarderPackage>)cak(*(int*)((nint)self + 12)).Packages).GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				if (enumerator.Current.SupportInsurance)
				{
					return true;
				}
			}
		}
		finally
		{
			if (enumerator != null)
			{
				enumerator.Dispose();
			}
		}
		return false;
	}

	internal static unsafe IForwarderScheme GetScheme(CSpedytorCustom* self)
	{
		return cak(*(int*)((nint)self + 12));
	}

	/// <summary>
	/// The as casts in these getters return null when the scheme lacks the interface, which matches
	/// the corresponding Supports* checks above.
	/// </summary>
	internal static unsafe IForwarderSchemeWithWaybillCollection GetWaybillCollectionScheme(CSpedytorCustom* self)
	{
		return cak(*(int*)((nint)self + 12)) as IForwarderSchemeWithWaybillCollection;
	}

	internal static unsafe IForwarderSchemeWithCancellation GetCancellationScheme(CSpedytorCustom* self)
	{
		return cak(*(int*)((nint)self + 12)) as IForwarderSchemeWithCancellation;
	}

	internal static unsafe IForwarderSchemeWithServicePoints GetServicePointsScheme(CSpedytorCustom* self)
	{
		return cak(*(int*)((nint)self + 12)) as IForwarderSchemeWithServicePoints;
	}

	internal static unsafe IForwarderSchemeWithMultiFunctions GetMultiFunctionsScheme(CSpedytorCustom* self)
	{
		return cak(*(int*)((nint)self + 12)) as IForwarderSchemeWithMultiFunctions;
	}

	internal static unsafe ForwarderCharacteristic GetCharacteristic(CSpedytorCustom* self)
	{
		return cak(*(int*)((nint)self + 12)).Characteristic;
	}
}
