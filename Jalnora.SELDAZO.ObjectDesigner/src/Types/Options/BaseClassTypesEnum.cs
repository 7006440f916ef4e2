/*
 * Lists the basic layout element classes as a plain enum with no explicit values.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.Types.Options
{
    /// <summary>
    /// Basic layout element classes.
    /// </summary>
    public enum BaseClassTypesEnum
    {
        /// <summary>
        /// Group is 0 and each later member is one higher, so Image is 1; inserting or reordering
        /// members shifts the numbers of all members after that point.
        /// </summary>
        Group,
        Image,
        Attribute,
        Table,
        Grid,
        Section,
        FreeStyleGrid,
        TextBlock,
        Tab,
        Control,
        ControlClass,
        ThemeClass,
        Block,
        ClassPicture,
        DynamicControlDescriptionClassFilter,
        GroupsClasses,
        HyperlinkComponent,
        LabelWebClasses,
        Literal,
        Panel,
        TabControl,
        TextBlockCustom,
        TextblockExternal,
        Variable,
        WebPanel,
        WPGroup
    }
}
