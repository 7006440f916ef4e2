/*
 * A settings knowledge-base object bound to a generator manager held in the _genManager field.
 * That manager is looked up again on every access: the package's generator-manager collection is
 * searched by _genManager's Id. Settings properties for the object's model are also read through
 * _genManager. Two static lookups return the first object of a descriptor in a model, creating one
 * when none exists. The property definition hides Name and Description.
 */
using System;
using System.Linq;

using Jalnora.SELDAZO.ObjectDesigner.Resolvers;

using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Framework.Properties;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM.Settings
{
	[ObjectPropertyDefinitionNoCache]
	public partial class BaseDesignerNodeSettingsAttributes : KBObject, IDescriptive
	{
		#region Public Methods

		internal GeneratorManager GetGeneratorManager()
		{
			// Yields null when the resolved manager is not the concrete GeneratorManager type.
			return this.GeneratorManager as GeneratorManager;
		}

		#endregion

		#region Class Properties

		#region IDescriptive Members

		bool IDescriptive.IsReadOnly { get { return false; } }

		string IDescriptive.Type { get { return "Settings"; } }
		#endregion
		#endregion

		public IGeneratorManagers GeneratorManagers { get { return (PackageManager.Manager.GetPackage(Package.Guid) as Package).GetIGeneratorsManagers(); } }
		public IGeneratorManager GeneratorManager
		{
			get
			{
				// Returns the entry from the current package collection that matches the stored
				// Id, not _genManager itself.
				return GeneratorManagers.GetGeneratorManager(_genManager.Id);
			}
		}

		#region Class Methods
		/// <summary>
		/// Returns a reference to Generator Settings
		/// </summary>
		public static BaseDesignerNodeSettingsAttributes GetDesignerObject(KBModel model, IGeneratorManager genManager)
		{
			KBObject obj = null;
			// The manager's Id serves as the object-descriptor Guid, and only the first existing
			// object of that kind in the model is taken.
			obj = KBObjectDescriptor.Get(genManager.Id).GetObjects(model).FirstOrDefault();

			if (obj == null)
				obj = KBObjectDescriptor.Get(genManager.Id).CreateInstance(model);

			// Also rejects a descriptor whose objects are of another type, so this method never
			// returns null.
			if (!(obj is BaseDesignerNodeSettingsAttributes))
				throw new SELDAZOObjectDesignerException("Settings object could not be loaded");

			return obj as BaseDesignerNodeSettingsAttributes;
		}

		public BaseDesignerNodeSettings BaseDesignerNodeSettings
		{
			get
			{
				// Read through _genManager for this object's model on each access.
				return _genManager.GetSettingsProperties<BaseDesignerNodeSettings>(this.Model);
			}
		}

		#region KBObject Members
		/// <summary>
		/// Extends the property definitions and hides the Name and Description properties.
		/// </summary>
		/// <param name="propDefinition">The property collection.</param>
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
		{
			// The base definitions are built first, so the Name and Description entries exist
			// before resolvers are added to them.
			base.ExtendObjectPropertyDefinition(propDefinition);

			propDefinition.GetPropDefinition("Name").Resolvers.Add(new VisibleResolver(false));

			propDefinition.GetPropDefinition("Description").Resolvers.Add(new VisibleResolver(false));
		}

		#endregion


		public static BaseDesignerNodeSettingsAttributes GetInstance(Guid guid, KBModel model)
		{
			BaseDesignerNodeSettingsAttributes nodeSettings = null;
			nodeSettings = KBObjectDescriptor.Get(guid).GetObjects(model).FirstOrDefault() as BaseDesignerNodeSettingsAttributes;

			// Unlike GetDesignerObject, an object of the wrong type gives null here instead of an
			// exception.
			if (nodeSettings == null)
				nodeSettings = KBObjectDescriptor.Get(guid).CreateInstance(model) as BaseDesignerNodeSettingsAttributes;

			return nodeSettings;
		}
		#endregion
	}
}
