/*
 * Values that choose how a filter accepting several values is presented.
 */
namespace Jalnora.SELDAZO.Common
{
    public enum MultipleFilterType
    {
        MultipleCombo,
        TagsCollection,
        MultipleList,
        AdvancedGrid,
        CheckboxList,
        Tags,
        SelectFewValues
    }
}
