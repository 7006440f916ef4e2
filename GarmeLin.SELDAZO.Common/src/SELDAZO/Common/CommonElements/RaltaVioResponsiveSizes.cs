/*
 * Derives from LanviRaResponsiveSizes with no members beyond a constructor that calls the base.
 */
namespace GarmeLin.SELDAZO.Common.CommonElements
{
    public class RaltaVioResponsiveSizes : LanviRaResponsiveSizes
    {
        public RaltaVioResponsiveSizes() : base()
        {
        }
    }
}
