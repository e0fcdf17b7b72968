/*
 * Carries paragraph settings on top of the inherited text settings: spacing, line spacing,
 * indentation, alignment and tab stops. The constructor zeroes the numeric values. The two
 * first-line indentation setters keep at most one of first-line or hanging indentation non-zero.
 */
using System;
using System.Collections.Generic;


namespace Norrivo
{
    public class BaseParagraphFormatting : BaseTextFormatting
    {
        public BaseParagraphFormatting()
        {
            SpacingBefore = 0;
            SpacingAfter = 0;
            LineSpacing = 0;
            LineSpacingRule = enumLineSpacing.Auto;
            NoSpaceBetweenParagraphsOfSameStyle = null;
            LeftIndentation = 0;
            RightIndentation = 0;
        }

        public int SpacingBefore { get; set; }
        public int SpacingAfter { get; set; }
        public int LineSpacing { get; set; }
        public enumLineSpacing LineSpacingRule { get; set; }
        public Boolean? NoSpaceBetweenParagraphsOfSameStyle { get; set; }


        int firstLineIndentation = 0;
        public int FirstLineIndentation
        {
            get { return firstLineIndentation; }
            // Setting a first-line indent clears any hanging indent, so at most one of the two is
            // non-zero.
            set
            {
                hangingIndentation = 0;
                firstLineIndentation = value;
            }
        }
        int hangingIndentation = 0;
        public int HangingIndentation
        {
            get { return hangingIndentation; }
            // The mirror rule applies here: a hanging indent clears the first-line indent.
            set
            {
                firstLineIndentation = 0;
                hangingIndentation = value;
            }


        }
        public int LeftIndentation { get; set; }
        public int RightIndentation { get; set; }


        List<Tab> tabs;
        /// <summary>
        /// Stays null until the first AddTabStop call, so readers must handle a null list.
        /// </summary>
        public List<Tab> Tabs { get { return tabs; } }

        public enumJustification Alignment = enumJustification.None;


        public void AddTabStop(int Position, enumTabStops StopType = enumTabStops.Left, enumLeaderChar LeaderChar = enumLeaderChar.None)
        {
            if (tabs == null)
                tabs = new List<Tab>();

            Tab ThisTab = new Tab(Position, StopType, LeaderChar);
            tabs.Add(ThisTab);
        }
    }
}
