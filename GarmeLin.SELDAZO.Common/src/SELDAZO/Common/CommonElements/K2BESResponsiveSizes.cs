/*
 * Adds nothing to LanviRaResponsiveSizes; its constructor only calls the base one.
 */
namespace GarmeLin.SELDAZO.Common.CommonElements
{
    public class K2BESResponsiveSizes : LanviRaResponsiveSizes
    {
        public K2BESResponsiveSizes() : base()
        {
        }
    }
}
