/*
 * Reads a named property from a property bag and returns it as this ConditionType. Any value whose
 * type is the base ConditionType, or derives from it, is turned into a new instance built from its
 * parent and data. Any other value, including null, gives null. Blank data is normalised to null
 * before returning, so callers test a single case.
 */
using System;

using Artech.Architecture.BL.Framework;
using Artech.Architecture.BL.Framework.ImportExport;
using Artech.Architecture.BL.Framework.Services;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Services;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Architecture.Common.Services;

using Artech.Common.Diagnostics;
using Artech.Common.Framework.Library;
using Artech.Common.Framework.References;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Types;
using Artech.Common.Properties;
using Artech.Common.Serialization;
using Artech.Common.ComponentModel;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.References;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Properties.Entities;
using Artech.Genexus.Common.CustomTypes;

using System.ComponentModel;
using System.Drawing.Design;
using Artech.Common.ComponentModel.Controls.Custom;

namespace Jalnora.SELDAZO.Common.Types
{
    [TypeConverter(typeof(ConditionsConverter))]
    public partial class ConditionType : Jalnora.Genexus.Common.CustomTypes.ConditionType
    {
        
        /// <summary>
        /// Returns null when the bag holds no condition, so callers must check the result before
        /// using it.
        /// </summary>
        public static ConditionType GetConditionTypePropertyValue(IPropertyBag ptyBag, string propertyName)
        {
            ConditionType conditionType = null;
            object propertyValue = ptyBag.GetPropertyValue(propertyName);
            if (propertyValue is Jalnora.Genexus.Common.CustomTypes.ConditionType)
            {
                var genexusConditionType = (propertyValue as Jalnora.Genexus.Common.CustomTypes.ConditionType);
                // The parent is cast to KBObject, so a condition whose parent is not a KBObject
                // throws InvalidCastException here.
                conditionType = new ConditionType((KBObject)genexusConditionType.Parent, genexusConditionType.Data); 
                
            }
            else if (propertyValue is ConditionType)
            {
                conditionType = (propertyValue as ConditionType);
            }
            else
            {
                conditionType = null;
            }
            if (conditionType == null)
                return null;
            // Data of "" or "   " becomes null. On the wrapped path the change touches only the
            // new instance, not the object held in the bag.
            if (String.IsNullOrWhiteSpace(conditionType.Data))
                conditionType.Data = null;
         
        return conditionType;
        }

        
    }
}
