/*
 * Plain data classes: a board state is a board id plus a visibility flag per row, and a workspace
 * state holds the selected board's id.
 */
using System.Collections.Generic;
using System;

namespace Velrevio.Common.ServiceContracts.ContractClasses
{
    public class BoardState
    {
        public Guid BoardId { get; set; }

        public List<BoardRowState> RowStates { get; set; }
    }

    public class BoardRowState
    {
        public Guid RowId { get; set; }

        public bool IsVisible { get; set; }
    }

    public class WorkspaceState
    {
        public Guid SelectedBoard { get; set; }
    }
}
