/*
 * A KB object that holds a generator's settings. It reaches its generator manager through the
 * package registered under Package.Guid, keyed by _genManager.Id, and reads its node settings from
 * that manager for its own model. The static factories return the first object of the descriptor's
 * type already in a model, creating one when none exists. Its property definition hides Name and
 * Description.
 */
using System;
using System.Linq;
using Artech.Architecture.BL.Framework.Services;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Storage;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings.NodeSettings;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.BL.AppLogger;
using Jalnora.SELDAZO.ObjectDesigner.Export;
using Jalnora.SELDAZO.ObjectDesigner.Import;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Export.OfflineResources;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM.Settings
{
	[ObjectPropertyDefinitionNoCache]
	public partial class BaseDesignerNodeSettingsAttributes : KBObject, Jalnora.Common.Properties.IDescriptive
	{
		/// <summary>
		/// Returns null when the resolved manager is not the concrete GeneratorManager type.
		/// </summary>
		internal GeneratorManager GetGeneratorManager()
		{
			return GeneratorManager as GeneratorManager;
		}

		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				// Resolved afresh on every read, with no caching.
				IGeneratorManagers gxPackageManager = (PackageManager.Manager.GetPackage(Package.Guid) as Package).GetIGeneratorsManagers();
				return gxPackageManager;
			}
		}

		public IGeneratorManager GeneratorManager
		{
			get
			{
				// Each read repeats the package lookup in GeneratorManagers, then selects the
				// manager by _genManager's Id.
				return GeneratorManagers.GetGeneratorManager(_genManager.Id);
			}
		}

		/// <summary>
		/// Fetched from _genManager for this object's Model on every access.
		/// </summary>
		public Jalnora.SELDAZO.ObjectDesigner.UDM.Settings.NodeSettings.BaseDesignerNodeSettings BaseDesignerNodeSettings { get { return _genManager.GetSettingsProperties<Jalnora.SELDAZO.ObjectDesigner.UDM.Settings.NodeSettings.BaseDesignerNodeSettings>(this.Model); } }

		bool Jalnora.Common.Properties.IDescriptive.IsReadOnly
		{
			get { return false; }
		}
		string Jalnora.Common.Properties.IDescriptive.Type
		{
			get { return "Settings"; }
		}

		/// <summary>
		/// Gives one object per model: the first existing one, otherwise a new instance. Unlike
		/// GetInstance, a result of another type throws instead of returning null.
		/// </summary>
		public static BaseDesignerNodeSettingsAttributes GetDesignerObject(KBModel model, IGeneratorManager genManager)
		{
			KBObject obj = KBObjectDescriptor.Get(genManager.Id).GetObjects(model).FirstOrDefault();
			if (obj == null)
				obj = KBObjectDescriptor.Get(genManager.Id).CreateInstance(model);
			if (obj is BaseDesignerNodeSettingsAttributes == false)
				throw new SELDAZOObjectDesignerException("Settings object could not be loaded");
			return obj as BaseDesignerNodeSettingsAttributes;
		}

		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition props)
		{
			// The base definitions run first so that Name and Description exist before
			// VisibleResolver(false) hides them.
			base.ExtendObjectPropertyDefinition(props);
			((PropertiesDefinition)props).GetPropDefinition("Name").Resolvers.Add(new VisibleResolver(false));
			((PropertiesDefinition)props).GetPropDefinition("Description").Resolvers.Add(new VisibleResolver(false));
		}

		/// <summary>
		/// Same lookup-or-create as GetDesignerObject, but keyed by a raw Guid. A wrong type yields
		/// null.
		/// </summary>
		public static BaseDesignerNodeSettingsAttributes GetInstance(Guid guid, KBModel model)
		{
			BaseDesignerNodeSettingsAttributes settings = KBObjectDescriptor.Get(guid).GetObjects(model).FirstOrDefault() as BaseDesignerNodeSettingsAttributes;

			if (settings == null)
				settings = KBObjectDescriptor.Get(guid).CreateInstance(model) as BaseDesignerNodeSettingsAttributes;
			return settings;
		}
	}
}
