/*
 * Turns the program's own paragraphs, runs, tables, numbered lists, images, styles, headers and
 * footers into a WordprocessingML package through the Open XML SDK. The constructor creates the
 * package and its main part and keeps an unattached Body. Each Append call converts items with
 * CreateWordParagraph and CreateWordTable and adds them to that body. The header and footer
 * overloads build separate parts and collect their references in one shared SectionProperties.
 * Styles, numbering and images go into parts created on first need, and several fields (w_numPr,
 * currentHeaderOrFooterPart, mergeMap and the static id counters) carry state between the helpers
 * during a call. Content and headers must be appended before Save, which adds page setup,
 * numbering, settings and the body once; Close and Dispose save when Autosave is on and then close
 * the package.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Norrivo
{
  /// <summary>
  /// Public entry point for writing a document. Page size and margins come from the inherited
  /// section formatting and are written by Save. Dispose saves (when Autosave is on) and closes, so
  /// wrapping an instance in a using block finishes the file.
  /// </summary>
  public class Document : BaseSectionFormatting, IDisposable
  {
    /// <summary>
    /// Shared by every Document in the process, not kept per instance. GetNextId increments before
    /// building the id, so the first id handed out is "tId2". Relationship ids for parts, style
    /// ids, image ids and drawing numbers all draw on this one counter.
    /// </summary>
    private static int IdCount = 1;
    /// <summary>
    /// Static seed for the hexadecimal values given to list nsid and template codes. GetNextHexId
    /// increments it before formatting, so each value differs from the previous one.
    /// </summary>
    private static int hexCount = 305419896;
    /// <summary>
    /// Namespace that GraphicData carries to mark its content as a DrawingML picture, matching the
    /// pic:pic element that CreatePicture builds.
    /// </summary>
    private const string GraphicDataUri = "http://schemas.openxmlformats.org/drawingml/2006/picture";
    /// <summary>
    /// When true, Close (and so Dispose) calls Save if it has not run yet; when false, Close only
    /// closes the package without saving.
    /// </summary>
    public bool Autosave = true;
    public DocumentFormat.OpenXml.Wordprocessing.Paragraph CurrentParagraph;
    public DocumentFormat.OpenXml.Wordprocessing.Table CurrentTable;
    /// <summary>
    /// Collects every body-level paragraph and table as they are appended. It is attached to the
    /// main part's Document only in Save, after the section properties have been added as its last
    /// child.
    /// </summary>
    public Body CurrentBody;
    private const char ROWSPANSTART = 'S';
    private const char ROWSPANCONTINUE = 'C';
    private const char COLUMNONLYSPANNED = 'O';
    private const char CELLSPANNEDIGNORE = 'I';
    /// <summary>
    /// Conversion factors used by the static helpers. Dxa are twentieths of a point: 1440 per inch,
    /// 20 per point and about 567 per centimetre. EMUs are English Metric Units: 914400 per inch,
    /// 12700 per point and 360000 per centimetre.
    /// </summary>
    private const double CMtoDxa = 567.0;
    private const double PointToDxa = 20.0;
    private const double InchToDxa = 1440.0;
    private const double CMtoEmus = 360000.0;
    private const double PointToEmus = 12700.0;
    private const double InchToEmus = 914400.0;
    /// <summary>
    /// Prefix of every id that GetNextId and GetCurrentId return, as in "tId5".
    /// </summary>
    private const string ID = "tId";
    /// <summary>
    /// Container key for content in the body. Headers and footers pass their own UniqueId instead,
    /// and SaveImage joins the key to the image id to record where an image part already exists.
    /// </summary>
    private const string UNIQUEID = "document";
    private WordprocessingDocument document;
    private MainDocumentPart mainPart;
    private DocumentSettingsPart documentSettingsPart;
    private StyleDefinitionsPart styleDefinitionsPart;
    private NumberingDefinitionsPart numberingDefinitionPart;
    /// <summary>
    /// Set by each SaveImage call to the part it will write into, whether that part was newly
    /// created or found by id.
    /// </summary>
    private ImagePart imagePart;
    private HeaderPart headerPartFirstPage;
    private HeaderPart headerPartEvenPages;
    private HeaderPart headerPartOddPages;
    private FooterPart footerPartFirstPage;
    private FooterPart footerPartEvenPages;
    private FooterPart footerPartOddPages;
    /// <summary>
    /// Non-null only while the content of a header or footer part is being built. SaveImage checks
    /// it so that images land in that part's relationships rather than the main part's. The header
    /// and footer Append overloads set it before each part and null it afterwards.
    /// </summary>
    private OpenXmlPart currentHeaderOrFooterPart;
    private Settings documentSetting;
    /// <summary>
    /// Every AbstractNum built by SaveNumberedListFormat, in call order, across the body, cells,
    /// headers and footers. Save writes them all, followed by one numbering instance per entry.
    /// </summary>
    private List<AbstractNum> abstractNumberList;
    private AbstractNum w_abstractNum;
    private Numbering w_numbering;
    private NumberingProperties w_numPr;
    /// <summary>
    /// One section for the whole document. The header and footer Append calls add references to it.
    /// Save then adds page size, margins and the title page flag after those references and appends
    /// the section as the body's last child.
    /// </summary>
    private SectionProperties documentSectionProperties = new SectionProperties();
    private TitlePage w_titlePg;
    private EvenAndOddHeaders w_evenAndOddHeaders;
    private bool saved;
    private bool closed;
    private bool disposed;
    /// <summary>
    /// Grid of span markers for the table that CreateWordTable is currently building, sized rows by
    /// columns. It is created only when a cell spans, so null means no span has been seen yet in
    /// that table.
    /// </summary>
    private char[,] mergeMap;
    /// <summary>
    /// Results of FillMergeMap: the span actually applied after clamping to the table edge and, for
    /// columns, after stopping at a position that is already marked.
    /// </summary>
    private int columnsToSpan;
    private int rowsToSpan;
    /// <summary>
    /// Keys are the image id plus the container id. Only the presence of a key is checked, to tell
    /// whether an image part for that image already exists in that container.
    /// </summary>
    private Dictionary<string, int> imageInPart = new Dictionary<string, int>();

    /// <summary>
    /// Creates the package, its main document part and an empty Document root. Content then goes
    /// through Append and reaches the file only on Save.
    /// </summary>
    public Document(string FileName)
    {
      try
      {
        this.document = WordprocessingDocument.Create(FileName, WordprocessingDocumentType.Document);
      }
      catch (Exception ex)
      {
        // Any failure from Create, such as a path that cannot be written, is rethrown as a plain
        // Exception whose message starts with "Cannot create Document. ", keeping only the
        // original message.
        throw new Exception("Cannot create Document. " + ex.Message);
      }
      this.mainPart = this.document.AddMainDocumentPart();
      this.mainPart.Document = new DocumentFormat.OpenXml.Wordprocessing.Document();
      // The body stays detached from mainPart.Document until Save, so nothing is serialised while
      // items are appended.
      this.CurrentBody = new Body();
    }

    /// <summary>
    /// Same setup as the single-argument constructor, then each item is appended in the order
    /// given, exactly as Append would do it.
    /// </summary>
    public Document(string FileName, params iDocumentAppend[] MultipleItems)
    {
      try
      {
        this.document = WordprocessingDocument.Create(FileName, WordprocessingDocumentType.Document);
      }
      catch (Exception ex)
      {
        throw new Exception("Cannot create Document. " + ex.Message);
      }
      this.mainPart = this.document.AddMainDocumentPart();
      this.mainPart.Document = new DocumentFormat.OpenXml.Wordprocessing.Document();
      this.CurrentBody = new Body();
      foreach (iDocumentAppend Item in MultipleItems)
      {
        // Dispatch compares exact runtime types, so a subclass of Paragraph or Table would not
        // match. Any item that is neither type is cast to NumberedList, and a cast that fails
        // throws InvalidCastException.
        if (Item.GetType() == typeof (Paragraph))
          this.Append((Paragraph) Item);
        else if (Item.GetType() == typeof (Table))
          this.Append((Table) Item);
        else
          this.Append((NumberedList) Item);
      }
    }

    /// <summary>
    /// Dispose and Close call each other, and the flags stop the loop. Example: on Dispose of an
    /// open document, Close saves (if Autosave is on), closes the package, sets closed and calls
    /// Dispose again. That inner call skips Close, disposes the package and sets disposed, so when
    /// the outer call resumes it only sets disposed again.
    /// </summary>
    public void Dispose()
    {
      if (!this.closed)
        this.Close();
      if (!this.disposed)
        this.document.Dispose();
      this.disposed = true;
    }

    /// <summary>
    /// Writes ThisStyle as a custom paragraph style into the styles part and makes sure it has an
    /// id that paragraphs can point to. CreateWordParagraph calls it for a style with no id, so a
    /// style is stored on first use. Children go in as name, basedOn, paragraph properties and run
    /// properties, the order the style element's schema expects.
    /// </summary>
    public void SaveStyle(Style ThisStyle)
    {
      // A null or empty id is replaced by the next shared id, such as "tId9". Because the id is
      // set on the style object itself, later paragraphs with the same style skip saving it again.
      if (ThisStyle.Id == null || ThisStyle.Id == "")
        ThisStyle.SetId(Document.GetNextId());
      // The styles part is created only for the first saved style. An empty Styles root is saved
      // into it so that the StyleDefinitionsPart.Styles read below returns an element to append
      // to.
      if (this.styleDefinitionsPart == null)
      {
        this.styleDefinitionsPart = this.document.MainDocumentPart.AddNewPart<StyleDefinitionsPart>();
        Styles element = new Styles();
        element.Save((StylesPart) this.styleDefinitionsPart);
      }
      // Each call appends a new style entry, so calling SaveStyle twice with one style appends two
      // entries with the same id.
      Styles styles = this.document.MainDocumentPart.StyleDefinitionsPart.Styles;
      DocumentFormat.OpenXml.Wordprocessing.Style style = new DocumentFormat.OpenXml.Wordprocessing.Style()
      {
        Type = (EnumValue<StyleValues>) StyleValues.Paragraph,
        StyleId = (StringValue) ThisStyle.Id,
        CustomStyle = (OnOffValue) true
      };
      StyleName styleName = new StyleName();
      styleName.Val = (StringValue) ThisStyle.Name;
      BasedOn basedOn = new BasedOn();
      basedOn.Val = (StringValue) ThisStyle.BasedOn;
      style.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) styleName
      });
      style.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) basedOn
      });
      StyleParagraphProperties ThisStyleProperties = new StyleParagraphProperties();
      // The paragraph overload of AddFormatting sees a Style rather than a Paragraph. It therefore
      // writes spacing, indentation, contextual spacing and justification, but no page break
      // before.
      this.AddFormatting((OpenXmlCompositeElement) ThisStyleProperties, (BaseParagraphFormatting) ThisStyle);
      style.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) ThisStyleProperties
      });
      StyleRunProperties ThisRunProperties = new StyleRunProperties();
      // The cast selects the overload that writes fonts, bold, italics, hidden, colour, size and
      // underline from the style alone, with no paragraph to fall back on.
      this.AddFormatting(ThisRunProperties, (BaseTextFormatting) ThisStyle);
      style.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) ThisRunProperties
      });
      styles.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) style
      });
    }

    /// <summary>
    /// Builds one single-level abstract numbering definition for a list and queues it in
    /// abstractNumberList; nothing is written to the numbering part until Save. Callers then give
    /// each list paragraph a numPr that points to instance LevelId + 1.
    /// </summary>
    private void SaveNumberedListFormat(NumberedList ThisListParagraph)
    {
      Level level = (Level) null;
      // The numbering part is added once, on the first list, with a relationship id taken from the
      // shared counter.
      if (this.numberingDefinitionPart == null)
      {
        string nextId = Document.GetNextId();
        this.numberingDefinitionPart = this.mainPart.AddNewPart<NumberingDefinitionsPart>(nextId);
      }
      if (this.abstractNumberList == null)
        this.abstractNumberList = new List<AbstractNum>();
      // A fresh Numbering root replaces the previous one on every call. Save fills it only from
      // abstractNumberList, which keeps every earlier definition, so all that matters here is that
      // the root is no longer null.
      this.w_numbering = new Numbering();
      Nsid nsid = new Nsid();
      // The nsid and the template code each take the next value from the hex counter, so these
      // values differ for each list built.
      nsid.Val = new HexBinaryValue(this.GetNextHexId());
      MultiLevelType multiLevelType = new MultiLevelType();
      multiLevelType.Val = (EnumValue<MultiLevelValues>) MultiLevelValues.HybridMultilevel;
      TemplateCode templateCode = new TemplateCode();
      templateCode.Val = new HexBinaryValue(this.GetNextHexId());
      this.w_abstractNum = new AbstractNum(new OpenXmlElement[3]
      {
        (OpenXmlElement) nsid,
        (OpenXmlElement) multiLevelType,
        (OpenXmlElement) templateCode
      });
      // The abstract id comes from LevelId; Save keys the list's instance by it, as LevelId + 1.
      this.w_abstractNum.AbstractNumberId = (Int32Value) ThisListParagraph.LevelId;
      // Every case builds level 0 only, with the list's own start value and indents. The cases
      // differ in number format, in level text and, for the letter formats, in the Tentative flag.
      switch (ThisListParagraph.ListType)
      {
        case enumDocumentListType.Decimal:
          level = new Level();
          level.LevelIndex = new Int32Value(0);
          level.TemplateCode = new HexBinaryValue(this.GetNextHexId());
          // Level text "%1." shows the level-1 number followed by a period, for example "3." for
          // the third item, or "iii." under lower roman.
          this.AppendLevelStart(level, ThisListParagraph, NumberFormatValues.Decimal, "%1.");
          this.AppendLevelIndentation(level, ThisListParagraph);
          break;
        case enumDocumentListType.Bullet:
          level = new Level();
          level.LevelIndex = new Int32Value(0);
          level.TemplateCode = new HexBinaryValue(this.GetNextHexId());
          // For bullets the level text is the bullet character itself, and the font for that
          // character is set in the level's run properties.
          this.AppendLevelStart(level, ThisListParagraph, NumberFormatValues.Bullet, ThisListParagraph.BulletChar);
          this.AppendLevelIndentation(level, ThisListParagraph);
          RunFonts runFonts = new RunFonts();
          runFonts.Ascii = (StringValue) ThisListParagraph.BulletFont;
          level.Append(new OpenXmlElement[1]
          {
            (OpenXmlElement) new RunProperties(new OpenXmlElement[1]
            {
              (OpenXmlElement) runFonts
            })
          });
          break;
        case enumDocumentListType.LowerRoman:
          level = new Level();
          level.LevelIndex = new Int32Value(0);
          level.TemplateCode = new HexBinaryValue(this.GetNextHexId());
          this.AppendLevelStart(level, ThisListParagraph, NumberFormatValues.LowerRoman, "%1.");
          this.AppendLevelIndentation(level, ThisListParagraph);
          break;
        case enumDocumentListType.LowerLetter:
          level = new Level();
          level.LevelIndex = new Int32Value(0);
          level.TemplateCode = new HexBinaryValue(this.GetNextHexId());
          // The letter formats mark the level Tentative, unlike the other list types.
          level.Tentative = new OnOffValue(true);
          this.AppendLevelStart(level, ThisListParagraph, NumberFormatValues.LowerLetter, "%1.");
          this.AppendLevelIndentation(level, ThisListParagraph);
          break;
        case enumDocumentListType.UpperRoman:
          level = new Level();
          level.LevelIndex = new Int32Value(0);
          level.TemplateCode = new HexBinaryValue(this.GetNextHexId());
          this.AppendLevelStart(level, ThisListParagraph, NumberFormatValues.UpperRoman, "%1.");
          this.AppendLevelIndentation(level, ThisListParagraph);
          break;
        case enumDocumentListType.UpperLetter:
          level = new Level();
          level.LevelIndex = new Int32Value(0);
          level.TemplateCode = new HexBinaryValue(this.GetNextHexId());
          level.Tentative = new OnOffValue(true);
          this.AppendLevelStart(level, ThisListParagraph, NumberFormatValues.UpperLetter, "%1.");
          this.AppendLevelIndentation(level, ThisListParagraph);
          break;
      }
      // The level goes after nsid, multiLevelType and templateCode, which matches the sequence an
      // abstractNum expects.
      this.w_abstractNum.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) level
      });
      this.abstractNumberList.Add(this.w_abstractNum);
    }

    /// <summary>
    /// Appends start, numFmt, lvlText and lvlJc to the level in that order, which is the order the
    /// level schema requires. AppendLevelIndentation must therefore run after this method.
    /// Justification is left for every list type.
    /// </summary>
    private void AppendLevelStart(Level ThisLevel, NumberedList ThisListParagraph, NumberFormatValues Format, string Text)
    {
      StartNumberingValue startNumberingValue = new StartNumberingValue();
      // Start is the number the first item shows; for example, 5 makes a decimal list begin at
      // "5.".
      startNumberingValue.Val = (Int32Value) ThisListParagraph.Start;
      ThisLevel.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) startNumberingValue
      });
      NumberingFormat numberingFormat = new NumberingFormat();
      numberingFormat.Val = (EnumValue<NumberFormatValues>) Format;
      ThisLevel.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) numberingFormat
      });
      LevelText levelText = new LevelText();
      levelText.Val = (StringValue) Text;
      ThisLevel.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) levelText
      });
      LevelJustification levelJustification = new LevelJustification();
      levelJustification.Val = (EnumValue<LevelJustificationValues>) LevelJustificationValues.Left;
      ThisLevel.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) levelJustification
      });
    }

    /// <summary>
    /// Adds the level's paragraph properties with the list's left, right and hanging indents,
    /// written unchanged as strings, so they are read as twentieths of a point. Example: LeftIndent
    /// 720 with Hanging 360 puts the text half an inch in, with the number hanging a quarter inch
    /// to its left.
    /// </summary>
    private void AppendLevelIndentation(Level ThisLevel, NumberedList ThisListParagraph)
    {
      Indentation indentation = new Indentation();
      indentation.Left = new StringValue(ThisListParagraph.LeftIndent.ToString());
      indentation.Right = new StringValue(ThisListParagraph.RightIndent.ToString());
      indentation.Hanging = new StringValue(ThisListParagraph.Hanging.ToString());
      ThisLevel.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) new ParagraphProperties(new OpenXmlElement[1]
        {
          (OpenXmlElement) indentation
        })
      });
    }

    /// <summary>
    /// Adds one header and one footer that are used on every page. Each non-null one gets its own
    /// part, filled by AddHeaderFooterContent, plus a Default reference in the shared section
    /// properties. Either argument may be null; with both null, nothing changes except the id
    /// counter. Calling the method again adds further parts and references.
    /// </summary>
    public void Append(Header ThisHeader, Footer ThisFooter)
    {
      bool hasHeaderOrFooter = false;
      // Both ids are taken up front, even when a side is null, so the counter always advances by
      // two.
      string headerId = Document.GetNextId();
      string footerId = Document.GetNextId();
      if (ThisHeader != null)
      {
        hasHeaderOrFooter = true;
        // The part is added under the id taken above, which is the same id the reference written
        // at the end points to.
        this.headerPartFirstPage = this.mainPart.AddNewPart<HeaderPart>(headerId);
        HeaderPart part = this.headerPartFirstPage;
        // Setting the current part before the content is built routes any image in this header
        // into the header part's own relationships.
        this.currentHeaderOrFooterPart = (OpenXmlPart) part;
        part.Header = new DocumentFormat.OpenXml.Wordprocessing.Header();
        this.AddHeaderFooterContent((BaseHeaderFooter) ThisHeader, (OpenXmlPartRootElement) part.Header, this);
      }
      if (ThisFooter != null)
      {
        hasHeaderOrFooter = true;
        this.footerPartFirstPage = this.mainPart.AddNewPart<FooterPart>(footerId);
        this.currentHeaderOrFooterPart = (OpenXmlPart) this.footerPartFirstPage;
        FooterPart part = this.footerPartFirstPage;
        part.Footer = new DocumentFormat.OpenXml.Wordprocessing.Footer();
        this.AddHeaderFooterContent((BaseHeaderFooter) ThisFooter, (OpenXmlPartRootElement) part.Footer, this);
      }
      // Cleared before returning so that later body images go back to the main part.
      this.currentHeaderOrFooterPart = (OpenXmlPart) null;
      if (!hasHeaderOrFooter)
        return;
      if (ThisHeader != null)
      {
        HeaderReference reference = new HeaderReference();
        reference.Id = (StringValue) headerId;
        reference.Type = (EnumValue<HeaderFooterValues>) HeaderFooterValues.Default;
        this.documentSectionProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) reference
        });
      }
      if (ThisFooter == null)
        return;
      FooterReference footerReference = new FooterReference();
      footerReference.Id = (StringValue) footerId;
      footerReference.Type = (EnumValue<HeaderFooterValues>) HeaderFooterValues.Default;
      this.documentSectionProperties.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) footerReference
      });
    }

    /// <summary>
    /// Converts and appends the items in order. A Paragraph or Table becomes one body element and
    /// is also kept in CurrentParagraph or CurrentTable. A NumberedList saves its numbering
    /// definition and then adds one numbered paragraph per entry, none of which becomes
    /// CurrentParagraph.
    /// </summary>
    public void Append(params iDocumentAppend[] MultipleItems)
    {
      foreach (iDocumentAppend Item in MultipleItems)
      {
        // Cleared before each item so that numbering left over from an earlier list cannot reach a
        // plain paragraph.
        this.w_numPr = (NumberingProperties) null;
        if (Item.GetType() == typeof (Paragraph))
        {
          // Body content is built with the body container key, so its images are tracked
          // separately from the same images in a header or footer.
          this.CurrentParagraph = this.CreateWordParagraph((Paragraph) Item, UNIQUEID);
          this.CurrentBody.Append(new OpenXmlElement[1]
          {
            (OpenXmlElement) this.CurrentParagraph
          });
        }
        else if (Item.GetType() == typeof (Table))
        {
          this.CurrentTable = this.CreateWordTable((Table) Item, UNIQUEID);
          this.CurrentBody.Append(new OpenXmlElement[1]
          {
            (OpenXmlElement) this.CurrentTable
          });
        }
        else
        {
          // The definition must be queued before the paragraphs are built, because they refer to
          // instance LevelId + 1, which Save creates from this queue.
          this.SaveNumberedListFormat((NumberedList) Item);
          foreach (Paragraph listOfParagraph in ((NumberedList) Item).listOfParagraphs)
          {
            // Each list paragraph points to the numbering instance LevelId + 1, the id Save gives
            // the instance of the list's abstract definition (AbstractNumberId = LevelId).
            this.w_numPr = new NumberingProperties(new OpenXmlElement[2]
            {
              (OpenXmlElement) new NumberingLevelReference()
              {
                Val = (Int32Value) 0
              },
              (OpenXmlElement) new NumberingId()
              {
                Val = (Int32Value) (((NumberedList) Item).LevelId + 1)
              }
            });
            DocumentFormat.OpenXml.Wordprocessing.Paragraph paragraph = this.CreateWordParagraph(listOfParagraph, UNIQUEID);
            this.CurrentBody.Append(new OpenXmlElement[1]
            {
              (OpenXmlElement) paragraph
            });
          }
          // Cleared after the list so that the next item is not numbered.
          this.w_numPr = (NumberingProperties) null;
        }
      }
    }

    /// <summary>
    /// Adds a first-page header and footer plus a header and footer used on the other pages. Each
    /// non-null argument gets its own part and reference. Four ids are taken up front, whichever
    /// arguments are null.
    /// </summary>
    public void Append(Header FirstPageHeader, Header EvenPagesHeader, Footer FirstPageFooter, Footer EvenPagesFooter)
    {
      bool hasHeaderOrFooter = false;
      string firstPageHeaderId = Document.GetNextId();
      string evenPagesHeaderId = Document.GetNextId();
      string firstPageFooterId = Document.GetNextId();
      string evenPagesFooterId = Document.GetNextId();
      // Any title page flag from an earlier call is dropped, and it is set again at the end only
      // if this call has a first-page part. If every argument is null, the method returns early
      // and the flag stays cleared.
      this.w_titlePg = (TitlePage) null;
      if (FirstPageHeader != null)
      {
        hasHeaderOrFooter = true;
        this.headerPartFirstPage = this.mainPart.AddNewPart<HeaderPart>(firstPageHeaderId);
        this.currentHeaderOrFooterPart = (OpenXmlPart) this.headerPartFirstPage;
        HeaderPart part = this.headerPartFirstPage;
        part.Header = new DocumentFormat.OpenXml.Wordprocessing.Header();
        this.AddHeaderFooterContent((BaseHeaderFooter) FirstPageHeader, (OpenXmlPartRootElement) part.Header, this);
      }
      if (EvenPagesHeader != null)
      {
        hasHeaderOrFooter = true;
        this.headerPartEvenPages = this.mainPart.AddNewPart<HeaderPart>(evenPagesHeaderId);
        this.currentHeaderOrFooterPart = (OpenXmlPart) this.headerPartEvenPages;
        HeaderPart part = this.headerPartEvenPages;
        part.Header = new DocumentFormat.OpenXml.Wordprocessing.Header();
        this.AddHeaderFooterContent((BaseHeaderFooter) EvenPagesHeader, (OpenXmlPartRootElement) part.Header, this);
      }
      if (FirstPageFooter != null)
      {
        hasHeaderOrFooter = true;
        this.footerPartFirstPage = this.mainPart.AddNewPart<FooterPart>(firstPageFooterId);
        this.currentHeaderOrFooterPart = (OpenXmlPart) this.footerPartFirstPage;
        FooterPart part = this.footerPartFirstPage;
        part.Footer = new DocumentFormat.OpenXml.Wordprocessing.Footer();
        this.AddHeaderFooterContent((BaseHeaderFooter) FirstPageFooter, (OpenXmlPartRootElement) part.Footer, this);
      }
      if (EvenPagesFooter != null)
      {
        hasHeaderOrFooter = true;
        this.footerPartEvenPages = this.mainPart.AddNewPart<FooterPart>(evenPagesFooterId);
        this.currentHeaderOrFooterPart = (OpenXmlPart) this.footerPartEvenPages;
        FooterPart part = this.footerPartEvenPages;
        part.Footer = new DocumentFormat.OpenXml.Wordprocessing.Footer();
        this.AddHeaderFooterContent((BaseHeaderFooter) EvenPagesFooter, (OpenXmlPartRootElement) part.Footer, this);
      }
      this.currentHeaderOrFooterPart = (OpenXmlPart) null;
      if (!hasHeaderOrFooter)
        return;
      if (FirstPageHeader != null)
      {
        HeaderReference headerReference = new HeaderReference();
        headerReference.Id = (StringValue) firstPageHeaderId;
        // A First reference applies only to the first page, and only when the section also carries
        // the title page flag that Save writes through AddSectionProperties.
        headerReference.Type = (EnumValue<HeaderFooterValues>) HeaderFooterValues.First;
        this.documentSectionProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) headerReference
        });
      }
      if (EvenPagesHeader != null)
      {
        HeaderReference headerReference = new HeaderReference();
        headerReference.Id = (StringValue) evenPagesHeaderId;
        headerReference.Type = (EnumValue<HeaderFooterValues>) HeaderFooterValues.Default;
        this.documentSectionProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) headerReference
        });
      }
      if (FirstPageFooter != null)
      {
        FooterReference footerReference = new FooterReference();
        footerReference.Id = (StringValue) firstPageFooterId;
        footerReference.Type = (EnumValue<HeaderFooterValues>) HeaderFooterValues.First;
        this.documentSectionProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) footerReference
        });
      }
      if (EvenPagesFooter != null)
      {
        FooterReference footerReference = new FooterReference();
        footerReference.Id = (StringValue) evenPagesFooterId;
        footerReference.Type = (EnumValue<HeaderFooterValues>) HeaderFooterValues.Default;
        this.documentSectionProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) footerReference
        });
      }
      // Only the first page flag is set here, and only with a first page header or footer. Even
      // pages are never enabled in settings, so the even header is written as the default
      // reference.
      if (FirstPageHeader != null || FirstPageFooter != null)
        this.w_titlePg = new TitlePage();
    }

    /// <summary>
    /// Adds separate headers and footers for the first page, even pages and odd pages; any argument
    /// may be null. Six ids are taken up front. The title page and even/odd flags from earlier
    /// calls are cleared and then set again from these arguments.
    /// </summary>
    public void Append(Header FirstPageHeader, Header EvenPagesHeader, Header OddPagesHeader, Footer FirstPageFooter, Footer EvenPagesFooter, Footer OddPagesFooter)
    {
      bool hasHeaderOrFooter = false;
      string firstPageHeaderId = Document.GetNextId();
      string evenPagesHeaderId = Document.GetNextId();
      string oddPagesHeaderId = Document.GetNextId();
      string firstPageFooterId = Document.GetNextId();
      string evenPagesFooterId = Document.GetNextId();
      string oddPagesFooterId = Document.GetNextId();
      this.w_titlePg = (TitlePage) null;
      this.w_evenAndOddHeaders = (EvenAndOddHeaders) null;
      if (FirstPageHeader != null)
      {
        hasHeaderOrFooter = true;
        this.headerPartFirstPage = this.mainPart.AddNewPart<HeaderPart>(firstPageHeaderId);
        this.currentHeaderOrFooterPart = (OpenXmlPart) this.headerPartFirstPage;
        HeaderPart part = this.headerPartFirstPage;
        part.Header = new DocumentFormat.OpenXml.Wordprocessing.Header();
        this.AddHeaderFooterContent((BaseHeaderFooter) FirstPageHeader, (OpenXmlPartRootElement) part.Header, this);
      }
      if (EvenPagesHeader != null)
      {
        hasHeaderOrFooter = true;
        this.headerPartEvenPages = this.mainPart.AddNewPart<HeaderPart>(evenPagesHeaderId);
        this.currentHeaderOrFooterPart = (OpenXmlPart) this.headerPartEvenPages;
        HeaderPart part = this.headerPartEvenPages;
        part.Header = new DocumentFormat.OpenXml.Wordprocessing.Header();
        this.AddHeaderFooterContent((BaseHeaderFooter) EvenPagesHeader, (OpenXmlPartRootElement) part.Header, this);
      }
      if (OddPagesHeader != null)
      {
        hasHeaderOrFooter = true;
        this.headerPartOddPages = this.mainPart.AddNewPart<HeaderPart>(oddPagesHeaderId);
        this.currentHeaderOrFooterPart = (OpenXmlPart) this.headerPartOddPages;
        HeaderPart part = this.headerPartOddPages;
        part.Header = new DocumentFormat.OpenXml.Wordprocessing.Header();
        this.AddHeaderFooterContent((BaseHeaderFooter) OddPagesHeader, (OpenXmlPartRootElement) part.Header, this);
      }
      if (FirstPageFooter != null)
      {
        hasHeaderOrFooter = true;
        this.footerPartFirstPage = this.mainPart.AddNewPart<FooterPart>(firstPageFooterId);
        this.currentHeaderOrFooterPart = (OpenXmlPart) this.footerPartFirstPage;
        FooterPart part = this.footerPartFirstPage;
        part.Footer = new DocumentFormat.OpenXml.Wordprocessing.Footer();
        this.AddHeaderFooterContent((BaseHeaderFooter) FirstPageFooter, (OpenXmlPartRootElement) part.Footer, this);
      }
      if (EvenPagesFooter != null)
      {
        hasHeaderOrFooter = true;
        this.footerPartEvenPages = this.mainPart.AddNewPart<FooterPart>(evenPagesFooterId);
        this.currentHeaderOrFooterPart = (OpenXmlPart) this.footerPartEvenPages;
        FooterPart part = this.footerPartEvenPages;
        part.Footer = new DocumentFormat.OpenXml.Wordprocessing.Footer();
        this.AddHeaderFooterContent((BaseHeaderFooter) EvenPagesFooter, (OpenXmlPartRootElement) part.Footer, this);
      }
      if (OddPagesFooter != null)
      {
        hasHeaderOrFooter = true;
        this.footerPartOddPages = this.mainPart.AddNewPart<FooterPart>(oddPagesFooterId);
        this.currentHeaderOrFooterPart = (OpenXmlPart) this.footerPartOddPages;
        FooterPart part = this.footerPartOddPages;
        part.Footer = new DocumentFormat.OpenXml.Wordprocessing.Footer();
        this.AddHeaderFooterContent((BaseHeaderFooter) OddPagesFooter, (OpenXmlPartRootElement) part.Footer, this);
      }
      this.currentHeaderOrFooterPart = (OpenXmlPart) null;
      if (!hasHeaderOrFooter)
        return;
      // Even, default and first references are written for the parts given. The title page and
      // even/odd flags are set only with a first page or even page part, so that a missing one
      // does not blank those pages.
      if (EvenPagesHeader != null)
      {
        HeaderReference headerReference = new HeaderReference();
        headerReference.Id = (StringValue) evenPagesHeaderId;
        // Even references take effect only once the even/odd setting is on, which Save writes into
        // the settings part from w_evenAndOddHeaders.
        headerReference.Type = (EnumValue<HeaderFooterValues>) HeaderFooterValues.Even;
        this.documentSectionProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) headerReference
        });
      }
      if (OddPagesHeader != null)
      {
        HeaderReference headerReference = new HeaderReference();
        headerReference.Id = (StringValue) oddPagesHeaderId;
        // Odd pages use the Default reference, since the schema has no separate odd type.
        headerReference.Type = (EnumValue<HeaderFooterValues>) HeaderFooterValues.Default;
        this.documentSectionProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) headerReference
        });
      }
      if (EvenPagesFooter != null)
      {
        FooterReference footerReference = new FooterReference();
        footerReference.Id = (StringValue) evenPagesFooterId;
        footerReference.Type = (EnumValue<HeaderFooterValues>) HeaderFooterValues.Even;
        this.documentSectionProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) footerReference
        });
      }
      if (OddPagesFooter != null)
      {
        FooterReference footerReference = new FooterReference();
        footerReference.Id = (StringValue) oddPagesFooterId;
        footerReference.Type = (EnumValue<HeaderFooterValues>) HeaderFooterValues.Default;
        this.documentSectionProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) footerReference
        });
      }
      if (FirstPageHeader != null)
      {
        HeaderReference headerReference = new HeaderReference();
        headerReference.Id = (StringValue) firstPageHeaderId;
        headerReference.Type = (EnumValue<HeaderFooterValues>) HeaderFooterValues.First;
        this.documentSectionProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) headerReference
        });
      }
      if (FirstPageFooter != null)
      {
        FooterReference footerReference = new FooterReference();
        footerReference.Id = (StringValue) firstPageFooterId;
        footerReference.Type = (EnumValue<HeaderFooterValues>) HeaderFooterValues.First;
        this.documentSectionProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) footerReference
        });
      }
      if (FirstPageHeader != null || FirstPageFooter != null)
        this.w_titlePg = new TitlePage();
      if (EvenPagesHeader != null || EvenPagesFooter != null)
        this.w_evenAndOddHeaders = new EvenAndOddHeaders();
    }

    /// <summary>
    /// Converts one model paragraph into a w:p. Runs become elements in list order. Paragraph
    /// properties (style id, formatting and an empty paragraph-mark run properties) are then built
    /// and placed first, where the schema wants them. UniqueId is the container key passed on to
    /// SaveImage, and AddFormatting picks up w_numPr if a list caller has set it.
    /// </summary>
    public DocumentFormat.OpenXml.Wordprocessing.Paragraph CreateWordParagraph(Paragraph ThisParagraph, string UniqueId)
    {
      DocumentFormat.OpenXml.Wordprocessing.Run run = (DocumentFormat.OpenXml.Wordprocessing.Run) null;
      RunProperties runProperties = (RunProperties) null;
      ParagraphProperties paragraphProperties = new ParagraphProperties();
      DocumentFormat.OpenXml.Wordprocessing.Paragraph element = new DocumentFormat.OpenXml.Wordprocessing.Paragraph();
      // A paragraph with no run list still gets its properties, so it is written as an empty
      // paragraph.
      if (ThisParagraph.InternalRuns != null)
      {
        using (List<Run>.Enumerator enumerator = ThisParagraph.InternalRuns.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            Run current = enumerator.Current;
            switch (current.RunType)
            {
              case enumRunType.Break:
                Break breakElement = new Break();
                // The model break value is turned into the SDK's BreakValues by a numeric cast, so
                // the two enumerations must keep matching member order.
                breakElement.Type = (EnumValue<BreakValues>) (BreakValues) current.BreakValue;
                // A text-wrapping break also gets clear="all", so the text resumes on the next
                // line clear of floating objects on both sides.
                if (current.BreakValue == enumBreakValues.TextWrapping)
                  breakElement.Clear = (EnumValue<BreakTextRestartLocationValues>) BreakTextRestartLocationValues.All;
                run = new DocumentFormat.OpenXml.Wordprocessing.Run(new OpenXmlElement[1]
                {
                  (OpenXmlElement) breakElement
                });
                element.Append(new OpenXmlElement[1]
                {
                  (OpenXmlElement) run
                });
                continue;
              case enumRunType.Standard:
              case enumRunType.FieldCode:
                // Run properties come from the run, with the paragraph's own font, bold, italics,
                // colour and size as fallback. Standard runs and field runs share this step.
                runProperties = new RunProperties();
                this.AddFormatting(runProperties, current, ThisParagraph);
                if (current.RunType == enumRunType.Standard)
                {
                  run = new DocumentFormat.OpenXml.Wordprocessing.Run();
                  run.Append(new OpenXmlElement[1]
                  {
                    (OpenXmlElement) runProperties
                  });
                  DocumentFormat.OpenXml.Wordprocessing.Text text = new DocumentFormat.OpenXml.Wordprocessing.Text(current.Text);
                  // Without xml:space="preserve", leading and trailing spaces in the text would be
                  // dropped when the document is read.
                  if (current.PreserveSpacing)
                    text.Space = (EnumValue<SpaceProcessingModeValues>) SpaceProcessingModeValues.Preserve;
                  run.Append(new OpenXmlElement[1]
                  {
                    (OpenXmlElement) text
                  });
                  runProperties = (RunProperties) null;
                  element.Append(new OpenXmlElement[1]
                  {
                    (OpenXmlElement) run
                  });
                  continue;
                }
                // A field is written as four runs (begin, instruction text, separate and end),
                // each carrying a clone of the same run properties. A clone is needed because an
                // element already placed under one run cannot be appended under another. No result
                // text sits between the separate and end runs.
                run = new DocumentFormat.OpenXml.Wordprocessing.Run();
                run.Append(new OpenXmlElement[1]
                {
                  (OpenXmlElement) runProperties.Clone()
                });
                FieldChar fieldCharBegin = new FieldChar();
                fieldCharBegin.FieldCharType = (EnumValue<FieldCharValues>) FieldCharValues.Begin;
                run.Append(new OpenXmlElement[1]
                {
                  (OpenXmlElement) fieldCharBegin
                });
                element.Append(new OpenXmlElement[1]
                {
                  (OpenXmlElement) run
                });
                run = new DocumentFormat.OpenXml.Wordprocessing.Run();
                run.Append(new OpenXmlElement[1]
                {
                  (OpenXmlElement) runProperties.Clone()
                });
                FieldCode fieldCode = new FieldCode();
                // The run's text is used as the field instruction, and any spaces inside it are
                // kept.
                fieldCode.Text = current.Text;
                fieldCode.Space = (EnumValue<SpaceProcessingModeValues>) SpaceProcessingModeValues.Preserve;
                run.Append(new OpenXmlElement[1]
                {
                  (OpenXmlElement) fieldCode
                });
                element.Append(new OpenXmlElement[1]
                {
                  (OpenXmlElement) run
                });
                run = new DocumentFormat.OpenXml.Wordprocessing.Run();
                run.Append(new OpenXmlElement[1]
                {
                  (OpenXmlElement) runProperties.Clone()
                });
                FieldChar fieldCharSeparate = new FieldChar();
                fieldCharSeparate.FieldCharType = (EnumValue<FieldCharValues>) FieldCharValues.Separate;
                run.Append(new OpenXmlElement[1]
                {
                  (OpenXmlElement) fieldCharSeparate
                });
                element.Append(new OpenXmlElement[1]
                {
                  (OpenXmlElement) run
                });
                run = new DocumentFormat.OpenXml.Wordprocessing.Run();
                run.Append(new OpenXmlElement[1]
                {
                  (OpenXmlElement) runProperties.Clone()
                });
                FieldChar fieldCharEnd = new FieldChar();
                fieldCharEnd.FieldCharType = (EnumValue<FieldCharValues>) FieldCharValues.End;
                run.Append(new OpenXmlElement[1]
                {
                  (OpenXmlElement) fieldCharEnd
                });
                element.Append(new OpenXmlElement[1]
                {
                  (OpenXmlElement) run
                });
                continue;
              case enumRunType.Image:
                // An image that already failed earlier is not read again. Its error message is
                // written as plain text in place of the picture.
                if (current.Image.Errors)
                {
                  run = new DocumentFormat.OpenXml.Wordprocessing.Run(new OpenXmlElement[1]
                  {
                    (OpenXmlElement) new DocumentFormat.OpenXml.Wordprocessing.Text(current.Image.ErrorMessage)
                  });
                  element.Append(new OpenXmlElement[1]
                  {
                    (OpenXmlElement) run
                  });
                  continue;
                }
                Image ThisImage = current.Image;
                // SaveImage assigns the image id if needed, writes the bytes into an image part
                // for this container and sets the output size that CreateDrawing reads. On a read
                // failure it sets Errors instead.
                this.SaveImage(ThisImage, UniqueId);
                // A picture that could not be read is written as its message.
                run = new DocumentFormat.OpenXml.Wordprocessing.Run(new OpenXmlElement[1]
                {
                  ThisImage.Errors ? (OpenXmlElement) new DocumentFormat.OpenXml.Wordprocessing.Text(ThisImage.ErrorMessage) : (OpenXmlElement) this.CreateDrawing(ThisImage)
                });
                element.Append(new OpenXmlElement[1]
                {
                  (OpenXmlElement) run
                });
                continue;
              case enumRunType.Symbol:
                // The symbol code is written as lowercase hex padded to four digits, together with
                // the font it belongs to; for example, 61 becomes "003d".
                int symbol = current.Symbol;
                SymbolChar symbolChar = new SymbolChar();
                symbolChar.Font = (StringValue) current.SymbolFont;
                symbolChar.Char = new HexBinaryValue(symbol.ToString("x4"));
                run = new DocumentFormat.OpenXml.Wordprocessing.Run(new OpenXmlElement[1]
                {
                  (OpenXmlElement) symbolChar
                });
                element.Append(new OpenXmlElement[1]
                {
                  (OpenXmlElement) run
                });
                continue;
              // Run types not listed above add nothing to the paragraph.
              default:
                continue;
            }
          }
        }
      }
      // A style without an id is saved first, which assigns it one. A style that already has an id
      // is referenced without being written again.
      if (ThisParagraph.Style != null)
      {
        if (ThisParagraph.Style.Id == null || ThisParagraph.Style.Id == "")
          this.SaveStyle(ThisParagraph.Style);
        ParagraphStyleId ThisStyleId = new ParagraphStyleId();
        ThisStyleId.Val = (StringValue) ThisParagraph.Style.Id;
        paragraphProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) ThisStyleId
        });
      }
      this.AddFormatting((OpenXmlCompositeElement) paragraphProperties, (BaseParagraphFormatting) ThisParagraph);
      // An empty run properties element closes the paragraph properties; it belongs to the
      // paragraph mark.
      runProperties = new RunProperties();
      paragraphProperties.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) runProperties
      });
      // PrependChild puts the properties before the runs already added, since pPr must be the
      // paragraph's first child.
      element.PrependChild<ParagraphProperties>(paragraphProperties);
      return element;
    }

    /// <summary>
    /// Writes paragraph-level formatting into ThisElement, which is either a paragraph's pPr or a
    /// style's pPr. Elements go in the order pageBreakBefore, numPr, spacing, ind,
    /// contextualSpacing, jc, following the schema sequence, so any new property must be inserted
    /// at its matching place. A zero value means unset and writes nothing.
    /// </summary>
    private void AddFormatting(OpenXmlCompositeElement ThisElement, BaseParagraphFormatting ThisParagraph)
    {
      Paragraph paragraph = (Paragraph) null;
      // Only an object whose runtime type is exactly Paragraph counts here. A Style, or any other
      // subclass of the base formatting, gets no page break or numbering.
      if (typeof (Paragraph) == ThisParagraph.GetType())
        paragraph = (Paragraph) ThisParagraph;
      if (paragraph != null && paragraph.PageBreakBefore)
      {
        PageBreakBefore pageBreakBefore = new PageBreakBefore();
        ThisElement.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) pageBreakBefore
        });
      }
      // w_numPr is shared state set while a list is being written, in the body, a cell, a header
      // or a footer. It goes to the list paragraph only, never to a style saved on the way.
      if (this.w_numPr != null && paragraph != null)
        ThisElement.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) this.w_numPr
        });
      // Spacing is written if any of its three values is non-zero, and the line rule is always
      // included with it.
      if (ThisParagraph.LineSpacing != 0U || ThisParagraph.SpacingBefore != 0U || ThisParagraph.SpacingAfter != 0U)
      {
        SpacingBetweenLines spacingBetweenLines = new SpacingBetweenLines();
        spacingBetweenLines.LineRule = (EnumValue<LineSpacingRuleValues>) ThisParagraph.LineSpacingRule;
        // After defaults to "0" whenever a spacing element is written. Example: LineSpacing 360 on
        // its own gives line="360" and after="0" with no before; setting SpacingAfter to 200
        // replaces the 0.
        spacingBetweenLines.After = (StringValue) "0";
        if (ThisParagraph.LineSpacing != 0U)
          spacingBetweenLines.Line = (StringValue) ThisParagraph.LineSpacing.ToString();
        if (ThisParagraph.SpacingBefore != 0U)
          spacingBetweenLines.Before = (StringValue) ThisParagraph.SpacingBefore.ToString();
        if (ThisParagraph.SpacingAfter != 0U)
          spacingBetweenLines.After = (StringValue) ThisParagraph.SpacingAfter.ToString();
        ThisElement.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) spacingBetweenLines
        });
      }
      // Each non-zero indent is written as given, in twentieths of a point. When all four are
      // zero, no ind element is written.
      if (ThisParagraph.LeftIndentation != 0U || ThisParagraph.RightIndentation != 0U || ThisParagraph.FirstLineIndentation != 0U || ThisParagraph.HangingIndentation != 0U)
      {
        Indentation indentation = new Indentation();
        if (ThisParagraph.LeftIndentation != 0U)
          indentation.Left = (StringValue) ThisParagraph.LeftIndentation.ToString();
        if (ThisParagraph.RightIndentation != 0U)
          indentation.Right = (StringValue) ThisParagraph.RightIndentation.ToString();
        if (ThisParagraph.FirstLineIndentation != 0U)
          indentation.FirstLine = (StringValue) ThisParagraph.FirstLineIndentation.ToString();
        if (ThisParagraph.HangingIndentation != 0U)
          indentation.Hanging = (StringValue) ThisParagraph.HangingIndentation.ToString();
        ThisElement.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) indentation
        });
      }
      // Contextual spacing is written only for true; null and false both write nothing.
      bool? spacingOfSameStyle = ThisParagraph.NoSpaceBetweenParagraphsOfSameStyle;
      if (spacingOfSameStyle.HasValue && ThisParagraph.NoSpaceBetweenParagraphsOfSameStyle.Value)
        ThisElement.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) new ContextualSpacing()
        });
      // Left is treated as the default and writes no jc. Returning here skips only that last
      // element.
      if (ThisParagraph.Alignment == JustificationValues.Left)
        return;
      Justification justification = new Justification();
      justification.Val = (EnumValue<JustificationValues>) ThisParagraph.Alignment;
      ThisElement.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) justification
      });
    }

    /// <summary>
    /// Writes run formatting for a style from the style's own values, with no fallback. Bold and
    /// italics are three-state: null writes nothing, true writes the element, and false writes it
    /// with val false so it can switch off an inherited setting. Font size is in half-points, so
    /// FontSize 11 gives "22" and 10.5 gives "21".
    /// </summary>
    private void AddFormatting(StyleRunProperties CurrentStyleRunProperties, BaseTextFormatting TextFormat)
    {
      // Only the ASCII font slot is set; the other script slots are left to inherit.
      if (TextFormat.FontName != null)
      {
        RunFonts runFonts = new RunFonts();
        runFonts.Ascii = (StringValue) TextFormat.FontName;
        CurrentStyleRunProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) runFonts
        });
      }
      bool? bold = TextFormat.Bold;
      if (bold.HasValue)
      {
        if (bold.Value)
        {
          CurrentStyleRunProperties.Append(new OpenXmlElement[1]
          {
            (OpenXmlElement) new Bold()
          });
        }
        else
        {
          Bold boldOff = new Bold();
          boldOff.Val = (OnOffValue) false;
          CurrentStyleRunProperties.Append(new OpenXmlElement[1]
          {
            (OpenXmlElement) boldOff
          });
        }
      }
      bool? italics = TextFormat.Italics;
      if (italics.HasValue)
      {
        if (italics.Value)
        {
          CurrentStyleRunProperties.Append(new OpenXmlElement[1]
          {
            (OpenXmlElement) new Italic()
          });
        }
        else
        {
          Italic italicOff = new Italic();
          italicOff.Val = (OnOffValue) false;
          CurrentStyleRunProperties.Append(new OpenXmlElement[1]
          {
            (OpenXmlElement) italicOff
          });
        }
      }
      bool? hidden = TextFormat.Hidden;
      if (hidden.HasValue && hidden.Value)
        CurrentStyleRunProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) new Vanish()
        });
      // An empty colour string means unset.
      if (TextFormat.FontColour != "")
      {
        Color color = new Color();
        color.Val = (StringValue) TextFormat.FontColour;
        CurrentStyleRunProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) color
        });
      }
      if (TextFormat.FontSize != 0.0)
      {
        FontSize fontSize = new FontSize();
        fontSize.Val = (StringValue) (TextFormat.FontSize * 2.0).ToString();
        CurrentStyleRunProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) fontSize
        });
      }
      // Underline is written whenever UnderLine has a value, true or false. UnderLineStyle gives
      // the kind, and UnderLineColour is added when it is not empty.
      if (!TextFormat.UnderLine.HasValue)
        return;
      Underline underline = new Underline();
      underline.Val = (EnumValue<UnderlineValues>) TextFormat.UnderLineStyle;
      if (TextFormat.UnderLineColour != "")
        underline.Color = (StringValue) TextFormat.UnderLineColour;
      CurrentStyleRunProperties.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) underline
      });
    }

    /// <summary>
    /// Writes a run's formatting, taking each value from the run. For font, bold, italics, colour
    /// and size, the paragraph's value is used when the run leaves it unset. Hidden, highlight and
    /// underline come from the run only.
    /// </summary>
    private void AddFormatting(RunProperties CurrentRunProperties, Run CurrentRun, Paragraph SecondaryFormat)
    {
      if (CurrentRun.FontName != null)
      {
        RunFonts runFonts = new RunFonts();
        runFonts.Ascii = (StringValue) CurrentRun.FontName;
        CurrentRunProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) runFonts
        });
      }
      else if (SecondaryFormat.FontName != null)
      {
        RunFonts runFonts = new RunFonts();
        runFonts.Ascii = (StringValue) SecondaryFormat.FontName;
        CurrentRunProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) runFonts
        });
      }
      bool? runBold = CurrentRun.Bold;
      if (runBold.HasValue)
      {
        if (runBold.Value)
        {
          CurrentRunProperties.Append(new OpenXmlElement[1]
          {
            (OpenXmlElement) new Bold()
          });
        }
        else
        {
          Bold boldOff = new Bold();
          boldOff.Val = (OnOffValue) false;
          CurrentRunProperties.Append(new OpenXmlElement[1]
          {
            (OpenXmlElement) boldOff
          });
        }
      }
      else
      {
        // The paragraph fallback adds bold only when the paragraph says true. A paragraph value of
        // false writes nothing, unlike a run value of false, which writes val false.
        bool? paragraphBold = SecondaryFormat.Bold;
        if (paragraphBold.HasValue && paragraphBold.Value)
          CurrentRunProperties.Append(new OpenXmlElement[1]
          {
            (OpenXmlElement) new Bold()
          });
      }
      bool? runItalics = CurrentRun.Italics;
      if (runItalics.HasValue)
      {
        if (runItalics.Value)
        {
          CurrentRunProperties.Append(new OpenXmlElement[1]
          {
            (OpenXmlElement) new Italic()
          });
        }
        else
        {
          Italic italicOff = new Italic();
          italicOff.Val = (OnOffValue) false;
          CurrentRunProperties.Append(new OpenXmlElement[1]
          {
            (OpenXmlElement) italicOff
          });
        }
      }
      else
      {
        bool? paragraphItalics = SecondaryFormat.Italics;
        if (paragraphItalics.HasValue && paragraphItalics.Value)
          CurrentRunProperties.Append(new OpenXmlElement[1]
          {
            (OpenXmlElement) new Italic()
          });
      }
      // Hidden has no paragraph fallback and is written only when true.
      bool? hidden = CurrentRun.Hidden;
      if (hidden.HasValue && hidden.Value)
        CurrentRunProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) new Vanish()
        });
      if (CurrentRun.FontColour != "")
      {
        Color color = new Color();
        color.Val = (StringValue) CurrentRun.FontColour;
        CurrentRunProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) color
        });
      }
      else if (SecondaryFormat.FontColour != "")
      {
        Color color = new Color();
        color.Val = (StringValue) SecondaryFormat.FontColour;
        CurrentRunProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) color
        });
      }
      // Size goes into both sz and szCs, so complex-script text gets the same size; for example,
      // 12 gives "24" for both.
      if (CurrentRun.FontSize != 0.0)
      {
        FontSize fontSize = new FontSize();
        fontSize.Val = (StringValue) (CurrentRun.FontSize * 2.0).ToString();
        CurrentRunProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) fontSize
        });
        FontSizeComplexScript fontSizeComplexScript = new FontSizeComplexScript();
        fontSizeComplexScript.Val = (StringValue) (CurrentRun.FontSize * 2.0).ToString();
        CurrentRunProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) fontSizeComplexScript
        });
      }
      else if (SecondaryFormat.FontSize != 0.0)
      {
        FontSize fontSize = new FontSize();
        fontSize.Val = (StringValue) (SecondaryFormat.FontSize * 2.0).ToString();
        CurrentRunProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) fontSize
        });
        FontSizeComplexScript fontSizeComplexScript = new FontSizeComplexScript();
        fontSizeComplexScript.Val = (StringValue) (SecondaryFormat.FontSize * 2.0).ToString();
        CurrentRunProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) fontSizeComplexScript
        });
      }
      // None means no highlight, so nothing is written.
      if (CurrentRun.HighLight != HighlightColorValues.None)
      {
        Highlight highlight = new Highlight();
        highlight.Val = (EnumValue<HighlightColorValues>) CurrentRun.HighLight;
        CurrentRunProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) highlight
        });
      }
      // Underline has no paragraph fallback.
      if (CurrentRun.UnderLine.HasValue)
      {
        Underline underline = new Underline();
        underline.Val = (EnumValue<UnderlineValues>) CurrentRun.UnderLineStyle;
        if (CurrentRun.UnderLineColour != "")
          underline.Color = (StringValue) CurrentRun.UnderLineColour;
        CurrentRunProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) underline
        });
      }
    }

    /// <summary>
    /// Builds the inline drawing that shows an image saved by SaveImage. It sets the extent from
    /// the output size, an effect extent for the border, a docPr with a fresh number, and the
    /// picture from CreatePicture. Callers run SaveImage first, since it sets the size and the
    /// image id that CreatePicture embeds.
    /// </summary>
    private DocumentFormat.OpenXml.Wordprocessing.Drawing CreateDrawing(Image img)
    {
      // Advancing the shared counter and then reading IdCount gives this drawing a number the
      // counter has not handed out before. For example, with IdCount at 7 the call makes it 8, and
      // the drawing id is 8.
      Document.GetNextId();
      uint drawingId = (uint) Document.IdCount;
      DocumentFormat.OpenXml.Drawing.Wordprocessing.EffectExtent effectExtent = new DocumentFormat.OpenXml.Drawing.Wordprocessing.EffectExtent();
      // A border colour means a border is drawn, so the effect extent reserves room for it on all
      // four sides.
      if (img.BorderColour != "")
      {
        // Border width in points is converted to EMUs. Example: 1 pt gives 12700 on each edge.
        effectExtent.TopEdge = (Int64Value) (long) Document.pointsToEMUs(img.BorderWidth);
        effectExtent.LeftEdge = (Int64Value) (long) Document.pointsToEMUs(img.BorderWidth);
        effectExtent.BottomEdge = (Int64Value) (long) Document.pointsToEMUs(img.BorderWidth);
        effectExtent.RightEdge = (Int64Value) (long) Document.pointsToEMUs(img.BorderWidth);
      }
      else
      {
        // Without a border, only small bottom and right extents are reserved, converted with the
        // same rounding up.
        effectExtent.TopEdge = (Int64Value) (long) Document.pointsToEMUs(0.0);
        effectExtent.LeftEdge = (Int64Value) (long) Document.pointsToEMUs(0.0);
        effectExtent.BottomEdge = (Int64Value) (long) Document.pointsToEMUs(0.1);
        effectExtent.RightEdge = (Int64Value) (long) Document.pointsToEMUs(0.05);
      }
      DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent extent = new DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent();
      // Cx and Cy are EMUs. The same values are repeated in the picture's transform, so the two
      // must stay equal.
      extent.Cx = (Int64Value) img.OutputWidth;
      extent.Cy = (Int64Value) img.OutputHeight;
      DocumentFormat.OpenXml.Drawing.Wordprocessing.DocProperties docProperties = new DocumentFormat.OpenXml.Drawing.Wordprocessing.DocProperties();
      docProperties.Id = (UInt32Value) drawingId;
      // Every drawing carries this same name; the file name goes into the description.
      docProperties.Name = (StringValue) "Inline MultipleStrings Wrapping Picture";
      docProperties.Description = (StringValue) img.FileName;
      DocumentFormat.OpenXml.Drawing.GraphicFrameLocks graphicFrameLocks = new DocumentFormat.OpenXml.Drawing.GraphicFrameLocks();
      // The frame lock keeps width and height in proportion when the picture is resized in an
      // editor.
      graphicFrameLocks.NoChangeAspect = (BooleanValue) true;
      DocumentFormat.OpenXml.Drawing.GraphicData graphicData = new DocumentFormat.OpenXml.Drawing.GraphicData(new OpenXmlElement[1]
      {
        (OpenXmlElement) this.CreatePicture(img)
      });
      graphicData.Uri = (StringValue) GraphicDataUri;
      DocumentFormat.OpenXml.Drawing.Wordprocessing.Inline inline = new DocumentFormat.OpenXml.Drawing.Wordprocessing.Inline(new OpenXmlElement[5]
      {
        (OpenXmlElement) extent,
        (OpenXmlElement) effectExtent,
        (OpenXmlElement) docProperties,
        (OpenXmlElement) new DocumentFormat.OpenXml.Drawing.Wordprocessing.NonVisualGraphicFrameDrawingProperties(new OpenXmlElement[1]
        {
          (OpenXmlElement) graphicFrameLocks
        }),
        (OpenXmlElement) new DocumentFormat.OpenXml.Drawing.Graphic(new OpenXmlElement[1]
        {
          (OpenXmlElement) graphicData
        })
      });
      // Zero distances keep the surrounding text tight against the inline picture.
      inline.DistanceFromTop = (UInt32Value) 0U;
      inline.DistanceFromBottom = (UInt32Value) 0U;
      inline.DistanceFromLeft = (UInt32Value) 0U;
      inline.DistanceFromRight = (UInt32Value) 0U;
      return new DocumentFormat.OpenXml.Wordprocessing.Drawing(new OpenXmlElement[1]
      {
        (OpenXmlElement) inline
      });
    }

    /// <summary>
    /// Builds the pic:pic element. It holds non-visual properties named after the file, a blip fill
    /// that stretches the image over its frame, and shape properties with the transform, a
    /// rectangle geometry and, when a border colour is set, an outline.
    /// </summary>
    private DocumentFormat.OpenXml.Drawing.Pictures.Picture CreatePicture(Image img)
    {
      DocumentFormat.OpenXml.Drawing.Pictures.NonVisualDrawingProperties drawingProperties = new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualDrawingProperties();
      // The inner picture id is 0 in every picture; the drawing's own number is on docPr.
      drawingProperties.Id = (UInt32Value) 0U;
      drawingProperties.Name = (StringValue) img.FileName;
      DocumentFormat.OpenXml.Drawing.Blip blip = new DocumentFormat.OpenXml.Drawing.Blip();
      // Embed holds the relationship id of the image part, which is the image id SaveImage used
      // when adding the part, so the two must stay the same.
      blip.Embed = (StringValue) img.ImageId;
      DocumentFormat.OpenXml.Drawing.Pictures.Picture picture = new DocumentFormat.OpenXml.Drawing.Pictures.Picture(new OpenXmlElement[2]
      {
        (OpenXmlElement) new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureProperties(new OpenXmlElement[2]
        {
          (OpenXmlElement) drawingProperties,
          (OpenXmlElement) new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureDrawingProperties()
        }),
        (OpenXmlElement) new DocumentFormat.OpenXml.Drawing.Pictures.BlipFill(new OpenXmlElement[2]
        {
          (OpenXmlElement) blip,
          (OpenXmlElement) new DocumentFormat.OpenXml.Drawing.Stretch(new OpenXmlElement[1]
          {
            (OpenXmlElement) new DocumentFormat.OpenXml.Drawing.FillRectangle()
          })
        })
      });
      DocumentFormat.OpenXml.Drawing.Offset offset = new DocumentFormat.OpenXml.Drawing.Offset();
      offset.X = (Int64Value) 0L;
      offset.Y = (Int64Value) 0L;
      DocumentFormat.OpenXml.Drawing.Extents extents = new DocumentFormat.OpenXml.Drawing.Extents();
      extents.Cx = (Int64Value) img.OutputWidth;
      extents.Cy = (Int64Value) img.OutputHeight;
      DocumentFormat.OpenXml.Drawing.PresetGeometry presetGeometry = new DocumentFormat.OpenXml.Drawing.PresetGeometry(new OpenXmlElement[1]
      {
        (OpenXmlElement) new DocumentFormat.OpenXml.Drawing.AdjustValueList()
      });
      presetGeometry.Preset = (EnumValue<DocumentFormat.OpenXml.Drawing.ShapeTypeValues>) DocumentFormat.OpenXml.Drawing.ShapeTypeValues.Rectangle;
      DocumentFormat.OpenXml.Drawing.Pictures.ShapeProperties ThisProperties = new DocumentFormat.OpenXml.Drawing.Pictures.ShapeProperties(new OpenXmlElement[2]
      {
        (OpenXmlElement) new DocumentFormat.OpenXml.Drawing.Transform2D(new OpenXmlElement[2]
        {
          (OpenXmlElement) offset,
          (OpenXmlElement) extents
        }),
        (OpenXmlElement) presetGeometry
      });
      if (img.BorderColour != "")
      {
        DocumentFormat.OpenXml.Drawing.RgbColorModelHex colorModelHex = new DocumentFormat.OpenXml.Drawing.RgbColorModelHex();
        // The colour is given as a hex RGB string such as "FF8000", the form that ColourToHex
        // produces.
        colorModelHex.Val = new HexBinaryValue(img.BorderColour);
        DocumentFormat.OpenXml.Drawing.Outline outline = new DocumentFormat.OpenXml.Drawing.Outline(new OpenXmlElement[1]
        {
          (OpenXmlElement) new DocumentFormat.OpenXml.Drawing.SolidFill(new OpenXmlElement[1]
          {
            (OpenXmlElement) colorModelHex
          })
        });
        // The outline width is the same as the effect extent, so the border fits inside the space
        // reserved for it.
        outline.Width = (Int32Value) (int) Document.pointsToEMUs(img.BorderWidth);
        ThisProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) outline
        });
      }
      picture.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) ThisProperties
      });
      return picture;
    }

    /// <summary>
    /// Records one spanning cell in the merge map and sets the model's ColumnSpan to the width
    /// actually used. Spans are clamped to the table's edge: in a 4-row table, a cell in row 2
    /// asking for RowSpan 5 spans rows 2 and 3. The column span is cut at the first already-marked
    /// position in the starting row.
    /// </summary>
    private void FillMergeMap(Table ThisTable, char[,] MergeMap, int RowIndex, int ColumnIndex, int RowSpan, int ColumnSpan)
    {
      int maxRowsToSpan = ThisTable.Rows.Count - RowIndex;
      this.rowsToSpan = RowSpan >= maxRowsToSpan ? maxRowsToSpan : RowSpan;
      int maxColumnsToSpan = ThisTable.Columns.Count - ColumnIndex;
      this.columnsToSpan = ColumnSpan >= maxColumnsToSpan ? maxColumnsToSpan : ColumnSpan;
      // Only the starting row is checked for earlier marks; later rows of a vertical span are
      // marked whatever they held.
      for (int columnSpanCount = 1; columnSpanCount < this.columnsToSpan; ++columnSpanCount)
      {
        if (MergeMap[RowIndex, ColumnIndex + columnSpanCount] != char.MinValue)
        {
          this.columnsToSpan = columnSpanCount;
          break;
        }
      }
      // Example: in a 3 by 3 table, RowSpan 2 and ColumnSpan 2 at the top left mark (0,0) S, (0,1)
      // I, (1,0) C and (1,1) I, and give cells (0,0) and (1,0) a ColumnSpan of 2.
      if (RowSpan > 1)
      {
        for (int rowSpanCount = 0; rowSpanCount < this.rowsToSpan; ++rowSpanCount)
        {
          MergeMap[RowIndex + rowSpanCount, ColumnIndex] = ROWSPANCONTINUE;
          // Each row's first cell in the span gets the clamped column span, so the continuing
          // cells in later rows write the same gridSpan when CreateWordTable reaches them.
          ThisTable[RowIndex + rowSpanCount][ColumnIndex].ColumnSpan = this.columnsToSpan;
          for (int columnSpanCount = 1; columnSpanCount < this.columnsToSpan; ++columnSpanCount)
            MergeMap[RowIndex + rowSpanCount, ColumnIndex + columnSpanCount] = CELLSPANNEDIGNORE;
        }
        // The top is set to S last, because the loop above marked it C along with the rest.
        MergeMap[RowIndex, ColumnIndex] = ROWSPANSTART;
      }
      else
      {
        // A RowSpan of 1 or less means a horizontal span only.
        MergeMap[RowIndex, ColumnIndex] = COLUMNONLYSPANNED;
        ThisTable[RowIndex][ColumnIndex].ColumnSpan = this.columnsToSpan;
        for (int columnSpanCount = 1; columnSpanCount < this.columnsToSpan; ++columnSpanCount)
          MergeMap[RowIndex, ColumnIndex + columnSpanCount] = CELLSPANNEDIGNORE;
      }
    }

    /// <summary>
    /// Converts a model table into a w:tbl made of table properties, then a grid with one column
    /// per model column, then rows of cells. Spans are tracked in the mergeMap field, which is
    /// reset at the start of each call. Cell contents use the same helpers as body content, so
    /// numbered lists, nested tables and images work inside cells. UniqueId is the container key
    /// passed down to image saving.
    /// </summary>
    public DocumentFormat.OpenXml.Wordprocessing.Table CreateWordTable(Table ThisTable, string UniqueId)
    {
      DocumentFormat.OpenXml.Wordprocessing.Table table = new DocumentFormat.OpenXml.Wordprocessing.Table();
      DocumentFormat.OpenXml.Wordprocessing.Paragraph paragraph = (DocumentFormat.OpenXml.Wordprocessing.Paragraph) null;
      TableCellProperties tableCellProperties = (TableCellProperties) null;
      // Hold the colour and width of the border being built; each side sets both before using
      // them.
      string borderColour = "000000";
      uint borderWidth = 6;
      TableProperties tableProperties = new TableProperties();
      // A width of 0 means automatic, so the width string is "0" with type auto.
      if (ThisTable.Width == 0.0)
      {
        TableWidth tableWidth = new TableWidth();
        tableWidth.Width = (StringValue) ThisTable.Width.ToString();
        tableWidth.Type = (EnumValue<TableWidthUnitValues>) TableWidthUnitValues.Auto;
        tableProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) tableWidth
        });
      }
      else
      {
        TableWidth tableWidth = new TableWidth();
        tableWidth.Width = (StringValue) ThisTable.Width.ToString();
        tableWidth.Type = (EnumValue<TableWidthUnitValues>) ThisTable.WidthType;
        tableProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) tableWidth
        });
      }
      // Left alignment is the default and writes no jc.
      if (ThisTable.Alignment != TableRowAlignmentValues.Left)
      {
        TableJustification tableJustification = new TableJustification();
        tableJustification.Val = (EnumValue<TableRowAlignmentValues>) ThisTable.Alignment;
        tableProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) tableJustification
        });
      }
      // Indentation is written only when non-zero, with its own unit type.
      if (ThisTable.LeftIndentation != 0)
      {
        TableIndentation tableIndentation = new TableIndentation();
        tableIndentation.Width = (Int32Value) ThisTable.LeftIndentation;
        tableIndentation.Type = (EnumValue<TableWidthUnitValues>) ThisTable.LeftIndentationUnits;
        tableProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) tableIndentation
        });
      }
      // Each side with a style other than None gets a border element. An empty colour becomes
      // "000000" and a width of 0 becomes 6. Sizes are in eighths of a point, so 6 is three
      // quarters of a point. A borders element is added even when no side is set.
      TableBorders tableBorders = new TableBorders();
      if (ThisTable.TopBorder != BorderValues.None)
      {
        borderColour = ThisTable.TopBorderColour == "" ? "000000" : ThisTable.TopBorderColour;
        borderWidth = ThisTable.TopBorderWidth == 0U ? 6U : ThisTable.TopBorderWidth;
        TopBorder topBorder = new TopBorder();
        topBorder.Val = (EnumValue<BorderValues>) ThisTable.TopBorder;
        topBorder.Color = (StringValue) borderColour;
        topBorder.Size = (UInt32Value) borderWidth;
        tableBorders.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) topBorder
        });
      }
      if (ThisTable.LeftBorder != BorderValues.None)
      {
        borderColour = ThisTable.LeftBorderColour == "" ? "000000" : ThisTable.LeftBorderColour;
        borderWidth = ThisTable.LeftBorderWidth == 0U ? 6U : ThisTable.LeftBorderWidth;
        StartBorder startBorder = new StartBorder();
        startBorder.Val = (EnumValue<BorderValues>) ThisTable.LeftBorder;
        startBorder.Color = (StringValue) borderColour;
        startBorder.Size = (UInt32Value) borderWidth;
        tableBorders.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) startBorder
        });
      }
      if (ThisTable.BottomBorder != BorderValues.None)
      {
        borderColour = ThisTable.BottomBorderColour == "" ? "000000" : ThisTable.BottomBorderColour;
        borderWidth = ThisTable.BottomBorderWidth == 0U ? 6U : ThisTable.BottomBorderWidth;
        BottomBorder bottomBorder = new BottomBorder();
        bottomBorder.Val = (EnumValue<BorderValues>) ThisTable.BottomBorder;
        bottomBorder.Color = (StringValue) borderColour;
        bottomBorder.Size = (UInt32Value) borderWidth;
        tableBorders.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) bottomBorder
        });
      }
      if (ThisTable.RightBorder != BorderValues.None)
      {
        borderColour = ThisTable.RightBorderColour == "" ? "000000" : ThisTable.RightBorderColour;
        borderWidth = ThisTable.RightBorderWidth == 0U ? 6U : ThisTable.RightBorderWidth;
        EndBorder endBorder = new EndBorder();
        endBorder.Val = (EnumValue<BorderValues>) ThisTable.RightBorder;
        endBorder.Color = (StringValue) borderColour;
        endBorder.Size = (UInt32Value) borderWidth;
        tableBorders.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) endBorder
        });
      }
      if (ThisTable.InsideHorizontalBorder != BorderValues.None)
      {
        borderColour = ThisTable.InsideHorizontalBorderColour == "" ? "000000" : ThisTable.InsideHorizontalBorderColour;
        borderWidth = ThisTable.InsideHorizontalBorderWidth == 0U ? 6U : ThisTable.InsideHorizontalBorderWidth;
        InsideHorizontalBorder horizontalBorder = new InsideHorizontalBorder();
        horizontalBorder.Val = (EnumValue<BorderValues>) ThisTable.InsideHorizontalBorder;
        horizontalBorder.Color = (StringValue) borderColour;
        horizontalBorder.Size = (UInt32Value) borderWidth;
        tableBorders.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) horizontalBorder
        });
      }
      if (ThisTable.InsideVerticalBorder != BorderValues.None)
      {
        borderColour = ThisTable.InsideVerticalBorderColour == "" ? "000000" : ThisTable.InsideVerticalBorderColour;
        borderWidth = ThisTable.InsideVerticalBorderWidth == 0U ? 6U : ThisTable.InsideVerticalBorderWidth;
        InsideVerticalBorder insideVerticalBorder = new InsideVerticalBorder();
        insideVerticalBorder.Val = (EnumValue<BorderValues>) ThisTable.InsideVerticalBorder;
        insideVerticalBorder.Color = (StringValue) borderColour;
        insideVerticalBorder.Size = (UInt32Value) borderWidth;
        tableBorders.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) insideVerticalBorder
        });
      }
      tableProperties.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) tableBorders
      });
      // Autofit is treated as the default and writes no layout element.
      if (ThisTable.TableLayout != TableLayoutValues.Autofit)
      {
        TableLayout tableLayout = new TableLayout();
        tableLayout.Type = (EnumValue<TableLayoutValues>) ThisTable.TableLayout;
        tableProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) tableLayout
        });
      }
      // A cell margin of -1 is not set, so each side is written only when it is 0 or more.
      if (ThisTable.CellTopMargin >= 0 || ThisTable.CellLeftMargin >= 0 || ThisTable.CellBottomMargin >= 0 || ThisTable.CellRightMargin >= 0)
      {
        TableCellMarginDefault cellMarginDefault = new TableCellMarginDefault();
        if (ThisTable.CellTopMargin >= 0)
        {
          TopMargin topMargin = new TopMargin();
          topMargin.Width = (StringValue) ThisTable.CellTopMargin.ToString();
          topMargin.Type = (EnumValue<TableWidthUnitValues>) ThisTable.CellTopMarginUnits;
          cellMarginDefault.Append(new OpenXmlElement[1]
          {
            (OpenXmlElement) topMargin
          });
        }
        if (ThisTable.CellLeftMargin >= 0)
        {
          StartMargin startMargin = new StartMargin();
          startMargin.Width = (StringValue) ThisTable.CellLeftMargin.ToString();
          startMargin.Type = (EnumValue<TableWidthUnitValues>) ThisTable.CellLeftMarginUnits;
          cellMarginDefault.Append(new OpenXmlElement[1]
          {
            (OpenXmlElement) startMargin
          });
        }
        if (ThisTable.CellBottomMargin >= 0)
        {
          BottomMargin bottomMargin = new BottomMargin();
          bottomMargin.Width = (StringValue) ThisTable.CellBottomMargin.ToString();
          bottomMargin.Type = (EnumValue<TableWidthUnitValues>) ThisTable.CellBottomMarginUnits;
          cellMarginDefault.Append(new OpenXmlElement[1]
          {
            (OpenXmlElement) bottomMargin
          });
        }
        if (ThisTable.CellRightMargin >= 0)
        {
          EndMargin endMargin = new EndMargin();
          endMargin.Width = (StringValue) ThisTable.CellRightMargin.ToString();
          endMargin.Type = (EnumValue<TableWidthUnitValues>) ThisTable.CellRightMarginUnits;
          cellMarginDefault.Append(new OpenXmlElement[1]
          {
            (OpenXmlElement) endMargin
          });
        }
        tableProperties.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) cellMarginDefault
        });
      }
      // First and last row and column formatting are switched off. The no-band flags are false, so
      // banding is not suppressed.
      TableLook tableLook = new TableLook();
      tableLook.FirstRow = new OnOffValue(false);
      tableLook.LastRow = new OnOffValue(false);
      tableLook.FirstColumn = new OnOffValue(false);
      tableLook.LastColumn = new OnOffValue(false);
      tableLook.NoHorizontalBand = new OnOffValue(false);
      tableLook.NoVerticalBand = new OnOffValue(false);
      tableProperties.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) tableLook
      });
      table.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) tableProperties
      });
      // Grid widths are in dxa. Fixed widths are summed and unset ones counted before any grid
      // column is written, because the default width depends on both.
      TableGrid tableGrid = new TableGrid();
      uint columnsWidth = 0;
      int unsetColumns = 0;
      for (int index = 0; index < ThisTable.Columns.Count; ++index)
      {
        columnsWidth += ThisTable.Columns[index].Width;
        if (ThisTable.Columns[index].Width == 0U)
          ++unsetColumns;
      }
      // Columns without a width share what is left of the page width evenly among themselves,
      // rounded down. Example: page 12240, fixed widths 4000, 2 of 4 columns unset gives 4120 each.
      double defaultColumnWidth = Math.Floor(((double) (uint) this.PageWidth - (double) columnsWidth) / (double) unsetColumns);
      // Each model column becomes one grid column, in order.
      foreach (Column column in ThisTable.Columns)
      {
        GridColumn gridColumn = new GridColumn();
        if (column.Width == 0U)
          gridColumn.Width = (StringValue) defaultColumnWidth.ToString();
        else
          gridColumn.Width = (StringValue) column.Width.ToString();
        tableGrid.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) gridColumn
        });
      }
      table.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) tableGrid
      });
      TableRow tableRow = (TableRow) null;
      DocumentFormat.OpenXml.Wordprocessing.TableCell tableCell = (DocumentFormat.OpenXml.Wordprocessing.TableCell) null;
      // Each table starts with no spans recorded.
      this.mergeMap = (char[,]) null;
      Row row = (Row) null;
      for (int rowIndex = 0; rowIndex < ThisTable.Rows.Count; ++rowIndex)
      {
        row = ThisTable[rowIndex];
        tableRow = new TableRow();
        // The cell index doubles as the grid column index in the merge map and in the Columns
        // list. Each row is therefore expected to list one cell per column, including cells
        // covered by spans.
        for (int cellIndex = 0; cellIndex < row.Cells.Count; ++cellIndex)
        {
          Cell cell = row.Cells[cellIndex];
          tableCell = new DocumentFormat.OpenXml.Wordprocessing.TableCell();
          tableCellProperties = new TableCellProperties();
          TableCellWidth tableCellWidth = new TableCellWidth();
          // The cell's own width wins, then the column's width as dxa, then the shared default
          // width.
          if (cell.Width != 0.0)
          {
            tableCellWidth.Width = (StringValue) cell.Width.ToString();
            tableCellWidth.Type = (EnumValue<TableWidthUnitValues>) cell.WidthType;
          }
          else if (ThisTable.Columns[cellIndex].Width != 0U)
          {
            tableCellWidth.Width = (StringValue) ThisTable.Columns[cellIndex].Width.ToString();
            tableCellWidth.Type = (EnumValue<TableWidthUnitValues>) TableWidthUnitValues.Dxa;
          }
          else
          {
            tableCellWidth.Width = (StringValue) defaultColumnWidth.ToString();
            tableCellWidth.Type = (EnumValue<TableWidthUnitValues>) TableWidthUnitValues.Dxa;
          }
          tableCellProperties.Append(new OpenXmlElement[1]
          {
            (OpenXmlElement) tableCellWidth
          });
          // Only cells asking for a span can start one, and the merge map is created on the first
          // such cell.
          if (cell.RowSpan > 1 || cell.ColumnSpan > 1)
          {
            // A position already marked belongs to an earlier span and is not measured again, even
            // if its model cell asks for a span.
            if (this.mergeMap == null || this.mergeMap[rowIndex, cellIndex] == char.MinValue)
            {
              if (this.mergeMap == null)
                this.mergeMap = new char[ThisTable.Rows.Count, ThisTable.Columns.Count];
              this.FillMergeMap(ThisTable, this.mergeMap, rowIndex, cellIndex, cell.RowSpan, cell.ColumnSpan);
            }
          }
          // Once a map exists, every later cell of this table is checked against it.
          if (this.mergeMap != null)
          {
            // Positions covered by a span produce no w:tc at all, so the row has fewer cells than
            // the grid and their content is not written.
            if (this.mergeMap[rowIndex, cellIndex] == CELLSPANNEDIGNORE)
              continue;
            // The top cell of a vertical merge starts the merge and also carries the column span.
            if (this.mergeMap[rowIndex, cellIndex] == ROWSPANSTART)
            {
              if (cell.ColumnSpan > 1)
                tableCellProperties.Append(new OpenXmlElement[1]
                {
                  (OpenXmlElement) new GridSpan()
                  {
                    Val = (Int32Value) cell.ColumnSpan
                  }
                });
              VerticalMerge verticalMerge = new VerticalMerge();
              verticalMerge.Val = (EnumValue<MergedCellValues>) MergedCellValues.Restart;
              tableCellProperties.Append(new OpenXmlElement[1]
              {
                (OpenXmlElement) verticalMerge
              });
            }
            else if (this.mergeMap[rowIndex, cellIndex] == ROWSPANCONTINUE)
            {
              if (cell.ColumnSpan > 1)
                tableCellProperties.Append(new OpenXmlElement[1]
                {
                  (OpenXmlElement) new GridSpan()
                  {
                    Val = (Int32Value) cell.ColumnSpan
                  }
                });
              // A vMerge with no val continues the merge from the cell above.
              tableCellProperties.Append(new OpenXmlElement[1]
              {
                (OpenXmlElement) new VerticalMerge()
              });
            }
            else if (this.mergeMap[rowIndex, cellIndex] == COLUMNONLYSPANNED)
            {
              // A horizontal-only span writes gridSpan with the possibly clamped ColumnSpan that
              // FillMergeMap stored.
              tableCellProperties.Append(new OpenXmlElement[1]
              {
                (OpenXmlElement) new GridSpan()
                {
                  Val = (Int32Value) cell.ColumnSpan
                }
              });
            }
          }
          // Shading uses a clear pattern with auto colour, so only the fill colour shows.
          if (cell.BackgroundColour != "")
          {
            Shading shading = new Shading();
            shading.Val = (EnumValue<ShadingPatternValues>) ShadingPatternValues.Clear;
            shading.Color = (StringValue) "auto";
            shading.Fill = (StringValue) cell.BackgroundColour;
            tableCellProperties.Append(new OpenXmlElement[1]
            {
              (OpenXmlElement) shading
            });
          }
          // Top is the default and writes no vAlign.
          if (cell.VerticalAlignment != TableVerticalAlignmentValues.Top)
          {
            TableCellVerticalAlignment verticalAlignment = new TableCellVerticalAlignment();
            verticalAlignment.Val = (EnumValue<TableVerticalAlignmentValues>) cell.VerticalAlignment;
            tableCellProperties.Append(new OpenXmlElement[1]
            {
              (OpenXmlElement) verticalAlignment
            });
          }
          tableCell.Append(new OpenXmlElement[1]
          {
            (OpenXmlElement) tableCellProperties
          });
          // A cell with no contents still gets an empty paragraph, since a table cell must hold at
          // least one paragraph.
          if (cell.Contents.Count == 0)
          {
            paragraph = new DocumentFormat.OpenXml.Wordprocessing.Paragraph();
            tableCell.Append(new OpenXmlElement[1]
            {
              (OpenXmlElement) paragraph
            });
          }
          else
          {
            // Contents are converted in order, and each kind appends one or more blocks to the
            // cell.
            for (int contentIndex = 0; contentIndex < cell.Contents.Count; ++contentIndex)
            {
              CellContent content = cell.Contents[contentIndex];
              switch (content.ContentType)
              {
                case enumCellContentType.Paragraph:
                  paragraph = this.CreateWordParagraph(content.Paragraph, UniqueId);
                  tableCell.Append(new OpenXmlElement[1]
                  {
                    (OpenXmlElement) paragraph
                  });
                  continue;
                case enumCellContentType.NumberedList:
                  this.SaveNumberedListFormat(content.NumberedList);
                  foreach (Paragraph listOfParagraph in content.NumberedList.listOfParagraphs)
                  {
                    // As in the body, the numbering goes through w_numPr, so AddFormatting puts
                    // it in its place in the paragraph properties.
                    this.w_numPr = new NumberingProperties(new OpenXmlElement[2]
                    {
                      (OpenXmlElement) new NumberingLevelReference()
                      {
                        Val = (Int32Value) 0
                      },
                      (OpenXmlElement) new NumberingId()
                      {
                        Val = (Int32Value) (content.NumberedList.LevelId + 1)
                      }
                    });
                    DocumentFormat.OpenXml.Wordprocessing.Paragraph listParagraph = this.CreateWordParagraph(listOfParagraph, UniqueId);
                    tableCell.Append(new OpenXmlElement[1]
                    {
                      (OpenXmlElement) listParagraph
                    });
                  }
                  this.w_numPr = (NumberingProperties) null;
                  continue;
                case enumCellContentType.Table:
                  // The nested table builds its own merge map, so this table's map is put back
                  // after it.
                  char[,] outerMergeMap = this.mergeMap;
                  DocumentFormat.OpenXml.Wordprocessing.Table innerTable = this.CreateWordTable(content.Table, UniqueId);
                  this.mergeMap = outerMergeMap;
                  tableCell.Append(new OpenXmlElement[1]
                  {
                    (OpenXmlElement) innerTable
                  });
                  // A cell that ends with a table gets a trailing empty paragraph, since Word
                  // expects a paragraph as the last element of a cell.
                  if (contentIndex == cell.Contents.Count - 1)
                  {
                    paragraph = new DocumentFormat.OpenXml.Wordprocessing.Paragraph();
                    tableCell.Append(new OpenXmlElement[1]
                    {
                      (OpenXmlElement) paragraph
                    });
                  }
                  continue;
                case enumCellContentType.Image:
                  // An image already marked in error writes its message instead of a picture.
                  if (content.Image.Errors)
                  {
                    paragraph = new DocumentFormat.OpenXml.Wordprocessing.Paragraph(new OpenXmlElement[1]
                    {
                      (OpenXmlElement) new DocumentFormat.OpenXml.Wordprocessing.Run(new OpenXmlElement[1]
                      {
                        (OpenXmlElement) new DocumentFormat.OpenXml.Wordprocessing.Text(content.Image.ErrorMessage)
                      })
                    });
                    tableCell.Append(new OpenXmlElement[1]
                    {
                      (OpenXmlElement) paragraph
                    });
                    continue;
                  }
                  Image img = content.Image;
                  DocumentFormat.OpenXml.Wordprocessing.Run imageRun = (DocumentFormat.OpenXml.Wordprocessing.Run) null;
                  // Stored once for each container (body, header or footer), as SaveImage keys it.
                  if (!this.imageInPart.ContainsKey(img.ImageId + UniqueId))
                  {
                    this.SaveImage(img, UniqueId);
                    // If the save just failed, the message is written with an "Image error: "
                    // prefix. A repeat of an image already saved in this container skips SaveImage
                    // and reuses its part and size.
                    if (img.Errors)
                      imageRun = new DocumentFormat.OpenXml.Wordprocessing.Run(new OpenXmlElement[1]
                      {
                        (OpenXmlElement) new DocumentFormat.OpenXml.Wordprocessing.Text("Image error: " + img.ErrorMessage)
                      });
                    else
                      imageRun = new DocumentFormat.OpenXml.Wordprocessing.Run(new OpenXmlElement[1]
                      {
                        (OpenXmlElement) this.CreateDrawing(img)
                      });
                  }
                  else
                    imageRun = new DocumentFormat.OpenXml.Wordprocessing.Run(new OpenXmlElement[1]
                    {
                      (OpenXmlElement) this.CreateDrawing(img)
                    });
                  paragraph = new DocumentFormat.OpenXml.Wordprocessing.Paragraph();
                  paragraph.Append(new OpenXmlElement[1]
                  {
                    (OpenXmlElement) imageRun
                  });
                  tableCell.Append(new OpenXmlElement[1]
                  {
                    (OpenXmlElement) paragraph
                  });
                  continue;
              }
              // A content kind not handled above adds an empty paragraph.
              paragraph = new DocumentFormat.OpenXml.Wordprocessing.Paragraph();
              tableCell.Append(new OpenXmlElement[1]
              {
                (OpenXmlElement) paragraph
              });
            }
          }
          tableRow.Append(new OpenXmlElement[1]
          {
            (OpenXmlElement) tableCell
          });
        }
        table.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) tableRow
        });
      }
      return table;
    }

    /// <summary>
    /// Writes everything to the package; the saved flag makes later calls return immediately.
    /// </summary>
    public void Save()
    {
      if (this.saved)
        return;
      // Page size, margins and the title page flag are appended after the header and footer
      // references already there, the order the section schema needs. Headers and footers must
      // therefore be appended before Save.
      this.AddSectionProperties((BaseSectionFormatting) this, this.documentSectionProperties);
      // Numbering is only written when a list was saved. Abstract definitions go in before the
      // instances, and instance AbstractNumberId + 1 points to its abstract definition.
      if (this.w_numbering != null)
      {
        foreach (AbstractNum abstractNum in this.abstractNumberList)
          this.w_numbering.Append(new OpenXmlElement[1]
          {
            (OpenXmlElement) abstractNum
          });
        // Example: a list with LevelId 3 has abstract id 3 and gets an instance with numId 4, the
        // value its paragraphs reference. Two lists with the same LevelId yield two definitions
        // and two instances that share those ids.
        for (int index = 0; index < this.abstractNumberList.Count; ++index)
        {
          int abstractId = (int) this.abstractNumberList[index].AbstractNumberId;
          NumberingInstance numberingInstance = new NumberingInstance(new OpenXmlElement[1]
          {
            (OpenXmlElement) new AbstractNumId()
            {
              Val = new Int32Value(abstractId)
            }
          });
          numberingInstance.NumberID = new Int32Value(abstractId + 1);
          this.w_numbering.Append(new OpenXmlElement[1]
          {
            (OpenXmlElement) numberingInstance
          });
        }
        // The numbering part was created by the first SaveNumberedListFormat call, so it exists
        // whenever w_numbering does.
        this.w_numbering.Save(this.numberingDefinitionPart);
      }
      // The section properties go in as the body's last child, after all paragraphs and tables.
      this.CurrentBody.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) this.documentSectionProperties
      });
      // A new settings part is added during this single Save. The default tab stop of 720
      // twentieths of a point is half an inch.
      this.documentSettingsPart = this.mainPart.AddNewPart<DocumentSettingsPart>();
      this.documentSetting = new Settings();
      DefaultTabStop defaultTabStop = new DefaultTabStop();
      defaultTabStop.Val = (Int16Value) (short) 720;
      this.documentSetting.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) defaultTabStop
      });
      // Present only if the six-argument Append was given an even-page header or footer. Without
      // it, Default references serve even pages too.
      if (this.w_evenAndOddHeaders != null)
        this.documentSetting.Append(new OpenXmlElement[1]
        {
          (OpenXmlElement) this.w_evenAndOddHeaders
        });
      this.documentSetting.Save(this.documentSettingsPart);
      this.mainPart.Document.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) this.CurrentBody
      });
      // Serialises the main document part after the body is attached; the other parts were saved
      // by their own Save calls.
      this.mainPart.Document.Save();
      this.saved = true;
    }

    /// <summary>
    /// Saves first when Autosave is set and no save has happened, closes the package once, then
    /// hands over to Dispose unless disposal has already happened.
    /// </summary>
    public void Close()
    {
      if (this.Autosave && !this.saved)
        this.Save();
      if (!this.closed)
        this.document.Close();
      this.closed = true;
      // Dispose calls Close only while the document is not closed, so the flag set above ends the
      // mutual calls.
      if (this.disposed)
        return;
      this.Dispose();
    }

    /// <summary>
    /// Saves an image into the main part under the body container key, setting its id and size. For
    /// an image already saved in the body, the bytes are written again into its existing part.
    /// </summary>
    public void SaveImage(Image ThisImage)
    {
      this.SaveImage(ThisImage, UNIQUEID);
    }

    /// <summary>
    /// Finds or creates the image part for this container, then reads the picture from its file or
    /// byte array. It works out the size in EMUs from pixels and resolution and writes the raw
    /// bytes into the part. On a file read or decode failure it records the message on the image
    /// and returns without writing bytes.
    /// </summary>
    private void SaveImage(Image ThisImage, string UniqueId)
    {
      byte[] byteArray = (byte[]) null;
      System.Drawing.Bitmap Bitmap = (System.Drawing.Bitmap) null;
      OpenXmlPart existingPart;
      // An image with no id gets the next shared id, which also becomes the relationship id of its
      // part and the blip's embed id.
      if (ThisImage.ImageId == null || ThisImage.ImageId == "")
        ThisImage.SetId(Document.GetNextId());
      string imageId = ThisImage.ImageId;
      // In a header or footer, the image part hangs off that part so its relationship id resolves
      // there; otherwise it hangs off the main part.
      if (this.currentHeaderOrFooterPart != null)
      {
        // The key joins the image id with the container id, so the same image gets one part per
        // container; a repeated image is written again into the part it already has.
        if (!this.imageInPart.ContainsKey(imageId + UniqueId))
        {
          this.imagePart = this.currentHeaderOrFooterPart.AddNewPart<ImagePart>("image/jpeg", imageId);
          this.imageInPart.Add(imageId + UniqueId, 0);
        }
        else if (this.currentHeaderOrFooterPart.TryGetPartById(imageId, out existingPart))
          this.imagePart = (ImagePart) existingPart;
      }
      else if (!this.imageInPart.ContainsKey(imageId + UniqueId))
      {
        this.imagePart = this.mainPart.AddNewPart<ImagePart>("image/jpeg", imageId);
        this.imageInPart.Add(imageId + UniqueId, 0);
      }
      else if (this.mainPart.TryGetPartById(imageId, out existingPart))
        this.imagePart = (ImagePart) existingPart;
      // With no byte array the file is read, and any failure in opening, reading or decoding it is
      // caught.
      if (ThisImage.ImageArray == null)
      {
        try
        {
          using (FileStream fileStream = File.OpenRead(ThisImage.FileName))
          {
            byteArray = new byte[fileStream.Length];
            // The position is reset so that the Bitmap decodes from the start of the same stream
            // the bytes were read from.
            fileStream.Read(byteArray, 0, byteArray.Length);
            fileStream.Position = 0L;
            Bitmap = new System.Drawing.Bitmap((Stream) fileStream);
          }
        }
        catch (Exception ex)
        {
          ThisImage.Errors = true;
          ThisImage.ErrorMessage = ex.Message;
          return;
        }
      }
      else
      {
        // The byte array path has no catch, so an array the Bitmap cannot decode throws to the
        // caller instead of setting Errors.
        MemoryStream memoryStream = new MemoryStream(ThisImage.ImageArray);
        byteArray = new byte[ThisImage.ImageArray.Length];
        memoryStream.Read(byteArray, 0, ThisImage.ImageArray.Length);
        memoryStream.Position = 0L;
        Bitmap = new System.Drawing.Bitmap((Stream) memoryStream);
      }
      // Size in EMUs is pixels divided by DPI times 914400. Example: 960 px at 96 DPI gives
      // 9144000, which is 10 inches. A picture that states no resolution reports 0 under
      // libgdiplus, where Windows' GDI+ takes 96 DPI; 96 is taken here too.
      float verticalResolution = (double) Bitmap.VerticalResolution == 0.0 ? 96f : Bitmap.VerticalResolution;
      float horizontalResolution = (double) Bitmap.HorizontalResolution == 0.0 ? 96f : Bitmap.HorizontalResolution;
      // Height is passed first and width second.
      ThisImage.SetHeightAndWidth((long) ((float) Bitmap.Height / verticalResolution * (float) InchToEmus), (long) ((float) Bitmap.Width / horizontalResolution * (float) InchToEmus));
      Bitmap.Dispose();
      // The raw bytes are written unchanged; the Bitmap serves only to measure the picture.
      using (BinaryWriter binaryWriter = new BinaryWriter(this.imagePart.GetStream()))
      {
        binaryWriter.Write(byteArray);
        binaryWriter.Flush();
      }
    }

    /// <summary>
    /// Pre-increments the shared counter and adds the prefix: with IdCount at 1, the call returns
    /// "tId2" and leaves IdCount at 2.
    /// </summary>
    public static string GetNextId()
    {
      return Document.ID + (object) (Document.IdCount = Document.IdCount + 1);
    }

    /// <summary>
    /// Returns the id for the counter's current value without advancing it.
    /// </summary>
    private string GetCurrentId()
    {
      return Document.ID + (object) Document.IdCount;
    }

    /// <summary>
    /// Increments the shared hex seed and formats it in uppercase hexadecimal with at least two
    /// digits.
    /// </summary>
    private string GetNextHexId()
    {
      return (Document.hexCount = Document.hexCount + 1).ToString("X2");
    }

    /// <summary>
    /// The point helpers round up to a whole unit: pointsToDxa(10.5) is 210 and pointsToEMUs(1.5)
    /// is 19050.
    /// </summary>
    public static uint pointsToDxa(double Value)
    {
      return (uint) Math.Ceiling(Value * PointToDxa);
    }

    public static uint pointsToEMUs(double Value)
    {
      return (uint) Math.Ceiling(Value * PointToEmus);
    }

    /// <summary>
    /// inchsToDxa(1) is 1440 and inchsToEMUs(0.5) is 457200; fractional results are rounded up.
    /// </summary>
    public static uint inchsToDxa(double Value)
    {
      return (uint) Math.Ceiling(Value * InchToDxa);
    }

    public static uint inchsToEMUs(double Value)
    {
      return (uint) Math.Ceiling(Value * InchToEmus);
    }

    /// <summary>
    /// Unlike the other helpers, this one rounds to the nearest whole unit: cmsToDxa(2.54) computes
    /// 1440.18, which gives 1440.
    /// </summary>
    public static uint cmsToDxa(double Value)
    {
      return (uint) Math.Round(Value * CMtoDxa);
    }

    /// <summary>
    /// Rounds up, so cmsToEMUs(1) is 360000.
    /// </summary>
    public static uint cmsToEMUs(double Value)
    {
      return (uint) Math.Ceiling(Value * CMtoEmus);
    }

    /// <summary>
    /// Builds a six-digit uppercase RGB string and drops alpha; R 255, G 128, B 0 gives "FF8000".
    /// </summary>
    public static string ColourToHex(System.Drawing.Color Colour)
    {
      return Colour.R.ToString("X2") + Colour.G.ToString("X2") + Colour.B.ToString("X2");
    }

    /// <summary>
    /// Fills a header or footer root with paragraphs, numbered lists and tables from
    /// HeaderOrFooter, passing its UniqueId as the container key. It runs while
    /// currentHeaderOrFooterPart names the target part, so images inside it are stored in that
    /// part. Other content kinds are skipped.
    /// </summary>
    private void AddHeaderFooterContent(BaseHeaderFooter HeaderOrFooter, OpenXmlPartRootElement XmlHeaderOrFooter, Document ThisDocument)
    {
      foreach (HeaderFooterContent content in HeaderOrFooter.Contents)
      {
        switch (content.ContentType)
        {
          case enumHeaderFooterContentType.Paragraph:
            // Paragraphs here use the header or footer's UniqueId, so an image in them gets its
            // own part in this header or footer.
            DocumentFormat.OpenXml.Wordprocessing.Paragraph paragraph = ThisDocument.CreateWordParagraph(content.Paragraph, HeaderOrFooter.UniqueId);
            XmlHeaderOrFooter.Append(new OpenXmlElement[1]
            {
              (OpenXmlElement) paragraph
            });
            continue;
          case enumHeaderFooterContentType.NumberedList:
            ThisDocument.SaveNumberedListFormat(content.NumberedList);
            foreach (Paragraph listOfParagraph in content.NumberedList.listOfParagraphs)
            {
              NumberingLevelReference levelReference = new NumberingLevelReference();
              levelReference.Val = (Int32Value) 0;
              NumberingId numberingId = new NumberingId();
              numberingId.Val = (Int32Value) (content.NumberedList.LevelId + 1);
              // Through w_numPr, as in the body, so AddFormatting puts the numbering in its place.
              ThisDocument.w_numPr = new NumberingProperties(new OpenXmlElement[2]
              {
                (OpenXmlElement) levelReference,
                (OpenXmlElement) numberingId
              });
              DocumentFormat.OpenXml.Wordprocessing.Paragraph listParagraph = ThisDocument.CreateWordParagraph(listOfParagraph, HeaderOrFooter.UniqueId);
              XmlHeaderOrFooter.Append(new OpenXmlElement[1]
              {
                (OpenXmlElement) listParagraph
              });
            }
            ThisDocument.w_numPr = (NumberingProperties) null;
            continue;
          case enumHeaderFooterContentType.Table:
            // Tables here go through the same builder and the shared mergeMap as body tables.
            DocumentFormat.OpenXml.Wordprocessing.Table table = ThisDocument.CreateWordTable(content.Table, HeaderOrFooter.UniqueId);
            XmlHeaderOrFooter.Append(new OpenXmlElement[1]
            {
              (OpenXmlElement) table
            });
            continue;
          default:
            continue;
        }
      }
    }

    /// <summary>
    /// Appends page size, page margins and, when set, the title page flag to XmlSection, in that
    /// schema order. Values are copied as the section formatting stores them, without unit
    /// conversion.
    /// </summary>
    private void AddSectionProperties(BaseSectionFormatting Section, SectionProperties XmlSection)
    {
      PageSize pageSize = new PageSize();
      pageSize.Width = Section.PageWidth;
      pageSize.Height = Section.PageHeight;
      // The model orientation is cast numerically to the SDK's values, so both enumerations must
      // keep the same member order.
      pageSize.Orient = (EnumValue<PageOrientationValues>) (PageOrientationValues) Section.PageOrientation;
      XmlSection.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) pageSize
      });
      PageMargin pageMargin = new PageMargin();
      // Top and bottom margins are signed in the schema, while left, right, header and footer
      // margins are unsigned, hence the different casts.
      pageMargin.Top = (Int32Value) (int) Section.TopMargin;
      pageMargin.Bottom = (Int32Value) (int) Section.BottomMargin;
      pageMargin.Left = (UInt32Value) Section.LeftMargin;
      pageMargin.Right = (UInt32Value) Section.RightMargin;
      pageMargin.Header = (UInt32Value) Section.HeaderMargin;
      pageMargin.Footer = (UInt32Value) Section.FooterMargin;
      XmlSection.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) pageMargin
      });
      // The flag was set by a header/footer Append call with a first-page part; without it, First
      // references are ignored.
      if (this.w_titlePg == null)
        return;
      XmlSection.Append(new OpenXmlElement[1]
      {
        (OpenXmlElement) this.w_titlePg
      });
    }
  }
}
