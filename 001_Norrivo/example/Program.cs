/*
 * Command-line example that writes one .docx to the path in its first argument and, if a second
 * argument is given, places that picture in it. The first section gets a header, a footer ending
 * in a page number, a paragraph of formatted runs, a 2×3 table with a merged top row, a numbered
 * list and the optional picture. A section break then starts a landscape section in two columns.
 * The full path is printed only after the using block has disposed the document.
 */
using System;
using System.IO;

namespace Norrivo.Example
{
    /// <summary>
    /// Builds one document through the library's public calls and prints the path it wrote:
    /// dotnet run --project 001_Norrivo/example -- OUT.docx [PICTURE]
    /// </summary>
    public class Program
    {
        public static int Main(string[] Args)
        {
            // Without an output path it prints usage to standard error and returns 1.
            if (Args.Length < 1)
            {
                Console.Error.WriteLine("usage: dotnet run --project 001_Norrivo/example -- OUT.docx [PICTURE]");
                return 1;
            }

            using (Document ThisDocument = new Document(Args[0]))
            {
                #region Header, footer and body of the first section

                Paragraph PageFooter = new Paragraph("Page ");
                PageFooter.AppendPageNumber();
                ThisDocument.Append(new Header(new Paragraph("Norrivo example")), new Footer(PageFooter));

                Paragraph Intro = new Paragraph(new Run("Bold text, ") { Bold = true }, new Run("blue italics") { Italics = true, FontColour = "1F4E79" });
                Intro.Append(new Run(" and an underline.") { UnderLine = true });
                ThisDocument.Append(Intro);

                Table Grid = new Table(2, 3);
                Grid.SetAllBorderWidths(4);
                Grid[0][0].Append("Two merged cells");
                // ColumnSpan 2 makes the top-left cell cover the first two columns, so [0][1] is
                // given no text.
                Grid[0][0].ColumnSpan = 2;
                Grid[0][2].Append("C1");
                Grid[1][0].Append("A2");
                Grid[1][1].Append("B2");
                Grid[1][2].Append("C2");
                ThisDocument.Append(Grid);

                NumberedList Steps = new NumberedList(enumDocumentListType.Decimal);
                Steps.Append("First step", "Second step");
                ThisDocument.Append(Steps);

                if (Args.Length > 1)
                {
                    ThisDocument.Append(new Paragraph(new Image(Args[1]) { Scaling = 50 }));
                }

                #endregion

                #region A two-column landscape section

                // Page settings changed after the break shape the new section, so the orientation
                // and columns set here leave the first section's page setup as it was.
                ThisDocument.Append(new SectionBreak(ThisDocument));
                ThisDocument.PageOrientation = enumPageOrientation.Landscape;
                ThisDocument.Columns = 2;
                ThisDocument.Append(new Paragraph("This section is landscape, in two columns."));

                #endregion
            }

            Console.WriteLine(Path.GetFullPath(Args[0]));
            return 0;
        }
    }
}
