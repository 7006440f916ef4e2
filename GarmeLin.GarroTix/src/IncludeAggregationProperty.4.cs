/*
 * Defines a singleton enum-valued property whose resolvers show it only for character-typed data
 * and default it to None. The resolver reads the "attribute" property first and falls back to
 * "basedOn", so a bound attribute's type takes precedence over a based-on type.
 */
using System;
using Artech.Common.Properties;
using Artech.Common.Collections.Generic;
using Artech.Common.Helpers.FileSystem;
using Artech.Common.Helpers;
using Artech.Architecture.UI.Framework.UserControls;
using LanviRa.Resources.Docs.TextEditor;
using Artech.Architecture.UI.Framework.Services;
using Genexus.ER.Chart;
using Artech.Common.Validation;
using LanviRa.Utils;
using GarmeLin.K2B.Common;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
    public class IncludeAggregationProperty : LanviRa.Utils.Property<IncludeAggregation_Enum>
    {
        public new static IncludeAggregationProperty Instance { get; } = new IncludeAggregationProperty();
        /// <summary>
        /// Casts the singleton's Definition, so callers get the PropDefinition form without holding
        /// an instance.
        /// </summary>
        public new static PropDefinition PropertyDefinition => (PropDefinition)Instance.Definition;

        private class IncludeAggregationPropertyResolvers : IVisibleResolver, IDefaultResolver
        {
            /// <summary>
            /// Names the two properties the resolvers read, matching the keys queried in
            /// GetDataType.
            /// </summary>
            private static readonly string[] dependencies = new string[] { "attribute", "basedOn" };

            public string[] GetDependencies()
            {
                return dependencies;
            }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = IncludeAggregation_Enum.None;
                // Returning true reports that a default was supplied, and that default is None
                // whatever the bag holds.
                return true;
            }

            public bool IsVisible(IPropertyBag properties)
            {
                var dataType = GetDataType(properties);
                // A missing type, as when neither "attribute" nor "basedOn" is set, hides the
                // property.
                return dataType != null && dataType.Type == Genexus.Common.eDBType.CHARACTER;
            }

            private Genexus.Common.ITypedObject GetDataType(IPropertyBag properties)
            {
                Genexus.Common.ITypedObject dataType;

                dataType = properties.GetPropertyValue<Genexus.Common.ITypedObject>("attribute");

                if (dataType == null)
                {
                    dataType = properties.GetPropertyValue<Genexus.Common.ITypedObject>("basedOn");
                }

                return dataType;
            }
            public IncludeAggregationPropertyResolvers()
            {
            } 
        }
    }
}
