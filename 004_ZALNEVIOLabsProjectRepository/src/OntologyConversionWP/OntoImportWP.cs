using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Serialization;

namespace ZALNEVIO.Labs.ProjectRepository.OntologyFeature.OntologyConversionWP
{
	[ToolboxItemAttribute(false)]
	public class OntoImportWP : WebPart
	{
		// Visual Studio might automatically update this path when you change the Visual Web Part project item.
		private const string _ascxPath = @"~/_CONTROLTEMPLATES/ZALNEVIO.Labs.ProjectRepository.OntologyFeature/OntologyConversionWP/OntoImportWPUC.ascx";

		protected override void CreateChildControls()
		{
			// The user control at _ascxPath supplies all the UI; this web part only loads and
			// hosts it.
			Control control = Page.LoadControl(_ascxPath);
			Controls.Add(control);
		}
	}
}
