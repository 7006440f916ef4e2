/*
 * Gives the default and visibility of a two-pane layout property for responsive forms. The default
 * references the ResponsiveWorkWithTwoPaneLayout panel from the model's GarroTix layout settings,
 * if one is set. The property is shown only when the root element's webFormDefaults is "Responsive
 * Web Design" and this element's EditMode is "TwoPane".
 */
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
    class WorkWithTwoPaneAbstractLayoutResolver : IDefaultResolver, IVisibleResolver
	{
    public bool GetDefaultValue(IPropertyBag properties, out object value)
	{
		WebPanel masterPage;
		PatternInstanceElement element = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element;
		PatternInstance parentInstance = element.Instance as PatternInstance;
		value = null;
		masterPage = GarroTixSettings.Get(parentInstance.Model).Layout.ResponsiveWorkWithTwoPaneLayout;
		if (masterPage != null)
		{
		value = new KBObjectReference(masterPage.Key);
		}
		return value != null;
	}

	public bool IsVisible(IPropertyBag properties)
	{
		PatternInstanceElement element = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element;
		return (element.Instance.PatternPart.RootElement.Attributes["webFormDefaults"].ToString() == "Responsive Web Design"
		&& element.Attributes["EditMode"].ToString() == "TwoPane");
	}

	public string[] GetDependencies()
	{
		// Names exactly the two attributes that IsVisible compares.
		return new string[] { "webFormDefaults", "EditMode" };
	}

	}
}
