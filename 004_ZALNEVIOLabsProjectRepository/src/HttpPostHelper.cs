/*
 * Extension that reads a control's submitted value: the selected value or text first, then the raw
 * request entry under the control's UniqueID.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace ZALNEVIO.Labs.ProjectRepository.OntologyFeature
{
    static class HttpPostHelper
    {
        public static string GetValueFromPost(this Control c)
        {
            string value = null;
            if (c is DropDownList)
            {
                value = (c as DropDownList).SelectedValue;
            }
            if (c is ITextControl)
            {
                value = (c as ITextControl).Text;
            }
            // The request fallback helps controls whose value was not restored, such as dynamic
            // ones.
            if (string.IsNullOrEmpty(value))
            {
                value = HttpContext.Current.Request[c.UniqueID];
            }
            return value;
        }
    }
}
