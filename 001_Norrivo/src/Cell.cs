/*
 * A table cell keeps an ordered list of CellContent wrappers. Append wraps paragraphs, tables,
 * images, numbered lists or plain strings and adds them in argument order. The cell remembers its
 * owning table so it can refuse to nest that table inside itself. Column carries only a width.
 */
using System;
using System.Collections.Generic;

namespace Norrivo
{
    public class Cell
    {
        Table parent;
        public enumTableVerticalAlignment VerticalAlignment;

        public Cell(Table Parent)
        {
            parent = Parent;
        }

        public enumTableWidthUnit WidthType = enumTableWidthUnit.Pct;
        public double Width;

        public int ColumnSpan;
        public int RowSpan;

        public String BackgroundColour = "";

        List<CellContent> contents = new List<CellContent>();
        public List<CellContent> Contents
        {
            get { return contents; }
        }

        public void Append(params iCellAppend[] MultipleItems)
        {
            foreach (iCellAppend Item in MultipleItems)
            {
                // Matching uses the exact runtime type, so a subclass of these types, or any other
                // iCellAppend type, is skipped without error.
                if (Item.GetType() == typeof(Paragraph))
                {
                    CellContent ParagraphContent = new CellContent((Paragraph)Item);
                    contents.Add(ParagraphContent);
                }
                else if (Item.GetType() == typeof(Table))
                {
                    CellContent TableContent = null;
                    // Only the direct parent is checked. Appending it adds a paragraph holding a
                    // message instead of the table.
                    if (parent == (Table)Item)
                    {
                        TableContent = new CellContent(new Paragraph("Cannot Append a Table to itself"));
                    }
                    else
                    {
                        TableContent = new CellContent((Table)Item);
                    }
                    contents.Add(TableContent);
                }
                else if (Item.GetType() == typeof(Image))
                {
                    CellContent ImageContent = new CellContent((Image)Item);
                    contents.Add(ImageContent);
                }
                else if (Item.GetType() == typeof(NumberedList))
                {
                    CellContent NumberedListContent = new CellContent((NumberedList)Item);
                    contents.Add(NumberedListContent);
                }
            }
        }

        public void Append(params String[] MultipleStrings)
        {
            // Each string becomes its own paragraph, in argument order, and an empty call adds
            // nothing.
            foreach (String Item in MultipleStrings)
            {
                Paragraph ThisParagraph = new Paragraph(Item);
                CellContent ParagraphContent = new CellContent(ThisParagraph);
                contents.Add(ParagraphContent);
            }
        }
    }

    public class Column
    {
        public int Width;

        public Column()
        {
        }
    }
}
