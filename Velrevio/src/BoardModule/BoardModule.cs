/*
 * Keeps one BoardController per board id. OpenBoardEvent either creates and initializes a
 * controller for a board not yet seen, or reactivates the existing controller's view.
 * WorkspaceClosedEvent clears the map, so boards opened in the next workspace get new controllers.
 * All wiring happens in the constructor, and Initialize does nothing.
 */
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;

namespace Velrevio.BoardModule
{
    public class BoardModule : IModule
    {
        private readonly IRegionManager regionManager;
        private readonly IViewFactory viewFactory;
        private readonly IUnityContainer container;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Keyed by board id. A board's entry is added only after its controller's Initialize
        /// returns.
        /// </summary>
        private Dictionary<Guid, BoardController> boardControllers;

        public void Initialize()
        {
        }

        public BoardModule(IRegionManager regionManager, IViewFactory viewFactory, IUnityContainer container, IEventAggregator eventAggregator)
        {
            this.container = container;
            this.regionManager = regionManager;
            this.viewFactory = viewFactory;
            this.eventAggregator = eventAggregator;
            boardControllers = new Dictionary<Guid, BoardController>();

            // The true argument keeps a strong reference to the OpenBoard subscriber, so the
            // subscription is not dropped by garbage collection.
            eventAggregator.GetEvent<Model.Events.OpenBoardEvent>().Subscribe(OpenBoard, true);

            eventAggregator.GetEvent<WorkspaceClosedEvent>().Subscribe(o => OnWorkspaceClose());
        }

        private void OnWorkspaceClose()
        {
            boardControllers.Clear();
        }

        public void OpenBoard(OpenBoardArgs openArgs)
        {
            // A board already in the map is reactivated, not rebuilt, until the workspace closes
            // and the map is cleared.
            if (!boardControllers.ContainsKey(openArgs.Board.Id))
            {
                var boardController = container.Resolve<BoardController>();
                boardController.Initialize(openArgs.Context, openArgs.Board);
                boardControllers[openArgs.Board.Id] = boardController;
            }
            else
            {
                boardControllers[openArgs.Board.Id].ActivateView();
                
            }
        }
    }
}
