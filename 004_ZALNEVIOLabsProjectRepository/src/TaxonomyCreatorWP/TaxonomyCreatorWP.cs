/*
 * Web part whose whole content is a user control, loaded from the control templates path and added
 * as its only child control.
 */
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Client;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;


namespace ZALNEVIO.Labs.ProjectRepository.OntologyFeature.TaxonomyCreatorWP
{
    [ToolboxItemAttribute(false)]
    public class TaxonomyCreatorWP : System.Web.UI.WebControls.WebParts.WebPart
    {
        public TaxonomyCreatorWP()
        {
        }

        private const string _ascxPath = @"~/_CONTROLTEMPLATES/ZALNEVIO.Labs.ProjectRepository.OntologyFeature/TaxonomyCreatorWP/TaxonomyCreatorWPUC.ascx";

        protected override void CreateChildControls()
        {
            // The tilde path is resolved against the web application root, and the loaded control
            // catches up with the page lifecycle once added to Controls.
            Control control = Page.LoadControl(_ascxPath);
            Controls.Add(control);
        }
    }
}
