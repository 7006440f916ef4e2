/*
 * Overflow menu positions, with explicit values 0 through 5; Left is 0.
 */
namespace Jalnora.SELDAZO.Common.Entities
{
    public enum OverflowMenuPositionEnum
    {
        Left=0,
        Right=1,
        Start = 2,
        End = 3,
        AfterColumns = 4,
        BeforeColumns = 5
    }
}
