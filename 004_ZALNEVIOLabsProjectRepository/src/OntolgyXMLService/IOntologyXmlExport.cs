/*
 * Declares a WCF REST contract whose two GET operations return an ontology as an XML element,
 * chosen either by the listid query value or by the listname query value.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Xml.Linq;

namespace ZALNEVIO.Labs.ProjectRepository.OntologyFeature.OntolgyXMLService
{
    [ServiceContract]
    public interface IOntologyXmlExport
    {
        [OperationContract, WebInvoke(Method = "GET",
ResponseFormat = WebMessageFormat.Xml,
UriTemplate = "/ExportByGuid?listid={guid}")]
        XElement ExportByGuid(string guid);

        [OperationContract, WebInvoke(Method = "GET",
ResponseFormat = WebMessageFormat.Xml,
UriTemplate = "/ExportByName?listname={name}")]
        XElement ExportByName(string name);
    }
}
