/*
 * Defines the Conditions property as a ConditionType and reads its value by passing the bag and
 * property name to ConditionType's lookup, then casting the result.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class ConditionsProperty : Property<ConditionType>
	{
		public override ConditionType GetValue(IPropertyBag kbobject)
		{
			return (ConditionType)ConditionType.GetConditionTypePropertyValue(kbobject, PropertyName);
		}

		static ConditionsProperty()
		{
			PropertyName = "Conditions";
		}
	}
}
