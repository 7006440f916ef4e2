/*
 * Builds the designer property set for this settings object by extending what the base class
 * already defines. The single method runs top to bottom. It calls the base implementation and adds
 * an initial definition. It then creates one PropDefinition after another, setting its category
 * path, default, display name, resolvers and reference settings, and appends each to the shared
 * collection. A default comes from a literal constructor argument, from a later DefaultValue
 * assignment, or from a resolver attached to the definition. A reused propDef local and two
 * category-path locals carry state between steps, so each definition must be fully configured
 * before the next reassignment. The last two statements look up Name and Description and hide
 * them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Udm.Framework.References;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using DesignSystemFamily = LanviRa.Utils.PropertiesDefinition.DesignSystemFamily;

namespace Jalnora.SELDAZO.Common.Entities
{
	[KBObjectDescriptor("", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", ObjectTypeFlags.Deployable | ObjectTypeFlags.ContainsDiagram | ObjectTypeFlags.ContainsDocumentation)]
	[Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	public partial class SELDAZOGeneralSettings : KBObject
	{
		/// <summary>
		/// Receives the collection to fill and appends every definition built below in source
		/// order. Nothing is removed from it. NoInlining tells the runtime never to inline this
		/// method into its caller.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition props)
		{
			// Reassigned for every property. Each definition's setters sit between its constructor
			// call and its props.Add, and keeping them there keeps settings on the right
			// definition.
			PropDefinition propDef;
			// Holds the reference settings for DefaultSummaryGenerator only.
			KBObjectReferenceSettingsAttribute referenceSettings;
			// Used once, as the literal default for Theme. It is a freshly constructed empty
			// reference, not null.
			KBObjectReference defaultReference1;
			// Reassigned three times, once each for SelectActionInComboImage, AddFilterActionImage
			// and RemoveFilterActionImage. Each of those properties therefore receives its own
			// attribute instance rather than a shared one.
			KBObjectReferenceSettingsAttribute imageReferenceSettings;
			// Used only for UniversalDefaultDataSelector.
			KBObjectReferenceSettingsAttribute dataSelectorReferenceSettings;
			// Used only for Theme.
			KBObjectReferenceSettingsAttribute styleReferenceSettings;
			// Category path shared by two runs of definitions. It first holds the MultipleCombo
			// group path, then, after reassignment, the TagsCollection group path.
			string FilterClass;

			// The base call runs first so its definitions are already in props. The closing Name
			// and Description lookups depend on entries that this method never adds itself.
			base.ExtendObjectPropertyDefinition(props);

			// Its result enters the collection before any of the definitions built inline below.
			propDef = CreateInitialPropertyDefinition();
			props.Add(propDef);

			// Passes null as the category and a literal false default, with no resolver.
			propDef = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
			props.Add(propDef);

			// The null default is cast to object, and GridActionsVisibilityResolver is attached so
			// the default is computed rather than fixed here.
			propDef = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", (object)null);
			propDef.Resolvers.DefaultResolver = new GridActionsVisibilityResolver();
			props.Add(propDef);

			// Literal true default with no resolver, so it does not vary by design system family.
			propDef = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), @"General\Transaction", "GenerateGridRowSettingsSlot", true);
			props.Add(propDef);

			// The display label set here differs from the first argument in wording, so searching
			// by one will not find the other.
			propDef = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), @"General\Transaction", "GenerateAutoLinksInTransaction", true);
			propDef.DisplayName = "Generate Autolinks In Transactions";
			props.Add(propDef);

			// No default argument is given. The family-based resolver below supplies the default,
			// and the standard-values pair limits the editor to the listed strings.
			propDef = new PropDefinition("TransactionDescriptionsLayout", typeof(string), @"General\Transaction", "Descriptions Layout");
			propDef.DisplayName = "Descriptions Layout";
			// The converter is recorded by its assembly-qualified name as a string, so the type is
			// located by name rather than through a compile-time link.
			propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			// Only Left and Top are offered as choices for this property.
			propDef.Resolvers.StandardValuesResolver = new BasicValuesResolver(new string[] { "Left", "Top" });
			// Example: a CAU family resolves to Top and GXFlowNeutral to Left. The dictionary has
			// no DSO entry, so the resolver's own handling of a missing key decides that case.
			propDef.Resolvers.DefaultResolver = new DesignSystemFamilyBasedDefaultResolver<string>(new Dictionary<DesignSystemFamily, string> { { DesignSystemFamily.CAU, "Top" }, { DesignSystemFamily.GXFlowNeutral, "Left" } });
			props.Add(propDef);

			// Empty description and a null literal default. The image comes from the resolver
			// attached after ImageRestriction.
			propDef = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), @"General\Appearance", "", null);
			propDef.DisplayName = "Collapsible Component Open Image";
			// The same ImageRestriction helper is applied to the five image properties in this
			// method that do not build their own KBObjectReferenceSettingsAttribute.
			ImageRestriction(propDef);
			// The resolver is given an image name string. The collapse image in the next
			// definition uses a different name, so the open and collapse defaults stay distinct.
			propDef.Resolvers.DefaultResolver = new ImageResolver("LanviRaComponentOpen");
			props.Add(propDef);

			propDef = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), @"General\Appearance", "", null);
			propDef.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(propDef);
			propDef.Resolvers.DefaultResolver = new ImageResolver("LanviRaComponentCollapse");
			props.Add(propDef);

			// This and the next two definitions take class-name string defaults with no resolver,
			// so they are the same for every design system family.
			propDef = new PropDefinition("ComponentIconClass", typeof(string), @"General\Appearance", "", "LanviRaImage_ComponentIcon");
			propDef.DisplayName = "Component Icon Class";
			props.Add(propDef);

			propDef = new PropDefinition("ComponentContainerClass", typeof(string), @"General\Appearance", "", "LanviRaTable_ComponentContainer");
			propDef.DisplayName = "Component Container Class";
			props.Add(propDef);

			propDef = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), @"General\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
			propDef.DisplayName = "Component Container Collapsed Class";
			props.Add(propDef);

			// Both date filter switches, this one and GenerateDateTimeFilters, default to true as
			// literals.
			propDef = new PropDefinition("GenerateDateFilters", typeof(bool), @"General\Filters", "Generate Date Filters", true);
			propDef.DisplayName = "Generate Date Filters";
			props.Add(propDef);

			propDef = new PropDefinition("GenerateDateTimeFilters", typeof(bool), @"\General\Filters", "Generate DateTime Filters", true);
			propDef.DisplayName = "Generate DateTime Filters";
			props.Add(propDef);

			// The description is empty here, while the sibling LabelDateTo passes one. The label
			// text comes from a LanguageStringResolver given three language variants.
			propDef = new PropDefinition("LabelDateFrom", typeof(string), @"\General\Filters", "");
			propDef.Resolvers.DefaultResolver = new LanguageStringResolver("Desde", "From", "Desde");
			propDef.DisplayName = "Label Date From";
			props.Add(propDef);

			propDef = new PropDefinition("LabelDateTo", typeof(string), @"\General\Filters", "Label Date To");
			propDef.DisplayName = "Label Date To";
			propDef.Resolvers.DefaultResolver = new LanguageStringResolver("Hasta", "To", "Até");
			props.Add(propDef);

			// The default is expression text kept verbatim as a string. Nothing in this method
			// parses or evaluates it, so a typo only surfaces where the value is consumed.
			propDef = new PropDefinition("DefaultDateFrom", typeof(string), @"\General\Filters", "", "ServerDate() - 30");
			propDef.DisplayName = "Default Date From";
			props.Add(propDef);

			// Paired with DefaultDateFrom; together they hold the default range as two expression
			// strings.
			propDef = new PropDefinition("DefaultDateTo", typeof(string), @"\General\Filters", "", "ServerDate()");
			propDef.DisplayName = "Default Date To";
			props.Add(propDef);

			// The literal default Right is one of the two standard values, so the initial value is
			// always a listed choice.
			propDef = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
			propDef.DisplayName = "Search Button Layout";
			propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			propDef.Resolvers.StandardValuesResolver = new BasicValuesResolver(new string[] { "Right", "Bottom" });
			props.Add(propDef);

			// Template text whose <attName> and <varName> placeholders are stored literally.
			// GenericFilterStringSearchTemplate near the end uses the same placeholders but
			// surrounds the variable with percent signs.
			propDef = new PropDefinition("StringSearch", typeof(string), @"\General\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			propDef.DisplayName = "String Search";
			props.Add(propDef);

			// Same Left/Top choice list and family mapping as TransactionDescriptionsLayout,
			// registered under its own name. Both carry the display name Descriptions Layout, so
			// only their categories tell them apart.
			propDef = new PropDefinition("FiltersDescriptionsLayout", typeof(string), @"\General\Filters", "Filters description layout");
			propDef.DisplayName = "Descriptions Layout";
			propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			propDef.Resolvers.StandardValuesResolver = new BasicValuesResolver(new string[] { "Left", "Top" });
			propDef.Resolvers.DefaultResolver = new DesignSystemFamilyBasedDefaultResolver<string>(new Dictionary<DesignSystemFamily, string> { { DesignSystemFamily.CAU, "Top" }, { DesignSystemFamily.GXFlowNeutral, "Left" } });
			props.Add(propDef);

			// Null literal default, filled by DefaultSummaryGeneratorResolver. The reference is
			// limited to Procedure objects.
			propDef = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
			propDef.DisplayName = "Default Summary Generator";
			propDef.Resolvers.DefaultResolver = new DefaultSummaryGeneratorResolver();
			referenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
			// Hard reference: creating a new target from the picker is allowed, editing is not.
			// The image and data-selector references below are Weak and allow none instead.
			referenceSettings.ReferenceType = ReferenceType.Hard;
			referenceSettings.AllowCreate = true;
			referenceSettings.AllowEdit = false;
			// SetAttributes receives a one-element array, and this attribute object is not reused
			// by any other definition.
			propDef.SetAttributes(new Attribute[] { referenceSettings });
			props.Add(propDef);

			// Enum-typed property with a literal default of Tags and no resolver.
			propDef = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
			props.Add(propDef);

			// The default string is stored as given; nothing in this method translates or resolves
			// it.
			propDef = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			propDef.DisplayName = "Filter Summary Empty State Message";
			props.Add(propDef);

			// Backslash escapes keep the quotes around the property name inside the stored
			// description.
			propDef = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			propDef.DisplayName = "Include Generic Filter";
			props.Add(propDef);

			propDef = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			propDef.DisplayName = "Generic Filter Invite Message";
			props.Add(propDef);

			propDef = new PropDefinition("GenericFilterReportLabel", typeof(string), @"\General\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			propDef.DisplayName = "Generic Filter Report Label";
			props.Add(propDef);

			// A new empty reference serves as the literal default, and DefaultThemeResolver is
			// attached as well, so Theme carries both a stored default and a resolver.
			defaultReference1 = new KBObjectReference();
			propDef = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", defaultReference1);
			propDef.Resolvers.DefaultResolver = new DefaultThemeResolver();
			propDef.DisplayName = "WebTheme";
			// Allowed target types come from StyleObject.Types. Unlike DefaultSummaryGenerator,
			// creating a target is not allowed.
			styleReferenceSettings = new KBObjectReferenceSettingsAttribute(LanviRa.Utils.StyleObject.Types);
			styleReferenceSettings.ReferenceType = ReferenceType.Hard;
			styleReferenceSettings.AllowCreate = false;
			styleReferenceSettings.AllowEdit = false;
			propDef.SetAttributes(new Attribute[] { styleReferenceSettings });
			props.Add(propDef);

			// Added right after Theme, so the two theme-related definitions sit next to each other
			// in the collection.
			props.Add(CreateThemePropertyDefinition());

			// Literal true with no resolver.
			propDef = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
			propDef.DisplayName = "Set Object Theme";
			props.Add(propDef);

			// UX
			props.Add(UXProperty.Instance);

			// No literal default is passed, so the value depends entirely on
			// DefaultWebUserExperienceResolver.
			propDef = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", "");
			propDef.DisplayName = "Web User Experience";
			propDef.Resolvers.DefaultResolver = new DefaultWebUserExperienceResolver();
			props.Add(propDef);

			// Stays in the collection with a true default but is hidden by InvisibleResolver. It
			// still holds a value that code can read even though it is not displayed.
			propDef = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
			propDef.Resolvers.VisibleResolver = new InvisibleResolver();
			propDef.DisplayName = "Use contextual title for descriptions";
			props.Add(propDef);

			// Plain stored string default with no resolver.
			propDef = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
			propDef.DisplayName = "OrderedBy";
			props.Add(propDef);

			// Null literal default; the resolver supplies three language variants.
			// FreeStyleLevelHeaderTitle below repeats the same three strings.
			propDef = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
			propDef.DisplayName = "GridLevelHeaderTitle";
			propDef.Resolvers.DefaultResolver = new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização");
			props.Add(propDef);

			propDef = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			propDef.DisplayName = "FreeStyleLevelHeaderTitle";
			propDef.Resolvers.DefaultResolver = new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização");
			props.Add(propDef);

			// Three-argument constructor with no description or default. The default comes from
			// DefaultSelectActionInComboImageResolver.
			propDef = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
			propDef.DisplayName = "SelectActionInComboImage";
			imageReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			// Weak reference with AllowNone, so leaving no image selected is an accepted value.
			// Creating and editing targets are both turned off.
			imageReferenceSettings.ReferenceType = ReferenceType.Weak;
			imageReferenceSettings.AllowNone = true;
			imageReferenceSettings.AllowCreate = false;
			imageReferenceSettings.AllowEdit = false;
			propDef.SetAttributes(new Attribute[] { imageReferenceSettings });
			propDef.Resolvers.DefaultResolver = new DefaultSelectActionInComboImageResolver();
			props.Add(propDef);

			propDef = new PropDefinition("SelectActionInComboTooltip", typeof(string), @"\General\Actions\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
			propDef.DisplayName = "SelectActionInComboTooltip";
			props.Add(propDef);

			// Literal default false plus a family resolver that maps DSO to false and
			// GXFlowNeutral to true.
			propDef = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", "", false);
			propDef.DisplayName = "Add Start/End Captions In Combo Actions";
			propDef.Resolvers.DefaultResolver = new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> { { DesignSystemFamily.DSO, false }, { DesignSystemFamily.GXFlowNeutral, true } });
			props.Add(propDef);

			// Standard values limit the choice to OnlyVisibleRows and AllSelectedRows. The literal
			// default is the second of the two.
			propDef = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
			propDef.DisplayName = "RowSelectionScope";
			propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			propDef.Resolvers.StandardValuesResolver = new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" });
			props.Add(propDef);

			// This and the next definition hold the messages for the more-than-one-row and no-row
			// selection cases as plain strings.
			propDef = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
			propDef.DisplayName = "ErrorMoreThanOneRowSelected";
			props.Add(propDef);

			propDef = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
			propDef.DisplayName = "ErrorNoneRowsSelected";
			props.Add(propDef);

			propDef = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
			propDef.DisplayName = "Default Action Refresh Grid Value";
			props.Add(propDef);

			// The default includes escaped double quotes, so the stored text carries quote
			// characters. The ConfirmOK and ConfirmCancel defaults are bare.
			propDef = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
			propDef.DisplayName = "ConfirmMessage";
			props.Add(propDef);

			propDef = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
			propDef.DisplayName = "ConfirmOK";
			props.Add(propDef);

			// Null literal default. DSO resolves to its own main-action class and GXFlowNeutral to
			// Button_Confirm. CAU has no entry here, unlike in ConfirmCancelClass.
			propDef = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
			propDef.Resolvers.DefaultResolver = new DesignSystemFamilyBasedDefaultResolver<string>(new Dictionary<DesignSystemFamily, string> { { DesignSystemFamily.DSO, "LanviRaButton_MainAction_Confirm" }, { DesignSystemFamily.GXFlowNeutral, "Button_Confirm" } });
			propDef.DisplayName = "ConfirmOKClass";
			props.Add(propDef);

			propDef = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
			propDef.DisplayName = "ConfirmCancel";
			props.Add(propDef);

			propDef = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
			// The mapping covers three families, and GXFlowNeutral gets the same Button_Confirm
			// class as ConfirmOKClass.
			propDef.Resolvers.DefaultResolver = new DesignSystemFamilyBasedDefaultResolver<string>(new Dictionary<DesignSystemFamily, string> { { DesignSystemFamily.CAU, "Button_Standard" }, { DesignSystemFamily.DSO, "LanviRaButton_GreyAction" }, { DesignSystemFamily.GXFlowNeutral, "Button_Confirm" } });
			propDef.DisplayName = "ConfirmCancelClass";
			props.Add(propDef);

			// No DisplayName is set here, unlike for PopUpHeight and PopUpWidth.
			propDef = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
			props.Add(propDef);

			// Integer defaults are 430 for height and 650 for width. This method applies no range
			// check, so zero or negative values are not rejected here.
			propDef = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
			propDef.DisplayName = "PopUpHeight";
			props.Add(propDef);

			propDef = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
			propDef.DisplayName = "PopUpWidth";
			props.Add(propDef);

			// Literal false, while the resolver maps DSO to true; the GXFlowNeutral mapping
			// matches the literal.
			propDef = new PropDefinition("HideSearchButton", typeof(bool), @"\General\Actions", "Hide Search Button", false);
			propDef.DisplayName = "Hide Search Button";
			propDef.Resolvers.DefaultResolver = new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> { { DesignSystemFamily.DSO, true }, { DesignSystemFamily.GXFlowNeutral, false } });
			props.Add(propDef);

			// Literal true matches DSO's mapped value, while GXFlowNeutral maps to false.
			propDef = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
			propDef.DisplayName = "Execute Combo Action On Click";
			propDef.Resolvers.DefaultResolver = new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> { { DesignSystemFamily.DSO, true }, { DesignSystemFamily.GXFlowNeutral, false } });
			props.Add(propDef);

			// Integer default of 20 with no bounds applied here.
			propDef = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
			propDef.DisplayName = "ImageActionColumnWidth";
			props.Add(propDef);

			// Report
			propDef = new PropDefinition("FontTitle", typeof(Font), @"\General\Report", "Title Font", new Font(new FontFamily("Arial"), 26f, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			// The Font default created on the line above is built anew on every call.
			// Font(FontFamily, float, FontStyle) measures in points, so it is 26-point bold Arial,
			// and FontEditor and FontConverter supply the picker and text form.
			// FontFamily("Arial") throws ArgumentException when that family is not installed,
			// which would stop the method before any later definition is added.
			propDef.DisplayName = "Title Font";
			props.Add(propDef);

			// Same pattern as the title font, at 20-point bold.
			propDef = new PropDefinition("FontNotAuthorized", typeof(Font), @"\General\Report", "NotAuthorized Font", new Font(new FontFamily("Arial"), 20f, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			propDef.DisplayName = "NotAuthorized Font";
			props.Add(propDef);

			// The filter description and column fonts are 8-point bold. The filter field and row
			// field fonts are 8-point regular, built with the two-argument Font constructor.
			propDef = new PropDefinition("FontFilterDesc", typeof(Font), @"\General\Report", "Filter Desc Font", new Font(new FontFamily("Arial"), 8f, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Filter Desc Font";
			props.Add(propDef);

			propDef = new PropDefinition("FontFilterField", typeof(Font), @"\General\Report", "Filter Field Font", new Font(new FontFamily("Arial"), 8f), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Filter Field Font";
			props.Add(propDef);

			propDef = new PropDefinition("FontColumns", typeof(Font), @"\General\Report", "Columns Font", new Font(new FontFamily("Arial"), 8.0f, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Columns Font";
			props.Add(propDef);

			propDef = new PropDefinition("FontRowField", typeof(Font), @"\General\Report", "Row Field Font", new Font(new FontFamily("Arial"), 8f), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Row Field Font";
			props.Add(propDef);

			// The category adds a Label subfolder under Report.
			propDef = new PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
			propDef.DisplayName = "NotAuthorizedToViewReport";
			props.Add(propDef);

			// Integer default of 8 with no bounds applied here.
			propDef = new PropDefinition("SpaceBetweenColumns", typeof(int), @"\General\Report", "SpaceBetweenColumns", 8);
			propDef.DisplayName = "SpaceBetweenColumns";
			props.Add(propDef);

			// Security
			propDef = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by SELDAZO Tools", true);
			// Both security switches default to true as literals and carry no resolver.
			propDef.DisplayName = "SetPermissionPrefixInAllObjects";
			props.Add(propDef);

			propDef = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security", "Use Entity Security Name as Permission Prefix", true);
			propDef.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			props.Add(propDef);

			// Adds a prebuilt definition taken from its Instance member instead of one built
			// inline.
			props.Add(AllowRuntimeColumnReorderSettingsProperty.Instance);

			// Literal true with no resolver.
			propDef = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
			propDef.DisplayName = "UseBaseTrn";
			props.Add(propDef);

			propDef = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			propDef.DisplayName = "NoResultsLabel";
			props.Add(propDef);

			propDef = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", "", "K2BT_RecordCountCaption");
			propDef.DisplayName = "RecordCountCaption";
			props.Add(propDef);

			// One comma-separated string of ten class names with no spaces. This method neither
			// splits nor validates the list.
			propDef = new PropDefinition("AvailableConditionalClasses", typeof(string), @"\General\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			propDef.DisplayName = "AvailableConditionalClasses";
			props.Add(propDef);

			// Literal true matches the DSO mapping; GXFlowNeutral resolves to false.
			propDef = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
			propDef.DisplayName = "ShowActionsOnlyIfAvailable";
			propDef.Resolvers.DefaultResolver = new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> { { DesignSystemFamily.DSO, true }, { DesignSystemFamily.GXFlowNeutral, false } });
			props.Add(propDef);

			// Literal false, no resolver.
			propDef = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
			propDef.DisplayName = "UseGenexusPaging";
			props.Add(propDef);

			// No literal default and no resolver, unlike the other reference properties, so
			// nothing supplies a value here. Weak with AllowNone means no selection is acceptable.
			propDef = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), @"\General\Filters");
			propDef.DisplayName = "UniversalDefaultDataSelector";
			dataSelectorReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
			dataSelectorReferenceSettings.ReferenceType = ReferenceType.Weak;
			dataSelectorReferenceSettings.AllowNone = true;
			dataSelectorReferenceSettings.AllowCreate = false;
			dataSelectorReferenceSettings.AllowEdit = false;
			propDef.SetAttributes(new Attribute[] { dataSelectorReferenceSettings });
			props.Add(propDef);

			// Enum default ResetFilters. Whether the action is generated at all is decided by the
			// separate boolean that follows, which defaults to false.
			propDef = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
			propDef.DisplayName = "CleanFiltersActionBehavior";
			props.Add(propDef);

			propDef = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
			propDef.DisplayName = "IncludeCleanFiltersAction";
			props.Add(propDef);

			// Literal true; DSO maps to true and GXFlowNeutral to false.
			propDef = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
			propDef.DisplayName = "GenerateMessageQueueDisplayCode";
			propDef.Resolvers.DefaultResolver = new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> { { DesignSystemFamily.DSO, true }, { DesignSystemFamily.GXFlowNeutral, false } });
			props.Add(propDef);

			// The display label differs from the property name. The two caption definitions after
			// it use PaginationBarVisibleResolver for their visibility.
			propDef = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", true);
			propDef.DisplayName = "UsePaginationBar";
			propDef.Resolvers.DefaultResolver = new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> { { DesignSystemFamily.DSO, true }, { DesignSystemFamily.GXFlowNeutral, false } });
			props.Add(propDef);

			// The default is an HTML entity string kept as typed. Visibility is decided by
			// PaginationBarVisibleResolver, and the display label differs from the property name.
			propDef = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
			propDef.Resolvers.VisibleResolver = new PaginationBarVisibleResolver();
			propDef.DisplayName = "Page Previous Caption";
			props.Add(propDef);

			propDef = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
			propDef.DisplayName = "Page Next Caption";
			propDef.Resolvers.VisibleResolver = new PaginationBarVisibleResolver();
			props.Add(propDef);

			// No DisplayName and no visibility resolver, unlike the two captions above.
			propDef = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
			props.Add(propDef);

			// Registered under the Grid category although it follows the Responsive Web Design
			// entries.
			propDef = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			propDef.DisplayName = "RowsPerPage";
			props.Add(propDef);

			// The Runtime-to-Never fallback described in the text is not applied in this method;
			// only the Runtime default is stored.
			propDef = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), "\\General\\Grid", "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
			propDef.DisplayName = "Freeze Column Titles";
			props.Add(propDef);

			// Enum default Unset with no resolver.
			propDef = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), "\\General\\Grid", "Horizontal Scroll", HorizontalScrollEnum.Unset);
			propDef.DisplayName = "Horizontal Scroll";
			props.Add(propDef);

			// Uses a six-argument overload that passes the same text twice before the literal true
			// default.
			propDef = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
			propDef.DisplayName = "PersistSelectedRows";
			props.Add(propDef);

			// This and the next two definitions are class-name defaults for the checkbox column,
			// the check-all control and their shared container.
			propDef = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			propDef.DisplayName = "CheckBox Column Class";
			props.Add(propDef);

			propDef = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			propDef.DisplayName = "Check All Class";
			props.Add(propDef);

			propDef = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			propDef.DisplayName = "Check All And Grid Container Class";
			props.Add(propDef);

			// The category goes one level deeper, GridSettings under Grid. Literal true, with DSO
			// mapped to true and GXFlowNeutral to false.
			propDef = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in SELDAZO Entity Services and SELDAZO Prompt", true);
			propDef.DisplayName = "GenerateGridSettings";
			propDef.Resolvers.DefaultResolver = new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> { { DesignSystemFamily.DSO, true }, { DesignSystemFamily.GXFlowNeutral, false } });
			props.Add(propDef);

			// No literal default; GridSettingsLabelresolver computes it.
			propDef = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
			propDef.DisplayName = "GridSettingsLabel";
			propDef.Resolvers.DefaultResolver = new GridSettingsLabelresolver();
			props.Add(propDef);

			propDef = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
			propDef.DisplayName = "GridSettingsExpandSymbol";
			// DSO resolves to a character-reference string, while CAU and GXFlowNeutral have
			// explicit entries of their own.
			propDef.Resolvers.DefaultResolver = new DesignSystemFamilyBasedDefaultResolver<string>(new Dictionary<DesignSystemFamily, string> { { DesignSystemFamily.CAU, "" }, { DesignSystemFamily.DSO, "&#x25BC;" }, { DesignSystemFamily.GXFlowNeutral, "" } });
			props.Add(propDef);

			// The default is set through the DefaultValue property after construction rather than
			// as a constructor argument. The category is the top-level Responsive Web Design path.
			propDef = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", "");
			propDef.DisplayName = "No Skip Responsive Sizes Default";
			propDef.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			props.Add(propDef);

			// One category path reused by every advanced-filter definition below, up to the
			// MultipleCombo group. Changing it here moves all of them at once.
			string AdvancedFilters = @"Grid\Advanced Filters";

			// Literal false, so the generated advanced filters are not collapsible unless the
			// setting is changed.
			propDef = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), AdvancedFilters, "Generate Collapsible Advanced Filters", false);
			propDef.DisplayName = "Generate Collapsible Advanced Filters";
			props.Add(propDef);

			// The start-state default is OpenIfInUse, and
			// CollapsibleAdvancedFiltersStartStateVisibleResolver decides whether it is shown.
			propDef = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), AdvancedFilters, "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			propDef.DisplayName = "Collapsible Advanced Filters Start State";
			propDef.Resolvers.VisibleResolver = new CollapsibleAdvancedFiltersStartStateVisibleResolver();
			props.Add(propDef);

			// Null description with a literal string default.
			propDef = new PropDefinition("AdvancedFiltersTitle", typeof(string), AdvancedFilters, null, "K2BT_AdvancedFiltersTitle");
			propDef.DisplayName = "Advanced Filters Title";
			props.Add(propDef);
			propDef = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), AdvancedFilters, null, "K2BT_AdvancedFiltersEmptyState");
			propDef.DisplayName = "Advanced Filters Empty State Text";
			props.Add(propDef);
			// Several class properties in this group assign DefaultValue after construction
			// instead of passing it to the constructor.
			propDef = new PropDefinition("AdvancedFilterGroupClass", typeof(string), AdvancedFilters, "");
			propDef.DefaultValue = "Group_AdvancedFilters";
			props.Add(propDef);
			propDef = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), AdvancedFilters, "");
			propDef.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
			props.Add(propDef);
			propDef = new PropDefinition("AdvancedFilterRowClass", typeof(string), AdvancedFilters, "");
			propDef.DefaultValue = "LanviRa_AdvancedFilterRow";
			props.Add(propDef);
			propDef = new PropDefinition("AdvancedFilterComboClass", typeof(string), AdvancedFilters, "");
			propDef.DefaultValue = "LanviRa_FilterOptionCombo";
			props.Add(propDef);
			// No DisplayName is set, as with several later caption, tooltip and alternate-text
			// entries in this group.
			propDef = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), AdvancedFilters, null, "K2BT_AdvancedFiltersSelect");
			props.Add(propDef);
			propDef = new PropDefinition("AddFilterActionCaption", typeof(string), AdvancedFilters, null, "K2BT_AdvancedFiltersAdd");
			props.Add(propDef);
			// Gets a fresh image attribute that is Weak and allows none. No default resolver is
			// attached, unlike RemoveFilterActionImage.
			propDef = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), AdvancedFilters);
			imageReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageReferenceSettings.ReferenceType = ReferenceType.Weak;
			imageReferenceSettings.AllowNone = true;
			imageReferenceSettings.AllowCreate = false;
			imageReferenceSettings.AllowEdit = false;
			propDef.SetAttributes(new Attribute[] { imageReferenceSettings });
			props.Add(propDef);
			propDef = new PropDefinition("AddFilterActionClass", typeof(string), AdvancedFilters, "");
			propDef.DefaultValue = "LanviRaButton_FlatAction";
			props.Add(propDef);
			propDef = new PropDefinition("AddFilterActionTooltip", typeof(string), AdvancedFilters, null, "K2BT_AdvancedFiltersAdd");
			props.Add(propDef);
			// The alternate text has no literal default; AddFilterActionAlternateTextResolver
			// provides it.
			propDef = new PropDefinition("AddFilterActionAlternateText", typeof(string), AdvancedFilters, "");
			propDef.Resolvers.DefaultResolver = new AddFilterActionAlternateTextResolver();
			props.Add(propDef);
			propDef = new PropDefinition("RemoveFilterActionCaption", typeof(string), AdvancedFilters, null, "K2BT_AdvancedFiltersRemove");
			props.Add(propDef);
			// Same reference settings as AddFilterActionImage, built as a separate instance, plus
			// RemoveFilterActionImageDefaultResolver for the default.
			propDef = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), AdvancedFilters);
			imageReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageReferenceSettings.ReferenceType = ReferenceType.Weak;
			imageReferenceSettings.AllowNone = true;
			imageReferenceSettings.AllowCreate = false;
			imageReferenceSettings.AllowEdit = false;
			propDef.SetAttributes(new Attribute[] { imageReferenceSettings });
			propDef.Resolvers.DefaultResolver = new RemoveFilterActionImageDefaultResolver();
			props.Add(propDef);
			propDef = new PropDefinition("RemoveFilterActionClass", typeof(string), AdvancedFilters, "");
			propDef.DefaultValue = "Image_Action";
			props.Add(propDef);
			propDef = new PropDefinition("RemoveFilterActionTooltip", typeof(string), AdvancedFilters, null, "K2BT_AdvancedFiltersRemove");
			props.Add(propDef);
			// Resolver-supplied default, mirroring the add action's alternate text.
			propDef = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), AdvancedFilters, "");
			propDef.Resolvers.DefaultResolver = new RemoveFilterActionAlternateTextResolver();
			props.Add(propDef);

			// From here on, definitions go into the MultipleCombo category until FilterClass is
			// reassigned.
			FilterClass = @"Grid\Filters\MultipleFilters\MultipleCombo";

			// Integer default of 3 with no bounds applied.
			propDef = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), FilterClass, "", 3);
			propDef.DisplayName = "Summary Max Visible Items";
			props.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), FilterClass, "", true);
			propDef.DisplayName = "Allow Search In List";
			props.Add(propDef);

			// The default comes from a LanguageStringResolver rather than a literal.
			propDef = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), FilterClass, "");
			propDef.DisplayName = "Search In List Invite Message";
			propDef.Resolvers.DefaultResolver = new LanguageStringResolver("", "", "");
			props.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), FilterClass, "", true);
			propDef.DisplayName = "Generate Clear Selection Action";
			props.Add(propDef);

			// The clear-selection caption, tooltip and alternate text all share the same string
			// default.
			propDef = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), FilterClass, null, "K2BT_ClearMultipleFilterSelection");
			propDef.DisplayName = "Clear Selection Action Caption";
			props.Add(propDef);

			// Null literal and no resolver, so no image is set by default. Its name is the key the
			// alternate text's visibility resolver looks up.
			propDef = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), FilterClass, "", null);
			propDef.DisplayName = "Clear Selection Action Image";
			ImageRestriction(propDef);
			props.Add(propDef);

			propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), FilterClass, "", "LanviRaButton_FlatAction");
			propDef.DisplayName = "Clear Selection Action Class";
			props.Add(propDef);

			propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), FilterClass, null, "K2BT_ClearMultipleFilterSelection");
			propDef.DisplayName = "Clear Selection Action Tooltip";
			props.Add(propDef);

			// ObjectReferenceNotNullVisibleResolver receives the image property's name as a
			// string. Renaming that property without updating this string breaks the link, and the
			// compiler will not catch it.
			propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), FilterClass, null, "K2BT_ClearMultipleFilterSelection");
			propDef.DisplayName = "Clear Selection Action Alternate Text";
			propDef.Resolvers.VisibleResolver = new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage");
			props.Add(propDef);

			// The expand caption is a character-reference string kept exactly as typed.
			propDef = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), FilterClass, "", "&#x25BC");
			propDef.DisplayName = "Expand Label Caption";
			props.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), FilterClass, "", "LanviRaTable_MultipleComboMainTable");
			propDef.DisplayName = "Main Table Class";
			props.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), FilterClass, "", "LanviRaTable_MultipleComboContainer");
			propDef.DisplayName = "Table Container Class";
			props.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), FilterClass, "", "K2BT_MultipleComboFilterContainer");
			propDef.DisplayName = "Table Filter Title Class";
			props.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), FilterClass, "", "LanviRaTextBlock_MultipleComboTitle");
			propDef.DisplayName = "Combo Title Class";
			props.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), FilterClass, "", "LanviRaMultipleFilterListContainer");
			propDef.DisplayName = "List Container Class";
			props.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), FilterClass, "", "LanviRa_FilterAttributeInCombo");
			propDef.DisplayName = "List Filter Variable Class";
			props.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), FilterClass, "", "FreeStyleGrid_WPB");
			propDef.DisplayName = "Grid Class";
			props.Add(propDef);

			// Null literal default with no resolver.
			propDef = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), FilterClass, "", null);
			propDef.DisplayName = "Table Items To Select Class";
			props.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), FilterClass, "", "AttributeInMultipleCombo_Filter");
			propDef.DisplayName = "Label Item To Select Class";
			props.Add(propDef);

			// Reassigned, so definitions from here up to the date-range filters go into the
			// TagsCollection category.
			FilterClass = @"Grid\Filters\MultipleFilters\TagsCollection";

			propDef = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), FilterClass, null, "K2BT_MultipleFilterSelect");
			propDef.DisplayName = "Filter Invite Message";
			props.Add(propDef);

			// Integer default of 2 with no bounds applied.
			propDef = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), FilterClass, "", 2);
			propDef.DisplayName = "Tags Columns";
			props.Add(propDef);

			// Null description with a literal default.
			propDef = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), FilterClass, null, "K2BT_MultipleFilterAdd");
			propDef.DisplayName = "Add Tag Action Caption";
			props.Add(propDef);

			// Null literal default with no resolver, so no image is set. Its name is the key for
			// the visibility resolver on the alternate text two definitions later.
			propDef = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), FilterClass, "", null);
			propDef.DisplayName = "Add Tag Action Image";
			ImageRestriction(propDef);
			props.Add(propDef);

			propDef = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), FilterClass, "", "LanviRaButton_FlatAction");
			propDef.DisplayName = "Add Tag Action Class";
			props.Add(propDef);

			propDef = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), FilterClass, "K2BT_MultipleFilterAdd");
			propDef.DisplayName = "Add Tag Action Tooltip";
			props.Add(propDef);

			propDef = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), FilterClass, "");
			propDef.DisplayName = "Add Tag Action AlternateText";
			// The key string must match AddMultipleFilterTagsActionImage exactly for the
			// visibility link to hold.
			propDef.Resolvers.VisibleResolver = new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage");
			props.Add(propDef);

			propDef = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), FilterClass, "", "");
			propDef.DisplayName = "Remove Tag Action Caption";
			props.Add(propDef);

			// The default image comes from DefaultImageResolver, a different resolver type from
			// the ImageResolver used for the collapsible images.
			propDef = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), FilterClass, "", "");
			propDef.DisplayName = "Remove Tag Action Image";
			ImageRestriction(propDef);
			propDef.Resolvers.DefaultResolver = new DefaultImageResolver("SELDAZOActionTagRemove");
			props.Add(propDef);

			propDef = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), FilterClass, "", "LanviRaTagAction_Remove");
			propDef.DisplayName = "Remove Tag Action Class";
			props.Add(propDef);

			propDef = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), FilterClass, null, "K2BT_MultipleFilterRemove");
			propDef.DisplayName = "Remove Tag Action Tooltip";
			props.Add(propDef);

			propDef = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), FilterClass, null, "K2BT_MultipleFilterRemove");
			propDef.DisplayName = "Remove Tag Action AlternateText";
			// Visibility is tied by name string to RemoveMultipleFilterTagsActionImage.
			propDef.Resolvers.VisibleResolver = new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage");
			props.Add(propDef);

			// The default holds two class names separated by a space.
			propDef = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), FilterClass, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			propDef.DisplayName = "Table Container Class";
			props.Add(propDef);

			// Null literal default with no resolver.
			propDef = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), FilterClass, "", null);
			propDef.DisplayName = "Table Grid Container Class";
			props.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), FilterClass, "", "FreeStyleGrid");
			propDef.DisplayName = "Grid Class";
			props.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), FilterClass, "", "LanviRaTagsCollectionContainer");
			propDef.DisplayName = "Responsive Table Inside Grid Class";
			props.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), FilterClass, "", null);
			propDef.DisplayName = "Table All Items Class";
			props.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), FilterClass, "", "LanviRaTable_FilterTag");
			propDef.DisplayName = "Table Selected Items Container Class";
			props.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), FilterClass, "", "LanviRaAttribute_TagDescription");
			propDef.DisplayName = "Selected Description Variable Class";
			props.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), FilterClass, "", "LanviRaAttribute_Invisible");
			propDef.DisplayName = "Invisible Selected Value Class";
			props.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), FilterClass, "", "K2BT_TagsCollectionFilter_SelectContainer");
			propDef.DisplayName = "Items To Select Class";
			props.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), FilterClass, "", "LanviRaAttribute_BorderlessFilter");
			propDef.DisplayName = "Tags Variable Class";
			props.Add(propDef);

			// The date-range definitions repeat the same category literal instead of sharing a
			// local.
			propDef = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), @"Grid\Filters\DateRangeFilters", "", true);
			propDef.DisplayName = "Use Date Range Filters In Grid Generation";
			props.Add(propDef);

			// EditorTypeName is a plain string, so the editor type is found by name and renaming
			// that class is not caught at compile time.
			propDef = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), @"Grid\Filters\DateRangeFilters", "");
			propDef.DisplayName = "Default Semantic Date Ranges";
			propDef.EditorTypeName = @"Jalnora.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			propDef.Resolvers.DefaultResolver = new LanguageStringResolver("", "", "");
			props.Add(propDef);

			propDef = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
			propDef.DisplayName = "Main Table Class";
			props.Add(propDef);

			// Empty string default with no resolver.
			propDef = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "");
			propDef.DisplayName = "Manual Definition Table Class";
			props.Add(propDef);

			propDef = new PropDefinition("DateRangeSeparatorClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "SideLabel");
			propDef.DisplayName = "Separator Class";
			props.Add(propDef);

			// The separator default is a single hyphen.
			propDef = new PropDefinition("DateRangeSeparatorText", typeof(string), @"Grid\Filters\DateRangeFilters", "", "-");
			propDef.DisplayName = "Separator Text";
			props.Add(propDef);

			propDef = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), @"Grid\Filters\DateRangeFilters", null, "K2BT_DateFilterOther");
			propDef.DisplayName = "Manual Definition Option Text";
			props.Add(propDef);

			// Expression text stored verbatim, like DefaultDateFrom. The To side uses servernow()
			// rather than serverdate().
			propDef = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			propDef.DisplayName = "Manual Definition Default Date From";
			props.Add(propDef);

			propDef = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			propDef.DisplayName = "Manual Definition Default Date To";
			props.Add(propDef);

			// The literal default is OneField. The longer help text is assigned through the
			// Description property after construction.
			propDef = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), @"Grid\Filters\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
			propDef.DisplayName = "Manual Input Type";
			propDef.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
			props.Add(propDef);

			// Literal true with no resolver.
			propDef = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
			propDef.DisplayName = "GenerateColumnHeaderSortingInServer";
			props.Add(propDef);

			propDef = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			propDef.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			props.Add(propDef);

			// The property name keeps its spelling as given, so any lookup must use this exact
			// key. Visibility is controlled by ActivateSortablePropertyVisibleResolver.
			propDef = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
			propDef.DisplayName = "Activate Sortable Grids (Client Sorting)";
			propDef.Resolvers.VisibleResolver = new ActivateSortablePropertyVisibleResolver();
			props.Add(propDef);

			// The category is Labels with no General prefix, and neither checkbox description sets
			// a DisplayName.
			propDef = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
			props.Add(propDef);

			// The key is spelled exactly as given, and readers of this value must use the same
			// spelling.
			propDef = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
			props.Add(propDef);

			// Six order-caption defaults follow, one ascending and one descending per attribute
			// kind. The <AttDescription> token stays literal in the stored text.
			propDef = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			props.Add(propDef);

			propDef = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
			props.Add(propDef);

			propDef = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
			props.Add(propDef);

			propDef = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			props.Add(propDef);

			propDef = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
			props.Add(propDef);

			propDef = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
			props.Add(propDef);

			// The other-type pair reuses the numeric ascending and character descending default
			// strings instead of strings of its own.
			propDef = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			props.Add(propDef);

			propDef = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			props.Add(propDef);

			// Empty category and description, and no literal default, so
			// GenerateListProgramsResolver decides the value.
			propDef = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			propDef.Resolvers.DefaultResolver = new GenerateListProgramsResolver();
			props.Add(propDef);

			// The inner quotes are escaped, so the stored template contains quote characters and
			// percent signs around the variable.
			propDef = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
			props.Add(propDef);

			// This and the next two prebuilt definitions, exposed through Instance members, are
			// appended unchanged.
			props.Add(OverflowMenuPositionProperty.Instance);

			props.Add(LanviRa.Utils.PropertiesDefinition.ObjectVersionProperty.Instance);

			props.Add(GeneralSettingsComponentUserControlProperty.Instance);

			// Runs last, and both lookups rely on entries added before this method's own
			// definitions, because none added here uses those names. Name and Description stay in
			// the collection but are hidden through InvisibleResolver.
			props["Name"].Resolvers.VisibleResolver = new InvisibleResolver();
			props["Description"].Resolvers.VisibleResolver = new InvisibleResolver();
		}
	}
}
