/*
 * Wraps a paragraph, table or image as an object together with a tag naming its kind.
 */
using System;

namespace Norrivo
{
    public class Content
    {
        private object Object;
        public enumContentType ContentType;

        public Content(Paragraph ThisParagraph)
        {
            ContentType = enumContentType.Paragraph;
            Object = ThisParagraph;
        }

        public Content(Table ThisTable)
        {
            ContentType = enumContentType.Table;
            Object = ThisTable;
        }

        public Content(Image ThisImage)
        {
            ContentType = enumContentType.Image;
            Object = ThisImage;
        }

        /// <summary>
        /// Unlike CellContent, these getters cast without checking ContentType, so reading the
        /// wrong kind throws InvalidCastException. Callers should test ContentType first.
        /// </summary>
        public Paragraph Paragraph
        {
            get { return (Paragraph)Object; }
        }

        public Image Image
        {
            get { return (Image)Object; }
        }

        public Table Table
        {
            get { return (Table)Object; }
        }
    }
}
