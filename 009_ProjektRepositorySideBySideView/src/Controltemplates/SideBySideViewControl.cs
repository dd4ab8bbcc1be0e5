/*
 * A user control with an empty Page_Load handler, so it adds no behaviour beyond what UserControl
 * itself provides.
 */
using System;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI;

namespace ZALNEVIO.Labs.ProjektRepository.SideBySideView.Controltemplates
{
    public class SideBySideViewControl : System.Web.UI.UserControl
    {
        #region Method
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        #endregion
    }
}
