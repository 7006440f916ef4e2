/*
 * Names the layout kinds available: work-with variants, prompt, wizard, web panel designer and
 * responsive layouts.
 */
namespace SELDAZO.Packages.SELDAZOCommonProperties
{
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
        ResponsiveLayout,
        Wizard
    }
}
