/*
 * Defines an object-reference property whose default points at the model's design system options
 * object. The static constructor first fills the single dependency name, "Model", and then creates
 * the one shared instance. The nested default resolver reports that dependency. It finds the model
 * from the property bag, fetches the options object for it and wraps that object in a reference.
 */
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Helpers;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common.Objects.SD;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public class GetDesignSystemOptionsObjectProperty : KBObjectReferenceProperty
    {
        /// <summary>
        /// Assigned before the instance is built, so GetDependencies returns this array and not
        /// null, even if it is called during that construction.
        /// </summary>
        private static string[] m_dependencies;
        private static GetDesignSystemOptionsObjectProperty instance;

        public static GetDesignSystemOptionsObjectProperty Instance
        {
            get { return instance; }
            // Private, so only the static constructor sets it.
            private set { instance = value; }
        }

        static GetDesignSystemOptionsObjectProperty()
        {
            m_dependencies = new string[] { "Model" };

            Instance = new GetDesignSystemOptionsObjectProperty();
        }

        private class LocalDefaultResolver : IDefaultResolver
        {
            #region IDefaultResolver Members

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = null;
                KBModel model = ResolverHelper.GetModel(properties);               
                if (model != null)
                {
                    KBObject designSystemOptions = CommonObjects.GetDesignSystemOptions.Get(model);
                    if (designSystemOptions != null)
                    {
                        value = new KBObjectReference(designSystemOptions);
                    }
                }
                // True only when a reference was made. A missing model or a missing options object
                // leaves value null and returns false.
                return value != null;
            }

            public string[] GetDependencies()
            {
                return m_dependencies;
            }

            #endregion
        }
    }
}
