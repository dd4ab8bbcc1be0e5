/*
 * Runs as a SharePoint user control that shows the files of the web's OntologyXMLFiles folder as
 * radio buttons and turns the chosen ontology into SharePoint structures. Button1 builds a
 * managed-metadata group with a Classes term set that mirrors the ontology's class hierarchy.
 * Button3 fills the data-property and object-property check box lists and stores the selected file
 * index in the OntologyId hidden field. Button2 reads that index back and creates or extends a
 * document library with one field per checked property and a view named after the ontology. Files
 * are found only by their position in the folder, so the radio list order must match the folder's
 * file order across postbacks, and Button3 must run before Button2.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Taxonomy;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web;
using ZALNEVIO.Labs.ProjectRepository.Owl2DotNet;
using System.Xml;
using ZALNEVIO.Labs.ProjectRepository.OntologyFeature.TaxonomyCreatorWP;

namespace ZALNEVIO.Labs.ProjectRepository.OntologyFeature.TaxonomyCreatorWP
{
    public partial class TaxonomyCreatorWPUC : UserControl
    {
        #region Propertys
        /// <summary>
        /// Read once when the control is constructed; every handler opens and disposes its own
        /// SPWeb from this site.
        /// </summary>
        private readonly SPSite spSite = SPContext.Current.Site; //Hole die aktuelle Website Collection
        private HashSet<string> selectedObjectProperties = new HashSet<string>();
        private HashSet<string> selectedDataProperties = new HashSet<string>();
        /// <summary>
        /// Holds the URIs of classes whose subclasses have already been added. It is recreated for
        /// each taxonomy build, and stops the recursion from expanding a class twice or looping on
        /// a cyclic hierarchy.
        /// </summary>
        private HashSet<string> processedClasses;
        #endregion
        #region Event Handling
        /// <summary>
        /// Runs on every request, postbacks included, so the radio list has to keep its items and
        /// selection from view state.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            this.EnableViewState = true;
            CreateOntologyRadioButtons();
        }
        /// <summary>
        /// Creates the ontology radio buttons.
        /// </summary>
        private void CreateOntologyRadioButtons()
        {
            // On postbacks the items come back from view state before Load. Rebuilding them here
            // would add duplicates and lose the selection the click handlers rely on.
            if (OntologyRadioButtonList.Items.Count > 0)
            {
                return;
            }
            SPWeb web = spSite.OpenWeb(); //Öffne die aktuelle Website der Site Collection (/ --> RootWeb)
            // A failure raised as SPException is swallowed, and the list keeps whatever items were
            // added before it. The web opened above is disposed in finally either way.
            try
            {
                SPFolder ontologyXmlFiles = web.Folders["OntologyXMLFiles"]; //Die Ontology XML Dateien sind im Ordner "OntologyXMLFiles", im RootWeb enthalten (Documents --> OntologyXMLFiles)
                foreach (SPFile spOntologyFile in ontologyXmlFiles.Files)
                {

                    // The file name is both text and value. The handlers map SelectedIndex back to
                    // spFolder.Files by position, not by name.
                    OntologyRadioButtonList.Items.Add(spOntologyFile.Name);
                }
            }
            catch (SPException)
            {
            }
            finally
            {
                web.Dispose();
            }
        }
        /// <summary>
        /// Erstellt aus den Klassen der Ontology ein TermSet "Classes" in der Taxonomie
        /// </summary>
        /// <param name="ontology">the ontology whose classes are used</param>
        /// <param name="ontologyGuid">the id of the ontology file</param>
        /// <returns>the term set holding the classes</returns>
        private TermSet CreateTaxonomyFromClasses(IOntology ontology, Guid ontologyGuid)
        {
            TaxonomySession session = new TaxonomySession(spSite); //Erstelle eine Taxonomie Session für die aktuelle Site Collection, die auf unserem Termstore liegt

            // Only the first term store of the session is used.
            TermStore termStore = session.TermStores[0]; //Hole den Termstore (Resultat muss immer 1 sein (DefaultTermStore))

            #region Checken ob es die benötigte TermGroup in der Taxonomy schon gibt. Falls nicht wird sie erstellt
            TermSet setClasses = null;
            // The group is named after the ontology label. If it already exists, its Classes term
            // set is returned unchanged, so a second run never adds classes that changed in the
            // ontology.
            if (termStore.Groups.Count(x => x.Name == ontology.Label.ToString()) == 0)
            {
                termStore.CreateGroup(ontology.Label.ToString());
                setClasses = termStore.Groups[ontology.Label.ToString()].CreateTermSet("Classes"); //Erstelle in der neu erhaltenen Ontology Group das TermSet "Classes"
            }
            else
            {
                setClasses = termStore.Groups[ontology.Label.ToString()].TermSets["Classes"];
                return setClasses; //Die Klassen stehen schon im TermSet
            }
            #endregion
            #region Füge die Unterklassen der Root Klasse als Terms hinzu
            // Reset for each build, so classes expanded in an earlier run are not skipped now.
            processedClasses = new HashSet<string>();
            // The root class itself gets no term; its direct subclasses become the top-level terms
            // of the set.
            AddChildrenToTerm(setClasses, ontology.Thing, ontologyGuid);
            #endregion

            // Created groups, term sets and terms are only persisted by CommitAll. The
            // early-return branch changes nothing and therefore commits nothing.
            termStore.CommitAll(); //Termstore wird persisteiert, damit sind die Felder zugänglich für andere User

            return setClasses;
        }
        /// <summary>
        /// Walks the hierarchy depth-first and accepts a TermSetItem, so the same code adds terms
        /// under the term set and under terms. The check guards c, not subClass. If class D has
        /// parents B and C, both B and C get a term D, but D's own subclasses appear only under
        /// whichever D term is visited first.
        /// </summary>
        private void AddChildrenToTerm(TermSetItem t, IClass c, Guid ontologyGuid)
        {
            if (!processedClasses.Contains(c.Uri.OriginalString))
            {
                processedClasses.Add(c.Uri.OriginalString);
                foreach (IClass subClass in c.SubClasses)
                {
                    // The default label uses the current UI culture's text and LCID.
                    Term newTerm = t.CreateTerm(subClass.Label[System.Globalization.CultureInfo.CurrentCulture], System.Globalization.CultureInfo.CurrentCulture.LCID);
                    foreach (System.Globalization.CultureInfo cultureInfo in subClass.Label)
                    {
                        System.Globalization.CultureInfo actualCultureInfo = null;
                        try
                        {
                            // CreateSpecificCulture turns a neutral culture such as "de" into a
                            // specific one with its own LCID. Names it cannot resolve throw
                            // ArgumentException, and that label is skipped.
                            actualCultureInfo = System.Globalization.CultureInfo.CreateSpecificCulture(cultureInfo.Name);
                            // The current culture is skipped because the term's default label
                            // already holds that text.
                            if (actualCultureInfo.LCID != System.Globalization.CultureInfo.CurrentCulture.LCID)
                            {
                                newTerm.CreateLabel(subClass.Label[cultureInfo], actualCultureInfo.LCID, false);
                            }
                        }
                        catch (ArgumentException )
                        {
                        }
                    }

                    // These properties link each term back to its ontology class URI and to the
                    // UniqueId of the ontology file.
                    newTerm.SetCustomProperty("ontology::uri", subClass.Uri.OriginalString);
                    newTerm.SetCustomProperty("ontology::guid", ontologyGuid.ToString());
                    AddChildrenToTerm(newTerm, subClass, ontologyGuid);

                }
            }
        }


        /// <summary>
        /// Loads taxonomy data from the ontology
        /// </summary>
        /// <param name="sender">the event sender object</param>
        /// <param name="e">the event data</param>
        protected void Button1_Click(object sender, EventArgs e)
        {
            if (OntologyRadioButtonList.SelectedIndex != -1)
            {
                using (SPWeb web = spSite.OpenWeb())
                {
                    SPFolder spFolder = web.Folders["OntologyXMLFiles"];

                    // The selected file's UniqueId serves twice: as the key for loading the
                    // ontology and as the id stored on every created term.
                    CreateTaxonomyFromClasses(OntologyContext.Current.GetOntology(spFolder.Files[OntologyRadioButtonList.SelectedIndex].UniqueId), spFolder.Files[OntologyRadioButtonList.SelectedIndex].UniqueId);
                }
            }
        }



        #endregion
        protected void Button3_Click(object sender, EventArgs e)
        {
            if (OntologyRadioButtonList.SelectedIndex != -1)
            {
                using (SPWeb web = spSite.OpenWeb())
                {
                    SPFolder spFolder = web.Folders["OntologyXMLFiles"];
                    // Shows the chosen file name; the ontology itself comes from OntologyContext
                    // by the file's UniqueId.
                    OntologyName.Text = spFolder.Files[OntologyRadioButtonList.SelectedIndex].Name;
                    ListProptertiesFromOntology(OntologyContext.Current.GetOntology(spFolder.Files[OntologyRadioButtonList.SelectedIndex].UniqueId));
                }

                // Kept in a hidden field because Button2 fires on a later postback. Invariant
                // culture matches the int.Parse in Button2.
                OntologyId.Value = OntologyRadioButtonList.SelectedIndex.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        private void ListProptertiesFromOntology(IOntology ontology)
        {
            // Cleared first so loading another ontology does not add to the previous one's
            // properties.
            DataPropertyCheckBoxList.Items.Clear();
            ObjectPropertyCheckBoxList.Items.Clear();

            foreach (IDataProperty singleDataProperty in ontology.DataProperties)
            {
                // The value is the property URI string, which CreateLibraryViewFromProperties
                // turns back into a Uri to look up the property.
                var listItem = new ListItem(singleDataProperty.Label.ToString(), singleDataProperty.Uri.OriginalString);
                // Preselected, so every property is included unless the user unchecks it.
                listItem.Selected = true;
                DataPropertyCheckBoxList.Items.Add(listItem);
            }

            foreach (IObjectProperty singleObjectProperty in ontology.ObjectProperties)
            {
                var listItem = new ListItem(singleObjectProperty.Label.ToString(), singleObjectProperty.Uri.OriginalString);
                listItem.Selected = true;
                ObjectPropertyCheckBoxList.Items.Add(listItem);
            }

            // Suggests the ontology label as the title of the library to create or reuse.
            TextBox1.Text = ontology.Label.ToString();
        }

        protected void Button2_Click(object sender, EventArgs e)
        {
            using (SPWeb web = spSite.OpenWeb())
            {
                SPFolder spFolder = web.Folders["OntologyXMLFiles"];


                // int.Parse throws if OntologyId is still empty, which is the case when Button3
                // has not run on this page.
                IOntology ontology =
                    OntologyContext.Current.GetOntology(spFolder.Files[int.Parse(OntologyId.Value, System.Globalization.CultureInfo.InvariantCulture)].UniqueId);
                CreateLibraryViewFromProperties(ontology,
                    spFolder.Files[int.Parse(OntologyId.Value, System.Globalization.CultureInfo.InvariantCulture)].UniqueId);
            }
        }

        private void CreateLibraryViewFromProperties(IOntology ontology, Guid ontologyGuid)
        {
            using (SPWeb web = spSite.OpenWeb())
            {
                // An existing list with the title in TextBox1 is reused; otherwise a new document
                // library is created under that title.
                SPList newList = web.Lists.TryGetList(TextBox1.Text);

                Guid returnGuid;
                if (newList == null)
                {
                    returnGuid = web.Lists.Add(TextBox1.Text, "Document library based on ontology: " + ontology.Label, SPListTemplateType.DocumentLibrary);
                    newList = web.Lists[returnGuid];
                }


                // The old ontology view is removed so it can be recreated with the current fields.
                // Breaking out right after Delete avoids enumerating a collection that has just
                // changed.
                foreach (SPView spView in newList.Views)
                {
                    if (spView.Title == "ontology::" + ontology.Label)
                    {
                        newList.Views.Delete(newList.Views["ontology::" + ontology.Label].ID);
                        break;
                    }
                }

                // Stores the ontology file id in the root folder property bag; it is persisted by
                // RootFolder.Update at the end.
                newList.RootFolder.Properties["ontology::fileUri"] = ontologyGuid.ToString();
                SPView defaultView = newList.DefaultView; //Jeder Zugriff auf DefaultView liefert ein neues Objekt
                // The new view's columns start as the default view's columns, and each added field
                // is appended below.
                StringCollection sc = defaultView.ViewFields.ToStringCollection();

                #region Handling DataPropertys
                var dataProperties = from x in DataPropertyCheckBoxList.Items.OfType<ListItem>() where (x.Selected == true) select x.Value;

                foreach (string s in dataProperties)
                {
                    IDataProperty dataProperty = ontology.GetDataProperty(new Uri(s));
                    // Every field gets the static internal name OntologyData and the property
                    // label as display name. The label is then used to fetch the new field and
                    // cast it to OntologyDataField.
                    string FieldsToAdd = GetCreateFieldAsXml(Guid.NewGuid(), dataProperty.Label.ToString(), false, "OntologyData", "OntologyData");
                    newList.Fields.AddFieldAsXml(FieldsToAdd);
                    OntologyDataField dataPropertyField = (OntologyDataField)(newList.Fields[dataProperty.Label.ToString()]);
                    dataPropertyField.OntologyGuid = ontologyGuid;
                    dataPropertyField.PropertyUri = dataProperty.Uri;
                    defaultView.ViewFields.Add(dataPropertyField);
                    sc.Add(dataProperty.Label.ToString());
                    // The ontology id, property URI and Required flag only take effect through the
                    // Update call.
                    dataPropertyField.Required = false;
                    dataPropertyField.Update();
                }
                #endregion

                #region Handling ObjectPropertys
                var objectProperties = from x in ObjectPropertyCheckBoxList.Items.OfType<ListItem>() where (x.Selected == true) select x.Value;

                foreach (string s in objectProperties)
                {
                    IObjectProperty objectProperty = ontology.GetObjectProperty(new Uri(s));
                    string FieldsToAdd = GetCreateFieldAsXml(Guid.NewGuid(), objectProperty.Label.ToString(), false, "OntologyLookup",
                        "OntologyLookup");
                    newList.Fields.AddFieldAsXml(FieldsToAdd);
                    OntologyLookupField ontologyLookupField = (OntologyLookupField)(newList.Fields[objectProperty.Label.ToString()]);
                    ontologyLookupField.OntologyGuid = ontologyGuid;
                    ontologyLookupField.PropertyUri = objectProperty.Uri;
                    ontologyLookupField.Required = false;
                    // The flag test masks out the Functional bit. For example,
                    // Functional|Transitive ANDed with Functional equals Functional, so
                    // MultiSelect is false; a property without that bit allows several values.
                    if ((objectProperty.Characteristics & ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.PropertyCharacteristics.Functional) == ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.PropertyCharacteristics.Functional)
                    {
                        ontologyLookupField.MultiSelect = false;
                    }
                    else
                    {
                        ontologyLookupField.MultiSelect = true;
                    }
                    defaultView.ViewFields.Add(ontologyLookupField);
                    sc.Add(objectProperty.Label.ToString());
                    ontologyLookupField.Update();

                }

                #endregion

                if (CbxAddTypeRelation.Checked) //Checks if the  checkboy "Add Type-Relation" is checked 

                {
                    // Builds the Classes term set, or reuses it if the group already exists, so
                    // the field below can be bound to it.
                    TermSet taxonomyTermSet = CreateTaxonomyFromClasses(ontology, ontologyGuid); //Creates and gets the taxonomy

                    //Create the taxonomy field
                    TaxonomyField metaDataFieldTaxonomy = (TaxonomyField)newList.Fields.CreateNewField("TaxonomyFieldType", "rdf:type");
                    // The field is bound through term store id, group name and term set id, and
                    // allows one value only.
                    metaDataFieldTaxonomy.SspId = taxonomyTermSet.TermStore.Id;
                    metaDataFieldTaxonomy.Group = taxonomyTermSet.Group.Name;
                    metaDataFieldTaxonomy.TermSetId = taxonomyTermSet.Id;
                    metaDataFieldTaxonomy.AllowMultipleValues = false;
                    metaDataFieldTaxonomy.Title = "rdf:type";

                    newList.Fields.Add(metaDataFieldTaxonomy);
                    sc.Add("rdf:type");
                }

                // Copies query, row limit and paging from the default view; false keeps the new
                // view from becoming the default.
                newList.Views.Add("ontology::" + ontology.Label, sc, defaultView.Query, defaultView.RowLimit, defaultView.Paged, false);
                web.Update();
                newList.Update(); //Alle änderungen die durch die Methode gemacht wurden verlieren ihre Gültigket beim verlassen dieser Methode, deshalb muss die Liste noch manuell mit der neuen geupdated werden.
                newList.RootFolder.Update();
                defaultView.Update();
            }
        }

        /// <summary>
        /// Builds a single Field element holding the given id, type, internal name, display name
        /// and Required flag. The element is never appended to the document, but OuterXml still
        /// serializes it.
        /// </summary>
        internal string GetCreateFieldAsXml(Guid oId, string strDisplayName, Boolean Required, string strFieldType, string strFieldName)
        {
            XmlDocument objXmlDocument = new XmlDocument();

            XmlElement objXmlElem_Field = objXmlDocument.CreateElement("Field");

            objXmlElem_Field.SetAttribute("ID", oId.ToString());
            objXmlElem_Field.SetAttribute("Type", strFieldType);
            objXmlElem_Field.SetAttribute("Name", strFieldName);
            objXmlElem_Field.SetAttribute("DisplayName", strDisplayName);
            // bool.ToString gives "False", and upper-casing turns it into "FALSE", the form
            // written into the XML.
            objXmlElem_Field.SetAttribute("Required", Required.ToString(System.Globalization.CultureInfo.InvariantCulture).ToUpper(System.Globalization.CultureInfo.InvariantCulture));



            return objXmlElem_Field.OuterXml;
        }
    }

}
