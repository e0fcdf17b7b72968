/*
 * Holds the list of header or footer content items; the property returns the list itself, so
 * callers add to it directly.
 */
using System.Collections.Generic;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;

namespace Norrivo
{
    public class BaseHeaderFooter
    {
        protected List<HeaderFooterContent> contents = new List<HeaderFooterContent>();
        public List<HeaderFooterContent> Contents
        {
            get { return contents; }
        }
    }
}
