/*
 * Supplies the vocabulary for design-system configuration as plain values: an enum of style
 * property kinds, a set of fixed CSS corner-radius strings, and an enum of CSS selector kinds.
 */
namespace LanviRa.Utils.DesignSystemCfg
{
    /// <summary>
    /// Members take implicit values in declaration order, from PaddingVertical = 0 to Radius = 36.
    /// Inserting a member mid-list renumbers every later member, including any value stored as an
    /// integer.
    /// </summary>
    public enum CfgPropertyTypes
    {
        PaddingVertical,
        PaddingTop,
        PaddingRight,
        PaddingBottom,
        PaddingLeft,
        Font,
        FontFamily,
        FontSize,
        FontStyle,
        FontWeight,
        MarginTop,
        MarginBottom,
        Height,
        MinHeight,
        AlignVertical,
        AlignItemsVertical,
        FieldWidth,
        FieldBorders,
        BorderTop,
        BorderRight,
        BorderBottom,
        BorderLeft,
        FieldCorners,
        BorderTopCorner,
        BorderRightCorner,
        BorderBottomCorner,
        BorderLeftCorner,
        TextTransform,
        TextColor,
        BackgroundColor,
        Generic,
        BorderTopColor,
        BorderBottomColor,
        BorderLeftColor,
        BorderRightColor,
        GenericCorners,
        Radius
    }
    /// <summary>
    /// The lengths use different units. px is absolute, em scales with font size (1em on 16px text
    /// is 16px), and the 50% value is relative to the element's own box.
    /// </summary>
    internal static class CornerType
    {
        public const string Square = "0px";
        public const string RoundedXSmall = "2px";
        public const string RoundedSmall = "0.25em";
        public const string RoundedMedium = "0.5em";
        public const string RoundedLarge = "1em";
        public const string RoundedXLarge = "3em";
        public const string Eliptical = "50%";
    }
   
    public enum CssSelectorTypes
    {
        Class,
        Element
    }
}
