/*
 * Groups string constants under static classes nested inside SettingsAttributes, and each nested
 * class is named after a SettingsElements entry. Every member is const, so its value is fixed at
 * compile time in each caller, and nothing here holds state. Most values equal their field names,
 * but several start with a lower-case letter. Any ordinal comparison against those must use the
 * lower-case text exactly as written here. Many keys come in families that differ by one word: a
 * Reference suffix, a screen size, a side of the layout, or an open and close state.
 */
namespace GarmeLin.RaltaVio
{	
	/// <summary>
	/// Holds a single constant outside SettingsAttributes; its value equals its field name.
	/// </summary>
	public static class RaltaVioCustomType
	{
		public const string ResponsiveSizes = "ResponsiveSizes";
	}

	public static class SettingsAttributes
	{
		/// <summary>
		/// Sixteen keys. Image and DisabledImage each have a companion key with the suffix
		/// Reference, and the two in each pair are distinct strings.
		/// </summary>
		public static class Action
		{
			public const string Caption = "Caption";
			public const string Tooltip = "Tooltip";
			public const string DefaultMode = "DefaultMode";
			/// <summary>
			/// Value is lower case while the field name is capitalised, so an ordinal match against
			/// "Layout" would not find it.
			/// </summary>
			public const string Layout = "layout";
			public const string Image = "Image";
			public const string ImageReference = "ImageReference";
			public const string DisabledImage = "DisabledImage";
			public const string DisabledImageReference = "DisabledImageReference";
			public const string ImageClass = "ImageClass";
			public const string AlternateText = "AlternateText";
			public const string ButtonClass = "ButtonClass";
			/// <summary>
			/// This key and the four ShowIn keys below begin with a lower-case letter, unlike most
			/// of the keys in this class.
			/// </summary>
			public const string ShowActionOnlyIfAvailable = "showActionOnlyIfAvailable";
			/// <summary>
			/// One of four size keys, from extra small through large; each size has its own key, so
			/// no key covers more than one size.
			/// </summary>
			public const string ShowInExtraSmall = "showInExtraSmall";
			public const string ShowInSmall = "showInSmall";
			public const string ShowInMedium = "showInMedium";
			public const string ShowInLarge = "showInLarge";
		}

		/// <summary>
		/// Holds only one key.
		/// </summary>
		public static class Config
		{
			public const string Validate = "Validate";
		}

		/// <summary>
		/// Three keys, each equal to its field name.
		/// </summary>
		public static class Template
		{
			public const string PromptIsMain = "PromptIsMain";
			public const string PromptDescription = "PromptDescription";
			public const string DisablePromptEncryption = "DisablePromptEncryption";
		}

		public static class Transaction
		{
			/// <summary>
			/// Value starts with a lower-case letter, unlike the nested class name Transaction.
			/// </summary>
			public const string AfterInsertAction = "afterInsertAction";
		}

		public static class Objects
		{
			/// <summary>
			/// Same value as SettingsChildren.Theme.Prompt, though the two are declared in
			/// different classes.
			/// </summary>
			public const string Prompt = "Prompt";
		}

		/// <summary>
		/// The largest group in this file, laid out in blocks: titles and captions, filter and
		/// attributes-section texts, separator titles, actions, attribute styles, table layouts,
		/// groups, separator sections, the grid, tabular section components and one
		/// column-selection key.
		/// </summary>
		public static class PromptTheme
		{
			public const string ErrorViewer = "ErrorViewer";
			public const string Button = "Button";
			public const string BigButton = "BigButton";
			/// <summary>
			/// A separate key from BigButton; the two strings differ only by the suffix Length.
			/// </summary>
			public const string BigButtonLength = "BigButtonLength";
			public const string Grid = "Grid";
			public const string SearchButton = "SearchButton";
			public const string FirstColumnResizeValue = "FirstColumnResizeValue";
			public const string Title = "Title";

			public const string PageCount = "PageCount";
			public const string OrderCaption = "OrderCaption";
			public const string FixedDataBottomDescription = "FixedDataBottomDescription";

			public const string FilterAttributeDescription = "FilterAttributeDescription";
			public const string FilterAttributeLeftText = "FilterAttributeLeftText";
			public const string FilterAttributeRightText = "FilterAttributeRightText";

			public const string AttributesSectionBottomDescription = "AttributesSectionBottomDescription";
			public const string AttributesSectionBottomLeftText = "AttributesSectionBottomLeftText";
			public const string AttributesSectionBottomRightText = "AttributesSectionBottomRightText";

			/// <summary>
			/// Mirrors the three Bottom keys above, with Top in place of Bottom.
			/// </summary>
			public const string AttributesSectionTopDescription = "AttributesSectionTopDescription";
			public const string AttributesSectionTopLeftText = "AttributesSectionTopLeftText";
			public const string AttributesSectionTopRightText = "AttributesSectionTopRightText";

			/// <summary>
			/// Three plain separator titles for fixed data, filter and attributes section, followed
			/// by an open and a close title for each of those three, making nine keys.
			/// </summary>
			public const string LineSeparatorFilterTitle = "LineSeparatorFilterTitle";
			public const string LineSeparatorFixedDataTitle = "LineSeparatorFixedDataTitle";
			public const string LineSeparatorAttributesSectionTitle = "LineSeparatorAttributesSectionTitle";
			/// <summary>
			/// Spelling in the value matches the field name exactly; a lookup must use this text as
			/// written.
			/// </summary>
			public const string LineSeparatorColapseOpenFixedDataTitle = "LineSeparatorColapseOpenFixedDataTitle";
			public const string LineSeparatorColapseCloseFixedDataTitle = "LineSeparatorColapseCloseFixedDataTitle";
			public const string LineSeparatorColapseOpenFilterTitle = "LineSeparatorColapseOpenFilterTitle";
			public const string LineSeparatorColapseCloseFilterTitle = "LineSeparatorColapseCloseFilterTitle";
			public const string LineSeparatorColapseOpenAttributesSectionTitle = "LineSeparatorColapseOpenAttributesSectionTitle";
			public const string LineSeparatorColapseCloseAttributesSectionTitle = "LineSeparatorColapseCloseAttributesSectionTitle";

			public const string Action = "Action";
			public const string GridAction = "GridAction";

			/// <summary>
			/// The date and date-time filter keys are distinct from AttributeInFilter, so each
			/// filter style is looked up under its own string.
			/// </summary>
			public const string AttributeInFixedData = "AttributeInFixedData";
			public const string AttributeInBottomFixedData = "AttributeInBottomFixedData";
			public const string AttributeInFilter = "AttributeInFilter";
			public const string DateAttributeInFilter = "DateAttributeInFilter";
			public const string DateTimeAttributeInFilter = "DateTimeAttributeInFilter";
			public const string OrderByComboBox = "OrderByComboBox";
			public const string ActionAttribute = "ActionAttribute";
			public const string AttributeInGrid = "AttributeInGrid";
			public const string ComboBoxInGrid = "ComboBoxInGrid";
			public const string CheckBoxInGrid = "CheckBoxInGrid";
			public const string AttributesSectionBottomAttribute = "AttributesSectionBottomAttribute";
			public const string AttributesSectionTopAttribute = "AttributesSectionTopAttribute";

			/// <summary>
			/// The later part of this block covers four sides, Top, Bottom, Left and Right. Each
			/// side has four keys: a form-section container, an attributes section, its NoSkipItems
			/// variant and a web component.
			/// </summary>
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
			/// <summary>
			/// Start of the Top side: container, attributes section, NoSkipItems variant, web
			/// component.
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
			/// Four group keys: filter, fixed data, and the top and bottom attributes sections.
			/// </summary>
			public const string FilterGroup = "FilterGroup";
			public const string FixedDataGroup = "FixedDataGroup";
			public const string AttributesSectionTopGroup = "AttributesSectionTopGroup";
			public const string AttributesSectionBottomGroup = "AttributesSectionBottomGroup";

			/// <summary>
			/// One separator-section key for each of fixed data, filter and attributes section.
			/// </summary>
			public const string LineSeparatorFixedDataSection = "LineSeparatorFixedDataSection";
			public const string LineSeparatorFilterSection = "LineSeparatorFilterSection";
			public const string LineSeparatorAttributesSectionSection = "LineSeparatorAttributesSectionSection";

			/// <summary>
			/// For each of fixed data, filter and attributes section, in that order, there are four
			/// keys: content open, content close, open section and close section. That makes twelve
			/// keys.
			/// </summary>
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

			/// <summary>
			/// One tabular-section key for each of the same three areas used by the separator keys
			/// above.
			/// </summary>
			public const string SectionFixedDataTabularSectionComponent = "SectionFixedDataTabularSectionComponent";
			public const string SectionFilterTabularSectionComponent = "SectionFilterTabularSectionComponent";
			public const string SectionAttributesSectionTabularSectionComponent = "SectionAttributesSectionTabularSectionComponent";

			public const string RuntimeColumnSelectionButtonTheme = "RuntimeColumnSelectionButtonTheme";
		}

		/// <summary>
		/// Three keys, including Page and Of, which are separate strings from the same names in
		/// PromptGrid.
		/// </summary>
		public static class Labels
		{
			/// <summary>
			/// Flag key; the value equals its field name.
			/// </summary>
			public const string UseDeprecatedTranslationScheme = "UseDeprecatedTranslationScheme";
			public const string Page = "Page";
			public const string Of = "Of";
		}

		public static class Grid
		{
			public const string AllowRuntimeColumnSelection = "AllowRuntimeColumnSelection";
			/// <summary>
			/// Value begins with a lower-case letter, so a match against "PageDefaultOptions" would
			/// miss it.
			/// </summary>
			public const string PageDefaultOptions = "pageDefaultOptions";
		}

		/// <summary>
		/// The settings keys come first, followed by one block per button. The search button has
		/// four keys: caption, tooltip, image and image reference. The First, Last, Next and
		/// Previous buttons each have six, adding a disable image and its reference.
		/// </summary>
		public static class PromptGrid
		{
			public const string ActionsLayout = "ActionsLayout";
			public const string CellSpacing = "CellSpacing";
			public const string CellPadding = "CellPadding";
			/// <summary>
			/// Same value as Labels.Page but a separate constant.
			/// </summary>
			public const string Page = "Page";
			public const string CustomRender = "CustomRender";
			public const string SaveGridState = "SaveGridState";
			public const string DisplayPageCount = "DisplayPageCount";
			/// <summary>
			/// Scroll, Height and Width are all lower case, unlike the other keys in this class.
			/// </summary>
			public const string Scroll = "scroll";
			public const string Height = "height";
			public const string Width = "width";
			public const string AutomaticRefresh = "AutomaticRefresh";

			public const string SearchButtonCaption = "SearchButtonCaption";
			public const string SearchButtonTooltip = "SearchButtonTooltip";
			public const string SearchButtonImage = "SearchButtonImage";
			public const string SearchButtonImageReference = "SearchButtonImageReference";

			/// <summary>
			/// First button: caption, tooltip, image and its reference, then disable image and its
			/// reference. The Last, Next and Previous blocks repeat this order.
			/// </summary>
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
		/// Five keys. Type and LoadProcedure each have a Reference companion.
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
		/// Two layout keys, each with a Reference companion; the responsive pair is separate from
		/// the plain pair.
		/// </summary>
		public static class Layout
		{
			public const string PromptLayout = "PromptLayout";
			public const string PromptLayoutReference = "PromptLayoutReference";
			public const string ResponsivePromptLayout = "ResponsivePromptLayout";
			/// <summary>
			/// Same value as the SettingsChildren.Layout.PromptLayout text with the Responsive
			/// prefix and Reference suffix added, so it is a distinct key.
			/// </summary>
			public const string ResponsivePromptLayoutReference = "ResponsivePromptLayoutReference";		
		}

		public static class PromptRulesLayout
		{
			/// <summary>
			/// The object key and its Reference companion are distinct strings.
			/// </summary>
			public const string LayoutObject = "LayoutObject";
			public const string LayoutObjectReference = "LayoutObjectReference";
		}

		public static class CodeTransformation
		{
			/// <summary>
			/// Two keys; both values equal their field names.
			/// </summary>
			public const string Slot = "Slot";
			public const string ApplyParts = "ApplyParts";
		}

		public static class VariablesTransformation
		{
			public const string Name = "Name";
		}

		/// <summary>
		/// Three keys, each equal to its field name.
		/// </summary>
		public static class WebFormTransformation
		{
			public const string Tag = "Tag";
			public const string TagId = "TagId";
			public const string HTMLReplaceCode = "HTMLReplaceCode";
		}

		public static class ConditionOp
		{
			/// <summary>
			/// The only key in ConditionOp; PatternCondition below likewise holds one key.
			/// </summary>
			public const string Operator = "Operator";
		}

		public static class PatternCondition
		{
			public const string Condition = "Condition";
		}
	}
}
