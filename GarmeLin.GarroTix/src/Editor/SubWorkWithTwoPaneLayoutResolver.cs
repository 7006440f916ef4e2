/*
 * Supplies the default value and visibility of a pattern-instance property that selects a two-pane
 * layout web panel. The default is a reference to the SubWorkWithTwoPaneLayout panel from the
 * model's GarroTix layout settings. The property is shown only when the root element's
 * webFormDefaults is "Previous versions compatible" and this element's EditMode is "TwoPane".
 */
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
    class SubWorkWithTwoPaneLayoutResolver : IDefaultResolver, IVisibleResolver
	{
    public bool GetDefaultValue(IPropertyBag properties, out object value)
	{
		WebPanel masterPage;
		PatternInstanceElement element = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element;
		PatternInstance parentInstance = element.Instance as PatternInstance;
		value = null;
		masterPage = GarroTixSettings.Get(parentInstance.Model).Layout.SubWorkWithTwoPaneLayout;
		if (masterPage != null)
		{
		// Wraps the panel's key rather than the panel object itself.
		value = new KBObjectReference(masterPage.Key);
		}
		// Returns false with a null value when no layout panel is configured.
		return value != null;
	}

    public bool IsVisible(IPropertyBag properties)
	{
		PatternInstanceElement element = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element;
		return (element.Instance.PatternPart.RootElement.Attributes["webFormDefaults"].ToString() == "Previous versions compatible"
		&& element.Attributes["EditMode"].ToString() == "TwoPane");
	}

    public string[] GetDependencies()
	{
		return new string[] { "webFormDefaults", "EditMode" };
	}

	}
}
