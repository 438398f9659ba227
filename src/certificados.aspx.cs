/*
 * Generates a participant certificate as a PDF from a Word template. Page_Load writes the
 * participant's data into session on every request, postbacks included, so the button handler
 * always reads those values. The click handler makes a folder per CNPJ and picks the template
 * named by the radio list. It then calls ProcessManual, which runs Word through Interop: it fills
 * the placeholders in every story, sets A4 portrait, saves a PDF and quits Word. Finally it shows
 * the elapsed seconds and opens the PDF's URL in a new window.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Word;
using System.IO;

namespace FenteNix
{
    public partial class certificados : System.Web.UI.Page
    {
        /// <summary>
        /// Templates sit directly in this folder and generated PDFs go under its clientes
        /// subfolder; the trailing backslash lets file and folder names be appended directly.
        /// </summary>
        public string DirPath = HttpRuntime.AppDomainAppPath + "arquivos\\";

        protected void Page_Load(object sender, EventArgs e)
        {


            Session["CNPJ"] = "11.222.333/0001-44";
            Session["NOMEPARTICIPANTE"] = "Fulana de Tal";
            Session["DESCRICAO"] = "Workshop XYZ - Funcionalidades do Sistema - Treinamento de Faturamento";
            Session["DATAREALIZACAO"] = "11/11/2016";
            Session["CARGAHORARIA"] = "4 Horas";

        }
        protected void btnOffice_Click(object sender, EventArgs e)
        {

            // Removes the CNPJ punctuation so it can serve as a folder name, e.g.
            // 11.222.333/0001-44 becomes 11222333000144.
            string NomeDiretorioCNPJ = Session["CNPJ"].ToString().Replace(".", "").Replace("/", "").Replace("-", "");
            string DiretorioCNPJ = DirPath + "clientes\\" + NomeDiretorioCNPJ;

            // CreateDirectory sits outside the try below, so a failure here is not turned into the
            // error alert.
            if (!Directory.Exists(DiretorioCNPJ))
                Directory.CreateDirectory(DiretorioCNPJ);

            var NomeManualOriginal = DirPath +rbList.SelectedValue.ToString() +".doc";


            var CurrDatePDF = DateTime.Now;
            // Appending the timestamp down to the second to the template name gives each
            // generation its own PDF file name.
            string DatePDF = CurrDatePDF.ToString("yyyyMMddHHmmss");

            var NomeManualNew = DiretorioCNPJ + "\\" + rbList.SelectedValue.ToString() + DatePDF + ".pdf";
            // Builds the browser-facing URL for the same file, mirroring the disk path under the
            // application root, so it only resolves if arquivos is served at /arquivos.
            var NameManualResponse = HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Authority + "/arquivos/clientes/" + NomeDiretorioCNPJ + "/" + rbList.SelectedValue.ToString() + DatePDF + ".pdf";

            System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();

            try
            {
                // The timing covers only the Word processing, not the folder setup.
                stopWatch.Start();
                ProcessManual(NomeManualOriginal, NomeManualNew, Session["NOMEPARTICIPANTE"].ToString(), Session["DESCRICAO"].ToString(), Session["DATAREALIZACAO"].ToString(), Session["CARGAHORARIA"].ToString());

                stopWatch.Stop();

                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "Tempo de Processamento", "alert('Tempo de Processamento: " + stopWatch.Elapsed.TotalSeconds + " Segundos');", true);

                Response.Write("<script>");
                Response.Write("window.open('" + NameManualResponse + "','_blank')");
                Response.Write("</script>");
            }
            catch (Exception)
            {
                // The exception itself is discarded; the user only sees a generic alert.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "Erro", "alert('Erro ao gerar o certificado.');", true);
            }
            finally
            {
            }

        }
        /// <summary>
        /// Opens the template, replaces the four placeholder tokens with the given values and saves
        /// the result as a PDF at NomeManualNew. Word is always quit in the finally block, even
        /// when opening or saving throws.
        /// </summary>
        private static void ProcessManual(string NomeManualOriginal, string NomeManualNew, string strNomeParticipante, string strDescricao, string strDtRealizacao, string strCargaHoraria)
        {
            // Create a new Microsoft Word application object
            Microsoft.Office.Interop.Word.ApplicationClass word = new Microsoft.Office.Interop.Word.ApplicationClass();

            // Missing.Value is passed for every optional COM parameter so Word applies its
            // defaults.
            object oMissing = System.Reflection.Missing.Value;

            try
            {
                object fileName = NomeManualOriginal;
                object saveFileName =NomeManualNew;

                Document wordDocument = word.Documents.Open(ref fileName, ref oMissing, ref oMissing, ref oMissing, ref oMissing,
                                       ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing,
                                       ref oMissing, ref oMissing, ref oMissing, ref oMissing,
                                       ref oMissing, ref oMissing);
                wordDocument.Activate();

                // Find and replace using the ReplaceAll enumeration
                searchAndReplaceInStory(wordDocument, "#VARNPARTICIPANTE#", strNomeParticipante);
                searchAndReplaceInStory(wordDocument, "#VARDESCRICAO#", strDescricao);
                searchAndReplaceInStory(wordDocument, "#VARDTREALIZACAO#", strDtRealizacao);
                searchAndReplaceInStory(wordDocument, "#VARCARGAHORARIA#", strCargaHoraria);
                object fileFormat = WdSaveFormat.wdFormatPDF;
                object missing = System.Type.Missing;
                // Page setup must be applied before SaveAs, so that the PDF comes out A4 portrait
                // whatever the template's own setting.
                wordDocument.PageSetup.PaperSize =  Microsoft.Office.Interop.Word.WdPaperSize.wdPaperA4;
                wordDocument.PageSetup.Orientation =
                    WdOrientation.wdOrientPortrait;
                // Passing wdFormatPDF as the format makes SaveAs export a PDF.
                wordDocument.SaveAs(ref saveFileName,
                    ref fileFormat, ref missing, ref missing,
                    ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref missing);
            }
            finally
            {
                // Final cleanup, also after a failure, so that no Word process is left running
                object saveChanges = false;
                // Passing false discards the in-memory replacements, so the .doc template on disk
                // keeps its placeholders for the next run.
                word.Quit(ref saveChanges, ref oMissing, ref oMissing);
            }
        }

        /// <summary>
        /// Replaces every occurrence of strSearch with strReplace in each story of the document, so
        /// main text, headers, footers and text boxes are all covered.
        /// </summary>
        private static void searchAndReplaceInStory(Microsoft.Office.Interop.Word.Document wordDocument, string strSearch, string strReplace)
        {
            object replaceOption = WdReplace.wdReplaceAll;
            object oMissing = System.Type.Missing;

            // Replacing per story range, and along each story's linked next ranges, also reaches
            // headers of every section and all text boxes, which a find over the main body alone
            // would skip.
            foreach (Range firstStory in wordDocument.StoryRanges)
                for (Range rangeStory = firstStory; rangeStory != null; rangeStory = rangeStory.NextStoryRange)
                {
                    rangeStory.Find.Text = strSearch;
                    rangeStory.Find.Replacement.Text = strReplace;
                    // wdFindStop ends the search at the end of the current range, so each pass
                    // stays inside its own story and the loop does the moving between stories.
                    rangeStory.Find.Wrap = WdFindWrap.wdFindStop;
                    // With wdReplaceAll as the Replace argument, one Execute call replaces every
                    // match in the range rather than only the first.
                    rangeStory.Find.Execute(ref oMissing, ref oMissing,
                           ref oMissing, ref oMissing, ref oMissing, ref oMissing,
                           ref oMissing, ref oMissing, ref oMissing, ref oMissing,
                           ref replaceOption, ref oMissing, ref oMissing,
                           ref oMissing, ref oMissing);
                }
        }
    }
}
