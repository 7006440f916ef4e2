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
        // Added for part 008 (GarmeLin.SELDAZO.Common), whose code uses these values.
        Horizontal,
        // Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
        Percentages,
        // Added for part 009 (GarmeLin.GarroTix), whose columns resolver uses this value.
        Equal,
        // Added for part 012 (GarmeLin.ValriRex), whose code uses these values.
        ByResponsiveSizes,
        // Added for part 011 (GarmeLin.RaltaVio), whose code uses these values.
        Not_Fit_Viewport
    }
}
