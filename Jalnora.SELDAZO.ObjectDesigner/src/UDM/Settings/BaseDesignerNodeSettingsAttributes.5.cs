/*
 * Settings object kept in a knowledge base model and tied to the generator manager held in
 * _genManager. Its generator manager is resolved through the package manager by that manager's Id,
 * and its typed settings come from _genManager for this object's model. Static helpers return the
 * first existing object of a descriptor type in a model, or create one there when none exists.
 * Name and Description are hidden from property editing.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.UDM.Settings
{
    using Jalnora.Architecture.Common.Descriptors;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Common.Properties;
    using Jalnora.SELDAZO.ObjectDesigner.Exception;
    using Jalnora.SELDAZO.ObjectDesigner.Managers;
    using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
    using System;
    using System.Linq;
    using Jalnora.Architecture.Common.Packages;

    [ObjectPropertyDefinitionNoCache]
    public partial class BaseDesignerNodeSettingsAttributes : KBObject, IDescriptive
    {
        /// <summary>
        /// The as-cast gives null when the resolved manager is not the concrete GeneratorManager
        /// type.
        /// </summary>
        internal GeneratorManager GetGeneratorManager()
        {
            return GeneratorManager as GeneratorManager;
        }

        public IGeneratorManagers GeneratorManagers
        {
            get
            {
                // Resolved again on every read, with no caching, from the package registered under
                // this object's Package Guid.
                return (PackageManager.Manager.GetPackage(Package.Guid) as Package).GetIGeneratorsManagers();
            }
        }

        public IGeneratorManager GeneratorManager
        {
            get
            {
                // Each read goes through GeneratorManagers and matches by the Id of the stored
                // _genManager.
                return GeneratorManagers.GetGeneratorManager(_genManager.Id);
            }
        }


        public BaseDesignerNodeSettings BaseDesignerNodeSettings
        {
            get
            {
                return _genManager.GetSettingsProperties<BaseDesignerNodeSettings>(this.Model);
            }
        }

        bool IDescriptive.IsReadOnly { get { return false; } }

        string IDescriptive.Type { get { return "Settings"; } }

        public static BaseDesignerNodeSettingsAttributes GetDesignerObject(KBModel model, IGeneratorManager genManager)
        {
            // The descriptor is found by the manager's Id, and only the first existing object in
            // the model is used.
            KBObject kBObject = KBObjectDescriptor.Get(genManager.Id).GetObjects(model).FirstOrDefault();

            if (kBObject == null)
                kBObject = KBObjectDescriptor.Get(genManager.Id).CreateInstance(model);

            // A found or created object of another type is rejected with an exception here.
            if (!(kBObject is BaseDesignerNodeSettingsAttributes))
                throw new SELDAZOObjectDesignerException("Settings object could not be loaded");
            return kBObject as BaseDesignerNodeSettingsAttributes;
        }


        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition props)
        {
            base.ExtendObjectPropertyDefinition(props);
            // These hidden resolvers are added after the base definitions, so both properties must
            // already exist in the base set.
            props.GetPropDefinition("Name").Resolvers.Add(new VisibleResolver(false));
            props.GetPropDefinition("Description").Resolvers.Add(new VisibleResolver(false));
        }

        /// <summary>
        /// Works like GetDesignerObject but is keyed by a raw Guid, and it returns null instead of
        /// throwing when the object is of another type.
        /// </summary>
        public static BaseDesignerNodeSettingsAttributes GetInstance(Guid guid, KBModel model)
        {
            BaseDesignerNodeSettingsAttributes property;

            property = KBObjectDescriptor.Get(guid).GetObjects(model).FirstOrDefault() as BaseDesignerNodeSettingsAttributes;
            if (property == null)
                property = KBObjectDescriptor.Get(guid).CreateInstance(model) as BaseDesignerNodeSettingsAttributes;

            return property;
        }
    }
}
