/*
 * Models data types read from RDF/XML: each one registers itself with its ontology when
 * constructed, and RdfDataTypeGeneric builds rdfs:Literal from a made-up rdfs:Datatype element.
 */
namespace ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Rdf.DataTypes
{
    using System.Xml.Linq;

    /// <summary>A data type of the ontology; it takes any literal.</summary>
    public class RdfDataType : RdfEntityBase, IDataType
    {
        public RdfDataType(XElement node, RdfOntology ontology)
            : base(node)
        {
            RdfOntology = ontology;
            ontology.Insert(this);
        }

        /// <summary>
        /// Accepts every string, null and empty included; a subclass overrides this to narrow it.
        /// </summary>
        public virtual bool Validate(string s)
        {
            return true;
        }
    }

    /// <summary>rdfs:Literal, the type of annotation values.</summary>
    public class RdfDataTypeGeneric : RdfDataType
    {
        public RdfDataTypeGeneric(RdfOntology ontology)
            : base(new XElement(RdfXmlParser.RDFS + "Datatype", new XAttribute(RdfXmlParser.RDF + "about", RdfXmlParser.RDFS.NamespaceName + "Literal")), ontology)
        {
        }
    }
}
