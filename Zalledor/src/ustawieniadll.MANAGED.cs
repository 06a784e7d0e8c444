/*
 * Connects native structures to managed objects and manages a growable array of fixed-size 96-byte
 * entries by working directly on raw pointers. The array helpers treat a vector, its value part
 * and a backout guard as three pointer slots, and derive count and capacity from byte differences
 * divided by the entry size. Growth, allocation and the backout guard work together so that
 * entries already built can be destroyed if a later step fails. Managed objects are reached by
 * reading a GCHandle stored as a 32-bit int at a fixed byte offset, restoring it with
 * GCHandle.FromIntPtr and casting its Target. Freeing a handle also zeroes its slot. A separate
 * switch maps data-type codes to order-type values.
 */
#pragma warning disable 169
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using Zalledor.Data.DT;
using Zalledor.Data.DT.Native;
using Zalledor.Managed.Proxy;
using Zalledor.UI.Dialogs.Interfaces;

internal unsafe partial class Module1
{
    /// <summary>
    /// Byte size of one entry; every pointer step and every count or capacity division in this file
    /// uses it.
    /// </summary>
    private const uint TabelkaSize = 96u;
    /// <summary>
    /// Largest count whose byte size fits in 32 bits: 44739242 * 96 = 4294967232, while 44739243 *
    /// 96 would pass 2^32.
    /// </summary>
    private const uint TabelkaCountLimit = 44739242u;
    private const uint LargeAllocationThreshold = 4096u;
    /// <summary>
    /// 31 bytes of alignment slack plus one 4-byte slot for the raw pointer that sits just below
    /// the aligned block.
    /// </summary>
    private const uint AlignmentPadding = 35u;
    /// <summary>
    /// Clears the low five bits, so an address is rounded down to a multiple of 32.
    /// </summary>
    private const uint AlignmentMask = 0xFFFFFFE0u;
    private const uint RootSize = 4u;
    private const uint CtrlSize = 12u;

    //## dt
    internal static eTypZlecenia TranslateDataTypeToTypZlecenia(eDataType* dataType)
    {
        // The switch works on the raw int so that several codes can share one result; for example
        // -17 and -148 both return 0.
        int value = (int)*dataType;
        switch (value)
        {
            case -301989943:
            case -148:
            case -53:
            case -17:
                return (eTypZlecenia)0;
            case -301991991:
            case -114:
            case -54:
            case -21:
                return (eTypZlecenia)1;
            case -301994039:
            case -217:
            case -55:
            case -30:
                return (eTypZlecenia)2;
            case -301996087:
            case -147:
            case -56:
            case -29:
                return (eTypZlecenia)3;
            case -301998135:
            case -146:
            case -57:
            case -16:
                return (eTypZlecenia)4;
            case -302000183:
            case -218:
            case -121:
            case -118:
                return (eTypZlecenia)5;
            case -302002231:
            case -125:
            case -124:
                return (eTypZlecenia)6;
            case -302004279:
            case -134:
            case -131:
                return (eTypZlecenia)7;
            case -157:
            case -156:
            case -154:
                return (eTypZlecenia)8;
            case -170:
            case -169:
                return (eTypZlecenia)9;
            case -210:
            case -209:
                return (eTypZlecenia)10;
            case -302012471:
            case -838883384:
            case -838883360:
            case -570447904:
            case -570447928:
            case -344:
            case -343:
            case -342:
                return (eTypZlecenia)11;
            case -347:
            case -570449976:
            case -838885432:
            case -838885408:
            case -570449952:
            case -302014519:
            case -346:
            case -345:
                return (eTypZlecenia)12;
            case -226:
            case -225:
            case -224:
                return (eTypZlecenia)101;
            case -231:
            case -230:
            case -229:
                return (eTypZlecenia)102;
            case -236:
            case -235:
            case -234:
                return (eTypZlecenia)103;
            case -241:
            case -240:
            case -239:
                return (eTypZlecenia)104;
            case -246:
            case -245:
            case -244:
                return (eTypZlecenia)105;
            case -251:
            case -250:
            case -249:
                return (eTypZlecenia)106;
            case -256:
            case -255:
            case -254:
                return (eTypZlecenia)107;
            case -261:
            case -260:
            case -259:
                return (eTypZlecenia)108;
            case -266:
            case -265:
            case -264:
                return (eTypZlecenia)109;
            case -271:
            case -270:
            case -269:
                return (eTypZlecenia)110;
            case -276:
            case -275:
            case -274:
                return (eTypZlecenia)111;
            case -281:
            case -280:
            case -279:
                return (eTypZlecenia)112;
            case -286:
            case -285:
            case -284:
                return (eTypZlecenia)113;
            case -291:
            case -290:
            case -289:
                return (eTypZlecenia)114;
            case -296:
            case -295:
            case -294:
                return (eTypZlecenia)115;
            case -301:
            case -300:
            case -299:
                return (eTypZlecenia)116;
            case -306:
            case -305:
            case -304:
                return (eTypZlecenia)117;
            case -311:
            case -310:
            case -309:
                return (eTypZlecenia)118;
            case -316:
            case -315:
            case -314:
                return (eTypZlecenia)119;
            case -321:
            case -320:
            case -319:
                return (eTypZlecenia)120;
            // Any code not listed, including codes that only differ slightly from a listed one,
            // yields -1, so callers should treat -1 as "no order type".
            default:
                return (eTypZlecenia)(-1);
        }
    }

    //## tabelka vector
    internal static CTabelka* TabelkaAt(std.TabelkaVector* vector, uint position)
    {
        // Slot 0 of the vector is the first entry; no bounds check is done, so position must be
        // below TabelkaCount.
        CTabelka* first = ((CTabelka**)vector)[0];
        // Position 3 lands 3 * 96 = 288 bytes past the first entry.
        return (CTabelka*)((byte*)first + position * TabelkaSize);
    }

    internal static uint TabelkaCount(std.TabelkaVector* vector)
    {
        CTabelka** fields = (CTabelka**)vector;
        // Slot 1 is one past the last built entry; 480 bytes between the slots gives 5. A freshly
        // initialised vector has both slots null and gives 0.
        return (uint)(((byte*)fields[1] - (byte*)fields[0]) / TabelkaSize);
    }

    internal static void PushBackTabelka(std.TabelkaVector* vector, CTabelka* value)
    {
        EmplaceBackTabelka(vector, value);
    }

    internal static void EmplaceBackTabelka(std.TabelkaVector* vector, CTabelka* value)
    {
        CTabelka** fields = (CTabelka**)vector;
        CTabelka* last = fields[1];
        // Slot 2 is the end of the storage; if it differs from slot 1, there is room to build in
        // place without moving the existing entries.
        if (last != fields[2])
        {
            ConstructTabelkaCopy(last, value);
            fields[1] = (CTabelka*)((byte*)fields[1] + TabelkaSize);
        }
        else
        {
            // When the vector is full, EmplaceReallocate does the work, so pointers taken before
            // this call may no longer be valid afterwards.
            EmplaceReallocate(vector, last, value);
        }
    }

    /// <summary>
    /// Unlike EmplaceBackTabelka, this checks no capacity; the caller must already know slot 1 is
    /// below slot 2.
    /// </summary>
    internal static void ConstructTabelkaAtEnd(std.TabelkaVector* vector, CTabelka* value)
    {
        CTabelka** fields = (CTabelka**)vector;
        ConstructTabelkaCopy(fields[1], value);
        fields[1] = (CTabelka*)((byte*)fields[1] + TabelkaSize);
    }

    internal static void DestroyTabelkaVector(std.TabelkaVector* vector)
    {
        TidyTabelkaVector(vector);
    }

    internal static std.TabelkaVector* InitTabelkaVector(std.TabelkaVector* vector)
    {
        // All three slots null means count 0 and capacity 0, which is the state TabelkaCount and
        // TabelkaCapacity expect of an empty vector.
        CTabelka** fields = (CTabelka**)vector;
        fields[0] = null;
        fields[1] = null;
        fields[2] = null;
        return vector;
    }

    internal static bool StringsDiffer(ATL.CStringA* left, char* right)
    {
        // True when CompareStrings returns any nonzero value, whichever string sorts first.
        return CompareStrings(left, right) != 0;
    }

    internal static bool StringsDiffer(ATL.CStringA* left, ATL.CStringA* right)
    {
        // The right-hand string is reduced to its buffer so that both overloads end up in the same
        // char-pointer comparison.
        return CompareStrings(left, GetStringBuffer((ATL.CSimpleStringA*)right)) != 0;
    }

    internal static std.TabelkaAllocator* GetTabelkaAllocator(std.TabelkaVector* vector)
    {
        return (std.TabelkaAllocator*)vector;
    }

    internal static void OrphanTabelkaRange(std.TabelkaVector* vector, CTabelka* first, CTabelka* last)
    {
    }

    internal static std.TabelkaAllocator* GetValueAllocator(std.TabelkaVectorValue* value)
    {
        return (std.TabelkaAllocator*)value;
    }

    internal static void DestroyTabelkaRange(std.TabelkaVector* vector, CTabelka* first, CTabelka* last)
    {
        // Walks the half-open range [first, last) in 96-byte steps; equal pointers destroy
        // nothing, and last must be a whole number of entries from first or the loop never meets
        // it.
        for (CTabelka* item = first; item != last; item = (CTabelka*)((byte*)item + TabelkaSize))
        {
            DestroyTabelka(item);
        }
    }

    internal static eDCRegisterType UnionRegisterTypes(eDCRegisterType* x, eDCRegisterType* y)
    {
        return *x | *y;
    }

    internal static int GetValueAsInt32(eStatusFrom e)
    {
        return (int)e;
    }

    internal static CTabelka* ForwardTabelka(CTabelka* value)
    {
        return value;
    }

    internal static CTabelka* UnfancyTabelka(CTabelka* pointer)
    {
        return pointer;
    }

    internal static void ConstructTabelkaAt(std.TabelkaAllocator* allocator, CTabelka* pointer, CTabelka* value)
    {
        ConstructTabelkaCopy(pointer, value);
    }

    internal static std.TabelkaVectorValue* InitTabelkaVectorValue(std.TabelkaVectorValue* value, std._Zero_then_variadic_args_t tag)
    {
        CTabelka** fields = (CTabelka**)value;
        fields[0] = null;
        fields[1] = null;
        fields[2] = null;
        return value;
    }

    internal static void DestroyTabelkaRangeWithAllocator(CTabelka* first, CTabelka* last, std.TabelkaAllocator* allocator)
    {
        for (; first != last; first = (CTabelka*)((byte*)first + TabelkaSize))
        {
            DestroyTabelka(first);
        }
    }

    internal static std.VectorStorage* InitVectorStorage(std.VectorStorage* storage)
    {
        void** fields = (void**)storage;
        fields[0] = null;
        fields[1] = null;
        fields[2] = null;
        return storage;
    }

    internal static uint CalculateTabelkaGrowth(std.TabelkaVector* vector, uint newSize)
    {
        // Computes the new capacity: 1.5 times the current one, but never less than newSize and
        // never more than the limit.
        uint capacity = TabelkaCapacity(vector);
        uint half = capacity >> 1;
        // Written as a subtraction so that capacity + half cannot wrap around 32 bits; at or near
        // the limit, the limit itself is returned.
        if (capacity > TabelkaCountLimit - half)
        {
            return TabelkaCountLimit;
        }
        uint geometric = half + capacity;
        // With capacity 10: half 5 and geometric 15; newSize 12 gives 15, while newSize 20 gives
        // 20.
        return geometric >= newSize ? geometric : newSize;
    }

    internal static void MoveTabelkaRange(std.TabelkaVector* vector, CTabelka* first, CTabelka* last, CTabelka* destination)
    {
        UninitializedMove(first, last, destination, (std.TabelkaAllocator*)vector);
    }

    internal static CTabelka* CopyTabelkaRange(std.TabelkaVector* vector, CTabelka* first, CTabelka* last, CTabelka* destination)
    {
        return UninitializedCopy(first, last, destination, (std.TabelkaAllocator*)vector);
    }

    internal static uint GetMaxTabelkaCount(std.TabelkaVector* vector)
    {
        return TabelkaCountLimit;
    }

    internal static CTabelka* AllocateTabelkas(std.TabelkaAllocator* allocator, uint count)
    {
        // Rejects counts whose byte size would overflow before the multiplication below is done.
        if (count > TabelkaCountLimit)
        {
            ThrowBadArrayNewLength();
        }
        uint bytes = count * TabelkaSize;
        void* memory;
        // 50 entries need 4800 bytes and take the 32-byte aligned path; 10 entries need 960 bytes
        // and come from @new directly; 0 entries allocate nothing and return null.
        if (bytes >= LargeAllocationThreshold)
        {
            memory = AllocateAligned(bytes);
        }
        else if (bytes != 0u)
        {
            memory = @new(bytes);
        }
        else
        {
            memory = null;
        }
        return (CTabelka*)memory;
    }

    internal static std.TabelkaAllocator* SelectTabelkaAllocator(std.TabelkaAllocator* allocator)
    {
        return allocator;
    }

    internal static std.TabelkaAllocator* GetTabelkaAllocatorConst(std.TabelkaVector* vector)
    {
        return (std.TabelkaAllocator*)vector;
    }

    internal static void MoveTabelkaRangeNoThrow(std.TabelkaVector* vector, CTabelka* first, CTabelka* last, CTabelka* destination, std.NothrowMoveTag tag)
    {
        UninitializedMove(first, last, destination, (std.TabelkaAllocator*)vector);
    }

    internal static uint TabelkaCapacity(std.TabelkaVector* vector)
    {
        CTabelka** fields = (CTabelka**)vector;
        // Like TabelkaCount but measured to slot 2, so the result is never smaller than the count.
        return (uint)(((byte*)fields[2] - (byte*)fields[0]) / TabelkaSize);
    }

    internal static uint GetMaxTabelkaCountForAllocator(std.TabelkaAllocator* allocator)
    {
        return TabelkaCountLimit;
    }

    internal static std.TabelkaAllocator* GetValueAllocatorConst(std.TabelkaVectorValue* value)
    {
        return (std.TabelkaAllocator*)value;
    }

    internal static eDCRegisterType OrRegisterTypes(eDCRegisterType* x, eDCRegisterType* y)
    {
        return *x | *y;
    }

    internal static void* TabelkaToVoidPointer(CTabelka* item)
    {
        return item;
    }

    internal static void DestroyTabelkaWithAllocator(std.TabelkaAllocator* allocator, CTabelka* pointer)
    {
        DestroyTabelka(pointer);
    }

    internal static CTabelka* DereferenceTabelka(CTabelka** item)
    {
        return *item;
    }

    internal static uint GetTabelkaBytes(uint count)
    {
        if (count > TabelkaCountLimit)
        {
            ThrowBadArrayNewLength();
        }
        // Safe from overflow only because of the limit check above, which throws for larger
        // counts.
        return count * TabelkaSize;
    }

    internal static void* DeleteTabelka(CTabelka* item, uint flags)
    {
        DestroyTabelka(item);
        // Bit 0 of flags decides whether the 96 bytes are released as well; with it clear, only
        // the entry's contents are destroyed and its memory stays.
        if ((flags & 1u) != 0u)
        {
            delete(item, TabelkaSize);
        }
        // Returns the same pointer in both cases, even after its memory has been released.
        return item;
    }

    //## backout
    internal static CTabelka* ReleaseBackout(std.TabelkaBackout* backout)
    {
        // Releasing makes slot 0 equal slot 1, so a later DestroyBackout finds an empty range and
        // leaves the built entries to their new owner.
        CTabelka** fields = (CTabelka**)backout;
        CTabelka* last = fields[1];
        fields[0] = last;
        return last;
    }

    internal static void DestroyBackout(std.TabelkaBackout* backout)
    {
        CTabelka** fields = (CTabelka**)backout;
        CTabelka* last = fields[1];
        // Destroys every entry built since InitBackout, from slot 0 up to slot 1; this is how a
        // failed range copy gets rid of its partial results.
        for (CTabelka* item = fields[0]; item != last; item = (CTabelka*)((byte*)item + TabelkaSize))
        {
            DestroyTabelka(item);
        }
    }

    internal static std.TabelkaBackout* InitBackout(std.TabelkaBackout* backout, CTabelka* destination, std.TabelkaAllocator* allocator)
    {
        void** fields = (void**)backout;
        // Both the start and the build point begin at the destination, so the guarded range starts
        // empty; slot 2 keeps the allocator.
        fields[0] = destination;
        fields[1] = destination;
        fields[2] = allocator;
        return backout;
    }

    internal static CTabelka* ForwardTabelkaToBackout(CTabelka* value)
    {
        return value;
    }

    internal static void BackoutEmplaceBack(std.TabelkaBackout* backout, CTabelka* value)
    {
        CTabelka** fields = (CTabelka**)backout;
        // Builds at the current build point and only then advances it, so if the copy throws, the
        // range to destroy does not include the half-built entry.
        ConstructTabelkaCopy(fields[1], value);
        fields[1] = (CTabelka*)((byte*)fields[1] + TabelkaSize);
    }

    internal static void BackoutEmplaceBackCopy(std.TabelkaBackout* backout, CTabelka* value)
    {
        CTabelka** fields = (CTabelka**)backout;
        ConstructTabelkaCopy(fields[1], value);
        fields[1] = (CTabelka*)((byte*)fields[1] + TabelkaSize);
    }

    internal static CTabelka* ForwardTabelkaToCopy(CTabelka* value)
    {
        return value;
    }

    internal static void ConstructTabelkaCopyAt(std.TabelkaAllocator* allocator, CTabelka* pointer, CTabelka* value)
    {
        ConstructTabelkaCopy(pointer, value);
    }

    internal static CTabelka* ForwardTabelkaToMove(CTabelka* value)
    {
        return value;
    }

    internal static void ConstructTabelkaMoveAt(std.TabelkaAllocator* allocator, CTabelka* pointer, CTabelka* value)
    {
        // Builds by copying, in the same way as ConstructTabelkaCopyAt.
        ConstructTabelkaCopy(pointer, value);
    }

    //## memory
    internal static void* AllocateAligned(uint bytes)
    {
        uint paddedBytes = bytes + AlignmentPadding;
        // If adding the padding wraps around 32 bits, the sum comes out no larger than bytes, and
        // that size is rejected.
        if (paddedBytes <= bytes)
        {
            ThrowBadArrayNewLength();
        }
        void* raw = @new(paddedBytes);
        if (raw != null)
        {
            // Rounding raw + 35 down to a multiple of 32 always leaves at least 4 bytes below the
            // result: raw 0x1004 gives 0x1027, which rounds to 0x1020, leaving room for the
            // pointer at 0x101C.
            void* aligned = (void*)(((uint)raw + AlignmentPadding) & AlignmentMask);
            ((void**)aligned)[-1] = raw;
            return aligned;
        }
        // Reached only when @new returns null; the null return after it only satisfies the
        // compiler's requirement that every path returns a value.
        _invalid_parameter_noinfo_noreturn();
        return null;
    }

    internal static void* AllocateBytes(uint bytes)
    {
        return @new(bytes);
    }

    internal static void* AllocateForVector(uint bytes)
    {
        // Uses the same size rules as AllocateTabelkas: 4096 bytes or more are aligned, other
        // nonzero sizes come from @new, and zero gives null.
        if (bytes >= LargeAllocationThreshold)
        {
            return AllocateAligned(bytes);
        }
        if (bytes != 0u)
        {
            return @new(bytes);
        }
        return null;
    }

    internal static int GetMaxInt()
    {
        return int.MaxValue;
    }

    internal static uint* MinOf(uint* left, uint* right)
    {
        // On a tie the left pointer is returned.
        return *right >= *left ? left : right;
    }

    internal static void OrphanAll(std._Container_base0* container)
    {
    }

    internal static void AllocProxy(std._Container_base0* container, std._Fake_allocator* allocator)
    {
    }

    //## maps
    internal static __POSITION* GetStartPosition(CMapStringToString* map)
    {
        int position = 0;
        // The map is seen only through the int at byte offset 12; when it is zero, the start
        // position is null, which signals that there is nothing to enumerate.
        if (*(int*)((byte*)map + 12) != 0)
        {
            // ~0 sets all bits, giving a non-null position value that means "begin at the start".
            position = ~position;
        }
        return (__POSITION*)position;
    }

    //## managed handles
    [SecuritySafeCritical]
    internal static INativeToManagedHandle GetNativeHandle(NativeHandleRoot* root)
    {
        // The root's first 4 bytes hold a GCHandle as an int; the pointer is narrowed to int here
        // and in all the other handle helpers, so the code relies on 32-bit pointers.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        return (INativeToManagedHandle)handle.Target;
    }

    internal static CDataNCBase.CData* GetCData(std.CDataHolder* holder)
    {
        return *(CDataNCBase.CData**)holder;
    }

    internal static CDataNCBase.CData* GetCData(std.CDataPointer* pointer)
    {
        return *(CDataNCBase.CData**)pointer;
    }

    internal static DtRoot* ToDtRoot(IntPtr value)
    {
        return (DtRoot*)value.ToInt32();
    }

    [SecuritySafeCritical]
    internal static IDT GetDtFromRoot(DtRoot* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        return (IDT)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeDtRoot(DtRoot* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        // Freeing the handle lets the garbage collector reclaim the target; zeroing the slot
        // afterwards leaves it showing no live handle.
        handle.Free();
        *(int*)root = 0;
    }

    internal static void* DeleteDtRoot(DtRoot* root, uint flags)
    {
        FreeDtRoot(root);
        // Same flag rule as DeleteTabelka, but the block released is the 4-byte root.
        if ((flags & 1u) != 0u)
        {
            delete(root, RootSize);
        }
        return root;
    }

    /// <summary>
    /// Takes ownership: it returns the managed object and then frees its handle and deletes the
    /// root, so each handle value can be taken only once.
    /// </summary>
    internal static IDT TakeDt(int handle)
    {
        IntPtr pointer = new IntPtr(handle);
        // A zero handle means no object and returns null without touching memory.
        if (pointer == IntPtr.Zero)
        {
            return null;
        }
        DtRoot* root = (DtRoot*)pointer.ToInt32();
        IDT dt = GetDtFromRoot(root);
        if (root != null)
        {
            FreeDtRoot(root);
            delete(root, RootSize);
        }
        return dt;
    }

    internal static IDT GetDtFromHandle(CDataNCBase* record)
    {
        return TakeDt(GetManagedHandle(record));
    }

    internal static IDT GetDt(CDataNCBase* record)
    {
        // The record's second 4-byte slot points to native data whose own second slot holds a
        // handle to an INativeToManagedHandle.
        byte* data = *(byte**)((byte*)record + 4);
        if (data == null)
        {
            return null;
        }
        INativeToManagedHandle native = GetNativeHandle((NativeHandleRoot*)(data + 4));
        // If there is no native wrapper, or it carries no DT, the record's own managed handle is
        // taken instead, which also frees it.
        if (native == null)
        {
            return TakeDt(GetManagedHandle(record));
        }
        IDT dt = native.DT;
        if (dt == null)
        {
            return TakeDt(GetManagedHandle(record));
        }
        return dt;
    }

    internal static DTBase GetDtBase(CDataNCBase* record)
    {
        // Null when the record has no DT or when the DT is not a DTBase.
        return GetDt(record) as DTBase;
    }

    internal static CMyString* AssignMyString(CMyString* target, CMyString* source)
    {
        AssignString((ATL.CStringA*)target, (ATL.CStringA*)source);
        return target;
    }

    //## dialogs
    internal static bool HasReturnValue(MStandardDialogParams* dialog)
    {
        // Dialog parameters are reached through the GCHandle 4 bytes into the native dialog; a
        // null ReturnValue means none was set.
        return GetDialogParams((DialogParamsRoot*)((byte*)dialog + 4)).ReturnValue != null;
    }

    internal static bool IsDataType(MStandardDialogParams* dialog, Zalledor.Internal.Enums.eDataType dataType)
    {
        StandardDialogParams parameters = GetDialogParams((DialogParamsRoot*)((byte*)dialog + 4));
        // TID must implement IRecordDataType, or the cast throws; the comparison is done on the
        // int value of the enum.
        return ((Zalledor.Data.DB.IRecordDataType)parameters.TID).DataType == (int)dataType;
    }

    internal static void SetReturnValue(MStandardDialogParams* dialog, CMyString* value)
    {
        // Copies the native buffer into a new managed string, so later changes to the native
        // string are not reflected in ReturnValue.
        string text = new string(GetStringBuffer((ATL.CSimpleStringA*)value));
        GetDialogParams((DialogParamsRoot*)((byte*)dialog + 4)).ReturnValue = text;
    }

    [SecuritySafeCritical]
    internal static StandardDialogParams GetDialogParams(DialogParamsRoot* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        return (StandardDialogParams)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeDialogParamsRoot(DialogParamsRoot* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        handle.Free();
        *(int*)root = 0;
    }

    internal static DialogParamsRoot* InitDialogParamsRoot(DialogParamsRoot* root, StandardDialogParams parameters)
    {
        // A normal GCHandle keeps the parameters object alive until FreeDialogParamsRoot is called
        // on the same root; without that call, it is never collected.
        IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(parameters));
        *(void**)root = handle.ToPointer();
        return root;
    }

    //## managed controls
    internal static CWnd* CreateControl(MANAGEDCTRL.CCtrl* ctrl, uint placeHolderId, CWnd* parentWnd)
    {
        // Without a parent window no control is created and null is returned.
        if (parentWnd == null)
        {
            return null;
        }
        // The parent's window handle is read at byte offset 32 of the CWnd; the control proxy's
        // handle sits 8 bytes into the CCtrl.
        HWND__* parentHandle = *(HWND__**)((byte*)parentWnd + 32);
        IntPtr parent = new IntPtr(parentHandle);
        IntPtr handle = GetControlProxy((ControlProxyRoot*)((byte*)ctrl + 8)).CreateControl((int)placeHolderId, parent);
        // The managed control's returned window handle is turned back into a CWnd pointer for
        // native callers.
        return WindowFromHandle(handle.ToInt32());
    }

    internal static IEditableObject GetEditable(MANAGEDCTRL.CCtrl* ctrl)
    {
        return GetControlProxy((ControlProxyRoot*)((byte*)ctrl + 8)).GetIEditable();
    }

    internal static bool IsEditable(MANAGEDCTRL.CCtrl* ctrl)
    {
        return GetControlProxy((ControlProxyRoot*)((byte*)ctrl + 8)).GetIEditable() != null;
    }

    internal static void BeginControlEdit(MANAGEDCTRL.CCtrl* ctrl)
    {
        IEditableObject editable = GetControlProxy((ControlProxyRoot*)((byte*)ctrl + 8)).GetIEditable();
        // Controls that do not expose IEditableObject are skipped without error; the end and
        // cancel helpers below follow the same rule.
        if (editable != null)
        {
            editable.BeginEdit();
        }
    }

    internal static void EndControlEdit(MANAGEDCTRL.CCtrl* ctrl)
    {
        IEditableObject editable = GetControlProxy((ControlProxyRoot*)((byte*)ctrl + 8)).GetIEditable();
        if (editable != null)
        {
            editable.EndEdit();
        }
    }

    internal static void CancelControlEdit(MANAGEDCTRL.CCtrl* ctrl)
    {
        IEditableObject editable = GetControlProxy((ControlProxyRoot*)((byte*)ctrl + 8)).GetIEditable();
        if (editable != null)
        {
            editable.CancelEdit();
        }
    }

    internal static void SetManagedControl(MANAGEDCTRL.CManagedControlProxy* proxy, Control control)
    {
        // 12 bytes for the native CCtrl wrapper; if ConstructCtrl throws, the finally block frees
        // this memory before the exception leaves the method.
        MANAGEDCTRL.CCtrl* allocated = (MANAGEDCTRL.CCtrl*)@new(CtrlSize);
        bool constructed = false;
        MANAGEDCTRL.CCtrl* ctrl;
        try
        {
            if (allocated != null)
            {
                ctrl = ConstructCtrl(allocated, control);
            }
            else
            {
                // If @new returned null, a null control pointer is passed on to SetProxyControl.
                ctrl = null;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(allocated, CtrlSize);
            }
        }
        SetProxyControl(proxy, (MANAGEDCTRL.CCtrlBase*)ctrl);
    }

    //## records
    internal static void DestroySchematWymianyTC(CSchematWymianyTC* schemat)
    {
        // Both record kinds are torn down through their CDataNCBase part.
        DestroyDataNCBase((CDataNCBase*)schemat);
    }

    internal static void DestroyRecordData(CRecordData* record)
    {
        DestroyDataNCBase((CDataNCBase*)record);
    }

    internal static CRuntimeClass* GetRuntimeClass()
    {
        return GetThisClass();
    }

    internal static void DestroySchematWymianyD(CSchematWymianyD* schemat)
    {
    }

    [SecuritySafeCritical]
    internal static ManagedControlProxyRef GetControlProxy(ControlProxyRoot* root)
    {
        // Reads the proxy's GCHandle from the root's first 4 bytes; GetControlProxyConst below
        // does exactly the same.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        return (ManagedControlProxyRef)handle.Target;
    }

    [SecuritySafeCritical]
    internal static ManagedControlProxyRef GetControlProxyConst(ControlProxyRoot* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        return (ManagedControlProxyRef)handle.Target;
    }
}
