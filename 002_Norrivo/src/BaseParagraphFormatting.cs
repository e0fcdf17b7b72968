/*
 * Extends text formatting with paragraph spacing, line spacing, alignment and indentation. New
 * instances start with zero spacing and indents, Auto line spacing and left alignment. First-line
 * and hanging indentation exclude each other: setting either one zeroes the other, so the last
 * value set wins.
 */
using DocumentFormat.OpenXml.Wordprocessing;

namespace Norrivo
{
    public class BaseParagraphFormatting : BaseTextFormatting
    {
        public uint SpacingBefore { get; set; }
        public uint SpacingAfter { get; set; }
        public uint LineSpacing { get; set; }
        public LineSpacingRuleValues LineSpacingRule { get; set; }
        /// <summary>
        /// Null leaves this setting unspecified, a state the uint spacing values cannot express.
        /// </summary>
        public bool? NoSpaceBetweenParagraphsOfSameStyle { get; set; }
        
        public JustificationValues Alignment = JustificationValues.Left;
        //SECTION: LeftIndentation
        public uint LeftIndentation { get; set; }
        //SECTION: RightIndentation
        public uint RightIndentation { get; set; }
        //SECTION: FirstLine Indentation
        private uint firstLineIndentation;
        public uint FirstLineIndentation
        {
            get { return firstLineIndentation; }
            set
            {
                // For example, HangingIndentation = 360 followed by FirstLineIndentation = 200
                // leaves firstLineIndentation 200 and hangingIndentation 0.
                hangingIndentation = 0;
                firstLineIndentation = value;
            }
        }
        //SECTION: HangingIndentation (turns FirstLineIndentation into SecondLineAndlaterIndentation)
        private uint hangingIndentation;
        public uint HangingIndentation
        {
            get { return hangingIndentation; }
            set
            {
                firstLineIndentation = 0;
                hangingIndentation = value;
            }
        }

        public BaseParagraphFormatting()
        {
            SpacingBefore = 0;
            SpacingAfter = 0;
            LineSpacing = 0;
            LineSpacingRule = LineSpacingRuleValues.Auto;
            NoSpaceBetweenParagraphsOfSameStyle = null;
            LeftIndentation = 0;
            RightIndentation = 0;
        }
    }
}
