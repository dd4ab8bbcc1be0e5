namespace ZALNEVIO.Labs.ProjectRepository.OntologyFeature.TaxonomyCreatorWP {

    public partial class TaxonomyCreatorWPUC {

        protected global::System.Web.UI.WebControls.Label Label1;

        protected global::System.Web.UI.WebControls.RadioButtonList OntologyRadioButtonList;

        protected global::System.Web.UI.WebControls.Panel PanelManagedMetadata;

        protected global::System.Web.UI.WebControls.Button Button1;

        protected global::System.Web.UI.WebControls.Panel PanelLibrary;

        protected global::System.Web.UI.WebControls.Button Button3;

        protected global::System.Web.UI.WebControls.Panel PanelLibrarySettings;

        protected global::System.Web.UI.WebControls.Label Label3;

        protected global::System.Web.UI.WebControls.Label OntologyName;

        protected global::System.Web.UI.WebControls.Label Label2;

        protected global::System.Web.UI.WebControls.TextBox TextBox1;

        protected global::System.Web.UI.WebControls.CheckBoxList DataPropertyCheckBoxList;

        protected global::System.Web.UI.WebControls.CheckBoxList ObjectPropertyCheckBoxList;

        protected global::System.Web.UI.WebControls.CheckBox CbxAddTypeRelation;

        protected global::System.Web.UI.WebControls.Button Button2;

        protected global::System.Web.UI.WebControls.HiddenField OntologyId;
    }
}
