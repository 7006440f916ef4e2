/*
 * Defaults the display-action-in-popup flag, which is true whenever the transaction settings say
 * Always. The flag is shown only when the parent element's edit mode reads PopUp.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	public class DisplayActionInPopUpResolver : DisplayActionEditModeResolver, IDefaultResolver, IVisibleResolver
	{
		public override bool DisplayActionInEditModeIsAlwaysTrue(SettingsTransactionElement transactionElement)
		{
			return transactionElement.DisplayActionInPopUp == "Always";
		}

		public bool IsVisible(IPropertyBag properties)
		{
			PatternInstanceElementAttributes currentPatternInstanceElementAttributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			// Compares the string form of the parent's edit mode attribute.
			return currentPatternInstanceElementAttributes.Element.Parent.Attributes[PropertiesNames.EDIT_MODE].ToString() == "PopUp";
		}
	}
}
