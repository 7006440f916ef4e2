/*
 * Defaults the flag that shows the display action in a component. It is true whenever the
 * transaction settings say Always. The flag is visible only when the parent's edit mode reads
 * "Master Detail".
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	public class ShowDisplayModeInComponentResolver : DisplayActionEditModeResolver, IDefaultResolver, IVisibleResolver
	{
		public override bool DisplayActionInEditModeIsAlwaysTrue(SettingsTransactionElement settingsTransactionElement)
		{
			return settingsTransactionElement.UseComponentInDisplayAction == "Always";
		}

		public bool IsVisible(IPropertyBag properties)
		{
			PatternInstanceElementAttributes currentPatternInstanceElementAttributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			// Compares the string form of the parent's edit mode, including the space.
			return currentPatternInstanceElementAttributes.Element.Parent.Attributes[PropertiesNames.EDIT_MODE].ToString() == "Master Detail";
		}
	}
}
