/*
 * Saves an uploaded ontology file into the OntologyXMLFiles folder of the current site's web and
 * records the ontology's version and comment in the file's description. The click handler acts
 * only when a non-empty file was posted. It stores the file under its bare file name and replaces
 * any file with that name.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using System.Xml.Linq;
using ZALNEVIO.Labs.ProjectRepository.Owl2DotNet;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Taxonomy;
using System.Security.Cryptography;
using System.IO;
using System.Xml;

namespace ZALNEVIO.Labs.ProjectRepository.OntologyFeature.OntologyUploadWP
{
	public partial class OntologyUploadWPUC : UserControl
	{
		private static readonly XNamespace owl = "http://www.w3.org/2002/07/owl#";
		private static readonly XNamespace rdf = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
		private static readonly XNamespace rdfs = "http://www.w3.org/2000/01/rdf-schema#";
		private static readonly XName xOntologyInfo = owl + "Ontology";
		private static readonly XName xVersionInfo = owl + "versionInfo";
		private static readonly XName xComment = rdfs + "comment";

		private static SPSite spSite { get { return SPContext.Current.Site; } }


		private static IOntology StoreOntologyFile(string filename, Stream strm)
		{
			using (SPWeb web = spSite.OpenWeb())
			{
				web.AllowUnsafeUpdates = true;
				SPFolder folder = web.Folders["OntologyXMLFiles"];

				SPFile file = folder.Files.Add(filename, strm, true);
				file.Update();

				// clear cached ontologies
				OntologyContext.Current.ClearOntology(file.UniqueId);
				IOntology fileOntology = OntologyContext.Current.GetOntology(file.UniqueId);

				// The first annotation labelled versionInfo and the first labelled comment are
				// used. A missing one yields null, which the format below prints as empty; with
				// both present the result looks like "Desc: A \r\n B".
				string versionInfo = fileOntology.Annotations.Where(x => x.Key.Label.Default == "versionInfo").Select(x => x.Value.Value).FirstOrDefault();
				string comment = fileOntology.Annotations.Where(x => x.Key.Label.Default == "comment").Select(x => x.Value.Value).FirstOrDefault();
				file.Properties["Description0"] = string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"Desc: {0} \r\n {1}", versionInfo, comment);

				file.Update();

				return fileOntology;
			}
		}

		protected void Button1_Click(object sender, EventArgs e)
		{
			if (FileUpload1.PostedFile != null && FileUpload1.PostedFile.ContentLength > 0)
			{
				StoreOntologyFile(Path.GetFileName(FileUpload1.PostedFile.FileName), FileUpload1.PostedFile.InputStream);
			}
		}
	}
}
