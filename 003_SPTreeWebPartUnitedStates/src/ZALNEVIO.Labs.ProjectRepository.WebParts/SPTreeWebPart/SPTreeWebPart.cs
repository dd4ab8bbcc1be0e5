/*
 * Shows a user control as the web part's content: CreateChildControls loads the fixed .ascx path
 * and, when the result is the expected type, hands it a reference to this part.
 */
using System.ComponentModel;
using System.Web.UI.WebControls.WebParts;

namespace ZALNEVIO.Labs.ProjectRepository.WebParts.SPTreeWebPart.SPTreeWebPart
{
    [ToolboxItemAttribute(false)]
    public class SPTreeWebPart : WebPart
    {
        private const string _ascxPath = @"~/_CONTROLTEMPLATES/ZALNEVIO.Labs.ProjectRepository.WebParts/SPTreeWebPart/SPTreeWebPartUserControl.ascx";

        protected override void CreateChildControls()
        {
            SPTreeWebPartUserControl control = Page.LoadControl(_ascxPath) as SPTreeWebPartUserControl;
            if (control != null)
                control.WebPartControl = this;
            Controls.Add(control);
        }
    }
}
