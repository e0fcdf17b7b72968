/*
 * Wraps one cell item of four possible kinds and records the kind in ContentType. Each constructor
 * sets the kind and stores the object. The typed getters cast it back only when ContentType
 * matches, so only the getter for the recorded kind can return non-null.
 */
namespace Norrivo
{
    public class CellContent
    {
        public enumCellContentType ContentType;
        /// <summary>
        /// The item is stored untyped, so ContentType is the only record of its real type and the
        /// getters cast according to it.
        /// </summary>
        object Object;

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
            // Returns null instead of throwing when the content is of another kind; the other
            // three getters follow the same rule.
            get
            {
                if (ContentType == enumCellContentType.Paragraph)
                    return (Paragraph)Object;
                else
                    return null;
            }
        }

        public Image Image
        {
            get
            {
                if (ContentType == enumCellContentType.Image)
                    return (Image)Object;
                else
                    return null;
            }
        }

        public Table Table
        {
            get
            {
                if (ContentType == enumCellContentType.Table)
                    return (Table)Object;
                else
                    return null;
            }
        }

        public NumberedList NumberedList
        {
            get
            {
                if (ContentType == enumCellContentType.NumberedList)
                    return (NumberedList)Object;
                else
                    return null;
            }
        }
    }
}
