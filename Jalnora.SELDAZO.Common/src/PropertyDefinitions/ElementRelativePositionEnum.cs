/*
 * Lists the positions a layout element can take relative to others, numbered densely from 0
 * through 26 with no gaps, so a new entry added at the end takes 27.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    /// <summary>
    /// The explicit values keep the stored numbers fixed if the entries are reordered.
    /// </summary>
    public enum ElementRelativePositionEnum
    {
        /// <summary>
        /// NewRow is 0, so default(ElementRelativePositionEnum) reads as NewRow.
        /// </summary>
        NewRow=0,
        NewCell=1,
        SameCell=2,
        Above = 3,
        DontHaveRelativePosition = 4,
        FirstInLastElementCell = 5,
        FirstItemInNewCell = 6,
        FirstItemInNewRow = 7,
        New = 8,
        NextRow = 9,
        NextToPrevious = 10,
        None = 11,
        Right = 12,
        Automatic = 13,
        Default = 14,
        InitiateColumn = 15,
        Left = 16,
        NewLine = 17,
        NoSkipLines = 18,
        Null = 19,
        SameLine = 20,
        Side = 21,
        AnotherCell = 22,
        FromSDT = 23,
        FromBAViewSDT = 24,
        FloatLeft = 25,
        FilterToAttribute = 26
    }
}
