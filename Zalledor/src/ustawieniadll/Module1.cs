/*
 * Small static helpers that work on native objects by reading and writing fields at fixed byte
 * offsets, with 4-byte pointers and counts. They cover reference-count slot selection,
 * pointer-pair swaps and moves, and GCHandle slots. The GCHandle slot lifecycle is ebb to
 * allocate, ebr to set the target and ebc to free. Destructor-style methods (dvf, eaa, eae, eas)
 * run cleanup first and free the block only when bit 0 of flags is set. Element arrays are
 * serialized in bounded chunks, and CRT error codes are turned into MFC exceptions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using Zalledor.Logic.Functions.Dokumenty.NumeracjaDokumentow;

namespace ustawieniadll;

internal partial class Module1
{
	internal unsafe static CRuntimeClass* duj()
	{
		return fnp();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool duq(CPluginFunctionListNQ* c, CJRAPORT.CSQLQueryCreatorColumnData* pColData)
	{
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool dur(CPluginFunctionListNQ* c, CJRAPORT.CSQLQueryCreatorColumnData* pColData)
	{
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool dut(CPluginFunctionListNQ* c, CJRAPORT.CSQLQueryCreatorColumnData* pColData)
	{
		// Reinterprets c as a CSQLQueryCreator at the same address, so fmv reads the plugin list's
		// memory through that layout; dwe does the same for CPluginsListNQ.
		return fmv((CJRAPORT.CSQLQueryCreator*)c, pColData);
	}

	internal unsafe static void dux(CObject* c, CDumpContext* dc)
	{
	}

	internal unsafe static void duy(CObject* c)
	{
	}

	internal unsafe static void duz(CObject* c, CArchive* ar)
	{
	}

	internal unsafe static int* dvb(hy* c)
	{
		// Uses the counter pointer stored at offset 8 when it is set; otherwise returns the
		// address of the inline int at offset 4. For example, a null slot at offset 8 yields c +
		// 4.
		int* externalRefs = *(int**)((nint)c + 8);
		if (externalRefs != null)
		{
			return externalRefs;
		}
		return (int*)((nint)c + 4);
	}

	internal unsafe static void dve(hy* c)
	{
		dvg(c);
	}

	/// <summary>
	/// Cleanup runs before any free, and c is returned even when it has been freed, so a caller
	/// passing flags with bit 0 set must not dereference the result.
	/// </summary>
	internal unsafe static void* dvf(hy* c, uint flags)
	{
		dvg(c);
		if ((flags & 1) != 0)
		{
			delete(c, 16u);
		}
		return c;
	}

	internal unsafe static void dvi(hw* c)
	{
		dvh((hy**)((nint)c + 4), c);
	}

	internal unsafe static string CSTOSS(ATL.dr* s)
	{
		// new string(char*) copies characters up to the terminating null, so the result stays
		// valid after s changes.
		return new string(fmt((ATL.hu*)s));
	}

	internal unsafe static void* dvq(uint nSize)
	{
		return @new(nSize);
	}

	internal unsafe static ATL.IAtlStringMgr* dvr()
	{
		return AfxGetStringManager();
	}

	internal unsafe static void delete(void* pointer, void* place, ah.__clr_placement_new_t tag)
	{
	}

	/// <summary>
	/// Placement form: nothing is allocated and _Where comes back unchanged; the matching delete is
	/// empty because the caller owns that memory.
	/// </summary>
	internal unsafe static void* @new(uint size, void* _Where, ah.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal unsafe static void dvs(CDataNC* c)
	{
		fnk((CDataNCBase*)c);
	}

	internal unsafe static void dvt(void* p)
	{
		delete(p);
	}

	internal unsafe static CRuntimeClass* dvu()
	{
		return fnp();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool dwb(CPluginsListNQ* c, CJRAPORT.CSQLQueryCreatorColumnData* pColData)
	{
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool dwc(CPluginsListNQ* c, CJRAPORT.CSQLQueryCreatorColumnData* pColData)
	{
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool dwe(CPluginsListNQ* c, CJRAPORT.CSQLQueryCreatorColumnData* pColData)
	{
		return fmv((CJRAPORT.CSQLQueryCreator*)c, pColData);
	}

	internal unsafe static void delete(void* pointer, void* place, ag.__clr_placement_new_t tag)
	{
	}

	internal unsafe static void* @new(uint size, void* _Where, ag.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal unsafe static CRuntimeClass* dwi()
	{
		return fpw();
	}

	internal unsafe static void dwo(CUstawieniaDokumentow_Base* c, CDDXMacro* ddx, CDataExchange* pDX)
	{
		fpr((CCommonDialogEvents*)c, ddx, pDX);
	}

	internal unsafe static AFX_MSGMAP* dwp(CUstawieniaDokumentow_Base* c)
	{
		return dwq();
	}

	internal unsafe static CNStringMap* dwu(CUstawieniaDokumentow_Base* c)
	{
		// Passes the address of the map embedded at offset 920, not a copy, and returns fpj's
		// result; dwv ignores c and passes its argument straight to fpj.
		return fpj((CNStringMap*)((nint)c + 920));
	}

	internal unsafe static void dwv(CUstawieniaDokumentow_Base* c, CNStringMap* old)
	{
		fpj(old);
	}

	internal unsafe static void dwy(CUstawieniaDokumentow_Base* c, ATL.dr* tr_rodzaj)
	{
		// The target is the string stored at offset 928 of c.
		fng((ATL.dr*)((nint)c + 928), tr_rodzaj);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool dxb(CUstawieniaDokumentow_Base* c, ATL.dr* fName)
	{
		return false;
	}

	internal unsafe static void dxc(CUstawieniaDokumentow_Base* c, ATL.dr* defValueKey, ATL.dr* dtKey)
	{
		dwt(c, defValueKey, dtKey);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool dxh(CUstawieniaDokumentow_Base* c, int kierunek)
	{
		return true;
	}

	internal unsafe static void dxj(CUstawieniaDokumentow_Base* c, ATL.dr* text)
	{
		// Clipboard.SetText throws on an empty string and needs an STA thread, so empty text or a
		// call from another thread apartment raises an exception.
		Clipboard.SetText(new string(fmt((ATL.hu*)text)));
	}

	internal unsafe static int dxn(io* c)
	{
		return *(int*)((nint)c + 8);
	}

	internal unsafe static CMyRadioButton** dxo(io* c, int nIndex)
	{
		// The valid range is 0 to count-1, with the count at offset 8 and the element buffer
		// pointer at offset 4. With count 3, index 2 returns the third slot's address and index 3
		// takes the exception path; dxp is identical.
		if (nIndex >= 0 && nIndex < *(int*)((nint)c + 8))
		{
			return *(CMyRadioButton***)((nint)c + 4) + nIndex;
		}
		AfxThrowInvalidArgException();
		return null;
	}

	internal unsafe static CMyRadioButton** dxp(io* c, int nIndex)
	{
		if (nIndex >= 0 && nIndex < *(int*)((nint)c + 8))
		{
			return *(CMyRadioButton***)((nint)c + 4) + nIndex;
		}
		AfxThrowInvalidArgException();
		return null;
	}

	internal unsafe static int dyb(CDialog* c, uint nIDTemplate, CWnd* pParentWnd)
	{
		return dyb(c, (ushort)nIDTemplate, pParentWnd);
	}

	internal unsafe static void dyc(CWnd* c)
	{
		// The window handle lives at offset 32; EnableWindow with 1 enables the window and dyd
		// passes 0 to disable it.
		EnableWindow(*(HWND__**)((nint)c + 32), 1);
	}

	internal unsafe static void dyd(CWnd* c)
	{
		EnableWindow(*(HWND__**)((nint)c + 32), 0);
	}

	internal unsafe static CObject* dye(CObject* c)
	{
		return c;
	}

	internal static int AfxCrtErrorCheck(int error)
	{
		// Codes 0 and 80 pass through unchanged and 12 raises a memory exception; 22, 34 and every
		// other code raise an invalid-argument exception.
		switch (error)
		{
		case 12:
			AfxThrowMemoryException();
			break;
		case 22:
		case 34:
			AfxThrowInvalidArgException();
			break;
		default:
			AfxThrowInvalidArgException();
			break;
		case 0:
		case 80:
			break;
		}
		return error;
	}

	internal unsafe static void dyg(void* _S1, uint _S1max, void* _S2, uint _N)
	{
		// Applies the same code-to-exception mapping as AfxCrtErrorCheck to dyu's result, which is
		// then discarded.
		switch (dyu(_S1, _S1max, _S2, _N))
		{
		case 12:
			AfxThrowMemoryException();
			break;
		case 22:
		case 34:
			AfxThrowInvalidArgException();
			break;
		default:
			AfxThrowInvalidArgException();
			break;
		case 0:
		case 80:
			break;
		}
	}

	internal unsafe static void* @new(uint _Size, void* _Where)
	{
		return _Where;
	}

	internal unsafe static int dyi(CArchive* c)
	{
		// Returns 1 when bit 0 of the int at offset 24 is clear and 0 when it is set. For example,
		// 4 gives 1 and 5 gives 0.
		return ~*(int*)((nint)c + 24) & 1;
	}

	internal unsafe static void dyj(CArchive* c, void* lpBuf, uint nCount)
	{
		// Any short count from foj, even by one byte, raises the archive exception with arguments
		// 3 and 0.
		if (foj(c, lpBuf, nCount) != nCount)
		{
			AfxThrowArchiveException(3, 0);
		}
	}

	internal unsafe static void dyk(CArchive* ar, CMyRadioButton** pElements, int nCount)
	{
		// A null buffer is accepted only with a zero count, in which case nothing is transferred.
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		if ((*(int*)((nint)ar + 24) & 1) != 0)
		{
			uint remaining = (uint)nCount;
			CMyRadioButton** current = pElements;
			if (remaining > 0)
			{
				while (true)
				{
					// Chunks are capped at 536870911 elements so that chunk*4 (at most 2147483644
					// bytes) fits in the uint byte count. For example, 10 elements go as one
					// 40-byte chunk.
					int chunkSize = ((remaining >= 536870911) ? 536870911 : ((int)remaining));
					uint chunk = (uint)chunkSize;
					// With bit 0 set, every chunk must transfer exactly chunk*4 bytes; the first
					// short chunk leaves the loop and reaches the archive exception.
					if (foj(ar, current, chunk * 4u) != chunk * 4u)
					{
						break;
					}
					remaining -= chunk;
					// Advances by bytes, treating each element as 4 bytes wide.
					current = (CMyRadioButton**)(chunk * 4u + (nint)current);
					if (remaining <= 0)
					{
						return;
					}
				}
				AfxThrowArchiveException(3, 0);
			}
		}
		else
		{
			uint remaining = (uint)nCount;
			CMyRadioButton** current = pElements;
			if (remaining > 0)
			{
				do
				{
					int chunkSize = ((remaining >= 536870911) ? 536870911 : ((int)remaining));
					uint chunk = (uint)chunkSize;
					// In this branch foi's outcome is not checked; the loop only counts the
					// remaining elements down to zero.
					foi(ar, current, chunk * 4u);
					remaining -= chunk;
					current = (CMyRadioButton**)(chunk * 4u + (nint)current);
				}
				while (remaining > 0);
			}
		}
	}

	internal unsafe static void dyl(io* c, CArchive* ar)
	{
		if ((*(int*)((nint)ar + 24) & 1) != 0)
		{
			// Reads the element count with fog and resizes the array through dyh before dyk runs,
			// so the buffer pointer and count that dyk reads at offsets 4 and 8 reflect the new
			// size.
			uint nElements = fog(ar);
			dyh(c, (int)nElements, -1);
		}
		else
		{
			// In this branch the current count is passed to fof first, and then dyk transfers the
			// elements.
			fof(ar, (uint)(*(int*)((nint)c + 8)));
		}
		dyk(ar, *(CMyRadioButton***)((nint)c + 4), *(int*)((nint)c + 8));
	}

	internal unsafe static void dym(CObject* c)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool dyo(ATL.dr* str1, char* psz2)
	{
		// Strings match only when fpb returns 0; the overload taking two ATL strings first
		// converts the second through fmt.
		return fpb(str1, psz2) == 0;
	}

	internal static int abs(int _X)
	{
		// Math.Abs throws OverflowException for int.MinValue instead of returning a negative
		// value.
		return Math.Abs(_X);
	}

	internal unsafe static HWND__* GetNextWindow(HWND__* hWnd, uint nDirection)
	{
		return GetWindow(hWnd, nDirection);
	}

	internal unsafe static CWnd* dyp(CWnd* c, uint nFlag)
	{
		// Looks up a related window of the handle at offset 32 and wraps it through fox; dyq does
		// exactly the same.
		return fox(GetWindow(*(HWND__**)((nint)c + 32), nFlag));
	}

	internal unsafe static CWnd* dyq(CWnd* c, uint nCmd)
	{
		return fox(GetWindow(*(HWND__**)((nint)c + 32), nCmd));
	}

	internal unsafe static tagRECT* dyr(CRect* c)
	{
		// Reinterprets the same memory with no copy, so writes through the result change the
		// CRect.
		return (tagRECT*)c;
	}

	internal unsafe static void dys(CWnd* c, tagRECT* lpRect)
	{
		GetWindowRect(*(HWND__**)((nint)c + 32), lpRect);
	}

	/// <summary>
	/// Zeroes all four coordinates (left, top, right, bottom), which gives an empty rectangle at
	/// the origin.
	/// </summary>
	internal unsafe static CRect* dyt(CRect* c)
	{
		*(int*)c = 0;
		*(int*)((nint)c + 4) = 0;
		*(int*)((nint)c + 8) = 0;
		*(int*)((nint)c + 12) = 0;
		return c;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool dyo(ATL.dr* str1, ATL.dr* str2)
	{
		return fpb(str1, fmt((ATL.hu*)str2)) == 0;
	}

	internal static CzlonNumeruDokumentu[] dyx(IEnumerable<CzlonNumeruDokumentu> elems)
	{
		// Enumerates elems once into a new array; a null sequence throws ArgumentNullException.
		return elems.ToArray();
	}

	internal unsafe static void dyz(jz* c)
	{
		dzl(c, 0);
	}

	/// <summary>
	/// Assigns through dzo and returns c so calls can be chained; gcy and dzh do the same for their
	/// types.
	/// </summary>
	internal unsafe static CReportDataInnerC* dzc(CReportDataInnerC* c, CReportDataInnerC* other)
	{
		dzo((jz*)c, (jz*)other);
		return c;
	}

	internal unsafe static CReportDataInnerC* gcy(CReportDataInnerC* c, CReportDataInnerC* other)
	{
		dzo((jz*)c, (jz*)other);
		return c;
	}

	internal unsafe static void dzd(CReportDataInnerC* c)
	{
		dzb(c, 0);
	}

	internal unsafe static CReportData* dzh(CReportData* c, CReportData* other)
	{
		dzo((jz*)c, (jz*)other);
		return c;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool dzo(jz* c, jz* src)
	{
		// The slot at offset 4 holds the shared pointer. When both objects already hold the same
		// pointer, including self-assignment, nothing changes.
		kc** refSlot = (kc**)((nint)c + 4);
		kc* current = *refSlot;
		kc* other = *(kc**)((nint)src + 4);
		if (current == other)
		{
			return true;
		}
		kc* previous = current;
		*refSlot = other;
		dzx(c);
		*refSlot = previous;
		eab(refSlot, c);
		*refSlot = *(kc**)((nint)src + 4);
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool dzq(jz* c, jz* src)
	{
		return !dzp(c, src);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool dzv(jz* c)
	{
		*(int*)((nint)c + 4) = 0;
		return true;
	}

	internal unsafe static void dzw(jz* c)
	{
		eab((kc**)((nint)c + 4), c);
	}

	internal unsafe static void* eaa(CReportDataInner* c, uint flags)
	{
		fqk(c);
		if ((flags & 1) != 0)
		{
			delete(c, 8u);
		}
		return c;
	}

	/// <summary>
	/// Inline counter starts at 0. A null extRefs makes eaf fall back to that inline counter. Bytes
	/// 12 and 13 hold the two destroy flags.
	/// </summary>
	internal unsafe static kc* ead(kc* c, CReportDataInner* obj, [MarshalAs(UnmanagedType.U1)] bool destroyObj, [MarshalAs(UnmanagedType.U1)] bool destroyNosnik, int* extRefs)
	{
		*(CReportDataInner**)c = obj;
		*(int*)((nint)c + 4) = 0;
		*(int**)((nint)c + 8) = extRefs;
		*(bool*)((nint)c + 12) = destroyObj;
		*(bool*)((nint)c + 13) = destroyNosnik;
		return c;
	}

	internal unsafe static void* eae(kc* c, uint flags)
	{
		eag(c);
		if ((flags & 1) != 0)
		{
			delete(c, 16u);
		}
		return c;
	}

	internal unsafe static int* eaf(kc* c)
	{
		int* externalRefs = *(int**)((nint)c + 8);
		if (externalRefs != null)
		{
			return externalRefs;
		}
		return (int*)((nint)c + 4);
	}

	internal unsafe static void eag(kc* c)
	{
		// Acts only when the flag at byte 12 (destroyObj in ead) is set; byte 13 is not read here.
		if (*(byte*)((nint)c + 12) != 0)
		{
			CReportDataInner* obj = *(CReportDataInner**)c;
			*(CReportDataInner**)c = null;
			if (obj != null)
			{
				fqk(obj);
				delete(obj, 8u);
			}
		}
	}

	internal unsafe static void eah(kc* c)
	{
		eag(c);
	}

	internal unsafe static CErrorInfo.CData** eaj(CErrorInfo.CData** _Arg)
	{
		return _Arg;
	}

	internal unsafe static void eak(CErrorInfo.CData** _Left, CErrorInfo.CData** _Right)
	{
		CErrorInfo.CData* ptr = *_Left;
		*_Left = *_Right;
		*_Right = ptr;
	}

	internal unsafe static std._Ref_count_base** eal(std._Ref_count_base** _Arg)
	{
		return _Arg;
	}

	internal unsafe static void eam(std._Ref_count_base** _Left, std._Ref_count_base** _Right)
	{
		std._Ref_count_base* ptr = *_Left;
		*_Left = *_Right;
		*_Right = ptr;
	}

	internal unsafe static void ean(std.lb* c, std.lb* _Right)
	{
		// Swaps both 4-byte fields of the two pairs (data pointer at 0, counter pointer at 4)
		// without touching any counter; eao does the same for the other pair type.
		CErrorInfo.CData* data = *(CErrorInfo.CData**)c;
		*(CErrorInfo.CData**)c = *(CErrorInfo.CData**)_Right;
		*(CErrorInfo.CData**)_Right = data;
		std._Ref_count_base* refCount = *(std._Ref_count_base**)((nint)c + 4);
		*(std._Ref_count_base**)((nint)c + 4) = *(std._Ref_count_base**)((nint)_Right + 4);
		*(std._Ref_count_base**)((nint)_Right + 4) = refCount;
	}

	internal unsafe static void eao(std.lc* c, std.lc* _Other)
	{
		CErrorInfo.CData* data = *(CErrorInfo.CData**)c;
		*(CErrorInfo.CData**)c = *(CErrorInfo.CData**)_Other;
		*(CErrorInfo.CData**)_Other = data;
		std._Ref_count_base* refCount = *(std._Ref_count_base**)((nint)c + 4);
		*(std._Ref_count_base**)((nint)c + 4) = *(std._Ref_count_base**)((nint)_Other + 4);
		*(std._Ref_count_base**)((nint)_Other + 4) = refCount;
	}

	internal unsafe static std._Ref_count_base* eaq(std._Ref_count_base* c)
	{
		*(int*)((nint)c + 4) = 1;
		*(int*)((nint)c + 8) = 1;
		return c;
	}

	internal unsafe static void ear(CErrorInfo.CData* c)
	{
		ebc((lg*)c);
	}

	internal unsafe static void* eas(CErrorInfo.CData* c, uint flags)
	{
		ebc((lg*)c);
		if ((flags & 1) != 0)
		{
			delete(c, 8u);
		}
		return c;
	}

	internal unsafe static void eat(CErrorInfo.CData* _Obj)
	{
		ebc((lg*)_Obj);
	}

	internal unsafe static void eau(std.le* c)
	{
		CErrorInfo.CData* obj = (CErrorInfo.CData*)((nint)c + 12);
		// Frees the handle of the CData embedded at offset 12, not at the start of c.
		ebc((lg*)obj);
	}

	internal unsafe static void eaw(std._Ref_count_base* c)
	{
	}

	internal unsafe static void* eaz(std._Ref_count_base* c, type_info* typeInfo)
	{
		return null;
	}

	internal unsafe static void* eba(CErrorInfo.CData* _It)
	{
		return _It;
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static lg* ebb(lg* c)
	{
		// Allocates a normal handle with no target yet; ebr later sets the target, and ebc frees
		// it.
		IntPtr value = (nint)GCHandle.Alloc(null);
		*(void**)c = value.ToPointer();
		return c;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void ebc(lg* c)
	{
		// The slot is read as a 32-bit int. After ebc zeroes it, converting that zero back to a
		// GCHandle throws, so a second ebc or a later ebr fails.
		nint value = new IntPtr(*(int*)c);
		GCHandle handle = (GCHandle)value;
		handle.Free();
		*(int*)c = 0;
	}

	internal unsafe static std.lc* ebg(std.lc* c)
	{
		*(int*)c = 0;
		*(int*)((nint)c + 4) = 0;
		return c;
	}

	internal unsafe static void ebh(std.lc* c, CErrorInfo.CData* _Px, std._Ref_count_base* _Rx)
	{
		*(CErrorInfo.CData**)c = _Px;
		*(std._Ref_count_base**)((nint)c + 4) = _Rx;
	}

	internal unsafe static CErrorInfo.CData* ebi(CErrorInfo.CData* _Val)
	{
		return _Val;
	}

	internal unsafe static std.lb* ebj(std.lb* c)
	{
		*(int*)c = 0;
		*(int*)((nint)c + 4) = 0;
		return c;
	}

	/// <summary>
	/// Moves rather than copies: the destination takes both fields and the source is zeroed, so
	/// only one pair holds the pointers and no counter is changed; the two-argument ebg does the
	/// same.
	/// </summary>
	internal unsafe static void ebk(std.lb* c, std.lb* _Right)
	{
		*(int*)c = *(int*)_Right;
		*(int*)((nint)c + 4) = *(int*)((nint)_Right + 4);
		*(int*)_Right = 0;
		*(int*)((nint)_Right + 4) = 0;
	}

	internal unsafe static std.lc* ebl(std.lc* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.lc* ebg(std.lc* c, std.lc* _Right)
	{
		*(int*)c = *(int*)_Right;
		*(int*)((nint)c + 4) = *(int*)((nint)_Right + 4);
		*(int*)_Right = 0;
		*(int*)((nint)_Right + 4) = 0;
		return c;
	}

	internal unsafe static void ebp(std.lb* c)
	{
		// Only a non-null counter pointer, read at offset 4, is passed to ebo; an empty pair does
		// nothing.
		uint refCount = (uint)(*(int*)((nint)c + 4));
		if (refCount != 0)
		{
			ebo(refCount);
		}
	}

	internal unsafe static void ebq(std.lc* c)
	{
		uint refCount = (uint)(*(int*)((nint)c + 4));
		if (refCount != 0)
		{
			ebo(refCount);
		}
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static lg* ebr(lg* c, Zalledor.Data.StatusMessages.IStatusMessage t)
	{
		nint value = new IntPtr(*(int*)c);
		GCHandle handle = (GCHandle)value;
		handle.Target = t;
		return c;
	}

	internal unsafe static CErrorInfo.CData* ebs(std.lb* c)
	{
		return *(CErrorInfo.CData**)c;
	}

	internal unsafe static CErrorInfo.CData* ebt(std.lc* c)
	{
		return *(CErrorInfo.CData**)c;
	}

	internal unsafe static int _atoi(ATL.dr* s)
	{
		// _wtoi parses leading digits, so text with no leading number yields 0.
		return _wtoi(fmt((ATL.hu*)s));
	}

	internal unsafe static void delete(void* pointer, void* place, am.__clr_placement_new_t tag)
	{
	}

	internal unsafe static void* @new(uint size, void* _Where, am.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal unsafe static DD.CDDReportCtrl* ebx(std.lm* c)
	{
		return *(DD.CDDReportCtrl**)c;
	}

	internal unsafe static DD.CDDReportCtrl* eby(std.ln* c)
	{
		return *(DD.CDDReportCtrl**)c;
	}

	internal unsafe static void delete(void* pointer, void* place, l.__clr_placement_new_t tag)
	{
	}

	internal unsafe static void* @new(uint size, void* _Where, l.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal unsafe static void delete(void* pointer, void* place, z.__clr_placement_new_t tag)
	{
	}

	internal unsafe static void* @new(uint size, void* _Where, z.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal unsafe static void ecm(lz* c)
	{
		// Views c as CDataNCBase before calling fnk, as dvs and ecn do.
		fnk((CDataNCBase*)c);
	}

	internal unsafe static void ecn(CMagazynTC* c)
	{
		fnk((CDataNCBase*)c);
	}

	internal unsafe static CRuntimeClass* eco()
	{
		return fvm();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ecx(CListaTabelSlownikowychD* c)
	{
		return true;
	}

	internal unsafe static AFX_MSGMAP* edd(CListaTabelSlownikowychD* c)
	{
		return ede();
	}

	internal unsafe static CMyString* edi(CMyString* c, CMyString* other)
	{
		// Assigns through fmg and returns c for chaining.
		fmg((ATL.dr*)c, (ATL.dr*)other);
		return c;
	}

	internal static int edk(eStatusType e)
	{
		return (int)e;
	}
}
