/*
 * Declares an abstract ConditionType property whose static constructor names it "Conditions" and
 * whose GetValue reads that name through ConditionType's own lookup helper.
 */
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class ConditionsProperty : Property<ConditionType>
	{
		public override ConditionType GetValue(IPropertyBag kbobject)
		{
			// The helper's result is cast, so it must return a ConditionType or null.
			return (ConditionType)ConditionType.GetConditionTypePropertyValue(kbobject, ConditionsProperty.PropertyName);
		}
		static ConditionsProperty()
		{
			ConditionsProperty.PropertyName = "Conditions";
		}
	}
}
