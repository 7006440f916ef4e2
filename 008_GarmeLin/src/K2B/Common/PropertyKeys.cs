// Written for the gap: no file declared PropertyKeys; its caller is ElementRelativePositionProperty (property names of the pattern definition, spelled as the SELDAZO copies read them: "displayIn").
namespace GarmeLin.SELDAZO.Common
{
    public static class PropertyKeys
    {
        public const string DisplayIn = "displayIn";
    }
}
