/*
 * Holds the URI, label, annotations and owning ontology shared by the XSD entities; the
 * constructor parses the URI and seeds the label from it.
 */
namespace ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Xsd {
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using Ontology.Helpers;

  internal class XsdEntityBase : IEntity
  {
		private Dictionary<IAnnotationProperty, IValue> annotations;
		protected XsdOntology ontology;

		public XsdEntityBase(XsdOntology o, string uri)
		{
			this.annotations = new Dictionary<IAnnotationProperty, IValue>();
			this.ontology = o;
			// The Uri constructor throws on a relative or malformed string, so each entity needs
			// an absolute URI.
			Uri = new Uri(uri);
			Label = Uri.Fragment;
		}

    public Uri Uri { get; set; }
    public LocalizedString Label { get; set; }

		/// <summary>
		/// Returns the live dictionary, so callers add or change annotations in place.
		/// </summary>
		public IDictionary<IAnnotationProperty, IValue> Annotations
		{
			get
			{
				return annotations;
			}
		}

		public IOntology Ontology
		{
			get
			{
				return this.ontology;
			}
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} ({1}, {2})", Label, Uri, GetType().Name);
		}
	}
}
