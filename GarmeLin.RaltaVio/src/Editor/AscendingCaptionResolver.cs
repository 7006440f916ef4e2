/*
 * Supplies the default caption for an ascending sort option and decides when that option is shown.
 * GetDefaultValue looks up the referenced attribute's database type and picks one of four caption
 * settings from the model's general settings. IsVisible shows the property only when the direction
 * is "Both" or "Ascending". GetDependencies names "attribute" and "direction", the two inputs
 * these methods depend on.
 */
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.RaltaVio.Editor
{
	public class AscendingCaptionResolver : IDefaultResolver, IVisibleResolver
	{
		public string[] GetDependencies()
		{
			return new string[]
			{
				"attribute",
				"direction"
			};
		}

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			// The model is reached through a chain: the property manager's owner element, then its
			// pattern instance, then that instance's model. Every cast in the chain assumes this
			// exact owner shape.
			KBModel currentModel = (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternInstance).Model;
			SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(currentModel);
			Attribute attribute = (Artech.Genexus.Common.Objects.Attribute)properties.GetPropertyValue<KBObjectReference>("attributeReference").GetKBObject(currentModel);
			string result = null;

			// Numeric, the three character types, and date/datetime each map to their own setting;
			// any other database type falls to the "Other" caption.
			switch (attribute.Type)
			{
				case eDBType.NUMERIC:
					result = settings.GetPropertyValue<string>("NumericAscendingOrderCaption");
					break;
				case eDBType.CHARACTER:
				case eDBType.VARCHAR:
				case eDBType.LONGVARCHAR:
					result = settings.GetPropertyValue<string>("CharacterAscendingOrderCaption");
					break;
				case eDBType.DATE:
				case eDBType.DATETIME:
					result = settings.GetPropertyValue<string>("DateAscendingOrderCaption");
					break;
				default:
					result = settings.GetPropertyValue<string>("OtherTypeAscendingOrderCaption");
					break;
			}

			value = result;
			// True is returned even when the chosen setting is null, so a null caption is still
			// reported as the default.
			return true;
		}

		public bool IsVisible(IPropertyBag properties)
		{
			var result = properties.GetPropertyValue<string>("direction");
			return result == "Both" ||
				(result == "Ascending");
		}
	}
}
