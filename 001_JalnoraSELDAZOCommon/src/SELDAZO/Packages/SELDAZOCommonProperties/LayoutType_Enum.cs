namespace SELDAZO.Packages.SELDAZOCommonProperties
{
    /// <summary>
    /// Layout kinds a generated screen can use.
    /// </summary>
    public enum LayoutType_Enum
    {
        WorkWith,
        EntityManager,
        General,
        SubWorkWith,
        TwoPaneWorkWith,
        TwoPaneSubWorkWith,
        Prompt,
        WebPanelDesigner,
        WizardLayout,
        // Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
        ResponsiveLayout,
        Wizard
    }
}
