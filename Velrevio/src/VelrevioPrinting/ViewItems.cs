/*
 * Plain data carried from the board model to the print layout and paginator. Sections hold
 * per-column lanes, and BoardDefinition adds the board name, row names and placed cards to the
 * engine's table definition.
 */
using SUT.PrintEngine.Utils;
using System.Collections.Generic;

namespace Velrevio.VelrevioPrinting
{
    internal class PrintBoardSection 
    {
        public string Name { get; set; }
        public List<PrintBoardLane> Columns { get; set; }
    }

    internal class PrintBoardLane
    {
        public string Name { get; set; }
        public string Color { get; set; }
    }

    internal class BoardDefinition : PrintTableDefinition
    {
        public List<PrintBoardSection> BoardSections { get; set; }
        public double SpacingBetweenLanes { get; set; }
        public double RowNamesColumnWidth { get; set; }
        public List<string> RowNames { get; set; }
        public List<BoardItemDefinition> Items { get; set; }

        public string BoardName { get; set; }
    }

    internal class BoardItemDefinition
    {
        /// <summary>
        /// Index into the flattened columns of all sections, as RowIndex is into the visible rows.
        /// </summary>
        public int ColumnIndex { get; set; }
        public int RowIndex { get; set; }
        public double Height { get; set;}
        public object Content { get; set; }
    }
}
