/*
 * Models one table cell that owns an ordered list of content items, each wrapped in a CellContent
 * recording which of four kinds it holds. Append accepts paragraphs, tables, images and numbered
 * lists, or plain strings that become one paragraph each, and adds them in argument order.
 * CellContent stores the item as an object plus a type tag. Each typed getter returns the item
 * only when the tag matches, and null otherwise.
 */
using System;
using System.Collections.Generic;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml;

namespace Norrivo
{
    public class Cell
    {
        /// <summary>
        /// This is the table the cell belongs to; Append uses it only to refuse adding that same
        /// table into the cell.
        /// </summary>
        private Table parent;
        private List<CellContent> contents = new List<CellContent>();
        public TableVerticalAlignmentValues VerticalAlignment;
        public double Width;
        /// <summary>
        /// Width is interpreted in the units named here, which default to percentage.
        /// </summary>
        public TableWidthUnitValues WidthType = TableWidthUnitValues.Pct;
        public int ColumnSpan;
        public int RowSpan;
        public string BackgroundColour = "";

        public List<CellContent> Contents { get { return contents; } }

        public Cell(Table Parent)
        {
            parent = Parent;
        }

        public void Append(params iCellAppend[] MultipleItems)
        {
            CellContent ThisContent;
            foreach (iCellAppend ThisItem in MultipleItems)
            {
                // Exact type comparison is used, so an instance of a subclass, or any other
                // iCellAppend type, matches no branch and is skipped without error.
                if (ThisItem.GetType() == typeof(Paragraph))
                {
                    ThisContent = new CellContent((Paragraph)ThisItem);
                    contents.Add(ThisContent);
                }
                else if (ThisItem.GetType() == typeof(Table))
                {
                    // References are compared, so only the cell's own table is refused; any other
                    // table is accepted.
                    if ((object)parent == (object)ThisItem)
                    {
                        throw new Exception("Cannot Append a Table to itself");
                    }

                    ThisContent = new CellContent((Table)ThisItem);
                    contents.Add(ThisContent);
                }
                else if (ThisItem.GetType() == typeof(Image))
                {
                    ThisContent = new CellContent((Image)ThisItem);
                    contents.Add(ThisContent);
                }
                else if (ThisItem.GetType() == typeof(NumberedList))
                {
                    ThisContent = new CellContent((NumberedList)ThisItem);
                    contents.Add(ThisContent);
                }
            }
        }

        public void Append(params string[] MultipleStrings)
        {
            Paragraph ThisParagraph;
            CellContent ThisContent;
            foreach (string ThisString in MultipleStrings)
            {
                // Each string becomes its own paragraph, so Append("a", "b") adds two content
                // items.
                ThisParagraph = new Paragraph(ThisString);
                ThisContent = new CellContent(ThisParagraph);
                contents.Add(ThisContent);
            }
        }
    }

    public class CellContent
    {
        /// <summary>
        /// This holds whichever item a constructor received; ContentType is the only record of its
        /// real type.
        /// </summary>
        private object Object;
        public enumCellContentType ContentType;

        public CellContent(Paragraph ThisParagraph)
        {
            ContentType = enumCellContentType.Paragraph;
            Object = ThisParagraph;
        }

        public CellContent(Table ThisTable)
        {
            ContentType = enumCellContentType.Table;
            Object = ThisTable;
        }

        public CellContent(Image ThisImage)
        {
            ContentType = enumCellContentType.Image;
            Object = ThisImage;
        }

        public CellContent(NumberedList ThisNumberedList)
        {
            ContentType = enumCellContentType.NumberedList;
            Object = ThisNumberedList;
        }

        public Paragraph Paragraph
        {
            // Checking the tag first avoids an invalid cast; for example, reading Paragraph on an
            // image entry returns null.
            get { if (ContentType == enumCellContentType.Paragraph) { return (Paragraph)Object; } return null; }
        }

        public Image Image
        {
            get { if (ContentType == enumCellContentType.Image) { return (Image)Object; } return null; }
        }
        
        public Table Table
        {
            get { if (ContentType == enumCellContentType.Table) { return (Table)Object; } return null; }
        }

        public NumberedList NumberedList
        {
            get { if (ContentType == enumCellContentType.NumberedList) { return (NumberedList)Object; } return null; }
        }
    }
}
