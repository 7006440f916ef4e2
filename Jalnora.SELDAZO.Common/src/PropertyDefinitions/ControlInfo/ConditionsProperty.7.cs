/*
 * Abstract property of ConditionType whose value is read from a property bag under the name
 * "Conditions", set by the static constructor.
 */
using LanviRa.Utils;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class ConditionsProperty : Property<ConditionType>
	{
		public override ConditionType GetValue(IPropertyBag kbobject)
		{
			return ConditionType.GetConditionTypePropertyValue(kbobject, PropertyName);
		}

		static ConditionsProperty()
		{
			PropertyName = "Conditions";
		}
	}
}
