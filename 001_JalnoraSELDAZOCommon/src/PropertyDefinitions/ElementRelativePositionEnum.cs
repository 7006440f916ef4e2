namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    /// <summary>
    /// The explicit values keep the stored numbers fixed if the entries are reordered.
    /// </summary>
    public enum ElementRelativePositionEnum
    {
        NewRow=0,
        NewCell=1,
        SameCell=2
    }
}
