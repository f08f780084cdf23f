using System;

namespace NationalInstruments.SoftFrontPanel.Model
{
    /// <summary>
    /// An attribute whose current value is a boolean.
    /// </summary>
    public interface IBooleanAttribute
    {
        /// <summary>
        /// Gets the current value.
        /// </summary>
        bool CurrentValue { get; }
    }

    /// <summary>
    /// An attribute whose current value is an integer.
    /// </summary>
    public interface IIntegerAttribute
    {
        /// <summary>
        /// Gets the current value.
        /// </summary>
        long CurrentValue { get; }
    }

    /// <summary>
    /// An attribute whose current value is a double.
    /// </summary>
    public interface IDoubleAttribute
    {
        /// <summary>
        /// Gets the current value.
        /// </summary>
        double CurrentValue { get; }
    }

    /// <summary>
    /// An attribute whose current value is a member of an enumeration.
    /// </summary>
    /// <typeparam name="TEnum">The enumeration.</typeparam>
    public interface IEnumAttribute<TEnum> where TEnum : struct, Enum
    {
        /// <summary>
        /// Gets the current value.
        /// </summary>
        TEnum CurrentValue { get; }
    }

    /// <summary>
    /// An attribute whose current value is an array of integers.
    /// </summary>
    public interface IIntegerArrayAttribute
    {
        /// <summary>
        /// Gets the current array.
        /// </summary>
        long[] CurrentValue { get; }

        /// <summary>
        /// Gets the number of valid values at the start of <see cref="CurrentValue"/>.
        /// </summary>
        int Length { get; }
    }

    /// <summary>
    /// An attribute whose current value is an array of doubles.
    /// </summary>
    public interface IDoubleArrayAttribute
    {
        /// <summary>
        /// Gets the current array.
        /// </summary>
        double[] CurrentValue { get; }

        /// <summary>
        /// Gets the number of valid values at the start of <see cref="CurrentValue"/>.
        /// </summary>
        int Length { get; }
    }

    /// <summary>
    /// An attribute whose current value is an array of strings.
    /// </summary>
    public interface IStringArrayAttribute
    {
        /// <summary>
        /// Gets the current array.
        /// </summary>
        string[] CurrentValue { get; }

        /// <summary>
        /// Gets the number of valid values at the start of <see cref="CurrentValue"/>.
        /// </summary>
        int Length { get; }
    }

    /// <summary>
    /// An attribute whose current value is an array of digital states.
    /// </summary>
    public interface IDigitalStateArrayAttribute
    {
        /// <summary>
        /// Gets the current array.
        /// </summary>
        DigitalState[] CurrentValue { get; }

        /// <summary>
        /// Gets the number of valid values at the start of <see cref="CurrentValue"/>.
        /// </summary>
        int Length { get; }
    }

    /// <summary>
    /// An attribute whose current value is an array of digital samples.
    /// </summary>
    public interface IDigitalSampleArrayAttribute
    {
        /// <summary>
        /// Gets the current array.
        /// </summary>
        DigitalSample[] CurrentValue { get; }

        /// <summary>
        /// Gets the number of valid values at the start of <see cref="CurrentValue"/>.
        /// </summary>
        int Length { get; }
    }

    /// <summary>
    /// An attribute whose current value is a digital phosphor intensity image.
    /// </summary>
    public interface IIntensityAttribute
    {
        /// <summary>
        /// Gets the intensity values, one per pixel of the <see cref="Width"/> by
        /// <see cref="Height"/> image.
        /// </summary>
        byte[] CurrentValue { get; }

        /// <summary>
        /// Gets the number of columns (time).
        /// </summary>
        int Width { get; }

        /// <summary>
        /// Gets the number of rows (voltage).
        /// </summary>
        int Height { get; }
    }
}
