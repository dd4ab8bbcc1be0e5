/*
 * A SharePoint multi-line text field that holds one or more ontology individual URIs or list item
 * URLs, joined by "###", and shows them as HTML links. The ontology, the object property whose
 * range supplies the choices, and the single- or multi-select flag are stored as custom properties
 * of the field and cached on first read. GetFieldValue wraps the stored string in
 * OntologyLookupFieldType, whose ToString resolves each item to a label and a link, as
 * GetFieldValueAsHtml also does. FieldRenderingControl builds the editing control from the
 * property's range, and GetValidatedString turns the wrapper back into the stored string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using Microsoft.SharePoint;
using System.Reflection;
using Microsoft.SharePoint.WebControls;
using ZALNEVIO.Labs.ProjectRepository.Owl2DotNet;
using System.Text.RegularExpressions;
using System.Security.Permissions;
using Microsoft.SharePoint.Security;

namespace ZALNEVIO.Labs.ProjectRepository.OntologyFeature
{
	internal class OntologyLookupField : SPFieldMultiLineText
	{
		/// <summary>
		/// Caches for the three custom properties below: each getter reads its property once and
		/// keeps the result, and each setter updates both the cache and the stored property.
		/// </summary>
		private Guid ontologyGuid = Guid.Empty;
		private Uri propertyUri = null;
		private bool? multiSelect = null;

		public Guid OntologyGuid
		{
			get
			{
				// Empty also means "not yet read", so a missing or unparseable OntologyGuid
				// property is swallowed, Empty is returned, and the read is tried again on the
				// next call.
				if (ontologyGuid == Guid.Empty)
				{
					try
					{
						ontologyGuid = new Guid(GetCustomProperty("OntologyGuid") as string);
					}
					catch { }
				}
				return ontologyGuid;
			}
			set
			{
				ontologyGuid = value;
				SetCustomProperty("OntologyGuid", value.ToString());
			}
		}

		public Uri PropertyUri
		{
			get
			{
				// There is no guard here: if the PropertyUri property is missing or is not an
				// absolute URI, the Uri constructor throws to the caller.
				if (propertyUri == null)
				{
					propertyUri = new Uri(GetCustomProperty("PropertyUri") as string);
				}

				return propertyUri;
			}
			set
			{
				propertyUri = value;
				SetCustomProperty("PropertyUri", value.ToString());
			}
		}

		public bool MultiSelect
		{
			get
			{
				if (!multiSelect.HasValue)
				{
					// A field with no MultiSelect property counts as multi-select, and a stored
					// value such as "False" parses to false.
					object multipleValuesAllowed = GetCustomProperty("MultiSelect") ?? true;

					multiSelect = bool.Parse(multipleValuesAllowed.ToString());
				}
				return multiSelect.Value;
			}
			set
			{
				multiSelect = value;
				SetCustomProperty("MultiSelect", value);
			}
		}

		public OntologyLookupField(SPFieldCollection fields, string fieldName)
			: base(fields, fieldName)
		{
			// Stores this assembly, this class and the name of FilterField as custom properties,
			// so whatever reads them can reach the static FilterField method, which returns its
			// first argument as text unchanged.
			SetCustomProperty("FilterAssemblyStrongName", Assembly.GetExecutingAssembly().FullName);
			SetCustomProperty("FilterClassName", GetType().FullName);
			SetCustomProperty("FilterMethodName", "FilterField");

			UnlimitedLengthInDocumentLibrary = true;
		}

		public OntologyLookupField(SPFieldCollection fields, string typeName, string displayName)
			: base(fields, typeName, displayName)
		{
			SetCustomProperty("FilterAssemblyStrongName", Assembly.GetExecutingAssembly().FullName);
			SetCustomProperty("FilterClassName", GetType().FullName);
			SetCustomProperty("FilterMethodName", "FilterField");

			UnlimitedLengthInDocumentLibrary = true;
		}

		public static string FilterField(object s, object fieldInternalName, object queryString)
		{
			return s.ToString();
		}

		/// <summary>
		/// Several selections are stored as one string with "###" between items, so "A###B" splits
		/// back into "A" and "B".
		/// </summary>
		internal static string ItemSeparator = "###";
		internal static Regex ItemSeparatorRegEx = new Regex("\\#\\#\\#");

		internal static string ValueSeparator = ";#";

		/// <summary>
		/// Индикатор, поддерживает ли поле возможность фильтрации и сортировки.
		/// </summary>
		public override bool Filterable
		{
			get
			{
				// Only single-select fields report that they can be filtered and sorted.
				return !MultiSelect;
			}
		}

		public override void ParseAndSetValue(SPListItem item, string value)
		{
			base.ParseAndSetValue(item, value);
		}

		public override object GetFieldValue(string value)
		{
			// Wraps the raw stored string so that its ToString can render links. Parent gives the
			// wrapper access to this field's OntologyGuid.
			return new OntologyLookupFieldType() { SelectedUri = value, Parent = this };
		}

		public override string GetFieldValueAsText(object value)
		{
			return base.GetFieldValueAsText(value);
		}

		/// <summary>
		/// Removes everything from a "&lt;" to the nearest "&gt;", so
		/// "&lt;div&gt;A###B&lt;/div&gt;" becomes "A###B" before it is split.
		/// </summary>
		internal static Regex XmlTagRegEx = new Regex("<.+?>");
		public class OntologyLookupFieldType
		{
			public OntologyLookupField Parent;
			public string SelectedUri { get; set; }

			/// <summary>
			/// An item that parses as the URI of an ontology individual shows that individual's
			/// label. Otherwise the item is taken as a site-relative list item URL and shows the
			/// item's name, linked to its list's display form. If both lookups fail, the link keeps
			/// the raw item as its target and has empty text.
			/// </summary>
			public override string ToString()
			{
				string[] items = ItemSeparatorRegEx.Split(SelectedUri);
				StringBuilder output = new StringBuilder();
				foreach (string item in items)
				{
					string url = item;
					string text = string.Empty;
					IOntology ontology = OntologyContext.Current.GetOntology(Parent.OntologyGuid);
					IIndividual selected = null;
					try
					{
						selected = ontology.GetIndividual(new Uri(url));
					}
					catch { }
					if (selected != null)
					{
						text = selected.Label.ToString();
					}
					else
					{
						try
						{
							url = SPContext.Current.Site.MakeFullUrl(url);

							SPListItem li = SPContext.Current.Web.GetListItem(url);
							text = li.Name;
							url = li.ParentList.DefaultDisplayFormUrl + "?ID=" + li.ID;
						}
						catch { }
					}
					output.AppendFormat(", <a href=\"{1}\">{0}</a>", HttpUtility.HtmlEncode(text), HttpUtility.HtmlAttributeEncode(url));
				}

				// Each link was prefixed with ", ", so the first prefix is removed, and two items
				// yield "<a>A</a>, <a>B</a>".
				if (output.Length > 0)
					output.Remove(0, ", ".Length);

				return output.ToString();
			}
		}

		/// <summary>
		/// Renders links the same way as OntologyLookupFieldType.ToString, with two differences:
		/// tags are stripped first, and the URL is made full only when the ontology lookup throws,
		/// not when it simply finds nothing.
		/// </summary>
		public override string GetFieldValueAsHtml(object value)
		{
			if (value is OntologyLookupFieldType)
				value = (value as OntologyLookupFieldType).SelectedUri;
			if (string.IsNullOrEmpty(value as string))
				return string.Empty;

			string htmlCapable = XmlTagRegEx.Replace(value.ToString(), "");

			StringBuilder output = new StringBuilder();
			string[] items = ItemSeparatorRegEx.Split(htmlCapable);
			foreach (string item in items)
			{
				string url = item;
				string text = string.Empty;
				IOntology ontology = OntologyContext.Current.GetOntology(OntologyGuid);
				IIndividual selected = null;
				try
				{
					selected = ontology.GetIndividual(new Uri(url));
				}
				catch
				{
					url = SPContext.Current.Site.MakeFullUrl(url);
				}
				if (selected != null)
				{
					text = selected.Label.ToString();
				}
				else
				{
					try
					{
						SPListItem li = SPContext.Current.Web.GetListItem(url);
						text = li.Name;
						url = li.ParentList.DefaultDisplayFormUrl + "?ID=" + li.ID;
					}
					catch { }
				}

				output.AppendFormat(", <a href=\"{0}\">{1}</a>", HttpUtility.HtmlAttributeEncode(url), HttpUtility.HtmlEncode(text));
			}
			if (output.Length > 0)
				output.Remove(0, ", ".Length);

			return output.ToString();
		}

		public override string GetFieldValueForEdit(object value)
		{
			// Edit mode gets the plain text form of the value, not the HTML links.
			return base.GetFieldValueAsText(value);
		}

		public override System.Type FieldValueType
		{
			get
			{
				return typeof(OntologyLookupFieldType);
			}
		}

		public override BaseFieldControl FieldRenderingControl
		{
			[SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
			get
			{
				OntologyLookupFieldControl control = new OntologyLookupFieldControl();
				control.FieldName = InternalName;

				IOntology ontology = OntologyContext.Current.GetOntology(OntologyGuid);

				// Range is passed only when the property has at least one range class. Otherwise
				// the control's Range stays null and its list holds only the blank entry.
				if (ontology.GetObjectProperty(PropertyUri).Range.Count() > 0)
				{
					control.Range = ontology.GetObjectProperty(PropertyUri).Range;
				}

				return control;
			}
		}

		public override string GetValidatedString(object value)
		{
			if (value is OntologyLookupFieldType)
			{
				// Stores the raw "###"-joined string held by the wrapper, not its rendered HTML.
				return (value as OntologyLookupFieldType).SelectedUri;
			}
			else
			{
				return base.GetValidatedString(value);
			}
		}

		private static string JoinStrings(string separator, params string[] strings)
		{
			if (strings[0] == null)
				strings[0] = string.Empty;

			// Note that I am useing the params keyword above.
			return string.Join(separator, strings);
		}
	}
}
