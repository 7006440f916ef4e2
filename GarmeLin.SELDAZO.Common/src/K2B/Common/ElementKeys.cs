// Element type names of the pattern definition, spelled as the SELDAZO versions of ElementRelativePositionProperty compare them ("Filter", "Attributes", ...); its caller is ElementRelativePositionProperty.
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
