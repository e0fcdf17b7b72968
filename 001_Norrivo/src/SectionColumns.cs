/*
 * Holds a column width and the space after it as internal fields, both left at zero by the empty
 * constructor.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office2010.Word;
using DocumentFormat.OpenXml.Office.CustomUI;
using DocumentFormat.OpenXml.Packaging;
using WP = DocumentFormat.OpenXml.Wordprocessing;

namespace Norrivo
{
    public class SectionColumns
    {
        internal int Width;
        internal int SpaceAfter;

        public SectionColumns()
        {    
        }
    }
}
