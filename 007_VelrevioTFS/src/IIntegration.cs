using System.Collections.Generic;

namespace Velrevio.Common.Integration
{
    /// <summary>
    /// A board's link to an outside tracker. BoardController resolves it from the container by the
    /// board's IntegrationType ("tfs"), with the board and the workspace context passed as overrides.
    /// </summary>
    public interface IIntegration
    {
        void Initialize(string uri);

        void Close();

        List<string> ValidateConfiguration(string url, string config);
    }
}
