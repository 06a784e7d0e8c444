/*
 * Static helpers over unmanaged objects reached through raw pointers and fixed byte offsets, with
 * pointers and fields read and written as 32-bit ints. Each one casts its argument and forwards to
 * another helper, reads or writes a field at a fixed offset, or runs a small range or overflow
 * check. A large group serves CZlecenieNaglowek. It fetches one of two sub-objects from the
 * CKeysRedirector embedded at offset 496: index 0 is cast to CZlecenieKR and index 1 to
 * CPlanZleceniaKR. Some of these receive a pointer already inside the owner, at offset 496 or 480,
 * and subtract that offset to reach the owner. Other groups release buffers, duplicate and free
 * GCHandles kept in int slots, guard sums against overflow and bounds-check array indexes.
 */
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    /// <summary>
    /// Returns the same negative HRESULT when the pointer is null or when the first int (a size
    /// field) is not 44, and in those cases changes nothing. Otherwise it returns whatever eiq
    /// reports for the critical section that starts at offset 4.
    /// </summary>
    internal static int elw(ATL._ATL_WIN_MODULE70* pWinModule)
    {
        if (pWinModule == null) {
            return -2147024809;
        }
        if (*(int*)pWinModule != 44) {
            return -2147024809;
        }
        *(int*)((byte*)pWinModule + 28) = 0;
        // The int at offset 28 is cleared before eiq runs, so it is zero whether or not eiq
        // succeeds.
        return eiq((ATL.CComCriticalSection*)((byte*)pWinModule + 4));
    }

    internal static ATL.IAtlStringMgr* eme(ATL.CAtlStringMgr* b)
    {
        return (ATL.IAtlStringMgr*)b;
    }

    /// <summary>
    /// Runs elz and hands back the same pointer so the call can be chained; emk makes the same elz
    /// call without an object.
    /// </summary>
    internal static ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* emi(
        ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* b)
    {
        elz();
        return b;
    }

    internal static void* emj(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* b)
    {
        return b;
    }

    internal static void emk()
    {
        elz();
    }

    /// <summary>
    /// Returns the address just past the first 8 bytes of the block, so callers get the memory that
    /// follows them.
    /// </summary>
    internal static void* emm(CPlex* b)
    {
        return (byte*)b + 8;
    }

    /// <summary>
    /// The window handle is the int at offset 32 of the CWnd; emp uses the same field for KillTimer
    /// and returns its result.
    /// </summary>
    internal static void emn(CWnd* b, tagRECT* lpRect, int bErase)
    {
        InvalidateRect(*(int*)((byte*)b + 32), lpRect, bErase);
    }

    internal static int emp(CWnd* b, uint nIDEvent)
    {
        return KillTimer(*(int*)((byte*)b + 32), nIDEvent);
    }

    internal static CWnd* emq()
    {
        return gpp(GetFocus());
    }

    /// <summary>
    /// Only negative values count as failure; zero and any positive HRESULT pass silently.
    /// </summary>
    internal static void emt(int hr)
    {
        if (hr < 0) {
            _com_issue_error(hr);
        }
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static _variant_t* emx(
        _variant_t* b,
        _variant_t* varSrc)
    {
        // VariantInit must come first because VariantCopy clears its destination before copying,
        // and uninitialized bytes would be treated as a live variant.
        VariantInit((tagVARIANT*)b);
        int hr = VariantCopy((tagVARIANT*)b, (tagVARIANT*)varSrc);
        if (hr < 0) {
            _com_issue_error(hr);
        }
        return b;
    }

    internal static void emy(CSingleLock* b)
    {
        goc(b);
    }

    /// <summary>
    /// Copies the currency as one 8-byte value; ena does exactly the same.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static ATL.CComCurrency* emz(
        ATL.CComCurrency* b,
        ATL.CComCurrency* curSrc)
    {
        *(long*)b = *(long*)curSrc;
        return b;
    }

    internal static ATL.CComCurrency* ena(
        ATL.CComCurrency* b,
        ATL.CComCurrency* curSrc)
    {
        *(long*)b = *(long*)curSrc;
        return b;
    }

    /// <summary>
    /// Returns b untouched and ignores A_0.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static std.nx* enb(std.nx* b, std.nx* A_0)
    {
        return b;
    }

    internal static int _atoi(char** s)
    {
        // The pointer stored at s is read as an int and passed to _wtoi, whose parsed integer is
        // returned.
        return _wtoi(*(int*)s);
    }

    internal static void enf(CStringHashKey* b)
    {
        gam((ATL.cz*)b);
    }

    /// <summary>
    /// Zeroes both leading ints. A later fff call on the same object then finds 0 at offset 4 and
    /// frees nothing; enl and fgx pair up the same way.
    /// </summary>
    internal static std.ny* enk(std.ny* b)
    {
        *(int*)b = 0;
        *(int*)((byte*)b + 4) = 0;
        return b;
    }

    internal static std.nz* enl(std.nz* b)
    {
        *(int*)b = 0;
        *(int*)((byte*)b + 4) = 0;
        return b;
    }

    internal static void enm(ae.__l2.oc* b)
    {
        giy((CCancellationToken*)b);
    }

    /// <summary>
    /// Copies A_0 into b through gix, both treated as CCancellationToken, and returns b; enm
    /// releases through giy.
    /// </summary>
    internal static ae.__l2.oc* gwl(ae.__l2.oc* b, ae.__l2.oc* A_0)
    {
        gix((CCancellationToken*)b, (CCancellationToken*)A_0);
        return b;
    }

    /// <summary>
    /// evm and gwm are identical: both copy A_0's string into b through gan.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static CStringHashKey* evm(CStringHashKey* b, CStringHashKey* A_0)
    {
        gan((ATL.cz*)b, (ATL.cz*)A_0);
        return b;
    }

    internal static CStringHashKey* gwm(CStringHashKey* b, CStringHashKey* A_0)
    {
        gan((ATL.cz*)b, (ATL.cz*)A_0);
        return b;
    }

    /// <summary>
    /// ewd frees the GCHandle in the slot through fez, and gwn gives b its own handle to A_0's
    /// target through ffa.
    /// </summary>
    internal static void ewd(ad.__l2.om* b)
    {
        fez((oo*)b);
    }

    internal static ad.__l2.om* gwn(ad.__l2.om* b, ad.__l2.om* A_0)
    {
        ffa((oo*)b, (oo*)A_0);
        return b;
    }

    /// <summary>
    /// Drops the low four bits, so neighbouring keys share a result: 304 and 319 both give 19.
    /// </summary>
    internal static uint ewf(uint key)
    {
        return key >> 4;
    }

    internal static void ewj()
    {
        // The message id registered for the string cvh is kept in dcr. The same string yields the
        // same id on each call.
        dcr = RegisterWindowMessageW(cvh);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ISDBDATACHANGEDBYUSER(eDBDataChangedState* state)
    {
        // Tests bit 1 (value 2): state 3 gives true, state 1 gives false.
        return (*(int*)state >> 1 & 1) != 0;
    }

    internal static void ewl(CDTTypeID* b)
    {
        // Releases only the string at offset 4; the int at offset 0 is left as is.
        gap((CMyString*)((byte*)b + 4));
    }

    internal static void ewm(CKlientTC* b)
    {
        // This and the following one-line wrappers for the other record types all treat their
        // argument as a CDataNCBase and hand it to gbm.
        gbm((CDataNCBase*)b);
    }

    internal static void ewn(ou* b)
    {
        gbm((CDataNCBase*)b);
    }

    internal static void ews(CPracownikTC* b)
    {
        gbm((CDataNCBase*)b);
    }

    internal static void ewt(oy* b)
    {
        gbm((CDataNCBase*)b);
    }

    internal static void ewu(CTowarTC* b)
    {
        gbm((CDataNCBase*)b);
    }

    internal static void ewv(oz* b)
    {
        gbm((CDataNCBase*)b);
    }

    internal static void ewx(CPlatnoscTC* b)
    {
        gbm((CDataNCBase*)b);
    }

    internal static void ewy(pd* b)
    {
        gbm((CDataNCBase*)b);
    }

    internal static void ewz(CRegSaveDataTC* b)
    {
        gbm((CDataNCBase*)b);
    }

    internal static void exa(pf* b)
    {
        gbm((CDataNCBase*)b);
    }

    internal static void exb()
    {
        // Stores the id from RegisterWindowTimer in cyo; exq does the same for cvn.
        cyo = RegisterWindowTimer();
    }

    internal static pr* exe(pr* b, pr* A_0)
    {
        gch((CListInsertCallBackBaseC*)b, (CListInsertCallBackBaseC*)A_0);
        return b;
    }

    internal static void exi(CImprezaTC* b)
    {
        gbm((CDataNCBase*)b);
    }

    internal static void exj(py* b)
    {
        gbm((CDataNCBase*)b);
    }

    internal static void exk(CLudzieKlientaTC* b)
    {
        gbm((CDataNCBase*)b);
    }

    internal static void exl(qa* b)
    {
        gbm((CDataNCBase*)b);
    }

    internal static void exm(CObiektTC* b)
    {
        gbm((CDataNCBase*)b);
    }

    internal static void exn(qb* b)
    {
        gbm((CDataNCBase*)b);
    }

    internal static void exo(CZleceniaSkojarzoneTC* b)
    {
        gbm((CDataNCBase*)b);
    }

    internal static void exp(qd* b)
    {
        gbm((CDataNCBase*)b);
    }

    internal static void exq()
    {
        cvn = RegisterWindowTimer();
    }

    internal static CRuntimeClass* exr()
    {
        return gtn();
    }

    internal static CZlecenieKR* eyb(CZlecenieNaglowek* b)
    {
        // Index 0 of the redirector at offset 496 yields the CZlecenieKR sub-object; eyc uses
        // index 1 for CPlanZleceniaKR.
        return (CZlecenieKR*)gsk(
                   (CKeysRedirector*)((byte*)b + 496), 
                   0);
    }

    internal static CPlanZleceniaKR* eyc(CZlecenieNaglowek* b)
    {
        return (CPlanZleceniaKR*)gsk(
                   (CKeysRedirector*)((byte*)b + 496), 
                   1);
    }

    internal static void eye(
        CZlecenieNaglowek* b,
        int bActivate,
        CView* pActivateView,
        CView* pDeactiveView)
    {
        // fbt runs only when this view is being deactivated and a different, non-null view takes
        // over. For example, bActivate 0 with views X and Y runs fbt and then gty, while a null
        // pActivateView skips fbt. gty is called in every case.
        if (bActivate == 0 && (pActivateView != null && pActivateView != pDeactiveView)) {
            fbt(b);
        }
        gty(
            (CJ.CMyFormView*)b, 
            bActivate, 
            pActivateView, 
            pDeactiveView);
    }

    internal static AFX_MSGMAP* eyg(CZlecenieNaglowek* b)
    {
        // b is ignored; the message map comes straight from eyh.
        return eyh();
    }

    internal static void eyn(CMyPopupMenuParams* b)
    {
        // Releases the string at offset 16 of the params block.
        gcd((CNString*)((byte*)b + 16));
    }

    internal static void eyp(CMyPopupMenuEx* b)
    {
        gpz((CMyPopupMenu*)b);
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static CDTTypeID* eyx(CDTTypeID* b, CDTTypeID* A_0)
    {
        *(int*)b = *(int*)A_0;
        // Copies the int at offset 0 and then assigns the string at offset 4 through gan; gwo is
        // identical, while fec uses gai for the string.
        CMyString* name = (CMyString*)((byte*)b + 4);
        gan((ATL.cz*)name, (ATL.cz*)((byte*)A_0 + 4));
        return b;
    }

    internal static CDTTypeID* gwo(CDTTypeID* b, CDTTypeID* A_0)
    {
        *(int*)b = *(int*)A_0;
        CMyString* name = (CMyString*)((byte*)b + 4);
        gan((ATL.cz*)name, (ATL.cz*)((byte*)A_0 + 4));
        return b;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ezc(CZlecenieNaglowek* b)
    {
        // Asks sub-object 0 through gpi and returns its answer; ezd calls gpj on the same
        // sub-object.
        return gpi(
                   (CZlecenieKR*)gsk(
                       (CKeysRedirector*)((byte*)b + 496), 
                       0));
    }

    internal static void ezd(CZlecenieNaglowek* b)
    {
        gpj(
            (CZlecenieKR*)gsk(
                (CKeysRedirector*)((byte*)b + 496), 
                0));
    }

    internal static void ezh(CZlecenieNaglowek* b)
    {
    }

    internal static void ezm(CZlecenieNaglowek* b)
    {
    }

    internal static void ezo(CZlecenieNaglowek* b)
    {
        gtq((CJ.CMyPropPage*)b);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ezx(CZlecenieNaglowek* b)
    {
        // b points at the redirector embedded at offset 496, so subtracting 496 recovers the
        // owning CZlecenieNaglowek. Passing the owner itself would land 496 bytes too early.
        return ezz((CZlecenieNaglowek*)((byte*)b - 496));
    }

    internal static void fac(CZlecenieNaglowek* b)
    {
        // The operations object lives at offset 612; both grs calls use mode 2 with both flags
        // true on the windows at offsets 3304 and 9304.
        CZlecenieNaglowek* operations = (CZlecenieNaglowek*)((byte*)b + 612);
        grs(
            (CDMEHOperations*)operations, 
            (CWnd*)((byte*)b + 3304), 
            2, 
            true, 
            true);
        grs(
            (CDMEHOperations*)operations, 
            (CWnd*)((byte*)b + 9304), 
            2, 
            true, 
            true);
    }

    internal static void fae(CZlecenieNaglowek* b)
    {
        gtu((CJ.CMyPropPage*)b);
    }

    internal static int faf(
        CZlecenieNaglowek* b,
        tagCREATESTRUCTW* cs)
    {
        return gtv(
                   (CJ.CMyPropPage*)b, 
                   cs);
    }

    internal static void fak(CZlecenieNaglowek* b)
    {
        // Forwards to faj with 0 as the second argument.
        faj(
            b, 
            0);
    }

    internal static CZleceniaTC* fam(CZleceniaTC* b, CZleceniaTC* A_0)
    {
        // The count passed to gsm is read from offset 12 of the source; fep and fer do the same
        // without returning b.
        gsm(
            (CDataNC*)b, 
            (CDataNCBase*)A_0, 
            *(int*)((byte*)A_0 + 12));
        return b;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool fan(CZlecenieNaglowek* b)
    {
        // Same 496-byte step back to the owner as ezx; the result is true whatever fct does.
        fct((CZlecenieNaglowek*)((byte*)b - 496));
        return 1 != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool fao(CZlecenieNaglowek* b)
    {
        // Unlike eyb, b itself is used as the redirector, so callers pass the pointer at offset
        // 496 rather than the owner.
        gpj(
            (CZlecenieKR*)gsk(
                (CKeysRedirector*)b, 
                0));
        return 1 != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool fap(CZlecenieNaglowek* b)
    {
        // fap and faq differ only in the flag given to ghv: false here, true in faq.
        return ghv(
                   (CPlanZleceniaKR*)gsk(
                       (CKeysRedirector*)b, 
                       1), 
                   false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool faq(CZlecenieNaglowek* b)
    {
        return ghv(
                   (CPlanZleceniaKR*)gsk(
                       (CKeysRedirector*)b, 
                       1), 
                   true);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool fas(CZlecenieNaglowek* b)
    {
        return ghu(
                   (CPlanZleceniaKR*)gsk(
                       (CKeysRedirector*)b, 
                       1));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool fax(CZlecenieNaglowek* b)
    {
        // Returns true without looking at b.
        return 1 != 0;
    }

    internal static CPlanZleceniaTC* fbc(
        CPlanZleceniaTC* b,
        CPlanZleceniaTC* A_0)
    {
        gsm(
            (CDataNC*)b, 
            (CDataNCBase*)A_0, 
            *(int*)((byte*)A_0 + 12));
        return b;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool fbi(
        CZlecenieNaglowek* b,
        eZlecTypDodaniaPozycji* ztdp)
    {
        // ztdp is passed unchanged to ghw on sub-object 1.
        return ghw(
                   (CPlanZleceniaKR*)gsk(
                       (CKeysRedirector*)((byte*)b + 496), 
                       1), 
                   ztdp);
    }

    internal static CKartaZleceniaD* fbw(CZlecenieNaglowek* b)
    {
        // gtz reads the page from the object at offset 456, and AfxDynamicDownCast yields null
        // unless it belongs to the class gdy returns, so the result may be null.
        return (CKartaZleceniaD*)AfxDynamicDownCast(
                                     gdy(), 
                                     gtz((CJ.CPagesMsgDest*)((byte*)b + 456)));
    }

    internal static void fcc(CZlecenieNaglowek* b)
    {
        // fcc and fcd call gpl on sub-object 0 with true and false respectively; fcf and fcg do
        // the same with gpm.
        gpl(
            (CZlecenieKR*)gsk(
                (CKeysRedirector*)((byte*)b + 496), 
                0), 
            true);
    }

    internal static void fcd(CZlecenieNaglowek* b)
    {
        gpl(
            (CZlecenieKR*)gsk(
                (CKeysRedirector*)((byte*)b + 496), 
                0), 
            false);
    }

    internal static void fce(CZlecenieNaglowek* b)
    {
        gpk(
            (CZlecenieKR*)gsk(
                (CKeysRedirector*)((byte*)b + 496), 
                0));
    }

    internal static void fcf(CZlecenieNaglowek* b)
    {
        gpm(
            (CZlecenieKR*)gsk(
                (CKeysRedirector*)((byte*)b + 496), 
                0), 
            true);
    }

    internal static void fcg(CZlecenieNaglowek* b)
    {
        gpm(
            (CZlecenieKR*)gsk(
                (CKeysRedirector*)((byte*)b + 496), 
                0), 
            false);
    }

    internal static void fcq(CZlecenieNaglowek* b)
    {
        faa(b);
    }

    internal static void fcx(MVV.CMMVRecordC* b)
    {
        // The buffer pointer is the int at offset 4 and is passed to eih only when nonzero. feq,
        // fff, fge and fgx follow the same pattern.
        uint buffer = (uint)*(int*)((byte*)b + 4);
        if (buffer != 0) {
            eih(buffer);
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool fda(CZlecenieNaglowek* b)
    {
        // b sits 480 bytes into its owner. fdb and then fdw run on the owner before geu decides
        // the result; fdw's return value is discarded here.
        CZlecenieNaglowek* owner = (CZlecenieNaglowek*)((byte*)b - 480);
        fdb(owner);
        fdw(owner);
        return geu((CDialogControler*)b);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool fdd(CZlecenieNaglowek* b)
    {
        CZlecenieNaglowek* owner;
        // Runs fcw and then fdu on the owner at offset -480, and always reports true.
        owner = (CZlecenieNaglowek*)((byte*)b - 480);
        fcw(owner);
        fdu(owner);
        return 1 != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool fde(CZlecenieNaglowek* b)
    {
        // Sub-object 0 is treated here as a CCommonZlecenieKR for gje.
        return gje(
                   (CCommonZlecenieKR*)gsk(
                       (CKeysRedirector*)((byte*)b + 496), 
                       0));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool fdf(CZlecenieNaglowek* b)
    {
        // The downcast result, null included, goes straight to gee.
        return gee(
                   (CKartaZleceniaD*)AfxDynamicDownCast(
                                         gdy(), 
                                         gtz((CJ.CPagesMsgDest*)((byte*)b + 456))));
    }

    internal static void fdh(CZlecenieNaglowek* b)
    {
        fcm(b);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool fdl(CZlecenieNaglowek* b)
    {
        // Steps back 496 bytes to the owner before calling fdm, and always returns true.
        fdm((CZlecenieNaglowek*)((byte*)b - 496));
        return 1 != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool fdv(CZlecenieNaglowek* b)
    {
        CZlecenieNaglowek* operations;
        // The byte at offset 33048 selects the fourth grs argument. When it is nonzero, both
        // windows get false; when it is zero, both get true. For example, a flag of 1 sends false
        // for the window at 31696 and for the control fjz finds for 19132. Mode 1 and the last
        // flag true are the same in both branches.
        if (*((byte*)b + 33048) != 0) {
            operations = (CZlecenieNaglowek*)((byte*)b + 612);
            grs(
                (CDMEHOperations*)operations, 
                (CWnd*)((byte*)b + 31696), 
                1, 
                false, 
                true);
            grs(
                (CDMEHOperations*)operations, 
                fjz(b, 19132u), 
                1, 
                false, 
                true);
        } else {
            operations = (CZlecenieNaglowek*)((byte*)b + 612);
            grs(
                (CDMEHOperations*)operations, 
                (CWnd*)((byte*)b + 31696), 
                1, 
                true, 
                true);
            grs(
                (CDMEHOperations*)operations, 
                fjz(b, 19132u), 
                1, 
                true, 
                true);
        }
        // The result comes from fdw on b itself, with no offset applied.
        return fdw(b);
    }

    internal static CSArray* fdz(CSArray* b, CSArray* A_0)
    {
        // fjg's result is ignored; b is returned either way.
        fjg(
            (zj*)b, 
            (zj*)A_0);
        return b;
    }

    internal static CDTTypeID* fec(CDTTypeID* b, CDTTypeID* A_0)
    {
        *(int*)b = *(int*)A_0;
        gai(
            (ATL.cz*)((byte*)b + 4), 
            (ATL.cz*)((byte*)A_0 + 4));
        return b;
    }

    internal static void fep(io* b, io* other)
    {
        gsm(
            (CDataNC*)b, 
            (CDataNCBase*)other, 
            *(int*)((byte*)other + 12));
    }

    internal static void feq(std.qu* b)
    {
        uint buffer = (uint)*(int*)((byte*)b + 4);
        if (buffer != 0) {
            eih(buffer);
        }
    }

    internal static void fer(ip* b, ip* other)
    {
        gsm(
            (CDataNC*)b, 
            (CDataNCBase*)other, 
            *(int*)((byte*)other + 12));
    }

    [System.Security.SecurityCriticalAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    internal static void fez(oo* b)
    {
        // The int in the slot is turned back into a GCHandle and freed, then zeroed so the slot no
        // longer names the freed handle.
        System.IntPtr intPtr = new System.IntPtr(*(int*)b);
        System.Runtime.InteropServices.GCHandle gch = (System.Runtime.InteropServices.GCHandle)intPtr;
        gch.Free();
        *(int*)b = 0;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static oo* ffa(oo* b, oo* r)
    {
        // b receives a new handle to the same target as r, so each slot must later be freed on its
        // own through fez. Any handle already in b is overwritten, so it has to be freed first.
        System.IntPtr intPtr1 = new System.IntPtr(*(int*)r);
        System.IntPtr intPtr2;
        System.Runtime.InteropServices.GCHandle gch = (System.Runtime.InteropServices.GCHandle)intPtr1;
        intPtr2 = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(gch.Target);
        *(int*)b = (int)intPtr2.ToPointer();
        return b;
    }

    internal static void fff(std.ny* b)
    {
        uint buffer = (uint)*(int*)((byte*)b + 4);
        if (buffer != 0) {
            eih(buffer);
        }
    }

    internal static ushort* ffh(ATL.uy* b, int nIndex)
    {
        // Elements are 2 bytes: the data pointer is at offset 0 and the count at offset 4. With a
        // count of 3, index 2 is returned while index 3 or -1 goes to eil. null is returned only
        // if eil comes back.
        if (nIndex >= 0 && nIndex < *(int*)((byte*)b + 4)) {
            return *(ushort**)b + nIndex;
        }
        eil(3221225612, 1);
        return null;
    }

    internal static void ffi(ATL.uy* b)
    {
        // A zero data pointer skips free. Count and capacity are cleared in every case, so the
        // array ends empty; fjb forwards here, ffk zero-initializes the same three fields and ffj
        // returns the count.
        uint buffer = (uint)*(int*)b;
        if (buffer != 0) {
            free(buffer);
            *(int*)b = 0;
        }
        *(int*)((byte*)b + 4) = 0;
        *(int*)((byte*)b + 8) = 0;
    }

    internal static int ffj(ATL.uy* b)
    {
        return *(int*)((byte*)b + 4);
    }

    internal static ATL.uy* ffk(ATL.uy* b)
    {
        *(int*)b = 0;
        *(int*)((byte*)b + 4) = 0;
        *(int*)((byte*)b + 8) = 0;
        return b;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ffl(ATL.cz* str1, char* psz2)
    {
        // ffl is true when gdj returns nonzero and ffm is the exact opposite, so a gdj result of 0
        // gives ffl false and ffm true. The overloads that take a string object convert it through
        // gad first.
        return (gdj(str1, psz2) != 0? 1 : 0) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ffl(ATL.cz* str1, ATL.cz* str2)
    {
        return (gdj(str1, gad((ATL.hp*)(str2))) != 0? 1 : 0) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ffm(ATL.cz* str1, char* psz2)
    {
        return (gdj(str1, psz2) != 0? 0 : 1) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ffm(ATL.cz* str1, ATL.cz* str2)
    {
        return (gdj(str1, gad((ATL.hp*)(str2))) != 0? 0 : 1) != 0;
    }

    internal static void fft(std.vl* b)
    {
        // These forward to the destroy helpers fha and fhe; ffw and ffy do nothing.
        fha((std.wb*)b);
    }

    internal static void ffv(std.vo* b)
    {
        fhe((std.we*)b);
    }

    internal static void ffw(std.vs* b)
    {
    }

    internal static void ffy(std.vw* b)
    {
    }

    internal static void fge(std.wa* b)
    {
        uint buffer = (uint)*(int*)((byte*)b + 4);
        if (buffer != 0) {
            eih(buffer);
        }
    }

    internal static void fgg(std.wb* b)
    {
        fha(b);
    }

    internal static void fgm(std.we* b)
    {
        fhe(b);
    }

    internal static std.wg* fgo(std.oe* b)
    {
        return (std.wg*)b;
    }

    internal static std.wg* gwv(std.oe* b)
    {
        return (std.wg*)b;
    }

    internal static void fgq(std.oe* b)
    {
        *(int*)((byte*)b + 16) = 0;
        *(int*)((byte*)b + 20) = 15;
        *(sbyte*)b = 0;
    }

    internal static void fgt(std.vw._Bxty* b)
    {
    }

    internal static sbyte* fgu(std.vw* b)
    {
        sbyte* data = (sbyte*)b;
        // A capacity of 16 or more means offset 0 holds a heap pointer; below that, the characters
        // sit in the object itself. A capacity of 15 returns b, while 31 returns the stored
        // pointer. fhl applies the same test.
        if (16u <= (uint)*(int*)((byte*)b + 20)) {
            data = *(sbyte**)b;
        }
        return data;
    }

    internal static std.wg* fgv(std.wg* b, std.wg* _Al)
    {
        return b;
    }

    internal static void fgx(std.nz* b)
    {
        uint buffer = (uint)*(int*)((byte*)b + 4);
        if (buffer != 0) {
            eih(buffer);
        }
    }

    internal static std.wb* fhc(std.wb* b)
    {
        *(int*)((byte*)b + 36) = 0;
        return b;
    }

    internal static uint* fhd(uint* _Left, uint* _Right)
    {
        uint* ptr;
        // Returns the pointer to the larger value, and _Left on a tie: 5 against 5 yields _Left.
        if (*_Left >= *_Right) {
            ptr = _Left;
        } else {
            ptr = _Right;
        }
        return ptr;
    }

    internal static std.we* fhg(std.we* b)
    {
        *(int*)((byte*)b + 36) = 0;
        return b;
    }

    internal static std.wg* fhh(std.vs* b)
    {
        return (std.wg*)b;
    }

    internal static std.wg* gww(std.vs* b)
    {
        return (std.wg*)b;
    }

    internal static void fhi(
        std.oe* b,
        std.oe* _Right)
    {
    }

    internal static uint fhj(std.oe* b)
    {
        // Constant limit; b is not read. fia likewise returns uint.MaxValue.
        return 2147483647;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool fhl(std.vw* b)
    {
        return (16u > (uint)*(int*)((byte*)b + 20)? 0 : 1) != 0;
    }

    internal static sbyte* fhm(std.wg* b, uint _Count)
    {
        void* ptr;
        // Requests of 4096 or more go through fmj, 1 to 4095 through @new, and 0 returns null
        // without allocating.
        if (_Count >= 4096) {
            ptr = fmj(_Count);
        } else if (_Count != 0) {
            ptr = @new(_Count);
        } else {
            ptr = null;
        }
        return (sbyte*)ptr;
    }

    internal static void fho(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    internal static void fhq(
        std.wb* b,
        std.xb* _Ptr)
    {
        *(int*)((byte*)b + 36) = (int)_Ptr;
    }

    internal static std.xb* fhr(std.wb* b)
    {
        return *(std.xb**)((byte*)b + 36);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool fhs(std.wb* b)
    {
        return (*(int*)((byte*)b + 36) == (int)b? 1 : 0) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool fhu(std.wb* b)
    {
        return (*(int*)((byte*)b + 36) == 0? 1 : 0) != 0;
    }

    internal static void fhv(
        std.we* b,
        std.xe* _Ptr)
    {
        *(int*)((byte*)b + 36) = (int)_Ptr;
    }

    internal static std.xe* fhw(std.we* b)
    {
        return *(std.xe**)((byte*)b + 36);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool fhx(std.we* b)
    {
        return (*(int*)((byte*)b + 36) == (int)b? 1 : 0) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool fhz(std.we* b)
    {
        return (*(int*)((byte*)b + 36) == 0? 1 : 0) != 0;
    }

    internal static uint fia(std.wg* A_0)
    {
        return uint.MaxValue;
    }

    internal static int fib(
        uint* ptResult,
        uint tLeft,
        uint tRight)
    {
        // MaxValue minus tLeft is the room left. With tLeft 4294967290 and tRight 10 the room is
        // 5, which is less than 10, so the negative code is returned and ptResult is untouched;
        // fiz is identical.
        if (uint.MaxValue - tLeft < tRight) {
            return -2147024362;
        }
        *(int*)ptResult = (int)(tLeft + tRight);
        return 0;
    }

    /// <summary>
    /// Each of these returns b unchanged and ignores the category name.
    /// </summary>
    internal static ATL.xi* fic(
        ATL.xi* b,
        char* pszCategoryName)
    {
        return b;
    }

    internal static ATL.xk* fid(
        ATL.xk* b,
        char* pszCategoryName)
    {
        return b;
    }

    internal static ATL.xm* fie(
        ATL.xm* b,
        char* pszCategoryName)
    {
        return b;
    }

    internal static ATL.xo* fif(
        ATL.xo* b,
        char* pszCategoryName)
    {
        return b;
    }

    internal static ATL.xq* fig(
        ATL.xq* b,
        char* pszCategoryName)
    {
        return b;
    }

    internal static ATL.xs* fih(
        ATL.xs* b,
        char* pszCategoryName)
    {
        return b;
    }

    internal static ATL.xu* fii(
        ATL.xu* b,
        char* pszCategoryName)
    {
        return b;
    }

    internal static ATL.xw* fij(
        ATL.xw* b,
        char* pszCategoryName)
    {
        return b;
    }

    internal static ATL.xy* fik(
        ATL.xy* b,
        char* pszCategoryName)
    {
        return b;
    }

    internal static ATL.ya* fil(
        ATL.ya* b,
        char* pszCategoryName)
    {
        return b;
    }

    internal static ATL.yc* fim(
        ATL.yc* b,
        char* pszCategoryName)
    {
        return b;
    }

    internal static ATL.ye* fin(
        ATL.ye* b,
        char* pszCategoryName)
    {
        return b;
    }

    internal static ATL.yg* fio(
        ATL.yg* b,
        char* pszCategoryName)
    {
        return b;
    }

    internal static ATL.yi* fip(
        ATL.yi* b,
        char* pszCategoryName)
    {
        return b;
    }

    internal static ATL.yk* fiq(
        ATL.yk* b,
        char* pszCategoryName)
    {
        return b;
    }

    internal static ATL.ym* fir(
        ATL.ym* b,
        char* pszCategoryName)
    {
        return b;
    }

    internal static ATL.yo* fis(
        ATL.yo* b,
        char* pszCategoryName)
    {
        return b;
    }

    internal static ATL.yq* fit(
        ATL.yq* b,
        char* pszCategoryName)
    {
        return b;
    }

    internal static ATL.ys* fiu(
        ATL.ys* b,
        char* pszCategoryName)
    {
        return b;
    }

    internal static ATL.yu* fiv(
        ATL.yu* b,
        char* pszCategoryName)
    {
        return b;
    }

    internal static ATL.yw* fiw(
        ATL.yw* b,
        char* pszCategoryName)
    {
        return b;
    }

    internal static ATL.yy* fix(
        ATL.yy* b,
        char* pszCategoryName)
    {
        return b;
    }

    internal static ATL.za* fiy(
        ATL.za* b,
        char* pszCategoryName)
    {
        return b;
    }

    internal static int fiz(
        uint* ptResult,
        uint tLeft,
        uint tRight)
    {
        if (uint.MaxValue - tLeft < tRight) {
            return -2147024362;
        }
        *(int*)ptResult = (int)(tLeft + tRight);
        return 0;
    }

    internal static int fja(
        int* ptResult,
        int tLeft,
        int tRight)
    {
        // The check applies only for positive tLeft. With tLeft 2147483600 and tRight 100 the room
        // is 47, which is less than 100, so it fails; a tLeft of zero or below writes the sum
        // directly.
        if (tLeft > 0 && 2147483647 - tLeft < tRight) {
            return -2147024362;
        }
        *ptResult = tLeft + tRight;
        return 0;
    }

    internal static void fjb(ATL.uy* b)
    {
        ffi(b);
    }

    internal static int fjc(int n, uint nAlign)
    {
        // Rounds n up to a multiple of nAlign, which must be a power of two for the mask to work:
        // n 13 with nAlign 8 gives 20 & -8 = 16, n 16 stays 16, and 0 stays 0.
        return (int)nAlign + n + -1 & -(int)nAlign;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool fjg(
        zj* b,
        zj* src)
    {
        zj* lengthField = (zj*)((byte*)b + 4);
        uint dstLength = (uint)*(int*)(lengthField);
        uint srcLength = (uint)*(int*)((byte*)src + 4);
        // Only lengths are compared; when they match, b is left untouched and true is returned.
        if (dstLength == srcLength) {
            return true;
        }
        // Despite its pointer type, savedLength holds the old length. b briefly takes src's length
        // for flu, gets the old one back for fmk, and ends with src's length. True is returned on
        // this path too.
        ahi* savedLength = (ahi*)dstLength;
        *(int*)lengthField = (int)srcLength;
        flu(b);
        *(int*)lengthField = (int)savedLength;
        fmk(
            (ahi**)lengthField, 
            b);
        *(int*)lengthField = *(int*)((byte*)src + 4);
        return 1 != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool fjl(
        eDBDataChangedState* x,
        eDBDataChangedStateBit* y)
    {
        // True when the two share any bit: 6 with 2 is true, 4 with 2 is false.
        return (((*(int*)x & *(int*)y) != 0)? 1 : 0) != 0;
    }

    internal static int fjm(eDBDataChangedState e)
    {
        // fjm and fjn just reinterpret the enum's bits as an int.
        return *(int*)&e;
    }

    internal static int fjn(eDBDataChangedStateBit e)
    {
        return *(int*)&e;
    }

    internal static int fjp(afm* b)
    {
        return *(int*)((byte*)b + 8);
    }

    internal static int* fjq(afm* b, int nIndex)
    {
        // The data pointer is at offset 4 and the count at offset 8 (fjp returns it). An
        // out-of-range index goes to AfxThrowInvalidArgException, which throws, so the null return
        // is not reached in practice.
        if (nIndex >= 0 && nIndex < *(int*)((byte*)b + 8)) {
            return *(int**)((byte*)b + 4) + nIndex;
        }
        AfxThrowInvalidArgException();
        return null;
    }

    internal static void fjt(
        afm* b,
        CArchive* A_0)
    {
        // Bit 0 of the archive's int at offset 24 chooses the branch. When it is clear, the count
        // at offset 8 is handed to gog. When it is set, gof supplies a count and flx resizes the
        // array to it.
        if ((*(int*)((byte*)A_0 + 24) & 1) == 0) {
            gog(
                A_0, 
                (uint)*(int*)((byte*)b + 8));
        } else {
            uint count = gof(A_0);
            flx(
                b, 
                (int)count, 
                -1);
        }
        // Data pointer and count are read after flx, so the resizing branch passes the new buffer
        // and size to flz.
        flz(
            A_0, 
            *(int*)((byte*)b + 4), 
            *(int*)((byte*)b + 8));
    }
}
