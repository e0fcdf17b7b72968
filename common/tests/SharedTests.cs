using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Validation;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Norrivo.Tests
{
    /// <summary>
    /// Job and rule tests whose calls are the same in both libraries, so this one file is compiled
    /// into both test projects; the rest of each library's tests stand in its own tests folder.
    /// </summary>
    public class SharedTests
    {
        [Fact]
        public void Job01_Document_AutosavesOnClose_AndTakesItemsAndSave()
        {
            string ClosedFile = TestFiles.NewPath();
            Document Closed = new Document(ClosedFile);
            Closed.Append(new Paragraph("first"), new Table(1, 1));
            Closed.Append(new Paragraph("second"));
            Closed.Close();

            string DisposedFile = TestFiles.NewPath();
            using (Document Disposed = new Document(DisposedFile, new Paragraph("saved")))
            {
                Disposed.Save();
            }

            using (var Saved = TestFiles.Open(ClosedFile))
            {
                W.Body Body = TestFiles.Body(Saved);
                Assert.Equal(new[] { "first", "second" }, Body.Elements<W.Paragraph>().Select(P => P.InnerText));
                Assert.Single(Body.Elements<W.Table>());
            }
            using (var Saved = TestFiles.Open(DisposedFile))
            {
                Assert.Equal("saved", TestFiles.Body(Saved).InnerText);
            }
        }

        [Fact]
        public void Job06_Lists_InTheBodyACellAndAHeader()
        {
            string FileName = TestFiles.NewPath();
            using (Document Doc = new Document(FileName))
            {
                NumberedList Steps = new NumberedList(enumDocumentListType.UpperRoman, 3) { LeftIndent = 800, RightIndent = 400, Hanging = 300, SpacingBefore = 60, SpacingAfter = 80 };
                Steps.Append("one", "two");
                // Styles not saved beforehand: saved on the way, without the list's numbering.
                Steps.Append(new Paragraph("three") { Style = new Style("BodyItem") { Italics = true } });
                NumberedList Bullets = new NumberedList('o', "Courier New");
                Bullets.Append("dot");
                NumberedList CellList = new NumberedList(enumDocumentListType.LowerLetter);
                CellList.Append("in cell");
                Table Grid = new Table(1, 1);
                Grid[0][0].Append(CellList);
                NumberedList HeaderList = new NumberedList('-');
                HeaderList.Append(new Paragraph("in header") { Style = new Style("HeaderItem") { Italics = true } });

                Doc.Append(new Header(HeaderList), new Footer(new Paragraph("foot")));
                Doc.Append(Steps, Bullets, Grid);
            }

            using (var Saved = TestFiles.Open(FileName))
            {
                W.Paragraph[] Body = TestFiles.Body(Saved).Descendants<W.Paragraph>().Where(P => P.InnerText != "").ToArray();
                Assert.Equal(new[] { "one", "two", "three", "dot", "in cell" }, Body.Select(P => P.InnerText));
                foreach (W.Paragraph Item in Body.Take(3))
                {
                    W.Level Roman = TestFiles.ListLevel(Saved, Item);
                    Assert.Equal(W.NumberFormatValues.UpperRoman, Roman.NumberingFormat.Val.Value);
                    Assert.Equal(3, Roman.StartNumberingValue.Val.Value);
                    W.Indentation Indent = Roman.PreviousParagraphProperties.Indentation;
                    Assert.Equal(new[] { "800", "400", "300" }, new[] { Indent.Left.Value, Indent.Right.Value, Indent.Hanging.Value });
                    Assert.Equal(new[] { "60", "80" }, new[] { Item.ParagraphProperties.SpacingBetweenLines.Before.Value, Item.ParagraphProperties.SpacingBetweenLines.After.Value });
                }
                W.Level Bullet = TestFiles.ListLevel(Saved, Body[3]);
                Assert.Equal(W.NumberFormatValues.Bullet, Bullet.NumberingFormat.Val.Value);
                Assert.Equal("o", Bullet.LevelText.Val.Value);
                Assert.Equal("Courier New", Bullet.NumberingSymbolRunProperties.RunFonts.Ascii.Value);
                Assert.Equal(W.NumberFormatValues.LowerLetter, TestFiles.ListLevel(Saved, Body[4]).NumberingFormat.Val.Value);

                W.Paragraph InHeader = Saved.MainDocumentPart.HeaderParts.Single().Header.Elements<W.Paragraph>().Single();
                Assert.Equal("-", TestFiles.ListLevel(Saved, InHeader).LevelText.Val.Value);
                Assert.NotNull(Body[2].ParagraphProperties.ParagraphStyleId);
                Assert.NotNull(InHeader.ParagraphProperties.ParagraphStyleId);
                Assert.Empty(Saved.MainDocumentPart.StyleDefinitionsPart.Styles.Descendants<W.NumberingProperties>());
                Assert.Equal("foot", Saved.MainDocumentPart.FooterParts.Single().Footer.InnerText);
            }
        }

        [Fact]
        public void Job08_Pictures_InAParagraphACellAndAHeader()
        {
            string FileName = TestFiles.NewPath();
            string PictureFile = TestFiles.PictureFile(40, 20);
            byte[] Small = TestFiles.Picture(10, 10);
            byte[] InCell = TestFiles.Picture(8, 8);
            using (Document Doc = new Document(FileName))
            {
                Image FromFile = new Image(PictureFile) { Scaling = 50, BorderColour = "FF0000", BorderWidth = 0.5 };
                Image FromBytes = new Image(Small) { WidthScaling = 200, HeightScaling = 300 };
                Table Grid = new Table(1, 1);
                Grid[0][0].Append(new Image(InCell));
                // A picture of the body's used again in a table of the header.
                Table HeaderGrid = new Table(1, 1);
                HeaderGrid[0][0].Append(FromBytes);

                // FromBytes again, after the cell's picture was stored: its own part is written.
                Doc.Append(new Paragraph(FromFile, FromBytes), Grid, new Paragraph(FromBytes));
                Doc.Append(new Header(new Paragraph(new Image(PictureFile)), HeaderGrid), null);
            }

            using (var Saved = TestFiles.Open(FileName))
            {
                W.Drawing[] Drawings = TestFiles.Body(Saved).Descendants<W.Drawing>().ToArray();
                Assert.Equal(new[] { "190500x95250", "190500x285750", "76200x76200", "190500x285750" }, Drawings.Select(D => D.Inline.Extent.Cx.Value + "x" + D.Inline.Extent.Cy.Value));
                Assert.Equal(6350, Drawings[0].Descendants<DocumentFormat.OpenXml.Drawing.Outline>().Single().Width.Value);
                Assert.Equal(new[] { File.ReadAllBytes(PictureFile), Small, InCell, Small }, TestFiles.Body(Saved).Descendants<DocumentFormat.OpenXml.Drawing.Blip>().Select(Blip => Bytes(Saved.MainDocumentPart.GetPartById(Blip.Embed.Value))));
                var HeaderPart = Saved.MainDocumentPart.HeaderParts.Single();
                Assert.Equal(new[] { File.ReadAllBytes(PictureFile), Small }, HeaderPart.Header.Descendants<DocumentFormat.OpenXml.Drawing.Blip>().Select(Blip => Bytes(HeaderPart.GetPartById(Blip.Embed.Value))));
            }
        }

        static byte[] Bytes(DocumentFormat.OpenXml.Packaging.OpenXmlPart ImagePart)
        {
            using (Stream Content = ImagePart.GetStream())
            using (MemoryStream Copy = new MemoryStream())
            {
                Content.CopyTo(Copy);
                return Copy.ToArray();
            }
        }

        [Fact]
        public void Document_APathThatCannotBeCreated_Throws()
        {
            Exception Thrown = Assert.ThrowsAny<Exception>(() => new Document(TestFiles.NewPath("/missing/out.docx")));
            Assert.StartsWith("Cannot create Document. ", Thrown.Message);
        }

        [Fact]
        public void FirstLineAndHangingIndentation_ExcludeEachOther()
        {
            Paragraph Hanging = new Paragraph("a") { FirstLineIndentation = 200, HangingIndentation = 300 };
            Paragraph FirstLine = new Paragraph("b") { HangingIndentation = 300, FirstLineIndentation = 200 };
            string FileName = TestFiles.NewPath();
            using (Document Doc = new Document(FileName, Hanging, FirstLine))
            {
            }
            using (var Saved = TestFiles.Open(FileName))
            {
                W.Indentation[] Indents = TestFiles.Body(Saved).Descendants<W.Indentation>().ToArray();
                Assert.Equal("300", Indents[0].Hanging.Value);
                Assert.Null(Indents[0].FirstLine);
                Assert.Equal("200", Indents[1].FirstLine.Value);
                Assert.Null(Indents[1].Hanging);
            }
        }

        [Fact]
        public void Lists_InTwoDocumentsOfOneProcess_AndOutOfCreationOrder_KeepTheirNumbering()
        {
            NumberedList Earlier = new NumberedList(enumDocumentListType.UpperLetter);
            Earlier.Append("earlier");
            NumberedList Roman = new NumberedList(enumDocumentListType.LowerRoman);
            Roman.Append("roman");
            NumberedList Bullets = new NumberedList('*');
            Bullets.Append("bullet");

            string FirstFile = TestFiles.NewPath();
            using (Document Doc = new Document(FirstFile, Earlier))
            {
            }
            string SecondFile = TestFiles.NewPath();
            using (Document Doc = new Document(SecondFile, Bullets, Roman))
            {
            }

            using (var Saved = TestFiles.Open(FirstFile))
            {
                Assert.Equal(W.NumberFormatValues.UpperLetter, TestFiles.ListLevel(Saved, TestFiles.Body(Saved).GetFirstChild<W.Paragraph>()).NumberingFormat.Val.Value);
            }
            using (var Saved = TestFiles.Open(SecondFile))
            {
                W.Paragraph[] Items = TestFiles.Body(Saved).Elements<W.Paragraph>().ToArray();
                Assert.Equal(W.NumberFormatValues.Bullet, TestFiles.ListLevel(Saved, Items[0]).NumberingFormat.Val.Value);
                Assert.Equal(W.NumberFormatValues.LowerRoman, TestFiles.ListLevel(Saved, Items[1]).NumberingFormat.Val.Value);
            }
        }

        [Fact]
        public void Merges_SurviveATableNestedInAMergedCell()
        {
            Table Grid = new Table(2, 2);
            Grid[0][0].Append(new Table(1, 1));
            Grid[0][0].ColumnSpan = 2;
            string FileName = TestFiles.NewPath();
            using (Document Doc = new Document(FileName, Grid))
            {
            }
            using (var Saved = TestFiles.Open(FileName))
            {
                W.TableRow[] Rows = TestFiles.Body(Saved).Elements<W.Table>().Single().Elements<W.TableRow>().ToArray();
                Assert.Equal(2, Rows[0].Elements<W.TableCell>().Single().TableCellProperties.GridSpan.Val.Value);
                Assert.Equal(2, Rows[1].Elements<W.TableCell>().Count());
            }
        }

        [Fact]
        public void Picture_AMissingOrUnreadableFile_WritesItsMessageAsText()
        {
            string Missing = TestFiles.NewPath(".png");
            Table Grid = new Table(1, 1);
            Grid[0][0].Append(new Image(Missing));
            string FileName = TestFiles.NewPath();
            using (Document Doc = new Document(FileName, new Paragraph(new Image(Missing)), Grid))
            {
            }
            // A file that is there but holds no picture fails only when it is read.
            string NotAPicture = TestFiles.NewPath(".png");
            File.WriteAllText(NotAPicture, "not a picture");
            string UnreadFile = TestFiles.NewPath();
            using (Document Doc = new Document(UnreadFile, new Paragraph(new Image(NotAPicture))))
            {
            }
            using (var Saved = TestFiles.Open(FileName))
            {
                Assert.Equal(new[] { "File Not found at " + Missing, "File Not found at " + Missing }, TestFiles.Body(Saved).Descendants<W.Text>().Select(T => T.Text));
                Assert.Empty(Saved.MainDocumentPart.ImageParts);
            }
            using (var Saved = TestFiles.Open(UnreadFile))
            {
                Assert.Empty(TestFiles.Body(Saved).Descendants<W.Drawing>());
                Assert.NotEqual("", TestFiles.Body(Saved).Descendants<W.Text>().Single().Text);
            }
        }

        [Fact]
        public void Document_WithASizedUnderlinedRun_ListsInACellAndAFooter_AndAJpeg_PassesTheValidator()
        {
            Paragraph Sized = new Paragraph(new Run("sized") { UnderLine = true, HighLight = W.HighlightColorValues.Yellow, FontSize = 12 });
#if NORRIVO_001
            Sized.AddTabStop(720);
#endif
            NumberedList CellList = new NumberedList('-');
            CellList.Append("in cell");
            Table Grid = new Table(1, 1);
            Grid[0][0].Append(CellList);
            NumberedList FooterList = new NumberedList('-');
            FooterList.Append("in footer");
            string FileName = TestFiles.NewPath();
            using (Document Doc = new Document(FileName))
            {
                Doc.Append(new Header(new Paragraph("head")), new Footer(FooterList));
                // System.Drawing writes a JPEG that states no resolution, which is taken as 96 dpi.
                Doc.Append(Sized, Grid, new Paragraph(new Image(TestFiles.Picture(40, 20, ImageFormat.Jpeg))));
            }
            using (var Saved = TestFiles.Open(FileName))
            {
                Assert.Equal("", string.Join("\n", new OpenXmlValidator(FileFormatVersions.Microsoft365).Validate(Saved).Select(E => E.Path.XPath + ": " + E.Description)));
                DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent Size = TestFiles.Body(Saved).Descendants<W.Drawing>().Single().Inline.Extent;
                Assert.Equal("381000x190500", Size.Cx.Value + "x" + Size.Cy.Value);
            }
        }

        /// <summary>
        /// The read-back of job 7, the same in both libraries: checks the first table as each
        /// library's JobTests builds it, and returns the second table's properties.
        /// </summary>
        public static W.TableProperties TableJobWritten(DocumentFormat.OpenXml.Packaging.WordprocessingDocument Saved)
        {
            W.Table[] Tables = TestFiles.Body(Saved).Elements<W.Table>().ToArray();
            W.TableProperties Props = Tables[0].GetFirstChild<W.TableProperties>();
            Assert.Equal(new[] { "tblW", "jc", "tblInd", "tblBorders", "tblLayout", "tblCellMar", "tblLook" }, Props.ChildElements.Select(E => E.LocalName));
            Assert.Equal("5000", Props.TableWidth.Width.Value);
            Assert.Equal(W.TableWidthUnitValues.Pct, Props.TableWidth.Type.Value);
            Assert.Equal(W.TableRowAlignmentValues.Center, Props.TableJustification.Val.Value);
            Assert.Equal(144, Props.TableIndentation.Width.Value);
            Assert.Equal(W.TableWidthUnitValues.Dxa, Props.TableIndentation.Type.Value);
            Assert.Equal(W.TableLayoutValues.Fixed, Props.TableLayout.Type.Value);
            Assert.Equal(new[] { "top:0", "start:100" }, Props.TableCellMarginDefault.ChildElements.Select(E => E.LocalName + ":" + E.GetAttributes().Single(A => A.LocalName == "w").Value));
            Assert.Equal(new[] { "top", "start", "bottom", "end", "insideH" }, Props.TableBorders.ChildElements.Select(E => E.LocalName));
            Assert.All(Props.TableBorders.Elements<W.BorderType>(), B => Assert.Equal("FF0000:8", B.Color.Value + ":" + B.Size.Value));
            Assert.Equal("3000", Tables[0].GetFirstChild<W.TableGrid>().GetFirstChild<W.GridColumn>().Width.Value);

            W.TableRow[] Rows = Tables[0].Elements<W.TableRow>().ToArray();
            Assert.Equal(5, Rows.Length);
            Assert.Equal(new[] { "text", "more" }, Rows[0].Elements<W.TableCell>().First().Elements<W.Paragraph>().Select(P => P.InnerText));
            W.TableCell Mixed = Rows[0].Elements<W.TableCell>().ElementAt(1);
            Assert.Equal("para", Mixed.Elements<W.Paragraph>().First().InnerText);
            Assert.Single(Mixed.Elements<W.Table>());
            Assert.Single(Mixed.Descendants<W.Drawing>());
            Assert.Equal(W.NumberFormatValues.Decimal, TestFiles.ListLevel(Saved, Mixed.Elements<W.Paragraph>().Single(P => P.InnerText == "listed")).NumberingFormat.Val.Value);
            W.TableCellProperties Shaded = Rows[1].Elements<W.TableCell>().First().TableCellProperties;
            Assert.Equal("40", Shaded.TableCellWidth.Width.Value);
            Assert.Equal(W.TableWidthUnitValues.Pct, Shaded.TableCellWidth.Type.Value);
            Assert.Equal("FFFF00", Shaded.Shading.Fill.Value);
            Assert.Equal(W.TableVerticalAlignmentValues.Bottom, Shaded.TableCellVerticalAlignment.Val.Value);

            return Tables[1].GetFirstChild<W.TableProperties>();
        }
    }
}
