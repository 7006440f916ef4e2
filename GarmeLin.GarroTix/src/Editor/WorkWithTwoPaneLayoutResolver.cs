/*
 * Gives the default and visibility of the two-pane work-with layout property. The default
 * references the WorkWithTwoPaneLayout panel from the model's GarroTix layout settings, or none if
 * unset. The property is visible for "Previous versions compatible" forms in "TwoPane" edit mode.
 */
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
    class WorkWithTwoPaneLayoutResolver : IDefaultResolver, IVisibleResolver
	{
	public bool GetDefaultValue(IPropertyBag properties, out object value)
	{
		WebPanel masterPage;
		PatternInstanceElement element = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element;
		PatternInstance parentInstance = element.Instance as PatternInstance;
		value = null;
		masterPage = GarroTixSettings.Get(parentInstance.Model).Layout.WorkWithTwoPaneLayout;
		if (masterPage != null)
		{
		value = new KBObjectReference(masterPage.Key);
		}
		return value != null;
	}

    public bool IsVisible(IPropertyBag properties)
	{
		PatternInstanceElement element = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element;
		// This is the same condition as the sub work-with resolver, and only the settings field
		// read differs.
		return (element.Instance.PatternPart.RootElement.Attributes["webFormDefaults"].ToString() == "Previous versions compatible"
		&& element.Attributes["EditMode"].ToString() == "TwoPane");
	}

	public string[] GetDependencies()
	{
		return new string[] { "webFormDefaults", "EditMode" };
	}

	}
}
