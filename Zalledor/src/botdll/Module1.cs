/*
 * Low-level helpers let managed code work with native record, vector, shared-pointer and handler
 * objects by reading and writing their fields at fixed byte offsets, with every pointer held as a
 * 32-bit int. Record objects keep a lazily created 12-byte data block at offset 12. That block's
 * third word is a GCHandle slot that links the native record to its managed
 * CMMVRecordBase_Managed, and GetRecord, IsReadOnly and the other record queries all read through
 * it. The vector helpers treat a container as three words (begin, end, capacity end) over 12-byte
 * elements, and share one size limit and one growth rule. Two-word pointer pairs carry an object
 * pointer and a reference-count block; the move helpers clear the source, so a later
 * ReleaseReference on it does nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using Zalledor.Data.DT.MultiValues;
using Zalledor.Data.DT.MultiValues.Declarations;

internal partial class Module1
{
	/// <summary>
	/// Builds a new managed string from the character pointer that kft returns for the given string
	/// object, so the managed result does not share storage with the native buffer.
	/// </summary>
	internal unsafe static string CSTOSS(ATL.dx* s)
	{
		return new string(Module1.kft((ATL.hu*)s));
	}

	/// <summary>
	/// Gets the object's character pointer through kft and parses it with _wtoi, returning whatever
	/// integer that call produces.
	/// </summary>
	internal unsafe static int _atoi(ATL.dx* s)
	{
		return Module1._wtoi(Module1.kft((ATL.hu*)s));
	}

	internal unsafe static ATL.IAtlStringMgr* GetStringManager()
	{
		return Module1.AfxGetStringManager();
	}

	internal unsafe static IntPtr MacroItemToIntPtr(MACROS.CCommonMacroItemC* ptr)
	{
		return (IntPtr)(void*)ptr;
	}

	/// <summary>
	/// A zero IntPtr maps to a null result pointer. Any other value is narrowed with ToInt32, which
	/// matches the 32-bit pointer storage used throughout this class.
	/// </summary>
	internal unsafe static MACROS.CCommonMacroWynikC* IntPtrToMacroResult(IntPtr intptr)
	{
		if (intptr == System.IntPtr.Zero)
		{
			return null;
		}
		return (MACROS.CCommonMacroWynikC*)intptr.ToInt32();
	}

	internal unsafe static IntPtr MacroResultToIntPtr(MACROS.CCommonMacroWynikC* ptr)
	{
		return (IntPtr)(void*)ptr;
	}

	internal unsafe static void DumpObject(CObject* e, CDumpContext* dc)
	{
	}

	internal unsafe static void AssertObjectValid(CObject* e)
	{
	}

	internal unsafe static void SerializeObject(CObject* e, CArchive* ar)
	{
	}

	internal unsafe static void delete(void* A_0, void* A_1, w.__clr_placement_new_t A_2)
	{
	}

	/// <summary>
	/// Placement form: no memory is allocated, and the caller's _Where address is returned
	/// unchanged for construction in place.
	/// </summary>
	internal unsafe static void* @new(uint __unnamed000, void* _Where, w.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	/// <summary>
	/// Passes the address 4 bytes into the type id, where the code treats a CMyString as embedded,
	/// to kgo.
	/// </summary>
	internal unsafe static void DestroyTypeId(CDTTypeID* e)
	{
		Module1.kgo((CMyString*)((byte*)e + 4));
	}

	internal unsafe static void FreeMemory(void* p)
	{
		Module1.delete(p);
	}

	internal unsafe static void* AllocateMemory(uint nSize)
	{
		return Module1.@new(nSize);
	}

	internal unsafe static void DestroyIteratorBase(std.iv* e)
	{
		Module1.fem((std.jg*)e);
	}

	/// <summary>
	/// Bit 0 of A_0 decides whether the 40-byte object is also freed after kfoo runs; with A_0 = 0
	/// only the cleanup happens. The same pointer is returned either way.
	/// </summary>
	internal unsafe static void* DestroyAndFreeMapHelper(std.iq* e, uint A_0)
	{
		Module1.foo((std.ji*)e);
		if ((A_0 & 1u) != 0u)
		{
			Module1.delete((void*)e, 40u);
		}
		return (void*)e;
	}

	/// <summary>
	/// Builds the 12-byte record data block: two zeroed ints, then a fresh GCHandle slot at offset
	/// 8 that GetManagedData and SetManagedData use later.
	/// </summary>
	internal unsafe static MVV.CMMVRecordBase.CData* ConstructRecordData(MVV.CMMVRecordBase.CData* e)
	{
		*(int*)e = 0;
		*(int*)((byte*)e + 4) = 0;
		Module1.AllocateManagedData((je*)((byte*)e + 8));
		return e;
	}

	/// <summary>
	/// The owner is a single word holding the record pointer stored by ConstructRecordOwner, and
	/// that word is what goes to fbr.
	/// </summary>
	internal unsafe static void ReleaseRecordOwner(MVV.bs.__l2.ir* e)
	{
		Module1.fbr(*(int*)e, true);
	}

	/// <summary>
	/// Stores only the _This pointer. The owner holds no count of its own, so the release helpers
	/// that read it depend on this one word.
	/// </summary>
	internal unsafe static MVV.bs.__l2.ir* ConstructRecordOwner(MVV.bs.__l2.ir* e, MVV.CMMVRecordBase* _This)
	{
		*(int*)e = (int)_This;
		return e;
	}

	/// <summary>
	/// Offset 4 holds the reference-count block pointer. It goes to fof only when it is non-zero,
	/// which makes releasing an empty or moved-from pair a no-op.
	/// </summary>
	internal unsafe static void ReleaseReference(MVV.CMMVRecordC* e)
	{
		uint num = (uint)(*(int*)((byte*)e + 4));
		if (num != 0u)
		{
			Module1.fof(num);
		}
	}

	/// <summary>
	/// Reads the data block pointer at offset 12, steps 8 bytes to its GCHandle slot and returns
	/// the managed object's m_record. This requires EnsureRecordData to have run and the handle
	/// target to be set.
	/// </summary>
	internal unsafe static IDTMVRecord GetRecord(MVV.CMMVRecordBase* e)
	{
		return Module1.GetManagedData((je*)(*(int*)((byte*)e + 12) + 8)).m_record;
	}

	internal unsafe static IDTMVRecordPrivate GetRecordPrivate(MVV.CMMVRecordBase* e)
	{
		// Same lookup as GetRecord, but the as-cast gives null when the record does not implement
		// IDTMVRecordPrivate.
		return Module1.GetManagedData((je*)(*(int*)((byte*)e + 12) + 8)).m_record as IDTMVRecordPrivate;
	}

	internal unsafe static MVV.CMMVRecordBase.CData* GetRecordData(MVV.CMMVRecordBase* e)
	{
		return (MVV.CMMVRecordBase.CData*)(*(int*)((byte*)e + 12));
	}

	/// <summary>
	/// Creates the 12-byte data block only if offset 12 is still zero, so calling it again keeps
	/// the existing block and its managed handle.
	/// </summary>
	internal unsafe static void EnsureRecordData(MVV.CMMVRecordBase* e)
	{
		if (*(int*)((byte*)e + 12) == 0)
		{
			MVV.CMMVRecordBase.CData* ptr = (MVV.CMMVRecordBase.CData*)Module1.@new(12u);
			bool flag = false;
			MVV.CMMVRecordBase.CData* ptr2;
			try
			{
				if (ptr != null)
				{
					*(int*)ptr = 0;
					*(int*)((byte*)ptr + 4) = 0;
					Module1.AllocateManagedData((je*)((byte*)ptr + 8));
					ptr2 = ptr;
				}
				else
				{
					ptr2 = null;
				}
				// The flag is set only after construction finishes. If AllocateManagedData throws,
				// the finally block frees the 12 bytes so the half-built block is not leaked.
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					Module1.delete((void*)ptr, 12u);
				}
			}
			*(int*)((byte*)e + 12) = (int)ptr2;
		}
	}

	/// <summary>
	/// Tears down the block with fau, frees its 12 bytes and zeroes offset 12, so a later
	/// EnsureRecordData builds a fresh block and a second delete call does nothing.
	/// </summary>
	internal unsafe static void DeleteRecordData(MVV.CMMVRecordBase* e)
	{
		uint num = (uint)(*(int*)((byte*)e + 12));
		if (num != 0u)
		{
			MVV.CMMVRecordBase.CData* ptr = (MVV.CMMVRecordBase.CData*)num;
			Module1.fau(ptr);
			Module1.delete((void*)ptr, 12u);
			*(int*)((byte*)e + 12) = 0;
		}
	}

	/// <summary>
	/// Bit 0 of A_0 chooses whether the 12-byte block is freed after fau; fau runs in both cases.
	/// </summary>
	internal unsafe static void* DestroyAndFreeRecordData(MVV.CMMVRecordBase.CData* e, uint A_0)
	{
		Module1.fau(e);
		if ((A_0 & 1u) != 0u)
		{
			Module1.delete((void*)e, 12u);
		}
		return (void*)e;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsReadOnly(MVV.CMMVRecordBase* e)
	{
		// Goes through GetRecordPrivate, so a record that is not IDTMVRecordPrivate gives a null
		// before MapHelper is reached.
		return Module1.GetRecordPrivate(e).MapHelper.IsReadOnly;
	}

	internal unsafe static CMyString* AssignString(CMyString* e, CMyString* A_0)
	{
		Module1.kfy((ATL.dx*)e, (ATL.dx*)A_0);
		return e;
	}

	internal unsafe static void* DestroyAndFreeIteratorBase(std.iv* e, uint A_0)
	{
		Module1.fem((std.jg*)e);
		if ((A_0 & 1u) != 0u)
		{
			Module1.delete((void*)e, 40u);
		}
		return (void*)e;
	}

	internal unsafe static int GetRecordStructureVersion(MVV.CMMVRecordBase* e)
	{
		return Module1.GetManagedData((je*)(*(int*)((byte*)e + 12) + 8)).m_recordStructureVersion;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasMultiValuesRecordId(MVV.CMMVRecordBase* e)
	{
		// True when the map helper carries any MultiValuesRecordID, including 0; only a missing
		// value gives false.
		int? multiValuesRecordID = Module1.GetRecordPrivate(e).MapHelper.MultiValuesRecordID;
		return multiValuesRecordID.HasValue;
	}

	internal static IMVValueDeclaration[] ToDeclarationArray(IEnumerable<IMVValueDeclaration> elems)
	{
		return elems.ToArray<IMVValueDeclaration>();
	}

	/// <summary>
	/// Only this method passes true to fcn; removal and notification pass false. When fcn returns
	/// null, the handler is not added and nothing else happens.
	/// </summary>
	internal unsafe static void AddChangeHandler(MVV.CMMVRecordBase* e, ja* handler)
	{
		iy* ptr = Module1.fcn(e, true);
		if (ptr != null)
		{
			Module1.fdi((jd*)ptr, handler);
		}
	}

	internal unsafe static void RemoveChangeHandler(MVV.CMMVRecordBase* e, ja* handler)
	{
		iy* ptr = Module1.fcn(e, false);
		if (ptr != null)
		{
			Module1.fdh((jd*)ptr, handler);
		}
	}

	/// <summary>
	/// When fcn yields no handler list, the change is not reported and the call returns quietly.
	/// </summary>
	internal unsafe static void NotifyRecordChanged(MVV.CMMVRecordBase* e, MVV.eRecordChangeMode* mode)
	{
		iy* ptr = Module1.fcn(e, false);
		if (ptr != null)
		{
			Module1.fdf(ptr, (MVV.CMMVRecord*)e, mode);
		}
	}

	/// <summary>
	/// Same pattern as the other destroy-and-free helpers, with 20 bytes freed when bit 0 of A_0 is
	/// set.
	/// </summary>
	internal unsafe static void* DestroyAndFreeHandlers(iy* e, uint A_0)
	{
		Module1.fdj((jd*)e);
		if ((A_0 & 1u) != 0u)
		{
			Module1.delete((void*)e, 20u);
		}
		return (void*)e;
	}

	internal unsafe static void DestroyHandlers(iy* e)
	{
		Module1.fdj((jd*)e);
	}

	/// <summary>
	/// The marker's GCHandle slot sits 4 bytes into the data. If the handle's target is null,
	/// nothing is disposed.
	/// </summary>
	internal unsafe static void DisposeBlockOperationsMarker(CBlockOperationsMarkerImpl.CDataImpl* e)
	{
		CBlockOperationsMarkerImpl.CDataImpl* ptr = (CBlockOperationsMarkerImpl.CDataImpl*)((byte*)e + 4);
		if (Module1.GetMarkerHandleTarget((jc*)ptr) != null)
		{
			IDTMapHelperBlockOperationsMarker idtmapHelperBlockOperationsMarker = Module1.GetMarkerHandleTarget((jc*)ptr);
			// The target is detached from the handle before Dispose is called, so the handle no
			// longer refers to the disposed marker and a second call finds null and skips Dispose.
			Module1.SetMarkerHandleTarget((jc*)ptr, null);
			if (idtmapHelperBlockOperationsMarker != null)
			{
				((IDisposable)idtmapHelperBlockOperationsMarker).Dispose();
			}
		}
	}

	internal unsafe static void DestroyBlockOperationsMarkerImpl(CBlockOperationsMarkerImpl* e)
	{
		Module1.kho((MVV.CBlockOperationsMarker*)e);
	}

	internal unsafe static void ReleaseReference(std.jb* e)
	{
		uint num = (uint)(*(int*)((byte*)e + 4));
		if (num != 0u)
		{
			Module1.fof(num);
		}
	}

	[SecuritySafeCritical]
	internal unsafe static IDTMapHelperBlockOperationsMarker GetMarkerHandleTarget(jc* e)
	{
		// Rebuilds the GCHandle from the int stored at e and returns its target cast to the marker
		// interface. The slot must hold a handle from AllocateMarkerHandle that has not been freed
		// yet.
		System.IntPtr intPtr = new System.IntPtr(*(int*)e);
		GCHandle handle = (GCHandle)intPtr;
		return (IDTMapHelperBlockOperationsMarker)handle.Target;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static jc* SetMarkerHandleTarget(jc* e, IDTMapHelperBlockOperationsMarker t)
	{
		System.IntPtr intPtr = new System.IntPtr(*(int*)e);
		GCHandle handle = (GCHandle)intPtr;
		handle.Target = t;
		return e;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void FreeMarkerHandle(jc* e)
	{
		// Frees the handle and zeroes the slot, so the freed handle value does not stay in the
		// native memory.
		System.IntPtr intPtr = new System.IntPtr(*(int*)e);
		GCHandle handle = (GCHandle)intPtr;
		handle.Free();
		*(int*)e = 0;
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal unsafe static jc* AllocateMarkerHandle(jc* e)
	{
		// Allocates a normal handle with a null target and stores its value as an int. The target
		// is filled in later by SetMarkerHandleTarget.
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)e = (int)intPtr.ToPointer();
		return e;
	}

	internal unsafe static iy* ConstructHandlers(iy* e, [MarshalAs(UnmanagedType.U1)] bool threadSafe)
	{
		Module1.feb((jd*)e, threadSafe);
		return e;
	}

	[SecuritySafeCritical]
	internal unsafe static CMMVRecordBase_Managed GetManagedData(je* e)
	{
		// Reads the managed record data from the handle slot with a cast to
		// CMMVRecordBase_Managed. AllocateManagedData must have created the slot first, and it
		// must not yet have been released by FreeManagedData.
		System.IntPtr intPtr = new System.IntPtr(*(int*)e);
		GCHandle handle = (GCHandle)intPtr;
		return (CMMVRecordBase_Managed)handle.Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static je* SetManagedData(je* e, CMMVRecordBase_Managed t)
	{
		System.IntPtr intPtr = new System.IntPtr(*(int*)e);
		GCHandle handle = (GCHandle)intPtr;
		handle.Target = t;
		return e;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeManagedData(je* e)
	{
		System.IntPtr intPtr = new System.IntPtr(*(int*)e);
		GCHandle handle = (GCHandle)intPtr;
		handle.Free();
		*(int*)e = 0;
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal unsafe static je* AllocateManagedData(je* e)
	{
		// Starts with a null target. ConstructRecordData and EnsureRecordData call this to give
		// each new data block its own handle.
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)e = (int)intPtr.ToPointer();
		return e;
	}

	internal unsafe static void ReleaseReference(std.jf* e)
	{
		uint num = (uint)(*(int*)((byte*)e + 4));
		if (num != 0u)
		{
			Module1.fof(num);
		}
	}

	internal unsafe static void DestroyContainer(std.jg* e)
	{
		Module1.fem(e);
	}

	/// <summary>
	/// An iterator is one element pointer, so advancing adds the 12-byte element size; three steps
	/// from begin land 36 bytes further on.
	/// </summary>
	internal unsafe static std.jj* AdvanceIterator(std.jj* e)
	{
		*(int*)e = *(int*)e + 12;
		return e;
	}

	internal unsafe static ja* DereferenceIterator(std.jj* e)
	{
		return (ja*)(*(int*)e);
	}

	internal unsafe static ja* IteratorArrow(std.jj* e)
	{
		return (ja*)(*(int*)e);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IteratorsDiffer(std.iz* e, std.iz* _Right)
	{
		// The equality test is negated twice over, so the result is true exactly when the two
		// stored pointers differ.
		return (byte)((byte)((*(int*)e == *(int*)_Right) ? 1 : 0) == 0 ? 1 : 0) != 0;
	}

	internal unsafe static void ReleaseReference(std.jk* e)
	{
		uint num = (uint)(*(int*)((byte*)e + 4));
		if (num != 0u)
		{
			Module1.fof(num);
		}
	}

	internal unsafe static uint GetVectorSize(std.jl* e)
	{
		// Bytes between begin (offset 0) and end (offset 4), divided by the 12-byte element size:
		// a 36-byte span gives 3 elements.
		return (uint)((*(int*)((byte*)e + 4) - *(int*)e) / 12);
	}

	internal unsafe static std.jj* GetVectorEnd(std.jl* e, std.jj* f)
	{
		*(int*)f = *(int*)((byte*)e + 4);
		return f;
	}

	internal unsafe static std.jj* GetVectorBegin(std.jl* e, std.jj* f)
	{
		*(int*)f = *(int*)e;
		return f;
	}

	/// <summary>
	/// If end (offset 4) has not reached capacity end (offset 8), there is room and fei receives
	/// the value. Otherwise fga receives the current end position along with it.
	/// </summary>
	internal unsafe static void PushBack(std.jl* e, ja* _Val)
	{
		uint num = (uint)(*(int*)((byte*)e + 4));
		if ((int)num != *(int*)((byte*)e + 8))
		{
			Module1.fei(e, _Val);
			return;
		}
		Module1.fga(e, num, _Val);
	}

	/// <summary>
	/// Takes the same two paths as PushBack: fei when spare capacity remains, fga with the end
	/// position when the vector is full.
	/// </summary>
	internal unsafe static void EmplaceBack(std.jl* e, ja* f)
	{
		uint num = (uint)(*(int*)((byte*)e + 4));
		if ((int)num != *(int*)((byte*)e + 8))
		{
			Module1.fei(e, f);
			return;
		}
		Module1.fga(e, num, f);
	}

	internal unsafe static void FreeVector(std.jl* e)
	{
		Module1.ffa((void*)e);
	}

	/// <summary>
	/// Offset 36 of this container holds a pointer to its contained object. Zero means none, as
	/// HasNoContained and ClearContained assume.
	/// </summary>
	internal unsafe static std.jm* GetContainedPointer(std.jg* e)
	{
		return (std.jm*)(*(int*)((byte*)e + 36));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasNoContained(std.jg* e)
	{
		return (byte)((*(int*)((byte*)e + 36) == 0) ? 1 : 0) != 0;
	}

	internal unsafe static std.jg* ClearContained(std.jg* e)
	{
		*(int*)((byte*)e + 36) = 0;
		return e;
	}

	internal unsafe static void ReleaseReference(std.jn* e)
	{
		uint num = (uint)(*(int*)((byte*)e + 4));
		if (num != 0u)
		{
			Module1.fof(num);
		}
	}

	internal unsafe static std.jj* ConstructIterator(std.jj* e, ja* A_0, std._Container_base0* A_1)
	{
		*(int*)e = (int)A_0;
		return e;
	}

	internal unsafe static void FreeBuffer(std.jp* e)
	{
		uint num = (uint)(*(int*)e);
		if (num != 0u)
		{
			Module1.ffa((void*)num);
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IteratorsEqual(std.iz* e, std.iz* _Right)
	{
		return (byte)((*(int*)e == *(int*)_Right) ? 1 : 0) != 0;
	}

	internal unsafe static std.iz* AdvanceIterator(std.iz* e)
	{
		*(int*)e = *(int*)e + 12;
		return e;
	}

	internal unsafe static ja* DereferenceIterator(std.iz* e)
	{
		return (ja*)(*(int*)e);
	}

	internal unsafe static std.iz* ConstructIterator(std.iz* e, ja* _Parg, std._Container_base0* _Pvector)
	{
		*(int*)e = (int)_Parg;
		return e;
	}

	internal unsafe static std.jq* GetVectorAllocator(std.jl* e)
	{
		return (std.jq*)e;
	}

	internal unsafe static std.jq* GetVectorAllocatorConst(std.jl* e)
	{
		return (std.jq*)e;
	}

	internal unsafe static void OrphanRange(std.jl* e, ja* A_0, ja* A_1)
	{
	}

	internal unsafe static void BuyCapacity(std.jl* e, uint _Newcapacity)
	{
		ja* ptr = Module1.AllocateElements((std.jq*)e, _Newcapacity);
		*(int*)e = (int)ptr;
		*(int*)((byte*)e + 4) = (int)ptr;
		*(int*)((byte*)e + 8) = (int)_Newcapacity * 12 + (int)ptr;
	}

	internal unsafe static std.jl* InitializeVector(std.jl* e)
	{
		*(int*)e = 0;
		*(int*)((byte*)e + 4) = 0;
		*(int*)((byte*)e + 8) = 0;
		return e;
	}

	internal unsafe static std.jq* CopyAllocator(std.jq* e, std.jq* _Al)
	{
		return e;
	}

	internal unsafe static void SetContained(std.jg* e, std.jm* _Ptr)
	{
		*(int*)((byte*)e + 36) = (int)_Ptr;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsContainedLocal(std.jg* e)
	{
		// True when the stored pointer at offset 36 is the container's own address, meaning the
		// contained object lives inside the container itself.
		return (byte)((*(int*)((byte*)e + 36) == (int)e) ? 1 : 0) != 0;
	}

	internal unsafe static void CheckCompatible(std.iz* e, std.iz* _Right)
	{
	}

	internal unsafe static std.jq* GetPairAllocator(std.js* e)
	{
		return (std.jq*)e;
	}

	internal unsafe static std.jq* GetPairAllocatorConst(std.js* e)
	{
		return (std.jq*)e;
	}

	/// <summary>
	/// 357913941 is the largest count whose byte size, times 12, still fits in 32 bits (357913941 ×
	/// 12 = 4294967292). Above it, flb is called before any size is computed.
	/// </summary>
	internal unsafe static ja* AllocateElements(std.jq* e, uint _Count)
	{
		if (_Count > 357913941u)
		{
			Module1.flb();
		}
		uint num = _Count * 12u;
		void* h;
		// Requests of 4096 bytes or more go to flc; smaller ones go to @new. For example, 100
		// elements need 1200 bytes and take the @new path, while 400 need 4800 and go to flc.
		if (num >= 4096u)
		{
			h = Module1.flc(num);
		}
		else if (num != 0u)
		{
			h = Module1.@new(num);
		}
		else
		{
			// A zero count allocates nothing and yields null, so an empty vector's begin pointer
			// can stay null.
			h = null;
		}
		return (ja*)h;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasAnyFlag(DTMapFlags* x, DTMapFlags* y)
	{
		int result;
		// True when the two flag words share at least one bit: 0x1 against 0x3 gives 0x1, which is
		// true, while 0x4 against 0x3 gives 0, which is false.
		if ((*(int*)x & *(int*)y) == 0)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return (byte)result != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasContainedObject(std.iv* _Other, void* __unnamed001)
	{
		return (byte)((((byte)((*(int*)((byte*)_Other + 36) == 0) ? 1 : 0)) == 0) ? 1 : 0) != 0;
	}

	internal unsafe static NMV.CMVInfoC* ForwardInfo(NMV.CMVInfoC* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.jv* ForwardProxy(std.jv* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Calls fgl on each 12-byte element from _First up to _Last, placing the results at _Dest. It
	/// returns the address just past the last destination, or _Dest unchanged when the range is
	/// empty.
	/// </summary>
	internal unsafe static ja* UninitializedMove(ja* _First, ja* _Last, ja* _Dest)
	{
		if (_First != _Last)
		{
			do
			{
				Module1.fgl(_Dest, _First);
				_Dest = (ja*)((byte*)_Dest + 12);
				_First = (ja*)((byte*)_First + 12);
			}
			while (_First != _Last);
		}
		return _Dest;
	}

	internal unsafe static ja* UnfancyElement(ja* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static ja* ForwardElement(ja* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// The allocator argument is ignored and the three vector words start as zero, so size and
	/// capacity are both 0.
	/// </summary>
	internal unsafe static std.js* ConstructCompressedPair(std.js* e, std._One_then_variadic_args_t __unnamed000, std.jq* _Val1)
	{
		*(int*)e = 0;
		*(int*)((byte*)e + 4) = 0;
		*(int*)((byte*)e + 8) = 0;
		return e;
	}

	internal unsafe static ja* MoveRange(std.jl* e, ja* _First, ja* _Last, ja* _Dest)
	{
		return Module1.fhx(_First, _Last, _Dest, (std.jq*)e);
	}

	internal unsafe static std.js* ConstructCompressedPair(std.js* e, std._Zero_then_variadic_args_t A_0)
	{
		*(int*)e = 0;
		*(int*)((byte*)e + 4) = 0;
		*(int*)((byte*)e + 8) = 0;
		return e;
	}

	internal unsafe static std.jb* ClearPointerPair(std.jb* e)
	{
		*(int*)e = 0;
		*(int*)((byte*)e + 4) = 0;
		return e;
	}

	internal unsafe static std.jk* ClearPointerPair(std.jk* e)
	{
		*(int*)e = 0;
		*(int*)((byte*)e + 4) = 0;
		return e;
	}

	internal unsafe static void ReleaseReference(std.jy* e)
	{
		uint num = (uint)(*(int*)((byte*)e + 4));
		if (num != 0u)
		{
			Module1.fof(num);
		}
	}

	/// <summary>
	/// Copies the object and count pointers, then zeroes the source. Ownership passes to e, and
	/// releasing the source afterwards finds zero at offset 4 and skips fof.
	/// </summary>
	internal unsafe static std.jb* MovePointerPair(std.jb* e, std.jb* _Right)
	{
		*(int*)e = *(int*)_Right;
		*(int*)((byte*)e + 4) = *(int*)((byte*)_Right + 4);
		*(int*)_Right = 0;
		*(int*)((byte*)_Right + 4) = 0;
		return e;
	}

	internal unsafe static std.jv* ClearContainerProxy(std.jv* e)
	{
		*(int*)e = 0;
		*(int*)((byte*)e + 4) = 0;
		*(int*)((byte*)e + 8) = 0;
		return e;
	}

	/// <summary>
	/// The current capacity is taken from capacity end minus begin, in 12-byte elements, and grown
	/// by half. A capacity of 10 becomes 15; a requested size of 20 wins over 15.
	/// </summary>
	internal unsafe static uint CalculateGrowth(std.jl* e, uint _Newsize)
	{
		uint num = (uint)((*(int*)((byte*)e + 8) - *(int*)e) / 12);
		// Written as a subtraction so that capacity plus half of it cannot wrap past 32 bits.
		// Capacities this large are clamped to the 357913941 maximum.
		if (num > 357913941u - (num >> 1))
		{
			return 357913941u;
		}
		uint num2 = (num >> 1) + num;
		uint num3;
		if (num2 >= _Newsize)
		{
			num3 = num2;
		}
		else
		{
			num3 = _Newsize;
		}
		return num3;
	}

	internal unsafe static void MoveRangeIfNoexcept(std.jl* e, ja* _First, ja* _Last, ja* _Dest)
	{
		Module1.fhx(_First, _Last, _Dest, (std.jq*)e);
	}

	internal unsafe static ja* CopyRange(std.jl* e, ja* _First, ja* _Last, ja* _Dest)
	{
		return Module1.fib(_First, _Last, _Dest, (std.jq*)e);
	}

	internal unsafe static uint MaxSize(std.jl* e)
	{
		return 357913941u;
	}

	internal unsafe static std.jq* ForwardAllocator(std.jq* e)
	{
		return e;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsContainedSet(std.iv* e)
	{
		return (byte)((((byte)((*(int*)((byte*)e + 36) == 0) ? 1 : 0)) == 0) ? 1 : 0) != 0;
	}

	/// <summary>
	/// Swaps both words of the two pairs, so each side takes over the other's object and count
	/// block without touching any reference count.
	/// </summary>
	internal unsafe static void SwapPointerPair(std.jh* e, std.jh* _Other)
	{
		int pointer = *(int*)e;
		*(int*)e = *(int*)_Other;
		*(int*)_Other = pointer;
		int counter = *(int*)((byte*)e + 4);
		*(int*)((byte*)e + 4) = *(int*)((byte*)_Other + 4);
		*(int*)((byte*)_Other + 4) = counter;
	}

	internal unsafe static void ReleaseReference(std.jh* e)
	{
		uint num = (uint)(*(int*)((byte*)e + 4));
		if (num != 0u)
		{
			Module1.fof(num);
		}
	}

	internal unsafe static void ReleaseReference(std.jz* e)
	{
		uint num = (uint)(*(int*)((byte*)e + 4));
		if (num != 0u)
		{
			Module1.fof(num);
		}
	}

	internal unsafe static void MoveRangeIfNoexcept(std.jl* e, ja* _First, ja* _Last, ja* _Dest, std.er __unnamed003)
	{
		Module1.fhx(_First, _Last, _Dest, (std.jq*)e);
	}

	/// <summary>
	/// Uses capacity end instead of end, so for a vector built by BuyCapacity(4) this returns 4
	/// even while it holds no elements.
	/// </summary>
	internal unsafe static uint GetVectorCapacity(std.jl* e)
	{
		return (uint)((*(int*)((byte*)e + 8) - *(int*)e) / 12);
	}

	internal unsafe static uint MaxSize(std.jq* A_0)
	{
		return 357913941u;
	}

	internal unsafe static void SwapPointerPair(std.jo* e, std.jo* _Right)
	{
		int pointer = *(int*)e;
		*(int*)e = *(int*)_Right;
		*(int*)_Right = pointer;
		int counter = *(int*)((byte*)e + 4);
		*(int*)((byte*)e + 4) = *(int*)((byte*)_Right + 4);
		*(int*)((byte*)_Right + 4) = counter;
	}

	internal unsafe static void ReleaseReference(std.jo* e)
	{
		uint num = (uint)(*(int*)((byte*)e + 4));
		if (num != 0u)
		{
			Module1.fof(num);
		}
	}

	/// <summary>
	/// Moves a jb pair into a jh pair with the same two-word layout and clears the jb source, as in
	/// the same-type moves.
	/// </summary>
	internal unsafe static std.jh* MovePointerPair(std.jh* e, std.jb* _Right)
	{
		*(int*)e = *(int*)_Right;
		*(int*)((byte*)e + 4) = *(int*)((byte*)_Right + 4);
		*(int*)_Right = 0;
		*(int*)((byte*)_Right + 4) = 0;
		return e;
	}

	internal unsafe static MVV.bs.__l2.ir* ForwardRecordOwner(MVV.bs.__l2.ir* _Arg)
	{
		return _Arg;
	}

	internal unsafe static MVV.CMMVRecordBase* GetStoredRecord(std.jy* e)
	{
		return (MVV.CMMVRecordBase*)(*(int*)e);
	}

	internal static ref IDTMapHelperBlockOperationsMarker ForwardMarker(ref IDTMapHelperBlockOperationsMarker _Arg)
	{
		return ref _Arg;
	}

	internal unsafe static CBlockOperationsMarkerImpl.CDataImpl* ForwardBlockMarkerData(CBlockOperationsMarkerImpl.CDataImpl* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Stores the object pointer and the count block as given, without adjusting any count, so the
	/// caller hands over its reference.
	/// </summary>
	internal unsafe static void SetPointerPair(std.jb* e, CBlockOperationsMarkerImpl.CDataImpl* _Px, std._Ref_count_base* _Rx)
	{
		*(int*)e = (int)_Px;
		*(int*)((byte*)e + 4) = (int)_Rx;
	}

	internal unsafe static std.jb* ForwardSharedPointer(std.jb* _Arg)
	{
		return _Arg;
	}

	internal unsafe static ja* UnwrapElement(ja* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void* ElementToVoid(ja* _It)
	{
		return (void*)_It;
	}

	internal unsafe static std.jq* MoveAllocator(std.jq* _Arg)
	{
		return _Arg;
	}

	internal unsafe static ja* DereferenceElementPointer(ja** _It)
	{
		return (ja*)(*(int*)_It);
	}

	internal unsafe static void MovePointerPair(std.jk* e, std.jk* _Right)
	{
		*(int*)e = *(int*)_Right;
		*(int*)((byte*)e + 4) = *(int*)((byte*)_Right + 4);
		*(int*)_Right = 0;
		*(int*)((byte*)_Right + 4) = 0;
	}

	internal unsafe static void SwapPointers(MVV.CBlockOperationsMarker.CData** _Left, MVV.CBlockOperationsMarker.CData** _Right)
	{
		int num = *(int*)_Left;
		*(int*)_Left = *(int*)_Right;
		*(int*)_Right = num;
	}

	internal unsafe static std.jo* ClearPointerPair(std.jo* e)
	{
		*(int*)e = 0;
		*(int*)((byte*)e + 4) = 0;
		return e;
	}

	internal unsafe static std.jy* ClearPointerPair(std.jy* e)
	{
		*(int*)e = 0;
		*(int*)((byte*)e + 4) = 0;
		return e;
	}

	internal unsafe static std.jz* ClearPointerPair(std.jz* e)
	{
		*(int*)e = 0;
		*(int*)((byte*)e + 4) = 0;
		return e;
	}

	internal unsafe static std.jn* ClearPointerPair(std.jn* e)
	{
		*(int*)e = 0;
		*(int*)((byte*)e + 4) = 0;
		return e;
	}

	/// <summary>
	/// Collapses the range by setting its start to its current end, so nothing is left to undo, and
	/// returns that end.
	/// </summary>
	internal unsafe static ja* ReleaseBackout(std.kb* e)
	{
		int num = *(int*)((byte*)e + 4);
		*(int*)e = num;
		return (ja*)num;
	}

	/// <summary>
	/// Start and end both begin at _Dest, so the range being tracked is empty; the allocator
	/// pointer is kept at offset 8.
	/// </summary>
	internal unsafe static std.kb* ConstructBackout(std.kb* e, ja* _Dest, std.jq* _Al_)
	{
		*(int*)e = (int)_Dest;
		*(int*)((byte*)e + 4) = (int)_Dest;
		*(int*)((byte*)e + 8) = (int)_Al_;
		return e;
	}

	/// <summary>
	/// The stored record begins 12 bytes into this object, and that address is what kii receives.
	/// </summary>
	internal unsafe static void DestroyStoredRecord(std.kc* e)
	{
		Module1.kii((MVV.CMMVRecordBase*)((byte*)e + 12));
	}

	/// <summary>
	/// Frees the 8-byte storage only when _Dealloc is true; otherwise it returns without doing
	/// anything.
	/// </summary>
	internal unsafe static void DeleteFunctionStorage(std.ke* e, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
	{
		if (_Dealloc)
		{
			Module1.delete((void*)e, 8u);
		}
	}

	/// <summary>
	/// The stored owner word sits 4 bytes in, and DestroyFunctionStorage reads the same offset.
	/// </summary>
	internal unsafe static void* GetFunctionStorage(std.ke* e)
	{
		return (void*)((byte*)e + 4);
	}

	internal unsafe static void DestroyFunctionStorage(std.ke* e)
	{
		Module1.fbr(*(int*)((byte*)e + 4), true);
	}

	internal unsafe static std.jy* MovePointerPair(std.jy* e, std.jy* _Right)
	{
		*(int*)e = *(int*)_Right;
		*(int*)((byte*)e + 4) = *(int*)((byte*)_Right + 4);
		*(int*)_Right = 0;
		*(int*)((byte*)_Right + 4) = 0;
		return e;
	}

	internal unsafe static MVV.CMMVRecordBase* GetStoredRecord(std.jz* e)
	{
		return (MVV.CMMVRecordBase*)(*(int*)e);
	}

	internal unsafe static void SwapPointerPair(std.ka* e, std.ka* _Other)
	{
		int pointer = *(int*)e;
		*(int*)e = *(int*)_Other;
		*(int*)_Other = pointer;
		int counter = *(int*)((byte*)e + 4);
		*(int*)((byte*)e + 4) = *(int*)((byte*)_Other + 4);
		*(int*)((byte*)_Other + 4) = counter;
	}

	/// <summary>
	/// The ka pair is handed to fix as if it were a jn pair, relying on their two words being laid
	/// out the same way.
	/// </summary>
	internal unsafe static void ResetRecordPointer(std.ka* e)
	{
		Module1.fix((std.jn*)e);
	}

	internal unsafe static void SwapPointerPair(std.jn* e, std.jn* _Right)
	{
		int pointer = *(int*)e;
		*(int*)e = *(int*)_Right;
		*(int*)_Right = pointer;
		int counter = *(int*)((byte*)e + 4);
		*(int*)((byte*)e + 4) = *(int*)((byte*)_Right + 4);
		*(int*)((byte*)_Right + 4) = counter;
	}

	internal unsafe static void MovePointerPair(std.jo* e, std.jk* _Right)
	{
		*(int*)e = *(int*)_Right;
		*(int*)((byte*)e + 4) = *(int*)((byte*)_Right + 4);
		*(int*)_Right = 0;
		*(int*)((byte*)_Right + 4) = 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsCallable(MVV.bs.__l2.ir* _Arg)
	{
		return true;
	}

	internal unsafe static MVV.bs.__l2.ir* UnwrapRecordOwner(MVV.bs.__l2.ir* _Arg)
	{
		return _Arg;
	}

	internal static ref IDTMVRecord ForwardRecord(ref IDTMVRecord _Arg)
	{
		return ref _Arg;
	}

	internal unsafe static MVV.CMMVRecordBase* ForwardRecordBase(MVV.CMMVRecordBase* _Val)
	{
		return _Val;
	}

	internal unsafe static void SetPointerPair(std.jy* e, MVV.CMMVRecordBase* _Px, std._Ref_count_base* _Rx)
	{
		*(int*)e = (int)_Px;
		*(int*)((byte*)e + 4) = (int)_Rx;
	}

	internal unsafe static MVV.CBlockOperationsMarker.CData** ForwardMarkerDataPointer(MVV.CBlockOperationsMarker.CData** _Arg)
	{
		return _Arg;
	}

	internal unsafe static void DestroyRecordBase(MVV.CMMVRecordBase* _Obj)
	{
		Module1.kii(_Obj);
	}

	internal unsafe static MVV.bs.__l2.ir* MoveRecordOwner(MVV.bs.__l2.ir* _Val)
	{
		return _Val;
	}

	internal unsafe static void DeleteRecordOwner(MVV.bs.__l2.ir* _Func)
	{
		Module1.fbr(*(int*)_Func, true);
	}

	internal unsafe static std.jy* ForwardRecordPointerPair(std.jy* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void MovePointerPair(std.jz* e, std.jz* _Right)
	{
		*(int*)e = *(int*)_Right;
		*(int*)((byte*)e + 4) = *(int*)((byte*)_Right + 4);
		*(int*)_Right = 0;
		*(int*)((byte*)_Right + 4) = 0;
	}

	/// <summary>
	/// Swaps the two record pointers in place; no memory is allocated or released.
	/// </summary>
	internal unsafe static void SwapPointers(MVV.CMMVRecord** _Left, MVV.CMMVRecord** _Right)
	{
		int num = *(int*)_Left;
		*(int*)_Left = *(int*)_Right;
		*(int*)_Right = num;
	}

	/// <summary>
	/// Runs kii on the record and, when bit 0 of A_0 is set, frees its 20 bytes.
	/// </summary>
	internal unsafe static void* DestroyAndFreeRecordBase(MVV.CMMVRecordBase* e, uint A_0)
	{
		Module1.kii(e);
		if ((A_0 & 1u) != 0u)
		{
			Module1.delete((void*)e, 20u);
		}
		return (void*)e;
	}

	/// <summary>
	/// Passes the record interface from the ref argument to fav together with the native record.
	/// </summary>
	internal unsafe static void ApplyRecord(MVV.CMMVRecordBase* _Obj, ref IDTMVRecord e)
	{
		Module1.fav(_Obj, e);
	}

	internal unsafe static void* BlockMarkerDataToVoid(CBlockOperationsMarkerImpl.CDataImpl* _It)
	{
		return (void*)_It;
	}

	internal unsafe static ja* MoveElement(ja* _Arg)
	{
		return _Arg;
	}

	internal unsafe static ja* AddressOfElement(ja* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Sends the record pointer in the owner's single word to fbr, as ReleaseRecordOwner and
	/// DeleteRecordOwner also do.
	/// </summary>
	internal unsafe static void DestroyRecordOwner(MVV.bs.__l2.ir* _Obj)
	{
		Module1.fbr(*(int*)_Obj, true);
	}
}
