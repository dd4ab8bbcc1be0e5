/*
 * Drives the ontology search form. On load it picks the list's search view, makes sure the user's
 * personal view exists, and sends the visible fields' labels, types and choices to the page as
 * JSON in a hidden field, together with the personal view's current filter. On submit it wraps the
 * posted CAML filter in a Where element and saves it either into a named public view or into the
 * personal view. When it saves to the personal view, it shifts earlier filters into numbered
 * history views. It then redirects to the saved view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using System.Collections.Specialized;
using System.Web.Script.Serialization;
using Microsoft.SharePoint.Client;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Taxonomy;
using ZALNEVIO.Labs.ProjectRepository.Owl2DotNet;

namespace ZALNEVIO.Labs.ProjectRepository.OntologyFeature.OntologySearchWP
{
	public partial class OntologySearchWPUC : UserControl
	{
		public OntologySearchWP WebPart { get; set; }

		protected void Page_Load(object sender, EventArgs e)
		{
			SPWeb web = SPContext.Current.Web;
			SPList list = web.Lists.TryGetList(WebPart.TargetList);

			if (list != null)
			{
				SPView view = list.DefaultView;
				// The first view whose title starts with "ontology::" decides which fields are
				// offered, and the default view is the fallback.
				foreach (SPView potentialView in list.Views)
				{
					if (potentialView.Title.StartsWith("ontology::"))
					{
						view = potentialView;
						break;
					}
				}

				CreatePersonalViewFromDefaultView(list);
				Dictionary<string, object> fields = GatherInformationForFieldsInView(list, view);

				fieldData.Value = new JavaScriptSerializer().Serialize(fields);
			}
			else
			{
				fieldData.Value = "{\"error\": \"Please configure target list\"}";
			}


			if (string.IsNullOrEmpty(camlData.Value))
			{
				try
				{
					SPView view = list.Views[WebPart.PersonalViewName];
					// Strips the "<Where>" (7 characters) and "</Where>" (8 characters) that
					// submitBtn_Click adds, 15 characters in all. Any failure, including an
					// unconfigured list, leaves camlData empty.
					camlData.Value = view.Query.Substring(7, view.Query.Length - 15);
				}
				catch
				{
				}
			}
		}

		private static Dictionary<string, object> GatherInformationForFieldsInView(SPList list, SPView view)
		{
			Dictionary<string, object> fields = new Dictionary<string, object>();
			StringCollection visibleFields = view.ViewFields.ToStringCollection();

			foreach (SPField field in list.Fields)
			{
				if (visibleFields.Contains(field.InternalName))
				{
					Dictionary<string, object> fieldInfo = new Dictionary<string, object>();
					fieldInfo["label"] = field.Title;
					// The type is the SPFieldType enum name, such as "Text". Fields other than
					// ontology lookups and multi-choice fields get only a label and a type.
					fieldInfo["type"] = Enum.GetName(field.Type.GetType(), field.Type);

					if (field is OntologyLookupField)
					{
						OntologyLookupField lookupField = field as OntologyLookupField;

						IObjectProperty op = OntologyContext.Current.GetOntology(lookupField.OntologyGuid).GetObjectProperty(lookupField.PropertyUri);

						// Choices become {label, value} pairs built from the property's range, and
						// only a Contains comparison is offered.
						fieldInfo["choices"] = OntologyContext.Current.
							GatherIndividualsFromOntologyAndLists(op.Range, true).
							Select(x => new { label = x.Value, value = x.Key });
						fieldInfo["validComparisons"] = new string[] { "Contains" };
					}
					else if (field is SPFieldMultiChoice)
					{
						var multiChoice = field as SPFieldMultiChoice;
						var choiceValues = new string[multiChoice.Choices.Count];
						multiChoice.Choices.CopyTo(choiceValues, 0);

						fieldInfo["choices"] = choiceValues;
					}

					fields[field.InternalName] = fieldInfo;
				}
			}

			return fields;
		}

		private void CreatePersonalViewFromDefaultView(SPList list)
		{
			try
			{
				// The indexer throws when the personal view is missing, and that exception
				// triggers creating the view with the default view's fields and an empty filter.
				SPView view = list.Views[WebPart.PersonalViewName];
			}
			catch
			{
				list.ParentWeb.AllowUnsafeUpdates = true;
				string query = "";
				UpdateOrCreateView(list, list.DefaultView.ViewFields, WebPart.PersonalViewName, true, ref query);
				list.ParentWeb.AllowUnsafeUpdates = false;
			}
		}

		protected void submitBtn_Click(object sender, EventArgs e)
		{
			SPWeb web = SPContext.Current.Web;
			SPList list = web.Lists.TryGetList(WebPart.TargetList);
			if (list != null)
			{

				SPView view = list.DefaultView;
				foreach (SPView potentialView in list.Views)
				{
					if (potentialView.Title.StartsWith("ontology::"))
					{
						view = potentialView;
						break;
					}
				}
				string query = "<Where>" + camlData.Value + "</Where>";
				string personalViewUrl = "";
				if (CreatePublicView.Checked)
				{
					SPView publicView = UpdateOrCreateView(list, view.ViewFields, PublicViewName.Text, false, ref query);
					list.Update();
					personalViewUrl = SPContext.Current.Site.MakeFullUrl(publicView.ServerRelativeUrl);
				}
				else
				{
					int i = 0;
					
					SPView viewCreated = UpdateOrCreateView(list, view.ViewFields, WebPart.PersonalViewName, true, ref query);

					// Each call returns the filter its view held before, and that filter goes into
					// the next numbered view. With KeepHistory 2, the new filter goes to "P", P's
					// old filter to "P 1", and P 1's old filter to "P 2". The loop stops early
					// once a view had to be created, because a new view's previous filter is null.
					while (i < WebPart.KeepHistory && query != null)
					{
						i++;
						UpdateOrCreateView(list, view.ViewFields, WebPart.PersonalViewName + " " + i, true, ref query);
					}

					list.Update();
					// "{1:B}" formats the view's Guid inside braces.
					personalViewUrl = string.Format("{0}?PageView=Personal&ShowWebPart={1:B}",
						SPContext.Current.Site.MakeFullUrl(viewCreated.ServerRelativeUrl), viewCreated.ID);
				}
				HttpContext.Current.Response.Redirect(personalViewUrl);
			}
		}

		/// <param name="query">
		///		указатель на строку с разметкой Where CAML 
		///		при вызове - новая разметка, при выходе - предыдущая разметка предыдущего представления
		///		для совместимости возвращается null, если не было предыдущего представления
		///	</param>
		private SPView UpdateOrCreateView(SPList list, SPViewFieldCollection viewFields, string viewName, bool personalView, ref string query)
		{
			SPView view;
			string oldQuery = null;
			try
			{
				// Looking up a missing name throws, and the catch then adds a view with an
				// unlimited row limit, paging on, not set as the default view, and personal or
				// public as requested. A newly created view reports null as its previous filter.
				view = list.Views[viewName];
				oldQuery = view.Query;
				view.Query = query;
			}
			catch
			{
				view = list.Views.Add(viewName, viewFields.ToStringCollection(), query, uint.MaxValue, true, false, SPViewCollection.SPViewType.Html, personalView);
			}

			query = oldQuery;
			view.Update();
			return view;
		}
	}
}
