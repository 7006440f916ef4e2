/*
 * Converts condition values read from a property bag into this namespace's ConditionType, and
 * defines an abstract Conditions property whose GetValue performs that conversion. Any value of
 * the base condition type, including the derived type, comes back as a new wrapper built from its
 * Parent and Data. A null value or any other type yields null.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;
using System.ComponentModel;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    [TypeConverter(typeof(ConditionsConverter))]
    public partial class ConditionType : Jalnora.Genexus.Common.CustomTypes.ConditionType
    {
        public static ConditionType GetConditionTypePropertyValue(IPropertyBag ptyBag, string propertyName)
        {
            object value = ptyBag.GetPropertyValue(propertyName);
            if (value != null)
            {
                Jalnora.Genexus.Common.CustomTypes.ConditionType condType = value as Jalnora.Genexus.Common.CustomTypes.ConditionType;
                if (condType != null)
                {
                    // This ConditionType derives from the base type, so this branch also catches
                    // values of the derived type. Every match therefore becomes a new instance.
                    return new ConditionType(condType.Parent, condType.Data);
                }
                ConditionType myCondType = value as ConditionType;
                if (myCondType != null)
                {
                    return myCondType;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
    }
    public abstract class ConditionsProperty : Property<ConditionType>
    {
        public override ConditionType GetValue(IPropertyBag kbobject)
        {
            return (ConditionType)ConditionType.GetConditionTypePropertyValue(kbobject, PropertyName);
        }

        static ConditionsProperty()
        {
            // Sets the static PropertyName to "Conditions"; GetValue uses it as the key into the
            // bag.
            PropertyName = "Conditions";
        }
    }
}
