/*
 * Opens the file read-only while other programs may still hold it open for writing, and lets
 * ExcelDataReader pick the reader for the file. The header row becomes the column names, and every
 * later row is paired with them cell by cell. Procedure.Execute calls ReadRows once per import and
 * runs its stages over the returned rows in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ExcelDataReader;

namespace ImportPlugin.Helpers
{
    /// <summary>
    /// Reads the first sheet of an .xls/.xlsx file: the first row names the columns, each
    /// following non-empty row becomes column name → value, keyed by its row number in the sheet.
    /// </summary>
    public static class ExcelHelper
    {
        public static List<KeyValuePair<int, Dictionary<string, object>>> ReadRows(string fileName)
        {
            var rows = new List<KeyValuePair<int, Dictionary<string, object>>>();
            using (var stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = ExcelReaderFactory.CreateReader(stream))
            {
                // A file with no rows at all, not even a header, gives an empty list.
                if (!reader.Read())
                    return rows;
                var columns = new string[reader.FieldCount];
                for (int i = 0; i < columns.Length; i++)
                    columns[i] = reader.GetValue(i)?.ToString() ?? "";

                // The header is row 1, so the first data row gets key 2. The count also goes up
                // for empty rows that are skipped. For example, data on sheet rows 2 and 4 with
                // row 3 blank gives keys 2 and 4.
                var rowNumber = 1;
                while (reader.Read())
                {
                    rowNumber++;
                    // Column lookups ignore case, so a mapping to "Name" finds a header "NAME". If
                    // two headers share a name, the later column's value wins.
                    var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    var empty = true;
                    // Cells to the right of the last header are ignored. A row shorter than the
                    // header simply lacks the missing columns.
                    for (int i = 0; i < columns.Length && i < reader.FieldCount; i++)
                    {
                        var value = reader.GetValue(i);
                        // A row is dropped only when every cell read is null or "". A cell holding
                        // only spaces, or a cell under a blank header, still keeps the row.
                        empty &= value == null || value is string s && s.Length == 0;
                        if (columns[i].Length > 0)
                            values[columns[i]] = value;
                    }
                    if (!empty)
                        rows.Add(new KeyValuePair<int, Dictionary<string, object>>(rowNumber, values));
                }
            }
            return rows;
        }
    }
}
