/*
 * Serializable data grid layout, with each column's header, display position and width plus the
 * sort column held as ListSortData.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using VPhone.Data;

namespace VPhone.Settings
{
    [Serializable]
    public class TableSettings
    {
        //
        //  Public
        //

        public List<ColumnInfo> ColumnsInfo { get; set; }
        public ListSortData SortColumn { get; set; }
    }


    [Serializable]
    public class ColumnInfo
    {
        //
        //  Public
        //

        public Object Header { get; set; }
        public Int32 DisplayIndex { get; set; }
        /// <summary>
        /// The width is stored as a number plus a unit type, the two parts that make up a
        /// DataGridLength.
        /// </summary>
        public Double WidthValue { get; set; }
        public DataGridLengthUnitType WidthType { get; set; }
    }
}
