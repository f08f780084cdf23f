using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;

namespace NationalInstruments.SoftFrontPanel.Controls {
    
    
    public partial struct AnalogWaveformDescriptor : NationalInstruments.DataInfrastructure.Descriptors.IOpMultiSample<AnalogWaveform>, NationalInstruments.DataInfrastructure.Descriptors.IDataTypeDescriptor<AnalogWaveform> {
        
        public const string IntensityRealDataTraitName = "RealData";
        
        /// <summary>
        /// Holds the name of the WidthTrait.
        /// </summary>
        public const string IntensityWidthTraitName = "Width";
        
        /// <summary>
        /// Holds the name of the HeightTrait.
        /// </summary>
        public const string IntensityHeightTraitName = "Height";
        
        /// <summary>
        /// Holds the name of the VerticalOffsetTrait.
        /// </summary>
        public const string IntensityVerticalOffsetTraitName = "VerticalOffset";
        
        /// <summary>
        /// Holds the name of the VerticalMultiplierTrait.
        /// </summary>
        public const string IntensityVerticalMultiplierTraitName = "VerticalMultiplier";
        
        /// <summary>
        /// Holds the name of the HorizontalOffsetTrait.
        /// </summary>
        public const string IntensityHorizontalOffsetTraitName = "HorizontalOffset";
        
        /// <summary>
        /// Holds the name of the HorizontalMultiplierTrait.
        /// </summary>
        public const string IntensityHorizontalMultiplierTraitName = "HorizontalMultiplier";
        
        /// <summary>
        /// Holds the name of the intensity trait
        /// </summary>
        public const string IntensityPhosphorValueTraitName = "PhosphorValue";
        
        public System.Collections.Generic.IList<NationalInstruments.DataInfrastructure.IBuffer> Decompose(AnalogWaveform value, NationalInstruments.DataInfrastructure.Trait decomposeOption) {
            // Digital phosphor needs three things at once: it is not disabled, the sample mode is
            // Digital, and intensity data exists. If any one is missing, the plain sample buffers
            // are used.
            bool useDigitalPhosphor = !value.DisableDigitalPhosphor 
                        && (value.Waveform.SampleMode.CurrentValue == NationalInstruments.SoftFrontPanel.Model.MsoSampleMode.Digital) 
                        && (value.Waveform.Intensity != null);
            if (useDigitalPhosphor) {
                return this.DecomposeDigitalPhosphor(value);
            }
            else {
                return this.DecomposeStandardWaveform(value.Waveform);
            }
        }
        
        public System.Collections.ObjectModel.ReadOnlyCollection<System.Type> GetDimensionDataTypes(AnalogWaveform value, NationalInstruments.DataInfrastructure.Trait decomposeOption) {
            // This makes the same digital phosphor test as Decompose, so the types match the
            // buffers it returns.
            if (((value.Waveform.SampleMode.CurrentValue == NationalInstruments.SoftFrontPanel.Model.MsoSampleMode.Digital) 
                        && !value.DisableDigitalPhosphor
                        && (value.Waveform.Intensity != null))) {
                System.Type[] dataTypes = new System.Type[] {
                        typeof(int),
                        typeof(int),
                        typeof(byte)};
                return new System.Collections.ObjectModel.ReadOnlyCollection<System.Type>(dataTypes);
            }
            else {
                System.Type[] dataTypes = new System.Type[] {
                        typeof(int),
                        typeof(double)};
                return new System.Collections.ObjectModel.ReadOnlyCollection<System.Type>(dataTypes);
            }
        }
        
        private System.Collections.Generic.IList<NationalInstruments.DataInfrastructure.IBuffer> DecomposeDigitalPhosphor(AnalogWaveform waveformWrapper) {
            NationalInstruments.SoftFrontPanel.Model.IAnalogWaveform waveform = waveformWrapper.Waveform;
            int width = waveform.Intensity.Width;
            int height = waveform.Intensity.Height;
            // One column or fewer gives no usable horizontal span. Returning no buffers avoids
            // dividing by a zero or negative time range further down.
            if ((width <= 1)) {
                return new NationalInstruments.DataInfrastructure.IBuffer[0];
            }
            double minVisibleVoltage = waveformWrapper.MinimumVisibleIntensityVoltage;
            double minPlotVisibleVoltage = waveformWrapper.MinimumVisibleVoltage;
            double intensityVisibleRange = waveformWrapper.IntensityVoltageRange;
            double plotVisibleVoltageRange = waveformWrapper.VoltageRange;
            NationalInstruments.Controls.Range<double> timeRange = waveformWrapper.HorizontalAxis.Range;
            double rawPlotTimeRange = timeRange.Maximum - timeRange.Minimum;
            // Number of intensity columns that fall inside the on-screen divisions. Example: width
            // 1000 with 10 of 10 divisions on screen gives 1000; with 5 of 10 it gives 500.
            double intensityVisibleTimeCount = width * (waveformWrapper.Timing.HorizontalDivisionsOnScreen.CurrentValue / waveformWrapper.Timing.DivisionCount.CurrentValue);
            // Centers the visible intensity window inside the full intensity width: half of the
            // off-screen columns are skipped on the left. Example: width 1000, 10 of 12 divisions
            // on screen gives about 833 visible columns, so the start moves right by about 83
            // columns times the tick delta.
            double intensityStartTimeTb = waveformWrapper.IntensityTimeStartInTBTicks + ((width - intensityVisibleTimeCount) * waveformWrapper.IntensityTimeDeltaInTBTicks / 2.0);
            double intensityTimeRange = waveformWrapper.IntensityTimeDeltaInTBTicks * intensityVisibleTimeCount;
            // Ratio of the plot's visible voltage span to the intensity data's voltage span.
            // Example: a plot range of 2 V over an intensity range of 4 V gives 0.5. It is zero or
            // infinite when either range is zero, and no guard catches that.
            double voltageScalar = plotVisibleVoltageRange / intensityVisibleRange;
            // Ratio of the axis time span to the time covered by the visible intensity columns,
            // both in the same units as the axis range.
            double timeScalar = rawPlotTimeRange / intensityTimeRange;
            
            // Take timeScalar and account for the fact that rows represent a portion of the horizontal line spanning
            // multiple divisions. Invert this and it represents the scalar to convert N divisions to M divisions.
            double horizontalMultiplier = timeScalar * intensityVisibleTimeCount / width;
            
            // Midpoint of the intensity voltage window. Scaling happens about this point, so the
            // offset below first corrects for the shift that scaling about the center causes.
            double center = (minVisibleVoltage + (intensityVisibleRange / 2.0));
            // Offset, in fractions of the intensity range, that keeps the center fixed once the
            // data is scaled by voltageScalar. Example: min 0, range 4, so center 2; with scalar
            // 0.5 this gives (4 - 2) / 4 = 0.5.
            double verticalOffset = ((center / voltageScalar) - center) / intensityVisibleRange;
            // Adds the difference between where the intensity window starts and where the plot's
            // visible window starts, each as a fraction of its own range.
            verticalOffset += (minVisibleVoltage / intensityVisibleRange) - (minPlotVisibleVoltage / plotVisibleVoltageRange);
            // Time midpoint of the visible intensity window; the horizontal offset is worked out
            // about it the same way the vertical offset is worked out about the voltage center.
            double intensityTimeCenter = intensityStartTimeTb + (intensityTimeRange / 2.0);
            double horizontalOffset = ((intensityTimeCenter / timeScalar) - intensityTimeCenter) / intensityTimeRange;
            // Aligns the intensity window's start with the axis minimum, each as a fraction of its
            // own span.
            horizontalOffset += (intensityStartTimeTb / intensityTimeRange) - (timeRange.Minimum / rawPlotTimeRange);
            // Column and row buffers hold the two ends of the grid, 0 and width or 0 and height, and
            // each is tagged as an index buffer. The real grid data travels on the third buffer as
            // named traits.
            NationalInstruments.DataInfrastructure.Buffer<double> columnBuffer = NationalInstruments.DataInfrastructure.SequenceBufferPool.CreateIntervalBuffer(2, NationalInstruments.DataInfrastructure.Unit.None, 0, width, 1);
            columnBuffer.Traits.Add(NationalInstruments.DataInfrastructure.IndexBufferTrait.Instance);
            NationalInstruments.DataInfrastructure.Buffer<double> rowBuffer = NationalInstruments.DataInfrastructure.SequenceBufferPool.CreateIntervalBuffer(2, NationalInstruments.DataInfrastructure.Unit.None, 0, height, 1);
            rowBuffer.Traits.Add(NationalInstruments.DataInfrastructure.IndexBufferTrait.Instance);
            // A two-element placeholder dimension. The renderer takes the intensity array and
            // scaling from its traits, not from its values.
            NationalInstruments.DataInfrastructure.Buffer<double> plotDataBuffer = NationalInstruments.DataInfrastructure.SequenceBufferPool.CreateIntervalBuffer(2, NationalInstruments.DataInfrastructure.Unit.None, 0, 1, 1);
            // Add the buffer either way, even if empty, to maintain dimensional integrity
            plotDataBuffer.Traits.Add(new NationalInstruments.DataInfrastructure.NamedValueTrait(IntensityRealDataTraitName, waveform.Intensity.CurrentValue));
            plotDataBuffer.Traits.Add(new NationalInstruments.DataInfrastructure.NamedValueTrait(IntensityWidthTraitName, waveform.Intensity.Width));
            plotDataBuffer.Traits.Add(new NationalInstruments.DataInfrastructure.NamedValueTrait(IntensityHeightTraitName, waveform.Intensity.Height));
            // The vertical offset trait carries verticalOffset and the vertical multiplier
            // trait carries voltageScalar. Consumers read these traits by name, so keep this
            // pairing unless the reader changes with it.
            plotDataBuffer.Traits.Add(new NationalInstruments.DataInfrastructure.NamedValueTrait(IntensityVerticalOffsetTraitName, verticalOffset));
            plotDataBuffer.Traits.Add(new NationalInstruments.DataInfrastructure.NamedValueTrait(IntensityVerticalMultiplierTraitName, voltageScalar));
            plotDataBuffer.Traits.Add(new NationalInstruments.DataInfrastructure.NamedValueTrait(IntensityHorizontalOffsetTraitName, horizontalOffset));
            plotDataBuffer.Traits.Add(new NationalInstruments.DataInfrastructure.NamedValueTrait(IntensityHorizontalMultiplierTraitName, horizontalMultiplier));
            plotDataBuffer.Traits.Add(new NationalInstruments.DataInfrastructure.NamedValueTrait(IntensityPhosphorValueTraitName, waveformWrapper.PhosphorIntensity));
            return new NationalInstruments.DataInfrastructure.IBuffer[] {
                    columnBuffer,
                    rowBuffer,
                    plotDataBuffer};
        }
        
        /// <summary>
        /// Performs a standard decomposition of the provided IAnalogWaveform into dimension buffers
        /// </summary>
        /// <param name="waveform">The waveform to decompose</param>
        private System.Collections.Generic.IList<NationalInstruments.DataInfrastructure.IBuffer> DecomposeStandardWaveform(NationalInstruments.SoftFrontPanel.Model.IAnalogWaveform waveform) {
            long startVisibleSampleIndex = waveform.VisibleSamplesStartIndex.CurrentValue;
            long endVisibleSampleIndex = waveform.VisibleSamplesEndIndex.CurrentValue;
            
            // An empty sample array, or a visible span covering every sample from 0 to Length-1,
            // lets the buffer wrap the source array directly with no copy.
            if (((waveform.Samples.Length == 0) 
                        || ((startVisibleSampleIndex == 0) 
                        && (endVisibleSampleIndex == (waveform.Samples.Length - 1))))) {
                // No need to create subsampled buffers, entire data set is visible
                NumericArrayDataStore<double> samplesDataStore = new NumericArrayDataStore<double>(waveform.Samples.CurrentValue, waveform.Samples.Length);
                NationalInstruments.DataInfrastructure.Buffer<double> samplesBuffer = NumericArrayBufferPool.CreateNumericArrayBuffer(samplesDataStore, NationalInstruments.DataInfrastructure.Unit.None);
                // Times are generated as an interval sequence from Start, stepping by Delta, with
                // SampleStride passed in, so no time array is built.
                NationalInstruments.DataInfrastructure.Buffer<double> timesBuffer = NationalInstruments.DataInfrastructure.SequenceBufferPool.CreateIntervalBuffer(waveform.Samples.Length, NationalInstruments.DataInfrastructure.Unit.None, waveform.Start.CurrentValue, waveform.Delta.CurrentValue, ((int)(waveform.SampleStride.CurrentValue)));
                return new NationalInstruments.DataInfrastructure.IBuffer[] {
                        timesBuffer,
                        samplesBuffer};
            }
            else {
                // Create subsampled buffers that only contains the visible data set
                long sampleCount = ((endVisibleSampleIndex - startVisibleSampleIndex) + 1);
                double[] visibleSamples = new double[sampleCount];
                double[] visibleSampleTimes = new double[sampleCount];
                int visibleSampleIndex = 0;
                double[] waveformSamples = waveform.Samples.CurrentValue;
                double waveformDelta = waveform.Delta.CurrentValue;
                // Time of the first visible sample. Each later time adds Delta once per sample;
                // SampleStride is not applied on this path, unlike the full-range path.
                double visibleSampleTime = (waveform.Start.CurrentValue + (startVisibleSampleIndex * waveformDelta));
                for (long sampleIndex = startVisibleSampleIndex; (sampleIndex <= endVisibleSampleIndex); sampleIndex = (sampleIndex + 1)) {
                    visibleSamples[visibleSampleIndex] = waveformSamples[sampleIndex];
                    visibleSampleTimes[visibleSampleIndex] = visibleSampleTime;
                    visibleSampleIndex = (visibleSampleIndex + 1);
                    visibleSampleTime = (visibleSampleTime + waveformDelta);
                }
                
                NumericArrayDataStore<double> samplesDataStore = new NumericArrayDataStore<double>(visibleSamples, visibleSamples.Length);
                NationalInstruments.DataInfrastructure.Buffer<double> samplesBuffer = NumericArrayBufferPool.CreateNumericArrayBuffer(samplesDataStore, NationalInstruments.DataInfrastructure.Unit.None);
                NumericArrayDataStore<double> timesDataStore = new NumericArrayDataStore<double>(visibleSampleTimes, visibleSampleTimes.Length);
                NationalInstruments.DataInfrastructure.Buffer<double> timesBuffer = NumericArrayBufferPool.CreateNumericArrayBuffer(timesDataStore, NationalInstruments.DataInfrastructure.Unit.None);
                return new NationalInstruments.DataInfrastructure.IBuffer[] {
                        timesBuffer,
                        samplesBuffer};
            }
        }
    }
    
    /// <summary>
    /// Groups event commands so they can be registered and unregistered together. Each command is
    /// held at most once. EventsAreRegistered records whether the whole list is currently
    /// registered.
    /// </summary>
    public sealed class EventCommandList : IEventRegistrar {
        private readonly bool autoRegisterEvent;
        private readonly System.Collections.Generic.IList<IRegisterEventCommand> registerEventCommands = new System.Collections.Generic.List<IRegisterEventCommand>();
        public EventCommandList(bool autoRegisterEvent) {
            this.autoRegisterEvent = autoRegisterEvent;
            // With auto-registration the list is marked registered at once, even while empty, so
            // commands added later are registered as they are added.
            if (autoRegisterEvent) {
                this.RegisterEvents();
            }
        }
        
        /// <summary>
        /// Initializes a new instance of the EventCommandList class with multiple EventCommandLists.
        /// </summary>
        /// <param name="autoRegisterEvent">Indicates whether EventCommands should be automatically
        /// registered while added or unregistered while removed</param>
        /// <param name="lists">The groups of EventCommands to add</param>
        public EventCommandList(bool autoRegisterEvent, params EventCommandList[] lists) {
            this.autoRegisterEvent = autoRegisterEvent;
            // Null lists are skipped. Commands are added before registering, so each one is
            // registered exactly once, by RegisterEvents.
            NationalInstruments.EnumerableHelper.ForEach(lists.Where((EventCommandList list) => (list != null)), (EventCommandList list) => {
                this.Add(list);
            });
            if (autoRegisterEvent) {
                this.RegisterEvents();
            }
        }
        
        /// <summary>
        /// Gets whether events are currently registered
        /// </summary>
        public bool EventsAreRegistered {
            get;
            private set;
        }

        /// <summary>
        /// Adds an EventCommand to the EventCommandList
        /// </summary>
        /// <param name="eventCommand">The EventCommand to add</param>
        public void Add(IRegisterEventCommand eventCommand) {
            // Duplicates are ignored, so a command shared by several merged lists is registered
            // only once.
            if (!this.registerEventCommands.Contains(eventCommand)) {
                this.registerEventCommands.Add(eventCommand);
                if ((this.EventsAreRegistered && this.autoRegisterEvent)) {
                    eventCommand.RegisterEvent();
                }
            }
        }
        
        /// <summary>
        /// Adds IRegisterEventCommands to the EventCommandList
        /// </summary>
        /// <param name="eventCommands">The IRegisterEventCommands to add</param>
        public void Add(System.Collections.Generic.IEnumerable<IRegisterEventCommand> eventCommands) {
            foreach (IRegisterEventCommand eventCommand in eventCommands) {
                this.Add(eventCommand);
            }
        }
        
        /// <summary>
        /// Adds an EventCommandList to this EventCommandList
        /// </summary>
        /// <param name="eventCommandList">The EventCommandList to add</param>
        public void Add(EventCommandList eventCommandList) {
            this.Add(eventCommandList.registerEventCommands);
        }
        
        /// <summary>
        /// Removes an EventCommand from the EventCommandList
        /// </summary>
        /// <param name="eventCommand">The EventCommand to remove</param>
        public void Remove(IRegisterEventCommand eventCommand) {
            // The command is unregistered even when it is not in this list, and the remove still
            // runs afterwards.
            if ((this.EventsAreRegistered && this.autoRegisterEvent)) {
                eventCommand.UnregisterEvent();
            }
            this.registerEventCommands.Remove(eventCommand);
        }
        
        /// <summary>
        /// Removes IRegisterEventCommands from the EventCommandList
        /// </summary>
        /// <param name="eventCommands">The IRegisterEventCommands to remove</param>
        public void Remove(System.Collections.Generic.IEnumerable<IRegisterEventCommand> eventCommands) {
            foreach (IRegisterEventCommand eventCommand in eventCommands) {
                this.Remove(eventCommand);
            }
        }
        
        /// <summary>
        /// Removes an EventCommandList from this EventCommandList
        /// </summary>
        /// <param name="eventCommandList">The EventCommandList to remove</param>
        public void Remove(EventCommandList eventCommandList) {
            // A snapshot is taken first, so removing a list from itself does not change the
            // collection while it is being walked.
            this.Remove(eventCommandList.registerEventCommands.ToList());
        }
        
        /// <summary>
        /// Registers all commands's events
        /// </summary>
        public void RegisterEvents() {
            // A second call does nothing, so no command is subscribed twice.
            if (!this.EventsAreRegistered) {
                foreach (IRegisterEventCommand eventCommand in this.registerEventCommands) {
                    eventCommand.RegisterEvent();
                }
                this.EventsAreRegistered = true;
            }
        }
        
        /// <summary>
        /// Unregisters all commands's events
        /// </summary>
        public void UnregisterEvents() {
            if (this.EventsAreRegistered) {
                this.ForceUnregisterEvents();
            }
        }
        
        /// <summary>
        /// Forces an unregistration of the command's events.  This is intended to cleanup events that were
        /// autoregisterd out of sync with the command lists state.
        /// </summary>
        public void ForceUnregisterEvents() {
            foreach (IRegisterEventCommand eventCommand in this.registerEventCommands) {
                eventCommand.UnregisterEvent();
            }
            this.EventsAreRegistered = false;
        }
        
        /// <summary>
        /// Clears the list
        /// </summary>
        public void Clear() {
            // Unregisters before forgetting the commands; the other order would leave
            // subscriptions behind that nothing can undo.
            this.UnregisterEvents();
            this.registerEventCommands.Clear();
        }
    }

    /// <summary>
    /// Defines the event subscription behavior of an EventGate
    /// </summary>
    public enum EventGateType {
        
        /// <summary>
        /// Subscribe during construction and unsubscribe during disposal
        /// </summary>
        SubscribeThenUnsubscribe,
        
        /// <summary>
        /// Unsubscribe during construction and subscribe during disposal
        /// </summary>
        UnsubscribeThenSubscribe,
    }
    
    /// <summary>
    /// An EventGate is used to (un)subscribe IRegisterEventCommands via the using statement
    /// </summary>
    public class EventGate : System.IDisposable {
        
        private EventGateType gateType;
        
        private IRegisterEventCommand[] eventCommands;
        
        /// <summary>
        /// Initializes a new instance of the EventGate class
        /// </summary>
        /// <param name="gateType">The type of gating to perform</param>
        /// <param name="eventCommands">The IRegisterEventCommands to are being gated</param>
        public EventGate(EventGateType gateType, params IRegisterEventCommand[] eventCommands) {
            this.eventCommands = eventCommands;
            this.gateType = gateType;
            UpdateEventCommands(true);
        }
        
        void System.IDisposable.Dispose() {
            UpdateEventCommands(false);
        }
        
        private void UpdateEventCommands(bool duringConstructTime) {
            // Construction does one action and disposal the opposite: SubscribeThenUnsubscribe
            // registers first, UnsubscribeThenSubscribe unregisters first.
            if ((((this.gateType == EventGateType.SubscribeThenUnsubscribe) 
                        && (duringConstructTime != false)) 
                        || ((this.gateType == EventGateType.UnsubscribeThenSubscribe) 
                        && (duringConstructTime == false)))) {
                NationalInstruments.EnumerableHelper.ForEach(this.eventCommands, (IRegisterEventCommand command) => {
                    command.RegisterEvent();
                });
            }
            else {
                NationalInstruments.EnumerableHelper.ForEach(this.eventCommands, (IRegisterEventCommand command) => {
                    command.UnregisterEvent();
                });
            }
        }
    }
    
    /// <summary>
    /// An EventRegistrarGate is used to unregister IEventRegistrar events while in the gate and then subscribe again when the gate is exited
    /// </summary>
    public sealed class EventRegistrarGate : System.IDisposable {
        
        private IEventRegistrar eventRegistrar;
        
        public EventRegistrarGate(IEventRegistrar eventRegistrar) {
            this.eventRegistrar = eventRegistrar;
            this.eventRegistrar.UnregisterEvents();
        }
        
        public void Dispose() {
            this.eventRegistrar.RegisterEvents();
        }
    }
    
    
    /// <summary>
    /// Manages a pool of NumericArrayBuffers
    /// </summary>
    public sealed class NumericArrayBufferPool : NationalInstruments.DataInfrastructure.BufferPool {
        
        /// <summary>
        /// The cached instance of the NumericArrayBufferPool
        /// </summary>
        public static readonly NumericArrayBufferPool Instance = new NumericArrayBufferPool();
        
        /// <summary>
        /// Initializes a new instance of the NumericArrayBufferPool class.
        /// </summary>
        private NumericArrayBufferPool() {
        }
        
        /// <summary>
        /// Creates a new numeric array buffer
        /// </summary>
        /// <param name="array">The array of values to use</param>
        /// <returns>The new buffer</returns>
        public static NationalInstruments.DataInfrastructure.Buffer<TData> CreateNumericArrayBuffer<TData>(TData[] array) {
            NumericArrayDataStore<TData> dataStore = new NumericArrayDataStore<TData>(array, array.Length);
            return CreateNumericArrayBuffer<TData>(dataStore, NationalInstruments.DataInfrastructure.Unit.None);
        }
        
        /// <summary>
        /// Creates a new numeric array buffer
        /// </summary>
        /// <param name="dataStore">The array of values to use</param>
        /// <param name="unit">The units of the created buffer</param>
        /// <returns>The new buffer</returns>
        internal static NationalInstruments.DataInfrastructure.Buffer<TData> CreateNumericArrayBuffer<TData>(NumericArrayDataStore<TData> dataStore, NationalInstruments.DataInfrastructure.Unit unit) {
            return Instance.CreateBuffer(dataStore, unit);
        }
    }
    
    /// <summary>
    /// An NumericArrayDataStore is used to store the an array of values in a buffer
    /// </summary>
    internal sealed class NumericArrayDataStore<TDataType> : NationalInstruments.DataInfrastructure.Primitives.RawDataStore<TDataType> {
        
        private readonly TDataType[] array;
        
        private readonly int length;
        
        /// <summary>
        /// Initializes a new instance of the NumericArrayDataStore class.
        /// </summary>
        /// <param name="data">The array of values to use</param>
        /// <param name="length">The number of values to use</param>
        public NumericArrayDataStore(TDataType[] data, int length) {
            this.array = data;
            this.length = length;
        }
        
        /// <summary>
        /// Gets the size of the data store.
        /// </summary>
        public override int Size {
            get {
                return this.length;
            }
        }
        
        /// <summary>
        /// Gets a null.  This data store isn't intended to be recycled.
        /// </summary>
        public override NationalInstruments.DataInfrastructure.BufferPool BufferPool {
            // Returning null means no pool reclaims this store, which is why the reference
            // counting below is a no-op.
            get {
                return null;
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether the data in the buffer is volatile.
        /// </summary>
        public override bool IsVolatile {
            get {
                return false;
            }
        }
        
        public override TDataType this[int index] {
            get {
                return this.array[index];
            }
            set {
                this.array[index] = value;
            }
        }
        
        public override void AddReference() {
        }
        
        public override void RemoveReference() {
        }
        
        public override NationalInstruments.DataInfrastructure.Primitives.RawDataStore<TDataType> Copy() {
            // Copies only the first length elements, giving an independent store.
            TDataType[] bufferCopy = new TDataType[this.length];
            System.Array.Copy(this.array, bufferCopy, this.length);
            return new NumericArrayDataStore<TDataType>(bufferCopy, this.length);
        }
        
        protected override TDataType[] GetUnderlyingArrayForIndexer() {
            return this.array;
        }
    }

    /// <summary>
    /// Describes how the amplitude and offset controls interact with each other
    /// </summary>
    public enum AmplitudeOffsetControlMode {
        
        /// <summary>
        /// The amplitude off off command will adjust the amplitude and offset such that
        /// the offset remains constant but the amplitude is as requested
        /// </summary>
        Normal,
        
        /// <summary>
        /// The amplitude off off command will adjust the amplitude and offset such that
        /// the amplitude remains constant but the offset is as requested
        /// </summary>
        OffsetOnly,
    }
    
    /// <summary>
    /// A class the provides helper methods for validating strings
    /// </summary>
    internal static class TextValidationHelper {
        
        /// <summary>
        /// Holds a static string which matches a generic ip pattern.  Note that certain numeric ranges are considered invalid.
        /// We only support the IPv4 format currently.  It could easily be updated to also check IPV6 addresses if need be.
        /// </summary>
        private const string IpAddressRegex = "\\b^(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\\.(" +
            "25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\\.(25[0-4]|2[0-4][0-9]|[01]?[0-9][0-9]?)$\\b";
        
        /// <summary>
        /// Validates an ipV4 address given an input string, which is composed of 4 octets
        /// separated by decimal points (i.e. 255.255.255.255
        /// </summary>
        /// <param name="address">The address to validate</param>
        /// <returns>A bool indicating whether the address is valid</returns>
        internal static bool IPv4AddressIsValid(string address) {
            // A null address throws inside Regex.Match; it does not return false.
            bool isValid = PerformBasicIPValidation(address);
            if (isValid) {
                // Last octet can't be 0.
                isValid = (Convert.ToInt32(address.Split('.').Last()) != 0);
            }
            return isValid;
        }
        
        /// <summary>
        /// Validates an DNS Server or Gateway address given an input string, which is composed of 4 octets
        /// separated by decimal points (i.e. 192.168.1.254
        /// </summary>
        /// <param name="address">The address to validate</param>
        /// <returns>A bool indicating whether the address is valid</returns>
        internal static bool DnsServerOrGatewayAddressIsValid(string address) {
            return PerformBasicIPValidation(address);
        }
        
        /// <summary>
        /// Validates a subnet mask given an input string, which is composed of 4 octets
        /// separated by decimal points (i.e 255.255.255.0
        /// </summary>
        /// <param name="mask">The subnet mask to validate</param>
        /// <returns>A bool indicating whether the subnet mask is valid</returns>
        internal static bool SubnetMaskIsValid(string mask) {
            bool isValid = PerformBasicIPValidation(mask);
            if (isValid) {
                string[] octets = mask.Split('.');
                // A mask whose first octet is zero is rejected, including 0.0.0.0.
                if (Convert.ToInt32(octets[0]) == 0) {
                    return false;
                }
                bool seenFalse = false;
                foreach (string stringOctet in octets) {
                    byte byteOctet = Convert.ToByte(stringOctet);
                    BitArray bits = new BitArray(new byte[] {
                                byteOctet});
                    var bitArray = new bool[bits.Count];
                    bits.CopyTo(bitArray, 0);
                    // BitArray stores the least significant bit first; reversing puts the most
                    // significant bit first, so the checks run left to right across the mask.
                    Array.Reverse(bitArray);
                    foreach (bool isSet in bitArray) {
                        if (!isSet) {
                            seenFalse = true;
                        }
                        else if (seenFalse) {
                            return false;
                        }
                    }
                }
                return true;
            }
            return isValid;
        }
        
        /// <summary>
        /// Validates a device name, which must compose only alphabetical, numeric, or the '-' finder character
        /// </summary>
        /// <param name="name">The device name to validate</param>
        /// <returns>A bool indicating whether the device name is valid</returns>
        internal static bool DeviceNameIsValid(string name) {
            if (string.IsNullOrEmpty(name)) {
                return false;
            }
            
            char firstCharacter = name.First();
            char lastCharacter = name.Last();
            if ((!(IsCharacterAlphanumeric(firstCharacter) 
                        && IsCharacterAlphanumeric(lastCharacter)))) {
                return false;
            }
            // seenNonNumeric is set by any non-digit character, so the name passes only if at least
            // one character is not a digit. A name made only of digits, such as "123", fails.
            bool seenNonNumeric = false;
            foreach (char character in name) {
                if (!IsCharacterNumeric(character)) {
                    seenNonNumeric = true;
                }
                if (!(IsCharacterAlphanumeric(character) || (character == '-'))) {
                    return false;
                }
            }
            return seenNonNumeric;
        }
        
        /// <summary>
        /// Returns whether the passed char is alphanumeric or not
        /// </summary>
        /// <param name="character">The character to validate</param>
        /// <returns>A bool indicating whether the character is alphanumeric</returns>
        private static bool IsCharacterAlphanumeric(char character) {
            // Only ASCII letters and digits count here. Letters outside ASCII are rejected.
            if (((character >= 97) 
                        && (character <= 122))) {
                return true;
            }
            if (((character >= 65) 
                        && (character <= 90))) {
                return true;
            }
            if (IsCharacterNumeric(character)) {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Returns whether the passed char is numeric or not
        /// </summary>
        /// <param name="character">The numeric character to validate</param>
        /// <returns>A bool indicating whether the character is a number or not</returns>
        private static bool IsCharacterNumeric(char character) {
            if (((character >= 48) 
                        && (character <= 57))) {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Returns whether the given string matches a general ip format
        /// </summary>
        /// <param name="address">The string to verify</param>
        /// <returns>A bool indicating whether the address is in a general ipV4 format</returns>
        private static bool PerformBasicIPValidation(string address) {
            return Regex.Match(address, TextValidationHelper.IpAddressRegex).Success;
        }
    }
    
    /// <summary>
    /// An XYWaveform is an ISfpWaveform which represents a digitized (un)bounded waveform of x and y values
    /// </summary>
    [NationalInstruments.DataInfrastructure.Descriptors.DataTypeDescriptorAttribute(typeof(XYWaveformDescriptor))]
    public sealed class XYWaveform : ISfpWaveform {
        
        private readonly NationalInstruments.SoftFrontPanel.Model.IMsoXYChannel channel;
        
        /// <summary>
        /// Initializes a new instance of the XYWaveform class from an IMsoXYChannel
        /// </summary>
        /// <param name="channel">The IMsoXYChannel to wrap</param>
        public XYWaveform(NationalInstruments.SoftFrontPanel.Model.IMsoXYChannel channel) {
            // The plot is captured when the waveform is built, while Enabled and
            // WaveformSampleMode read the channel again on each access.
            this.Plot = channel.ParametricData;
            this.channel = channel;
        }
        
        /// <summary>
        /// Gets a boolean value indicating whether this waveform is enabled
        /// </summary>
        public bool Enabled {
            get {
                return this.channel.Enabled.CurrentValue;
            }
        }
        
        /// <summary>
        /// Gets the parametric data that represents this XYWaveform
        /// </summary>
        public NationalInstruments.SoftFrontPanel.Model.IParametricPlot Plot {
            get;
            private set;
        }
        
        /// <summary>
        /// Gets the wave sampling mode for this channel.
        /// </summary>
        public NationalInstruments.SoftFrontPanel.Model.MsoSampleMode WaveformSampleMode {
            get {
                return this.channel.Data.SampleMode.CurrentValue;
            }
        }
    }
    
    /// <summary>
    /// A DataTypeDescriptor which decomposes an XY waveform
    /// </summary>
    public partial struct XYWaveformDescriptor : NationalInstruments.DataInfrastructure.Descriptors.IOpMultiSample<XYWaveform>, NationalInstruments.DataInfrastructure.Descriptors.IDataTypeDescriptor<XYWaveform> {
        
        /// <summary>
        /// Decomposes a value into 1 or more dimensions
        /// </summary>
        /// <param name="waveform">The waveform object to decompose</param>
        /// <param name="decomposeOption">The decomposition configuration to use</param>
        /// <returns>The decomposed dimensions of the XY value</returns>
        public System.Collections.Generic.IList<NationalInstruments.DataInfrastructure.IBuffer> Decompose(XYWaveform waveform, NationalInstruments.DataInfrastructure.Trait decomposeOption) {
            // The buffers wrap the plot's current arrays without copying them. Each dimension
            // takes its own array length, so X and Y can differ in length.
            NumericArrayDataStore<double> xDataStore = new NumericArrayDataStore<double>(waveform.Plot.XValues.CurrentValue, waveform.Plot.XValues.Length);
            NumericArrayDataStore<double> yDataStore = new NumericArrayDataStore<double>(waveform.Plot.YValues.CurrentValue, waveform.Plot.YValues.Length);
            NationalInstruments.DataInfrastructure.Buffer<double> xBuffer = NumericArrayBufferPool.CreateNumericArrayBuffer(xDataStore, NationalInstruments.DataInfrastructure.Unit.None);
            NationalInstruments.DataInfrastructure.Buffer<double> yBuffer = NumericArrayBufferPool.CreateNumericArrayBuffer(yDataStore, NationalInstruments.DataInfrastructure.Unit.None);
            return new NationalInstruments.DataInfrastructure.IBuffer[] {
                    xBuffer,
                    yBuffer};
        }
        
        /// <summary>
        /// Gets the types of each dimension that the most recently decomposed value will have.
        /// </summary>
        /// <param name="value">The waveform to test for data types</param>
        /// <param name="decomposeOption">A trait for the operation context of the descriptor.</param>
        /// <returns>A list of the dimensional data types.</returns>
        public System.Collections.ObjectModel.ReadOnlyCollection<System.Type> GetDimensionDataTypes(XYWaveform value, NationalInstruments.DataInfrastructure.Trait decomposeOption) {
            System.Type[] dataTypes = new System.Type[] {
                    typeof(double),
                    typeof(double)};
            return new System.Collections.ObjectModel.ReadOnlyCollection<System.Type>(dataTypes);
        }
    }

    /// <summary>
    /// The direction of a line
    /// </summary>
    [System.FlagsAttribute()]
    public enum LineRendererOrientation {
        
        /// <summary>
        /// A horizontal only line
        /// </summary>
        Horizontal = 1,
        
        /// <summary>
        /// A vertical only line
        /// </summary>
        Vertical = 2,
        
        /// <summary>
        /// A horizontal and vertical bidirectional line
        /// </summary>
        Both = 3,
    }

    /// <summary>
    /// All the states available to a Gpio line
    /// </summary>
    public enum GpioLineState {
        
        /// <summary>
        /// A state that indicates that this line should drive input tri-states
        /// </summary>
        Input = 0,
        
        /// <summary>
        /// A state that indicates that this line should drive outputs
        /// </summary>
        Output = 1,
    }

    /// <summary>
    /// All possible HandleOffScreenVisiblity enumerations which provide alignment when offscreen for a handle
    /// </summary>
    public enum HandleOffScreenVisibility {
        
        /// <summary>
        /// A value indicating the handle will utilize the two tone mask
        /// </summary>
        On = 0,
        
        /// <summary>
        /// A value indicating the left edge of the handle will be on the bounds of its parent
        /// </summary>
        OffLeft = 1,
        
        /// <summary>
        /// A value indicating the right edge of the handle will be on the bounds of its parent
        /// </summary>
        OffRight = 2,
        
        /// <summary>
        /// A value indicating the top edge of the handle will be on the bounds of its parent
        /// </summary>
        OffTop = 3,
        
        /// <summary>
        /// A value indicating the bottom edge of the handle will be on the bounds of its parent
        /// </summary>
        OffBottom = 4,
    }
    
    public enum HandlePositionMode {
        
        Percentage = 0,
        
        Pixel = 1,
        
        Division = 2,
    }
    
    /// <summary>
    /// An interface for getting major and minor division information
    /// </summary>
    public interface IDivisionInformation {
        
        /// <summary>
        /// Gets the horizontal divisions on screen
        /// </summary>
        double HorizontalDivisionsOnScreen {
            get;
        }
        
        /// <summary>
        /// Gets the vertical divisions on screen
        /// </summary>
        double VerticalDivisionsOnScreen {
            get;
        }
    }
    
    /// <summary>
    /// An interface an object implements to return an EventCommandList
    /// </summary>
    public interface IEventCollector {
        
        /// <summary>
        /// Gets the EventCommandList which contains event commands registered by this control
        /// </summary>
        EventCommandList MainEventCommandList {
            get;
        }
    }
    
    /// <summary>
    /// An interface which an object that registers IRegisterCommands should implement
    /// </summary>
    public interface IEventRegistrar {
        
        void RegisterEvents();
        
        void UnregisterEvents();
    }

    /// <summary>
    /// An event which emulates a WPF Command pattern.  This is implemented by objects which want to declaritively
    /// encapsulate and register events which utilize a weakeventmanager
    /// </summary>
    public interface IRegisterEventCommand {
        void RegisterEvent();
        void UnregisterEvent();
    }

    /// <summary>
    /// An ISfpWaveform is an object has but does not necessarily store waveform data.
    /// </summary>
    public interface ISfpWaveform {
        bool Enabled {
            get;
        }
    }

    /// <summary>
    /// The common ordering of text and numeric boxes in an ItemPicker
    /// </summary>
    public enum ItemPickerVisual {
        
        /// <summary>
        /// A visual where the text box is to the left of the numeric
        /// </summary>
        Horizontal = 0,
        
        /// <summary>
        /// A visual where the text box is to the top of the numeric
        /// </summary>
        Vertical = 1,
        
        /// <summary>
        /// A visual which adheres to the Horizontal layout but adds an additional plus minus component
        /// to the numeric control.
        /// </summary>
        HorizontalWithPlusMinus = 2,
    }

    /// <summary>
    /// An enumeration indicating the current overload mode of a SourceMeasureUnit
    /// </summary>
    public enum VpsComplianceMode {
        
        /// <summary>
        /// A mode which indicates that the SMU is operating within specified limits
        /// </summary>
        None = 0,
        
        /// <summary>
        /// A mode which indicates that the SMU is operating in constant current
        /// due to a previous overcurrent problem.
        /// </summary>
        ConstantCurrent = 1,
        
        /// <summary>
        /// A mode which indicates that the SMU is operating in constant voltage
        /// due to a previous overvoltage problem.
        /// </summary>
        ConstantVoltage = 2,
    }
}
