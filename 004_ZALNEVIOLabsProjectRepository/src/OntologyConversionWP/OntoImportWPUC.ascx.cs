/*
 * Copies every item of one list in the current web into another list, mapping fields that the user
 * pairs by hand. The constructor collects the web's visible lists, and Page_Load fills both list
 * drop-downs from them. On every request Page_Load also rebuilds rows of paired field drop-downs
 * in Panel1: source fields on the left, the target list's ontology fields on the right.
 * Button2_Click reads the chosen pairs back and loads the target list's ontology through
 * OntologyContext.Current. It then creates one target item per source item and copies the paired
 * values, turning lookup values into individual URIs by matching labels. Both lists are looked up
 * by the selected text, which is the list title, not by the ID kept as the item value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using ZALNEVIO.Labs.ProjectRepository.Owl2DotNet;

namespace ZALNEVIO.Labs.ProjectRepository.OntologyFeature.OntologyConversionWP
{
    public class OntoImportWPUC : UserControl
    {
        /// <summary>
        /// List titles as text and list IDs as values. Built once per control instance and shared
        /// by both list drop-downs.
        /// </summary>
        private List<ListItem> webLists;

        protected System.Web.UI.WebControls.DropDownList DropDownList1;
        protected System.Web.UI.WebControls.DropDownList DropDownList2;
        protected System.Web.UI.WebControls.Button Button1;
        protected System.Web.UI.WebControls.Panel Panel1;
        protected System.Web.UI.WebControls.Button Button2;

        /// <summary>
        /// Reads SPContext.Current.Web, so the control can only be constructed inside a SharePoint
        /// request. Hidden lists are left out.
        /// </summary>
        public OntoImportWPUC()
        {
            webLists = new List<ListItem>();
            var web = SPContext.Current.Web;

            foreach (SPList list in web.Lists)
            {
                if (list.Hidden != true)
                {
                    webLists.Add(new ListItem(list.Title, list.ID.ToString()));
                }
            }
        }

        /// <summary>
        /// The list drop-downs are filled only while empty, so a postback that restores their items
        /// keeps the user's choice. The field rows are rebuilt on every load, postbacks included,
        /// so Button2_Click finds them in Panel1.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (DropDownList1.Items.Count == 0)
            {
                DropDownList1.Items.Clear();
                DropDownList1.Items.AddRange(webLists.ToArray());
            }

            if (DropDownList2.Items.Count == 0)
            {
                DropDownList2.Items.Clear();
                DropDownList2.Items.AddRange(webLists.ToArray());
            }

            CreateFieldMatchingControls();
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Creates a paired set of SPField DropDownLists for two different lists
        /// </summary>
        private void CreateFieldMatchingControls()
        {
            // source list: just add all the list fields
            var first = ListItemsFromSPList(DropDownList1.SelectedItem.Text, x => x != null);

            // target list has to be an ontology list with OntologyDataField or OntologyLookup fields
            var second = ListItemsFromSPList(DropDownList2.SelectedItem.Text, x => x is OntologyDataField || x is OntologyLookupField);

            // Each row shows every candidate field on both sides; this count only limits how many
            // rows appear. Both counts include the blank entry. For example, a source with blank +
            // 4 fields and a target with blank + 2 ontology fields gives 3 rows.
            int i, NumberOfFields;
            if (first.Count < second.Count)
            {
                NumberOfFields = first.Count;
            }
            else
            {
                NumberOfFields = second.Count;
            }

            // Row i adds "dropDown_s" + i and then "dropDown_t" + i, in that order.
            // GetMatchedFieldsFromDropDownSelection reads the controls back in consecutive
            // source/target pairs.
            for (i = 0; i < NumberOfFields; i++)
            {
                AddDropDownToPanel(first, "s" + i);
                AddDropDownToPanel(second, "t" + i);
                Panel1.Controls.Add(new System.Web.UI.HtmlControls.HtmlGenericControl("br"));
            }

            // Push this control to the end of the collection.
            Panel1.Controls.Remove(Button2);
            // Removing and re-adding Button2 places it after all the rows just added.
            Panel1.Controls.Add(Button2);
        }

        /// <summary>
        /// Finds the list by title and uses the first view whose title starts with "ontology::", or
        /// the default view if there is none. Only fields shown in that view are offered, after a
        /// blank first entry. TryGetFieldByStaticName can yield null; both predicates used here
        /// reject null, so field.Title is read only for real fields.
        /// </summary>
        internal static List<ListItem> ListItemsFromSPList(string listName, Predicate<SPField> includeMatchingFields)
        {
            var list = SPContext.Current.Web.Lists[listName];
            var items = new List<ListItem>();
            items.Add(new ListItem("")); // add a blank selection

            var view = list.DefaultView;
            foreach (SPView listView in list.Views)
            {
                if (listView.Title.StartsWith("ontology::"))
                {
                    view = listView;
                    break;
                }
            }

            foreach (string fieldName in view.ViewFields)
            {
                var field = list.Fields.TryGetFieldByStaticName(fieldName);
                if (includeMatchingFields(field))
                {
                    items.Add(new ListItem(field.Title, field.Id.ToString()));
                }
            }
            return items;
        }

        /// <summary>
        /// Copies each ListItem into a new object, so every drop-down keeps its own selection state
        /// instead of sharing item objects with its partner.
        /// </summary>
        private void AddDropDownToPanel(List<ListItem> items, string id)
        {
            var d = new DropDownList();
            d.Items.AddRange(items.Select(x => new ListItem(x.Text, x.Value)).ToArray());
            d.ID = "dropDown_" + id;
            Panel1.Controls.Add(d);
        }

        protected void Button2_Click(object sender, EventArgs e)
        {
            // Match the fields according to the specified tables
            var fieldMatcher = Panel1.Controls.OfType<DropDownList>().ToArray();
            // Keys are source field IDs and values are target field IDs, both as strings.
            var match = GetMatchedFieldsFromDropDownSelection(fieldMatcher);

            // get the two lists specified in the dropdown boxes (src and tgt)
            var sourceList = SPContext.Current.Web.Lists[DropDownList1.SelectedItem.Text];
            var targetList = SPContext.Current.Web.Lists[DropDownList2.SelectedItem.Text];
            // Read from the target list's root folder properties; only lookup fields use it.
            var ontology = OntologyContext.Current.GetOntologyForList(targetList);

            // Each source item yields exactly one new target item, which is committed by its own
            // Update before the next item is read.
            foreach (SPItem sourceItem in sourceList.Items)
            {
                // get the value of the matched fields (src) on the current item
                // create a new item in the target list
                SPItem targetItem = CreateTargetItemFromSourceItem(sourceList, targetList, sourceItem, null);

                // for every matched pair of fields
                CopyMatchedItemProperties(match, ontology, sourceList, targetList, sourceItem, targetItem);
                targetItem.Update();
            }

            targetList.Update();
        }

        /// <summary>
        /// For each pair, the fields are resolved by GUID and the source value is read by internal
        /// name. A missing source value becomes "", and the result is written under the target's
        /// internal name.
        /// </summary>
        private static void CopyMatchedItemProperties(Dictionary<string, string> match, 
            IOntology ontology, 
            SPList srcList,
            SPList tgtList,
            SPItem srcItem, 
            SPItem tgtItem)
        {
            foreach (var sourceFieldId in match.Keys)
            {
                var field1Guid = new Guid(sourceFieldId);
                var srcField = srcList.Fields[field1Guid];
                var internalSrcFieldName = srcField.InternalName;
                string value = null;

                var field2Guid = new Guid(match[sourceFieldId]);
                var targetFieldName = tgtList.Fields[field2Guid].InternalName;

                var internalSrcFieldValue = (srcItem[internalSrcFieldName] ?? "").ToString();

                var field = tgtList.Fields[field2Guid];
                if (field is OntologyLookupField)
                {
                    // the type of field here certainly implies that the property is an ObjectProperty
                    // and the range should be a class
                    // for every property in the range of the specified ObjectProperty
                    // for every individual member of those properties
                    // determine whether the label matches the value from the source list
                    // and set the value of the target list item appropriately
                    var lookupfield = field as OntologyLookupField;
                    // Gathers the members of every class in the object property's range. The first
                    // member whose label ContainsLocalizedString matches the source text gives the
                    // stored URI. If none matches, value stays null and the target field is set to
                    // null.
                    var individuals = ontology.GetObjectProperty(lookupfield.PropertyUri)
                        .Range.SelectMany(x => x.Members);

                    foreach (var newValue in individuals)
                    {
                        if (newValue.Label.ContainsLocalizedString(internalSrcFieldValue))
                        {
                            value = newValue.Uri.OriginalString;
                            break;
                        }
                    }
                }
                else
                {
                    // this is a data property field and can simply use the value from the source field
                    value = internalSrcFieldValue;
                }

                tgtItem[targetFieldName] = value;
            }
        }

        /// <summary>
        /// The tgtItem argument is always overwritten before it is returned. A document library
        /// needs a file before it has an item; a plain list just gets AddItem.
        /// </summary>
        private static SPItem CreateTargetItemFromSourceItem(SPList srcList, SPList tgtList, SPItem srcItem, SPItem tgtItem)
        {
            if (tgtList is SPDocumentLibrary)
            {
                // Default name is the source list title plus item ID, e.g. "Projects_7", with one
                // zero byte as content.
                var filename = string.Format("{0}_{1}", srcList.Title, srcItem.ID);
                Stream fileContents = new MemoryStream(new byte[1]);
                // When the source is also a library, its file name and contents are used instead.
                // The placeholder stream is closed before it is replaced.
                if (srcList is SPDocumentLibrary)
                {
                    var srcFile = ((SPListItem)srcItem).File;
                    filename = srcFile.Name;
                    fileContents.Close();
                    fileContents = srcFile.OpenBinaryStream();
                }

                // The stream is disposed once Files.Add has consumed it; the new file's
                // ListItemAllFields becomes the target item.
                using (fileContents)
                {
                    var tgtFolder = tgtList.RootFolder;
                    var tgtFile = tgtFolder.Files.Add(filename, fileContents);
                    tgtItem = tgtFile.ListItemAllFields;
                }
            }
            else
            {
                tgtItem = tgtList.AddItem();
            }

            return tgtItem;
        }

        /// <summary>
        /// Converts DropDown controls representing field hand-matchings into dictionaries of field-matchings
        /// </summary>
        internal static Dictionary<string, string> GetMatchedFieldsFromDropDownSelection(DropDownList[] fieldMatcher)
        {
            // reverse_match tracks target IDs already used, so each target field is filled from at
            // most one source field.
            var match = new Dictionary<string, string>();
            var reverse_match = new Dictionary<string, string>();

            // Walks the controls two at a time as source/target pairs. A pair counts only when
            // both posted values are non-empty.
            for (int i = 0; i < fieldMatcher.Length; i += 2)
            {
                if (!string.IsNullOrEmpty(HttpPostHelper.GetValueFromPost(fieldMatcher[i])) 
                    && !string.IsNullOrEmpty(HttpPostHelper.GetValueFromPost(fieldMatcher[i + 1])))
                {
                    string key = HttpPostHelper.GetValueFromPost(fieldMatcher[i]), 
                    value = HttpPostHelper.GetValueFromPost(fieldMatcher[i + 1]);
                    
                    // The first pair wins on duplicates in either direction. For example, rows
                    // A→X, B→X, A→Y keep only A→X.
                    if(!match.ContainsKey(key) && !reverse_match.ContainsKey(value))
                    {
                        match[key] = value;
                        reverse_match[value] = key;
                    }
                }
            }
            return match;
        }
    }
}
