/*
 * Wraps native-style memory, shared-pointer pairs and managed objects behind GC handles so that
 * native structures can reach managed data. Allocation goes through @new, with fle sending
 * requests of 4096 bytes or more to flc, which over-allocates and aligns the result to 32 bytes. A
 * GC-handle slot is the first pointer-sized word of a native block: fmj or fns fill it with a new
 * handle, fmx, foi or fvj set its target, fos, fvi, fqe or fqi read it, and fmk, fnt, fvk or fqj
 * free it and zero the word. The slot therefore has to be allocated before it is read or written,
 * and freed only once. Pairs of a _Ptr and a _Rep field are cleared, swapped, moved or released as
 * a unit. The multi-value accessors near the end reach a managed item through the GC handle held
 * in a CMMVValueBase's cls block.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
    #region Function implementations

    /// <summary>
    /// Identity helper that hands back the same pointer it receives.
    /// </summary>
    internal static unsafe MVV.bs.__l2.ir* fke(MVV.bs.__l2.ir* _Arg)
    {
        return _Arg;
    }

    internal static unsafe MVV.CMMVRecord** fkf(MVV.CMMVRecord** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void* fkg(MVV.CMMVRecordBase* _It)
    {
        return (void*)_It;
    }

    internal static unsafe std.kf* fkj(std.kf* _Arg)
    {
        return _Arg;
    }

    internal static int fkm()
    {
        return int.MaxValue;
    }

    /// <summary>
    /// Returns a pointer to the smaller of the two pointed-to values. On a tie the left one wins:
    /// with *_Left == *_Right == 3, _Right &gt;= _Left holds and _Left is returned.
    /// </summary>
    internal static unsafe uint* fkn(uint* _Left, uint* _Right)
    {
        uint* result;
        if (*_Right >= *_Left)
        {
            result = _Left;
        }
        else
        {
            result = _Right;
        }
        return result;
    }

    /// <summary>
    /// Converts an element count into a byte count for 12-byte elements. The limit is the largest
    /// count whose product fits in a uint: 357913941 * 12 = 4294967292, while 357913942 * 12 would
    /// wrap past uint.MaxValue. For larger counts flb is called before the multiplication.
    /// </summary>
    internal static uint fkq(uint _Count)
    {
        if (_Count > 357913941u)
        {
            flb();
        }
        return _Count * 12u;
    }

    internal static unsafe void* fmi(CErrorInfo.CData* _It)
    {
        return (void*)_It;
    }

    internal static unsafe void* fnr(CSmartNetHandle.CData* _It)
    {
        return (void*)_It;
    }

    #endregion

    #region Memory helpers

    /// <summary>
    /// Plain allocation with no size checks, unlike fle.
    /// </summary>
    internal static unsafe void* fld(uint _Bytes)
    {
        return (void*)@new(_Bytes);
    }

    internal static unsafe void* fle(uint _Bytes)
    {
        if (_Bytes == 0)
        {
            return (void*)0;
        }
        if (_Bytes >= 4096)  // _BIG_ALLOCATION
        {
            return flc(_Bytes);
        }
        return (void*)@new(_Bytes);
    }

    /// <summary>
    /// Aligned allocator for large blocks. It requests 35 extra bytes, rounds the address up to a
    /// 32-byte boundary, and stores the raw pointer in the word just before the returned address so
    /// a matching free can recover it.
    /// </summary>
    internal static unsafe void* flc(uint _Bytes)
    {
        // large object allocate
        uint _Ptr = _Bytes + 35; // 32 + sizeof(void *) + _MAX_ALIGN_T
        // An unsigned sum that is not greater than _Bytes means _Bytes + 35 wrapped around, which
        // happens for sizes within 35 of uint.MaxValue.
        if (_Ptr <= _Bytes)
        {
            flb();
        }

        // Pointers are handled as 32-bit uints here, so this arithmetic assumes a 32-bit process.
        uint _Raw = (uint)@new(_Ptr);
        if (_Raw == 0)
        {
            _invalid_parameter_noinfo_noreturn();
            return null;
        }
        // Example with _Raw = 1000: (1000 + 35) & ~31 = 1024, which is 24 bytes past the raw
        // start. The result is always at least _Raw + 4, leaving room for the stored raw pointer,
        // and at most _Raw + 35, so _Bytes still fit inside the block.
        uint _Res = (_Raw + 35) & ~31u;

        ((uint*)_Res)[-1] = _Raw;
        return (void*)_Res;
    }

    internal static unsafe void flf(std._Container_base0* _Cnt_arg, std._Fake_allocator* _Alod_arg)
    {
        // Intentionally empty; fake allocators get out of the way
    }

    internal static unsafe void flg(std._Container_base0* _Cnt_arg)
    {
        // Intentionally empty; fake allocators get out of the way
    }

    internal static unsafe void flh(std._Iterator_base0* _It_arg, void* _Cont_arg)
    {
        // Intentionally empty; fake allocators get out of the way
    }

    internal static unsafe void fli(std._Fake_proxy_ptr_impl* _Ptr)
    {
        // Intentionally empty; fake allocators get out of the way
    }

    internal static unsafe std._Fake_proxy_ptr_impl* flj(
        std._Fake_proxy_ptr_impl* _Proxyptr,
        std._Fake_allocator* _Alod,
        std._Container_base0* _Cont)
    {
        // Fake proxy allocator - intentionally empty
        return _Proxyptr;
    }

    /// <summary>
    /// Placement delete: the storage belongs to the caller, so nothing is released.
    /// </summary>
    internal static unsafe void delete(void* _Ptr, void* _Where, ah.__clr_placement_new_t _Placement)
    {
    }

    /// <summary>
    /// Placement new: no allocation is made and the caller-supplied address is returned as the
    /// object location.
    /// </summary>
    internal static unsafe void* @new(uint _Size, void* _Where, ah.__clr_placement_new_t _Placement)
    {
        return _Where;
    }

    internal static unsafe void* @new(uint _Size, void* _Where)
    {
        return _Where;
    }

    #endregion

    #region GC handle support

    /// <summary>
    /// Resets the stored _Ptr to null and returns the same struct for chaining.
    /// </summary>
    internal static unsafe std.ji* flk(std.ji* _Arg)
    {
        _Arg->_Ptr = (std.kf*)0;
        return _Arg;
    }

    /// <summary>
    /// Returns the managed object behind a CSmartNetHandle. When kik reports true, default(T) is
    /// returned. Otherwise the first word of the handle is read as a GC-handle slot through fos and
    /// cast to T, which throws if the target is of another type.
    /// </summary>
    internal static unsafe T flr<T>(CSmartNetHandle* _Arg)
    {
        if (kik(_Arg))
        {
            return default(T);
        }
        return (T)fos(*(ly**)_Arg);
    }

    #endregion

    #region CErrorInfo shared pointer

    internal static unsafe CErrorInfo.CData** flu(CErrorInfo.CData** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Exchanges the two CData pointers through a temporary; the referenced objects are not
    /// touched.
    /// </summary>
    internal static unsafe void flv(CErrorInfo.CData** _Left, CErrorInfo.CData** _Right)
    {
        CErrorInfo.CData* _Tmp = *_Left;
        *_Left = *_Right;
        *_Right = _Tmp;
    }

    internal static unsafe std._Ref_count_base** flw(std._Ref_count_base** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void flx(std._Ref_count_base** _Left, std._Ref_count_base** _Right)
    {
        std._Ref_count_base* _Tmp = *_Left;
        *_Left = *_Right;
        *_Right = _Tmp;
    }

    /// <summary>
    /// Swaps both halves of two shared-pointer pairs, so each object pointer stays with its own
    /// reference-count block.
    /// </summary>
    internal static unsafe void fly(std.ln* _Left, std.ln* _Right)
    {
        CErrorInfo.CData* _TmpPtr = _Left->_Ptr;
        _Left->_Ptr = _Right->_Ptr;
        _Right->_Ptr = _TmpPtr;
        std._Ref_count_base* _TmpRep = _Left->_Rep;
        _Left->_Rep = _Right->_Rep;
        _Right->_Rep = _TmpRep;
    }

    internal static unsafe void flz(std.lo* _Left, std.lo* _Other)
    {
        CErrorInfo.CData* _TmpPtr = _Left->_Ptr;
        _Left->_Ptr = _Other->_Ptr;
        _Other->_Ptr = _TmpPtr;
        std._Ref_count_base* _TmpRep = _Left->_Rep;
        _Left->_Rep = _Other->_Rep;
        _Other->_Rep = _TmpRep;
    }

    internal static unsafe void fmb(CErrorInfo.CData* _Arg)
    {
        fmk((ls*)_Arg);
    }

    /// <summary>
    /// Destructor-with-flags pattern: the GC-handle slot is always freed through fmk, and the
    /// 8-byte block is deleted only when bit 0 of _Flags is set. The pointer is returned in both
    /// cases.
    /// </summary>
    internal static unsafe void* fmc(CErrorInfo.CData* _Obj, uint _Flags)
    {
        fmk((ls*)_Obj);
        if ((_Flags & 1) != 0U)
        {
            delete((void*)_Obj, 8U);
        }
        return (void*)_Obj;
    }

    internal static unsafe void fmd(CErrorInfo.CData* _Obj)
    {
        fmk((ls*)_Obj);
    }

    /// <summary>
    /// The CErrorInfo data sits 12 bytes past the start of the given block; only its GC-handle slot
    /// is freed.
    /// </summary>
    internal static unsafe void fme(std.lq* _Arg)
    {
        CErrorInfo.CData* _Data = (CErrorInfo.CData*)((nint)_Arg + 12);
        fmk((ls*)_Data);
    }

    /// <summary>
    /// Creates a GC handle with no target and writes its IntPtr into the first word of _Arg. A
    /// later fmx call supplies the actual object.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe ls* fmj(ls* _Arg)
    {
        var temp = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        *(void**)_Arg = temp.ToPointer();
        return _Arg;
    }

    /// <summary>
    /// Frees the GC handle held in the slot and zeroes the word so the slot no longer names a live
    /// handle. Calling it on an already zeroed slot casts IntPtr.Zero to a GCHandle.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void fmk(ls* _Arg)
    {
        var temp = new IntPtr(*(void**)_Arg);
        var handle = (GCHandle)temp;
        handle.Free();
        *(IntPtr*)_Arg = IntPtr.Zero;
    }

    /// <summary>
    /// Puts the pair into its empty state, with both the object pointer and the reference-count
    /// block null.
    /// </summary>
    internal static unsafe std.lo* fmo(std.lo* _Arg)
    {
        _Arg->_Ptr = (CErrorInfo.CData*)0;
        _Arg->_Rep = (std._Ref_count_base*)0;
        return _Arg;
    }

    /// <summary>
    /// Stores a raw pointer and its count block as given, without touching any counts.
    /// </summary>
    internal static unsafe void fmp(std.lo* _Left, CErrorInfo.CData* _Px, std._Ref_count_base* _Rx)
    {
        _Left->_Ptr = _Px;
        _Left->_Rep = _Rx;
    }

    internal static unsafe CErrorInfo.CData* fmq(CErrorInfo.CData* _Val)
    {
        return _Val;
    }

    internal static unsafe std.ln* fmr(std.ln* _Arg)
    {
        _Arg->_Ptr = (CErrorInfo.CData*)0;
        _Arg->_Rep = (std._Ref_count_base*)0;
        return _Arg;
    }

    /// <summary>
    /// Move from _Right into _Left. The fields are copied and _Right is then nulled, so only _Left
    /// owns the reference afterwards. Whatever _Left held before is overwritten without being
    /// released.
    /// </summary>
    internal static unsafe void fms(std.ln* _Left, std.ln* _Right)
    {
        _Left->_Ptr = _Right->_Ptr;
        _Left->_Rep = _Right->_Rep;
        _Right->_Ptr = (CErrorInfo.CData*)0;
        _Right->_Rep = null;
    }

    internal static unsafe std.lo* fmt(std.lo* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same move as fms but on the lo pair, returning _Left for chaining; this overload shares its
    /// name with the one-argument reset above.
    /// </summary>
    internal static unsafe std.lo* fmo(std.lo* _Left, std.lo* _Right)
    {
        _Left->_Ptr = _Right->_Ptr;
        _Left->_Rep = _Right->_Rep;
        _Right->_Ptr = (CErrorInfo.CData*)0;
        _Right->_Rep = null;
        return _Left;
    }

    /// <summary>
    /// Release step: when a count block is present, it is passed to fof. _Rep itself is left as it
    /// was, so the pair should not be released a second time.
    /// </summary>
    internal static unsafe void fmv(std.ln* _Left)
    {
        std._Ref_count_base* _Ptemp = _Left->_Rep;
        if ((uint)_Ptemp != 0U)
        {
            fof((uint)_Ptemp);
        }
    }

    internal static unsafe void fmw(std.lo* _Left)
    {
        std._Ref_count_base* _Ptemp = _Left->_Rep;
        if ((uint)_Ptemp != 0U)
        {
            fof((uint)_Ptemp);
        }
    }

    /// <summary>
    /// Retargets an existing GC handle to the given status message. The slot must already hold a
    /// handle from fmj.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe ls* fmx(ls* arg, Zalledor.Data.StatusMessages.IStatusMessage t)
    {
        var temp = new IntPtr(*(void**)arg);
        var handle = (GCHandle)temp;
        handle.Target = t;
        return arg;
    }

    internal static unsafe CErrorInfo.CData* fmy(std.ln* _Arg)
    {
        return _Arg->_Ptr;
    }

    internal static unsafe CErrorInfo.CData* fmz(std.lo* _Arg)
    {
        return _Arg->_Ptr;
    }

    /// <summary>
    /// Copies _Other into _Arg through kfv and returns _Arg, in the manner of an assignment
    /// operator.
    /// </summary>
    internal static unsafe CMyString* fnd(CMyString* _Arg, CMyString* _Other)
    {
        kfv((ATL.dx*)_Arg, (ATL.dx*)_Other);
        return _Arg;
    }

    #endregion

    #region CSmartNetHandle shared pointer

    /// <summary>
    /// Starts a fresh count block with one use and one weak reference.
    /// </summary>
    internal static unsafe std._Ref_count_base* fnh(std._Ref_count_base* _Arg)
    {
        _Arg->_Uses = 1;
        _Arg->_Weaks = 1;
        return _Arg;
    }

    /// <summary>
    /// Same flag-controlled destroy as fmc, for CSmartNetHandle data: fni always runs, and the
    /// 8-byte block is deleted when bit 0 is set.
    /// </summary>
    internal static unsafe void* fnj(CSmartNetHandle.CData* _Obj, uint _Arg)
    {
        fni(_Obj);
        if ((_Arg & 1) != 0U)
        {
            delete(_Obj, 8U);
        }
        return _Obj;
    }

    internal static unsafe void fnk(CSmartNetHandle.CData* _Obj)
    {
        fni(_Obj);
    }

    /// <summary>
    /// The CSmartNetHandle data sits 12 bytes into the block.
    /// </summary>
    internal static unsafe void fnl(std.lw* _Arg)
    {
        fni((CSmartNetHandle.CData*)((nint)_Arg + 12));
    }

    internal static unsafe void fnn(std._Ref_count_base* _Arg)
    {
    }

    /// <summary>
    /// Reports no deleter for any type id by always returning null.
    /// </summary>
    internal static unsafe void* fnq(std._Ref_count_base* _Arg, type_info* _Typeid)
    {
        return null;
    }

    /// <summary>
    /// Allocates an empty GC handle into the first word of _Arg; foi later sets its target and fnt
    /// frees it.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe ly* fns(ly* _Arg)
    {
        var temp = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        *(void**)_Arg = temp.ToPointer();
        return _Arg;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void fnt(ly* _Arg)
    {
        var temp = new IntPtr(*(void**)_Arg);
        var handle = (GCHandle)temp;
        handle.Free();
        *(IntPtr*)_Arg = IntPtr.Zero;
    }

    internal static unsafe std.lz* fnx(std.lz* _Arg)
    {
        _Arg->_Ptr = (CSmartNetHandle.CData*)0;
        _Arg->_Rep = (std._Ref_count_base*)0;
        return _Arg;
    }

    internal static unsafe void fny(std.lz* _Left, CSmartNetHandle.CData* _Px, std._Ref_count_base* _Rx)
    {
        _Left->_Ptr = _Px;
        _Left->_Rep = _Rx;
    }

    internal static unsafe CSmartNetHandle.CData* fnz(CSmartNetHandle.CData* _Val)
    {
        return _Val;
    }

    internal static unsafe std.ma* foa(std.ma* _Arg)
    {
        _Arg->_Ptr = (CSmartNetHandle.CData*)0;
        _Arg->_Rep = (std._Ref_count_base*)0;
        return _Arg;
    }

    internal static unsafe void fob(std.ma* _Left, std.ma* _Right)
    {
        _Left->_Ptr = _Right->_Ptr;
        _Left->_Rep = _Right->_Rep;
        _Right->_Ptr = (CSmartNetHandle.CData*)0;
        _Right->_Rep = null;
    }

    internal static unsafe std.lz* foc(std.lz* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Move overload of fnx: the fields go from _Right to _Left and _Right is emptied.
    /// </summary>
    internal static unsafe std.lz* fnx(std.lz* _Left, std.lz* _Right)
    {
        _Left->_Ptr = _Right->_Ptr;
        _Left->_Rep = _Right->_Rep;
        _Right->_Ptr = (CSmartNetHandle.CData*)0;
        _Right->_Rep = null;
        return _Left;
    }

    /// <summary>
    /// Passes a non-null count block to fof; the pair's fields stay unchanged.
    /// </summary>
    internal static unsafe void fog(std.ma* _Left)
    {
        std._Ref_count_base* _Ptemp = _Left->_Rep;
        if ((uint)_Ptemp != 0U)
        {
            fof((uint)_Ptemp);
        }
    }

    internal static unsafe void foh(std.lz* _Left)
    {
        std._Ref_count_base* _Ptemp = _Left->_Rep;
        if ((uint)_Ptemp != 0U)
        {
            fof((uint)_Ptemp);
        }
    }

    /// <summary>
    /// Points an already allocated handle at any managed object.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe ly* foi(ly* arg, object t)
    {
        var temp = new IntPtr(*(void**)arg);
        var handle = (GCHandle)temp;
        handle.Target = t;
        return arg;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool fok(std.ji* _Arg)
    {
        return _Arg->_Ptr == null;
    }

    internal static unsafe std.kf* fol(std.ji* _Arg)
    {
        return _Arg->_Ptr;
    }

    /// <summary>
    /// True when _Ptr refers back to the structure itself rather than to separate storage.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool fom(std.ji* _Arg)
    {
        return _Arg->_Ptr == (std.kf*)_Arg;
    }

    internal static unsafe void fon(std.ji* _Arg, std.kf* _Ptr)
    {
        _Arg->_Ptr = _Ptr;
    }

    internal static unsafe void fop(std.ji* _Arg)
    {
        foo(_Arg);
    }

    internal static unsafe void foq(std.iq* _Arg)
    {
        foo((std.ji*)_Arg);
    }

    /// <summary>
    /// Reads the object currently targeted by the GC handle in the slot; it is null until a target
    /// has been set.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe object fos(ly* _Arg)
    {
        var temp = new IntPtr(*(void**)_Arg);
        var handle = (GCHandle)temp;
        return handle.Target;
    }

    internal static unsafe CSmartNetHandle.CData* fot(std.ma* _Arg)
    {
        return _Arg->_Ptr;
    }

    internal static unsafe CSmartNetHandle.CData* fou(std.lz* _Arg)
    {
        return _Arg->_Ptr;
    }

    #endregion

    #region Class factory

    internal static unsafe IMyClassFactory* fow(MVV.bu.__l2.me* _Func)
    {
        MVV.CMVVManagerImpl* memory = (MVV.CMVVManagerImpl*)@new(8u);
        MVV.CMVVManagerImpl* manager;
        bool constructed = false;
        try
        {
            if (memory != null)
            {
                manager = kis(memory);
            }
            else
            {
                manager = null;
            }
            // The flag is set only after construction returns. If kis throws, the finally block
            // sees false and passes the raw block to ___CxxCallUnwindDelDtor with fan, so the
            // memory does not leak while the exception propagates.
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&fan), (void*)memory);
            }
        }
        IMyClassFactory* result;
        // The factory interface sits 4 bytes into the manager object, so a non-null manager at
        // address A yields A + 4. A null manager stays null, with no offset added.
        if (manager != null) { result = (IMyClassFactory*)((nint)manager + 4); }
        else { result = null; }
        return result;
    }

    internal static unsafe void fox(std.hh* _Arg)
    {
        fpg((std.hi*)_Arg);
    }

    /// <summary>
    /// Clears both stored pointers; the _L argument is not read.
    /// </summary>
    internal static unsafe std.jf* fpe(std.jf* _Arg, void* _L)
    {
        _Arg->_Ptr = (std.hj*)0;
        _Arg->_Ptr2 = null;
        return _Arg;
    }

    internal static unsafe void fpf(std.hi* _Arg)
    {
        fpg(_Arg);
    }

    internal static unsafe void fph(std.hi* _Left, std.hj* _Ptr)
    {
        _Left->_Ptr2 = _Ptr;
    }

    internal static unsafe std.hj* fpi(std.hi* _Left)
    {
        return _Left->_Ptr2;
    }

    /// <summary>
    /// True when _Ptr2 points back at the owning structure.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool fpj(std.hi* _Left)
    {
        return _Left->_Ptr2 == _Left;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool fpk(std.hi* _Left)
    {
        return _Left->_Ptr2 == (std.hj*)0;
    }

    internal static unsafe std.hi* fpm(std.hi* _Left)
    {
        _Left->_Ptr2 = (std.hj*)0;
        return _Left;
    }

    internal static unsafe MVV.bu.__l2.me* fpn(MVV.bu.__l2.me* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Deletes the 8-byte block only when _Dealloc is set; no other cleanup is done here.
    /// </summary>
    internal static unsafe void fpp(std.mf* _Ptr, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete((void*)_Ptr, 8U);
        }
    }

    /// <summary>
    /// Returns the address of the stored function object, 4 bytes past _Ptr.
    /// </summary>
    internal static unsafe void* fpq(std.mf* _Ptr)
    {
        return (void*)((nint)_Ptr + 4);
    }

    /// <summary>
    /// Invokes the stored function object found at offset 4, which constructs a new factory through
    /// fow.
    /// </summary>
    internal static unsafe IMyClassFactory* fps(std.mf* _Ptr)
    {
        return fow((MVV.bu.__l2.me*)((nint)_Ptr + 4));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool fpv(MVV.bu.__l2.me* _Arg)
    {
        return true;
    }

    internal static unsafe MVV.bu.__l2.me* fpw(MVV.bu.__l2.me* _Arg)
    {
        return _Arg;
    }

    internal static unsafe MVV.bu.__l2.me* fpy(MVV.bu.__l2.me* _Val)
    {
        return _Val;
    }

    internal static unsafe IMyClassFactory* fpz(MVV.bu.__l2.me* _Func)
    {
        return fow(_Func);
    }

    internal static unsafe std.hj* fqb(std.hj* _Arg)
    {
        return _Arg;
    }

    internal static unsafe IMyClassFactory* fqc(MVV.bu.__l2.me* _Obj)
    {
        return fow(_Obj);
    }

    internal static unsafe MVV.bu.__l2.me* fqd(MVV.bu.__l2.me* _Arg)
    {
        return _Arg;
    }

    #endregion

    #region DT handles

    /// <summary>
    /// Reads the GC handle in the slot and casts its target to INativeToManagedHandle. A target of
    /// another type throws.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe Zalledor.Data.DT.Native.INativeToManagedHandle fqe(mg* arg)
    {
        var temp = new IntPtr(*(void**)arg);
        var handle = (GCHandle)temp;
        return (Zalledor.Data.DT.Native.INativeToManagedHandle)(handle.Target);
    }

    internal static unsafe CDataNCBase.CData* fqf(std.mh* _Arg)
    {
        return _Arg->_Ptr;
    }

    internal static unsafe CDataNCBase.CData* fqg(std.mi* _Arg)
    {
        return _Arg->_Ptr;
    }

    /// <summary>
    /// Turns an integer handle value into a native pointer through ToInt32, which assumes 32-bit
    /// addresses.
    /// </summary>
    internal static unsafe mj* fqh(IntPtr value)
    {
        return (mj*)value.ToInt32();
    }

    [SecuritySafeCritical]
    internal static unsafe Zalledor.Data.DT.IDT fqi(mj* arg)
    {
        var temp = new IntPtr(*(void**)arg);
        var handle = (GCHandle)temp;
        return (Zalledor.Data.DT.IDT)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void fqj(mj* arg)
    {
        var temp = new IntPtr(*(void**)arg);
        var handle = (GCHandle)temp;
        handle.Free();
        *(IntPtr*)arg = IntPtr.Zero;
    }

    /// <summary>
    /// Frees the handle slot; the 4-byte block is deleted when bit 0 of _Arg is set.
    /// </summary>
    internal static unsafe void* fqk(mj* _Obj, uint _Arg)
    {
        fqj(_Obj);
        if ((_Arg & 1) != 0U)
        {
            delete(_Obj, 4U);
        }
        return _Obj;
    }

    /// <summary>
    /// Resolves an integer handle into its DT object and consumes it. Zero yields null. Otherwise
    /// the target is read, then the GC handle is freed and its 4-byte block deleted, so the same
    /// integer must not be passed again.
    /// </summary>
    internal static unsafe Zalledor.Data.DT.IDT fql(int handle)
    {
        var temp = new IntPtr(handle);
        if (temp == IntPtr.Zero)
        {
            return null;
        }
        var value = temp;
        mj* ptr = (mj*)value.ToInt32();
        Zalledor.Data.DT.IDT result = fqi(ptr);
        if (ptr != null)
        {
            fqj(ptr);
            delete(ptr, 4u);
        }
        return result;
    }

    internal static unsafe Zalledor.Data.DT.IDT fqm(CDataNCBase* dataAddr)
    {
        return fql(kio(dataAddr));
    }

    /// <summary>
    /// Prefers the DT reachable through the handle stored 4 bytes past __pDT. A zero __pDT yields
    /// null.
    /// </summary>
    internal static unsafe Zalledor.Data.DT.IDT fqn(CDataNCBase* dataAddr)
    {
        if (dataAddr->__pDT == 0)
        {
            return null;
        }
        var target = fqe((mg*)(dataAddr->__pDT + 4));
        // When the native-to-managed handle has no target, or that target has no DT, the code
        // falls back to the integer handle from kio, which fql consumes.
        if (target is null)
        {
            return fql(kio(dataAddr));
        }
        var dt = target.DT;
        if (dt is null)
        {
            return fql(kio(dataAddr));
        }
        return dt;
    }

    /// <summary>
    /// Null is returned both when no DT is found and when the DT found does not derive from DTBase.
    /// </summary>
    internal static unsafe Zalledor.Data.DT.DTBase fqo(CDataNCBase* _This)
    {
        return fqn(_This) as Zalledor.Data.DT.DTBase;
    }

    #endregion

    #region OMVSubDataType / CMVPodrodzaj

    /// <summary>
    /// Reads two string ids at offsets 0 and 4 and a flag byte at offset 8. Each id is parsed as an
    /// integer unless kip reports true, in which case it stays null.
    /// </summary>
    internal static unsafe Zalledor.Data.DB.MultiValues.IMVSubDataType fqp(
        NMV.CMVPodrodzaj* _Arg)
    {
        ATL.hu* firstId = (ATL.hu*)_Arg;
        int? firstValue = kip(firstId) ? null : (int?)_wtoi(kft(firstId));
        ATL.hu* secondId = (ATL.hu*)((nint)_Arg + 4);
        int? secondValue = kip(secondId) ? null : (int?)_wtoi(kft(secondId));
        // Note the order of the arguments: the id at offset 4 is passed before the id at offset 0.
        return Zalledor.Data.DT.MultiValues.Declarations.MVSubDataType.ClassFactoryPrivate(
            secondValue,
            firstValue,
            *(byte*)((nint)_Arg + 8) != 0
        );
    }

    #endregion

    #region CMMVValueBool

    internal static unsafe Zalledor.Data.DT.MultiValues.IDTMVBooleanValueItem fqq(
        MVV.CMMVValueBool* _Arg)
    {
        // Returns null when the managed item is not a boolean item.
        return fuz((MVV.CMMVValueBase*)_Arg) as Zalledor.Data.DT.MultiValues.IDTMVBooleanValueItem;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool fqr(MVV.CMMVValueBool* lpCls)
    {
        // Comparing with true maps a null value to false.
        return (fuz((MVV.CMMVValueBase*)lpCls) as Zalledor.Data.DT.MultiValues.IDTMVBooleanValueItem).Value == true;
    }

    /// <summary>
    /// Stores null when m_valueIsNULL is set and otherwise the pointed-to flag; true is always
    /// returned.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool fqs(
        MVV.CMMVValueBool* lpCls,
        bool* newBoolValue,
        [MarshalAs(UnmanagedType.U1)] bool m_valueIsNULL)
    {
        (fuz((MVV.CMMVValueBase*)lpCls) as Zalledor.Data.DT.MultiValues.IDTMVBooleanValueItem).Value =
            m_valueIsNULL ? (bool?)null : (*newBoolValue != false);
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool fqt(MVV.CMMVValueBool* lpCls)
    {
        return (fuz((MVV.CMMVValueBase*)lpCls) as Zalledor.Data.DT.MultiValues.IDTMVBooleanValueItem).Value == null;
    }

    #endregion

    #region CMMVValueCOLORREF

    internal static unsafe Zalledor.Data.DT.MultiValues.IDTMVColorValueItem fqu(MVV.CMMVValueCOLORREF* _Arg)
    {
        return fuz((MVV.CMMVValueBase*)_Arg) as Zalledor.Data.DT.MultiValues.IDTMVColorValueItem;
    }

    /// <summary>
    /// Packs the managed colour into the low three bytes, with red lowest and blue highest. For
    /// example, R=0x12, G=0x34, B=0x56 gives 0x563412. A null value reads as 0xFFFFFF.
    /// </summary>
    internal static unsafe uint fqv(MVV.CMMVValueCOLORREF* lpCls)
    {
        if ((fuz((MVV.CMMVValueBase*)lpCls) as Zalledor.Data.DT.MultiValues.IDTMVColorValueItem).Value == null)
        {
            return 0xFFFFFF;
        }
        var value = (fuz((MVV.CMMVValueBase*)lpCls) as Zalledor.Data.DT.MultiValues.IDTMVColorValueItem).Value.Value;
        var r = value.R;
        var g = value.G;
        var b = value.B;
        return (uint)(r | (g << 8) | (b << 16));
    }

    /// <summary>
    /// Unpacks the same layout in reverse: 0x563412 becomes R=0x12, G=0x34, B=0x56. With
    /// m_valueIsNULL set, the value becomes null and newColorValue is not read.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool fqw(
        MVV.CMMVValueCOLORREF* lpCls,
        uint* newColorValue,
        [MarshalAs(UnmanagedType.U1)] bool m_valueIsNULL)
    {
        if (m_valueIsNULL)
        {
            (fuz((MVV.CMMVValueBase*)lpCls) as Zalledor.Data.DT.MultiValues.IDTMVColorValueItem).Value = null;
            return true;
        }
        var colorRef = *newColorValue;
        (fuz((MVV.CMMVValueBase*)lpCls) as Zalledor.Data.DT.MultiValues.IDTMVColorValueItem).Value = System.Drawing.Color.FromArgb(
            (int)(colorRef & 0xFF),
            (int)((colorRef >> 8) & 0xFF),
            (int)((colorRef >> 16) & 0xFF));
        return true;
    }

    /// <summary>
    /// Resets the item to white (255, 255, 255) and returns true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool fqx(
        MVV.CMMVValueCOLORREF* cls,
        [MarshalAs(UnmanagedType.U1)] bool onlyForTypesWhichShouldBeInited)
    {
        (fuz((MVV.CMMVValueBase*)cls) as Zalledor.Data.DT.MultiValues.IDTMVColorValueItem).Value =
            System.Drawing.Color.FromArgb(0xFF, 0xFF, 0xFF);
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool fqy(MVV.CMMVValueCOLORREF* lpCls)
    {
        return (fuz((MVV.CMMVValueBase*)lpCls) as Zalledor.Data.DT.MultiValues.IDTMVColorValueItem).Value == null;
    }

    #endregion

    #region CMMVValueBase

    internal static unsafe Zalledor.Data.DT.MultiValues.IDTMVValueItem fuo(
        MVV.CMMVValueBase.CData* cls)
    {
        return fvi((mn*)cls).m_item;
    }

    /// <summary>
    /// Replaces the managed wrapper held in the handle slot. The existing wrapper is first detached
    /// by setting the handle target to null and only then disposed, so the slot never points at a
    /// disposed object. A fresh wrapper then receives the item and the change handler.
    /// </summary>
    internal static unsafe void fup(
        MVV.CMMVValueBase.CData* cls,
        Zalledor.Data.DT.MultiValues.IDTMVValueItem item,
        std.iq* onChangedDelegate)
    {
        if (fvi((mn*)cls) != null)
        {
            var tmp = fvi((mn*)cls);
            fvj((mn*)cls, null);
            if (tmp is not null)
            {
                ((System.IDisposable)tmp).Dispose();
            }
        }
        fvj((mn*)cls, new CMMVValueBase_Managed());
        fvi((mn*)cls).m_item = item;
        fvi((mn*)cls).InstallHandler(onChangedDelegate);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool fuq(MVV.CMMVValueBase.CData* cls)
    {
        return fvi((mn*)cls).IsChanged();
    }

    /// <summary>
    /// Records the owning value object in the callback structure and returns the structure.
    /// </summary>
    internal static unsafe MVV.bt.__l2.mm* fut(MVV.bt.__l2.mm* _Arg, MVV.CMMVValueBase* _This)
    {
        _Arg->_This = _This;
        return _Arg;
    }

    internal static unsafe MVV.CMMVValueBase.CData* fuu(MVV.CMMVValueBase* _Arg)
    {
        return _Arg->cls;
    }

    internal static unsafe MVV.CMMVValueBase.CData* fuw(MVV.CMMVValueBase.CData* _Arg)
    {
        fvl((mn*)_Arg);
        return _Arg;
    }

    // unmanaged destructor for CMMVValueBase class funcs
    internal static unsafe void fux(MVV.CMMVValueBase* _Arg)
    {
        if (_Arg->cls != null)
        {
            var tmp = _Arg->cls;
            fun(tmp);
            delete((void*)tmp, 4u);
            _Arg->cls = null;
        }
    }

    /// <summary>
    /// Flag-controlled destroy for the cls block: fun always runs, and the 4-byte block is deleted
    /// when bit 0 of _Arg is set.
    /// </summary>
    internal static unsafe void* fuy(MVV.CMMVValueBase.CData* _Obj, uint _Arg)
    {
        fun(_Obj);
        if ((_Arg & 1) != 0)
        {
            delete((void*)_Obj, 4u);
        }
        return _Obj;
    }

    /// <summary>
    /// Goes from the native value object through its cls handle slot to the managed item. The slot
    /// must already hold a wrapper from fup.
    /// </summary>
    internal static unsafe Zalledor.Data.DT.MultiValues.IDTMVValueItem fuz(MVV.CMMVValueBase* _Arg)
    {
        return fvi((mn*)_Arg->cls).m_item;
    }

    /// <summary>
    /// Converts the item's index to one-based: a null index gives 1, and index 2 gives 3.
    /// </summary>
    internal static unsafe int fvc(MVV.CMMVValueBase* lpCls)
    {
        return (fvi((mn*)lpCls->cls).m_item.ArrayIndex ?? 0) + 1;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool fvd(MVV.CMMVValueBase* lpCls)
    {
        return !fvi((mn*)lpCls->cls).m_item.IsItemDeleted;
    }

    /// <summary>
    /// Converts the native string with fal and stores the result as the item's value.
    /// </summary>
    internal static unsafe void fvf(MVV.CMMVValueBase* lpCls, CNString* value)
    {
        fvi((mn*)lpCls->cls).m_item.Value = fal(value);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool fvg(MVV.CMMVValueBase* lpCls, [MarshalAs(UnmanagedType.U1)] bool ignoreNULLtoEmpty)
    {
        return fvi((mn*)lpCls->cls).IsChanged();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool fvh(MVV.CMMVValueBase* lpCls)
    {
        return fvi((mn*)lpCls->cls).m_item.Value == null;
    }

    /// <summary>
    /// Reads the wrapper targeted by the slot's GC handle; the cast throws if the target is of
    /// another type.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe CMMVValueBase_Managed fvi(mn* arg)
    {
        var temp = new IntPtr(*(void**)arg);
        var handle = (GCHandle)temp;
        return (CMMVValueBase_Managed)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe mn* fvj(mn* arg, CMMVValueBase_Managed t)
    {
        var temp = new IntPtr(*(void**)arg);
        var handle = (GCHandle)temp;
        handle.Target = t;
        return arg;
    }

    /// <summary>
    /// Frees the slot's GC handle and zeroes the word; the wrapper itself is not disposed here.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void fvk(mn* arg)
    {
        var temp = new IntPtr(*(void**)arg);
        var handle = (GCHandle)temp;
        handle.Free();
        *(IntPtr*)arg = IntPtr.Zero;
    }

    #endregion
}
