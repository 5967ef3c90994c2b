// Stand-in for the SLP licence runtime's activation (Microsoft.Licensing), written from the project's calls.
// No activation server is reachable: activating fails with ActivationClientException, and the
// activation wizard ends cancelled.
using System;
using System.Windows.Forms;

namespace Microsoft.Licensing
{
    /// <summary>
    /// Declares the activation interfaces the program calls. SLMActivation hands out a client that
    /// throws on Activate and a wizard whose ShowDialog returns Cancel without showing anything.
    /// </summary>
    public interface ISLMActivation
    {
        IActivationClient CreateActivationClient(string productName, string productVersion);
        IActivationWizard CreateActivationDialog(string productName, string productVersion);
    }

    public interface IActivationClient
    {
        void Activate(string key, string note);
    }

    public enum ActivationWizardOperation
    {
    }

    public enum ActivationWizardPage
    {
    }

    public interface IActivationWizard
    {
        ActivationWizardOperation SelectedOperation { get; set; }
        void NavigateToPage(ActivationWizardPage page, bool canGoBack);
        DialogResult ShowDialog(IWin32Window owner);
    }

    public class ActivationServerException : Exception
    {
        public string ActivationError { get; private set; }
    }

    public class ActivationClientException : Exception
    {
        public ActivationClientException(string activationError) : base("Activation failed: " + activationError)
        {
            ActivationError = activationError;
        }

        public string ActivationError { get; private set; }
    }

    class SLMActivation : ISLMActivation
    {
        public IActivationClient CreateActivationClient(string productName, string productVersion)
        {
            return new ActivationClient();
        }

        public IActivationWizard CreateActivationDialog(string productName, string productVersion)
        {
            return new ActivationWizard();
        }
    }

    class ActivationClient : IActivationClient
    {
        public void Activate(string key, string note)
        {
            throw new ActivationClientException("no activation server is reachable");
        }
    }

    /// <summary>The wizard can reach no activation server, so it always ends cancelled.</summary>
    class ActivationWizard : IActivationWizard
    {
        public ActivationWizardOperation SelectedOperation { get; set; }

        public void NavigateToPage(ActivationWizardPage page, bool canGoBack)
        {
        }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            return DialogResult.Cancel;
        }
    }
}
