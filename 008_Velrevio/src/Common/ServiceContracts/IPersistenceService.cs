namespace Velrevio.Common.ServiceContracts
{
    /// <summary>
    /// Keeps values between sessions under a key.
    /// </summary>
    public interface IPersistenceService
    {
        void WriteValue(string key, object value);

        T ReadValue<T>(string key);
    }

    /// <summary>
    /// The licence of this installation.
    /// </summary>
    public interface ILicenseService
    {
        string GetActivationKey();
    }
}
