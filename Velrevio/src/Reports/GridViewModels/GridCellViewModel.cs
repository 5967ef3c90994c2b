/*
 * Generic grid view models: each cell wraps one value of type T, and a row has a header, a
 * special-row flag and a cell list that starts empty.
 */
using System;
using System.Collections.Generic;

namespace Velrevio.Reports.GridViewModels
{
    public class GridCellVM<T>
    {
        public GridCellVM(T value)
        {
            Value = value;
        }

        public T Value { get; set; }
    }

    public class GridRowVM<T>
    {
        public GridRowVM()
        {
            Cells = new List<GridCellVM<T>>();
        }

        public String Header { get; set; }
        public Boolean IsSpecial { get; set; }

        public List<GridCellVM<T>> Cells { get; set; }
    }
}
