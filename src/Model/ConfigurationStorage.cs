namespace NationalInstruments.SoftFrontPanel.Model
{
    /// <summary>
    /// Stores device configurations by name.
    /// </summary>
    public interface IConfigurationStorage
    {
        /// <summary>
        /// Validates a configuration name.
        /// </summary>
        /// <param name="name">The name to validate.</param>
        /// <param name="originalName">The name the configuration had before the edit.</param>
        /// <returns>The result of the validation.</returns>
        IValidationResult ValidateName(string name, string originalName);
    }

    /// <summary>
    /// The result of a validation.
    /// </summary>
    public interface IValidationResult
    {
        /// <summary>
        /// Gets whether the value is valid.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Gets the message that tells why the value is not valid.
        /// </summary>
        string ErrorMessage { get; }
    }
}
