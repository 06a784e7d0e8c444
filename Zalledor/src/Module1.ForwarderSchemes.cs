/*
 * Helpers that treat native MFC, ATL, COM and C++ runtime objects as raw memory, reading and
 * writing their fields at fixed byte offsets through the pointer passed as the first argument,
 * which plays the role of the object itself. One group bridges managed objects into native memory:
 * a GCHandle is stored as a 32-bit int in a native slot, read back to reach the managed target,
 * duplicated on copy and freed exactly once. Other groups wrap Win32 and COM calls (window
 * enabling, heaps, BSTR, VARIANT, handles, registry keys), do checked integer arithmetic that
 * reports overflow as a negative HRESULT, and allocate or inspect buffers for the small-buffer
 * string layout. The remaining methods give a fixed set of answers about what a forwarder
 * supports. No state is shared between methods; each works only on the memory it is given.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1 {
    /// <summary>
    /// Reads the int stored at f as a GCHandle value and returns that handle's target cast to
    /// IForwarderScheme; the cast throws if the target is some other type. The slot must still hold
    /// a live handle, so this must not be called after FreeForwarderScheme has cleared it.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe Zalledor.Data.DT.Helpers.Logistic.IForwarderScheme GetForwarderScheme(gd* f) {
        // The slot holds the handle in the form GCHandle.ToIntPtr produced, narrowed to an int, as
        // GcHandleCopy writes it.
        nint h = new IntPtr(*(int*)f);
        GCHandle i = GCHandle.FromIntPtr(h);
        return (Zalledor.Data.DT.Helpers.Logistic.IForwarderScheme)i.Target;
    }
    
    /// <summary>
    /// Releases the handle stored at f and then zeroes the slot, so a later GetForwarderScheme or a
    /// second free finds zero instead of a handle that no longer exists.
    /// </summary>
    [SecurityCritical, DebuggerStepThroughAttribute]
    internal static unsafe void FreeForwarderScheme(gd* f) {
        nint h = new IntPtr(*(int*)f);
        GCHandle i = GCHandle.FromIntPtr(h);
        i.Free();
        *(int*)f = 0;
    }
    
    /// <summary>
    /// The int at byte offset 32 of the CWnd is passed to EnableWindow as the window handle; 1
    /// enables the window and DisableWnd below passes 0 to disable it.
    /// </summary>
    internal static unsafe void EnableWnd(CWnd* f) {
        EnableWindow((HWND__*)(*(int*)((byte*)f + 32)), 1);
    }
    
    internal static unsafe void DisableWnd(CWnd* f) {
        EnableWindow((HWND__*)(*(int*)((byte*)f + 32)), 0);
    }
    
    /// <summary>
    /// No fields are exchanged; the call returns at once whatever pDX holds.
    /// </summary>
    internal static unsafe void WndDoDataExchange(CWnd* f, CDataExchange* pDX) {
        return;
    }
    
    /// <summary>
    /// Writes cx into the first int and cy into the second and returns f so the call can be
    /// chained.
    /// </summary>
    internal static unsafe CSize* SizeInit(CSize* f, int initCX, int initCY) {
        *(int*)f = initCX;
        *(int*)((byte*)f + 4) = initCY;
        return f;
    }
    
    /// <summary>
    /// Treats the rect as four ints: left, top, right, bottom at offsets 0, 4, 8 and 12. Width goes
    /// to h's first int and height to its second; for example {10, 20, 110, 70} gives 100 and 50.
    /// No normalisation is done, so an inverted rect gives negative sizes.
    /// </summary>
    internal static unsafe CSize* RectSize(CRect* f, CSize* h) {
        *(int*)h = *(int*)((byte*)f + 8) - *(int*)f;
        *(int*)((byte*)h + 4) = *(int*)((byte*)f + 12) - *(int*)((byte*)f + 4);
        return h;
    }
    
    /// <summary>
    /// The first two ints of a rect (left, top) have the same layout as a point, so the same
    /// address is returned; writes through it change the rect.
    /// </summary>
    internal static unsafe CPoint* RectTopLeft(CRect* f) {
        return (CPoint*)f;
    }
    
    internal static unsafe CSize* SizeInit(CSize* f) {
        return Module1.SizeInit(f, 0, 0);
    }
    
    internal static unsafe CPoint* PointInit(CPoint* f) {
        *(int*)f = 0;
        *(int*)((byte*)f + 4) = 0;
        return f;
    }
    
    /// <summary>
    /// CopyRect fills f from srcRect, and f is returned for chaining.
    /// </summary>
    internal static unsafe CRect* RectInit(CRect* f, tagRECT* srcRect) {
        CopyRect((tagRECT*)f, srcRect);
        return f;
    }
    
    /// <summary>
    /// Placement form: nothing was allocated, so nothing is released.
    /// </summary>
    internal static unsafe void delete(void* A_0, void* A_1, k.__clr_placement_new_t A_2) {
        return;
    }
    
    /// <summary>
    /// Placement form: no memory is allocated, and the object is built at _Where, which is returned
    /// unchanged.
    /// </summary>
    internal static unsafe void* @new(uint __unnamed000, void* _Where, k.__clr_placement_new_t __unnamed002) {
        return _Where;
    }
    
    /// <summary>
    /// The value is parsed by _wtoi from the wide-character result of dfu, so the string is read as
    /// wide text.
    /// </summary>
    internal static unsafe int _atoi(ATL.bu* s) {
        return _wtoi(Module1.dfu((ATL.fu*)s));
    }
    
    /// <summary>
    /// Copying is delegated to dfq on the two strings; f is returned for chaining.
    /// </summary>
    internal static unsafe CMyString* MyStringCopy(CMyString* f, CMyString* A_0) {
        Module1.dfq((ATL.bu*)f, (ATL.bu*)A_0);
        return f;
    }
    
    internal static unsafe void* @new(uint __unnamed000, void* _Where, d.__clr_placement_new_t __unnamed002) {
        return _Where;
    }
    
    internal static unsafe void delete(void* A_0, void* A_1, d.__clr_placement_new_t A_2) {
        return;
    }
    
    /// <summary>
    /// Releases what f refers to through the runtime's exception_ptr support.
    /// </summary>
    internal static unsafe void ExceptionPtrDestroy(std.exception_ptr* f) {
        __ExceptionPtrDestroy((void*)f);
    }
    
    /// <summary>
    /// Copies _Rhs into f through the runtime's exception_ptr copy, then returns f.
    /// </summary>
    [SpecialName]
    internal static unsafe std.exception_ptr* ExceptionPtrAssign(std.exception_ptr* f, std.exception_ptr* _Rhs) {
        __ExceptionPtrCopy((void*)f, (void*)_Rhs);
        return f;
    }
    
    /// <summary>
    /// Reports int.MaxValue as the container limit, whatever the element type.
    /// </summary>
    internal static int ContainerMaxSize() {
        return 2147483647;
    }
    
    /// <summary>
    /// Plain operator new with no size adjustment and no alignment handling; AllocateBlock below
    /// chooses between this path and the aligned one.
    /// </summary>
    internal static unsafe void* AllocateRaw(uint _Bytes) {
        return Module1.@new(_Bytes);
    }
    
    internal static unsafe void ContainerBaseDestroy(std._Container_base0* f) {
        return;
    }
    
    internal static unsafe void ContainerBaseSwap(std._Container_base0* f, std._Container_base0* A_0) {
        return;
    }
    
    internal static unsafe void ContainerBaseAllocProxy(std._Container_base0* f, std._Fake_allocator* A_0) {
        return;
    }
    
    /// <summary>
    /// Clears the second field before copying the first, so the assigned iterator takes the
    /// source's first field but none of its links in the second. IteratorBaseCopy below copies only
    /// the first field and leaves the second as it was.
    /// </summary>
    [SpecialName]
    internal static unsafe std._Iterator_base12* IteratorBaseAssign(std._Iterator_base12* f, std._Iterator_base12* _Right) {
        *(int*)((byte*)f + 4) = 0;
        *(int*)f = *(int*)_Right;
        return f;
    }
    
    internal static unsafe std._Iterator_base12* IteratorBaseCopy(std._Iterator_base12* f, std._Iterator_base12* _Right) {
        *(int*)f = *(int*)_Right;
        return f;
    }
    
    internal static unsafe std._Fake_proxy_ptr_impl* FakeProxyInit(std._Fake_proxy_ptr_impl* f, std._Fake_allocator* A_0, std._Container_base0* A_1) {
        return f;
    }
    
    internal static unsafe void FakeProxyDestroy(std._Fake_proxy_ptr_impl* f) {
        return;
    }
    
    /// <summary>
    /// Values that are zero or negative as signed ints pass through unchanged. Positive codes keep
    /// their low 16 bits, which are then OR-ed with 0x80070000: 5 becomes 0x80070005, and 0x12345
    /// keeps 0x2345 to give 0x80072345.
    /// </summary>
    internal static int HRESULT_FROM_WIN32(uint x) {
        uint f;
        if ((int)x <= 0) {
            f = x;
        } else {
            f = x & 65535U | 2147942400U;
        }
        return (int)f;
    }
    
    /// <summary>
    /// The product is formed in 64 bits so it cannot wrap. Above uint.MaxValue the call returns a
    /// negative HRESULT and leaves *piResult untouched: 65536 * 65536 = 4294967296 fails, while
    /// 65535 * 65537 = 4294967295 just fits and returns 0.
    /// </summary>
    internal static unsafe int MultiplyUInt(uint* piResult, uint iLeft, uint iRight) {
        ulong f = (ulong)iLeft * (ulong)iRight;
        int h;
        if (f > 4294967295L) {
            h = -2147024362;
        } else {
            *piResult = (uint)f;
            h = 0;
        }
        return h;
    }
    
    /// <summary>
    /// Same check and result as MultiplyUInt.
    /// </summary>
    internal static unsafe int MultiplyDword(uint* piResult, uint iLeft, uint iRight) {
        ulong f = (ulong)iLeft * (ulong)iRight;
        int h;
        if (f > 4294967295L) {
            h = -2147024362;
        } else {
            *piResult = (uint)f;
            h = 0;
        }
        return h;
    }
    
    /// <summary>
    /// Raises a structured exception with no arguments; dwExceptionFlags is passed through
    /// unchanged.
    /// </summary>
    internal static unsafe void RaiseError(uint dwExceptionCode, uint dwExceptionFlags) {
        RaiseException(dwExceptionCode, dwExceptionFlags, 0u, null);
    }
    
    /// <summary>
    /// One code is treated as out of memory and raises the MFC memory exception. Every other code,
    /// success values included, is raised as an OLE exception, so callers check hr before calling.
    /// </summary>
    internal static void ThrowHResult(int hr) {
        if (hr == -2147024882) {
            AfxThrowMemoryException();
        }
        AfxThrowOleException(hr);
    }
    
    internal static unsafe void CriticalSectionDestroy(ATL.CComCriticalSection* f) {
        return;
    }
    
    /// <summary>
    /// Returns 0 when dgs reports success with a nonzero result. On a zero result, GetLastError is
    /// mapped inline with the same rule as HRESULT_FROM_WIN32 and that HRESULT is returned. The
    /// section must be initialised before use and released with CriticalSectionTerm.
    /// </summary>
    internal static unsafe int CriticalSectionInit(ATL.CComCriticalSection* f) {
        uint h;
        int i = 0;
        if (Module1.dgs((_RTL_CRITICAL_SECTION*)f, 0, 0) == 0) {
            h = GetLastError();
            uint n;
            if ((int)h <= 0) {
                n = h;
            } else {
                n = h & 65535U | 2147942400U;
            }
            i = (int)n;
        }
        return i;
    }
    
    internal static unsafe int CriticalSectionTerm(ATL.CComCriticalSection* f) {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)f);
        return 0;
    }
    
    /// <summary>
    /// The resource instance handle is the int stored at byte offset 4 of the module object.
    /// </summary>
    internal static unsafe HINSTANCE__* GetResourceInstance(ATL.CAtlBaseModule* f) {
        return (HINSTANCE__*)(*(int*)((byte*)f + 4));
    }
    
    /// <summary>
    /// All three heap helpers use the heap handle stored at byte offset 4 of the CWin32Heap, with
    /// zero flags.
    /// </summary>
    internal static unsafe void* HeapAllocate(ATL.CWin32Heap* f, uint nBytes) {
        return HeapAlloc((void*)(*(int*)((byte*)f + 4)), 0u, nBytes);
    }
    
    /// <summary>
    /// A null pointer is skipped, so releasing nothing is allowed.
    /// </summary>
    internal static unsafe void HeapRelease(ATL.CWin32Heap* f, void* p) {
        if (p != null) {
            HeapFree((void*)(*(int*)((byte*)f + 4)), 0u, p);
        }
    }
    
    internal static unsafe uint HeapBlockSize(ATL.CWin32Heap* f, void* p) {
        return HeapSize((void*)(*(int*)((byte*)f + 4)), 0u, p);
    }
    
    /// <summary>
    /// Copies the source BSTR into f. A null source gives a null copy without error; a non-null
    /// source that yields null means the allocation failed, and ThrowHResult then raises the memory
    /// exception.
    /// </summary>
    [SpecialName]
    internal static unsafe ATL.CComBSTR* BstrCopyConstruct(ATL.CComBSTR* f, ATL.CComBSTR* src) {
        char* h = Module1.BstrCopy(src);
        *(int*)f = (int)h;
        if (*(int*)src != 0 && h == null) {
            Module1.ThrowHResult(-2147024882);
        }
        return f;
    }
    
    /// <summary>
    /// A null BSTR gives null. Otherwise the copy is made with the byte length SysStringByteLen
    /// reports, so embedded nulls and odd byte counts are kept.
    /// </summary>
    internal static unsafe char* BstrCopy(ATL.CComBSTR* f) {
        uint h = (uint)(*(int*)f);
        if (h == 0) {
            return null;
        }
        return SysAllocStringByteLen((sbyte*)h, SysStringByteLen((char*)h));
    }
    
    /// <summary>
    /// Empty means the stored BSTR pointer is null; a non-null zero-length string counts as not
    /// empty.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool BstrIsEmpty(ATL.CComBSTR* f) {
        return *(int*)f == 0;
    }
    
    /// <summary>
    /// The type field is zeroed first so that VariantCopy, which clears its destination before
    /// copying, meets an empty variant instead of uninitialised memory. If the copy fails, f gets
    /// type 10 and the failing HRESULT at byte offset 8, and then ThrowHResult raises it.
    /// </summary>
    [SpecialName]
    internal static unsafe ATL.CComVariant* VariantCopyConstruct(ATL.CComVariant* f, ATL.CComVariant* varSrc) {
        *(short*)f = 0;
        int i = VariantCopy((tagVARIANT*)f, (tagVARIANT*)varSrc);
        short* n = (short*)f;
        if (i < 0) {
            n[0] = 10;
            *(int*)((byte*)f + 8) = i;
            Module1.ThrowHResult(i);
        }
        return f;
    }
    
    /// <summary>
    /// Returns VariantCopy's HRESULT without throwing; f must already hold a valid variant, because
    /// VariantCopy clears it first.
    /// </summary>
    internal static unsafe int VariantCopyFrom(ATL.CComVariant* f, tagVARIANT* pSrc) {
        return VariantCopy((tagVARIANT*)f, pSrc);
    }
    
    /// <summary>
    /// Like VariantCopyFrom, but a failure is recorded in f the same way as in VariantCopyConstruct
    /// and then thrown.
    /// </summary>
    internal static unsafe void VariantInternalCopy(ATL.CComVariant* f, tagVARIANT* pSrc) {
        int i = VariantCopy((tagVARIANT*)f, pSrc);
        short* n = (short*)f;
        if (i < 0) {
            n[0] = 10;
            *(int*)((byte*)f + 8) = i;
            Module1.ThrowHResult(i);
        }
    }
    
    /// <summary>
    /// Sets the header ints at offsets 0, 4 and 8 to zero and the one at offset 12 to 2, then
    /// zeroes the two 16-bit characters after the header, so the data that follows is an empty,
    /// terminated string.
    /// </summary>
    internal static unsafe ATL.CNilStringData* NilStringDataInit(ATL.CNilStringData* f) {
        *(int*)f = 0;
        *(int*)((byte*)f + 12) = 2;
        *(int*)((byte*)f + 4) = 0;
        *(int*)((byte*)f + 8) = 0;
        *(short*)((byte*)f + 16) = 0;
        *(short*)((byte*)f + 18) = 0;
        return f;
    }
    
    /// <summary>
    /// Stores the manager pointer in the first field; NilStringDataInit leaves that field zero
    /// until this is called.
    /// </summary>
    internal static unsafe void NilStringDataSetManager(ATL.CNilStringData* f, ATL.IAtlStringMgr* pMgr) {
        *(int*)f = (int)pMgr;
    }
    
    /// <summary>
    /// Copies the 8-byte span value in one assignment and returns f.
    /// </summary>
    [SpecialName]
    internal static unsafe ATL.CFileTimeSpan* FileTimeSpanAssign(ATL.CFileTimeSpan* f, ATL.CFileTimeSpan* span) {
        *(long*)f = *(long*)span;
        return f;
    }
    
    internal static int _AfxInitManaged() {
        return 0;
    }
    
    /// <summary>
    /// arSrc is never read; only dgc is called on the field at byte offset 20 of f.
    /// </summary>
    [SpecialName]
    internal static unsafe CArchive* ArchiveAssign(CArchive* f, CArchive* arSrc) {
        Module1.dgc((ATL.bu*)((byte*)f + 20));
        return f;
    }
    
    /// <summary>
    /// Nothing is copied; f is returned unchanged.
    /// </summary>
    [SpecialName]
    internal static unsafe CDumpContext* DumpContextAssign(CDumpContext* f, CDumpContext* dcSrc) {
        return f;
    }
    
    /// <summary>
    /// Moves ownership of a handle: f's old handle is closed, f takes h's handle and h is cleared.
    /// </summary>
    [SpecialName]
    internal static unsafe ATL.CHandle* HandleAssign(ATL.CHandle* f, ATL.CHandle* h) {
        // The close is skipped when f and h are the same object, which keeps self-assignment from
        // closing the handle it is about to keep, and skipped when f holds no handle.
        if (f != h && *(int*)f != 0) {
            Module1.CloseOsHandle((void*)(*(int*)f));
        }
        // The value is read before h is cleared and written to f afterwards, so with f == h the
        // handle comes back intact: it is read, cleared, then written back.
        int i = *(int*)h;
        *(int*)h = 0;
        *(int*)f = i;
        return f;
    }
    
    [DllImport("kernel32.dll", EntryPoint = "CloseHandle")]
    private static extern unsafe int CloseOsHandle(void* hObject);
    
    /// <summary>
    /// Stores the handle without closing one f may already hold; f owns it from here on.
    /// </summary>
    internal static unsafe void HandleAttach(ATL.CHandle* f, void* h) {
        *(int*)f = (int)h;
    }
    
    /// <summary>
    /// Hands the handle to the caller and clears f, so f no longer closes it.
    /// </summary>
    internal static unsafe void* HandleDetach(ATL.CHandle* f) {
        int h = *(int*)f;
        *(int*)f = 0;
        return (void*)h;
    }
    
    internal static unsafe ATL.CAtlReleaseManagedClassFactories* ReleaseClassFactoriesInit(ATL.CAtlReleaseManagedClassFactories* f) {
        return f;
    }
    
    /// <summary>
    /// Registers cff with _atexit_m so it runs when the module exits.
    /// </summary>
    internal static unsafe void RegisterReleaseClassFactories() {
        delegate*<void> h = &cff;
        _atexit_m(h);
    }
    
    /// <summary>
    /// Moves a registry key the same way HandleAssign moves a handle, but carries three fields: the
    /// key, the int at offset 4 and the transaction manager pointer at offset 8.
    /// </summary>
    [SpecialName]
    internal static unsafe ATL.CRegKey* RegKeyAssign(ATL.CRegKey* f, ATL.CRegKey* key) {
        // Key values are compared, not object addresses, so when both objects hold the same key it
        // is not closed before being taken over.
        if (*(int*)f != *(int*)key && *(int*)f != 0) {
            Module1.CloseRegKey((void*)(*(int*)f));
        }
        // All three source fields are read before the source is cleared, so the move also works
        // when f and key are the same object.
        int n = *(int*)((byte*)key + 4);
        ATL.CAtlTransactionManager* o = (ATL.CAtlTransactionManager*)(*(int*)((byte*)key + 8));
        HKEY__* i = (HKEY__*)(*(int*)key);
        *(int*)key = 0;
        *(int*)((byte*)key + 4) = 0;
        *(int*)((byte*)key + 8) = 0;
        *(int*)f = (int)i;
        *(int*)((byte*)f + 4) = n;
        *(int*)((byte*)f + 8) = (int)o;
        return f;
    }
    
    [DllImport("advapi32.dll", EntryPoint = "RegCloseKey")]
    private static extern unsafe int CloseRegKey(void* hKey);
    
    /// <summary>
    /// Returns the key and clears all three fields, handing ownership to the caller.
    /// </summary>
    internal static unsafe HKEY__* RegKeyDetach(ATL.CRegKey* f) {
        int h = *(int*)f;
        *(int*)f = 0;
        *(int*)((byte*)f + 4) = 0;
        *(int*)((byte*)f + 8) = 0;
        return (HKEY__*)h;
    }
    
    /// <summary>
    /// Overwrites the key without closing one f may already hold, and clears the other two fields.
    /// </summary>
    internal static unsafe void RegKeyAttach(ATL.CRegKey* f, HKEY__* hKey) {
        *(int*)f = (int)hKey;
        *(int*)((byte*)f + 4) = 0;
        *(int*)((byte*)f + 8) = 0;
    }
    
    /// <summary>
    /// Returns a negative HRESULT when the pointer is null or its first int is not 44. Otherwise it
    /// zeroes the field at offset 28 and returns the result of initialising the critical section
    /// that starts at offset 4.
    /// </summary>
    internal static unsafe int WinModuleInit(ATL._ATL_WIN_MODULE70* pWinModule) {
        if (pWinModule == null) {
            return -2147024809;
        }
        if (*(int*)pWinModule != 44) {
            return -2147024809;
        }
        *(int*)((byte*)pWinModule + 28) = 0;
        return Module1.CriticalSectionInit((ATL.CComCriticalSection*)((byte*)pWinModule + 4));
    }
    
    internal static unsafe ATL.IAtlStringMgr* StringMgrInterface(ATL.CAtlStringMgr* f) {
        return (ATL.IAtlStringMgr*)f;
    }
    
    /// <summary>
    /// cfn is called on each construction, and StringMgrStaticInit below calls it as well, so it
    /// runs once per call.
    /// </summary>
    internal static unsafe ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* StringMgrInitializerInit(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* f) {
        Module1.cfn();
        return f;
    }
    
    internal static unsafe void* StringMgrInitializerRelease(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* f) {
        return (void*)f;
    }
    
    internal static unsafe void StringMgrStaticInit() {
        Module1.cfn();
        return;
    }
    
    /// <summary>
    /// Copies the 8-byte currency value; CurrencyCopy below does the same.
    /// </summary>
    [SpecialName]
    internal static unsafe ATL.CComCurrency* CurrencyAssign(ATL.CComCurrency* f, ATL.CComCurrency* curSrc) {
        *(long*)f = *(long*)curSrc;
        return f;
    }
    
    internal static unsafe ATL.CComCurrency* CurrencyCopy(ATL.CComCurrency* f, ATL.CComCurrency* curSrc) {
        *(long*)f = *(long*)curSrc;
        return f;
    }
    
    /// <summary>
    /// Only negative values, which are failures, are raised through _com_issue_error; zero and
    /// positive codes return.
    /// </summary>
    internal static void CheckComError(int hr) {
        if (hr < 0) {
            _com_issue_error(hr);
        }
    }
    
    /// <summary>
    /// VariantInit clears f without releasing what it held before, and then the source is copied
    /// in. A failed copy is raised through _com_issue_error.
    /// </summary>
    [SpecialName]
    internal static unsafe _variant_t* VariantTAssign(_variant_t* f, _variant_t* varSrc) {
        VariantInit((tagVARIANT*)f);
        int h = VariantCopy((tagVARIANT*)f, (tagVARIANT*)varSrc);
        if (h < 0) {
            _com_issue_error(h);
        }
        return f;
    }
    
    [SpecialName]
    internal static unsafe std.jg* LockAssign(std.jg* f, std.jg* A_0) {
        return f;
    }
    
    /// <summary>
    /// The string-key and cancellation-token helpers delegate entirely to dga, dha, dgz and dgc,
    /// passing the same object under the other pointer type.
    /// </summary>
    internal static unsafe void StringHashKeyDestroy(CStringHashKey* f) {
        Module1.dga((ATL.bu*)f);
    }
    
    internal static unsafe void CancellationTokenDestroy(z.__l2.jl* f) {
        Module1.dha((CCancellationToken*)f);
    }
    
    internal static unsafe z.__l2.jl* CancellationTokenCopy(z.__l2.jl* f, z.__l2.jl* A_0) {
        Module1.dgz((CCancellationToken*)f, (CCancellationToken*)A_0);
        return f;
    }
    
    [SpecialName]
    internal static unsafe CStringHashKey* StringHashKeyAssign(CStringHashKey* f, CStringHashKey* A_0) {
        Module1.dgc((ATL.bu*)f, (ATL.bu*)A_0);
        return f;
    }
    
    internal static unsafe CStringHashKey* StringHashKeyCopy(CStringHashKey* f, CStringHashKey* A_0) {
        Module1.dgc((ATL.bu*)f, (ATL.bu*)A_0);
        return f;
    }
    
    internal static unsafe void GcRootDestroy(w.__l2.jv* f) {
        Module1.GcHandleFree((jw*)f);
    }
    
    internal static unsafe w.__l2.jv* GcRootCopy(w.__l2.jv* f, w.__l2.jv* A_0) {
        Module1.GcHandleCopy((jw*)f, (jw*)A_0);
        return f;
    }
    
    /// <summary>
    /// Frees the GCHandle stored at f and zeroes the slot, the same protocol as
    /// FreeForwarderScheme.
    /// </summary>
    [SecurityCritical, DebuggerStepThroughAttribute]
    internal static unsafe void GcHandleFree(jw* f) {
        nint h = new IntPtr(*(int*)f);
        GCHandle i = GCHandle.FromIntPtr(h);
        i.Free();
        *(int*)f = 0;
    }
    
    /// <summary>
    /// Allocates a new handle to the same target instead of copying the handle value, so f and r
    /// each own a separate handle and each must be freed on its own. Whatever handle f held before
    /// is overwritten.
    /// </summary>
    [SpecialName]
    internal static unsafe jw* GcHandleCopy(jw* f, jw* r) {
        nint h = new IntPtr(*(int*)r);
        GCHandle n = GCHandle.FromIntPtr(h);
        IntPtr o = GCHandle.ToIntPtr(GCHandle.Alloc(n.Target));
        *(int*)f = (int)o;
        return f;
    }
    
    /// <summary>
    /// Elements are 16-bit, with the buffer pointer at offset 0 and the count at offset 4. An index
    /// outside 0..count-1 raises a structured exception with flags 1 through RaiseError; null is
    /// returned only if that call returns.
    /// </summary>
    internal static unsafe ushort* ArrayElementAt(ATL.md* f, int nIndex) {
        if (nIndex >= 0 & nIndex < *(int*)((byte*)f + 4)) {
            return (ushort*)(*(int*)f) + nIndex;
        }
        Module1.RaiseError(3221225612U, 1);
        return null;
    }
    
    /// <summary>
    /// Frees the buffer with the C runtime free and zeroes the count and the capacity field at
    /// offset 8, so the array is empty and can be reused. ArrayDestroy delegates here.
    /// </summary>
    internal static unsafe void ArrayRemoveAll(ATL.md* f) {
        uint h = (uint)(*(int*)f);
        if (h != 0) {
            free((void*)h);
            *(int*)f = 0;
        }
        *(int*)((byte*)f + 4) = 0;
        *(int*)((byte*)f + 8) = 0;
    }
    
    internal static unsafe int ArrayGetCount(ATL.md* f) {
        return *(int*)((byte*)f + 4);
    }
    
    internal static unsafe ATL.md* ArrayInit(ATL.md* f) {
        *(int*)f = 0;
        *(int*)((byte*)f + 4) = 0;
        *(int*)((byte*)f + 8) = 0;
        return f;
    }
    
    internal static unsafe void StringValDestroy(std.mr* f) {
        return;
    }
    
    internal static unsafe void StringDestroy(std.mv* f) {
        return;
    }
    
    internal static unsafe std.my* StringGetAllocator(std.jn* f) {
        return (std.my*)f;
    }
    
    internal static unsafe std.my* StringGetAllocatorConst(std.jn* f) {
        return (std.my*)f;
    }
    
    /// <summary>
    /// Puts the string into inline mode: size (offset 16) zero, capacity (offset 20) 15 and a
    /// terminating zero in the inline buffer at offset 0.
    /// </summary>
    internal static unsafe void StringTidyInit(std.jn* f) {
        *(int*)((byte*)f + 16) = 0;
        *(int*)((byte*)f + 20) = 15;
        *(sbyte*)f = 0;
    }
    
    internal static unsafe void BxtyDestroy(std.mv._Bxty* f) {
        return;
    }
    
    /// <summary>
    /// A capacity of 16 or more means the first field holds a heap pointer; below that the
    /// characters live inline at f. Capacity 15 gives the inline buffer and 31 gives the stored
    /// pointer. StringIsLarge applies the same threshold.
    /// </summary>
    internal static unsafe sbyte* StringBuffer(std.mv* f) {
        sbyte* h = (sbyte*)f;
        if (16U <= (uint)(*(int*)((byte*)f + 20))) {
            h = (sbyte*)(*(int*)f);
        }
        return h;
    }
    
    internal static unsafe std.my* AllocatorCopy(std.my* f, std.my* _Al) {
        return f;
    }
    
    internal static unsafe uint* MaxOf(uint* _Left, uint* _Right) {
        uint* f;
        if (*_Left >= *_Right) {
            f = _Left;
        } else {
            f = _Right;
        }
        return f;
    }
    
    internal static unsafe std.my* StringValGetAllocator(std.mr* f) {
        return (std.my*)f;
    }
    
    internal static unsafe std.my* StringValGetAllocatorConst(std.mr* f) {
        return (std.my*)f;
    }
    
    internal static unsafe void StringSwapAllocators(std.jn* f, std.jn* _Right) {
        return;
    }
    
    internal static unsafe uint StringMaxSize(std.jn* f) {
        return 2147483647U;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool StringIsLarge(std.mv* f) {
        return (uint)(*(int*)((byte*)f + 20)) >= 16U;
    }
    
    /// <summary>
    /// Same size rules as AllocateBlock: 4096 bytes or more go through AllocateAligned, 1 to 4095
    /// through plain new, and 0 returns null without allocating.
    /// </summary>
    internal static unsafe sbyte* AllocateChars(std.my* f, uint _Count) {
        void* h;
        if (_Count >= 4096) {
            h = Module1.AllocateAligned(_Count);
        } else if (_Count != 0) {
            h = Module1.@new(_Count);
        } else {
            h = null;
        }
        return (sbyte*)h;
    }
    
    internal static unsafe void CharAssign(sbyte* _Left, sbyte* _Right) {
        *_Left = *_Right;
    }
    
    internal static unsafe uint AllocatorMaxSize(std.my* A_0) {
        return uint.MaxValue;
    }
    
    /// <summary>
    /// The test uint.MaxValue - tLeft &lt; tRight cannot itself wrap. With tLeft = 4294967290 and
    /// tRight = 10 the room is 5, so a negative HRESULT is returned and *ptResult is left
    /// untouched. AddDword below is identical.
    /// </summary>
    internal static unsafe int AddUInt(uint* ptResult, uint tLeft, uint tRight) {
        if (uint.MaxValue - tLeft < tRight) {
            return -2147024362;
        }
        *(int*)ptResult = (int)(tLeft + tRight);
        return 0;
    }
    
    internal static unsafe ATL.nn* TraceCategoryInit(ATL.nn* f, char* pszCategoryName) {
        return f;
    }
    
    internal static unsafe ATL.np* TraceCategoryInit(ATL.np* f, char* pszCategoryName) {
        return f;
    }
    
    internal static unsafe ATL.nr* TraceCategoryInit(ATL.nr* f, char* pszCategoryName) {
        return f;
    }
    
    internal static unsafe ATL.nt* TraceCategoryInit(ATL.nt* f, char* pszCategoryName) {
        return f;
    }
    
    internal static unsafe ATL.nv* TraceCategoryInit(ATL.nv* f, char* pszCategoryName) {
        return f;
    }
    
    internal static unsafe ATL.nx* TraceCategoryInit(ATL.nx* f, char* pszCategoryName) {
        return f;
    }
    
    internal static unsafe ATL.nz* TraceCategoryInit(ATL.nz* f, char* pszCategoryName) {
        return f;
    }
    
    internal static unsafe ATL.ob* TraceCategoryInit(ATL.ob* f, char* pszCategoryName) {
        return f;
    }
    
    internal static unsafe ATL.od* TraceCategoryInit(ATL.od* f, char* pszCategoryName) {
        return f;
    }
    
    internal static unsafe ATL.of* TraceCategoryInit(ATL.of* f, char* pszCategoryName) {
        return f;
    }
    
    internal static unsafe ATL.oh* TraceCategoryInit(ATL.oh* f, char* pszCategoryName) {
        return f;
    }
    
    internal static unsafe ATL.oj* TraceCategoryInit(ATL.oj* f, char* pszCategoryName) {
        return f;
    }
    
    internal static unsafe ATL.ol* TraceCategoryInit(ATL.ol* f, char* pszCategoryName) {
        return f;
    }
    
    internal static unsafe ATL.oo* TraceCategoryInit(ATL.oo* f, char* pszCategoryName) {
        return f;
    }
    
    internal static unsafe ATL.oq* TraceCategoryInit(ATL.oq* f, char* pszCategoryName) {
        return f;
    }
    
    internal static unsafe ATL.ot* TraceCategoryInit(ATL.ot* f, char* pszCategoryName) {
        return f;
    }
    
    internal static unsafe ATL.ov* TraceCategoryInit(ATL.ov* f, char* pszCategoryName) {
        return f;
    }
    
    internal static unsafe ATL.ox* TraceCategoryInit(ATL.ox* f, char* pszCategoryName) {
        return f;
    }
    
    internal static unsafe ATL.oz* TraceCategoryInit(ATL.oz* f, char* pszCategoryName) {
        return f;
    }
    
    internal static unsafe ATL.pb* TraceCategoryInit(ATL.pb* f, char* pszCategoryName) {
        return f;
    }
    
    internal static unsafe ATL.pd* TraceCategoryInit(ATL.pd* f, char* pszCategoryName) {
        return f;
    }
    
    internal static unsafe ATL.pf* TraceCategoryInit(ATL.pf* f, char* pszCategoryName) {
        return f;
    }
    
    internal static unsafe ATL.ph* TraceCategoryInit(ATL.ph* f, char* pszCategoryName) {
        return f;
    }
    
    internal static unsafe int AddDword(uint* ptResult, uint tLeft, uint tRight) {
        if (uint.MaxValue - tLeft < tRight) {
            return -2147024362;
        }
        *(int*)ptResult = (int)(tLeft + tRight);
        return 0;
    }
    
    /// <summary>
    /// A positive tRight can only overflow upward, so tLeft is compared with int.MaxValue - tRight.
    /// A zero or negative tRight can only overflow downward, so tLeft is compared with int.MinValue
    /// - tRight, which cannot wrap because tRight &lt;= 0. For example, 2147483000 + 1000 fails
    /// because 2147483000 &gt; 2147482647.
    /// </summary>
    internal static unsafe int AddInt(int* ptResult, int tLeft, int tRight) {
        if (tRight > 0 ? tLeft > 2147483647 - tRight : tLeft < int.MinValue - tRight) {
            return -2147024362;
        }
        *ptResult = tLeft + tRight;
        return 0;
    }
    
    internal static unsafe void ArrayDestroy(ATL.md* f) {
        Module1.ArrayRemoveAll(f);
        return;
    }
    
    /// <summary>
    /// Rounds n up to a multiple of nAlign, which must be a power of two for the mask to work: n =
    /// 13, nAlign = 8 gives 20 &amp; ~7 = 16, and n = 16 stays 16.
    /// </summary>
    internal static int AlignUp(int n, uint nAlign) {
        return (int)nAlign + n - 1 & (int)~(nAlign - 1);
    }
    
    /// <summary>
    /// Returns a pointer to the smaller value; on a tie it returns _Left, as MaxOf does.
    /// </summary>
    internal static unsafe uint* MinOf(uint* _Left, uint* _Right) {
        uint* f;
        if (*_Right >= *_Left) {
            f = _Left;
        } else {
            f = _Right;
        }
        return f;
    }
    
    internal static unsafe std.my* AllocatorForward(std.my* _Arg) {
        return _Arg;
    }
    
    internal static unsafe void PointerDestroy(sbyte** _Obj) {
        return;
    }
    
    internal static unsafe void PointerConstruct(sbyte** _Obj, sbyte** f) {
        *(int*)_Obj = *(int*)f;
    }
    
    internal static unsafe sbyte* Unfancy(sbyte* _Ptr) {
        return _Ptr;
    }
    
    internal static unsafe void PointerConstructCopy(sbyte** _Obj, sbyte** f) {
        *(int*)_Obj = *(int*)f;
    }
    
    internal static unsafe std.mv* StringMove(std.mv* _Val) {
        return _Val;
    }
    
    internal static unsafe std.mv* StringForward(std.mv* _Val) {
        return _Val;
    }
    
    internal static uint ConvertCount(uint _Count) {
        return _Count;
    }
    
    /// <summary>
    /// Blocks of 4096 bytes or more go through AllocateAligned, so they must be released by the
    /// matching aligned path, not plain delete. Zero bytes returns null.
    /// </summary>
    internal static unsafe void* AllocateBlock(uint _Bytes) {
        if (_Bytes >= 4096) {
            return Module1.AllocateAligned(_Bytes);
        }
        if (_Bytes != 0) {
            return Module1.@new(_Bytes);
        }
        return null;
    }
    
    internal static unsafe std.mv._Bxty* BxtyInit(std.mv._Bxty* f) {
        *(int*)f = 0;
        return f;
    }
    
    internal static unsafe std.my* AllocatorForwardConst(std.my* _Arg) {
        return _Arg;
    }
    
    internal static unsafe sbyte** PointerMove(sbyte** _Val) {
        return _Val;
    }
    
    internal static unsafe void* PointerVoidify(sbyte** _It) {
        return (void*)_It;
    }
    
    internal static unsafe sbyte** PointerForward(sbyte** _Arg) {
        return _Arg;
    }
    
    internal static unsafe sbyte** PointerForwardConst(sbyte** _Arg) {
        return _Arg;
    }
    
    /// <summary>
    /// Over-allocates by 35 bytes, returns an address aligned to 32 bytes and stores the raw
    /// pointer in the 4 bytes just below it.
    /// </summary>
    internal static unsafe void* AllocateAligned(uint _Bytes) {
        uint f;
        f = _Bytes + 35;
        // If adding 35 wrapped past uint.MaxValue, the sum is not larger than the request, and cbn
        // is called.
        if (f <= _Bytes) {
            Module1.cbn();
        }
        uint h = (uint)Module1.@new(f);
        uint i;
        if (h != 0) {
            // Adding 35 and clearing the low five bits rounds down to a multiple of 32 that is at
            // least 4 bytes past the raw block and ends inside it. For example, raw 0x1000 gives
            // 0x1023, which rounds to 0x1020, and the raw pointer is stored at 0x101C.
            i = h + 35 & 4294967264U;
            *(int*)(i - 4) = (int)h;
            return (void*)i;
        }
        _invalid_parameter_noinfo_noreturn();
        return null;
    }
    
    /// <summary>
    /// When f already owns a handle, that handle is retargeted to A_0's object so no new handle is
    /// allocated; only an empty f gets a fresh handle through GcHandleCopy.
    /// </summary>
    [SpecialName]
    internal static unsafe w.__l2.jv* GcRootAssign(w.__l2.jv* f, w.__l2.jv* A_0) {
        if (*(int*)f != 0) {
            GCHandle g = GCHandle.FromIntPtr(new IntPtr(*(int*)f));
            g.Target = GCHandle.FromIntPtr(new IntPtr(*(int*)A_0)).Target;
            return f;
        }
        Module1.GcHandleCopy((jw*)f, (jw*)A_0);
        return f;
    }
    
    [SpecialName]
    internal static unsafe z.__l2.jl* CancellationTokenAssign(z.__l2.jl* f, z.__l2.jl* A_0) {
        Module1.dgz((CCancellationToken*)f, (CCancellationToken*)A_0);
        return f;
    }
    
    /// <summary>
    /// Copies the int at offset 4 and the string at offset 8; the first four bytes of f are left as
    /// they were.
    /// </summary>
    internal static unsafe CSpedytorPusty* EmptyForwarderCopy(CSpedytorPusty* f, CSpedytorPusty* A_0) {
        *(int*)((byte*)f + 4) = *(int*)((byte*)A_0 + 4);
        Module1.dfq((ATL.bu*)((byte*)f + 8), (ATL.bu*)((byte*)A_0 + 8));
        return f;
    }
    
    /// <summary>
    /// Each EDI export-type query returns -1 cast to eEDIExportType, whatever the forwarder holds.
    /// </summary>
    internal static unsafe eEDIExportType GetEdiExportType(CSpedytorInfo* f) {
        return unchecked((eEDIExportType)(-1));
    }
    
    internal static unsafe eEDIExportType GetEdiLabelExportType(CSpedytorInfo* f) {
        return unchecked((eEDIExportType)(-1));
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasListPrint(CSpedytorInfo* f) {
        return false;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SupportsListPrint(CSpedytorInfo* f, eLPPrintFormat* printFormat, eListPrintPurpose* purpose) {
        return false;
    }
    
    internal static unsafe eEDIExportType GetListPrintExportType(CSpedytorInfo* f, eLPPrintFormat* printFormat) {
        return unchecked((eEDIExportType)(-1));
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SupportsCollectiveListPrint(CSpedytorInfo* f, eZbiorLPPrintFormat* printFormat) {
        return false;
    }
    
    internal static unsafe eEDIExportType GetCollectiveListExportType(CSpedytorInfo* f, eZbiorLPPrintFormat* printFormat) {
        return unchecked((eEDIExportType)(-1));
    }
    
    internal static unsafe ePaczkaPrzewozowaTyp GetParcelType(CSpedytorInfo* f, int t) {
        return ePaczkaPrzewozowaTyp.spt_klient;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SupportsParcelType(CSpedytorInfo* f, ePaczkaPrzewozowaTyp* t) {
        return false;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SupportsParcelTypeCode(CSpedytorInfo* f, int t) {
        return false;
    }
    
    /// <summary>
    /// Only values 2 and 4 count as handled; 1 and every other value return false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsParcelTypeHandled(CSpedytorInfo* f, ePaczkaPrzewozowaTyp* t) {
        int h = *(int*)t;
        switch (h) {
            case 1: {
                return false;
            }
            case 2:
            case 4: {
                return true;
            }
        }
        return false;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsParcelTypeCodeHandled(CSpedytorInfo* f, int t) {
        return false;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SupportsParcelTypeOption(CSpedytorInfo* f, ePaczkaPrzewozowaTyp* t) {
        return false;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SupportsParcelTypeCodeOption(CSpedytorInfo* f, int t) {
        return false;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AllowsParcelType(CSpedytorInfo* f, ePaczkaPrzewozowaTyp* t) {
        return false;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AllowsParcelTypeCode(CSpedytorInfo* f, int t) {
        return false;
    }
    
    /// <summary>
    /// Only payer values 0 and 1 are accepted.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SupportsPayer(CSpedytorInfo* f, eListKtoPlaci lkp) {
        if ((int)lkp == 0 || (int)lkp == 1) {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Always returns null, so callers must cope with no control being created.
    /// </summary>
    internal static unsafe CWnd* CreateForwarderControl(CSpedytorInfo* f, CMyString* sp_idspedytora, CWnd* wndDialog, CRect rec, int idc) {
        return null;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasOnlineOrders(CSpedytorInfo* f) {
        return false;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasTracking(CSpedytorInfo* f) {
        return false;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SupportsNotification(CSpedytorInfo* f, eListPowiadomienie* rodzaj) {
        return false;
    }
    
    internal static unsafe eEDIExportType GetNotificationExportType(CSpedytorInfo* f) {
        return unchecked((eEDIExportType)(-1));
    }
    
    /// <summary>
    /// Options 1 to 8 and 24 are supported; every other option value returns false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SupportsOption(CSpedytorInfo* f, eSpedycjaOpcja* spedOpcja) {
        switch (*(int*)spedOpcja) {
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
            case 24: {
                return true;
            }
        }
        return false;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasExtraServices(CSpedytorInfo* f) {
        return false;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasPickupOrders(CSpedytorInfo* f) {
        return false;
    }
}
