/*
 * A KB object that stores one generator's designer settings, with the generator manager's Id as
 * its object type. GetInstance and GetDesignerObject return the first object of that type in a
 * model, creating one when none exists. BaseDesignerNodeSettings reads and writes its values
 * through this object, and DefaultDependentPartsRefresh notifies parts whose defaults depend on
 * the settings. Name and Description are hidden from the property grid.
 */
using System;
using System.Linq;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM.Settings
{
    [ObjectPropertyDefinitionNoCache]
    public class BaseDesignerNodeSettingsAttributes : KBObject, IDescriptive
    {
        /// <summary>
        /// Keeps the generator manager passed at construction. Its Id names the object type, and
        /// its GetSettingsProperties builds the typed settings view.
        /// </summary>
        private readonly IGeneratorManager _genManager;

        public BaseDesignerNodeSettingsAttributes(KBModel model, IGeneratorManager genManager)
            : base(model, genManager.Id)
        {
            // Generator "Web" gives the object name "WebSettings".
            Name = String.Format("{0}Settings", genManager.GeneratorName).Trim();
            _genManager = genManager;
            TypeDescriptor.Flags = (ObjectTypeFlags)15;
            TypeDescriptor.ModuleAssociation = ModuleAssociation.SpecificPackage;
        }

        /// <summary>
        /// Raised by RefreshDefaultDependentParts, for the parts whose default values come from
        /// these settings.
        /// </summary>
        public event EventHandler DefaultDependentPartsRefresh;

        /// <summary>
        /// Called after the settings are saved: tells the parts whose defaults depend on them by
        /// raising DefaultDependentPartsRefresh.
        /// </summary>
        public void RefreshDefaultDependentParts()
        {
            DefaultDependentPartsRefresh?.Invoke(this, EventArgs.Empty);
        }

        internal GeneratorManager GetGeneratorManager()
        {
            return GeneratorManager as GeneratorManager;
        }

        public IGeneratorManagers GeneratorManagers
        {
            get
            {
                // Resolved again on every access, from the package registered under this object's
                // package Guid.
                return
                    (PackageManager.Manager.GetPackage(Package.Guid) as Package).GetIGeneratorsManagers();
            }
        }

        public IGeneratorManager GeneratorManager
        {
            get
            {
                // Looks the manager up again on each access, by the Id of the manager given at
                // construction.
                return GeneratorManagers.GetGeneratorManager(_genManager.Id);
            }
        }

        public BaseDesignerNodeSettings BaseDesignerNodeSettings
        {
            // Builds the typed settings view for this object's model through the generator
            // manager.
            get { return _genManager.GetSettingsProperties<BaseDesignerNodeSettings>(this.Model); }
        }

        bool IDescriptive.IsReadOnly
        {
            get { return false; }
        }

        string IDescriptive.Type
        {
            get { return "Settings"; }
        }

        /// <summary>
        /// Finds the first existing object of the generator's type, or creates one. It throws
        /// SELDAZOObjectDesignerException when the result is not a
        /// BaseDesignerNodeSettingsAttributes.
        /// </summary>
        public static BaseDesignerNodeSettingsAttributes GetDesignerObject(KBModel model, IGeneratorManager genManager)
        {
            var baseDesignerSettingsAttributes = KBObjectDescriptor.Get(genManager.Id).GetObjects(model).FirstOrDefault();
            if (baseDesignerSettingsAttributes == null)
                baseDesignerSettingsAttributes = KBObjectDescriptor.Get(genManager.Id).CreateInstance(model);

            if (!(baseDesignerSettingsAttributes is BaseDesignerNodeSettingsAttributes))
                throw new SELDAZOObjectDesignerException("Settings object could not be loaded");

            return (baseDesignerSettingsAttributes as BaseDesignerNodeSettingsAttributes);
        }

        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition props)
        {
            base.ExtendObjectPropertyDefinition(props);
            (props.GetPropDefinition("Name").Resolvers).Add(new VisibleResolver(false));
            (props.GetPropDefinition("Description").Resolvers).Add(new VisibleResolver(false));
        }

        /// <summary>
        /// Same lookup as GetDesignerObject, but returns null instead of throwing when the found or
        /// created object is not a BaseDesignerNodeSettingsAttributes.
        /// </summary>
        public static BaseDesignerNodeSettingsAttributes GetInstance(Guid guid, KBModel model)
        {
            BaseDesignerNodeSettingsAttributes settings =
                KBObjectDescriptor.Get(guid).GetObjects(model).FirstOrDefault() as BaseDesignerNodeSettingsAttributes;

            if (settings == null)
            {
                settings = KBObjectDescriptor.Get(guid).CreateInstance(model) as BaseDesignerNodeSettingsAttributes;
            }

            return settings;
        }
    }
}
