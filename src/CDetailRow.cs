/*
 * Declares an empty row type with only a parameterless constructor.
 */
namespace LORDETRA
{
    public class CDetailRow
    {
        public CDetailRow() { }
    }
}
