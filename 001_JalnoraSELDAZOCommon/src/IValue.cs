namespace Jalnora.SELDAZO.Common
{
    /// <summary>
    /// Anything that can render itself as a value string.
    /// </summary>
    public interface IValue
    {
        string GetValue();
    }

    /// <summary>
    /// Aggregation shown for a column. No means no aggregation variables are produced.
    /// </summary>
    public enum IncludeAggregation_Enum
    {
        No,
        Sum,
        Average,
        // Added for part 008 (GarmeLin.SELDAZO.Common), whose code uses these values.
        False,
        None,
        // Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
        NoneAggregation,
        NotSet
    }
}
