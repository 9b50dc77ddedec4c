namespace Ralnelia.Blog
{
    public partial class admin_System_TemplateShow
    {
        protected global::System.Web.UI.HtmlControls.HtmlTableCell ftitle;

        protected global::System.Web.UI.HtmlControls.HtmlTableCell fshow;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
