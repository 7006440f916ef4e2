/*
 * Defines an abstract property whose value is a ConditionType, stored under the name "Conditions",
 * whose value is read through a helper on ConditionType instead of the base read path.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Common.Resources;
using Artech.Common.Properties.Property_Types;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using Artech.Common.Properties.Serializers;
using Artech.Architecture.Common.Properties;
using GarmeLin;
using GarmeLin.WorkWithDevices;
using Artech.Common;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class ConditionsProperty : Property<ConditionType>
    {
        /// <summary>
        /// Passes the bag and the static PropertyName to
        /// ConditionType.GetConditionTypePropertyValue and casts what it returns to ConditionType.
        /// </summary>
        public override ConditionType GetValue(IPropertyBag kbobject)
        {
            return (ConditionType)ConditionType.GetConditionTypePropertyValue(kbobject, PropertyName);
        }

        /// <summary>
        /// Runs once before the type is first used, so PropertyName already holds "Conditions" when
        /// GetValue builds its lookup.
        /// </summary>
        static ConditionsProperty()
        {
            PropertyName = "Conditions";
        }
    }
}
