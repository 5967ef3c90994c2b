using System.Collections.Generic;
using System.Windows;
using Microsoft.Practices.Unity;
using Velrevio.Common.Integration;
using Velrevio.Common.Localization;
using Velrevio.Model;

namespace Velrevio.TFS.IntegrationCompatibilityDialog
{
    /// <summary>
    /// Before a linked board is added: the template's integration config is validated against the
    /// picked project and the template's own lanes, as the config editor's Validate does. The errors
    /// found are shown, and the board is not added.
    /// </summary>
    public class IntegrationCompatibilityController
    {
        private readonly IUnityContainer container;
        private readonly IBoardTemplateSerializer templateSerializer;

        public IntegrationCompatibilityController(IUnityContainer container, IBoardTemplateSerializer templateSerializer)
        {
            this.container = container;
            this.templateSerializer = templateSerializer;
        }

        public bool CheckCompatibility(string integrationUrl, string boardTemplate)
        {
            Board board = templateSerializer.BoardFromTemplate(null, boardTemplate);
            var integration = container.Resolve<IIntegration>(board.IntegrationType, new DependencyOverride<Board>(board));
            List<string> errors = integration.ValidateConfiguration(integrationUrl, board.IntegrationConfig);
            if (errors.Count == 0) return true;

            MessageBox.Show(string.Join("\n", errors), ResourceManager.Current.GetString("attention"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            return false;
        }
    }
}
