namespace FenteNix
{
    public partial class certificados
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.RadioButtonList rbList;

        protected global::System.Web.UI.WebControls.Button btnOffice;
    }
}
