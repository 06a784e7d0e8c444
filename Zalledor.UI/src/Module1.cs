/*
 * Static helpers that work on native memory through raw 32-bit offsets. One group converts and
 * copies string-bearing records. Another keeps managed objects (RecordSelector, RecordFilter,
 * Control, NativePageFiltersViewModel) reachable from native slots: each slot holds a GCHandle
 * value stored as an int. The largest group manages three growable arrays whose items are 8, 24
 * and 4 bytes wide. Each array is three 32-bit pointers at offsets 0, 4 and 8: start, end of used
 * items, and end of storage. Allocation checks a count limit, then uses dvh, @new or null, and the
 * assign routines drs, dru and drw reuse or regrow that storage. Every pointer is narrowed to int,
 * so the layout relies on 32-bit addresses.
 */
using Zalledor.Data.Filters;
using Zalledor.UI.Selectors;
using Zalledor.UI.ViewModels.Native;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

internal partial class Module1
{
	/// <summary>
	/// Reinterprets s, passes it to faj, and builds a managed string from the returned character
	/// pointer; new string(char*) reads up to the first null character.
	/// </summary>
	internal unsafe static string CSTOSS(ATL.dh* s)
	{
		return new string(faj((ATL.gk*)s));
	}

	/// <summary>
	/// Copies the leading 32-bit field from source to self, then hands the CMyString fields at
	/// offset 4 of both records to faq; returning self allows chained assignment.
	/// </summary>
	internal unsafe static CDTTypeID* dmv(CDTTypeID* self, CDTTypeID* source)
	{
		*(int*)self = *(int*)source;
		// The CMyString member sits right after the 4-byte leading field, the same offset dnl
		// uses.
		CMyString* typeName = (CMyString*)((nint)self + 4);
		faq((ATL.dh*)typeName, (ATL.dh*)((nint)source + 4));
		return self;
	}

	/// <summary>
	/// Passes both strings straight to faq and returns self, so the result can be used in a chained
	/// assignment.
	/// </summary>
	[SpecialName]
	internal unsafe static CMyString* dmw(CMyString* self, CMyString* source)
	{
		faq((ATL.dh*)self, (ATL.dh*)source);
		return self;
	}

	internal unsafe static void dne(gr* self)
	{
		// Passes the field at offset 4 of self together with self itself to dnf.
		dnf((gs**)((nint)self + 4), self);
	}

	/// <summary>
	/// Runs dni on self, then releases the 16-byte block only when bit 0 of flags is set. The
	/// pointer is returned in both cases, but after a release it must not be dereferenced.
	/// </summary>
	internal unsafe static void* dng(gs* self, uint flags)
	{
		dni(self);
		if ((uint)(flags & 1) != 0)
		{
			delete((void*)self, 16u);
		}
		return (void*)self;
	}

	/// <summary>
	/// Picks between two places: the pointer stored at offset 8 when it is non-null, otherwise the
	/// address of the inline int at offset 4. For example, a zero at offset 8 yields self + 4.
	/// </summary>
	internal unsafe static int* dnh(gs* self)
	{
		int* num = *(int**)((nint)self + 8);
		bool flag = num != null;
		int* result;
		if (flag)
		{
			result = num;
		}
		else
		{
			result = (int*)((nint)self + 4);
		}
		return result;
	}

	internal unsafe static void dnj(gs* self)
	{
		dni(self);
	}

	/// <summary>
	/// Placement form: nothing was allocated, so nothing is released.
	/// </summary>
	internal unsafe static void delete(void* pointer, void* place, ac.__clr_placement_new_t tag)
	{
	}

	/// <summary>
	/// Placement form: size is ignored and the caller's _Where is returned unchanged, so no memory
	/// is obtained here.
	/// </summary>
	internal unsafe static void* @new(uint size, void* _Where, ac.__clr_placement_new_t tag)
	{
		return _Where;
	}

	/// <summary>
	/// Passes the CMyString at offset 4, the member filled by dmv, to fbi.
	/// </summary>
	internal unsafe static void dnl(CDTTypeID* self)
	{
		fbi((CMyString*)((nint)self + 4));
	}

	/// <summary>
	/// The three methods starting here return fixed values and never read self.
	/// </summary>
	internal unsafe static int dnm(CStandardPageLayoutEngine* self)
	{
		return 10;
	}

	internal unsafe static int dnn(CStandardPageLayoutEngine* self)
	{
		return 5;
	}

	internal unsafe static int dno(CStandardPageLayoutEngine* self)
	{
		return 5;
	}

	/// <summary>
	/// The handle slot at offset 0 is resolved through doa; dns reads the slot at offset 4 through
	/// dnz.
	/// </summary>
	internal unsafe static RecordFilter dnr(CRecordSelectorControlData* self)
	{
		return doa((hn*)self);
	}

	internal unsafe static RecordSelector dns(CRecordSelectorControlData* self)
	{
		return dnz((hm*)((nint)self + 4));
	}

	/// <summary>
	/// Both this method and dnu forward to fck after viewing self as CDataNCBase.
	/// </summary>
	internal unsafe static void dnt(CRegSaveDataTC* self)
	{
		fck((CDataNCBase*)self);
	}

	internal unsafe static void dnu(hj* self)
	{
		fck((CDataNCBase*)self);
	}

	/// <summary>
	/// Moves the stored pointer forward by 4 bytes, one 4-byte item, and returns self so the step
	/// can be chained like a prefix increment.
	/// </summary>
	internal unsafe static std.hk* dnv(std.hk* self)
	{
		*(int*)self += 4;
		return self;
	}

	internal unsafe static CStandardPageLayoutEngine.CLayoutItem** dnw(std.hk* self)
	{
		return (CStandardPageLayoutEngine.CLayoutItem**)*(int*)self;
	}

	/// <summary>
	/// Returns true when the two stored pointers differ; doy is the matching equality test.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool dnx(std.hl* self, std.hl* _Right)
	{
		return (byte)((*(int*)self == *(int*)_Right) ? 0u : 1u) != 0;
	}

	/// <summary>
	/// The int at self is turned back into a GCHandle and its Target is cast. The cast throws if
	/// the target is not a RecordSelector, and a null Target yields null.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static RecordSelector dnz(hm* self)
	{
		IntPtr ptr = new IntPtr(*(int*)self);
		GCHandle h = (GCHandle)ptr;
		return (RecordSelector)h.Target;
	}

	[SecuritySafeCritical]
	internal unsafe static RecordFilter doa(hn* self)
	{
		IntPtr ptr = new IntPtr(*(int*)self);
		GCHandle h = (GCHandle)ptr;
		return (RecordFilter)h.Target;
	}

	/// <summary>
	/// The self check keeps an object from being rebuilt from its own range. Otherwise the
	/// start-to-end items of _Right are assigned into self through drs.
	/// </summary>
	internal unsafe static std.ho* dob(std.ho* self, std.ho* _Right)
	{
		if ((nint)self != (nint)_Right)
		{
			std.forward_iterator_tag tag = default(std.forward_iterator_tag);
			drs(self, (CStandardPageLayoutEngine.CRibbonItem*)*(int*)((nint)_Right + 0), (CStandardPageLayoutEngine.CRibbonItem*)*(int*)((nint)_Right + 4), tag);
		}
		return self;
	}

	internal unsafe static void doc(std.ho* self)
	{
		dpe(self);
	}

	internal unsafe static std.hp* doe(std.hp* self, std.hp* _Right)
	{
		if ((nint)self != (nint)_Right)
		{
			std.forward_iterator_tag tag = default(std.forward_iterator_tag);
			dru(self, (CStandardPageLayoutEngine.CLayoutInputItem*)*(int*)((nint)_Right + 0), (CStandardPageLayoutEngine.CLayoutInputItem*)*(int*)((nint)_Right + 4), tag);
		}
		return self;
	}

	internal unsafe static void dof(std.hp* self)
	{
		dpj(self);
	}

	/// <summary>
	/// Reads the Control behind r and stores it as the Target of the handle already held by self.
	/// No new handle is made, so self must hold a live handle, and afterwards two separate handles
	/// refer to the same Control.
	/// </summary>
	internal unsafe static hq* doh(hq* self, hq* r)
	{
		IntPtr ptr;
		Control control = dpn(r);
		ptr = new IntPtr(*(int*)self);
		GCHandle gCHandle = (GCHandle)ptr;
		gCHandle.Target = control;
		return self;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void doi(hq* self)
	{
		// Frees the handle, then zeroes the slot so later readers see an empty slot rather than
		// the value of a freed handle.
		IntPtr ptr = new IntPtr(*(int*)self);
		GCHandle gCHandle = (GCHandle)ptr;
		gCHandle.Free();
		*(int*)self = 0;
	}

	[SpecialName]
	internal unsafe static hq* doj(hq* self, hq* r)
	{
		IntPtr ptr;
		IntPtr intPtr;
		ptr = new IntPtr(*(int*)r);
		GCHandle gCHandle = (GCHandle)ptr;
		// GCHandle.Alloc(object) makes a Normal handle, which keeps the target alive until Free is
		// called, for example by doi.
		intPtr = (IntPtr)GCHandle.Alloc(gCHandle.Target);
		*(int*)self = (int)intPtr.ToPointer();
		return self;
	}

	/// <summary>
	/// Same pattern as doh, for a NativePageFiltersViewModel target.
	/// </summary>
	internal unsafe static hs* dok(hs* self, hs* r)
	{
		IntPtr ptr;
		NativePageFiltersViewModel nativePageFiltersViewModel = dpo(r);
		ptr = new IntPtr(*(int*)self);
		GCHandle gCHandle = (GCHandle)ptr;
		gCHandle.Target = nativePageFiltersViewModel;
		return self;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void dol(hs* self)
	{
		// Same release-and-zero pattern as doi, for the view-model slot.
		IntPtr ptr = new IntPtr(*(int*)self);
		GCHandle gCHandle = (GCHandle)ptr;
		gCHandle.Free();
		*(int*)self = 0;
	}

	[SpecialName]
	internal unsafe static hs* dom(hs* self, hs* r)
	{
		IntPtr ptr;
		IntPtr intPtr;
		ptr = new IntPtr(*(int*)r);
		GCHandle gCHandle = (GCHandle)ptr;
		intPtr = (IntPtr)GCHandle.Alloc(gCHandle.Target);
		*(int*)self = (int)intPtr.ToPointer();
		return self;
	}

	/// <summary>
	/// Address of item _Pos is start + _Pos * 4, with no bounds check; _Pos 3 gives start + 12.
	/// </summary>
	internal unsafe static CStandardPageLayoutEngine.CLayoutItem** don(std.ht* self, uint _Pos)
	{
		return (CStandardPageLayoutEngine.CLayoutItem**)((int)(_Pos * 4) + *(int*)self);
	}

	/// <summary>
	/// Item count is (end - start) &gt;&gt; 2; start 0x1000 and end 0x1010 give 16 bytes, so 4
	/// items.
	/// </summary>
	internal unsafe static uint doo(std.ht* self)
	{
		return (uint)(*(int*)((nint)self + 4) - *(int*)self >> 2);
	}

	/// <summary>
	/// dop writes the end pointer into b and doq writes the start pointer, giving end and begin
	/// positions over the 4-byte array.
	/// </summary>
	internal unsafe static std.hk* dop(std.ht* self, std.hk* b)
	{
		*(int*)b = *(int*)((nint)self + 4);
		return b;
	}

	internal unsafe static std.hk* doq(std.ht* self, std.hk* b)
	{
		*(int*)b = *(int*)self;
		return b;
	}

	/// <summary>
	/// Same self guard as dob; the range from _Right is copied into self with drw.
	/// </summary>
	internal unsafe static std.ht* dor(std.ht* self, std.ht* _Right)
	{
		if ((nint)self != (nint)_Right)
		{
			std.forward_iterator_tag tag = default(std.forward_iterator_tag);
			drw(self, (CStandardPageLayoutEngine.CLayoutItem**)*(int*)((nint)_Right + 0), (CStandardPageLayoutEngine.CLayoutItem**)*(int*)((nint)_Right + 4), tag);
		}
		return self;
	}

	internal unsafe static void dos(std.ht* self)
	{
		dpq(self);
	}

	/// <summary>
	/// Stores item as the position; container is not used.
	/// </summary>
	internal unsafe static std.hk* dou(std.hk* self, CStandardPageLayoutEngine.CLayoutItem** item, std._Container_base0* container)
	{
		*(int*)self = (int)item;
		return self;
	}

	/// <summary>
	/// A zero slot is skipped; otherwise the object it points to is passed to dpq. dow and dox
	/// follow the same pattern with dpj and dpe.
	/// </summary>
	internal unsafe static void dov(std.hu* self)
	{
		uint num = (uint)(*(int*)self);
		bool flag = num != 0;
		if (flag)
		{
			dpq((std.ht*)num);
		}
	}

	internal unsafe static void dow(std.hv* self)
	{
		uint num = (uint)(*(int*)self);
		bool flag = num != 0;
		if (flag)
		{
			dpj((std.hp*)num);
		}
	}

	internal unsafe static void dox(std.hw* self)
	{
		uint num = (uint)(*(int*)self);
		bool flag = num != 0;
		if (flag)
		{
			dpe((std.ho*)num);
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool doy(std.hl* self, std.hl* _Right)
	{
		return (byte)((*(int*)self == *(int*)_Right) ? 1u : 0u) != 0;
	}

	/// <summary>
	/// doz, dpa and dpb step, read and set this position type exactly as dnv, dnw and dou do for
	/// the other one.
	/// </summary>
	internal unsafe static std.hl* doz(std.hl* self)
	{
		*(int*)self += 4;
		return self;
	}

	internal unsafe static CStandardPageLayoutEngine.CLayoutItem** dpa(std.hl* self)
	{
		return (CStandardPageLayoutEngine.CLayoutItem**)*(int*)self;
	}

	internal unsafe static std.hl* dpb(std.hl* self, CStandardPageLayoutEngine.CLayoutItem** _Parg, std._Container_base0* _Pvector)
	{
		*(int*)self = (int)_Parg;
		return self;
	}

	/// <summary>
	/// Returns the same address under a different pointer type so allocation helpers can take it;
	/// no offset is added.
	/// </summary>
	internal unsafe static std.hx* dpd(std.ho* self)
	{
		return (std.hx*)self;
	}

	/// <summary>
	/// Obtains room for _Newcapacity 8-byte items and leaves the array empty, with start and end
	/// equal. End of storage becomes start + 8 * _Newcapacity, so a capacity of 5 gives start + 40.
	/// The previous three pointers are overwritten without being released here.
	/// </summary>
	internal unsafe static void dpf(std.ho* self, uint _Newcapacity)
	{
		CStandardPageLayoutEngine.CRibbonItem* value = dpx((std.hx*)self, _Newcapacity);
		*(int*)self = (int)value;
		*(int*)((nint)self + 4) = (int)value;
		*(int*)((nint)self + 8) = (int)(_Newcapacity * 8 + (nint)value);
	}

	/// <summary>
	/// The unused argument is ignored; the call is the same range assignment dob makes, minus the
	/// self check.
	/// </summary>
	internal unsafe static void dpg(std.ho* self, std.ho* _Right, std.ed unused)
	{
		std.forward_iterator_tag tag = default(std.forward_iterator_tag);
		drs(self, (CStandardPageLayoutEngine.CRibbonItem*)*(int*)((nint)_Right + 0), (CStandardPageLayoutEngine.CRibbonItem*)*(int*)((nint)_Right + 4), tag);
	}

	/// <summary>
	/// Returns self; _Al is ignored.
	/// </summary>
	internal unsafe static std.hx* dph(std.hx* self, std.hx* _Al)
	{
		return self;
	}

	internal unsafe static std.hz* dpi(std.hp* self)
	{
		return (std.hz*)self;
	}

	/// <summary>
	/// The 24-byte counterpart of dpf: a capacity of 2 puts the end of storage at start + 48.
	/// </summary>
	internal unsafe static void dpk(std.hp* self, uint _Newcapacity)
	{
		CStandardPageLayoutEngine.CLayoutInputItem* value = dqb((std.hz*)self, _Newcapacity);
		*(int*)self = (int)value;
		*(int*)((nint)self + 4) = (int)value;
		*(int*)((nint)self + 8) = (int)(_Newcapacity * 24 + (nint)value);
	}

	internal unsafe static void dpl(std.hp* self, std.hp* _Right, std.ed unused)
	{
		std.forward_iterator_tag tag = default(std.forward_iterator_tag);
		dru(self, (CStandardPageLayoutEngine.CLayoutInputItem*)*(int*)((nint)_Right + 0), (CStandardPageLayoutEngine.CLayoutInputItem*)*(int*)((nint)_Right + 4), tag);
	}

	internal unsafe static std.hz* dpm(std.hz* self, std.hz* _Al)
	{
		return self;
	}

	/// <summary>
	/// dpn and dpo read a slot the same way dnz does, casting the target to Control or
	/// NativePageFiltersViewModel.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static Control dpn(hq* self)
	{
		IntPtr ptr = new IntPtr(*(int*)self);
		GCHandle h = (GCHandle)ptr;
		return (Control)h.Target;
	}

	[SecuritySafeCritical]
	internal unsafe static NativePageFiltersViewModel dpo(hs* self)
	{
		IntPtr ptr = new IntPtr(*(int*)self);
		GCHandle h = (GCHandle)ptr;
		return (NativePageFiltersViewModel)h.Target;
	}

	internal unsafe static std.ib* dpp(std.ht* self)
	{
		return (std.ib*)self;
	}

	/// <summary>
	/// The 4-byte counterpart of dpf: a capacity of 6 puts the end of storage at start + 24.
	/// </summary>
	internal unsafe static void dpr(std.ht* self, uint _Newcapacity)
	{
		CStandardPageLayoutEngine.CLayoutItem** value = dqf((std.ib*)self, _Newcapacity);
		*(int*)self = (int)value;
		*(int*)((nint)self + 4) = (int)value;
		*(int*)((nint)self + 8) = (int)(_Newcapacity * 4 + (nint)value);
	}

	internal unsafe static void dps(std.ht* self, std.ht* _Right, std.ed unused)
	{
		std.forward_iterator_tag tag = default(std.forward_iterator_tag);
		drw(self, (CStandardPageLayoutEngine.CLayoutItem**)*(int*)((nint)_Right + 0), (CStandardPageLayoutEngine.CLayoutItem**)*(int*)((nint)_Right + 4), tag);
	}

	internal unsafe static std.ib* dpt(std.ib* self, std.ib* _Al)
	{
		return self;
	}

	/// <summary>
	/// This method does nothing.
	/// </summary>
	internal unsafe static void dpu(std.hl* self, std.hl* _Right)
	{
	}

	internal unsafe static std.hx* dpv(std.ie* self)
	{
		return (std.hx*)self;
	}

	internal unsafe static std.hx* fne(std.ho* self)
	{
		return (std.hx*)self;
	}

	/// <summary>
	/// Walks the 8-byte items from _First up to _Last, calling dur on the field at offset 4 of
	/// each. An empty range does nothing, and _Last must be reachable from _First in 8-byte steps
	/// or the loop does not stop.
	/// </summary>
	internal unsafe static void dpw(std.ho* self, CStandardPageLayoutEngine.CRibbonItem* _First, CStandardPageLayoutEngine.CRibbonItem* _Last)
	{
		CStandardPageLayoutEngine.CRibbonItem* ptr = _First;
		bool flag = ptr != (CStandardPageLayoutEngine.CRibbonItem*)(nint)_Last;
		if (flag)
		{
			do
			{
				dur((ip*)((nint)ptr + 4));
				ptr = (CStandardPageLayoutEngine.CRibbonItem*)((nint)ptr + 8);
			}
			while ((nint)ptr != (nint)_Last);
		}
	}

	/// <summary>
	/// The limit 536870911 is the largest count whose size times 8 still fits in a uint; one more
	/// would wrap the byte count.
	/// </summary>
	internal unsafe static CStandardPageLayoutEngine.CRibbonItem* dpx(std.hx* self, uint _Count)
	{
		bool flag = _Count > 536870911;
		if (flag)
		{
			dvg();
		}
		uint num = _Count * 8;
		// Byte counts of 4096 or more go to dvh, smaller non-zero ones to @new, and zero gives
		// null. For example, 600 items make 4800 bytes and go to dvh, while 10 items make 80 bytes
		// and go to @new.
		bool flag2 = num >= 4096;
		void* result;
		if (flag2)
		{
			result = dvh(num);
		}
		else
		{
			bool flag3 = num != 0;
			if (flag3)
			{
				result = @new(num);
			}
			else
			{
				result = null;
			}
		}
		return (CStandardPageLayoutEngine.CRibbonItem*)(nint)result;
	}

	internal unsafe static std.hz* dpz(std.ig* self)
	{
		return (std.hz*)self;
	}

	internal unsafe static std.hz* fnf(std.hp* self)
	{
		return (std.hz*)self;
	}

	/// <summary>
	/// Same teardown walk as dpw but in 24-byte steps, running dpq on the 4-byte array embedded at
	/// offset 12 of each item.
	/// </summary>
	internal unsafe static void dqa(std.hp* self, CStandardPageLayoutEngine.CLayoutInputItem* _First, CStandardPageLayoutEngine.CLayoutInputItem* _Last)
	{
		CStandardPageLayoutEngine.CLayoutInputItem* ptr = _First;
		bool flag = ptr != (CStandardPageLayoutEngine.CLayoutInputItem*)(nint)_Last;
		if (flag)
		{
			do
			{
				dpq((std.ht*)((nint)ptr + 12));
				ptr = (CStandardPageLayoutEngine.CLayoutInputItem*)((nint)ptr + 24);
			}
			while ((nint)ptr != (nint)_Last);
		}
	}

	internal unsafe static CStandardPageLayoutEngine.CLayoutInputItem* dqb(std.hz* self, uint _Count)
	{
		// 178956970 is the largest count whose size times 24 fits in a uint (178956970 * 24 =
		// 4294967280); the size split that follows matches dpx.
		bool flag = _Count > 178956970;
		if (flag)
		{
			dvg();
		}
		uint num = _Count * 24;
		bool flag2 = num >= 4096;
		void* result;
		if (flag2)
		{
			result = dvh(num);
		}
		else
		{
			bool flag3 = num != 0;
			if (flag3)
			{
				result = @new(num);
			}
			else
			{
				result = null;
			}
		}
		return (CStandardPageLayoutEngine.CLayoutInputItem*)(nint)result;
	}

	internal unsafe static std.ib* dqd(std.ih* self)
	{
		return (std.ib*)self;
	}

	internal unsafe static std.ib* fng(std.ht* self)
	{
		return (std.ib*)self;
	}

	/// <summary>
	/// No per-item work is done for this array's range, unlike dpw and dqa.
	/// </summary>
	internal unsafe static void dqe(std.ht* self, CStandardPageLayoutEngine.CLayoutItem** _First, CStandardPageLayoutEngine.CLayoutItem** _Last)
	{
	}

	internal unsafe static CStandardPageLayoutEngine.CLayoutItem** dqf(std.ib* self, uint _Count)
	{
		// 1073741823 * 4 = 4294967292, the largest 4-byte-item count that fits in a uint.
		bool flag = _Count > 1073741823;
		if (flag)
		{
			dvg();
		}
		uint num = _Count * 4;
		bool flag2 = num >= 4096;
		void* result;
		if (flag2)
		{
			result = dvh(num);
		}
		else
		{
			bool flag3 = num != 0;
			if (flag3)
			{
				result = @new(num);
			}
			else
			{
				result = null;
			}
		}
		return (CStandardPageLayoutEngine.CLayoutItem**)(nint)result;
	}

	internal unsafe static std.hx* fnh(std.ie* self)
	{
		return (std.hx*)self;
	}

	internal unsafe static std.hz* fni(std.ig* self)
	{
		return (std.hz*)self;
	}

	internal unsafe static std.ib* fnj(std.ih* self)
	{
		return (std.ib*)self;
	}

	internal unsafe static std.ho* dqh(std.ho* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Sets all three pointers to zero, an empty array with no storage; the tag and _Val1 are
	/// ignored. dql and dqp do the same.
	/// </summary>
	internal unsafe static std.ie* dqi(std.ie* self, std._One_then_variadic_args_t tag, std.hx* _Val1)
	{
		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		return self;
	}

	/// <summary>
	/// Forwards to drj with self viewed as the allocation type; dqm and dqq forward in the same way
	/// to drm and drp.
	/// </summary>
	internal unsafe static CStandardPageLayoutEngine.CRibbonItem* dqj(std.ho* self, CStandardPageLayoutEngine.CRibbonItem* _First, CStandardPageLayoutEngine.CRibbonItem* _Last, CStandardPageLayoutEngine.CRibbonItem* _Dest)
	{
		return drj(_First, _Last, _Dest, (std.hx*)self);
	}

	internal unsafe static std.hp* dqk(std.hp* _Val)
	{
		return _Val;
	}

	internal unsafe static std.ig* dql(std.ig* self, std._One_then_variadic_args_t tag, std.hz* _Val1)
	{
		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		return self;
	}

	internal unsafe static CStandardPageLayoutEngine.CLayoutInputItem* dqm(std.hp* self, CStandardPageLayoutEngine.CLayoutInputItem* _First, CStandardPageLayoutEngine.CLayoutInputItem* _Last, CStandardPageLayoutEngine.CLayoutInputItem* _Dest)
	{
		return drm(_First, _Last, _Dest, (std.hz*)self);
	}

	internal unsafe static std.ii* dqn(std.ii* _Val)
	{
		return _Val;
	}

	internal unsafe static std.ht* dqo(std.ht* _Val)
	{
		return _Val;
	}

	internal unsafe static std.ih* dqp(std.ih* self, std._One_then_variadic_args_t tag, std.ib* _Val1)
	{
		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		return self;
	}

	internal unsafe static CStandardPageLayoutEngine.CLayoutItem** dqq(std.ht* self, CStandardPageLayoutEngine.CLayoutItem** _First, CStandardPageLayoutEngine.CLayoutItem** _Last, CStandardPageLayoutEngine.CLayoutItem** _Dest)
	{
		return drp(_First, _Last, _Dest, (std.ib*)self);
	}

	internal unsafe static void dqr(std.hx* _Left, std.hx* _Right)
	{
	}

	internal unsafe static void dqs(std.ho* self, CStandardPageLayoutEngine.CRibbonItem* _First, CStandardPageLayoutEngine.CRibbonItem* _Last)
	{
		std.forward_iterator_tag tag = default(std.forward_iterator_tag);
		drs(self, _First, _Last, tag);
	}

	internal unsafe static CStandardPageLayoutEngine.CRibbonItem* dqt(CStandardPageLayoutEngine.CRibbonItem** _It)
	{
		return (CStandardPageLayoutEngine.CRibbonItem*)*(int*)_It;
	}

	internal unsafe static void dqu(std.hz* _Left, std.hz* _Right)
	{
	}

	internal unsafe static void dqv(std.hp* self, CStandardPageLayoutEngine.CLayoutInputItem* _First, CStandardPageLayoutEngine.CLayoutInputItem* _Last)
	{
		std.forward_iterator_tag tag = default(std.forward_iterator_tag);
		dru(self, _First, _Last, tag);
	}

	internal unsafe static CStandardPageLayoutEngine.CLayoutInputItem* dqw(CStandardPageLayoutEngine.CLayoutInputItem** _It)
	{
		return (CStandardPageLayoutEngine.CLayoutInputItem*)*(int*)_It;
	}

	internal unsafe static void dqx(std.ib* _Left, std.ib* _Right)
	{
	}

	internal unsafe static void dqy(std.ht* self, CStandardPageLayoutEngine.CLayoutItem** _First, CStandardPageLayoutEngine.CLayoutItem** _Last)
	{
		std.forward_iterator_tag tag = default(std.forward_iterator_tag);
		drw(self, _First, _Last, tag);
	}

	internal unsafe static CStandardPageLayoutEngine.CLayoutItem** dqz(CStandardPageLayoutEngine.CLayoutItem*** _It)
	{
		return (CStandardPageLayoutEngine.CLayoutItem**)*(int*)_It;
	}

	/// <summary>
	/// The free-standing form of dpw's loop; _Al is not used.
	/// </summary>
	internal unsafe static void dra(CStandardPageLayoutEngine.CRibbonItem* _First, CStandardPageLayoutEngine.CRibbonItem* _Last, std.hx* _Al)
	{
		bool flag = _First != _Last;
		if (flag)
		{
			do
			{
				dur((ip*)((nint)_First + 4));
				_First = (CStandardPageLayoutEngine.CRibbonItem*)((nint)_First + 8);
			}
			while (_First != _Last);
		}
	}

	/// <summary>
	/// Returns the byte size for _Count 8-byte items after the same limit check as dpx; 100 items
	/// give 800.
	/// </summary>
	internal static uint drb(uint _Count)
	{
		bool flag = _Count > 536870911;
		if (flag)
		{
			dvg();
		}
		return _Count << 3;
	}

	internal unsafe static void drc(CStandardPageLayoutEngine.CLayoutInputItem* _First, CStandardPageLayoutEngine.CLayoutInputItem* _Last, std.hz* _Al)
	{
		bool flag = _First != _Last;
		if (flag)
		{
			do
			{
				dpq((std.ht*)((nint)_First + 12));
				_First = (CStandardPageLayoutEngine.CLayoutInputItem*)((nint)_First + 24);
			}
			while (_First != _Last);
		}
	}

	/// <summary>
	/// The 24-byte counterpart of drb: 10 items give 240 bytes.
	/// </summary>
	internal static uint drd(uint _Count)
	{
		bool flag = _Count > 178956970;
		if (flag)
		{
			dvg();
		}
		return _Count * 24;
	}

	internal unsafe static void dre(CStandardPageLayoutEngine.CLayoutItem** _First, CStandardPageLayoutEngine.CLayoutItem** _Last, std.ib* _Al)
	{
	}

	/// <summary>
	/// drf, drg and drh each zero three 32-bit words, leaving an empty array.
	/// </summary>
	internal unsafe static std.ij* drf(std.ij* self)
	{
		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		return self;
	}

	internal unsafe static std.ik* drg(std.ik* self)
	{
		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		return self;
	}

	internal unsafe static std.ii* drh(std.ii* self)
	{
		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		return self;
	}

	internal unsafe static std.hx* dri(std.hx* _Arg)
	{
		return _Arg;
	}

	internal unsafe static CStandardPageLayoutEngine.CRibbonItem* drk(CStandardPageLayoutEngine.CRibbonItem** _It)
	{
		return (CStandardPageLayoutEngine.CRibbonItem*)*(int*)_It;
	}

	internal unsafe static std.hz* drl(std.hz* _Arg)
	{
		return _Arg;
	}

	internal unsafe static CStandardPageLayoutEngine.CLayoutInputItem* drn(CStandardPageLayoutEngine.CLayoutInputItem** _It)
	{
		return (CStandardPageLayoutEngine.CLayoutInputItem*)*(int*)_It;
	}

	internal unsafe static std.ib* dro(std.ib* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Moves the raw bytes with memmove, which allows overlapping ranges, and returns the position
	/// just past the last written item. For _First 0x100 and _Last 0x10C, 12 bytes move and _Dest +
	/// 12 is returned.
	/// </summary>
	internal unsafe static CStandardPageLayoutEngine.CLayoutItem** drp(CStandardPageLayoutEngine.CLayoutItem** _First, CStandardPageLayoutEngine.CLayoutItem** _Last, CStandardPageLayoutEngine.CLayoutItem** _Dest, std.ib* _Al)
	{
		int num = (int)((nint)_Last - (nint)_First);
		memmove((void*)_Dest, (void*)_First, (uint)num);
		return (CStandardPageLayoutEngine.CLayoutItem**)((num >> 2) * 4 + (nint)_Dest);
	}

	internal unsafe static CStandardPageLayoutEngine.CLayoutItem** drq(CStandardPageLayoutEngine.CLayoutItem*** _It)
	{
		return (CStandardPageLayoutEngine.CLayoutItem**)*(int*)_It;
	}

	internal unsafe static void drr(CStandardPageLayoutEngine.CRibbonItem** _First, CStandardPageLayoutEngine.CRibbonItem** _Last)
	{
	}

	/// <summary>
	/// Replaces the contents of an 8-byte-item array with the range _First to _Last. Existing items
	/// are assigned over with dtw, missing ones are built past the old end with drj, and surplus
	/// ones are torn down with dur.
	/// </summary>
	internal unsafe static void drs(std.ho* self, CStandardPageLayoutEngine.CRibbonItem* _First, CStandardPageLayoutEngine.CRibbonItem* _Last, std.forward_iterator_tag tag)
	{
		// num is the incoming item count and num2 the current size, each derived from a byte
		// distance shifted right by 3.
		uint num = (uint)(int)((nint)_Last - (nint)_First >> 3);
		uint num2 = (uint)(*(int*)((nint)self + 4) - *(int*)self >> 3);
		bool flag = num > num2;
		if (flag)
		{
			CStandardPageLayoutEngine.CRibbonItem** ptr = (CStandardPageLayoutEngine.CRibbonItem**)((nint)self + 8);
			// When the incoming count exceeds capacity, dso is given the new count and num2 is
			// reset to 0. No existing slot is then treated as live, so every item is built through
			// drj.
			bool flag2 = num > (uint)(*(int*)ptr - *(int*)self >> 3);
			if (flag2)
			{
				dso(self, num);
				num2 = 0;
			}
			// The first num2 source items overwrite live slots; ptr2 marks where the source items
			// to be newly built begin.
			CStandardPageLayoutEngine.CRibbonItem* ptr2 = (CStandardPageLayoutEngine.CRibbonItem*)((int)(num2 * 8) + (nint)_First);
			CStandardPageLayoutEngine.CRibbonItem* ptr3 = (CStandardPageLayoutEngine.CRibbonItem*)*(int*)self;
			CStandardPageLayoutEngine.CRibbonItem* ptr4 = _First;
			while (ptr4 != ptr2)
			{
				dtw(ptr3, ptr4);
				ptr3 = (CStandardPageLayoutEngine.CRibbonItem*)((nint)ptr3 + 8);
				ptr4 = (CStandardPageLayoutEngine.CRibbonItem*)((nint)ptr4 + 8);
			}
			CStandardPageLayoutEngine.CRibbonItem* oldEnd = (CStandardPageLayoutEngine.CRibbonItem*)*(int*)((nint)self + 4);
			*(int*)((nint)self + 4) = (int)drj(ptr2, _Last, oldEnd, (std.hx*)self);
		}
		else
		{
			// Shrink or equal case. For example, size 5 with 3 incoming: 3 slots are assigned,
			// items 3 and 4 are torn down, and end becomes start + 24.
			CStandardPageLayoutEngine.CRibbonItem* ptr5 = (CStandardPageLayoutEngine.CRibbonItem*)((int)(num * 8) + *(int*)self);
			CStandardPageLayoutEngine.CRibbonItem* ptr6 = (CStandardPageLayoutEngine.CRibbonItem*)*(int*)self;
			CStandardPageLayoutEngine.CRibbonItem* ptr7 = _First;
			while (ptr7 != _Last)
			{
				dtw(ptr6, ptr7);
				ptr6 = (CStandardPageLayoutEngine.CRibbonItem*)((nint)ptr6 + 8);
				ptr7 = (CStandardPageLayoutEngine.CRibbonItem*)((nint)ptr7 + 8);
			}
			CStandardPageLayoutEngine.CRibbonItem* oldEnd = (CStandardPageLayoutEngine.CRibbonItem*)*(int*)((nint)self + 4);
			CStandardPageLayoutEngine.CRibbonItem* ptr8 = ptr5;
			if (ptr8 != oldEnd)
			{
				do
				{
					dur((ip*)((nint)ptr8 + 4));
					ptr8 = (CStandardPageLayoutEngine.CRibbonItem*)((nint)ptr8 + 8);
				}
				while (ptr8 != oldEnd);
			}
			*(int*)((nint)self + 4) = (int)ptr5;
		}
	}

	internal unsafe static void drt(CStandardPageLayoutEngine.CLayoutInputItem** _First, CStandardPageLayoutEngine.CLayoutInputItem** _Last)
	{
	}

	/// <summary>
	/// The 24-byte version of drs. The first three words of each item are copied directly, and the
	/// 4-byte array at offset 12 is assigned with dor.
	/// </summary>
	internal unsafe static void dru(std.hp* self, CStandardPageLayoutEngine.CLayoutInputItem* _First, CStandardPageLayoutEngine.CLayoutInputItem* _Last, std.forward_iterator_tag tag)
	{
		uint num = (uint)(int)(((nint)_Last - (nint)_First) / 24);
		uint num2 = (uint)((*(int*)((nint)self + 4) - *(int*)self) / 24);
		bool flag = num > num2;
		if (flag)
		{
			CStandardPageLayoutEngine.CLayoutInputItem** ptr = (CStandardPageLayoutEngine.CLayoutInputItem**)((nint)self + 8);
			bool flag2 = num > (uint)((*(int*)ptr - *(int*)self) / 24);
			if (flag2)
			{
				dsp(self, num);
				num2 = 0;
			}
			CStandardPageLayoutEngine.CLayoutInputItem* ptr2 = (CStandardPageLayoutEngine.CLayoutInputItem*)((int)(num2 * 24) + (nint)_First);
			CStandardPageLayoutEngine.CLayoutInputItem* ptr3 = (CStandardPageLayoutEngine.CLayoutInputItem*)*(int*)self;
			bool flag3 = _First != ptr2;
			if (flag3)
			{
				// ptr4 points at offset 8 of the source item, so the reads at -8, -4 and 0 cover
				// the leading words and +4 reaches offset 12. The loop test subtracts 8 to compare
				// item starts.
				std.ht* ptr4 = (std.ht*)((nint)_First + 8);
				do
				{
					*(int*)ptr3 = *(int*)((nint)ptr4 - 8);
					*(int*)((nint)ptr3 + 4) = *(int*)((nint)ptr4 - 4);
					*(int*)((nint)ptr3 + 8) = *(int*)ptr4;
					dor((std.ht*)((nint)ptr3 + 12), (std.ht*)((nint)ptr4 + 4));
					ptr3 = (CStandardPageLayoutEngine.CLayoutInputItem*)((nint)ptr3 + 24);
					ptr4 = (std.ht*)((nint)ptr4 + 24);
				}
				while ((nint)ptr4 - 8 != (nint)ptr2);
			}
			// As in drs, drm builds the items past the old live range, and its result becomes the
			// new end.
			CStandardPageLayoutEngine.CLayoutInputItem* oldEnd = (CStandardPageLayoutEngine.CLayoutInputItem*)*(int*)((nint)self + 4);
			*(int*)((nint)self + 4) = (int)drm(ptr2, _Last, oldEnd, (std.hz*)self);
		}
		else
		{
			// ptr5 is the new end. Items between it and the old end have their embedded arrays
			// released with dpq before end is lowered.
			CStandardPageLayoutEngine.CLayoutInputItem* ptr5 = (CStandardPageLayoutEngine.CLayoutInputItem*)((int)(num * 24) + *(int*)self);
			CStandardPageLayoutEngine.CLayoutInputItem* ptr6 = (CStandardPageLayoutEngine.CLayoutInputItem*)*(int*)self;
			bool flag4 = _First != _Last;
			if (flag4)
			{
				std.ht* ptr7 = (std.ht*)((nint)_First + 8);
				do
				{
					*(int*)ptr6 = *(int*)((nint)ptr7 - 8);
					*(int*)((nint)ptr6 + 4) = *(int*)((nint)ptr7 - 4);
					*(int*)((nint)ptr6 + 8) = *(int*)ptr7;
					dor((std.ht*)((nint)ptr6 + 12), (std.ht*)((nint)ptr7 + 4));
					ptr6 = (CStandardPageLayoutEngine.CLayoutInputItem*)((nint)ptr6 + 24);
					ptr7 = (std.ht*)((nint)ptr7 + 24);
				}
				while ((nint)ptr7 - 8 != (nint)_Last);
			}
			CStandardPageLayoutEngine.CLayoutInputItem* oldEnd = (CStandardPageLayoutEngine.CLayoutInputItem*)*(int*)((nint)self + 4);
			CStandardPageLayoutEngine.CLayoutInputItem* ptr8 = ptr5;
			if (ptr8 != oldEnd)
			{
				do
				{
					dpq((std.ht*)((nint)ptr8 + 12));
					ptr8 = (CStandardPageLayoutEngine.CLayoutInputItem*)((nint)ptr8 + 24);
				}
				while (ptr8 != oldEnd);
			}
			*(int*)((nint)self + 4) = (int)ptr5;
		}
	}

	internal unsafe static void drv(CStandardPageLayoutEngine.CLayoutItem*** _First, CStandardPageLayoutEngine.CLayoutItem*** _Last)
	{
	}

	/// <summary>
	/// Assigns a range of 4-byte items by raw copy. Storage is regrown with dsq only when the count
	/// exceeds capacity, then all bytes are moved to start. No per-item teardown is needed on
	/// shrink; three items give end = start + 12.
	/// </summary>
	internal unsafe static void drw(std.ht* self, CStandardPageLayoutEngine.CLayoutItem** _First, CStandardPageLayoutEngine.CLayoutItem** _Last, std.forward_iterator_tag tag)
	{
		int num = (int)((nint)_Last - (nint)_First);
		uint num2 = (uint)(num >> 2);
		bool flag = num2 > (uint)(*(int*)((nint)self + 8) - *(int*)self >> 2);
		if (flag)
		{
			dsq(self, num2);
		}
		sbyte* value = (sbyte*)*(int*)self;
		uint num3 = (uint)num;
		memmove((void*)value, (void*)_First, num3);
		*(int*)((nint)self + 4) = (int)((nint)value + (int)num3);
	}

	internal unsafe static CStandardPageLayoutEngine.CRibbonItem* drx(CStandardPageLayoutEngine.CRibbonItem* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// Tears down one 8-byte item's field at offset 4; the allocator argument is not used. dsa does
	/// the same for the array at offset 12 of a 24-byte item.
	/// </summary>
	internal unsafe static void dry(std.hx* allocator, CStandardPageLayoutEngine.CRibbonItem* _Ptr)
	{
		dur((ip*)((nint)_Ptr + 4));
	}

	internal unsafe static CStandardPageLayoutEngine.CLayoutInputItem* drz(CStandardPageLayoutEngine.CLayoutInputItem* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static void dsa(std.hz* allocator, CStandardPageLayoutEngine.CLayoutInputItem* _Ptr)
	{
		dpq((std.ht*)((nint)_Ptr + 12));
	}

	/// <summary>
	/// Same pattern as dng for an 8-byte item: teardown through dur, then a release only when bit 0
	/// of flags is set.
	/// </summary>
	internal unsafe static void* dsb(CStandardPageLayoutEngine.CRibbonItem* self, uint flags)
	{
		dur((ip*)((nint)self + 4));
		if ((uint)(flags & 1) != 0)
		{
			delete((void*)self, 8u);
		}
		return (void*)self;
	}

	/// <summary>
	/// The 24-byte item version: dpq on offset 12, then a 24-byte release when bit 0 is set.
	/// </summary>
	internal unsafe static void* dsc(CStandardPageLayoutEngine.CLayoutInputItem* self, uint flags)
	{
		dpq((std.ht*)((nint)self + 12));
		if ((uint)(flags & 1) != 0)
		{
			delete((void*)self, 24u);
		}
		return (void*)self;
	}

	/// <summary>
	/// dsd and dse perform only the teardown half of dsb and dsc, with no release.
	/// </summary>
	internal unsafe static void dsd(CStandardPageLayoutEngine.CRibbonItem* self)
	{
		dur((ip*)((nint)self + 4));
	}

	internal unsafe static void dse(CStandardPageLayoutEngine.CLayoutInputItem* self)
	{
		dpq((std.ht*)((nint)self + 12));
	}

	/// <summary>
	/// Copies the pointer at offset 4 back into offset 0 and returns it, resetting the first
	/// position to the start that dsh recorded.
	/// </summary>
	internal unsafe static CStandardPageLayoutEngine.CLayoutItem** dsf(std.il* self)
	{
		CStandardPageLayoutEngine.CLayoutItem** result = (CStandardPageLayoutEngine.CLayoutItem**)*(int*)((nint)self + 4);
		*(int*)((nint)self + 0) = (int)result;
		return result;
	}

	/// <summary>
	/// This method does nothing.
	/// </summary>
	internal unsafe static void dsg(std.il* self)
	{
	}

	/// <summary>
	/// Records _Dest as both the first and second position and keeps the allocator pointer at
	/// offset 8; dsf later rewinds offset 0 to this saved start.
	/// </summary>
	internal unsafe static std.il* dsh(std.il* self, CStandardPageLayoutEngine.CLayoutItem** _Dest, std.ib* _Al_)
	{
		*(int*)((nint)self + 0) = (int)_Dest;
		*(int*)((nint)self + 4) = (int)_Dest;
		*(int*)((nint)self + 8) = (int)_Al_;
		return self;
	}
}
