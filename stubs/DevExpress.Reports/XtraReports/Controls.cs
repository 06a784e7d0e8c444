// Plain stand-in for DevExpress v19.2 XtraReports controls (not served): bands, labels, tables,
// rich text, bar codes and pictures as a plain object model that the layout in ReportLayout.cs puts
// on pages. Written from the callers in Zalledor.Services.Printing.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.BarCode;
using DevExpress.XtraPrinting.Native;

namespace DevExpress.XtraReports.UI
{
    /// <summary>Arguments of <see cref="XRControl.PrintOnPage"/>: the page the control's brick is on.</summary>
    public class PrintOnPageEventArgs : EventArgs
    {
        public PrintOnPageEventArgs(int pageIndex, int pageCount) { PageIndex = pageIndex; PageCount = pageCount; }
        public int PageIndex { get; }
        public int PageCount { get; }
    }

    public delegate void PrintOnPageEventHandler(object sender, PrintOnPageEventArgs e);

    /// <summary>Base of every report element: position and size in report units, look and children.</summary>
    public class XRControl : IDisposable
    {
        internal static readonly Font DefaultFont = new Font("Arial", 9.75f);

        private Font m_font;
        private XRControlCollection m_controls;

        public XRControl()
        {
            SizeF = new SizeF(100, 23);
        }

        public string Name { get; set; }
        public virtual string Text { get; set; }
        public XRControl Parent { get; internal set; }
        public XRControlCollection Controls => m_controls ?? (m_controls = new XRControlCollection(this));

        public PointF LocationF { get; set; }
        public SizeF SizeF { get; set; }
        public virtual float WidthF { get => SizeF.Width; set => SizeF = new SizeF(value, SizeF.Height); }
        public virtual float HeightF { get => SizeF.Height; set => SizeF = new SizeF(SizeF.Width, value); }
        public float BottomF => LocationF.Y + HeightF;

        /// <summary>Font of the control, or the nearest parent's.</summary>
        public Font Font { get => m_font ?? Parent?.Font ?? DefaultFont; set => m_font = value; }
        internal bool HasOwnFont => m_font != null;
        public Color BackColor { get; set; } = Color.Transparent;
        public BorderSide Borders { get; set; }
        public float BorderWidth { get; set; } = 1;
        public TextAlignment TextAlignment { get; set; }
        public PaddingInfo Padding { get; set; }
        public bool KeepTogether { get; set; }
        public virtual bool CanGrow { get; set; }
        public bool CanShrink { get; set; }

        /// <summary>The report this control belongs to.</summary>
        public XtraReport Report
        {
            get
            {
                for (XRControl c = this; c != null; c = c.Parent)
                    if (c is XtraReport r)
                        return r;
                return null;
            }
        }

        /// <summary>Report units per inch.</summary>
        public float Dpi => Report?.ReportDpi ?? 100f;

        public bool IsDisposed { get; private set; }

        /// <summary>Raised before the control is put on a page; handlers may change it.</summary>
        public event PrintEventHandler BeforePrint;

        /// <summary>Raised once the page of the control's brick and the page count are known.</summary>
        public event PrintOnPageEventHandler PrintOnPage;

        internal void OnBeforePrint() => BeforePrint?.Invoke(this, new PrintEventArgs());

        internal bool HasPrintOnPage => PrintOnPage != null;

        internal void OnPrintOnPage(int pageIndex, int pageCount) => PrintOnPage?.Invoke(this, new PrintOnPageEventArgs(pageIndex, pageCount));

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            if (disposing && m_controls != null)
                foreach (var c in m_controls.ToList())
                    c.Dispose();
        }
    }

    /// <summary>Children of a control.</summary>
    public class XRControlCollection : Collection<XRControl>
    {
        private readonly XRControl m_owner;
        internal XRControlCollection(XRControl owner) { m_owner = owner; }

        protected override void InsertItem(int index, XRControl item)
        {
            item.Parent = m_owner;
            base.InsertItem(index, item);
        }
    }

    /// <summary>A text label.</summary>
    public class XRLabel : XRControl
    {
        public XRLabel() { CanGrow = true; }
        public bool Multiline { get; set; }
    }

    /// <summary>A table cell: a label that lives in a row and sizes with it.</summary>
    public class XRTableCell : XRLabel
    {
        public XRTableCell() { SizeF = new SizeF(100, 25); }

        public XRTableRow Row => Parent as XRTableRow;

        /// <summary>Height the cell's brick takes on the page; the row takes the tallest of its cells.</summary>
        protected virtual float CalculateBrickHeight(VisualBrick brick) => brick.Rect.Height;

        internal float GetBrickHeight(VisualBrick brick) => CalculateBrickHeight(brick);
    }

    /// <summary>A table row: cells laid out from left to right.</summary>
    public class XRTableRow : XRControl
    {
        public XRTableRow()
        {
            SizeF = new SizeF(100, 25);
            Cells = new XRTableCellCollection(this);
        }

        public XRTableCellCollection Cells { get; }
        public XRTable Table => Parent as XRTable;
    }

    public class XRTableCellCollection : Collection<XRTableCell>
    {
        private readonly XRTableRow m_owner;
        internal XRTableCellCollection(XRTableRow owner) { m_owner = owner; }

        protected override void InsertItem(int index, XRTableCell item)
        {
            item.Parent = m_owner;
            base.InsertItem(index, item);
            m_owner.Table?.RequestLayout();
        }
    }

    public class XRTableRowCollection : Collection<XRTableRow>
    {
        private readonly XRTable m_owner;
        internal XRTableRowCollection(XRTable owner) { m_owner = owner; }

        protected override void InsertItem(int index, XRTableRow item)
        {
            item.Parent = m_owner;
            base.InsertItem(index, item);
            m_owner.RequestLayout();
        }
    }

    /// <summary>
    /// A table of rows. Its layout scales the cells of each row to the table width (cell widths act
    /// as weights) and then stacks the rows; it is skipped while loading or suspended.
    /// </summary>
    public class XRTable : XRControl
    {
        private bool isLoading;
        private int m_suspendCount;

        public XRTable()
        {
            Rows = new XRTableRowCollection(this);
        }

        public XRTableRowCollection Rows { get; }

        private bool Suspended => m_suspendCount > 0;

        public override float WidthF
        {
            get => base.WidthF;
            set { base.WidthF = value; RequestLayout(); }
        }

        public void BeginInit() => isLoading = true;

        public void EndInit()
        {
            isLoading = false;
            UpdateLayout();
        }

        public void SuspendLayout() => m_suspendCount++;

        public void ResumeLayout() => m_suspendCount = Math.Max(0, m_suspendCount - 1);

        /// <summary>Sets the table height to the sum of its rows and lays the rows out.</summary>
        public void AdjustSize()
        {
            HeightF = Rows.Sum(r => r.HeightF);
            UpdateLayout();
        }

        internal void RequestLayout()
        {
            if (!isLoading && !Suspended)
                UpdateLayout();
        }

        /// <summary>Scales the cells to the table width, then arranges the rows.</summary>
        protected virtual void UpdateLayout()
        {
            if (IsDisposed || isLoading || Suspended || Rows.Count == 0)
                return;
            SuspendLayout();
            try
            {
                foreach (var row in Rows)
                {
                    float sum = row.Cells.Sum(c => c.WidthF);
                    if (sum > 0 && WidthF > 0 && Math.Abs(sum - WidthF) > 0.001f)
                        foreach (var cell in row.Cells)
                            cell.WidthF = cell.WidthF * WidthF / sum;
                }
                ArrangeRows();
            }
            finally
            {
                ResumeLayout();
            }
        }

        /// <summary>Stacks the rows from the top and places each row's cells from the left.</summary>
        private void ArrangeRows()
        {
            float y = 0;
            foreach (var row in Rows)
            {
                row.LocationF = new PointF(0, y);
                float x = 0;
                foreach (var cell in row.Cells)
                {
                    cell.LocationF = new PointF(x, 0);
                    x += cell.WidthF;
                }
                y += row.HeightF;
            }
        }
    }

    /// <summary>Content kinds a rich text control loads.</summary>
    public enum XRRichTextStreamType { RtfText, PlainText, HtmlText }

    /// <summary>Rich text: kept as the plain text of the loaded RTF, HTML or text.</summary>
    public class XRRichText : XRControl
    {
        public XRRichText() { CanGrow = true; }

        /// <summary>Sets the content from HTML; the text shown is its plain text.</summary>
        public string Html
        {
            get => m_html;
            set { m_html = value; Text = TextConvert.HtmlToText(value); }
        }
        private string m_html;

        public void LoadFile(string fileName, XRRichTextStreamType streamType)
        {
            using (var stream = File.OpenRead(fileName))
                LoadFile(stream, streamType);
        }

        public void LoadFile(Stream stream, XRRichTextStreamType streamType)
        {
            string content;
            using (var reader = new StreamReader(stream, System.Text.Encoding.UTF8, true))
                content = reader.ReadToEnd();
            switch (streamType)
            {
                case XRRichTextStreamType.HtmlText: Html = content; break;
                case XRRichTextStreamType.RtfText: m_html = null; Text = TextConvert.RtfToText(content); break;
                default: m_html = null; Text = content; break;
            }
        }
    }

    /// <summary>A bar code: its text and the symbology object that names how it is encoded.</summary>
    public class XRBarCode : XRControl
    {
        public XRBarCode() { SizeF = new SizeF(100, 50); }

        public BarCodeGeneratorBase Symbology { get; set; } = new Code128Generator();
        public BarCodeOrientation BarCodeOrientation { get; set; }
        public bool ShowText { get; set; } = true;
        public bool AutoModule { get; set; }
    }

    /// <summary>A picture.</summary>
    public class XRPictureBox : XRControl
    {
        public Image Image { get; set; }
        public ImageSizeMode Sizing { get; set; }
        public ImageAlignment ImageAlignment { get; set; }
    }
}
