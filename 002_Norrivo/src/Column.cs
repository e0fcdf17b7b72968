/*
 * Holds one unsigned width value for a column.
 */
namespace Norrivo
{
    public class Column
    {
        public uint Width;
    }
}
