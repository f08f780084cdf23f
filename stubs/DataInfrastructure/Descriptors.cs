// Stand-in for the vendor's data type descriptors (NationalInstruments.DataInfrastructure.Descriptors):
// the descriptor attribute and interfaces, and the one-argument Decompose extension.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NationalInstruments.DataInfrastructure.Descriptors;

namespace NationalInstruments.DataInfrastructure.Descriptors
{
    /// <summary>
    /// Names the descriptor of a data type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class DataTypeDescriptorAttribute : Attribute
    {
        /// <summary>Initializes the attribute; the library only declares it.</summary>
        public DataTypeDescriptorAttribute(Type descriptorType)
        {
        }
    }

    /// <summary>
    /// Describes the dimensions of a data type.
    /// </summary>
    public interface IDataTypeDescriptor<T>
    {
        /// <summary>Gets the types of the dimensions, slowest first.</summary>
        ReadOnlyCollection<Type> GetDimensionDataTypes(T value, Trait decomposeOption);
    }

    /// <summary>
    /// Decomposes a value into one buffer a dimension.
    /// </summary>
    public interface IOpMultiSample<T> : IDataTypeDescriptor<T>
    {
        /// <summary>Decomposes the value.</summary>
        IList<IBuffer> Decompose(T value, Trait decomposeOption);
    }

    /// <summary>
    /// Compares two values.
    /// </summary>
    public interface IOpComparison<T>
    {
        /// <summary>Compares <paramref name="left"/> with <paramref name="right"/>.</summary>
        int Compare(T left, T right);
    }
}

namespace NationalInstruments.DataInfrastructure
{
    /// <summary>
    /// Descriptor extensions.
    /// </summary>
    public static class DescriptorExtensions
    {
        /// <summary>Decomposes a value with no decompose option.</summary>
        public static IList<IBuffer> Decompose<T>(this IOpMultiSample<T> descriptor, T value)
        {
            return descriptor.Decompose(value, null);
        }
    }
}
