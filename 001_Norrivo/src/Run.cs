using System.Drawing;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office2010.Word;
using DocumentFormat.OpenXml.Office.CustomUI;
using DocumentFormat.OpenXml.Packaging;
using WP = DocumentFormat.OpenXml.Wordprocessing;

namespace Norrivo
{
    //Defines the list box values used to indicate the value of the run break element
    public enum enumBreakValues { Column = 1, Page = 0, TextWrapping = 2, Tab = 3, None = 4 }

    //Defines the type of item within a run
    public enum enumRunType { Break, FieldCode, Image, Standard, Symbol };

    //Defines the list box values to which wrd fieldcode a string is to be mapped to
    public enum enumFieldCode { PAGENUMBER, TOTALPAGES, FILENAME, SECTIONPAGES };

    //Defines the formatting details of a run text
    //Encapsulates the MSO run class



    public class Run : BaseTextFormatting, iParagraphAppend
    {
        private enumRunType runType = enumRunType.Standard;
        private enumBreakValues breakValue = enumBreakValues.None;
        private string text;
        private Image image;
        private char symbol;
        private string symbolFont = "";
        //Spacing has been added to handle the trailing and leading spaces which are not 
        //shown in Word 2007 output unless xml:space="preserve" attribute is applied
        public bool PreserveSpacing = true;
        public WP.HighlightColorValues HighLight = WP.HighlightColorValues.None;
        /// <summary>
        /// Exactly one of text, image, break or symbol is used, according to runType.
        /// </summary>
        public Run(string Text)
        {
            text = Text;
            runType = enumRunType.Standard;
        }

        public Run(Image ThisImage)
        {
            image = ThisImage;
            runType = enumRunType.Image;
        }

        public Run(enumBreakValues BreakValue)
        {
            runType = enumRunType.Break;
            breakValue = BreakValue;
        }

        public Run(char Symbol, string SymbolFont)
        {
            runType = enumRunType.Symbol;
            symbol = Symbol;
            symbolFont = SymbolFont;
        }

        public Run(enumFieldCode FieldCode)
        {
            runType = enumRunType.FieldCode;
            switch (FieldCode)
            {
                case enumFieldCode.PAGENUMBER:
                    text = "PAGE";
                    break;
                case enumFieldCode.TOTALPAGES:
                    text = "NUMPAGES";
                    break;
                case enumFieldCode.FILENAME:
                    // The text after the field name is a Word field switch that controls how the
                    // result is formatted.
                    text = "FILENAME \\* Caps ";
                    break;
                case enumFieldCode.SECTIONPAGES:
                    text = "SECTIONPAGES \\* Arabic ";
                    break;
                // Unreachable for defined enum values; an out-of-range value leaves the run as a
                // field with null text.
                default:
                    return;
            }
        }

        public string Text
        {
            get { return text; }
        }

        public enumRunType RunType
        {
            get { return runType; }
        }

        public Image Image
        {
            get { return image; }
        }

        public enumBreakValues BreakValue
        {
            get { return breakValue; }
        }

        public char Symbol
        {
            get { return symbol; }
        }

        public string SymbolFont
        {
            get { return symbolFont; }
        }

        /// <summary>
        /// Turns arbitrary text into a field instruction, unlike the enum constructor, which limits
        /// the choice to fixed field names.
        /// </summary>
        internal static Run SetFieldCode(string Value)
        {
            Run NewRun = new Run(Value);
            NewRun.runType = enumRunType.FieldCode;
            return NewRun;
        }
    }
}
