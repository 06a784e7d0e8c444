/*
 * Lets native-side structures reach managed declaration objects by keeping a GCHandle, stored as a
 * 32-bit int, in their memory. allocateObject and the init overload for mn write a handle with a
 * null target, setForObject puts a declaration into it, getFromObject reads it back and
 * deallocateObject frees it and zeroes the slot. A CMVInfoBase keeps a pointer to such a slot at
 * byte offset 4, and nearly every accessor below follows that pointer and forwards to a property
 * or method of the declaration. A slot must be allocated and then set before the getters return a
 * declaration.
 */
using System;
using System.Runtime.InteropServices;
using Zalledor.Data.DT.MultiValues.Declarations;

internal partial class Module1
{
    /// <summary>
    /// Allocates a GCHandle with a null target and writes its value, narrowed to int, into the
    /// first four bytes of e, the same steps allocateObject takes for an ng slot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe mn* init(mn* e)
    {
        IntPtr t = (IntPtr)GCHandle.Alloc(null);
        *(((int*)(e))) = (int)t.ToPointer();
        return e;
    }

    /// <summary>
    /// Returns the argument unchanged; _Alval, _Val and _Right below do the same.
    /// </summary>
    internal static unsafe MVV.bt.__l2.mm* init(MVV.bt.__l2.mm* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Frees e with size 8 only when _Dealloc is true; with false it does nothing and the caller
    /// keeps the memory.
    /// </summary>
    internal static unsafe void init(std.mo* e, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete((void*)e, 8u);
        }
    }

    /// <summary>
    /// Computes the address four bytes past e without reading or writing memory there.
    /// </summary>
    internal static unsafe void* get_allocator(std.mo* e)
    {
        return (void*)((byte*)(e) + 4);
    }

    /// <summary>
    /// Returns true for any argument, including null.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool _Buy(MVV.bt.__l2.mm* _Arg)
    {
        return true;
    }

    internal static unsafe MVV.bt.__l2.mm* _Alval(MVV.bt.__l2.mm* _Arg)
    {
        return _Arg;
    }

    internal static unsafe MVV.bt.__l2.mm* _Val(MVV.bt.__l2.mm* _Val)
    {
        return _Val;
    }

    internal static unsafe MVV.bt.__l2.mm* _Right(MVV.bt.__l2.mm* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Casts the CMMVValueCommon pointer to CMMVValueBase and reads the handle from its first int.
    /// The six item-flag accessors below work this way, and their setters return true once the
    /// property is assigned.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool get_IsItemMoveable(MVV.CMMVValueCommon* e)
    {
        return getFromObject((MVV.CMMVValueBase*)e).IsItemMoveable;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool set_IsItemMoveable(MVV.CMMVValueCommon* e, [MarshalAs(UnmanagedType.U1)] bool newIsPrzenaszalna)
    {
        getFromObject((MVV.CMMVValueBase*)e).IsItemMoveable = newIsPrzenaszalna;
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool get_IsItemLockedForEditing(MVV.CMMVValueCommon* e)
    {
        return getFromObject((MVV.CMMVValueBase*)e).IsItemLockedForEditing;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool set_IsItemLockedForEditing(MVV.CMMVValueCommon* e, [MarshalAs(UnmanagedType.U1)] bool newIsLocked)
    {
        getFromObject((MVV.CMMVValueBase*)e).IsItemLockedForEditing = newIsLocked;
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool get_IsItemLockedForDeleting(MVV.CMMVValueCommon* e)
    {
        return getFromObject((MVV.CMMVValueBase*)e).IsItemLockedForDeleting;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool set_IsItemLockedForDeleting(MVV.CMMVValueCommon* e, [MarshalAs(UnmanagedType.U1)] bool isNotDeleteable)
    {
        getFromObject((MVV.CMMVValueBase*)e).IsItemLockedForDeleting = isNotDeleteable;
        return true;
    }

    /// <summary>
    /// The as-cast yields null when the declaration in the handle does not implement
    /// IDTMVDictionaryValueItem, so callers must check the result.
    /// </summary>
    internal static unsafe Zalledor.Data.DT.MultiValues.IDTMVDictionaryValueItem getFromDictionaryValue(MVV.CMMVValueSlownik* e)
    {
        return getFromObject((MVV.CMMVValueBase*)e) as Zalledor.Data.DT.MultiValues.IDTMVDictionaryValueItem;
    }

    /// <summary>
    /// Converts the CNString with To_String before assigning; if the as-cast yields null, the
    /// property assignment throws NullReferenceException.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool setTxtValue(MVV.CMMVValueSlownik* e, CNString* txtValue)
    {
        byte* base1 = (byte*)e - 68;
        Zalledor.Data.DT.MultiValues.IDTMVDictionaryValueItem item = getFromObject((MVV.CMMVValueBase*)base1) as Zalledor.Data.DT.MultiValues.IDTMVDictionaryValueItem;
        item.AdditionalDescription = To_String(txtValue);
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasTxtValue(MVV.CMMVValueSlownik* e)
    {
        Zalledor.Data.DT.MultiValues.IDTMVDictionaryValueItem item = getFromObject((MVV.CMMVValueBase*)e) as Zalledor.Data.DT.MultiValues.IDTMVDictionaryValueItem;
        if (item.AdditionalDescription == null)
            return false;
        return get_IsValueNull((MVV.CMMVValueBase*)e);
    }

    internal static unsafe void delete(void* A_0, void* A_1, c.__clr_placement_new_t A_2)
    {
    }

    internal static unsafe void* @new(uint __unnamed000, void* _Where, c.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    /// <summary>
    /// Fills the first int of CData with a new null-target handle, so set must run before get or
    /// the typed getters can return a declaration.
    /// </summary>
    internal static unsafe NMV.CMVInfoBase.CData* autogeninitializerctorCData(NMV.CMVInfoBase.CData* e)
    {
        allocateObject((ng*)e);
        return e;
    }

    /// <summary>
    /// Reads the CData pointer from offset 4. If it is nonzero, the method frees its handle,
    /// deletes the block with size 4 and zeroes the field, so a second call finds 0 and does
    /// nothing.
    /// </summary>
    internal static unsafe void deallocate(NMV.CMVInfoBase* e)
    {
        NMV.CMVInfoBase.CData* _Ptr;
        uint index = (uint)(*(int*)((byte*)e + 4));
        if (index != 0)
        {
            _Ptr = (NMV.CMVInfoBase.CData*)index;
            deallocateObject((ng*)_Ptr);
            delete((void*)_Ptr, 4u);
            *(int*)((byte*)e + 4) = 0;
        }
    }

    /// <summary>
    /// Always frees the handle, then deletes the block only when bit 0 of A_0 is set: A_0 = 1
    /// releases both, A_0 = 0 releases only the handle. It returns e in either case.
    /// </summary>
    internal static unsafe void* init(NMV.CMVInfoBase.CData* e, uint A_0)
    {
        deallocateObject((ng*)e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 4u);
        }
        return e;
    }

    /// <summary>
    /// Frees only the handle. The CData memory and the pointer at offset 4 of its owner stay in
    /// place.
    /// </summary>
    internal static unsafe void deallocate(NMV.CMVInfoBase.CData* e)
    {
        deallocateObject((ng*)e);
    }

    /// <summary>
    /// Returns the stored CData pointer as is, which is null after deallocate has zeroed it.
    /// </summary>
    internal static unsafe NMV.CMVInfoBase.CData* getptr(NMV.CMVInfoBase* e)
    {
        return (NMV.CMVInfoBase.CData*)(*(int*)((byte*)e + 4));
    }

    /// <summary>
    /// Replaces the target of the handle already in the slot; it allocates nothing, so the slot
    /// must hold a live handle.
    /// </summary>
    internal static unsafe void set(NMV.CMVInfoBase* e, IMVValueDeclaration netValue)
    {
        setForObject((ng*)(*(int*)((byte*)e + 4)), netValue);
    }

    /// <summary>
    /// Central read used by the typed cast helpers further down.
    /// </summary>
    internal static unsafe IMVValueDeclaration get(NMV.CMVInfoBase* e)
    {
        return getFromObject((ng*)(*(int*)((byte*)e + 4)));
    }

    /// <summary>
    /// Casts the managed enum numerically, so the native and managed enumerations must share the
    /// same values.
    /// </summary>
    internal static unsafe eMVInputType get_InputType(NMV.CMVInfoBase* e)
    {
        return (eMVInputType)getFromObject((ng*)(*(int*)((byte*)e + 4))).InputType.InputType;
    }

    internal static unsafe NMV.eMVDBDataType InputType_get_DBDataType(NMV.CMVInfoBase* e)
    {
        return (NMV.eMVDBDataType)getFromObject((ng*)(*(int*)((byte*)e + 4))).InputType.DBDataType;
    }

    internal static unsafe eDataType get_DataTypeFor(NMV.CMVInfoBase* e)
    {
        return (eDataType)getFromObject((ng*)(*(int*)((byte*)e + 4))).DataTypeFor;
    }

    internal static unsafe eMVZnaczenie getZnaczenie(NMV.CMVInfoBase* e)
    {
        // A null Meaning is reported as znaczenieDowolne; any other value passes through by
        // numeric cast.
        System.Nullable<Zalledor.Internal.Enums.ZnaczenieWartosciDowolnej> znaczenie = (getFromObject((ng*)(*(int*)((byte*)e + 4))).Meaning);
        return znaczenie == null ? eMVZnaczenie.znaczenieDowolne : (eMVZnaczenie)znaczenie;
    }

    internal static unsafe int get_Lp(NMV.CMVInfoBase* e)
    {
        return getFromObject((ng*)(*(int*)((byte*)e + 4))).Lp;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool set_Znaczenie(NMV.CMVInfoBase* e, eMVZnaczenie* iZnaczenie)
    {
        int tmpiZnaczenie = (int)*iZnaczenie;
        // Maps 0 to null and other values by cast, e.g. *iZnaczenie = 0 stores null and 3 stores
        // 3.
        getFromObject((ng*)(*(int*)((byte*)e + 4))).Meaning = tmpiZnaczenie == 0 ? (System.Nullable<Zalledor.Internal.Enums.ZnaczenieWartosciDowolnej>)null : (System.Nullable<Zalledor.Internal.Enums.ZnaczenieWartosciDowolnej>)tmpiZnaczenie;
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool set_Opis(NMV.CMVInfoBase* e, ATL.dx* o)
    {
        // GetString yields a char pointer, and new string copies characters up to the terminating
        // null into a managed string.
        string wartosc = new string(GetString((ATL.hu*)o));
        getFromObject((ng*)(*(int*)((byte*)e + 4))).Description = wartosc;
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool set_NazwaZmiennej(NMV.CMVInfoBase* e, ATL.dx* nZmiennej)
    {
        string wartosc = new string(GetString((ATL.hu*)nZmiennej));
        getFromObject((ng*)(*(int*)((byte*)e + 4))).VariableName = wartosc;
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool getIsMandatory(NMV.CMVInfoBase* e, [MarshalAs(UnmanagedType.U1)] bool checkAllWarunki)
    {
        return !getFromObject((ng*)(*(int*)((byte*)e + 4))).GetIsMandatory(checkAllWarunki) ? true : false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool set_Obowiazkowa(NMV.CMVInfoBase* e, [MarshalAs(UnmanagedType.U1)] bool nieobowiazkowa)
    {
        byte tmpnieobowiazkowa = (byte)(!(bool)nieobowiazkowa ? 1 : 0);
        getFromObject((ng*)(*(int*)((byte*)e + 4))).IsMandatory = tmpnieobowiazkowa != 0 ? true : false;
        return true;
    }

    /// <summary>
    /// Forwards checkAllWarunki to GetTrybDrukowania and casts the result numerically to the native
    /// enum.
    /// </summary>
    internal static unsafe NMV.eMVDrukowanieMode getTrybDrukowania(NMV.CMVInfoBase* e, [MarshalAs(UnmanagedType.U1)] bool checkAllWarunki)
    {
        return (NMV.eMVDrukowanieMode)getFromObject((ng*)(*(int*)((byte*)e + 4))).GetTrybDrukowania(checkAllWarunki);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool set_TrybDrukowania(NMV.CMVInfoBase* e, NMV.eMVDrukowanieMode* mode)
    {
        // Reads the mode as a raw int and casts it to the managed enum, with no range check.
        getFromObject((ng*)(*(int*)((byte*)e + 4))).TrybDrukowania = (Zalledor.Internal.Enums.TrybDrukowaniaWartosciDowolnej)(*(int*)mode);
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool getMayEditAfterRecordClosed(NMV.CMVInfoBase* e, [MarshalAs(UnmanagedType.U1)] bool checkAllWarunki)
    {
        return getFromObject((ng*)(*(int*)((byte*)e + 4))).GetMayEditAfterRecordClosed(checkAllWarunki);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool set_MayEditAfterRecordClosed(NMV.CMVInfoBase* e, [MarshalAs(UnmanagedType.U1)] bool mEditAfterClose)
    {
        getFromObject((ng*)(*(int*)((byte*)e + 4))).MayEditAfterRecordClosed = mEditAfterClose;
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool getIsFastAccess(NMV.CMVInfoBase* e, [MarshalAs(UnmanagedType.U1)] bool checkAllWarunki)
    {
        return getFromObject((ng*)(*(int*)((byte*)e + 4))).IsFastAccess;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool getIsWWWExchange(NMV.CMVInfoBase* e, [MarshalAs(UnmanagedType.U1)] bool checkAllWarunki)
    {
        return getFromObject((ng*)(*(int*)((byte*)e + 4))).GetIsWwwExchange(checkAllWarunki);
    }

    /// <summary>
    /// Each accessor from here on reads the slot pointer at offset 4 again, so a set_ call and a
    /// later get call reach the same declaration object as long as the slot is not reassigned.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool get_IsCopyable(NMV.CMVInfoBase* e)
    {
        return getFromObject((ng*)(*(int*)((byte*)e + 4))).IsCopyable;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool getIsEWDOCExchange(NMV.CMVInfoBase* e)
    {
        return getFromObject((ng*)(*(int*)((byte*)e + 4))).IsEWDOCExchange;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool getShouldBeFilled(NMV.CMVInfoBase* e)
    {
        return getFromObject((ng*)(*(int*)((byte*)e + 4))).ShouldBeFilled;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool getIsForProgrammers(NMV.CMVInfoBase* e)
    {
        return getFromObject((ng*)(*(int*)((byte*)e + 4))).IsForProgrammers;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool set_IsForProgrammers(NMV.CMVInfoBase* e, [MarshalAs(UnmanagedType.U1)] bool isFor)
    {
        getFromObject((ng*)(*(int*)((byte*)e + 4))).IsForProgrammers = isFor;
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool set_IsFastAccess(NMV.CMVInfoBase* e, [MarshalAs(UnmanagedType.U1)] bool isFD)
    {
        getFromObject((ng*)(*(int*)((byte*)e + 4))).IsFastAccess = isFD;
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool set_IsWWWExchange(NMV.CMVInfoBase* e, [MarshalAs(UnmanagedType.U1)] bool isWWW)
    {
        getFromObject((ng*)(*(int*)((byte*)e + 4))).IsWwwExchange = isWWW;
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool set_IsCopyable(NMV.CMVInfoBase* e, [MarshalAs(UnmanagedType.U1)] bool isCopyable)
    {
        getFromObject((ng*)(*(int*)((byte*)e + 4))).IsCopyable = isCopyable;
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool set_IsEWDOCExchange(NMV.CMVInfoBase* e, [MarshalAs(UnmanagedType.U1)] bool isEWDOC)
    {
        getFromObject((ng*)(*(int*)((byte*)e + 4))).IsEWDOCExchange = isEWDOC;
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool set_ShouldBeFilled(NMV.CMVInfoBase* e, [MarshalAs(UnmanagedType.U1)] bool shouldBe)
    {
        getFromObject((ng*)(*(int*)((byte*)e + 4))).ShouldBeFilled = shouldBe;
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool set_IsMoveable(NMV.CMVInfoBase* e, [MarshalAs(UnmanagedType.U1)] bool przenaszalna, [MarshalAs(UnmanagedType.U1)] bool alwaysprzenaszalna)
    {
        // Does two lookups through the same slot and sets both flags on one declaration; neither
        // value is checked against the other.
        getFromObject((ng*)(*(int*)((byte*)e + 4))).IsMoveable = przenaszalna;
        getFromObject((ng*)(*(int*)((byte*)e + 4))).IsAlwaysMoveable = alwaysprzenaszalna;
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool getIsMoveable(NMV.CMVInfoBase* e, [MarshalAs(UnmanagedType.U1)] bool checkAllWarunki)
    {
        return getFromObject((ng*)(*(int*)((byte*)e + 4))).GetIsMoveable(checkAllWarunki);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool getIsAlwaysMoveable(NMV.CMVInfoBase* e, [MarshalAs(UnmanagedType.U1)] bool checkAllWarunki)
    {
        return getFromObject((ng*)(*(int*)((byte*)e + 4))).GetIsAlwaysMoveable(checkAllWarunki);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool setIsHot(NMV.CMVInfoBase* e, [MarshalAs(UnmanagedType.U1)] bool ishot)
    {
        getFromObject((ng*)(*(int*)((byte*)e + 4))).IsHot = ishot;
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool getIsHot(NMV.CMVInfoBase* e, [MarshalAs(UnmanagedType.U1)] bool checkAllWarunki)
    {
        return getFromObject((ng*)(*(int*)((byte*)e + 4))).IsHot;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool set_HasChangesLogging(NMV.CMVInfoBase* e, [MarshalAs(UnmanagedType.U1)] bool hasColumns)
    {
        getFromObject((ng*)(*(int*)((byte*)e + 4))).HasChangesLogging = hasColumns;
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool get_HasChangesLogging(NMV.CMVInfoBase* e)
    {
        return getFromObject((ng*)(*(int*)((byte*)e + 4))).HasChangesLogging;
    }

    /// <summary>
    /// Asubdatatyp converts the native subtype before the managed validity check.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool isValidForSubDataType(NMV.CMVInfoBase* e, NMV.CMVPodrodzaj* podrodzaj)
    {
        return getFromObject((ng*)(*(int*)((byte*)e + 4))).IsValidForSubDataType(Asubdatatyp(podrodzaj));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool set_Page(NMV.CMVInfoBase* e, ATL.dx* mvg_id)
    {
        // _wtoi parses the leading decimal digits, e.g. "12" gives 12, and returns 0 for text with
        // no number.
        int pageId = _wtoi(GetString((ATL.hu*)mvg_id));
        IMVPage[] pages = MVDeclarationsManager.Instance.GetAllPages();
        // Scans all pages in order and assigns the first one whose ID matches; if none matches, it
        // returns false and leaves Page as it was.
        for (int i = 0; i < pages.Length; i++)
        {
            IMVPage iMVPage = pages[i];
            if (((Zalledor.Data.DT.SMV.IMVPage)iMVPage).ID == pageId)
            {
                getFromObject((ng*)(*(int*)((byte*)e + 4))).Page = iMVPage;
                return true;
            }
        }
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hasAnyFieldInDB(NMV.CMVInfoBase* e)
    {
        return MVDeclarationsExtensions.HasAnyFieldInDatabase(getFromObject((ng*)(*(int*)((byte*)e + 4))), true);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool get_IsDeclarationEditable(NMV.CMVInfoBase* e)
    {
        return getFromObject((ng*)(*(int*)((byte*)e + 4))).IsDeclarationEditable;
    }

    /// <summary>
    /// Inverts IsInvalid, so the native side receives true for a usable declaration.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool get_IsValid(NMV.CMVInfoBase* e)
    {
        return !getFromObject((ng*)(*(int*)((byte*)e + 4))).IsInvalid;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool setZwartoscDomyslnej(NMV.CMVInfoBase* e, CNString* txt)
    {
        getFromObject((ng*)(*(int*)((byte*)e + 4))).DefaultValueAsText = To_String(txt);
        return true;
    }

    /// <summary>
    /// Takes the denied-subtype array once, then removes each entry through a fresh lookup; an
    /// empty array leaves nothing to remove and still returns true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool nieEdytujPodrodzajow(NMV.CMVInfoBase* e)
    {
        MVSubDataType[] array = getFromObject((ng*)(*(int*)((byte*)e + 4))).GetDeniedSubDataTypes();
        for (int i = 0; i < array.Length; i++)
        {
            MVSubDataType subDataType = array[i];
            getFromObject((ng*)(*(int*)((byte*)e + 4))).RemoveDeniedSubDataType((Zalledor.Data.DB.MultiValues.IMVSubDataType)subDataType);
        }
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool nieEdytujPodrodzaj(NMV.CMVInfoBase* e, NMV.CMVPodrodzaj* pr)
    {
        // A subtype reported by IsNoEditable is skipped, and the call still returns true with
        // nothing changed.
        if (IsNoEditable(pr))
            return true;

        getFromObject((ng*)(*(int*)((byte*)e + 4))).AddDeniedSubDataType(Asubdatatyp(pr));
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool edytujPodrodzaj(NMV.CMVInfoBase* e, NMV.CMVPodrodzaj* pr)
    {
        // Same guard as nieEdytujPodrodzaj, with the opposite effect on the denied list.
        if (IsNoEditable(pr))
            return true;

        getFromObject((ng*)(*(int*)((byte*)e + 4))).RemoveDeniedSubDataType(Asubdatatyp(pr));
        return true;
    }

    /// <summary>
    /// Rebuilds the GCHandle from the int at e and casts its Target. A null target returns null; a
    /// target that is not an IMVValueDeclaration throws InvalidCastException.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe IMVValueDeclaration getFromObject(ng* e)
    {
        IntPtr base0 = new IntPtr(*(int*)(e));
        GCHandle base1 = (GCHandle)base0;
        IMVValueDeclaration base2 = (IMVValueDeclaration)(base1.Target);
        return base2;
    }

    /// <summary>
    /// Changes only the target, so the handle value stored in native memory stays valid.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe ng* setForObject(ng* e, IMVValueDeclaration t)
    {
        IntPtr base0 = new IntPtr(*(int*)(e));
        GCHandle base1 = (GCHandle)base0;
        base1.Target = t;
        return e;
    }

    /// <summary>
    /// Frees the handle, then zeroes the slot so the stale handle value no longer remains in native
    /// memory.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void deallocateObject(ng* e)
    {
        IntPtr base0 = new IntPtr(*(int*)(e));
        GCHandle base1 = (GCHandle)base0;
        base1.Free();
        *(((int*)(e))) = 0;
    }

    /// <summary>
    /// GCHandle.Alloc without a type makes a normal handle, which keeps any later target alive
    /// until Free. The handle value is narrowed to int when stored.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe ng* allocateObject(ng* e)
    {
        IntPtr t = (IntPtr)GCHandle.Alloc(null);
        *(((int*)(e))) = (int)t.ToPointer();
        return e;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AreStringsEqual(ATL.dx* str1, ATL.dx* str2)
    {
        return kstrcmp(str1, GetString((ATL.hu*)str2)) != 0;
    }

    internal static unsafe void delete(void* A_0, void* A_1, au.__clr_placement_new_t A_2)
    {
    }

    internal static unsafe void* @new(uint __unnamed000, void* _Where, au.__clr_placement_new_t __unnamed002)
    {
        return (_Where);
    }

    /// <summary>
    /// Clears the int at offset 4 and returns true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool initCNMVValues(nl* e)
    {
        *(int*)((byte*)e + 4) = 0;
        return true;
    }

    /// <summary>
    /// Uses the pointer at offset 8 when it is nonzero and otherwise the address of offset 4 in e
    /// itself, e.g. a zero at offset 8 gives e + 4.
    /// </summary>
    internal static unsafe int* index(nm* e)
    {
        uint obj = (uint)(*(int*)((byte*)e + 8));
        if (obj != 0)
        {
            return (int*)obj;
        }
        else
        {
            return (int*)((byte*)(e) + 4);
        }
    }

    /// <summary>
    /// Releases the index storage through deallocate_index and leaves e itself allocated.
    /// </summary>
    internal static unsafe void deallocate(nm* e)
    {
        deallocate_index(e);
    }

    /// <summary>
    /// Releases the index storage first, then deletes e with size 16 only when bit 0 of A_0 is set.
    /// </summary>
    internal static unsafe void* init(nm* e, uint A_0)
    {
        deallocate_index(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 16u);
        }
        return e;
    }

    /// <summary>
    /// Passes the address of the field at offset 4, together with e itself, to the deallocate
    /// overload.
    /// </summary>
    internal static unsafe void deallocate1(nl* e)
    {
        deallocate((nm**)((byte*)e + 4), e);
    }

    /// <summary>
    /// Each typed helper from here uses an as-cast, so it returns null when the declaration lacks
    /// that interface.
    /// </summary>
    internal static unsafe IMVRozmiarowkaDetailValueDeclaration CMVRozmiarowka(NMV.CMVInfoBase* e)
    {
        return get(e) as IMVRozmiarowkaDetailValueDeclaration;
    }

    /// <summary>
    /// Dereferences the cast result directly, so a declaration that is not numeric raises
    /// NullReferenceException.
    /// </summary>
    internal static unsafe int getRoundAccuracy(NMV.CMVInfoNumeric* pThis)
    {
        return (get((NMV.CMVInfoBase*)pThis) as IMVNumericValueDeclaration).RoundAccuracy;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool setRoundAccuracy(NMV.CMVInfoNumeric* pThis, int newDokladnosc)
    {
        (get((NMV.CMVInfoBase*)pThis) as IMVNumericValueDeclaration).RoundAccuracy = newDokladnosc;
        return true;
    }

    internal static unsafe IMVNumericValueDeclaration CMVNumeric(NMV.CMVInfoBase* e)
    {
        return get(e) as IMVNumericValueDeclaration;
    }

    internal static unsafe IMVReferenceValueDeclaration CMVReference(NMV.CMVInfoRef* e)
    {
        return get((NMV.CMVInfoBase*)e) as IMVReferenceValueDeclaration;
    }

    internal static unsafe eDataType getReferenceTo(NMV.CMVInfoRef* n)
    {
        // Casts ReferenceTo numerically, and a declaration without the reference interface raises
        // NullReferenceException.
        return (eDataType)(get((NMV.CMVInfoBase*)n) as IMVReferenceValueDeclaration).ReferenceTo;
    }

    internal static unsafe IMVReferenceValueDeclaration CMVReferencja(NMV.CMVInfoBase* pInfo)
    {
        return get(pInfo) as IMVReferenceValueDeclaration;
    }

    internal static unsafe IMVDictionaryValueDeclaration CMVDictionary(NMV.CMVInfoBase* pInfo)
    {
        return get(pInfo) as IMVDictionaryValueDeclaration;
    }

    internal static unsafe IMVArticleValueDeclaration CMVArticle(NMV.CMVInfoBase* pInfo)
    {
        return get(pInfo) as IMVArticleValueDeclaration;
    }

    internal static unsafe void delete(void* A_0, void* A_1, z.__clr_placement_new_t A_2)
    {
    }

    internal static unsafe void* @new(uint __unnamed000, void* _Where, z.__clr_placement_new_t __unnamed002)
    {
        return (_Where);
    }

    /// <summary>
    /// Ignores pThis and returns the shared manager instance, as the manager methods below also do.
    /// </summary>
    internal static unsafe MVDeclarationsManager CMVInfoManagerImpl(NMV.CMVInfoManagerImpl* pThis)
    {
        return MVDeclarationsManager.Instance;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool isMeaning(NMV.CMVInfoManagerImpl* pThis, eDataType* dataType, eMVZnaczenie* znaczenie)
    {
        // Reads both native values through pointers recast to the managed enum types, so their
        // numeric values pass through unchanged.
        return MVDeclarationsManager.Instance.HasMeaning(*(Zalledor.Internal.Enums.eDataType*)dataType, *(Zalledor.Internal.Enums.ZnaczenieWartosciDowolnej*)znaczenie);
    }

    internal static unsafe void clearCache(NMV.CMVInfoManagerImpl* pThis, [MarshalAs(UnmanagedType.U1)] bool sendNotifications)
    {
        // Passes sendNotifications straight to the manager's ClearCache.
        MVDeclarationsManager.Instance.ClearCache(sendNotifications);
    }

    internal static unsafe int GetOptionForMVInputType(NMV.CMVInfoManagerImpl* pThis, eMVInputType* inputType, NMV.eMVOptions* opt)
    {
        // Any exception from the lookup or GetOption becomes 0, which callers cannot tell apart
        // from a real option value of 0.
        try
        {
            var mvValueDeclaration = Zalledor.Data.DB.MultiValues.MultiValueDeclaration.GetMultiValueDeclaration(*(Zalledor.Internal.Enums.eMVInputType*)inputType);
            return mvValueDeclaration.GetOption(*(Zalledor.Internal.Enums.eMVOptions*)opt);
        }
        catch (Exception)
        {
            return 0;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsMeaningArrayable(NMV.CMVInfoManagerImpl* pThis, eMVZnaczenie* znaczenie)
    {
        // Reinterprets the native meaning as the managed enum, as isMeaning does.
        return MVDeclarationsManager.Instance.IsMeaningArrayable(*(Zalledor.Internal.Enums.ZnaczenieWartosciDowolnej*)znaczenie);
    }
}
