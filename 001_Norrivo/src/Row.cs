/*
 * A table row that creates its cells up front, each linked back to the owning table. The indexer
 * returns null for an index at or past the cell count; a negative index still throws
 * ArgumentOutOfRangeException from the list.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office2010.Word;
using DocumentFormat.OpenXml.Office.CustomUI;
using DocumentFormat.OpenXml.Packaging;
using WP = DocumentFormat.OpenXml.Wordprocessing;

namespace Norrivo
{
    //Defines the type of content held in a table cell
    public enum enumCellContentType { Image, Paragraph, NumberedList, Table }

    public class Row
    {
        private List<Cell> cells = new List<Cell>();

        public Row(int Cells, Table Parent)
        {
            for (int i = 0; i < Cells; i++)
            {
                Cell c = new Cell(Parent);
                cells.Add(c);
            }
        }

        public List<Cell> Cells
        {
            get { return cells; }
        }

        public Cell this[int CellIndex]
        {
            get { if (CellIndex >= cells.Count) { return null; } else { return cells[CellIndex]; } }
        }
    }
}
