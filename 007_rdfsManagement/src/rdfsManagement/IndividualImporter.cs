using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace ZALNEVIO.Labs.ProjektRepository.Ontology
{
     public class IndividualImporter
    {
        private XmlDocument xmlDoc;
        private String ontology_url;
        private String file;
        private String logFile;
        private int countAddedIndividuals, countDoubleIndividuals;

        /// <summary>
        /// This is the live document, so changes made through it affect later CreateNodes calls.
        /// </summary>
        public XmlDocument XmlDoc
        {
            get { return xmlDoc; }

        }

        public String GetFile()
        {
            return file;
        }


        public int GetCountAddedIndividuals()
        {
            return this.countAddedIndividuals;
        }

        public int GetCountDoubleIndividuals()
        {
            return this.countDoubleIndividuals;
        }

       public static String getClass(XmlNode node)
        {
            String temp;
            XmlAttributeCollection att= node.Attributes;
            if (att == null || att.Count == 0) return null;
            temp = ((XmlElement)node).GetAttribute("rdf:about");
            if (temp.Contains("#"))
            {
                temp = temp.Split('#')[1];
            }
            return temp;
        }

        public IndividualImporter(XmlDocument xmlIn)
        {
            xmlDoc = xmlIn;
            XmlNodeList xmlResources = xmlDoc.GetElementsByTagName("owl:Ontology");
            
            // Construction requires exactly one owl:Ontology element with a non-blank rdf:about
            // and at least one owl:Class element. Otherwise it throws IndividualImporterException.
            if (xmlResources.Count == 0 || xmlResources == null)
            {
                throw new IndividualImporterException("missing 'owl:Ontology'-element");
            }
            else if (xmlResources.Count > 1)
            {
                throw new IndividualImporterException("multiple 'owl:Ontology'-elements");
            }
            else if(xmlDoc.GetElementsByTagName("owl:Class").Count ==0 || xmlDoc.GetElementsByTagName("owl:Class")==null)
            {
                throw new IndividualImporterException("There aren't any classes in given xmlDocument");
            }
            else
            {
                XmlNode node = xmlResources[0];
                //Acess to internal attribute rdf:about
                XmlAttributeCollection attributeCollection = node.Attributes;
                try
                {
                    // GetNamedItem returns null when rdf:about is absent, so reading Value throws
                    // NullReferenceException. The catch below turns that into the "missing"
                    // message. The "empty" exception is not caught there and propagates as is.
                    if (attributeCollection.GetNamedItem("rdf:about").Value.IsNullOrWhiteSpace())
                    {
                        throw new IndividualImporterException("'rdf:about'-attribute is empty");
                    }
                 }
                catch (NullReferenceException)
                {
                    throw new IndividualImporterException("'rdf:about'-attribute is missing for 'owl:ontologoy'-element");
                }
                ontology_url = attributeCollection.GetNamedItem("rdf:about").Value;
                String[] split = ontology_url.Split('/');
                String ontologyName = split[split.Length - 1];
                logFile = DateTime.Now.ToString("yyyy-MM-dd") +"_"+ ontologyName + ".log";
            }
        }

       /// <summary>
       /// Loads the file at path s and applies the same checks as the XmlDocument constructor. XML
       /// parse errors from Load propagate unchanged.
       /// </summary>
       public IndividualImporter(String s)
        {
            this.xmlDoc = new XmlDocument();
            // With no resolver, Load fetches no external DTD or entity referenced by the file.
            this.xmlDoc.XmlResolver = null;
            this.file = s;
            this.xmlDoc.Load(file);

            XmlNodeList xmlResources = xmlDoc.GetElementsByTagName("owl:Ontology");
                      
            if (xmlResources.Count == 0 || xmlResources == null)
            {
                throw new IndividualImporterException("missing 'owl:Ontology'-element");
            }
            else if (xmlResources.Count >1)
            {
                throw new IndividualImporterException("multiple 'owl:Ontology'-elements");
            }
            else if (xmlDoc.GetElementsByTagName("owl:Class").Count == 0 || xmlDoc.GetElementsByTagName("owl:Class") == null)
            {
                throw new IndividualImporterException("There aren't any classes in given xmlDocument");
            }
            else
            {
                XmlNode node = xmlResources[0];
                //Acess to internal attribute rdf:about
                XmlAttributeCollection attributeCollection = node.Attributes;
                try
                {
                   if (attributeCollection.GetNamedItem("rdf:about").Value.IsNullOrWhiteSpace())
                    {
                     throw new IndividualImporterException("'rdf:about'-attribute is empty");
                    }
                }
                catch (NullReferenceException)
                {
                 throw new IndividualImporterException("'rdf:about'-attribute is missing for 'owl:ontologoy'-element");
                }
                ontology_url = attributeCollection.GetNamedItem("rdf:about").Value;
                String[] split = ontology_url.Split('/');
                String ontologyName = split[split.Length - 1];
                logFile = DateTime.Now.ToString("yyyy-MM-dd")+"_" + ontologyName + ".log";
            }
        }

        public  void CreateNodes(String classStr, String individualsStr, String saveFile)
        {
            this.CreateNodes( classStr, individualsStr, null, saveFile);
        }

        /// <summary>
        /// Adds one owl:NamedIndividual of classStr per input line, logs names already present and
        /// saves to saveFile. It does not check that classStr exists as a class; only the static
        /// file overload does. Counters are reset on every call.
        /// </summary>
        public void CreateNodes(String classStr, String individualsStr, String trennzeichen, String saveFile)
        {

            this.countAddedIndividuals = 0;

            this.countDoubleIndividuals = 0;
            if (classStr.IsNullOrWhiteSpace()) throw new IndividualImporterException("No class is given.");

            // Splitting on '\r' and '\n' separately turns "\r\n" into an empty entry between the
            // two. Empty entries are skipped below, but whitespace-only lines are not and become
            // individuals.
            String[] individual = individualsStr.Split(new char[] { '\r', '\n' });
            XmlNodeList xmlResources = this.xmlDoc.GetElementsByTagName("owl:NamedIndividual");
            List<String> list = new List<String>();


            for (int j = 0; j < individual.Length; j++)
            {
                bool check = false;
                String inputStr = individual[j];

                if (!String.IsNullOrEmpty(inputStr))
                {
                    String[] strList;
                    String individualStr;

                    if (trennzeichen != null)
                    {
                        strList = inputStr.Split(new string[] { trennzeichen }, StringSplitOptions.None);
                        // A line holds at most three parts: name, German label, English label.
                        // With ";" as delimiter, "Donau;Donau;Danube" gives name "Donau", a "de"
                        // label "Donau" and an "en" label "Danube".
                        if (strList.Length > 3)
                        {
                            // Individuals from earlier lines are already appended to xmlDoc when
                            // this throws. The in-memory document stays changed, but nothing is
                            // saved or logged.
                            throw new IndividualImporterException("There are more than two delimiters");
                        }
                        else
                        {
                            individualStr = strList[0];
                        }
                    }
                    else
                    {
                        individualStr = inputStr;
                        strList = new string[] { individualStr };
                    }

                    // GetElementsByTagName returns a live list, so individuals appended earlier in
                    // this same call are matched too. A name repeated in the input is added once
                    // and counted as a duplicate afterwards. The match is exact and case-sensitive
                    // against ontology_url + "#" + name.
                    for (int i = 0; i < xmlResources.Count; i++)
                    {
                       String varUrl = ((XmlElement)xmlResources[i]).GetAttribute("rdf:about");
                        if (!String.IsNullOrEmpty(varUrl))
                            if (varUrl.Equals(ontology_url + "#" + individualStr))
                            {
                                list.Add(individualStr);
                                check = true;
                                break;
                            }
                    }

                    // Each new individual is appended at the end of the document element, after
                    // all existing content. It is preceded by an XML comment holding its full IRI.
                    if (!check)
                    {
                        //XmlNode hinzufügen

                        //Erzeugen des neuen Knoten owl:NamedIndividual
                        //Einfügen des Knotens owl:NamedIndividual
                        //Füge ein um Knoten owl:NamedIndividual den neuen Knoten rdf:type
                        //Füllen knoten rsf:type

                        String labelStr = "";
                        String labelStr2 = "";

                        if (trennzeichen != null) //Eintrag mit Label
                        {
                            // A trailing or doubled delimiter still counts as a part, so "Donau;"
                            // creates an empty "de" label.
                            if (strList.Length > 1)
                            {
                                labelStr = strList[1];
                            }

                            if (strList.Length == 3)
                            {
                                labelStr2 = strList[2];
                            }
                        }


                        //Erzeugen des neuen Knoten owl:NamedIndividual
                        XmlNode newXML = xmlDoc.CreateNode(XmlNodeType.Element, "owl", "NamedIndividual", "http://www.w3.org/2002/07/owl#");


                        //Erstellen des Attributes für Knoten owl:NamedIndividual
                        XmlAttribute attributeClass = xmlDoc.CreateAttribute("rdf", "about", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                        //Füllen des Attributes für Knoten owl:NamedIndividual
                        attributeClass.Value = ontology_url + "#" + individualStr;
                        //Einfügen des Attributes in Knoten owl:NamedIndividual
                        newXML.Attributes.Append(attributeClass);


                        //Erzeugen des neuen Knoten rdf:type
                        XmlNode newXMLType = xmlDoc.CreateNode(XmlNodeType.Element, "rdf", "type", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                        //Erstellen des Attributes für Knoten rdf:Typ
                        XmlAttribute attributeType_Resource = xmlDoc.CreateAttribute("rdf", "resource", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                        //Fülle Attribut von rdf:type
                        attributeType_Resource.Value = ontology_url + "#" + classStr;
                        //Einfügen des Attributes in Knoten rdf:type
                        newXMLType.Attributes.Append(attributeType_Resource);
                        //Einfügen des Knotens rdf:type ind den Knoten owl:NamedIndividual
                        newXML.AppendChild(newXMLType);

                        if (trennzeichen != null)
                        {

                            if (strList.Length > 1)
                            {
                                //Erzeugen des neunen Knoten rdfs:label
                                XmlNode newXMLLabel = xmlDoc.CreateNode(XmlNodeType.Element, "rdfs", "label", "http://www.w3.org/2000/01/rdf-schema#");
                                //Erzeugen des Attributes des Knotens rdfs:label
                                XmlAttribute attributeLabelLanguage = xmlDoc.CreateAttribute("xml", "lang", "http://www.w3.org/XML/1998/namespace");
                                //Einfügen des Attributwertes
                                attributeLabelLanguage.Value = "de";
                                //Einfügen des Attributes des Knotens rdfs:label
                                newXMLLabel.Attributes.Append(attributeLabelLanguage);
                                //Einfügen des Inhaltes des Knotens labelStr
                                newXMLLabel.InnerText = labelStr;
                                //Hinzufügen des Knotens rdfs:label in Knoten owl:NamedIndividual
                                newXML.AppendChild(newXMLLabel);
                            }

                            if (strList.Length == 3)
                            {

                                //Erzeugen des neunen Knoten rdfs:label
                                XmlNode newXMLLabel2 = xmlDoc.CreateNode(XmlNodeType.Element, "rdfs", "label", "http://www.w3.org/2000/01/rdf-schema#");
                                //Erzeugen des Attributes des Knotens rdfs:label
                                XmlAttribute attributeLabelLanguage2 = xmlDoc.CreateAttribute("xml", "lang", "http://www.w3.org/XML/1998/namespace");
                                //Einfügen des Attributwertes
                                attributeLabelLanguage2.Value = "en";
                                //Einfügen des Attributes des Knotens rdfs:label
                                newXMLLabel2.Attributes.Append(attributeLabelLanguage2);
                                //Einfügen des Inhaltes des Knotens labelStr
                                newXMLLabel2.InnerText = labelStr2;
                                //Hinzufügen des Knotens rdfs:label in Knoten owl:NamedIndividual
                                newXML.AppendChild(newXMLLabel2);
                            }
                        }

                        //Erstellen des Kommentars. Kommentar dient der Übersichtlichkeit. Bspw: <!--http://... Donau-->
                        XmlComment xmlComment = xmlDoc.CreateComment(attributeClass.Value);
                        //Speicheren des Kommentars in Dokument
                        xmlDoc.DocumentElement.AppendChild(xmlComment);

                        //Speicher neues Individuum in XmlNode
                        xmlDoc.DocumentElement.AppendChild(newXML);
                        this.countAddedIndividuals++;
                    }
                }
            }

            // The log is opened in append mode and created if absent, even when there are no
            // duplicates. All lines of one call share the same timestamp. The document is saved
            // only after the log is written, so a log failure leaves saveFile unwritten.
            StreamWriter sw = new StreamWriter(logFile, true);
            DateTime now = DateTime.Now;
            for (int i = 0; i < list.Count; i++)
            {
                // file is set only by the path constructor. After the XmlDocument constructor it
                // is null, and the concatenation then yields an empty file name.
                sw.WriteLine(now.ToString() + "\t " + list[i] + " ist bereits in der Datei " + file + " vorhanden und wurde nicht hinzugefügt.");
                // Duplicates are counted here while logging, whereas CreateNodesXml counts them
                // during detection.
                this.countDoubleIndividuals++;
            }
            
                sw.Close();

            //Speichere XmlNode in Datei ab
            xmlDoc.Save(saveFile);
        }
       

        public XmlDocument CreateNodesXml(String classStr, String individualsStr)
        {
            this.CreateNodesXml( classStr, individualsStr, null);
            return xmlDoc;
        }

        /// <summary>
        /// Same insertion rules as CreateNodes, but it writes no log and saves nothing. It modifies
        /// xmlDoc in place and returns that same instance.
        /// </summary>
        public XmlDocument CreateNodesXml(String classStr, String individualsStr, String trennzeichen)
        {

            this.countAddedIndividuals = 0;

            this.countDoubleIndividuals = 0;
            if (classStr.IsNullOrWhiteSpace()) throw new IndividualImporterException("No class is given.");

            String[] individual = individualsStr.Split(new char[] { '\r', '\n' });
            XmlNodeList xmlResources = xmlDoc.GetElementsByTagName("owl:NamedIndividual");
            List<String> list = new List<String>();


            for (int j = 0; j < individual.Length; j++)
            {
                bool check = false;
                String inputStr = individual[j];

                if (!String.IsNullOrEmpty(inputStr))
                {
                    String[] strList;
                    String individualStr;
                    if (trennzeichen != null)
                    {
                        strList = inputStr.Split(new string[] { trennzeichen }, StringSplitOptions.None);
                        if (strList.Length > 3)
                        {
                            throw new IndividualImporterException("There are more than two delimiters");
                        }
                        else
                        {
                            individualStr = strList[0];
                        }
                    }
                    else
                    {
                        individualStr = inputStr;
                        strList = new string[] { individualStr };
                    }
                    for (int i = 0; i < xmlResources.Count; i++)
                    {
                        String varUrl = ((XmlElement)xmlResources[i]).GetAttribute("rdf:about");
                        if (!String.IsNullOrEmpty(varUrl))
                            if (varUrl.Equals(ontology_url + "#" + individualStr))
                            {
                                list.Add(individualStr);
                                check = true;
                                // The list is only filled here and is never written out; the
                                // counter alone reports duplicates.
                                this.countDoubleIndividuals++;
                                break;
                            }
                    }

                    if (!check)
                    {
                        //XmlNode hinzufügen

                        //Erzeugen des neuen Knoten owl:NamedIndividual
                        //Einfügen des Knotens owl:NamedIndividual
                        //Füge ein um Knoten owl:NamedIndividual den neuen Knoten rdf:type
                        //Füllen knoten rsf:type

                        String labelStr = "";
                        String labelStr2 = "";

                        if (trennzeichen != null) //Eintrag mit Label
                        {
                            if (strList.Length > 1)
                            {
                                labelStr = strList[1];
                            }

                            if (strList.Length == 3)
                            {
                                labelStr2 = strList[2];
                            }
                        }


                        //Erzeugen des neuen Knoten owl:NamedIndividual
                        XmlNode newXML = xmlDoc.CreateNode(XmlNodeType.Element, "owl", "NamedIndividual", "http://www.w3.org/2002/07/owl#");


                        //Erstellen des Attributes für Knoten owl:NamedIndividual
                        XmlAttribute attributeClass = xmlDoc.CreateAttribute("rdf", "about", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                        //Füllen des Attributes für Knoten owl:NamedIndividual
                        attributeClass.Value = ontology_url + "#" + individualStr;
                        //Einfügen des Attributes in Knoten owl:NamedIndividual
                        newXML.Attributes.Append(attributeClass);


                        //Erzeugen des neuen Knoten rdf:type
                        XmlNode newXMLType = xmlDoc.CreateNode(XmlNodeType.Element, "rdf", "type", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                        //Erstellen des Attributes für Knoten rdf:Typ
                        XmlAttribute attributeType_Resource = xmlDoc.CreateAttribute("rdf", "resource", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                        //Fülle Attribut von rdf:type
                        attributeType_Resource.Value = ontology_url + "#" + classStr;
                        //Einfügen des Attributes in Knoten rdf:type
                        newXMLType.Attributes.Append(attributeType_Resource);
                        //Einfügen des Knotens rdf:type ind den Knoten owl:NamedIndividual
                        newXML.AppendChild(newXMLType);

                        if (trennzeichen != null)
                        {

                            if (strList.Length > 1)
                            {
                                //Erzeugen des neunen Knoten rdfs:label
                                XmlNode newXMLLabel = xmlDoc.CreateNode(XmlNodeType.Element, "rdfs", "label", "http://www.w3.org/2000/01/rdf-schema#");
                                //Erzeugen des Attributes des Knotens rdfs:label
                                XmlAttribute attributeLabelLanguage = xmlDoc.CreateAttribute("xml", "lang", "http://www.w3.org/XML/1998/namespace");
                                //Einfügen des Attributwertes
                                attributeLabelLanguage.Value = "de";
                                //Einfügen des Attributes des Knotens rdfs:label
                                newXMLLabel.Attributes.Append(attributeLabelLanguage);
                                //Einfügen des Inhaltes des Knotens labelStr
                                newXMLLabel.InnerText = labelStr;
                                //Hinzufügen des Knotens rdfs:label in Knoten owl:NamedIndividual
                                newXML.AppendChild(newXMLLabel);
                            }

                            if (strList.Length == 3)
                            {

                                //Erzeugen des neunen Knoten rdfs:label
                                XmlNode newXMLLabel2 = xmlDoc.CreateNode(XmlNodeType.Element, "rdfs", "label", "http://www.w3.org/2000/01/rdf-schema#");
                                //Erzeugen des Attributes des Knotens rdfs:label
                                XmlAttribute attributeLabelLanguage2 = xmlDoc.CreateAttribute("xml", "lang", "http://www.w3.org/XML/1998/namespace");
                                //Einfügen des Attributwertes
                                attributeLabelLanguage2.Value = "en";
                                //Einfügen des Attributes des Knotens rdfs:label
                                newXMLLabel2.Attributes.Append(attributeLabelLanguage2);
                                //Einfügen des Inhaltes des Knotens labelStr
                                newXMLLabel2.InnerText = labelStr2;
                                //Hinzufügen des Knotens rdfs:label in Knoten owl:NamedIndividual
                                newXML.AppendChild(newXMLLabel2);
                            }
                        }

                        //Erstellen des Kommentars. Kommentar dient der Übersichtlichkeit. Bspw: <!--http://... Donau-->
                        XmlComment xmlComment = xmlDoc.CreateComment(attributeClass.Value);
                        //Speicheren des Kommentars in Dokument
                        xmlDoc.DocumentElement.AppendChild(xmlComment);

                        //Speicher neues Individuum in XmlNode
                        xmlDoc.DocumentElement.AppendChild(newXML);
                        this.countAddedIndividuals++;
                    }
                }
            }
            return xmlDoc;
        }

        /// <summary>
        /// Returns the local names of all owl:Class elements in document order. Every class must
        /// carry rdf:about with exactly one '#'. The first class that breaks this throws, so
        /// classes without rdf:about make the whole call fail.
        /// </summary>
        public static String[] GetClasses(XmlDocument xmlDoc)
        {
            XmlNodeList xmlResources = xmlDoc.GetElementsByTagName("owl:Class");
            if (xmlResources == null || xmlResources.Count == 0) throw new IndividualImporterException("No Class elements in passed xmlDocument");

            String[] individual = new string[xmlResources.Count];

            for (int i = 0; i < individual.Length; i++)
            {
                XmlNode temp = xmlResources.Item(i).Attributes.GetNamedItem("rdf:about");
                if (temp == null || temp.Value.Equals(""))
                {
                    throw new IndividualImporterException("No or empty rdf:about-attribute");
                }
                if (temp.Value.Split('#').Length < 2)
                {
                    throw new IndividualImporterException("No # in rdf:about-attribute");
                }
                individual[i] = temp.Value.Split('#')[1];
                if(temp.Value.Split('#').Length > 2)
                {
                    throw new IndividualImporterException("More than one # in rdf:about-attribute");
                }


            }
            return individual;
        }

        

        


        public static XmlDocument createNodes(XmlDocument xmlDoc, String classStr, String individualString)
        {
            // The importer keeps a reference to the passed document, so the caller's XmlDocument
            // is modified and returned, not a copy.
            IndividualImporter xmlImporter = new IndividualImporter(xmlDoc);
            return xmlImporter.CreateNodesXml(classStr, individualString);
        }

        public static XmlDocument createNodes(XmlDocument xmlDoc, String classStr, String individualString, String trennzeichen)
        {
            IndividualImporter xmlImporter = new IndividualImporter(xmlDoc);
            return xmlImporter.CreateNodesXml(classStr, individualString, trennzeichen);
        }
        
        /// <summary>
        /// Without a delimiter each whole line is the individual name and no labels are created.
        /// </summary>
        public static bool createNodes(String fileStr, String classStr, String individualsStr, String saveFile)
        {
            IndividualImporter.createNodes( fileStr,  classStr,  individualsStr, null, saveFile);
            return true;
        }

        /// <summary>
        /// Loads fileStr, requires classStr to name an existing owl:Class, then inserts, logs and
        /// saves. Failures surface only as exceptions; the return value is always true.
        /// </summary>
        public static bool createNodes(String fileStr, String classStr, String individualsStr, String trennzeichen, String saveFile)
        {
            IndividualImporter importer = new IndividualImporter(fileStr);

            XmlNodeList xmlResources = importer.XmlDoc.GetElementsByTagName("owl:Class");

            bool check = false;
            for (int i = 0; i < xmlResources.Count; i++)
            {
                String compareCls = getClass(xmlResources[i]);
                // The comparison is ordinal and case-sensitive against getClass, which takes the
                // text after the first '#'.
                if (String.Equals(compareCls, classStr))
                {
                    check = true;
                    break;
                }
            }
            if (!check)
            {
                throw new IndividualImporterException("Class " + classStr + "doens't exist");
            }
            importer.CreateNodes(classStr, individualsStr, trennzeichen, saveFile);
            return true;
        }

    }

    /// <summary>
    /// All validation failures of the importer are reported with this type and a message.
    /// </summary>
    public class IndividualImporterException : Exception
    {       
        public IndividualImporterException(String s) : base(s){}
        public IndividualImporterException() : base() { }
    }

    internal static class StringHlp
    {
        /// <summary>
        /// Being an extension method, this can be called on a null reference. Trim makes
        /// whitespace-only strings count as empty.
        /// </summary>
        public static bool IsNullOrWhiteSpace(this string s)
        {
            return String.IsNullOrEmpty(s) || String.IsNullOrEmpty(s.Trim());
        }
    }
}
