/*
 * Wraps one paragraph, table or numbered list behind a single object field, with ContentType
 * recording which constructor filled it so readers know which typed property to use.
 */
using System;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office2010.Word;
using DocumentFormat.OpenXml.Office.CustomUI;
using DocumentFormat.OpenXml.Packaging;
using WP = DocumentFormat.OpenXml.Wordprocessing;

namespace Norrivo
{
    //Defines the type of content which can be input to a header of footer of a document.
    public enum enumHeaderFooterContentType { Paragraph, Table, NumberedList, None };
    public class HeaderFooterContent
    {
        public enumHeaderFooterContentType ContentType;
        /// <summary>
        /// Holds whichever item the constructor received; the three typed getters cast it back.
        /// </summary>
        private object Object;



        public HeaderFooterContent(Paragraph ThisParagraph)
        {
            ContentType = enumHeaderFooterContentType.Paragraph;
            Object = ThisParagraph;
        }

        public HeaderFooterContent(Table ThisTable)
        {
            ContentType = enumHeaderFooterContentType.Table;
            Object = ThisTable;
        }

        public HeaderFooterContent(NumberedList ThisNumberedList)
        {
            ContentType = enumHeaderFooterContentType.NumberedList;
            Object = ThisNumberedList;
        }


        /// <summary>
        /// Only valid when ContentType is Paragraph; reading it for a Table or NumberedList item
        /// throws InvalidCastException, and the same holds for the other two getters.
        /// </summary>
        public Paragraph Paragraph
        {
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
