/*
 * Defines rdfs:comment as an annotation property built from a made-up owl:AnnotationProperty
 * element, which the base constructor registers with the given ontology.
 */
namespace ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Rdf.AnnotationProperties
{
    using System.Xml.Linq;

    /// <summary>rdfs:comment, known to every ontology.</summary>
    public class RdfAnnotationPropertyComment : RdfAnnotationProperty
    {
        public RdfAnnotationPropertyComment(RdfOntology ontology)
            : base(new XElement(RdfXmlParser.OWL + "AnnotationProperty", new XAttribute(RdfXmlParser.RDF + "about", RdfXmlParser.RDFS.NamespaceName + "comment")), ontology)
        {
        }
    }
}
