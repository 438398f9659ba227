// Stand-in for Microsoft Word, which can't run here (no COM, no served interop package): only what
// certificados.aspx.cs calls. A document is the text of its template file, kept in one story, and
// SaveAs writes that text as a one-page PDF.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Documents.Open wraps the file's text in a single Range, whose Find edits that Range's Text
    /// in place, and Document.SaveAs later renders the edited text line by line.
    /// </summary>
    public enum WdSaveFormat { wdFormatPDF = 17 }
    public enum WdPaperSize { wdPaperA4 = 1 }
    public enum WdOrientation { wdOrientPortrait }
    public enum WdReplace { wdReplaceAll = 2 }
    public enum WdFindWrap { wdFindStop }

    public class ApplicationClass
    {
        public Documents Documents = new Documents();

        /// <summary>
        /// Does nothing in this stub, whereas Word's Quit closes the application.
        /// </summary>
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) { }
    }

    public class Documents
    {
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible,
            ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            // Reads the file as plain text and ignores every other argument, unlike Word, which
            // parses the document format.
            return new Document(new Range(File.ReadAllText((string)FileName)));
        }
    }

    public class PageSetup
    {
        public WdPaperSize PaperSize;
        public WdOrientation Orientation;
    }

    public class Document
    {
        private readonly Range story;
        public PageSetup PageSetup = new PageSetup();

        public Document(Range story) { this.story = story; }

        public IEnumerable<Range> StoryRanges { get { yield return story; } }

        public void Activate() { }

        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
            ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
            ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks)
        {
            if (!(FileFormat is WdSaveFormat) || (WdSaveFormat)FileFormat != WdSaveFormat.wdFormatPDF)
                throw new NotSupportedException("The stand-in saves PDF only.");
            // A4 portrait, 595 x 842 pt, is the one page the stand-in knows; an unset paper size is refused.
            if (PageSetup.PaperSize != WdPaperSize.wdPaperA4 || PageSetup.Orientation != WdOrientation.wdOrientPortrait)
                throw new NotSupportedException("The stand-in prints on A4 portrait only.");

            // Helvetica in WinAnsiEncoding, written as Latin-1, shows letters such as á, ç and ã.
            var latin1 = System.Text.Encoding.GetEncoding("iso-8859-1");
            var content = new StringBuilder("BT /F1 12 Tf 16 TL 56 800 Td\n");
            foreach (string line in story.Text.Replace("\r", "").Split('\n'))
                content.Append('(').Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '\n");
            content.Append("ET");
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var xref = new StringBuilder("0000000000 65535 f \n");
            for (int i = 0; i < objects.Length; i++)
            {
                xref.Append(pdf.Length.ToString("D10")).Append(" 00000 n \n");
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xrefStart = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append('\n').Append(xref);
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xrefStart).Append("\n%%EOF\n");
            File.WriteAllBytes((string)FileName, latin1.GetBytes(pdf.ToString()));
        }
    }

    public class Range
    {
        public string Text;
        public Find Find;
        public Range NextStoryRange;

        public Range(string text)
        {
            Text = text;
            Find = new Find(this);
        }
    }

    public class Replacement
    {
        public string Text;
    }

    public class Find
    {
        private readonly Range range;
        public string Text;
        public Replacement Replacement = new Replacement();
        public WdFindWrap Wrap;

        public Find(Range range) { this.range = range; }

        // The range is a whole story, so a search that stops at its end (wdFindStop) sees all of it.
        public bool Execute(ref object FindText, ref object MatchCase, ref object MatchWholeWord, ref object MatchWildcards,
            ref object MatchSoundsLike, ref object MatchAllWordForms, ref object Forward, ref object Wrap, ref object Format,
            ref object ReplaceWith, ref object Replace, ref object MatchKana, ref object MatchDiacritics,
            ref object MatchAlefHamza, ref object MatchControl)
        {
            // Searches with the Text and Replacement.Text properties and ignores FindText,
            // ReplaceWith and every match option, so matching is always case-sensitive; Word uses
            // FindText and ReplaceWith when they are passed.
            bool found = range.Text.Contains(Text);
            if (found && Replace is WdReplace && (WdReplace)Replace == WdReplace.wdReplaceAll)
                range.Text = range.Text.Replace(Text, Replacement.Text);
            return found;
        }
    }
}
