/*
 * Stores and finds texts by context and key, registers export components, and finds export texts
 * by URI given either as a Uri or as a string.
 */
namespace Zalledor.Data.Scripts {
	using FenraNix.ComponentModel.Composition;
	using System;
	public interface IVolatileTexts {
		string FindVText(string ctx, string key);
		void RegisterVText(string ctx, string key, string value);
		void RegisterVTextForExport(ExportComponent component);

		string FindVTextForExport(Uri uri);
		string FindVTextForExport(string uriAsString);
	}
}
