/*
 * Code-behind for the default page: it declares the form control and does nothing on load.
 */
namespace getpicture
{
    using System;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;

    public class _Default : System.Web.UI.Page
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }
}
