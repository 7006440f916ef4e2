/*
 * Represents the knowledge-base object that holds a generator's designer settings and ties it to
 * that generator's manager. The manager is looked up through the package's collection of generator
 * managers using _genManager.Id, and typed settings are read from _genManager for this object's
 * model. GetDesignerObject and GetInstance both return the first object of a descriptor type in a
 * model and create one when none exists; GetDesignerObject throws if the result is of another
 * type, while GetInstance returns null. The object reports itself as writable with type
 * "Settings", and its Name and Description properties are hidden.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.TypeConverters;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Exception;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM.Settings
{
    [Jalnora.Common.Properties.ObjectPropertyDefinitionNoCache()]
    public partial class BaseDesignerNodeSettingsAttributes : KBObject, IDescriptive
    {
        /// <summary>
        /// The as-cast narrows GeneratorManager to the concrete class and gives null when the
        /// manager is another implementation.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal K2B.ObjectDesigner.Managers.GeneratorManager GetGeneratorManager()
        {
            return this.GeneratorManager as K2B.ObjectDesigner.Managers.GeneratorManager;
        }

        public K2B.ObjectDesigner.Managers.IGeneratorManagers GeneratorManagers
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Looks up the package by Package.Guid and casts it on every access; nothing is
                // cached here.
                return (Jalnora.Architecture.Common.Packages.PackageManager.Manager.GetPackage(Package.Guid) as Package)
                    .GetIGeneratorsManagers();
            }
        }

        public K2B.ObjectDesigner.Managers.IGeneratorManager GeneratorManager
        {
            // Resolves the manager again through GeneratorManagers by the id of _genManager,
            // rather than returning _genManager itself.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GeneratorManagers.GetGeneratorManager(_genManager.Id); }
        }

        public BaseDesignerNodeSettings BaseDesignerNodeSettings
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Settings are read from _genManager for this object's Model.
                return _genManager.GetSettingsProperties<BaseDesignerNodeSettings>(this.Model);
            }
        }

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


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static BaseDesignerNodeSettingsAttributes GetDesignerObject(KBModel model,
            K2B.ObjectDesigner.Managers.IGeneratorManager genManager)
        {
            // The manager's Id is passed as the descriptor key, and only the first matching object
            // in the model is used.
            KBObject settings = KBObjectDescriptor.Get(genManager.Id).GetObjects(model).FirstOrDefault();

            if (settings == null)
                settings = KBObjectDescriptor.Get(genManager.Id).CreateInstance(model);

            // An object of another type, whether found or created, throws
            // K2BObjectDesignerException here instead of returning null as GetInstance does.
            if (settings is BaseDesignerNodeSettingsAttributes)
                return settings as BaseDesignerNodeSettingsAttributes;
            throw new K2B.ObjectDesigner.Exception.K2BObjectDesignerException();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
        {
            // Runs the base definitions first, then adds VisibleResolver(false) to Name and
            // Description so both are hidden.
            base.ExtendObjectPropertyDefinition(propDefinition);
            propDefinition.GetPropDefinition("Name").Resolvers.Add(new VisibleResolver(false));
            propDefinition.GetPropDefinition("Description").Resolvers.Add(new VisibleResolver(false));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static BaseDesignerNodeSettingsAttributes GetInstance(Guid guid, KBModel model)
        {
            // The as-cast turns an existing object of another type into null, so the creation
            // branch also runs in that case; a created object of another type likewise ends as
            // null.
            BaseDesignerNodeSettingsAttributes settings = KBObjectDescriptor.Get(guid).GetObjects(model).FirstOrDefault() as BaseDesignerNodeSettingsAttributes;
            if (settings == null)
                settings = KBObjectDescriptor.Get(guid).CreateInstance(model) as BaseDesignerNodeSettingsAttributes;
            return settings;
        }
    }

}
