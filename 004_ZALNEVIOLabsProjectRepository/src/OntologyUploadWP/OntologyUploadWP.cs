using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Security.Permissions;

namespace ZALNEVIO.Labs.ProjectRepository.OntologyFeature.OntologyUploadWP
{
	[ToolboxItemAttribute(false)]
	public class OntologyUploadWP : WebPart
	{
		// Visual Studio might automatically update this path when you change the Visual Web Part project item.
		private const string _ascxPath = @"~/_CONTROLTEMPLATES/ZALNEVIO.Labs.ProjectRepository.OntologyFeature/OntologyUploadWP/OntologyUploadWPUC.ascx";

		protected override void CreateChildControls()
		{
			// The path must match where the .ascx is deployed under CONTROLTEMPLATES, or loading
			// fails.
			Control control = Page.LoadControl(_ascxPath);
			Controls.Add(control);
		}
	}
}
