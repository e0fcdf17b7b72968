/*
 * Collects the items shown in a page header or footer. Header and Footer check each incoming
 * item's exact runtime type, wrap each Paragraph, Table or NumberedList in a HeaderFooterContent,
 * and add it to the inherited contents list in call order. HeaderFooterContent keeps the item as a
 * plain object plus a ContentType tag, so a reader checks ContentType first and then uses the one
 * matching typed accessor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Norrivo
{
    /// <summary>
    /// Footer works like Header but also has an Append overload that takes plain strings.
    /// </summary>
    public class Footer : BaseHeaderFooter
    {
        /// <summary>
        /// A Footer Object
        /// </summary>
        public Footer(params iDocumentAppend[] MultipleItems)
        {
            // Any item whose exact type is not one of the three is dropped without error. A
            // subclass of them is dropped too, because the test compares GetType() with typeof
            // rather than using is.
            foreach (iDocumentAppend _item in MultipleItems)
            {
                // The cast throws InvalidCastException for an iDocumentAppend that does not also
                // implement iCellAppend. A null element passes the cast but makes GetType() below
                // throw NullReferenceException.
                iCellAppend _thisItem = (iCellAppend)_item;
                if (_thisItem.GetType() == typeof(Paragraph))
                {
                    HeaderFooterContent _content = new HeaderFooterContent((Paragraph)_thisItem);
                    contents.Add(_content);
                }
                else if (_thisItem.GetType() == typeof(Table))
                {
                    HeaderFooterContent _content = new HeaderFooterContent((Table)_thisItem);
                    contents.Add(_content);
                }
                else if (_thisItem.GetType() == typeof(NumberedList))
                {
                    HeaderFooterContent _content = new HeaderFooterContent((NumberedList)_thisItem);
                    contents.Add(_content);
                }
            }
        }

        /// <summary>
        /// Adds more items after construction with the same type filtering. Items already held are
        /// kept, so passing the same Paragraph twice stores it twice.
        /// </summary>
        public void Append(params iDocumentAppend[] MultipleItems)
        {
            foreach (iDocumentAppend _item in MultipleItems)
            {
                iCellAppend _thisItem = (iCellAppend)_item;
                if (_thisItem.GetType() == typeof(Paragraph))
                {
                    HeaderFooterContent _content = new HeaderFooterContent((Paragraph)_thisItem);
                    contents.Add(_content);
                }
                else if (_thisItem.GetType() == typeof(Table))
                {
                    HeaderFooterContent _content = new HeaderFooterContent((Table)_thisItem);
                    contents.Add(_content);
                }
                else if (_thisItem.GetType() == typeof(NumberedList))
                {
                    HeaderFooterContent _content = new HeaderFooterContent((NumberedList)_thisItem);
                    contents.Add(_content);
                }
            }
        }

        /// <summary>
        /// Each string becomes its own Paragraph with a single run, so Append("a", "b") adds two
        /// separate paragraphs rather than one line of text.
        /// </summary>
        public void Append(params string[] MultipleItems)
        {
            foreach (string _item in MultipleItems)
            {
                Paragraph _para = new Paragraph(_item);
                HeaderFooterContent _content = new HeaderFooterContent(_para);
                contents.Add(_content);
            }
        }
    }

    /// <summary>
    /// A Header Object. This stores a Paragraph, table or lists of paragraphs.
    /// </summary>
    public class Header : BaseHeaderFooter
    {
        /// <summary>
        /// A Header Object
        /// </summary>
        public Header(params iDocumentAppend[] MultipleItems)
        {
            // Uses the same filtering as Footer, so unmatched types are skipped and null elements
            // throw.
            foreach (iDocumentAppend _item in MultipleItems)
            {
                iCellAppend _thisItem = (iCellAppend)_item;
                if (_thisItem.GetType() == typeof(Paragraph))
                {
                    HeaderFooterContent _content = new HeaderFooterContent((Paragraph)_thisItem);
                    contents.Add(_content);
                }
                else if (_thisItem.GetType() == typeof(Table))
                {
                    HeaderFooterContent _content = new HeaderFooterContent((Table)_thisItem);
                    contents.Add(_content);
                }
                else if (_thisItem.GetType() == typeof(NumberedList))
                {
                    HeaderFooterContent _content = new HeaderFooterContent((NumberedList)_thisItem);
                    contents.Add(_content);
                }
            }
        }

        /// <summary>
        /// Header has no string overload, so a caller must wrap text in a Paragraph before
        /// appending it.
        /// </summary>
        public void Append(params iDocumentAppend[] MultipleItems)
        {
            foreach (iDocumentAppend _item in MultipleItems)
            {
                iCellAppend _thisItem = (iCellAppend)_item;
                if (_thisItem.GetType() == typeof(Paragraph))
                {
                    HeaderFooterContent _content = new HeaderFooterContent((Paragraph)_thisItem);
                    contents.Add(_content);
                }
                else if (_thisItem.GetType() == typeof(Table))
                {
                    HeaderFooterContent _content = new HeaderFooterContent((Table)_thisItem);
                    contents.Add(_content);
                }
                else if (_thisItem.GetType() == typeof(NumberedList))
                {
                    HeaderFooterContent _content = new HeaderFooterContent((NumberedList)_thisItem);
                    contents.Add(_content);
                }
            }
        }
    }

    /// <summary>
    /// A single item held by a Header or Footer.
    /// </summary>
    public class HeaderFooterContent
    {
        /// <summary>
        /// Set only by a constructor; it tells which of the three accessors below will succeed.
        /// </summary>
        public enumHeaderFooterContentType ContentType;
        /// <summary>
        /// Holds the item by reference, so later changes to the Paragraph, Table or NumberedList
        /// also show in the header or footer.
        /// </summary>
        private object Object;

        /// <summary>
        /// Creates Header/Footer content from a Paragraph.
        /// </summary>
        public HeaderFooterContent(Paragraph ThisParagraph)
        {
            ContentType = enumHeaderFooterContentType.Paragraph;
            Object = ThisParagraph;
        }

        /// <summary>
        /// Creates Header/Footer content from a Table.
        /// </summary>
        public HeaderFooterContent(Table ThisTable)
        {
            ContentType = enumHeaderFooterContentType.Table;
            Object = ThisTable;
        }

        /// <summary>
        /// Creates Header/Footer content from a Numbered List.
        /// </summary>
        public HeaderFooterContent(NumberedList ThisNumberedList)
        {
            ContentType = enumHeaderFooterContentType.NumberedList;
            Object = ThisNumberedList;
        }

        public Paragraph Paragraph
        {
            // Reading the wrong accessor throws InvalidCastException, for example Paragraph when
            // ContentType is Table.
            get { return (Paragraph)Object; }
        }

        public Table Table
        {
            get { return (Table)Object; }
        }

        public NumberedList NumberedList
        {
            get { return (NumberedList)Object; }
        }
    }
}
