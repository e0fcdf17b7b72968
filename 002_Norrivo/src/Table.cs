using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Norrivo
{
    /// <summary>
    /// A Table Element used in a Word Document Format.
    /// </summary>
    public class Table : iDocumentAppend, iCellAppend
    {
        public TableLayoutValues TableLayout = TableLayoutValues.Autofit;
        public uint BottomBorderWidth;
        public uint LeftBorderWidth;
        public uint RightBorderWidth;
        public uint TopBorderWidth;
        public uint InsideHorizontalBorderWidth;
        public uint InsideVerticalBorderWidth;

        public BorderValues TopBorder = BorderValues.Single;
        public BorderValues BottomBorder = BorderValues.Single;
        public BorderValues LeftBorder = BorderValues.Single;
        public BorderValues RightBorder = BorderValues.Single;
        public BorderValues InsideHorizontalBorder = BorderValues.Single;
        public BorderValues InsideVerticalBorder = BorderValues.Single;

        public string BottomBorderColour = "";
        public string LeftBorderColour = "";
        public string RightBorderColour = "";
        public string TopBorderColour = "";
        public string InsideHorizontalBorderColour = "";
        public string InsideVerticalBorderColour = "";

        public TableRowAlignmentValues Alignment;
        /// <summary>
        /// Pct by default, so Width is read as a percentage unless WidthType is changed.
        /// </summary>
        public TableWidthUnitValues WidthType = TableWidthUnitValues.Pct;
        public double Width;

        /// <summary>
        /// Indent is measured in Units of 635. 635 is a single Pixel Unit, 1440 is 1 inch.
        /// </summary>
        public int LeftIndentation = 0;

        /// <summary>
        /// Indent method used, typically "dxa" or "auto" if left at "auto", any value in LeftIndentation will be ignored. "dxa" Requires the units to be expressed in units of 635 per pixel.
        /// </summary>
        public TableWidthUnitValues LeftIndentationUnits = TableWidthUnitValues.Dxa;

        /// <summary>
        /// A value of -1 is the default for every cell margin and marks it as unset.
        /// </summary>
        public int CellTopMargin = -1;
        public TableWidthUnitValues CellTopMarginUnits = TableWidthUnitValues.Dxa;

        public int CellBottomMargin = -1;
        public TableWidthUnitValues CellBottomMarginUnits = TableWidthUnitValues.Dxa;

        public int CellLeftMargin = -1;
        public TableWidthUnitValues CellLeftMarginUnits = TableWidthUnitValues.Dxa;

        public int CellRightMargin = -1;
        public TableWidthUnitValues CellRightMarginUnits = TableWidthUnitValues.Dxa;

        private List<Row> rows = new List<Row>();

        private List<Column> columns = new List<Column>();

        /// <summary>
        /// Kept equal to rows.Count by the AddRow methods; rows added directly through Rows bypass
        /// it.
        /// </summary>
        int numRows;
        /// <summary>
        /// Fixed at construction, so every row added later has this same number of cells.
        /// </summary>
        int numCells;

        /// <summary>
        /// Creates a new Table Object.
        /// </summary>
        /// <param name="Rows">Number of Rows</param>
        /// <param name="Cells">Number of Cells per Row.</param>
        public Table(int Rows, int Cells)
        {
            for (int _row = 0; _row < Rows; _row++)
            {
                // Each cell gets a reference to this table as its parent.
                Row _thisrow = new Row(Cells, this);
                rows.Add(_thisrow);
            }
            numRows = Rows;

            // One Column per cell position, so Columns.Count equals the number of cells per row.
            for (int _cell = 0; _cell < Cells; _cell++)
            {
                Column _column = new Column();
                columns.Add(_column);
            }
            numCells = Cells;
        }

        /// <summary>
        /// Gets a list of Rows in The Table. Returns a Row Object or null for a specified RowIndex.
        /// </summary>
        public List<Row> Rows
        {
            get
            {
                return rows;
            }
        }

        /// <summary>
        /// Gets a list of Columns in The Table. Returns a Column Object or null for a specified RowIndex.
        /// </summary>
        public List<Column> Columns
        {
            get
            {
                return columns;
            }
        }

        public Row this[int RowIndex]
        {
            get
            {
                // Returns null past the end; a negative index throws.
                if (RowIndex >= rows.Count)
                {
                    return null;
                }
                else
                {
                    return rows[RowIndex];
                }
            }
        }

        /// <summary>
        /// Adds a Row to the Table.
        /// </summary>
        public void AddRow()
        {
            Row _row = new Row(numCells, this);
            rows.Add(_row);
            numRows++;
        }

        /// <summary>
        /// Adds more than one Row to the Table.
        /// </summary>
        /// <param name="NumberOfRows">The Number of Rows to Add.</param>
        public void AddRows(int NumberOfRows)
        {
            // Zero or a negative number adds nothing.
            for (int row = 0; row < NumberOfRows; row++)
            {
                Row _row = new Row(numCells, this);
                rows.Add(_row);
                numRows++;
            }
        }

        /// <summary>
        /// Sets all borders to the same value.
        /// </summary>
        public void SetAllBorders(BorderValues Border)
        {
            TopBorder = Border;
            BottomBorder = Border;
            LeftBorder = Border;
            RightBorder = Border;
            InsideHorizontalBorder = Border;
            InsideVerticalBorder = Border;
        }

        /// <summary>
        /// Sets all border widths to the same value.
        /// </summary>
        public void SetAllBorderWidths(uint BorderWidth)
        {
            TopBorderWidth = BorderWidth;
            BottomBorderWidth = BorderWidth;
            LeftBorderWidth = BorderWidth;
            RightBorderWidth = BorderWidth;
            InsideHorizontalBorderWidth = BorderWidth;
            InsideVerticalBorderWidth = BorderWidth;
        }

        /// <summary>
        /// Sets all border colors to the same value.
        /// </summary>
        public void SetAllBorderColours(string BorderColour)
        {
            TopBorderColour = BorderColour;
            BottomBorderColour = BorderColour;
            LeftBorderColour = BorderColour;
            RightBorderColour = BorderColour;
            InsideHorizontalBorderColour = BorderColour;
            InsideVerticalBorderColour = BorderColour;
        }
    }
}
