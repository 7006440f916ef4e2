/*
 * Gives the pop-up height its default from the related transaction's "LanviRa_PopUpHeight"
 * property. The height shows only in "PopUp" edit mode while autoresize is off.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Resolvers;

namespace GarmeLin.GarroTix.Editor
{
	public class PopUpEditModeHeight : IDefaultResolver, IVisibleResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			PatternInstanceElementAttributes patternInstanceElementAttributes = (PatternInstanceElementAttributes)((PropertyManager)properties).Owner;
			PatternInstanceElement element = patternInstanceElementAttributes.Element;
			// When no related transaction is found, value is null and the method returns false.
			value = ResolversBasicFunctions.FindRelatedTransaction(element.Parent)?.GetPropertyValue<int>("LanviRa_PopUpHeight");
			return value != null;
		}

		public string[] GetDependencies()
		{
			// Makes visibility be re-checked when popUpAutoresize changes.
			return new string[] { "popUpAutoresize" };
		}

		public bool IsVisible(IPropertyBag properties)
		{
			PatternInstanceElementAttributes patternInstanceElementAttributes = (PatternInstanceElementAttributes)((PropertyManager)properties).Owner;
			PatternInstanceElement element = patternInstanceElementAttributes.Element;
			// EditMode is read from the parent element and popUpAutoresize from this element; only
			// the latter is lower-cased before comparing.
			return ((PropertiesObject)element.Parent.Attributes)["EditMode"].ToString() == "PopUp" && ((PropertiesObject)element.Attributes)["popUpAutoresize"].ToString().ToLower() == "false";
		}
	}
}
