/*
 * Defines a singleton reference property limited to SDT and Transaction objects. It also registers
 * a visibility resolver for related properties. That resolver depends on this property's own Name.
 * It reports visible only when this property's value in the bag is non-null.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using LanviRa.Utils.PropertiesDefinition;
using System;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class GridSdtOrBcProperty : KBObjectReferenceProperty
    {
        #region Ctor

        static GridSdtOrBcProperty()
        {
            m_objectTypes = new Guid[] { ObjClass.SDT, ObjClass.Transaction };
            Instance = new GridSdtOrBcProperty();
            // Assigned after Instance because IsVisible reads the value through
            // GridSdtOrBcProperty.Instance.
            VisibleRelatedProperty = new RelatedPropertyVisible();
        }

        private class RelatedPropertyVisible : IVisibleResolver
        {
            /// <summary>
            /// A static array holding this property's Name, shared by every call and every resolver
            /// instance.
            /// </summary>
            private static readonly string[] dependencies = new string[] { Name };

            public string[] GetDependencies()
            {
                return dependencies;
            }

            public bool IsVisible(IPropertyBag properties)
            {
                bool hasType = GridSdtOrBcProperty.Instance.GetValue(properties) != null;
                return hasType;
            }
        }
        #endregion

    }
}
