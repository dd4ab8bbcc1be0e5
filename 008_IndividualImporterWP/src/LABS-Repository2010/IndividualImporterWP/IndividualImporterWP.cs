/*
 * Shows a SharePoint web part whose user interface comes from a user control, loaded and added as
 * a child when the part builds its controls.
 */
using Microsoft.SharePoint;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls.WebParts;
using ZALNEVIO.Labs.ProjektRepository.Ontology;

namespace ZALNEVIO.Labs.ProjektRepository.Ontology.IndividualImporterWP
{
    [ToolboxItemAttribute(false)]
    public class IndividualImporterWP : WebPart
    {


        private const string _ascxPath = @"~/_CONTROLTEMPLATES/ZALNEVIO.Labs.ProjektRepository.Ontology/IndividualImporterWP/IndImporterWPUC.ascx";

        protected override void CreateChildControls()
        {
            // LoadControl resolves the app-relative path and builds the control from the .ascx, so
            // that file must be deployed at this location.
            Control control = Page.LoadControl(_ascxPath);
            Controls.Add(control);
        }
    }
}
