/*
 * Exposes one model-wide settings object as a knowledge-base entity, found under a fixed GUID and
 * reached through a single-instance cache. The static constructor sets that GUID, the running
 * assembly's version, the cache and a version-change handler, and it does so before any member is
 * used. When the handler gets a version older than 14.2, it picks a default design system family.
 * Saving runs the version conversion first and then stamps the object with the current version.
 * Most accessors are static and read or write named properties on the shared Instance, while a few
 * act on the object itself.
 */
using System;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Resolvers;
using System.Reflection;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.Entities
{
	[KBObjectDescriptor("", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", ObjectTypeFlags.Visible | ObjectTypeFlags.Static | ObjectTypeFlags.Exportable | ObjectTypeFlags.NonModifiable)]
	[System.Runtime.InteropServices.Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	public partial class SELDAZOGeneralSettings : KBObject
	{
		/// <summary>
		/// The static constructor subscribes GeneralSettingsVersionChangedHandler, so every raise
		/// of this event also runs the design-system default step.
		/// </summary>
		public static event EventHandler<GeneralSettingsVersionChangedEventArgs> GeneralSettingsVersionChanged;

		/// <summary>
		/// For the SELDAZOModel flag model this tests the shared Instance; for any other model it
		/// tests the result of the per-model cache lookup.
		/// </summary>
		public static bool IsSaved(KBModel model)
		{
            return GetSELDAZOGeneralSettings(model) != null;
        }

        /// <summary>
        /// Looks up the entity by the fixed settings GUID; the 'as' cast gives null when the result
        /// is not a SELDAZOGeneralSettings.
        /// </summary>
        private static SELDAZOGeneralSettings Get(object model)
        {
            return Services.Entity.Get(model, _GeneralSettingsObjectGUID) as SELDAZOGeneralSettings;
		}

		/// <summary>
		/// Conversion runs before the stamp, so upgrade steps still see the stored older version.
		/// The version is only raised, never lowered: a stored 14.1 with CurrentVersion 15.0
		/// becomes 15.0, while a stored 16.0 is left as it is.
		/// </summary>
		protected override void OnBeforeSaveKBObject(KBObjectEventArgs args)
		{
			ConvertToHigherVersions(args);
			if (PropertiesDefinition.ObjectVersionProperty.Instance.GetValue(args.KBObject) < CurrentVersion)
			{
				PropertiesDefinition.ObjectVersionProperty.Instance.SetValue(args.KBObject, CurrentVersion);
			}
		}

        private static readonly Guid _GeneralSettingsObjectGUID;
        static SELDAZOGeneralSettings() 
		{
			_GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
            // Takes the version of the assembly this class is compiled into, which is the version
            // used to stamp saved objects.
            CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version;
            instance = new Settings();
            Version14_2 = new Version("14.2");
            // Subscribing here attaches the handler once per application domain, before any code
            // can raise the event.
            GeneralSettingsVersionChanged += GeneralSettingsVersionChangedHandler;
		}

		private static void GeneralSettingsVersionChangedHandler(object sender, EventArgs e)
		{
		    // Version comparison counts a missing component as lower than zero. So a FromVersion
		    // of 14.1 applies the default, 14.2 does not, and 14.2.0 also does not, because 14.2.0
		    // is greater than 14.2.
		    if (((GeneralSettingsVersionChangedEventArgs)e).FromVersion < Version14_2)
		    {
                // Nothing changes when the design-system property is not installed on the settings
                // object being upgraded.
                if (EntityServiceHelper.IsInstalled(GeneralSettingsDesignSystemProperty.Instance, ((GeneralSettingsVersionChangedEventArgs)e).GeneralSettings))
                {
					//Choose default DesignSystem
					((Property<PropertiesDefinition.DesignSystemFamily>)GeneralSettingsDesignSystemProperty.Instance).SetValue(((GeneralSettingsVersionChangedEventArgs)e).GeneralSettings, 
						!EntityServiceHelper.UsesLanviRaDesignSystem(((GeneralSettingsVersionChangedEventArgs)e).GeneralSettings.Model) ? PropertiesDefinition.DesignSystemFamily.GX : PropertiesDefinition.DesignSystemFamily.LanviRa);

					// Runs only after the family has been set, so the chosen flag never marks a
					// settings object that is still unset.
					EntityServiceHelper.SetDesignSystemChosen(((GeneralSettingsVersionChangedEventArgs)e).GeneralSettings, true);
                }
            }
        }
        public static SingleInstanceObject<SELDAZOGeneralSettings> InstanceCache => instance;
		/// <summary>
		/// Reads the instance held by the cache that the static constructor created.
		/// </summary>
		public static SELDAZOGeneralSettings Instance => instance.Instance;
		/// <summary>
		/// Calls the cache's Get for every model except the SELDAZOModel flag model.
		/// </summary>
		public static SELDAZOGeneralSettings GetSELDAZOGeneralSettings(KBModel model)
		{
            // The SELDAZOModel flag model always resolves to the shared Instance; any other model
            // goes through the per-model cache.
            return model != K2Bflags.Instance.SELDAZOModel 
                ? InstanceCache.Get(model) 
                : (SELDAZOGeneralSettings)Instance;
		}
		public static PropertiesDefinition.DesignSystemFamily DesignSystemFamily
		{
			get
			{
				return GeneralSettingsDesignSystemProperty.Instance.GetValue(Instance);
			}
			set
			{
				GeneralSettingsDesignSystemProperty.Instance.SetValue(Instance, value);
			}
		}

		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			get
			{
				// The layout is stored as the enum's name (see the setter's ToString), and
				// ConvertTo turns that text back into a DescriptionLayoutValue, naming the
				// property it converts.
				return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout"), "TransactionDescriptionsLayout");
			}
			set
			{
				Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
			}
		}

		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			get
			{
				return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout"), "FiltersDescriptionsLayout");
			}
			set
			{
				Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString());
			}
		}
        public static bool IncludeGenericFilter
        {
            get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter"), "IncludeGenericFilter"); }
            // Unlike the description layouts, this setter stores the value as it is, with no
            // string conversion.
            set { Instance.SetPropertyValue("IncludeGenericFilter", value); }
        }
        public static GridActionsVisibility GridActionsVisibility
        {
            get { return Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility"), "GridActionsVisibility"); }
            set { Instance.SetPropertyValue("GridActionsVisibility", value); }
        }

		/// <summary>
		/// Instance members such as this one act on this object rather than on the shared static
		/// Instance.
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

		/// <summary>
		/// Although it is an instance property, it reads and writes the shared Instance, not this
		/// object.
		/// </summary>
		public bool GenerateGridSettings
		{
			get
			{
				return Instance.GetPropertyValue<bool>("GenerateGridSettings");
			}
			set
			{
				Instance.SetPropertyValue("GenerateGridSettings", value);
			}
		}


        public static bool GenerateRecordCountTextblock
        {
            get
            {
                // Uses the name constant from the property definition class, so the getter and the
                // setter always use the same key.
                return Property<bool>.ConvertTo(Instance.GetPropertyValue(PropertyDefinitions.GenerateRecordCountTextblockProperty.PropertyName), PropertyDefinitions.GenerateRecordCountTextblockProperty.PropertyName);
            }
            set
            {
                Instance.SetPropertyValue(PropertyDefinitions.GenerateRecordCountTextblockProperty.PropertyName, value);
            }
        }

		public static bool GeneratePanelTitles
		{
			get
			{
				return PropertyDefinitions.GeneratePanelTitlesProperty.Instance.GetValue(Instance);
			}
			set
			{
				PropertyDefinitions.GeneratePanelTitlesProperty.Instance.SetValue(Instance, value);
			}
		}
        public static KBObjectReference CollapsibleOpenImage
        {
            get { return Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
            set { Instance.SetPropertyValue("CollapsibleOpenImage", value); }
        }

        /// <summary>
        /// Looks up the referenced image object by its key in the shared Instance's model and
        /// returns that object's name.
        /// </summary>
        public static string CollapsibleOpenImageName => KBObject.Get(Instance.Model, CollapsibleOpenImage.ObjKey).Name;

        public static string ComponentContainerCollapsedClass
        {
            get { return Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass"); }
            set { Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
        }
        public static string ComponentContainerClass
        {
            get { return Instance.GetPropertyValue<string>("ComponentContainerClass"); }
            set { Instance.SetPropertyValue("ComponentContainerClass", value); }
        }
        public static string ComponentIconClass
        {
            get { return Instance.GetPropertyValue<string>("ComponentIconClass"); }
            set { Instance.SetPropertyValue("ComponentIconClass", value); }
        }
        public static KBObjectReference CollapsibleCollapseImage
        {
            get { return Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }
            set { Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
        }
        public KBObjectReference ComponentUserControl
        {
            get { return PropertyDefinitions.GeneralSettingsComponentUserControlProperty.Instance.GetValue(this); }
            set { PropertyDefinitions.GeneralSettingsComponentUserControlProperty.Instance.SetValue(this, value); }
        }
        /// <summary>
        /// The name is resolved against this object's own Model, not against the shared Instance's
        /// model.
        /// </summary>
        public string GetComponentUserControlName()
        {
            return ComponentUserControl.GetName(Model);
        }
        public string ComboSelectorCaption
		{
			get
			{
				return PropertyDefinitions.GeneralSettingsComboSelectorCaptionProperty.Instance.GetValue(this);
			}
			set
			{
                PropertyDefinitions.GeneralSettingsComboSelectorCaptionProperty.Instance.SetValue(this, value);
			}
		}

        /// <summary>
        /// Works like CollapsibleOpenImageName, but for the collapse image reference.
        /// </summary>
        public static string CollapsibleCollapseImageName => KBObject.Get(Instance.Model, CollapsibleCollapseImage.ObjKey).Name;

        private Version GetLanviRaVersion()
		{
			// Takes the first informational-version attribute of this assembly. The text must be a
			// plain dotted number such as 15.0.1, because the Version constructor throws on any
			// other format.
			return new Version((typeof(SELDAZOGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0] as AssemblyInformationalVersionAttribute).InformationalVersion);
		}
	}
}
