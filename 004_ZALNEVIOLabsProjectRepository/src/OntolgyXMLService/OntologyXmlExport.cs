/*
 * WCF service, requiring ASP.NET compatibility for SharePoint context, that returns a list of the
 * current web as ontology XML, found by ID or by title.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Client.Services;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using ZALNEVIO.Labs.ProjectRepository.Owl2DotNet;
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace ZALNEVIO.Labs.ProjectRepository.OntologyFeature.OntolgyXMLService
{
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    [BasicHttpBindingServiceMetadataExchangeEndpointAttribute]
    public class OntologyXmlExport : IOntologyXmlExport
    {
        public XElement ExportByGuid(string guid)
        {
            // A malformed guid makes the Guid constructor throw a FormatException.
            SPList list = SPContext.Current.Web.Lists[new Guid(guid)];
            OntologyContext oc =  OntologyContext.Current;
            IOntology onto = oc.GetOntologyForList(list);
            // The list is serialized with the ontology bound to it, and only the document's root
            // element is returned.
            return oc.SerializeList(list, onto).Root;
        }

        public XElement ExportByName(string name)
        {
            // Resolves the title to the list ID and reuses the guid path.
            Guid guid = SPContext.Current.Web.Lists[name].ID;
            return ExportByGuid(guid.ToString());
        }
    }
}
