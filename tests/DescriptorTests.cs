/*
 * Checks how each waveform descriptor's Decompose turns a model object into a list of typed
 * buffers: analog samples with their times, digital phosphor intensity grids with scaling traits,
 * compressed digital timestamps and states, decoded bus strings, and XY pairs. Every test builds
 * fakes from ModelFakes, calls Decompose with a null second argument, and reads the buffers back
 * through the Values and Named helpers. Buffers are identified by position. The index or time
 * buffer comes first and the data buffer after it. Scaling and labels travel as named traits, not
 * as extra buffers.
 */
using System.Linq;
using NationalInstruments;
using NationalInstruments.Controls;
using NationalInstruments.DataInfrastructure;
using NationalInstruments.SoftFrontPanel.Model;
using Xunit;

namespace NationalInstruments.SoftFrontPanel.Controls.Tests
{
    public class DescriptorTests
    {
        /// <summary>
        /// Reads every element of a double buffer into an array so whole buffers can be compared
        /// with Assert.Equal. The cast throws InvalidCastException if the descriptor produced
        /// another element type, so a type change fails the test.
        /// </summary>
        private static double[] Values(IBuffer buffer)
        {
            var doubles = (Buffer<double>)buffer;
            return Enumerable.Range(0, doubles.Size).Select(i => doubles[i]).ToArray();
        }

        /// <summary>
        /// Generic form for long, DigitalState and other element types, with the same cast rule as
        /// the double version.
        /// </summary>
        private static T[] Values<T>(IBuffer buffer)
        {
            var typed = (Buffer<T>)buffer;
            return Enumerable.Range(0, typed.Size).Select(i => typed[i]).ToArray();
        }

        /// <summary>
        /// Returns the value of the one named trait with this name. Single throws when the trait is
        /// missing or appears more than once, so each lookup also checks that the name is unique on
        /// the buffer.
        /// </summary>
        private static object Named(IBuffer buffer, string name)
        {
            return NamedValueTrait.GetNamedTraits(buffer.Traits, name).Single().Value;
        }

        /// <summary>
        /// Builds a waveform that meets every phosphor condition: digital sample mode, an intensity
        /// grid, nonzero voltage and time deltas, an axis from 0.2 to 1.2, and 0.5 volts per
        /// division. The final 7 later appears as the phosphor value trait. Callers change the
        /// result afterwards to break one condition at a time.
        /// </summary>
        private static AnalogWaveform PhosphorWaveform(AnalogWaveformModel model, IIntensityAttribute intensity)
        {
            model.SampleMode = new SampleModeAttribute(MsoSampleMode.Digital);
            model.Intensity = intensity;
            model.IntensityVoltageDelta = new DoubleAttribute(0.04);
            model.IntensityTimeDeltaInTBTicks = new DoubleAttribute(0.01);
            var axis = new Axis<double> { Range = new Range<double>(0.2, 1.2) };
            var channel = new AnalogChannel { VoltsPerDivision = 0.5 };
            return new AnalogWaveform(model, channel, axis, new Timing(), new IntegerAttribute(7));
        }

        [Fact]
        public void AnalogFullRangeWrapsSamplesWithTimesFromStartDeltaAndStride()
        {
            var model = new AnalogWaveformModel(1, 2, 3, 4) { Start = new DoubleAttribute(10), Delta = new DoubleAttribute(0.5) };
            var buffers = new AnalogWaveformDescriptor().Decompose(new AnalogWaveform(model, new AnalogChannel()), null);

            // Times follow start plus index times delta: 10, 10 + 0.5, 10 + 2 × 0.5, 10 + 3 × 0.5.
            Assert.Equal(new[] { 10, 10.5, 11, 11.5 }, Values(buffers[0]));
            Assert.Equal(new double[] { 1, 2, 3, 4 }, Values(buffers[1]));

            // With a stride of 2, the expected times match start plus delta times the index
            // divided by the stride, rounded down. Indices 0 and 1 give 10, and indices 2 and 3
            // give 10.5.
            model.SampleStride = new IntegerAttribute(2);
            buffers = new AnalogWaveformDescriptor().Decompose(new AnalogWaveform(model, new AnalogChannel()), null);
            Assert.Equal(new[] { 10, 10, 10.5, 10.5 }, Values(buffers[0]));
        }

        [Fact]
        public void AnalogVisiblePartCopiesOnlyVisibleSamplesAndTheirTimes()
        {
            var model = new AnalogWaveformModel(1, 2, 3, 4, 5)
            {
                Start = new DoubleAttribute(10),
                Delta = new DoubleAttribute(0.5),
                VisibleSamplesStartIndex = new IntegerAttribute(1),
                VisibleSamplesEndIndex = new IntegerAttribute(3),
                SampleStride = new IntegerAttribute(2),
            };
            // The end index is inclusive, so indices 1 to 3 keep three of the five samples.
            var buffers = new AnalogWaveformDescriptor().Decompose(new AnalogWaveform(model, new AnalogChannel()), null);

            // Here each time is start plus the sample's own index times delta, so index 1 gives
            // 10.5. The stride of 2 set above does not change these times, unlike in the
            // full-range case.
            Assert.Equal(new[] { 10.5, 11, 11.5 }, Values(buffers[0]));
            Assert.Equal(new double[] { 2, 3, 4 }, Values(buffers[1]));
        }

        [Fact]
        public void DigitalPhosphorCarriesIntensityGridAndScalingAsTraits()
        {
            var intensity = new IntensityAttribute(100, 50);
            var waveform = PhosphorWaveform(new AnalogWaveformModel(1, 2), intensity);

            var buffers = new AnalogWaveformDescriptor().Decompose(waveform, null);

            // Phosphor output is three buffers, in this order: column positions, row positions,
            // then the intensity data.
            Assert.Equal(3, buffers.Count);
            // Each position buffer holds only its bounds, 0 and the grid width 100 or height 50,
            // not one entry per column or row.
            Assert.Equal(new double[] { 0, 100 }, Values(buffers[0]));
            Assert.Equal(new double[] { 0, 50 }, Values(buffers[1]));
            Assert.Contains(IndexBufferTrait.Instance, buffers[0].Traits);
            var data = buffers[2];
            // Assert.Same shows the grid array is passed through by reference, not copied into the
            // trait.
            Assert.Same(intensity.CurrentValue, Named(data, AnalogWaveformDescriptor.IntensityRealDataTraitName));
            // Assert.Equal against an object compares boxed values. These traits must therefore
            // hold int, and the phosphor value trait below must hold a double rather than the long
            // that was passed in.
            Assert.Equal(100, Named(data, AnalogWaveformDescriptor.IntensityWidthTraitName));
            Assert.Equal(50, Named(data, AnalogWaveformDescriptor.IntensityHeightTraitName));
            // Plot range 4 V over an intensity range of 2 V, both windows placed as their offsets say.
            Assert.Equal(0.25, (double)Named(data, AnalogWaveformDescriptor.IntensityVerticalOffsetTraitName), 9);
            // The intensity range in the comment above is 50 rows × 0.04 V = 2 V, and 4 / 2 gives
            // this multiplier.
            Assert.Equal(2.0, (double)Named(data, AnalogWaveformDescriptor.IntensityVerticalMultiplierTraitName), 9);
            // The expected horizontal multiplier of 1.0 numerically equals the axis span, 1.2 −
            // 0.2, divided by 100 columns × 0.01 ticks.
            Assert.Equal(-0.2, (double)Named(data, AnalogWaveformDescriptor.IntensityHorizontalOffsetTraitName), 9);
            Assert.Equal(1.0, (double)Named(data, AnalogWaveformDescriptor.IntensityHorizontalMultiplierTraitName), 9);
            Assert.Equal(7.0, Named(data, AnalogWaveformDescriptor.IntensityPhosphorValueTraitName));
        }

        [Fact]
        public void PhosphorNeedsDigitalModeIntensityAndNoDisableElsePlainSamples()
        {
            var disabled = PhosphorWaveform(new AnalogWaveformModel(1, 2), new IntensityAttribute(100, 50));
            disabled.DisableDigitalPhosphor = true;
            var noIntensity = PhosphorWaveform(new AnalogWaveformModel(1, 2), null);
            var normalModel = new AnalogWaveformModel(1, 2);
            var normal = PhosphorWaveform(normalModel, new IntensityAttribute(100, 50));
            // This is set after the helper runs because the helper always switches the mode to
            // digital.
            normalModel.SampleMode = new SampleModeAttribute(MsoSampleMode.Normal);

            // Each waveform breaks exactly one phosphor condition, and each must fall back to the
            // plain time and sample pair.
            foreach (var waveform in new[] { disabled, noIntensity, normal })
            {
                var buffers = new AnalogWaveformDescriptor().Decompose(waveform, null);
                Assert.Equal(2, buffers.Count);
                Assert.Equal(new double[] { 1, 2 }, Values(buffers[1]));
            }
        }

        [Fact]
        public void PhosphorWithOneIntensityColumnGivesNoBuffers()
        {
            // A width of 1 with a nonzero height yields an empty list, not the plain sample pair.
            var waveform = PhosphorWaveform(new AnalogWaveformModel(1, 2), new IntensityAttribute(1, 50));

            Assert.Empty(new AnalogWaveformDescriptor().Decompose(waveform, null));
        }

        [Fact]
        public void CompressedDigitalGivesIncreasingIndexTimestampsThenStates()
        {
            // The waveform is enabled and has as many timestamps as states.
            var waveform = new CompressedDigitalWaveform(
                new BooleanAttribute(true),
                new DigitalStateArrayAttribute(DigitalState.Zero, DigitalState.One, DigitalState.ForceOff),
                new IntegerArrayAttribute(0, 5, 9));

            var buffers = new CompressedDigitalWaveformDescriptor().Decompose(waveform, null);

            Assert.Equal(new long[] { 0, 5, 9 }, Values<long>(buffers[0]));
            Assert.Contains(IndexBufferTrait.Instance, buffers[0].Traits);
            // The timestamp buffer is declared increasing for the rising indices 0, 5, 9.
            Assert.Equal(Monotonicity.Increasing, buffers[0].Traits.GetMonotonicity());
            Assert.Equal(new[] { DigitalState.Zero, DigitalState.One, DigitalState.ForceOff }, Values<DigitalState>(buffers[1]));
        }

        [Fact]
        public void CompressedDigitalDisabledOrMismatchedGivesTwoEmptyBuffers()
        {
            var states = new DigitalStateArrayAttribute(DigitalState.Zero, DigitalState.One);
            var disabled = new CompressedDigitalWaveform(new BooleanAttribute(false), states, new IntegerArrayAttribute(0, 5));
            // One timestamp for two states counts as a mismatch, even while the waveform is
            // enabled.
            var mismatched = new CompressedDigitalWaveform(new BooleanAttribute(true), states, new IntegerArrayAttribute(0));

            foreach (var waveform in new[] { disabled, mismatched })
            {
                var buffers = new CompressedDigitalWaveformDescriptor().Decompose(waveform, null);
                // Even empty output keeps the element types long and DigitalState, the same types
                // as for good input.
                Assert.Equal(new[] { typeof(long), typeof(DigitalState) }, buffers.Select(b => b.DataType));
                Assert.All(buffers, b => Assert.Equal(0, b.Size));
                // Empty output drops the index trait as well.
                Assert.Empty(buffers[0].Traits);
            }
        }

        /// <summary>
        /// Builds a bus whose channels all share the timestamps 0, 4, 8 and whose three samples are
        /// each sampleWidth states wide. The two decoded strings point at timestamp indices 0 and
        /// 2. A channel count equal to sampleWidth gives the consistent case.
        /// </summary>
        private static SoftwareBus Bus(int channels, int sampleWidth)
        {
            var timestamps = new IntegerArrayAttribute(0, 4, 8);
            var line = Enumerable.Repeat(DigitalState.One, sampleWidth).ToArray();
            return new SoftwareBus
            {
                DigitalChannels = Enumerable.Range(0, channels).Select(i => new DigitalChannel { Timestamps = timestamps }).ToArray(),
                DigitalSamples = new DigitalSampleArrayAttribute(Enumerable.Range(0, 3).Select(i => new DigitalSample(line, 0)).ToArray()),
                DecodedData = new StringArrayAttribute("0x1F", "0x20"),
                DecodedTimestampIndices = new IntegerArrayAttribute(0, 2),
            };
        }

        [Fact]
        public void DecodedBusTiesEachDecodedStringToItsTimestampIndex()
        {
            // Two channels and two-state samples agree, so the output is filled.
            var buffers = new DecodedSoftwareBusDataDescriptor().Decompose(new DecodedSoftwareBusData(Bus(2, 2)), null);

            Assert.Equal(new long[] { 0, 4, 8 }, Values<long>(buffers[0]));
            Assert.Contains(IndexBufferTrait.Instance, buffers[0].Traits);
            // The sample buffer has one element per sample, 3 in all, and the width of 2 appears
            // as the Largest Sample Size trait.
            Assert.Equal(3, buffers[1].Size);
            Assert.Equal(2, Named(buffers[1], "Largest Sample Size"));
            var decoded = NamedValueTrait.GetNamedTraits(buffers[1].Traits, DecodedSoftwareBusDataDescriptor.DecodedData).ToArray();
            Assert.Equal(new object[] { "0x1F", "0x20" }, decoded.Select(t => t.Value));
            // Each decoded string becomes its own trait, scoped to one element at its timestamp
            // index: the first string at 0, the second at 2.
            Assert.Equal(new int?[] { 0, 2 }, decoded.Select(t => t.Scope.StartIndex));
            Assert.All(decoded, t => Assert.Equal(1, t.Scope.Length));
        }

        [Fact]
        public void DecodedBusWithoutChannelsOrOfOtherWidthGivesEmptyBuffers()
        {
            // Zero channels, and three channels against two-state samples, are both inconsistent
            // inputs.
            foreach (var bus in new[] { Bus(0, 2), Bus(3, 2) })
            {
                var buffers = new DecodedSoftwareBusDataDescriptor().Decompose(new DecodedSoftwareBusData(bus), null);
                Assert.All(buffers, b => Assert.Equal(0, b.Size));
                // In this case Largest Sample Size reports the channel count, 0 or 3, not the
                // sample width of 2.
                Assert.Equal(bus.DigitalChannels.Count, Named(buffers[1], "Largest Sample Size"));
                Assert.Empty(NamedValueTrait.GetNamedTraits(buffers[1].Traits, DecodedSoftwareBusDataDescriptor.DecodedData));
            }
        }

        [Fact]
        public void XYWrapsEachDimensionWithItsOwnLength()
        {
            // The lengths 3 and 2 differ on purpose, to show that neither dimension is trimmed or
            // padded to match the other.
            var plot = new ParametricPlot { XValues = new DoubleArrayAttribute(1, 2, 3), YValues = new DoubleArrayAttribute(4, 5) };
            var waveform = new XYWaveform(new XYChannel { ParametricData = plot });

            var buffers = new XYWaveformDescriptor().Decompose(waveform, null);

            Assert.Equal(new double[] { 1, 2, 3 }, Values(buffers[0]));
            Assert.Equal(new double[] { 4, 5 }, Values(buffers[1]));
        }
    }
}
