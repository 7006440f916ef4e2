/*
 * Gives the pop-up autoresize flag its default from the related transaction's
 * "LanviRa_PopUpAutoresize" property. The flag shows only when the parent element's EditMode is
 * "PopUp".
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Resolvers;

namespace GarmeLin.GarroTix.Editor
{
	public class PopUpEditModeAutoresize : IDefaultResolver, IVisibleResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			PatternInstanceElementAttributes patternInstanceElementAttributes = (PatternInstanceElementAttributes)((PropertyManager)properties).Owner;
			PatternInstanceElement element = patternInstanceElementAttributes.Element;
			// When FindRelatedTransaction returns null, the null-conditional leaves value null and
			// no default is reported.
			value = ResolversBasicFunctions.FindRelatedTransaction(element.Parent)?.GetPropertyValue<bool>("LanviRa_PopUpAutoresize");
			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}

		public bool IsVisible(IPropertyBag properties)
		{
			PatternInstanceElementAttributes patternInstanceElementAttributes = (PatternInstanceElementAttributes)((PropertyManager)properties).Owner;
			// Compares the raw text exactly, so "PopUp" is case-sensitive here.
			return ((PropertiesObject)patternInstanceElementAttributes.Element.Parent.Attributes)["EditMode"].ToString() == "PopUp";
		}
	}
}
