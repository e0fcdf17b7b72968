/*
 * Command-line example that writes one .docx to the path in its first argument and prints that
 * full path once the document is disposed. It adds a header, a footer ending in a page number, a
 * paragraph of formatted runs, a 2×3 table whose top-left cell spans two columns, and a numbered
 * list. When a second argument is given, that picture is added at half scale.
 */
using System;
using System.IO;

namespace Norrivo.Example
{
  /// <summary>
  /// Builds one document through the library's public calls and prints the path it wrote:
  /// dotnet run --project 002_Norrivo/example -- OUT.docx [PICTURE]
  /// </summary>
  public class Program
  {
    public static int Main(string[] args)
    {
      // Without an output path it prints usage to standard error and returns 1.
      if (args.Length < 1)
      {
        Console.Error.WriteLine("usage: dotnet run --project 002_Norrivo/example -- OUT.docx [PICTURE]");
        return 1;
      }
      using (Document document = new Document(args[0]))
      {
        Paragraph pageFooter = new Paragraph("Page ");
        pageFooter.AppendPageNumber();
        document.Append(new Header(new iDocumentAppend[1]
        {
          (iDocumentAppend) new Paragraph("Norrivo example")
        }), new Footer(new iDocumentAppend[1]
        {
          (iDocumentAppend) pageFooter
        }));
        Paragraph intro = new Paragraph(new iParagraphAppend[2]
        {
          (iParagraphAppend) new Run("Bold text, ") { Bold = true },
          (iParagraphAppend) new Run("blue italics") { Italics = true, FontColour = "1F4E79" }
        });
        intro.Append(new Run(" and an underline.") { UnderLine = true });
        document.Append((iDocumentAppend) intro);
        Table grid = new Table(2, 3);
        // The border width is passed as an unsigned value.
        grid.SetAllBorderWidths(4U);
        grid[0][0].Append("Two merged cells");
        grid[0][0].ColumnSpan = 2;
        grid[0][2].Append("C1");
        grid[1][0].Append("A2");
        grid[1][1].Append("B2");
        grid[1][2].Append("C2");
        document.Append((iDocumentAppend) grid);
        NumberedList steps = new NumberedList(enumDocumentListType.Decimal);
        steps.Append("First step", "Second step");
        document.Append((iDocumentAppend) steps);
        // The picture paragraph is added only when a second argument names a file.
        if (args.Length > 1)
          document.Append((iDocumentAppend) new Paragraph(new iParagraphAppend[1]
          {
            (iParagraphAppend) new Image(args[1]) { Scaling = 50.0 }
          }));
      }
      Console.WriteLine(Path.GetFullPath(args[0]));
      return 0;
    }
  }
}
