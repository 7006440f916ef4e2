/*
 * Subclasses the library's ResponsiveSizes without adding members; the constructor only defers to
 * the base.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
    public class LanviRaResponsiveSizes : ResponsiveSizes
    {
        public LanviRaResponsiveSizes() : base()
        {
        }
    }
}
