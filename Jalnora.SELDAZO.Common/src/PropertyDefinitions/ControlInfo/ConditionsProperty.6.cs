/*
 * Defines an abstract property typed as ConditionType that reads its value from a property bag
 * under the "Conditions" key by delegating to a ConditionType helper.
 */
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class ConditionsProperty : Property<ConditionType>
	{
		public static readonly string PropertyName = "Conditions";

		public override ConditionType GetValue(IPropertyBag kbobject)
		{
			return ConditionType.GetConditionTypePropertyValue(kbobject, PropertyName);
		}
	}
}
