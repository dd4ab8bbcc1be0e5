namespace ZALNEVIO.Labs.ProjektRepository.Ontology.IndividualImporterWP
{
    public partial class IndividualImporterWPUserControl
    {
        protected global::System.Web.UI.WebControls.ListBox ListBoxClasses;

        protected global::System.Web.UI.WebControls.TextBox TextBoxIndividuals;

        protected global::System.Web.UI.WebControls.DropDownList DropDownListFiles;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxLabels;

        protected global::System.Web.UI.WebControls.RadioButtonList RadioButtonListTrennzeichen;

        protected global::System.Web.UI.WebControls.TextBox TextBoxTrennzeichen;

        protected global::System.Web.UI.WebControls.Button addButton;

        protected global::System.Web.UI.WebControls.Label errorLabel;
    }
}
