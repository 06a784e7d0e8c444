// Plain stand-in for DevExpress v19.2 RichEdit (not served): a document server that reads the text
// of RTF, DOCX, HTML and plain text files and writes it as RTF, plain text or a plain PDF. Binary
// .doc files are not read. Written from the callers in Zalledor.Services.Printing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using DevExpress.XtraPrinting.Native;

namespace DevExpress.XtraRichEdit
{
    /// <summary>Formats a document is saved in.</summary>
    public enum DocumentFormat { PlainText, Rtf }

    /// <summary>Loads a document and saves or exports it.</summary>
    public class RichEditDocumentServer : IDisposable
    {
        private string m_text = string.Empty;
        private string m_rtf;

        public string Text => m_text;

        public void LoadDocument(string fileName)
        {
            switch (Path.GetExtension(fileName)?.ToLowerInvariant())
            {
                case ".rtf":
                    m_rtf = File.ReadAllText(fileName, Encoding.GetEncoding(1252));
                    m_text = TextConvert.RtfToText(m_rtf);
                    break;
                case ".docx":
                    m_rtf = null;
                    m_text = ReadDocx(fileName);
                    break;
                case ".htm":
                case ".html":
                    m_rtf = null;
                    m_text = TextConvert.HtmlToText(File.ReadAllText(fileName));
                    break;
                case ".doc":
                    // In this stub, binary Word files throw NotSupportedException, while the
                    // DevExpress server loads .doc documents.
                    throw new NotSupportedException("Binary Word (.doc) documents are not read by this stand-in: " + fileName);
                default:
                    m_rtf = null;
                    m_text = File.ReadAllText(fileName);
                    break;
            }
        }

        public void SaveDocument(string fileName, DocumentFormat format)
        {
            // RTF read from a file is written back unchanged, but any other source is rebuilt from
            // its plain text lines. So bold, tables and other formatting from DOCX or HTML are
            // lost, where the DevExpress server keeps them.
            if (format == DocumentFormat.Rtf)
                File.WriteAllText(fileName, m_rtf ?? TextConvert.LinesToRtf(new List<List<string>> { Lines().ToList() }), Encoding.GetEncoding(1252));
            else
                File.WriteAllText(fileName, m_text, Encoding.UTF8);
        }

        /// <summary>Writes the text on A4 pages, 10 pt, wrapped at the page width.</summary>
        public void ExportToPdf(string fileName)
        {
            const double width = 595.3, height = 841.9, margin = 56.7, size = 10, leading = 12;
            const int charsPerLine = 90;
            var pages = new List<PlainPdfPage>();
            PlainPdfPage page = null;
            double y = 0;
            // Lines break after 90 characters, not by measured text width, and only the plain text
            // reaches the PDF, unlike the DevExpress export, which prints the laid-out formatted
            // document.
            foreach (var line in Lines().SelectMany(l => Wrap(l, charsPerLine)))
            {
                if (page == null || y + leading > height - margin)
                {
                    page = new PlainPdfPage { Width = width, Height = height };
                    pages.Add(page);
                    y = margin;
                }
                page.Texts.Add((line, margin, y, size));
                y += leading;
            }
            if (pages.Count == 0)
                pages.Add(new PlainPdfPage { Width = width, Height = height });
            PlainPdf.Write(pages, fileName);
        }

        public void Dispose() { }

        private IEnumerable<string> Lines() => m_text.Replace("\r\n", "\n").Split('\n').Select(l => l.Replace('\t', ' '));

        private static IEnumerable<string> Wrap(string line, int width)
        {
            if (line.Length <= width)
            {
                yield return line;
                yield break;
            }
            var current = new StringBuilder();
            foreach (var word in line.Split(' '))
            {
                if (current.Length > 0 && current.Length + 1 + word.Length > width)
                {
                    yield return current.ToString();
                    current.Clear();
                }
                if (current.Length > 0)
                    current.Append(' ');
                current.Append(word);
            }
            if (current.Length > 0)
                yield return current.ToString();
        }

        private static string ReadDocx(string fileName)
        {
            using (var zip = ZipFile.OpenRead(fileName))
            {
                var entry = zip.GetEntry("word/document.xml") ?? throw new InvalidDataException("Not a Word document: " + fileName);
                XDocument doc;
                using (var stream = entry.Open())
                    doc = XDocument.Load(stream);
                XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
                var sb = new StringBuilder();
                foreach (var p in doc.Descendants(w + "p"))
                {
                    foreach (var e in p.Descendants())
                    {
                        if (e.Name == w + "t") sb.Append(e.Value);
                        else if (e.Name == w + "tab") sb.Append('\t');
                        else if (e.Name == w + "br") sb.Append('\n');
                    }
                    sb.Append('\n');
                }
                return sb.ToString().TrimEnd('\n');
            }
        }
    }
}
