/*
 * A KB object holding designer-node settings tied to the generator manager that _genManager
 * identifies. GetInstance and GetDesignerObject both take the first object stored in a model for a
 * descriptor Guid and create one only when none exists. The properties reach the package's
 * generator managers, look up the current manager by _genManager's Id and read typed settings for
 * the Model. The property definitions hide Name and Description.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM.Settings
{
    [ObjectPropertyDefinitionNoCache]
    public partial class BaseDesignerNodeSettingsAttributes : KBObject, IDescriptive
    {
        /// <summary>
        /// Narrows the interface from GeneratorManager to the concrete class; the as cast gives
        /// null if the lookup returns another implementation.
        /// </summary>
        internal GeneratorManager GetGeneratorManager()
        {
            return GeneratorManager as GeneratorManager;
        }

        /// <summary>
        ///     Return the generator managers.
        /// </summary>
        public IGeneratorManagers GeneratorManagers
        {
            get
            {
                // Finds the package by this object's Package.Guid through the shared package
                // manager; GetIGeneratorsManagers is called on the cast result, so the lookup must
                // return a Package.
                return (Jalnora.Architecture.Common.Packages.PackageManager.Manager.GetPackage(Package.Guid) as Package).GetIGeneratorsManagers();
            }
        }

        /// <summary>
        ///     Return the generator manager.
        /// </summary>
        public IGeneratorManager GeneratorManager
        {
            get
            {
                // Each read looks the manager up again by Id rather than returning _genManager
                // itself.
                Guid guid = _genManager.Id;
                return GeneratorManagers.GetGeneratorManager(guid);
            }
        }


        public BaseDesignerNodeSettings BaseDesignerNodeSettings
        {
            get
            {
                // Settings are fetched on every access, scoped to this object's Model.
                return _genManager.GetSettingsProperties<BaseDesignerNodeSettings>(Model);
            }
        }

        bool IDescriptive.IsReadOnly
        {
            get
            {
                return false;
            }
        }

        string IDescriptive.Type
        {
            get
            {
                return "Settings";
            }
        }

        /// <summary>
        ///     Returns the settings for the specified generator project.
        /// </summary>
        public static BaseDesignerNodeSettingsAttributes GetDesignerObject(KBModel model, IGeneratorManager genManager)
        {
            // Reuses the first existing object for the descriptor keyed by genManager.Id and
            // creates a new one only when the model has none.
            KBObject targettingObject = Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor.Get(genManager.Id).GetObjects(model).FirstOrDefault();
            if (targettingObject == null)
            {
                targettingObject = Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor.Get(genManager.Id).CreateInstance(model);
            }

            // Unlike GetInstance, an object of the wrong type makes this method throw instead of
            // returning null.
            if (!(targettingObject is BaseDesignerNodeSettingsAttributes))
            {
                throw new K2BObjectDesignerException("Settings object could not be loaded");
            }
            return targettingObject as BaseDesignerNodeSettingsAttributes;
        }

        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition props)
        {
            base.ExtendObjectPropertyDefinition(props);

            // The base definitions are built first so these entries exist; the resolvers hide Name
            // and Description from the property editor.
            props.GetPropDefinition("Name").Resolvers.Add(new VisibleResolver(false));

            props.GetPropDefinition("Description").Resolvers.Add(new VisibleResolver(false));
        }

        public static BaseDesignerNodeSettingsAttributes GetInstance(Guid guid, KBModel model)
        {
            BaseDesignerNodeSettingsAttributes settings = Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor.Get(guid).GetObjects(model).FirstOrDefault() as BaseDesignerNodeSettingsAttributes;
            if (settings == null)
                settings = Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor.Get(guid).CreateInstance(model) as BaseDesignerNodeSettingsAttributes;
            return settings;
        }
    }
}
