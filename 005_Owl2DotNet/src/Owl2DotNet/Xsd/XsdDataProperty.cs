/*
 * Models an XSD data property with its domain classes and parent links, and adds it to the
 * ontology when built. Sub-properties are found by scanning the ontology's data properties for
 * ones that list this property as a parent.
 */
namespace ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Xsd {

  using System;
  using System.Xml.Linq;
  using System.Collections.Generic;
  using System.Linq;
  using Ontology.Helpers;

  partial class XsdDataProperty : XsdEntityBase, IDataProperty {
    internal List<XsdClass> domain;

    internal List<XsdDataProperty> parents, children;

    public XsdDataProperty(XsdOntology o, string uri, XElement description) : base(o, uri) {
      domain = new List<XsdClass>();
      parents = new List<XsdDataProperty>();
      o.Insert(this);
    }

    public XsdDataProperty(XsdOntology o, string uri, XElement item, XsdDataProperty parent) : base(o, uri) {
      domain = new List<XsdClass>();
      parents = new List<XsdDataProperty>() { parent };
      o.Insert(this);
    }

    public IDataProperty SubProperties {
      get {
        // Children are computed once and cached, so properties inserted after the first read are
        // never picked up.
        if (children == null) {
          children = new List<XsdDataProperty>();
          foreach (var item in ontology.dataProperties) {
            if (item.Value.parents.Contains(this))
              children.Add(item.Value);
          }
        }

        // Only the first child is exposed, or null when there is none; SuperProperties does the
        // same with parents.
        return children.FirstOrDefault();
      }
    }

    public IDataProperty SuperProperties {
      get { return parents.FirstOrDefault(); }
    }

    public IEnumerable<IClass> Domain {
      get { return domain.Select(x => (IClass)x); }
    }
  }
}
