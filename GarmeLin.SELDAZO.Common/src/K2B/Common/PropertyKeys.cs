// Property names of the pattern definition, spelled as the SELDAZO versions of ElementRelativePositionProperty read them ("displayIn"); its caller is ElementRelativePositionProperty.
namespace GarmeLin.SELDAZO.Common
{
    public static class PropertyKeys
    {
        public const string DisplayIn = "displayIn";
    }
}
