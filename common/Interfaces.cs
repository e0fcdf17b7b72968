namespace Norrivo
{
    /// <summary>
    /// Marker interfaces: they name what a Document, a Cell and a Paragraph take in Append, and
    /// have no members. This one file is compiled into both libraries.
    /// </summary>
    public interface iDocumentAppend
    {
    }

    public interface iCellAppend
    {
    }

    public interface iParagraphAppend
    {
    }
}
