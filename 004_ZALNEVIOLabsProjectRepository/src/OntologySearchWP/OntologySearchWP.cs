/*
 * Web part that hosts the search user control and passes itself to it, so the control can read the
 * target list name, the personal view name and the number of history views to keep. The target
 * list setting is shared across users; the other two are stored per user.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;

namespace ZALNEVIO.Labs.ProjectRepository.OntologyFeature.OntologySearchWP
{
	[ToolboxItemAttribute(false)]
	public class OntologySearchWP : WebPart
	{
		// Visual Studio might automatically update this path when you change the Visual Web Part project item.
		private const string _ascxPath = @"~/_CONTROLTEMPLATES/ZALNEVIO.Labs.ProjectRepository.OntologyFeature/OntologySearchWP/OntologySearchWPUC.ascx";

		[WebBrowsable(true),
		Personalizable(PersonalizationScope.Shared)]
		public string TargetList { get; set; }

		[Personalizable(PersonalizationScope.User),
		 WebBrowsable(true)]
		public string PersonalViewName { get; set; }

		[Personalizable(PersonalizationScope.User),
		 WebBrowsable(true)]
		public int KeepHistory { get; set; }

		protected override void CreateChildControls()
		{
			OntologySearchWPUC control = Page.LoadControl(_ascxPath) as OntologySearchWPUC;
			control.WebPart = this;
			Controls.Add(control);
		}
	}
}
