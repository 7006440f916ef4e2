/*
 * Builds the editable settings of a knowledge-base object whose descriptor flags it as a
 * singleton. Its one method runs when the object's property set is assembled. It first lets the
 * base class register its own definitions, then appends definitions for transactions, appearance,
 * filters, actions, reports, security, grids, pagination, advanced, multiple and date-range
 * filters, orders, and the theme. Each definition has a key, a value type, a category path, a
 * description and often a fixed default. Many also get resolvers that compute the default, the
 * valid values or the visibility at edit time. Some visibility resolvers name other definitions by
 * their key string, which ties those keys together.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using System.ComponentModel;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework.References;
using Artech.Architecture.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Language.Parser;
using Artech.Architecture.Language.Parsing;
using Artech.Architecture.Language.Properties;
using Artech.Architecture.Language.Source;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Interfaces;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using Artech.Common.Properties.Editors;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.Entities
{
	[KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", ObjectTypeFlags.Normal | ObjectTypeFlags.Singleton | ObjectTypeFlags.Interface | ObjectTypeFlags.TemplateEditor)]
	[Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	public partial class K2BGeneralSettings : KBObject
	{
		/// <summary>
		/// Overrides the base hook that fills this object's property set. The props collection is
		/// changed in place and nothing is returned. Definitions enter the collection in the order
		/// of the Add calls below. New keys should be checked against the existing ones before
		/// another definition is added, because this method never tests for duplicates.
		/// </summary>
		protected override void ExtendObjectPropertyDefinition (Jalnora.Common.Properties.PropertiesDefinition props)
		{
			// Reused for every definition below. Each one is fully configured before props.Add.
			// Reassigning the variable afterwards only points it at a new object and leaves the
			// one already added unchanged.
			PropDefinition prop;
			// Reference settings for the procedure, image, data selector and theme references.
			// refImageSettings is built anew for each image property that configures settings by
			// hand, rather than one instance being shared between them.
			KBObjectReferenceSettingsAttribute refProcSettings, refImageSettings, refTransSettings, refBCSettings;
			// Category path shared by a run of multiple-filter definitions. It is assigned twice,
			// and each definition takes whatever value the variable holds at the moment it is
			// constructed.
			string multipleFiltersGenericPrefix;
			// An empty reference used as the fixed default of the theme property near the end of
			// the method.
			KBObjectReference themeReference;

			// Runs before any addition, so whatever the base class registers is already in props
			// when this method appends its own definitions. Name and Description, which are looked
			// up near the end, are not added anywhere in this method.
			base.ExtendObjectPropertyDefinition(props);

			// Uses a prebuilt definition from GeneralSettingsPropDefinitions instead of
			// constructing one. The description is assigned on that object just before it is
			// added.
			prop = GeneralSettingsPropDefinitions.RecordCountDefinition;
			prop.Description = GeneralSettingsPropDefinitions.RecordCountDescription;
			props.Add(prop);

			// The key and the text after the null both come from
			// GenerateRecordCountTextblockProperty.PropertyName, so this definition's key changes
			// whenever that constant does. The null fills the category position, and the fixed
			// default is false.
			prop = new PropDefinition(GenerateRecordCountTextblockProperty.PropertyName, typeof(bool), null, GenerateRecordCountTextblockProperty.PropertyName, false)
			{
				Description = GenerateRecordCountTextblockProperty.Description
			};
			props.Add(prop);

			// The fixed default is null and GridActionsVisibilityResolver supplies the default
			// instead. The value type is the GridActionsVisibility enum, so the editor offers that
			// enum's members.
			prop = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
			prop.Resolvers.DefaultValue = new GridActionsVisibilityResolver();
			prop.Description = GeneralSettingsPropDefinitions.GridActionsVisibilityDescription;
			props.Add(prop);

			// The constructor calls in this method pass the key, the value type, a category path,
			// a description and a fixed default, in that order. Here the description repeats the
			// key and the default is true.
			prop = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
			props.Add(prop);

			// The object initializer runs right after the constructor and before Add. It has the
			// same effect as the separate DisplayName assignments used further down.
			prop = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true)
			{
				DisplayName = "Generate Autolinks In Transactions"
			};
			props.Add(prop);

			// Only four arguments are passed: the text in the description position is Descriptions
			// Layout, and no fixed default is given. The default comes from the family resolver
			// below.
			prop = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout")
			{
				DisplayName = "Descriptions Layout",
				TypeConverterName = typeof(StandardValuesConverter).AssemblyQualifiedName
			};
			// Limits the choices to the two strings Left and Top. The value stays a plain string,
			// so anything reading it compares against these exact spellings.
			prop.Resolvers.ValidValues = new BasicValuesResolver(new string[] { "Left", "Top" });
			// The default is picked by design system family. For example, a Prima-family setting
			// resolves to Top and a Deprecated-family one to Left. Only these two families are
			// listed in this map.
			prop.Resolvers.DefaultValue = new DesignSystemFamilyBasedDefaultResolver<string>(new Dictionary<DesignSystemFamily, string> { { DesignSystemFamily.Prima, "Top" }, { DesignSystemFamily.Deprecated, "Left" } });
			props.Add(prop);

			// A reference-typed property with a null fixed default. ImageRestriction is applied to
			// it before Add, and ImageResolver computes the default from the name passed to it.
			prop = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null)
			{
				DisplayName = "Collapsible Component Open Image"
			};
			ImageRestriction(prop);
			// Each collapsible image gets its own ImageResolver, built from a different name
			// string: LanviRaComponentOpen here and LanviRaComponentCollapse below.
			prop.Resolvers.DefaultValue = new ImageResolver("LanviRaComponentOpen");
			props.Add(prop);

			prop = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null)
			{
				DisplayName = "Collapsible Component Collapse Image"
			};
			ImageRestriction(prop);
			prop.Resolvers.DefaultValue = new ImageResolver("LanviRaComponentCollapse");
			props.Add(prop);

			// Fixed string defaults holding style class names. They are stored as given, and this
			// method does not check them against any theme.
			prop = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon")
			{
				DisplayName = "Component Icon Class"
			};
			props.Add(prop);

			prop = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer")
			{
				DisplayName = "Component Container Class"
			};
			props.Add(prop);

			prop = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer")
			{
				DisplayName = "Component Container Collapsed Class"
			};
			props.Add(prop);

			// Both date filter flags default to true. The label and default-date settings that
			// follow share their filter category.
			prop = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true)
			{
				DisplayName = "Generate Date Filters"
			};
			props.Add(prop);

			prop = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true)
			{
				DisplayName = "Generate DateTime Filters"
			};
			props.Add(prop);

			prop = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "")
			{
				DisplayName = "Label Date From"
			};
			// Per-language default text. The three arguments follow the order used later by the
			// date-range property, whose RangeFilterHelper fields are named Spanish, English and
			// Portuguese. Here the first and third strings are the same word.
			prop.Resolvers.DefaultValue = new LanguageStringResolver("Desde", "From", "Desde");
			props.Add(prop);

			prop = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To")
			{
				DisplayName = "Label Date To"
			};
			prop.Resolvers.DefaultValue = new LanguageStringResolver("Hasta", "To", "Até");
			props.Add(prop);

			// These defaults are expression text kept as strings. Nothing here parses or evaluates
			// them, so ServerDate() - 30 is stored exactly as typed, and a typo only surfaces
			// wherever the text is later used.
			prop = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30")
			{
				DisplayName = "Default Date From"
			};
			props.Add(prop);

			prop = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()")
			{
				DisplayName = "Default Date To"
			};
			props.Add(prop);

			// The fixed default Right is one of the two valid values listed below, so a new
			// setting starts on an allowed choice. If either the list or the default changes, the
			// two should be kept in agreement.
			prop = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
			prop.DisplayName = "Search Button Layout";
			prop.TypeConverterName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.ValidValues = new BasicValuesResolver(new string[] { "Right", "Bottom" });
			props.Add(prop);

			// The default is a condition template that holds the placeholders <attName> and
			// &<varName> literally. This method does not substitute them.
			prop = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			prop.DisplayName = "String Search";
			props.Add(prop);

			// Uses the same valid values and the same family-based defaults as the transaction
			// layout above, but under a separate key. The two layouts can therefore be set
			// independently.
			prop = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
			prop.DisplayName = "Descriptions Layout";
			prop.TypeConverterName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.ValidValues = new BasicValuesResolver(new string[] { "Left", "Top" });
			prop.Resolvers.DefaultValue = new DesignSystemFamilyBasedDefaultResolver<string>(new Dictionary<DesignSystemFamily, string> { { DesignSystemFamily.Prima, "Top" }, { DesignSystemFamily.Deprecated, "Left" } });
			props.Add(prop);

			// A procedure reference whose default comes from DefaultSummaryGeneratorResolver. The
			// settings attribute limits the choices to procedures, marks the reference Hard, and
			// allows creating a new procedure from the editor but not editing one there.
			prop = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
			prop.DisplayName = "Default Summary Generator";
			prop.Resolvers.DefaultValue = new DefaultSummaryGeneratorResolver();
			refProcSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
			refProcSettings.ReferenceType = ReferenceType.Hard;
			refProcSettings.AllowNew = true;
			refProcSettings.AllowEdit = false;
			// The settings attribute is attached before Add, so the definition already carries it
			// when it is registered.
			prop.AddAttributes(refProcSettings);
			props.Add(prop);

			// An enum-typed setting whose fixed default is FilterSummaryRender_Enum.Tags. Unlike
			// most of its neighbours, it has no display name of its own.
			prop = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
			props.Add(prop);

			// Defaults such as K2BT_FilterSummaryEmptyState are stored as plain strings. This
			// method does not resolve them into any other text.
			prop = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			prop.DisplayName = "Filter Summary Empty State Message";
			props.Add(prop);

			prop = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			prop.DisplayName = "Include Generic Filter";
			props.Add(prop);

			prop = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			prop.DisplayName = "Generic Filter Invite Message";
			props.Add(prop);

			prop = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			prop.DisplayName = "Generic Filter Report Label";
			props.Add(prop);

			// A prebuilt definition from GenericCheckBoxFilterPropDefinitions is added unchanged,
			// and a second one follows after the theme flag. Their categories and defaults come
			// from those definitions.
			props.Add(GenericCheckBoxFilterPropDefinitions.CollapseLabelImagePropDef);

			prop = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
			prop.DisplayName = "Set Object Theme";
			props.Add(prop);

			props.Add(GenericCheckBoxFilterPropDefinitions.CollapseImageSizePropDef);

			// The value type is the platform's web user experience enum. Its default is computed
			// by DefaultWebUserExperienceResolver rather than fixed.
			prop = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
			prop.DisplayName = "Web User Experience";
			prop.Resolvers.DefaultValue = new DefaultWebUserExperienceResolver();
			props.Add(prop);

			prop = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
			// Hidden from the editor by InvisibleResolver but still added, so the setting keeps
			// its key and its fixed default of true.
			prop.Resolvers.Visible = new InvisibleResolver();
			prop.DisplayName = "Use contextual title for descriptions";
			props.Add(prop);

			prop = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
			prop.DisplayName = "OrderedBy";
			props.Add(prop);

			// The fixed default is null. The tooltip text comes from the per-language resolver,
			// and the free-style header below uses the same three strings.
			prop = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
			prop.DisplayName = "GridLevelHeaderTitle";
			prop.Resolvers.DefaultValue = new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização");
			props.Add(prop);

			prop = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			prop.DisplayName = "FreeStyleLevelHeaderTitle";
			prop.Resolvers.DefaultValue = new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização");
			props.Add(prop);

			// An image reference with no description and no fixed default. Its settings allow
			// images only, as a Weak reference, and allow picking none; creating or editing an
			// image from the editor is off. DefaultSelectActionInComboImageResolver supplies the
			// default.
			prop = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
			prop.DisplayName = "SelectActionInComboImage";
			refImageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			refImageSettings.ReferenceType = ReferenceType.Weak;
			refImageSettings.AllowNone = true;
			refImageSettings.AllowNew = false;
			refImageSettings.AllowEdit = false;
			prop.AddAttributes(refImageSettings);
			prop.Resolvers.DefaultValue = new DefaultSelectActionInComboImageResolver();
			props.Add(prop);

			prop = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
			prop.DisplayName = "SelectActionInComboTooltip";
			props.Add(prop);

			// Has both a fixed false and a family-based resolver. In that map, Default maps to
			// false and Deprecated to true.
			prop = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
			prop.DisplayName = "Add Start/End Captions In Combo Actions";
			prop.Resolvers.DefaultValue = new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> { { DesignSystemFamily.Default, false }, { DesignSystemFamily.Deprecated, true } });
			props.Add(prop);

			// The valid values are OnlyVisibleRows and AllSelectedRows. The fixed default,
			// AllSelectedRows, is the second of them.
			prop = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
			prop.DisplayName = "RowSelectionScope";
			prop.TypeConverterName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.ValidValues = new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" });
			props.Add(prop);

			prop = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
			prop.DisplayName = "ErrorMoreThanOneRowSelected";
			props.Add(prop);

			prop = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
			prop.DisplayName = "ErrorNoneRowsSelected";
			props.Add(prop);

			prop = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
			prop.DisplayName = "Default Action Refresh Grid Value";
			props.Add(prop);

			// Unlike the neighbouring confirm texts, this default contains the double-quote
			// characters themselves. The stored string is therefore the key wrapped in quotes.
			prop = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
			prop.DisplayName = "ConfirmMessage";
			props.Add(prop);

			prop = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
			prop.DisplayName = "ConfirmOK";
			props.Add(prop);

			prop = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
			// No fixed default is given. The button class depends on the design system family:
			// Default gives LanviRaButton_MainAction_Confirm and Deprecated gives Button_Confirm.
			prop.Resolvers.DefaultValue = new DesignSystemFamilyBasedDefaultResolver<string>(new Dictionary<DesignSystemFamily, string> { { DesignSystemFamily.Default, "LanviRaButton_MainAction_Confirm" }, { DesignSystemFamily.Deprecated, "Button_Confirm" } });
			prop.DisplayName = "ConfirmOKClass";
			props.Add(prop);

			prop = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
			prop.DisplayName = "ConfirmCancel";
			props.Add(prop);

			prop = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
			// This map has three entries, so Prima, Default and Deprecated each get their own
			// cancel class: Button_Standard, LanviRaButton_GreyAction and Button_Confirm
			// respectively.
			prop.Resolvers.DefaultValue = new DesignSystemFamilyBasedDefaultResolver<string>(new Dictionary<DesignSystemFamily, string> { { DesignSystemFamily.Prima, "Button_Standard" }, { DesignSystemFamily.Default, "LanviRaButton_GreyAction" }, { DesignSystemFamily.Deprecated, "Button_Confirm" } });
			prop.DisplayName = "ConfirmCancelClass";
			props.Add(prop);

			// No DisplayName is set here, unlike the two size settings below.
			prop = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
			props.Add(prop);

			// Integer defaults of 430 for the height and 650 for the width. This code does not fix
			// their unit.
			prop = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
			prop.DisplayName = "PopUpHeight";
			props.Add(prop);

			prop = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
			prop.DisplayName = "PopUpWidth";
			props.Add(prop);

			// Both this flag and the combo click flag below resolve per family, with Default
			// giving true and Deprecated giving false. Their fixed defaults differ: false here and
			// true below.
			prop = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
			prop.DisplayName = "Hide Search Button";
			prop.Resolvers.DefaultValue = new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> { { DesignSystemFamily.Default, true }, { DesignSystemFamily.Deprecated, false } });
			props.Add(prop);

			prop = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
			prop.DisplayName = "Execute Combo Action On Click";
			prop.Resolvers.DefaultValue = new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> { { DesignSystemFamily.Default, true }, { DesignSystemFamily.Deprecated, false } });
			props.Add(prop);

			// Integer default of 20 for the image action column width.
			prop = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
			prop.DisplayName = "ImageActionColumnWidth";
			props.Add(prop);

			// A font-typed setting edited with FontEditor and converted to and from text with
			// FontConverter. The default is a bold generic sans-serif font of 26 points, since
			// this Font constructor measures size in points. A new Font object is created each
			// time this method runs.
			prop = new PropDefinition("FontTitle", typeof(System.Drawing.Font), "\\General\\Report", "Title Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 26f, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "Title Font";
			props.Add(prop);

			// Same pattern at 20 points bold. The four fonts below all use 8 points: filter
			// description and columns are bold, while filter field and row field are regular.
			prop = new PropDefinition("FontNotAuthorized", typeof(System.Drawing.Font), "\\General\\Report", "NotAuthorized Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 20f, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "NotAuthorized Font";
			props.Add(prop);

			prop = new PropDefinition("FontFilterDesc", typeof(System.Drawing.Font), "\\General\\Report", "Filter Desc Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8f, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "Filter Desc Font";
			props.Add(prop);

			prop = new PropDefinition("FontFilterField", typeof(System.Drawing.Font), "\\General\\Report", "Filter Field Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8f), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "Filter Field Font";
			props.Add(prop);

			prop = new PropDefinition("FontColumns", typeof(System.Drawing.Font), "\\General\\Report", "Columns Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8f, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "Columns Font";
			props.Add(prop);

			prop = new PropDefinition("FontRowField", typeof(System.Drawing.Font), "\\General\\Report", "Row Field Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8f), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "Row Field Font";
			props.Add(prop);

			// This label sits one level deeper, under a Label subcategory of the report category.
			prop = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
			prop.DisplayName = "NotAuthorizedToViewReport";
			props.Add(prop);

			// Integer default of 8 for the space between report columns. This code does not fix
			// the unit.
			prop = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
			prop.DisplayName = "SpaceBetweenColumns";
			props.Add(prop);

			// Both security flags default to true, and each description repeats the meaning of its
			// key.
			prop = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by K2B Tools", true);
			prop.DisplayName = "SetPermissionPrefixInAllObjects";
			props.Add(prop);

			prop = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
			prop.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			props.Add(prop);

			// A definition owned by AllowRuntimeColumnReorderSettingsProperty is added as it
			// stands, with the key, category and default it already carries.
			props.Add(AllowRuntimeColumnReorderSettingsProperty.Instance.Definition);

			prop = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
			prop.DisplayName = "UseBaseTrn";
			props.Add(prop);

			prop = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			prop.DisplayName = "NoResultsLabel";
			props.Add(prop);

			prop = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", AppDefaultReferenceResolver.LanviRaNames.LabelsCategory, "K2BT_RecordCountCaption");
			prop.DisplayName = "RecordCountCaption";
			props.Add(prop);

			// One string holding ten class names separated by commas with no spaces. Splitting it
			// into a list is left to whatever reads the setting.
			prop = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			prop.DisplayName = "AvailableConditionalClasses";
			props.Add(prop);

			// The fixed default is true, and a family resolver maps Default to true and Deprecated
			// to false.
			prop = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
			prop.DisplayName = "ShowActionsOnlyIfAvailable";
			prop.Resolvers.DefaultValue = new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> { { DesignSystemFamily.Default, true }, { DesignSystemFamily.Deprecated, false } });
			props.Add(prop);

			prop = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
			prop.DisplayName = "UseGenexusPaging";
			props.Add(prop);

			// A data selector reference configured through refTransSettings. Only data selectors
			// are offered, as a Weak reference that may be left empty. No fixed default and no
			// default resolver are given.
			prop = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
			prop.DisplayName = "UniversalDefaultDataSelector";
			refTransSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
			refTransSettings.ReferenceType = ReferenceType.Weak;
			refTransSettings.AllowNone = true;
			refTransSettings.AllowNew = false;
			refTransSettings.AllowEdit = false;
			prop.AddAttributes(refTransSettings);
			props.Add(prop);

			// The enum default is ResetFilters. Whether the action is generated at all is the
			// separate IncludeCleanFiltersAction flag below, which defaults to false.
			prop = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
			prop.DisplayName = "CleanFiltersActionBehavior";
			props.Add(prop);

			prop = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
			prop.DisplayName = "IncludeCleanFiltersAction";
			props.Add(prop);

			// The fixed default is true, and the family resolver gives true for Default and false
			// for Deprecated.
			prop = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
			prop.DisplayName = "GenerateMessageQueueDisplayCode";
			prop.Resolvers.DefaultValue = new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> { { DesignSystemFamily.Default, true }, { DesignSystemFamily.Deprecated, false } });
			props.Add(prop);

			// The key is UseNewPagination but the editor label is UsePaginationBar, so code
			// reading the value must use the key.
			prop = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
			prop.DisplayName = "UsePaginationBar";
			prop.Resolvers.DefaultValue = new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> { { DesignSystemFamily.Default, true }, { DesignSystemFamily.Deprecated, false } });
			props.Add(prop);

			// Visible only as PaginationBarVisibleResolver decides. The default is the entity text
			// &laquo;, stored exactly as typed. The key PageLastCaption differs from the label
			// shown in the editor.
			prop = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
			prop.Resolvers.Visible = new PaginationBarVisibleResolver();
			prop.DisplayName = "Page Previous Caption";
			props.Add(prop);

			// Uses the same visibility resolver as the caption above, with &raquo; stored as its
			// default text.
			prop = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
			prop.DisplayName = "Page Next Caption";
			prop.Resolvers.Visible = new PaginationBarVisibleResolver();
			props.Add(prop);

			// No display name is set. The flag defaults to true.
			prop = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
			props.Add(prop);

			prop = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			prop.DisplayName = "RowsPerPage";
			props.Add(prop);

			// An enum setting with Runtime as its fixed default. The description carries the rule
			// about grids that have Generate Grid Settings set to False.
			prop = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), "\\General\\Grid", "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
			prop.DisplayName = "Freeze Column Titles";
			props.Add(prop);

			// An enum setting whose fixed default is HorizontalScrollEnum.Unset.
			prop = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), "\\General\\Grid", "Horizontal Scroll", HorizontalScrollEnum.Unset);
			prop.DisplayName = "Horizontal Scroll";
			props.Add(prop);

			// This call passes six arguments, with Persist Selected Rows twice before the default
			// true. It therefore binds to a different constructor overload than the five-argument
			// calls around it.
			prop = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
			prop.DisplayName = "PersistSelectedRows";
			props.Add(prop);

			prop = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			prop.DisplayName = "CheckBox Column Class";
			props.Add(prop);

			prop = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			prop.DisplayName = "Check All Class";
			props.Add(prop);

			prop = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			prop.DisplayName = "Check All And Grid Container Class";
			props.Add(prop);

			// A family-based default, true for Default and false for Deprecated, with true also
			// given as the fixed default.
			prop = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
			prop.DisplayName = "GenerateGridSettings";
			prop.Resolvers.DefaultValue = new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> { { DesignSystemFamily.Default, true }, { DesignSystemFamily.Deprecated, false } });
			props.Add(prop);

			prop = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
			prop.DisplayName = "GridSettingsLabel";
			// The label is computed by GridSettingsLabelresolver, and no fixed default is passed.
			prop.Resolvers.DefaultValue = new GridSettingsLabelresolver();
			props.Add(prop);

			prop = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
			prop.DisplayName = "GridSettingsExpandSymbol";
			// Per family, Prima and Deprecated get an empty string, and Default gets a numeric
			// character reference stored as text.
			prop.Resolvers.DefaultValue = new DesignSystemFamilyBasedDefaultResolver<string>(new Dictionary<DesignSystemFamily, string> { { DesignSystemFamily.Prima, "" }, { DesignSystemFamily.Default, "&#x25BC;" }, { DesignSystemFamily.Deprecated, "" } });
			props.Add(prop);

			// The fixed default is set through DefaultValue after construction, to AlignFields.
			// The category path starts at Responsive Web Design rather than under General.
			prop = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
			prop.DisplayName = "No Skip Responsive Sizes Default";
			prop.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			props.Add(prop);

			// Collapsing is off by default. The start state below is shown only as
			// CollapsibleAdvancedFiltersStartStateVisibleResolver decides, and its fixed default
			// is OpenIfInUse.
			prop = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			prop.DisplayName = "Generate Collapsible Advanced Filters";
			props.Add(prop);

			prop = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			prop.DisplayName = "Collapsible Advanced Filters Start State";
			prop.Resolvers.Visible = new CollapsibleAdvancedFiltersStartStateVisibleResolver();
			props.Add(prop);

			// Null in the description position, with the title key as the fixed default.
			prop = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
			prop.DisplayName = "Advanced Filters Title";
			props.Add(prop);

			prop = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
			prop.DisplayName = "Advanced Filters Empty State Text";
			props.Add(prop);

			// The class defaults for the advanced filter controls are assigned through the
			// DefaultValue property after construction, rather than as the constructor's last
			// argument.
			prop = new PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "");
			prop.DefaultValue = "Group_AdvancedFilters";
			props.Add(prop);

			prop = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "");
			prop.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
			props.Add(prop);

			prop = new PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "");
			prop.DefaultValue = "LanviRa_AdvancedFilterRow";
			props.Add(prop);

			prop = new PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "");
			prop.DefaultValue = "LanviRa_FilterOptionCombo";
			props.Add(prop);

			prop = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
			props.Add(prop);

			prop = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			props.Add(prop);

			// An image reference with no default. A fresh settings attribute is built and
			// attached, with the same image-only, Weak, none-allowed settings as the combo action
			// image.
			prop = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			refImageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			refImageSettings.ReferenceType = ReferenceType.Weak;
			refImageSettings.AllowNone = true;
			refImageSettings.AllowNew = false;
			refImageSettings.AllowEdit = false;
			prop.AddAttributes(refImageSettings);
			props.Add(prop);

			prop = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			prop.DefaultValue = "LanviRaButton_FlatAction";
			props.Add(prop);

			prop = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			props.Add(prop);

			prop = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			// The alternate text has no fixed default; AddFilterActionAlternateTextResolver
			// computes it.
			prop.Resolvers.DefaultValue = new AddFilterActionAlternateTextResolver();
			props.Add(prop);

			prop = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			props.Add(prop);

			// Same image settings as the add-filter image, but here
			// RemoveFilterActionImageDefaultResolver supplies a default, whereas the add-filter
			// image gets none.
			prop = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			refImageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			refImageSettings.ReferenceType = ReferenceType.Weak;
			refImageSettings.AllowNone = true;
			refImageSettings.AllowNew = false;
			refImageSettings.AllowEdit = false;
			prop.AddAttributes(refImageSettings);
			prop.Resolvers.DefaultValue = new RemoveFilterActionImageDefaultResolver();
			props.Add(prop);

			prop = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			prop.DefaultValue = "Image_Action";
			props.Add(prop);

			prop = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			props.Add(prop);

			prop = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			prop.Resolvers.DefaultValue = new RemoveFilterActionAlternateTextResolver();
			props.Add(prop);

			// Every definition from here up to the next assignment of this variable is constructed
			// with this category path. Moving a definition across that reassignment moves it into
			// the other group.
			multipleFiltersGenericPrefix = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

			// Integer default of 3 for the number of items the combo summary shows.
			prop = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), multipleFiltersGenericPrefix, "", 3);
			prop.DisplayName = "Summary Max Visible Items";
			props.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), multipleFiltersGenericPrefix, "", true);
			prop.DisplayName = "Allow Search In List";
			props.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), multipleFiltersGenericPrefix, "");
			prop.DisplayName = "Search In List Invite Message";
			prop.Resolvers.DefaultValue = new LanguageStringResolver("", "", "");
			props.Add(prop);

			// The clear-selection action is generated by default. Its caption, image, class,
			// tooltip and alternate text follow.
			prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), multipleFiltersGenericPrefix, "", true);
			prop.DisplayName = "Generate Clear Selection Action";
			props.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), multipleFiltersGenericPrefix, null, "K2BT_ClearMultipleFilterSelection");
			prop.DisplayName = "Clear Selection Action Caption";
			props.Add(prop);

			// An image reference with a null default, passed through ImageRestriction. The
			// visibility resolver on the alternate text further down names this key, so renaming
			// it means updating that string too.
			prop = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), multipleFiltersGenericPrefix, "", null);
			prop.DisplayName = "Clear Selection Action Image";
			ImageRestriction(prop);
			props.Add(prop);

			prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), multipleFiltersGenericPrefix, "", "LanviRaButton_FlatAction");
			prop.DisplayName = "Clear Selection Action Class";
			props.Add(prop);

			prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), multipleFiltersGenericPrefix, null, "K2BT_ClearMultipleFilterSelection");
			prop.DisplayName = "Clear Selection Action Tooltip";
			props.Add(prop);

			prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), multipleFiltersGenericPrefix, null, "K2BT_ClearMultipleFilterSelection");
			prop.DisplayName = "Clear Selection Action Alternate Text";
			// Visible only as ObjectReferenceNotNullVisibleResolver decides, and that resolver
			// receives the image property's key as a string. The string must match the key
			// declared above exactly, because the compiler cannot check it.
			prop.Resolvers.Visible = new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage");
			props.Add(prop);

			// This entity has no trailing semicolon, unlike the "&#x25BC;" used for
			// GridSettingsExpandSymbol.
			prop = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), multipleFiltersGenericPrefix, "", "&#x25BC");
			prop.DisplayName = "Expand Label Caption";
			props.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), multipleFiltersGenericPrefix, "", "LanviRaTable_MultipleComboMainTable");
			prop.DisplayName = "Main Table Class";
			props.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), multipleFiltersGenericPrefix, "", "LanviRaTable_MultipleComboContainer");
			prop.DisplayName = "Table Container Class";
			props.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), multipleFiltersGenericPrefix, "", "K2BT_MultipleComboFilterContainer");
			prop.DisplayName = "Table Filter Title Class";
			props.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), multipleFiltersGenericPrefix, "", "LanviRaTextBlock_MultipleComboTitle");
			prop.DisplayName = "Combo Title Class";
			props.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), multipleFiltersGenericPrefix, "", "LanviRaMultipleFilterListContainer");
			prop.DisplayName = "List Container Class";
			props.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), multipleFiltersGenericPrefix, "", "LanviRa_FilterAttributeInCombo");
			prop.DisplayName = "List Filter Variable Class";
			props.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), multipleFiltersGenericPrefix, "", "FreeStyleGrid_WPB");
			prop.DisplayName = "Grid Class";
			props.Add(prop);

			// A null default, unlike the class settings around it, which all carry a class name.
			prop = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), multipleFiltersGenericPrefix, "", null);
			prop.DisplayName = "Table Items To Select Class";
			props.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), multipleFiltersGenericPrefix, "", "AttributeInMultipleCombo_Filter");
			prop.DisplayName = "Label Item To Select Class";
			props.Add(prop);

			// Switches the category for the tags-collection definitions that follow. The combo
			// definitions above are unaffected, since each took the path when it was built.
			multipleFiltersGenericPrefix = "Grid\\Filters\\MultipleFilters\\TagsCollection";

			prop = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), multipleFiltersGenericPrefix, null, "K2BT_MultipleFilterSelect");
			prop.DisplayName = "Filter Invite Message";
			props.Add(prop);

			// Integer default of 2 columns for the tags layout.
			prop = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), multipleFiltersGenericPrefix, "", 2);
			prop.DisplayName = "Tags Columns";
			props.Add(prop);

			prop = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), multipleFiltersGenericPrefix, null, "K2BT_MultipleFilterAdd");
			prop.DisplayName = "Add Tag Action Caption";
			props.Add(prop);

			prop = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersGenericPrefix, "", null);
			prop.DisplayName = "Add Tag Action Image";
			ImageRestriction(prop);
			props.Add(prop);

			prop = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), multipleFiltersGenericPrefix, "", "LanviRaButton_FlatAction");
			prop.DisplayName = "Add Tag Action Class";
			props.Add(prop);

			// Only four arguments are passed, so K2BT_MultipleFilterAdd lands in the description
			// position and no fixed default is given.
			prop = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersGenericPrefix, "K2BT_MultipleFilterAdd");
			prop.DisplayName = "Add Tag Action Tooltip";
			props.Add(prop);

			prop = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersGenericPrefix, "");
			prop.DisplayName = "Add Tag Action AlternateText";
			// Visibility is tied by key string to AddMultipleFilterTagsActionImage, declared
			// above.
			prop.Resolvers.Visible = new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage");
			props.Add(prop);

			prop = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), multipleFiltersGenericPrefix, "", "");
			prop.DisplayName = "Remove Tag Action Caption";
			props.Add(prop);

			// DefaultImageResolver supplies the default from the name K2BActionTagRemove. The
			// constructor's last argument is an empty string.
			prop = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersGenericPrefix, "", "");
			prop.DisplayName = "Remove Tag Action Image";
			ImageRestriction(prop);
			prop.Resolvers.DefaultValue = new DefaultImageResolver("K2BActionTagRemove");
			props.Add(prop);

			prop = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), multipleFiltersGenericPrefix, "", "LanviRaTagAction_Remove");
			prop.DisplayName = "Remove Tag Action Class";
			props.Add(prop);

			prop = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersGenericPrefix, null, "K2BT_MultipleFilterRemove");
			prop.DisplayName = "Remove Tag Action Tooltip";
			props.Add(prop);

			prop = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersGenericPrefix, null, "K2BT_MultipleFilterRemove");
			prop.DisplayName = "Remove Tag Action AlternateText";
			// Visibility is tied by key string to RemoveMultipleFilterTagsActionImage. Both
			// resolvers in this group depend on their image keys staying as spelled.
			prop.Resolvers.Visible = new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage");
			props.Add(prop);

			// A single value holding two class names separated by a space.
			prop = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), multipleFiltersGenericPrefix, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			prop.DisplayName = "Table Container Class";
			props.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), multipleFiltersGenericPrefix, "", null);
			prop.DisplayName = "Table Grid Container Class";
			props.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), multipleFiltersGenericPrefix, "", "FreeStyleGrid");
			prop.DisplayName = "Grid Class";
			props.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), multipleFiltersGenericPrefix, "", "LanviRaTagsCollectionContainer");
			prop.DisplayName = "Responsive Table Inside Grid Class";
			props.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), multipleFiltersGenericPrefix, "", null);
			prop.DisplayName = "Table All Items Class";
			props.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), multipleFiltersGenericPrefix, "", "LanviRaTable_FilterTag");
			prop.DisplayName = "Table Selected Items Container Class";
			props.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), multipleFiltersGenericPrefix, "", "LanviRaAttribute_TagDescription");
			prop.DisplayName = "Selected Description Variable Class";
			props.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), multipleFiltersGenericPrefix, "", "LanviRaAttribute_Invisible");
			prop.DisplayName = "Invisible Selected Value Class";
			props.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), multipleFiltersGenericPrefix, "", "K2BT_TagsCollectionFilter_SelectContainer");
			prop.DisplayName = "Items To Select Class";
			props.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), multipleFiltersGenericPrefix, "", "LanviRaAttribute_BorderlessFilter");
			prop.DisplayName = "Tags Variable Class";
			props.Add(prop);

			// Date range filters are used in grid generation by default.
			prop = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
			prop.DisplayName = "Use Date Range Filters In Grid Generation";
			props.Add(prop);

			// A collection-typed value whose editor is named only by its full type name string.
			// That type is located by name when the editor is needed, and the compiler does not
			// check it. The default is resolved per language from three RangeFilterHelper fields.
			prop = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
			prop.DisplayName = "Default Semantic Date Ranges";
			prop.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			prop.Resolvers.DefaultValue = new LanguageStringResolver(RangeFilterHelper.DefaultDateRangeSetSpanish, RangeFilterHelper.DefaultDateRangeSetEnglish, RangeFilterHelper.DefaultDateRangeSetPortuguese);
			props.Add(prop);

			prop = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
			prop.DisplayName = "Main Table Class";
			props.Add(prop);

			prop = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
			prop.DisplayName = "Manual Definition Table Class";
			props.Add(prop);

			prop = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
			prop.DisplayName = "Separator Class";
			props.Add(prop);

			// The separator text defaults to a single hyphen, and the separator class to
			// SideLabel.
			prop = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
			prop.DisplayName = "Separator Text";
			props.Add(prop);

			prop = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
			prop.DisplayName = "Manual Definition Option Text";
			props.Add(prop);

			// Both defaults are expression text, a lower-case serverdate() - 30 and servernow(),
			// stored exactly as typed and not evaluated here.
			prop = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			prop.DisplayName = "Manual Definition Default Date From";
			props.Add(prop);

			prop = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			prop.DisplayName = "Manual Definition Default Date To";
			props.Add(prop);

			prop = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), "Grid\\Filters\\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
			prop.DisplayName = "Manual Input Type";
			// This assignment replaces the shorter description passed to the constructor.
			prop.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
			props.Add(prop);

			// Server-side header sorting defaults to true, while the two order settings below
			// default to false.
			prop = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
			prop.DisplayName = "GenerateColumnHeaderSortingInServer";
			props.Add(prop);

			prop = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			prop.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			props.Add(prop);

			prop = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
			prop.DisplayName = "Activate Sortable Grids (Client Sorting)";
			// Visible only as ActivateSortablePropertyVisibleResolver decides. The key must be
			// used exactly as spelled here.
			prop.Resolvers.Visible = new ActivateSortablePropertyVisibleResolver();
			props.Add(prop);

			// The category is Labels, without the General prefix. The default here is GXM_Yes, and
			// the unchecked description below defaults to GXM_No.
			prop = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
			props.Add(prop);

			prop = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
			props.Add(prop);

			// The fixed defaults are plain keys. The <AttDescription> placeholder mentioned in
			// each description does not appear in any of the defaults.
			prop = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			props.Add(prop);

			prop = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
			props.Add(prop);

			prop = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
			props.Add(prop);

			prop = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			props.Add(prop);

			prop = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
			props.Add(prop);

			prop = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
			props.Add(prop);

			prop = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			props.Add(prop);

			prop = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			props.Add(prop);

			// The category and description are empty, and GenerateListProgramsResolver computes
			// the default.
			prop = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			prop.Resolvers.DefaultValue = new GenerateListProgramsResolver();
			props.Add(prop);

			// Uses the same placeholders as StringSearch, but the variable is wrapped in %
			// wildcards by concatenation inside the template text. The escaped quotes put literal
			// double quotes into the stored value, giving <attName> like "%" + &<varName> + "%".
			prop = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
			props.Add(prop);

			// Definitions owned by separate property classes are added unchanged through their
			// Instance.Definition members.
			props.Add(OverflowMenuPositionProperty.Instance.Definition);
			props.Add(ObjectVersionProperty.Instance.Definition);
			props.Add(GeneralSettingsComponentUserControlProperty.Instance.Definition);
			props.Add(GeneralSettingsComboSelectorCaptionProperty.Instance.Definition);

			// Hides the inherited Name and Description in the editor. If Find returned null for
			// either key, the member access would throw a NullReferenceException.
			props.Find("Name").Resolvers.Visible = new InvisibleResolver();
			props.Find("Description").Resolvers.Visible = new InvisibleResolver();

			// An empty KBObjectReference is the fixed default, and DefaultThemeResolver computes
			// the resolved default.
			themeReference = new KBObjectReference();
			prop = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Deprecated Web Form", "Theme", themeReference);
			prop.Resolvers.DefaultValue = new DefaultThemeResolver();
			prop.DisplayName = "WebTheme";
			// Restricted to the types in StyleObject.Types, as a Hard reference, with creating and
			// editing from the editor both off.
			refBCSettings = new KBObjectReferenceSettingsAttribute(StyleObject.Types);
			refBCSettings.ReferenceType = ReferenceType.Hard;
			refBCSettings.AllowNew = false;
			refBCSettings.AllowEdit = false;
			prop.AddAttributes(refBCSettings);
			// Added last, under the Deprecated Web Form category and the display name WebTheme.
			props.Add(prop);
		}
	}
}
