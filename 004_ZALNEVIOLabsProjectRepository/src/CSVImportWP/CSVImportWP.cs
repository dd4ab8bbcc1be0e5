/*
 * Imports rows from a semicolon-separated CSV file into a list of the current SharePoint web, with
 * a column-matching step in between. The constructor collects the visible lists, and OnInit builds
 * the fixed control tree. On a postback with an upload, CreateFieldMatchingControls parses the
 * file, builds source/target dropdown pairs preselected by edit distance, and caches the rows as
 * JSON in the parsedCsvFile hidden field. Every later postback rebuilds those dropdowns from that
 * cache in Page_Load so that Import_Click can read them. Import_Click then finds or creates one
 * item per row and copies the matched values, resolving ontology lookup fields to individuals or
 * list items. Progress and errors are appended to UserLog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Text;
using System.Xml.Serialization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ZALNEVIO.Labs.ProjectRepository.Owl2DotNet;
using System.Collections;

namespace ZALNEVIO.Labs.ProjectRepository.OntologyFeature.CSVImportWP
{
    [ToolboxItemAttribute(false)]
    public class CSVImportWP : WebPart
    {
        /// <summary>
        /// Items for the target-list dropdown: the title is the text and the list ID is the value.
        /// </summary>
        private List<ListItem> webLists;
        /// <summary>
        /// Rows restored from the hidden field on postback; each row maps a header name to its cell
        /// text.
        /// </summary>
        private List<Dictionary<string, string>> srcList;
        protected Label UploadDescription;
        protected FileUpload CSVUpload;
        protected Label ListSelectionDescription;
        protected DropDownList ListSelection;
        protected Button Upload;
        protected Panel ImportSettings;
        protected Panel ColumnMatcher;
        protected Button Import;
        protected Label LogDescription;
        protected Label UserLog;
        /// <summary>
        /// Holds the parsed rows as JSON between requests, because the file itself is posted only
        /// once.
        /// </summary>
        protected HiddenField parsedCsvFile;

        /// <summary>
        /// Any exception while reading the lists, such as a missing SharePoint context, is
        /// swallowed and leaves webLists with whatever was added so far.
        /// </summary>
        public CSVImportWP()
        {
            webLists = new List<ListItem>();
            try
            {
                SPWeb web = SPContext.Current.Web;

                // get all lists of the site
                foreach (SPList list in web.Lists)
                {
                    if (!list.Hidden)
                    {
                        webLists.Add(new ListItem(list.Title, list.ID.ToString()));
                    }
                }
            }
            catch (Exception) { }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The controls are built in OnInit so that view state and posted values can be loaded
            // onto them later in the page cycle.
            InitializeControl();
        }

        /// <summary>
        /// Only rebuild the controls in PostBack when data was uploaded and needs to be matched.
        /// ASP.NET recreates buttons and corresponding event handlers automatically.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // The list dropdown is only filled when it is empty; on postback view state
                // already restores its items, and refilling would duplicate them.
                if (ListSelection.Items.Count == 0)
                {
                    ListSelection.Items.Clear();
                    ListSelection.Items.AddRange(webLists.ToArray());
                }

                if (this.Page.IsPostBack)
                {
                    // The log label keeps its text in view state, so it is cleared here to show
                    // only this request's messages.
                    UserLog.Text = "";
                    if (!String.IsNullOrEmpty(parsedCsvFile.Value))
                    {
                        srcList = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<List<Dictionary<string, string>>>(this.parsedCsvFile.Value);
                    }
                    // This runs on every postback, not only after an upload, so the dropdowns
                    // exist again before Import_Click reads them. It returns early when there is
                    // neither a file nor cached rows.
                    CreateFieldMatchingControls();
                }
            }
            catch (Exception ex)
            {
                Log("FEHLER: Unerwarteter Fehler beim Laden der Seite " + ex.Message);
            }
        }

        protected void Import_Click(object sender, EventArgs e)
        {
            try
            {
                Log("Starte Konvertierung...");

                // These are the dropdowns in the order they were added: source and target
                // alternate as dropDown_s0, dropDown_t0, dropDown_s1 and so on.
                var columnMatches = ColumnMatcher.Controls.OfType<DropDownList>().ToArray();
                // CopyMatchedItemProperties reads the result as source column name to target field
                // ID, parsing each value with new Guid.
                Dictionary<string, string> match = OntologyConversionWP.OntoImportWPUC.GetMatchedFieldsFromDropDownSelection(columnMatches);

                List<Dictionary<string, string>> srcList = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<List<Dictionary<string, string>>>(this.parsedCsvFile.Value);
                // The list is looked up by the selected title text, not by the ID stored as the
                // item value.
                SPList tgtList = SPContext.Current.Web.Lists[this.ListSelection.SelectedItem.Text];
                IOntology ontology = OntologyContext.Current.GetOntologyForList(tgtList);

                foreach (var srcItem in srcList)
                {   
                    SPItem tgtItem = CreateTargetItemFromSourceItem(srcList, tgtList, srcItem);

                    CopyMatchedItemProperties(match, ontology, srcList, tgtList, srcItem, tgtItem);

                    // create item title from first column in some way
                    tgtItem["Title"] = srcItem[srcItem.Keys.First()];
                    // Each item is saved on its own, so rows written before an exception stay in
                    // the list; the catch below only logs the error.
                    tgtItem.Update();
                }

                tgtList.Update();

                Log("Import abgeschlossen.");
            }
            catch (Exception ex)
            {
                Log("FEHLER: Unerwarteter Fehler beim Importieren " + ex.Message);
            }
        }

        /// <summary>
        /// Resolves one value per matched column from the row and writes it to the target field's
        /// internal name. Empty cells write an empty string for text fields and null for lookup
        /// fields.
        /// </summary>
        private void CopyMatchedItemProperties(Dictionary<string, string> match, IOntology ontology, List<Dictionary<string, string>> srcList, SPList tgtList, Dictionary<string, string> srcItem, SPItem tgtItem)
        {
            foreach (var sourceName in match.Keys)
            {
                // extract lookup values from source file (e.g. the index of SPFieldLookup)
                object value = null;
                var fieldId = new Guid(match[sourceName]);
                string targetName = tgtList.Fields[fieldId].InternalName;
                // Cell text is trimmed before every comparison below, so " Berlin " matches a
                // label or title "Berlin".
                string val = ((srcItem[sourceName] ?? "").ToString()).Trim();
                string title = srcItem.Keys.First();

                // LOOKUP FIELD
                if (tgtList.Fields[fieldId] is OntologyLookupField)
                {
                    OntologyLookupField olf = tgtList.Fields[fieldId] as OntologyLookupField;
                    // if field is an OBSERVABLE PROPERTY, match with individuals
                    var individuals = ontology.GetObjectProperty(olf.PropertyUri).Range.SelectMany(x => x.Members);
                    // The first individual whose label contains the value wins, and the break
                    // stops the search.
                    foreach (var individual in individuals)
                    {
                        if (individual.Label.ContainsLocalizedString(val))
                        {
                            value = individual.Uri.OriginalString;
                            break;
                        }
                    }

                    // if field is an OBJECT PROPERTY, match with sharepoint list entries
                    if (value == null)
                    {
                        // This fallback searches list items of the range classes; every exact
                        // title match overwrites value, so the last match wins.
                        Dictionary<string, string> spIndividuals = OntologyContext.Current.FindListItemsOfOwlClass(SPContext.Current.Web, ontology.GetObjectProperty(olf.PropertyUri).Range);
                        foreach (var spIndividual in spIndividuals)
                        {
                            SPListItem spIndividualItem = SPContext.Current.Web.GetListItem(SPContext.Current.Site.MakeFullUrl(spIndividual.Key));
                            if (Convert.ToString(spIndividualItem["Title"]) == val)
                            {
                                value = spIndividual.Key;
                            }
                        }
                    }
                }

                // MULTI COLUMN FIELD
                else if (tgtList.Fields[fieldId] is SPFieldMultiColumn)
                {
                    // A two-slot value: slot 0 gets the cell text and slot 1 stays empty.
                    var linkField = new SPFieldMultiColumnValue(2);
                    linkField[1] = "";
                    linkField[0] = val;
                    value = linkField;
                }

                // BASIC TEXT FIELD
                else
                {
                    value = val;
                }
                // Only the lookup branch can leave value null. A non-empty cell with no match is
                // logged with the row's first-column value, and null is still written.
                if (value == null && !String.IsNullOrEmpty(val))
                {
                    Log(String.Format("FEHLER In Zeile '{0}' keine Übereinstimmung für den Wert '{1}' in Spalte '{2}'.", srcItem[title], val, sourceName));
                }

                // write value into target item property
                tgtItem[targetName] = value;
            }
        }

        /// <summary>
        /// Returns an existing item to overwrite, or a new unsaved one; the caller sets the values
        /// and calls Update.
        /// </summary>
        private SPItem CreateTargetItemFromSourceItem(List<Dictionary<string, string>> srcList, SPList tgtList, Dictionary<string, string> srcItem)
        {
            SPItem tgtItem = null;
            string title = srcItem.Keys.First();

            // instance already exists in list, replace
            if (tgtList.Fields.ContainsField(title))
            {
                foreach (SPItem item in tgtList.Items)
                {
                    object val = (item[title] ?? "");
                    if (val.ToString() == srcItem[title])
                    {
                        Log(String.Format("Überschreibe {0}.", srcItem[title]));
                        return item;
                    }
                }
            }
            // A document library needs a file for each item. A one-byte file named after the
            // first-column value is added to the root folder, and its list item is used.
            if (tgtList is SPDocumentLibrary)
            {
                string filename = srcItem[title];
                byte[] buffer = new byte[1] { 0 };
                Stream empty = new MemoryStream(buffer);
                SPFolder folder = tgtList.RootFolder;
                SPFile file = folder.Files.Add(filename, empty);
                tgtItem = file.ListItemAllFields;
                empty.Close();
            }
            else
            {
                tgtItem = tgtList.AddItem();
            }
            return tgtItem;
        }

        private void CreateFieldMatchingControls()
        {
            // SKIP IF NO FILE IS SELECTED
            if (!CSVUpload.HasFile && srcList == null)
            {
                return;
            }

            Log("Import beginnt...");
            this.ImportSettings.Visible = false;
            this.ColumnMatcher.Visible = true;
            this.Import.Visible = true;

            // load files content
            var parsedFile = srcList ?? this.ParseCSV(CSVUpload.FileContent);

            // source columns
            var sourceItems = ListItemsFromParsedFile(parsedFile);
            // target columns
            var targetItems = OntologyConversionWP.OntoImportWPUC.ListItemsFromSPList(ListSelection.SelectedItem.Text, x => true); // files can match all fields

            Log("Spaltenabgleich erstellen...");

            // create dropdowns with column names
            // min number of drop down pairs so no item is left out 
            int maxControls = Math.Min(sourceItems.Count, targetItems.Count);

            // create matching for columns from left to right
            for (int i = 0; i < maxControls; i++)
            {
                // create dropdowns for source and target columns
                DropDownList selected = this.AddDropDownToPanel(sourceItems, "s", i);
                DropDownList matches = this.AddDropDownToPanel(targetItems, "t", i);

                // find best matching drop down item, by levensthe distance
                matches.SelectedIndex = 0;
                // Pair i preselects source entry i, so pair 0 shows the blank entry and pair i
                // shows column i.
                selected.SelectedIndex = i; // preselect item according to order
                string src = selected.SelectedItem.Text;
                // The strict < keeps the earliest target on ties. For the blank source the
                // distance equals each target's length, so the shortest target text is chosen.
                // These dropdowns are added during Load with stable IDs, so posted choices are
                // applied over these preselections before Import_Click runs.
                int best = Int32.MaxValue;
                for (int j = 0; j < matches.Items.Count; j++)
                { 
                    int levensthein = ComputeLevensteinDistance(src, matches.Items[j].Text);
                    if (levensthein < best)
                    {
                        best = levensthein;
                        matches.SelectedIndex = j;
                    }
                }

                // separate the pairs by a line break
                ColumnMatcher.Controls.Add(new HtmlGenericControl("br"));
            }

            Log("Spaltenabgleich erstellt.");
            Log("Zwischenspeicher erstellen...");

            // dump parsed file to string field for simple roundtrip
            this.parsedCsvFile.Value = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(parsedFile);

            Log("Zwischenspeicher erstellt.");
        }

        /// <summary>
        /// Each entry uses the column name as both text and value. An empty file gives no first
        /// row, so the index throws, and Page_Load's catch logs the error.
        /// </summary>
        private static List<ListItem> ListItemsFromParsedFile(List<Dictionary<string, string>> parsedFile)
        {
            List<ListItem> sourceItems = new List<ListItem>();
            sourceItems.Add(new ListItem(""));
            foreach (var s in parsedFile[0].Keys)
            {
                sourceItems.Add(new ListItem(s, s));
            }
            return sourceItems;
        }

        /// <summary>
        /// Adds a matching dropdown to the target panel
        /// </summary>
        /// <param name="items"></param>
        /// <param name="prefix"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        private DropDownList AddDropDownToPanel(List<ListItem> items, string prefix, int id)
        {
            DropDownList dd = new DropDownList();
            IEnumerable<ListItem> dropDownItems = items.Select(x => new ListItem(x.Text, x.Value));
            dd.Items.AddRange(dropDownItems.ToArray());
            dd.ID = "dropDown_" + prefix + id;
            this.ColumnMatcher.Controls.Add(dd);
            return dd;
        }
        
        /// <summary>
        /// Splits every line at each semicolon, with no special handling of quotes, and reads with
        /// the system default code page. The first line gives the keys, and each later line becomes
        /// one row.
        /// </summary>
        private List<Dictionary<string, string>> ParseCSV(Stream csvFileStream)
        {
            Log("Datei verarbeiten...");

            char[] split = new char[] { ';' };
            List<Dictionary<string, string>> parsedFile = new List<Dictionary<string, string>>();

            string[] fields;
            string line;

            using (StreamReader reader = new StreamReader(csvFileStream, Encoding.Default))
            {
                // read header line                     
                line = reader.ReadLine();
                // A file with no lines gives a null line here; the exception is logged by
                // Page_Load's catch.
                fields = line.Split(split);

                // read second line            
                line = reader.ReadLine();
                // Counts data rows from 1, so the header is not counted.
                int rowNr = 1;

                while (line != null)
                {
                    var csvLine = line.Split(split);
                    var newLine = new Dictionary<string, string>();

                    for (int i = 0; i < fields.Length; i++)
                    {
                        try
                        {
                            // The empty string is written first, so a short line leaves missing
                            // cells as "" when the index throws. Example: header A;B;C and line
                            // x;y give {A:x, B:y, C:""} and an error for row 1. Extra cells are
                            // ignored, and a repeated header name keeps the later cell.
                            newLine[fields[i]] = "";
                            newLine[fields[i]] = csvLine[i];
                        }
                        catch
                        {
                            Log(String.Format("Fehler beim Lesen von Zeile {0}.", rowNr));
                        }
                    }
                    parsedFile.Add(newLine);

                    line = reader.ReadLine();
                    rowNr++;
                }
            }

            Log("Datei verarbeitet.");
            return parsedFile;
        }

        private void Log(string msg)
        {
            // Both parts are HTML-encoded because the result is appended as markup to the label's
            // text.
            string newMsg = String.Format("<p><span>{0}</span> <span>{1}</span></p>", System.Web.HttpUtility.HtmlEncode(DateTime.Now.ToLongTimeString()), System.Web.HttpUtility.HtmlEncode(msg));
            this.UserLog.Text += newMsg;
        }

        /// <summary>
        /// Classic dynamic-programming edit distance: d[i,j] is the number of inserts, deletes or
        /// substitutions that turn the first i characters of s into the first j of t. It is
        /// case-sensitive; for example "Titel" against "Title" gives 2.
        /// </summary>
        private static int ComputeLevensteinDistance(string s, string t)
        {
            int n = s.Length;
            int m = t.Length;
            int[,] d = new int[n + 1, m + 1];

            if (n == 0)
            {
                return m;
            }

            if (m == 0)
            {
                return n;
            }

            // Empty-bodied loops: d[i,0] = i and d[0,j] = j, the cost of deleting or inserting
            // everything.
            for (int i = 0; i <= n; d[i, 0] = i++) ;
            for (int j = 0; j <= m; d[0, j] = j++) ;

            for (int i = 1; i <= n; i++)
            {
                for (int j = 1; j <= m; j++)
                {
                    int cost = (t[j - 1] == s[i - 1]) ? 0 : 1;
                    // Deleting from s, inserting into s, or substituting (free when the characters
                    // are equal), whichever is cheapest.
                    d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + cost);
                }
            }

            return d[n, m];

        }

        /// <summary>
        /// The click only causes the postback; the parsing and dropdowns come from Page_Load.
        /// </summary>
        protected void Upload_Click(object sender, EventArgs e)
        {
            // only dummy event
            Log("Warten auf Benutzer...");
        }

        /// <summary>
        /// Gives the web part's TemplateControl, or null for a null web part.
        /// </summary>
        public static implicit operator TemplateControl(CSVImportWP target)
        {
            if (target != null)
            {
                return target.TemplateControl;
            }
            return null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private Label __BuildControlUploadDescription()
        {
            Label label = new Label();
            UploadDescription = label;
            label.ApplyStyleSheetSkin(this.Page);
            label.ID = "UploadDescription";
            label.Text = "CSV Datei: ";
            label.Width = new Unit(15d, UnitType.Ex);
            return label;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private FileUpload __BuildControlCSVUpload()
        {
            FileUpload upload = new FileUpload();
            CSVUpload = upload;
            upload.ApplyStyleSheetSkin(this.Page);
            upload.ID = "CSVUpload";
            return upload;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private Label __BuildControlListSelectionDescription()
        {
            Label label = new Label();
            ListSelectionDescription = label;
            label.ApplyStyleSheetSkin(this.Page);
            label.ID = "ListSelectionDescription";
            label.Text = "Ziel Liste: ";
            label.Width = new Unit(15d, UnitType.Ex);
            return label;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private DropDownList __BuildControlListSelection()
        {
            DropDownList dropDown = new DropDownList();
            ListSelection = dropDown;
            dropDown.ApplyStyleSheetSkin(this.Page);
            dropDown.ID = "ListSelection";
            return dropDown;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private Button __BuildControlUpload()
        {
            Button button = new Button();
            Upload = button;
            button.ApplyStyleSheetSkin(this.Page);
            button.ID = "Upload";
            button.Text = "Hochladen";
            // Removing before adding keeps a single Upload_Click subscription.
            button.Click -= new EventHandler(Upload_Click);
            button.Click += new EventHandler(Upload_Click);
            return button;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private Panel __BuildControlImportSettings()
        {
            Panel panel = new Panel();
            ImportSettings = panel;
            panel.ApplyStyleSheetSkin(this.Page);
            panel.ID = "ImportSettings";
            IParserAccessor parser = panel;
            // The literal controls carry the whitespace and line breaks between the form fields.
            parser.AddParsedSubObject(new LiteralControl("\r\n                "));
            Label uploadDescription = __BuildControlUploadDescription();
            parser.AddParsedSubObject(uploadDescription);
            parser.AddParsedSubObject(new LiteralControl("\r\n                "));
            FileUpload csvUpload = __BuildControlCSVUpload();
            parser.AddParsedSubObject(csvUpload);
            parser.AddParsedSubObject(new LiteralControl("<br />\r\n                "));
            Label listSelectionDescription = __BuildControlListSelectionDescription();
            parser.AddParsedSubObject(listSelectionDescription);
            parser.AddParsedSubObject(new LiteralControl("\r\n                "));
            DropDownList listSelection = __BuildControlListSelection();
            parser.AddParsedSubObject(listSelection);
            parser.AddParsedSubObject(new LiteralControl("<br />\r\n                "));
            Button upload = __BuildControlUpload();
            parser.AddParsedSubObject(upload);
            parser.AddParsedSubObject(new LiteralControl(" \r\n            "));
            return panel;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private Panel __BuildControlColumnMatcher()
        {
            Panel panel = new Panel();
            ColumnMatcher = panel;
            panel.ApplyStyleSheetSkin(this.Page);
            panel.ID = "ColumnMatcher";
            // Hidden until CreateFieldMatchingControls has data to match.
            panel.Visible = false;
            IParserAccessor parser = panel;
            parser.AddParsedSubObject(new LiteralControl("                                \r\n            "));
            return panel;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private Button __BuildControlImport()
        {
            Button button = new Button();
            Import = button;
            button.ApplyStyleSheetSkin(this.Page);
            button.ID = "Import";
            button.Text = "Importieren";
            button.CssClass = "ms-long";
            // Shown together with ColumnMatcher, so an import can only start once pairs exist.
            button.Visible = false;
            // Removing before adding keeps a single Import_Click subscription.
            button.Click -= new EventHandler(Import_Click);
            button.Click += new EventHandler(Import_Click);
            return button;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private Label __BuildControlLogDescription()
        {
            Label label = new Label();
            LogDescription = label;
            label.ApplyStyleSheetSkin(this.Page);
            label.ID = "LogDescription";
            label.Text = "Log:";
            return label;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private Label __BuildControlUserLog()
        {
            Label label = new Label();
            UserLog = label;
            label.ApplyStyleSheetSkin(this.Page);
            label.ID = "UserLog";
            label.Width = new Unit(100d, UnitType.Ex);
            label.BackColor = System.Drawing.Color.Silver;
            label.BorderColor = System.Drawing.Color.FromArgb(102, 102, 102);
            label.BorderStyle = BorderStyle.Dotted;
            label.BorderWidth = new Unit(1d, UnitType.Pixel);
            return label;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private HiddenField __BuildControlparsedCsvFile()
        {
            HiddenField field = new HiddenField();
            parsedCsvFile = field;
            field.ID = "parsedCsvFile";
            return field;
        }

        /// <summary>
        /// Lays out a one-row table: the settings panel, the matcher and the import button on the
        /// left, the log on the right. The hidden field follows the table.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private void __BuildControlTree(CSVImportWP __ctrl)
        {
            IParserAccessor parser = __ctrl;
            parser.AddParsedSubObject(new LiteralControl("\r\n\r\n<table>\r\n    <tr>\r\n        <td>\r\n            "));
            Panel importSettings = __BuildControlImportSettings();
            parser.AddParsedSubObject(importSettings);
            parser.AddParsedSubObject(new LiteralControl("                  \r\n            "));
            Panel columnMatcher = __BuildControlColumnMatcher();
            parser.AddParsedSubObject(columnMatcher);
            parser.AddParsedSubObject(new LiteralControl("  \r\n            "));
            Button import = __BuildControlImport();
            parser.AddParsedSubObject(import);
            parser.AddParsedSubObject(new LiteralControl("   \r\n        </td>\r\n        <td>\r\n            "));
            Label logDescription = __BuildControlLogDescription();
            parser.AddParsedSubObject(logDescription);
            parser.AddParsedSubObject(new LiteralControl("<br />\r\n            "));
            Label userLog = __BuildControlUserLog();
            parser.AddParsedSubObject(userLog);
            parser.AddParsedSubObject(new LiteralControl("\r\n        </td>\r\n    </tr>\r\n</table>\r\n"));
            HiddenField csvFile = __BuildControlparsedCsvFile();
            parser.AddParsedSubObject(csvFile);
            parser.AddParsedSubObject(new LiteralControl("\r\n\r\n"));
        }

        private void InitializeControl()
        {
            __BuildControlTree(this);
            // Page_Load is wired here rather than by name, so it runs as this web part's own Load
            // event.
            this.Load += new EventHandler(Page_Load);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual object Eval(string expression)
        {
            // Evaluates against the page's current data item.
            return DataBinder.Eval(this.Page.GetDataItem(), expression);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual string Eval(string expression, string format)
        {
            return DataBinder.Eval(this.Page.GetDataItem(), expression, format);
        }
    }
}
