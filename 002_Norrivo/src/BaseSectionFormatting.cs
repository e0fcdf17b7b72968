/*
 * Holds the page geometry for a section: width, height, margins, a size preset and an orientation.
 * Defaults are the A4 portrait values, equal side margins and smaller header and footer margins.
 * SetPageSize looks up width and height in a table indexed by the enum's integer value and swaps
 * them for landscape. Changing PageOrientation afterwards swaps whatever width and height are
 * current.
 */
using System;
using DocumentFormat.OpenXml;

namespace Norrivo
{
    public class BaseSectionFormatting
    {
        /// <summary>
        /// These are indices into each row of pageSizes: element 0 is the width and element 1 is
        /// the height.
        /// </summary>
        private const int WIDTH = 0;
        private const int HEIGHT = 1;
        
        public UInt32Value PageWidth = new UInt32Value((uint)11907);
        public UInt32Value PageHeight = new UInt32Value((uint)16839);

        private enumPageSizes pageSize = enumPageSizes.A4;
        public enumPageSizes CurrentPageSize { get { return pageSize; } }

        public uint TopMargin = 1134;
        public uint BottomMargin = 1134;
        public uint LeftMargin = 1134;
        public uint RightMargin = 1134;
        public uint HeaderMargin = 709;
        public uint FooterMargin = 709;

        private enumPageOrientation pageOrientation = enumPageOrientation.Portrait;
        public enumPageOrientation PageOrientation
        {
            get { return pageOrientation; }
            set
            {
                // The early return stops a repeated assignment of the same orientation from
                // swapping the dimensions back.
                if (value == pageOrientation)
                {
                    return;
                }

                // Swapping works on whatever values are current, including values written directly
                // to PageWidth and PageHeight; for example, 11907 x 16840 becomes 16840 x 11907.
                UInt32 oldHeight = (UInt32)PageHeight;
                PageHeight = PageWidth;
                PageWidth = oldHeight;
                pageOrientation = value;
            }
        }

        /// <summary>
        /// The rows must stay in the same order as the enumPageSizes members, because SetPageSize
        /// casts the enum to int to pick a row. Each row is {width, height} in portrait.
        /// </summary>
        private UInt32[][] pageSizes = new UInt32[][] {
            /*A0.Portrait*/     new UInt32[] {47685, 67416},
            /*A1.Portrait*/     new UInt32[] {33680,47685},
            /*A10.Portrait*/    new UInt32[] {1474,2098},
            /*A2.Portrait*/     new UInt32[] {23814,33680},
            /*A3.Portrait*/     new UInt32[] {16840,23814},
            /*A4.Portrait*/     new UInt32[] {11907,16840},
            /*A5.Portrait*/     new UInt32[] {8420,11907},
            /*A6.Portrait*/     new UInt32[] {5954,8420},
            /*A7.Portrait*/     new UInt32[] {4196,5954},
            /*A8.Portrait*/     new UInt32[] {2948,4196},
            /*A9.Portrait*/     new UInt32[] {2098,2948},

            /*custom*/          new UInt32[] {0, 0},

                                new UInt32[] {11521,15122},
                                new UInt32[] {11521,7201},
                                new UInt32[] {24494,15819},
                                new UInt32[] {12242,15842},
                                new UInt32[] {15819,24494}
            };

        public void SetPageSize(enumPageSizes PageSize, enumPageOrientation Orientation = enumPageOrientation.Portrait)
        {
            // For Custom, width, height and orientation are left unchanged so the caller sets them
            // directly; only the recorded size changes.
            if (PageSize != enumPageSizes.Custom)
            {
                UInt32[] WidthHeight = pageSizes[(int)PageSize];
                if (Orientation == enumPageOrientation.Portrait)
                {
                    PageWidth = WidthHeight[WIDTH];
                    PageHeight = WidthHeight[HEIGHT];
                }
                else
                {
                    PageWidth = WidthHeight[HEIGHT];
                    PageHeight = WidthHeight[WIDTH];
                }
                // The field is written directly because width and height are already placed for
                // this orientation, and the property setter would swap them again.
                pageOrientation = Orientation;
            }

            pageSize = PageSize;
        }
    }
}
