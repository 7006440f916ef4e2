/*
 * Defines a knowledge-base object that holds general generation settings and exposes most of them
 * as static properties that read and write one shared cached instance. A static constructor builds
 * that cache, records the running assembly's version and subscribes a migration handler to a
 * static version-changed event. Before each save, the object's stored version is raised to the
 * assembly version, and the handler fills in a design-system family for settings coming from
 * versions older than 14.2. Some settings go through typed property-definition singletons and
 * others through string keys.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Common.Framework.Property;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common;
using Artech.Architecture.UI.Framework.Services;
using System.Reflection;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Genexus.Common.Objects.Packages.Standard.Grid;
using System.Runtime.InteropServices;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.Entities
{
	[KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", (ObjectTypeFlags)31)]
	[Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	public partial class K2BGeneralSettings: KBObject
	{
		/// <summary>
		/// Static, so every subscriber sees every raise, whatever the settings object; the static
		/// constructor adds the migration handler.
		/// </summary>
		public static event EventHandler<K2BGeneralSettings.GeneralSettingsVersionChangedEventArgs> GeneralSettingsVersionChanged;

		protected override void OnBeforeSaveKBObject(KBObjectEventArgs args)
		{
			base.OnBeforeSaveKBObject(args);
			// Version comparison only ever raises the stamp: a stored 14.1 under assembly 14.3
			// becomes 14.3, while a stored 14.3 under assembly 14.1 stays 14.3.
			if (ObjectVersionProperty.Instance.GetValue(args.KBObject) < K2BGeneralSettings.CurrentVersion)
			{
				ObjectVersionProperty.Instance.SetValue(args.KBObject, K2BGeneralSettings.CurrentVersion);
			}
		}

		static K2BGeneralSettings()
		{
			K2BGeneralSettings._GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
			// The assembly version is the target that OnBeforeSaveKBObject stamps on each saved
			// object.
			K2BGeneralSettings.CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version;
			K2BGeneralSettings.instance = new K2BGeneralSettings.settings();
			// The 14.2 threshold and the other fields are assigned before the handler is
			// subscribed below.
			K2BGeneralSettings.Version14_2 = new Version("14.2");
			K2BGeneralSettings.GeneralSettingsVersionChanged += new EventHandler<K2BGeneralSettings.GeneralSettingsVersionChangedEventArgs>(K2BGeneralSettings.GeneralSettingsVersionChangedHandler);
		}

		private static void GeneralSettingsVersionChangedHandler(object sender, object e)
		{
			// The handler acts only on an upgrade from below 14.2 where the family is still at its
			// default, so an explicit choice is never overwritten. For example, FromVersion 14.1
			// with a default family picks Outsystems if the model has that design system selected
			// and K2B otherwise; FromVersion 14.2 is skipped because it is not less than 14.2.
			if (((K2BGeneralSettings.GeneralSettingsVersionChangedEventArgs)e).FromVersion < K2BGeneralSettings.Version14_2 && ((LanviRa.Utils.Property<LanviRa.Utils.PropertiesDefinition.DesignSystemFamily>)DesignSystemFamilyProperty.Instance).IsDefault(((K2BGeneralSettings.GeneralSettingsVersionChangedEventArgs)e).GeneralSettings))
			{
				((LanviRa.Utils.Property<LanviRa.Utils.PropertiesDefinition.DesignSystemFamily>)DesignSystemFamilyProperty.Instance).SetValue(((K2BGeneralSettings.GeneralSettingsVersionChangedEventArgs)e).GeneralSettings, OutSystemsDesignSystemHelper.IsOutSystemsDesignSystemSelected(((K2BGeneralSettings.GeneralSettingsVersionChangedEventArgs)e).GeneralSettings.Model) ? LanviRa.Utils.PropertiesDefinition.DesignSystemFamily.Outsystems : LanviRa.Utils.PropertiesDefinition.DesignSystemFamily.K2B);
				((K2BGeneralSettings.GeneralSettingsVersionChangedEventArgs)e).GeneralSettings.IsModified = true;
			}
		}

		public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
		{
			get
			{
				return K2BGeneralSettings.instance;
			}
		}

		/// <summary>
		/// Most static settings below read and write this single cached object rather than a
		/// per-model one.
		/// </summary>
		public static K2BGeneralSettings Instance
		{
			get
			{
				return K2BGeneralSettings.instance.Instance;
			}
		}

		public static K2BGeneralSettings GetK2BGeneralSettings(Jalnora.Architecture.Common.Objects.KBModel model)
		{
			// When the model's KB design model is the current UI model, the shared Instance is
			// returned; any other model is looked up in the cache by model.
			if (model.KB.DesignModel == UIServices.KB.CurrentModel)
			{
				return K2BGeneralSettings.Instance;
			}
			return K2BGeneralSettings.instance.Get(model);
		}

		public static LanviRa.Utils.PropertiesDefinition.DesignSystemFamily DesignSystemFamily
		{
			get
			{
				return ((LanviRa.Utils.Property<LanviRa.Utils.PropertiesDefinition.DesignSystemFamily>)DesignSystemFamilyProperty.Instance).GetValue(K2BGeneralSettings.Instance);
			}
			set
			{
				((LanviRa.Utils.Property<LanviRa.Utils.PropertiesDefinition.DesignSystemFamily>)DesignSystemFamilyProperty.Instance).SetValue(K2BGeneralSettings.Instance, value);
			}
		}

		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			get
			{
				// This setting is kept under a string key and converted back to the enum on read.
				return LanviRa.Utils.Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout"));
			}
			set
			{
				// The setter stores the enum's name as text, while GridActionsVisibility below
				// stores the value itself.
				K2BGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
			}
		}

		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			get
			{
				return LanviRa.Utils.Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout"));
			}
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString());
			}
		}

		public static bool IncludeGenericFilter
		{
			get
			{
				return LanviRa.Utils.Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter"));
			}
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value);
			}
		}

		public static GridActionsVisibility GridActionsVisibility
		{
			get
			{
				return LanviRa.Utils.Property<GridActionsVisibility>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility"));
			}
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value);
			}
		}

		/// <summary>
		/// This instance property goes through a property-definition singleton bound to this
		/// object, not to the shared Instance.
		/// </summary>
		public OverflowMenuPositionEnum OverflowMenuPosition
		{
			get
			{
				return OverflowMenuPositionProperty.Instance.GetValue(this);
			}
			set
			{
				OverflowMenuPositionProperty.Instance.SetValue(this, value);
			}
		}

		public bool GenerateGridSettings
		{
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<bool>("GenerateGridSettings");
			}
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("GenerateGridSettings", value);
			}
		}

		public static bool GenerateRecordCountTextblock
		{
			get
			{
				return LanviRa.Utils.Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock"));
			}
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value);
			}
		}

		public static bool GeneratePanelTitles
		{
			get
			{
				// The typed property definition is used here instead of a string key, like
				// DesignSystemFamily above.
				return ((LanviRa.Utils.Property<bool>)GeneratePanelTitlesProperty.Instance).GetValue(K2BGeneralSettings.Instance);
			}
			set
			{
				((LanviRa.Utils.Property<bool>)GeneratePanelTitlesProperty.Instance).SetValue(K2BGeneralSettings.Instance, value);
			}
		}

		public static KBObjectReference CollapsibleOpenImage
		{
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage");
			}
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleOpenImage", value);
			}
		}

		public static string CollapsibleOpenImageName
		{
			get
			{
				// The stored image reference is resolved to a name against the shared Instance's
				// model.
				return K2BGeneralSettings.CollapsibleOpenImage.ResolveName(K2BGeneralSettings.Instance.Model);
			}
		}

		public static string ComponentContainerCollapsedClass
		{
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass");
			}
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerCollapsedClass", value);
			}
		}

		public static string ComponentContainerClass
		{
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerClass");
			}
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerClass", value);
			}
		}

		public static string ComponentIconClass
		{
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentIconClass");
			}
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("ComponentIconClass", value);
			}
		}

		public static KBObjectReference CollapsibleCollapseImage
		{
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage");
			}
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleCollapseImage", value);
			}
		}

		public KBObjectReference ComponentUserControl
		{
			get
			{
				// This reads and writes this object through its property definition, so separate
				// settings objects can hold different controls.
				return Jalnora.SELDAZO.Common.PropertyDefinitions.GeneralSettingsComponentUserControlProperty.Instance.GetValue(this);
			}
			set
			{
				Jalnora.SELDAZO.Common.PropertyDefinitions.GeneralSettingsComponentUserControlProperty.Instance.SetValue(this, value);
			}
		}

		public string GetComponentUserControlName()
		{
			// The name is resolved against this object's own model rather than the shared
			// Instance's.
			return this.ComponentUserControl.ResolveName(this.Model);
		}

		public static string CollapsibleCollapseImageName
		{
			get
			{
				return K2BGeneralSettings.CollapsibleCollapseImage.ResolveName(K2BGeneralSettings.Instance.Model);
			}
		}

		private Version GetLanviRaVersion()
		{
			// Only the first informational-version attribute is read. Indexing throws if the
			// assembly has none, and the Version constructor throws on text that is not a plain
			// dotted number, such as a version with a pre-release suffix.
			return new Version((typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0] as AssemblyInformationalVersionAttribute).InformationalVersion);
		}
	}
}
