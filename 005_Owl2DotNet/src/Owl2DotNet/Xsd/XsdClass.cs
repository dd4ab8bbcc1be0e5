/*
 * Wraps an XSD element as an ontology class and adds it to its owning ontology when constructed.
 */
namespace ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Xsd {
  using System.Xml.Linq;
  using Ontology.Helpers;

  partial class XsdClass : XsdEntityBase, IClass {
    XElement item;

    public XsdClass(XsdOntology o, string name, XElement item) : base(o, name) {
      this.item = item;
      o.Insert(this);
    }
  }
}
