using System.Collections.Generic;

namespace Velrevio.Common.Integration
{
    /// <summary>
    /// A board's link to an outside tracker, registered in the container under the board's
    /// IntegrationType name.
    /// </summary>
    public interface IIntegration
    {
        void Initialize(string uri);

        void Close();

        /// <summary>The errors found in the configuration; empty when it is valid.</summary>
        List<string> ValidateConfiguration(string url, string config);
    }
}
