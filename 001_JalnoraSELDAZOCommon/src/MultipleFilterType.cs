namespace Jalnora.SELDAZO.Common
{
    /// <summary>
    /// Visual style of a filter that accepts several values.
    /// </summary>
    public enum MultipleFilterType
    {
        MultipleCombo,
        TagsCollection,
        MultipleList,
        // Added for part 008 (GarmeLin.SELDAZO.Common), whose code uses these values.
        AdvancedGrid,
        CheckboxList,
        Tags,
        SelectFewValues
    }
}
