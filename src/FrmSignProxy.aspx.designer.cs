namespace UI.Sign.Web
{
    public partial class FrmSignProxy
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
