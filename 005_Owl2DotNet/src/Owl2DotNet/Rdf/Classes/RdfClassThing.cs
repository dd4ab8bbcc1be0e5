/*
 * Builds owl:Thing from a made-up owl:Class element about the OWL namespace plus Thing; RdfClass's
 * public constructor inserts it into the ontology.
 */
namespace ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Rdf.Classes
{
    using System.Xml.Linq;

    /// <summary>owl:Thing, the root of the class tree.</summary>
    public class RdfClassThing : RdfClass
    {
        public RdfClassThing(RdfOntology ontology)
            : base(new XElement(RdfXmlParser.OWL + "Class", new XAttribute(RdfXmlParser.RDF + "about", RdfXmlParser.OWL.NamespaceName + "Thing")), ontology)
        {
        }
    }
}
