namespace ZALNEVIO.Labs.ProjectRepository.OntologyFeature.OntologyUploadWP
{
	public partial class OntologyUploadWPUC
	{
		protected global::System.Web.UI.WebControls.Label Label1;

		protected global::System.Web.UI.WebControls.FileUpload FileUpload1;

		protected global::System.Web.UI.WebControls.Button Button1;
	}
}
