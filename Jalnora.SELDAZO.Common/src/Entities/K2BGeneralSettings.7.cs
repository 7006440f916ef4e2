/*
 * Defines the general-settings KB object and exposes most of its settings as static properties
 * that read and write one shared default instance, usually by property key. The static constructor
 * sets up the version threshold, the current version, the instance cache and the object GUID, then
 * subscribes the migration handler to GeneralSettingsVersionChanged. When that event is raised for
 * settings coming from before 14.2 whose design system setting is still default, the handler picks
 * a design system family and saves. The OnBeforeSaveKBObject override stamps an object with the
 * assembly's current version whenever its stored version is older.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using LanviRa.Utils;
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Jalnora.SELDAZO.Common.Entities
{
	using Artech.Common.Helpers;
	using Jalnora.SELDAZO.Common.PropertyDefinitions;
	using Jalnora.SELDAZO.Common.Resolvers;

	[KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", (Architecture.Common.ObjectTypeFlags)31)]
	[System.Runtime.InteropServices.Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	public partial class K2BGeneralSettings : KBObject
	{

		/// <summary>
		/// Static, so subscribers stay attached until removed; the static constructor adds
		/// GeneralSettingsVersionChangedHandler before any other code can subscribe.
		/// </summary>
		public static event EventHandler<GeneralSettingsVersionChangedEventArgs> GeneralSettingsVersionChanged;

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnBeforeSaveKBObject(KBObjectEventArgs args)
		{
			base.OnBeforeSaveKBObject(args);
			// Only ever raises the version: a stored 14.1 with CurrentVersion 14.3 becomes 14.3,
			// while a stored version newer than CurrentVersion is left untouched.
			if (PropertiesDefinition.ObjectVersionProperty.Instance.GetValue(args.KBObject) < K2BGeneralSettings.CurrentVersion)
			{
				PropertiesDefinition.ObjectVersionProperty.Instance.SetValue(args.KBObject, K2BGeneralSettings.CurrentVersion);
			}
		}

		/// <summary>
		/// Migration threshold: major 14, minor 2, with build and revision undefined, which matters
		/// for comparisons.
		/// </summary>
		static Version Version14_2;
		 

		[MethodImpl(MethodImplOptions.NoInlining)]
		static K2BGeneralSettings()
		{
			Version14_2 = new Version("14.2");
			// The current version is the assembly version, not the informational version that
			// GetLanviRaVersion reads.
			CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version;
			instance = new settings();
			_GeneralSettingsObjectGUID = new Guid("BC393282-EDD3-4c6d-AF0B-AB8F4D28BE42");
			GeneralSettingsVersionChanged += new EventHandler<GeneralSettingsVersionChangedEventArgs>(GeneralSettingsVersionChangedHandler);
		}

		/// <summary>
		/// The event argument is typed object, which the delegate conversion accepts, so it is
		/// type-checked before use and anything else is ignored.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static void GeneralSettingsVersionChangedHandler(object sender, object e)
		{
			// Undefined version parts compare as lower: a FromVersion of 14.1.5 is below 14.2 and
			// migrates, while 14.2 or 14.2.0 does not.
			if (e is GeneralSettingsVersionChangedEventArgs)
            {
				// Migrate level 1 grid Actions turn on to design system family Modern only if coming from version 14.1 or less
				if (PropertiesDefinition.DesignSystemName.IfIsDefault(((GeneralSettingsVersionChangedEventArgs)e).GeneralSettings) && ((GeneralSettingsVersionChangedEventArgs)e).FromVersion < Version14_2)
				{
					// GridActionsVisibility is read from the settings in the event. Anything other
					// than Menu maps to the Modern family.
					PropertiesDefinition.DesignSystemName.SetValue(((GeneralSettingsVersionChangedEventArgs)e).GeneralSettings, Property<GridActionsVisibility>.ConvertTo(((GeneralSettingsVersionChangedEventArgs)e).GeneralSettings.GetPropertyValue("GridActionsVisibility")) != GridActionsVisibility.Menu ? PropertiesDefinition.DesignSystemFamily.ModernDesignSystem : PropertiesDefinition.DesignSystemFamily.DesignSystemofRecord);
					((GeneralSettingsVersionChangedEventArgs)e).GeneralSettings.Save(true);
				}
			}
        }

		#region Instance

		/// <summary>
		/// Returns the cache object itself, for callers that need a per-model lookup instead of the
		/// default instance.
		/// </summary>
		public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// Each static property below goes through here, and every read asks the cache again
		/// instead of holding its own reference.
		/// </summary>
		public static K2BGeneralSettings Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return instance.Instance;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static K2BGeneralSettings GetK2BGeneralSettings(Architecture.Common.Objects.KBModel model)
		{
			// Compares model references, not objects: a model whose reference equals
			// KBModel.Null's falls back to the default Instance; any other model is looked up in
			// the cache.
			return (model.GetRef() != KBModel.Null.GetRef()) ? instance.Get(model) : Instance;
		}



		/// <summary>
		/// Reads and writes the value held by the DesignSystemName property definition, the same
		/// value the version handler migrates.
		/// </summary>
		public static PropertiesDefinition.DesignSystemFamily DesignSystemFamily
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return PropertiesDefinition.DesignSystemName.GetValue(Instance);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				PropertiesDefinition.DesignSystemName.SetValue(Instance, value);
			}
		}

		/// <summary>
		/// The getter converts the stored value to the enum and the setter stores the enum's name
		/// as text; the key is TransactionDescriptionsLayout, not this property's own name.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (DescriptionLayoutValue)Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout"));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
			}
		}

		/// <summary>
		/// Same text round trip as TransactionDescriptionLayout, under the
		/// FiltersDescriptionsLayout key.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (DescriptionLayoutValue)Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout"));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString());
			}
		}

		public static bool IncludeGenericFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter"));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Instance.SetPropertyValue("IncludeGenericFilter", value);
			}
		}

		/// <summary>
		/// Unlike the description layouts, the setter stores the enum value itself; the migration
		/// handler reads this same key to choose a design system family.
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility"));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Instance.SetPropertyValue("GridActionsVisibility", value);
			}
		}

		/// <summary>
		/// Instance property: reads and writes this object through OverflowMenuPositionProperty,
		/// not the shared Instance.
		/// </summary>
		public OverflowMenuPositionEnum OverflowMenuPosition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return OverflowMenuPositionProperty.Instance.GetValue(this);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				OverflowMenuPositionProperty.Instance.SetValue(this, value);
			}
		}

		/// <summary>
		/// Declared per object, yet both accessors go to the shared Instance rather than this.
		/// </summary>
		public bool GenerateGridSettings
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Instance.GetPropertyValue<bool>("GenerateGridSettings");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Instance.SetPropertyValue("GenerateGridSettings", value);
			}
		}

		public static bool GenerateRecordCountTextblock
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock"));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Instance.SetPropertyValue("GenerateRecordCountTextblock", value);
			}
		}

		/// <summary>
		/// Backed by the PanelTitles property definition rather than a string key.
		/// </summary>
		public static bool GeneratePanelTitles
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return PropertiesDefinition.PanelTitles.GetValue(Instance);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				PropertiesDefinition.PanelTitles.SetValue(Instance, value);
			}
		}

		public static KBObjectReference CollapsibleOpenImage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Instance.SetPropertyValue("CollapsibleOpenImage", value);
			}
		}

		/// <summary>
		/// Resolves the settings of the current KB model, then decodes the name of the shared
		/// Instance's open image reference with them.
		/// </summary>
		public static string CollapsibleOpenImageName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetK2BGeneralSettings(Services.Current.CurrentKBModel).DecodeImageReferenceString(CollapsibleOpenImage.Name);
			}
		}

		/// <summary>
		/// This and the next two properties are plain strings stored by key on the shared Instance.
		/// </summary>
		public static string ComponentContainerCollapsedClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Instance.SetPropertyValue("ComponentContainerCollapsedClass", value);
			}
		}

		public static string ComponentContainerClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Instance.GetPropertyValue<string>("ComponentContainerClass");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Instance.SetPropertyValue("ComponentContainerClass", value);
			}
		}

		public static string ComponentIconClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Instance.GetPropertyValue<string>("ComponentIconClass");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Instance.SetPropertyValue("ComponentIconClass", value);
			}
		}

		public static KBObjectReference CollapsibleCollapseImage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Instance.SetPropertyValue("CollapsibleCollapseImage", value);
			}
		}

		/// <summary>
		/// Like OverflowMenuPosition, kept on this object through its own property definition.
		/// </summary>
		public KBObjectReference ComponentUserControl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GeneralSettingsComponentUserControlProperty.Instance.GetValue(this);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				GeneralSettingsComponentUserControlProperty.Instance.SetValue(this, value);
			}
		}

		/// <summary>
		/// Decodes with the settings of this object's own model, which GetK2BGeneralSettings maps
		/// to the default Instance when that model is the null model.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetComponentUserControlName()
		{
			return GetK2BGeneralSettings(this.Model).DecodeImageReferenceString(ComponentUserControl.Name);
		}

		/// <summary>
		/// Same lookup as CollapsibleOpenImageName, applied to the collapse image.
		/// </summary>
		public static string CollapsibleCollapseImageName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetK2BGeneralSettings(Services.Current.CurrentKBModel).DecodeImageReferenceString(CollapsibleCollapseImage.Name);
			}
		}

		/// <summary>
		/// Parses the first AssemblyInformationalVersionAttribute of this assembly; if the
		/// attribute is absent, or its text cannot be parsed by Version (for example, text with a
		/// suffix), this throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Version GetLanviRaVersion()
		{
			return new Version(((System.Reflection.AssemblyInformationalVersionAttribute)
				(typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false)[0])).InformationalVersion);
		}
		#endregion
	}
}
