using NationalInstruments.SoftFrontPanel.Model;
using System;
using System.Security.Permissions;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>
    /// This class represents a digital waveform that has a waveform attributes and
    /// is serializable. 
    /// </summary>
    [NationalInstruments.DataInfrastructure.Descriptors.DataTypeDescriptorAttribute(
        typeof(CompressedDigitalWaveformDescriptor))]
    public sealed class CompressedDigitalWaveform : ISfpWaveform
    {
        /// <summary>
        /// All three attributes are stored as given; none is checked for null.
        /// </summary>
        private readonly IBooleanAttribute enabled;
        private readonly IDigitalStateArrayAttribute data;
        private readonly IIntegerArrayAttribute timestamps;

        /// <summary>
        /// Initializes a new instance of the CompressedDigitalWaveform class.
        /// </summary>
        /// <param name="enabled">Does the digital waveform have data?</param>
        /// <param name="data">Digital state data.</param>
        /// <param name="timestamps">Timestamps.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "2",
            Justification = "Nullable parameter",
            Target = "NationalInstruments.SoftFrontPanel.Controls.CompressedDigitalWaveform..ctor" +
            "(NationalInstruments.SoftFrontPanel.Model.IBooleanAttribute," +
            "NationalInstruments.SoftFrontPanel.Model.IDigitalStateArrayAttribute," +
            "NationalInstruments.SoftFrontPanel.Model.IIntegerArrayAttribute)")]
        public CompressedDigitalWaveform(
            IBooleanAttribute enabled,
            IDigitalStateArrayAttribute data,
            IIntegerArrayAttribute timestamps)
        {
            // No argument is validated here; a null enabled attribute only fails later when
            // Enabled is read through the interface.
            this.enabled = enabled;
            this.data = data;
            this.timestamps = timestamps;
        }

        /// <summary>
        /// Does the waveform have data?
        /// </summary>
        /// <value>
        /// <c>true</c> if enabled; <c>false</c> otherwise.
        /// </value>
        bool ISfpWaveform.Enabled
        {
            // Reads the live value of the attribute each time, so the answer can change after
            // construction.
            get { return enabled.CurrentValue; }
        }

        /// <summary>
        /// Gets the enabled attribute.
        /// </summary>
        /// <value>
        /// The enabled.
        /// </value>
        public IBooleanAttribute Enabled
        {
            get { return enabled; }
        }

        /// <summary>
        /// Gets the sample data.
        /// </summary>
        /// <value>
        /// The sample data.
        /// </value>
        public IDigitalStateArrayAttribute Data
        {
            get { return data; }
        }

        /// <summary>
        /// Gets the timestamps.
        /// </summary>
        /// <value>
        /// The timestamps.
        /// </value>
        public IIntegerArrayAttribute Timestamps
        {
            get { return timestamps; }
        }
    }
}
