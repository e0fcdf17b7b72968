using System;
using System.Linq;

namespace Norrivo
{
    public enum enumPageOrientation
    {
        /// <summary>
        /// Height is Longer than Length.
        /// </summary>
        Portrait,

        /// <summary>
        /// Length is Longer than Height.
        /// </summary>
        Landscape
    }

    /// <summary>
    /// The names are sorted alphabetically, so the order does not follow size: A10 comes before A2.
    /// </summary>
    public enum enumPageSizes
    {
        A0,
        A1,
        A10,
        A2,
        A3,
        A4,
        A5,
        A6,
        A7,
        A8,
        A9,
        Custom,
        GovLetter,
        JuniorLegal,
        Ledger,
        Letter,
        Tabloid
    }

    public enum enumRunType
    {
        /// <summary>
        /// This is a page break or line break mark.
        /// </summary>
        Break,
        /// <summary>
        /// This is a Microsoft Word field code type run e.g PAGE and TOTALPAGES.
        /// </summary>
        FieldCode,
        /// <summary>
        /// Image as within a run element.
        /// </summary>
        Image,
        /// <summary>
        /// Normal text run.
        /// </summary>
        Standard,
        /// <summary>
        /// Symbol as from Character Map.
        /// </summary>
        Symbol
    }

    public enum enumContentType
    {
        /// <summary>
        /// contains an image or merge field image.
        /// </summary>
        Image,
        /// <summary>
        /// This contains a text paragraph in units of Runs.
        /// </summary>
        Paragraph,
        /// <summary>
        /// This contains a Table element.
        /// </summary>
        Table,
    }     

    public enum enumCellContentType
    {
        Image,
        Paragraph,
        NumberedList,
        Table,
    }

    /// <summary>
    /// The numbers are set explicitly and are not in declaration order; keep them if anything
    /// relies on the numeric value.
    /// </summary>
    public enum enumBreakValues
    {
        /// <summary>
        /// A table column break. Only applied within a Table Object.
        /// </summary>
        Column = 1,

        /// <summary>
        /// A Document Page break.
        /// </summary>
        Page = 0,

        /// <summary>
        /// Indicates a line break.
        /// </summary>
        TextWrapping = 2,

        /// <summary>
        /// Indicates no break required.
        /// </summary>
        None = 3
    }

    /// <summary>
    /// The explicit values matter; Bullet is 23 and the others run 0 to 4 in a different order from
    /// their declaration.
    /// </summary>
    public enum enumDocumentListType
    {
        /// <summary>
        /// Bulleted list, Default is "Symbol" which is the traditional bullet point. This may be overwritten.
        /// </summary>
        Bullet = 23,

        /// <summary>
        /// Decimal ordered list. 1. 2. 3. etc.
        /// </summary>
        Decimal = 0,

        /// <summary>
        /// Roman lower case list. No trailing full-stop. e.g. i ii iii
        /// </summary>
        LowerRoman = 2,

        /// <summary>
        /// Lower case letter list. No trailing full-stop. e.g. a b c
        /// </summary>
        LowerLetter = 4,

        /// <summary>
        /// Upper Case Roman list. No trailing full-stop. e.g. I II III
        /// </summary>
        UpperRoman = 1,

        /// <summary>
        /// Upper case letter list. No trailing full-stop. e.g. A B C
        /// </summary>
        UpperLetter = 3
    }

    public enum enumFieldCode
    {
        /// <summary>
        /// Displays the current Page Number as a value.
        /// </summary>
        PAGENUMBER = 0,

        /// <summary>
        /// Displayes the Total page Count as a value.
        /// </summary>
        TOTALPAGES = 1
    }

    public enum enumUnits
    {
        inches,
        cm,
        points
    }

    /// <summary>
    /// Matches the three types that HeaderFooterContent can hold; None is never assigned by its
    /// constructors.
    /// </summary>
    public enum enumHeaderFooterContentType
    {
        Paragraph,
        Table,
        NumberedList,
        None
    }
}
