using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

// The library's id counters are static, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Norrivo.Tests
{
    /// <summary>
    /// Shared by both libraries' tests: paths in a temporary folder, reading a saved document back,
    /// and pictures drawn with System.Drawing.
    /// </summary>
    public static class TestFiles
    {
        static readonly string Folder = Directory.CreateTempSubdirectory("norrivo-tests-").FullName;

        public static string NewPath(string Extension = ".docx")
        {
            return Path.Combine(Folder, Guid.NewGuid().ToString("N") + Extension);
        }

        public static WordprocessingDocument Open(string FileName)
        {
            return WordprocessingDocument.Open(FileName, false);
        }

        public static W.Body Body(WordprocessingDocument Saved)
        {
            return Saved.MainDocumentPart.Document.Body;
        }

        /// <summary>
        /// A PNG of the given size in pixels at 96 dpi, so one pixel is 9525 EMUs; a JPEG when asked,
        /// which System.Drawing writes without a resolution.
        /// </summary>
        public static byte[] Picture(int Width, int Height, ImageFormat Format = null)
        {
            using (Bitmap Drawn = new Bitmap(Width, Height))
            using (MemoryStream Stream = new MemoryStream())
            {
                Drawn.SetResolution(96, 96);
                using (Graphics Canvas = Graphics.FromImage(Drawn))
                {
                    Canvas.Clear(Color.SteelBlue);
                    Canvas.FillEllipse(Brushes.Gold, 0, 0, Width, Height);
                }
                Drawn.Save(Stream, Format ?? ImageFormat.Png);
                return Stream.ToArray();
            }
        }

        public static string PictureFile(int Width, int Height)
        {
            string FileName = NewPath(".png");
            File.WriteAllBytes(FileName, Picture(Width, Height));
            return FileName;
        }

        /// <summary>
        /// The numbering level a list paragraph shows, followed from its numId through the numbering
        /// instance to the abstract definition; throws when any link points at nothing.
        /// </summary>
        public static W.Level ListLevel(WordprocessingDocument Saved, W.Paragraph ListParagraph)
        {
            W.Numbering Numbering = Saved.MainDocumentPart.NumberingDefinitionsPart.Numbering;
            int NumberId = ListParagraph.ParagraphProperties.Descendants<W.NumberingId>().Single().Val.Value;
            W.NumberingInstance Instance = Numbering.Elements<W.NumberingInstance>().Single(Item => Item.NumberID.Value == NumberId);
            int AbstractId = Instance.AbstractNumId.Val.Value;
            return Numbering.Elements<W.AbstractNum>().Single(Item => Item.AbstractNumberId.Value == AbstractId).GetFirstChild<W.Level>();
        }

        /// <summary>
        /// Each header or footer reference as "Type:text of the part it points at", in order.
        /// </summary>
        public static string[] References(WordprocessingDocument Saved, IEnumerable<W.HeaderFooterReferenceType> Refs)
        {
            return Refs.Select(R => R.Type.Value + ":" + Saved.MainDocumentPart.GetPartById(R.Id.Value).RootElement.InnerText).ToArray();
        }
    }
}
