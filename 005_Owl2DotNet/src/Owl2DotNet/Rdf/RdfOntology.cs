/*
 * Holds an OWL ontology read from RDF/XML as separate tables of classes, object, data and
 * annotation properties, data types and individuals. Each table is keyed by the original string of
 * an entity's URI and filled through the internal Insert overloads. Public members expose the
 * tables as sequences or look entries up by URI, and the Dictionary indexers throw
 * KeyNotFoundException for unknown keys. Thing is assembled lazily on first read, so it only sees
 * classes inserted before then. Restriction classes are cached per parent class and property, each
 * numbered by a running counter.
 */
using ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Rdf.AnnotationProperties;
using ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Rdf.Classes;
using ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Rdf.DataTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Rdf
{
    public class RdfOntology : RdfEntityBase, IOntology
    {
        public RdfOntology(XElement node)
            :base(node)
        {
            // The ontology is its own owning ontology, so inherited code that follows this link
            // works on the root too.
            RdfOntology = this;
            this.classes = new Dictionary<string, RdfClass>();
            this.objectProperties = new Dictionary<string, RdfObjectProperty>();
            this.annotationProperties = new Dictionary<string, RdfAnnotationProperty>();
            this.dataTypes = new Dictionary<string, RdfDataType>();
            this.individuals = new Dictionary<string, RdfIndividual>();
            this.dataProperties = new Dictionary<string, RdfDatatypeProperty>();
            // Runs after every table exists, so these objects can use the ontology's tables while
            // they are constructed.
            DataTypeGeneric = new RdfDataTypeGeneric(this);
            new RdfAnnotationPropertyComment(this);
            new RdfAnnotationPropertyVersionInfo(this);
        }

        public IClass Thing
        {
            get
            {
                // Built once; classes inserted after the first read are not added to its
                // subclasses.
                if (thing == null)
                {
                    // Creates owl:Thing when the source did not declare it, then reads it from the
                    // class table.
                    if (!classes.ContainsKey("http://www.w3.org/2002/07/owl#Thing"))
                        new RdfClassThing(this);
                    thing = classes["http://www.w3.org/2002/07/owl#Thing"];
                    // Fresh lists replace any hierarchy links the Thing entry already had.
                    thing.subClasses = new List<IClass>();
                    thing.superClasses = new List<RdfClass>();
                    // Top-level classes become Thing's subclasses: those whose superclasses,
                    // ignoring Thing and the class itself, are empty. For example, A with
                    // superclasses {Thing} is included, but B with {A} is not; Thing and Nothing
                    // themselves are excluded.
                    thing.subClasses.AddRange(classes.Where(x => 
                        x.Value.SuperClasses.Where(c => c != this.thing && c != x.Value).Count() == 0 &&
                        x.Value.Uri.OriginalString != "http://www.w3.org/2002/07/owl#Thing" &&
                        x.Value.Uri.OriginalString != "http://www.w3.org/2002/07/owl#Nothing")
                        .Select(x => x.Value));
                }
                return thing;
            }
        }

        public IEnumerable<IClass> Classes
        {
            get
            {
                return classes.Select(x => x.Value);
            }
        }

        /// <summary>
        /// Looks up by URI.OriginalString, so the URI must be written exactly as when it was
        /// inserted.
        /// </summary>
        public IClass GetClass(Uri uri)
        {
            return classes[uri.OriginalString];
        }

        public IEnumerable<IAnnotationProperty> AnnotationProperties
        {
            get
            {
                return annotationProperties.Select(x => x.Value);
            }
        }

        public IAnnotationProperty GetAnnotationProperty(Uri uri)
        {
            return annotationProperties[uri.OriginalString];
        }

        public IEnumerable<IDataProperty> DataProperties
        {
            get
            {
                return dataProperties.Select(x => x.Value);
            }
        }

        public IDataProperty GetDataProperty(Uri uri)
        {
            return dataProperties[uri.OriginalString];
        }

        public IEnumerable<IDataType> DataTypes
        {
            get 
            {
                return dataTypes.Select(x => x.Value);
            }
        }

        public IDataType GetDataType(Uri uri)
        {
            return dataTypes.First().Value;
        }

        public IEnumerable<IIndividual> Individuals
        {
            get 
            {
                return individuals.Select(x => x.Value);
            }
        }

        public IIndividual GetIndividual(Uri uri)
        {
            return individuals[uri.OriginalString];  
        }

        public IEnumerable<IObjectProperty> ObjectProperties
        {
            get
            {
                return objectProperties.Select(x => x.Value);
            }
        }

        public IObjectProperty GetObjectProperty(Uri uri)
        {
            return objectProperties[uri.OriginalString];
        }

        /// <summary>
        /// All tables are keyed by Uri.OriginalString of the stored entity.
        /// </summary>
        private Dictionary<string, RdfClass> classes;
        private Dictionary<string, RdfObjectProperty> objectProperties;
        private Dictionary<string, RdfAnnotationProperty> annotationProperties;
        private Dictionary<string, RdfDataType> dataTypes;
        private Dictionary<string, RdfIndividual> individuals;
        private Dictionary<string, RdfDatatypeProperty> dataProperties;
        private RdfClass thing;

        /// <summary>
        /// Overwrites on a duplicate URI, so the last inserted property wins.
        /// </summary>
        internal void Insert(RdfObjectProperty c)
        {
            objectProperties[c.Uri.OriginalString] = c;
        }

        /// <summary>
        /// On a duplicate URI the definition whose XML node has more child elements is kept. For
        /// example, an existing node with 2 children is replaced by one with 5, while an equal
        /// count keeps the first.
        /// </summary>
        internal void Insert(RdfClass c)
        {
            if (!classes.ContainsKey(c.Uri.OriginalString) ||
                classes[c.Uri.OriginalString].Node.Elements().Count() < c.Node.Elements().Count())
                classes[c.Uri.OriginalString] = c;
        }

        internal void Insert(RdfAnnotationProperty c)
        {
            annotationProperties[c.Uri.OriginalString] = c;
        }

        internal void Insert(RdfIndividual c)
        {
            individuals[c.Uri.OriginalString] = c;
        }

        internal void Insert(RdfDataType c)
        {
            dataTypes[c.Uri.OriginalString] = c;
        }

        internal void Insert(RdfDatatypeProperty c)
        {
            dataProperties[c.Uri.OriginalString] = c;
        }

        /// <summary>
        /// Same lookup as the public GetClass, but by raw key and returning the concrete type.
        /// </summary>
        internal RdfClass GetClass(string uri)
        {
            return classes[uri];
        }

        internal RdfDataTypeGeneric DataTypeGeneric { get; private set; }

        /// <summary>
        /// Keyed first by parent class, then by property.
        /// </summary>
        private Dictionary<string, Dictionary<string, RdfClassRestriction>> restrictionClasses = new Dictionary<string, Dictionary<string, RdfClassRestriction>>();
        private int RestrictionCounter;

        /// <summary>
        /// Returns one shared restriction per parent class and property pair. The counter advances
        /// only when a new one is created, so the first restriction gets 1, and a repeated pair
        /// reuses the existing object and ignores the new node.
        /// </summary>
        internal RdfClass GetRestrictionClass(string property, string parentClass, XElement node)
        {
            if (!restrictionClasses.ContainsKey(parentClass))
                restrictionClasses[parentClass] = new Dictionary<string, RdfClassRestriction>();
            if (!restrictionClasses[parentClass].ContainsKey(property))
                restrictionClasses[parentClass][property] = new RdfClassRestriction(property, parentClass, ++RestrictionCounter, node, this);
            return restrictionClasses[parentClass][property];
        }

        /// <summary>
        /// Flattens the per-parent tables into one sequence of every cached restriction.
        /// </summary>
        internal IEnumerable<RdfClassRestriction> GetRestrictionClasses()
        {
            return restrictionClasses.SelectMany(x => x.Value.Values);
        }
    }

    internal class RdfValue : IValue
    {
        /// <summary>
        /// When the type rejects the string, Value and DataType are left null instead of throwing.
        /// </summary>
        public RdfValue(string value, IDataType type)
        {
            if (type.Validate(value))
            {
                DataType = type;
                Value = value;
            }
        }

        public String Value { get; set; }
        public IDataType DataType { get; private set; }
    }
}
