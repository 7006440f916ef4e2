/*
 * Seven column reordering modes, from Yes at 0 through DragAndDrop at 6.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public enum RuntimeColumnReorderValue
    {
        Yes, 
        No,
        FullReordering,
        Never,
        Fixed,
        Disabled,
        DragAndDrop
    }
}
