/*
 * Defines enums for cell vertical alignment, tab stop kinds and leader characters, and the Tab
 * class, which holds one tab stop's position, stop type and leader.
 */
using System;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office2010.Word;
using DocumentFormat.OpenXml.Office.CustomUI;
using DocumentFormat.OpenXml.Packaging;
using WP = DocumentFormat.OpenXml.Wordprocessing;

namespace Norrivo
{
    //Defines vertical alignment of cell text
    public enum enumTableVerticalAlignment { Top, Center, Bottom }

    public enum enumTabStops { Bar = 7, Centre = 3, Decimal = 6, Left = 1, Right = 4 }
    public enum enumLeaderChar { Dot = 1, Heavy = 4, Hyphen = 2, MiddleDot = 5, None = 0, Underscore = 3 }
    /// <summary>
    /// Defines the Tab attributes which are passed to the w:tab element
    /// </summary>
    public class Tab
    {
        public int Position;
        public enumLeaderChar LeaderChar;
        public enumTabStops StopType = enumTabStops.Left;

        /// <summary>
        /// Only Position is required; a Tab built with just a position is a left stop with no
        /// leader character.
        /// </summary>
        public Tab(int Position, enumTabStops StopType = enumTabStops.Left, enumLeaderChar LeaderChar = enumLeaderChar.None)
        {
            this.Position = Position;
            this.StopType = StopType;
            this.LeaderChar = LeaderChar;
        }
    }


}
