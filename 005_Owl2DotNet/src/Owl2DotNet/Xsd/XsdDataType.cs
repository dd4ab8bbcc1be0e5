/*
 * Wraps an XSD data type as an ontology entity and adds it to the ontology when constructed.
 */
namespace ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Xsd {
  using System.Xml.Linq;

  class XsdDataType : XsdEntityBase, IDataType {
    public XsdDataType(XsdOntology o, string uri, XElement item) : base(o, uri) {
      o.Insert(this);
    }

    public bool Validate(string s) {
      return true;
    }
  }
}
