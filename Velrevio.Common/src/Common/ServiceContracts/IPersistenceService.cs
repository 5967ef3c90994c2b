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
    /// The licence of this installation; 001's LicenseService implements it.
    /// </summary>
    public interface ILicenseService
    {
        bool HasValidLicense { get; }

        int DaysLeft { get; }

        bool IsTrial();

        bool ActivateLicense(string key);

        string GetActivationKey();

        void ClearCurrentLicense();

        Microsoft.Licensing.ILicense CurrentLicense { get; }

        Microsoft.Licensing.SLMRuntime CachedSLMRuntime { get; }
    }
}
