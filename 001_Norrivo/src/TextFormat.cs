using System;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office2010.Word;
using DocumentFormat.OpenXml.Office.CustomUI;
using DocumentFormat.OpenXml.Packaging;
using WP = DocumentFormat.OpenXml.Wordprocessing;

namespace Norrivo
{
    //Defines the horizontal justification of a paragraph
    //None is no JustificationValues value: the paragraph writes no alignment and keeps its style's
    public enum enumJustification { Both = 5, Center = 2, Distribute = 7, Left = 0, NumTab = 8, Right = 3, None = -1 };

    //Defines how the line spacing of a paragraph is interpreted
    public enum enumLineSpacing { AtLeast = 2, Auto = 0, Exact = 1 };

    //Defines the units of measurement
    public enum enumUnits { inches, cm, points };

    //Defines the list box values used to indicat the style of underlining to be applied to a run element
    public enum enumUnderlineValues
    {
        /// <summary>
        /// Values are fixed mappings and are not alphabetical. None is placed last as 17, so the
        /// default value 0 means Single, not None.
        /// </summary>
        Dash = 6,
        DashDotDotHeavy = 13,
        DashDotHeavy = 11,
        DashLong = 8,
        DashLongHeavy = 9,
        DotDash = 10,
        DotDotDash = 12,
        Dotted = 4,
        DottedHeavy = 5,
        Double = 2,
        Single = 0,
        Thick = 3,
        Wave = 14,
        WavyDouble = 16,
        WavyHeavy = 15,
        Words = 1,
        None = 17
    };


}
