/*
 * Collects the items that make up a page footer into the inherited contents list, wrapping each
 * one as a HeaderFooterContent tagged with its kind. The constructor and the first Append share
 * one dispatch: each item is cast to iCellAppend, and its exact runtime type is compared with
 * Paragraph, Table and NumberedList. Any other type, including a subclass of these three, is
 * passed over without error. The string overload first turns each string into a one-run Paragraph.
 * Items are kept in call order, with constructor items before appended ones.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office2010.Word;
using DocumentFormat.OpenXml.Office.CustomUI;
using DocumentFormat.OpenXml.Packaging;
using WP = DocumentFormat.OpenXml.Wordprocessing;

namespace Norrivo
{
    public class Footer : BaseHeaderFooter
    {
        public Footer(params iDocumentAppend[] MultipleItems)
        {
            foreach (iDocumentAppend Item in MultipleItems)
            {
                // The cast throws InvalidCastException for an item that does not also implement
                // iCellAppend; a null item passes the cast and then throws NullReferenceException
                // on GetType.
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

        /// <summary>
        /// Each string becomes its own paragraph, so Append("a", "b") adds two paragraphs rather
        /// than one paragraph holding both.
        /// </summary>
        public void Append(params string[] MultipleItems)
        {
            foreach (string Item in MultipleItems)
            {
                Paragraph ThisParagraph = new Paragraph(Item);

                HeaderFooterContent NewContent = new HeaderFooterContent(ThisParagraph);
                contents.Add(NewContent);
            }
        }
    }
}
