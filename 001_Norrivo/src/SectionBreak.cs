/*
 * Starts a new section whose page size, orientation and margins are copied from the document when
 * the break is created, so they can then be changed for this section alone.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office2010.Word;
using DocumentFormat.OpenXml.Office.CustomUI;
using DocumentFormat.OpenXml.Packaging;
using WP = DocumentFormat.OpenXml.Wordprocessing;


namespace Norrivo
{
    public enum enumHeaderFooterType { TitlePage, EvenAndOdd };

    //Defines the orientation of a page
    public enum enumPageOrientation { Portrait, Landscape };

    public class SectionBreak : BaseSectionFormatting
    {
        /// <summary>
        /// A copy, not a link: settings changed on the document afterwards do not reach a break
        /// already built.
        /// </summary>
        public SectionBreak(Document ThisDocument)
        {
            PageWidth = ThisDocument.PageWidth;
            PageHeight = ThisDocument.PageHeight;
            pageOrientation = ThisDocument.pageOrientation;
            TopMargin = ThisDocument.TopMargin;
            BottomMargin = ThisDocument.BottomMargin;
            LeftMargin = ThisDocument.LeftMargin;
            RightMargin = ThisDocument.RightMargin;
            HeaderMargin = ThisDocument.HeaderMargin;
            FooterMargin = ThisDocument.FooterMargin;
            pageSize = ThisDocument.pageSize;
        }



    }
}
