using System.ComponentModel;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    /// <summary>
    /// The Description text is what the property editors show.
    /// </summary>
    public enum ColumnsContentDistribution
    {
        [Description("Columns (percentages)")]
        ColumnsPercentages,
        Flow,
        Horizontal,
        Percentages,
        // Equal: used by the columns resolver of part 009 (GarmeLin.GarroTix).
        Equal,
        ByResponsiveSizes,
        Not_Fit_Viewport
    }
}
