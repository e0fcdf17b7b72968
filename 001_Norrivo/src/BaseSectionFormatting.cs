/*
 * Describes the page layout of one section: page size and orientation, margins, starting page
 * number, columns, and header and footer objects for first, even and default pages. Size comes
 * either from a pageSizes row through SetPageSize or from direct writes to PageWidth and
 * PageHeight, and changing PageOrientation swaps the two. The Append overloads fill the header and
 * footer slots and turn on the flags exposed as TitlePage and EvenAndOddHeadersFooters. CopyTo
 * transfers every setting to another section.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Norrivo
{
    /// <summary>
    /// Named page sizes, sorted by name (A10 comes before A2); each value is the index of its row
    /// in BaseSectionFormatting.pageSizes.
    /// </summary>
    public enum enumPageSizes { A0, A1, A10, A2, A3, A4, A5, A6, A7, A8, A9, Custom, GovLetter, JuniorLegal, Ledger, Legal, Letter, Tabloid };

    public class BaseSectionFormatting
    {
        /// <summary>
        /// Left null until an Append overload fills them.
        /// </summary>
        internal Header firstHeader, defaultHeader, evenHeader;
        internal Footer firstFooter, defaultFooter, evenFooter;

        public UInt32Value PageWidth = 11907; //A4
        public UInt32Value PageHeight = 16839; //A4

        public int TopMargin = 1134, BottomMargin = 1134, LeftMargin = 1134, RightMargin = 1134;
        public int HeaderMargin = 709, FooterMargin = 709;

        public int StartPageNumber = 1;
        internal enumPageOrientation pageOrientation; //Either Portrait or Landscape
        internal enumPageSizes pageSize = enumPageSizes.A4;
        /// <summary>
        /// Each row is a width/height pair read through the WIDTH and HEIGHT constants. Row order
        /// must match enumPageSizes, because SetPageSize indexes by the enum's integer value.
        /// </summary>
        private uint[][] pageSizes = new uint[][]{
            new uint[]{47685,67416},
            new uint[]{33680,47685},
            new uint[]{1474,2098},
            new uint[]{23814,33680},
            new uint[]{16839,23814},
            new uint[]{11907,16839},
            new uint[]{8391,11907},
            new uint[]{5954,8391},
            new uint[]{4196,5954},
            new uint[]{2948,4196},
            new uint[]{2098,2948},
            new uint[]{0,0},
            new uint[]{11521,15122},
            new uint[]{11521,7201},
            new uint[]{24494,15819},
            new uint[]{12240,20160},
            new uint[]{12240,15840},
            new uint[]{15819,24494}
        };

        const int WIDTH = 0;
        const int HEIGHT = 1;

        public bool ColumnSeperator = false;

        public enumPageSizes CurrentPageSize
        {
            get { return pageSize; }
        }

        bool titlePg = false;
        public bool TitlePage
        {
            get { return titlePg; }
        }

        bool evenAndOddHeadersFooters = false;
        public bool EvenAndOddHeadersFooters
        {
            get { return evenAndOddHeadersFooters; }
        }

        public enumPageOrientation PageOrientation
        {
            get { return pageOrientation; }
            // Width and height are swapped only when the orientation actually changes, so setting
            // the same value twice does not undo the swap.
            set
            {
                if (value == pageOrientation)
                    return;
                uint tempWidth = PageHeight;
                PageHeight = PageWidth;
                PageWidth = tempWidth;
                pageOrientation = value;
            }
        }

        List<SectionColumns> columns;

        /// <summary>
        /// Returns null rather than throwing when no columns exist or the index is outside 0 to
        /// Columns - 1.
        /// </summary>
        public SectionColumns this[int ColumnIndex]
        {
            get
            {
                if (columns == null)
                    return null;
                else
                    if (ColumnIndex < 0 || ColumnIndex >= columns.Count)
                        return null;
                    else
                        return columns[ColumnIndex];
            }
        }

        public int Columns
        {
            get
            {
                if (columns == null)
                    return 0;
                else
                    return columns.Count();
            }
            set
            {
                // Values of 1 or less are ignored. The list is built only when none exists yet, so
                // a later set with another count leaves the first layout in place.
                if (value <= 1)
                    return;

                if (columns == null)
                {
                    columns = new List<SectionColumns>();
                    // Every column except the last gets a gap of 1134 after it, and the rest of
                    // the width is shared equally. With width 11907, both margins 1134 and value
                    // 3, the gaps total 2268, giving (11907 - 1134 - 1134 - 2268) / 3 = 2457 per
                    // column. Widths use the page width and margins at the time of the set, so
                    // later changes do not resize the columns.
                    int SpaceAfter = 1134 * (value - 1);
                    int ColWidth = (int)Math.Floor(((double)PageWidth - RightMargin - LeftMargin - SpaceAfter) / value);


                    for (int i = 0; i < value; i++)
                    {
                        SectionColumns TempCol = new SectionColumns() { Width = ColWidth };
                        if (i != value - 1)
                            TempCol.SpaceAfter = 1134;
                        columns.Add(TempCol);
                    }

                }

            }
        }
        /// <summary>
        /// Sets only the default pair; the first and even slots and both flags keep their values.
        /// </summary>
        public void Append(Header DefaultHeader, Footer DefaultFooter)
        {
            defaultHeader = DefaultHeader;
            defaultFooter = DefaultFooter;
        }
        public void Append(Header FirstHeader, Header SecondHeader, Footer FirstFooter, Footer SecondFooter, enumHeaderFooterType HeaderFooterType)
        {
            // In both branches the second header and footer become the default pair. The first
            // pair goes to the first-page slots for TitlePage and to the even-page slots
            // otherwise. Any value other than TitlePage takes the even-and-odd branch.
            switch (HeaderFooterType)
            {
                case enumHeaderFooterType.TitlePage:
                    firstHeader = FirstHeader;
                    defaultHeader = SecondHeader;

                    firstFooter = FirstFooter;
                    defaultFooter = SecondFooter;

                    titlePg = true;

                    break;

                case enumHeaderFooterType.EvenAndOdd:
                default:
                    evenHeader = FirstHeader;
                    defaultHeader = SecondHeader;

                    evenFooter = FirstFooter;
                    defaultFooter = SecondFooter;

                    evenAndOddHeadersFooters = true;

                    break;
            }
        }

        /// <summary>
        /// Odd pages use the default slots. Only the even-and-odd flag is set, and the title-page
        /// flag keeps its previous value.
        /// </summary>
        public void Append(Header TitlePageHeader, Header EvenHeader, Header OddHeader, Footer TitlePageFooter, Footer EvenFooter, Footer OddFooter)
        {
            firstHeader = TitlePageHeader;
            evenHeader = EvenHeader;
            defaultHeader = OddHeader;

            firstFooter = TitlePageFooter;
            evenFooter = EvenFooter;
            defaultFooter = OddFooter;

            evenAndOddHeadersFooters = true;
        }

        public void SetPageSize(enumPageSizes PageSize, enumPageOrientation Orientation = enumPageOrientation.Portrait)
        {
            // Custom keeps the current width, height and orientation and only records the size
            // name, so the zero row is never applied.
            if (PageSize != enumPageSizes.Custom)
            {
                uint[] ThisPageSize = pageSizes[(int)PageSize];

                switch (Orientation)
                {
                    case enumPageOrientation.Portrait:
                        PageWidth = ThisPageSize[WIDTH];
                        PageHeight = ThisPageSize[HEIGHT];
                        break;
                    case enumPageOrientation.Landscape:
                    default:
                        PageWidth = ThisPageSize[HEIGHT];
                        PageHeight = ThisPageSize[WIDTH];
                        break;
                }

                // This writes the field directly rather than going through the PageOrientation
                // setter, so the size just chosen is not swapped a second time.
                pageOrientation = Orientation;
            }

            pageSize = PageSize;
        }

        public void CopyTo(BaseSectionFormatting ThisSection)
        {
            ThisSection.defaultHeader = defaultHeader;
            ThisSection.evenHeader = evenHeader;
            ThisSection.firstHeader = firstHeader;
            ThisSection.defaultFooter = defaultFooter;
            ThisSection.evenFooter = evenFooter;
            ThisSection.firstFooter = firstFooter;

            ThisSection.evenAndOddHeadersFooters = evenAndOddHeadersFooters;
            ThisSection.titlePg = titlePg;
            // The list is assigned, not cloned, so both sections share one list and a change
            // through either shows in both.
            ThisSection.columns = columns;
            ThisSection.ColumnSeperator = ColumnSeperator;

            ThisSection.PageWidth = PageWidth;
            ThisSection.PageHeight = PageHeight;
            ThisSection.pageOrientation = pageOrientation;

            ThisSection.TopMargin = TopMargin;
            ThisSection.BottomMargin = BottomMargin;
            ThisSection.LeftMargin = LeftMargin;
            ThisSection.RightMargin = RightMargin;
            ThisSection.HeaderMargin = HeaderMargin;
            ThisSection.FooterMargin = FooterMargin;

            ThisSection.pageSize = pageSize;
            ThisSection.StartPageNumber = StartPageNumber;
        }
    }
}
