internal partial class Module1
{
    /// <summary>
    /// iqi hands its pointer straight to kmt and returns nothing. There is no null check here, so a
    /// null argument reaches kmt unchanged. The iq* wrappers that follow do the same thing, each
    /// for its own CMVInfo type and target routine.
    /// </summary>
    internal static unsafe void iqi(NMV.CMVInfoTowar* _Obj)
    {
        // The pointer type must match kmt's parameter exactly, because no conversion is written in
        // this wrapper.
        kmt(_Obj);
    }

    internal static unsafe void iqj(NMV.CMVInfoKlient* _Obj)
    {
        // CMVInfoKlient goes to kms, which is separate from kmt for CMVInfoTowar. Editing one
        // wrapper does not change how the other type is handled.
        kms(_Obj);
    }

    /// <summary>
    /// iqk and iql both end in koi. A change to koi therefore affects CMVInfoJSON and
    /// CMVInfoJSONDialog together.
    /// </summary>
    internal static unsafe void iqk(NMV.CMVInfoJSON* _Obj)
    {
        koi(_Obj);
    }

    /// <summary>
    /// iql is the only wrapper in this group that casts before forwarding. The dialog pointer is
    /// reinterpreted as a CMVInfoJSON pointer with the same address, so koi reads the dialog
    /// object's leading bytes as if they were a CMVInfoJSON.
    /// </summary>
    internal static unsafe void iql(NMV.CMVInfoJSONDialog* _Obj)
    {
        // The explicit cast is needed because koi takes CMVInfoJSON*. Without it, this call would
        // not accept a CMVInfoJSONDialog* argument.
        koi((NMV.CMVInfoJSON*)_Obj);
    }

    internal static unsafe void iqm(NMV.CMVInfoElementRozmiarowki* _Obj)
    {
        // CMVInfoElementRozmiarowki has a routine of its own, kmr, and does not share one with any
        // other type in this file.
        kmr(_Obj);
    }

    internal static unsafe void iqn(NMV.CMVInfoCOLORREF* _Obj)
    {
        kmq(_Obj);
    }

    internal static unsafe void iqo(NMV.CMVInfoHTML* _Obj)
    {
        // CMVInfoHTML is forwarded to kmp. It shares no routine with the text types further down,
        // which use kol and kmg.
        kmp(_Obj);
    }

    internal static unsafe void iqp(NMV.CMVInfoSkrotKatalog* _Obj)
    {
        // iqp and iqq go to different routines, kmo and kmn, even though both types are shortcut
        // variants. The two are kept apart.
        kmo(_Obj);
    }

    internal static unsafe void iqq(NMV.CMVInfoSkrotPlik* _Obj)
    {
        kmn(_Obj);
    }

    internal static unsafe void iqr(NMV.CMVInfoPlik* _Obj)
    {
        // CMVInfoPlik goes to kmm. This is not the routine used for either shortcut type above.
        kmm(_Obj);
    }

    internal static unsafe void iqs(NMV.CMVInfoNSekcji* _Obj)
    {
        kml(_Obj);
    }

    internal static unsafe void iqt(NMV.CMVInfoBool* _Obj)
    {
        // CMVInfoBool is forwarded to kmk with no extra work, as in the other iq* wrappers.
        kmk(_Obj);
    }

    internal static unsafe void iqu(NMV.CMVInfoDate* _Obj)
    {
        // CMVInfoDate is sent to koj, while iqv sends CMVInfoDateTime to kmj. The two date types
        // use different routines, so changing one leaves the other alone.
        koj(_Obj);
    }

    internal static unsafe void iqv(NMV.CMVInfoDateTime* _Obj)
    {
        kmj(_Obj);
    }

    internal static unsafe void iqw(NMV.CMVInfoSlownik* _Obj)
    {
        // CMVInfoSlownik goes to kmi. The ivr-style pair further down for this type, iwk, calls
        // the same kmi before its optional delete.
        kmi(_Obj);
    }

    internal static unsafe void iqx(NMV.CMVInfoNumeric* _Obj)
    {
        kmh(_Obj);
    }

    internal static unsafe void iqy(NMV.CMVInfoText* _Obj)
    {
        // CMVInfoText uses kol, but CMVInfoTextNazwyDodatkowe in iqz uses kmg. The matching
        // deleting method iwn is also the only one that frees 12 bytes instead of 8.
        kol(_Obj);
    }

    internal static unsafe void iqz(NMV.CMVInfoTextNazwyDodatkowe* _Obj)
    {
        // iqz is the last plain forwarding wrapper. From here on the methods alternate between
        // pass-through accessors and eight-byte move helpers.
        kmg(_Obj);
    }

    /// <summary>
    /// ira returns its argument unchanged and reads nothing through it, so null or any other
    /// address comes back as given. Each later method of the form "T* x(T* _Arg) { return _Arg; }"
    /// works the same way for its own type.
    /// </summary>
    internal static unsafe std.tq* ira(std.tq* _Arg)
    {
        // The caller gets no copy: the returned pointer is identical to the one passed in.
        return _Arg;
    }

    /// <summary>
    /// irb moves an eight-byte pair from _Right into e as two 32-bit ints at offsets 0 and 4. It
    /// then zeroes both ints in _Right. For example, if _Right holds {7, 12} and e holds {3, 4},
    /// afterwards e holds {7, 12} and _Right holds {0, 0}. The old contents of e are overwritten
    /// and are not released or returned. Bytes past offset 8 in either object are left untouched.
    /// </summary>
    internal static unsafe void irb(std.vo* e, std.vo* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    /// <summary>
    /// irc is the same kind of pass-through as ira, this time for std.tr. It does not dereference
    /// the pointer.
    /// </summary>
    internal static unsafe std.tr* irc(std.tr* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// ird keeps the same order as irb: both ints are copied before the source is cleared. If e and
    /// _Right point to the same object, the copy is a no-op and the clearing then leaves that
    /// object as {0, 0}.
    /// </summary>
    internal static unsafe void ird(std.vp* e, std.vp* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.ts* ire(std.ts* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// irf copies the int at offset 0 and then the int at offset 4 as separate 32-bit reads and
    /// writes. It is not a single 64-bit move, so another thread can see a half-moved pair in
    /// between.
    /// </summary>
    internal static unsafe void irf(std.vq* e, std.vq* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.tt* irg(std.tt* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// irh has the same move-and-clear shape. Whatever the two ints mean to the rest of the
    /// program, after the call _Right reads as all zero in its first eight bytes.
    /// </summary>
    internal static unsafe void irh(std.vr* e, std.vr* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.tu* iri(std.tu* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void irj(std.vs* e, std.vs* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.tv* irk(std.tv* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// irl follows the pattern in which a move helper with a vo-to-xj style type follows each
    /// pass-through accessor. Each pair of methods in this run handles two different types, such as
    /// std.tv for the accessor and std.vt for the move.
    /// </summary>
    internal static unsafe void irl(std.vt* e, std.vt* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.tw* irm(std.tw* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void irn(std.vu* e, std.vu* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.tx* iro(std.tx* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void irp(std.vv* e, std.vv* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.ty* irq(std.ty* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// irr writes into e without checking whether e already held a nonzero pair. Any previous value
    /// in e is lost, which is why callers must not rely on it after the move.
    /// </summary>
    internal static unsafe void irr(std.vw* e, std.vw* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.tz* irs(std.tz* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void irt(std.vx* e, std.vx* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.ua* iru(std.ua* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void irv(std.vy* e, std.vy* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.ub* irw(std.ub* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void irx(std.vz* e, std.vz* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.uc* iry(std.uc* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// irz casts both pointers to int* and offsets them by 4 bytes through nint arithmetic. Both
    /// std.wa objects must therefore be at least eight bytes long for this move to stay inside
    /// them.
    /// </summary>
    internal static unsafe void irz(std.wa* e, std.wa* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.ud* isa(std.ud* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void isb(std.wb* e, std.wb* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.ue* isc(std.ue* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void isd(std.wc* e, std.wc* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.uf* ise(std.uf* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void isf(std.wd* e, std.wd* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.ug* isg(std.ug* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// ish is one more eight-byte move. Like all of them, it has no return value, so success is
    /// visible only in the changed contents of e and _Right.
    /// </summary>
    internal static unsafe void ish(std.we* e, std.we* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.uh* isi(std.uh* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void isj(std.wf* e, std.wf* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.ui* isk(std.ui* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void isl(std.wg* e, std.wg* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.uj* ism(std.uj* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void isn(std.wh* e, std.wh* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.uk* iso(std.uk* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void isp(std.wi* e, std.wi* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.ul* isq(std.ul* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void isr(std.wj* e, std.wj* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.um* iss(std.um* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// ist clears _Right only after reading both of its fields. If the clearing were moved before
    /// the copy, e would always receive {0, 0}.
    /// </summary>
    internal static unsafe void ist(std.wk* e, std.wk* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.un* isu(std.un* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void isv(std.wl* e, std.wl* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.uo* isw(std.uo* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void isx(std.wm* e, std.wm* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.up* isy(std.up* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void isz(std.wn* e, std.wn* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.uq* ita(std.uq* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void itb(std.wo* e, std.wo* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.ur* itc(std.ur* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void itd(std.wp* e, std.wp* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.us* ite(std.us* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void itf(std.wq* e, std.wq* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.ut* itg(std.ut* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// ith follows the same move-and-clear steps as the rest. A zeroed _Right afterwards shows that
    /// its pair now lives in e.
    /// </summary>
    internal static unsafe void ith(std.wr* e, std.wr* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.uu* iti(std.uu* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void itj(std.ws* e, std.ws* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.uv* itk(std.uv* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void itl(std.wt* e, std.wt* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.uw* itm(std.uw* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void itn(std.wu* e, std.wu* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.ux* ito(std.ux* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void itp(std.wv* e, std.wv* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.uy* itq(std.uy* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void itr(std.ww* e, std.ww* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.uz* its(std.uz* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void itt(std.wx* e, std.wx* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.va* itu(std.va* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void itv(std.wy* e, std.wy* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.vb* itw(std.vb* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void itx(std.wz* e, std.wz* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    /// <summary>
    /// ity is the pass-through for std.vd. The run of accessors skips std.vc here, so neither it
    /// nor a matching move helper appears in this set.
    /// </summary>
    internal static unsafe std.vd* ity(std.vd* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// itz moves the pair for std.xa. The source's two ints are zeroed in the same order they were
    /// read, offset 0 first and then offset 4.
    /// </summary>
    internal static unsafe void itz(std.xa* e, std.xa* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.ve* iua(std.ve* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void iub(std.xb* e, std.xb* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.vf* iuc(std.vf* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void iud(std.xc* e, std.xc* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.vg* iue(std.vg* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void iuf(std.xd* e, std.xd* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.vh* iug(std.vh* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void iuh(std.xe* e, std.xe* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.vi* iui(std.vi* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void iuj(std.xf* e, std.xf* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.vj* iuk(std.vj* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void iul(std.xg* e, std.xg* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.vk* ium(std.vk* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void iun(std.xh* e, std.xh* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe std.vl* iuo(std.vl* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void iup(std.xi* e, std.xi* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    /// <summary>
    /// iuq is the last pass-through accessor, and iur below is the last move helper. After them the
    /// file switches to the two-argument methods that take a CMVInfo pointer and a flag word.
    /// </summary>
    internal static unsafe std.vm* iuq(std.vm* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// iur copies and then zeroes exactly two ints. If _Right is null, the first read already
    /// dereferences it, since nothing here guards against that.
    /// </summary>
    internal static unsafe void iur(std.xj* e, std.xj* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    /// <summary>
    /// ius first calls knx on the object, then frees it only if bit 0 of A_0 is set, and returns
    /// the original pointer either way. For A_0 = 1 or 3, delete runs; for A_0 = 0 or 2, it does
    /// not. Every ius-through-iwn method below keeps this shape, differing only in the routine
    /// called and, for iwn, the size passed to delete.
    /// </summary>
    internal static unsafe void* ius(NMV.CMVInfoPlugged* e, uint A_0)
    {
        // knx runs while the memory is still allocated. Calling delete first would leave knx
        // working on a block that had already been handed back.
        knx(e);
        // Only bit 0 is tested, so any higher bits in A_0 are ignored here.
        if ((A_0 & 1) != 0)
        {
            // The size passed to delete is fixed at 8 bytes for this type. delete is given the
            // same address that knx just used.
            delete((void*)e, 8u);
        }
        // The returned address equals e whether or not delete ran. A caller has to go by the bit
        // it passed in A_0, not by the return value, to know if the block is still valid.
        return (void*)e;
    }

    internal static unsafe void* iut(NMV.CMVInfoSpedytor* e, uint A_0)
    {
        // iut calls knw for CMVInfoSpedytor. After that the flag handling is the same as in ius.
        knw(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* iuu(NMV.CMVInfoKlientGrupaI* e, uint A_0)
    {
        knv(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* iuv(NMV.CMVInfoMiejsceMagazynowe* e, uint A_0)
    {
        knu(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* iuw(NMV.CMVInfoOPK* e, uint A_0)
    {
        knt(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* iux(NMV.CMVInfoJednostka* e, uint A_0)
    {
        kns(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* iuy(NMV.CMVInfoPlanZlecenia* e, uint A_0)
    {
        knr(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* iuz(NMV.CMVInfoPozycjaDokumentu* e, uint A_0)
    {
        // iuz, for CMVInfoPozycjaDokumentu, runs knq first. As in every method of this group, the
        // optional delete never happens before the routine call.
        knq(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* iva(NMV.CMVInfoLudzieKlienta* e, uint A_0)
    {
        knp(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivb(NMV.CMVInfoTowarGrupaWWW* e, uint A_0)
    {
        kno(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivc(NMV.CMVInfoTowarGrupaII* e, uint A_0)
    {
        knn(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivd(NMV.CMVInfoTowarGrupaI* e, uint A_0)
    {
        knm(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ive(NMV.CMVInfoWaluta* e, uint A_0)
    {
        knl(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivf(NMV.CMVInfoAbonamentElem* e, uint A_0)
    {
        knk(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivg(NMV.CMVInfoAbonament* e, uint A_0)
    {
        knj(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivh(NMV.CMVInfoPartiaPZ* e, uint A_0)
    {
        kni(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivi(NMV.CMVInfoOperacjaTechnologicznaMRP* e, uint A_0)
    {
        // ivi runs knh for the MRP operation type, then the bit 0 check decides whether the 8-byte
        // block is freed.
        knh(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivj(NMV.CMVInfoSpinaczOperacji* e, uint A_0)
    {
        kng(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivk(NMV.CMVInfoKKW* e, uint A_0)
    {
        knf(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivl(NMV.CMVInfoTechnologia* e, uint A_0)
    {
        kne(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivm(NMV.CMVInfoDokument* e, uint A_0)
    {
        knd(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivn(NMV.CMVInfoZasob* e, uint A_0)
    {
        knc(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivo(NMV.CMVInfoObiekt* e, uint A_0)
    {
        knb(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivp(NMV.CMVInfoZdarzenie* e, uint A_0)
    {
        kna(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivq(NMV.CMVInfoZlecenie* e, uint A_0)
    {
        kmz(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivr(NMV.CMVInfoDzial* e, uint A_0)
    {
        kmy(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivs(NMV.CMVInfoMagazyn* e, uint A_0)
    {
        kmx(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivt(NMV.CMVInfoPracownik* e, uint A_0)
    {
        kmw(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivu(NMV.CMVInfoPanstwo* e, uint A_0)
    {
        kmv(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivv(NMV.CMVInfoTabelaKursow* e, uint A_0)
    {
        kmu(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivw(NMV.CMVInfoTowar* e, uint A_0)
    {
        // ivw calls kmt, the same routine iqi uses. The only difference is the optional delete and
        // the returned pointer.
        kmt(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivx(NMV.CMVInfoKlient* e, uint A_0)
    {
        // ivx pairs with iqj through kms. A change to kms affects both the plain and the deleting
        // path for CMVInfoKlient.
        kms(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivy(NMV.CMVInfoJSON* e, uint A_0)
    {
        // ivy calls koi for CMVInfoJSON, which is also reached from iqk, iql, ivz and iwo. That
        // makes koi the most widely shared routine in this file.
        koi(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* ivz(NMV.CMVInfoJSONDialog* e, uint A_0)
    {
        // ivz casts the dialog pointer to CMVInfoJSON before calling koi, exactly as iql does. The
        // later delete still uses the uncast pointer e and a size of 8.
        koi((NMV.CMVInfoJSON*)e);
        if ((A_0 & 1) != 0)
        {
            // The size passed here is 8, the same as for CMVInfoJSON in ivy, so both types free
            // blocks of equal size through this path.
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* iwa(NMV.CMVInfoElementRozmiarowki* e, uint A_0)
    {
        kmr(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* iwb(NMV.CMVInfoCOLORREF* e, uint A_0)
    {
        kmq(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* iwc(NMV.CMVInfoHTML* e, uint A_0)
    {
        kmp(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* iwd(NMV.CMVInfoSkrotKatalog* e, uint A_0)
    {
        kmo(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* iwe(NMV.CMVInfoSkrotPlik* e, uint A_0)
    {
        kmn(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* iwf(NMV.CMVInfoPlik* e, uint A_0)
    {
        kmm(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* iwg(NMV.CMVInfoNSekcji* e, uint A_0)
    {
        kml(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* iwh(NMV.CMVInfoBool* e, uint A_0)
    {
        kmk(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* iwi(NMV.CMVInfoDate* e, uint A_0)
    {
        // iwi calls koj and iwj calls kmj, the same split between Date and DateTime that iqu and
        // iqv make.
        koj(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* iwj(NMV.CMVInfoDateTime* e, uint A_0)
    {
        kmj(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* iwk(NMV.CMVInfoSlownik* e, uint A_0)
    {
        kmi(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* iwl(NMV.CMVInfoNumeric* e, uint A_0)
    {
        kmh(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* iwm(NMV.CMVInfoText* e, uint A_0)
    {
        // iwm runs kol for CMVInfoText and frees 8 bytes when bit 0 is set.
        kol(e);
        if ((A_0 & 1) != 0)
        {
            delete((void*)e, 8u);
        }
        return (void*)e;
    }

    internal static unsafe void* iwn(NMV.CMVInfoTextNazwyDodatkowe* e, uint A_0)
    {
        // iwn pairs with iqz through kmg. Its only difference from the other deleting methods is
        // the size it passes to delete.
        kmg(e);
        if ((A_0 & 1) != 0)
        {
            // This is the only delete in the file given 12 bytes instead of 8, and it passes e
            // without a void* cast. If the size of CMVInfoTextNazwyDodatkowe changes, this value
            // must change with it.
            delete(e, 12u);
        }
        // As in the other methods, e is returned even when the block was just freed.
        return (void*)e;
    }

    /// <summary>
    /// iwo forwards the dialog object to koi through the same cast as iql, with no flag and no
    /// delete. A caller that also needs the memory freed must use ivz with bit 0 set.
    /// </summary>
    internal static unsafe void iwo(NMV.CMVInfoJSONDialog* e)
    {
        // Because the cast keeps the address, koi receives the same pointer that iwo was given.
        koi((NMV.CMVInfoJSON*)e);
    }
}
