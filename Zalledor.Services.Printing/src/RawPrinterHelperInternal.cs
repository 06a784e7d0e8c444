using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Zalledor.Services.Printing
{
	/// <summary>
	/// Sends raw bytes (matrix-printer text, files) to a printer through the Windows spooler,
	/// bypassing the printer driver's rendering.
	/// </summary>
	internal static class RawPrinterHelperInternal
	{
		/// <summary>
		/// Sends the text, in the system ANSI code page, to the printer as one raw job.
		/// </summary>
		public static void SendStringToPrinter(string printerName, string text)
		{
			SendBytesToPrinter(printerName, Encoding.Default.GetBytes(text ?? string.Empty));
		}

		/// <summary>
		/// Sends the file's bytes unchanged to the printer as one raw job.
		/// </summary>
		public static void SendFileToPrinter(string printerName, string fileName)
		{
			SendBytesToPrinter(printerName, File.ReadAllBytes(fileName));
		}

		static void SendBytesToPrinter(string printerName, byte[] bytes)
		{
			if (!OpenPrinter(printerName, out IntPtr printer, IntPtr.Zero))
				throw new Win32Exception(Marshal.GetLastWin32Error());
			IntPtr buffer = Marshal.AllocCoTaskMem(bytes.Length);
			try
			{
				Marshal.Copy(bytes, 0, buffer, bytes.Length);
				var docInfo = new DOCINFOA { pDocName = "Zalledor raw document", pDataType = "RAW" };
				if (!StartDocPrinter(printer, 1, docInfo))
					throw new Win32Exception(Marshal.GetLastWin32Error());
				try
				{
					if (!StartPagePrinter(printer))
						throw new Win32Exception(Marshal.GetLastWin32Error());
					bool written = WritePrinter(printer, buffer, bytes.Length, out int _);
					int error = Marshal.GetLastWin32Error();
					EndPagePrinter(printer);
					if (!written)
						throw new Win32Exception(error);
				}
				finally
				{
					EndDocPrinter(printer);
				}
			}
			finally
			{
				Marshal.FreeCoTaskMem(buffer);
				ClosePrinter(printer);
			}
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		class DOCINFOA
		{
			[MarshalAs(UnmanagedType.LPStr)] public string pDocName;
			[MarshalAs(UnmanagedType.LPStr)] public string pOutputFile;
			[MarshalAs(UnmanagedType.LPStr)] public string pDataType;
		}

		[DllImport("winspool.drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi)]
		static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] string printerName, out IntPtr printer, IntPtr defaults);

		[DllImport("winspool.drv", SetLastError = true)]
		static extern bool ClosePrinter(IntPtr printer);

		[DllImport("winspool.drv", EntryPoint = "StartDocPrinterA", SetLastError = true, CharSet = CharSet.Ansi)]
		static extern bool StartDocPrinter(IntPtr printer, int level, [In, MarshalAs(UnmanagedType.LPStruct)] DOCINFOA docInfo);

		[DllImport("winspool.drv", SetLastError = true)]
		static extern bool EndDocPrinter(IntPtr printer);

		[DllImport("winspool.drv", SetLastError = true)]
		static extern bool StartPagePrinter(IntPtr printer);

		[DllImport("winspool.drv", SetLastError = true)]
		static extern bool EndPagePrinter(IntPtr printer);

		[DllImport("winspool.drv", SetLastError = true)]
		static extern bool WritePrinter(IntPtr printer, IntPtr bytes, int count, out int written);
	}
}
