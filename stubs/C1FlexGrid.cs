// Stand-in for the third-party grid C1.Win.C1FlexGrid.C1FlexGrid, which no package registry serves:
// a DataGridView with only the members the program uses. As in the original, row 0 is the fixed
// header row, so the data rows are 1 to Rows.Count - 1.
namespace C1.Win.C1FlexGrid
{
    using System.Windows.Forms;

    public enum SelectionModeEnum
    {
        Row
    }

    public class C1FlexGrid : DataGridView
    {
        private string _columnInfo;
        private bool _extendLastCol;

        public C1FlexGrid()
        {
            this.Rows = new RowCollection(this);
            this.AllowUserToAddRows = false;
            this.AllowUserToDeleteRows = false;
            this.RowHeadersVisible = false;
            this.MultiSelect = false;
        }

        public new RowCollection Rows { get; }

        /// <summary>
        /// The selected data row in r1; below 1 when no data row is selected.
        /// </summary>
        public CellRange Selection => new CellRange { r1 = this.CurrentCell == null ? -1 : this.CurrentCell.RowIndex + 1 };

        public new SelectionModeEnum SelectionMode
        {
            // The getter gives Row whatever was set, and the setter ignores its value and always
            // sets full-row selection, unlike C1FlexGrid, whose SelectionMode keeps and returns
            // the mode that was set.
            get => SelectionModeEnum.Row;
            set => base.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        }

        /// <summary>
        /// The columns as "name:caption", separated by "|".
        /// </summary>
        public string ColumnInfo
        {
            get => _columnInfo;
            set
            {
                _columnInfo = value;
                this.Columns.Clear();
                foreach (var spalte in value.Split('|'))
                {
                    var teile = spalte.Split(new[] { ':' }, 2);
                    this.Columns.Add(teile[0], teile[1]);
                }

                this.ExtendLastCol = _extendLastCol;
            }
        }

        public bool ExtendLastCol
        {
            get => _extendLastCol;
            set
            {
                _extendLastCol = value;
                if (this.Columns.Count > 0)
                    this.Columns[this.Columns.Count - 1].AutoSizeMode = value ? DataGridViewAutoSizeColumnMode.Fill : DataGridViewAutoSizeColumnMode.NotSet;
            }
        }

        internal DataGridViewRowCollection DatenZeilen => base.Rows;
    }

    /// <summary>
    /// Only r1 exists here, unlike C1FlexGrid's CellRange, which also carries c1, r2 and c2.
    /// </summary>
    public class CellRange
    {
        public int r1;
    }

    public class RowCollection
    {
        private readonly C1FlexGrid _grid;

        internal RowCollection(C1FlexGrid grid)
        {
            _grid = grid;
        }

        /// <summary>
        /// The number of rows with the header row.
        /// </summary>
        public int Count
        {
            get => _grid.DatenZeilen.Count + 1;
            set
            {
                while (this.Count > value && _grid.DatenZeilen.Count > 0)
                    _grid.DatenZeilen.RemoveAt(_grid.DatenZeilen.Count - 1);
                while (this.Count < value)
                    _grid.DatenZeilen.Add();
            }
        }

        public int DefaultSize
        {
            get => _grid.RowTemplate.Height;
            set => _grid.RowTemplate.Height = value;
        }

        public Row this[int index] => new Row(_grid.DatenZeilen[index - 1]);

        public Row Add()
        {
            return this[_grid.DatenZeilen.Add() + 1];
        }

        public void Remove(int index)
        {
            _grid.DatenZeilen.RemoveAt(index - 1);
        }

        public void RemoveRange(int index, int count)
        {
            for (var i = 0; i < count; i++)
                this.Remove(index);
        }
    }

    public class Row
    {
        private readonly DataGridViewRow _zeile;

        internal Row(DataGridViewRow zeile)
        {
            _zeile = zeile;
        }

        public object this[string columnName]
        {
            get => _zeile.Cells[columnName].Value;
            set => _zeile.Cells[columnName].Value = value;
        }

        public bool AllowEditing
        {
            get => !_zeile.ReadOnly;
            set => _zeile.ReadOnly = !value;
        }
    }
}
