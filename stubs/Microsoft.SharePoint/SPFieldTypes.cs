// Stand-in for SharePoint 2010 (Microsoft.SharePoint): custom field types, made from their field-type definitions
// (TEMPLATE/XML/fldtypes*.xml below the host's base directory: TypeName, ParentType, FieldTypeClass, PropertySchema),
// as SharePoint does; multi-column fields and field validation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Utilities;

namespace Microsoft.SharePoint
{
    internal static class FieldTypes
    {
        private static Dictionary<string, XElement> definitions;

        private static Dictionary<string, XElement> Definitions
        {
            get
            {
                if (definitions == null)
                {
                    Dictionary<string, XElement> found = new Dictionary<string, XElement>(StringComparer.OrdinalIgnoreCase);
                    string folder = Path.Combine(SPUtility.GetGenericSetupPath("TEMPLATE"), "XML");
                    if (Directory.Exists(folder))
                        foreach (string file in Directory.GetFiles(folder, "fldtypes*.xml"))
                            foreach (XElement type in XDocument.Load(file).Root.Elements("FieldType"))
                                found[Value(type, "TypeName")] = type;
                    definitions = found;
                }
                return definitions;
            }
        }

        internal static string Value(XElement type, string name)
        {
            XElement field = type.Elements("Field").FirstOrDefault(f => (string)f.Attribute("Name") == name);
            return field == null ? null : field.Value.Trim();
        }

        internal static XElement Find(string typeName)
        {
            XElement type;
            return typeName != null && Definitions.TryGetValue(typeName, out type) ? type : null;
        }

        internal static SPField Create(SPFieldCollection fields, string typeName, string displayName)
        {
            XElement type = Find(typeName);
            if (typeName == "TaxonomyFieldType") return new Microsoft.SharePoint.Taxonomy.TaxonomyField(fields, typeName, displayName);
            if (type == null)
            {
                SPFieldType builtIn;
                if (!Enum.TryParse(typeName, out builtIn)) throw new SPException("Field type " + typeName + " is not installed properly.");
                // Built-in types other than MultiChoice, Text included, get a plain SPField here,
                // where SharePoint's CreateNewField returns the matching subclass, such as
                // SPFieldText, SPFieldChoice, SPFieldNumber or SPFieldDateTime.
                return builtIn == SPFieldType.MultiChoice ? new SPFieldMultiChoice(fields, typeName, displayName) : new SPField(fields, typeName, displayName);
            }
            SPField field = (SPField)Activator.CreateInstance(Type.GetType(Value(type, "FieldTypeClass"), true), fields, typeName, displayName);
            SPFieldType parent;
            field.Type = Enum.TryParse(Value(type, "ParentType"), out parent) ? parent : SPFieldType.Invalid;
            return field;
        }

        /// <summary>The default of a custom property from the type's PropertySchema.</summary>
        internal static object Default(string typeName, string propertyName)
        {
            XElement type = Find(typeName);
            if (type == null || type.Element("PropertySchema") == null) return null;
            XElement property = type.Element("PropertySchema").Descendants("Field").FirstOrDefault(f => (string)f.Attribute("Name") == propertyName);
            return property == null || property.Element("Default") == null ? null : property.Element("Default").Value;
        }
    }

    public class SPFieldMultiColumn : SPField
    {
        public SPFieldMultiColumn(SPFieldCollection fields, string fieldName) : base(fields, fieldName) { }
        public SPFieldMultiColumn(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        public override object GetFieldValue(string value)
        {
            return string.IsNullOrEmpty(value) ? null : new SPFieldMultiColumnValue(value);
        }
    }

    public class SPFieldText : SPField
    {
        public SPFieldText(SPFieldCollection fields, string fieldName) : base(fields, "Text", fieldName) { }
        public SPFieldText(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }
    }

    public class SPFieldMultiLineText : SPField
    {
        public SPFieldMultiLineText(SPFieldCollection fields, string fieldName) : base(fields, "Note", fieldName) { }
        public SPFieldMultiLineText(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        public bool UnlimitedLengthInDocumentLibrary { get; set; }
    }

    public class SPFieldMultiChoice : SPField
    {
        public SPFieldMultiChoice(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { Choices = new System.Collections.Specialized.StringCollection(); }

        public System.Collections.Specialized.StringCollection Choices { get; private set; }
    }

    public class SPFieldValidationException : SPException
    {
        public SPFieldValidationException(string message) : base(message) { }
    }
}
