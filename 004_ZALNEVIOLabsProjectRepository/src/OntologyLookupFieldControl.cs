/*
 * Edit and display control for OntologyLookupField. In new and edit modes it fills a list box with
 * the choices drawn from its Range plus a blank entry, and switches to multiple selection when the
 * field allows it. The underlying text box holds the selected keys joined by "###". In display
 * mode it shows the field value's text in a label instead. Setting Value selects the matching
 * items, and reading Value on postback serializes the current selection back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.SharePoint.WebControls;
using ZALNEVIO.Labs.ProjectRepository.Owl2DotNet;
using System.Web.UI.WebControls;

namespace ZALNEVIO.Labs.ProjectRepository.OntologyFeature
{
	internal class OntologyLookupFieldControl : NoteField
	{
		protected Label valueForDisplay;
		protected ListBox itemList;

		/// <summary>
		/// Maps each choice's stored key to its display text. It is filled in CreateChildControls
		/// and turned into list box items.
		/// </summary>
		private Dictionary<string, string> dropDownListContents = new Dictionary<string, string>();
		public IEnumerable<IClass> Range { get; set; }

		/// <summary>
		/// The default template to use for rendering the edit and new mode of fields
		/// </summary>
		protected override string DefaultTemplateName
		{
			get
			{
				if (ControlMode == SPControlMode.Display)
				{
					return DisplayTemplateName;
				}
				else
				{
					return "OntologyLookupFieldControl";
				}
			}
		} 

		/// <summary>
		/// get the display template
		/// </summary>
		public override string DisplayTemplateName
		{
			get
			{
				return "OntologyLookupFieldControlForDisplay";
			}
			set
			{
				base.DisplayTemplateName = value;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		protected override void CreateChildControls()
		{
			if (Range != null)
			{
				// Choices come from the ontology and from lists, for the field's range classes.
				// Without a Range, only the blank entry added below remains.
				dropDownListContents = OntologyContext.Current.GatherIndividualsFromOntologyAndLists(Range, this.Field != null);
			}

			// добавляем пустую строку для снятия выбора
			dropDownListContents[""] = "";

			// стандартная встроенная разработка тоже делает проверку на Field == null
			// CreateChildControls может быть вызвана для создания поля и до привязки Field
			if (this.Field != null)
			{
				base.CreateChildControls();

				// The template chosen by DefaultTemplateName must supply controls with these IDs.
				textBox = (TextBox)TemplateContainer.FindControl("TextField");

				valueForDisplay = (Label)TemplateContainer.FindControl("ValueForDisplay");
				itemList = (ListBox)TemplateContainer.FindControl("ItemList");

				// Adding the appropriate text values
				if (ControlMode != SPControlMode.Display)
				{
					textBox.Width = new Unit(50, UnitType.Percentage);

					foreach (var a in dropDownListContents)
					{
						itemList.Items.Add(new ListItem(a.Value, a.Key));
					}

					if ((this.Field as OntologyLookupField).MultiSelect)
					{
						itemList.SelectionMode = ListSelectionMode.Multiple;
					}

					if (!Page.IsPostBack && ControlMode == SPControlMode.New)
					{
						textBox.Text = "";
					}
				}
				else
				{
					if (this.ItemFieldValue != null)
					{
						// In display mode the value's ToString is shown, and for the field's
						// wrapper type that is the list of HTML links.
						valueForDisplay.Text = this.ItemFieldValue.ToString();
					}
					else
					{
						valueForDisplay.Text = "";
					}
				}
			}
		}

		public override object Value
		{
			get
			{
				EnsureChildControls();

				// On first load the stored value is returned unchanged. On postback the list box
				// selection is serialized again and written to the underlying value first.
				if (!Page.IsPostBack)
				{
					return base.Value;
				}
				else
				{
					string serializedSelection = SerializeSelection();
					base.Value = serializedSelection;
					return base.Value;
				}
			}
			set
			{
				EnsureChildControls();
				string selected;
				if (value is OntologyLookupField.OntologyLookupFieldType)
				{
					selected = (value as OntologyLookupField.OntologyLookupFieldType).SelectedUri;
				}
				else
				{
					selected = Convert.ToString(value);
				}
				// Marks every list item whose key appears in the stored string. Items not listed
				// keep their current selection.
				string[] selectedItems = OntologyLookupField.ItemSeparatorRegEx.Split(selected);
				foreach (ListItem item in itemList.Items)
				{
					if (selectedItems.Contains(item.Value))
					{
						item.Selected = true;
					}
				}

				string serializedSelection = SerializeSelection();
				base.Value = serializedSelection;
			}
		}

		/// <summary>
		/// Joins the keys of the selected items with "###", so keys "A" and "B" give "A###B", and
		/// no selection gives "".
		/// </summary>
		private string SerializeSelection()
		{
			StringBuilder serialized = new StringBuilder();
			foreach (ListItem item in itemList.Items)
			{
				if (item.Selected)
				{
					serialized.Append(OntologyLookupField.ItemSeparator);
					serialized.Append(item.Value);
				}
			}
			if (serialized.Length == 0)
				return "";

			serialized.Remove(0, OntologyLookupField.ItemSeparator.Length);
			return serialized.ToString();
		}
	}
}
