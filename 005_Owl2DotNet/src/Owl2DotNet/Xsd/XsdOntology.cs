/*
 * Holds an ontology for Xsd-derived entities: classes, data properties and data types sit in
 * dictionaries keyed by their URI's original string and are filled by the Insert overloads.
 * Annotation properties, individuals and object properties are always empty, and looking one up
 * throws KeyNotFoundException. The class tree is flat: Thing is created on first access, and
 * XsdClass reports every other class as its direct subclass.
 */
namespace ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Xsd {
  using System;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>An ontology over the classes, data properties and data types that the Xsd entities insert.</summary>
  internal class XsdOntology : XsdEntityBase, IOntology {
    internal Dictionary<string, XsdClass> classes = new Dictionary<string, XsdClass>();
    internal Dictionary<string, XsdDataProperty> dataProperties = new Dictionary<string, XsdDataProperty>();
    internal Dictionary<string, XsdDataType> dataTypes = new Dictionary<string, XsdDataType>();
    XsdClass thing;

    public XsdOntology(string uri) : base(null, uri) {
      // The inherited ontology field points back at this object, which XsdClass's Thing test and
      // class listing go through.
      ontology = this;
    }

    internal void Insert(XsdClass c) {
      // Assigning through the indexer lets a second entity with the same URI replace the first
      // instead of throwing.
      classes[c.Uri.OriginalString] = c;
    }

    internal void Insert(XsdDataProperty p) {
      dataProperties[p.Uri.OriginalString] = p;
    }

    internal void Insert(XsdDataType t) {
      dataTypes[t.Uri.OriginalString] = t;
    }

    public IClass Thing {
      // Built once on first read and then reused, so comparing against it by reference works.
      get { return thing ?? (thing = new XsdClass(this, "http://www.w3.org/2002/07/owl#Thing", null)); }
    }

    public IEnumerable<IClass> Classes {
      get { return classes.Values.Cast<IClass>(); }
    }

    public IClass GetClass(Uri uri) {
      // An unknown URI throws KeyNotFoundException; keys compare as strings, so the same URI
      // written differently, for example with a trailing slash, misses.
      return classes[uri.OriginalString];
    }

    public IEnumerable<IAnnotationProperty> AnnotationProperties {
      get { return Enumerable.Empty<IAnnotationProperty>(); }
    }

    public IAnnotationProperty GetAnnotationProperty(Uri uri) {
      throw new KeyNotFoundException(uri.OriginalString);
    }

    public IEnumerable<IDataProperty> DataProperties {
      get { return dataProperties.Values.Cast<IDataProperty>(); }
    }

    public IDataProperty GetDataProperty(Uri uri) {
      return dataProperties[uri.OriginalString];
    }

    public IEnumerable<IDataType> DataTypes {
      get { return dataTypes.Values.Cast<IDataType>(); }
    }

    public IDataType GetDataType(Uri uri) {
      return dataTypes[uri.OriginalString];
    }

    public IEnumerable<IIndividual> Individuals {
      get { return Enumerable.Empty<IIndividual>(); }
    }

    public IIndividual GetIndividual(Uri uri) {
      throw new KeyNotFoundException(uri.OriginalString);
    }

    public IEnumerable<IObjectProperty> ObjectProperties {
      get { return Enumerable.Empty<IObjectProperty>(); }
    }

    public IObjectProperty GetObjectProperty(Uri uri) {
      throw new KeyNotFoundException(uri.OriginalString);
    }
  }

  /// <summary>Xsd classes stand side by side below Thing; they have no individuals.</summary>
  partial class XsdClass {
    bool IsThing {
      get { return this == ontology.Thing; }
    }

    public IEnumerable<IClass> SubClasses {
      // Thing's subclasses are all classes except itself; any other class has none, and its only
      // super class is Thing.
      get { return IsThing ? ontology.Classes.Where(c => c != this) : Enumerable.Empty<IClass>(); }
    }

    public IEnumerable<IClass> SuperClasses {
      get { return IsThing ? Enumerable.Empty<IClass>() : new[] { ontology.Thing }; }
    }

    public IEnumerable<IIndividual> Members {
      get { return Enumerable.Empty<IIndividual>(); }
    }
  }
}
