/*
 * Builds a WordprocessingML package on disk from the library's own model objects: paragraphs,
 * runs, tables, numbered lists, images, section breaks, headers and footers. The constructor
 * creates the package and an in-memory Body. Each Append call turns items into Open XML elements
 * and adds them to that body, while styles, list definitions, header and footer parts and image
 * parts go into their own parts as they are met. Save then writes the numbering, the closing
 * section properties and the settings part, attaches the body and saves the main part; Close and
 * Dispose finish the package. Ids come from static counters shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using DocumentFormat.OpenXml;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using D = DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml.Packaging;

namespace Norrivo
{
    /// <summary>
    /// The document carries its own section formatting through BaseSectionFormatting. Those
    /// settings are what Save turns into the body's final section properties, and a section break
    /// changes them through CreateSectionBreak.
    /// </summary>
    public class Document : BaseSectionFormatting, IDisposable 
    {

        #region internal consts and global variables

        /// <summary>
        /// DrawingML picture namespace that CreateDrawing puts on the graphic data, marking its
        /// content as a picture.
        /// </summary>
        private const string GraphicDataUri = "http://schemas.openxmlformats.org/drawingml/2006/picture";
        /// <summary>
        /// Prefix of every generated relationship, part and style id; GetNextId appends the counter
        /// value to it.
        /// </summary>
        private const string ID = "tId";
        /// <summary>
        /// Static, so every Document in the process draws from one counter. It only grows, so ids
        /// stay distinct within a package, and CreateDrawing also reads its number as a drawing's
        /// docPr id.
        /// </summary>
        static int IdCount = 1;
        /// <summary>
        /// Static counter behind GetNextHexId, which increments it before formatting, so each Nsid
        /// and TemplateCode value differs from the ones issued before it.
        /// </summary>
        static int hexCount = 0x12345678;

        /// <summary>
        /// saved lets Save run only once; closed and disposed stop Close and Dispose from repeating
        /// work when each calls the other.
        /// </summary>
        private bool saved;
        private bool closed;
        private bool disposed;
        /// <summary>
        /// Raised by CreateSectionProperties when a section asks for different even and odd
        /// headers; Save then puts w_evenAndOddHeaders into the settings.
        /// </summary>
        private bool evenAndOddHeaders;

        /// <summary>
        /// Last paragraph that Append added directly to the body; paragraphs of a numbered list do
        /// not update it.
        /// </summary>
        public DocumentFormat.OpenXml.Wordprocessing.Paragraph CurrentParagraph;
        public DocumentFormat.OpenXml.Wordprocessing.Table CurrentTable;
        /// <summary>
        /// Receives everything Append produces and is attached to the main part's document only in
        /// Save.
        /// </summary>
        public Body CurrentBody;
        /// <summary>
        /// When true, Close runs Save first if it has not run yet.
        /// </summary>
        public bool Autosave = true;
        public bool RefreshFields = true;
        /// <summary>
        /// Document-wide right-to-left default; a run, paragraph or style can override it with an
        /// explicit true or false.
        /// </summary>
        public bool RightToLeft;
        /// <summary>
        /// Set when a field-code run is written; with RefreshFields it decides whether Save asks
        /// for fields to be updated on open.
        /// </summary>
        private bool fieldsCreated;

        private WordprocessingDocument document;
        private MainDocumentPart mainPart;
        private DocumentSettingsPart documentSettingsPart;
        private StyleDefinitionsPart styleDefinitionsPart;
        private NumberingDefinitionsPart numberingDefinitionPart;
        private ImagePart imagePart;
        private HeaderPart headerPartFirstPage;
        private HeaderPart headerPartEvenPages;
        private HeaderPart headerPartOddPages;
        private FooterPart footerPartFirstPage;
        private FooterPart footerPartEvenPages;
        private FooterPart footerPartOddPages;
        /// <summary>
        /// Header or footer part whose content is being built, or null while body content is built.
        /// SaveImage and the cell-image check use it to choose which part owns an image's
        /// relationship, because a relationship id is resolved against the part that uses it.
        /// </summary>
        private OpenXmlPart currentHeaderOrFooterPart;
        private Settings documentSetting;
        /// <summary>
        /// Abstract numbering definitions in the order the lists were saved. Each one's
        /// AbstractNumberId is its list's LevelId, and Save gives it the instance NumberID
        /// AbstractNumberId + 1, which is what the list's paragraphs reference (LevelId + 1).
        /// </summary>
        private List<AbstractNum> abstractNumberList;
        /// <summary>
        /// Replaced on each SaveNumberedListFormat call; Save appends every stored definition to
        /// whichever Numbering it holds last, so one element with all definitions is written.
        /// </summary>
        private AbstractNum w_abstractNum;
        private Numbering w_numbering;
        /// <summary>
        /// Numbering reference for the list paragraph being built; AddFormatting inserts it when
        /// set. Callers create a fresh one per paragraph and clear it afterwards, because an
        /// element can have only one parent and a leftover value would number the next plain
        /// paragraph.
        /// </summary>
        private NumberingProperties w_numPr;
        /// <summary>
        /// Created whenever a section has any header or footer; Save writes it to the settings only
        /// when evenAndOddHeaders is also set.
        /// </summary>
        private DocumentFormat.OpenXml.Wordprocessing.EvenAndOddHeaders w_evenAndOddHeaders;
    
        #region internal table placement variables
        /// <summary>
        /// One entry per row and column of the table being built, zero where no span covers the
        /// cell. Example: a cell at row 0, column 0 with RowSpan 2 and ColumnSpan 2 marks [0,0] S,
        /// [1,0] C, and [0,1] and [1,1] I.
        /// </summary>
        private char[,] mergeMap;
        private int columnsToSpan;
        private int rowsToSpan;
        private const char ROWSPANSTART = 'S';
        private const char ROWSPANCONTINUE = 'C';
        private const char COLUMNONLYSPANNED = 'O';
        private const char CELLSPANNEDIGNORE = 'I';

        #endregion

        #region Measurement unit conversion constants

        // TWIPS = DXA
        private const double CMtoDxa = 567;
        /// <summary>
        /// 20 twips per point, so pointsToDxa(12) returns 240.
        /// </summary>
        private const double PointToDxa = 20;
        private const double InchToDxa = 1440;

        /// <summary>
        /// 360000 EMUs per centimetre; with InchToEmus this keeps 2.54 cm equal to one inch.
        /// </summary>
        private const double CMtoEmus = 360000;
        /// <summary>
        /// 1 pt = 12700 EMUs in DrawingML, so pointsToEMUs(1) returns 12700.
        /// </summary>
        private const double PointToEmus = 12700;
        private const double InchToEmus = 914400;

        #endregion
 
        #endregion

        #region constructor and destructor
        /// <summary>
        /// Creates the package at FileName with an empty main document. A creation failure is
        /// rethrown as a plain Exception carrying the original message, without the original as
        /// inner exception.
        /// </summary>
        public Document(string FileName)
        {
            try
            {
                document = WordprocessingDocument.Create(FileName, WordprocessingDocumentType.Document);
            }
            catch (Exception Ex)
            {
                throw new Exception("Cannot create Document. " + Ex.Message);
            }

            mainPart = document.AddMainDocumentPart();
            mainPart.Document = new DocumentFormat.OpenXml.Wordprocessing.Document();
            CurrentBody = new Body();
        }

        /// <summary>
        /// Same setup as the single-argument constructor, then appends the items in order. The
        /// dispatch compares exact runtime types, so anything that is neither exactly Paragraph nor
        /// exactly Table is cast to NumberedList.
        /// </summary>
        public Document(string FileName, params iDocumentAppend[] MultipleItems)
        {
            try
            {
                document = WordprocessingDocument.Create(FileName, WordprocessingDocumentType.Document);
            }
            catch (Exception Ex)
            {
                throw new Exception("Cannot create Document. " + Ex.Message);
            }

            mainPart = document.AddMainDocumentPart();
            mainPart.Document = new DocumentFormat.OpenXml.Wordprocessing.Document();
            CurrentBody = new Body();

            foreach (iDocumentAppend Item in MultipleItems)
            {
                if (Item.GetType() == typeof(Paragraph))
                {
                    // Goes through the params Append overload with one item, the same path as a
                    // later Append call.
                    Append((Paragraph)Item);
                }
                else if (Item.GetType() == typeof(Table))
                {
                    Append((Table)Item);
                }
                else
                {
                    Append((NumberedList)Item);
                }
            }
        }

        /// <summary>
        /// Read-only view of whether any section so far asked for distinct even and odd headers.
        /// </summary>
        public bool EvenAndOddHeaders { get { return evenAndOddHeaders; } }

        /// <summary>
        /// Dispose and Close call each other. With only Dispose called: closed is false, so Close
        /// runs, saves if Autosave is set, closes the package, marks closed and calls Dispose
        /// again; that inner call skips Close, disposes the package and sets disposed, so the outer
        /// call does not dispose a second time.
        /// </summary>
        public void Dispose()
        {
            if (!closed)
            {
                Close();
            }

            // Dispose Document
            if (!disposed)
            {
                document.Dispose();
            }
            disposed = true;
        }
        #endregion

        #region Add Styles to document

        /// <summary>
        /// Writes ThisStyle as a custom paragraph style, creating the styles part on first use. A
        /// style with no id first gets one from GetNextId, stored on the style object, which is how
        /// CreateWordParagraph tells a saved style from an unsaved one. Each call appends a new
        /// style element, so calling it twice for one style writes it twice.
        /// </summary>
        public void SaveStyle(Style ThisStyle)
        {
            if (ThisStyle.Id == "" || ThisStyle.Id == null)
            {
                ThisStyle.SetId(GetNextId());
            }

            
            if (styleDefinitionsPart == null)
            {
                // Add a StylesDefinitionsPart to the document.  Our changes are then added to this part.
                styleDefinitionsPart = document.MainDocumentPart.AddNewPart<StyleDefinitionsPart>();

                Styles NewStyles = new Styles();
                // Saving an empty Styles root gives the new part a root element, which the next
                // step reads back through StyleDefinitionsPart.Styles.
                NewStyles.Save(styleDefinitionsPart);
            }

            // Get access to the Styles element for this document.
            Styles styles = document.MainDocumentPart.StyleDefinitionsPart.Styles;

            DocumentFormat.OpenXml.Wordprocessing.Style style = new DocumentFormat.OpenXml.Wordprocessing.Style() { Type = StyleValues.Paragraph, StyleId = ThisStyle.Id, CustomStyle = true };
            style.Append(new StyleName() { Val = ThisStyle.Name });
            style.Append(new BasedOn(){ Val = ThisStyle.BasedOn });
            StyleParagraphProperties Pproperties = new StyleParagraphProperties();
            // Paragraph overload of AddFormatting; a Style is not exactly a Paragraph, so neither
            // page break nor numbering is added to it.
            AddFormatting(Pproperties, ThisStyle);
            style.Append(Pproperties);

            StyleRunProperties Rproperties = new StyleRunProperties();
            // The cast makes the run-formatting overload the one chosen for the style's run
            // properties.
            AddFormatting(Rproperties, (BaseTextFormatting)ThisStyle);
            style.Append(Rproperties);
            

            // Add the new style to the existing styles object.
            styles.Append(style);
        }

        #endregion

        #region Save Numbering to document

        /// <summary>
        /// Builds one abstract numbering definition for a list and keeps it in abstractNumberList;
        /// nothing reaches the numbering part until Save. The definition's id is the list's LevelId
        /// and it holds one level, index 0, which every list paragraph references. Each list needs
        /// its own LevelId: two lists sharing one produce two definitions and two instances under
        /// the same ids.
        /// </summary>
        private void SaveNumberedListFormat(NumberedList ThisListParagraph)
        {
            DocumentFormat.OpenXml.Wordprocessing.Level CurrentLevel = null;
            // The numbering part is added once per document under an id from GetNextId; later
            // lists reuse it.
            if (numberingDefinitionPart == null)
            {
                // create ID for new numbering definition part
                string NumberingDefinitionsPartId = GetNextId();
                numberingDefinitionPart = mainPart.AddNewPart<NumberingDefinitionsPart>(NumberingDefinitionsPartId);
            }

            if (abstractNumberList == null)
            {
                abstractNumberList = new List<AbstractNum>();
            }

            // A fresh Numbering on every call; only the last one is left for Save, which fills it
            // with all stored definitions.
            w_numbering = new Numbering();



            // Nsid and TemplateCode each take a new value from the hex counter, so no two
            // definitions in the package share them.
            w_abstractNum = new AbstractNum(
                    new Nsid() { Val = new HexBinaryValue(GetNextHexId()) },
                    new MultiLevelType() { Val = MultiLevelValues.HybridMultilevel },
                    new TemplateCode() { Val = new HexBinaryValue(GetNextHexId()) })
                    { AbstractNumberId = ThisListParagraph.LevelId };


            // The cases build the same single level and differ in number format, level text and,
            // for letters, the Tentative flag. A ListType outside these six leaves CurrentLevel
            // null.
            switch (ThisListParagraph.ListType)
            {
                // The level text is BulletChar, and BulletFont goes on the level's run properties
                // so the character is drawn in that font.
                case enumDocumentListType.Bullet:
                    CurrentLevel = new Level() { LevelIndex = 0, TemplateCode = new HexBinaryValue(GetNextHexId()) };
                    CurrentLevel.Append(
            new StartNumberingValue() { Val = ThisListParagraph.Start },
            new NumberingFormat() { Val = NumberFormatValues.Bullet },
            new LevelText() { Val = ThisListParagraph.BulletChar },
            new LevelJustification() { Val = LevelJustificationValues.Left },
            new ParagraphProperties(new Indentation() { Left = ThisListParagraph.LeftIndent.ToString(), Right = ThisListParagraph.RightIndent.ToString(), Hanging = ThisListParagraph.Hanging.ToString() }),
            new RunProperties(new RunFonts() { Ascii = ThisListParagraph.BulletFont }));
                    break;

                // In "%1." the %1 is replaced by the item's number at this level, so with Start 1
                // the third item reads "3.".
                case enumDocumentListType.Decimal:
                    CurrentLevel = new Level() { LevelIndex = 0, TemplateCode = new HexBinaryValue(GetNextHexId()) };
                    CurrentLevel.Append(
            new StartNumberingValue() { Val = ThisListParagraph.Start },
            new NumberingFormat() { Val = NumberFormatValues.Decimal },
            new LevelText() { Val = "%1." },
            new LevelJustification() { Val = LevelJustificationValues.Left },
            new ParagraphProperties(new Indentation() { Left = ThisListParagraph.LeftIndent.ToString(), Right = ThisListParagraph.RightIndent.ToString(), Hanging = ThisListParagraph.Hanging.ToString() }));
                    break;

                // Same pattern in lower-case Roman numerals: with Start 1 the fourth item shows
                // "iv.".
                case enumDocumentListType.LowerRoman:
                    CurrentLevel = new Level() { LevelIndex = 0, TemplateCode = new HexBinaryValue(GetNextHexId()) };
                    CurrentLevel.Append(
            new StartNumberingValue() { Val = ThisListParagraph.Start },
            new NumberingFormat() { Val = NumberFormatValues.LowerRoman },
            new LevelText() { Val = "%1." },
            new LevelJustification() { Val = LevelJustificationValues.Left },
            new ParagraphProperties(new Indentation() { Left = ThisListParagraph.LeftIndent.ToString(), Right = ThisListParagraph.RightIndent.ToString(), Hanging = ThisListParagraph.Hanging.ToString() }));
                    break;

                // Letter levels are marked Tentative, unlike the other formats.
                case enumDocumentListType.LowerLetter:
                    CurrentLevel = new Level() { LevelIndex = 0, TemplateCode = new HexBinaryValue(GetNextHexId()), Tentative = true };
                    CurrentLevel.Append(
            new StartNumberingValue() { Val = ThisListParagraph.Start },
            new NumberingFormat() { Val = NumberFormatValues.LowerLetter },
            new LevelText() { Val = "%1." },
            new LevelJustification() { Val = LevelJustificationValues.Left },
            new ParagraphProperties(new Indentation() { Left = ThisListParagraph.LeftIndent.ToString(), Right = ThisListParagraph.RightIndent.ToString(), Hanging = ThisListParagraph.Hanging.ToString() }));
                    break;

                case enumDocumentListType.UpperRoman:
                    CurrentLevel = new Level() { LevelIndex = 0, TemplateCode = new HexBinaryValue(GetNextHexId()) };
                    CurrentLevel.Append(
            new StartNumberingValue() { Val = ThisListParagraph.Start },
            new NumberingFormat() { Val = NumberFormatValues.UpperRoman },
            new LevelText() { Val = "%1." },
            new LevelJustification() { Val = LevelJustificationValues.Left },
            new ParagraphProperties(new Indentation() { Left = ThisListParagraph.LeftIndent.ToString(), Right = ThisListParagraph.RightIndent.ToString(), Hanging = ThisListParagraph.Hanging.ToString() }));
                    break;

                case enumDocumentListType.UpperLetter:
                    CurrentLevel = new Level() { LevelIndex = 0, TemplateCode = new HexBinaryValue(GetNextHexId()), Tentative = true };
                    CurrentLevel.Append(
            new StartNumberingValue() { Val = ThisListParagraph.Start },
            new NumberingFormat() { Val = NumberFormatValues.UpperLetter },
            new LevelText() { Val = "%1." },
            new LevelJustification() { Val = LevelJustificationValues.Left },
            new ParagraphProperties(new Indentation() { Left = ThisListParagraph.LeftIndent.ToString(), Right = ThisListParagraph.RightIndent.ToString(), Hanging = ThisListParagraph.Hanging.ToString() }));
                    break;
            }

            w_abstractNum.Append (CurrentLevel);
            abstractNumberList.Add(w_abstractNum);

        }

        #endregion

        #region Process and Append Document body contents

        /// <summary>
        /// The break paragraph holds the section properties of the section it closes, and becomes
        /// CurrentParagraph.
        /// </summary>
        public void Append(SectionBreak Item)
        {
            CurrentParagraph = CreateSectionBreak(Item);
                CurrentBody.Append(CurrentParagraph);
        }

        /// <summary>
        /// Converts each item and adds it to the body in order. w_numPr is cleared at the start of
        /// each item so numbering left from a list cannot reach a following paragraph.
        /// </summary>
        public void Append(params iDocumentAppend[] MultipleItems)
        {
            DocumentFormat.OpenXml.Wordprocessing.Paragraph p;

            foreach (iDocumentAppend Item in MultipleItems)
            {
                w_numPr = null;

                if (Item.GetType() == typeof(Paragraph))
                {
                    CurrentParagraph = CreateWordParagraph((Paragraph)Item);
                    CurrentBody.Append(CurrentParagraph);
                }
                else if (Item.GetType() == typeof(Table))
                {
                    CurrentTable = CreateWordTable((Table)Item);
                    CurrentBody.Append(CurrentTable);
                }
                else
                {
                    // The definition is stored before its paragraphs are built; Save later turns
                    // it into the instance that the references written below point at.
                    SaveNumberedListFormat((NumberedList)Item);
                    // The loop variable hides the CurrentParagraph field, so list paragraphs leave
                    // that field unchanged.
                    foreach (Paragraph CurrentParagraph in ((NumberedList)Item).listOfParagraphs)
                    {
                        // A new element per paragraph, since an Open XML element can belong to
                        // only one parent. The id is LevelId + 1, the NumberID Save gives the
                        // instance: a list with LevelId 0 references instance 1, which points at
                        // abstract definition 0.
                        w_numPr = new NumberingProperties(
                        new NumberingLevelReference() { Val = 0 },
                        new NumberingId() { Val = ((NumberedList)Item).LevelId + 1 });

                        p = CreateWordParagraph(CurrentParagraph);
                        CurrentBody.Append(p);
                    }
                    w_numPr = null;
                }
            }
                    
        }

        #endregion

        #region Create Paragraph and Section Break elements

        /// <summary>
        /// Passes settings through DocStyle, a fresh copy target. If CopyTo writes its receiver's
        /// settings into its argument, the document takes the break's settings and the break gets
        /// the document's previous ones, so the paragraph records the section that ends here while
        /// the new settings carry on to the next break or to Save.
        /// </summary>
        private DocumentFormat.OpenXml.Wordprocessing.Paragraph CreateSectionBreak(SectionBreak ThisSection)
        {
            BaseSectionFormatting DocStyle = new BaseSectionFormatting();
            this.CopyTo(DocStyle);
            ThisSection.CopyTo(this);
            DocStyle.CopyTo(ThisSection);
            SectionProperties CurrentSectionProperties = CreateSectionProperties(ThisSection);
            DocumentFormat.OpenXml.Wordprocessing.Paragraph SectionBreakParagraph = new DocumentFormat.OpenXml.Wordprocessing.Paragraph(new ParagraphProperties(CurrentSectionProperties));
            return SectionBreakParagraph;
        }

        /// <summary>
        /// Turns one set of section settings into a SectionProperties element, creating a header or
        /// footer part for each one the section defines. Six ids are taken on every call, used or
        /// not, so each section moves the shared counter on by six. The part fields keep only the
        /// latest section's parts.
        /// </summary>
        private SectionProperties CreateSectionProperties(BaseSectionFormatting ThisSection)
        {
            SectionProperties CurrentSectionProperties = new SectionProperties();
            bool HeadersFooters = false;
            

            string firstHeaderId = GetNextId();
            string evenHeaderId = GetNextId();
            string defaultHeaderId = GetNextId();
            string firstFooterId = GetNextId();
            string evenFooterId = GetNextId();
            string defaultFooterId = GetNextId();

            // currentHeaderOrFooterPart names the new part before its content is built, so images
            // in that content become parts of this header; the same pattern repeats for each of
            // the six kinds.
            if (ThisSection.firstHeader != null)
            {
                HeadersFooters = true;
                headerPartFirstPage = mainPart.AddNewPart<HeaderPart>(firstHeaderId);
                currentHeaderOrFooterPart = headerPartFirstPage;
                headerPartFirstPage.Header = new DocumentFormat.OpenXml.Wordprocessing.Header();
                AddHeaderFooterContent(ThisSection.firstHeader, headerPartFirstPage.Header, this);
            }

            if (ThisSection.evenHeader != null)
            {
                HeadersFooters = true;
                headerPartEvenPages = mainPart.AddNewPart<HeaderPart>(evenHeaderId);
                currentHeaderOrFooterPart = headerPartEvenPages;
                headerPartEvenPages.Header = new DocumentFormat.OpenXml.Wordprocessing.Header();
                AddHeaderFooterContent(ThisSection.evenHeader, headerPartEvenPages.Header, this);
            }

            if (ThisSection.defaultHeader != null)
            {
                HeadersFooters = true;
                headerPartOddPages = mainPart.AddNewPart<HeaderPart>(defaultHeaderId);
                currentHeaderOrFooterPart = headerPartOddPages;
                headerPartOddPages.Header = new DocumentFormat.OpenXml.Wordprocessing.Header();
                AddHeaderFooterContent(ThisSection.defaultHeader, headerPartOddPages.Header, this);
            }

            if (ThisSection.firstFooter != null)
            {
                HeadersFooters = true;
                footerPartFirstPage = mainPart.AddNewPart<FooterPart>(firstFooterId);
                currentHeaderOrFooterPart = footerPartFirstPage;
                footerPartFirstPage.Footer = new DocumentFormat.OpenXml.Wordprocessing.Footer();
                AddHeaderFooterContent(ThisSection.firstFooter, footerPartFirstPage.Footer, this);
            }

            if (ThisSection.evenFooter != null)
            {
                HeadersFooters = true;
                footerPartEvenPages = mainPart.AddNewPart<FooterPart>(evenFooterId);
                currentHeaderOrFooterPart = footerPartEvenPages;
                footerPartEvenPages.Footer = new DocumentFormat.OpenXml.Wordprocessing.Footer();
                AddHeaderFooterContent(ThisSection.evenFooter, footerPartEvenPages.Footer, this);
            }

            if (ThisSection.defaultFooter != null)
            {
                HeadersFooters = true;
                footerPartOddPages = mainPart.AddNewPart<FooterPart>(defaultFooterId);
                currentHeaderOrFooterPart = footerPartOddPages;
                footerPartOddPages.Footer = new DocumentFormat.OpenXml.Wordprocessing.Footer();
                AddHeaderFooterContent(ThisSection.defaultFooter, footerPartOddPages.Footer, this);
            }

            // Cleared so that images met in body content afterwards go back to the main part.
            currentHeaderOrFooterPart = null;


            // References are written only for parts created above, under the ids those parts were
            // created with; a section with no header or footer gets none.
            if (HeadersFooters)
            {
                if (ThisSection.evenHeader != null)
                {
                    HeaderReference evenHeaderRef = new HeaderReference() { Id = evenHeaderId, Type = HeaderFooterValues.Even };
                    CurrentSectionProperties.Append(evenHeaderRef);
                }

                if (ThisSection.defaultHeader != null)
                {
                    HeaderReference defaultHeaderRef = new HeaderReference() { Id = defaultHeaderId, Type = HeaderFooterValues.Default };
                    CurrentSectionProperties.Append(defaultHeaderRef);
                }

                if (ThisSection.evenFooter != null)
                {
                    FooterReference evenFooterRef = new FooterReference() { Id = evenFooterId, Type = HeaderFooterValues.Even };
                    CurrentSectionProperties.Append(evenFooterRef);
                }

                if (ThisSection.defaultFooter != null)
                {
                    FooterReference defaultFooterRef = new FooterReference() { Id = defaultFooterId, Type = HeaderFooterValues.Default };
                    CurrentSectionProperties.Append(defaultFooterRef);
                }

                if (ThisSection.firstHeader != null)
                {
                    HeaderReference firstHeaderRef = new HeaderReference() { Id = firstHeaderId, Type = HeaderFooterValues.First };
                    CurrentSectionProperties.Append(firstHeaderRef);
                }

                if (ThisSection.firstFooter != null)
                {
                    FooterReference firstFooterRef = new FooterReference() { Id = firstFooterId, Type = HeaderFooterValues.First };
                    CurrentSectionProperties.Append(firstFooterRef);
                }

                // The element carries no value; Save adds it to the settings only when
                // evenAndOddHeaders is set.
                w_evenAndOddHeaders = new DocumentFormat.OpenXml.Wordprocessing.EvenAndOddHeaders();
            }


            // Page size and margins are always written; the orientation is the library's enum cast
            // to the Open XML one.
            CurrentSectionProperties.Append(
                new PageSize() { Width = ThisSection.PageWidth, Height = ThisSection.PageHeight, Orient = (PageOrientationValues)ThisSection.PageOrientation });

            CurrentSectionProperties.Append(
                new PageMargin() { Top = ThisSection.TopMargin, Bottom = ThisSection.BottomMargin, Left = (uint)ThisSection.LeftMargin, Right = (uint)ThisSection.RightMargin, Header = (uint)ThisSection.HeaderMargin, Footer = (uint)ThisSection.FooterMargin });

            // A starting page number is written only when it differs from 1.
            if (ThisSection.StartPageNumber != 1)
            {
                CurrentSectionProperties.Append(new PageNumberType() { Start = ThisSection.StartPageNumber });
            }

            // Column settings are written only for two or more columns. EqualWidth is false and
            // each column takes its width and following space from the section's indexer, so the
            // section needs an entry for every index below Columns.
            if (ThisSection.Columns > 1)
            {
                Columns ColumnProperties = new Columns();
                DocumentFormat.OpenXml.Wordprocessing.Column ColumnProperty = null;

                ColumnProperties.EqualWidth = false;
                ColumnProperties.ColumnCount = (short)ThisSection.Columns;
                if (ThisSection.ColumnSeperator)
                {
                    ColumnProperties.Separator = true;
                }

                for (int i = 0; i < ThisSection.Columns; i++)
                {
                    ColumnProperty = new DocumentFormat.OpenXml.Wordprocessing.Column() { Width = ThisSection[i].Width.ToString(), Space = ThisSection[i].SpaceAfter.ToString() };
                    ColumnProperties.Append(ColumnProperty);
                }

                CurrentSectionProperties.Append(ColumnProperties);

            }

            if (ThisSection.TitlePage)
            {
                CurrentSectionProperties.Append(new DocumentFormat.OpenXml.Wordprocessing.TitlePage());
            }

            // Only ever sets the document-wide flag; no later section clears it, so one section
            // asking for it turns it on for the whole package.
            if (ThisSection.EvenAndOddHeadersFooters)
            {
                evenAndOddHeaders = true;
            }

            return CurrentSectionProperties;
        }


        /// <summary>
        /// Builds a Word paragraph from the model paragraph: runs in order first, then the
        /// properties, which PrependChild puts in front because they must be the paragraph's first
        /// child.
        /// </summary>
        public DocumentFormat.OpenXml.Wordprocessing.Paragraph CreateWordParagraph(Paragraph ThisParagraph)
        {
            DocumentFormat.OpenXml.Wordprocessing.Run CurrentRun = null;
            RunProperties CurrentRunProperties = null;
            ParagraphProperties CurrentParagraphProperties = new ParagraphProperties();
            DocumentFormat.OpenXml.Wordprocessing.Paragraph CurrentWordParagraph = new DocumentFormat.OpenXml.Wordprocessing.Paragraph();
            

            if (ThisParagraph.InternalRuns != null)
            {
                foreach (Run CurrentRunElement in ThisParagraph.InternalRuns)
                {
                    switch (CurrentRunElement.RunType)
                    {
                        case enumRunType.Break:
                            // A Tab break is written as a run holding a TabStop element rather
                            // than a Break.
                            if (CurrentRunElement.BreakValue == enumBreakValues.Tab)
                            {
                                    CurrentRun = new DocumentFormat.OpenXml.Wordprocessing.Run(new TabStop());
                            }
                            else
                            {
                                // Other breaks cast the library's value to BreakValues, so the two
                                // enums must keep matching numeric values.
                                var breakType = new Break() { Type = (BreakValues)CurrentRunElement.BreakValue };

                                // Only add the attribute if we actually use the text wrapping break (the default for the Type of break setting)
                                if (CurrentRunElement.BreakValue == enumBreakValues.TextWrapping)
                                {
                                    breakType.Clear = BreakTextRestartLocationValues.All;
                                }

                                CurrentRun = new DocumentFormat.OpenXml.Wordprocessing.Run(breakType);
                        }
                            CurrentWordParagraph.Append(CurrentRun);
                            break;

                        case enumRunType.Standard:
                        // Standard and field-code runs share one formatting step: run settings
                        // first, paragraph settings as fallback.
                        case enumRunType.FieldCode:
                            CurrentRunProperties = new RunProperties();
                            AddFormatting(CurrentRunProperties, CurrentRunElement, ThisParagraph);
                            if (CurrentRunElement.RunType == enumRunType.Standard)
                            {
                                CurrentRun = new DocumentFormat.OpenXml.Wordprocessing.Run();
                                CurrentRun.Append(CurrentRunProperties);
                                Text CurrentText = new Text(CurrentRunElement.Text);
                                if (CurrentRunElement.PreserveSpacing)
                                {
                                    CurrentText.Space = SpaceProcessingModeValues.Preserve;
                                }
                                CurrentRun.Append(CurrentText);
                                CurrentRunProperties = null;
                                CurrentWordParagraph.Append(CurrentRun);
                            }
                            else
                            {
                                // A field is four runs: begin, the code as instruction text,
                                // separate, end. No result text sits between separate and end, so
                                // the value appears once the consumer updates fields, which
                                // fieldsCreated lets Save request. Each run gets its own clone of
                                // the properties, since one element cannot have two parents.
                                fieldsCreated = true;
                                CurrentRun = new DocumentFormat.OpenXml.Wordprocessing.Run();
                                CurrentRun.Append((RunProperties)CurrentRunProperties.Clone());
                                FieldChar CurrentFieldChar = new FieldChar(){ FieldCharType = FieldCharValues.Begin};
                                CurrentRun.Append(CurrentFieldChar);
                                CurrentWordParagraph.Append(CurrentRun);
                                CurrentRun = new DocumentFormat.OpenXml.Wordprocessing.Run();
                                CurrentRun.Append((RunProperties)CurrentRunProperties.Clone());
                                FieldCode CurrentFieldCode = new FieldCode(CurrentRunElement.Text){ Space = SpaceProcessingModeValues.Preserve };
                                CurrentRun.Append(CurrentFieldCode);
                                CurrentWordParagraph.Append(CurrentRun);
                                CurrentRun = new DocumentFormat.OpenXml.Wordprocessing.Run();
                                CurrentRun.Append((RunProperties)CurrentRunProperties.Clone());
                                CurrentFieldChar = new FieldChar() {FieldCharType = FieldCharValues.Separate};
                                CurrentRun.Append(CurrentFieldChar);
                                CurrentWordParagraph.Append(CurrentRun);
                                CurrentRun = new DocumentFormat.OpenXml.Wordprocessing.Run();
                                CurrentRun.Append((RunProperties)CurrentRunProperties.Clone());
                                CurrentFieldChar = new FieldChar() {FieldCharType = FieldCharValues.End};
                                CurrentRun.Append(CurrentFieldChar);
                                CurrentWordParagraph.Append(CurrentRun);
                            }
                            break;

                        case enumRunType.Image:
                        // An image already marked with errors is written as its message. Otherwise
                        // SaveImage stores the bytes and may set Errors itself, hence the second
                        // check below.
                        if (CurrentRunElement.Image.Errors)
                            {
                                CurrentRun = new DocumentFormat.OpenXml.Wordprocessing.Run(new Text(CurrentRunElement.Image.ErrorMessage));
                                CurrentWordParagraph.Append(CurrentRun);
                            }
                            else
                            {
                                Image img = CurrentRunElement.Image;
                                SaveImage(img);

                                // A picture that could not be read is written as its message.
                                CurrentRun = new DocumentFormat.OpenXml.Wordprocessing.Run(img.Errors ? (OpenXmlElement)new Text(img.ErrorMessage) : CreateDrawing(img));
                                CurrentWordParagraph.Append(CurrentRun);
                            }
                            break;

                        case enumRunType.Symbol:
                            // The code point becomes four lower-case hex digits: 61473 is written
                            // as "f021".
                            int symbolCode = CurrentRunElement.Symbol;
                            CurrentRun = new DocumentFormat.OpenXml.Wordprocessing.Run(new SymbolChar() { Font = CurrentRunElement.SymbolFont, Char = symbolCode.ToString("x4") });
                            CurrentWordParagraph.Append(CurrentRun);
                            break;

                    }
                }
            }

            // A style without an id is saved here and gets one; the same style object on later
            // paragraphs keeps that id and is not saved again. The style reference is appended
            // before anything else, since pStyle comes first in the paragraph properties.
            if (ThisParagraph.Style != null)
            {
                if (ThisParagraph.Style.Id == null || ThisParagraph.Style.Id == "")
                {
                    this.SaveStyle(ThisParagraph.Style);
                }


                OpenXmlElement pPr = new ParagraphStyleId() { Val = ThisParagraph.Style.Id };
                CurrentParagraphProperties.Append(pPr);
            }    

            AddFormatting(CurrentParagraphProperties, ThisParagraph);


            // An empty run properties element closes the paragraph properties; it holds the
            // paragraph mark's own formatting and stays empty here.
            CurrentRunProperties = new RunProperties();
            CurrentParagraphProperties.Append(CurrentRunProperties);

            CurrentWordParagraph.PrependChild(CurrentParagraphProperties);
            return CurrentWordParagraph;
        }


        /// <summary>
        /// Appends paragraph properties in the order the WordprocessingML schema sets for them:
        /// page break before, numbering, tabs, spacing, indentation, contextual spacing,
        /// justification. Moving a block changes that order and can make the output invalid. Page
        /// break and numbering apply only when the argument is exactly a Paragraph.
        /// </summary>
        private void AddFormatting(OpenXmlCompositeElement ThisElement, BaseParagraphFormatting ThisParagraph)
        {
            Paragraph ThisPar = null;

            if (typeof(Paragraph) == ThisParagraph.GetType())
            {
                ThisPar = (Paragraph)ThisParagraph;
            }
            if (ThisPar != null)
            {
                // pagebreakbefore
                if (ThisPar.PageBreakBefore)
                {
                    ThisElement.Append(new DocumentFormat.OpenXml.Wordprocessing.PageBreakBefore());
                }
            }

            // Numbering comes from the list being appended, not from the paragraph model, and
            // belongs to the list paragraph alone, never to a style saved on the way.
            if (w_numPr != null && ThisPar != null)
            {
                ThisElement.Append(w_numPr);
            }

            // tabs
            if (ThisParagraph.Tabs != null && ThisParagraph.Tabs.Count > 0)
            {
                Tabs pTabs = new Tabs();
                TabStop Stop = null;
                foreach (Tab CurrentTab in ThisParagraph.Tabs)
                {
                    
                    // Tab positions are written as given, without unit conversion.
                    Stop = new TabStop(){ Position = CurrentTab.Position };
                    // The schema requires the value on every stop, Left included; the library's
                    // enum is cast across to the Open XML one.
                    Stop.Val = (TabStopValues)CurrentTab.StopType;
                    if (CurrentTab.LeaderChar != enumLeaderChar.None)
                    {
                        Stop.Leader = (TabStopLeaderCharValues)CurrentTab.LeaderChar;
                    }

                    pTabs.Append(Stop);
                }

                ThisElement.Append(pTabs);
            }

            // line spacing, and before and after spacing
            if (ThisParagraph.LineSpacing != 0 || ThisParagraph.SpacingBefore != 0 || ThisParagraph.SpacingAfter != 0)
            {
                SpacingBetweenLines lineSpacing = new SpacingBetweenLines();
                lineSpacing.LineRule = (LineSpacingRuleValues)ThisParagraph.LineSpacingRule;
                lineSpacing.After = "0";
                if (ThisParagraph.LineSpacing != 0)
                {
                    lineSpacing.Line = ThisParagraph.LineSpacing.ToString();
                }
                if (ThisParagraph.SpacingBefore != 0)
                {
                    lineSpacing.Before = ThisParagraph.SpacingBefore.ToString();
                }
                if (ThisParagraph.SpacingAfter != 0)
                {
                    lineSpacing.After = ThisParagraph.SpacingAfter.ToString();
                }

                ThisElement.Append(lineSpacing);
            }

            // indentations
            if (ThisParagraph.LeftIndentation != 0 || ThisParagraph.RightIndentation != 0 || ThisParagraph.FirstLineIndentation != 0 || ThisParagraph.HangingIndentation != 0)
            {
                // Only non-zero sides are written; a side left at zero keeps what the style gives.
                Indentation indent = new Indentation();
                if (ThisParagraph.LeftIndentation != 0)
                {
                    indent.Left = ThisParagraph.LeftIndentation.ToString();
                }
                if (ThisParagraph.RightIndentation != 0)
                {
                    indent.Right = ThisParagraph.RightIndentation.ToString();
                }
                if (ThisParagraph.FirstLineIndentation != 0)
                {
                    indent.FirstLine = ThisParagraph.FirstLineIndentation.ToString();
                }
                if (ThisParagraph.HangingIndentation != 0)
                {
                    indent.Hanging = ThisParagraph.HangingIndentation.ToString();
                }

                ThisElement.Append(indent);
            }

            // NoSpaceBetweenParagraphsOfSameStyle
            if (ThisParagraph.NoSpaceBetweenParagraphsOfSameStyle != null)
            {
                // Only true writes the element; false and null both write nothing.
                if (ThisParagraph.NoSpaceBetweenParagraphsOfSameStyle == true)
                {
                    ThisElement.Append(new ContextualSpacing());
                }
            }

            // Alignment
            if (ThisParagraph.Alignment != enumJustification.None)
            {
                ThisElement.Append(new Justification() { Val = (JustificationValues)ThisParagraph.Alignment });
            }
        }

        /// <summary>
        /// Run formatting for styles. Bold and italic write an explicit off value when false, so a
        /// style can switch off what its base style turns on; hidden is written only when true. The
        /// size is doubled because sz counts half-points: 11 gives "22". Children follow the
        /// run-properties schema order.
        /// </summary>
        private void AddFormatting(StyleRunProperties CurrentStyleRunProperties, BaseTextFormatting TextFormat)
        {

            // font
            if (TextFormat.FontName != null)
            {
                CurrentStyleRunProperties.Append(new RunFonts() { Ascii = TextFormat.FontName });
            }

            // style for bold and non bold
            if (TextFormat.Bold != null)
            {
                if (TextFormat.Bold == true)
                {
                    CurrentStyleRunProperties.Append(new Bold());
                }
                else
                {
                    CurrentStyleRunProperties.Append(new Bold() { Val = false });
                }
            }

            // style for italic and non italic
            if (TextFormat.Italics != null)
            {
                if (TextFormat.Italics == true)
                {
                    CurrentStyleRunProperties.Append(new Italic());
                }
                else
                {
                    CurrentStyleRunProperties.Append(new Italic() { Val = false });
                }
            }

            // font Hidden
            if (TextFormat.Hidden != null)
            {
                if (TextFormat.Hidden == true)
                {
                    CurrentStyleRunProperties.Append(new Vanish());
                }
            }

            // font colour
            if (TextFormat.FontColour != "")
            {
                CurrentStyleRunProperties.Append(new Color() { Val = TextFormat.FontColour });
            }

            // fontsize
            if (TextFormat.FontSize != 0)
            {
                CurrentStyleRunProperties.Append(new FontSize() { Val = (TextFormat.FontSize * 2).ToString() });
            }

        	// style for underlined  
            if (TextFormat.UnderLine != null)
            {
                Underline Underlined = new Underline();
                Underlined.Val = (UnderlineValues)TextFormat.UnderLineStyle;
                if (TextFormat.UnderLineColour != "")
                {
                    Underlined.Color = TextFormat.UnderLineColour;
                }
                CurrentStyleRunProperties.Append(Underlined);
            }

            // font RightToLeftText
            if ((RightToLeft && (TextFormat.RightToLeft == null || TextFormat.RightToLeft == true)) || TextFormat.RightToLeft == true)
            {
                CurrentStyleRunProperties.Append(new RightToLeftText());
                }
            }

        /// <summary>
        /// Run formatting for paragraph runs: each setting comes from the run, falling back to the
        /// paragraph where a branch exists. A run's false bold or italic writes an explicit off
        /// value, while the paragraph's only adds the on value; hidden, highlight and underline
        /// come from the run alone. Elements follow the run-properties schema order.
        /// </summary>
        private void AddFormatting(RunProperties CurrentRunProperties, Run CurrentRun, Paragraph SecondaryFormat)
        {
           
            // font
            if (CurrentRun.FontName != null)
            {
                CurrentRunProperties.Append(new RunFonts() { Ascii = CurrentRun.FontName });
            }
            else if(SecondaryFormat.FontName != null)
            {
                CurrentRunProperties.Append(new RunFonts() { Ascii = SecondaryFormat.FontName });
            }

            // style for bold and non bold
            if (CurrentRun.Bold != null)
            {
                if (CurrentRun.Bold == true)
                {
                    CurrentRunProperties.Append(new Bold());
                }
                else
                {
                    CurrentRunProperties.Append(new Bold() { Val = false });
                }
            }
            else
            {
                if (SecondaryFormat.Bold != null)
                {
                    if (SecondaryFormat.Bold == true)
                    {
                        CurrentRunProperties.Append(new Bold());
                    }
                }
            }

            // style for italic and non italic
            if (CurrentRun.Italics != null)
            {
                if (CurrentRun.Italics == true)
                {
                    CurrentRunProperties.Append(new Italic());
                }
                else
                {
                    CurrentRunProperties.Append(new Italic() { Val = false });
                }
            }
            else
            {
                if (SecondaryFormat.Italics != null)
                {
                    if (SecondaryFormat.Italics == true)
                    {
                        CurrentRunProperties.Append(new Italic());
                    }
                }
            }

            // font Hidden
            if (CurrentRun.Hidden != null)
            {
                if (CurrentRun.Hidden == true)
                {
                    CurrentRunProperties.Append(new Vanish());
                }
            }

            // font colour
            if (CurrentRun.FontColour != "")
            {
                CurrentRunProperties.Append(new Color() { Val = CurrentRun.FontColour });
            }
            else if (SecondaryFormat.FontColour != "" && SecondaryFormat.FontColour != null)
            {
                CurrentRunProperties.Append(new Color() { Val = SecondaryFormat.FontColour });
            }

            // fontsize
            if (CurrentRun.FontSize != 0)
            {
                CurrentRunProperties.Append(new FontSize() { Val = (CurrentRun.FontSize * 2).ToString() });
                CurrentRunProperties.Append(new FontSizeComplexScript() { Val = (CurrentRun.FontSize * 2).ToString() });
            }
            else if (SecondaryFormat.FontSize != 0)
            {
                CurrentRunProperties.Append(new FontSize() { Val = (SecondaryFormat.FontSize * 2).ToString() });
                CurrentRunProperties.Append(new FontSizeComplexScript() { Val = (SecondaryFormat.FontSize * 2).ToString() });
            }

            // highlight
            if (CurrentRun.HighLight != HighlightColorValues.None)
            {
                CurrentRunProperties.Append(new Highlight() { Val = CurrentRun.HighLight });
            }

            // style for underlined
            if (CurrentRun.UnderLine != null)
            {
                Underline Underlined = new Underline();

                Underlined.Val = (UnderlineValues)CurrentRun.UnderLineStyle;
                if (CurrentRun.UnderLineColour != "")
                {
                    Underlined.Color = CurrentRun.UnderLineColour;
                }
                CurrentRunProperties.Append(Underlined);
            }

            // font RightToLeftText
            if ((RightToLeft && (CurrentRun.RightToLeft == null || CurrentRun.RightToLeft == true) && (SecondaryFormat.RightToLeft == null || SecondaryFormat.RightToLeft == true)) || ((CurrentRun.RightToLeft == true && (SecondaryFormat.RightToLeft == null || SecondaryFormat.RightToLeft == true)) || (SecondaryFormat.RightToLeft == true && (CurrentRun.RightToLeft == null || CurrentRun.RightToLeft == true))))
            {
                CurrentRunProperties.Append(new RightToLeftText());
            }
        }

        #endregion

        #region Drawings and Pictures

        // Creates an Drawing instance and adds its children.
        private DocumentFormat.OpenXml.Wordprocessing.Drawing CreateDrawing(Image img)
        {
            // The counter is advanced and its new value taken as the drawing's docPr id, so each
            // drawing gets a different one.
            GetNextId();
            UInt32 nextId = (UInt32)IdCount;
            DW.EffectExtent effExtent = new DW.EffectExtent();
            // With a border, each edge grows by the border width. A 1 pt border gives 12700 on
            // every edge.
            if (img.BorderColour != "")
            {
                effExtent.TopEdge = pointsToEMUs(img.BorderWidth);
                effExtent.LeftEdge = pointsToEMUs(img.BorderWidth);
                effExtent.BottomEdge = pointsToEMUs(img.BorderWidth);
                effExtent.RightEdge = pointsToEMUs(img.BorderWidth);
            }
            else
            {
                // Without a border, fixed small extents are used: 0 at top and left, 1270 at the
                // bottom and 635 at the right.
                effExtent.TopEdge = pointsToEMUs(0);
                effExtent.LeftEdge = pointsToEMUs(0);
                effExtent.BottomEdge = pointsToEMUs(0.1);
                effExtent.RightEdge = pointsToEMUs(0.05);
            }

            

            // Define the reference of the image.
            return new DocumentFormat.OpenXml.Wordprocessing.Drawing(new DW::Inline(
                      new DW.Extent() { Cx = img.OutputWidth, Cy = img.OutputHeight },
                      effExtent,
                        new DW.DocProperties { Id = new UInt32Value(nextId), Name = "Inline MultipleStrings Wrapping Picture", Description = img.FileName },
                        new DW.NonVisualGraphicFrameDrawingProperties(new D.GraphicFrameLocks() { NoChangeAspect = true }),
                        new D.Graphic(new D.GraphicData(CreatePicture(img)) { Uri = GraphicDataUri }))
            { DistanceFromTop = (UInt32Value)0U, DistanceFromBottom = (UInt32Value)0U, DistanceFromLeft = (UInt32Value)0U, DistanceFromRight = (UInt32Value)0U }); // Append the reference to body
        }

        /// <summary>
        /// The blip's Embed is the image's ImageId, the relationship id under which SaveImage
        /// stored the bytes in the owning part. The shape's extents equal the drawing's, so the
        /// picture is stretched to that size.
        /// </summary>
        private PIC.Picture CreatePicture(Image img)
        {
            PIC.Picture thePicture = new PIC.Picture(
                new PIC.NonVisualPictureProperties(
                    new PIC.NonVisualDrawingProperties { Id = new UInt32Value(0U), Name = img.FileName },
                    new PIC.NonVisualPictureDrawingProperties()),
                new PIC.BlipFill(
                    new D.Blip() { Embed = img.ImageId },
                    new D.Stretch(
                        new D.FillRectangle())),
                new PIC.ShapeProperties(
                    new D.Transform2D(
                        new D.Offset { X = 0L, Y = 0L },
                        new D.Extents { Cx = img.OutputWidth, Cy = img.OutputHeight }),
                    new D.PresetGeometry(
                        new D.AdjustValueList()) { Preset = D.ShapeTypeValues.Rectangle }));


            // The outline width is the same as the effect extent, so the border fits inside the
            // extra space reserved there.
            if (img.BorderColour != "")
            {
                // border stuff
                HexBinaryValue hv = new HexBinaryValue(img.BorderColour);

                // The colour string is read as a hex RGB value for a solid-fill outline.
                thePicture.ShapeProperties.Append(new D.Outline(new D.SolidFill(new D.RgbColorModelHex() { Val = hv }))
                { Width = pointsToEMUs(img.BorderWidth) });
            }

            return thePicture;
        }

        #endregion

        #region Create Table elements

        /// <summary>
        /// Marks the cells a span starting at RowIndex, ColumnIndex covers, and writes the clamped
        /// column span into the model cells. Spans are cut to the rows and columns left in the
        /// table, and the column span stops at the first cell in the starting row already claimed;
        /// rows below are not checked. Example: in a 3 by 4 table, row 1, column 2 asking for 5
        /// rows and 3 columns gets 2 and 2.
        /// </summary>
        private void FillMergeMap(Table ThisTable, char[,] MergeMap, int RowIndex, int ColumnIndex, int RowSpan, int ColumnSpan)
        {
            // check to see if there are enough rows to overlap.
            int maxRowsToSpan = ThisTable.Rows.Count - RowIndex;
            rowsToSpan = (RowSpan < maxRowsToSpan) ? RowSpan : maxRowsToSpan;

            // check to see if there are enough columns to overlap
            int maxColumnsToSpan = ThisTable.Columns.Count - ColumnIndex;
            columnsToSpan = (ColumnSpan < maxColumnsToSpan) ? ColumnSpan : maxColumnsToSpan;

            // check to see if we are merging over non-merged cells.
            for (int columnSpanCount = 1; columnSpanCount < columnsToSpan; columnSpanCount ++)
            {
                // A non-zero mark means another span claimed the cell: starting at column 0 and
                // asking for 4 with column 2 marked gives a span of 2.
                if (MergeMap[RowIndex, ColumnIndex + columnSpanCount] != 0)
                {
                    columnsToSpan = columnSpanCount;
                    break;
                }
            }
            // set MergeMap
            if (RowSpan > 1)
            {
                for (int rowSpanCount = 0; rowSpanCount < rowsToSpan; rowSpanCount++)
                {
                
                    MergeMap[RowIndex + rowSpanCount, ColumnIndex] = ROWSPANCONTINUE;
                    // Each covered row's cell gets the clamped column span, so when
                    // CreateWordTable reaches that row it writes the same gridSpan as the first
                    // cell.
                    ThisTable[RowIndex + rowSpanCount][ColumnIndex].ColumnSpan = columnsToSpan;
                    for (int columnSpanCount = 1; columnSpanCount < columnsToSpan; columnSpanCount++)
                    {
                        MergeMap[RowIndex + rowSpanCount, ColumnIndex + columnSpanCount] = CELLSPANNEDIGNORE;
                    }

                }

                MergeMap[RowIndex, ColumnIndex] = ROWSPANSTART;
            }
            else
            {
                MergeMap[RowIndex, ColumnIndex] = COLUMNONLYSPANNED;
                ThisTable[RowIndex][ColumnIndex].ColumnSpan = columnsToSpan;

                for (int columnSpanCount = 1; columnSpanCount < columnsToSpan; columnSpanCount++)
                {
                    MergeMap[RowIndex, ColumnIndex + columnSpanCount] = CELLSPANNEDIGNORE;
                }
            }
        }
        

        /// <summary>
        /// Builds a Word table: properties, then the grid, then rows and cells, with spans handled
        /// through mergeMap. mergeMap is reset at the start, which is why a nested call is wrapped
        /// in a save and restore. Model cells can change, since FillMergeMap writes clamped column
        /// spans into them.
        /// </summary>
        public DocumentFormat.OpenXml.Wordprocessing.Table CreateWordTable(Table ThisTable)
        {
            DocumentFormat.OpenXml.Wordprocessing.Table wordTable = new DocumentFormat.OpenXml.Wordprocessing.Table();
            DocumentFormat.OpenXml.Wordprocessing.Paragraph dummyPara = null;
            TableCellProperties tableCellProperties = null;
            // Borders without a colour use "000000" and without a width use 6; border sizes count
            // eighths of a point, so 6 is three-quarters of a point.
            string defaultColour = "000000";
            uint defaultSize = 6;


            // TableProperties
            TableProperties properties = new TableProperties();

            // A zero width is written as auto.
            if (ThisTable.Width == 0)
            {
                properties.Append(new TableWidth() { Width = ThisTable.Width.ToString(), Type = TableWidthUnitValues.Auto });
            }
            else
            {
                properties.Append(new TableWidth() { Width = ThisTable.Width.ToString(), Type = (TableWidthUnitValues)ThisTable.WidthType});
            }

            if (ThisTable.Alignment != enumTableRowAlignment.Inherited)
            {
                properties.Append(new TableJustification() { Val = (TableRowAlignmentValues)ThisTable.Alignment});
            }

            if (ThisTable.LeftIndentation != 0)
            {
                // Indentation is written only when non-zero, in its own unit.
                properties.Append(new TableIndentation() { Width = ThisTable.LeftIndentation, Type = (TableWidthUnitValues)ThisTable.LeftIndentationUnits });
            }

            TableBorders borders = new TableBorders();
            // Left and right borders are written as start and end borders.
            if (ThisTable.TopBorder != enumBorderValues.None)
            {
                if (ThisTable.TopBorderColour == "")
                {
                    defaultColour = "000000";
                }
                else
                {
                    defaultColour = ThisTable.TopBorderColour;
                }
                if (ThisTable.TopBorderWidth == 0)
                {
                    defaultSize = 6;
                }
                else
                {
                    defaultSize = ThisTable.TopBorderWidth;
                }
                borders.Append(new TopBorder() { Val = (BorderValues)ThisTable.TopBorder, Color = defaultColour, Size = defaultSize });
            }
            if (ThisTable.LeftBorder != enumBorderValues.None)
            {
                if (ThisTable.LeftBorderColour == "")
                {
                    defaultColour = "000000";
                }
                else
                {
                    defaultColour = ThisTable.LeftBorderColour;
                }
                if (ThisTable.LeftBorderWidth == 0)
                {
                    defaultSize = 6;
                }
                else
                {
                    defaultSize = ThisTable.LeftBorderWidth;
                }
                borders.Append(new StartBorder() { Val = (BorderValues)ThisTable.LeftBorder, Color = defaultColour, Size = defaultSize });
            }
            if (ThisTable.BottomBorder != enumBorderValues.None)
            {
                if (ThisTable.BottomBorderColour == "")
                {
                    defaultColour = "000000";
                }
                else
                {
                    defaultColour = ThisTable.BottomBorderColour;
                }
                if (ThisTable.BottomBorderWidth == 0)
                {
                    defaultSize = 6;
                }
                else
                {
                    defaultSize = ThisTable.BottomBorderWidth;
                }
                borders.Append(new BottomBorder() { Val = (BorderValues)ThisTable.BottomBorder, Color = defaultColour, Size = defaultSize });
            }
            if (ThisTable.RightBorder != enumBorderValues.None)
            {
                if (ThisTable.RightBorderColour == "")
                {
                    defaultColour = "000000";
                }
                else
                {
                    defaultColour = ThisTable.RightBorderColour;
                }
                if (ThisTable.RightBorderWidth == 0)
                {
                    defaultSize = 6;
                }
                else
                {
                    defaultSize = ThisTable.RightBorderWidth;
                }
                borders.Append(new EndBorder() { Val = (BorderValues)ThisTable.RightBorder, Color = defaultColour, Size = defaultSize });
            }
            if (ThisTable.InsideHorizontalBorder != enumBorderValues.None)
            {
                if (ThisTable.InsideHorizontalBorderColour == "")
                {
                    defaultColour = "000000";
                }
                else
                {
                    defaultColour = ThisTable.InsideHorizontalBorderColour;
                }
                if (ThisTable.InsideHorizontalBorderWidth == 0)
                {
                    defaultSize = 6;
                }
                else
                {
                    defaultSize = ThisTable.InsideHorizontalBorderWidth;
                }
                borders.Append(new InsideHorizontalBorder() { Val = (BorderValues)ThisTable.InsideHorizontalBorder, Color = defaultColour, Size = defaultSize });
            }
            if (ThisTable.InsideVerticalBorder != enumBorderValues.None)
            {
                if (ThisTable.InsideVerticalBorderColour == "")
                {
                    defaultColour = "000000";
                }
                else
                {
                    defaultColour = ThisTable.InsideVerticalBorderColour;
                }
                if (ThisTable.InsideVerticalBorderWidth == 0)
                {
                    defaultSize = 6;
                }
                else
                {
                    defaultSize = ThisTable.InsideVerticalBorderWidth;
                }
                borders.Append(new InsideVerticalBorder() { Val = (BorderValues)ThisTable.InsideVerticalBorder, Color = defaultColour, Size = defaultSize });
            }
            properties.Append(borders);

            // Autofit is left unwritten; other layouts are stored as given.
            if (ThisTable.TableLayout != TableLayoutValues.Autofit)
            {
                properties.Append(new TableLayout() { Type = ThisTable.TableLayout });
            }

            // A cell margin of -1 is not set, so each side is written only when it is 0 or more.
            if (ThisTable.CellTopMargin >= 0 || ThisTable.CellLeftMargin >= 0 || ThisTable.CellBottomMargin >= 0 || ThisTable.CellRightMargin >= 0)
            {
                TableCellMarginDefault cellMargins = new TableCellMarginDefault();
                if (ThisTable.CellTopMargin >= 0)
                {
                    cellMargins.Append(new TopMargin() { Width = ThisTable.CellTopMargin.ToString(), Type = (TableWidthUnitValues)ThisTable.CellTopMarginUnits });
                }
                if (ThisTable.CellLeftMargin >= 0)
                {
                    cellMargins.Append(new StartMargin() { Width = ThisTable.CellLeftMargin.ToString(), Type = (TableWidthUnitValues)ThisTable.CellLeftMarginUnits });
                }
                if (ThisTable.CellBottomMargin >= 0)
                {
                    cellMargins.Append(new BottomMargin() { Width = ThisTable.CellBottomMargin.ToString(), Type = (TableWidthUnitValues)ThisTable.CellBottomMarginUnits });
                }
                if (ThisTable.CellRightMargin >= 0)
                {
                    cellMargins.Append(new EndMargin() { Width = ThisTable.CellRightMargin.ToString(), Type = (TableWidthUnitValues)ThisTable.CellRightMarginUnits });
                }
                properties.Append(cellMargins);
            }
            // Every TableLook flag is written as false.
            properties.Append(new TableLook()
            {
                FirstRow = false,
                LastRow = false,
                FirstColumn = false,
                LastColumn = false,
                NoHorizontalBand = false,
                NoVerticalBand = false
            });

            wordTable.Append(properties);

            // Specifiy table grid.  Store width of each grid element w_TableGrid
            TableGrid tableGrid = new TableGrid();
            int totColSize = 0, unsetColumns = 0, i;
            for (i = 0; i < ThisTable.Columns.Count; i++)
            {
                totColSize += ThisTable.Columns[i].Width;
                if (ThisTable.Columns[i].Width == 0)
                {
                    unsetColumns++;
                }
            }
            // Width given to each zero-width column: the page width minus the sum of the set
            // widths, divided by the number of zero-width columns and rounded down. For example,
            // page 12240 with columns 3000, 0, 0 gives floor(9240 / 2) = 4620.
            double remainingSpace = Math.Floor(((double)PageWidth - totColSize) / unsetColumns);
            // The share uses the document's full page width, not the table width, and margins are
            // not subtracted. With no zero-width column, unsetColumns is 0 and the division gives
            // infinity or NaN rather than throwing; only zero-width columns read the value, so it
            // goes unused then.
            foreach (var col in ThisTable.Columns)
            {
                if (col.Width == 0)
                {
                    tableGrid.Append(new GridColumn() { Width = remainingSpace.ToString() });
                }
                else
                {
                    tableGrid.Append(new GridColumn() { Width = col.Width.ToString() });
                }
            }

            wordTable.Append(tableGrid);

            TableRow wordRow = null;
            TableCell wordCell = null;
            // The map is per table. It is created only when a spanning cell turns up; a nested table
            // builds its own, and the outer one is put back after it.
            mergeMap = null;  // reset MergeMap


            for (int RowCount = 0; RowCount < ThisTable.Rows.Count; RowCount++)
            {
                Row ThisRow = ThisTable[RowCount];
                wordRow = new TableRow();

                for (int CellCount=0;CellCount<ThisRow.Cells.Count;CellCount++)
                {
                    Cell ThisCell = ThisRow.Cells[CellCount];

                    wordCell = new TableCell();

                    tableCellProperties = new TableCellProperties();
                    // Cell width comes from the cell, else from its column in twips, else from the
                    // share computed for zero-width columns.
                    if (ThisCell.Width != 0)
                    {
                        tableCellProperties.Append(new TableCellWidth() { Width = ThisCell.Width.ToString(), Type = (TableWidthUnitValues)ThisCell.WidthType });
                    }
                    else
                    {
                        // Columns are indexed by cell position, so a row should have no more cells
                        // than the table has columns.
                        if (ThisTable.Columns[CellCount].Width != 0)
                        {
                            tableCellProperties.Append(new TableCellWidth() { Width = ThisTable.Columns[CellCount].Width.ToString(), Type = TableWidthUnitValues.Dxa });
                        }
                        else
                        {
                            tableCellProperties.Append(new TableCellWidth() { Width = remainingSpace.ToString(), Type = TableWidthUnitValues.Dxa });
                        }
                    }

                    if ((ThisCell.RowSpan > 1) || (ThisCell.ColumnSpan > 1))
                    {
                        // A cell already marked by an earlier span is not handled again. The map
                        // is created when the first spanning cell appears, sized to the table's
                        // rows and columns.
                        if ((mergeMap == null) || (mergeMap[RowCount, CellCount] == 0))
                        {
                            if (mergeMap == null)
                            {
                                mergeMap = new char[ThisTable.Rows.Count, ThisTable.Columns.Count];
                            }


                            // check to see if there is enough rows/columns to accomodate spans and about to collide.
                            // if so, reduce spans accordingly.
                            // check to see if rowspan is ok,
                            // check to see if columnspan is ok.
                            // then fill part of merge map with spanned cells
                            // during this add the vertical merge to first cell and vertical merge runs to other cells;

                            FillMergeMap(ThisTable, mergeMap, RowCount, CellCount, ThisCell.RowSpan, ThisCell.ColumnSpan);
                        }
                    }

                    if (mergeMap != null)
                    {
                        // Covered cells are left out of the row altogether; the gridSpan and
                        // vertical merge on the cells owning the span stand in for them.
                        if (mergeMap[RowCount, CellCount] == CELLSPANNEDIGNORE)
                        {
                            // don't do anything, the previous cell has a span on this cell.
                            continue;
                        }
                        // The first cell of a row span restarts the vertical merge and cells below
                        // carry a bare vMerge that continues it. Both repeat the gridSpan, so each
                        // row of the block is equally wide.
                        if (mergeMap[RowCount, CellCount] == ROWSPANSTART)
                        {
                            if (ThisCell.ColumnSpan > 1)
                            {
                                tableCellProperties.Append(new GridSpan() { Val = ThisCell.ColumnSpan });
                            }

                            tableCellProperties.Append(new VerticalMerge() { Val = MergedCellValues.Restart });
                        }
                        else if (mergeMap[RowCount, CellCount] == ROWSPANCONTINUE)
                        {
                            if (ThisCell.ColumnSpan > 1)
                            {
                                tableCellProperties.Append(new GridSpan() { Val = ThisCell.ColumnSpan });
                            }

                            tableCellProperties.Append(new VerticalMerge());
                        }
                        else if (mergeMap[RowCount, CellCount] == COLUMNONLYSPANNED)
                        {
                            // A span within one row writes only the gridSpan.
                            tableCellProperties.Append(new GridSpan() { Val = ThisCell.ColumnSpan });
                        }
                    }


                    // A background colour becomes clear shading with that colour as fill.
                    if (ThisCell.BackgroundColour != "")
                    {
                        tableCellProperties.Append(new Shading() { Val = ShadingPatternValues.Clear, Color = "auto", Fill = ThisCell.BackgroundColour });
                    }

                    // Top alignment writes nothing.
                    if (ThisCell.VerticalAlignment != enumTableVerticalAlignment.Top)
                    {
                        tableCellProperties.Append(new TableCellVerticalAlignment() { Val = (TableVerticalAlignmentValues)ThisCell.VerticalAlignment });
                    }



                    wordCell.Append(tableCellProperties);
                
                    // add contents of cell
                    if (ThisCell.Contents.Count == 0)
                    {
                        dummyPara = new DocumentFormat.OpenXml.Wordprocessing.Paragraph();
                        wordCell.Append(dummyPara);
                    }
                    else
                    {
                        for (int ContentsCount = 0; ContentsCount < ThisCell.Contents.Count; ContentsCount++)
                        {
                            CellContent CurrentContent = ThisCell.Contents[ContentsCount];
                            switch (CurrentContent.ContentType)
                            {
                                case enumCellContentType.Image:
                                    // An image already in error is written as its bare message,
                                    // while one that fails inside SaveImage below gets the "Image
                                    // error: " prefix.
                                    if (ThisCell.Contents[ContentsCount].Image.Errors)
                                    {
                                        dummyPara = new DocumentFormat.OpenXml.Wordprocessing.Paragraph(new DocumentFormat.OpenXml.Wordprocessing.Run(new Text(ThisCell.Contents[ContentsCount].Image.ErrorMessage)));
                                        wordCell.Append(dummyPara);
                                    }
                                    else
                                    {
                                        Image img = CurrentContent.Image;
                                        DocumentFormat.OpenXml.Wordprocessing.Run currentRun = null;
                                        // An image that the current owner (main part, or the header
                                        // or footer being built) holds no part for yet is stored
                                        // here. One that it holds reuses the existing relationship.
                                        if (img.ImageId == null || img.ImageId == "" || !(currentHeaderOrFooterPart ?? mainPart).TryGetPartById(img.ImageId, out _))
                                        {

                                            SaveImage(img);
                                            if (img.Errors)
                                            {
                                                currentRun = new DocumentFormat.OpenXml.Wordprocessing.Run(new Text("Image error: " + img.ErrorMessage));
                                            }
                                            else
                                            {
                                                currentRun = new DocumentFormat.OpenXml.Wordprocessing.Run(CreateDrawing(img));
                                            }
                                        }
                                        else
                                        {

                                            currentRun = new DocumentFormat.OpenXml.Wordprocessing.Run(CreateDrawing(img));
                                        }

                                        dummyPara = new DocumentFormat.OpenXml.Wordprocessing.Paragraph();
                                        dummyPara.Append(currentRun);
                                        wordCell.Append(dummyPara);
                                    }
                                    break;

                                case enumCellContentType.Paragraph:
                                    dummyPara = CreateWordParagraph(CurrentContent.Paragraph);
                                    wordCell.Append(dummyPara);
                                    break;
                                case enumCellContentType.NumberedList:
                                    SaveNumberedListFormat(CurrentContent.NumberedList);
                                    foreach (Paragraph CurrentParagraph in CurrentContent.NumberedList.listOfParagraphs)
                                    {
                                        // As in the body, the numbering goes through w_numPr, so
                                        // AddFormatting puts it in its place in the properties.
                                        w_numPr = new NumberingProperties(
                                            new NumberingLevelReference() { Val = 0 },
                                            new NumberingId() { Val = CurrentContent.NumberedList.LevelId + 1 });
                                        dummyPara = CreateWordParagraph(CurrentParagraph);
                                        wordCell.Append(dummyPara);
                                    }
                                    w_numPr = null;
                                
                                    break;
                                case enumCellContentType.Table:
                                    // Restoring matters for later rows: with a null map their
                                    // covered cells would be written as ordinary cells.
                                    char[,] OuterMergeMap = mergeMap;
                                    DocumentFormat.OpenXml.Wordprocessing.Table nestedTable = CreateWordTable(CurrentContent.Table);
                                    mergeMap = OuterMergeMap;
                                    wordCell.Append(nestedTable);

                                    // if the last element is another table, need to add a dummy paragraph between tables and at the end of the cell.
                                    if (ContentsCount == (ThisCell.Contents.Count - 1))
                                    {    // need to insert dummy paragraph
                                        dummyPara = new DocumentFormat.OpenXml.Wordprocessing.Paragraph();
                                        wordCell.Append(dummyPara);
                                    }
                                    break;
                                default:
                                    // Content of an unknown type becomes an empty paragraph.
                                    dummyPara = new DocumentFormat.OpenXml.Wordprocessing.Paragraph();
                                    wordCell.Append(dummyPara);
                                    break;
                            }
                        }
                    }
                    wordRow.Append(wordCell);
                }
                wordTable.Append(wordRow);
            }
            return wordTable;
        }

        #endregion



        #region Save and close functions and generic functions
        /// <summary>
        /// Finishes the package once: builds the closing section properties from the document's own
        /// settings, writes numbering, appends those properties as the body's last child, writes
        /// the settings part, then attaches the body and saves the main part. Later calls return at
        /// once.
        /// </summary>
        public void Save()
        {
            if (saved)
            {
                return;
            }

            // Section breaks
            SectionProperties sectionProperties = CreateSectionProperties(this);

            // w_numbering is set only once a list has been saved, so a document without lists
            // writes no numbering content.
            if (w_numbering !=null)
            {
                // add all abstractList to Numbering
                foreach(AbstractNum AN in abstractNumberList)
                {
                    w_numbering.Append(AN);
                }

                // append all instances
                for (int i = 0; i < abstractNumberList.Count; i++)
                {
                    // The instance is keyed by the definition's own id, the list's LevelId, so it
                    // matches the LevelId + 1 references written on list paragraphs.
                    int AbstractId = abstractNumberList[i].AbstractNumberId;
                    w_numbering.Append(
                        new NumberingInstance(
                        new AbstractNumId() { Val = AbstractId }){ NumberID = (AbstractId+1)});
                }

                // save w_numbering as child of numberingDefinitionPart

                w_numbering.Save(numberingDefinitionPart);

            }

            // add the section properties to the body.
            CurrentBody.Append(sectionProperties);

            

            // create setting part id and set defaults
            documentSettingsPart = mainPart.AddNewPart<DocumentSettingsPart>();
            // The settings hold a default tab stop of 720 twips, half an inch, the even-and-odd
            // flag when any section set it, and the update-fields request when fields were written
            // and RefreshFields is on.
            documentSetting = new Settings();

            // Build the settings.

            // set a default tab stop of 720, bug fix, parts won't make a default otherwise.
            documentSetting.Append(new DefaultTabStop() { Val = 720 });

            if (evenAndOddHeaders)
            {
                documentSetting.Append(w_evenAndOddHeaders);
            }

            if (fieldsCreated && RefreshFields)
            {
                // Update fields on open
                documentSetting.Append(new UpdateFieldsOnOpen() { Val = true });
            }

            // save settings.
            documentSetting.Save(documentSettingsPart);

            // append body to main part
            DocumentFormat.OpenXml.Wordprocessing.Document doc = mainPart.Document;
            // The body joins the document only here, after its closing section properties were
            // appended.
            doc.Append(CurrentBody);
            
            // Save changes to the main document part.
            mainPart.Document.Save();

            saved = true;
        }

        /// <summary>
        /// Saves first when Autosave is on and nothing was saved, then closes and disposes the
        /// package. With Autosave off and no Save call, the package is closed before the body and
        /// settings are written.
        /// </summary>
        public void Close()
        {
            if (Autosave && !saved)
            {
                Save();
            }
            if (!closed)
            {
                document.Close();
            }
            closed = true;

            if (!disposed)
            {
                Dispose();
            }
        }

        /// <summary>
        /// Stores an image's bytes in a part owned by the header or footer being built, or else by
        /// the main part, and sets the image's size in EMUs. An image without an id gets one; a
        /// relationship with that id already in the owner is reused and its stream rewritten. Each
        /// part is declared image/jpeg, whatever the bytes are.
        /// </summary>
        public void SaveImage(Image ThisImage)
        {
            byte[] byteArray = null;
            System.Drawing.Bitmap bitmap = null;
            string currentImageId = "";

            if (ThisImage.ImageId == null || ThisImage.ImageId == "")
            {
                ThisImage.SetId(GetNextId());
            }

            currentImageId = ThisImage.ImageId;
            bool addImagePart = true;

            if (currentHeaderOrFooterPart != null)
            {
                foreach (var part in currentHeaderOrFooterPart.Parts)
                {
                    // If the owner already has a relationship with this id, that part is written to
                    // again instead of a new part being added.
                    if (part.RelationshipId == currentImageId)
                    {
                        imagePart = (ImagePart)part.OpenXmlPart;
                        addImagePart = false;
                        break;
                    }
                }
                if (addImagePart == true)
                {
                    // The part is created under the image's own id, the same value CreatePicture
                    // writes as the blip's Embed.
                    imagePart = currentHeaderOrFooterPart.AddNewPart<ImagePart>("image/jpeg", currentImageId);
                }
            }
            else
            {
                foreach (var part in mainPart.Parts)
                {
                    if (part.RelationshipId == currentImageId)
                    {
                        imagePart = (ImagePart)part.OpenXmlPart;
                        addImagePart = false;
                        break;
                    }
                }
                if (addImagePart == true)
                {
                    imagePart = mainPart.AddNewPart<ImagePart>("image/jpeg", currentImageId);
                }
            }


            MemoryStream memstream;

            // check to see if there is actually an imagefile
            if (ThisImage.ImageArray == null)
            {
                // Only the file path is guarded: a read failure, or a file the Bitmap cannot load,
                // sets Errors and the message and returns before the size is set or bytes written.
                // Bytes from ImageArray are not guarded, so an invalid array throws to the caller.
                try
                {
                    using (FileStream fs = File.OpenRead(ThisImage.FileName))
                    {
                        byteArray = new byte[fs.Length];
                        fs.Read(byteArray, 0, byteArray.Length);

                        // Rewound, so that the Bitmap reads the picture from its start.
                        fs.Position = 0;
                        bitmap = new System.Drawing.Bitmap(fs);
                    }
                }
                catch (Exception IOex)
                {
                    ThisImage.Errors = true;
                    ThisImage.ErrorMessage = IOex.Message;
                    return;

                }
            }
            else
            {
                // The array is copied into byteArray and the stream rewound before the Bitmap
                // reads it.
                memstream = new MemoryStream(ThisImage.ImageArray);
                byteArray = new byte[ThisImage.ImageArray.Length];
                memstream.Read(byteArray, 0, ThisImage.ImageArray.Length);
                memstream.Position = 0;
                bitmap = new System.Drawing.Bitmap(memstream);
            }

            // set height and width of image. A picture that states no resolution reports 0 under
            // libgdiplus, where Windows' GDI+ takes 96 dpi; 96 is taken here too.
            float VerticalResolution = bitmap.VerticalResolution == 0 ? 96 : bitmap.VerticalResolution;
            float HorizontalResolution = bitmap.HorizontalResolution == 0 ? 96 : bitmap.HorizontalResolution;
            // Pixels divided by dots per inch, times 914400, give EMUs: a 192 by 96 pixel bitmap
            // at 96 dpi is 1828800 wide and 914400 high. Height is passed first.
            ThisImage.SetHeightAndWidth((long)(bitmap.Height / VerticalResolution * (float)InchToEmus), (long)(bitmap.Width / HorizontalResolution * (float)InchToEmus));
            bitmap.Dispose();


            // The bytes written are the original file or array, not re-encoded; the Bitmap served
            // only for measuring.
            using (BinaryWriter writer = new BinaryWriter(imagePart.GetStream()))
            {
                writer.Write(byteArray);
                writer.Flush();
            }
        }


        

        /// <summary>
        /// Pre-increments the shared counter and adds the prefix: with IdCount at 1 the next call
        /// returns "tId2".
        /// </summary>
        private string GetNextId()
        {
            return ID + (++IdCount);
        }

        /// <summary>
        /// Returns the last id issued without advancing the counter.
        /// </summary>
        private string GetCurrentId()
        {
            return ID + IdCount;
        }

        /// <summary>
        /// Increments the shared hex counter and formats it as upper-case hexadecimal with at least
        /// two digits.
        /// </summary>
        private string GetNextHexId()
        {
            return (++hexCount).ToString("X2");
        }

        #region Conversion methods

        /// <summary>
        /// These conversions multiply by their factor and round up, so any fraction gives the next
        /// whole unit: pointsToDxa(10.52) is 211, while pointsToDxa(10.5) is exactly 210.
        /// </summary>
        public static int pointsToDxa(double Value)
        {
            double result = Value * PointToDxa;
            return (int)Math.Ceiling(result);
        }

        public static int pointsToEMUs(double Value)
        {
            double result = Value * PointToEmus;
            return (int)Math.Ceiling(result);
        }

        /// <summary>
        /// inchsToDxa(0.5) returns 720.
        /// </summary>
        public static int inchsToDxa(double Value)
        {
            double result = Value * InchToDxa;
            return (int)Math.Ceiling(result);
        }

        public static int inchsToEMUs(double Value)
        {
            double result = Value * InchToEmus;
            return (int)Math.Ceiling(result);
        }

        /// <summary>
        /// The one conversion that rounds to nearest instead of up: cmsToDxa(2.54) gives 1440 from
        /// 1440.18.
        /// </summary>
        public static int cmsToDxa(double Value)
        {
            double result = Value * CMtoDxa;
            return (int)Math.Round(result);
        }

        public static int cmsToEMUs(double Value)
        {
            double result = Value * CMtoEmus;
            return (int)Math.Ceiling(result);
        }



        /// <summary>
        /// Writes red, green and blue as two upper-case hex digits each and drops alpha: 255, 128,
        /// 0 gives "FF8000".
        /// </summary>
        public static string ColourToHex(System.Drawing.Color Colour)
        {
            return Colour.R.ToString("X2") + Colour.G.ToString("X2") + Colour.B.ToString("X2");
        }
        #endregion

        #endregion

        #region private function for adding content to header or footer.

        /// <summary>
        /// Adds a header's or footer's contents to its root element in order, with the same
        /// builders the body uses; CreateSectionProperties passes the document itself as
        /// ThisDocument. Images in this content reach SaveImage while currentHeaderOrFooterPart
        /// names this part, so their relationships belong to it. Content types other than the three
        /// handled are skipped.
        /// </summary>
        private void AddHeaderFooterContent(BaseHeaderFooter HeaderOrFooter, OpenXmlPartRootElement XmlHeaderOrFooter, Document ThisDocument)
        {
            DocumentFormat.OpenXml.Wordprocessing.Paragraph dummyPara = null;
            DocumentFormat.OpenXml.Wordprocessing.Table nestedTable = null;

            foreach (HeaderFooterContent CurrentContent in HeaderOrFooter.Contents)
            {
                switch (CurrentContent.ContentType)
                {
                    case enumHeaderFooterContentType.Paragraph:
                        dummyPara = ThisDocument.CreateWordParagraph(CurrentContent.Paragraph);
                        XmlHeaderOrFooter.Append(dummyPara);
                        break;

                    case enumHeaderFooterContentType.Table:
                        // A table here gets the same span handling as a body table, with its own
                        // merge map.
                        nestedTable = ThisDocument.CreateWordTable(CurrentContent.Table);
                        XmlHeaderOrFooter.Append(nestedTable);
                        break;

                    case enumHeaderFooterContentType.NumberedList:
                        ThisDocument.SaveNumberedListFormat(CurrentContent.NumberedList);
                        foreach (Paragraph CurrentParagraph in CurrentContent.NumberedList.listOfParagraphs)
                        {
                            // The numbering reference goes through w_numPr, as in the body and in
                            // table cells, so AddFormatting puts it in its place.
                            ThisDocument.w_numPr = new NumberingProperties(
                                new NumberingLevelReference() { Val = 0 },
                                new NumberingId() { Val = CurrentContent.NumberedList.LevelId + 1 });
                            dummyPara = ThisDocument.CreateWordParagraph(CurrentParagraph);
                            XmlHeaderOrFooter.Append(dummyPara);
                        }
                        ThisDocument.w_numPr = null;
                        break;

                    default:
                        break;
                }
            }
        }

        #endregion

    }
}
