/*
 * Defines the "Conditions" property, whose ConditionType value is read from a property bag through
 * a ConditionType helper.
 */
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class ConditionsProperty : LanviRa.Utils.Property<ConditionType>
	{
		static ConditionsProperty()
		{
			PropertyName = "Conditions";
		}

		public override ConditionType GetValue(IPropertyBag kbobject)
		{
			// The explicit cast passes the inherited name to the helper as a string.
			return ConditionType.GetConditionTypePropertyValue(kbobject, (string)PropertyName);
		}
	}
}
