/*
 * Holds a model's settings object for one generator. The static factories return the first
 * existing object of a descriptor type in the model, or create one. _genManager must be set before
 * GeneratorManager or BaseDesignerNodeSettings is read: its Id selects the current manager from
 * this object's package, and it also supplies the settings. Name and Description are hidden from
 * property editing.
 */
using System;
using System.Linq;
using Jalnora.Architecture.Common;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Packages;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Exception;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM.Settings
{
	[ObjectPropertyDefinitionNoCache]
	public partial class BaseDesignerNodeSettingsAttributes : KBObject, IDescriptive
	{

		/// <summary>
		/// Yields null when the manager from GeneratorManager is not the concrete
		/// Managers.GeneratorManager.
		/// </summary>
		internal Managers.GeneratorManager GetGeneratorManager()
		{
			return GeneratorManager as Managers.GeneratorManager;
		}

		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				Package pkgModel = PackageManager.Manager.GetPackage(Package.Guid) as Package;
				return pkgModel.GetIGeneratorsManagers();
			}			
		}		
		public IGeneratorManager GeneratorManager
		{
			get
			{
        // The assert runs only in debug builds; in release a null _genManager fails when Id is
        // read.
        System.Diagnostics.Debug.Assert(_genManager != null);
        
        return this.GeneratorManagers.GetGeneratorManager(_genManager.Id);
			}
		}

		public BaseDesignerNodeSettings BaseDesignerNodeSettings
		{
			get
			{
				return _genManager.GetSettingsProperties<BaseDesignerNodeSettings>(this.Model);
			}
		}

		#region IDescriptive overrides

		bool IDescriptive.IsReadOnly { get { return false; } }
		string IDescriptive.Type
		{
			get
			{
				return "Settings";
			}
		}
		#endregion //IDescriptive methods

		/// <summary>
		/// The generator manager's Id serves as the object type Guid, and an object of another
		/// class causes the exception.
		/// </summary>
		public static BaseDesignerNodeSettingsAttributes GetDesignerObject(KBModel model, IGeneratorManager genManager)
		{
			KBObject kbObject = KBObjectDescriptor.Get(genManager.Id).GetObjects(model).FirstOrDefault();
			if (kbObject == null)
				kbObject = KBObjectDescriptor.Get(genManager.Id).CreateInstance(model);

			if (kbObject is BaseDesignerNodeSettingsAttributes)
				return kbObject as BaseDesignerNodeSettingsAttributes;
			throw new SELDAZOObjectDesignerException();
		}

		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
		{
			base.ExtendObjectPropertyDefinition(propDefinition);

			propDefinition.GetPropDefinition("Name").Resolvers.Add(new VisibleResolver(false));

			propDefinition.GetPropDefinition("Description").Resolvers.Add(new VisibleResolver(false));
		}

		/// <summary>
		/// Unlike GetDesignerObject, an existing object of another class is passed over and a new
		/// one is created, and null comes back instead of an exception if that is not this class
		/// either.
		/// </summary>
		public static BaseDesignerNodeSettingsAttributes GetInstance(Guid guid, KBModel model)
		{
			BaseDesignerNodeSettingsAttributes property = KBObjectDescriptor.Get(guid).GetObjects(model).FirstOrDefault() as BaseDesignerNodeSettingsAttributes;

			if (property == null)
			{
				property = KBObjectDescriptor.Get(guid).CreateInstance(model) as BaseDesignerNodeSettingsAttributes;
			}
			return property;
		}

	}
}
