/*
 * Defines the WebPanel reference property for the collection view layout setting. The static
 * constructor makes it a definition reference that allows neither an empty value nor a missing
 * object. Its default resolver picks the layout web panel by the design system family of the
 * model. For Aries or Orion it asks for a web panel under a name specific to that family. A family
 * with no entry in the map, or a lookup that yields nothing, leaves no default.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.Udm.Framework.References;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.Common.Resolvers;
using KB = Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.CollectionView
{
    internal class SettingsCollectionViewLayoutReferenceProperty : LanviRa.Utils.PropertiesDefinition.KBObjectReferenceProperty
    {
        #region Ctor
        static SettingsCollectionViewLayoutReferenceProperty()
        {
            m_objectTypes = new System.Guid[] { Jalnora.Genexus.Common.ObjClass.WebPanel };
            ReferenceType = DeclareReferences.Definition;
            AllowNone = false;
            AllowMissingObject = false;
            DefaultResolver = new LocalDefaultResolver();
            // Instance is created only after every static setting above has been assigned.
            Instance = new SettingsCollectionViewLayoutReferenceProperty();
        }

       
        private class LocalDefaultResolver : IDefaultResolver
        {
            #region Methods
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                var model = (Jalnora.Architecture.Common.Objects.KBModel)ResolverHelper.GetModel(properties);
                // Each map entry is a lambda, so a lookup runs only when its entry is called.
                value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new System.Collections.Generic.Dictionary<DesignSystemFamily, System.Func<KBObjectReference>>()
                {
                    {DesignSystemFamily.Aries, ()=> Jalnora.SELDAZO.Common.Helpers.KBObjectReferenceHelpers.GetWebPanelReferenceIfItExists(model, "LanviRa.DesignSystems.Aries.CollectionViewLayout")},
                    {DesignSystemFamily.Orion, ()=> Jalnora.SELDAZO.Common.Helpers.KBObjectReferenceHelpers.GetWebPanelReferenceIfItExists(model, "CollectionViewLayoutOrion")}
                });
                // A null value reports that no default was found.
                return value != null;                
            }

            public string[] GetDependencies()
            {
                return null;
            }
            #endregion
        }
        #endregion
    }
}
