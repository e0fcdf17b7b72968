/*
 * Checks rules of the library: setters that refuse some values, how underline settings are
 * written, style ids after a save, clipping of a row span, image parts for a picture used in two
 * places, and page size and orientation. Most tests build a Document, let Close or Dispose save
 * it, then reopen the file with TestFiles.Open and read the Wordprocessing XML back. Written does
 * this for a single paragraph.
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
        #region Values that are refused

        [Fact]
        public void BadValues_Throw()
        {
            // 11.5 is kept as given, while 11.3 throws on the next line; these two values are all
            // the test shows of which sizes pass.
            Assert.Equal(11.5, new Run("half") { FontSize = 11.5 }.FontSize);
            Assert.Throws<Exception>(() => new Run("a") { FontSize = 11.3 });
            // BorderWidth behaves like FontSize here: 11.75 is kept and 11.3 throws.
            Assert.Equal(11.75, new Image(TestFiles.Picture(1, 1)) { BorderWidth = 11.75 }.BorderWidth);
            Assert.Throws<Exception>(() => new Image(TestFiles.Picture(1, 1)) { BorderWidth = 11.3 });
            // The text "PAGE" with enumRunType.Standard is refused in the constructor.
            Assert.Throws<Exception>(() => new Run("PAGE", enumRunType.Standard));
            Table Grid = new Table(1, 1);
            // The whole message is compared, so any change to its wording fails this test.
            Assert.Equal("Cannot Append a Table to itself", Assert.Throws<Exception>(() => Grid[0][0].Append(Grid)).Message);
        }

        #endregion

        #region Text, paragraphs and styles

        [Fact]
        public void UnderLine_TrueFillsASingleBlackLine_AndFalseClearsIt()
        {
            Run Filled = new Run("a") { UnderLine = true };
            // Style and colour are set before UnderLine is switched on, and both survive: the
            // result is Wave:0000FF rather than the Single:000000 that Filled gets.
            Run Kept = new Run("b") { UnderLineStyle = W.UnderlineValues.Wave, UnderLineColour = "0000FF", UnderLine = true };
            Run Cleared = new Run("c") { UnderLine = true };
            // Switching the underline off after it was on still writes an Underline element, with
            // None and no colour (see the last two asserts), rather than dropping it.
            Cleared.UnderLine = false;

            // The Underline elements come out in run order, so the indexes 0, 1 and 2 match
            // Filled, Kept and Cleared.
            W.Underline[] Lines = Written(new Paragraph(Filled, Kept, Cleared)).Descendants<W.Underline>().ToArray();
            Assert.Equal("Single:000000", Lines[0].Val.Value + ":" + Lines[0].Color.Value);
            Assert.Equal("Wave:0000FF", Lines[1].Val.Value + ":" + Lines[1].Color.Value);
            Assert.Equal(W.UnderlineValues.None, Lines[2].Val.Value);
            Assert.Null(Lines[2].Color);
        }

        [Fact]
        public void StyleId_IsFoundOnceTheStyleIsSaved_AndEmptyForAnUnknownName()
        {
            Style Saved = new Style("Rule Saved Style");
            Document Doc = new Document(TestFiles.NewPath());
            Doc.SaveStyle(Saved);
            // Close saves the style, and the id is read only after that.
            Doc.Close();

            Assert.False(string.IsNullOrEmpty(Saved.Id));
            Assert.Equal(Saved.Id, Style.GetStyleId("Rule Saved Style"));
            // An unknown name gives an empty string, not null.
            Assert.Equal("", Style.GetStyleId("No Such Style"));
        }

        #endregion

        #region Lists, tables and pictures

        [Fact]
        public void RowSpan_IsClippedAtTheBottomEdge()
        {
            Table Grid = new Table(2, 2);
            // A span of 3 starting in the last of 2 rows runs past the bottom edge. No rows are
            // added: row 1 gets only a Restart merge, and row 0 keeps no merge.
            Grid[1][0].RowSpan = 3;
            string FileName = TestFiles.NewPath();
            using (Document Doc = new Document(FileName, Grid))
            {
            }
            using (var Saved = TestFiles.Open(FileName))
            {
                W.TableRow[] Rows = TestFiles.Body(Saved).Descendants<W.TableRow>().ToArray();
                Assert.Equal(2, Rows.Length);
                Assert.Equal(W.MergedCellValues.Restart, Rows[1].Descendants<W.VerticalMerge>().Single().Val.Value);
                Assert.Empty(Rows[0].Descendants<W.VerticalMerge>());
            }
        }

        [Fact]
        public void Picture_InTheBodyAndAHeader_GetsAPartInEach()
        {
            Image Shared = new Image(TestFiles.Picture(6, 6));
            string FileName = TestFiles.NewPath();
            using (Document Doc = new Document(FileName, new Paragraph(Shared)))
            {
                // The same Image object goes into the header, with null as the second argument to
                // Append.
                Doc.Append(new Header(new Paragraph(Shared)), null);
            }
            using (var Saved = TestFiles.Open(FileName))
            {
                var HeaderPart = Saved.MainDocumentPart.HeaderParts.Single();
                var BodyBlip = TestFiles.Body(Saved).Descendants<DocumentFormat.OpenXml.Drawing.Blip>().Single();
                var HeaderBlip = HeaderPart.Header.Descendants<DocumentFormat.OpenXml.Drawing.Blip>().Single();
                var BodyImage = (DocumentFormat.OpenXml.Packaging.ImagePart)Saved.MainDocumentPart.GetPartById(BodyBlip.Embed.Value);
                var HeaderImage = (DocumentFormat.OpenXml.Packaging.ImagePart)HeaderPart.GetPartById(HeaderBlip.Embed.Value);
                // A relationship id resolves only inside the part that owns it, so the body and
                // the header each hold their own ImagePart with the picture's bytes.
                Assert.NotSame(BodyImage, HeaderImage);
                Assert.Single(Saved.MainDocumentPart.ImageParts);
                Assert.Single(HeaderPart.ImageParts);
                Assert.True(HeaderImage.GetStream().Length > 0);
            }
        }

        #endregion

        #region Page setup

        [Fact]
        public void PageSizes_TakeTheirOwnRows()
        {
            Document Doc = new Document(TestFiles.NewPath());
            string[] Sizes = new[] { enumPageSizes.A10, enumPageSizes.A2, enumPageSizes.Letter }.Select(Size =>
            {
                Doc.SetPageSize(Size);
                // Each call to SetPageSize replaces the width and height as the Document reports
                // them.
                return Doc.PageWidth.Value + "x" + Doc.PageHeight.Value;
            }).ToArray();
            Doc.Close();
            // A10, A2 and Letter each give their own pair, in the same order as the sizes were
            // set.
            Assert.Equal(new[] { "1474x2098", "23814x33680", "12242x15842" }, Sizes);
        }

        [Fact]
        public void PageOrientation_SwapsOnlyOnAChange()
        {
            string FileName = TestFiles.NewPath();
            using (Document Doc = new Document(FileName))
            {
                Doc.PageOrientation = enumPageOrientation.Portrait;
                Assert.Equal("11907x16839", Doc.PageWidth.Value + "x" + Doc.PageHeight.Value);
                Doc.PageOrientation = enumPageOrientation.Landscape;
                // Setting Landscape a second time must not swap again; a second swap would bring
                // the saved page back to 11907x16839.
                Doc.PageOrientation = enumPageOrientation.Landscape;
            }
            using (var Saved = TestFiles.Open(FileName))
            {
                W.PageSize Page = TestFiles.Body(Saved).Descendants<W.PageSize>().Single();
                Assert.Equal("16839x11907:Landscape", Page.Width.Value + "x" + Page.Height.Value + ":" + Page.Orient.Value);
            }
        }

        #endregion

        static W.Paragraph Written(Paragraph Para)
        {
            string FileName = TestFiles.NewPath();
            using (Document Doc = new Document(FileName, Para))
            {
            }
            using (var Saved = TestFiles.Open(FileName))
            {
                // The clone is deep, so the paragraph can still be read after the package is
                // disposed at the end of the using block.
                return (W.Paragraph)TestFiles.Body(Saved).GetFirstChild<W.Paragraph>().CloneNode(true);
            }
        }
    }
}
