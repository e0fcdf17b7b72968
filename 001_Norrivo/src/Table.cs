/*
 * Models a table as a grid of rows and cells plus a matching set of Column objects, with
 * table-wide settings for borders, width, indentation and cell margins held in public fields. The
 * cell count per row is fixed at construction. AddRow and AddRows build each new row with that
 * same count, and neither adds columns. Because Table is itself an iCellAppend, a table can be
 * placed inside a cell of another. The SetAll methods copy one value into all six border
 * positions.
 */
using System;
using System.Collections.Generic;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office2010.Word;
using DocumentFormat.OpenXml.Office.CustomUI;
using DocumentFormat.OpenXml.Packaging;
using WP = DocumentFormat.OpenXml.Wordprocessing;

namespace Norrivo
{
    //Defines the type of width setting of a table 
    public enum enumTableWidthUnit { Nil, Pct, Dxa, Auto }
    //Defines the border styles in use, numbered as the SDK's BorderValues that they are cast onto
    public enum enumBorderValues { None = 1, Single = 2 }
    public enum enumTableRowAlignment { Left, Center, Right, Inherited }
    public class Table : iDocumentAppend, iCellAppend
    {
        //Various defaults need to fill in holes in the Ecma template
        public WP.TableLayoutValues TableLayout = WP.TableLayoutValues.Autofit;

        /// <summary>
        /// Border widths start at zero and border colours at an empty string, while every border
        /// style starts as Single.
        /// </summary>
        public uint BottomBorderWidth = 0;
        public uint LeftBorderWidth = 0;
        public uint RightBorderWidth = 0;
        public uint TopBorderWidth = 0;
        public uint InsideHorizontalBorderWidth = 0;
        public uint InsideVerticalBorderWidth = 0;
        public enumBorderValues BottomBorder = enumBorderValues.Single;
        public enumBorderValues LeftBorder = enumBorderValues.Single;
        public enumBorderValues RightBorder = enumBorderValues.Single;
        public enumBorderValues TopBorder = enumBorderValues.Single;
        public enumBorderValues InsideHorizontalBorder = enumBorderValues.Single;
        public enumBorderValues InsideVerticalBorder = enumBorderValues.Single;
        public string BottomBorderColour = "";
        public string LeftBorderColour = "";
        public string RightBorderColour = "";
        public string TopBorderColour = "";
        public string InsideHorizontalBorderColour = "";
        public string InsideVerticalBorderColour = "";
        public enumTableRowAlignment Alignment;
        public enumTableWidthUnit WidthType = enumTableWidthUnit.Pct;
        public double Width = 0;
        public int LeftIndentation = 0;
        public enumTableWidthUnit LeftIndentationUnits = enumTableWidthUnit.Dxa;
        public int CellTopMargin = -1;
        public enumTableWidthUnit CellTopMarginUnits = enumTableWidthUnit.Dxa;
        public int CellBottomMargin = -1;
        public enumTableWidthUnit CellBottomMarginUnits = enumTableWidthUnit.Dxa;
        public int CellLeftMargin = -1;
        public enumTableWidthUnit CellLeftMarginUnits = enumTableWidthUnit.Dxa;
        public int CellRightMargin = -1;
        public enumTableWidthUnit CellRightMarginUnits = enumTableWidthUnit.Dxa;

        List<Row> rows = new List<Row>();
        List<Column> columns = new List<Column>();
        int numRows;
        int numCells;

        /// <summary>
        /// Builds Rows rows of Cells cells each and one Column per cell; Table(3, 4) yields three
        /// rows of four cells and four columns, with every cell pointing back to this table.
        /// </summary>
        public Table(int Rows, int Cells)
        {
            for (int i = 0; i < Rows; i++)
            {
                Row r = new Row(Cells, this);
                rows.Add(r);
            }
            // numRows and numCells record what was built; numCells is what later rows are sized
            // from.
            numRows = Rows;
            for (int i = 0; i < Cells; i++)
            {
                Column c = new Column();
                columns.Add(c);
            }
            numCells = Cells;
        }

        public List<Row> Rows
        {
            get { return rows; }
        }

        public List<Column> Columns
        {
            get { return columns; }
        }

        /// <summary>
        /// Returns null when RowIndex is at or past the row count, matching Row's cell indexer;
        /// negative indexes throw from the list.
        /// </summary>
        public Row this[int RowIndex]
        {
            get { if (RowIndex >= rows.Count) { return null; } else { return rows[RowIndex]; } }
        }

        /// <summary>
        /// New rows take numCells, so a table built with 4 cells per row keeps adding 4-cell rows
        /// even if some Row's Cells list was changed by hand.
        /// </summary>
        public void AddRow()
        {
            Row r = new Row(numCells, this);
            rows.Add(r);
            numRows++;
        }

        /// <summary>
        /// A count of zero or less adds nothing, as the loop never runs.
        /// </summary>
        public void AddRows(int NumberOfRows)
        {
            for (int i = 0; i < NumberOfRows; i++)
            {
                Row r = new Row(numCells, this);
                rows.Add(r);
                numRows++;
            }
        }

        /// <summary>
        /// Applies one style to the four outer edges and the two inside borders; width and colour
        /// are set separately by the two methods below.
        /// </summary>
        public void SetAllBorders(enumBorderValues Border)
        {
            TopBorder = Border;
            BottomBorder = Border;
            LeftBorder = Border;
            RightBorder = Border;
            InsideHorizontalBorder = Border;
            InsideVerticalBorder = Border;

        }

        public void SetAllBorderWidths(uint BorderWidth)
        {
            TopBorderWidth = BorderWidth;
            BottomBorderWidth = BorderWidth;
            LeftBorderWidth = BorderWidth;
            RightBorderWidth = BorderWidth;
            InsideHorizontalBorderWidth = BorderWidth;
            InsideVerticalBorderWidth = BorderWidth;
        }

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
