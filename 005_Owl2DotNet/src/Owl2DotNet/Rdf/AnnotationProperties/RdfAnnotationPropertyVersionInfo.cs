/*
 * Defines owl:versionInfo the same way: a made-up owl:AnnotationProperty element whose rdf:about
 * is the OWL namespace plus versionInfo, registered with the ontology by the base constructor.
 */
namespace ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Rdf.AnnotationProperties
{
    using System.Xml.Linq;

    /// <summary>owl:versionInfo, known to every ontology.</summary>
    public class RdfAnnotationPropertyVersionInfo : RdfAnnotationProperty
    {
        public RdfAnnotationPropertyVersionInfo(RdfOntology ontology)
            : base(new XElement(RdfXmlParser.OWL + "AnnotationProperty", new XAttribute(RdfXmlParser.RDF + "about", RdfXmlParser.OWL.NamespaceName + "versionInfo")), ontology)
        {
        }
    }
}
