/*
 * Defines the knowledge-base object that holds general generation settings and reaches it as one
 * object per model. The private resolver looks the object up by a fixed GUID. If nothing is found
 * it creates a new object in memory. If the stored object's Guid differs, it re-stamps the Guid
 * and force-saves the object, unless the KB version is frozen. GetSELDAZOGeneralSettings and the
 * static accessors all go through that resolver; the accessors always work on Instance rather than
 * on a model the caller picks. ExtendObjectPropertyDefinition registers the definitions, defaults
 * and resolvers that those accessors and other GetPropertyValue calls read by name, so the name
 * strings on both sides have to match exactly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Utils;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using Artech.Common.Diagnostics;
using System.Reflection;
using System.Drawing.Design;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.MODEL;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Architecture.BL.Framework.Services;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Properties.WBP;
using Artech.Genexus.Common.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.Entities
{
	[KBObjectDescriptor("", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", ObjectTypeFlags.IsObjectType | ObjectTypeFlags.IsVisible | ObjectTypeFlags.IsExportable | ObjectTypeFlags.IsDeclarable | ObjectTypeFlags.IsStorable)]
	[GuidAttribute("75a2b955-749a-3f29-99e0-aec666f802a2")]
	public partial class SELDAZOGeneralSettings : KBObject
	{
		/// <summary>
		/// Resolver for the single settings object of a model. Its Get chooses between loading,
		/// creating and re-saving. The base SingleInstanceObject type supplies the Instance
		/// property that the outer class reads for the context model.
		/// </summary>
		private class settings : SingleInstanceObject<SELDAZOGeneralSettings>
		{
			/// <summary>
			/// Returns one of three results. With no loadable object under the fixed GUID, it
			/// returns a new, unsaved object. When the loaded object's Guid already equals the
			/// fixed GUID, it returns that object as is. Otherwise it returns the loaded object
			/// after overwriting its Guid and, unless the KB version is frozen, saving it. Example:
			/// an object with a different Guid in a frozen KB comes back with the new Guid set in
			/// memory only.
			/// </summary>
			public override SELDAZOGeneralSettings Get(KBModel model)
			{
				// Stays null both when no key is found and when the loaded object is not a
				// SELDAZOGeneralSettings, because the as cast yields null there. Both cases end in
				// the creation branch below.
				SELDAZOGeneralSettings result = null;
				// The key is fetched once as a guard and again for the load. A null key skips the
				// load entirely, so KBObject.Get is never called with a null key from here.
				if (KBObject.GetKey(model, _GeneralSettingsObjectGUID) != null)
					result = KBObject.Get(model, KBObject.GetKey(model, _GeneralSettingsObjectGUID)) as SELDAZOGeneralSettings;

				// Reached for a missing object and for a wrong-typed one. Either way, a fresh
				// object replaces it rather than the code trying to repair what was found.
				if (result == null)
				{
					// The new object is handed back without a Save call, so this path writes
					// nothing to the model.
					result = new SELDAZOGeneralSettings(model);
					return result;
				}

				// The common case: the stored object already carries the fixed GUID, so it is
				// returned with no write and no check of the KB version.
				if (result.Guid.Equals(_GeneralSettingsObjectGUID)) return result;
				// Stamps the fixed GUID so the returned object matches the identity it is looked
				// up by. Until the save below runs, the change exists only on this in-memory
				// object.
				result.Guid = _GeneralSettingsObjectGUID;

				// KBVersion can be null; that case is treated as not frozen and the save goes
				// ahead.
				KBVersion kbVersion = model.KB.DesignModel.KBVersion;
				// A frozen version is not written to. The caller still gets the object with the
				// overwritten Guid, but the stored copy keeps its old one.
				if (kbVersion != null && kbVersion.IsFrozen) return result;

				// The save preferences are built per call and used for this one save only.
				KBObjectSavePreferences savePreferences = new KBObjectSavePreferences();
				// ForceSave is turned on for this save, whose only change made here is the Guid
				// assignment above.
				savePreferences.ForceSave = true;
				// Writes the re-stamped object back to the model so that the stored copy carries
				// the fixed GUID as well.
				result.Save(savePreferences);

				return result;
			}
		}

		/// <summary>
		/// Fixed identity of the settings object. Get searches by it and stamps it onto whatever it
		/// loads, so changing this value means objects stored under the old GUID are no longer
		/// matched by that lookup.
		/// </summary>
		private static readonly Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
		/// <summary>
		/// One resolver shared by the whole process. It serves both Instance and
		/// GetSELDAZOGeneralSettings.
		/// </summary>
		private static readonly SingleInstanceObject<SELDAZOGeneralSettings> instance = new settings();

		/// <summary>
		/// Exposes the resolver itself, for callers that need Get with a specific model instead of
		/// the cached Instance.
		/// </summary>
		public static SingleInstanceObject<SELDAZOGeneralSettings> InstanceCache { [MethodImpl(MethodImplOptions.NoInlining)] get { return instance; } }
		/// <summary>
		/// The settings object from the resolver's Instance property. Every static accessor below
		/// reads and writes through this object, never through a model passed in by the caller.
		/// </summary>
		public static SELDAZOGeneralSettings Instance { [MethodImpl(MethodImplOptions.NoInlining)] get { return instance.Instance; } }

		/// <summary>
		/// Takes a shortcut when model is the one in Context.Model and returns Instance. Any other
		/// model goes through Get, which may create or re-save the object as described there.
		/// Example: passing a second open model skips Instance and runs the GUID lookup for that
		/// model.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static SELDAZOGeneralSettings GetSELDAZOGeneralSettings(KBModel model)
		{
			if(model == Context.Model) return Instance;
			return instance.Get(model);
		}

		#region Property Accessors

		/// <summary>
		/// Typed access through the shared DefaultUxConfiguration property object. That object's
		/// PropertyDefinition is the one registered in ExtendObjectPropertyDefinition, so the name
		/// and type come from one source.
		/// </summary>
		public static LanviRa.Utils.PropertiesDefinition.DefaultUXConfiguration DefaultUXConfiguration { [MethodImpl(MethodImplOptions.NoInlining)] get { return LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.GetValue(Instance); } [MethodImpl(MethodImplOptions.NoInlining)] set { LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.SetValue(Instance, value); } }

		/// <summary>
		/// Reads the string stored under TransactionDescriptionsLayout and converts it to
		/// DescriptionLayoutValue. The setter stores value.ToString(), which fits that definition's
		/// string type and its Left/Top choice list. The key has a plural Descriptions while the
		/// accessor name does not; the key must stay equal to the definition name.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout { [MethodImpl(MethodImplOptions.NoInlining)] get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout")); } [MethodImpl(MethodImplOptions.NoInlining)] set { Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); } }

		/// <summary>
		/// Same text round trip as TransactionDescriptionLayout, over the FiltersDescriptionsLayout
		/// key, whose definition also offers Left and Top.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout { [MethodImpl(MethodImplOptions.NoInlining)] get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout")); } [MethodImpl(MethodImplOptions.NoInlining)] set { Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); } }

		/// <summary>
		/// The setter stores the bool itself rather than its text, and the getter converts the
		/// stored value back with Property&lt;bool&gt;.ConvertTo. The definition declares true as
		/// the default.
		/// </summary>
		public static bool IncludeGenericFilter { [MethodImpl(MethodImplOptions.NoInlining)] get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter")); } [MethodImpl(MethodImplOptions.NoInlining)] set { Instance.SetPropertyValue("IncludeGenericFilter", value); } }

		/// <summary>
		/// Unlike the description layouts, the enum value is stored directly. This matches the
		/// definition typed GridActionsVisibility, which has a resolver and no literal default.
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility { [MethodImpl(MethodImplOptions.NoInlining)] get { return Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility")); } [MethodImpl(MethodImplOptions.NoInlining)] set { Instance.SetPropertyValue("GridActionsVisibility", value); } }

		/// <summary>
		/// Backed by the GenerateRecordCountTextblock definition, which is declared bool with a
		/// default of false and a description taken from resources.
		/// </summary>
		public static bool GenerateRecordCountTextblock { [MethodImpl(MethodImplOptions.NoInlining)] get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock")); } [MethodImpl(MethodImplOptions.NoInlining)] set { Instance.SetPropertyValue("GenerateRecordCountTextblock", value); } }

		/// <summary>
		/// Goes through the shared GeneratePanelTitles property object. During registration, that
		/// object's definition gets its description from resources before it is added.
		/// </summary>
		public static bool GeneratePanelTitles { [MethodImpl(MethodImplOptions.NoInlining)] get { return LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.Instance.GetValue(Instance); } [MethodImpl(MethodImplOptions.NoInlining)] set { LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.Instance.SetValue(Instance, value); } }

		/// <summary>
		/// Reference to an image object. Its definition restricts the accepted type through
		/// ImageRestriction and attaches an ImageResolver given LanviRaComponentOpen.
		/// </summary>
		public static KBObjectReference CollapsibleOpenImage { [MethodImpl(MethodImplOptions.NoInlining)] get { return Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); } [MethodImpl(MethodImplOptions.NoInlining)] set { Instance.SetPropertyValue("CollapsibleOpenImage", value); } }

		/// <summary>
		/// Loads the referenced object from Instance.Model by the reference's EntityKey and returns
		/// its name. Nothing here checks for a null reference or a missing object, so the image
		/// must be set and must resolve.
		/// </summary>
		public static string CollapsibleOpenImageName { [MethodImpl(MethodImplOptions.NoInlining)] get { return KBObject.Get(Instance.Model, CollapsibleOpenImage.EntityKey).Name; } }

		/// <summary>
		/// Class name string whose declared default is LanviRaTable_CollapsedComponentContainer,
		/// under the General\\Appearance path.
		/// </summary>
		public static string ComponentContainerCollapsedClass { [MethodImpl(MethodImplOptions.NoInlining)] get { return Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass"); } [MethodImpl(MethodImplOptions.NoInlining)] set { Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); } }

		/// <summary>
		/// Class name string whose declared default is LanviRaTable_ComponentContainer.
		/// </summary>
		public static string ComponentContainerClass { [MethodImpl(MethodImplOptions.NoInlining)] get { return Instance.GetPropertyValue<string>("ComponentContainerClass"); } [MethodImpl(MethodImplOptions.NoInlining)] set { Instance.SetPropertyValue("ComponentContainerClass", value); } }

		/// <summary>
		/// Class name string whose declared default is LanviRaImage_ComponentIcon.
		/// </summary>
		public static string ComponentIconClass { [MethodImpl(MethodImplOptions.NoInlining)] get { return Instance.GetPropertyValue<string>("ComponentIconClass"); } [MethodImpl(MethodImplOptions.NoInlining)] set { Instance.SetPropertyValue("ComponentIconClass", value); } }

		/// <summary>
		/// Second image reference, defined like CollapsibleOpenImage but with its ImageResolver
		/// given LanviRaComponentCollapse.
		/// </summary>
		public static KBObjectReference CollapsibleCollapseImage { [MethodImpl(MethodImplOptions.NoInlining)] get { return Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); } [MethodImpl(MethodImplOptions.NoInlining)] set { Instance.SetPropertyValue("CollapsibleCollapseImage", value); } }

		/// <summary>
		/// Same lookup as CollapsibleOpenImageName, against the collapse image, with the same need
		/// for a set and resolvable reference.
		/// </summary>
		public static string CollapsibleCollapseImageName { [MethodImpl(MethodImplOptions.NoInlining)] get { return KBObject.Get(Instance.Model, CollapsibleCollapseImage.EntityKey).Name; } }

		#endregion

		/// <summary>
		/// Reads the version of the assembly that holds this class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Version GetLanviRaVersion()
		{
			return new Version(((typeof (SELDAZOGeneralSettings).Assembly.GetCustomAttributes(typeof (AssemblyInformationalVersionAttribute), false))[0] as AssemblyInformationalVersionAttribute).InformationalVersion);
		}

		#region Extra properties


		/// <summary>
		/// Receives this object type's definition set, runs the base first and then adds each
		/// setting. Each setting gets a name key, a value type, a backslash-separated path, a
		/// description and a default, and some also get resolvers, converters or reference
		/// settings. These names are the keys used by the static accessors, GetSmoothUXValue and
		/// other GetPropertyValue callers, so renaming one side breaks lookups on the other.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
		{
			// Base definitions must go in first. The last two statements here look up Name and
			// Description, which this method never adds, so they depend on this call having
			// registered them.
			base.ExtendObjectPropertyDefinition(propDefinition);

			// Takes the shared definition instead of building a new one, so GeneratePanelTitles
			// reads and writes through the same object. Its description is assigned before it is
			// added.
			PropDefinition wpKBP169 = LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.PropertyDefinition;
			wpKBP169.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(wpKBP169);

			// The declared default here is false, with a resource description and no resolver.
			PropDefinition wpKBP68 = new PropDefinition("GenerateRecordCountTextblock", typeof (bool), (string)null, "GenerateRecordCountTextblock", false);
			wpKBP68.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(wpKBP68);

			// No literal default is given. A GridActionsVisibilityResolver is attached instead,
			// and the type matches the enum that the GridActionsVisibility accessor stores
			// directly.
			PropDefinition wpKBP170 = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), (string)null, "GridActionsVisibility", null);
			wpKBP170.Resolvers.Add(new GridActionsVisibilityResolver());
			wpKBP170.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add(wpKBP170);

			// This one has no display name, so its key is the only label supplied here. Its
			// neighbour below gets an explicit display name that differs from the key.
			PropDefinition wpKBP171 = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
			propDefinition.Add(wpKBP171);

			PropDefinition wpKBP70 = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
			wpKBP70.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add(wpKBP70);

			// Typed as string rather than DescriptionLayoutValue, which is why the accessor
			// converts on read and writes ToString text. StandardValuesConverter and
			// BasicValuesResolver together give a fixed choice list of Left and Top.
			// UXConfigurationDefaultResolver receives three defaults in order: Top, Left, Left.
			PropDefinition wpKBP62 = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
			wpKBP62.DisplayName = "Descriptions Layout";
			wpKBP62.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			wpKBP62.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			wpKBP62.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(wpKBP62);

			// Image reference with a null default. ImageRestriction must run before the resolver
			// is added only because both touch the same definition; it sets Attributes, not
			// Resolvers.
			PropDefinition wpKBP80 = new PropDefinition("CollapsibleOpenImage", typeof (KBObjectReference), "General\\Appearance", "", null);
			wpKBP80.DisplayName = "Collapsible Component Open Image";
			ImageRestriction(wpKBP80);
			wpKBP80.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add(wpKBP80);

			// Mirrors the open-image definition. The differences are the key, display name and
			// resolver text, and the accessor CollapsibleCollapseImage reads this key.
			PropDefinition wpKBP81 = new PropDefinition("CollapsibleCollapseImage", typeof (KBObjectReference), "General\\Appearance", "", null);
			wpKBP81.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(wpKBP81);
			wpKBP81.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(wpKBP81);

			// Three plain string class names follow, each with a literal default and no resolver.
			// They back ComponentIconClass, ComponentContainerClass and
			// ComponentContainerCollapsedClass.
			PropDefinition wpKBP78 = new PropDefinition("ComponentIconClass", typeof (string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
			wpKBP78.DisplayName = "Component Icon Class";
			propDefinition.Add(wpKBP78);

			PropDefinition wpKBP77 = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
			wpKBP77.DisplayName = "Component Container Class";
			propDefinition.Add(wpKBP77);

			PropDefinition wpKBP79 = new PropDefinition("ComponentContainerCollapsedClass", typeof (string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
			wpKBP79.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(wpKBP79);

			// Date and DateTime filter switches, both defaulting to true, with display names that
			// repeat the descriptions.
			PropDefinition wpKBP38 = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
			wpKBP38.DisplayName = "Generate Date Filters";
			propDefinition.Add(wpKBP38);

			PropDefinition wpKBP37 = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
			wpKBP37.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(wpKBP37);

			// The label gets its text from a LanguageStringResolver with three strings. The
			// resolver at DefaultSemanticDateRanges takes its Spanish, English and Portuguese
			// resources in that same order.
			PropDefinition wpKBP35 = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
			wpKBP35.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			wpKBP35.DisplayName = "Label Date From";
			propDefinition.Add(wpKBP35);

			// Same three-string pattern as LabelDateFrom, applied to the upper bound label.
			PropDefinition wpKBP36 = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
			wpKBP36.DisplayName = "Label Date To";
			wpKBP36.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(wpKBP36);

			// The default date bounds are kept as expression text in a string property; nothing
			// here parses or evaluates them.
			PropDefinition wpKBP172 = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
			wpKBP172.DisplayName = "Default Date From";
			propDefinition.Add(wpKBP172);

			// Upper bound counterpart of DefaultDateFrom, also stored as expression text.
			PropDefinition wpKBP173 = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
			wpKBP173.DisplayName = "Default Date To";
			propDefinition.Add(wpKBP173);

			// Fixed choices Right and Bottom with a default of Right. It uses the same
			// converter-plus-BasicValuesResolver pattern as the description layouts, but without a
			// UX resolver.
			PropDefinition wpKBP40 = new PropDefinition("SearchButtonLayout", typeof (string), "\\General\\Filters", "Specifies search button layout", "Right");
			wpKBP40.DisplayName = "Search Button Layout";
			wpKBP40.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			wpKBP40.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
			propDefinition.Add(wpKBP40);

			// The default condition keeps the <attName> and <varName> placeholders as literal
			// text. Compare GenericFilterStringSearchTemplate near the end, whose default wraps
			// the variable in percent signs.
			PropDefinition wpKBP174 = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			wpKBP174.DisplayName = "String Search";
			propDefinition.Add(wpKBP174);

			// Filter counterpart of TransactionDescriptionsLayout, with the same choice list and
			// the same three UX defaults, Top, Left and Left. FilterDescriptionLayout reads it.
			PropDefinition wpKBP175 = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
			wpKBP175.DisplayName = "Descriptions Layout";
			wpKBP175.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			wpKBP175.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			wpKBP175.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(wpKBP175);

			// Accepts only procedures, declared as hard references. AllowNone is true, so the
			// reference may be left empty, while AllowMissingObject is false. A
			// DefaultSummaryGeneratorResolver is also attached.
			PropDefinition wpKBP176 = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
			wpKBP176.DisplayName = "Default Summary Generator";
			wpKBP176.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			wpKBP176.Attributes = new System.Attribute[] { new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure }) { DeclareReferences = ReferenceType.Hard, AllowNone = true, AllowMissingObject = false } };
			propDefinition.Add(wpKBP176);

			// Enum-typed with a default of Tags and no display name.
			PropDefinition wpKBP167 = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
			propDefinition.Add(wpKBP167);

			// String default naming a message; the description text sets the context of an empty
			// filter summary.
			PropDefinition wpKBP168 = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			wpKBP168.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add(wpKBP168);

			// IncludeGenericFilter accessor key; the definition declares true as its default.
			PropDefinition wpKBP160 = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			wpKBP160.DisplayName = "Include Generic Filter";
			propDefinition.Add(wpKBP160);

			// Companion defaults for generic filters, both plain strings with no resolver.
			PropDefinition wpKBP162 = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			wpKBP162.DisplayName = "Generic Filter Invite Message";
			propDefinition.Add(wpKBP162);

			PropDefinition wpKBP163 = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			wpKBP163.DisplayName = "Generic Filter Report Label";
			propDefinition.Add(wpKBP163);

			// The default is an empty KBObjectReference rather than null. A DefaultThemeResolver
			// is attached, and the reference settings accept StyleObject.Types as hard references
			// with AllowNone set to false.
			PropDefinition wpKBP19 = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", new KBObjectReference());
			wpKBP19.Resolvers.Add(new DefaultThemeResolver());
			wpKBP19.DisplayName = "WebTheme";
			wpKBP19.Attributes = new System.Attribute[] { new KBObjectReferenceSettingsAttribute(StyleObject.Types) { DeclareReferences = ReferenceType.Hard, AllowNone = false, AllowMissingObject = false } };
			propDefinition.Add(wpKBP19);

			// Responsive theme definition taken as is from the shared property object; no
			// description or resolver is added here.
			propDefinition.Add(LanviRa.Utils.PropertiesDefinition.ResponsiveWebThemeProperty.PropertyDefinition);

			// Bool default true under the same Theme path as the two theme references above.
			PropDefinition wpKBP82 = new PropDefinition("SetObjectTheme", typeof (bool), "\\General\\Theme", "", true);
			wpKBP82.DisplayName = "Set Object Theme";
			propDefinition.Add(wpKBP82);

			// Shared definition behind the DefaultUXConfiguration accessor. Several
			// UXConfigurationDefaultResolver instances in this method take one default per
			// configuration choice.
			propDefinition.Add(LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.PropertyDefinition);

			// Typed with the MODEL WebUserExperience_Enum and no literal default;
			// DefaultWebUserExperienceResolver is attached. GetSmoothUXValue reads this key.
			PropDefinition wpKBP63 = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
			wpKBP63.DisplayName = "Web User Experience";
			wpKBP63.Resolvers.Add(new DefaultWebUserExperienceResolver());
			propDefinition.Add(wpKBP63);

			// Kept in the set with a default of true while an InvisibleResolver is attached. The
			// same resolver type hides Name and Description at the end of this method.
			PropDefinition wpKBP177 = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
			wpKBP177.Resolvers.Add(new InvisibleResolver());
			wpKBP177.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(wpKBP177);

			// Plain string default under the Labels path; its display name matches the key.
			PropDefinition wpKBP178 = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
			wpKBP178.DisplayName = "OrderedBy";
			propDefinition.Add(wpKBP178);

			// Both level-header tooltips use the same three-language resolver strings. A null
			// default leaves the value to the resolver.
			PropDefinition wpKBP179 = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
			wpKBP179.DisplayName = "GridLevelHeaderTitle";
			wpKBP179.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(wpKBP179);

			// FreeStyle grid counterpart of GridLevelHeaderTitle, with identical resolver strings.
			PropDefinition wpKBP180 = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			wpKBP180.DisplayName = "FreeStyleLevelHeaderTitle";
			wpKBP180.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(wpKBP180);

			// Image reference with WeakExternal references, SelfExclude true, and AllowNone and
			// AllowMissingObject false. These are the settings ImageRestriction builds, written
			// out inline here and for the advanced filter images, so keep the copies in step.
			// DefaultSelectActionInComboImageResolver supplies the value.
			PropDefinition wpKBP181 = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
			wpKBP181.DisplayName = "SelectActionInComboImage";
			wpKBP181.Attributes = new System.Attribute[] { new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image }) { DeclareReferences = ReferenceType.WeakExternal, SelfExclude = true, AllowNone = false, AllowMissingObject = false } };
			wpKBP181.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add(wpKBP181);

			// Tooltip default as a plain string under the TooltipText path.
			PropDefinition wpKBP34 = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
			wpKBP34.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add(wpKBP34);

			// Literal default false, while the UX resolver takes false, false, true in
			// configuration order.
			PropDefinition wpKBP33 = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
			wpKBP33.DisplayName = "Add Start/End Captions In Combo Actions";
			wpKBP33.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(wpKBP33);

			// Choices OnlyVisibleRows and AllSelectedRows with a default of AllSelectedRows, using
			// the converter-plus-resolver pattern of the layout properties.
			PropDefinition wpKBP27 = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
			wpKBP27.DisplayName = "RowSelectionScope";
			wpKBP27.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			wpKBP27.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
			propDefinition.Add(wpKBP27);

			// Error message defaults for row selection, both plain strings.
			PropDefinition wpKBP29 = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
			wpKBP29.DisplayName = "ErrorMoreThanOneRowSelected";
			propDefinition.Add(wpKBP29);

			PropDefinition wpKBP28 = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
			wpKBP28.DisplayName = "ErrorNoneRowsSelected";
			propDefinition.Add(wpKBP28);

			// Bool default true with no resolver.
			PropDefinition wpKBP59 = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
			wpKBP59.DisplayName = "Default Action Refresh Grid Value";
			propDefinition.Add(wpKBP59);

			// Its default text carries its own surrounding double quotes, unlike the neighbouring
			// message defaults.
			PropDefinition wpKBP26 = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
			wpKBP26.DisplayName = "ConfirmMessage";
			propDefinition.Add(wpKBP26);

			// Caption default; its class comes from the next definition.
			PropDefinition wpKBP22 = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
			wpKBP22.DisplayName = "ConfirmOK";
			propDefinition.Add(wpKBP22);

			// No literal default; the class names come from the UX resolver in configuration
			// order, two LanviRa names then Button_Confirm.
			PropDefinition wpKBP23 = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
			wpKBP23.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			wpKBP23.DisplayName = "ConfirmOKClass";
			propDefinition.Add(wpKBP23);

			// Cancel caption default, paired with ConfirmCancelClass.
			PropDefinition wpKBP24 = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
			wpKBP24.DisplayName = "ConfirmCancel";
			propDefinition.Add(wpKBP24);

			// Same pattern as ConfirmOKClass, with the three cancel button classes
			// Button_Standard, LanviRaButton_GreyAction and Button_Confirm.
			PropDefinition wpKBP25 = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
			wpKBP25.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			wpKBP25.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(wpKBP25);

			// Pop-up sizing: autoresize true, and the int defaults 430 for height and 650 for
			// width below.
			PropDefinition wpKBP182 = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
			propDefinition.Add(wpKBP182);

			PropDefinition wpKBP31 = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
			wpKBP31.DisplayName = "PopUpHeight";
			propDefinition.Add(wpKBP31);

			PropDefinition wpKBP32 = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
			wpKBP32.DisplayName = "PopUpWidth";
			propDefinition.Add(wpKBP32);

			// Literal default false, while the UX resolver takes true, true, false.
			PropDefinition wpKBP183 = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
			wpKBP183.DisplayName = "Hide Search Button";
			wpKBP183.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(wpKBP183);

			// Literal default true with the same true, true, false UX defaults as
			// HideSearchButton.
			PropDefinition wpKBP184 = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
			wpKBP184.DisplayName = "Execute Combo Action On Click";
			wpKBP184.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(wpKBP184);

			// Int default 20 for the image action column.
			PropDefinition wpKBP30 = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
			wpKBP30.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add(wpKBP30);

			// Report fonts default to the generic monospace family. Font(FontFamily, float)
			// measures in points, so this title font is 26 pt bold. FontEditor and FontConverter
			// are passed for editing and text conversion. New Font objects are created on each
			// call of this method.
			PropDefinition wpKBP45 = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			wpKBP45.DisplayName = "Title Font";
			propDefinition.Add(wpKBP45);

			// 20 pt bold, the second largest report font.
			PropDefinition wpKBP46 = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			wpKBP46.DisplayName = "NotAuthorized Font";
			propDefinition.Add(wpKBP46);

			// The filter, column and row fonts that follow are all 8 pt; only the description and
			// column fonts add bold.
			PropDefinition wpKBP42 = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			wpKBP42.DisplayName = "Filter Desc Font";
			propDefinition.Add(wpKBP42);

			PropDefinition wpKBP43 = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
			wpKBP43.DisplayName = "Filter Field Font";
			propDefinition.Add(wpKBP43);

			PropDefinition wpKBP41 = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			wpKBP41.DisplayName = "Columns Font";
			propDefinition.Add(wpKBP41);

			PropDefinition wpKBP44 = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
			wpKBP44.DisplayName = "Row Field Font";
			propDefinition.Add(wpKBP44);

			// Label default under the Report\\Label path.
			PropDefinition wpKBP66 = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
			wpKBP66.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add(wpKBP66);

			// Int default 8 for report column spacing.
			PropDefinition wpKBP67 = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
			wpKBP67.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add(wpKBP67);

			// Both security switches default to true with no resolver.
			PropDefinition wpKBP185 = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by SELDAZO Tools", true);
			wpKBP185.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add(wpKBP185);

			PropDefinition wpKBP186 = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
			wpKBP186.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(wpKBP186);

			// Grid generation switch, default true.
			PropDefinition wpKBP73 = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
			wpKBP73.DisplayName = "UseBaseTrn";
			propDefinition.Add(wpKBP73);

			// Empty-result label default, a plain string.
			PropDefinition wpKBP20 = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			wpKBP20.DisplayName = "NoResultsLabel";
			propDefinition.Add(wpKBP20);

			// The description comes from a resources helper rather than a literal.
			PropDefinition wpKBP21 = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
			wpKBP21.DisplayName = "RecordCountCaption";
			propDefinition.Add(wpKBP21);

			// Comma-separated list kept as one string; its default holds ten class names.
			PropDefinition wpKBP72 = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			wpKBP72.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add(wpKBP72);

			// Literal default true with the true, true, false UX defaults.
			PropDefinition wpKBP187 = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
			wpKBP187.DisplayName = "ShowActionsOnlyIfAvailable";
			wpKBP187.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(wpKBP187);

			// Bool default false with no resolver.
			PropDefinition wpKBP188 = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
			wpKBP188.DisplayName = "UseGenexusPaging";
			propDefinition.Add(wpKBP188);

			// Accepts only data selectors, with the same WeakExternal, SelfExclude and no-none
			// settings as the image references. It has no default and no resolver.
			PropDefinition wpKBP39 = new PropDefinition("UniversalDefaultDataSelector", typeof (KBObjectReference), "\\General\\Filters");
			wpKBP39.DisplayName = "UniversalDefaultDataSelector";
			wpKBP39.Attributes = new System.Attribute[] { new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector }) { DeclareReferences = ReferenceType.WeakExternal, SelfExclude = true, AllowNone = false, AllowMissingObject = false } };
			propDefinition.Add(wpKBP39);

			// Enum default ResetFilters. IncludeCleanFiltersAction below defaults to false.
			PropDefinition wpKBP165 = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
			wpKBP165.DisplayName = "CleanFiltersActionBehavior";
			propDefinition.Add(wpKBP165);

			PropDefinition wpKBP166 = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
			wpKBP166.DisplayName = "IncludeCleanFiltersAction";
			propDefinition.Add(wpKBP166);

			// Both user feedback and pagination switches take the true, true, false UX defaults.
			PropDefinition wpKBP189 = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
			wpKBP189.DisplayName = "GenerateMessageQueueDisplayCode";
			wpKBP189.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(wpKBP189);

			PropDefinition wpKBP190 = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
			wpKBP190.DisplayName = "UsePaginationBar";
			wpKBP190.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(wpKBP190);

			// The previous and next captions default to the HTML entity texts &laquo; and &raquo;.
			// Both have a PaginationBarVisibleResolver attached.
			PropDefinition wpKBP191 = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
			wpKBP191.Resolvers.Add(new PaginationBarVisibleResolver());
			wpKBP191.DisplayName = "Page Previous Caption";
			propDefinition.Add(wpKBP191);

			PropDefinition wpKBP192 = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
			wpKBP192.DisplayName = "Page Next Caption";
			wpKBP192.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinition.Add(wpKBP192);

			// Bool default true with no display name.
			PropDefinition wpKBP193 = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
			propDefinition.Add(wpKBP193);

			// Caption default for the rows-per-page variable.
			PropDefinition wpKBP194 = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			wpKBP194.DisplayName = "RowsPerPage";
			propDefinition.Add(wpKBP194);

			// Enum default Runtime; the description text carries the rule that generation applies.
			PropDefinition wpKBP69 = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), "\\General\\Grid", "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
			wpKBP69.DisplayName = "Freeze Column Titles";
			propDefinition.Add(wpKBP69);

			// Enum default Unset.
			PropDefinition wpKBP195 = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), "\\General\\Grid", "Horizontal Scroll", HorizontalScrollEnum.Unset);
			wpKBP195.DisplayName = "Horizontal Scroll";
			propDefinition.Add(wpKBP195);

			PropDefinition wpKBP196 = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
			wpKBP196.DisplayName = "PersistSelectedRows";
			propDefinition.Add(wpKBP196);

			// Grid class name defaults follow, each a plain string with no resolver.
			PropDefinition wpKBP197 = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			wpKBP197.DisplayName = "CheckBox Column Class";
			propDefinition.Add(wpKBP197);

			PropDefinition wpKBP71 = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			wpKBP71.DisplayName = "Check All Class";
			propDefinition.Add(wpKBP71);

			PropDefinition wpKBP198 = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			wpKBP198.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add(wpKBP198);

			// Grid settings switch with literal default true and the true, true, false UX
			// defaults.
			PropDefinition wpKBP74 = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in SELDAZO Entity Services and SELDAZO Prompt", true);
			wpKBP74.DisplayName = "GenerateGridSettings";
			wpKBP74.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(wpKBP74);

			// No default; GridSettingsLabelresolver supplies it.
			PropDefinition wpKBP75 = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
			wpKBP75.DisplayName = "GridSettingsLabel";
			wpKBP75.Resolvers.Add(new GridSettingsLabelresolver());
			propDefinition.Add(wpKBP75);

			// No literal default; the UX resolver gives an empty string for the first and third
			// configurations and an entity text for the second.
			PropDefinition wpKBP76 = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
			wpKBP76.DisplayName = "GridSettingsExpandSymbol";
			wpKBP76.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(wpKBP76);

			// The default is assigned through DefaultValue after construction rather than passed
			// to the constructor; the result is the same AlignFields default.
			PropDefinition wpKBP64 = new PropDefinition("NoSkipResponsiveSizesDefault", typeof (NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
			wpKBP64.DisplayName = "No Skip Responsive Sizes Default";
			wpKBP64.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(wpKBP64);

			// The advanced filter settings use a Grid\\Advanced Filters path with no leading
			// backslash; switch default false.
			PropDefinition wpKBP111 = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			wpKBP111.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(wpKBP111);

			// Enum default OpenIfInUse, with a visibility resolver attached.
			PropDefinition wpKBP112 = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			wpKBP112.DisplayName = "Collapsible Advanced Filters Start State";
			wpKBP112.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add(wpKBP112);

			// Title and empty-state text defaults use a null description.
			PropDefinition wpKBP104 = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
			wpKBP104.DisplayName = "Advanced Filters Title";
			propDefinition.Add(wpKBP104);

			PropDefinition wpKBP109 = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
			wpKBP109.DisplayName = "Advanced Filters Empty State Text";
			propDefinition.Add(wpKBP109);

			// From here, some class defaults are set through DefaultValue after construction, a
			// form equivalent to the constructor default used elsewhere.
			PropDefinition wpKBP107 = new PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "");
			wpKBP107.DefaultValue = "Group_AdvancedFilters";
			propDefinition.Add(wpKBP107);

			PropDefinition wpKBP110 = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "");
			wpKBP110.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
			propDefinition.Add(wpKBP110);

			PropDefinition wpKBP105 = new PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "");
			wpKBP105.DefaultValue = "LanviRa_AdvancedFilterRow";
			propDefinition.Add(wpKBP105);

			PropDefinition wpKBP106 = new PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "");
			wpKBP106.DefaultValue = "LanviRa_FilterOptionCombo";
			propDefinition.Add(wpKBP106);

			// Caption, tooltip and empty-item defaults in this group have no display names.
			PropDefinition wpKBP108 = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
			propDefinition.Add(wpKBP108);

			PropDefinition wpKBP100 = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(wpKBP100);

			// Image reference with the inline WeakExternal settings and no default or resolver.
			PropDefinition wpKBP99 = new PropDefinition("AddFilterActionImage", typeof (KBObjectReference), "Grid\\Advanced Filters");
			wpKBP99.Attributes = new System.Attribute[] { new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image }) { DeclareReferences = ReferenceType.WeakExternal, SelfExclude = true, AllowNone = false, AllowMissingObject = false } };
			propDefinition.Add(wpKBP99);

			PropDefinition wpKBP102 = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			wpKBP102.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(wpKBP102);

			PropDefinition wpKBP101 = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(wpKBP101);

			// No default; AddFilterActionAlternateTextResolver supplies the value.
			PropDefinition wpKBP103 = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			wpKBP103.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add(wpKBP103);

			PropDefinition wpKBP95 = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(wpKBP95);

			// Same inline image settings as AddFilterActionImage, plus
			// RemoveFilterActionImageDefaultResolver for its default.
			PropDefinition wpKBP94 = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			wpKBP94.Attributes = new System.Attribute[] { new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image }) { DeclareReferences = ReferenceType.WeakExternal, SelfExclude = true, AllowNone = false, AllowMissingObject = false } };
			wpKBP94.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			propDefinition.Add(wpKBP94);

			PropDefinition wpKBP97 = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			wpKBP97.DefaultValue = "Image_Action";
			propDefinition.Add(wpKBP97);

			PropDefinition wpKBP96 = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(wpKBP96);

			// RemoveFilterActionAlternateTextResolver supplies the value.
			PropDefinition wpKBP98 = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			wpKBP98.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			propDefinition.Add(wpKBP98);

			// Multiple combo settings start here; int default 3 for visible summary items.
			PropDefinition wpKBP148 = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", 3);
			wpKBP148.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(wpKBP148);

			// Search-in-list switch default true; the invite message below is given by a language
			// resolver.
			PropDefinition wpKBP151 = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", true);
			wpKBP151.DisplayName = "Allow Search In List";
			propDefinition.Add(wpKBP151);

			PropDefinition wpKBP152 = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "");
			wpKBP152.DisplayName = "Search In List Invite Message";
			wpKBP152.Resolvers.Add(new LanguageStringResolver("", "", ""));
			propDefinition.Add(wpKBP152);

			// Clear selection action switch default true; the caption, image, class, tooltip and
			// alternate text follow.
			PropDefinition wpKBP153 = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", true);
			wpKBP153.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add(wpKBP153);

			PropDefinition wpKBP155 = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
			wpKBP155.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add(wpKBP155);

			// Image reference restricted by ImageRestriction with a null default. The key starts
			// MultipleFilters rather than MultipleFiltersCombo, and the resolver on the alternate
			// text below names it exactly as written.
			PropDefinition wpKBP154 = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", null);
			wpKBP154.DisplayName = "Clear Selection Action Image";
			ImageRestriction(wpKBP154);
			propDefinition.Add(wpKBP154);

			PropDefinition wpKBP157 = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaButton_FlatAction");
			wpKBP157.DisplayName = "Clear Selection Action Class";
			propDefinition.Add(wpKBP157);

			PropDefinition wpKBP156 = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
			wpKBP156.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add(wpKBP156);

			// ObjectReferenceNotNullVisibleResolver receives the image definition's key, so the
			// string must match that key or the resolver watches nothing here.
			PropDefinition wpKBP158 = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
			wpKBP158.DisplayName = "Clear Selection Action Alternate Text";
			wpKBP158.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(wpKBP158);

			// Plain string default for the expand label caption.
			PropDefinition wpKBP149 = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "&#x25BC");
			wpKBP149.DisplayName = "Expand Label Caption";
			propDefinition.Add(wpKBP149);

			// Combo class name defaults follow, each a plain string. The items-to-select container
			// class defaults to null.
			PropDefinition wpKBP140 = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTable_MultipleComboMainTable");
			wpKBP140.DisplayName = "Main Table Class";
			propDefinition.Add(wpKBP140);

			PropDefinition wpKBP139 = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTable_MultipleComboContainer");
			wpKBP139.DisplayName = "Table Container Class";
			propDefinition.Add(wpKBP139);

			PropDefinition wpKBP142 = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "K2BT_MultipleComboFilterContainer");
			wpKBP142.DisplayName = "Table Filter Title Class";
			propDefinition.Add(wpKBP142);

			PropDefinition wpKBP143 = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTextBlock_MultipleComboTitle");
			wpKBP143.DisplayName = "Combo Title Class";
			propDefinition.Add(wpKBP143);

			PropDefinition wpKBP141 = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaMultipleFilterListContainer");
			wpKBP141.DisplayName = "List Container Class";
			propDefinition.Add(wpKBP141);

			PropDefinition wpKBP145 = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRa_FilterAttributeInCombo");
			wpKBP145.DisplayName = "List Filter Variable Class";
			propDefinition.Add(wpKBP145);

			PropDefinition wpKBP146 = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "FreeStyleGrid_WPB");
			wpKBP146.DisplayName = "Grid Class";
			propDefinition.Add(wpKBP146);

			PropDefinition wpKBP147 = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", null);
			wpKBP147.DisplayName = "Table Items To Select Class";
			propDefinition.Add(wpKBP147);

			PropDefinition wpKBP144 = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "AttributeInMultipleCombo_Filter");
			wpKBP144.DisplayName = "Label Item To Select Class";
			propDefinition.Add(wpKBP144);

			// Tags collection settings start here; the invite message default is a plain string
			// with a null description.
			PropDefinition wpKBP134 = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", (string)null, "K2BT_MultipleFilterSelect");
			wpKBP134.DisplayName = "Filter Invite Message";
			propDefinition.Add(wpKBP134);

			// Int default 2 for tag columns.
			PropDefinition wpKBP113 = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", 2);
			wpKBP113.DisplayName = "Tags Columns";
			propDefinition.Add(wpKBP113);

			// Add tag action caption default; image, class, tooltip and alternate text follow.
			PropDefinition wpKBP115 = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterAdd");
			wpKBP115.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(wpKBP115);

			// Image reference restricted by ImageRestriction with a null default and no resolver.
			PropDefinition wpKBP114 = new PropDefinition("AddMultipleFilterTagsActionImage", typeof (KBObjectReference), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", null);
			wpKBP114.DisplayName = "Add Tag Action Image";
			ImageRestriction(wpKBP114);
			propDefinition.Add(wpKBP114);

			PropDefinition wpKBP117 = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaButton_FlatAction");
			wpKBP117.DisplayName = "Add Tag Action Class";
			propDefinition.Add(wpKBP117);

			// Only four arguments are passed here, so no separate description string is given for
			// this tooltip.
			PropDefinition wpKBP116 = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "K2BT_MultipleFilterAdd");
			wpKBP116.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add(wpKBP116);

			// Its visibility resolver names AddMultipleFilterTagsActionImage, which must match the
			// key of the image definition above.
			PropDefinition wpKBP118 = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "");
			wpKBP118.DisplayName = "Add Tag Action AlternateText";
			wpKBP118.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(wpKBP118);

			// Empty caption default for the remove tag action.
			PropDefinition wpKBP120 = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "");
			wpKBP120.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(wpKBP120);

			// Typed KBObjectReference with ImageRestriction, and DefaultImageResolver given
			// SELDAZOActionTagRemove.
			PropDefinition wpKBP119 = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "");
			wpKBP119.DisplayName = "Remove Tag Action Image";
			ImageRestriction(wpKBP119);
			wpKBP119.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultImageResolver("SELDAZOActionTagRemove"));
			propDefinition.Add(wpKBP119);

			// Class and tooltip defaults for the remove tag action.
			PropDefinition wpKBP122 = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTagAction_Remove");
			wpKBP122.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(wpKBP122);

			PropDefinition wpKBP121 = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", (string)null, "K2BT_MultipleFilterRemove");
			wpKBP121.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(wpKBP121);

			// Visibility tied by name to RemoveMultipleFilterTagsActionImage, the key defined just
			// above.
			PropDefinition wpKBP123 = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", (string)null, "K2BT_MultipleFilterRemove");
			wpKBP123.DisplayName = "Remove Tag Action AlternateText";
			wpKBP123.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(wpKBP123);

			// Container class default holds two space-separated class names in one string.
			PropDefinition wpKBP130 = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			wpKBP130.DisplayName = "Table Container Class";
			propDefinition.Add(wpKBP130);

			// Tags grid and table class defaults follow; the null ones leave no class set by
			// default.
			PropDefinition wpKBP131 = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", null);
			wpKBP131.DisplayName = "Table Grid Container Class";
			propDefinition.Add(wpKBP131);

			PropDefinition wpKBP199 = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "FreeStyleGrid");
			wpKBP199.DisplayName = "Grid Class";
			propDefinition.Add(wpKBP199);

			PropDefinition wpKBP129 = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTagsCollectionContainer");
			wpKBP129.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add(wpKBP129);

			PropDefinition wpKBP133 = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", null);
			wpKBP133.DisplayName = "Table All Items Class";
			propDefinition.Add(wpKBP133);

			PropDefinition wpKBP132 = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTable_FilterTag");
			wpKBP132.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add(wpKBP132);

			PropDefinition wpKBP136 = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_TagDescription");
			wpKBP136.DisplayName = "Selected Description Variable Class";
			propDefinition.Add(wpKBP136);

			PropDefinition wpKBP135 = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_Invisible");
			wpKBP135.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add(wpKBP135);

			PropDefinition wpKBP138 = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "K2BT_TagsCollectionFilter_SelectContainer");
			wpKBP138.DisplayName = "Items To Select Class";
			propDefinition.Add(wpKBP138);

			PropDefinition wpKBP137 = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_BorderlessFilter");
			wpKBP137.DisplayName = "Tags Variable Class";
			propDefinition.Add(wpKBP137);

			// Date range filter settings start here; switch default true.
			PropDefinition wpKBP47 = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
			wpKBP47.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add(wpKBP47);

			// Collection-typed value with its editor given as a type name string, so that type is
			// only found by name when the editor is needed. The language resolver gets the
			// Spanish, English and Portuguese range-set resources.
			PropDefinition wpKBP159 = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
			wpKBP159.DisplayName = "Default Semantic Date Ranges";
			wpKBP159.EditorTypeName = "Artech.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			wpKBP159.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add(wpKBP159);

			// Date range class and separator defaults, plain strings; the manual definition table
			// class defaults to empty.
			PropDefinition wpKBP50 = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
			wpKBP50.DisplayName = "Main Table Class";
			propDefinition.Add(wpKBP50);

			PropDefinition wpKBP51 = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
			wpKBP51.DisplayName = "Manual Definition Table Class";
			propDefinition.Add(wpKBP51);

			PropDefinition wpKBP52 = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
			wpKBP52.DisplayName = "Separator Class";
			propDefinition.Add(wpKBP52);

			PropDefinition wpKBP48 = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
			wpKBP48.DisplayName = "Separator Text";
			propDefinition.Add(wpKBP48);

			// Option text default with a null description.
			PropDefinition wpKBP53 = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", (string)null, "K2BT_DateFilterOther");
			wpKBP53.DisplayName = "Manual Definition Option Text";
			propDefinition.Add(wpKBP53);

			// Manual bounds are stored as expression text, like DefaultDateFrom and DefaultDateTo.
			PropDefinition wpKBP54 = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			wpKBP54.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(wpKBP54);

			PropDefinition wpKBP55 = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			wpKBP55.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(wpKBP55);

			// Enum default OneField; the description states when generation ignores it.
			PropDefinition wpKBP49 = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), "Grid\\Filters\\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
			wpKBP49.DisplayName = "Manual Input Type";
			wpKBP49.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
			propDefinition.Add(wpKBP49);

			// Orders settings: server sorting default true, order-by combo for simple orders
			// default false.
			PropDefinition wpKBP85 = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
			wpKBP85.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(wpKBP85);

			PropDefinition wpKBP84 = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			wpKBP84.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(wpKBP84);

			// The key is spelled ActivateSortablePropery, and readers must use that exact string;
			// an ActivateSortablePropertyVisibleResolver is attached.
			PropDefinition wpKBP200 = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
			wpKBP200.DisplayName = "Activate Sortable Grids (Client Sorting)";
			wpKBP200.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(wpKBP200);

			// Check box description defaults under a top-level Labels path. The unchecked key is
			// spelled CheckBoxUnchedkedDescription and must be read by that exact string.
			PropDefinition wpKBP201 = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
			propDefinition.Add(wpKBP201);

			PropDefinition wpKBP202 = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
			propDefinition.Add(wpKBP202);

			// Default ascending and descending captions by attribute type, with message keys as
			// defaults.
			PropDefinition wpKBP90 = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(wpKBP90);

			PropDefinition wpKBP86 = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
			propDefinition.Add(wpKBP86);

			PropDefinition wpKBP92 = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
			propDefinition.Add(wpKBP92);

			PropDefinition wpKBP88 = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(wpKBP88);

			PropDefinition wpKBP91 = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
			propDefinition.Add(wpKBP91);

			PropDefinition wpKBP87 = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
			propDefinition.Add(wpKBP87);

			// Captions for attributes of other types.
			PropDefinition wpKBP93 = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(wpKBP93);

			PropDefinition wpKBP89 = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(wpKBP89);

			// Empty path and description with no default; only GenerateListProgramsResolver is
			// attached. Unlike the others, the variable has no number.
			PropDefinition wpKBP = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			wpKBP.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(wpKBP);

			// Template default uses escaped quotes, so the stored text contains the quote and
			// percent characters around &<varName>.
			PropDefinition wpKBP161 = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
			propDefinition.Add(wpKBP161);

			// Hides the base Name and Description definitions. Both must already exist from the
			// base call, since the result of each lookup is used without a null check.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
		}
		#endregion

		/// <summary>
		/// Derives a two-value label from the WebUserExperience setting on this instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetSmoothUXValue()
		{
			// Reads the value as the WBP WebUserExperience_Enum. Only Smooth maps to SMOOTH; every
			// other value, including the enum's default, falls through.
			if (GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth)
			{
				return "SMOOTH";
			}
			// The fallback for every value other than Smooth.
			return "COMPATIBLE";
		}

		/// <summary>
		/// Compares the label text from GetSmoothUXValue. Example: WebUserExperience set to Smooth
		/// gives SMOOTH and true, and any other setting gives COMPATIBLE and false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HasSmoothUX()
		{
			return GetSmoothUXValue() == "SMOOTH";
		}

		/// <summary>
		/// Restricts a reference definition to image objects. It assigns a fresh one-element
		/// Attributes array, so any attributes set earlier on that definition are dropped.
		/// ExtendObjectPropertyDefinition calls it on the definition before adding it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ImageRestriction(PropDefinition definition)
		{
			// Each call builds its own settings object, so definitions never share one attribute
			// instance.
			KBObjectReferenceSettingsAttribute imageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			// Weak external references, self exclusion, and no empty or missing image; these match
			// the inline settings used for the other image references.
			imageSettings.DeclareReferences = ReferenceType.WeakExternal;
			imageSettings.SelfExclude = true;
			imageSettings.AllowNone = false;
			imageSettings.AllowMissingObject = false;
			definition.Attributes = new System.Attribute[] { imageSettings };
		}
	}
}
