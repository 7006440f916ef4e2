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
        Flow
    }
}
