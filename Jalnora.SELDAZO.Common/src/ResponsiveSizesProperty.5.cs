/*
 * Abstract base for properties that hold a ResponsiveSizes value.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.Common
{
    public abstract class ResponsiveSizesProperty : Property<ResponsiveSizes>
    {
    }
}
