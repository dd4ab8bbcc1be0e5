/*
 * Wraps RDF/XML elements as ontology entities of each kind. A constructor stores the element,
 * takes the URI from the element or from the caller, and gets the label from RdfXmlParser; most
 * subclass constructors then set the owning RdfOntology and insert the entity into it. Relations
 * are read lazily: a getter first creates an empty collection in an internal field, then calls an
 * RdfXmlParser method that fills that field, so later reads return the cached result. SubClasses
 * and Members are instead found by scanning the ontology's classes and individuals.
 */
namespace ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Rdf
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using Ontology.Helpers;

    /// <summary>An entity read from an RDF/XML node; its annotations are read when first asked for.</summary>
    public abstract class RdfEntityBase : IEntity
    {
        /// <summary>
        /// Null until Annotations is first read; internal so RdfXmlParser can add to it.
        /// </summary>
        internal Dictionary<IAnnotationProperty, IValue> annotations;

        protected RdfEntityBase(XElement node)
            : this(node, RdfXmlParser.GetElementUri(node))
        {
        }

        protected RdfEntityBase(XElement node, string uri)
        {
            Node = node;
            // System.Uri's string constructor throws UriFormatException unless the string is an
            // absolute URI, so an element without a usable URI cannot become an entity.
            Uri = new Uri(uri);
            Label = RdfXmlParser.GetLabel(node);
        }

        public XElement Node { get; private set; }

        internal RdfOntology RdfOntology { get; set; }

        public Uri Uri { get; private set; }

        public LocalizedString Label { get; private set; }

        public IDictionary<IAnnotationProperty, IValue> Annotations
        {
            get
            {
                if (annotations == null)
                {
                    // The dictionary is created before the parser runs because the parser writes
                    // into this field; a nested read during parsing then gets the partial
                    // dictionary instead of parsing again.
                    annotations = new Dictionary<IAnnotationProperty, IValue>();
                    RdfXmlParser.GetAnnotationProperties(this);
                }
                return annotations;
            }
        }

        public IOntology Ontology
        {
            get { return RdfOntology; }
        }

        public override string ToString()
        {
            // Label formats through LocalizedString.ToString, so the text follows the current UI
            // culture.
            return string.Format(CultureInfo.InvariantCulture, "{0} ({1}, {2})", Label, Uri, GetType().Name);
        }
    }

    /// <summary>owl:Class</summary>
    public class RdfClass : RdfEntityBase, IClass
    {
        internal List<RdfClass> superClasses;
        internal List<IClass> subClasses;
        internal List<RdfClass> equivalentClasses;

        public RdfClass(XElement node, RdfOntology ontology)
            : this(node, RdfXmlParser.GetElementUri(node), ontology)
        {
            // Insert runs after the base constructors have set Uri, Label and RdfOntology; the
            // protected constructor skips it.
            ontology.Insert(this);
        }

        /// <summary>A class that is kept apart from the ontology's named classes.</summary>
        protected RdfClass(XElement node, string uri, RdfOntology ontology)
            : base(node, uri)
        {
            RdfOntology = ontology;
        }

        public IEnumerable<IClass> SuperClasses
        {
            get
            {
                if (superClasses == null)
                {
                    superClasses = new List<RdfClass>();
                    RdfXmlParser.GetSuperClasses(this);
                }
                return superClasses;
            }
        }

        public IEnumerable<IClass> SubClasses
        {
            get
            {
                if (subClasses == null)
                {
                    // reading every named class's super classes first makes all restriction classes
                    var named = RdfOntology.Classes.Where(c => c != this && c.SuperClasses.Contains(this)).ToList();
                    // Only direct subclasses count, since each candidate's own SuperClasses list
                    // is tested, and both filters leave out this class. Restriction classes are
                    // fetched only after ToList has forced the named classes' super classes.
                    // Example: if B and C name A as super class and D names B, A.SubClasses is B
                    // and C, not D. The list is cached, so classes added afterwards are not seen.
                    subClasses = named.Concat(RdfOntology.GetRestrictionClasses().Where(c => c != this && c.SuperClasses.Contains(this))).ToList();
                }
                return subClasses;
            }
        }

        public IEnumerable<RdfClass> EquivalentClasses
        {
            get
            {
                if (equivalentClasses == null)
                {
                    equivalentClasses = new List<RdfClass>();
                    RdfXmlParser.GetEquivalentClasses(this);
                }
                return equivalentClasses;
            }
        }

        public IEnumerable<IIndividual> Members
        {
            get
            {
                // Not cached: each enumeration reads every individual's InstanceOf, and only
                // direct instances match, so individuals of a subclass are not members.
                return RdfOntology.Individuals.Where(i => i.InstanceOf.Contains(this));
            }
        }
    }

    /// <summary>An individual: owl:NamedIndividual, owl:Thing or a typed rdf:Description.</summary>
    public abstract class RdfIndividual : RdfEntityBase, IIndividual
    {
        internal List<RdfClass> instanceOf;

        protected RdfIndividual(XElement node, RdfOntology ontology)
            : base(node)
        {
            RdfOntology = ontology;
            ontology.Insert(this);
        }

        public IEnumerable<IClass> InstanceOf
        {
            get
            {
                if (instanceOf == null)
                {
                    instanceOf = new List<RdfClass>();
                    RdfXmlParser.GetInstanceClasses(this);
                }
                return instanceOf;
            }
        }
    }

    /// <summary>owl:NamedIndividual</summary>
    public class RdfNamedIndividual : RdfIndividual
    {
        public RdfNamedIndividual(XElement node, RdfOntology ontology) : base(node, ontology) { }
    }

    /// <summary>owl:Thing used as an element: an individual of no more special class.</summary>
    public class RdfThing : RdfIndividual
    {
        public RdfThing(XElement node, RdfOntology ontology) : base(node, ontology) { }
    }

    /// <summary>owl:ObjectProperty</summary>
    public class RdfObjectProperty : RdfEntityBase, IObjectProperty
    {
        internal RdfClass range;
        internal PropertyCharacteristics characteristics;
        private bool read;

        public RdfObjectProperty(XElement node, RdfOntology ontology)
            : base(node)
        {
            RdfOntology = ontology;
            ontology.Insert(this);
        }

        private void Read()
        {
            if (!read)
            {
                // The flag is set before the parser calls, so range and characteristics are read
                // at most once and a nested call returns at once.
                read = true;
                RdfXmlParser.GetRange(this);
                RdfXmlParser.GetPropertyCharacteristics(this);
            }
        }

        public IEnumerable<IClass> Range
        {
            get
            {
                Read();
                // The range holds at most one class; when none was read, an empty array comes
                // back.
                return range == null ? new IClass[0] : new IClass[] { range };
            }
        }

        public PropertyCharacteristics Characteristics
        {
            get
            {
                Read();
                return characteristics;
            }
        }
    }

    /// <summary>owl:DatatypeProperty</summary>
    public class RdfDatatypeProperty : RdfEntityBase, IDataProperty
    {
        public RdfDatatypeProperty(XElement node, RdfOntology ontology)
            : base(node)
        {
            RdfOntology = ontology;
            ontology.Insert(this);
        }
    }

    /// <summary>owl:AnnotationProperty; its values are plain literals.</summary>
    public class RdfAnnotationProperty : RdfEntityBase, IAnnotationProperty
    {
        public RdfAnnotationProperty(XElement node, RdfOntology ontology)
            : base(node)
        {
            RdfOntology = ontology;
            ontology.Insert(this);
        }

        public IEnumerable<IDataType> Range
        {
            // A one-element array holding the ontology's generic literal type, so every annotation
            // property reports the same range.
            get { return new IDataType[] { RdfOntology.DataTypeGeneric }; }
        }
    }
}
