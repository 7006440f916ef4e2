// 008's ResolversHelper (GarmeLin.GarroTix.Editor has its own in 009); its callers are the property definitions and proxies under PropertyDefinitions and PropertiesDefinition.
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.SELDAZO.Common.Helpers
{
	public static class ResolversHelper
	{
		/// <summary>
		/// The pattern element whose attributes own the bag; throws if the bag is not a
		/// PropertyManager owned by a pattern element's attributes (as 009's ResolversHelper does).
		/// </summary>
		public static PatternInstanceElement GetPatternElement(IPropertyBag properties)
		{
			return ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element;
		}

		/// <summary>
		/// True when the instance's root element has "webFormDefaults" set to "Responsive Web Design"
		/// (the value the pattern instances compare with in their IsGeneratingResponsive).
		/// </summary>
		public static bool IsGeneratingResponsive(IPropertyBag properties)
		{
			PatternInstance instance = GetPatternElement(properties).Instance as PatternInstance;
			PatternInstanceElement root = instance?.PatternPart.RootElement;
			return root != null && root.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design";
		}
	}
}
