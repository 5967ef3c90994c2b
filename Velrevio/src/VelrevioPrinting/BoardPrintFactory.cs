/*
 * Builds a print view model for a board definition inside its own Unity container. It registers
 * the print engine and the concrete print control view so that the view model resolves together
 * with its view, and the caller reads that view from the returned model.
 */
using Velrevio.BoardModule.Printing.Views;
using SUT.PrintEngine;
using SUT.PrintEngine.Extensions;
using Microsoft.Practices.Unity;
using System;
using SUT.PrintEngine.Views;

namespace Velrevio.VelrevioPrinting
{
    internal static class BoardPrintFactory
    {
        static Random rnd = new Random();
        const double COLUMN_WIDTH = 100;
        public static BoardPrintControlViewModel CreateBoardPrint(BoardDefinition boardDefinitions, string headerTemplate)
        {
            var unityContainer = new UnityContainer();
            PrintEngineModule.Initialize(unityContainer);
            unityContainer.Resolve<IPrintControlView>();
            unityContainer.RegisterType<BoardPrintControlViewModel>();
            unityContainer.RegisterType(typeof(IPrintControlView), typeof(PrintControlView));

            var viewModel = unityContainer.Resolve<BoardPrintControlViewModel>();
            // Set after resolving; both must be in place before the engine creates the paginator.
            viewModel.BoardDefinitions = boardDefinitions;
            viewModel.HeaderTemplate = headerTemplate;

            return viewModel;
        }
    }
}
