namespace LanviRa.Utils
{
    /// <summary>
    /// Tells whether a style comes from the design system or from a theme.
    /// </summary>
    public enum StyleTypes
    {
        DesignSystem,
        Theme,
        // A style the user made, not one the tools ship (018's State names it).
        UserDefined
    }
}
