using System;
using System.Linq;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Norrivo
{
    /// <summary>
    /// A Run element for the Paragraph Object.
    /// </summary>
    public class Run : BaseTextFormatting, iParagraphAppend
    {
        /// <summary>
        /// Preserves Spacing from Level to Level.
        /// </summary>
        public bool PreserveSpacing = true;
        /// <summary>
        /// None adds no highlight.
        /// </summary>
        public HighlightColorValues HighLight = HighlightColorValues.None;

        /// <summary>
        /// Null for image, break and symbol runs.
        /// </summary>
        private string text;
        private Image image;
        private enumRunType runType = enumRunType.Standard;
        private enumBreakValues breakValue = enumBreakValues.None;
        private char symbol;
        private string symbolFont = "";

        /// <summary>
        /// Creates a new "Text" Run
        /// </summary>
        /// <param name="Text">Inline Text to be Formatted.</param>
        public Run(string Text)
        {
            text = Text;
            runType = enumRunType.Standard;
        }

        /// <summary>
        /// Creates a new Image Type Run.
        /// </summary>
        /// <param name="ThisImage"></param>
        public Run(Image ThisImage)
        {
            image = ThisImage;
            runType = enumRunType.Image;
        }

        /// <summary>
        /// Creates a new FieldCode Run.
        /// </summary>
        /// <param name="Value">This can be either PAGE, or NUMPAGES.</param>
        /// <param name="FieldCode">The Field Code type. This must be enumRunType.FieldCode.</param>
        public Run(string Value, enumRunType FieldCode)
        {
            // Rejects any other run type so that this overload only ever makes field runs.
            if (FieldCode != enumRunType.FieldCode)
            {
                throw new Exception("The Type must be Field Code");
            }
            text = Value;
            runType = FieldCode;
        }

        /// <summary>
        /// Creates a new Break Run.
        /// </summary>
        /// <param name="BreakValue"></param>
        public Run(enumBreakValues BreakValue)
        {
            runType = enumRunType.Break;
            breakValue = BreakValue;
        }

        /// <summary>
        /// Creates a new SymbolRun Run.
        /// </summary>
        /// <param name="Symbol">A single Character that will be displayed in the Document. Default Font is "Symbol"</param>
        /// <param name="SymbolFont">The Font in which to find the Symbol.</param>
        public Run(char Symbol, string SymbolFont)
        {
            runType = enumRunType.Symbol;
            symbol = Symbol;
            symbolFont = SymbolFont;
        }

        /// <summary>
        /// Creates a new Field Code Run Type.
        /// </summary>
        /// <param name="FieldCode">This must be a Norrivo.FieldCode Type.</param>
        public Run(enumFieldCode FieldCode)
        {
            runType = enumRunType.FieldCode;
            // An unknown value leaves text null while the type is still FieldCode.
            switch (FieldCode)
            {
                case enumFieldCode.PAGENUMBER:
                    text = " PAGE ";
                    break;
                case enumFieldCode.TOTALPAGES:
                    text = " NUMPAGES ";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The Text for this Run.
        /// </summary>
        public string Text
        {
            get 
            {
                return text;
            }
        }

        /// <summary>
        /// The Run Type.
        /// </summary>
        public enumRunType RunType
        {
            get
            {
                return runType;
            }
        }

        /// <summary>
        /// If the Run Type is Image, this will contain an Image Object.
        /// </summary>
        public Image Image
        {
            get
            {
                return image;
            }
        }

        /// <summary>
        /// If the Run is Type Break. The Break Value.
        /// </summary>
        public enumBreakValues BreakValue
        {
            get
            {
                return breakValue;
            }
        }

        /// <summary>
        /// If the Run Type is Symbol, this is the Character Symbol
        /// </summary>
        public char Symbol
        {
            get
            {
                return symbol;
            }
        }

        /// <summary>
        /// If the Run Type is Symbol, this is the Font to be used to locate the Symbol.
        /// </summary>
        public string SymbolFont
        {
            get
            {
                return symbolFont;
            }
        }


    } // eof Run
}
