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
        // Other names of No, under which parts 006 and 008 read "no aggregation".
        False = No,
        None = No,
        NoneAggregation = No,
        NotSet = No
    }
}
