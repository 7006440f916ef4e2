/*
 * Abstract Conditions property of type ConditionType; GetValue reads the value from a property bag
 * through ConditionType.GetConditionTypePropertyValue, keyed by PropertyName.
 */
using Artech.Common.Properties;
using Artech.Common.Properties.Types;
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

        static ConditionsProperty() { PropertyName = "Conditions"; }
    }
}
