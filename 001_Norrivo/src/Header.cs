/*
 * Gathers the paragraphs, tables and numbered lists that make up a page header into the inherited
 * contents list, each wrapped in a HeaderFooterContent that records its kind. The constructor and
 * Append run the same check. The item is cast to iCellAppend, then its exact runtime type is
 * matched against the three supported classes. Anything else, subclasses included, is dropped
 * silently. Items keep the order of the calls that added them.
 */
using System.Drawing;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office2010.Word;
using DocumentFormat.OpenXml.Office.CustomUI;
using DocumentFormat.OpenXml.Packaging;
using WP = DocumentFormat.OpenXml.Wordprocessing;

namespace Norrivo
{
    public class Header : BaseHeaderFooter
    {
        public Header(params iDocumentAppend[] MultipleItems)
        {
            foreach (iDocumentAppend Item in MultipleItems)
            {
                // An item that does not implement iCellAppend makes this cast throw
                // InvalidCastException; a null item survives the cast but throws on GetType.
                iCellAppend CurrentItem = (iCellAppend)Item;
                if (CurrentItem.GetType() == typeof(Paragraph))
                {
                    HeaderFooterContent NewContent = new HeaderFooterContent((Paragraph)CurrentItem);
                    contents.Add(NewContent);
                }
                else
                {
                    if (CurrentItem.GetType() == typeof(Table))
                    {
                        HeaderFooterContent NewContent = new HeaderFooterContent((Table)CurrentItem);
                        contents.Add(NewContent);
                    }
                    else
                    {
                        if (CurrentItem.GetType() == typeof(NumberedList))
                        {
                            HeaderFooterContent NewContent = new HeaderFooterContent((NumberedList)CurrentItem);
                            contents.Add(NewContent);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds to the items given at construction rather than replacing them; calling it with no
        /// arguments leaves the contents unchanged.
        /// </summary>
        public void Append(params iDocumentAppend[] MultipleItems)
        {
            foreach (iDocumentAppend Item in MultipleItems)
            {
                iCellAppend CurrentItem = (iCellAppend)Item;
                if (CurrentItem.GetType() == typeof(Paragraph))
                {
                    HeaderFooterContent NewContent = new HeaderFooterContent((Paragraph)CurrentItem);
                    contents.Add(NewContent);
                }
                else
                {
                    if (CurrentItem.GetType() == typeof(Table))
                    {
                        HeaderFooterContent NewContent = new HeaderFooterContent((Table)CurrentItem);
                        contents.Add(NewContent);
                    }
                    else
                    {
                        if (CurrentItem.GetType() == typeof(NumberedList))
                        {
                            HeaderFooterContent NewContent = new HeaderFooterContent((NumberedList)CurrentItem);
                            contents.Add(NewContent);
                        }
                    }
                }
            }
        }
    }
}
