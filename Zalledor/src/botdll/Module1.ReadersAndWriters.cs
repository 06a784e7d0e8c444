/*
 * Connects native reader, writer, timer and mail-job structures to managed objects. Managed
 * spreadsheet objects are held by the native side through root structs. Each root's m_handle field
 * stores a GCHandle: Init* allocates it with a null target, Set* and Get* replace and read the
 * target, and Free* releases it and zeroes the field. A root must therefore be initialized before
 * any Get or Set and freed once. The Create* methods allocate raw memory with @new and construct
 * an object in it; if construction throws, they release the memory with fan and rethrow, otherwise
 * they return a pointer at a fixed byte offset inside the object. The lambda, func and AddressOf
 * helpers pass pointers through unchanged or forward to those factories.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal static unsafe partial class Module1
{
	/// <summary>
	/// Passes obj and declaration to gbl; declaration is passed by reference, so gbl can replace
	/// the caller's value.
	/// </summary>
	internal static void ConstructAdditionalNames(NMV.CMVInfoTextNazwyDodatkowe* obj, ref Zalledor.Data.DT.MultiValues.Declarations.IMVValueDeclaration declaration)
	{
		gbl(obj, declaration);
	}

	/// <summary>
	/// Each AddressOf overload returns its argument unchanged as an untyped pointer. Only the
	/// static type changes, so the result is null exactly when item is null.
	/// </summary>
	internal static void* AddressOf(NMV.CMVInfoTextNazwyDodatkowe* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoText* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoNumeric* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoSlownik* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoDateTime* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoDate* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoBool* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoNSekcji* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoPlik* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoSkrotPlik* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoSkrotKatalog* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoHTML* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoCOLORREF* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoElementRozmiarowki* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoJSONDialog* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoJSON* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoKlient* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoTowar* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoTabelaKursow* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoPanstwo* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoPracownik* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoMagazyn* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoDzial* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoZlecenie* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoZdarzenie* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoObiekt* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoZasob* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoDokument* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoTechnologia* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoKKW* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoSpinaczOperacji* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoOperacjaTechnologicznaMRP* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoPartiaPZ* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoAbonament* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoAbonamentElem* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoWaluta* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoTowarGrupaI* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoTowarGrupaII* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoTowarGrupaWWW* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoLudzieKlienta* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoPozycjaDokumentu* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoPlanZlecenia* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoJednostka* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoOPK* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoMiejsceMagazynowe* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoKlientGrupaI* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoSpedytor* item)
	{
		return item;
	}

	internal static void* AddressOf(NMV.CMVInfoPlugged* item)
	{
		return item;
	}

	internal static IMyClassFactory* CreateReaderFactory(FILEREADERS.ReaderFactoryLambda* lambda)
	{
		FILEREADERS.CExcelNetReader* memory = (FILEREADERS.CExcelNetReader*)@new(64u);
		FILEREADERS.CExcelNetReader* reader = null;
		try
		{
			if (memory != null)
			{
				reader = kon(memory);
			}
		}
		catch
		{
			// Releases only the raw block, because construction did not finish, then rethrows so
			// the caller still sees the failure.
			fan(memory);
			throw;
		}
		return reader != null ? (IMyClassFactory*)((byte*)reader + 12) : null;
	}

	internal static FILEREADERS.CExcelNetReader.CData* GetReaderData(FILEREADERS.CExcelNetReader* reader)
	{
		return reader->m_pData;
	}

	/// <summary>
	/// Returns target so calls can be chained; when both arrays already share one buffer,
	/// AssignSimpleArray returns early.
	/// </summary>
	internal static CSArray* AssignArray(CSArray* target, CSArray* source)
	{
		AssignSimpleArray((SimpleArray*)target, (SimpleArray*)source);
		return target;
	}

	internal static int GetColumnCount(FILEREADERS.CExcelNetReader* reader)
	{
		return kow(&reader->m_columns);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool MoveNext(FILEREADERS.CExcelNetReader* reader)
	{
		// When kox reports false, m_row is left untouched and false is returned.
		if (!kox((FILEREADERS.CCommonReader*)reader))
		{
			return false;
		}
		// m_row is advanced before jcr runs, so jcr sees the new row number. Example: m_row 4
		// becomes 5, then jcr runs, then the method returns true.
		reader->m_row++;
		jcr(reader);
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsEndOfFile(FILEREADERS.CExcelNetReader* reader)
	{
		// A false kox counts as end of file.
		if (!kox((FILEREADERS.CCommonReader*)reader))
		{
			return true;
		}
		CSArray* keyColumns = &reader->m_keyColumns;
		// With no key columns this returns false before the row check, so the end is never
		// reported even past the last row of the range.
		if (kow(keyColumns) == 0)
		{
			return false;
		}
		// m_row is compared against the row count of the managed range in m_pData->m_range; m_row
		// equal to RowCount already counts as the end.
		if (reader->m_row >= GetCellRange(&reader->m_pData->m_range).RowCount)
		{
			return true;
		}
		// Below the last row, the file ends only when kip returns true for every key column.
		// Example: two key columns where kip gives true and then false leads to false.
		for (int i = 0; i < kow(keyColumns); i++)
		{
			if (!kip((ATL.SimpleString*)kov(keyColumns, i)))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Resolves the GCHandle in root-&gt;m_handle and casts its target. It returns null while no
	/// range is set, and GCHandle.FromIntPtr throws if m_handle is zero, that is, before Init or
	/// after Free.
	/// </summary>
	[SecuritySafeCritical]
	internal static Zalledor.Services.Office.Spreadsheet.ICellRange GetCellRange(CellRangeRoot* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(root->m_handle);
		return (Zalledor.Services.Office.Spreadsheet.ICellRange)handle.Target;
	}

	[SecuritySafeCritical]
	internal static Zalledor.Services.Office.Spreadsheet.ICellRange GetCellRangeTarget(CellRangeRoot* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(root->m_handle);
		return (Zalledor.Services.Office.Spreadsheet.ICellRange)handle.Target;
	}

	/// <summary>
	/// Replaces the target of the existing handle in place, so another Set needs no Free first;
	/// passing null clears the reference.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static CellRangeRoot* SetCellRange(CellRangeRoot* root, Zalledor.Services.Office.Spreadsheet.ICellRange value)
	{
		GCHandle handle = GCHandle.FromIntPtr(root->m_handle);
		handle.Target = value;
		return root;
	}

	/// <summary>
	/// Frees the handle and zeroes m_handle. A second call, or any Get or Set afterwards, fails in
	/// GCHandle.FromIntPtr on the zero pointer.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void FreeCellRangeRoot(CellRangeRoot* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(root->m_handle);
		handle.Free();
		root->m_handle = IntPtr.Zero;
	}

	/// <summary>
	/// Allocates a normal GCHandle with no target so that later Set calls have a slot to fill; any
	/// previous value of m_handle is overwritten without being freed.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static CellRangeRoot* InitCellRangeRoot(CellRangeRoot* root)
	{
		root->m_handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
		return root;
	}

	/// <summary>
	/// The workbook root follows the same Init, Set, Get and Free protocol as the cell range root.
	/// </summary>
	[SecuritySafeCritical]
	internal static Zalledor.Services.Office.Spreadsheet.IWorkbook GetWorkbook(WorkbookRoot* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(root->m_handle);
		return (Zalledor.Services.Office.Spreadsheet.IWorkbook)handle.Target;
	}

	[SecuritySafeCritical]
	internal static Zalledor.Services.Office.Spreadsheet.IWorkbook GetWorkbookTarget(WorkbookRoot* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(root->m_handle);
		return (Zalledor.Services.Office.Spreadsheet.IWorkbook)handle.Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static WorkbookRoot* SetWorkbook(WorkbookRoot* root, Zalledor.Services.Office.Spreadsheet.IWorkbook value)
	{
		GCHandle handle = GCHandle.FromIntPtr(root->m_handle);
		handle.Target = value;
		return root;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void FreeWorkbookRoot(WorkbookRoot* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(root->m_handle);
		handle.Free();
		root->m_handle = IntPtr.Zero;
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static WorkbookRoot* InitWorkbookRoot(WorkbookRoot* root)
	{
		root->m_handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
		return root;
	}

	/// <summary>
	/// The application root uses the same handle protocol; nothing here frees the previous target
	/// when Set replaces it.
	/// </summary>
	[SecuritySafeCritical]
	internal static Zalledor.Services.Office.Spreadsheet.IApplication GetApplication(ApplicationRoot* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(root->m_handle);
		return (Zalledor.Services.Office.Spreadsheet.IApplication)handle.Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static ApplicationRoot* SetApplication(ApplicationRoot* root, Zalledor.Services.Office.Spreadsheet.IApplication value)
	{
		GCHandle handle = GCHandle.FromIntPtr(root->m_handle);
		handle.Target = value;
		return root;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void FreeApplicationRoot(ApplicationRoot* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(root->m_handle);
		handle.Free();
		root->m_handle = IntPtr.Zero;
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static ApplicationRoot* InitApplicationRoot(ApplicationRoot* root)
	{
		root->m_handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
		return root;
	}

	/// <summary>
	/// Returns the lambda unchanged. The Call and Invoke helpers below all end in
	/// CreateReaderFactory.
	/// </summary>
	internal static FILEREADERS.ReaderFactoryLambda* ForwardReaderLambda(FILEREADERS.ReaderFactoryLambda* lambda)
	{
		return lambda;
	}

	/// <summary>
	/// Frees the 8-byte func block only when deallocate is true; otherwise the method does nothing.
	/// </summary>
	internal static void DestroyReaderFunc(std.ReaderFactoryFunc* func, [MarshalAs(UnmanagedType.U1)] bool deallocate)
	{
		if (deallocate)
		{
			delete(func, 8u);
		}
	}

	/// <summary>
	/// Returns the address of m_callee inside func, not a copy of it.
	/// </summary>
	internal static void* GetReaderFuncCallee(std.ReaderFactoryFunc* func)
	{
		return &func->m_callee;
	}

	internal static IMyClassFactory* InvokeReaderFunc(std.ReaderFactoryFunc* func)
	{
		return CreateReaderFactory(&func->m_callee);
	}

	/// <summary>
	/// Always returns true; the lambda is not inspected.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsReaderLambdaValid(FILEREADERS.ReaderFactoryLambda* lambda)
	{
		return true;
	}

	internal static FILEREADERS.ReaderFactoryLambda* MoveReaderLambda(FILEREADERS.ReaderFactoryLambda* lambda)
	{
		return lambda;
	}

	internal static FILEREADERS.ReaderFactoryLambda* GetReaderLambda(FILEREADERS.ReaderFactoryLambda* lambda)
	{
		return lambda;
	}

	internal static IMyClassFactory* CallReaderLambda(FILEREADERS.ReaderFactoryLambda* lambda)
	{
		return CreateReaderFactory(lambda);
	}

	internal static IMyClassFactory* InvokeReaderLambda(FILEREADERS.ReaderFactoryLambda* lambda)
	{
		return CreateReaderFactory(lambda);
	}

	internal static FILEREADERS.ReaderFactoryLambda* UnwrapReaderLambda(FILEREADERS.ReaderFactoryLambda* lambda)
	{
		return lambda;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool StringEquals(ATL.StringValue* first, ATL.StringValue* second)
	{
		// kft yields the characters of second, and klk compares first against them. Only a zero
		// result means equal, so results such as -1 or 1 give false.
		return klk(first, kft((ATL.SimpleString*)second)) == 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool AssignSimpleArray(SimpleArray* target, SimpleArray* source)
	{
		SimpleArrayBuffer* oldBuffer = target->m_pData;
		SimpleArrayBuffer* newBuffer = source->m_pData;
		// When both arrays already share one buffer, the method stops here with true.
		if (oldBuffer == newBuffer)
		{
			return true;
		}
		// gac runs while target temporarily points at the source buffer. The old buffer is then
		// put back before gan receives the m_pData slot and target, and only afterwards does
		// target take the source buffer for good. Reordering these swaps changes which buffer each
		// call sees.
		target->m_pData = newBuffer;
		gac(target);
		target->m_pData = oldBuffer;
		gan(&target->m_pData, target);
		target->m_pData = source->m_pData;
		return true;
	}

	/// <summary>
	/// Follows the same pattern as CreateReaderFactory, with 92 bytes and kpb as the constructor.
	/// The result is again the address plus 12, or null.
	/// </summary>
	internal static IMyClassFactory* CreateWriterFactory(FILEREADERS.WriterFactoryLambda* lambda)
	{
		FILEREADERS.CExcelNetWriter* memory = (FILEREADERS.CExcelNetWriter*)@new(92u);
		FILEREADERS.CExcelNetWriter* writer = null;
		try
		{
			if (memory != null)
			{
				writer = kpb(memory);
			}
		}
		catch
		{
			fan(memory);
			throw;
		}
		return writer != null ? (IMyClassFactory*)((byte*)writer + 12) : null;
	}

	internal static FILEREADERS.CExcelNetWriter.CData* GetWriterData(FILEREADERS.CExcelNetWriter* writer)
	{
		return writer->m_pData;
	}

	/// <summary>
	/// Always returns true; the writer is not inspected.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsWriterReady(FILEREADERS.CExcelNetWriter* writer)
	{
		return true;
	}

	/// <summary>
	/// True while the worksheet root holds a target, false once CloseWorksheet has cleared it.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasWorksheet(FILEREADERS.CExcelNetWriter* writer)
	{
		return GetWorksheet(&writer->m_pData->m_worksheet) != null;
	}

	/// <summary>
	/// Must be balanced by EndUpdate. Both methods dereference the worksheet directly, so they
	/// throw NullReferenceException when no worksheet is set.
	/// </summary>
	internal static void BeginUpdate(FILEREADERS.CExcelNetWriter* writer)
	{
		GetWorksheetTarget(&writer->m_pData->m_worksheet).BeginUpdate();
	}

	internal static void EndUpdate(FILEREADERS.CExcelNetWriter* writer)
	{
		GetWorksheetTarget(&writer->m_pData->m_worksheet).EndUpdate();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool CloseWriter(FILEREADERS.CExcelNetWriter* writer)
	{
		// The worksheet is released before the workbook is saved or disposed.
		CloseWorksheet(writer);
		if (GetWorkbook(&writer->m_pData->m_workbook) != null)
		{
			// If kgn is true for m_fileName, the workbook is saved to its current location.
			// Otherwise the name from kpc and kft becomes a managed string for SaveAs with the
			// default SpreadsheetFormat value. Save errors are not caught here, and they skip the
			// disposal below.
			if (kgn(&writer->m_pData->m_fileName))
			{
				GetWorkbook(&writer->m_pData->m_workbook).Save();
			}
			else
			{
				string fileName = new string(kft((ATL.SimpleString*)kpc(&writer->m_pData->m_fileName)));
				GetWorkbook(&writer->m_pData->m_workbook).SaveAs(fileName, default(Zalledor.Services.Office.Spreadsheet.SpreadsheetFormat));
			}
		}
		if (GetWorkbook(&writer->m_pData->m_workbook) != null)
		{
			Zalledor.Services.Office.Spreadsheet.IWorkbook workbook = GetWorkbook(&writer->m_pData->m_workbook);
			// The root is cleared before Dispose so that it never refers to a disposed object. The
			// explicit IDisposable cast throws InvalidCastException for an object that does not
			// implement it.
			SetWorkbook(&writer->m_pData->m_workbook, null);
			if (workbook != null)
			{
				((IDisposable)workbook).Dispose();
			}
		}
		// The application is released last, after the workbook.
		if (GetApplication(&writer->m_pData->m_application) != null)
		{
			Zalledor.Services.Office.Spreadsheet.IApplication application = GetApplication(&writer->m_pData->m_application);
			SetApplication(&writer->m_pData->m_application, null);
			if (application != null)
			{
				((IDisposable)application).Dispose();
			}
		}
		// Returns true whenever no exception escapes.
		return true;
	}

	/// <summary>
	/// Unlike CloseWriter, this swallows every exception raised while detaching or disposing the
	/// worksheet and still returns true. A worksheet that is not IDisposable is just detached.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool CloseWorksheet(FILEREADERS.CExcelNetWriter* writer)
	{
		try
		{
			if (GetWorksheet(&writer->m_pData->m_worksheet) != null)
			{
				Zalledor.Services.Office.Spreadsheet.IWorksheet worksheet = GetWorksheet(&writer->m_pData->m_worksheet);
				SetWorksheet(&writer->m_pData->m_worksheet, null);
				IDisposable disposable = worksheet as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}
		catch (Exception)
		{
		}
		return true;
	}

	[SecuritySafeCritical]
	internal static Zalledor.Services.Office.Spreadsheet.IWorksheet GetWorksheet(WorksheetRoot* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(root->m_handle);
		return (Zalledor.Services.Office.Spreadsheet.IWorksheet)handle.Target;
	}

	[SecuritySafeCritical]
	internal static Zalledor.Services.Office.Spreadsheet.IWorksheet GetWorksheetTarget(WorksheetRoot* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(root->m_handle);
		return (Zalledor.Services.Office.Spreadsheet.IWorksheet)handle.Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static WorksheetRoot* SetWorksheet(WorksheetRoot* root, Zalledor.Services.Office.Spreadsheet.IWorksheet value)
	{
		GCHandle handle = GCHandle.FromIntPtr(root->m_handle);
		handle.Target = value;
		return root;
	}

	/// <summary>
	/// Gives root a new GCHandle of its own to the same workbook object as source. Freeing one root
	/// then leaves the other valid, and both must be freed. Any handle root held before is
	/// overwritten without being freed.
	/// </summary>
	[SpecialName]
	internal static WorkbookRoot* CopyWorkbookRoot(WorkbookRoot* root, WorkbookRoot* source)
	{
		GCHandle sourceHandle = GCHandle.FromIntPtr(source->m_handle);
		root->m_handle = GCHandle.ToIntPtr(GCHandle.Alloc(sourceHandle.Target));
		return root;
	}

	internal static FILEREADERS.CExcelNetWriter.CData* GetHeldWriterData(WriterDataRef* holder)
	{
		return holder->m_pData;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void FreeWorksheetRoot(WorksheetRoot* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(root->m_handle);
		handle.Free();
		root->m_handle = IntPtr.Zero;
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static WorksheetRoot* InitWorksheetRoot(WorksheetRoot* root)
	{
		// Allocates an empty handle, as the other Init* methods do, so that SetWorksheet has a
		// slot.
		root->m_handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
		return root;
	}

	/// <summary>
	/// The writer lambda helpers mirror the reader ones; Call and Invoke end in
	/// CreateWriterFactory.
	/// </summary>
	internal static FILEREADERS.WriterFactoryLambda* ForwardWriterLambda(FILEREADERS.WriterFactoryLambda* lambda)
	{
		return lambda;
	}

	/// <summary>
	/// Frees the 8-byte block only when deallocate is true.
	/// </summary>
	internal static void DestroyWriterFunc(std.WriterFactoryFunc* func, [MarshalAs(UnmanagedType.U1)] bool deallocate)
	{
		if (deallocate)
		{
			delete(func, 8u);
		}
	}

	internal static void* GetWriterFuncCallee(std.WriterFactoryFunc* func)
	{
		return &func->m_callee;
	}

	internal static IMyClassFactory* InvokeWriterFunc(std.WriterFactoryFunc* func)
	{
		return CreateWriterFactory(&func->m_callee);
	}

	/// <summary>
	/// Always returns true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsWriterLambdaValid(FILEREADERS.WriterFactoryLambda* lambda)
	{
		return true;
	}

	internal static FILEREADERS.WriterFactoryLambda* MoveWriterLambda(FILEREADERS.WriterFactoryLambda* lambda)
	{
		return lambda;
	}

	internal static FILEREADERS.WriterFactoryLambda* GetWriterLambda(FILEREADERS.WriterFactoryLambda* lambda)
	{
		return lambda;
	}

	internal static IMyClassFactory* CallWriterLambda(FILEREADERS.WriterFactoryLambda* lambda)
	{
		return CreateWriterFactory(lambda);
	}

	internal static IMyClassFactory* InvokeWriterLambda(FILEREADERS.WriterFactoryLambda* lambda)
	{
		return CreateWriterFactory(lambda);
	}

	internal static FILEREADERS.WriterFactoryLambda* UnwrapWriterLambda(FILEREADERS.WriterFactoryLambda* lambda)
	{
		return lambda;
	}

	internal static decimal ToDecimal(CMyNumeric* number)
	{
		// Builds the decimal from the sign, Lo64, Hi32 and scale fields of m_value through
		// DecimalExtensions.FromtagDEC; this method performs no range check of its own.
		return Zalledor.Core.AZ.Extensions.DecimalExtensions.FromtagDEC(number->m_value.sign, number->m_value.Lo64, number->m_value.Hi32, number->m_value.scale);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool KillTimer(uint timerId)
	{
		// Only ids with bit 3 set are looked up. Example: 8 gives (8>>3)&1 = 1 and proceeds, while
		// 5 gives 0 and returns false.
		if (((timerId >> 3) & 1u) == 0)
		{
			return false;
		}
		// An id with no matching cron job returns false.
		Zalledor.Threading.Cron.ICronJob job = Zalledor.Threading.Cron.CronDaemon.Instance.FindByHandle((int)timerId);
		if (job == null)
		{
			return false;
		}
		// When Abort hands back a wait handle, this call blocks until that handle is signalled.
		System.Threading.WaitHandle aborted = job.Abort();
		if (aborted != null)
		{
			aborted.WaitOne();
		}
		return true;
	}

	internal static int CreateTimerHandle(MyTimerNet obj)
	{
		TimerRoot* root = (TimerRoot*)@new(4u);
		if (root != null)
		{
			try
			{
				root->m_handle = GCHandle.ToIntPtr(GCHandle.Alloc(obj));
			}
			catch
			{
				delete(root, 4u);
				throw;
			}
		}
		return new IntPtr(root).ToInt32();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasFlags(uint* flags, int* mask)
	{
		// Example: flags 6 and mask 4 share bit 2, so the result is true; flags 2 and mask 4 give
		// false.
		return ((int)*flags & *mask) != 0;
	}

	/// <summary>
	/// Unlike InitCellRangeRoot, this allocates the handle with the timer already as its target.
	/// </summary>
	internal static TimerRoot* InitTimerRoot(TimerRoot* root, MyTimerNet timer)
	{
		root->m_handle = GCHandle.ToIntPtr(GCHandle.Alloc(timer));
		return root;
	}

	internal static IntPtr TimerRootToPointer(TimerRoot* value)
	{
		return new IntPtr(value);
	}

	internal static uint PassUInt(uint value)
	{
		return value;
	}

	internal static int PassInt(int value)
	{
		return value;
	}

	/// <summary>
	/// Copies through kph with both job places viewed as CExRef, then returns target.
	/// </summary>
	internal static CCommonJobPlace* AssignJobPlace(CCommonJobPlace* target, CCommonJobPlace* source)
	{
		kph((CExRef*)target, (CExRef*)source);
		return target;
	}

	/// <summary>
	/// Always runs kpk. The 12-byte block is freed only when bit 0 of flags is set, and the pointer
	/// is returned in every case. Example: flags 1 frees the block, while flags 0 does not.
	/// </summary>
	internal static void* DeleteJobPlace(CCommonJobPlace* place, uint flags)
	{
		kpk(place);
		if ((flags & 1u) != 0u)
		{
			delete(place, 12u);
		}
		return place;
	}

	/// <summary>
	/// Returns target as it is; source is not read.
	/// </summary>
	internal static IJobsManager* AssignJobsManager(IJobsManager* target, IJobsManager* source)
	{
		return target;
	}

	/// <summary>
	/// Runs kpj, then frees 4 bytes only when bit 0 of flags is set.
	/// </summary>
	internal static void* DeleteJobsManager(IJobsManager* manager, uint flags)
	{
		kpj(manager);
		if ((flags & 1u) != 0u)
		{
			delete(manager, 4u);
		}
		return manager;
	}

	/// <summary>
	/// Allocates 96 bytes and constructs a CMailDownloaderJob with jhb(memory, 1). On failure, fan
	/// releases the block and the exception is rethrown. The result is the job's address plus 4
	/// bytes, or null.
	/// </summary>
	internal static IMyClassFactory* CreateMailDownloaderFactory(MailDownloaderFactoryLambda* lambda)
	{
		CMailDownloaderJob* memory = (CMailDownloaderJob*)@new(96u);
		CMailDownloaderJob* job = null;
		try
		{
			if (memory != null)
			{
				job = jhb(memory, 1);
			}
		}
		catch
		{
			fan(memory);
			throw;
		}
		return job != null ? (IMyClassFactory*)((byte*)job + 4) : null;
	}

	internal static void DestroyMailAccount(CMailAccountTC* account)
	{
		kqj((CDataNCBase*)account);
	}

	internal static void DestroyMailAccountRecord(MailAccountRecord* record)
	{
		kqj((CDataNCBase*)record);
	}

	/// <summary>
	/// Constructs the job the same way as CreateMailDownloaderFactory but returns its own address
	/// as CObject*, without the 4-byte offset.
	/// </summary>
	internal static CObject* CreateMailDownloaderJob()
	{
		CMailDownloaderJob* memory = (CMailDownloaderJob*)@new(96u);
		CMailDownloaderJob* job = null;
		try
		{
			if (memory != null)
			{
				job = jhb(memory, 1);
			}
		}
		catch
		{
			fan(memory);
			throw;
		}
		return (CObject*)job;
	}

	internal static CRuntimeClass* GetMailDownloaderJobClass()
	{
		return kqf();
	}

	/// <summary>
	/// jhe runs first, then the members are torn down in order: m_timer, m_jobPlace and
	/// m_statusDestination. The memory of the job itself is not freed here.
	/// </summary>
	internal static void DestroyMailDownloaderJob(CMailDownloaderJob* job)
	{
		jhe(job);
		kql(&job->m_timer);
		kpk(&job->m_jobPlace);
		kqd(&job->m_statusDestination);
	}

	/// <summary>
	/// Always reports MailDownloader, whatever job is passed.
	/// </summary>
	internal static eBotAutomatizerJob GetMailDownloaderJobType(CMailDownloaderJob* job)
	{
		return eBotAutomatizerJob.MailDownloader;
	}

	/// <summary>
	/// The answer comes from kpp, with the job viewed as CCommonAutomatizerJob.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool CanRunMailDownloaderJob(CMailDownloaderJob* job)
	{
		return kpp((CCommonAutomatizerJob*)job);
	}

	/// <summary>
	/// Returns the lambda unchanged; InvokeMailDownloaderFunc uses the func's m_callee.
	/// </summary>
	internal static MailDownloaderFactoryLambda* ForwardMailDownloaderLambda(MailDownloaderFactoryLambda* lambda)
	{
		return lambda;
	}

	/// <summary>
	/// Frees the 8-byte block only when deallocate is true.
	/// </summary>
	internal static void DestroyMailDownloaderFunc(std.MailDownloaderFactoryFunc* func, [MarshalAs(UnmanagedType.U1)] bool deallocate)
	{
		if (deallocate)
		{
			delete(func, 8u);
		}
	}

	internal static void* GetMailDownloaderFuncCallee(std.MailDownloaderFactoryFunc* func)
	{
		return &func->m_callee;
	}

	internal static IMyClassFactory* InvokeMailDownloaderFunc(std.MailDownloaderFactoryFunc* func)
	{
		return CreateMailDownloaderFactory(&func->m_callee);
	}

	/// <summary>
	/// Always returns true; the lambda is not inspected.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsMailDownloaderLambdaValid(MailDownloaderFactoryLambda* lambda)
	{
		return true;
	}
}
