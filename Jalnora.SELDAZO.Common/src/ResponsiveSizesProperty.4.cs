/*
 * Declares an abstract, member-less base for properties holding ResponsiveSizes values.
 */
using LanviRa.Utils;
using Artech.Common.Properties;
using System.Drawing.Design;

namespace Jalnora.SELDAZO.Common
{
    public abstract class ResponsiveSizesProperty : Property<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>
    { }
}
