/*
 * Keeps the knowledge-base-wide SELDAZO settings as a single KBObject identified by a fixed GUID,
 * and declares every setting that object carries. The nested settings class finds that object in a
 * model, creates a new unsaved one when none is found, and rewrites and saves a found object whose
 * Guid differs from the fixed value. Static members hand out one shared cached instance, and all
 * the static setting properties read and write through Instance, so they act on the object behind
 * Instance rather than on a model the caller picks. ExtendObjectPropertyDefinition registers each
 * property's key, type, group path, default, value list and resolvers. The string keys used by the
 * accessors only work because they match those registrations.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Artech.Genexus.Common;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using System.ComponentModel;
using Artech.Common.Properties;
using Artech.Udm.Framework.References;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using System.Drawing;
using Jalnora.SELDAZO.Common.Resolvers;
using System.Drawing.Design;
using Artech.Architecture.Common.UI;

namespace Jalnora.SELDAZO.Common.Entities
{
	[KBObjectDescriptor("", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", (ObjectTypeFlags)31)]
	[Guid("75A2B955-749A-3F29-99E0-AEC666F802A2")]
    public partial class SELDAZOGeneralSettings : KBObject
    {
		#region Static members
		/// <summary>
		/// Fixed identity of the settings object. Get uses it both as the lookup key within a model
		/// and as the Guid it forces onto a found object. With a different value, Get would stop
		/// finding objects stored under this one and would hand back a new, empty instance instead.
		/// </summary>
		private static Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");

		/// <summary>
		/// Single cache shared by the whole type. The private settings subclass gives it the
		/// per-model lookup, and both InstanceCache and GetSELDAZOGeneralSettings read this same
		/// field.
		/// </summary>
		private static SingleInstanceObject<SELDAZOGeneralSettings> instance = new settings();

		/// <summary>
		/// Exposes the cache object itself so callers can reach its SingleInstanceObject members.
		/// Instance below goes through this getter, so replacing the field's value changes what
		/// every static setting property sees.
		/// </summary>
		public static SingleInstanceObject<SELDAZOGeneralSettings> InstanceCache
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return SELDAZOGeneralSettings.instance;
			}
		}

		/// <summary>
		/// Supplies the per-model load-or-create step that SingleInstanceObject calls. Get cannot
		/// return null: a missing key, or a key whose object is not a SELDAZOGeneralSettings, leads
		/// to a freshly constructed instance. A found object is returned after its Guid has been
		/// checked and, if needed, corrected.
		/// </summary>
		private class settings : SingleInstanceObject<SELDAZOGeneralSettings>
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override SELDAZOGeneralSettings Get(KBModel model)
			{
				// Stays null when the model has no key for the fixed GUID, which sends control
				// straight to the creation branch.
				SELDAZOGeneralSettings X = null;
				// GetKey runs twice with the same GUID, once as the existence test and once for
				// the load, so both calls look for the one settings object of this model.
				if (KBObject.GetKey(model, SELDAZOGeneralSettings._GeneralSettingsObjectGUID) != null)
				{
					// The as cast turns an object of another type into null, and that null is then
					// handled exactly like a missing object.
					X = KBObject.Get(model, KBObject.GetKey(model, SELDAZOGeneralSettings._GeneralSettingsObjectGUID)) as SELDAZOGeneralSettings;
				}
				if (X == null)
				{
					// The new object is returned without being saved and without any Guid
					// handling. As long as nothing saves it, each call for a model without stored
					// settings builds yet another instance.
					X = new SELDAZOGeneralSettings(model);
					return X;
				}
				// Only a loaded object whose Guid differs from the fixed value reaches the
				// rewrite. After the assignment, the object carries the same GUID that later
				// lookups pass to GetKey.
				if (!X.Guid.Equals(SELDAZOGeneralSettings._GeneralSettingsObjectGUID))
				{
					X.Guid = SELDAZOGeneralSettings._GeneralSettingsObjectGUID;
					// forceSave ends up true only when the design model has a KBVersion and that
					// version is frozen. When there is no version, it stays false.
					bool forceSave = false;
					if (model.KB.DesignModel.KBVersion != null)
					{
						forceSave = model.KB.DesignModel.KBVersion.IsFrozen;
					}
					// The save runs when forceSave is false, meaning there is no KBVersion or it
					// is not frozen. On a frozen version, the Guid change exists only on the
					// in-memory object that is returned.
					if (!forceSave)
					{
						// Each save gets its own preferences object with ForceSave set to true, so
						// no preference state is shared between calls.
						Jalnora.Architecture.Common.Objects.KBObjectSavePreferences savepreferences = new Jalnora.Architecture.Common.Objects.KBObjectSavePreferences();
						savepreferences.ForceSave = true;
						X.Save(savepreferences);
					}
				}
				// Reached both when the Guid already matched and after the rewrite. In both cases
				// the caller gets the loaded object, not a new one.
				return X;
			}
		}

		/// <summary>
		/// Returns whatever the shared cache currently holds through SingleInstanceObject.Instance.
		/// Every static setting property in this class reads and writes through this getter, so all
		/// of them act on one object.
		/// </summary>
		public static SELDAZOGeneralSettings Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return SELDAZOGeneralSettings.InstanceCache.Instance;
			}
		}

		/// <summary>
		/// Picks between the cached object and a direct lookup. For the model held in
		/// LanviRa.Utils.Context.Model it returns Instance. For any other model it calls
		/// settings.Get on every call, which loads the stored object afresh or constructs a new
		/// unsaved one, bypassing whatever Instance holds.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] public static SELDAZOGeneralSettings GetSELDAZOGeneralSettings(KBModel model)
		{
			if (model == LanviRa.Utils.Context.Model)
			{
				return SELDAZOGeneralSettings.Instance;
			}
			else
			{
				// Calls Get on the shared field directly, so the result for a foreign model is
				// never stored back into the cache by this method.
				return SELDAZOGeneralSettings.instance.Get(model);
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Uses the DefaultUxConfigurationProperty helper instead of a string key.
		/// ExtendObjectPropertyDefinition adds that same helper's PropertyDefinition unchanged, so
		/// the accessor and the registration stay tied to one definition.
		/// </summary>
		public static DefaultUXConfiguration DefaultUXConfiguration
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DefaultUxConfigurationProperty.Instance.GetValue(SELDAZOGeneralSettings.Instance);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				DefaultUxConfigurationProperty.Instance.SetValue(SELDAZOGeneralSettings.Instance, value);
			}
		}

		/// <summary>
		/// The setter stores value.ToString(), because TransactionDescriptionsLayout is registered
		/// as a string restricted to Left and Top. The getter turns the text back with
		/// Property&lt;DescriptionLayoutValue&gt;.ConvertTo. The names of DescriptionLayoutValue
		/// therefore have to match the listed strings for the value list and the conversion to
		/// agree. Note that the accessor name and the key differ in plural form; only the key
		/// string matters.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Property<DescriptionLayoutValue>.ConvertTo(((PropertiesObject)SELDAZOGeneralSettings.Instance).GetPropertyValue("TransactionDescriptionsLayout"));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				((PropertiesObject)SELDAZOGeneralSettings.Instance).SetPropertyValue("TransactionDescriptionsLayout", (object)value.ToString());
			}
		}

		/// <summary>
		/// Same text round trip as TransactionDescriptionLayout, on the FiltersDescriptionsLayout
		/// key. That key is registered in the filters group with the same Left/Top value list and
		/// the same three-value UX configuration resolver.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Property<DescriptionLayoutValue>.ConvertTo(((PropertiesObject)SELDAZOGeneralSettings.Instance).GetPropertyValue("FiltersDescriptionsLayout"));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				((PropertiesObject)SELDAZOGeneralSettings.Instance).SetPropertyValue("FiltersDescriptionsLayout", (object)value.ToString());
			}
		}

		/// <summary>
		/// Stored as the bool itself, matching its registration as typeof(bool) with default true.
		/// Accessors address properties by plain string, so a key that differs in spelling from the
		/// registration silently reads a different property.
		/// </summary>
		public static bool IncludeGenericFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Property<bool>.ConvertTo(((PropertiesObject)SELDAZOGeneralSettings.Instance).GetPropertyValue("IncludeGenericFilter"));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				((PropertiesObject)SELDAZOGeneralSettings.Instance).SetPropertyValue("IncludeGenericFilter", (object)value);
			}
		}

		/// <summary>
		/// Unlike the description layouts, the enum value itself is stored here. This matches the
		/// registration, which uses the GridActionsVisibility enum type with a null default and a
		/// GridActionsVisibilityResolver.
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Property<GridActionsVisibility>.ConvertTo(((PropertiesObject)SELDAZOGeneralSettings.Instance).GetPropertyValue("GridActionsVisibility"));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				((PropertiesObject)SELDAZOGeneralSettings.Instance).SetPropertyValue("GridActionsVisibility", (object)value);
			}
		}

		/// <summary>
		/// Bool passed through unchanged; its registration has default false and sits directly in
		/// the root, with no group path.
		/// </summary>
		public static bool GenerateRecordCountTextblock
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Property<bool>.ConvertTo(((PropertiesObject)SELDAZOGeneralSettings.Instance).GetPropertyValue("GenerateRecordCountTextblock"));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				((PropertiesObject)SELDAZOGeneralSettings.Instance).SetPropertyValue("GenerateRecordCountTextblock", (object)value);
			}
		}

		/// <summary>
		/// Reads and writes through GeneratePanelTitlesProperty, just as DefaultUXConfiguration
		/// uses its helper. ExtendObjectPropertyDefinition takes that helper's PropertyDefinition
		/// and only sets its Description before adding it.
		/// </summary>
		public static bool GeneratePanelTitles
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GeneratePanelTitlesProperty.Instance.GetValue(SELDAZOGeneralSettings.Instance);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				GeneratePanelTitlesProperty.Instance.SetValue(SELDAZOGeneralSettings.Instance, value);
			}
		}

		/// <summary>
		/// Holds a reference to an image object. Its registration passes through ImageRestriction,
		/// which limits the allowed object type to images, and it also gets an ImageResolver built
		/// with its own image name.
		/// </summary>
		public static KBObjectReference CollapsibleOpenImage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ((PropertiesObject)SELDAZOGeneralSettings.Instance).GetPropertyValue<KBObjectReference>("CollapsibleOpenImage");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				((PropertiesObject)SELDAZOGeneralSettings.Instance).SetPropertyValue("CollapsibleOpenImage", (object)value);
			}
		}

		/// <summary>
		/// Resolves the stored reference's EntityKey in the model of Instance and returns that
		/// object's Name. Name is read straight from the lookup result, so this expects
		/// CollapsibleOpenImage to be set and to point at an object present in that model.
		/// </summary>
		public static string CollapsibleOpenImageName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return KBObject.Get(SELDAZOGeneralSettings.Instance.Model, SELDAZOGeneralSettings.CollapsibleOpenImage.EntityKey).Name;
			}
		}

		/// <summary>
		/// Plain string pass-through. The registered default for this key, and for the two
		/// class-name accessors that follow, is a fixed class name under General\Appearance, and no
		/// value list restricts what may be stored.
		/// </summary>
		public static string ComponentContainerCollapsedClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ((PropertiesObject)SELDAZOGeneralSettings.Instance).GetPropertyValue<string>("ComponentContainerCollapsedClass");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				((PropertiesObject)SELDAZOGeneralSettings.Instance).SetPropertyValue("ComponentContainerCollapsedClass", (object)value);
			}
		}

		public static string ComponentContainerClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ((PropertiesObject)SELDAZOGeneralSettings.Instance).GetPropertyValue<string>("ComponentContainerClass");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				((PropertiesObject)SELDAZOGeneralSettings.Instance).SetPropertyValue("ComponentContainerClass", (object)value);
			}
		}

		public static string ComponentIconClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ((PropertiesObject)SELDAZOGeneralSettings.Instance).GetPropertyValue<string>("ComponentIconClass");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				((PropertiesObject)SELDAZOGeneralSettings.Instance).SetPropertyValue("ComponentIconClass", (object)value);
			}
		}

		/// <summary>
		/// Counterpart of CollapsibleOpenImage on the CollapsibleCollapseImage key. It is
		/// registered the same way, with ImageRestriction and an ImageResolver given a different
		/// image name.
		/// </summary>
		public static KBObjectReference CollapsibleCollapseImage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ((PropertiesObject)SELDAZOGeneralSettings.Instance).GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				((PropertiesObject)SELDAZOGeneralSettings.Instance).SetPropertyValue("CollapsibleCollapseImage", (object)value);
			}
		}

		/// <summary>
		/// Same lookup as CollapsibleOpenImageName, applied to the collapse image, with the same
		/// expectation that the reference is set and resolvable in the model of Instance.
		/// </summary>
		public static string CollapsibleCollapseImageName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return KBObject.Get(SELDAZOGeneralSettings.Instance.Model, SELDAZOGeneralSettings.CollapsibleCollapseImage.EntityKey).Name;
			}
		}

		#endregion

		/// <summary>
		/// Builds a Version from this assembly's AssemblyInformationalVersionAttribute. Element 0
		/// is indexed directly, so the attribute must be present, and its text must parse as a
		/// Version. For example, "3.1.2" gives Major 3, Minor 1, Build 2 and Revision -1, while
		/// text with a suffix such as "3.1.2-beta" makes the Version constructor throw a
		/// FormatException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Version GetLanviRaVersion()
		{
			return new Version((((object[])typeof(SELDAZOGeneralSettings).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false))[0] as System.Reflection.AssemblyInformationalVersionAttribute).InformationalVersion);
		}

		/// <summary>
		/// Declares the full property set of the settings object. The base call comes first so
		/// inherited definitions exist, and the last two statements look up Name and Description,
		/// which depends on that order. Each block assigns a new PropDefinition to pimplementation,
		/// adjusts it and adds it. The blocks follow one argument order: key, value type, group
		/// path, a descriptive text and a default value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
        {
            base.ExtendObjectPropertyDefinition(propDefinition);

            // Reused by every block. Each block must begin with a fresh assignment; otherwise its
            // DisplayName, resolvers or attributes would be applied to the previous definition,
            // which has already been added.
            PropDefinition pimplementation;
            // Reused for DefaultSummaryGenerator, Theme and UniversalDefaultDataSelector. Each use
            // constructs a new attribute, so the three definitions keep separate settings objects
            // even though they share this variable.
            KBObjectReferenceSettingsAttribute referenceSettings;

			// Takes the ready-made definition from GeneratePanelTitlesProperty, the same helper
			// the GeneratePanelTitles accessor uses. Only its Description is filled here, from the
			// LanviRa resource messages.
			pimplementation = GeneratePanelTitlesProperty.PropertyDefinition;
			pimplementation.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(pimplementation);

			// This block and the next pass null as the group path, so these two sit outside any
			// group, unlike most later entries.
			pimplementation = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
			pimplementation.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(pimplementation);

			// Registered with the enum type and a null default, with GridActionsVisibilityResolver
			// attached. The GridActionsVisibility accessor stores the enum value itself under this
			// key.
			pimplementation = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.GridActionsVisibilityResolver());
			pimplementation.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add(pimplementation);

			// First entries in General\Transaction; both are bools that default to true. Only the
			// second one gets a DisplayName.
			pimplementation = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), @"General\Transaction", "GenerateGridRowSettingsSlot", true);
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), @"General\Transaction", "GenerateAutoLinksInTransaction", true);
			// DisplayName differs from the key. Code must keep using the key
			// "GenerateAutoLinksInTransaction", not this caption, when reading the value.
			pimplementation.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add(pimplementation);

			// Registered as string, which is why the TransactionDescriptionLayout setter stores
			// ToString() text. The StandardValuesConverter and BasicValuesResolver pair limits
			// entries to Left and Top, and no default argument is passed.
			pimplementation = new PropDefinition("TransactionDescriptionsLayout", typeof(string), @"General\Transaction", "Descriptions Layout");
			pimplementation.DisplayName = "Descriptions Layout";
			// ConverterTypeName takes the assembly-qualified name as text, so the converter is
			// named by string rather than by a type reference on the definition.
			pimplementation.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			pimplementation.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			// The UX configuration resolver is given three string alternatives: Top, Left and
			// Left. Which one applies is decided inside that resolver.
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(pimplementation);

			// Image reference with a null default. ImageRestriction replaces the definition's
			// Attributes array, so nothing else on this definition should set Attributes
			// afterwards, or the image limit would be lost.
			pimplementation = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), @"General\Appearance", "", null);
			pimplementation.DisplayName = "Collapsible Component Open Image";
			ImageRestriction(pimplementation);
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), @"General\Appearance", "", null);
			pimplementation.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(pimplementation);
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(pimplementation);

			// The three class-name defaults read by ComponentIconClass, ComponentContainerClass
			// and ComponentContainerCollapsedClass. They are plain strings with no value list.
			pimplementation = new PropDefinition("ComponentIconClass", typeof(string), @"General\Appearance", "", "LanviRaImage_ComponentIcon");
			pimplementation.DisplayName = "Component Icon Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("ComponentContainerClass", typeof(string), @"General\Appearance", "", "LanviRaTable_ComponentContainer");
			pimplementation.DisplayName = "Component Container Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), @"General\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
			pimplementation.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(pimplementation);

			// Start of the filter entries; date and DateTime filter generation both default to
			// true.
			pimplementation = new PropDefinition("GenerateDateFilters", typeof(bool), @"General\Filters", "Generate Date Filters", true);
			pimplementation.DisplayName = "Generate Date Filters";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("GenerateDateTimeFilters", typeof(bool), @"\General\Filters", "Generate DateTime Filters", true);
			pimplementation.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(pimplementation);

			// No default argument. LanguageStringResolver receives three label variants in the
			// same order as the Spanish, English and Portuguese resources passed for
			// DefaultSemanticDateRanges further down.
			pimplementation = new PropDefinition("LabelDateFrom", typeof(string), @"\General\Filters", "");
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Desde", "From", "Desde"));
			pimplementation.DisplayName = "Label Date From";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("LabelDateTo", typeof(string), @"\General\Filters", "Label Date To");
			pimplementation.DisplayName = "Label Date To";
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(pimplementation);

			// The defaults are expression text kept as strings and not evaluated here.
			// DefaultDateFrom holds ServerDate() minus 30, and DefaultDateTo holds the bare call.
			pimplementation = new PropDefinition("DefaultDateFrom", typeof(string), @"\General\Filters", "", "ServerDate() - 30");
			pimplementation.DisplayName = "Default Date From";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("DefaultDateTo", typeof(string), @"\General\Filters", "", "ServerDate()");
			pimplementation.DisplayName = "Default Date To";
			propDefinition.Add(pimplementation);

			// Value list restricted to Right and Bottom through the same converter and resolver
			// pair, with Right as the default.
			pimplementation = new PropDefinition("SearchButtonLayout", typeof(string), @"\General\Filters", "Specifies search button layout", "Right");
			pimplementation.DisplayName = "Search Button Layout";
			pimplementation.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			pimplementation.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
			propDefinition.Add(pimplementation);

			// The default is a condition template containing <attName> and <varName> placeholders.
			// The placeholders are kept in the stored text exactly as written.
			pimplementation = new PropDefinition("StringSearch", typeof(string), @"\General\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			pimplementation.DisplayName = "String Search";
			propDefinition.Add(pimplementation);

			// Registration for the FilterDescriptionLayout accessor. It uses the same Left/Top
			// list and the same Top, Left, Left resolver values as TransactionDescriptionsLayout.
			pimplementation = new PropDefinition("FiltersDescriptionsLayout", typeof(string), @"\General\Filters", "Filters description layout");
			pimplementation.DisplayName = "Descriptions Layout";
			pimplementation.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			pimplementation.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(pimplementation);

			// Reference limited to procedures, with AllowNone true, so an empty choice is valid
			// here, unlike Theme and the image properties, which set AllowNone false.
			// DeclareReferences is cast from 0, and Attributes holds only this one settings
			// object.
			pimplementation = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), @"\General\Filters", "Default Summary Generator", null);
			pimplementation.DisplayName = "Default Summary Generator";
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultSummaryGeneratorResolver());
			referenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
			referenceSettings.DeclareReferences = (ReferenceType)0;
			referenceSettings.AllowNone = true;
			referenceSettings.AllowMissingObject = false;
			pimplementation.Attributes = new System.Attribute[] { referenceSettings };
			propDefinition.Add(pimplementation);

			// Enum-typed with Tags as the default. No DisplayName is set here.
			pimplementation = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), @"\General\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
            propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), @"\General\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			pimplementation.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add(pimplementation);

			// Registration behind the IncludeGenericFilter accessor: a bool with default true in
			// the filters group.
			pimplementation = new PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			pimplementation.DisplayName = "Include Generic Filter";
            propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			pimplementation.DisplayName = "Generic Filter Invite Message";
            propDefinition.Add(pimplementation);

			// This path is written with escaped backslashes instead of a verbatim string, but the
			// resulting text has the same form as the neighbouring entries.
			pimplementation = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			pimplementation.DisplayName = "Generic Filter Report Label";
			propDefinition.Add(pimplementation);

			// The default is a new empty KBObjectReference rather than null, and the allowed types
			// come from StyleObject.Types with AllowNone false. DefaultThemeResolver is also
			// attached, and the DisplayName WebTheme differs from the key Theme.
			pimplementation = new PropDefinition("Theme", typeof(KBObjectReference), @"\General\Theme", "Theme", new KBObjectReference());
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultThemeResolver());
			pimplementation.DisplayName = "WebTheme";
			referenceSettings = new KBObjectReferenceSettingsAttribute(StyleObject.Types);
			referenceSettings.DeclareReferences = (ReferenceType)0;
			referenceSettings.AllowNone = false;
			referenceSettings.AllowMissingObject = false;
			pimplementation.Attributes = new System.Attribute[] { referenceSettings };
			propDefinition.Add(pimplementation);

			// Added as supplied by ResponsiveWebThemeProperty, with no changes made here;
			// DefaultUxConfigurationProperty is added the same way a few entries later.
			propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

			pimplementation = new PropDefinition("SetObjectTheme", typeof(bool), @"\General\Theme", "", true);
			pimplementation.DisplayName = "Set Object Theme";
            propDefinition.Add(pimplementation);

			propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

			// No default argument; DefaultWebUserExperienceResolver is attached. GetSmoothUXValue
			// reads this key to decide between SMOOTH and COMPATIBLE.
			pimplementation = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", "");
			pimplementation.DisplayName = "Web User Experience";
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultWebUserExperienceResolver());
			propDefinition.Add(pimplementation);

			// Hidden through InvisibleResolver while keeping its default of true, the same
			// resolver used on Name and Description at the end of the method.
			pimplementation = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), @"\General\Labels", "Use contextual title for descriptions", true);
			pimplementation.Resolvers.Add(new InvisibleResolver());
			pimplementation.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("OrderedBy", typeof(string), @"\General\Labels", "", "K2BT_OrderedBy");
			pimplementation.DisplayName = "OrderedBy";
			propDefinition.Add(pimplementation);

			// Null default, with a LanguageStringResolver providing three texts.
			// FreeStyleLevelHeaderTitle below gets the identical three texts.
			pimplementation = new PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for Grid level header.", null);
			pimplementation.DisplayName = "GridLevelHeaderTitle";
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			pimplementation.DisplayName = "FreeStyleLevelHeaderTitle";
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(pimplementation);

			// Image reference built with only key, type and group path. It gets ImageRestriction
			// plus a default-image resolver.
			pimplementation = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), @"\General\Actions");
			pimplementation.DisplayName = "SelectActionInComboImage";
			ImageRestriction(pimplementation);
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultSelectActionInComboImageResolver());
            propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("SelectActionInComboTooltip", typeof(string), @"\General\Actions\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
			pimplementation.DisplayName = "SelectActionInComboTooltip";
            propDefinition.Add(pimplementation);

			// Here the UX configuration resolver gets three bools (false, false, true), matching
			// the property's bool type, alongside a plain default of false.
			pimplementation = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", "", false);
			pimplementation.DisplayName = "Add Start/End Captions In Combo Actions";
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(pimplementation);

			// Value list restricted to OnlyVisibleRows and AllSelectedRows, with AllSelectedRows
			// as the default.
			pimplementation = new PropDefinition("RowSelectionScope", typeof(string), @"\General\Actions", "Row Selection Scope", "AllSelectedRows");
			pimplementation.DisplayName = "RowSelectionScope";
			pimplementation.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			pimplementation.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), @"\General\Actions", "", "K2BT_MoreThanOneRowSelectedError");
			pimplementation.DisplayName = "ErrorMoreThanOneRowSelected";
            propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("ErrorNoneRowsSelected", typeof(string), @"\General\Actions", "", "K2BT_NoRowsSelectedError");
			pimplementation.DisplayName = "ErrorNoneRowsSelected";
            propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), @"\General\Actions", "", true);
			pimplementation.DisplayName = "Default Action Refresh Grid Value";
            propDefinition.Add(pimplementation);

			// Unlike ConfirmOK and the other message defaults, this default contains embedded
			// double quotes, so the stored text includes the quote characters.
			pimplementation = new PropDefinition("ConfirmMessage", typeof(string), @"\General\Actions", "", "\"K2BT_AreYouSure\"");
			pimplementation.DisplayName = "ConfirmMessage";
            propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("ConfirmOK", typeof(string), @"\General\Actions", "", "K2BT_ConfirmOk");
			pimplementation.DisplayName = "ConfirmOK";
            propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("ConfirmOKClass", typeof(string), @"\General\Actions", "", null);
			// Null plain default; the class name comes from three string alternatives handed to
			// the UX configuration resolver. ConfirmCancelClass below follows the same pattern
			// with different names.
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			pimplementation.DisplayName = "ConfirmOKClass";
            propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("ConfirmCancel", typeof(string), @"\General\Actions", "", "K2BT_ConfirmCancel");
			pimplementation.DisplayName = "ConfirmCancel";
            propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("ConfirmCancelClass", typeof(string), @"\General\Actions", "", null);
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			pimplementation.DisplayName = "ConfirmCancelClass";
            propDefinition.Add(pimplementation);

			// Popup sizing: autoresize defaults to true, and the int defaults below give a height
			// of 430 and a width of 650. No DisplayName is set for PopUpAutoresize.
			pimplementation = new PropDefinition("PopUpAutoresize", typeof(bool), @"\General\Actions", "", true);
            propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("PopUpHeight", typeof(int), @"\General\Actions", "", 430);
			pimplementation.DisplayName = "PopUpHeight";
            propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("PopUpWidth", typeof(int), @"\General\Actions", "", 650);
			pimplementation.DisplayName = "PopUpWidth";
            propDefinition.Add(pimplementation);

			// A plain default of false, while the resolver receives true, true, false. The same
			// resolver values appear on ExecuteComboActionOnClick and several later bools.
			pimplementation = new PropDefinition("HideSearchButton", typeof(bool), @"\General\Actions", "Hide Search Button", false);
			pimplementation.DisplayName = "Hide Search Button";
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), @"\General\Actions", "Execute Combo Action On Click", true);
			pimplementation.DisplayName = "Execute Combo Action On Click";
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(pimplementation);

			// Int column width with a default of 20.
			pimplementation = new PropDefinition("ImageActionColumnWidth", typeof(int), @"\General\Actions", "", 20);
			pimplementation.DisplayName = "ImageActionColumnWidth";
            propDefinition.Add(pimplementation);

			// Each font default is a new Font on FontFamily.GenericMonospace. The size is in
			// points, because these Font constructors use GraphicsUnit.Point. Sizes are 26 bold
			// for the title, 20 bold for not-authorized, and 8 for the rest, bold or regular.
			// FontEditor and FontConverter handle editing and text conversion, and new Font
			// objects are created on every run of this method.
			pimplementation = new PropDefinition("FontTitle", typeof(Font), @"\General\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			pimplementation.DisplayName = "Title Font";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("FontNotAuthorized", typeof(Font), @"\General\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			pimplementation.DisplayName = "NotAuthorized Font";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("FontFilterDesc", typeof(Font), @"\General\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			pimplementation.DisplayName = "Filter Desc Font";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("FontFilterField", typeof(Font), @"\General\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
			pimplementation.DisplayName = "Filter Field Font";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("FontColumns", typeof(Font), @"\General\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			pimplementation.DisplayName = "Columns Font";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("FontRowField", typeof(Font), @"\General\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
			pimplementation.DisplayName = "Row Field Font";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
			pimplementation.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add(pimplementation);

			// Int spacing for reports with a default of 8.
			pimplementation = new PropDefinition("SpaceBetweenColumns", typeof(int), @"\General\Report", "SpaceBetweenColumns", 8);
			pimplementation.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add(pimplementation);

			// Security entries; both bools default to true.
			pimplementation = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), @"\General\Security", "Set the security prefix for all objects generated by SELDAZO Tools", true);
			pimplementation.DisplayName = "SetPermissionPrefixInAllObjects";
            propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security", "Use Entity Security Name as Permission Prefix", true);
			pimplementation.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("UseBaseTrn", typeof(bool), @"\General\Grid", "Use base trn  in grid objects generation", true);
			pimplementation.DisplayName = "UseBaseTrn";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("NoResultsLabel", typeof(string), @"\General\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			pimplementation.DisplayName = "NoResultsLabel";
			propDefinition.Add(pimplementation);

			// The descriptive text comes from the RecordCountCaptionHelper resource instead of a
			// literal.
			pimplementation = new PropDefinition("RecordCountCaption", typeof(string), @"\General\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
			pimplementation.DisplayName = "RecordCountCaption";
			propDefinition.Add(pimplementation);

			// The default is one comma-separated string of ten class names. No splitting happens
			// here; it is stored as a single value.
			pimplementation = new PropDefinition("AvailableConditionalClasses", typeof(string), @"\General\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			pimplementation.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add(pimplementation);

            // Bool with a plain default of true and resolver values true, true, false.
            pimplementation = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", true);
			pimplementation.DisplayName = "ShowActionsOnlyIfAvailable";
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("UseGenexusPaging", typeof(bool), @"\General\Grid", "Use GX Paging in grids with automatic refresh", false);
			pimplementation.DisplayName = "UseGenexusPaging";
			propDefinition.Add(pimplementation);

			// Reference limited to data selectors, with DeclareReferences cast from 1 and
			// SelfExclude true. These match ImageRestriction's settings rather than the 0 used for
			// DefaultSummaryGenerator and Theme.
			pimplementation = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), @"\General\Filters");
			pimplementation.DisplayName = "UniversalDefaultDataSelector";
			referenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
			referenceSettings.DeclareReferences = (ReferenceType)1;
			referenceSettings.SelfExclude = true;
			referenceSettings.AllowNone = false;
			referenceSettings.AllowMissingObject = false;
			pimplementation.Attributes = new System.Attribute[] { referenceSettings };
			propDefinition.Add(pimplementation);

			// Enum default ResetFilters. Whether the action is generated at all is the separate
			// IncludeCleanFiltersAction bool, which defaults to false.
			pimplementation = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), @"\General\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
			pimplementation.DisplayName = "CleanFiltersActionBehavior";
            propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), @"\General\Filters", "Determines if the \"Clean filters\" should be generated.", false);
			pimplementation.DisplayName = "IncludeCleanFiltersAction";
            propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), @"\General\User Feedback", "", true);
			pimplementation.DisplayName = "GenerateMessageQueueDisplayCode";
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(pimplementation);

			// The key UseNewPagination differs from its DisplayName UsePaginationBar; readers must
			// use the key.
			pimplementation = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", true);
			pimplementation.DisplayName = "UsePaginationBar";
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(pimplementation);

			// Both page caption entries carry PaginationBarVisibleResolver, and both defaults are
			// markup entity text stored as strings.
			pimplementation = new PropDefinition("PageLastCaption", typeof(string), @"\General\Responsive Web Design", "", "&laquo;");
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.PaginationBarVisibleResolver());
			pimplementation.DisplayName = "Page Previous Caption";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("PageNextCaption", typeof(string), @"\General\Responsive Web Design", "", "&raquo;");
			pimplementation.DisplayName = "Page Next Caption";
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.PaginationBarVisibleResolver());
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", "", true);
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("RowsPerPage", typeof(string), @"\General\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			pimplementation.DisplayName = "RowsPerPage";
			propDefinition.Add(pimplementation);

			// Enum default Runtime; the description text states how grids without grid settings
			// treat it.
			pimplementation = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), @"\General\Grid", "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
			pimplementation.DisplayName = "Freeze Column Titles";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), @"\General\Grid", "Horizontal Scroll", HorizontalScrollEnum.Unset);
			pimplementation.DisplayName = "Horizontal Scroll";
			propDefinition.Add(pimplementation);

			// Uses a constructor overload with one more text argument before the default of true.
			pimplementation = new PropDefinition("PersistSelectedRows", typeof(bool), @"\General\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
			pimplementation.DisplayName = "PersistSelectedRows";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("CheckBoxColumnClass", typeof(string), @"\General\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			pimplementation.DisplayName = "CheckBox Column Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("GridCheckAllClass", typeof(string), @"\General\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			pimplementation.DisplayName = "Check All Class";
            propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), @"\General\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			pimplementation.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add(pimplementation);

			// GridSettings subgroup; the bool defaults to true, with resolver values true, true,
			// false.
			pimplementation = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in SELDAZO Entity Services and SELDAZO Prompt", true);
			pimplementation.DisplayName = "GenerateGridSettings";
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(pimplementation);

			// No default argument; GridSettingsLabelresolver supplies the label.
			pimplementation = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", "Title used in grid settings generation");
			pimplementation.DisplayName = "GridSettingsLabel";
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.GridSettingsLabelresolver());
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding");
			pimplementation.DisplayName = "GridSettingsExpandSymbol";
			// No plain default; the symbol comes from three string alternatives given to the UX
			// configuration resolver.
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(pimplementation);

			// DefaultValue is set through the property after construction rather than in the
			// constructor. The AdvancedFilter class entries below do the same.
			pimplementation = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", "");
			pimplementation.DisplayName = "No Skip Responsive Sizes Default";
			pimplementation.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(pimplementation);

			// Start of the Advanced Filters group; collapsible filters default to false.
			pimplementation = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), @"Grid\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			pimplementation.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(pimplementation);

			// Enum default OpenIfInUse; CollapsibleAdvancedFiltersStartStateVisibleResolver is
			// attached.
			pimplementation = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), @"Grid\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			pimplementation.DisplayName = "Collapsible Advanced Filters Start State";
			pimplementation.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("AdvancedFiltersTitle", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
			pimplementation.DisplayName = "Advanced Filters Title";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
			pimplementation.DisplayName = "Advanced Filters Empty State Text";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("AdvancedFilterGroupClass", typeof(string), @"Grid\Advanced Filters", "");
			pimplementation.DefaultValue = "Group_AdvancedFilters";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), @"Grid\Advanced Filters", "");
			pimplementation.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("AdvancedFilterRowClass", typeof(string), @"Grid\Advanced Filters", "");
			pimplementation.DefaultValue = "LanviRa_AdvancedFilterRow";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("AdvancedFilterComboClass", typeof(string), @"Grid\Advanced Filters", "");
			pimplementation.DefaultValue = "LanviRa_FilterOptionCombo";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("AddFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(pimplementation);

			// Image reference with ImageRestriction but no resolver, while RemoveFilterActionImage
			// below also gets RemoveFilterActionImageDefaultResolver.
			pimplementation = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
			ImageRestriction(pimplementation);
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("AddFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
			pimplementation.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("AddFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(pimplementation);

			// Alternate-text entries get dedicated resolvers instead of defaults;
			// RemoveFilterActionAlternateText follows the same pattern.
			pimplementation = new PropDefinition("AddFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
			pimplementation.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("RemoveFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
			ImageRestriction(pimplementation);
			pimplementation.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("RemoveFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
			pimplementation.DefaultValue = "Image_Action";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("RemoveFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
			pimplementation.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			propDefinition.Add(pimplementation);

			// groupPath is read when each definition is constructed. The MultipleCombo entries use
			// this value, and the entries after its reassignment use TagsCollection.
			string groupPath = @"Grid\Filters\MultipleFilters\MultipleCombo";

			// Int default of 3 for the summary's visible item count.
			pimplementation = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), groupPath, "", 3);
			pimplementation.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), groupPath, "", true);
			pimplementation.DisplayName = "Allow Search In List";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), groupPath, "");
			pimplementation.DisplayName = "Search In List Invite Message";
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("", "", ""));
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), groupPath, "", true);
			pimplementation.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), groupPath, null, "K2BT_ClearMultipleFilterSelection");
			pimplementation.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), groupPath, "", null);
			pimplementation.DisplayName = "Clear Selection Action Image";
			ImageRestriction(pimplementation);
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), groupPath, "", "LanviRaButton_FlatAction");
			pimplementation.DisplayName = "Clear Selection Action Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), groupPath, null, "K2BT_ClearMultipleFilterSelection");
			pimplementation.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), groupPath, null, "K2BT_ClearMultipleFilterSelection");
			pimplementation.DisplayName = "Clear Selection Action Alternate Text";
			// ObjectReferenceNotNullVisibleResolver receives the image property's key as text.
			// That text must match the image entry's key exactly, here
			// MultipleFiltersGenerateClearSelectionActionImage.
			pimplementation.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), groupPath, "", "&#x25BC");
			pimplementation.DisplayName = "Expand Label Caption";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), groupPath, "", "LanviRaTable_MultipleComboMainTable");
			pimplementation.DisplayName = "Main Table Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), groupPath, "", "LanviRaTable_MultipleComboContainer");
			pimplementation.DisplayName = "Table Container Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), groupPath, "", "K2BT_MultipleComboFilterContainer");
			pimplementation.DisplayName = "Table Filter Title Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), groupPath, "", "LanviRaTextBlock_MultipleComboTitle");
			pimplementation.DisplayName = "Combo Title Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), groupPath, "", "LanviRaMultipleFilterListContainer");
			pimplementation.DisplayName = "List Container Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), groupPath, "", "LanviRa_FilterAttributeInCombo");
			pimplementation.DisplayName = "List Filter Variable Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), groupPath, "", "FreeStyleGrid_WPB");
			pimplementation.DisplayName = "Grid Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), groupPath, "", null);
			pimplementation.DisplayName = "Table Items To Select Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), groupPath, "", "AttributeInMultipleCombo_Filter");
			pimplementation.DisplayName = "Label Item To Select Class";
			propDefinition.Add(pimplementation);

			// Reassigned for the TagsCollection entries; definitions already added keep the
			// MultipleCombo path.
			groupPath = @"Grid\Filters\MultipleFilters\TagsCollection";

			pimplementation = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), groupPath, null, "K2BT_MultipleFilterSelect");
			pimplementation.DisplayName = "Filter Invite Message";
			propDefinition.Add(pimplementation);

			// Int default of 2 for the tag columns.
			pimplementation = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), groupPath, "", 2);
			pimplementation.DisplayName = "Tags Columns";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), groupPath, null, "K2BT_MultipleFilterAdd");
			pimplementation.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), groupPath, "", null);
			pimplementation.DisplayName = "Add Tag Action Image";
			ImageRestriction(pimplementation);
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), groupPath, "", "LanviRaButton_FlatAction");
			pimplementation.DisplayName = "Add Tag Action Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), groupPath, "K2BT_MultipleFilterAdd");
			pimplementation.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), groupPath, "");
			pimplementation.DisplayName = "Add Tag Action AlternateText";
			// Tied by key text to AddMultipleFilterTagsActionImage, the same way the
			// clear-selection alternate text is tied to its image.
			pimplementation.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), groupPath, "", "");
			pimplementation.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), groupPath, "", "");
			pimplementation.DisplayName = "Remove Tag Action Image";
			ImageRestriction(pimplementation);
			// DefaultImageResolver is built with an image name, alongside ImageRestriction.
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultImageResolver("SELDAZOActionTagRemove"));
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), groupPath, "", "LanviRaTagAction_Remove");
			pimplementation.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), groupPath, null, "K2BT_MultipleFilterRemove");
			pimplementation.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), groupPath, null, "K2BT_MultipleFilterRemove");
			pimplementation.DisplayName = "Remove Tag Action AlternateText";
			// Linked by key to RemoveMultipleFilterTagsActionImage.
			pimplementation.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(pimplementation);

			// The default holds two class names separated by a space within one string.
			pimplementation = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), groupPath, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			pimplementation.DisplayName = "Table Container Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), groupPath, "", null);
			pimplementation.DisplayName = "Table Grid Container Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), groupPath, "", "FreeStyleGrid");
			pimplementation.DisplayName = "Grid Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), groupPath, "", "LanviRaTagsCollectionContainer");
			pimplementation.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), groupPath, "", null);
			pimplementation.DisplayName = "Table All Items Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), groupPath, "", "LanviRaTable_FilterTag");
			pimplementation.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), groupPath, "", "LanviRaAttribute_TagDescription");
			pimplementation.DisplayName = "Selected Description Variable Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), groupPath, "", "LanviRaAttribute_Invisible");
			pimplementation.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), groupPath, "", "K2BT_TagsCollectionFilter_SelectContainer");
			pimplementation.DisplayName = "Items To Select Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), groupPath, "", "LanviRaAttribute_BorderlessFilter");
			pimplementation.DisplayName = "Tags Variable Class";
			propDefinition.Add(pimplementation);

			// Date range filter group; range filters are used in grid generation by default.
			pimplementation = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), @"Grid\Filters\DateRangeFilters", "", true);
			pimplementation.DisplayName = "Use Date Range Filters In Grid Generation";
            propDefinition.Add(pimplementation);

			// Typed as DefaultSemanticDateRangeSetCollection. The editor is named by its full type
			// name as a string, and the resolver gets three resource texts.
			pimplementation = new PropDefinition("DefaultSemanticDateRanges", typeof(Jalnora.SELDAZO.Common.Types.DefaultSemanticDateRangeSetCollection), @"Grid\Filters\DateRangeFilters", "");
			pimplementation.DisplayName = "Default Semantic Date Ranges";
			pimplementation.EditorTypeName = "Artech.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			pimplementation.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
			pimplementation.DisplayName = "Main Table Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "");
			pimplementation.DisplayName = "Manual Definition Table Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("DateRangeSeparatorClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "SideLabel");
			pimplementation.DisplayName = "Separator Class";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("DateRangeSeparatorText", typeof(string), @"Grid\Filters\DateRangeFilters", "", "-");
			pimplementation.DisplayName = "Separator Text";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), @"Grid\Filters\DateRangeFilters", null, "K2BT_DateFilterOther");
			pimplementation.DisplayName = "Manual Definition Option Text";
			propDefinition.Add(pimplementation);

			// Both defaults are expression text: serverdate() minus 30 for the start, and
			// servernow() for the end.
			pimplementation = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			pimplementation.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			pimplementation.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(pimplementation);

			// Enum default OneField, with an explicit Description that overrides the shorter text
			// passed to the constructor.
			pimplementation = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), @"Grid\Filters\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
			pimplementation.DisplayName = "Manual Input Type";
			pimplementation.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
			propDefinition.Add(pimplementation);

			// Orders group; server-side header sorting defaults to true and showing Order by for
			// simple orders defaults to false.
			pimplementation = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), @"Grid\Orders", "Generate sorting associated with column headers in the server.", true);
			pimplementation.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), @"Grid\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			pimplementation.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(pimplementation);

			// The key is used exactly as spelled here, and any reader must use the same spelling.
			// It has ActivateSortablePropertyVisibleResolver and a default of false.
			pimplementation = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
			pimplementation.DisplayName = "Activate Sortable Grids (Client Sorting)";
			pimplementation.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(pimplementation);

			// Checkbox descriptions under Labels; the key on the unchecked entry is spelled as
			// written and must be read with that spelling.
			pimplementation = new PropDefinition("CheckBoxCheckedDescription", typeof(string), @"Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), @"Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
			propDefinition.Add(pimplementation);

			// Default order captions per attribute type; each default is stored as plain text.
			pimplementation = new PropDefinition("NumericAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("NumericDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("DateAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("DateDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(pimplementation);

			pimplementation = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(pimplementation);

			// Empty group path and text and no default; the value comes from
			// GenerateListProgramsResolver.
			pimplementation = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			pimplementation.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(pimplementation);

			// Template whose default wraps the variable in percent signs, stored as literal text
			// with escaped quotes.
			pimplementation = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), @"Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
			propDefinition.Add(pimplementation);

			// Hides the inherited Name and Description. This works only because the base call at
			// the top of the method has already added those definitions.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
        }

		/// <summary>
		/// Reads WebUserExperience as the WBP WebUserExperience_Enum and maps it to a string.
		/// Smooth gives "SMOOTH", and any other value gives "COMPATIBLE".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSmoothUXValue()
        {
            if (((PropertiesObject)this).GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth)
                return "SMOOTH";
            else
                return "COMPATIBLE";
        }

		/// <summary>
		/// True only when GetSmoothUXValue returns "SMOOTH". For example, a stored Smooth value
		/// gives true, and any other value gives false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasSmoothUX()
        {
            return GetSmoothUXValue() == "SMOOTH";
        }

		/// <summary>
		/// Limits a reference definition to image objects. Each call builds a new attribute, and
		/// the Attributes array is replaced rather than appended to, so any attribute set earlier
		/// on the definition is dropped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ImageRestriction(PropDefinition definition) {
			KBObjectReferenceSettingsAttribute attribute = new KBObjectReferenceSettingsAttribute(new Guid[] {
				ObjClass.Image
			});
			// DeclareReferences cast from 1 and SelfExclude true match
			// UniversalDefaultDataSelector. AllowNone and AllowMissingObject are both false.
			attribute.DeclareReferences = (ReferenceType)1;
			attribute.SelfExclude = true;
			attribute.AllowNone = false;
			attribute.AllowMissingObject = false;
			System.Attribute[] attributes = new System.Attribute[] {
				attribute
			};
			definition.Attributes = attributes;
		}
    }
}
