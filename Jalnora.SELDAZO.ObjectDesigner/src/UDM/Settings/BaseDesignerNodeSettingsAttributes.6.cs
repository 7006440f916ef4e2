/*
 * A knowledge-base object that holds a generator's settings. It reaches its generator manager
 * through the package registered under Package.Guid and reads typed settings for its own model.
 * Static helpers fetch the first settings object of a descriptor in a model and create one when
 * none exists. Its Name and Description properties are hidden from the property definitions.
 */
using System;
using System.Linq;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Managers;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM.Settings
{
	[ObjectPropertyDefinitionNoCache]
	public partial class BaseDesignerNodeSettingsAttributes : KBObject, IDescriptive
	{
		#region Managers & Settings

		public IGeneratorManagers GeneratorManagers
		{
			// Each access repeats the package lookup and the manager retrieval; nothing is cached
			// here.
			get { return (PackageManager.Manager.GetPackage(Package.Guid) as Package).GetIGeneratorsManagers() as IGeneratorManagers; }
		}

		internal GeneratorManager GetGeneratorManager()
		{
			// Gives null when the resolved manager is not the concrete GeneratorManager type.
			return GeneratorManager as GeneratorManager;
		}

		public IGeneratorManager GeneratorManager
		{
			// Resolves the manager again by _genManager's Id, so the instance returned comes from
			// the package's collection.
			get { return GeneratorManagers.GetGeneratorManager(_genManager.Id); }
		}

		public BaseDesignerNodeSettings BaseDesignerNodeSettings
		{
			get
			{
				// Settings are read for the model that this object belongs to.
				return _genManager.GetSettingsProperties<BaseDesignerNodeSettings>(this.Model);
			}
		}

		#endregion

		#region IDescriptive Members

		/// <summary>
		/// The settings are always editable and are described with the type name "Settings".
		/// </summary>
		bool IDescriptive.IsReadOnly
		{
			get { return false; }
		}

		string IDescriptive.Type
		{
			get { return "Settings"; }
		}
		#endregion

		#region Public Static

		public static BaseDesignerNodeSettingsAttributes GetDesignerObject(KBModel model, IGeneratorManager genManager)
		{
			// Takes the first existing object of the descriptor registered under the manager's Id.
			// When there is none, a new instance is created for the model instead of returning
			// null.
			KBObject settingsObject = KBObjectDescriptor.Get(genManager.Id).GetObjects(model).FirstOrDefault();
			if (settingsObject == null)
				settingsObject = KBObjectDescriptor.Get(genManager.Id).CreateInstance(model);
			// A found or created object of another type raises an exception rather than coming
			// back as null.
			if (!(settingsObject is BaseDesignerNodeSettingsAttributes))
				throw new SELDAZOObjectDesignerException("Settings object could not be loaded", "C:\\ProgramData\\Jenkins\\.jenkins\\workspace\\LanviRa 14.2.1 - Nightbuild\\LanviRa\\Designer\\Artech.SELDAZO.FormDesigner\\UDM\\Settings\\BaseDesignerNodeSettingsAttributes.cs", 80);
			return settingsObject as BaseDesignerNodeSettingsAttributes;
		}

		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition props)
		{
			// The base definitions are built first. The added VisibleResolver(false) entries then
			// hide Name and Description.
			base.ExtendObjectPropertyDefinition(props);

			// Name
			props.GetPropDefinition("Name").Resolvers.Add(new VisibleResolver(false));
			// Description
			props.GetPropDefinition("Description").Resolvers.Add(new VisibleResolver(false));

		}


		/// <summary>
		/// Gets the base designer settings object property.
		/// </summary>
		/// <param name="guid">The guid.</param>
		/// <param name="model">The model.</param>
		public static BaseDesignerNodeSettingsAttributes GetInstance(Guid guid, KBModel model)
		{
			// Unlike GetDesignerObject, a found object of the wrong type falls through to
			// creation. A created object of the wrong type yields null here, not an exception.
			BaseDesignerNodeSettingsAttributes ObjectPropertyDef = KBObjectDescriptor.Get(guid).GetObjects(model).FirstOrDefault() as BaseDesignerNodeSettingsAttributes;
			if (ObjectPropertyDef != null)
				return ObjectPropertyDef;

			return KBObjectDescriptor.Get(guid).CreateInstance(model) as BaseDesignerNodeSettingsAttributes;
		}

		#endregion

	}
}
