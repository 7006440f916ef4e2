/*
 * Declares the IncludeAggregation property as a single shared Property<IncludeAggregation_Enum>
 * instance. A nested resolver class supplies its dependencies, default value and visibility. The
 * property defaults to Disable and is visible only when the "attribute" property, or failing that
 * the "basedOn" property, holds a typed object whose type is DATE.
 */
using System;

using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BusinessComponent;

namespace GarmeLin.RaltaVio
{
    public class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
    {
        private static readonly IncludeAggregationProperty _instance;

        /// <summary>
        /// The static constructor creates the one instance that Instance and PropertyDefinition
        /// hand out.
        /// </summary>
        static IncludeAggregationProperty()
        {
            _instance = new IncludeAggregationProperty();
        }

        public static IncludeAggregationProperty Instance { get { return _instance; } }

        public static PropDefinition PropertyDefinition
        {
            get
            {
                return (PropDefinition)Instance.Definition;
            }
        }

        #region IPropertyResolvers 
        private class IncludeAggregationPropertyResolvers : IResolver, IVisibleResolver, IDefaultResolver
        {
            /// <summary>
            /// Names the same two properties that GetDataType reads.
            /// </summary>
            public static readonly string[] dependencies = new[] { "attribute", "basedOn" };
            public string[] GetDependencies()
            {
                return dependencies;
            }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // Always reports a default, so the value starts as Disable whatever the data type
                // is.
                value = IncludeAggregation_Enum.Disable;
                return true;
            }

            private Jalnora.Genexus.Common.ITypedObject GetDataType(IPropertyBag properties)
            {
                Jalnora.Genexus.Common.ITypedObject atttype = null;
                //look for the 'attribute' property first.
                atttype = properties.GetPropertyValue<Jalnora.Genexus.Common.ITypedObject>("attribute");
                // "basedOn" is only consulted when "attribute" is empty, so an element that sets
                // both is judged by "attribute".
                if (atttype == null)
                    //otherwise look in the 'basedOn' property
                    atttype = properties.GetPropertyValue<Jalnora.Genexus.Common.ITypedObject>("basedOn");

                return atttype;
            }

            public bool IsVisible(IPropertyBag properties)
            {
                var atttype = GetDataType(properties);

                // Without a typed object in either property, the property stays hidden.
                if (atttype == null)
                    return false;

                var dbtype = atttype.Type;

                // Only an exact DATE match shows the property; DATETIME and every other type keep
                // it hidden.
                return dbtype == Jalnora.Genexus.Common.eDBType.DATE;

            }

        }
        #endregion
    }
}
