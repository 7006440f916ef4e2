/*
 * Abstract property named Conditions whose value is a ConditionType; GetValue hands the object and
 * that name to ConditionType.GetConditionTypePropertyValue instead of reading the bag directly.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class ConditionsProperty : Property<ConditionType>
	{
		static ConditionsProperty()
		{
			PropertyName = "Conditions";
		}
		
		public override ConditionType GetValue(IPropertyBag kbobject)
		{
			return ConditionType.GetConditionTypePropertyValue(kbobject, PropertyName);			
		}
	}
}
