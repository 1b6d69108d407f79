// Stand-in for Utage's scenario sheet rows: a grid of named columns and rows of cells.
using System.Collections.Generic;
using System.Linq;

namespace Utage
{
    /// <summary>The columns of a scenario sheet, by name.</summary>
    public class StringGrid
    {
        public StringGrid(IEnumerable<string> columnNames)
        {
            ColumnIndexTbl = new Dictionary<string, int>();
            foreach (var columnName in columnNames) ColumnIndexTbl[columnName] = ColumnIndexTbl.Count;
        }

        public Dictionary<string, int> ColumnIndexTbl { get; }

        public int GetColumnIndex(string columnName)
        {
            int index;
            if (ColumnIndexTbl.TryGetValue(columnName, out index)) return index;
            throw new KeyNotFoundException($"Utage: no column {columnName}");
        }
    }

    /// <summary>One row of a sheet: its cells, in the grid's column order.</summary>
    public class StringGridRow
    {
        public StringGridRow(StringGrid grid, int rowIndex)
        {
            Grid = grid;
            RowIndex = rowIndex;
        }

        public StringGrid Grid { get; }

        public int RowIndex { get; }

        public string[] Strings { get; private set; } = new string[0];

        /// <summary>Replaces the cells (a new array, so earlier Strings stay as they were).</summary>
        public void InitFromStringList(List<string> stringList) => Strings = stringList.ToArray();

        /// <summary>The cell of the named column; false when the grid lacks it or the row is short.</summary>
        internal bool TryGetCell(string columnName, out string cell)
        {
            int index;
            cell = Grid != null && Grid.ColumnIndexTbl.TryGetValue(columnName, out index) && index < Strings.Length
                ? Strings[index]
                : null;
            return cell != null;
        }

        public override string ToString() => $"row {RowIndex}: " + string.Join(",", Strings.Select(s => s ?? string.Empty));
    }
}
