/*
 * xUnit tests that each build a document through the library's public calls inside a using block,
 * then reopen the saved file with the Open XML SDK and assert on the written XML. Each test covers
 * one job: run formatting, paragraph formatting, special runs, styles, tables, headers and
 * footers, page setup, and unit conversion. The assertions run only after the using block ends,
 * because they read the file on disk rather than the in-memory model. TestFiles supplies the
 * paths, opens the package and reads header and footer references.
 */
using System.Linq;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Norrivo.Tests
{
    /// <summary>
    /// One test a job (../shared/JOBS.md), each building a document through the public calls and
    /// reading the saved file back; jobs 1, 6 and 8 are in common/tests/SharedTests.cs.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void Job02_RunFormatting_FallsBackToTheParagraph()
        {
            string FileName = TestFiles.NewPath();
            using (Document Doc = new Document(FileName))
            {
                // The paragraph's own formatting is the fallback: the first run sets nothing and
                // takes it, while the second sets every property and keeps its own, including the
                // explicit false values.
                Paragraph Para = new Paragraph(new Run("plain"), new Run(" styled ")
                {
                    FontName = "Arial",
                    Bold = false,
                    Italics = false,
                    Hidden = true,
                    FontColour = "FF0000",
                    FontSize = 14,
                    UnderLineStyle = W.UnderlineValues.Double,
                    UnderLine = true,
                    HighLight = W.HighlightColorValues.Yellow,
                    PreserveSpacing = false
                })
                {
                    FontName = "Courier New",
                    Bold = true,
                    Italics = true,
                    FontColour = "00FF00",
                    FontSize = 9
                };
                Para.Append("last");
                // FormatLastAddedRun reaches the run that the string Append just created, so the
                // underline lands on "last" only.
                Para.FormatLastAddedRun.UnderLine = true;
                // A second paragraph with its own underlined run checks that one paragraph's
                // formatting stays inside that paragraph.
                Doc.Append(Para, new Paragraph(new Run("lined") { UnderLine = true }));
            }

            using (var Saved = TestFiles.Open(FileName))
            {
                W.RunProperties[] Runs = TestFiles.Body(Saved).Descendants<W.Run>().Select(R => R.RunProperties).ToArray();
                Assert.Equal("Courier New", Runs[0].RunFonts.Ascii.Value);
                Assert.NotNull(Runs[0].Bold);
                Assert.NotNull(Runs[0].Italic);
                Assert.Equal("00FF00", Runs[0].Color.Val.Value);
                // The paragraph's 9 points is written in half-points as "18".
                Assert.Equal("18", Runs[0].FontSize.Val.Value);
                // The paragraph sets no underline, so the inheriting first run gets none.
                Assert.Null(Runs[0].Underline);
                Assert.Null(Runs[0].Highlight);

                Assert.Equal("Arial", Runs[1].RunFonts.Ascii.Value);
                // Bold = false is written as an element with val false rather than being left out.
                Assert.False(Runs[1].Bold.Val.Value);
                Assert.False(Runs[1].Italic.Val.Value);
                Assert.NotNull(Runs[1].Vanish);
                Assert.Equal("FF0000", Runs[1].Color.Val.Value);
                Assert.Equal(W.HighlightColorValues.Yellow, Runs[1].Highlight.Val.Value);
                Assert.Equal(W.UnderlineValues.Double, Runs[1].Underline.Val.Value);
                Assert.Equal("28", Runs[1].FontSize.Val.Value);
                // With PreserveSpacing false, the second Text element, " styled ", gets no
                // xml:space attribute.
                Assert.Null(TestFiles.Body(Saved).Descendants<W.Text>().ElementAt(1).Space);

                // "last" inherits the paragraph's colour and adds its own single underline.
                Assert.Equal("00FF00", Runs[2].Color.Val.Value);
                Assert.Equal(W.UnderlineValues.Single, Runs[2].Underline.Val.Value);
                // The run in the second paragraph takes no colour from the first paragraph.
                Assert.Null(Runs[3].Color);
                Assert.Equal(W.UnderlineValues.Single, Runs[3].Underline.Val.Value);
            }
        }

        [Fact]
        public void Job03_ParagraphFormatting_IsWritten_AndLeftAlignmentIsLeftOut()
        {
            string FileName = TestFiles.NewPath();
            using (Document Doc = new Document(FileName))
            {
                // Spacing and indentation values are given in twips and are read back below
                // unchanged, as strings.
                Paragraph First = new Paragraph("first")
                {
                    Alignment = W.JustificationValues.Center,
                    SpacingBefore = 120,
                    SpacingAfter = 240,
                    LineSpacing = 360,
                    LineSpacingRule = W.LineSpacingRuleValues.Exact,
                    LeftIndentation = 720,
                    RightIndentation = 360,
                    FirstLineIndentation = 200,
                    NoSpaceBetweenParagraphsOfSameStyle = true,
                    PageBreakBefore = true
                };
                // The third paragraph sets no alignment, so it must come out without a
                // Justification element.
                Doc.Append(First, new Paragraph("second") { HangingIndentation = 300 }, new Paragraph("plain"));
            }

            using (var Saved = TestFiles.Open(FileName))
            {
                W.ParagraphProperties[] Props = TestFiles.Body(Saved).Elements<W.Paragraph>().Select(P => P.ParagraphProperties).ToArray();
                Assert.Equal(W.JustificationValues.Center, Props[0].Justification.Val.Value);
                Assert.Equal("120", Props[0].SpacingBetweenLines.Before.Value);
                Assert.Equal("240", Props[0].SpacingBetweenLines.After.Value);
                Assert.Equal("360", Props[0].SpacingBetweenLines.Line.Value);
                Assert.Equal(W.LineSpacingRuleValues.Exact, Props[0].SpacingBetweenLines.LineRule.Value);
                Assert.Equal(new[] { "720", "360", "200" }, new[] { Props[0].Indentation.Left.Value, Props[0].Indentation.Right.Value, Props[0].Indentation.FirstLine.Value });
                // NoSpaceBetweenParagraphsOfSameStyle is written as ContextualSpacing.
                Assert.NotNull(Props[0].ContextualSpacing);
                Assert.NotNull(Props[0].PageBreakBefore);

                // HangingIndentation fills the Hanging attribute of Indentation.
                Assert.Equal("300", Props[1].Indentation.Hanging.Value);
                Assert.Null(Props[2].Justification);
            }
        }

        [Fact]
        public void Job04_SpecialRuns_WriteBreaksSymbolsAndFields()
        {
            string FileName = TestFiles.NewPath();
            using (Document Doc = new Document(FileName))
            {
                Paragraph Para = new Paragraph("text");
                // Three break runs: page, column and text wrapping.
                Para.Append(new Run(enumBreakValues.Page), new Run(enumBreakValues.Column), new Run(enumBreakValues.TextWrapping));
                // A symbol run, the TOTALPAGES field code run, and a run whose text "DATE" is
                // written as a field instruction because of enumRunType.FieldCode.
                Para.Append(new Run('\uF0B7', "Symbol"), new Run(enumFieldCode.TOTALPAGES), new Run("DATE", enumRunType.FieldCode));
                Para.AppendPageNumber();
                Para.AppendNumberOfPages();
                Doc.Append(Para);
            }

            using (var Saved = TestFiles.Open(FileName))
            {
                W.Body Body = TestFiles.Body(Saved);
                W.Break[] Breaks = Body.Descendants<W.Break>().ToArray();
                Assert.Equal(new[] { W.BreakValues.Page, W.BreakValues.Column, W.BreakValues.TextWrapping }, Breaks.Select(B => B.Type.Value));
                // The text-wrapping break is written with Clear set to All.
                Assert.Equal(W.BreakTextRestartLocationValues.All, Breaks[2].Clear.Value);
                W.SymbolChar Symbol = Body.Descendants<W.SymbolChar>().Single();
                Assert.Equal("Symbol", Symbol.Font.Value);
                // The symbol's code point U+F0B7 is stored as the lowercase hex string "f0b7".
                Assert.Equal("f0b7", Symbol.Char.Value);
                // TOTALPAGES writes " NUMPAGES " with spaces, the DATE run is written verbatim,
                // and the page number and page count add " PAGE " and " NUMPAGES ".
                Assert.Equal(new[] { " NUMPAGES ", "DATE", " PAGE ", " NUMPAGES " }, Body.Descendants<W.FieldCode>().Select(F => F.Text));
                // Twelve FieldChar elements in all across the four fields.
                Assert.Equal(12, Body.Descendants<W.FieldChar>().Count());
            }
        }

        [Fact]
        public void Job05_Styles_AreSavedReferencedAndFoundByName()
        {
            string FileName = TestFiles.NewPath();
            // Heading is saved explicitly and Note is only referenced by a paragraph, yet both
            // must end up in the styles part, in that order.
            Style Heading = new Style("Job05 Heading", "Heading1") { Bold = true, FontSize = 16, Alignment = W.JustificationValues.Center, SpacingAfter = 120 };
            Style Note = new Style("Job05 Note") { Italics = true };
            using (Document Doc = new Document(FileName))
            {
                Doc.SaveStyle(Heading);
                Doc.Append(new Paragraph("title") { Style = Heading }, new Paragraph("note") { Style = Note });
            }

            using (var Saved = TestFiles.Open(FileName))
            {
                W.Style[] Styles = Saved.MainDocumentPart.StyleDefinitionsPart.Styles.Elements<W.Style>().ToArray();
                Assert.Equal(new[] { "Job05 Heading", "Job05 Note" }, Styles.Select(S => S.StyleName.Val.Value));
                // A style given a second constructor argument is based on it; one without is based
                // on Normal.
                Assert.Equal(new[] { "Heading1", "Normal" }, Styles.Select(S => S.BasedOn.Val.Value));
                Assert.Equal(W.JustificationValues.Center, Styles[0].StyleParagraphProperties.Justification.Val.Value);
                Assert.Equal("120", Styles[0].StyleParagraphProperties.SpacingBetweenLines.After.Value);
                Assert.NotNull(Styles[0].StyleRunProperties.Bold);
                // FontSize 16 is written in half-points as "32".
                Assert.Equal("32", Styles[0].StyleRunProperties.FontSize.Val.Value);
                Assert.NotNull(Styles[1].StyleRunProperties.Italic);
                string[] Referenced = TestFiles.Body(Saved).Elements<W.Paragraph>().Select(P => P.ParagraphProperties.ParagraphStyleId.Val.Value).ToArray();
                Assert.Equal(Styles.Select(S => S.StyleId.Value), Referenced);
                // The ids written are the ones Style.GetStyleId gives for the style names, so a
                // paragraph's style id can be worked out from the name alone.
                Assert.Equal(new[] { Style.GetStyleId("Job05 Heading"), Style.GetStyleId("Job05 Note") }, Referenced);
            }
        }

        [Fact]
        public void Job07_Tables_WriteTheirPropertiesCellsAndContents()
        {
            string FileName = TestFiles.NewPath();
            using (Document Doc = new Document(FileName))
            {
                // A 2×2 table, grown by AddRow and AddRows(2) to five rows, with width, alignment,
                // layout, indentation and cell margins set at table level before any content is
                // added.
                Table Grid = new Table(2, 2)
                {
                    Width = 5000,
                    WidthType = W.TableWidthUnitValues.Pct,
                    Alignment = W.TableRowAlignmentValues.Center,
                    TableLayout = W.TableLayoutValues.Fixed,
                    LeftIndentation = 144,
                    LeftIndentationUnits = W.TableWidthUnitValues.Dxa,
                    CellTopMargin = 0,
                    CellLeftMargin = 100
                };
                Grid.AddRow();
                Grid.AddRows(2);
                Grid.Columns[0].Width = 3000;
                // The single border, width and colour cover every border, and the inside vertical
                // border alone is then set to None.
                Grid.SetAllBorders(W.BorderValues.Single);
                Grid.SetAllBorderWidths(8);
                Grid.SetAllBorderColours("FF0000");
                Grid.InsideVerticalBorder = W.BorderValues.None;

                NumberedList Items = new NumberedList(enumDocumentListType.Decimal);
                Items.Append("listed");
                Grid[0][0].Append("text", "more");
                // One cell receives a paragraph, a nested table, a 4×4 picture from TestFiles and
                // a numbered list, so each kind of cell content is written.
                Grid[0][1].Append(new Paragraph("para"), new Table(1, 1), new Image(TestFiles.Picture(4, 4)), Items);
                Grid[1][0].Width = 40;
                Grid[1][0].BackgroundColour = "FFFF00";
                Grid[1][0].VerticalAlignment = W.TableVerticalAlignmentValues.Bottom;

                // The second table sets nothing beyond its size.
                Doc.Append(Grid, new Table(1, 1));
            }

            using (var Saved = TestFiles.Open(FileName))
            {
                // The TableProperties that TableJobWritten returns must have no justification,
                // indentation or default cell margins.
                W.TableProperties Plain = SharedTests.TableJobWritten(Saved);
                Assert.Null(Plain.TableJustification);
                Assert.Null(Plain.TableIndentation);
                Assert.Null(Plain.TableCellMarginDefault);
            }
        }

        [Fact]
        public void Job09_HeadersAndFooters_TitlePagePairAndSixParts()
        {
            string TitleFile = TestFiles.NewPath();
            using (Document Doc = new Document(TitleFile))
            {
                Footer Foot = new Footer();
                Foot.Append("foot one", "foot two");
                // Four parts with no type argument: the first header, the header, the first footer
                // and the footer.
                Doc.Append(new Header(new Paragraph("first head")), new Header(new Paragraph("head")), new Footer(new Paragraph("first foot")), Foot);
            }

            string SixFile = TestFiles.NewPath();
            using (Document Doc = new Document(SixFile))
            {
                // Six parts, given for headers and then for footers in title, even, odd order.
                Doc.Append(new Header(new Paragraph("h title")), new Header(new Paragraph("h even")), new Header(new Paragraph("h odd")),
                    new Footer(new Paragraph("f title")), new Footer(new Paragraph("f even")), new Footer(new Paragraph("f odd")));
            }

            using (var Saved = TestFiles.Open(TitleFile))
            {
                W.SectionProperties Section = TestFiles.Body(Saved).GetFirstChild<W.SectionProperties>();
                // References come out First then Default, with the first header argument as the
                // first-page part.
                Assert.Equal(new[] { "First:first head", "Default:head" }, TestFiles.References(Saved, Section.Elements<W.HeaderReference>()));
                // A footer built from two paragraphs reads back as their texts joined with nothing
                // between them.
                Assert.Equal(new[] { "First:first foot", "Default:foot onefoot two" }, TestFiles.References(Saved, Section.Elements<W.FooterReference>()));
                // TitlePage is written even though no title-page type was passed.
                Assert.NotNull(Section.GetFirstChild<W.TitlePage>());
            }
            using (var Saved = TestFiles.Open(SixFile))
            {
                W.SectionProperties Section = TestFiles.Body(Saved).GetFirstChild<W.SectionProperties>();
                // The references are written in Even, Default, First order, with the odd part as
                // Default.
                Assert.Equal(new[] { "Even:h even", "Default:h odd", "First:h title" }, TestFiles.References(Saved, Section.Elements<W.HeaderReference>()));
                Assert.Equal(new[] { "Even:f even", "Default:f odd", "First:f title" }, TestFiles.References(Saved, Section.Elements<W.FooterReference>()));
                // The six-part form also sets TitlePage, alongside EvenAndOddHeaders in the
                // settings part.
                Assert.NotNull(Section.GetFirstChild<W.TitlePage>());
                Assert.NotNull(Saved.MainDocumentPart.DocumentSettingsPart.Settings.GetFirstChild<W.EvenAndOddHeaders>());
            }
        }

        [Fact]
        public void Job10_PageSetup_SizeOrientationAndMargins()
        {
            string FileName = TestFiles.NewPath();
            using (Document Doc = new Document(FileName))
            {
                // Letter in landscape, followed by the top, left and header margins.
                Doc.SetPageSize(enumPageSizes.Letter, enumPageOrientation.Landscape);
                Doc.TopMargin = 1440;
                Doc.LeftMargin = 1000;
                Doc.HeaderMargin = 500;
                Doc.Append(new Paragraph("letter"));
                // CurrentPageSize and PageOrientation report what SetPageSize set.
                Assert.Equal(enumPageSizes.Letter, Doc.CurrentPageSize);
                Assert.Equal(enumPageOrientation.Landscape, Doc.PageOrientation);
            }

            using (var Saved = TestFiles.Open(FileName))
            {
                W.SectionProperties Section = TestFiles.Body(Saved).GetFirstChild<W.SectionProperties>();
                W.PageSize Page = Section.GetFirstChild<W.PageSize>();
                // Landscape Letter comes out as 15842x12242 twips.
                Assert.Equal("15842x12242:Landscape", Page.Width.Value + "x" + Page.Height.Value + ":" + Page.Orient.Value);
                W.PageMargin Margin = Section.GetFirstChild<W.PageMargin>();
                // Top, left and header take the values set here, while bottom, right and footer
                // keep the document's defaults of 1134, 1134 and 709.
                Assert.Equal("1440,1134,1000,1134,500,709", string.Join(",", Margin.Top.Value, Margin.Bottom.Value, Margin.Left.Value, Margin.Right.Value, Margin.Header.Value, Margin.Footer.Value));
            }
        }

        [Fact]
        public void Job11_Units_ConvertToTwipsEmusAndHex()
        {
            // The conversions return unsigned twips: 20 per point and 1440 per inch, so 10.5 pt →
            // 210, 0.5 in → 720, and 2.54 cm, one inch, → 1440.
            Assert.Equal(new[] { 210U, 720U, 1440U }, new[] { Document.pointsToDxa(10.5), Document.inchsToDxa(0.5), Document.cmsToDxa(2.54) });
            // EMUs are 12700 per point and 914400 per inch, with 2.54 cm again counted as one
            // inch.
            Assert.Equal(new[] { 12700U, 914400U, 914400U }, new[] { Document.pointsToEMUs(1), Document.inchsToEMUs(1), Document.cmsToEMUs(2.54) });

            string FileName = TestFiles.NewPath();
            using (Document Doc = new Document(FileName))
            {
                // cmsToDxa(1) is 1440 / 2.54 ≈ 566.9, written as 567, and ColourToHex turns RGB
                // 255, 0, 128 into "FF0080".
                Doc.Append(new Paragraph("units") { LeftIndentation = Document.cmsToDxa(1), FontColour = Document.ColourToHex(System.Drawing.Color.FromArgb(255, 0, 128)) });
            }
            using (var Saved = TestFiles.Open(FileName))
            {
                W.Paragraph Para = TestFiles.Body(Saved).GetFirstChild<W.Paragraph>();
                Assert.Equal("567", Para.ParagraphProperties.Indentation.Left.Value);
                // The paragraph's FontColour reaches its single run as the only Color element.
                Assert.Equal("FF0080", Para.Descendants<W.Color>().Single().Val.Value);
            }
        }
    }
}
