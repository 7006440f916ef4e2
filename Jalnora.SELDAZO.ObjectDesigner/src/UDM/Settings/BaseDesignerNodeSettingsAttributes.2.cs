/*
 * Wraps a generator's settings object in a model. It reaches the generator manager through the
 * package's manager collection, loads the typed settings for its model, and hides Name and
 * Description from property editing. Two static factories return the first object the descriptor
 * already holds for a model and create one when there is none. GetDesignerObject throws when the
 * result is not this type, whereas GetInstance returns null in that case. The instance members
 * depend on _genManager, which is assigned outside this file.
 */
using System;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Packages;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Managers;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM.Settings
{
	[ObjectPropertyDefinitionNoCache]
	public partial class BaseDesignerNodeSettingsAttributes : KBObject, IDescriptive
	{
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal Managers.GeneratorManager GetGeneratorManager()
        {
            // The as-cast gives null when the manager is another IGeneratorManager implementation.
            return GeneratorManager as Managers.GeneratorManager;
        }

        public IGeneratorManagers GeneratorManagers
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
                // Looked up again on every read, from the package registered under Package.Guid.
                return (IGeneratorManagers)(PackageManager.Manager.GetPackage(Package.Guid) as Package).GetIGeneratorsManagers();
			}
		}

		public IGeneratorManager GeneratorManager
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get 
			{
				// Fetched by the id of _genManager, so this returns whatever instance the
				// collection currently holds for that id.
				return GeneratorManagers.GetGeneratorManager(_genManager.Id);
			}
		}

		public BaseDesignerNodeSettings BaseDesignerNodeSettings
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Settings are read for this object's own Model.
				return _genManager.GetSettingsProperties<BaseDesignerNodeSettings>(this.Model);
			}
		}

		bool IDescriptive.IsReadOnly
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Settings objects always report themselves as editable.
				return false; 
			}
		}

		string IDescriptive.Type
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return "Settings";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static BaseDesignerNodeSettingsAttributes GetDesignerObject(KBModel model, IGeneratorManager genManager)
		{
            // The descriptor is keyed by the generator manager's id. Only the first object is
            // used, so each model is expected to hold one settings object per generator.
            KBObject obj = KBObjectDescriptor.Get(genManager.Id).GetObjects(model).FirstOrDefault();

            if (obj == null)
            {
                obj = KBObjectDescriptor.Get(genManager.Id).CreateInstance(model);
            }

            // This throws when the existing or newly created object belongs to another type.
            if(!(obj is BaseDesignerNodeSettingsAttributes))
                throw new Exception.SELDAZOObjectDesignerException(string.Format("Settings object could not be loaded"));
            return obj as BaseDesignerNodeSettingsAttributes;
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition props)
		{
			// The base definitions are built first, so the Name and Description entries exist
			// before they are changed.
			base.ExtendObjectPropertyDefinition(props);
			props.GetPropDefinition("Name").Resolvers.Add(new VisibleResolver(false));
			props.GetPropDefinition("Description").Resolvers.Add(new VisibleResolver(false));
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static BaseDesignerNodeSettingsAttributes GetInstance(Guid guid, KBModel model)
		{
			BaseDesignerNodeSettingsAttributes res;
			// Because of the as-cast, an existing object of another type counts as missing and a
			// new instance is created.
			res = KBObjectDescriptor.Get(guid).GetObjects(model).FirstOrDefault() as BaseDesignerNodeSettingsAttributes;
			if (res == null)
			{
				// If the new instance is not of this type either, res stays null and null is
				// returned.
				res = KBObjectDescriptor.Get(guid).CreateInstance(model) as BaseDesignerNodeSettingsAttributes;
			}
			return res;
		}
	}
}
