/*
 * xUnit tests for the rules the job tests rest on: underline defaults, half-point rounding,
 * document-wide right-to-left text, a table appended into its own cell, clipping of merged cells,
 * page-size rows, orientation swapping and the one-time column setting. Most build a single
 * paragraph or table and read it back through the Written and WrittenTable helpers. The page-setup
 * tests mostly query the Document object directly.
 */
using System;
using System.Linq;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Norrivo.Tests
{
    /// <summary>
    /// The rules and error paths that the jobs rest on, related cases grouped; those whose calls are
    /// the same in both libraries are in common/tests/SharedTests.cs.
    /// </summary>
    public class RuleTests
    {
        #region Text and paragraphs

        [Fact]
        public void UnderLine_TrueFillsASingleBlackLine_AndFalseClearsIt()
        {
            // UnderLine = true with no style or colour fills in Single and black 000000, while a
            // style and colour set beforehand are kept.
            Run Filled = new Run("a") { UnderLine = true };
            Run Kept = new Run("b") { UnderLineStyle = enumUnderlineValues.Wave, UnderLineColour = "0000FF", UnderLine = true };
            Run Cleared = new Run("c") { UnderLine = true };
            // Turning the underline off writes an Underline with val None and drops the colour.
            Cleared.UnderLine = false;

            W.Underline[] Lines = Written(new Paragraph(Filled, Kept, Cleared)).Descendants<W.Underline>().ToArray();
            Assert.Equal("Single:000000", Lines[0].Val.Value + ":" + Lines[0].Color.Value);
            Assert.Equal("Wave:0000FF", Lines[1].Val.Value + ":" + Lines[1].Color.Value);
            Assert.Equal(W.UnderlineValues.None, Lines[2].Val.Value);
            Assert.Null(Lines[2].Color);
        }

        [Fact]
        public void FontSize_RoundsToHalfPoints()
        {
            // 10.3 pt is 20.6 half-points, rounded to 21, and the size is written for both normal
            // and complex-script text.
            W.Paragraph Para = Written(new Paragraph(new Run("a") { FontSize = 10.3 }));
            Assert.Equal("21", Para.Descendants<W.FontSize>().Single().Val.Value);
            Assert.Equal("21", Para.Descendants<W.FontSizeComplexScript>().Single().Val.Value);
        }

        [Fact]
        public void RightToLeft_DocumentWide_ARunOptsOut_AndAStyleGetsOneRtl()
        {
            string FileName = TestFiles.NewPath();
            // RightToLeft on the document marks every run as right-to-left unless the run sets
            // RightToLeft = false.
            using (Document Doc = new Document(FileName) { RightToLeft = true })
            {
                Doc.SaveStyle(new Style("Rtl"));
                Doc.Append(new Paragraph(new Run("rtl"), new Run("ltr") { RightToLeft = false }));
            }
            using (var Saved = TestFiles.Open(FileName))
            {
                W.Run[] Runs = TestFiles.Body(Saved).Descendants<W.Run>().ToArray();
                Assert.NotNull(Runs[0].RunProperties.RightToLeftText);
                Assert.Null(Runs[1].RunProperties.RightToLeftText);
                W.Style Rtl = Saved.MainDocumentPart.StyleDefinitionsPart.Styles.Elements<W.Style>().Single();
                // The saved style must carry exactly one rtl child in its run properties.
                Assert.Single(Rtl.StyleRunProperties.ChildElements, E => E.LocalName == "rtl");
            }
        }

        #endregion

        #region Lists, tables and pictures

        [Fact]
        public void Table_AppendedIntoItsOwnCell_WritesThePlaceholder()
        {
            Table Grid = new Table(1, 1);
            // Appending the table into its own cell does not nest it; the cell gets placeholder
            // text instead, and no table appears inside.
            Grid[0][0].Append(Grid);

            W.Table Written = WrittenTable(Grid);
            Assert.Equal("Cannot Append a Table to itself", Written.InnerText);
            Assert.Empty(Written.Descendants<W.Table>());
        }

        [Fact]
        public void Merges_AreClippedAtTheBottomEdge_AndAColumnSpanStopsAtAnEarlierMerge()
        {
            // In a 3×3 grid, [0][2] spans rows 0–1 and [1][1] asks for five rows and two columns;
            // the row span is clipped at row 2, and the column span is dropped because [1][2] is
            // already covered by the merge from [0][2].
            Table Grid = new Table(3, 3);
            Grid[0][2].RowSpan = 2;
            Grid[1][1].RowSpan = 5;
            Grid[1][1].ColumnSpan = 2;

            W.TableCell[][] Rows = WrittenTable(Grid).Elements<W.TableRow>().Select(R => R.Elements<W.TableCell>().ToArray()).ToArray();
            // Every row still writes three cells, since merged cells are kept as continuation
            // cells.
            Assert.Equal(new[] { 3, 3, 3 }, Rows.Select(R => R.Length));
            Assert.Null(Rows[1][1].TableCellProperties.GridSpan);
            Assert.Equal(W.MergedCellValues.Restart, Rows[1][1].TableCellProperties.VerticalMerge.Val.Value);
            // A VerticalMerge with no val marks a continuation of the merge above.
            Assert.Null(Rows[2][1].TableCellProperties.VerticalMerge.Val);
            Assert.Null(Rows[1][2].TableCellProperties.VerticalMerge.Val);
            // [2][2] lies outside both merges, so it has no VerticalMerge at all.
            Assert.Null(Rows[2][2].TableCellProperties.VerticalMerge);
        }

        #endregion

        #region Page setup

        [Fact]
        public void PageSizes_TakeTheirOwnRows()
        {
            Document Doc = new Document(TestFiles.NewPath());
            // Each size is set in turn on one document, and its width and height in twips are read
            // back before the next one.
            string[] Sizes = new[] { enumPageSizes.A10, enumPageSizes.A2, enumPageSizes.Legal, enumPageSizes.Letter, enumPageSizes.Tabloid }.Select(Size =>
            {
                Doc.SetPageSize(Size);
                return Doc.PageWidth.Value + "x" + Doc.PageHeight.Value;
            }).ToArray();
            // Close is called directly because this document is not in a using block.
            Doc.Close();
            Assert.Equal(new[] { "1474x2098", "23814x33680", "12240x20160", "12240x15840", "15819x24494" }, Sizes);
        }

        [Fact]
        public void PageOrientation_SwapsOnlyOnAChange_AndACustomSizeKeepsTheSize()
        {
            string FileName = TestFiles.NewPath();
            using (Document Doc = new Document(FileName))
            {
                // Landscape swaps width and height only when the orientation changes, so the
                // repeated Landscape leaves 16839x11907 as it is.
                Doc.PageOrientation = enumPageOrientation.Portrait;
                Doc.PageOrientation = enumPageOrientation.Landscape;
                Doc.PageOrientation = enumPageOrientation.Landscape;
                Assert.Equal("16839x11907", Doc.PageWidth.Value + "x" + Doc.PageHeight.Value);

                Doc.PageWidth = 10000;
                // Custom keeps the width and height already set and, as the saved result shows,
                // the landscape orientation too, despite the Portrait argument.
                Doc.SetPageSize(enumPageSizes.Custom, enumPageOrientation.Portrait);
                Assert.Equal(enumPageSizes.Custom, Doc.CurrentPageSize);
            }
            using (var Saved = TestFiles.Open(FileName))
            {
                W.PageSize Page = TestFiles.Body(Saved).Descendants<W.PageSize>().Single();
                Assert.Equal("10000x11907:Landscape", Page.Width.Value + "x" + Page.Height.Value + ":" + Page.Orient.Value);
            }
        }

        [Fact]
        public void Columns_AreSetOnce_AndValuesOfOneOrLessAreIgnored()
        {
            Document Doc = new Document(TestFiles.NewPath());
            // Values of one or less are ignored, leaving Columns at 0.
            Doc.Columns = 1;
            Assert.Equal(0, Doc.Columns);
            Doc.Columns = 2;
            // Once columns are set, a later value is ignored.
            Doc.Columns = 4;
            Assert.Equal(2, Doc.Columns);
            Doc.Close();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Saves a document built around one paragraph and returns a deep clone of the first
        /// written paragraph, so the element stays usable after the package is disposed.
        /// </summary>
        static W.Paragraph Written(Paragraph Para)
        {
            string FileName = TestFiles.NewPath();
            using (Document Doc = new Document(FileName, Para))
            {
            }
            using (var Saved = TestFiles.Open(FileName))
            {
                return (W.Paragraph)TestFiles.Body(Saved).GetFirstChild<W.Paragraph>().CloneNode(true);
            }
        }

        /// <summary>
        /// Works like Written, but returns the first table in the body.
        /// </summary>
        static W.Table WrittenTable(Table Grid)
        {
            string FileName = TestFiles.NewPath();
            using (Document Doc = new Document(FileName, Grid))
            {
            }
            using (var Saved = TestFiles.Open(FileName))
            {
                return (W.Table)TestFiles.Body(Saved).GetFirstChild<W.Table>().CloneNode(true);
            }
        }

        #endregion
    }
}
