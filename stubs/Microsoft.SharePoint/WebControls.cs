// Stand-in for SharePoint 2010 (Microsoft.SharePoint.WebControls): the web controls this project uses.
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    /// <summary>SharePoint's grid: a GridView.</summary>
    public class SPGridView : GridView
    {
    }
}
