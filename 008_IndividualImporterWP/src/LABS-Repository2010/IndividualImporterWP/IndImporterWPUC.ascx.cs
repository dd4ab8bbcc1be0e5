/*
 * Lets a user pick an XML file from the "OntologyXMLFiles" list, choose one of its classes and add
 * individuals to that class, writing the result back into the same file. Page_Load fills the file
 * dropdown, and selecting a file loads it and fills ListBoxClasses through
 * IndividualImporter.GetClasses. addButton_Click loads the selected file again and passes class,
 * text and an optional delimiter to IndividualImporter.CreateNodesXml. It then saves the document
 * over the file and reports the added and duplicate counts. errorLabel is the shared status line,
 * and most handlers clear it.
 */
using System;
using System.IO;
using System.Xml;
using System.Web.UI;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace ZALNEVIO.Labs.ProjektRepository.Ontology.IndividualImporterWP
{
    public partial class IndividualImporterWPUserControl : UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // A non-empty dropdown means it was filled on an earlier request, so it is not rebuilt
            // and the user's selection stays.
            if (DropDownListFiles.Items.Count > 0)
            {
                return;
            }
            // The blank first entry stands for "no file"; DropDownListFiles_SelectedIndexChanged
            // clears the class list when it is chosen.
            DropDownListFiles.Items.Add("");

            string filename;
            SPList lb = SPContext.Current.Web.Lists["OntologyXMLFiles"];
            foreach (SPListItem item in lb.Items)
            {
                filename = item.File.Name;
                // The shown text is the file name and the value is the file's UniqueId string,
                // which both handlers turn back into a Guid.
                DropDownListFiles.Items.Add(new System.Web.UI.WebControls.ListItem(filename, item.File.UniqueId.ToString()));
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {

        }

        protected void addButton_Click(object sender, EventArgs e)
        {
            string individuals = TextBoxIndividuals.Text;

            // An empty class list means no file's classes have been loaded yet.
            if (ListBoxClasses.Items.Count < 1)
            {
                errorLabel.Style.Value = "color:red;";
                errorLabel.Text = "Bitte eine Datei auswählen";
                return;
            }
            if (ListBoxClasses.SelectedItem == null)
            {
                errorLabel.Style.Value = "color:red;";
                errorLabel.Text = "Bitte eine Klasse auswählen";
                return;
            }


            // lade Datei
            var className = ListBoxClasses.SelectedItem.ToString();
            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources referenced by the document, such as DTDs, are
            // not fetched while loading.
            doc.XmlResolver = null;
            string selectedFileId = DropDownListFiles.SelectedValue;
            // The file is read again here, so the import runs on its current content rather than
            // on the copy that filled the class list.
            SPFile selectedFile = SPContext.Current.Web.GetFile(new Guid(selectedFileId));
            using (Stream stream = selectedFile.OpenBinaryStream())
                doc.Load(stream);

            int countAdded=0;
            int countDouble=0;

            // With labels checked, option 0 splits with a tab and option 1 with the text in
            // TextBoxTrennzeichen. With labels unchecked, the overload without a delimiter is
            // used. If labels are checked but no option is selected, no import runs, and the
            // unchanged document is still saved with "0" reported.
            if (CheckBoxLabels.Checked == true)
            {

                if (RadioButtonListTrennzeichen.SelectedIndex == 0)
                {
                    // Tabulator
                    string delim = "\t";
                    try
                    {
                        IndividualImporter importer = new IndividualImporter(doc);
                        importer.CreateNodesXml(className, individuals, delim);
                        countAdded = importer.GetCountAddedIndividuals();
                        countDouble = importer.GetCountDoubleIndividuals();
                    }
                    catch (IndividualImporterException)
                    {
                        errorLabel.Style.Value = "color:red;";
                        errorLabel.Text = "Individuals konnten nicht hinzugefügt werden.";
                        return;
                    }

                }
                else if (RadioButtonListTrennzeichen.SelectedIndex == 1)
                {
                    
                    string delim = TextBoxTrennzeichen.Text;
                    try
                    {
                        IndividualImporter importer = new IndividualImporter(doc);
                        importer.CreateNodesXml(className, individuals, delim);
                        countAdded = importer.GetCountAddedIndividuals();
                        countDouble = importer.GetCountDoubleIndividuals();
                    }
                    catch(IndividualImporterException)
                    {
                        errorLabel.Style.Value = "color:red;";
                        errorLabel.Text = "Individuals konnten nicht hinzugefügt werden.";
                        return;
                    }
                }
            }
            else
            {
                try
                {
                    IndividualImporter importer = new IndividualImporter(doc);
                    importer.CreateNodesXml(className, individuals);
                    countAdded = importer.GetCountAddedIndividuals();
                    countDouble = importer.GetCountDoubleIndividuals();
                }
                catch(IndividualImporterException)
                {
                    errorLabel.Style.Value = "color:red;";
                    errorLabel.Text = "Individuals konnten nicht hinzugefügt werden.";
                    return;
                }
                
            }
            // write to file 
            MemoryStream mem = new MemoryStream();
            doc.Save(mem);
            // Save leaves the stream position at its end, so it is reset so that SaveBinary gets
            // the content from the start.
            mem.Position = 0;
            selectedFile.SaveBinary(mem);
            mem.Close();
            
            
            // The input is cleared only after the file has been saved.
            TextBoxIndividuals.Text = "";
            errorLabel.Text = countAdded + " Individuals wurde/n hinzugefügt";
            // For example, 5 added and 2 duplicates give two lines joined by "<br/>", one per
            // count.
            if (countDouble > 0)
            {
                errorLabel.Text = errorLabel.Text + "<br/>" + countDouble + 
                    " Individuals war/en bereits in der Datei vorhanden und wurden nicht hinzugefügt";
            }
            errorLabel.Style.Value = "color:black;";
        }

        protected void TextBoxindividuals_TextChanged(object sender, EventArgs e)
        {
            errorLabel.Text = "";
        }

        protected void CheckBoxLabels_CheckedChanged(object sender, EventArgs e)
        {
            errorLabel.Text = "";
            // Checking enables only the option list; TextBoxTrennzeichen stays disabled until
            // option 1 is picked. Unchecking disables both.
            if (CheckBoxLabels.Checked)
            {
                RadioButtonListTrennzeichen.Enabled = true;
            }
            else
            {
                RadioButtonListTrennzeichen.Enabled = false;
                TextBoxTrennzeichen.Enabled = false;
            }
        }

        protected void TextBoxTrennzeichen_TextChanged(object sender, EventArgs e)
        {

        }

        protected void RadioButtonListTrennzeichen_SelectedIndexChanged(object sender, EventArgs e)
        {
            errorLabel.Text = "";
            if (RadioButtonListTrennzeichen.SelectedIndex == 1)
            {
                TextBoxTrennzeichen.Enabled = true;
            }
            else
            {
                TextBoxTrennzeichen.Enabled = false;
            }
        }

        protected void DropDownListFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            errorLabel.Text = "";
            // Choosing the blank entry empties the class list, so addButton_Click then stops at
            // its file check.
            if (DropDownListFiles.SelectedValue == null || DropDownListFiles.SelectedValue == "")
            {
                ListBoxClasses.Items.Clear();
                return;
            }
            
            SPFile selectedFile = SPContext.Current.Web.GetFile(new Guid(DropDownListFiles.SelectedValue));
            Stream str = selectedFile.OpenBinaryStream();

            
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // On an XmlException the class list keeps the classes of the previously selected file.
            try
            {
                doc.Load(str);
            }
            catch (XmlException)
            {
                errorLabel.Text = "Die Datei kann nicht geladen werden.";
                errorLabel.Style.Value = "color:red;";
                return;
            }
            finally
            {
                // The stream is closed in finally, whether loading succeeds or throws.
                str.Close();
            }

            string[] classNames;
            try
            {
                // If GetClasses throws, the message says the file has no valid classes, and the
                // old list again stays.
                classNames = IndividualImporter.GetClasses(doc);
            }
            catch (IndividualImporterException)
            {
                errorLabel.Style.Value = "color:red;";
                errorLabel.Text = "Die Datei enthält keine gültigen Klassen";
                return;
            }
            

            // The list is replaced only after classes were read successfully.
            ListBoxClasses.Items.Clear();
            for (int i = 0; i < classNames.Length; i++)
            {
                ListBoxClasses.Items.Add(classNames[i]);
            }
        }

        protected void DropDownListFiles_TextChanged(object sender, EventArgs e)
        {

        }

        protected void ListBoxClasses_SelectedIndexChanged(object sender, EventArgs e)
        {
            errorLabel.Text = "";
            // The individuals box becomes usable only once a class has been selected.
            TextBoxIndividuals.Enabled = true;
        }

        protected void TextBoxTrennzeichen_Disposed(object sender, EventArgs e)
        {

        }



    }




 }
