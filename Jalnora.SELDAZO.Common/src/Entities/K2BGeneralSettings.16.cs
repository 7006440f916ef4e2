/*
 * Holds one model's general generation settings as a knowledge-base object and gives other code
 * static accessors to read and write them. The nested settings provider finds that object by a
 * fixed GUID or builds a new one. When the stored object's Guid differs from the fixed one, it
 * stamps the fixed Guid on and saves. Most static accessors go through Instance by string property
 * name, so each name must match a definition added in ExtendObjectPropertyDefinition. That method
 * registers every property with its category, default, resolvers and reference restrictions,
 * helped by ImageRestriction.
 */
namespace Jalnora.SELDAZO.Common.Entities
{
	using System;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using LanviRa.Resources;

	using Artech.Architecture.Common;
	using Artech.Architecture.Common.Descriptors;
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Jalnora.SELDAZO.Common.Resolvers;
	using Jalnora.SELDAZO.Common.Types;

	using LanviRa.Utils;
	using LanviRa.Utils.PropertiesDefinition;

	using Artech.Udm.Framework.References;
	using Jalnora.SELDAZO.Common.PropertyDefinitions;

	[KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", (ObjectTypeFlags)31)]
	[GuidAttribute("75a2b955-749a-3f29-99e0-aec666f802a2")]
	public partial class K2BGeneralSettings : KBObject
	{
		/// <summary>
		/// Single-instance provider for the settings object; InstanceCache, Instance and
		/// GetK2BGeneralSettings all end up relying on its Get override to obtain a model's one
		/// settings object.
		/// </summary>
		private class settings : SingleInstanceObject<K2BGeneralSettings>
		{
			/// <summary>
			/// Resolves the settings object in three cases. If the fixed GUID key is missing, or
			/// the object under it is not a K2BGeneralSettings, a new object is built. If the
			/// object is found with the fixed Guid, it is returned unchanged. If it is found with a
			/// different Guid, it is re-stamped and, unless the KB version is frozen, saved.
			/// </summary>
			public override K2BGeneralSettings Get(KBModel model)
			{
				// Stays null unless the key lookup succeeds and the loaded object casts to
				// K2BGeneralSettings; the as cast yields null for any other type instead of
				// throwing.
				K2BGeneralSettings kBObject = null;
				// GetKey is called twice with the same arguments: once here to test for presence
				// and again inside the block to load the object.
				if (KBObject.GetKey(model, _GeneralSettingsObjectGUID) != null)
				{
					kBObject = KBObject.Get(model, KBObject.GetKey(model, _GeneralSettingsObjectGUID)) as K2BGeneralSettings;
				}
				if (kBObject == null)
				{
					// The new object is only constructed here; nothing in this method saves it.
					kBObject = new K2BGeneralSettings(model);
				}
				else if (!kBObject.Guid.Equals(_GeneralSettingsObjectGUID))
				{
					// Aligns the loaded object's Guid with the fixed value so that it matches the
					// key used for lookup.
					kBObject.Guid = _GeneralSettingsObjectGUID;
					// A missing KBVersion counts as not frozen, so the save below runs; only a
					// present and frozen version skips it, leaving the changed Guid unsaved in
					// memory.
					bool isFrozen = model.KB.DesignModel.KBVersion != null && model.KB.DesignModel.KBVersion.IsFrozen;
					if (!isFrozen)
					{
						// Only ForceSave is set on these preferences; every other save option
						// keeps its default.
						KBObjectSavePreferences preferences = new KBObjectSavePreferences();
						preferences.ForceSave = true;
						kBObject.Save(preferences);
					}
				}
				return kBObject;
			}
		}

		/// <summary>
		/// Exposes the provider itself, not just the object it resolves, so callers can use the
		/// provider's own members.
		/// </summary>
		public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
		{
			get
			{
				return instance;
			}
		}


		/// <summary>
		/// The settings object as returned by the provider's Instance member; every static accessor
		/// below reads and writes through it, so they all act on this same object.
		/// </summary>
		public static K2BGeneralSettings Instance
		{
			get
			{
				return instance.Instance;
			}
		}

		public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
		{
			// For the current context model the shared Instance is returned; any other model goes
			// through settings.Get, which looks the object up in that model or builds a new
			// unsaved one.
			if (model == Context.Model)
			{
				return Instance;
			}

			return instance.Get(model);
		}

		/// <summary>
		/// Typed access through the DefaultUxConfigurationProperty helper, whose PropertyDefinition
		/// is also what ExtendObjectPropertyDefinition registers, so name and type come from one
		/// place.
		/// </summary>
		public static DefaultUXConfiguration DefaultUXConfiguration
		{
			get
			{
				return DefaultUxConfigurationProperty.Instance.GetValue(Instance);
			}
			set
			{
				DefaultUxConfigurationProperty.Instance.SetValue(Instance, value);
			}
		}

		/// <summary>
		/// The stored value is text: the setter writes value.ToString() and the getter turns it
		/// back with Property&lt;DescriptionLayoutValue&gt;.ConvertTo. The key is the plural
		/// TransactionDescriptionsLayout, and the strings its definition offers must be ones
		/// ConvertTo can parse.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			get
			{
				return Property<DescriptionLayoutValue>.ConvertTo(((PropertiesObject)Instance).GetPropertyValue("TransactionDescriptionsLayout"));
			}
			set
			{
				((PropertiesObject)Instance).SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
			}
		}

		/// <summary>
		/// Same text round-trip as TransactionDescriptionLayout, under the plural
		/// FiltersDescriptionsLayout key.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			get
			{
				return Property<DescriptionLayoutValue>.ConvertTo(((PropertiesObject)Instance).GetPropertyValue("FiltersDescriptionsLayout"));
			}
			set
			{
				((PropertiesObject)Instance).SetPropertyValue("FiltersDescriptionsLayout", value.ToString());
			}
		}

		/// <summary>
		/// The setter stores the bool itself rather than its string, unlike the two description
		/// layouts; the key matches the IncludeGenericFilter definition, whose declared default is
		/// true.
		/// </summary>
		public static bool IncludeGenericFilter
		{
			get
			{
				return Property<bool>.ConvertTo(((PropertiesObject)Instance).GetPropertyValue("IncludeGenericFilter"));
			}
			set
			{
				((PropertiesObject)Instance).SetPropertyValue("IncludeGenericFilter", value);
			}
		}


		/// <summary>
		/// Stored as the enum value itself; the matching definition has a null category and default
		/// and carries GridActionsVisibilityResolver.
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
			get
			{
				return Property<GridActionsVisibility>.ConvertTo(((PropertiesObject)Instance).GetPropertyValue("GridActionsVisibility"));
			}
			set
			{
				((PropertiesObject)Instance).SetPropertyValue("GridActionsVisibility", value);
			}
		}

		/// <summary>
		/// Unlike its neighbours this accessor is per object: it passes this to
		/// OverflowMenuPositionProperty, so it acts on whichever settings object it is called on,
		/// not necessarily Instance. The helper's Definition is registered at the end of
		/// ExtendObjectPropertyDefinition.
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
		/// The key string must stay identical to the GenerateRecordCountTextblock definition, whose
		/// declared default is false.
		/// </summary>
		public static bool GenerateRecordCountTextblock
		{
			get
			{
				return Property<bool>.ConvertTo(((PropertiesObject)Instance).GetPropertyValue("GenerateRecordCountTextblock"));
			}
			set
			{
				((PropertiesObject)Instance).SetPropertyValue("GenerateRecordCountTextblock", value);
			}
		}

		/// <summary>
		/// Goes through the GeneratePanelTitlesProperty helper, the same one whose
		/// PropertyDefinition is registered first in ExtendObjectPropertyDefinition with a
		/// description from Messages.
		/// </summary>
		public static bool GeneratePanelTitles
		{
			get
			{
				return GeneratePanelTitlesProperty.Instance.GetValue(Instance);
			}
			set
			{
				GeneratePanelTitlesProperty.Instance.SetValue(Instance, value);
			}
		}

		/// <summary>
		/// Returns the stored reference as is; its definition limits it to image objects through
		/// ImageRestriction and attaches ImageResolver with the name LanviRaComponentOpen.
		/// </summary>
		public static KBObjectReference CollapsibleOpenImage
		{
			get
			{
				return Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage");
			}
			set
			{
				((PropertiesObject)Instance).SetPropertyValue("CollapsibleOpenImage", value);
			}
		}

		/// <summary>
		/// Resolves the reference's EntityKey in Instance.Model and returns that object's Name.
		/// Both the reference and the object it points to must be present, since each is
		/// dereferenced without a check.
		/// </summary>
		public static string CollapsibleOpenImageName
		{
			get
			{
				return ((KBObject.Get(Instance.Model, CollapsibleOpenImage.EntityKey)).Name);
			}
		}

		/// <summary>
		/// Reads through the generic GetPropertyValue&lt;string&gt; rather than
		/// Property&lt;T&gt;.ConvertTo; the matching definition defaults to
		/// LanviRaTable_CollapsedComponentContainer.
		/// </summary>
		public static string ComponentContainerCollapsedClass
		{
			get
			{
				return Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass");
			}
			set
			{
				((PropertiesObject)Instance).SetPropertyValue("ComponentContainerCollapsedClass", value);
			}
		}

		/// <summary>
		/// The matching definition defaults to LanviRaTable_ComponentContainer.
		/// </summary>
		public static string ComponentContainerClass
		{
			get
			{
				return Instance.GetPropertyValue<string>("ComponentContainerClass");
			}
			set
			{
				((PropertiesObject)Instance).SetPropertyValue("ComponentContainerClass", value);
			}
		}

		/// <summary>
		/// The matching definition defaults to LanviRaImage_ComponentIcon.
		/// </summary>
		public static string ComponentIconClass
		{
			get
			{
				return Instance.GetPropertyValue<string>("ComponentIconClass");
			}
			set
			{
				((PropertiesObject)Instance).SetPropertyValue("ComponentIconClass", value);
			}
		}

		/// <summary>
		/// Counterpart of CollapsibleOpenImage; its definition's ImageResolver is given
		/// LanviRaComponentCollapse.
		/// </summary>
		public static KBObjectReference CollapsibleCollapseImage
		{
			get
			{
				return Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage");
			}
			set
			{
				((PropertiesObject)Instance).SetPropertyValue("CollapsibleCollapseImage", value);
			}
		}

		/// <summary>
		/// Same lookup as CollapsibleOpenImageName, with the same need for a set reference that
		/// resolves to an existing object.
		/// </summary>
		public static string CollapsibleCollapseImageName
		{
			get
			{
				return ((KBObject.Get(Instance.Model, CollapsibleCollapseImage.EntityKey)).Name);
			}
		}

		private Version GetLanviRaVersion()
		{
			return new Version((((Assembly.GetAssembly(typeof(K2BGeneralSettings)).GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false))[0] as System.Reflection.AssemblyInformationalVersionAttribute).InformationalVersion));
		}

		/// <summary>
		/// Adds every general setting on top of the base definitions. Each block builds one
		/// PropDefinition, usually from name, type, category, description and default, then sets
		/// its display name, converter, resolvers or reference attributes and adds it. The names
		/// used here are the keys the static accessors read, so renaming one means changing the
		/// matching string there too.
		/// </summary>
		protected override void ExtendObjectPropertyDefinition(Jalnora.Common.Properties.PropertiesDefinition propDefinition)
		{
			// att3 is reassigned to a freshly built attribute for each image property that uses
			// it, so no two definitions share one attribute instance.
			PropDefinition pd; KBObjectReferenceSettingsAttribute att; KBObjectReference defaultTheme; KBObjectReferenceSettingsAttribute att2; KBObjectReferenceSettingsAttribute att3; KBObjectReferenceSettingsAttribute att4;
			string category;

			// Must run first: the Name and Description definitions it supplies are fetched by name
			// at the very end of this method.
			base.ExtendObjectPropertyDefinition(propDefinition);

			// The definition comes from the helper shared with the GeneratePanelTitles accessor;
			// only its Description is set here before adding.
			pd = GeneratePanelTitlesProperty.PropertyDefinition;
			pd.Description = Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(pd);

			pd = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
			pd.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(pd);

			// Category and default are both null; the value handling is left to
			// GridActionsVisibilityResolver.
			pd = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
			pd.Resolvers.Add(new GridActionsVisibilityResolver());
			pd.Description = Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add(pd);

			// GenerateGridRowSettingsSlot and GenerateAutoLinksInTransaction share the
			// General\Transaction category and both default to true.
			pd = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), @"General\Transaction", "GenerateGridRowSettingsSlot", true);
			propDefinition.Add(pd);

			pd = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), @"General\Transaction", "GenerateAutoLinksInTransaction", true) { DisplayName = "Generate Autolinks In Transactions" };
			propDefinition.Add(pd);

			// Typed as string with no default argument, which is why the static accessor converts
			// the stored text into DescriptionLayoutValue.
			pd = new PropDefinition("TransactionDescriptionsLayout", typeof(string), @"General\Transaction", "Descriptions Layout") { DisplayName = "Descriptions Layout" };
			pd.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			// Left and Top are the only strings handed to BasicValuesResolver, next to the
			// StandardValuesConverter set just above.
			pd.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			// The UX-dependent default takes three values; this one and other uses (e.g.
			// "Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm") show each UX
			// configuration gets its own default.
			pd.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(pd);

			// Image reference with a null default; ImageRestriction is applied before any other
			// attributes because it replaces the definition's Attributes array.
			pd = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), @"General\Appearance", "", null)
			{
				DisplayName = "Collapsible Component Open Image"
			};
			ImageRestriction(pd);
			// The resolver receives LanviRaComponentOpen; CollapsibleOpenImageName later reads
			// whichever reference ends up stored.
			pd.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add(pd);

			pd = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), @"General\Appearance", "", null)
			{
				DisplayName = "Collapsible Component Collapse Image"
			};
			ImageRestriction(pd);
			pd.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(pd);

			// These three class settings are plain strings with constructor defaults and no
			// resolvers; the ComponentIconClass, ComponentContainerClass and
			// ComponentContainerCollapsedClass accessors read them by these exact names.
			pd = new PropDefinition("ComponentIconClass", typeof(string), @"General\Appearance", "", "LanviRaImage_ComponentIcon")
			{
				DisplayName = "Component Icon Class"
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("ComponentContainerClass", typeof(string), @"General\Appearance", "", "LanviRaTable_ComponentContainer")
			{
				DisplayName = "Component Container Class"
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), @"General\Appearance", "", "LanviRaTable_CollapsedComponentContainer")
			{
				DisplayName = "Component Container Collapsed Class"
			};
			propDefinition.Add(pd);

			// The date and DateTime filter switches both default to true.
			pd = new PropDefinition("GenerateDateFilters", typeof(bool), @"General\Filters", "Generate Date Filters", true);
			pd.DisplayName = "Generate Date Filters";
			propDefinition.Add(pd);

			pd = new PropDefinition("GenerateDateTimeFilters", typeof(bool), @"\General\Filters", "Generate DateTime Filters", true);
			pd.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(pd);

			// No default argument; the text comes from LanguageStringResolver, whose three strings
			// follow the same Spanish, English, Portuguese order as the resources passed for
			// DefaultSemanticDateRanges.
			pd = new PropDefinition("LabelDateFrom", typeof(string), @"\General\Filters", "");
			pd.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			pd.DisplayName = "Label Date From";
			propDefinition.Add(pd);

			pd = new PropDefinition("LabelDateTo", typeof(string), @"\General\Filters", "Label Date To");
			pd.DisplayName = "Label Date To";
			pd.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(pd);

			// The default is an expression kept as plain text, ServerDate() - 30; nothing in this
			// class evaluates it.
			pd = new PropDefinition("DefaultDateFrom", typeof(string), @"\General\Filters", "", "ServerDate() - 30");
			pd.DisplayName = "Default Date From";
			propDefinition.Add(pd);

			pd = new PropDefinition("DefaultDateTo", typeof(string), @"\General\Filters", "", "ServerDate()");
			pd.DisplayName = "Default Date To";
			propDefinition.Add(pd);

			// The converter and BasicValuesResolver receive Right and Bottom, with Right as the
			// declared default.
			pd = new PropDefinition("SearchButtonLayout", typeof(string), @"\General\Filters", "Specifies search button layout", "Right");
			pd.DisplayName = "Search Button Layout";
			pd.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			pd.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
			propDefinition.Add(pd);

			// The template keeps the <attName> and &<varName> placeholders as literal text; this
			// class never substitutes them.
			pd = new PropDefinition("StringSearch", typeof(string), @"\General\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			pd.DisplayName = "String Search";
			propDefinition.Add(pd);

			pd = new PropDefinition("FiltersDescriptionsLayout", typeof(string), @"\General\Filters", "Filters description layout");
			pd.DisplayName = "Descriptions Layout";
			pd.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			pd.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			pd.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(pd);

			// Procedure-only reference with a null default. AllowNone is true, so it may stay
			// empty, unlike the image, data selector and theme references. DeclareReferences is
			// (ReferenceType)0 where those others use (ReferenceType)1.
			pd = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), @"\General\Filters", "Default Summary Generator", null);
			pd.DisplayName = "Default Summary Generator";
			pd.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			att = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
			att.DeclareReferences = (ReferenceType)0;
			att.AllowNone = true;
			att.AllowMissingObject = false;
			pd.Attributes = new Attribute[] { att };
			propDefinition.Add(pd);

			// Enum-typed with default FilterSummaryRender_Enum.Tags and no display name set, so
			// only its name identifies it.
			pd = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), @"\General\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
			propDefinition.Add(pd);

			pd = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), @"\General\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState")
			{
				DisplayName = "Filter Summary Empty State Message",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true)
			{
				DisplayName = "Include Generic Filter"
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.",
									"K2BT_GenericFilterInviteMessage") { DisplayName = "Generic Filter Invite Message" };
			propDefinition.Add(pd);

			pd = new PropDefinition("GenericFilterReportLabel", typeof(string), @"\General\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel")
			{
				DisplayName = "Generic Filter Report Label"
			};
			propDefinition.Add(pd);

			// The theme default is an empty KBObjectReference instance rather than null;
			// DefaultThemeResolver is attached as well.
			defaultTheme = new KBObjectReference();

			pd = new PropDefinition("Theme", typeof(KBObjectReference), @"\General\Theme", "Theme", defaultTheme);
			pd.Resolvers.Add(new DefaultThemeResolver());
			pd.DisplayName = "WebTheme";
			// Allowed targets come from StyleObject.Types; AllowNone is false, so the settings do
			// not permit leaving the theme empty.
			att2 = new KBObjectReferenceSettingsAttribute(StyleObject.Types);
			att2.DeclareReferences = (ReferenceType)0;
			att2.AllowNone = false;
			att2.AllowMissingObject = false;
			pd.Attributes = new Attribute[] { att2 };
			propDefinition.Add(pd);

			// The responsive theme and default UX configuration definitions come from helper
			// classes, the latter shared with the static DefaultUXConfiguration accessor.
			propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

			pd = new PropDefinition("SetObjectTheme", typeof(bool), @"\General\Theme", "", true);
			pd.DisplayName = "Set Object Theme";
			propDefinition.Add(pd);

			propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

			// Defined with the WebUserExperience_Enum from the MODEL namespace, while
			// GetSmoothUXValue reads the same property name through the WBP enum type.
			pd = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", "");
			pd.DisplayName = "Web User Experience";
			pd.Resolvers.Add(new DefaultWebUserExperienceResolver());
			propDefinition.Add(pd);

			// Hidden through InvisibleResolver but still defined with default true, so code can
			// keep reading it.
			pd = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), @"\General\Labels", "Use contextual title for descriptions", true);
			pd.Resolvers.Add(new InvisibleResolver());
			pd.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(pd);

			pd = new PropDefinition("OrderedBy", typeof(string), @"\General\Labels", "", "K2BT_OrderedBy")
			{
				DisplayName = "OrderedBy"
			};
			propDefinition.Add(pd);

			// Both grid-level tooltip texts have a null default and take their text from
			// LanguageStringResolver in Spanish, English, Portuguese order.
			pd = new PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for Grid level header.", null);
			pd.DisplayName = "GridLevelHeaderTitle";
			pd.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(pd);

			pd = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			pd.DisplayName = "FreeStyleLevelHeaderTitle";
			pd.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(pd);

			pd = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), @"\General\Actions")
			{
				DisplayName = "SelectActionInComboImage",
			};
			// The same image-only restriction that ImageRestriction builds, written inline:
			// SelfExclude on, neither none nor a missing object allowed.
			att3 = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			att3.DeclareReferences = (ReferenceType)1;
			att3.SelfExclude = true;
			att3.AllowNone = false;
			att3.AllowMissingObject = false;
			pd.Attributes = new Attribute[] { att3 };
			// DefaultSelectActionInComboImageResolver is attached after the attributes; no
			// constructor default is given.
			pd.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add(pd);

			pd = new PropDefinition("SelectActionInComboTooltip", typeof(string), @"\General\Actions\TooltipText", "", "K2BT_ComboActionSelectorTooltip")
			{
				DisplayName = "SelectActionInComboTooltip",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", "", false)
			{
				DisplayName = "Add Start/End Captions In Combo Actions",
			};
			// Declared default is false; the UX resolver gives true only for the third
			// configuration.
			pd.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(pd);

			// Two allowed strings, OnlyVisibleRows and AllSelectedRows, with AllSelectedRows as
			// the declared default.
			pd = new PropDefinition("RowSelectionScope", typeof(string), @"\General\Actions", "Row Selection Scope", "AllSelectedRows");
			pd.DisplayName = "RowSelectionScope";
			pd.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			pd.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
			propDefinition.Add(pd);

			pd = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), @"\General\Actions", "", "K2BT_MoreThanOneRowSelectedError")
			{
				DisplayName = "ErrorMoreThanOneRowSelected"
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("ErrorNoneRowsSelected", typeof(string), @"\General\Actions", "", "K2BT_NoRowsSelectedError")
			{
				DisplayName = "ErrorNoneRowsSelected"
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), @"\General\Actions", "", true)
			{
				DisplayName = "Default Action Refresh Grid Value"
			};
			propDefinition.Add(pd);

			// Unlike ConfirmOK and ConfirmCancel, the stored default includes quote characters
			// around the key as part of the string.
			pd = new PropDefinition("ConfirmMessage", typeof(string), @"\General\Actions", "", "\"K2BT_AreYouSure\"")
			{
				DisplayName = "ConfirmMessage",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("ConfirmOK", typeof(string), @"\General\Actions", "", "K2BT_ConfirmOk")
			{
				DisplayName = "ConfirmOK",
			};
			propDefinition.Add(pd);

			// No constructor default; the class comes only from the UX resolver, where the first
			// two configurations share LanviRaButton_MainAction_Confirm.
			pd = new PropDefinition("ConfirmOKClass", typeof(string), @"\General\Actions", "", null);
			pd.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			pd.DisplayName = "ConfirmOKClass";
			propDefinition.Add(pd);

			pd = new PropDefinition("ConfirmCancel", typeof(string), @"\General\Actions", "", "K2BT_ConfirmCancel")
			{
				DisplayName = "ConfirmCancel",
			};
			propDefinition.Add(pd);

			// The resolver gives a different class to each of the three configurations, and no
			// constructor default is set.
			pd = new PropDefinition("ConfirmCancelClass", typeof(string), @"\General\Actions", "", null);
			pd.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			pd.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(pd);

			pd = new PropDefinition("PopUpAutoresize", typeof(bool), @"\General\Actions", "", true);
			propDefinition.Add(pd);

			// Popup size defaults are plain ints, 430 high by 650 wide; PopUpAutoresize, defined
			// just before, defaults to true.
			pd = new PropDefinition("PopUpHeight", typeof(int), @"\General\Actions", "", 430)
			{
				DisplayName = "PopUpHeight"
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("PopUpWidth", typeof(int), @"\General\Actions", "", 650)
			{
				DisplayName = "PopUpWidth"
			};
			propDefinition.Add(pd);

			// Declared default false, while the resolver yields true, true, false, so the first
			// two UX configurations differ from the declared default.
			pd = new PropDefinition("HideSearchButton", typeof(bool), @"\General\Actions", "Hide Search Button", false);
			pd.DisplayName = "Hide Search Button";
			pd.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(pd);

			// Declared default true matches the first two resolver values; only the third
			// configuration gets false.
			pd = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), @"\General\Actions", "Execute Combo Action On Click", true);
			pd.DisplayName = "Execute Combo Action On Click";
			pd.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(pd);

			pd = new PropDefinition("ImageActionColumnWidth", typeof(int), @"\General\Actions", "", 20)
			{
				DisplayName = "ImageActionColumnWidth",
			};
			propDefinition.Add(pd);

			// Each font default is a new GenericMonospace Font built every time this method runs:
			// title 26 bold, not-authorized 20 bold, filter description and columns 8 bold, filter
			// field and row field 8 regular. FontEditor and FontConverter are passed for editing
			// and text conversion.
			pd = new PropDefinition("FontTitle", typeof(Font), @"\General\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			pd.DisplayName = "Title Font";
			propDefinition.Add(pd);

			pd = new PropDefinition("FontNotAuthorized", typeof(Font), @"\General\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			pd.DisplayName = "NotAuthorized Font";
			propDefinition.Add(pd);

			pd = new PropDefinition("FontFilterDesc", typeof(Font), @"\General\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			pd.DisplayName = "Filter Desc Font";
			propDefinition.Add(pd);

			pd = new PropDefinition("FontFilterField", typeof(Font), @"\General\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
			pd.DisplayName = "Filter Field Font";
			propDefinition.Add(pd);

			pd = new PropDefinition("FontColumns", typeof(Font), @"\General\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			pd.DisplayName = "Columns Font";
			propDefinition.Add(pd);

			pd = new PropDefinition("FontRowField", typeof(Font), @"\General\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
			pd.DisplayName = "Row Field Font";
			propDefinition.Add(pd);

			pd = new PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport")
			{
				DisplayName = "NotAuthorizedToViewReport"
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("SpaceBetweenColumns", typeof(int), @"\General\Report", "SpaceBetweenColumns", 8);
			pd.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add(pd);

			// Both security switches default to true.
			pd = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), @"\General\Security", "Set the security prefix for all objects generated by K2B Tools", true);
			pd.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add(pd);

			pd = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security", "Use Entity Security Name as Permission Prefix", true);
			pd.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(pd);

			// Registered from a helper that owns the definition rather than being built here.
			propDefinition.Add(AllowRuntimeColumnReorderSettingsProperty.Instance.Definition);

			pd = new PropDefinition("UseBaseTrn", typeof(bool), @"\General\Grid", "Use base trn  in grid objects generation", true);
			pd.DisplayName = "UseBaseTrn";
			propDefinition.Add(pd);

			pd = new PropDefinition("NoResultsLabel", typeof(string), @"\General\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			pd.DisplayName = "NoResultsLabel";
			propDefinition.Add(pd);

			pd = new PropDefinition("RecordCountCaption", typeof(string), @"\General\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
			pd.DisplayName = "RecordCountCaption";
			propDefinition.Add(pd);

			// One comma-separated string of ten class names; this definition keeps it whole and
			// does not split it.
			pd = new PropDefinition("AvailableConditionalClasses", typeof(string), @"\General\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			pd.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add(pd);

			// Declared default true; the resolver gives true, true, false.
			pd = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", true);
			pd.DisplayName = "ShowActionsOnlyIfAvailable";
			pd.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(pd);

			pd = new PropDefinition("UseGenexusPaging", typeof(bool), @"\General\Grid", "Use GX Paging in grids with automatic refresh", false);
			pd.DisplayName = "UseGenexusPaging";
			propDefinition.Add(pd);

			// Data selector reference with the same settings as the image references:
			// DeclareReferences (ReferenceType)1, SelfExclude on, no empty or missing value, and
			// no default.
			pd = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), @"\General\Filters");
			pd.DisplayName = "UniversalDefaultDataSelector";
			att4 = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
			att4.DeclareReferences = (ReferenceType)1;
			att4.SelfExclude = true;
			att4.AllowNone = false;
			att4.AllowMissingObject = false;
			pd.Attributes = new Attribute[] { att4 };
			propDefinition.Add(pd);

			// Defaults to ResetFilters, while IncludeCleanFiltersAction, next, defaults to false.
			pd = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), @"\General\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters)
			{
				DisplayName = "CleanFiltersActionBehavior"
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), @"\General\Filters", "Determines if the \"Clean filters\" should be generated.", false)
			{
				DisplayName = "IncludeCleanFiltersAction"
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), @"\General\User Feedback", "", true);
			pd.DisplayName = "GenerateMessageQueueDisplayCode";
			pd.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(pd);

			// Internal name UseNewPagination with display name UsePaginationBar; the UX resolver
			// gives false only for the third configuration.
			pd = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", true);
			pd.DisplayName = "UsePaginationBar";
			pd.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(pd);

			// The two pagination captions default to the HTML entities &laquo; and &raquo;, and
			// each has PaginationBarVisibleResolver attached.
			pd = new PropDefinition("PageLastCaption", typeof(string), @"\General\Responsive Web Design", "", "&laquo;");
			pd.Resolvers.Add(new PaginationBarVisibleResolver());
			pd.DisplayName = "Page Previous Caption";
			propDefinition.Add(pd);

			pd = new PropDefinition("PageNextCaption", typeof(string), @"\General\Responsive Web Design", "", "&raquo;")
			{
				DisplayName = "Page Next Caption"
			};
			pd.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinition.Add(pd);

			pd = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", "", true);
			propDefinition.Add(pd);

			pd = new PropDefinition("RowsPerPage", typeof(string), @"\General\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage")
			{
				DisplayName = "RowsPerPage"
			};
			propDefinition.Add(pd);

			// Default is Runtime; the Never fallback named in the description text is not applied
			// by this definition.
			pd = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), @"\General\Grid", "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
			pd.DisplayName = "Freeze Column Titles";
			propDefinition.Add(pd);

			pd = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), @"\General\Grid", "Horizontal Scroll", HorizontalScrollEnum.Unset);
			pd.DisplayName = "Horizontal Scroll";
			propDefinition.Add(pd);

			// Uses the six-argument constructor with the same text twice before the default true.
			pd = new PropDefinition("PersistSelectedRows", typeof(bool), @"\General\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
			pd.DisplayName = "PersistSelectedRows";
			propDefinition.Add(pd);

			pd = new PropDefinition("CheckBoxColumnClass", typeof(string), @"\General\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			pd.DisplayName = "CheckBox Column Class";
			propDefinition.Add(pd);

			pd = new PropDefinition("GridCheckAllClass", typeof(string), @"\General\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			pd.DisplayName = "Check All Class";
			propDefinition.Add(pd);

			pd = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), @"\General\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			pd.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add(pd);

			// Defaults to true; the resolver gives false only for the third configuration.
			pd = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true) { DisplayName = "GenerateGridSettings" };
			pd.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(pd);

			// No default argument; GridSettingsLabelresolver is attached instead.
			pd = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", "Title used in grid settings generation"); pd.DisplayName = "GridSettingsLabel";
			pd.Resolvers.Add(new GridSettingsLabelresolver());
			propDefinition.Add(pd);

			pd = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding");
			pd.DisplayName = "GridSettingsExpandSymbol";
			// Only the second UX configuration gets a symbol, the &#x25BC; entity; the other two
			// resolver values are empty.
			pd.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(pd);

			// The default is assigned through DefaultValue after construction instead of as a
			// constructor argument, as several advanced-filter class settings below also do.
			pd = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", "")
			{
				DisplayName = "No Skip Responsive Sizes Default",
			};
			pd.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(pd);

			// Collapsible advanced filters are off by default; the start-state setting defaults to
			// OpenIfInUse and carries its own visibility resolver.
			pd = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), @"Grid\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			pd.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(pd);

			pd = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), @"Grid\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			pd.DisplayName = "Collapsible Advanced Filters Start State";
			pd.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add(pd);

			pd = new PropDefinition("AdvancedFiltersTitle", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersTitle")
			{
				DisplayName = "Advanced Filters Title"
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState")
			{
				DisplayName = "Advanced Filters Empty State Text",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("AdvancedFilterGroupClass", typeof(string), @"Grid\Advanced Filters", "");
			pd.DefaultValue = "Group_AdvancedFilters";
			propDefinition.Add(pd);

			pd = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), @"Grid\Advanced Filters", "");
			pd.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
			propDefinition.Add(pd);

			pd = new PropDefinition("AdvancedFilterRowClass", typeof(string), @"Grid\Advanced Filters", "");
			pd.DefaultValue = "LanviRa_AdvancedFilterRow";
			propDefinition.Add(pd);

			pd = new PropDefinition("AdvancedFilterComboClass", typeof(string), @"Grid\Advanced Filters", "");
			pd.DefaultValue = "LanviRa_FilterOptionCombo";
			propDefinition.Add(pd);

			pd = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
			propDefinition.Add(pd);

			pd = new PropDefinition("AddFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(pd);

			// Image reference restricted inline exactly as ImageRestriction would; no default or
			// resolver is attached, unlike RemoveFilterActionImage.
			pd = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
			att3 = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			att3.DeclareReferences = (ReferenceType)1;
			att3.SelfExclude = true;
			att3.AllowNone = false;
			att3.AllowMissingObject = false;
			pd.Attributes = new Attribute[] { att3 };
			propDefinition.Add(pd);

			pd = new PropDefinition("AddFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
			pd.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(pd);

			pd = new PropDefinition("AddFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(pd);

			// Alternate text comes from AddFilterActionAlternateTextResolver, with no default
			// argument.
			pd = new PropDefinition("AddFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
			pd.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add(pd);

			pd = new PropDefinition("RemoveFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(pd);

			pd = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
			att3 = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			att3.DeclareReferences = (ReferenceType)1;
			att3.SelfExclude = true;
			att3.AllowNone = false;
			att3.AllowMissingObject = false;
			pd.Attributes = new Attribute[] { att3 };
			pd.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			propDefinition.Add(pd);

			pd = new PropDefinition("RemoveFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
			pd.DefaultValue = "Image_Action";
			propDefinition.Add(pd);

			pd = new PropDefinition("RemoveFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(pd);

			pd = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
			pd.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			propDefinition.Add(pd);

			// category is reused: every definition until the next assignment goes under
			// MultipleCombo, then under TagsCollection.
			category = @"Grid\Filters\MultipleFilters\MultipleCombo";

			// Integer default 3 for the summary's visible items.
			pd = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), category, "", 3);
			pd.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), category, "", true);
			pd.DisplayName = "Allow Search In List";
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), category, "")
			{
				DisplayName = "Search In List Invite Message",
			};
			pd.Resolvers.Add(new LanguageStringResolver("", "", ""));
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), category, "", true)
			{
				DisplayName = "Generate Clear Selection Action",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection")
			{
				DisplayName = "Clear Selection Action Caption",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), category, "", null)
			{
				DisplayName = "Clear Selection Action Image"
			};
			ImageRestriction(pd);
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), category, "", "LanviRaButton_FlatAction")
			{
				DisplayName = "Clear Selection Action Class"
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection")
			{
				DisplayName = "Clear Selection Action Tooltip",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection")
			{
				DisplayName = "Clear Selection Action Alternate Text",
			};
			// Names another property by string; if
			// MultipleFiltersGenerateClearSelectionActionImage is renamed, this argument must
			// change with it.
			pd.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), category, "", "&#x25BC")
			{
				DisplayName = "Expand Label Caption",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), category, "", "LanviRaTable_MultipleComboMainTable");
			pd.DisplayName = "Main Table Class";
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleComboContainer")
			{
				DisplayName = "Table Container Class",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), category, "", "K2BT_MultipleComboFilterContainer")
			{
				DisplayName = "Table Filter Title Class",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), category, "", "LanviRaTextBlock_MultipleComboTitle");
			pd.DisplayName = "Combo Title Class";
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), category, "", "LanviRaMultipleFilterListContainer")
			{
				DisplayName = "List Container Class",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), category, "", "LanviRa_FilterAttributeInCombo")
			{
				DisplayName = "List Filter Variable Class",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), category, "", "FreeStyleGrid_WPB");
			pd.DisplayName = "Grid Class";
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), category, "", null);
			pd.DisplayName = "Table Items To Select Class";
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), category, "", "AttributeInMultipleCombo_Filter")
			{
				DisplayName = "Label Item To Select Class",
			};
			propDefinition.Add(pd);

			// From here on category points at TagsCollection.
			category = @"Grid\Filters\MultipleFilters\TagsCollection";

			pd = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), category, null, "K2BT_MultipleFilterSelect")
			{
				DisplayName = "Filter Invite Message",
			};
			propDefinition.Add(pd);

			// Integer default 2 for the tag columns.
			pd = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), category, "", 2)
			{
				DisplayName = "Tags Columns",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), category, null, "K2BT_MultipleFilterAdd")
			{
				DisplayName = "Add Tag Action Caption",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), category, "", null)
			{
				DisplayName = "Add Tag Action Image",
			};
			ImageRestriction(pd);
			propDefinition.Add(pd);

			pd = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaButton_FlatAction")
			{
				DisplayName = "Add Tag Action Class",
			};
			propDefinition.Add(pd);

			// This four-argument form puts K2BT_MultipleFilterAdd in the description position and
			// passes no default, whereas the caption above passes it as the default.
			pd = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), category, "K2BT_MultipleFilterAdd")
			{
				DisplayName = "Add Tag Action Tooltip",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), category, "")
			{
				DisplayName = "Add Tag Action AlternateText",
			};
			// Tied by name to AddMultipleFilterTagsActionImage.
			pd.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(pd);

			pd = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), category, "", "")
			{
				DisplayName = "Remove Tag Action Caption",
			};
			propDefinition.Add(pd);

			// Restricted to images and given DefaultImageResolver with the name
			// K2BActionTagRemove.
			pd = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), category, "", "")
			{
				DisplayName = "Remove Tag Action Image",
			};
			ImageRestriction(pd);
			pd.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
			propDefinition.Add(pd);

			pd = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaTagAction_Remove")
			{
				DisplayName = "Remove Tag Action Class",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), category, null, "K2BT_MultipleFilterRemove")
			{
				DisplayName = "Remove Tag Action Tooltip",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), category, null, "K2BT_MultipleFilterRemove")
			{
				DisplayName = "Remove Tag Action AlternateText",
			};
			// Linked by name to RemoveMultipleFilterTagsActionImage, defined just above.
			pd.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(pd);

			// The default holds two space-separated class names in one string.
			pd = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder")
			{
				DisplayName = "Table Container Class",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), category, "", null)
			{
				DisplayName = "Table Grid Container Class",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), category, "", "FreeStyleGrid")
			{
				DisplayName = "Grid Class",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), category, "", "LanviRaTagsCollectionContainer")
			{
				DisplayName = "Responsive Table Inside Grid Class",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), category, "", null);
			pd.DisplayName = "Table All Items Class";
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), category, "", "LanviRaTable_FilterTag")
			{
				DisplayName = "Table Selected Items Container Class",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), category, "", "LanviRaAttribute_TagDescription")
			{
				DisplayName = "Selected Description Variable Class",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), category, "", "LanviRaAttribute_Invisible")
			{
				DisplayName = "Invisible Selected Value Class",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), category, "", "K2BT_TagsCollectionFilter_SelectContainer")
			{
				DisplayName = "Items To Select Class",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), category, "", "LanviRaAttribute_BorderlessFilter")
			{
				DisplayName = "Tags Variable Class",
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), @"Grid\Filters\DateRangeFilters", "", true);
			pd.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add(pd);

			// Collection-typed setting whose editor is named by a full type-name string, so a type
			// with exactly that name must be loadable where the editor is used. Its text comes per
			// language from the three date-range resources.
			pd = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), @"Grid\Filters\DateRangeFilters", "");
			pd.DisplayName = "Default Semantic Date Ranges";
			pd.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			pd.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add(pd);

			pd = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
			pd.DisplayName = "Main Table Class";
			propDefinition.Add(pd);

			pd = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "");
			pd.DisplayName = "Manual Definition Table Class";
			propDefinition.Add(pd);

			pd = new PropDefinition("DateRangeSeparatorClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "SideLabel");
			pd.DisplayName = "Separator Class";
			propDefinition.Add(pd);

			pd = new PropDefinition("DateRangeSeparatorText", typeof(string), @"Grid\Filters\DateRangeFilters", "", "-");
			pd.DisplayName = "Separator Text";
			propDefinition.Add(pd);

			pd = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), @"Grid\Filters\DateRangeFilters", null, "K2BT_DateFilterOther");
			pd.DisplayName = "Manual Definition Option Text";
			propDefinition.Add(pd);

			// Default expressions serverdate() - 30 and servernow() are kept as plain text,
			// exactly as written.
			pd = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			pd.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(pd);

			pd = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			pd.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(pd);

			// Description and display name are both set in the initializer; OneField is the
			// declared default.
			pd = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), @"Grid\Filters\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField)
			{
				DisplayName = "Manual Input Type",
				Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters."
			};
			propDefinition.Add(pd);

			pd = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), @"Grid\Orders", "Generate sorting associated with column headers in the server.", true);
			pd.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(pd);

			pd = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), @"Grid\Orders", "Show the Order by combobox even when the grid has no compound orders.", false)
			{
				DisplayName = "ShowOrderByWhenOnlySimpleOrders"
			};
			propDefinition.Add(pd);

			// ActivateSortablePropery is the stored key as spelled;
			// ActivateSortablePropertyVisibleResolver is attached.
			pd = new PropDefinition("ActivateSortablePropery", typeof(bool), @"Grid\Orders", "Activate the sortable property in grids generated using the pattern", false)
			{
				DisplayName = "Activate Sortable Grids (Client Sorting)"
			};
			pd.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(pd);

			// Checked and unchecked descriptions default to GXM_Yes and GXM_No; the unchecked key
			// is spelled CheckBoxUnchedkedDescription, so any reader must use that exact string.
			pd = new PropDefinition("CheckBoxCheckedDescription", typeof(string), @"Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
			propDefinition.Add(pd);

			pd = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), @"Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
			propDefinition.Add(pd);

			// The <AttDescription> placeholder stays literal in each default caption; nothing here
			// replaces it.
			pd = new PropDefinition("NumericAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(pd);

			pd = new PropDefinition("NumericDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
			propDefinition.Add(pd);

			pd = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
			propDefinition.Add(pd);

			pd = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(pd);

			pd = new PropDefinition("DateAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
			propDefinition.Add(pd);

			pd = new PropDefinition("DateDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
			propDefinition.Add(pd);

			// Captions for other types reuse K2BT_NumericOrderAsc for ascending and
			// K2BT_CharacterOrderDesc for descending.
			pd = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(pd);

			pd = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(pd);

			// Empty category and description and no default; GenerateListProgramsResolver is
			// attached.
			pd = new PropDefinition("GenerateListPrograms", typeof(bool), @"", "");
			pd.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(pd);

			// Verbatim string with doubled quotes, so the stored text is <attName> like "%" +
			// &<varName> + "%".
			pd = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), @"Filters", "", @"<attName> like ""%"" + &<varName> + ""%""");
			propDefinition.Add(pd);

			// Pairs with the per-object OverflowMenuPosition accessor.
			propDefinition.Add(OverflowMenuPositionProperty.Instance.Definition);

			// Hides the inherited Name and Description definitions; because they are fetched by
			// name, this relies on the base call at the start having added them.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
		}

		/// <summary>
		/// Returns SMOOTH only when WebUserExperience equals WebUserExperience_Smooth; any other
		/// value, including one not set, gives COMPATIBLE. It reads this object, not Instance.
		/// </summary>
		public string GetSmoothUXValue()
		{
			if (base.GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.WebUserExperience_Smooth)
				return "SMOOTH";
			else
				return "COMPATIBLE";
		}

		/// <summary>
		/// Compares with the exact string GetSmoothUXValue returns, so the two literals must stay
		/// the same.
		/// </summary>
		public bool HasSmoothUX()
		{
			return GetSmoothUXValue() == "SMOOTH";
		}

		/// <summary>
		/// Replaces the definition's Attributes with a single image-only reference setting:
		/// SelfExclude on, neither none nor a missing object allowed, DeclareReferences
		/// (ReferenceType)1. Any attributes set earlier on the definition are lost, so this must
		/// run before any others are added.
		/// </summary>
		public void ImageRestriction(PropDefinition definition)
		{
			KBObjectReferenceSettingsAttribute att;
			att = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			att.DeclareReferences = (ReferenceType)1;
			att.SelfExclude = true;
			att.AllowNone = false;
			att.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { att };
		}

		#region Do not Modify

		/// <summary>
		/// Fixed identity of the settings object; settings.Get looks the object up by this key and
		/// writes it back onto an object whose Guid differs.
		/// </summary>
		private static Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
		/// <summary>
		/// Created once with the type; every static accessor reaches the settings object through
		/// it.
		/// </summary>
		private static SingleInstanceObject<K2BGeneralSettings> instance = new settings();
		#endregion
	}
}
