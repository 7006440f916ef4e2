/*
 * A layout generator that also reports a responsive sizes description string.
 */
namespace GarmeLin.SELDAZO.Common.Helpers.Form
{
    public interface ITabularSectionComponent : ILayoutGenerator
    {
        string GetResponsiveSizesDescription();
    }
}
