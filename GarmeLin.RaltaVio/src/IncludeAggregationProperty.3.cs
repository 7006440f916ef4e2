/*
 * Defines a singleton property whose values come from IncludeAggregation_Enum, created once in the
 * static constructor and exposed through Instance and PropertyDefinition. A nested resolver class
 * gives it a default of No and shows it only when the element's attribute is numeric.
 */
using System;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.Properties;
using LanviRa.Resources.Extensions;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Artech.Common.Framework;
using Artech.Common.Framework.Resources;
using Artech.Common.Framework.Properties;
using LanviRa.UI;
using LanviRa.UI.Editors;
using LanviRa.Utils.PatternsExtender;

namespace GarmeLin.RaltaVio
{
    public class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
    {
        private static IncludeAggregationProperty ic;

        private IncludeAggregationProperty() { }

        /// <summary>
        /// The dependency list names the two keys that IsVisible reads, so the resolver is tied to
        /// changes in either one.
        /// </summary>
        private class IncludeAggregationPropertyResolvers : IVisibleResolver, IResolver, IDefaultResolver
        {
            #region IResolver members

            public string[] GetDependencies()
            {
                return dependencies;
            }

            #endregion

            #region IDefaultResolver members
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // Returning true reports that a default exists, so the property starts as No
                // rather than unset.
                value = IncludeAggregation_Enum.No;
                return true;
            }
            #endregion
            #region IVisibleResolver members
            public bool IsVisible(IPropertyBag properties)
            {
                   // Non-numeric attributes, and elements with no attribute at all, both hide the
                   // property.
                   ITypedObject att = GetDataType(properties);
                   return att != null && att.Type == eDBType.NUMERIC;
            }
            #endregion

            #region Auxiliar members

            ITypedObject GetDataType(IPropertyBag properties)
            {
                // "attribute" is checked first; "basedOn" is used only when "attribute" gives
                // null.
                ITypedObject attribute = properties.GetPropertyValue<ITypedObject>("attribute") ?? properties.GetPropertyValue<ITypedObject>("basedOn");
	            return attribute;
            }

            private static string[] dependencies = new string[] { "attribute", "basedOn" };
            #endregion
        }

        /// <summary>
        /// Creating the instance in the static constructor means every Instance read returns the
        /// same object.
        /// </summary>
        static IncludeAggregationProperty()
        {
            ic = new IncludeAggregationProperty();
        }

        public static IncludeAggregationProperty Instance
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return ic; }
        }

        public static PropDefinition PropertyDefinition
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return Instance.Definition; }
        }
    }
}
