/*
 * Defines an abstract Conditions property of ConditionType. Its GetValue override replaces the
 * base read by passing the object and the name set in the static constructor to
 * ConditionType.GetConditionTypePropertyValue.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class ConditionsProperty : LanviRa.Utils.Property<ConditionType>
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
