namespace ZALNEVIO.Labs.ProjectRepository.OntologyFeature.OntologySearchWP
{
	public partial class OntologySearchWPUC
	{
		protected global::System.Web.UI.WebControls.CheckBox CreatePublicView;

		protected global::System.Web.UI.WebControls.TextBox PublicViewName;

		protected global::System.Web.UI.WebControls.HiddenField fieldData;

		protected global::System.Web.UI.WebControls.HiddenField camlData;

		protected global::System.Web.UI.WebControls.Button submitBtn;
	}
}
