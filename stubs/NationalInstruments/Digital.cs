// Stand-in for the vendor's digital data types (DigitalState, DigitalSample) in the
// NationalInstruments root namespace.
namespace NationalInstruments
{
    /// <summary>
    /// The state of one digital line. The members start at 1, so the default value (0) is the
    /// empty state of a sample that was never configured.
    /// </summary>
    public enum DigitalState
    {
        /// <summary>Logic low.</summary>
        Zero = 1,

        /// <summary>Logic high.</summary>
        One,

        /// <summary>Driven up.</summary>
        ForceUp,

        /// <summary>Driven down.</summary>
        ForceDown,

        /// <summary>Not driven.</summary>
        ForceOff,
    }

    /// <summary>
    /// Tests on digital states.
    /// </summary>
    public static class DigitalStateExtensions
    {
        /// <summary>
        /// Gets whether the state was never configured.
        /// </summary>
        public static bool IsEmpty(this DigitalState state)
        {
            return state == default(DigitalState);
        }

        /// <summary>
        /// Gets whether the state is a configured state other than logic low or high.
        /// </summary>
        public static bool IsIndeterminate(this DigitalState state)
        {
            return !state.IsEmpty() && state != DigitalState.Zero && state != DigitalState.One;
        }
    }

    /// <summary>
    /// The states of the lines of one digital sample, with the plot index and, where one line is
    /// meant, the line that the sample belongs to.
    /// </summary>
    public struct DigitalSample
    {
        private readonly DigitalState[] states;

        /// <summary>
        /// Initializes a sample of all lines of the plot at <paramref name="index"/>.
        /// </summary>
        public DigitalSample(DigitalState[] states, int index)
            : this(states, index, -1)
        {
        }

        /// <summary>
        /// Initializes a sample of one line of the plot at <paramref name="index"/>.
        /// </summary>
        public DigitalSample(DigitalState[] states, int index, int line)
        {
            this.states = states;
            this.Index = index;
            this.Line = line;
        }

        /// <summary>Gets the number of line states; 0 for the default sample.</summary>
        public int Count
        {
            get { return this.states == null ? 0 : this.states.Length; }
        }

        /// <summary>Gets the plot index.</summary>
        public int Index { get; }

        /// <summary>Gets the line, or -1 when the sample stands for all lines.</summary>
        public int Line { get; }

        /// <summary>Gets the state of a line.</summary>
        public DigitalState this[int line]
        {
            get { return this.states[line]; }
        }

        /// <summary>
        /// Makes a one-line sample of the given state.
        /// </summary>
        public static DigitalSample FromDigitalState(DigitalState state)
        {
            return new DigitalSample(new[] { state }, 0);
        }
    }
}
