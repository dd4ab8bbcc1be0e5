namespace ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Rdf.Classes
{
    using System.Globalization;
    using System.Xml.Linq;

    /// <summary>
    /// The anonymous class of an owl:Restriction (onProperty, someValuesFrom): a subclass of the someValuesFrom class,
    /// so that a class restricted this way sits below it.
    /// </summary>
    public class RdfClassRestriction : RdfClass
    {
        public RdfClassRestriction(string property, string parentClass, int number, XElement node, RdfOntology ontology)
            : base(node, string.Format(CultureInfo.InvariantCulture, "{0}-restriction-{1}", property, number), ontology)
        {
            Property = property;
            Label.InternalName = string.Format(CultureInfo.InvariantCulture, "{0} some {1}", Name(property), Name(parentClass));
        }

        public string Property { get; private set; }

        private static string Name(string uri)
        {
            return uri.Substring(uri.LastIndexOfAny(new[] { '#', '/' }) + 1);
        }
    }
}
