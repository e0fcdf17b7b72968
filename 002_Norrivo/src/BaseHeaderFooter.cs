/*
 * Holds a list of header or footer content items, which callers edit in place through Contents,
 * and an identifier taken from Document.GetNextId when the object is built.
 */
using System.Collections.Generic;

namespace Norrivo
{
    public class BaseHeaderFooter
    {
        private string uniqueId;
        protected List<HeaderFooterContent> contents = new List<HeaderFooterContent>();

        public List<HeaderFooterContent> Contents
        {
            get { return contents; }
        }

        public string UniqueId
        {
            get { return uniqueId; }
        }

        public BaseHeaderFooter()
        {
            uniqueId = Document.GetNextId();
        }

    }
}
