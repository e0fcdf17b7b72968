/*
 * Holds one table row as a list of cells, each created with a reference to the table that owns it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Norrivo
{
    public class Row
    {
        private List<Cell> cells = new List<Cell>();

        public Row(int Cells, Table Parent)
        {
            // If Cells is zero or negative, the loop does not run and the row stays empty.
            for (int _cell = 0; _cell < Cells; _cell++)
            {
                Cell _thisCell = new Cell(Parent);
               cells.Add(_thisCell);
            }
        }

        public List<Cell> Cells
        {
            get { return cells; }
        }

        public Cell this[int CellIndex]
        {
            get 
            {
                // An index at or past the end returns null instead of throwing, but a negative
                // index still throws ArgumentOutOfRangeException from the list.
                if (CellIndex >= cells.Count)
                {
                    return null;
                }
                else
                {
                    return cells[CellIndex];
                }
            }
        }
    }
}
