/*
 * Holds designer-node settings as a knowledge-base object tied to one generator manager. The
 * static lookups return the first object of the descriptor type already in the model, or create
 * one if there is none. The generator manager is looked up again on each access, through the
 * package's manager collection, by the Id of the stored manager. The settings data is read from
 * that stored manager for the object's model. Name and Description are hidden from the property
 * editor, and the object reports itself as an editable "Settings" item.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Packages;
using Artech.Common.Properties;
using Artech.Genexus.Common.Core;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM.Settings
{
    [ObjectPropertyDefinitionNoCacheAttribute]
    public partial class BaseDesignerNodeSettingsAttributes : KBObject, IDescriptive
    {
        #region Public methods

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal GeneratorManager GetGeneratorManager()
        {
            // This is an as-cast, so null is returned when the resolved manager is not the
            // concrete GeneratorManager type.
            return GeneratorManager as GeneratorManager;
        }

        public IGeneratorManagers GeneratorManagers
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Fetches the package found by Package.Guid on every call, so nothing is cached
                // here.
                return (IGeneratorManagers)(PackageManager.Manager.GetPackage(Package.Guid) as Package).GetIGeneratorsManagers();
            }
        }

        public IGeneratorManager GeneratorManager
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Looks the manager up by _genManager's Id instead of returning _genManager
                // itself, so the instance registered with the package is the one used.
                return GeneratorManagers.GetGeneratorManager(_genManager.Id);
            }
        }

        public BaseDesignerNodeSettings BaseDesignerNodeSettings
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _genManager.GetSettingsProperties<BaseDesignerNodeSettings>(Model);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static BaseDesignerNodeSettingsAttributes GetDesignerObject(KBModel model, IGeneratorManager genManager)
        {
            KBObject obj;
            // When the model holds several objects, only the first is used; a new instance is
            // created only when none exists.
            obj = KBObjectDescriptor.Get(genManager.Id).GetObjects(model).FirstOrDefault();
            if (obj == null)
            {
                obj = (KBObject)KBObjectDescriptor.Get(genManager.Id).CreateInstance(model);
            }
            if (obj is BaseDesignerNodeSettingsAttributes)
                return obj as BaseDesignerNodeSettingsAttributes;
            // Reached when the descriptor yields an object of some other type.
            throw new K2BObjectDesignerException("Settings object could not be loaded");
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Extends the object property definition of the object.
        /// </summary>
        /// <param name="props">The props.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition props)
        {
            base.ExtendObjectPropertyDefinition(props);

            // The base definitions are extended first, then Description and Name are made
            // invisible in the property editor.
            props.GetPropDefinition("Description").Resolvers.Add(new VisibleResolver(false));

            props.GetPropDefinition("Name").Resolvers.Add(new VisibleResolver(false));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static BaseDesignerNodeSettingsAttributes GetInstance(Guid guid, KBModel model)
        {
            BaseDesignerNodeSettingsAttributes retVal = null;

            // Uses the same find-or-create order as GetDesignerObject, but is keyed by an explicit
            // Guid and returns null instead of throwing when the object is not this type.
            retVal = KBObjectDescriptor.Get(guid).GetObjects(model).FirstOrDefault() as BaseDesignerNodeSettingsAttributes;

            if (retVal == null)
            {
                retVal = KBObjectDescriptor.Get(guid).CreateInstance(model) as BaseDesignerNodeSettingsAttributes;
            }

            return retVal;
        }
        #endregion

        #region Interface Methods

        bool IDescriptive.IsReadOnly
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return false; }
        }

        string IDescriptive.Type
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return "Settings"; }
        }

        #endregion
    }
}
