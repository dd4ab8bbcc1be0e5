namespace ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Ontology.Helpers
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// A label in several languages (rdfs:label with xml:lang), a default label (without language)
    /// and the internal name taken from the URI.
    /// </summary>
    public class LocalizedString : IEnumerable<CultureInfo>
    {
        private readonly Dictionary<string, string> labels = new Dictionary<string, string>();
        private string defaultLabel;

        public string InternalName { get; set; }

        /// <summary>The label without language, else the internal name.</summary>
        public string Default
        {
            get { return defaultLabel ?? InternalName; }
            set { defaultLabel = value; }
        }

        public string this[string language]
        {
            get { return this[new CultureInfo(language)]; }
            set { labels[language] = value; }
        }

        /// <summary>The label of the culture or of its neutral culture, else the default label, else any label, else the internal name.</summary>
        public string this[CultureInfo culture]
        {
            get
            {
                string label;
                for (CultureInfo c = culture; !string.IsNullOrEmpty(c.Name); c = c.Parent)
                    if (labels.TryGetValue(c.Name, out label))
                        return label;
                return defaultLabel ?? labels.Values.FirstOrDefault() ?? InternalName;
            }
        }

        public bool ContainsLocalizedString(string s)
        {
            return labels.ContainsValue(s) || s == defaultLabel || s == InternalName;
        }

        public IEnumerator<CultureInfo> GetEnumerator()
        {
            foreach (string language in labels.Keys)
            {
                CultureInfo culture;
                try
                {
                    culture = new CultureInfo(language);
                }
                catch (CultureNotFoundException)
                {
                    continue;
                }
                yield return culture;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            return this[CultureInfo.CurrentUICulture];
        }

        public static implicit operator LocalizedString(string s)
        {
            return new LocalizedString { Default = s };
        }
    }
}
