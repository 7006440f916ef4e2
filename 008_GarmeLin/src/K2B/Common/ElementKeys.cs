// Written for the gap: no file declared ElementKeys; its caller is ElementRelativePositionProperty (element type names of the pattern definition, spelled as the SELDAZO copies compare them: "Filter", "Attributes", ...).
namespace GarmeLin.SELDAZO.Common
{
    public static class ElementKeys
    {
        public const string Filter = "Filter";
        public const string Attributes = "Attributes";
        public const string AdvancedFilters = "AdvancedFilters";
        public const string FilterAttribute = "FilterAttribute";
        public const string FixedData = "FixedData";
        public const string TrnFormAction = "TrnFormAction";
    }
}
