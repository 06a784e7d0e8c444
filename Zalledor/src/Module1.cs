/*
 * Thin interop helpers that let managed code work on native objects laid out as 32-bit structures.
 * Most methods read or write ints at fixed byte offsets, forward to short-named native routines,
 * or wrap Win32, COM and heap calls, turning failures into codes or exceptions. A recurring
 * pattern keeps a managed object reachable from native memory by storing a GCHandle as an int in a
 * native slot: Alloc creates the handle with a null target, Assign sets its target, Get reads it
 * back, Copy allocates a second handle to the same target, and Free releases it and zeroes the
 * slot. Assigning or reading needs a slot already filled by Alloc or Copy, and each handle is
 * freed once. Settings pages, field-type serialization and a parcel-types dialog also pass through
 * here.
 */
using System;
using Zalledor.Data.Settings;
using Zalledor.Modules.Logistic.Forwarders.ViewModels;
using Zalledor.UI;

internal partial class Module1
{
    /// <summary>
    /// Retargets the GCHandle already stored in the first four bytes of c so that it roots t. c
    /// must have been prepared by AllocControlProxyRoot, because the slot is converted back into a
    /// handle here, not allocated. Returns c for chaining, like an assignment operator.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe nm* AssignControlProxyRoot(nm* c, Zalledor.Managed.Proxy.ManagedControlProxyRef t)
    {
        IntPtr handle = new IntPtr(*((int*)c));
        System.Runtime.InteropServices.GCHandle tempHandle = (System.Runtime.InteropServices.GCHandle)handle;
        tempHandle.Target = (object)t;
        return c;
    }

    /// <summary>
    /// Releases the handle in c's slot and zeroes the slot, so a later Assign or Get on that slot
    /// finds no handle. Call it once per Alloc.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeControlProxyRoot(nm* c)
    {
        IntPtr handle = new IntPtr(*((int*)c));
        System.Runtime.InteropServices.GCHandle tempHandle = (System.Runtime.InteropServices.GCHandle)handle;
        tempHandle.Free();
        *((int*)c) = 0;
    }

    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe nm* AllocControlProxyRoot(nm* c)
    {
        // Allocating with a null target gives the slot a valid handle before any object exists,
        // which is what lets the Assign method simply set Target later.
        IntPtr value = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc((object)null);
        *((int*)c) = value.ToInt32();
        return c;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsDdxMacroFunction(CDDXMacro* c, eDDXFunction* f)
    {
        // The macro's function code lives at byte offset 4 and is compared as a raw int with the
        // value f points to.
        return *((int*)((IntPtr)c + 4)) == *((int*)f);
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AreDdxFunctionsEqual(eDDXFunction* value, eDDXFunction* val)
    {
        return *((int*)value) == *((int*)val);
    }

    internal static unsafe CDataT* GetDataT(CDataNC* c)
    {
        // Reads the 32-bit pointer stored at byte offset 12 of c.
        return (CDataT*)(*((int*)((IntPtr)c + 12)));
    }

    internal static unsafe void delete(void* A_0, void* A_1, v.__clr_placement_new_t A_2)
    {
    }

    /// <summary>
    /// Placement new returns _Where unchanged, so construction happens in storage the caller
    /// already owns.
    /// </summary>
    internal static unsafe void* @new(uint __unnamed000, void* _Where, v.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe HWND__* GetSafeHwnd(CWnd* c)
    {
        int result;
        // A null window yields a null handle instead of reading through the pointer; otherwise the
        // handle is the int at offset 32.
        if (c == null)
        {
            result = 0;
        }
        else
        {
            result = *((int*)((IntPtr)c + 32));
        }
        return (HWND__*)result;
    }

    /// <summary>
    /// Forwards to fnk after casting to the base type; DestroyDataNC below does the same for nr.
    /// </summary>
    internal static unsafe void DestroyMailAccountTC(CMailAccountTC* c)
    {
        fnk((CDataNCBase*)c);
    }

    internal static unsafe void DestroyDataNC(nr* c)
    {
        fnk((CDataNCBase*)c);
    }

    internal static unsafe CRuntimeClass* GetMailAccountRuntimeClass()
    {
        return fvm();
    }

    internal static unsafe AFX_MSGMAP* GetMailAccountEditorMessageMap(CMailAccountEditorD* c)
    {
        return ejx();
    }

    /// <summary>
    /// Returns w unchanged; parent is not read.
    /// </summary>
    internal static unsafe CWnd* GetMailAccountEditorControl(CMailAccountEditorD* parent, CWnd* w)
    {
        return w;
    }

    internal static int DataChangedStateToInt(eDBDataChangedState e)
    {
        return (int)e;
    }

    internal static int DataChangedStateBitToInt(eDBDataChangedStateBit e)
    {
        return (int)e;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool HasDataChangedStateBit(eDBDataChangedState* x, eDBDataChangedStateBit* y)
    {
        int result;
        // A non-zero AND means at least one bit of y is set in x: state 6 with bit 4 gives 4, so
        // true; with bit 1 it gives 0, so false. If y holds several bits, any one of them is
        // enough.
        if ((*((int*)x) & *((int*)y)) == 0)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result != 0;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ISDBDATACHANGEDBYUSER(eDBDataChangedState* state)
    {
        // Tests bit 1 (value 2) only: state 6 gives (6 >> 1) & 1 = 1, so true; state 5 gives 0, so
        // false.
        return (*((int*)state) >> 1 & 1) != 0;
    }

    internal static unsafe void delete(void* A_0, void* A_1, ac.__clr_placement_new_t A_2)
    {
    }

    internal static unsafe void* @new(uint __unnamed000, void* _Where, ac.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe nj* ToNativeHandle(IntPtr value)
    {
        // Takes the value through ToInt32 and reinterprets it as a pointer; no memory is touched.
        return (nj*)value.ToInt32();
    }

    /// <summary>
    /// Clears the int at offset 4 of c and always reports success.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ResetState(hw* c)
    {
        *(int*)((IntPtr)c + 4) = 0;
        return true;
    }

    internal static unsafe string[] ToStringArray(CSArray* c)
    {
        int num;
        // The count comes from fpz and each element from fpy by index. The guard before the do
        // loop keeps an empty array out of it, giving a zero-length result.
        int count = fpz(c);
        string[] array = new string[count];
        num = 0;
        if (0 < count)
        {
            do
            {
                // fmt yields a character pointer, and new string copies characters up to the first
                // null, so each managed string is independent of the native buffer.
                array[num] = new string(fmt((ATL.hu*)fpy(c, num)));
                num += 1;
            }
            while (num < count);
        }
        return array;
    }

    internal static unsafe void delete(void* A_0, void* A_1, g.__clr_placement_new_t A_2)
    {
    }

    internal static unsafe void* @new(uint __unnamed000, void* _Where, g.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe CRuntimeClass* GetSettingsRuntimeClass()
    {
        return fpw();
    }

    /// <summary>
    /// Builds the view model for the given forwarder id, shows its window modally through the UI
    /// manager, and disposes the view model only after ShowDialog returns.
    /// </summary>
    internal static void ShowForwarderParcelTypes(int sp_idspedytora)
    {
        ForwarderParcelTypesVM forwarderParcelTypesVM;
        forwarderParcelTypesVM = new ForwarderParcelTypesVM(sp_idspedytora);
        AllarenUIManager.CreateDynamicWindow(forwarderParcelTypesVM).ShowDialog();
        if (forwarderParcelTypesVM != null)
        {
            ((IDisposable)forwarderParcelTypesVM).Dispose();
        }
    }

    /// <summary>
    /// Delegates data exchange entirely to the base page helper fza; the page adds no fields of its
    /// own.
    /// </summary>
    internal static unsafe void ForwarderPluginDoDataExchange(CSpedytorPluginoweP* c, CDataExchange* pDX)
    {
        fza((CMyPropPageBase*)c, pDX);
    }

    /// <summary>
    /// Validation and control update do no page-specific work: validation always passes and the
    /// update method is empty.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ForwarderPluginValidate(CSpedytorPluginoweP* c)
    {
        return true;
    }

    internal static unsafe void ForwarderPluginUpdateControls(CSpedytorPluginoweP* c)
    {
    }

    internal static unsafe AFX_MSGMAP* GetForwarderPluginMessageMap(CSpedytorPluginoweP* c)
    {
        return emd();
    }

    /// <summary>
    /// The table's data block pointer is the int at offset 88. GetTableDefinition and
    /// CopyTableDefinition reach the same block the same way.
    /// </summary>
    internal static unsafe CTabelka.CData* GetTableData(CTabelka* c)
    {
        return (CTabelka.CData*)(*((int*)((IntPtr)c + 88)));
    }

    /// <summary>
    /// Makes c's definition slot point at the same definition object that src's slot roots. Only
    /// the handle target changes, so afterwards both tables share one object rather than each
    /// holding its own.
    /// </summary>
    internal static unsafe void CopyTableDefinition(CTabelka* c, CTabelka* src)
    {
        IntPtr value;
        AllarenDictionarySettingsDefinition allarenDictionarySettingsDefinition;
        CTabelka.CData* data = (CTabelka.CData*)(*((int*)((IntPtr)c + 88)));
        // src's GCHandle slot is 4 bytes into its data block. c's slot is read at the same offset
        // just below and must already hold an allocated handle.
        allarenDictionarySettingsDefinition = GetDefinitionRoot((nv*)(*((int*)((IntPtr)src + 88)) + 4));
        value = new IntPtr(*((int*)((IntPtr)data + 4)));
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)value;
        handle.Target = (object)allarenDictionarySettingsDefinition;
    }

    /// <summary>
    /// Maps the dictionary field kind to a native field type: IdDictionary gives 2,
    /// IdDictionaryValue gives 524289, and every other kind falls back to 1.
    /// </summary>
    internal static ePoleType ToFieldType(AllarenDictionarySettingsDefinition.ETypPola typ)
    {
        ePoleType result;
        if (typ != AllarenDictionarySettingsDefinition.ETypPola.IdDictionary)
        {
            int result2;
            if (typ == AllarenDictionarySettingsDefinition.ETypPola.IdDictionaryValue)
            {
                result2 = 524289;
            }
            else
            {
                result2 = 1;
            }
            result = (ePoleType)result2;
        }
        else
        {
            result = (ePoleType)2;
        }
        return result;
    }

    internal static unsafe AllarenDictionarySettingsDefinition GetTableDefinition(CTabelka* c)
    {
        return GetDefinitionRoot((nv*)(*((int*)((IntPtr)c + 88)) + 4));
    }

    /// <summary>
    /// Turns the int in c's slot back into a GCHandle and casts its target. A slot whose target was
    /// never assigned returns null, a target of another type makes the cast throw, and the slot
    /// must not be read after FreeDefinitionRoot has zeroed it.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe AllarenDictionarySettingsDefinition GetDefinitionRoot(nv* c)
    {
        IntPtr handle = new IntPtr(*((int*)c));
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)handle;
        return (AllarenDictionarySettingsDefinition)gCHandle.Target;
    }

    /// <summary>
    /// Copies only the target: c keeps its own handle, which now roots the same object as r's, so
    /// each slot is still freed separately.
    /// </summary>
    internal static unsafe nv* AssignDefinitionRoot(nv* c, nv* r)
    {
        AllarenDictionarySettingsDefinition allarenDictionarySettingsDefinition;
        IntPtr value;
        allarenDictionarySettingsDefinition = GetDefinitionRoot(r);
        value = new IntPtr(*((int*)c));
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)value;
        handle.Target = (object)allarenDictionarySettingsDefinition;
        return c;
    }

    /// <summary>
    /// Same as the overload above, but takes the object directly; c's slot must already hold a
    /// handle from AllocDefinitionRoot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe nv* AssignDefinitionRoot(nv* c, AllarenDictionarySettingsDefinition t)
    {
        IntPtr handle = new IntPtr(*((int*)c));
        System.Runtime.InteropServices.GCHandle tempHandle = (System.Runtime.InteropServices.GCHandle)handle;
        tempHandle.Target = (object)t;
        return c;
    }

    internal static unsafe CTabelka.CData* GetTableDataFromHolder(mj* c)
    {
        // The data block pointer sits at offset 4 of the holder.
        return (CTabelka.CData*)(*((int*)((IntPtr)c + 4)));
    }

    /// <summary>
    /// Frees the definition handle and zeroes the slot; GetDefinitionRoot must not be used on the
    /// slot afterwards.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeDefinitionRoot(nv* c)
    {
        IntPtr handle = new IntPtr(*((int*)c));
        System.Runtime.InteropServices.GCHandle tempHandle = (System.Runtime.InteropServices.GCHandle)handle;
        tempHandle.Free();
        *((int*)c) = 0;
    }

    /// <summary>
    /// Gives the slot a handle with a null target before any definition is set.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe nv* AllocDefinitionRoot(nv* c)
    {
        IntPtr value = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc((object)null);
        *((int*)c) = value.ToInt32();
        return c;
    }

    /// <summary>
    /// Moves nCount four-byte field types between ar and the buffer, with the flag bit at offset 24
    /// of the archive choosing the direction. nCount is reinterpreted as uint, so it must not be
    /// negative.
    /// </summary>
    internal static unsafe void SerializeFieldTypes(CArchive* ar, ePoleType* pElements, int nCount)
    {
        // A null buffer is rejected only when there is something to move. nCount 0 with a null
        // buffer passes, and both loops are skipped.
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        uint remaining = (uint)nCount;
        ePoleType* ptr = pElements;
        if ((*((int*)((IntPtr)ar + 24)) & 1) == 0)
        {
            while (remaining > 0u)
            {
                // Chunks are capped at 536870911 elements so that chunk * 4, at most 2147483644,
                // cannot overflow uint. For 600000000 elements the first pass moves 536870911 and
                // the second 63129089.
                uint chunk = remaining >= 536870911u ? 536870911u : remaining;
                foi(ar, (void*)ptr, chunk * 4u);
                remaining -= chunk;
                ptr = (ePoleType*)((byte*)ptr + chunk * 4u);
            }
        }
        else
        {
            while (remaining > 0u)
            {
                uint chunk = remaining >= 536870911u ? 536870911u : remaining;
                uint size = chunk * 4u;
                // The byte count returned by foj must match the request. A short result raises an
                // archive exception with code 3 and leaves the rest of the buffer untouched.
                if (foj(ar, (void*)ptr, size) != size)
                {
                    AfxThrowArchiveException(3, 0);
                    return;
                }
                remaining -= chunk;
                ptr = (ePoleType*)((byte*)ptr + chunk * 4u);
            }
        }
    }

    /// <summary>
    /// Serializes the element count, then the elements. With the archive flag bit clear, the
    /// current size at offset 8 is written with fof; with it set, a size read by fog is applied
    /// with enk first, so the buffer and count used on the last line already reflect the new size.
    /// </summary>
    internal static unsafe void SerializeFieldTypeArray(nw* c, CArchive* A_0)
    {
        if ((*((int*)((IntPtr)A_0 + 24)) & 1) == 0)
        {
            fof(A_0, (uint)(*((int*)((IntPtr)c + 8))));
        }
        else
        {
            uint newSize = fog(A_0);
            enk(c, (int)newSize, -1);
        }
        // The buffer pointer at offset 4 and the count at offset 8 are read after any resize,
        // which is why this call comes last.
        SerializeFieldTypes(A_0, (ePoleType*)(*((int*)((IntPtr)c + 4))), *((int*)((IntPtr)c + 8)));
    }

    internal static unsafe CRuntimeClass* GetCommonSettingsRuntimeClass()
    {
        return gaj();
    }

    internal static unsafe AFX_MSGMAP* GetCommonSettingsMessageMap(CUstawieniaCommonP* c)
    {
        return enw();
    }

    /// <summary>
    /// Runs the base page's initialization first, then calls fxy on the button member at offset 936
    /// with 19. Returning 1 follows the dialog convention of a non-zero init result.
    /// </summary>
    internal static unsafe int CommonSettingsOnInitDialog(CUstawieniaCommonP* c)
    {
        fzd((CMyPropPage*)c);
        fxy((CButtonST*)((IntPtr)c + 936), 19);
        return 1;
    }

    /// <summary>
    /// The change notification, IsModified, CanHandle and Apply below do no page-specific work:
    /// IsModified always reports false, while CanHandle and Apply always report true.
    /// </summary>
    internal static unsafe void CommonSettingsOnSettingChanged(CUstawieniaCommonP* c, ATL.dr* key, ATL.dr* keyValue, ATL.dr* newValue, ATL.dr* oldValue, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isGlobal)
    {
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool CommonSettingsIsModified(CUstawieniaCommonP* c)
    {
        return false;
    }

    internal static unsafe void CommonSettingsOnClose(CUstawieniaCommonP* c)
    {
        // Close is passed on to the base page helper fzq.
        fzq((CMyPropPageBase*)c);
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool CommonSettingsCanHandle(CUstawieniaCommonP* c, CMyString* name)
    {
        return true;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool CommonSettingsApply(CUstawieniaCommonP* c)
    {
        return true;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool CommonSettingsSetBranch(CUstawieniaCommonP* c, CMyString* oddzialID)
    {
        // Copies the branch id string into the page's member at offset 3312 via fng; the result is
        // always true.
        fng((ATL.dr*)((IntPtr)c + 3312), (ATL.dr*)oddzialID);
        return true;
    }

    internal static unsafe void CommonSettingsUpdateControls(CUstawieniaCommonP* c)
    {
        // c points 324 bytes into the page object, so the page pointer is recovered by stepping
        // back. epb looks up controls on the page, while fxw is called on c itself.
        CUstawieniaCommonP* page = (CUstawieniaCommonP*)((IntPtr)c - 324);
        // Every listed control receives eov(page) as its enable flag, since the flag passed is the
        // negation of locked. Adding a control means adding another identical fxw line with its
        // id.
        bool locked = !eov(page);
        fxw((CDMEHOperations*)c, epb(page, 17009u), 1, !locked, true);
        fxw((CDMEHOperations*)c, epb(page, 19450u), 1, !locked, true);
        fxw((CDMEHOperations*)c, epb(page, 27219u), 1, !locked, true);
        fxw((CDMEHOperations*)c, epb(page, 17011u), 1, !locked, true);
        fxw((CDMEHOperations*)c, epb(page, 1001u), 1, !locked, true);
        fxw((CDMEHOperations*)c, epb(page, 1006u), 1, !locked, true);
        fxw((CDMEHOperations*)c, epb(page, 20032u), 1, !locked, true);
        fxw((CDMEHOperations*)c, epb(page, 20033u), 1, !locked, true);
        // foz runs after all the per-control calls, so it sees their final state.
        foz((CDialogControler*)c);
    }

    internal static unsafe void CommonSettingsCopyToClipboard(CUstawieniaCommonP* c, ATL.dr* text)
    {
        // The native string is converted to a managed string before being placed on the clipboard
        // as text.
        System.Windows.Forms.Clipboard.SetText(new string(fmt((ATL.hu*)text)));
    }

    internal static unsafe ATL.dr* GetStringArrayElement(CStringArray* c, int nIndex)
    {
        // Elements are 4 bytes each, starting at the pointer at offset 4, and the count at offset
        // 8 bounds the index. For count 3, index 2 is accepted, while index 3 or -1 throws.
        if (nIndex >= 0 && nIndex < *((int*)((IntPtr)c + 8)))
        {
            return (ATL.dr*)(nIndex * 4 + *((int*)((IntPtr)c + 4)));
        }
        // AfxThrowInvalidArgException throws, so callers do not receive the null below.
        AfxThrowInvalidArgException();
        return null;
    }

    /// <summary>
    /// Size and Count read the same field at offset 8.
    /// </summary>
    internal static unsafe int GetStringArraySize(CStringArray* c)
    {
        return *((int*)((IntPtr)c + 8));
    }

    internal static unsafe int GetStringArrayCount(CStringArray* c)
    {
        return *((int*)((IntPtr)c + 8));
    }

    internal static unsafe void delete(void* A_0, void* A_1, d.__clr_placement_new_t A_2)
    {
    }

    internal static unsafe void* @new(uint __unnamed000, void* _Where, d.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe CRuntimeClass* GetCrmSettingsRuntimeClass()
    {
        return enp();
    }

    /// <summary>
    /// The CRM page reports false for every name, unlike the common settings page, which reports
    /// true.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool CrmSettingsCanHandle(CUstawieniaCRMOgolne* c, CMyString* name)
    {
        return false;
    }

    /// <summary>
    /// Returns w unchanged; parent is not read.
    /// </summary>
    internal static unsafe CWnd* GetCrmSettingsControl(CUstawieniaCRMOgolne* parent, CWnd* w)
    {
        return w;
    }

    internal static unsafe void* @new(uint __unnamed000, void* _Where, aj.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void delete(void* A_0, void* A_1, aj.__clr_placement_new_t A_2)
    {
    }

    /// <summary>
    /// Destruction and assignment go through the runtime exception_ptr helpers; assignment returns
    /// c for chaining.
    /// </summary>
    internal static unsafe void DestroyExceptionPtr(std.exception_ptr* c)
    {
        __ExceptionPtrDestroy((void*)c);
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.exception_ptr* AssignExceptionPtr(std.exception_ptr* c, std.exception_ptr* _Rhs)
    {
        __ExceptionPtrCopy((void*)c, (void*)_Rhs);
        return c;
    }

    internal static unsafe void SwapContainer(std._Container_base0* c, std._Container_base0* A_0)
    {
    }

    /// <summary>
    /// Copies the first field from _Right and zeroes the second, so the new iterator does not share
    /// the source's link at offset 4. AssignIterator below copies only the first field and keeps
    /// c's second.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std._Iterator_base12* CopyIterator(std._Iterator_base12* c, std._Iterator_base12* _Right)
    {
        *((int*)((IntPtr)c + 4)) = 0;
        *((int*)c) = *((int*)_Right);
        return c;
    }

    internal static unsafe std._Iterator_base12* AssignIterator(std._Iterator_base12* c, std._Iterator_base12* _Right)
    {
        *((int*)c) = *((int*)_Right);
        return c;
    }

    /// <summary>
    /// Returns c without using the allocator or container; the destroyer below is empty.
    /// </summary>
    internal static unsafe std._Fake_proxy_ptr_impl* CreateFakeProxy(std._Fake_proxy_ptr_impl* c, std._Fake_allocator* A_0, std._Container_base0* A_1)
    {
        return c;
    }

    internal static unsafe void DestroyFakeProxy(std._Fake_proxy_ptr_impl* c)
    {
    }

    /// <summary>
    /// Values that are zero or negative as int, including ones with the high bit already set, pass
    /// through unchanged. Positive codes keep their low 16 bits and are ORed with 0x80070000: 5
    /// becomes 0x80070005, which is -2147024891 as an int.
    /// </summary>
    internal static int HRESULT_FROM_WIN32(uint x)
    {
        uint result;
        if ((int)x <= 0)
        {
            result = x;
        }
        else
        {
            result = ((x & 65535u) | 2147942400u);
        }
        return (int)result;
    }

    /// <summary>
    /// Multiplies in 64 bits and stores the result only when the product fits in 32 bits. 70000 *
    /// 60000 = 4200000000 is stored and 0 is returned, while 65536 * 65536 = 4294967296 returns the
    /// failure code and leaves *piResult untouched. MultiplyUIntSafe has the same body.
    /// </summary>
    internal static unsafe int MultiplyUInt(uint* piResult, uint iLeft, uint iRight)
    {
        ulong num = (ulong)iLeft * (ulong)iRight;
        if (num > 4294967295ul)
        {
            return -2147024362;
        }
        *piResult = (uint)num;
        return 0;
    }

    internal static unsafe int MultiplyUIntSafe(uint* piResult, uint iLeft, uint iRight)
    {
        ulong num = (ulong)iLeft * (ulong)iRight;
        if (num > 4294967295ul)
        {
            return -2147024362;
        }
        *piResult = (uint)num;
        return 0;
    }

    /// <summary>
    /// Raises a structured exception with the given code and flags and no arguments.
    /// </summary>
    internal static unsafe void RaiseAtlException(uint dwExceptionCode, uint dwExceptionFlags)
    {
        RaiseException(dwExceptionCode, dwExceptionFlags, 0u, 0);
    }

    /// <summary>
    /// The one code checked here goes to AfxThrowMemoryException, which throws. Any other code,
    /// including non-negative ones, reaches AfxThrowOleException.
    /// </summary>
    internal static void ThrowComError(int hr)
    {
        if (hr == -2147024882)
        {
            AfxThrowMemoryException();
        }
        AfxThrowOleException(hr);
    }

    /// <summary>
    /// Release does nothing; teardown is done by TermCriticalSection.
    /// </summary>
    internal static unsafe void ReleaseCriticalSection(ATL.CComCriticalSection* c)
    {
    }

    internal static unsafe int InitCriticalSection(ATL.CComCriticalSection* c)
    {
        uint lastError;
        int num = 0;
        // gao returns zero on failure. The last error is then converted by the same rule as
        // HRESULT_FROM_WIN32, so 0 means success and a negative value means failure.
        if (gao((_RTL_CRITICAL_SECTION*)c, 0u, 0u) == 0)
        {
            lastError = GetLastError();
            uint result;
            if ((int)lastError <= 0)
            {
                result = lastError;
            }
            else
            {
                result = ((lastError & 65535u) | 2147942400u);
            }
            num = (int)result;
        }
        return num;
    }

    internal static unsafe int TermCriticalSection(ATL.CComCriticalSection* c)
    {
        // Deletion cannot report failure here, so 0 is always returned.
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)c);
        return 0;
    }

    internal static unsafe HINSTANCE__* GetResourceInstance(ATL.CAtlBaseModule* c)
    {
        // The resource instance handle is the int at offset 4.
        return (HINSTANCE__*)(*((int*)((IntPtr)c + 4)));
    }

    /// <summary>
    /// All three heap wrappers use the heap handle stored at offset 4 of c, with flags 0.
    /// HeapRelease skips null pointers, while HeapGetSize passes p through as is.
    /// </summary>
    internal static unsafe void* HeapAllocate(ATL.CWin32Heap* c, uint nBytes)
    {
        return HeapAlloc(*((int*)((IntPtr)c + 4)), 0u, nBytes);
    }

    internal static unsafe void HeapRelease(ATL.CWin32Heap* c, void* p)
    {
        if (p != null)
        {
            HeapFree(*((int*)((IntPtr)c + 4)), 0u, p);
        }
    }

    internal static unsafe uint HeapGetSize(ATL.CWin32Heap* c, void* p)
    {
        return HeapSize(*((int*)((IntPtr)c + 4)), 0u, p);
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CComBSTR* CopyBstr(ATL.CComBSTR* c, ATL.CComBSTR* src)
    {
        // c's slot is written before the check, so on allocation failure it holds null when
        // ThrowComError raises the memory exception. A null source is not an error: c simply
        // becomes null.
        char* value = CopyBstrValue(src);
        *((int*)c) = (int)value;
        if (*((int*)src) != 0 && value == null)
        {
            ThrowComError(-2147024882);
        }
        return c;
    }

    /// <summary>
    /// A null BSTR copies to null. Otherwise a new string is allocated with the source's byte
    /// length, so the copy keeps the exact byte count rather than stopping at a null character.
    /// </summary>
    internal static unsafe char* CopyBstrValue(ATL.CComBSTR* c)
    {
        uint num = (uint)(*((int*)c));
        char* result;
        if (num == 0u)
        {
            result = null;
        }
        else
        {
            if (num != 0u)
            {
                result = SysAllocStringByteLen(*((int*)c), SysStringByteLen(num));
            }
            else
            {
                result = SysAllocStringByteLen(0, 0u);
            }
        }
        return result;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsBstrEmpty(ATL.CComBSTR* c)
    {
        // Only a null pointer counts as empty; a non-null zero-length string does not.
        return *((int*)c) == 0;
    }

    /// <summary>
    /// Clearing the 16-bit type field first makes the destination an empty variant, so VariantCopy
    /// does not try to clear whatever bytes c held before. On failure the variant is left with type
    /// 10 and the failure code at offset 8 before the exception is thrown.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CComVariant* CopyVariant(ATL.CComVariant* c, ATL.CComVariant* varSrc)
    {
        *((short*)c) = 0;
        int num = VariantCopy((tagVARIANT*)c, (tagVARIANT*)varSrc);
        if (num < 0)
        {
            *((short*)c) = 10;
            *((int*)((IntPtr)c + 8)) = num;
            ThrowComError(num);
        }
        return c;
    }

    /// <summary>
    /// Returns VariantCopy's code without checking it. CopyVariantChecked below throws instead and,
    /// unlike CopyVariant, does not clear c first, so c must already hold a valid variant.
    /// </summary>
    internal static unsafe int CopyVariantRaw(ATL.CComVariant* c, tagVARIANT* pSrc)
    {
        return VariantCopy((tagVARIANT*)c, pSrc);
    }

    internal static unsafe void CopyVariantChecked(ATL.CComVariant* c, tagVARIANT* pSrc)
    {
        int num = VariantCopy((tagVARIANT*)c, pSrc);
        if (num < 0)
        {
            *((short*)c) = 10;
            *((int*)((IntPtr)c + 8)) = num;
            ThrowComError(num);
        }
    }

    /// <summary>
    /// Fills the empty-string header: the field at offset 12 becomes 2, and all others, including
    /// the two 16-bit slots at offsets 16 and 18, become zero. The manager pointer in the first
    /// field is set later by SetNilStringManager.
    /// </summary>
    internal static unsafe ATL.CNilStringData* InitNilStringData(ATL.CNilStringData* c)
    {
        *((int*)c) = 0;
        *((int*)((IntPtr)c + 12)) = 2;
        *((int*)((IntPtr)c + 4)) = 0;
        *((int*)((IntPtr)c + 8)) = 0;
        *((short*)((IntPtr)c + 16)) = 0;
        *((short*)((IntPtr)c + 18)) = 0;
        return c;
    }

    internal static unsafe void SetNilStringManager(ATL.CNilStringData* c, ATL.IAtlStringMgr* pMgr)
    {
        *((int*)c) = (int)pMgr;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CFileTimeSpan* AssignFileTimeSpan(ATL.CFileTimeSpan* c, ATL.CFileTimeSpan* span)
    {
        *((long*)c) = *((long*)span);
        return c;
    }

    internal static int _AfxInitManaged()
    {
        return 0;
    }

    /// <summary>
    /// Only calls fmg on the member at offset 20; arSrc is not read. AssignDumpContext below
    /// returns c unchanged.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe CArchive* AssignArchive(CArchive* c, CArchive* arSrc)
    {
        fmg((ATL.dr*)((IntPtr)c + 20));
        return c;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe CDumpContext* AssignDumpContext(CDumpContext* c, CDumpContext* dcSrc)
    {
        return c;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CHandle* TransferHandle(ATL.CHandle* c, ATL.CHandle* h)
    {
        // Reading h before zeroing it and writing c last keeps the handle intact when c and h are
        // the same object. Otherwise ownership moves and h is left empty.
        void* value = (void*)(*((int*)h));
        *((int*)h) = 0;
        *((int*)c) = (int)value;
        return c;
    }

    /// <summary>
    /// Stores h without reading the previous value. DetachHandle below returns the stored value and
    /// clears the slot, handing ownership to the caller.
    /// </summary>
    internal static unsafe void AttachHandle(ATL.CHandle* c, void* h)
    {
        *((int*)c) = (int)h;
    }

    internal static unsafe void* DetachHandle(ATL.CHandle* c)
    {
        int num = *((int*)c);
        *((int*)c) = 0;
        return (void*)num;
    }

    internal static unsafe ATL.CAtlReleaseManagedClassFactories* InitReleaseClassFactories(ATL.CAtlReleaseManagedClassFactories* c)
    {
        return c;
    }

    /// <summary>
    /// Registers euc to run at managed exit.
    /// </summary>
    internal static unsafe void RegisterExitCleanup()
    {
        _atexit_m(euc);
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CRegKey* TransferRegKey(ATL.CRegKey* c, ATL.CRegKey* key)
    {
        // All three source fields are read before any is cleared, so transferring a key to itself
        // keeps them. Otherwise key ends zeroed, and c takes the handle, the view flags and the
        // transaction manager.
        uint samWOW64 = (uint)(*((int*)((IntPtr)key + 4)));
        ATL.CAtlTransactionManager* transactionManager = (ATL.CAtlTransactionManager*)(*((int*)((IntPtr)key + 8)));
        HKEY__* hKey = (HKEY__*)(*((int*)key));
        *((int*)key) = 0;
        *((int*)((IntPtr)key + 4)) = 0;
        *((int*)((IntPtr)key + 8)) = 0;
        *((int*)c) = (int)hKey;
        *((int*)((IntPtr)c + 4)) = (int)samWOW64;
        *((int*)((IntPtr)c + 8)) = (int)transactionManager;
        return c;
    }

    /// <summary>
    /// Returns the key handle and clears all three fields. AttachRegKey below also clears the flags
    /// and manager while storing the new handle.
    /// </summary>
    internal static unsafe HKEY__* DetachRegKey(ATL.CRegKey* c)
    {
        int hKey = *((int*)c);
        *((int*)c) = 0;
        *((int*)((IntPtr)c + 4)) = 0;
        *((int*)((IntPtr)c + 8)) = 0;
        return (HKEY__*)hKey;
    }

    internal static unsafe void AttachRegKey(ATL.CRegKey* c, HKEY__* hKey)
    {
        *((int*)c) = (int)hKey;
        *((int*)((IntPtr)c + 4)) = 0;
        *((int*)((IntPtr)c + 8)) = 0;
    }

    /// <summary>
    /// A null pointer and a first field other than 44 both return the same failure code. Otherwise
    /// the field at offset 28 is zeroed, and the result of initializing the critical section at
    /// offset 4 is returned.
    /// </summary>
    internal static unsafe int InitWinModule(ATL._ATL_WIN_MODULE70* pWinModule)
    {
        int result;
        if (pWinModule == null)
        {
            result = -2147024809;
        }
        else
        {
            if (*((int*)pWinModule) != 44)
            {
                result = -2147024809;
            }
            else
            {
                *((int*)((IntPtr)pWinModule + 28)) = 0;
                result = InitCriticalSection((ATL.CComCriticalSection*)((IntPtr)pWinModule + 4));
            }
        }
        return result;
    }

    internal static unsafe ATL.IAtlStringMgr* GetStringManager(ATL.CAtlStringMgr* c)
    {
        return (ATL.IAtlStringMgr*)c;
    }

    /// <summary>
    /// Both the initializer and EnsureStringManager just call euk.
    /// </summary>
    internal static unsafe ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* InitStringManager(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* c)
    {
        euk();
        return c;
    }

    internal static unsafe void* GetStringManagerInitializerAddress(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* c)
    {
        return (void*)c;
    }

    internal static unsafe void EnsureStringManager()
    {
        euk();
    }

    /// <summary>
    /// The data follows an 8-byte header.
    /// </summary>
    internal static unsafe void* GetPlexData(CPlex* c)
    {
        return (void*)((IntPtr)c + 8);
    }

    /// <summary>
    /// Only negative codes are reported; zero and positive values return quietly.
    /// </summary>
    internal static void CheckComResult(int hr)
    {
        if (hr < 0)
        {
            _com_issue_error(hr);
        }
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe _variant_t* CopyVariantT(_variant_t* c, _variant_t* varSrc)
    {
        // VariantInit gives the destination a defined empty state before copying, so VariantCopy
        // does not act on leftover bytes. Failures go through _com_issue_error.
        VariantInit((tagVARIANT*)c);
        int num = VariantCopy((tagVARIANT*)c, (tagVARIANT*)varSrc);
        if (num < 0)
        {
            _com_issue_error(num);
        }
        return c;
    }

    /// <summary>
    /// Both currency methods copy the 64-bit value whole.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CComCurrency* AssignCurrency(ATL.CComCurrency* c, ATL.CComCurrency* curSrc)
    {
        *((long*)c) = *((long*)curSrc);
        return c;
    }

    internal static unsafe ATL.CComCurrency* CopyCurrency(ATL.CComCurrency* c, ATL.CComCurrency* curSrc)
    {
        *((long*)c) = *((long*)curSrc);
        return c;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.qf* AssignStdObject(std.qf* c, std.qf* A_0)
    {
        return c;
    }

    internal static unsafe void DestroyStringHashKey(CStringHashKey* c)
    {
        fnd((ATL.dr*)c);
    }

    /// <summary>
    /// Token copy and destruction go through gba and gbb.
    /// </summary>
    internal static unsafe void DestroyCancellationToken(ap.__l2.qi* c)
    {
        gbb((CCancellationToken*)c);
    }

    internal static unsafe ap.__l2.qi* CopyCancellationToken(ap.__l2.qi* c, ap.__l2.qi* A_0)
    {
        gba((CCancellationToken*)c, (CCancellationToken*)A_0);
        return c;
    }

    /// <summary>
    /// Callback and completion roots share the ql handle helpers: destroy frees c's own handle, and
    /// copy gives c a new handle to the same target.
    /// </summary>
    internal static unsafe void DestroyCallbackRoot(LAMBDA.av.__l2.qk* c)
    {
        FreeHandleRoot((ql*)c);
    }

    internal static unsafe LAMBDA.av.__l2.qk* CopyCallbackRoot(LAMBDA.av.__l2.qk* c, LAMBDA.av.__l2.qk* A_0)
    {
        CopyHandleRoot((ql*)c, (ql*)A_0);
        return c;
    }

    internal static unsafe void DestroyCompletionRoot(LAMBDA.aw.__l2.qn* c)
    {
        FreeHandleRoot((ql*)c);
    }

    internal static unsafe LAMBDA.aw.__l2.qn* CopyCompletionRoot(LAMBDA.aw.__l2.qn* c, LAMBDA.aw.__l2.qn* A_0)
    {
        CopyHandleRoot((ql*)c, (ql*)A_0);
        return c;
    }

    /// <summary>
    /// fmg copies the string; assignment and copy construction do the same thing.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe CStringHashKey* AssignStringHashKey(CStringHashKey* c, CStringHashKey* A_0)
    {
        fmg((ATL.dr*)c, (ATL.dr*)A_0);
        return c;
    }

    internal static unsafe CStringHashKey* CopyStringHashKey(CStringHashKey* c, CStringHashKey* A_0)
    {
        fmg((ATL.dr*)c, (ATL.dr*)A_0);
        return c;
    }

    /// <summary>
    /// Task roots use the qx helpers, under the same rules as the ql roots.
    /// </summary>
    internal static unsafe void DestroyTaskRoot(ao.__l2.qw* c)
    {
        FreeObjectRoot((qx*)c);
    }

    internal static unsafe ao.__l2.qw* CopyTaskRoot(ao.__l2.qw* c, ao.__l2.qw* A_0)
    {
        CopyObjectRoot((qx*)c, (qx*)A_0);
        return c;
    }

    /// <summary>
    /// Drops the low four bits: 0x1234 gives 0x123, and keys 0 to 15 all share bucket 0.
    /// </summary>
    internal static uint ComputeHashBucket(uint key)
    {
        return key >> 4;
    }

    internal static unsafe void RegisterCustomMessage()
    {
        // Stores the id returned for der in dju.
        dju = RegisterWindowMessageW(der);
    }

    internal static void RegisterTimer()
    {
        // Stores the result in dgz.
        dgz = RegisterWindowTimer();
    }

    /// <summary>
    /// Frees c's handle and zeroes the slot; call it once per handle made by CopyObjectRoot.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeObjectRoot(qx* c)
    {
        IntPtr handle = new IntPtr(*((int*)c));
        System.Runtime.InteropServices.GCHandle tempHandle = (System.Runtime.InteropServices.GCHandle)handle;
        tempHandle.Free();
        *((int*)c) = 0;
    }

    /// <summary>
    /// Allocates a fresh handle to r's target instead of sharing r's handle, so c and r can each be
    /// freed without affecting the other. c is treated as fresh storage: its slot is written
    /// without being read.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe qx* CopyObjectRoot(qx* c, qx* r)
    {
        IntPtr handle = new IntPtr(*((int*)r));
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)handle;
        IntPtr value = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(gCHandle.Target);
        *((int*)c) = value.ToInt32();
        return c;
    }

    /// <summary>
    /// Same as FreeObjectRoot, for ql slots.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeHandleRoot(ql* c)
    {
        IntPtr handle = new IntPtr(*((int*)c));
        System.Runtime.InteropServices.GCHandle tempHandle = (System.Runtime.InteropServices.GCHandle)handle;
        tempHandle.Free();
        *((int*)c) = 0;
    }

    /// <summary>
    /// Same as CopyObjectRoot, for ql slots.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ql* CopyHandleRoot(ql* c, ql* r)
    {
        IntPtr handle = new IntPtr(*((int*)r));
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)handle;
        IntPtr value = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(gCHandle.Target);
        *((int*)c) = value.ToInt32();
        return c;
    }

    internal static unsafe ushort* GetWideCharAt(ATL.wb* c, int nIndex)
    {
        // The length at offset 4 bounds the index, and elements are 2 bytes each from the pointer
        // in the first field. For length 4, index 3 is accepted, while index 4 raises a structured
        // exception with code 3221225612 and flag 1.
        if (nIndex >= 0 && nIndex < *((int*)((IntPtr)c + 4)))
        {
            return (ushort*)(nIndex * 2 + *((int*)c));
        }
        RaiseAtlException(3221225612u, 1u);
        return null;
    }

    /// <summary>
    /// Frees the buffer only when the pointer is set, then zeroes all three fields, so a second
    /// call frees nothing. InitWideBuffer gives the same all-zero state.
    /// </summary>
    internal static unsafe void FreeWideBuffer(ATL.wb* c)
    {
        uint num = (uint)(*((int*)c));
        if (num != 0u)
        {
            free(num);
            *((int*)c) = 0;
        }
        *((int*)((IntPtr)c + 4)) = 0;
        *((int*)((IntPtr)c + 8)) = 0;
    }

    internal static unsafe int GetWideLength(ATL.wb* c)
    {
        return *((int*)((IntPtr)c + 4));
    }

    internal static unsafe ATL.wb* InitWideBuffer(ATL.wb* c)
    {
        *((int*)c) = 0;
        *((int*)((IntPtr)c + 4)) = 0;
        *((int*)((IntPtr)c + 8)) = 0;
        return c;
    }

    /// <summary>
    /// These destroyers forward to fgf and fgj; the entry and value caches have nothing to release.
    /// </summary>
    internal static unsafe void DestroyCacheMap(std.lr* c)
    {
        fgf((std.lo*)c);
    }

    internal static unsafe void DestroyCacheTable(std.wp* c)
    {
        fgj((std.xc*)c);
    }

    internal static unsafe void DestroyEntryCache(std.wt* c)
    {
    }

    internal static unsafe void DestroyValueCache(std.wx* c)
    {
    }

    internal static unsafe void DestroyCacheMapBase(std.lo* c)
    {
        fgf(c);
    }

    internal static unsafe void DestroyCacheTableBase(std.xc* c)
    {
        fgj(c);
    }

    /// <summary>
    /// Both return the iterator's own address reinterpreted, so the pair is read in place rather
    /// than copied.
    /// </summary>
    internal static unsafe std.xe* GetPairFromIterator(std.qo* c)
    {
        return (std.xe*)c;
    }

    internal static unsafe std.xe* GetPairFromIteratorCopy(std.qo* c)
    {
        return (std.xe*)c;
    }
}
