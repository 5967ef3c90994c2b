using System.Runtime.Serialization;
using System.ServiceModel;

namespace Velrevio.ActivationWS
{
    /// <summary>The activation web service's contract, as ActivationWSClient calls it.</summary>
    [ServiceContract]
    public interface IActivationWS
    {
        [OperationContract]
        void ImportTypes(ActivationError enErr1);

        [OperationContract]
        byte[] ActivateLicense(byte[] licenseRequest, string note);
    }

    /// <summary>The error codes the activation service reports; the client names the type only.</summary>
    [DataContract]
    public enum ActivationError
    {
    }
}
