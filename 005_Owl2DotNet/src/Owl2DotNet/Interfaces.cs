/*
 * Describes a read-only view of an OWL ontology. Every entity carries a URI, a localized label,
 * its annotation values and the ontology it belongs to. The ontology lists each kind of entity,
 * looks one up by URI and exposes Thing as the root class. Classes link to their sub and super
 * classes and to their member individuals, individuals link back to the classes they instantiate,
 * and object properties carry a range and a set of characteristic flags.
 */
namespace ZALNEVIO.Labs.ProjectRepository.Owl2DotNet
{
    using System;
    using System.Collections.Generic;
    using Ontology.Helpers;

    /// <summary>Anything of an ontology that has a URI and labels.</summary>
    public interface IEntity
    {
        Uri Uri { get; }
        LocalizedString Label { get; }
        IDictionary<IAnnotationProperty, IValue> Annotations { get; }
        IOntology Ontology { get; }
    }

    public interface IOntology : IEntity
    {
        IClass Thing { get; }
        IEnumerable<IClass> Classes { get; }
        IClass GetClass(Uri uri);
        IEnumerable<IAnnotationProperty> AnnotationProperties { get; }
        IAnnotationProperty GetAnnotationProperty(Uri uri);
        IEnumerable<IDataProperty> DataProperties { get; }
        IDataProperty GetDataProperty(Uri uri);
        IEnumerable<IDataType> DataTypes { get; }
        IDataType GetDataType(Uri uri);
        IEnumerable<IIndividual> Individuals { get; }
        IIndividual GetIndividual(Uri uri);
        IEnumerable<IObjectProperty> ObjectProperties { get; }
        IObjectProperty GetObjectProperty(Uri uri);
    }

    public interface IClass : IEntity
    {
        IEnumerable<IClass> SubClasses { get; }
        IEnumerable<IClass> SuperClasses { get; }
        /// <summary>The individuals that are declared of this class.</summary>
        IEnumerable<IIndividual> Members { get; }
    }

    public interface IIndividual : IEntity
    {
        IEnumerable<IClass> InstanceOf { get; }
    }

    public interface IObjectProperty : IEntity
    {
        IEnumerable<IClass> Range { get; }
        PropertyCharacteristics Characteristics { get; }
    }

    public interface IDataProperty : IEntity
    {
    }

    public interface IDataType : IEntity
    {
        bool Validate(string s);
    }

    public interface IAnnotationProperty : IEntity
    {
        IEnumerable<IDataType> Range { get; }
    }

    public interface IValue
    {
        /// <summary>
        /// The raw literal text; DataType names the type it is read as, and that type's Validate
        /// can check the text.
        /// </summary>
        string Value { get; }
        IDataType DataType { get; }
    }

    /// <summary>OWL's property characteristics (owl:FunctionalProperty ... owl:IrreflexiveProperty).</summary>
    [Flags]
    public enum PropertyCharacteristics
    {
        /// <summary>
        /// Each value is its own bit, so characteristics combine with |: Functional | Transitive is
        /// 5, and HasFlag or &amp; tests a single one.
        /// </summary>
        None = 0,
        Functional = 1,
        InverseFunctional = 2,
        Transitive = 4,
        Symmetric = 8,
        Asymmetric = 16,
        Reflexive = 32,
        Irreflexive = 64
    }
}
