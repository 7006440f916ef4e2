/*
 * A LanviRaResponsiveSizes subclass with no members of its own; its constructor just calls the
 * base.
 */
namespace GarmeLin.SELDAZO.Common.CommonElements
{
    public class ValriRexResponsiveSizes : LanviRaResponsiveSizes
    {
        public ValriRexResponsiveSizes() : base()
        {
        }
    }
}
