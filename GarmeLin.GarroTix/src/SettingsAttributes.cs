/*
 * Groups setting-key strings into one static class whose nested static classes hold only public
 * const string fields. There are no methods, instances or mutable state, so no call order applies.
 * A caller names a group and a key, such as SettingsAttributes.Action.Caption, and gets a fixed
 * string at compile time. Most values spell the field name exactly, but some start with a
 * lowercase letter, so the string value, not the C# identifier, is the actual key. Many groups
 * repeat the same strings, most visibly the seventeen keys shared by twelve action groups.
 */
using System;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Outer container for every group. It is static, so it cannot be instantiated. Every member is
	/// const, so each value is copied into the compiled code of whatever references it rather than
	/// read from this assembly at run time. A changed string therefore reaches a referencing
	/// assembly only after that assembly is rebuilt. Being const also lets callers use these values
	/// in switch case labels and attribute arguments, which static readonly fields would not allow.
	/// </summary>
	public static class SettingsAttributes
	{
		/// <summary>
		/// Holds the seventeen keys that open each of the twelve action groups: caption, tooltip,
		/// layout, default mode, two image pairs, image class, alternate text, button class, event
		/// key and five show flags. ActionDisplay, ActionWidth, DeleteAction, ExportAction,
		/// ExportToCsvAction, ImportFromCsvAction and ReportAction append further keys after these.
		/// TabularDeleteAction, TabularUpdateAction, TwoPaneDeleteAction and TwoPaneUpdateAction
		/// hold exactly these seventeen and nothing more.
		/// </summary>
		public static class Action
		{
			/// <summary>
			/// The value equals the field name, and it is the same text as Caption in the other
			/// eleven action groups. The fields are distinct symbols, but their values compare
			/// equal with string ==. A string alone therefore cannot show which group it was read
			/// from.
			/// </summary>
			public const string Caption = "Caption";
			public const string Tooltip = "Tooltip";
			/// <summary>
			/// The value is "layout" with a lowercase first letter, unlike its field name. An
			/// ordinal comparison, which string == and the default string comparer of Dictionary
			/// use, does not match it against "Layout". Seven keys in this group start lowercase:
			/// Layout, EventKey, ShowActionOnlyIfAvailable and the four ShowIn keys.
			/// </summary>
			public const string Layout = "layout";
			/// <summary>
			/// "DefaultMode" is a whole key of its own. It does not match "DefaultModeDA" in
			/// ActionDisplay or "DefaultEditMode" in Transaction, because string keys only match in
			/// full.
			/// </summary>
			public const string DefaultMode = "DefaultMode";
			/// <summary>
			/// Image and ImageReference are two separate keys, and so are DisabledImage and
			/// DisabledImageReference below. The same X and XReference pairing recurs in Layout,
			/// Grid, ContextVariable, AutomaticRuleTemplate and the six RulesLayout groups. In
			/// every pair each member is its own string.
			/// </summary>
			public const string Image = "Image";
			public const string ImageReference = "ImageReference";
			public const string DisabledImage = "DisabledImage";
			public const string DisabledImageReference = "DisabledImageReference";
			/// <summary>
			/// ImageClass and ButtonClass are separate keys with values equal to their names. They
			/// share only the "Class" suffix.
			/// </summary>
			public const string ImageClass = "ImageClass";
			/// <summary>
			/// AlternateText keeps the capitalized field name as its value. Only the seven keys
			/// listed above break that rule in this group.
			/// </summary>
			public const string AlternateText = "AlternateText";
			public const string ButtonClass = "ButtonClass";
			/// <summary>
			/// The value "eventKey" starts lowercase while the field starts uppercase. When adding
			/// a key to another group, copy the string value rather than retyping the identifier,
			/// or the casing will differ.
			/// </summary>
			public const string EventKey = "eventKey";
			/// <summary>
			/// The value "showActionOnlyIfAvailable" starts lowercase, like the four ShowIn keys
			/// that follow.
			/// </summary>
			public const string ShowActionOnlyIfAvailable = "showActionOnlyIfAvailable";
			/// <summary>
			/// ShowInExtraSmall, ShowInSmall, ShowInMedium and ShowInLarge all share the lowercase
			/// prefix "showIn". They are four distinct keys, one for each size named, and every
			/// action group here carries all four.
			/// </summary>
			public const string ShowInExtraSmall = "showInExtraSmall";
			public const string ShowInSmall = "showInSmall";
			public const string ShowInMedium = "showInMedium";
			public const string ShowInLarge = "showInLarge";
		}

		/// <summary>
		/// Repeats the seventeen shared keys in the same order, then adds ColumnWidth and
		/// DefaultModeDA, for nineteen keys in all.
		/// </summary>
		public static class ActionDisplay
		{
			public const string Caption = "Caption";
			public const string Tooltip = "Tooltip";
			public const string Layout = "layout";
			public const string DefaultMode = "DefaultMode";
			public const string Image = "Image";
			public const string ImageReference = "ImageReference";
			public const string DisabledImage = "DisabledImage";
			public const string DisabledImageReference = "DisabledImageReference";
			public const string ImageClass = "ImageClass";
			public const string AlternateText = "AlternateText";
			public const string ButtonClass = "ButtonClass";
			public const string EventKey = "eventKey";
			public const string ShowActionOnlyIfAvailable = "showActionOnlyIfAvailable";
			public const string ShowInExtraSmall = "showInExtraSmall";
			public const string ShowInSmall = "showInSmall";
			public const string ShowInMedium = "showInMedium";
			public const string ShowInLarge = "showInLarge";
			/// <summary>
			/// The value "columnWidth" is lowercase. ActionWidth and DeleteAction hold the same
			/// text under the same field name.
			/// </summary>
			public const string ColumnWidth = "columnWidth";
			/// <summary>
			/// The value "DefaultModeDA" keeps its capital D. It exists alongside DefaultMode in
			/// this group, and the two never match each other.
			/// </summary>
			public const string DefaultModeDA = "DefaultModeDA";
		}

		/// <summary>
		/// Holds the seventeen shared keys plus ColumnWidth, eighteen in all. That is
		/// ActionDisplay's set minus DefaultModeDA.
		/// </summary>
		public static class ActionWidth
		{
			public const string Caption = "Caption";
			public const string Tooltip = "Tooltip";
			public const string Layout = "layout";
			public const string DefaultMode = "DefaultMode";
			public const string Image = "Image";
			public const string ImageReference = "ImageReference";
			public const string DisabledImage = "DisabledImage";
			public const string DisabledImageReference = "DisabledImageReference";
			public const string ImageClass = "ImageClass";
			public const string AlternateText = "AlternateText";
			public const string ButtonClass = "ButtonClass";
			public const string EventKey = "eventKey";
			public const string ShowActionOnlyIfAvailable = "showActionOnlyIfAvailable";
			public const string ShowInExtraSmall = "showInExtraSmall";
			public const string ShowInSmall = "showInSmall";
			public const string ShowInMedium = "showInMedium";
			public const string ShowInLarge = "showInLarge";
			public const string ColumnWidth = "columnWidth";
		}

		/// <summary>
		/// Every value in this group starts lowercase, so none equals its field name exactly. For
		/// example, Name yields "name", whereas ContextVariable.Name and
		/// VariablesTransformation.Name both yield "Name". Ordinal lookups keep these apart.
		/// </summary>
		public static class AutomaticRuleTemplate
		{
			public const string Name = "name";
			public const string Description = "description";
			/// <summary>
			/// The value "nameMatchRegex" is only the key's text. Nothing in this class compiles or
			/// applies a regular expression.
			/// </summary>
			public const string NameMatchRegex = "nameMatchRegex";
			public const string Domain = "domain";
			/// <summary>
			/// Domain and DomainReference follow the X and XReference pairing, here in lowercase:
			/// "domain" and "domainReference".
			/// </summary>
			public const string DomainReference = "domainReference";
			public const string RulesTemplate = "rulesTemplate";
		}

		/// <summary>
		/// Holds two keys, Slot and ApplyParts, each valued as its field name.
		/// </summary>
		public static class CodeTransformation
		{
			public const string Slot = "Slot";
			public const string ApplyParts = "ApplyParts";
		}

		/// <summary>
		/// A single-key group. Config, PatternCondition and VariablesTransformation below also hold
		/// one key each.
		/// </summary>
		public static class ConditionOp
		{
			public const string Operator = "Operator";
		}

		/// <summary>
		/// Holds one key, "Metadata".
		/// </summary>
		public static class Config
		{
			public const string Metadata = "Metadata";
		}

		/// <summary>
		/// Holds Name plus two pairs, Type with TypeReference and LoadProcedure with
		/// LoadProcedureReference. All five values equal their field names, so Name here is the
		/// capitalized "Name".
		/// </summary>
		public static class ContextVariable
		{
			public const string Name = "Name";
			public const string Type = "Type";
			public const string TypeReference = "TypeReference";
			public const string LoadProcedure = "LoadProcedure";
			public const string LoadProcedureReference = "LoadProcedureReference";
		}

		/// <summary>
		/// The largest action group, with twenty-six keys. It has the seventeen shared keys, then
		/// ColumnWidth, then eight keys about multiple deletes.
		/// </summary>
		public static class DeleteAction
		{
			public const string Caption = "Caption";
			public const string Tooltip = "Tooltip";
			public const string Layout = "layout";
			public const string DefaultMode = "DefaultMode";
			public const string Image = "Image";
			public const string ImageReference = "ImageReference";
			public const string DisabledImage = "DisabledImage";
			public const string DisabledImageReference = "DisabledImageReference";
			public const string ImageClass = "ImageClass";
			public const string AlternateText = "AlternateText";
			public const string ButtonClass = "ButtonClass";
			public const string EventKey = "eventKey";
			public const string ShowActionOnlyIfAvailable = "showActionOnlyIfAvailable";
			public const string ShowInExtraSmall = "showInExtraSmall";
			public const string ShowInSmall = "showInSmall";
			public const string ShowInMedium = "showInMedium";
			public const string ShowInLarge = "showInLarge";
			public const string ColumnWidth = "columnWidth";
			/// <summary>
			/// Starts the block of eight multiple-delete keys. Among them only MultipleDeleteLayout
			/// has a lowercase value.
			/// </summary>
			public const string EnableMultipleDeletes = "EnableMultipleDeletes";
			/// <summary>
			/// The value "multipleDeleteLayout" is lowercase. It is a different key from "layout"
			/// in the same group.
			/// </summary>
			public const string MultipleDeleteLayout = "multipleDeleteLayout";
			/// <summary>
			/// MultipleDeleteErrorHandling and MultipleDeleteRequireConfirmation are capitalized
			/// keys that sit before the message keys.
			/// </summary>
			public const string MultipleDeleteErrorHandling = "MultipleDeleteErrorHandling";
			public const string MultipleDeleteRequireConfirmation = "MultipleDeleteRequireConfirmation";
			/// <summary>
			/// Four message keys follow: error, confirmation, success and rollback. Each is its own
			/// capitalized string with the MultipleDelete prefix.
			/// </summary>
			public const string MultipleDeleteErrorMessage = "MultipleDeleteErrorMessage";
			public const string MultipleDeleteConfirmationMessage = "MultipleDeleteConfirmationMessage";
			public const string MultipleDeleteSuccessMessage = "MultipleDeleteSuccessMessage";
			public const string MultipleDeleteRollbackMessage = "MultipleDeleteRollbackMessage";
		}

		/// <summary>
		/// One of six groups that each hold exactly LayoutObject and LayoutObjectReference with
		/// identical values. The other five are GeneralRulesLayout, SubWorkWithRulesLayout,
		/// SubWorkWithTwoPaneRulesLayout, WorkWithRulesLayout and WorkWithTwoPaneRulesLayout. Only
		/// the group a caller names tells them apart.
		/// </summary>
		public static class EntityManagerRulesLayout
		{
			public const string LayoutObject = "LayoutObject";
			public const string LayoutObjectReference = "LayoutObjectReference";
		}

		/// <summary>
		/// Holds seventy-five keys, each valued exactly as its field name. Most follow patterns.
		/// Each side (Top, Bottom, Left, Right) has nine keys: Description, LeftText, RightText,
		/// Attribute, Group and four table keys. The FixedData and AttributesSection parts each
		/// carry title, collapse and section keys.
		/// </summary>
		public static class EntityManagerTheme
		{
			/// <summary>
			/// The value "Title" also appears in WorkWithTheme, while BackToWorkWith appears only
			/// in this group.
			/// </summary>
			public const string Title = "Title";
			/// <summary>
			/// FixedDataBottom carries the same Description, LeftText and RightText triple that
			/// each AttributesSection side has below.
			/// </summary>
			public const string FixedDataBottomDescription = "FixedDataBottomDescription";
			public const string FixedDataBottomLeftText = "FixedDataBottomLeftText";
			public const string FixedDataBottomRightText = "FixedDataBottomRightText";
			/// <summary>
			/// Side keys are formed as AttributesSection, then the side, then the part. With side
			/// Left and part LeftText this gives "AttributesSectionLeftLeftText", so the doubled
			/// word is side followed by part. With side Right and part LeftText it gives
			/// "AttributesSectionRightLeftText".
			/// </summary>
			public const string AttributesSectionBottomDescription = "AttributesSectionBottomDescription";
			public const string AttributesSectionBottomLeftText = "AttributesSectionBottomLeftText";
			public const string AttributesSectionBottomRightText = "AttributesSectionBottomRightText";
			public const string AttributesSectionTopDescription = "AttributesSectionTopDescription";
			public const string AttributesSectionTopLeftText = "AttributesSectionTopLeftText";
			public const string AttributesSectionTopRightText = "AttributesSectionTopRightText";
			public const string AttributesSectionLeftDescription = "AttributesSectionLeftDescription";
			public const string AttributesSectionLeftLeftText = "AttributesSectionLeftLeftText";
			public const string AttributesSectionLeftRightText = "AttributesSectionLeftRightText";
			public const string AttributesSectionRightDescription = "AttributesSectionRightDescription";
			public const string AttributesSectionRightLeftText = "AttributesSectionRightLeftText";
			public const string AttributesSectionRightRightText = "AttributesSectionRightRightText";
			public const string BackToWorkWith = "BackToWorkWith";
			/// <summary>
			/// Title keys for the two collapsible parts, followed by open and close variants. All
			/// the collapse keys here spell the word "Colapse", so a new key in this family matches
			/// only if it uses that same spelling.
			/// </summary>
			public const string LineSeparatorFixedDataTitle = "LineSeparatorFixedDataTitle";
			public const string LineSeparatorAttributesSectionTitle = "LineSeparatorAttributesSectionTitle";
			public const string LineSeparatorColapseOpenFixedDataTitle = "LineSeparatorColapseOpenFixedDataTitle";
			public const string LineSeparatorColapseCloseFixedDataTitle = "LineSeparatorColapseCloseFixedDataTitle";
			public const string LineSeparatorColapseOpenAttributesSectionTitle = "LineSeparatorColapseOpenAttributesSectionTitle";
			public const string LineSeparatorColapseCloseAttributesSectionTitle = "LineSeparatorColapseCloseAttributesSectionTitle";
			/// <summary>
			/// ComponentGroupSubtitle, ComponentSubtitle and ComponentIcon appear in this group
			/// only.
			/// </summary>
			public const string ComponentGroupSubtitle = "ComponentGroupSubtitle";
			public const string ComponentSubtitle = "ComponentSubtitle";
			public const string ComponentIcon = "ComponentIcon";
			/// <summary>
			/// AttributeInFixedData and AttributeInBottomFixedData also appear, with equal text, in
			/// WorkWithTheme.
			/// </summary>
			public const string AttributeInFixedData = "AttributeInFixedData";
			public const string AttributeInBottomFixedData = "AttributeInBottomFixedData";
			public const string AttributesSectionBottomAttribute = "AttributesSectionBottomAttribute";
			public const string AttributesSectionTopAttribute = "AttributesSectionTopAttribute";
			public const string AttributesSectionLeftAttribute = "AttributesSectionLeftAttribute";
			public const string AttributesSectionRightAttribute = "AttributesSectionRightAttribute";
			/// <summary>
			/// TableFirstRowFixedData, TableBottomFixedData and TableFixedDataNoSkipItems are the
			/// fixed-data table keys. WorkWithTheme holds the same three.
			/// </summary>
			public const string TableFirstRowFixedData = "TableFirstRowFixedData";
			public const string TableBottomFixedData = "TableBottomFixedData";
			public const string TableFixedDataNoSkipItems = "TableFixedDataNoSkipItems";
			/// <summary>
			/// Each side has four table keys: TableFormSection plus side plus Container,
			/// TableAttributesSection plus side, its NoSkipItems variant, and TableWebComponent
			/// plus side. These sixteen strings appear again in GeneralTheme, SubWorkWithTheme and
			/// WorkWithTheme.
			/// </summary>
			public const string TableFormSectionTopContainer = "TableFormSectionTopContainer";
			public const string TableAttributesSectionTop = "TableAttributesSectionTop";
			public const string TableAttributesSectionTopNoSkipItems = "TableAttributesSectionTopNoSkipItems";
			public const string TableWebComponentTop = "TableWebComponentTop";
			public const string TableFormSectionBottomContainer = "TableFormSectionBottomContainer";
			public const string TableAttributesSectionBottom = "TableAttributesSectionBottom";
			public const string TableAttributesSectionBottomNoSkipItems = "TableAttributesSectionBottomNoSkipItems";
			public const string TableWebComponentBottom = "TableWebComponentBottom";
			public const string TableFormSectionLeftContainer = "TableFormSectionLeftContainer";
			public const string TableAttributesSectionLeft = "TableAttributesSectionLeft";
			public const string TableAttributesSectionLeftNoSkipItems = "TableAttributesSectionLeftNoSkipItems";
			public const string TableWebComponentLeft = "TableWebComponentLeft";
			public const string TableFormSectionRightContainer = "TableFormSectionRightContainer";
			public const string TableAttributesSectionRight = "TableAttributesSectionRight";
			public const string TableAttributesSectionRightNoSkipItems = "TableAttributesSectionRightNoSkipItems";
			public const string TableWebComponentRight = "TableWebComponentRight";
			/// <summary>
			/// Three component container keys (plain, collapsed and without title) that appear in
			/// this group only.
			/// </summary>
			public const string TableComponentContainer = "TableComponentContainer";
			public const string TableCollapsedComponentContainer = "TableCollapsedComponentContainer";
			public const string TableComponentWithoutTitleContainer = "TableComponentWithoutTitleContainer";
			/// <summary>
			/// FixedDataGroup plus one AttributesSection group per side. The same four side groups
			/// recur in every other theme group that has sides.
			/// </summary>
			public const string FixedDataGroup = "FixedDataGroup";
			public const string AttributesSectionTopGroup = "AttributesSectionTopGroup";
			public const string AttributesSectionBottomGroup = "AttributesSectionBottomGroup";
			public const string AttributesSectionLeftGroup = "AttributesSectionLeftGroup";
			public const string AttributesSectionRightGroup = "AttributesSectionRightGroup";
			/// <summary>
			/// For a part X, the section keys are LineSeparator plus X plus Section, then
			/// LineSeparatorColapseContentOpen and ContentClose plus X, then
			/// LineSeparatorColapseOpen and Close plus X plus Section. With X = FixedData the first
			/// content key is "LineSeparatorColapseContentOpenFixedData".
			/// </summary>
			public const string LineSeparatorFixedDataSection = "LineSeparatorFixedDataSection";
			public const string LineSeparatorAttributesSectionSection = "LineSeparatorAttributesSectionSection";
			public const string LineSeparatorColapseContentOpenFixedData = "LineSeparatorColapseContentOpenFixedData";
			public const string LineSeparatorColapseContentCloseFixedData = "LineSeparatorColapseContentCloseFixedData";
			public const string LineSeparatorColapseOpenFixedDataSection = "LineSeparatorColapseOpenFixedDataSection";
			public const string LineSeparatorColapseCloseFixedDataSection = "LineSeparatorColapseCloseFixedDataSection";
			public const string LineSeparatorColapseContentOpenAttributesSection = "LineSeparatorColapseContentOpenAttributesSection";
			public const string LineSeparatorColapseContentCloseAttributesSection = "LineSeparatorColapseContentCloseAttributesSection";
			public const string LineSeparatorColapseOpenAttributesSectionSection = "LineSeparatorColapseOpenAttributesSectionSection";
			public const string LineSeparatorColapseCloseAttributesSectionSection = "LineSeparatorColapseCloseAttributesSectionSection";
			/// <summary>
			/// Each part ends with Section plus X plus TabularSectionComponent. With X =
			/// AttributesSection this gives "SectionAttributesSectionTabularSectionComponent",
			/// where "Section" appears three times.
			/// </summary>
			public const string SectionFixedDataTabularSectionComponent = "SectionFixedDataTabularSectionComponent";
			public const string SectionAttributesSectionTabularSectionComponent = "SectionAttributesSectionTabularSectionComponent";
			/// <summary>
			/// CollapsedImage and OpenImage each come with a Reference key. These four appear in
			/// this group only.
			/// </summary>
			public const string CollapsedImage = "CollapsedImage";
			public const string CollapsedImageReference = "CollapsedImageReference";
			public const string OpenImage = "OpenImage";
			public const string OpenImageReference = "OpenImageReference";
		}

		/// <summary>
		/// Holds the seventeen shared keys plus ten export keys, twenty-seven in all. The value
		/// "MainProgram" is shared with ReportAction.
		/// </summary>
		public static class ExportAction
		{
			public const string Caption = "Caption";
			public const string Tooltip = "Tooltip";
			public const string Layout = "layout";
			public const string DefaultMode = "DefaultMode";
			public const string Image = "Image";
			public const string ImageReference = "ImageReference";
			public const string DisabledImage = "DisabledImage";
			public const string DisabledImageReference = "DisabledImageReference";
			public const string ImageClass = "ImageClass";
			public const string AlternateText = "AlternateText";
			public const string ButtonClass = "ButtonClass";
			public const string EventKey = "eventKey";
			public const string ShowActionOnlyIfAvailable = "showActionOnlyIfAvailable";
			public const string ShowInExtraSmall = "showInExtraSmall";
			public const string ShowInSmall = "showInSmall";
			public const string ShowInMedium = "showInMedium";
			public const string ShowInLarge = "showInLarge";
			/// <summary>
			/// Of the ten export keys, only ShowContextHeader has a lowercase value.
			/// </summary>
			public const string UseColumnSelectionInExport = "UseColumnSelectionInExport";
			public const string MainProgram = "MainProgram";
			/// <summary>
			/// This "Template" is a key string. Inside ExportAction an unqualified Template refers
			/// to this const and hides the outer nested class Template, which must then be written
			/// as SettingsAttributes.Template.
			/// </summary>
			public const string Template = "Template";
			/// <summary>
			/// StartRow and StartColumn are string keys only. Any row or column number is held in
			/// whatever setting they name, not here.
			/// </summary>
			public const string StartRow = "StartRow";
			public const string StartColumn = "StartColumn";
			public const string ExcelFileType = "ExcelFileType";
			/// <summary>
			/// The value "showContextHeader" is lowercase, matching the casing of the ShowIn keys.
			/// </summary>
			public const string ShowContextHeader = "showContextHeader";
			public const string ExcelFilePath = "ExcelFilePath";
			/// <summary>
			/// ExportLayout and ExportLayoutReference follow the X and XReference pairing.
			/// </summary>
			public const string ExportLayout = "ExportLayout";
			public const string ExportLayoutReference = "ExportLayoutReference";
		}

		/// <summary>
		/// Holds the seventeen shared keys plus three more, twenty in all.
		/// </summary>
		public static class ExportToCsvAction
		{
			public const string Caption = "Caption";
			public const string Tooltip = "Tooltip";
			public const string Layout = "layout";
			public const string DefaultMode = "DefaultMode";
			public const string Image = "Image";
			public const string ImageReference = "ImageReference";
			public const string DisabledImage = "DisabledImage";
			public const string DisabledImageReference = "DisabledImageReference";
			public const string ImageClass = "ImageClass";
			public const string AlternateText = "AlternateText";
			public const string ButtonClass = "ButtonClass";
			public const string EventKey = "eventKey";
			public const string ShowActionOnlyIfAvailable = "showActionOnlyIfAvailable";
			public const string ShowInExtraSmall = "showInExtraSmall";
			public const string ShowInSmall = "showInSmall";
			public const string ShowInMedium = "showInMedium";
			public const string ShowInLarge = "showInLarge";
			/// <summary>
			/// The value "GeneratedObjectNameFormat" is also a key, with equal text, in
			/// ImportFromCsvAction.
			/// </summary>
			public const string GeneratedObjectNameFormat = "GeneratedObjectNameFormat";
			/// <summary>
			/// SelectedColumnsOnly and ColumnTitlesRow are capitalized keys that appear in this
			/// group only.
			/// </summary>
			public const string SelectedColumnsOnly = "SelectedColumnsOnly";
			public const string ColumnTitlesRow = "ColumnTitlesRow";
		}

		/// <summary>
		/// Holds the same two layout-object keys as the other five RulesLayout groups.
		/// </summary>
		public static class GeneralRulesLayout
		{
			public const string LayoutObject = "LayoutObject";
			public const string LayoutObjectReference = "LayoutObjectReference";
		}

		/// <summary>
		/// Holds seventy-two keys, each equal to its field name. It has no FixedData or Filter
		/// part. It carries the four-side AttributesSection keys shared by the theme groups, plus
		/// action-table keys and a set of tabular and single-attribute keys at the end.
		/// </summary>
		public static class GeneralTheme
		{
			/// <summary>
			/// ErrorViewer, Button, BigButton and BigButtonLength begin this group and also begin
			/// SubWorkWithTheme and WorkWithTheme. TransactionTheme also holds all four.
			/// </summary>
			public const string ErrorViewer = "ErrorViewer";
			public const string Button = "Button";
			public const string BigButton = "BigButton";
			public const string BigButtonLength = "BigButtonLength";
			public const string AttributesSectionBottomDescription = "AttributesSectionBottomDescription";
			public const string AttributesSectionBottomLeftText = "AttributesSectionBottomLeftText";
			public const string AttributesSectionBottomRightText = "AttributesSectionBottomRightText";
			public const string AttributesSectionTopDescription = "AttributesSectionTopDescription";
			public const string AttributesSectionTopLeftText = "AttributesSectionTopLeftText";
			public const string AttributesSectionTopRightText = "AttributesSectionTopRightText";
			public const string AttributesSectionLeftDescription = "AttributesSectionLeftDescription";
			public const string AttributesSectionLeftLeftText = "AttributesSectionLeftLeftText";
			public const string AttributesSectionLeftRightText = "AttributesSectionLeftRightText";
			public const string AttributesSectionRightDescription = "AttributesSectionRightDescription";
			public const string AttributesSectionRightLeftText = "AttributesSectionRightLeftText";
			public const string AttributesSectionRightRightText = "AttributesSectionRightRightText";
			public const string LineSeparatorAttributesSectionTitle = "LineSeparatorAttributesSectionTitle";
			public const string LineSeparatorColapseOpenAttributesSectionTitle = "LineSeparatorColapseOpenAttributesSectionTitle";
			public const string LineSeparatorColapseCloseAttributesSectionTitle = "LineSeparatorColapseCloseAttributesSectionTitle";
			/// <summary>
			/// Inside GeneralTheme an unqualified Action means this string const. The nested class
			/// SettingsAttributes.Action then has to be written with its outer class name.
			/// </summary>
			public const string Action = "Action";
			public const string ActionAttribute = "ActionAttribute";
			public const string AttributesSectionBottomAttribute = "AttributesSectionBottomAttribute";
			public const string AttributesSectionTopAttribute = "AttributesSectionTopAttribute";
			public const string AttributesSectionLeftAttribute = "AttributesSectionLeftAttribute";
			public const string AttributesSectionRightAttribute = "AttributesSectionRightAttribute";
			/// <summary>
			/// Action tables on four sides plus TableActionCombo. These five keys recur in
			/// SubWorkWithTheme and WorkWithTheme, while TransactionTheme holds only
			/// TableActionsBottom.
			/// </summary>
			public const string TableActionsLeft = "TableActionsLeft";
			public const string TableActionsRight = "TableActionsRight";
			public const string TableActionsTop = "TableActionsTop";
			public const string TableActionsBottom = "TableActionsBottom";
			public const string TableActionCombo = "TableActionCombo";
			public const string TableFormSectionTopContainer = "TableFormSectionTopContainer";
			public const string TableAttributesSectionTop = "TableAttributesSectionTop";
			public const string TableAttributesSectionTopNoSkipItems = "TableAttributesSectionTopNoSkipItems";
			public const string TableWebComponentTop = "TableWebComponentTop";
			public const string TableFormSectionBottomContainer = "TableFormSectionBottomContainer";
			public const string TableAttributesSectionBottom = "TableAttributesSectionBottom";
			public const string TableAttributesSectionBottomNoSkipItems = "TableAttributesSectionBottomNoSkipItems";
			public const string TableWebComponentBottom = "TableWebComponentBottom";
			public const string TableFormSectionLeftContainer = "TableFormSectionLeftContainer";
			public const string TableAttributesSectionLeft = "TableAttributesSectionLeft";
			public const string TableAttributesSectionLeftNoSkipItems = "TableAttributesSectionLeftNoSkipItems";
			public const string TableWebComponentLeft = "TableWebComponentLeft";
			public const string TableFormSectionRightContainer = "TableFormSectionRightContainer";
			public const string TableAttributesSectionRight = "TableAttributesSectionRight";
			public const string TableAttributesSectionRightNoSkipItems = "TableAttributesSectionRightNoSkipItems";
			public const string TableWebComponentRight = "TableWebComponentRight";
			public const string AttributesSectionTopGroup = "AttributesSectionTopGroup";
			public const string AttributesSectionBottomGroup = "AttributesSectionBottomGroup";
			public const string AttributesSectionLeftGroup = "AttributesSectionLeftGroup";
			public const string AttributesSectionRightGroup = "AttributesSectionRightGroup";
			public const string LineSeparatorAttributesSectionSection = "LineSeparatorAttributesSectionSection";
			public const string LineSeparatorColapseContentOpenAttributesSection = "LineSeparatorColapseContentOpenAttributesSection";
			public const string LineSeparatorColapseContentCloseAttributesSection = "LineSeparatorColapseContentCloseAttributesSection";
			public const string LineSeparatorColapseOpenAttributesSectionSection = "LineSeparatorColapseOpenAttributesSectionSection";
			public const string LineSeparatorColapseCloseAttributesSectionSection = "LineSeparatorColapseCloseAttributesSectionSection";
			public const string SectionAttributesSectionTabularSectionComponent = "SectionAttributesSectionTabularSectionComponent";
			/// <summary>
			/// TabularAttributeDescription, Attribute, CheckBox, DateAttribute, DateTimeAttribute
			/// and TableAttributeContainer also appear in TransactionTheme with equal text.
			/// RadioButton, TabularLeftText and TabularRightText appear only here.
			/// </summary>
			public const string TabularAttributeDescription = "TabularAttributeDescription";
			public const string Attribute = "Attribute";
			public const string CheckBox = "CheckBox";
			public const string RadioButton = "RadioButton";
			public const string DateAttribute = "DateAttribute";
			public const string DateTimeAttribute = "DateTimeAttribute";
			public const string TableAttributeContainer = "TableAttributeContainer";
			public const string TabularLeftText = "TabularLeftText";
			public const string TabularRightText = "TabularRightText";
			/// <summary>
			/// The tabular part closes the group with seven keys: title, section, TabularGroup and
			/// four collapse keys. They are built as LineSeparatorColapseContentOpen plus Tabular,
			/// and so on.
			/// </summary>
			public const string LineSeparatorTabularTitle = "LineSeparatorTabularTitle";
			public const string LineSeparatorTabularSection = "LineSeparatorTabularSection";
			public const string TabularGroup = "TabularGroup";
			public const string LineSeparatorColapseContentOpenTabular = "LineSeparatorColapseContentOpenTabular";
			public const string LineSeparatorColapseContentCloseTabular = "LineSeparatorColapseContentCloseTabular";
			public const string LineSeparatorColapseOpenTabularSection = "LineSeparatorColapseOpenTabularSection";
			public const string LineSeparatorColapseCloseTabularSection = "LineSeparatorColapseCloseTabularSection";
		}

		/// <summary>
		/// Holds eleven keys. AllowRuntimeColumnSelection and SearchButtonEventName come first,
		/// then pageDefaultOptions, then four view-image pairs: grid, business analysis, layout
		/// content and calendar.
		/// </summary>
		public static class Grid
		{
			public const string AllowRuntimeColumnSelection = "AllowRuntimeColumnSelection";
			public const string SearchButtonEventName = "SearchButtonEventName";
			/// <summary>
			/// The value "pageDefaultOptions" is the only lowercase value in this group.
			/// </summary>
			public const string PageDefaultOptions = "pageDefaultOptions";
			/// <summary>
			/// Each ShowXViewImage key is paired with ShowXViewImageReference, making eight keys
			/// for the four views.
			/// </summary>
			public const string ShowGridViewImage = "ShowGridViewImage";
			public const string ShowGridViewImageReference = "ShowGridViewImageReference";
			public const string ShowBusinessAnalysisViewImage = "ShowBusinessAnalysisViewImage";
			public const string ShowBusinessAnalysisViewImageReference = "ShowBusinessAnalysisViewImageReference";
			public const string ShowLayoutContentViewImage = "ShowLayoutContentViewImage";
			public const string ShowLayoutContentViewImageReference = "ShowLayoutContentViewImageReference";
			public const string ShowCalendarViewImage = "ShowCalendarViewImage";
			public const string ShowCalendarViewImageReference = "ShowCalendarViewImageReference";
		}

		/// <summary>
		/// Holds the seventeen shared keys plus four more, twenty-one in all.
		/// </summary>
		public static class ImportFromCsvAction
		{
			public const string Caption = "Caption";
			public const string Tooltip = "Tooltip";
			public const string Layout = "layout";
			public const string DefaultMode = "DefaultMode";
			public const string Image = "Image";
			public const string ImageReference = "ImageReference";
			public const string DisabledImage = "DisabledImage";
			public const string DisabledImageReference = "DisabledImageReference";
			public const string ImageClass = "ImageClass";
			public const string AlternateText = "AlternateText";
			public const string ButtonClass = "ButtonClass";
			public const string EventKey = "eventKey";
			public const string ShowActionOnlyIfAvailable = "showActionOnlyIfAvailable";
			public const string ShowInExtraSmall = "showInExtraSmall";
			public const string ShowInSmall = "showInSmall";
			public const string ShowInMedium = "showInMedium";
			public const string ShowInLarge = "showInLarge";
			/// <summary>
			/// The value "ImportErrorManagementPolicyTxt" is capitalized. Its text ends in "Txt",
			/// and that suffix is part of the key.
			/// </summary>
			public const string ImportErrorManagementPolicyTxt = "ImportErrorManagementPolicyTxt";
			public const string GeneratedObjectNameFormat = "GeneratedObjectNameFormat";
			/// <summary>
			/// The two preview format keys are distinct strings from GeneratedObjectNameFormat,
			/// although all three end in "ObjectNameFormat".
			/// </summary>
			public const string GeneratedPreviewObjectNameFormat = "GeneratedPreviewObjectNameFormat";
			public const string GeneratedPreviewPanelObjectNameFormat = "GeneratedPreviewPanelObjectNameFormat";
		}

		/// <summary>
		/// Holds nineteen keys, each equal to its field name. ButtonConfirm, ButtonCheck and
		/// ButtonCancel have the same text as keys in TransactionTheme. Page has the same text as
		/// the Page key in the two grid groups.
		/// </summary>
		public static class Labels
		{
			public const string TitleWithFixedData = "TitleWithFixedData";
			public const string FixedDataListItem = "FixedDataListItem";
			public const string GeneralTab = "GeneralTab";
			/// <summary>
			/// Five button keys, then five tooltip keys, built as the button key plus "Tooltip".
			/// For example, "ButtonDelete" pairs with "ButtonDeleteTooltip".
			/// </summary>
			public const string ButtonConfirm = "ButtonConfirm";
			public const string ButtonCheck = "ButtonCheck";
			public const string ButtonCancel = "ButtonCancel";
			public const string ButtonUpdate = "ButtonUpdate";
			public const string ButtonDelete = "ButtonDelete";
			public const string ButtonConfirmTooltip = "ButtonConfirmTooltip";
			public const string ButtonCheckTooltip = "ButtonCheckTooltip";
			public const string ButtonCancelTooltip = "ButtonCancelTooltip";
			public const string ButtonUpdateTooltip = "ButtonUpdateTooltip";
			public const string ButtonDeleteTooltip = "ButtonDeleteTooltip";
			/// <summary>
			/// UseDeprecatedTranslationScheme is a key like the others. Its value is the field
			/// name, and nothing here reads it.
			/// </summary>
			public const string UseDeprecatedTranslationScheme = "UseDeprecatedTranslationScheme";
			/// <summary>
			/// Page, Of and Filters are short keys that collide textually with keys in other
			/// groups, so lookups must rely on the group to tell them apart.
			/// </summary>
			public const string Page = "Page";
			public const string Of = "Of";
			public const string Filters = "Filters";
			public const string HistoryComponentDescription = "HistoryComponentDescription";
			public const string BackToWorkWithCaption = "BackToWorkWithCaption";
		}

		/// <summary>
		/// Holds twenty-eight keys: seven layout kinds, each with a Reference key, then the same
		/// seven again with a "Responsive" prefix. For example, "WorkWithLayout" becomes
		/// "ResponsiveWorkWithLayout", and "GeneralLayoutReference" becomes
		/// "ResponsiveGeneralLayoutReference".
		/// </summary>
		public static class Layout
		{
			public const string WorkWithLayout = "WorkWithLayout";
			public const string WorkWithLayoutReference = "WorkWithLayoutReference";
			public const string WorkWithTwoPaneLayout = "WorkWithTwoPaneLayout";
			public const string WorkWithTwoPaneLayoutReference = "WorkWithTwoPaneLayoutReference";
			public const string SubWorkWithLayout = "SubWorkWithLayout";
			public const string SubWorkWithLayoutReference = "SubWorkWithLayoutReference";
			public const string SubWorkWithTwoPaneLayout = "SubWorkWithTwoPaneLayout";
			public const string SubWorkWithTwoPaneLayoutReference = "SubWorkWithTwoPaneLayoutReference";
			public const string GeneralLayout = "GeneralLayout";
			public const string GeneralLayoutReference = "GeneralLayoutReference";
			public const string EntityManagerLayout = "EntityManagerLayout";
			public const string EntityManagerLayoutReference = "EntityManagerLayoutReference";
			public const string ComponentDefinedEntityManagerLayout = "ComponentDefinedEntityManagerLayout";
			public const string ComponentDefinedEntityManagerLayoutReference = "ComponentDefinedEntityManagerLayoutReference";
			/// <summary>
			/// The responsive half starts here and lists the kinds in the same order as the first
			/// half.
			/// </summary>
			public const string ResponsiveWorkWithLayout = "ResponsiveWorkWithLayout";
			public const string ResponsiveWorkWithLayoutReference = "ResponsiveWorkWithLayoutReference";
			public const string ResponsiveWorkWithTwoPaneLayout = "ResponsiveWorkWithTwoPaneLayout";
			public const string ResponsiveWorkWithTwoPaneLayoutReference = "ResponsiveWorkWithTwoPaneLayoutReference";
			public const string ResponsiveSubWorkWithLayout = "ResponsiveSubWorkWithLayout";
			public const string ResponsiveSubWorkWithLayoutReference = "ResponsiveSubWorkWithLayoutReference";
			public const string ResponsiveSubWorkWithTwoPaneLayout = "ResponsiveSubWorkWithTwoPaneLayout";
			public const string ResponsiveSubWorkWithTwoPaneLayoutReference = "ResponsiveSubWorkWithTwoPaneLayoutReference";
			public const string ResponsiveGeneralLayout = "ResponsiveGeneralLayout";
			public const string ResponsiveGeneralLayoutReference = "ResponsiveGeneralLayoutReference";
			public const string ResponsiveEntityManagerLayout = "ResponsiveEntityManagerLayout";
			public const string ResponsiveEntityManagerLayoutReference = "ResponsiveEntityManagerLayoutReference";
			public const string ResponsiveComponentDefinedEntityManagerLayout = "ResponsiveComponentDefinedEntityManagerLayout";
			public const string ResponsiveComponentDefinedEntityManagerLayoutReference = "ResponsiveComponentDefinedEntityManagerLayoutReference";
		}

		/// <summary>
		/// Holds twelve keys, each equal to its field name. The value "ParalelTransactionComponent"
		/// is spelled exactly as the field name, so a lookup must use that spelling.
		/// </summary>
		public static class Objects
		{
			public const string EntityManager = "EntityManager";
			public const string WorkWith = "WorkWith";
			public const string GeneralComponent = "GeneralComponent";
			public const string ParalelTransactionComponent = "ParalelTransactionComponent";
			public const string SubWorkWith = "SubWorkWith";
			public const string Export = "Export";
			public const string Report = "Report";
			public const string BusinessAnalysisComponent = "BusinessAnalysisComponent";
			public const string SearchViewer = "SearchViewer";
			public const string SearchGetDataProcedure = "SearchGetDataProcedure";
			public const string HistoryComponent = "HistoryComponent";
			/// <summary>
			/// The digits in "Use90TransactionPrefixCompatibility" are part of the key text and are
			/// matched like any other character.
			/// </summary>
			public const string Use90TransactionPrefixCompatibility = "Use90TransactionPrefixCompatibility";
		}

		/// <summary>
		/// Holds one key, "Condition".
		/// </summary>
		public static class PatternCondition
		{
			public const string Condition = "Condition";
		}

		/// <summary>
		/// Holds the seventeen shared keys plus seven report keys, twenty-four in all.
		/// </summary>
		public static class ReportAction
		{
			public const string Caption = "Caption";
			public const string Tooltip = "Tooltip";
			public const string Layout = "layout";
			public const string DefaultMode = "DefaultMode";
			public const string Image = "Image";
			public const string ImageReference = "ImageReference";
			public const string DisabledImage = "DisabledImage";
			public const string DisabledImageReference = "DisabledImageReference";
			public const string ImageClass = "ImageClass";
			public const string AlternateText = "AlternateText";
			public const string ButtonClass = "ButtonClass";
			public const string EventKey = "eventKey";
			public const string ShowActionOnlyIfAvailable = "showActionOnlyIfAvailable";
			public const string ShowInExtraSmall = "showInExtraSmall";
			public const string ShowInSmall = "showInSmall";
			public const string ShowInMedium = "showInMedium";
			public const string ShowInLarge = "showInLarge";
			/// <summary>
			/// "MainProgram" is the same text as the key in ExportAction.
			/// </summary>
			public const string MainProgram = "MainProgram";
			/// <summary>
			/// The value "generateInPopUp" is lowercase. The three PopUp keys after it are
			/// capitalized, so the pop-up family mixes both casings.
			/// </summary>
			public const string GenerateInPopUp = "generateInPopUp";
			public const string PopUpAutoresize = "PopUpAutoresize";
			/// <summary>
			/// The value "PopUpWindowHeight" differs from Transaction's "DefaultPopUpHeight",
			/// because the strings must match in full.
			/// </summary>
			public const string PopUpWindowHeight = "PopUpWindowHeight";
			public const string PopUpWindowWidth = "PopUpWindowWidth";
			/// <summary>
			/// ReportLayout and ReportLayoutReference follow the X and XReference pairing.
			/// </summary>
			public const string ReportLayout = "ReportLayout";
			public const string ReportLayoutReference = "ReportLayoutReference";
		}

		/// <summary>
		/// Holds three keys, formed as EntityManagerDefaultEditMode plus Insert, Update or Delete.
		/// </summary>
		public static class StandardActions
		{
			public const string EntityManagerDefaultEditModeInsert = "EntityManagerDefaultEditModeInsert";
			public const string EntityManagerDefaultEditModeUpdate = "EntityManagerDefaultEditModeUpdate";
			public const string EntityManagerDefaultEditModeDelete = "EntityManagerDefaultEditModeDelete";
		}

		/// <summary>
		/// Holds thirty-nine keys with the same field names and values as WWGrid, in the same
		/// order.
		/// </summary>
		public static class SubWWGrid
		{
			public const string ActionsLayout = "ActionsLayout";
			/// <summary>
			/// CellSpacing, CellPadding, Page, CustomRender, SaveGridState and DisplayPageCount are
			/// capitalized keys.
			/// </summary>
			public const string CellSpacing = "CellSpacing";
			public const string CellPadding = "CellPadding";
			public const string Page = "Page";
			public const string CustomRender = "CustomRender";
			public const string SaveGridState = "SaveGridState";
			public const string DisplayPageCount = "DisplayPageCount";
			/// <summary>
			/// Scroll, Height and Width have lowercase values: "scroll", "height" and "width".
			/// </summary>
			public const string Scroll = "scroll";
			public const string Height = "height";
			public const string Width = "width";
			public const string AutomaticRefresh = "AutomaticRefresh";
			/// <summary>
			/// Four search-button keys come first. Then each paging button (First, Last, Next,
			/// Previous) gets six keys: Caption, Tooltip, Image, ImageReference, DisableImage and
			/// DisableImageReference. That makes 4 + 24 keys.
			/// </summary>
			public const string SearchButtonCaption = "SearchButtonCaption";
			public const string SearchButtonTooltip = "SearchButtonTooltip";
			public const string SearchButtonImage = "SearchButtonImage";
			public const string SearchButtonImageReference = "SearchButtonImageReference";
			public const string FirstButtonCaption = "FirstButtonCaption";
			public const string FirstButtonTooltip = "FirstButtonTooltip";
			public const string FirstButtonImage = "FirstButtonImage";
			public const string FirstButtonImageReference = "FirstButtonImageReference";
			/// <summary>
			/// The value "FirstButtonDisableImage" uses "Disable". It does not match the
			/// "DisabledImage" text of the action groups.
			/// </summary>
			public const string FirstButtonDisableImage = "FirstButtonDisableImage";
			public const string FirstButtonDisableImageReference = "FirstButtonDisableImageReference";
			public const string LastButtonCaption = "LastButtonCaption";
			public const string LastButtonTooltip = "LastButtonTooltip";
			public const string LastButtonImage = "LastButtonImage";
			public const string LastButtonImageReference = "LastButtonImageReference";
			public const string LastButtonDisableImage = "LastButtonDisableImage";
			public const string LastButtonDisableImageReference = "LastButtonDisableImageReference";
			public const string NextButtonCaption = "NextButtonCaption";
			public const string NextButtonTooltip = "NextButtonTooltip";
			public const string NextButtonImage = "NextButtonImage";
			public const string NextButtonImageReference = "NextButtonImageReference";
			public const string NextButtonDisableImage = "NextButtonDisableImage";
			public const string NextButtonDisableImageReference = "NextButtonDisableImageReference";
			public const string PreviousButtonCaption = "PreviousButtonCaption";
			public const string PreviousButtonTooltip = "PreviousButtonTooltip";
			public const string PreviousButtonImage = "PreviousButtonImage";
			public const string PreviousButtonImageReference = "PreviousButtonImageReference";
			public const string PreviousButtonDisableImage = "PreviousButtonDisableImage";
			public const string PreviousButtonDisableImageReference = "PreviousButtonDisableImageReference";
		}

		/// <summary>
		/// Holds the same two layout-object keys as the other five RulesLayout groups.
		/// </summary>
		public static class SubWorkWithRulesLayout
		{
			public const string LayoutObject = "LayoutObject";
			public const string LayoutObjectReference = "LayoutObjectReference";
		}

		/// <summary>
		/// Holds ninety keys, each equal to its field name. WorkWithTheme contains all ninety plus
		/// nineteen for Title and the fixed-data part. Filter keys sit where WorkWithTheme also has
		/// them, and the four-side AttributesSection keys match the other theme groups.
		/// </summary>
		public static class SubWorkWithTheme
		{
			public const string ErrorViewer = "ErrorViewer";
			public const string Button = "Button";
			public const string BigButton = "BigButton";
			public const string BigButtonLength = "BigButtonLength";
			/// <summary>
			/// Inside this group an unqualified Grid names this string const. The nested class
			/// SettingsAttributes.Grid is then reached only through its full name.
			/// </summary>
			public const string Grid = "Grid";
			public const string SearchButton = "SearchButton";
			public const string FirstColumnResizeValue = "FirstColumnResizeValue";
			public const string PageCount = "PageCount";
			public const string OrderCaption = "OrderCaption";
			/// <summary>
			/// FilterAttributeDescription, LeftText and RightText mirror the three-part pattern of
			/// the side keys, with Filter in place of AttributesSection plus side.
			/// </summary>
			public const string FilterAttributeDescription = "FilterAttributeDescription";
			public const string FilterAttributeLeftText = "FilterAttributeLeftText";
			public const string FilterAttributeRightText = "FilterAttributeRightText";
			public const string AttributesSectionBottomDescription = "AttributesSectionBottomDescription";
			public const string AttributesSectionBottomLeftText = "AttributesSectionBottomLeftText";
			public const string AttributesSectionBottomRightText = "AttributesSectionBottomRightText";
			public const string AttributesSectionTopDescription = "AttributesSectionTopDescription";
			public const string AttributesSectionTopLeftText = "AttributesSectionTopLeftText";
			public const string AttributesSectionTopRightText = "AttributesSectionTopRightText";
			public const string AttributesSectionLeftDescription = "AttributesSectionLeftDescription";
			public const string AttributesSectionLeftLeftText = "AttributesSectionLeftLeftText";
			public const string AttributesSectionLeftRightText = "AttributesSectionLeftRightText";
			public const string AttributesSectionRightDescription = "AttributesSectionRightDescription";
			public const string AttributesSectionRightLeftText = "AttributesSectionRightLeftText";
			public const string AttributesSectionRightRightText = "AttributesSectionRightRightText";
			public const string LineSeparatorFilterTitle = "LineSeparatorFilterTitle";
			public const string LineSeparatorAttributesSectionTitle = "LineSeparatorAttributesSectionTitle";
			public const string LineSeparatorColapseOpenFilterTitle = "LineSeparatorColapseOpenFilterTitle";
			public const string LineSeparatorColapseCloseFilterTitle = "LineSeparatorColapseCloseFilterTitle";
			public const string LineSeparatorColapseOpenAttributesSectionTitle = "LineSeparatorColapseOpenAttributesSectionTitle";
			public const string LineSeparatorColapseCloseAttributesSectionTitle = "LineSeparatorColapseCloseAttributesSectionTitle";
			/// <summary>
			/// Inside this group an unqualified Action refers to this const rather than the nested
			/// class SettingsAttributes.Action.
			/// </summary>
			public const string Action = "Action";
			public const string GridAction = "GridAction";
			public const string ActionAttribute = "ActionAttribute";
			/// <summary>
			/// The filter attribute keys come in plain, date and date-time forms, and the grid cell
			/// keys in attribute, image, combo box and check box forms. WorkWithTheme repeats all
			/// of them.
			/// </summary>
			public const string AttributeInFilter = "AttributeInFilter";
			public const string DateAttributeInFilter = "DateAttributeInFilter";
			public const string DateTimeAttributeInFilter = "DateTimeAttributeInFilter";
			public const string OrderByComboBox = "OrderByComboBox";
			public const string AttributeInGrid = "AttributeInGrid";
			public const string ImageInGrid = "ImageInGrid";
			public const string ComboBoxInGrid = "ComboBoxInGrid";
			public const string CheckBoxInGrid = "CheckBoxInGrid";
			public const string AttributesSectionBottomAttribute = "AttributesSectionBottomAttribute";
			public const string AttributesSectionTopAttribute = "AttributesSectionTopAttribute";
			public const string AttributesSectionLeftAttribute = "AttributesSectionLeftAttribute";
			public const string AttributesSectionRightAttribute = "AttributesSectionRightAttribute";
			public const string TableActionsLeft = "TableActionsLeft";
			public const string TableActionsRight = "TableActionsRight";
			public const string TableActionsTop = "TableActionsTop";
			public const string TableActionsBottom = "TableActionsBottom";
			public const string TableActionCombo = "TableActionCombo";
			/// <summary>
			/// TablePagingLeft and TablePagingRight, then the filter containers
			/// TableFilterNoSkipItems, TableFilterContainer and TableFilterTabContainer.
			/// WorkWithTheme holds all five.
			/// </summary>
			public const string TablePagingLeft = "TablePagingLeft";
			public const string TablePagingRight = "TablePagingRight";
			public const string TableFilterNoSkipItems = "TableFilterNoSkipItems";
			public const string TableFilterContainer = "TableFilterContainer";
			public const string TableFilterTabContainer = "TableFilterTabContainer";
			public const string TableFormSectionTopContainer = "TableFormSectionTopContainer";
			public const string TableAttributesSectionTop = "TableAttributesSectionTop";
			public const string TableAttributesSectionTopNoSkipItems = "TableAttributesSectionTopNoSkipItems";
			public const string TableWebComponentTop = "TableWebComponentTop";
			public const string TableFormSectionBottomContainer = "TableFormSectionBottomContainer";
			public const string TableAttributesSectionBottom = "TableAttributesSectionBottom";
			public const string TableAttributesSectionBottomNoSkipItems = "TableAttributesSectionBottomNoSkipItems";
			public const string TableWebComponentBottom = "TableWebComponentBottom";
			public const string TableFormSectionLeftContainer = "TableFormSectionLeftContainer";
			public const string TableAttributesSectionLeft = "TableAttributesSectionLeft";
			public const string TableAttributesSectionLeftNoSkipItems = "TableAttributesSectionLeftNoSkipItems";
			public const string TableWebComponentLeft = "TableWebComponentLeft";
			public const string TableFormSectionRightContainer = "TableFormSectionRightContainer";
			public const string TableAttributesSectionRight = "TableAttributesSectionRight";
			public const string TableAttributesSectionRightNoSkipItems = "TableAttributesSectionRightNoSkipItems";
			public const string TableWebComponentRight = "TableWebComponentRight";
			/// <summary>
			/// FilterGroup is followed by the four side groups, the same set that appears in
			/// EntityManagerTheme, GeneralTheme and WorkWithTheme.
			/// </summary>
			public const string FilterGroup = "FilterGroup";
			public const string AttributesSectionTopGroup = "AttributesSectionTopGroup";
			public const string AttributesSectionBottomGroup = "AttributesSectionBottomGroup";
			public const string AttributesSectionLeftGroup = "AttributesSectionLeftGroup";
			public const string AttributesSectionRightGroup = "AttributesSectionRightGroup";
			/// <summary>
			/// The Filter part uses the same collapse and section key shapes as FixedData in
			/// EntityManagerTheme. For example, "LineSeparatorColapseContentOpenFilter".
			/// </summary>
			public const string LineSeparatorFilterSection = "LineSeparatorFilterSection";
			public const string LineSeparatorAttributesSectionSection = "LineSeparatorAttributesSectionSection";
			public const string LineSeparatorColapseContentOpenFilter = "LineSeparatorColapseContentOpenFilter";
			public const string LineSeparatorColapseContentCloseFilter = "LineSeparatorColapseContentCloseFilter";
			public const string LineSeparatorColapseOpenFilterSection = "LineSeparatorColapseOpenFilterSection";
			public const string LineSeparatorColapseCloseFilterSection = "LineSeparatorColapseCloseFilterSection";
			public const string LineSeparatorColapseContentOpenAttributesSection = "LineSeparatorColapseContentOpenAttributesSection";
			public const string LineSeparatorColapseContentCloseAttributesSection = "LineSeparatorColapseContentCloseAttributesSection";
			public const string LineSeparatorColapseOpenAttributesSectionSection = "LineSeparatorColapseOpenAttributesSectionSection";
			public const string LineSeparatorColapseCloseAttributesSectionSection = "LineSeparatorColapseCloseAttributesSectionSection";
			/// <summary>
			/// GridSection has the same text in WorkWithTheme.
			/// </summary>
			public const string GridSection = "GridSection";
			public const string SectionFilterTabularSectionComponent = "SectionFilterTabularSectionComponent";
			public const string SectionAttributesSectionTabularSectionComponent = "SectionAttributesSectionTabularSectionComponent";
			/// <summary>
			/// RuntimeColumnSelectionButtonTheme closes this group and also closes WorkWithTheme.
			/// </summary>
			public const string RuntimeColumnSelectionButtonTheme = "RuntimeColumnSelectionButtonTheme";
		}

		/// <summary>
		/// Holds the same two layout-object keys as the other five RulesLayout groups.
		/// </summary>
		public static class SubWorkWithTwoPaneRulesLayout
		{
			public const string LayoutObject = "LayoutObject";
			public const string LayoutObjectReference = "LayoutObjectReference";
		}

		/// <summary>
		/// Holds exactly the seventeen shared action keys. TabularUpdateAction, TwoPaneDeleteAction
		/// and TwoPaneUpdateAction hold the identical set, so the four are told apart only by the
		/// group a caller names.
		/// </summary>
		public static class TabularDeleteAction
		{
			public const string Caption = "Caption";
			public const string Tooltip = "Tooltip";
			public const string Layout = "layout";
			public const string DefaultMode = "DefaultMode";
			public const string Image = "Image";
			public const string ImageReference = "ImageReference";
			public const string DisabledImage = "DisabledImage";
			public const string DisabledImageReference = "DisabledImageReference";
			public const string ImageClass = "ImageClass";
			public const string AlternateText = "AlternateText";
			public const string ButtonClass = "ButtonClass";
			public const string EventKey = "eventKey";
			public const string ShowActionOnlyIfAvailable = "showActionOnlyIfAvailable";
			public const string ShowInExtraSmall = "showInExtraSmall";
			public const string ShowInSmall = "showInSmall";
			public const string ShowInMedium = "showInMedium";
			public const string ShowInLarge = "showInLarge";
		}

		/// <summary>
		/// Identical key set to TabularDeleteAction.
		/// </summary>
		public static class TabularUpdateAction
		{
			public const string Caption = "Caption";
			public const string Tooltip = "Tooltip";
			public const string Layout = "layout";
			public const string DefaultMode = "DefaultMode";
			public const string Image = "Image";
			public const string ImageReference = "ImageReference";
			public const string DisabledImage = "DisabledImage";
			public const string DisabledImageReference = "DisabledImageReference";
			public const string ImageClass = "ImageClass";
			public const string AlternateText = "AlternateText";
			public const string ButtonClass = "ButtonClass";
			public const string EventKey = "eventKey";
			public const string ShowActionOnlyIfAvailable = "showActionOnlyIfAvailable";
			public const string ShowInExtraSmall = "showInExtraSmall";
			public const string ShowInSmall = "showInSmall";
			public const string ShowInMedium = "showInMedium";
			public const string ShowInLarge = "showInLarge";
		}

		/// <summary>
		/// Holds nineteen keys, each valued as its field name.
		/// </summary>
		public static class Template
		{
			public const string WorkWithIsMain = "WorkWithIsMain";
			public const string IncludeWorkWithInMenu = "IncludeWorkWithInMenu";
			public const string TabsForParallelTransactions = "TabsForParallelTransactions";
			/// <summary>
			/// MaxRelatedComponents is only the key text. This class stores no limit or count.
			/// </summary>
			public const string MaxRelatedComponents = "MaxRelatedComponents";
			public const string UseSessionStack = "UseSessionStack";
			public const string EntityManagerDescription = "EntityManagerDescription";
			public const string DisableAllAutolinks = "DisableAllAutolinks";
			public const string LoadActivityListGroupMaintenanceActions = "LoadActivityListGroupMaintenanceActions";
			public const string IgnoreStandardActivityType = "IgnoreStandardActivityType";
			public const string IgnorePgmName = "IgnorePgmName";
			public const string SetAuthorizationToWebComponents = "SetAuthorizationToWebComponents";
			/// <summary>
			/// ExportUserActivityType and ReportUserActivityType differ only in their first word.
			/// Each is a full, separate key.
			/// </summary>
			public const string ExportUserActivityType = "ExportUserActivityType";
			public const string ReportUserActivityType = "ReportUserActivityType";
			public const string OnlyIncludeCustomActivities = "OnlyIncludeCustomActivities";
			public const string SetAllowNonStandardFunctions = "SetAllowNonStandardFunctions";
			public const string BackToWorkWithEnabled = "BackToWorkWithEnabled";
			public const string ComponentsUIGeneration = "ComponentsUIGeneration";
			public const string ComponentsDistributionDefault = "ComponentsDistributionDefault";
			public const string GenerateHistoryComponent = "GenerateHistoryComponent";
		}

		/// <summary>
		/// Holds thirty-nine keys, eight of them lowercase: enableUniversalSearch, searchable, the
		/// three after-actions and the last three. The rest equal their field names.
		/// </summary>
		public static class Transaction
		{
			public const string EnableUniversalSearch = "enableUniversalSearch";
			public const string Searchable = "searchable";
			public const string UpdateTransaction = "UpdateTransaction";
			/// <summary>
			/// The values "afterInsertAction", "afterUpdateAction" and "afterDeleteAction" are
			/// lowercase. The matching message keys further down are capitalized, for example
			/// "AfterInsertMessage". Casing differs within the same after-insert family.
			/// </summary>
			public const string AfterInsertAction = "afterInsertAction";
			public const string AfterUpdateAction = "afterUpdateAction";
			public const string AfterDeleteAction = "afterDeleteAction";
			public const string ForceNextTabOnParalelTransaction = "ForceNextTabOnParalelTransaction";
			public const string AllowNextTabOnUpdate = "AllowNextTabOnUpdate";
			/// <summary>
			/// The Generate keys from GenerateSlotsForFK to GenerateAfterTrnMessages are all
			/// capitalized, with values equal to their names. Acronyms such as "FK", "BC" and "Trn"
			/// stay as they are written.
			/// </summary>
			public const string GenerateSlotsForFK = "GenerateSlotsForFK";
			public const string GenerateFixedSlotForParm = "GenerateFixedSlotForParm";
			public const string GenerateFixedSlotForKey = "GenerateFixedSlotForKey";
			public const string GenerateFixedSlotForCancelEvent = "GenerateFixedSlotForCancelEvent";
			public const string GenerateGetContextForBC = "GenerateGetContextForBC";
			public const string GenerateCheckButton = "GenerateCheckButton";
			public const string GenerateGxRemoveVariableInWebForm = "GenerateGxRemoveVariableInWebForm";
			public const string CheckSecurityInBC = "CheckSecurityInBC";
			public const string NotAuthorizedInBCErrorMessage = "NotAuthorizedInBCErrorMessage";
			public const string GenerateAfterTrnMessages = "GenerateAfterTrnMessages";
			public const string AfterInsertMessage = "AfterInsertMessage";
			public const string AfterUpdateMessage = "AfterUpdateMessage";
			public const string AfterDeleteMessage = "AfterDeleteMessage";
			/// <summary>
			/// DefaultEditMode comes first, then four default titles (display, insert, update,
			/// delete) and three pop-up defaults. The pop-up keys do not share text with
			/// ReportAction's PopUpWindow keys.
			/// </summary>
			public const string DefaultEditMode = "DefaultEditMode";
			public const string DefaultDisplayTitle = "DefaultDisplayTitle";
			public const string DefaultInsertTitle = "DefaultInsertTitle";
			public const string DefaultUpdateTitle = "DefaultUpdateTitle";
			public const string DefaultDeleteTitle = "DefaultDeleteTitle";
			public const string DefaultPopUpAutoresize = "DefaultPopUpAutoresize";
			public const string DefaultPopUpWidth = "DefaultPopUpWidth";
			public const string DefaultPopUpHeight = "DefaultPopUpHeight";
			public const string IncludeMoreInformationAction = "IncludeMoreInformationAction";
			public const string MoreInformationActionCaption = "MoreInformationActionCaption";
			public const string NoItemSelectedDefaultCaption = "NoItemSelectedDefaultCaption";
			public const string DisplayActionInPopUp = "DisplayActionInPopUp";
			public const string UseComponentInDisplayAction = "UseComponentInDisplayAction";
			public const string GenerateErrorViewerClassRules = "GenerateErrorViewerClassRules";
			public const string GeneratePromptRules = "GeneratePromptRules";
			/// <summary>
			/// The last three keys are lowercase: allowEventSubscription, allowUserComments and
			/// hideCancelButtonInDisplayMode.
			/// </summary>
			public const string AllowEventSubscription = "allowEventSubscription";
			public const string AllowUserComments = "allowUserComments";
			public const string HideCancelButtonInDisplayMode = "hideCancelButtonInDisplayMode";
		}

		/// <summary>
		/// Holds thirty-eight keys, each equal to its field name, with no side or part families. It
		/// ends with four Section keys and four level section keys.
		/// </summary>
		public static class TransactionTheme
		{
			public const string ErrorViewer = "ErrorViewer";
			public const string Button = "Button";
			/// <summary>
			/// ButtonConfirm, ButtonCheck and ButtonCancel have the same text as keys in Labels.
			/// Which group a caller names decides how a key is read.
			/// </summary>
			public const string ButtonConfirm = "ButtonConfirm";
			public const string ButtonCheck = "ButtonCheck";
			public const string ButtonCancel = "ButtonCancel";
			public const string BigButton = "BigButton";
			public const string BigButtonLength = "BigButtonLength";
			public const string Grid = "Grid";
			public const string FreeStyleGrid = "FreeStyleGrid";
			public const string TabularAttributeDescription = "TabularAttributeDescription";
			public const string SummaryAttributeDescription = "SummaryAttributeDescription";
			public const string FreeStyleAttributeDescription = "FreeStyleAttributeDescription";
			/// <summary>
			/// "LevelFreeStyleHaderTitle" and "LevelGridHeaderTitle" are matched exactly as
			/// written. Both start with "Level".
			/// </summary>
			public const string LevelFreeStyleHaderTitle = "LevelFreeStyleHaderTitle";
			public const string LevelGridHeaderTitle = "LevelGridHeaderTitle";
			public const string Action = "Action";
			public const string Attribute = "Attribute";
			public const string CheckBox = "CheckBox";
			public const string DateAttribute = "DateAttribute";
			public const string DateTimeAttribute = "DateTimeAttribute";
			public const string AttributeInGrid = "AttributeInGrid";
			public const string ComboBoxInGrid = "ComboBoxInGrid";
			public const string CheckBoxInGrid = "CheckBoxInGrid";
			public const string CheckBoxGxRemoveVariable = "CheckBoxGxRemoveVariable";
			public const string SummaryAttribute = "SummaryAttribute";
			public const string TableAttributeContainer = "TableAttributeContainer";
			public const string TableSummaryAttributeContainer = "TableSummaryAttributeContainer";
			public const string TableDataAreaContainer = "TableDataAreaContainer";
			public const string TableDataAreaContent = "TableDataAreaContent";
			public const string TableActionsBottom = "TableActionsBottom";
			public const string TableFreeStyleGridContainer = "TableFreeStyleGridContainer";
			/// <summary>
			/// SectionTrnMain, SectionErrorViewer, SectionDataAreaContainer and
			/// SectionActionsBottom, followed by header and content section keys for grid levels
			/// and free-style levels.
			/// </summary>
			public const string SectionTrnMain = "SectionTrnMain";
			public const string SectionErrorViewer = "SectionErrorViewer";
			public const string SectionDataAreaContainer = "SectionDataAreaContainer";
			public const string SectionActionsBottom = "SectionActionsBottom";
			public const string GridLevelHeaderSection = "GridLevelHeaderSection";
			public const string GridLevelContentSection = "GridLevelContentSection";
			public const string FreeStyleLevelHeaderSection = "FreeStyleLevelHeaderSection";
			public const string FreeStyleLevelContentSection = "FreeStyleLevelContentSection";
		}

		/// <summary>
		/// Holds exactly the seventeen shared action keys, identical to TabularDeleteAction.
		/// </summary>
		public static class TwoPaneDeleteAction
		{
			public const string Caption = "Caption";
			public const string Tooltip = "Tooltip";
			public const string Layout = "layout";
			public const string DefaultMode = "DefaultMode";
			public const string Image = "Image";
			public const string ImageReference = "ImageReference";
			public const string DisabledImage = "DisabledImage";
			public const string DisabledImageReference = "DisabledImageReference";
			public const string ImageClass = "ImageClass";
			public const string AlternateText = "AlternateText";
			public const string ButtonClass = "ButtonClass";
			public const string EventKey = "eventKey";
			public const string ShowActionOnlyIfAvailable = "showActionOnlyIfAvailable";
			public const string ShowInExtraSmall = "showInExtraSmall";
			public const string ShowInSmall = "showInSmall";
			public const string ShowInMedium = "showInMedium";
			public const string ShowInLarge = "showInLarge";
		}

		/// <summary>
		/// Holds exactly the seventeen shared action keys, identical to TwoPaneDeleteAction.
		/// </summary>
		public static class TwoPaneUpdateAction
		{
			public const string Caption = "Caption";
			public const string Tooltip = "Tooltip";
			public const string Layout = "layout";
			public const string DefaultMode = "DefaultMode";
			public const string Image = "Image";
			public const string ImageReference = "ImageReference";
			public const string DisabledImage = "DisabledImage";
			public const string DisabledImageReference = "DisabledImageReference";
			public const string ImageClass = "ImageClass";
			public const string AlternateText = "AlternateText";
			public const string ButtonClass = "ButtonClass";
			public const string EventKey = "eventKey";
			public const string ShowActionOnlyIfAvailable = "showActionOnlyIfAvailable";
			public const string ShowInExtraSmall = "showInExtraSmall";
			public const string ShowInSmall = "showInSmall";
			public const string ShowInMedium = "showInMedium";
			public const string ShowInLarge = "showInLarge";
		}

		/// <summary>
		/// Holds one key, "Name", capitalized. It is a different string from
		/// AutomaticRuleTemplate's "name".
		/// </summary>
		public static class VariablesTransformation
		{
			public const string Name = "Name";
		}

		/// <summary>
		/// Holds the same thirty-nine keys as SubWWGrid, with the same lowercase scroll, height and
		/// width values and the same DisableImage spelling.
		/// </summary>
		public static class WWGrid
		{
			public const string ActionsLayout = "ActionsLayout";
			public const string CellSpacing = "CellSpacing";
			public const string CellPadding = "CellPadding";
			public const string Page = "Page";
			public const string CustomRender = "CustomRender";
			public const string SaveGridState = "SaveGridState";
			public const string DisplayPageCount = "DisplayPageCount";
			/// <summary>
			/// Lowercase values, as in SubWWGrid.
			/// </summary>
			public const string Scroll = "scroll";
			public const string Height = "height";
			public const string Width = "width";
			public const string AutomaticRefresh = "AutomaticRefresh";
			public const string SearchButtonCaption = "SearchButtonCaption";
			public const string SearchButtonTooltip = "SearchButtonTooltip";
			public const string SearchButtonImage = "SearchButtonImage";
			public const string SearchButtonImageReference = "SearchButtonImageReference";
			public const string FirstButtonCaption = "FirstButtonCaption";
			public const string FirstButtonTooltip = "FirstButtonTooltip";
			public const string FirstButtonImage = "FirstButtonImage";
			public const string FirstButtonImageReference = "FirstButtonImageReference";
			public const string FirstButtonDisableImage = "FirstButtonDisableImage";
			public const string FirstButtonDisableImageReference = "FirstButtonDisableImageReference";
			public const string LastButtonCaption = "LastButtonCaption";
			public const string LastButtonTooltip = "LastButtonTooltip";
			public const string LastButtonImage = "LastButtonImage";
			public const string LastButtonImageReference = "LastButtonImageReference";
			public const string LastButtonDisableImage = "LastButtonDisableImage";
			public const string LastButtonDisableImageReference = "LastButtonDisableImageReference";
			public const string NextButtonCaption = "NextButtonCaption";
			public const string NextButtonTooltip = "NextButtonTooltip";
			public const string NextButtonImage = "NextButtonImage";
			public const string NextButtonImageReference = "NextButtonImageReference";
			public const string NextButtonDisableImage = "NextButtonDisableImage";
			public const string NextButtonDisableImageReference = "NextButtonDisableImageReference";
			public const string PreviousButtonCaption = "PreviousButtonCaption";
			public const string PreviousButtonTooltip = "PreviousButtonTooltip";
			public const string PreviousButtonImage = "PreviousButtonImage";
			public const string PreviousButtonImageReference = "PreviousButtonImageReference";
			public const string PreviousButtonDisableImage = "PreviousButtonDisableImage";
			public const string PreviousButtonDisableImageReference = "PreviousButtonDisableImageReference";
		}

		/// <summary>
		/// Holds three keys: Tag, TagId and HTMLReplaceCode. The last keeps its uppercase "HTML" in
		/// the value.
		/// </summary>
		public static class WebFormTransformation
		{
			public const string Tag = "Tag";
			public const string TagId = "TagId";
			public const string HTMLReplaceCode = "HTMLReplaceCode";
		}

		/// <summary>
		/// Holds the same two layout-object keys as the other five RulesLayout groups.
		/// </summary>
		public static class WorkWithRulesLayout
		{
			public const string LayoutObject = "LayoutObject";
			public const string LayoutObjectReference = "LayoutObjectReference";
		}

		/// <summary>
		/// The largest group, with one hundred nine keys. It holds the ninety of SubWorkWithTheme
		/// plus nineteen for Title and the fixed-data part. It is the only theme group with both a
		/// Filter part and a FixedData part, so every part-based key shape in this class appears
		/// here.
		/// </summary>
		public static class WorkWithTheme
		{
			public const string ErrorViewer = "ErrorViewer";
			public const string Button = "Button";
			public const string BigButton = "BigButton";
			public const string BigButtonLength = "BigButtonLength";
			public const string Grid = "Grid";
			public const string SearchButton = "SearchButton";
			public const string FirstColumnResizeValue = "FirstColumnResizeValue";
			/// <summary>
			/// Title has the same text as EntityManagerTheme.Title.
			/// </summary>
			public const string Title = "Title";
			public const string PageCount = "PageCount";
			public const string OrderCaption = "OrderCaption";
			/// <summary>
			/// The FixedDataBottom triple also appears in EntityManagerTheme.
			/// </summary>
			public const string FixedDataBottomDescription = "FixedDataBottomDescription";
			public const string FixedDataBottomLeftText = "FixedDataBottomLeftText";
			public const string FixedDataBottomRightText = "FixedDataBottomRightText";
			public const string FilterAttributeDescription = "FilterAttributeDescription";
			public const string FilterAttributeLeftText = "FilterAttributeLeftText";
			public const string FilterAttributeRightText = "FilterAttributeRightText";
			public const string AttributesSectionBottomDescription = "AttributesSectionBottomDescription";
			public const string AttributesSectionBottomLeftText = "AttributesSectionBottomLeftText";
			public const string AttributesSectionBottomRightText = "AttributesSectionBottomRightText";
			public const string AttributesSectionTopDescription = "AttributesSectionTopDescription";
			public const string AttributesSectionTopLeftText = "AttributesSectionTopLeftText";
			public const string AttributesSectionTopRightText = "AttributesSectionTopRightText";
			public const string AttributesSectionLeftDescription = "AttributesSectionLeftDescription";
			public const string AttributesSectionLeftLeftText = "AttributesSectionLeftLeftText";
			public const string AttributesSectionLeftRightText = "AttributesSectionLeftRightText";
			public const string AttributesSectionRightDescription = "AttributesSectionRightDescription";
			public const string AttributesSectionRightLeftText = "AttributesSectionRightLeftText";
			public const string AttributesSectionRightRightText = "AttributesSectionRightRightText";
			/// <summary>
			/// The title keys cover three parts (Filter, FixedData and AttributesSection), each
			/// with an open and close collapse variant, making nine title keys.
			/// </summary>
			public const string LineSeparatorFilterTitle = "LineSeparatorFilterTitle";
			public const string LineSeparatorFixedDataTitle = "LineSeparatorFixedDataTitle";
			public const string LineSeparatorAttributesSectionTitle = "LineSeparatorAttributesSectionTitle";
			public const string LineSeparatorColapseOpenFixedDataTitle = "LineSeparatorColapseOpenFixedDataTitle";
			public const string LineSeparatorColapseCloseFixedDataTitle = "LineSeparatorColapseCloseFixedDataTitle";
			public const string LineSeparatorColapseOpenFilterTitle = "LineSeparatorColapseOpenFilterTitle";
			public const string LineSeparatorColapseCloseFilterTitle = "LineSeparatorColapseCloseFilterTitle";
			public const string LineSeparatorColapseOpenAttributesSectionTitle = "LineSeparatorColapseOpenAttributesSectionTitle";
			public const string LineSeparatorColapseCloseAttributesSectionTitle = "LineSeparatorColapseCloseAttributesSectionTitle";
			public const string Action = "Action";
			public const string GridAction = "GridAction";
			public const string ActionAttribute = "ActionAttribute";
			public const string AttributeInFixedData = "AttributeInFixedData";
			public const string AttributeInBottomFixedData = "AttributeInBottomFixedData";
			public const string AttributeInFilter = "AttributeInFilter";
			public const string DateAttributeInFilter = "DateAttributeInFilter";
			public const string DateTimeAttributeInFilter = "DateTimeAttributeInFilter";
			public const string OrderByComboBox = "OrderByComboBox";
			public const string AttributeInGrid = "AttributeInGrid";
			public const string ImageInGrid = "ImageInGrid";
			public const string ComboBoxInGrid = "ComboBoxInGrid";
			public const string CheckBoxInGrid = "CheckBoxInGrid";
			public const string AttributesSectionBottomAttribute = "AttributesSectionBottomAttribute";
			public const string AttributesSectionTopAttribute = "AttributesSectionTopAttribute";
			public const string AttributesSectionLeftAttribute = "AttributesSectionLeftAttribute";
			public const string AttributesSectionRightAttribute = "AttributesSectionRightAttribute";
			public const string TableFirstRowFixedData = "TableFirstRowFixedData";
			public const string TableBottomFixedData = "TableBottomFixedData";
			public const string TableFixedDataNoSkipItems = "TableFixedDataNoSkipItems";
			public const string TableActionsLeft = "TableActionsLeft";
			public const string TableActionsRight = "TableActionsRight";
			public const string TableActionsTop = "TableActionsTop";
			public const string TableActionsBottom = "TableActionsBottom";
			public const string TableActionCombo = "TableActionCombo";
			public const string TablePagingLeft = "TablePagingLeft";
			public const string TablePagingRight = "TablePagingRight";
			public const string TableFilterNoSkipItems = "TableFilterNoSkipItems";
			public const string TableFilterContainer = "TableFilterContainer";
			public const string TableFilterTabContainer = "TableFilterTabContainer";
			public const string TableFormSectionTopContainer = "TableFormSectionTopContainer";
			public const string TableAttributesSectionTop = "TableAttributesSectionTop";
			public const string TableAttributesSectionTopNoSkipItems = "TableAttributesSectionTopNoSkipItems";
			public const string TableWebComponentTop = "TableWebComponentTop";
			public const string TableFormSectionBottomContainer = "TableFormSectionBottomContainer";
			public const string TableAttributesSectionBottom = "TableAttributesSectionBottom";
			public const string TableAttributesSectionBottomNoSkipItems = "TableAttributesSectionBottomNoSkipItems";
			public const string TableWebComponentBottom = "TableWebComponentBottom";
			public const string TableFormSectionLeftContainer = "TableFormSectionLeftContainer";
			public const string TableAttributesSectionLeft = "TableAttributesSectionLeft";
			public const string TableAttributesSectionLeftNoSkipItems = "TableAttributesSectionLeftNoSkipItems";
			public const string TableWebComponentLeft = "TableWebComponentLeft";
			public const string TableFormSectionRightContainer = "TableFormSectionRightContainer";
			public const string TableAttributesSectionRight = "TableAttributesSectionRight";
			public const string TableAttributesSectionRightNoSkipItems = "TableAttributesSectionRightNoSkipItems";
			public const string TableWebComponentRight = "TableWebComponentRight";
			public const string FilterGroup = "FilterGroup";
			public const string FixedDataGroup = "FixedDataGroup";
			public const string AttributesSectionTopGroup = "AttributesSectionTopGroup";
			public const string AttributesSectionBottomGroup = "AttributesSectionBottomGroup";
			public const string AttributesSectionLeftGroup = "AttributesSectionLeftGroup";
			public const string AttributesSectionRightGroup = "AttributesSectionRightGroup";
			/// <summary>
			/// The section and collapse keys repeat the same shapes for FixedData, Filter and
			/// AttributesSection, followed by one tabular section key for each part.
			/// </summary>
			public const string LineSeparatorFixedDataSection = "LineSeparatorFixedDataSection";
			public const string LineSeparatorFilterSection = "LineSeparatorFilterSection";
			public const string LineSeparatorAttributesSectionSection = "LineSeparatorAttributesSectionSection";
			public const string LineSeparatorColapseContentOpenFixedData = "LineSeparatorColapseContentOpenFixedData";
			public const string LineSeparatorColapseContentCloseFixedData = "LineSeparatorColapseContentCloseFixedData";
			public const string LineSeparatorColapseOpenFixedDataSection = "LineSeparatorColapseOpenFixedDataSection";
			public const string LineSeparatorColapseCloseFixedDataSection = "LineSeparatorColapseCloseFixedDataSection";
			public const string LineSeparatorColapseContentOpenFilter = "LineSeparatorColapseContentOpenFilter";
			public const string LineSeparatorColapseContentCloseFilter = "LineSeparatorColapseContentCloseFilter";
			public const string LineSeparatorColapseOpenFilterSection = "LineSeparatorColapseOpenFilterSection";
			public const string LineSeparatorColapseCloseFilterSection = "LineSeparatorColapseCloseFilterSection";
			public const string LineSeparatorColapseContentOpenAttributesSection = "LineSeparatorColapseContentOpenAttributesSection";
			public const string LineSeparatorColapseContentCloseAttributesSection = "LineSeparatorColapseContentCloseAttributesSection";
			public const string LineSeparatorColapseOpenAttributesSectionSection = "LineSeparatorColapseOpenAttributesSectionSection";
			public const string LineSeparatorColapseCloseAttributesSectionSection = "LineSeparatorColapseCloseAttributesSectionSection";
			public const string GridSection = "GridSection";
			public const string SectionFixedDataTabularSectionComponent = "SectionFixedDataTabularSectionComponent";
			public const string SectionFilterTabularSectionComponent = "SectionFilterTabularSectionComponent";
			public const string SectionAttributesSectionTabularSectionComponent = "SectionAttributesSectionTabularSectionComponent";
			public const string RuntimeColumnSelectionButtonTheme = "RuntimeColumnSelectionButtonTheme";
		}

		/// <summary>
		/// Holds the same two layout-object keys as the other five RulesLayout groups.
		/// </summary>
		public static class WorkWithTwoPaneRulesLayout
		{
			public const string LayoutObject = "LayoutObject";
			public const string LayoutObjectReference = "LayoutObjectReference";
		}
	}
}
