/*
 * Holds the settings of a "SubWorkWithTheme" element, mostly style class names plus two integers.
 * Each setting is kept as a value together with a flag that records whether it still holds its
 * default. Initialize puts built-in defaults in place. LoadFrom fills every value and flag from a
 * PatternInstanceElement, and SaveTo clears such an element and then writes back, through
 * SaveAttribute, only the values whose flag is false and which are not null. The public setters
 * clear the matching flag, and that is how edits, and every value copied by Clone, become explicit
 * on the next save. Parent links the object to a SettingsThemeElement, through which Settings is
 * reached, and GetElement resolves only the empty path, to this object.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.SettingInterfaces;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Represents a SubWorkWithTheme element.
	/// </summary>
	public class SettingsSubWorkWithThemeElement : IGarroTixSettingsElement,
												   IActionsTheme, 
												   IGridObjectTheme, 
												   IGridTheme, 
												   ISettingsThemeElement, 
												   IComponentTheme, 
												   IButtonTheme,
												   IImageTheme, 
												   IErrorViewerTheme,
												   IFormSectionTheme,
												   IActionGroupTheme,
												   ISearchButtonTheme
    {
		/// <summary>
		/// Name of the element.
		/// </summary>
		protected string m_ElementName;
		/// <summary>
		/// From here down, each setting is a value field directly followed by its m_Is...Default
		/// flag. The pair moves together everywhere: Initialize sets the value and true, LoadFrom
		/// copies both from the element, a public setter stores the value and false, and
		/// SaveAttribute reads both to decide whether the value is written.
		/// </summary>
		private string m_ErrorViewer;
		/// <summary>
		/// While true, SaveTo leaves the "ErrorViewer" attribute out, so whoever reads the element
		/// next gets whatever default the element itself defines rather than the string held here.
		/// </summary>
		private bool m_IsErrorViewerDefault;
 		/// <summary>
 		/// Button and BigButton are independent pairs even though Initialize gives both the same
 		/// class name; changing one through its setter leaves the other's value and flag alone.
 		/// </summary>
 		private string m_Button;
		private bool m_IsButtonDefault;
		private string m_BigButton;
		private bool m_IsBigButtonDefault;
		/// <summary>
		/// One of only two int fields. SaveAttribute receives it boxed as an Object, and a boxed
		/// int is never null, so for this pair the flag alone decides whether anything is written;
		/// a value of 0 is saved like any other.
		/// </summary>
		private int m_BigButtonLength;
		private bool m_IsBigButtonLengthDefault;
		/// <summary>
		/// Starts as an empty string, not null. Once Grid is set, even back to "", the flag is
		/// false and SaveAttribute writes the empty string, because its check rejects only null.
		/// </summary>
		private string m_Grid;
		private bool m_IsGridDefault;
		/// <summary>
		/// SearchButton follows the same empty-string rule as Grid: its empty default is skipped on
		/// save only while the flag stays true.
		/// </summary>
		private string m_SearchButton;
		private bool m_IsSearchButtonDefault;
		/// <summary>
		/// The second int field, handled like BigButtonLength; Initialize gives it 50, and LoadFrom
		/// replaces it with the element's int value under the key "FirstColumnResizeValue".
		/// </summary>
		private int m_FirstColumnResizeValue;
		private bool m_IsFirstColumnResizeValueDefault;
		/// <summary>
		/// PageCount and OrderCaption default to text-block class names; each has its own flag, so
		/// one can be saved explicitly while the other is left implied.
		/// </summary>
		private string m_PageCount;
		private bool m_IsPageCountDefault;
		private string m_OrderCaption;
		private bool m_IsOrderCaptionDefault;
		/// <summary>
		/// The three filter text fields (description, left text, right text) all start empty; each
		/// side of the attributes sections below repeats the same three fields with its own flags.
		/// </summary>
		private string m_FilterAttributeDescription;
		private bool m_IsFilterAttributeDescriptionDefault;
		private string m_FilterAttributeLeftText;
		private bool m_IsFilterAttributeLeftTextDefault;
		private string m_FilterAttributeRightText;
		private bool m_IsFilterAttributeRightTextDefault;
		/// <summary>
		/// Bottom, top, left and right each carry a Description, LeftText and RightText pair,
		/// twelve pairs in all, listed in that same side order here, in Initialize, LoadFrom,
		/// SaveTo and Clone.
		/// </summary>
		private string m_AttributesSectionBottomDescription;
		private bool m_IsAttributesSectionBottomDescriptionDefault;
		private string m_AttributesSectionBottomLeftText;
		private bool m_IsAttributesSectionBottomLeftTextDefault;
		private string m_AttributesSectionBottomRightText;
		private bool m_IsAttributesSectionBottomRightTextDefault;
		private string m_AttributesSectionTopDescription;
		private bool m_IsAttributesSectionTopDescriptionDefault;
		private string m_AttributesSectionTopLeftText;
		private bool m_IsAttributesSectionTopLeftTextDefault;
		private string m_AttributesSectionTopRightText;
		private bool m_IsAttributesSectionTopRightTextDefault;
		private string m_AttributesSectionLeftDescription;
		private bool m_IsAttributesSectionLeftDescriptionDefault;
		private string m_AttributesSectionLeftLeftText;
		private bool m_IsAttributesSectionLeftLeftTextDefault;
		private string m_AttributesSectionLeftRightText;
		private bool m_IsAttributesSectionLeftRightTextDefault;
		private string m_AttributesSectionRightDescription;
		private bool m_IsAttributesSectionRightDescriptionDefault;
		private string m_AttributesSectionRightLeftText;
		private bool m_IsAttributesSectionRightLeftTextDefault;
		private string m_AttributesSectionRightRightText;
		private bool m_IsAttributesSectionRightRightTextDefault;
		/// <summary>
		/// The separator title fields come in two kinds: plain titles for the filter and attributes
		/// sections, then collapsible titles split into open and close variants.
		/// </summary>
		private string m_LineSeparatorFilterTitle;
		private bool m_IsLineSeparatorFilterTitleDefault;
		private string m_LineSeparatorAttributesSectionTitle;
		private bool m_IsLineSeparatorAttributesSectionTitleDefault;
		/// <summary>
		/// Open and close titles are separate pairs, so the closed state can get its own class
		/// without touching the open one; SaveTo writes whichever of the two has a false flag.
		/// </summary>
		private string m_LineSeparatorColapseOpenFilterTitle;
		private bool m_IsLineSeparatorColapseOpenFilterTitleDefault;
		private string m_LineSeparatorColapseCloseFilterTitle;
		private bool m_IsLineSeparatorColapseCloseFilterTitleDefault;
		private string m_LineSeparatorColapseOpenAttributesSectionTitle;
		private bool m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault;
		private string m_LineSeparatorColapseCloseAttributesSectionTitle;
		private bool m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault;
		/// <summary>
		/// Action and GridAction start from the same image class name but are read and saved under
		/// separate keys, "Action" and "GridAction".
		/// </summary>
		private string m_Action;
		private bool m_IsActionDefault;
		private string m_GridAction;
		private bool m_IsGridActionDefault;
		/// <summary>
		/// ActionAttribute has a different default class from the two action fields above it and
		/// its own key.
		/// </summary>
		private string m_ActionAttribute;
		private bool m_IsActionAttributeDefault;
		/// <summary>
		/// Filter attributes are split into a general pair, then date and date-time pairs, each
		/// with its own default class and its own key.
		/// </summary>
		private string m_AttributeInFilter;
		private bool m_IsAttributeInFilterDefault;
		private string m_DateAttributeInFilter;
		private bool m_IsDateAttributeInFilterDefault;
		private string m_DateTimeAttributeInFilter;
		private bool m_IsDateTimeAttributeInFilterDefault;
		/// <summary>
		/// OrderByComboBox has its own default class, separate from the grid combo box field
		/// further down.
		/// </summary>
		private string m_OrderByComboBox;
		private bool m_IsOrderByComboBoxDefault;
		/// <summary>
		/// The four grid fields (attribute, image, combo box, check box) each hold one class name
		/// with its own flag and key.
		/// </summary>
		private string m_AttributeInGrid;
		private bool m_IsAttributeInGridDefault;
		private string m_ImageInGrid;
		private bool m_IsImageInGridDefault;
		private string m_ComboBoxInGrid;
		private bool m_IsComboBoxInGridDefault;
		private string m_CheckBoxInGrid;
		private bool m_IsCheckBoxInGridDefault;
		/// <summary>
		/// The bottom side's attribute default differs from top, left and right, which share one
		/// class name; each side still keeps its own pair.
		/// </summary>
		private string m_AttributesSectionBottomAttribute;
		private bool m_IsAttributesSectionBottomAttributeDefault;
		private string m_AttributesSectionTopAttribute;
		private bool m_IsAttributesSectionTopAttributeDefault;
		private string m_AttributesSectionLeftAttribute;
		private bool m_IsAttributesSectionLeftAttributeDefault;
		private string m_AttributesSectionRightAttribute;
		private bool m_IsAttributesSectionRightAttributeDefault;
		/// <summary>
		/// Action tables exist for four sides plus a combo variant; all five start from the same
		/// class name, yet each is saved under its own key.
		/// </summary>
		private string m_TableActionsLeft;
		private bool m_IsTableActionsLeftDefault;
		private string m_TableActionsRight;
		private bool m_IsTableActionsRightDefault;
		private string m_TableActionsTop;
		private bool m_IsTableActionsTopDefault;
		private string m_TableActionsBottom;
		private bool m_IsTableActionsBottomDefault;
		private string m_TableActionCombo;
		private bool m_IsTableActionComboDefault;
		/// <summary>
		/// Both paging tables start as empty strings, so the empty-string save rule described for
		/// Grid applies to them as well.
		/// </summary>
		private string m_TablePagingLeft;
		private bool m_IsTablePagingLeftDefault;
		private string m_TablePagingRight;
		private bool m_IsTablePagingRightDefault;
		/// <summary>
		/// The filter tables are a no-skip table, a container and a tab container; the container
		/// and tab container share a default class name.
		/// </summary>
		private string m_TableFilterNoSkipItems;
		private bool m_IsTableFilterNoSkipItemsDefault;
		private string m_TableFilterContainer;
		private bool m_IsTableFilterContainerDefault;
		private string m_TableFilterTabContainer;
		private bool m_IsTableFilterTabContainerDefault;
		/// <summary>
		/// From here each side (top, bottom, left, right) has four table pairs in the same order:
		/// form-section container, attributes-section table, no-skip table and web-component table,
		/// sixteen pairs in all.
		/// </summary>
		private string m_TableFormSectionTopContainer;
		private bool m_IsTableFormSectionTopContainerDefault;
		private string m_TableAttributesSectionTop;
		private bool m_IsTableAttributesSectionTopDefault;
		private string m_TableAttributesSectionTopNoSkipItems;
		private bool m_IsTableAttributesSectionTopNoSkipItemsDefault;
		/// <summary>
		/// Each side's web-component table starts with the same class name as that side's
		/// form-section container, yet the two are saved under different keys.
		/// </summary>
		private string m_TableWebComponentTop;
		private bool m_IsTableWebComponentTopDefault;
		private string m_TableFormSectionBottomContainer;
		private bool m_IsTableFormSectionBottomContainerDefault;
		/// <summary>
		/// Only the bottom side's attributes-section table has a different default; top, left and
		/// right share one.
		/// </summary>
		private string m_TableAttributesSectionBottom;
		private bool m_IsTableAttributesSectionBottomDefault;
		private string m_TableAttributesSectionBottomNoSkipItems;
		private bool m_IsTableAttributesSectionBottomNoSkipItemsDefault;
		private string m_TableWebComponentBottom;
		private bool m_IsTableWebComponentBottomDefault;
		private string m_TableFormSectionLeftContainer;
		private bool m_IsTableFormSectionLeftContainerDefault;
		private string m_TableAttributesSectionLeft;
		private bool m_IsTableAttributesSectionLeftDefault;
		private string m_TableAttributesSectionLeftNoSkipItems;
		private bool m_IsTableAttributesSectionLeftNoSkipItemsDefault;
		private string m_TableWebComponentLeft;
		private bool m_IsTableWebComponentLeftDefault;
		private string m_TableFormSectionRightContainer;
		private bool m_IsTableFormSectionRightContainerDefault;
		private string m_TableAttributesSectionRight;
		private bool m_IsTableAttributesSectionRightDefault;
		private string m_TableAttributesSectionRightNoSkipItems;
		private bool m_IsTableAttributesSectionRightNoSkipItemsDefault;
		private string m_TableWebComponentRight;
		private bool m_IsTableWebComponentRightDefault;
		/// <summary>
		/// Group class names: one for the filter and one for each attributes-section side; the four
		/// side groups share a default.
		/// </summary>
		private string m_FilterGroup;
		private bool m_IsFilterGroupDefault;
		private string m_AttributesSectionTopGroup;
		private bool m_IsAttributesSectionTopGroupDefault;
		private string m_AttributesSectionBottomGroup;
		private bool m_IsAttributesSectionBottomGroupDefault;
		private string m_AttributesSectionLeftGroup;
		private bool m_IsAttributesSectionLeftGroupDefault;
		private string m_AttributesSectionRightGroup;
		private bool m_IsAttributesSectionRightGroupDefault;
		/// <summary>
		/// Line-separator section fields: plain sections for the filter and attributes section,
		/// then collapsible content and header sections, each split into open and close.
		/// </summary>
		private string m_LineSeparatorFilterSection;
		private bool m_IsLineSeparatorFilterSectionDefault;
		private string m_LineSeparatorAttributesSectionSection;
		private bool m_IsLineSeparatorAttributesSectionSectionDefault;
		/// <summary>
		/// Collapsible content uses different defaults for open and closed: closed content gets its
		/// own class, while open content shares its default with the tabular-section fields near
		/// the end.
		/// </summary>
		private string m_LineSeparatorColapseContentOpenFilter;
		private bool m_IsLineSeparatorColapseContentOpenFilterDefault;
		private string m_LineSeparatorColapseContentCloseFilter;
		private bool m_IsLineSeparatorColapseContentCloseFilterDefault;
		/// <summary>
		/// Header sections for the collapsible filter have distinct open and close defaults, unlike
		/// the open and close titles above, which share one.
		/// </summary>
		private string m_LineSeparatorColapseOpenFilterSection;
		private bool m_IsLineSeparatorColapseOpenFilterSectionDefault;
		private string m_LineSeparatorColapseCloseFilterSection;
		private bool m_IsLineSeparatorColapseCloseFilterSectionDefault;
		/// <summary>
		/// The attributes-section collapsible fields mirror the filter ones above, pair for pair,
		/// with the same open and close split.
		/// </summary>
		private string m_LineSeparatorColapseContentOpenAttributesSection;
		private bool m_IsLineSeparatorColapseContentOpenAttributesSectionDefault;
		private string m_LineSeparatorColapseContentCloseAttributesSection;
		private bool m_IsLineSeparatorColapseContentCloseAttributesSectionDefault;
		private string m_LineSeparatorColapseOpenAttributesSectionSection;
		private bool m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault;
		private string m_LineSeparatorColapseCloseAttributesSectionSection;
		private bool m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault;
		/// <summary>
		/// GridSection stands alone, with no side or open and close variants.
		/// </summary>
		private string m_GridSection;
		private bool m_IsGridSectionDefault;
		/// <summary>
		/// The two tabular-section component fields share a default with the open collapsible
		/// content fields, but each is saved under its own key.
		/// </summary>
		private string m_SectionFilterTabularSectionComponent;
		private bool m_IsSectionFilterTabularSectionComponentDefault;
		private string m_SectionAttributesSectionTabularSectionComponent;
		private bool m_IsSectionAttributesSectionTabularSectionComponentDefault;
		/// <summary>
		/// The last setting pair; it is read, written and copied last in LoadFrom, SaveTo and
		/// Clone.
		/// </summary>
		private string m_RuntimeColumnSelectionButtonTheme;
		private bool m_IsRuntimeColumnSelectionButtonThemeDefault;

        /// <summary>
        /// The owning theme element. Initialize, LoadFrom and Clone never assign it, so a loaded or
        /// cloned object stays unattached until the Parent setter is called from this assembly.
        /// </summary>
        private SettingsThemeElement m_Parent;
        /// <summary>
        /// Null on a new or cloned object. Initialize does not reset it, so it keeps the path of
        /// the last element handled even after a reset.
        /// </summary>
        private string m_InternalPath;

        /// <summary>
        /// Starts with every value at its default, so a fresh object saves as an empty element.
        /// </summary>
        public SettingsSubWorkWithThemeElement()
        {
            // Because Clone uses an object initializer, its property assignments run after this
            // call, on top of the defaults Initialize has just set.
            Initialize();
        }

        /// <summary>
        /// Puts every value back to its built-in default and marks each as default. Both the
        /// constructor and LoadFrom call it, so a new or reloaded object never carries stale
        /// values. Several settings share one default name, for example the four action tables all
        /// use "Table_ActionsContainer".
        /// </summary>
        public void Initialize()
        {
			// Placeholder name until LoadFrom supplies the real one.
			m_ElementName = "<Unknown>";
			// Every value is set here together with its flag set to true. Adding a setting means
			// adding a pair here and matching lines in LoadFrom, SaveTo and Clone; leaving one out
			// makes that setting behave differently from the rest on load, save or copy.
			m_ErrorViewer = "ErrorViewer";
			m_IsErrorViewerDefault = true;
			m_Button = "Button_Standard";
			m_IsButtonDefault = true;
			m_BigButton = "Button_Standard";
			m_IsBigButtonDefault = true;
			// The two integer settings default to 12 and 50; every other setting is a style-class
			// name.
			m_BigButtonLength = 12;
			m_IsBigButtonLengthDefault = true;
			// An empty string is a real default here, not an unset marker. SaveAttribute still
			// skips it while it is marked default.
			m_Grid = "";
			m_IsGridDefault = true;
			m_SearchButton = "";
			m_IsSearchButtonDefault = true;
			m_FirstColumnResizeValue = 50;
			m_IsFirstColumnResizeValueDefault = true;
			// Neither of these two text-block defaults is shared with any other setting.
			m_PageCount = "TextBlock_Page";
			m_IsPageCountDefault = true;
			m_OrderCaption = "TextBlock_OrderBy";
			m_IsOrderCaptionDefault = true;
			// All filter and attributes-section text fields start as "", so a freshly constructed
			// object returns an empty string, not null, from each of these getters.
			m_FilterAttributeDescription = "";
			m_IsFilterAttributeDescriptionDefault = true;
			m_FilterAttributeLeftText = "";
			m_IsFilterAttributeLeftTextDefault = true;
			m_FilterAttributeRightText = "";
			m_IsFilterAttributeRightTextDefault = true;
			m_AttributesSectionBottomDescription = "";
			m_IsAttributesSectionBottomDescriptionDefault = true;
			m_AttributesSectionBottomLeftText = "";
			m_IsAttributesSectionBottomLeftTextDefault = true;
			m_AttributesSectionBottomRightText = "";
			m_IsAttributesSectionBottomRightTextDefault = true;
			m_AttributesSectionTopDescription = "";
			m_IsAttributesSectionTopDescriptionDefault = true;
			m_AttributesSectionTopLeftText = "";
			m_IsAttributesSectionTopLeftTextDefault = true;
			m_AttributesSectionTopRightText = "";
			m_IsAttributesSectionTopRightTextDefault = true;
			m_AttributesSectionLeftDescription = "";
			m_IsAttributesSectionLeftDescriptionDefault = true;
			m_AttributesSectionLeftLeftText = "";
			m_IsAttributesSectionLeftLeftTextDefault = true;
			m_AttributesSectionLeftRightText = "";
			m_IsAttributesSectionLeftRightTextDefault = true;
			m_AttributesSectionRightDescription = "";
			m_IsAttributesSectionRightDescriptionDefault = true;
			m_AttributesSectionRightLeftText = "";
			m_IsAttributesSectionRightLeftTextDefault = true;
			m_AttributesSectionRightRightText = "";
			m_IsAttributesSectionRightRightTextDefault = true;
			// The plain separator titles each have their own default; only the collapsible titles
			// below share one between open and close.
			m_LineSeparatorFilterTitle = "TextBlock_LineSeparatorFilter";
			m_IsLineSeparatorFilterTitleDefault = true;
			m_LineSeparatorAttributesSectionTitle = "TextBlock_LineSeparatorAttributesSection";
			m_IsLineSeparatorAttributesSectionTitleDefault = true;
			m_LineSeparatorColapseOpenFilterTitle = "TextBlock_LineSeparatorFilterColapse";
			m_IsLineSeparatorColapseOpenFilterTitleDefault = true;
			// Open and close titles share one default class; only the section classes further down
			// differ between open and closed.
			m_LineSeparatorColapseCloseFilterTitle = "TextBlock_LineSeparatorFilterColapse";
			m_IsLineSeparatorColapseCloseFilterTitleDefault = true;
			m_LineSeparatorColapseOpenAttributesSectionTitle = "TextBlock_LineSeparatorAttributesSectionColapse";
			m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault = true;
			m_LineSeparatorColapseCloseAttributesSectionTitle = "TextBlock_LineSeparatorAttributesSectionColapse";
			m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault = true;
			m_Action = "Image_Action";
			m_IsActionDefault = true;
			m_GridAction = "Image_Action";
			m_IsGridActionDefault = true;
			m_ActionAttribute = "Attribute_Action";
			m_IsActionAttributeDefault = true;
			// The three filter attribute classes differ only in suffix; LoadFrom replaces each
			// from its own key.
			m_AttributeInFilter = "Attribute_Filter";
			m_IsAttributeInFilterDefault = true;
			m_DateAttributeInFilter = "Attribute_FilterDate";
			m_IsDateAttributeInFilterDefault = true;
			m_DateTimeAttributeInFilter = "Attribute_FilterDateTime";
			m_IsDateTimeAttributeInFilterDefault = true;
			m_OrderByComboBox = "Attribute_Combo_OrderBy";
			m_IsOrderByComboBoxDefault = true;
			m_AttributeInGrid = "Attribute_Grid";
			m_IsAttributeInGridDefault = true;
			m_ImageInGrid = "Attribute_Image_Grid";
			m_IsImageInGridDefault = true;
			m_ComboBoxInGrid = "ComboAttributeInGrid";
			m_IsComboBoxInGridDefault = true;
			m_CheckBoxInGrid = "CheckBoxInGrid";
			m_IsCheckBoxInGridDefault = true;
			m_AttributesSectionBottomAttribute = "Attribute_Box";
			m_IsAttributesSectionBottomAttributeDefault = true;
			m_AttributesSectionTopAttribute = "Attribute_FormSection";
			m_IsAttributesSectionTopAttributeDefault = true;
			m_AttributesSectionLeftAttribute = "Attribute_FormSection";
			m_IsAttributesSectionLeftAttributeDefault = true;
			m_AttributesSectionRightAttribute = "Attribute_FormSection";
			m_IsAttributesSectionRightAttributeDefault = true;
			m_TableActionsLeft = "Table_ActionsContainer";
			m_IsTableActionsLeftDefault = true;
			m_TableActionsRight = "Table_ActionsContainer";
			m_IsTableActionsRightDefault = true;
			m_TableActionsTop = "Table_ActionsContainer";
			m_IsTableActionsTopDefault = true;
			m_TableActionsBottom = "Table_ActionsContainer";
			m_IsTableActionsBottomDefault = true;
			// TableActionCombo also starts at "Table_ActionsContainer", so five settings share
			// that default, not only the four side action tables.
			m_TableActionCombo = "Table_ActionsContainer";
			m_IsTableActionComboDefault = true;
			m_TablePagingLeft = "";
			m_IsTablePagingLeftDefault = true;
			m_TablePagingRight = "";
			m_IsTablePagingRightDefault = true;
			// The no-skip filter table has its own default, while the container and tab container
			// below share "FilterContainerTable".
			m_TableFilterNoSkipItems = "Table_NoSkipFilters";
			m_IsTableFilterNoSkipItemsDefault = true;
			m_TableFilterContainer = "FilterContainerTable";
			m_IsTableFilterContainerDefault = true;
			m_TableFilterTabContainer = "FilterContainerTable";
			m_IsTableFilterTabContainerDefault = true;
			// For the top side the form-section container and web-component table share a default,
			// while the attributes table uses "StandardTable"; left and right follow the same
			// pattern.
			m_TableFormSectionTopContainer = "Table_FormSectionContainer";
			m_IsTableFormSectionTopContainerDefault = true;
			m_TableAttributesSectionTop = "StandardTable";
			m_IsTableAttributesSectionTopDefault = true;
			m_TableAttributesSectionTopNoSkipItems = "Table_NoSkipItems";
			m_IsTableAttributesSectionTopNoSkipItemsDefault = true;
			m_TableWebComponentTop = "Table_FormSectionContainer";
			m_IsTableWebComponentTopDefault = true;
			m_TableFormSectionBottomContainer = "Table_FormSectionContainer";
			m_IsTableFormSectionBottomContainerDefault = true;
			// Bottom is the one side whose attributes table starts at "Table_Summary" rather than
			// "StandardTable".
			m_TableAttributesSectionBottom = "Table_Summary";
			m_IsTableAttributesSectionBottomDefault = true;
			m_TableAttributesSectionBottomNoSkipItems = "Table_NoSkipItems";
			m_IsTableAttributesSectionBottomNoSkipItemsDefault = true;
			m_TableWebComponentBottom = "Table_FormSectionContainer";
			m_IsTableWebComponentBottomDefault = true;
			m_TableFormSectionLeftContainer = "Table_FormSectionContainer";
			m_IsTableFormSectionLeftContainerDefault = true;
			m_TableAttributesSectionLeft = "StandardTable";
			m_IsTableAttributesSectionLeftDefault = true;
			m_TableAttributesSectionLeftNoSkipItems = "Table_NoSkipItems";
			m_IsTableAttributesSectionLeftNoSkipItemsDefault = true;
			m_TableWebComponentLeft = "Table_FormSectionContainer";
			m_IsTableWebComponentLeftDefault = true;
			m_TableFormSectionRightContainer = "Table_FormSectionContainer";
			m_IsTableFormSectionRightContainerDefault = true;
			m_TableAttributesSectionRight = "StandardTable";
			m_IsTableAttributesSectionRightDefault = true;
			m_TableAttributesSectionRightNoSkipItems = "Table_NoSkipItems";
			m_IsTableAttributesSectionRightNoSkipItemsDefault = true;
			m_TableWebComponentRight = "Table_FormSectionContainer";
			m_IsTableWebComponentRightDefault = true;
			// The filter group has its own default; the four side groups below all start at
			// "Group_FormSection".
			m_FilterGroup = "Group_Filter";
			m_IsFilterGroupDefault = true;
			m_AttributesSectionTopGroup = "Group_FormSection";
			m_IsAttributesSectionTopGroupDefault = true;
			m_AttributesSectionBottomGroup = "Group_FormSection";
			m_IsAttributesSectionBottomGroupDefault = true;
			m_AttributesSectionLeftGroup = "Group_FormSection";
			m_IsAttributesSectionLeftGroupDefault = true;
			m_AttributesSectionRightGroup = "Group_FormSection";
			m_IsAttributesSectionRightGroupDefault = true;
			m_LineSeparatorFilterSection = "Section_LineSeparatorFilter";
			m_IsLineSeparatorFilterSectionDefault = true;
			m_LineSeparatorAttributesSectionSection = "Section_LineSeparatorAttributesSection";
			m_IsLineSeparatorAttributesSectionSectionDefault = true;
			// Open collapsible content starts with the same class as the two tabular-section
			// fields at the end of this method.
			m_LineSeparatorColapseContentOpenFilter = "Section_TabularSectionComponent";
			m_IsLineSeparatorColapseContentOpenFilterDefault = true;
			// Closed collapsible content defaults to a different class than open content
			// ("Section_TabularSectionComponent").
			m_LineSeparatorColapseContentCloseFilter = "Section_Basic_DisplayNone";
			m_IsLineSeparatorColapseContentCloseFilterDefault = true;
			// The collapsible filter header sections end in Open and Close, so open and closed
			// headers get different classes by default.
			m_LineSeparatorColapseOpenFilterSection = "Section_LineSeparatorFilterColapseOpen";
			m_IsLineSeparatorColapseOpenFilterSectionDefault = true;
			m_LineSeparatorColapseCloseFilterSection = "Section_LineSeparatorFilterColapseClose";
			m_IsLineSeparatorColapseCloseFilterSectionDefault = true;
			m_LineSeparatorColapseContentOpenAttributesSection = "Section_TabularSectionComponent";
			m_IsLineSeparatorColapseContentOpenAttributesSectionDefault = true;
			m_LineSeparatorColapseContentCloseAttributesSection = "Section_Basic_DisplayNone";
			m_IsLineSeparatorColapseContentCloseAttributesSectionDefault = true;
			m_LineSeparatorColapseOpenAttributesSectionSection = "Section_LineSeparatorAttributesSectionColapseOpen";
			m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault = true;
			m_LineSeparatorColapseCloseAttributesSectionSection = "Section_LineSeparatorAttributesSectionColapseClose";
			m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault = true;
			m_GridSection = "Section_Grid";
			m_IsGridSectionDefault = true;
			m_SectionFilterTabularSectionComponent = "Section_TabularSectionComponent";
			m_IsSectionFilterTabularSectionComponentDefault = true;
			m_SectionAttributesSectionTabularSectionComponent = "Section_TabularSectionComponent";
			m_IsSectionAttributesSectionTabularSectionComponentDefault = true;
			// Last pair reset; after this line no value or flag from earlier use remains, apart
			// from Parent and InternalPath, which Initialize does not touch.
			m_RuntimeColumnSelectionButtonTheme = "K2BActionGridImage";
			m_IsRuntimeColumnSelectionButtonThemeDefault = true;
        }

        /// <summary>
        /// Reaches the settings through the parent. Reading it before Parent is assigned throws,
        /// because the null parent is dereferenced.
        /// </summary>
        public GarroTixSettings Settings
        {
            // Nothing is cached; each read goes to the parent again, so attaching the object to
            // another parent changes what Settings returns on the next read.
            get
            {
                // The cast assumes the parent implements IGarroTixSettingsElement, which
                // the explicit Parent property below relies on as well.
                return ((IGarroTixSettingsElement)Parent).Settings;
            }
        }
		
        /// <summary>
        /// The explicit interface property below returns this same value converted to
        /// IGarroTixSettingsElement, which requires SettingsThemeElement to implement that
        /// interface.
        /// </summary>
        public SettingsThemeElement Parent
        {
            get
            {
                // Returns the stored reference unchanged, null included.
                return m_Parent;
            }
            // Only code in this assembly can attach the element to a parent.
            internal set
            {
                // Only stores the reference; it does not register this object with the parent or
                // check for an earlier parent, so the last assignment wins.
                m_Parent = value;
            }
        }
        #region IParentable Members

        /// <summary>
        /// The interface view returns the same parent as the typed property.
        /// </summary>
        IGarroTixSettingsElement IGarroTixSettingsElement.Parent
        {
            get
            {
                return Parent;
            }
        }

        #endregion

		/// <summary>
		/// Read-only outside LoadFrom and Initialize.
		/// </summary>
		internal string ElementName
		{
			// SaveTo never writes this name into the element, so the element keeps its own name
			// across a save.
			get
			{
				return m_ElementName;
			}
		}
		
		public  string ErrorViewer
        {
            // Getters return the stored value whether or not it is marked default, so a caller
            // cannot tell from here whether the value will be written on save.
            get
            {
                return m_ErrorViewer;
            }
            // Every setter clears its is-default flag, even when the value equals the default.
            // After that, SaveTo writes the value explicitly.
            set
            {
                m_ErrorViewer = value;
                m_IsErrorViewerDefault = false;
            }
        }

		public  string Button
        {
            get
            {
                return m_Button;
            }
            set
            {
                // A null is stored as given and clears the flag. Reading Button afterwards returns
                // null, while a SaveTo followed by LoadFrom returns whatever the element supplies
                // for an attribute it was never given.
                m_Button = value;
                m_IsButtonDefault = false;
            }
        }

		public  string BigButton
        {
            get
            {
                return m_BigButton;
            }
            set
            {
                m_BigButton = value;
                m_IsBigButtonDefault = false;
            }
        }

		public  int BigButtonLength
        {
            get
            {
                return m_BigButtonLength;
            }
            set
            {
                // No range check; any int is stored and saved as given.
                m_BigButtonLength = value;
                m_IsBigButtonLengthDefault = false;
            }
        }

		public  string Grid
        {
            get
            {
                return m_Grid;
            }
            set
            {
                // Setting Grid to "" looks like no change, since the default is also "", but it
                // clears the flag and makes SaveTo write the empty string.
                m_Grid = value;
                m_IsGridDefault = false;
            }
        }

		public  string SearchButton
        {
            get
            {
                return m_SearchButton;
            }
            set
            {
                m_SearchButton = value;
                m_IsSearchButtonDefault = false;
            }
        }

		public  int FirstColumnResizeValue
        {
            get
            {
                return m_FirstColumnResizeValue;
            }
            set
            {
                // No range check; any int is stored and saved as given.
                m_FirstColumnResizeValue = value;
                m_IsFirstColumnResizeValueDefault = false;
            }
        }

		public  string PageCount
        {
            get
            {
                return m_PageCount;
            }
            set
            {
                m_PageCount = value;
                m_IsPageCountDefault = false;
            }
        }

		public  string OrderCaption
        {
            get
            {
                return m_OrderCaption;
            }
            set
            {
                m_OrderCaption = value;
                m_IsOrderCaptionDefault = false;
            }
        }

		public  string FilterAttributeDescription
        {
            get
            {
                return m_FilterAttributeDescription;
            }
            set
            {
                m_FilterAttributeDescription = value;
                m_IsFilterAttributeDescriptionDefault = false;
            }
        }

		public  string FilterAttributeLeftText
        {
            get
            {
                return m_FilterAttributeLeftText;
            }
            set
            {
                m_FilterAttributeLeftText = value;
                m_IsFilterAttributeLeftTextDefault = false;
            }
        }

		public  string FilterAttributeRightText
        {
            get
            {
                return m_FilterAttributeRightText;
            }
            set
            {
                m_FilterAttributeRightText = value;
                m_IsFilterAttributeRightTextDefault = false;
            }
        }

		public  string AttributesSectionBottomDescription
        {
            get
            {
                return m_AttributesSectionBottomDescription;
            }
            set
            {
                m_AttributesSectionBottomDescription = value;
                m_IsAttributesSectionBottomDescriptionDefault = false;
            }
        }

		public  string AttributesSectionBottomLeftText
        {
            get
            {
                return m_AttributesSectionBottomLeftText;
            }
            set
            {
                m_AttributesSectionBottomLeftText = value;
                m_IsAttributesSectionBottomLeftTextDefault = false;
            }
        }

		public  string AttributesSectionBottomRightText
        {
            get
            {
                return m_AttributesSectionBottomRightText;
            }
            set
            {
                m_AttributesSectionBottomRightText = value;
                m_IsAttributesSectionBottomRightTextDefault = false;
            }
        }

		public  string AttributesSectionTopDescription
        {
            get
            {
                return m_AttributesSectionTopDescription;
            }
            set
            {
                m_AttributesSectionTopDescription = value;
                m_IsAttributesSectionTopDescriptionDefault = false;
            }
        }

		public  string AttributesSectionTopLeftText
        {
            get
            {
                return m_AttributesSectionTopLeftText;
            }
            set
            {
                m_AttributesSectionTopLeftText = value;
                m_IsAttributesSectionTopLeftTextDefault = false;
            }
        }

		public  string AttributesSectionTopRightText
        {
            get
            {
                return m_AttributesSectionTopRightText;
            }
            set
            {
                m_AttributesSectionTopRightText = value;
                m_IsAttributesSectionTopRightTextDefault = false;
            }
        }

		public  string AttributesSectionLeftDescription
        {
            get
            {
                return m_AttributesSectionLeftDescription;
            }
            set
            {
                m_AttributesSectionLeftDescription = value;
                m_IsAttributesSectionLeftDescriptionDefault = false;
            }
        }

		public  string AttributesSectionLeftLeftText
        {
            get
            {
                return m_AttributesSectionLeftLeftText;
            }
            set
            {
                m_AttributesSectionLeftLeftText = value;
                m_IsAttributesSectionLeftLeftTextDefault = false;
            }
        }

		public  string AttributesSectionLeftRightText
        {
            get
            {
                return m_AttributesSectionLeftRightText;
            }
            set
            {
                m_AttributesSectionLeftRightText = value;
                m_IsAttributesSectionLeftRightTextDefault = false;
            }
        }

		public  string AttributesSectionRightDescription
        {
            get
            {
                return m_AttributesSectionRightDescription;
            }
            set
            {
                m_AttributesSectionRightDescription = value;
                m_IsAttributesSectionRightDescriptionDefault = false;
            }
        }

		public  string AttributesSectionRightLeftText
        {
            get
            {
                return m_AttributesSectionRightLeftText;
            }
            set
            {
                m_AttributesSectionRightLeftText = value;
                m_IsAttributesSectionRightLeftTextDefault = false;
            }
        }

		public  string AttributesSectionRightRightText
        {
            get
            {
                return m_AttributesSectionRightRightText;
            }
            set
            {
                m_AttributesSectionRightRightText = value;
                m_IsAttributesSectionRightRightTextDefault = false;
            }
        }

		public  string LineSeparatorFilterTitle
        {
            get
            {
                return m_LineSeparatorFilterTitle;
            }
            set
            {
                m_LineSeparatorFilterTitle = value;
                m_IsLineSeparatorFilterTitleDefault = false;
            }
        }

		public  string LineSeparatorAttributesSectionTitle
        {
            get
            {
                return m_LineSeparatorAttributesSectionTitle;
            }
            set
            {
                m_LineSeparatorAttributesSectionTitle = value;
                m_IsLineSeparatorAttributesSectionTitleDefault = false;
            }
        }

		public  string LineSeparatorColapseOpenFilterTitle
        {
            get
            {
                return m_LineSeparatorColapseOpenFilterTitle;
            }
            set
            {
                m_LineSeparatorColapseOpenFilterTitle = value;
                m_IsLineSeparatorColapseOpenFilterTitleDefault = false;
            }
        }

		/// <summary>
		/// Independent of LineSeparatorColapseOpenFilterTitle; to restyle both states, both
		/// properties must be set.
		/// </summary>
		public  string LineSeparatorColapseCloseFilterTitle
        {
            get
            {
                return m_LineSeparatorColapseCloseFilterTitle;
            }
            set
            {
                m_LineSeparatorColapseCloseFilterTitle = value;
                m_IsLineSeparatorColapseCloseFilterTitleDefault = false;
            }
        }

		public  string LineSeparatorColapseOpenAttributesSectionTitle
        {
            get
            {
                return m_LineSeparatorColapseOpenAttributesSectionTitle;
            }
            set
            {
                m_LineSeparatorColapseOpenAttributesSectionTitle = value;
                m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault = false;
            }
        }

		public  string LineSeparatorColapseCloseAttributesSectionTitle
        {
            get
            {
                return m_LineSeparatorColapseCloseAttributesSectionTitle;
            }
            set
            {
                m_LineSeparatorColapseCloseAttributesSectionTitle = value;
                m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault = false;
            }
        }

		public  string Action
        {
            get
            {
                return m_Action;
            }
            set
            {
                m_Action = value;
                m_IsActionDefault = false;
            }
        }

		public  string GridAction
        {
            get
            {
                return m_GridAction;
            }
            set
            {
                m_GridAction = value;
                m_IsGridActionDefault = false;
            }
        }

		public  string ActionAttribute
        {
            get
            {
                return m_ActionAttribute;
            }
            set
            {
                m_ActionAttribute = value;
                m_IsActionAttributeDefault = false;
            }
        }

		public  string AttributeInFilter
        {
            get
            {
                return m_AttributeInFilter;
            }
            set
            {
                m_AttributeInFilter = value;
                m_IsAttributeInFilterDefault = false;
            }
        }

		public  string DateAttributeInFilter
        {
            get
            {
                return m_DateAttributeInFilter;
            }
            set
            {
                m_DateAttributeInFilter = value;
                m_IsDateAttributeInFilterDefault = false;
            }
        }

		public  string DateTimeAttributeInFilter
        {
            get
            {
                return m_DateTimeAttributeInFilter;
            }
            set
            {
                m_DateTimeAttributeInFilter = value;
                m_IsDateTimeAttributeInFilterDefault = false;
            }
        }

		public  string OrderByComboBox
        {
            get
            {
                return m_OrderByComboBox;
            }
            set
            {
                m_OrderByComboBox = value;
                m_IsOrderByComboBoxDefault = false;
            }
        }

		public  string AttributeInGrid
        {
            get
            {
                return m_AttributeInGrid;
            }
            set
            {
                m_AttributeInGrid = value;
                m_IsAttributeInGridDefault = false;
            }
        }

		public  string ImageInGrid
        {
            get
            {
                return m_ImageInGrid;
            }
            set
            {
                m_ImageInGrid = value;
                m_IsImageInGridDefault = false;
            }
        }

		public  string ComboBoxInGrid
        {
            get
            {
                return m_ComboBoxInGrid;
            }
            set
            {
                m_ComboBoxInGrid = value;
                m_IsComboBoxInGridDefault = false;
            }
        }

		public  string CheckBoxInGrid
        {
            get
            {
                return m_CheckBoxInGrid;
            }
            set
            {
                m_CheckBoxInGrid = value;
                m_IsCheckBoxInGridDefault = false;
            }
        }

		public  string AttributesSectionBottomAttribute
        {
            get
            {
                return m_AttributesSectionBottomAttribute;
            }
            set
            {
                m_AttributesSectionBottomAttribute = value;
                m_IsAttributesSectionBottomAttributeDefault = false;
            }
        }

		public  string AttributesSectionTopAttribute
        {
            get
            {
                return m_AttributesSectionTopAttribute;
            }
            set
            {
                m_AttributesSectionTopAttribute = value;
                m_IsAttributesSectionTopAttributeDefault = false;
            }
        }

		public  string AttributesSectionLeftAttribute
        {
            get
            {
                return m_AttributesSectionLeftAttribute;
            }
            set
            {
                m_AttributesSectionLeftAttribute = value;
                m_IsAttributesSectionLeftAttributeDefault = false;
            }
        }

		public  string AttributesSectionRightAttribute
        {
            get
            {
                return m_AttributesSectionRightAttribute;
            }
            set
            {
                m_AttributesSectionRightAttribute = value;
                m_IsAttributesSectionRightAttributeDefault = false;
            }
        }

		public  string TableActionsLeft
        {
            get
            {
                return m_TableActionsLeft;
            }
            set
            {
                m_TableActionsLeft = value;
                m_IsTableActionsLeftDefault = false;
            }
        }

		public  string TableActionsRight
        {
            get
            {
                return m_TableActionsRight;
            }
            set
            {
                m_TableActionsRight = value;
                m_IsTableActionsRightDefault = false;
            }
        }

		public  string TableActionsTop
        {
            get
            {
                return m_TableActionsTop;
            }
            set
            {
                m_TableActionsTop = value;
                m_IsTableActionsTopDefault = false;
            }
        }

		public  string TableActionsBottom
        {
            get
            {
                return m_TableActionsBottom;
            }
            set
            {
                m_TableActionsBottom = value;
                m_IsTableActionsBottomDefault = false;
            }
        }

		public  string TableActionCombo
        {
            get
            {
                return m_TableActionCombo;
            }
            set
            {
                // Changing the four side action tables does not change this one, though all five
                // start alike.
                m_TableActionCombo = value;
                m_IsTableActionComboDefault = false;
            }
        }

		public  string TablePagingLeft
        {
            get
            {
                return m_TablePagingLeft;
            }
            set
            {
                m_TablePagingLeft = value;
                m_IsTablePagingLeftDefault = false;
            }
        }

		public  string TablePagingRight
        {
            get
            {
                return m_TablePagingRight;
            }
            set
            {
                m_TablePagingRight = value;
                m_IsTablePagingRightDefault = false;
            }
        }

		public  string TableFilterNoSkipItems
        {
            get
            {
                return m_TableFilterNoSkipItems;
            }
            set
            {
                m_TableFilterNoSkipItems = value;
                m_IsTableFilterNoSkipItemsDefault = false;
            }
        }

		public  string TableFilterContainer
        {
            get
            {
                return m_TableFilterContainer;
            }
            set
            {
                m_TableFilterContainer = value;
                m_IsTableFilterContainerDefault = false;
            }
        }

		public  string TableFilterTabContainer
        {
            get
            {
                return m_TableFilterTabContainer;
            }
            set
            {
                m_TableFilterTabContainer = value;
                m_IsTableFilterTabContainerDefault = false;
            }
        }

		public  string TableFormSectionTopContainer
        {
            get
            {
                return m_TableFormSectionTopContainer;
            }
            set
            {
                m_TableFormSectionTopContainer = value;
                m_IsTableFormSectionTopContainerDefault = false;
            }
        }

		public  string TableAttributesSectionTop
        {
            get
            {
                return m_TableAttributesSectionTop;
            }
            set
            {
                m_TableAttributesSectionTop = value;
                m_IsTableAttributesSectionTopDefault = false;
            }
        }

		public  string TableAttributesSectionTopNoSkipItems
        {
            get
            {
                return m_TableAttributesSectionTopNoSkipItems;
            }
            set
            {
                m_TableAttributesSectionTopNoSkipItems = value;
                m_IsTableAttributesSectionTopNoSkipItemsDefault = false;
            }
        }

		public  string TableWebComponentTop
        {
            get
            {
                return m_TableWebComponentTop;
            }
            set
            {
                m_TableWebComponentTop = value;
                m_IsTableWebComponentTopDefault = false;
            }
        }

		public  string TableFormSectionBottomContainer
        {
            get
            {
                return m_TableFormSectionBottomContainer;
            }
            set
            {
                m_TableFormSectionBottomContainer = value;
                m_IsTableFormSectionBottomContainerDefault = false;
            }
        }

		public  string TableAttributesSectionBottom
        {
            get
            {
                return m_TableAttributesSectionBottom;
            }
            set
            {
                m_TableAttributesSectionBottom = value;
                m_IsTableAttributesSectionBottomDefault = false;
            }
        }

		public  string TableAttributesSectionBottomNoSkipItems
        {
            get
            {
                return m_TableAttributesSectionBottomNoSkipItems;
            }
            set
            {
                m_TableAttributesSectionBottomNoSkipItems = value;
                m_IsTableAttributesSectionBottomNoSkipItemsDefault = false;
            }
        }

		public  string TableWebComponentBottom
        {
            get
            {
                return m_TableWebComponentBottom;
            }
            set
            {
                m_TableWebComponentBottom = value;
                m_IsTableWebComponentBottomDefault = false;
            }
        }

		public  string TableFormSectionLeftContainer
        {
            get
            {
                return m_TableFormSectionLeftContainer;
            }
            set
            {
                m_TableFormSectionLeftContainer = value;
                m_IsTableFormSectionLeftContainerDefault = false;
            }
        }

		public  string TableAttributesSectionLeft
        {
            get
            {
                return m_TableAttributesSectionLeft;
            }
            set
            {
                m_TableAttributesSectionLeft = value;
                m_IsTableAttributesSectionLeftDefault = false;
            }
        }

		public  string TableAttributesSectionLeftNoSkipItems
        {
            get
            {
                return m_TableAttributesSectionLeftNoSkipItems;
            }
            set
            {
                m_TableAttributesSectionLeftNoSkipItems = value;
                m_IsTableAttributesSectionLeftNoSkipItemsDefault = false;
            }
        }

		public  string TableWebComponentLeft
        {
            get
            {
                return m_TableWebComponentLeft;
            }
            set
            {
                m_TableWebComponentLeft = value;
                m_IsTableWebComponentLeftDefault = false;
            }
        }

		public  string TableFormSectionRightContainer
        {
            get
            {
                return m_TableFormSectionRightContainer;
            }
            set
            {
                m_TableFormSectionRightContainer = value;
                m_IsTableFormSectionRightContainerDefault = false;
            }
        }

		public  string TableAttributesSectionRight
        {
            get
            {
                return m_TableAttributesSectionRight;
            }
            set
            {
                m_TableAttributesSectionRight = value;
                m_IsTableAttributesSectionRightDefault = false;
            }
        }

		public  string TableAttributesSectionRightNoSkipItems
        {
            get
            {
                return m_TableAttributesSectionRightNoSkipItems;
            }
            set
            {
                m_TableAttributesSectionRightNoSkipItems = value;
                m_IsTableAttributesSectionRightNoSkipItemsDefault = false;
            }
        }

		public  string TableWebComponentRight
        {
            get
            {
                return m_TableWebComponentRight;
            }
            set
            {
                m_TableWebComponentRight = value;
                m_IsTableWebComponentRightDefault = false;
            }
        }

		public  string FilterGroup
        {
            get
            {
                return m_FilterGroup;
            }
            set
            {
                m_FilterGroup = value;
                m_IsFilterGroupDefault = false;
            }
        }

		public  string AttributesSectionTopGroup
        {
            get
            {
                return m_AttributesSectionTopGroup;
            }
            set
            {
                m_AttributesSectionTopGroup = value;
                m_IsAttributesSectionTopGroupDefault = false;
            }
        }

		public  string AttributesSectionBottomGroup
        {
            get
            {
                return m_AttributesSectionBottomGroup;
            }
            set
            {
                m_AttributesSectionBottomGroup = value;
                m_IsAttributesSectionBottomGroupDefault = false;
            }
        }

		public  string AttributesSectionLeftGroup
        {
            get
            {
                return m_AttributesSectionLeftGroup;
            }
            set
            {
                m_AttributesSectionLeftGroup = value;
                m_IsAttributesSectionLeftGroupDefault = false;
            }
        }

		public  string AttributesSectionRightGroup
        {
            get
            {
                return m_AttributesSectionRightGroup;
            }
            set
            {
                m_AttributesSectionRightGroup = value;
                m_IsAttributesSectionRightGroupDefault = false;
            }
        }

		public  string LineSeparatorFilterSection
        {
            get
            {
                return m_LineSeparatorFilterSection;
            }
            set
            {
                m_LineSeparatorFilterSection = value;
                m_IsLineSeparatorFilterSectionDefault = false;
            }
        }

		public  string LineSeparatorAttributesSectionSection
        {
            get
            {
                return m_LineSeparatorAttributesSectionSection;
            }
            set
            {
                m_LineSeparatorAttributesSectionSection = value;
                m_IsLineSeparatorAttributesSectionSectionDefault = false;
            }
        }

		public  string LineSeparatorColapseContentOpenFilter
        {
            get
            {
                return m_LineSeparatorColapseContentOpenFilter;
            }
            set
            {
                m_LineSeparatorColapseContentOpenFilter = value;
                m_IsLineSeparatorColapseContentOpenFilterDefault = false;
            }
        }

		public  string LineSeparatorColapseContentCloseFilter
        {
            get
            {
                return m_LineSeparatorColapseContentCloseFilter;
            }
            set
            {
                m_LineSeparatorColapseContentCloseFilter = value;
                m_IsLineSeparatorColapseContentCloseFilterDefault = false;
            }
        }

		public  string LineSeparatorColapseOpenFilterSection
        {
            get
            {
                return m_LineSeparatorColapseOpenFilterSection;
            }
            set
            {
                m_LineSeparatorColapseOpenFilterSection = value;
                m_IsLineSeparatorColapseOpenFilterSectionDefault = false;
            }
        }

		public  string LineSeparatorColapseCloseFilterSection
        {
            get
            {
                return m_LineSeparatorColapseCloseFilterSection;
            }
            set
            {
                m_LineSeparatorColapseCloseFilterSection = value;
                m_IsLineSeparatorColapseCloseFilterSectionDefault = false;
            }
        }

		public  string LineSeparatorColapseContentOpenAttributesSection
        {
            get
            {
                return m_LineSeparatorColapseContentOpenAttributesSection;
            }
            set
            {
                m_LineSeparatorColapseContentOpenAttributesSection = value;
                m_IsLineSeparatorColapseContentOpenAttributesSectionDefault = false;
            }
        }

		public  string LineSeparatorColapseContentCloseAttributesSection
        {
            get
            {
                return m_LineSeparatorColapseContentCloseAttributesSection;
            }
            set
            {
                m_LineSeparatorColapseContentCloseAttributesSection = value;
                m_IsLineSeparatorColapseContentCloseAttributesSectionDefault = false;
            }
        }

		public  string LineSeparatorColapseOpenAttributesSectionSection
        {
            get
            {
                return m_LineSeparatorColapseOpenAttributesSectionSection;
            }
            set
            {
                m_LineSeparatorColapseOpenAttributesSectionSection = value;
                m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault = false;
            }
        }

		public  string LineSeparatorColapseCloseAttributesSectionSection
        {
            get
            {
                return m_LineSeparatorColapseCloseAttributesSectionSection;
            }
            set
            {
                m_LineSeparatorColapseCloseAttributesSectionSection = value;
                m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault = false;
            }
        }

		public  string GridSection
        {
            get
            {
                return m_GridSection;
            }
            set
            {
                m_GridSection = value;
                m_IsGridSectionDefault = false;
            }
        }

		public  string SectionFilterTabularSectionComponent
        {
            get
            {
                return m_SectionFilterTabularSectionComponent;
            }
            set
            {
                m_SectionFilterTabularSectionComponent = value;
                m_IsSectionFilterTabularSectionComponentDefault = false;
            }
        }

		public  string SectionAttributesSectionTabularSectionComponent
        {
            get
            {
                return m_SectionAttributesSectionTabularSectionComponent;
            }
            set
            {
                m_SectionAttributesSectionTabularSectionComponent = value;
                m_IsSectionAttributesSectionTabularSectionComponentDefault = false;
            }
        }

		public  string RuntimeColumnSelectionButtonTheme
        {
            get
            {
                return m_RuntimeColumnSelectionButtonTheme;
            }
            set
            {
                // Like every setter here, it accepts null, an empty string or any other string
                // without checks.
                m_RuntimeColumnSelectionButtonTheme = value;
                m_IsRuntimeColumnSelectionButtonThemeDefault = false;
            }
        }


        public string InternalPath
        {
            get
            {
                // Null before the first LoadFrom or SaveTo on this object.
                return m_InternalPath;
            }
            // Set only by LoadFrom and SaveTo, from the element they handled.
            internal set
            {
                m_InternalPath = value;
            }
        }

        /// <summary>
        /// Replaces the whole state of this object with the contents of the element. A null element
        /// throws ArgumentNullException.
        /// </summary>
        internal void LoadFrom(PatternInstanceElement element)
        {
            // Tested before anything else, so a null element never reaches the InternalPath read
            // below.
            if(element == null)
            {
                throw new ArgumentNullException("element");
            }
            // The path is taken before the type check, so a rejected element still leaves its
            // InternalPath on this object.
            InternalPath = element.InternalPath;
            // Both this and SaveTo accept only elements of type "SubWorkWithTheme". Any other type
            // throws PatternInstanceException before a field is changed.
            if (element.Type != "SubWorkWithTheme")
            {
                // The message uses this class's full type name; no setting or flag has changed at
                // this point.
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be " +
                    "loaded from elements of type '{1}'", GetType().FullName, "SubWorkWithTheme"));
            }
            // Resets every field to its built-in default before reading, so no earlier value or
            // flag can survive a reload. Each field below is then overwritten in turn.
            Initialize();
            
			// Only LoadFrom ever sets the name; otherwise it stays "<Unknown>" from Initialize.
			m_ElementName = element.Name;
			// Each value is paired with its is-default flag from the element. A value that matches
			// the element default stays marked as default and is not written back by SaveTo.
			m_ErrorViewer = element.Attributes.GetPropertyValue<string>("ErrorViewer");
			// Every field Initialize just reset is assigned again from here on, so after a
			// complete load the state comes only from the element. The Initialize call matters if
			// a read throws part-way: the fields not yet reached then keep their defaults instead
			// of older values.
			m_IsErrorViewerDefault = element.Attributes.IsPropertyDefault("ErrorViewer");
			// Each key string must match the one SaveTo passes for the same field; a mismatch
			// would make that setting be read from a different attribute than it is written to.
			m_Button = element.Attributes.GetPropertyValue<string>("Button");
			m_IsButtonDefault = element.Attributes.IsPropertyDefault("Button");
			m_BigButton = element.Attributes.GetPropertyValue<string>("BigButton");
			m_IsBigButtonDefault = element.Attributes.IsPropertyDefault("BigButton");
			// Integer values are read with GetPropertyValue<int>, while all the others are
			// strings.
			m_BigButtonLength = element.Attributes.GetPropertyValue<int>("BigButtonLength");
			// Flags come from IsPropertyDefault rather than from a comparison with the values
			// Initialize sets, so whether a setting counts as default is decided by the element.
			m_IsBigButtonLengthDefault = element.Attributes.IsPropertyDefault("BigButtonLength");
			m_Grid = element.Attributes.GetPropertyValue<string>("Grid");
			m_IsGridDefault = element.Attributes.IsPropertyDefault("Grid");
			m_SearchButton = element.Attributes.GetPropertyValue<string>("SearchButton");
			m_IsSearchButtonDefault = element.Attributes.IsPropertyDefault("SearchButton");
			m_FirstColumnResizeValue = element.Attributes.GetPropertyValue<int>("FirstColumnResizeValue");
			m_IsFirstColumnResizeValueDefault = element.Attributes.IsPropertyDefault("FirstColumnResizeValue");
			m_PageCount = element.Attributes.GetPropertyValue<string>("PageCount");
			m_IsPageCountDefault = element.Attributes.IsPropertyDefault("PageCount");
			m_OrderCaption = element.Attributes.GetPropertyValue<string>("OrderCaption");
			m_IsOrderCaptionDefault = element.Attributes.IsPropertyDefault("OrderCaption");
			// A setting the element reports as non-default keeps a false flag, so the next SaveTo
			// writes it again even if it is never touched through a setter.
			m_FilterAttributeDescription = element.Attributes.GetPropertyValue<string>("FilterAttributeDescription");
			m_IsFilterAttributeDescriptionDefault = element.Attributes.IsPropertyDefault("FilterAttributeDescription");
			m_FilterAttributeLeftText = element.Attributes.GetPropertyValue<string>("FilterAttributeLeftText");
			m_IsFilterAttributeLeftTextDefault = element.Attributes.IsPropertyDefault("FilterAttributeLeftText");
			m_FilterAttributeRightText = element.Attributes.GetPropertyValue<string>("FilterAttributeRightText");
			m_IsFilterAttributeRightTextDefault = element.Attributes.IsPropertyDefault("FilterAttributeRightText");
			m_AttributesSectionBottomDescription = element.Attributes.GetPropertyValue<string>("AttributesSectionBottomDescription");
			m_IsAttributesSectionBottomDescriptionDefault = element.Attributes.IsPropertyDefault("AttributesSectionBottomDescription");
			m_AttributesSectionBottomLeftText = element.Attributes.GetPropertyValue<string>("AttributesSectionBottomLeftText");
			m_IsAttributesSectionBottomLeftTextDefault = element.Attributes.IsPropertyDefault("AttributesSectionBottomLeftText");
			m_AttributesSectionBottomRightText = element.Attributes.GetPropertyValue<string>("AttributesSectionBottomRightText");
			m_IsAttributesSectionBottomRightTextDefault = element.Attributes.IsPropertyDefault("AttributesSectionBottomRightText");
			m_AttributesSectionTopDescription = element.Attributes.GetPropertyValue<string>("AttributesSectionTopDescription");
			m_IsAttributesSectionTopDescriptionDefault = element.Attributes.IsPropertyDefault("AttributesSectionTopDescription");
			m_AttributesSectionTopLeftText = element.Attributes.GetPropertyValue<string>("AttributesSectionTopLeftText");
			m_IsAttributesSectionTopLeftTextDefault = element.Attributes.IsPropertyDefault("AttributesSectionTopLeftText");
			m_AttributesSectionTopRightText = element.Attributes.GetPropertyValue<string>("AttributesSectionTopRightText");
			m_IsAttributesSectionTopRightTextDefault = element.Attributes.IsPropertyDefault("AttributesSectionTopRightText");
			m_AttributesSectionLeftDescription = element.Attributes.GetPropertyValue<string>("AttributesSectionLeftDescription");
			m_IsAttributesSectionLeftDescriptionDefault = element.Attributes.IsPropertyDefault("AttributesSectionLeftDescription");
			m_AttributesSectionLeftLeftText = element.Attributes.GetPropertyValue<string>("AttributesSectionLeftLeftText");
			m_IsAttributesSectionLeftLeftTextDefault = element.Attributes.IsPropertyDefault("AttributesSectionLeftLeftText");
			m_AttributesSectionLeftRightText = element.Attributes.GetPropertyValue<string>("AttributesSectionLeftRightText");
			m_IsAttributesSectionLeftRightTextDefault = element.Attributes.IsPropertyDefault("AttributesSectionLeftRightText");
			m_AttributesSectionRightDescription = element.Attributes.GetPropertyValue<string>("AttributesSectionRightDescription");
			m_IsAttributesSectionRightDescriptionDefault = element.Attributes.IsPropertyDefault("AttributesSectionRightDescription");
			m_AttributesSectionRightLeftText = element.Attributes.GetPropertyValue<string>("AttributesSectionRightLeftText");
			m_IsAttributesSectionRightLeftTextDefault = element.Attributes.IsPropertyDefault("AttributesSectionRightLeftText");
			m_AttributesSectionRightRightText = element.Attributes.GetPropertyValue<string>("AttributesSectionRightRightText");
			m_IsAttributesSectionRightRightTextDefault = element.Attributes.IsPropertyDefault("AttributesSectionRightRightText");
			m_LineSeparatorFilterTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorFilterTitle");
			m_IsLineSeparatorFilterTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorFilterTitle");
			m_LineSeparatorAttributesSectionTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorAttributesSectionTitle");
			m_IsLineSeparatorAttributesSectionTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorAttributesSectionTitle");
			m_LineSeparatorColapseOpenFilterTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseOpenFilterTitle");
			m_IsLineSeparatorColapseOpenFilterTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseOpenFilterTitle");
			m_LineSeparatorColapseCloseFilterTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseCloseFilterTitle");
			m_IsLineSeparatorColapseCloseFilterTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseCloseFilterTitle");
			m_LineSeparatorColapseOpenAttributesSectionTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseOpenAttributesSectionTitle");
			m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseOpenAttributesSectionTitle");
			m_LineSeparatorColapseCloseAttributesSectionTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseCloseAttributesSectionTitle");
			m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseCloseAttributesSectionTitle");
			m_Action = element.Attributes.GetPropertyValue<string>("Action");
			m_IsActionDefault = element.Attributes.IsPropertyDefault("Action");
			m_GridAction = element.Attributes.GetPropertyValue<string>("GridAction");
			m_IsGridActionDefault = element.Attributes.IsPropertyDefault("GridAction");
			m_ActionAttribute = element.Attributes.GetPropertyValue<string>("ActionAttribute");
			m_IsActionAttributeDefault = element.Attributes.IsPropertyDefault("ActionAttribute");
			m_AttributeInFilter = element.Attributes.GetPropertyValue<string>("AttributeInFilter");
			m_IsAttributeInFilterDefault = element.Attributes.IsPropertyDefault("AttributeInFilter");
			m_DateAttributeInFilter = element.Attributes.GetPropertyValue<string>("DateAttributeInFilter");
			m_IsDateAttributeInFilterDefault = element.Attributes.IsPropertyDefault("DateAttributeInFilter");
			m_DateTimeAttributeInFilter = element.Attributes.GetPropertyValue<string>("DateTimeAttributeInFilter");
			m_IsDateTimeAttributeInFilterDefault = element.Attributes.IsPropertyDefault("DateTimeAttributeInFilter");
			m_OrderByComboBox = element.Attributes.GetPropertyValue<string>("OrderByComboBox");
			m_IsOrderByComboBoxDefault = element.Attributes.IsPropertyDefault("OrderByComboBox");
			m_AttributeInGrid = element.Attributes.GetPropertyValue<string>("AttributeInGrid");
			m_IsAttributeInGridDefault = element.Attributes.IsPropertyDefault("AttributeInGrid");
			m_ImageInGrid = element.Attributes.GetPropertyValue<string>("ImageInGrid");
			m_IsImageInGridDefault = element.Attributes.IsPropertyDefault("ImageInGrid");
			m_ComboBoxInGrid = element.Attributes.GetPropertyValue<string>("ComboBoxInGrid");
			m_IsComboBoxInGridDefault = element.Attributes.IsPropertyDefault("ComboBoxInGrid");
			m_CheckBoxInGrid = element.Attributes.GetPropertyValue<string>("CheckBoxInGrid");
			m_IsCheckBoxInGridDefault = element.Attributes.IsPropertyDefault("CheckBoxInGrid");
			m_AttributesSectionBottomAttribute = element.Attributes.GetPropertyValue<string>("AttributesSectionBottomAttribute");
			m_IsAttributesSectionBottomAttributeDefault = element.Attributes.IsPropertyDefault("AttributesSectionBottomAttribute");
			m_AttributesSectionTopAttribute = element.Attributes.GetPropertyValue<string>("AttributesSectionTopAttribute");
			m_IsAttributesSectionTopAttributeDefault = element.Attributes.IsPropertyDefault("AttributesSectionTopAttribute");
			m_AttributesSectionLeftAttribute = element.Attributes.GetPropertyValue<string>("AttributesSectionLeftAttribute");
			m_IsAttributesSectionLeftAttributeDefault = element.Attributes.IsPropertyDefault("AttributesSectionLeftAttribute");
			m_AttributesSectionRightAttribute = element.Attributes.GetPropertyValue<string>("AttributesSectionRightAttribute");
			m_IsAttributesSectionRightAttributeDefault = element.Attributes.IsPropertyDefault("AttributesSectionRightAttribute");
			// Each key equals its field name without the m_ prefix, as for every setting here;
			// keeping that rule makes a new pair easy to check against SaveTo.
			m_TableActionsLeft = element.Attributes.GetPropertyValue<string>("TableActionsLeft");
			m_IsTableActionsLeftDefault = element.Attributes.IsPropertyDefault("TableActionsLeft");
			m_TableActionsRight = element.Attributes.GetPropertyValue<string>("TableActionsRight");
			m_IsTableActionsRightDefault = element.Attributes.IsPropertyDefault("TableActionsRight");
			m_TableActionsTop = element.Attributes.GetPropertyValue<string>("TableActionsTop");
			m_IsTableActionsTopDefault = element.Attributes.IsPropertyDefault("TableActionsTop");
			m_TableActionsBottom = element.Attributes.GetPropertyValue<string>("TableActionsBottom");
			m_IsTableActionsBottomDefault = element.Attributes.IsPropertyDefault("TableActionsBottom");
			m_TableActionCombo = element.Attributes.GetPropertyValue<string>("TableActionCombo");
			m_IsTableActionComboDefault = element.Attributes.IsPropertyDefault("TableActionCombo");
			m_TablePagingLeft = element.Attributes.GetPropertyValue<string>("TablePagingLeft");
			m_IsTablePagingLeftDefault = element.Attributes.IsPropertyDefault("TablePagingLeft");
			m_TablePagingRight = element.Attributes.GetPropertyValue<string>("TablePagingRight");
			m_IsTablePagingRightDefault = element.Attributes.IsPropertyDefault("TablePagingRight");
			m_TableFilterNoSkipItems = element.Attributes.GetPropertyValue<string>("TableFilterNoSkipItems");
			m_IsTableFilterNoSkipItemsDefault = element.Attributes.IsPropertyDefault("TableFilterNoSkipItems");
			m_TableFilterContainer = element.Attributes.GetPropertyValue<string>("TableFilterContainer");
			m_IsTableFilterContainerDefault = element.Attributes.IsPropertyDefault("TableFilterContainer");
			m_TableFilterTabContainer = element.Attributes.GetPropertyValue<string>("TableFilterTabContainer");
			m_IsTableFilterTabContainerDefault = element.Attributes.IsPropertyDefault("TableFilterTabContainer");
			// The four sides are read in top, bottom, left, right order, four keys per side, which
			// is the same order SaveTo writes them.
			m_TableFormSectionTopContainer = element.Attributes.GetPropertyValue<string>("TableFormSectionTopContainer");
			m_IsTableFormSectionTopContainerDefault = element.Attributes.IsPropertyDefault("TableFormSectionTopContainer");
			m_TableAttributesSectionTop = element.Attributes.GetPropertyValue<string>("TableAttributesSectionTop");
			m_IsTableAttributesSectionTopDefault = element.Attributes.IsPropertyDefault("TableAttributesSectionTop");
			m_TableAttributesSectionTopNoSkipItems = element.Attributes.GetPropertyValue<string>("TableAttributesSectionTopNoSkipItems");
			m_IsTableAttributesSectionTopNoSkipItemsDefault = element.Attributes.IsPropertyDefault("TableAttributesSectionTopNoSkipItems");
			m_TableWebComponentTop = element.Attributes.GetPropertyValue<string>("TableWebComponentTop");
			m_IsTableWebComponentTopDefault = element.Attributes.IsPropertyDefault("TableWebComponentTop");
			m_TableFormSectionBottomContainer = element.Attributes.GetPropertyValue<string>("TableFormSectionBottomContainer");
			m_IsTableFormSectionBottomContainerDefault = element.Attributes.IsPropertyDefault("TableFormSectionBottomContainer");
			m_TableAttributesSectionBottom = element.Attributes.GetPropertyValue<string>("TableAttributesSectionBottom");
			m_IsTableAttributesSectionBottomDefault = element.Attributes.IsPropertyDefault("TableAttributesSectionBottom");
			m_TableAttributesSectionBottomNoSkipItems = element.Attributes.GetPropertyValue<string>("TableAttributesSectionBottomNoSkipItems");
			m_IsTableAttributesSectionBottomNoSkipItemsDefault = element.Attributes.IsPropertyDefault("TableAttributesSectionBottomNoSkipItems");
			m_TableWebComponentBottom = element.Attributes.GetPropertyValue<string>("TableWebComponentBottom");
			m_IsTableWebComponentBottomDefault = element.Attributes.IsPropertyDefault("TableWebComponentBottom");
			m_TableFormSectionLeftContainer = element.Attributes.GetPropertyValue<string>("TableFormSectionLeftContainer");
			m_IsTableFormSectionLeftContainerDefault = element.Attributes.IsPropertyDefault("TableFormSectionLeftContainer");
			m_TableAttributesSectionLeft = element.Attributes.GetPropertyValue<string>("TableAttributesSectionLeft");
			m_IsTableAttributesSectionLeftDefault = element.Attributes.IsPropertyDefault("TableAttributesSectionLeft");
			m_TableAttributesSectionLeftNoSkipItems = element.Attributes.GetPropertyValue<string>("TableAttributesSectionLeftNoSkipItems");
			m_IsTableAttributesSectionLeftNoSkipItemsDefault = element.Attributes.IsPropertyDefault("TableAttributesSectionLeftNoSkipItems");
			m_TableWebComponentLeft = element.Attributes.GetPropertyValue<string>("TableWebComponentLeft");
			m_IsTableWebComponentLeftDefault = element.Attributes.IsPropertyDefault("TableWebComponentLeft");
			m_TableFormSectionRightContainer = element.Attributes.GetPropertyValue<string>("TableFormSectionRightContainer");
			m_IsTableFormSectionRightContainerDefault = element.Attributes.IsPropertyDefault("TableFormSectionRightContainer");
			m_TableAttributesSectionRight = element.Attributes.GetPropertyValue<string>("TableAttributesSectionRight");
			m_IsTableAttributesSectionRightDefault = element.Attributes.IsPropertyDefault("TableAttributesSectionRight");
			m_TableAttributesSectionRightNoSkipItems = element.Attributes.GetPropertyValue<string>("TableAttributesSectionRightNoSkipItems");
			m_IsTableAttributesSectionRightNoSkipItemsDefault = element.Attributes.IsPropertyDefault("TableAttributesSectionRightNoSkipItems");
			m_TableWebComponentRight = element.Attributes.GetPropertyValue<string>("TableWebComponentRight");
			m_IsTableWebComponentRightDefault = element.Attributes.IsPropertyDefault("TableWebComponentRight");
			// Group keys come before the line-separator keys, and the filter group comes before
			// the four side groups, both here and in SaveTo.
			m_FilterGroup = element.Attributes.GetPropertyValue<string>("FilterGroup");
			m_IsFilterGroupDefault = element.Attributes.IsPropertyDefault("FilterGroup");
			m_AttributesSectionTopGroup = element.Attributes.GetPropertyValue<string>("AttributesSectionTopGroup");
			m_IsAttributesSectionTopGroupDefault = element.Attributes.IsPropertyDefault("AttributesSectionTopGroup");
			m_AttributesSectionBottomGroup = element.Attributes.GetPropertyValue<string>("AttributesSectionBottomGroup");
			m_IsAttributesSectionBottomGroupDefault = element.Attributes.IsPropertyDefault("AttributesSectionBottomGroup");
			m_AttributesSectionLeftGroup = element.Attributes.GetPropertyValue<string>("AttributesSectionLeftGroup");
			m_IsAttributesSectionLeftGroupDefault = element.Attributes.IsPropertyDefault("AttributesSectionLeftGroup");
			m_AttributesSectionRightGroup = element.Attributes.GetPropertyValue<string>("AttributesSectionRightGroup");
			m_IsAttributesSectionRightGroupDefault = element.Attributes.IsPropertyDefault("AttributesSectionRightGroup");
			m_LineSeparatorFilterSection = element.Attributes.GetPropertyValue<string>("LineSeparatorFilterSection");
			m_IsLineSeparatorFilterSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorFilterSection");
			m_LineSeparatorAttributesSectionSection = element.Attributes.GetPropertyValue<string>("LineSeparatorAttributesSectionSection");
			m_IsLineSeparatorAttributesSectionSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorAttributesSectionSection");
			// Open and close collapsible content for the filter are separate keys, so loading one
			// never changes the other.
			m_LineSeparatorColapseContentOpenFilter = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseContentOpenFilter");
			m_IsLineSeparatorColapseContentOpenFilterDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseContentOpenFilter");
			m_LineSeparatorColapseContentCloseFilter = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseContentCloseFilter");
			m_IsLineSeparatorColapseContentCloseFilterDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseContentCloseFilter");
			m_LineSeparatorColapseOpenFilterSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseOpenFilterSection");
			m_IsLineSeparatorColapseOpenFilterSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseOpenFilterSection");
			m_LineSeparatorColapseCloseFilterSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseCloseFilterSection");
			m_IsLineSeparatorColapseCloseFilterSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseCloseFilterSection");
			m_LineSeparatorColapseContentOpenAttributesSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseContentOpenAttributesSection");
			m_IsLineSeparatorColapseContentOpenAttributesSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseContentOpenAttributesSection");
			m_LineSeparatorColapseContentCloseAttributesSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseContentCloseAttributesSection");
			m_IsLineSeparatorColapseContentCloseAttributesSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseContentCloseAttributesSection");
			m_LineSeparatorColapseOpenAttributesSectionSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseOpenAttributesSectionSection");
			m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseOpenAttributesSectionSection");
			m_LineSeparatorColapseCloseAttributesSectionSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseCloseAttributesSectionSection");
			m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseCloseAttributesSectionSection");
			m_GridSection = element.Attributes.GetPropertyValue<string>("GridSection");
			m_IsGridSectionDefault = element.Attributes.IsPropertyDefault("GridSection");
			m_SectionFilterTabularSectionComponent = element.Attributes.GetPropertyValue<string>("SectionFilterTabularSectionComponent");
			m_IsSectionFilterTabularSectionComponentDefault = element.Attributes.IsPropertyDefault("SectionFilterTabularSectionComponent");
			m_SectionAttributesSectionTabularSectionComponent = element.Attributes.GetPropertyValue<string>("SectionAttributesSectionTabularSectionComponent");
			m_IsSectionAttributesSectionTabularSectionComponentDefault = element.Attributes.IsPropertyDefault("SectionAttributesSectionTabularSectionComponent");
			// Last read; if this line throws, the earlier fields already hold element values while
			// this one keeps its Initialize default.
			m_RuntimeColumnSelectionButtonTheme = element.Attributes.GetPropertyValue<string>("RuntimeColumnSelectionButtonTheme");
			m_IsRuntimeColumnSelectionButtonThemeDefault = element.Attributes.IsPropertyDefault("RuntimeColumnSelectionButtonTheme");
        }

        /// <summary>
        /// Writes the current values into the element. It throws ArgumentNullException for a null
        /// element and PatternInstanceException for a wrong type, and it does both before touching
        /// the element.
        /// </summary>
        internal void SaveTo(PatternInstanceElement element)
        {   
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (element.Type != "SubWorkWithTheme")
            {
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be " +
                    "saved to elements of type '{1}'", GetType().FullName, "SubWorkWithTheme"));
            }
            // Clears the target first, so any attribute not written below ends up at its default.
            // Without this, values left over from an earlier save would survive even after the
            // matching property here went back to default.
            element.Initialize();
            // The flag is set for the duration of the writes below and cleared again at the end.
            // It is set and reset silently, like the values themselves.
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
            
			// From here each setting goes through SaveAttribute in the same order LoadFrom reads
			// them; only pairs with a false flag and a non-null value reach the element.
			SaveAttribute(element, "ErrorViewer", m_ErrorViewer, m_IsErrorViewerDefault);
			SaveAttribute(element, "Button", m_Button, m_IsButtonDefault);
			SaveAttribute(element, "BigButton", m_BigButton, m_IsBigButtonDefault);
			// Example: a freshly constructed object holds 12 with a true flag, so nothing is
			// written; after BigButtonLength = 12 the flag is false and 12 is written, because the
			// boxed int is never null.
			SaveAttribute(element, "BigButtonLength", m_BigButtonLength, m_IsBigButtonLengthDefault);
			// Example: Grid left at its "" default writes nothing, but a Grid loaded from an
			// element that reported it non-default writes "" back.
			SaveAttribute(element, "Grid", m_Grid, m_IsGridDefault);
			SaveAttribute(element, "SearchButton", m_SearchButton, m_IsSearchButtonDefault);
			SaveAttribute(element, "FirstColumnResizeValue", m_FirstColumnResizeValue, m_IsFirstColumnResizeValueDefault);
			SaveAttribute(element, "PageCount", m_PageCount, m_IsPageCountDefault);
			SaveAttribute(element, "OrderCaption", m_OrderCaption, m_IsOrderCaptionDefault);
			SaveAttribute(element, "FilterAttributeDescription", m_FilterAttributeDescription, m_IsFilterAttributeDescriptionDefault);
			SaveAttribute(element, "FilterAttributeLeftText", m_FilterAttributeLeftText, m_IsFilterAttributeLeftTextDefault);
			SaveAttribute(element, "FilterAttributeRightText", m_FilterAttributeRightText, m_IsFilterAttributeRightTextDefault);
			SaveAttribute(element, "AttributesSectionBottomDescription", m_AttributesSectionBottomDescription, m_IsAttributesSectionBottomDescriptionDefault);
			SaveAttribute(element, "AttributesSectionBottomLeftText", m_AttributesSectionBottomLeftText, m_IsAttributesSectionBottomLeftTextDefault);
			SaveAttribute(element, "AttributesSectionBottomRightText", m_AttributesSectionBottomRightText, m_IsAttributesSectionBottomRightTextDefault);
			SaveAttribute(element, "AttributesSectionTopDescription", m_AttributesSectionTopDescription, m_IsAttributesSectionTopDescriptionDefault);
			SaveAttribute(element, "AttributesSectionTopLeftText", m_AttributesSectionTopLeftText, m_IsAttributesSectionTopLeftTextDefault);
			SaveAttribute(element, "AttributesSectionTopRightText", m_AttributesSectionTopRightText, m_IsAttributesSectionTopRightTextDefault);
			SaveAttribute(element, "AttributesSectionLeftDescription", m_AttributesSectionLeftDescription, m_IsAttributesSectionLeftDescriptionDefault);
			SaveAttribute(element, "AttributesSectionLeftLeftText", m_AttributesSectionLeftLeftText, m_IsAttributesSectionLeftLeftTextDefault);
			SaveAttribute(element, "AttributesSectionLeftRightText", m_AttributesSectionLeftRightText, m_IsAttributesSectionLeftRightTextDefault);
			SaveAttribute(element, "AttributesSectionRightDescription", m_AttributesSectionRightDescription, m_IsAttributesSectionRightDescriptionDefault);
			SaveAttribute(element, "AttributesSectionRightLeftText", m_AttributesSectionRightLeftText, m_IsAttributesSectionRightLeftTextDefault);
			SaveAttribute(element, "AttributesSectionRightRightText", m_AttributesSectionRightRightText, m_IsAttributesSectionRightRightTextDefault);
			SaveAttribute(element, "LineSeparatorFilterTitle", m_LineSeparatorFilterTitle, m_IsLineSeparatorFilterTitleDefault);
			SaveAttribute(element, "LineSeparatorAttributesSectionTitle", m_LineSeparatorAttributesSectionTitle, m_IsLineSeparatorAttributesSectionTitleDefault);
			SaveAttribute(element, "LineSeparatorColapseOpenFilterTitle", m_LineSeparatorColapseOpenFilterTitle, m_IsLineSeparatorColapseOpenFilterTitleDefault);
			SaveAttribute(element, "LineSeparatorColapseCloseFilterTitle", m_LineSeparatorColapseCloseFilterTitle, m_IsLineSeparatorColapseCloseFilterTitleDefault);
			SaveAttribute(element, "LineSeparatorColapseOpenAttributesSectionTitle", m_LineSeparatorColapseOpenAttributesSectionTitle, m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault);
			SaveAttribute(element, "LineSeparatorColapseCloseAttributesSectionTitle", m_LineSeparatorColapseCloseAttributesSectionTitle, m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault);
			SaveAttribute(element, "Action", m_Action, m_IsActionDefault);
			SaveAttribute(element, "GridAction", m_GridAction, m_IsGridActionDefault);
			SaveAttribute(element, "ActionAttribute", m_ActionAttribute, m_IsActionAttributeDefault);
			SaveAttribute(element, "AttributeInFilter", m_AttributeInFilter, m_IsAttributeInFilterDefault);
			SaveAttribute(element, "DateAttributeInFilter", m_DateAttributeInFilter, m_IsDateAttributeInFilterDefault);
			SaveAttribute(element, "DateTimeAttributeInFilter", m_DateTimeAttributeInFilter, m_IsDateTimeAttributeInFilterDefault);
			SaveAttribute(element, "OrderByComboBox", m_OrderByComboBox, m_IsOrderByComboBoxDefault);
			SaveAttribute(element, "AttributeInGrid", m_AttributeInGrid, m_IsAttributeInGridDefault);
			SaveAttribute(element, "ImageInGrid", m_ImageInGrid, m_IsImageInGridDefault);
			SaveAttribute(element, "ComboBoxInGrid", m_ComboBoxInGrid, m_IsComboBoxInGridDefault);
			SaveAttribute(element, "CheckBoxInGrid", m_CheckBoxInGrid, m_IsCheckBoxInGridDefault);
			SaveAttribute(element, "AttributesSectionBottomAttribute", m_AttributesSectionBottomAttribute, m_IsAttributesSectionBottomAttributeDefault);
			SaveAttribute(element, "AttributesSectionTopAttribute", m_AttributesSectionTopAttribute, m_IsAttributesSectionTopAttributeDefault);
			SaveAttribute(element, "AttributesSectionLeftAttribute", m_AttributesSectionLeftAttribute, m_IsAttributesSectionLeftAttributeDefault);
			SaveAttribute(element, "AttributesSectionRightAttribute", m_AttributesSectionRightAttribute, m_IsAttributesSectionRightAttributeDefault);
			// The five action-table keys are written one by one even though they share a default,
			// so a saved element can hold a value for one side only.
			SaveAttribute(element, "TableActionsLeft", m_TableActionsLeft, m_IsTableActionsLeftDefault);
			SaveAttribute(element, "TableActionsRight", m_TableActionsRight, m_IsTableActionsRightDefault);
			SaveAttribute(element, "TableActionsTop", m_TableActionsTop, m_IsTableActionsTopDefault);
			SaveAttribute(element, "TableActionsBottom", m_TableActionsBottom, m_IsTableActionsBottomDefault);
			SaveAttribute(element, "TableActionCombo", m_TableActionCombo, m_IsTableActionComboDefault);
			SaveAttribute(element, "TablePagingLeft", m_TablePagingLeft, m_IsTablePagingLeftDefault);
			SaveAttribute(element, "TablePagingRight", m_TablePagingRight, m_IsTablePagingRightDefault);
			SaveAttribute(element, "TableFilterNoSkipItems", m_TableFilterNoSkipItems, m_IsTableFilterNoSkipItemsDefault);
			SaveAttribute(element, "TableFilterContainer", m_TableFilterContainer, m_IsTableFilterContainerDefault);
			SaveAttribute(element, "TableFilterTabContainer", m_TableFilterTabContainer, m_IsTableFilterTabContainerDefault);
			SaveAttribute(element, "TableFormSectionTopContainer", m_TableFormSectionTopContainer, m_IsTableFormSectionTopContainerDefault);
			SaveAttribute(element, "TableAttributesSectionTop", m_TableAttributesSectionTop, m_IsTableAttributesSectionTopDefault);
			SaveAttribute(element, "TableAttributesSectionTopNoSkipItems", m_TableAttributesSectionTopNoSkipItems, m_IsTableAttributesSectionTopNoSkipItemsDefault);
			SaveAttribute(element, "TableWebComponentTop", m_TableWebComponentTop, m_IsTableWebComponentTopDefault);
			SaveAttribute(element, "TableFormSectionBottomContainer", m_TableFormSectionBottomContainer, m_IsTableFormSectionBottomContainerDefault);
			SaveAttribute(element, "TableAttributesSectionBottom", m_TableAttributesSectionBottom, m_IsTableAttributesSectionBottomDefault);
			SaveAttribute(element, "TableAttributesSectionBottomNoSkipItems", m_TableAttributesSectionBottomNoSkipItems, m_IsTableAttributesSectionBottomNoSkipItemsDefault);
			SaveAttribute(element, "TableWebComponentBottom", m_TableWebComponentBottom, m_IsTableWebComponentBottomDefault);
			SaveAttribute(element, "TableFormSectionLeftContainer", m_TableFormSectionLeftContainer, m_IsTableFormSectionLeftContainerDefault);
			SaveAttribute(element, "TableAttributesSectionLeft", m_TableAttributesSectionLeft, m_IsTableAttributesSectionLeftDefault);
			SaveAttribute(element, "TableAttributesSectionLeftNoSkipItems", m_TableAttributesSectionLeftNoSkipItems, m_IsTableAttributesSectionLeftNoSkipItemsDefault);
			SaveAttribute(element, "TableWebComponentLeft", m_TableWebComponentLeft, m_IsTableWebComponentLeftDefault);
			SaveAttribute(element, "TableFormSectionRightContainer", m_TableFormSectionRightContainer, m_IsTableFormSectionRightContainerDefault);
			SaveAttribute(element, "TableAttributesSectionRight", m_TableAttributesSectionRight, m_IsTableAttributesSectionRightDefault);
			SaveAttribute(element, "TableAttributesSectionRightNoSkipItems", m_TableAttributesSectionRightNoSkipItems, m_IsTableAttributesSectionRightNoSkipItemsDefault);
			SaveAttribute(element, "TableWebComponentRight", m_TableWebComponentRight, m_IsTableWebComponentRightDefault);
			SaveAttribute(element, "FilterGroup", m_FilterGroup, m_IsFilterGroupDefault);
			SaveAttribute(element, "AttributesSectionTopGroup", m_AttributesSectionTopGroup, m_IsAttributesSectionTopGroupDefault);
			SaveAttribute(element, "AttributesSectionBottomGroup", m_AttributesSectionBottomGroup, m_IsAttributesSectionBottomGroupDefault);
			SaveAttribute(element, "AttributesSectionLeftGroup", m_AttributesSectionLeftGroup, m_IsAttributesSectionLeftGroupDefault);
			SaveAttribute(element, "AttributesSectionRightGroup", m_AttributesSectionRightGroup, m_IsAttributesSectionRightGroupDefault);
			SaveAttribute(element, "LineSeparatorFilterSection", m_LineSeparatorFilterSection, m_IsLineSeparatorFilterSectionDefault);
			SaveAttribute(element, "LineSeparatorAttributesSectionSection", m_LineSeparatorAttributesSectionSection, m_IsLineSeparatorAttributesSectionSectionDefault);
			SaveAttribute(element, "LineSeparatorColapseContentOpenFilter", m_LineSeparatorColapseContentOpenFilter, m_IsLineSeparatorColapseContentOpenFilterDefault);
			SaveAttribute(element, "LineSeparatorColapseContentCloseFilter", m_LineSeparatorColapseContentCloseFilter, m_IsLineSeparatorColapseContentCloseFilterDefault);
			SaveAttribute(element, "LineSeparatorColapseOpenFilterSection", m_LineSeparatorColapseOpenFilterSection, m_IsLineSeparatorColapseOpenFilterSectionDefault);
			SaveAttribute(element, "LineSeparatorColapseCloseFilterSection", m_LineSeparatorColapseCloseFilterSection, m_IsLineSeparatorColapseCloseFilterSectionDefault);
			SaveAttribute(element, "LineSeparatorColapseContentOpenAttributesSection", m_LineSeparatorColapseContentOpenAttributesSection, m_IsLineSeparatorColapseContentOpenAttributesSectionDefault);
			SaveAttribute(element, "LineSeparatorColapseContentCloseAttributesSection", m_LineSeparatorColapseContentCloseAttributesSection, m_IsLineSeparatorColapseContentCloseAttributesSectionDefault);
			SaveAttribute(element, "LineSeparatorColapseOpenAttributesSectionSection", m_LineSeparatorColapseOpenAttributesSectionSection, m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault);
			SaveAttribute(element, "LineSeparatorColapseCloseAttributesSectionSection", m_LineSeparatorColapseCloseAttributesSectionSection, m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault);
			SaveAttribute(element, "GridSection", m_GridSection, m_IsGridSectionDefault);
			SaveAttribute(element, "SectionFilterTabularSectionComponent", m_SectionFilterTabularSectionComponent, m_IsSectionFilterTabularSectionComponentDefault);
			SaveAttribute(element, "SectionAttributesSectionTabularSectionComponent", m_SectionAttributesSectionTabularSectionComponent, m_IsSectionAttributesSectionTabularSectionComponentDefault);
			// Last write before the path is read back and the serializing flag is reset; any pair
			// added to this class belongs above this line.
			SaveAttribute(element, "RuntimeColumnSelectionButtonTheme", m_RuntimeColumnSelectionButtonTheme, m_IsRuntimeColumnSelectionButtonThemeDefault);
            // The path is read back only after the element has been rewritten, so it matches the
            // element as saved.
            InternalPath = element.InternalPath;
            // Must stay after the last SaveAttribute so the flag covers every write.
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");

        }

        /// <summary>
        /// Writes a value only when it was explicitly set and is not null. Default values and nulls
        /// are left out, so the element falls back to its own default for them when it is read
        /// again. Because of the null check, a property set to null saves the same way as a
        /// default.
        /// </summary>
        private void SaveAttribute(PatternInstanceElement element, string attName, Object attValue, bool isAttDefault)
        {
            // A null here cannot be told apart from "never set" once saved. Setting a property to
            // null and saving makes it come back as the element's default on the next LoadFrom.
            if (!isAttDefault && attValue != null)
            {
                // Example: Button left at its default passes true and "Button_Standard", so
                // nothing is written; Button = "X" passes false and "X", so "X" is written; Button
                // = null passes false and null, so nothing is written either.
                element.Attributes.SilentSetPropertyValue(attName, attValue);
            }                
        }

        /// <summary>
        /// Builds the copy through the public setters, so every copied value arrives marked as
        /// non-default, even one that still holds its Initialize value. A later SaveTo on the copy
        /// therefore writes each non-null value explicitly instead of leaving it implied.
        /// ElementName, Parent and InternalPath are not copied, so the copy keeps
        /// "&lt;Unknown&gt;", no parent and no path until it is loaded or attached.
        /// </summary>
        public SettingsSubWorkWithThemeElement Clone()
        {
            // Example: a source whose Button still holds its default "Button_Standard" produces a
            // copy with the same text but a false flag, so SaveTo on the source writes no Button
            // attribute while SaveTo on the copy writes "Button_Standard".
            return new SettingsSubWorkWithThemeElement()
            {
				ErrorViewer = ErrorViewer,
				Button = Button,
				BigButton = BigButton,
				BigButtonLength = BigButtonLength,
				Grid = Grid,
				SearchButton = SearchButton,
				FirstColumnResizeValue = FirstColumnResizeValue,
				PageCount = PageCount,
				OrderCaption = OrderCaption,
				FilterAttributeDescription = FilterAttributeDescription,
				FilterAttributeLeftText = FilterAttributeLeftText,
				FilterAttributeRightText = FilterAttributeRightText,
				AttributesSectionBottomDescription = AttributesSectionBottomDescription,
				AttributesSectionBottomLeftText = AttributesSectionBottomLeftText,
				AttributesSectionBottomRightText = AttributesSectionBottomRightText,
				AttributesSectionTopDescription = AttributesSectionTopDescription,
				AttributesSectionTopLeftText = AttributesSectionTopLeftText,
				AttributesSectionTopRightText = AttributesSectionTopRightText,
				AttributesSectionLeftDescription = AttributesSectionLeftDescription,
				AttributesSectionLeftLeftText = AttributesSectionLeftLeftText,
				AttributesSectionLeftRightText = AttributesSectionLeftRightText,
				AttributesSectionRightDescription = AttributesSectionRightDescription,
				AttributesSectionRightLeftText = AttributesSectionRightLeftText,
				AttributesSectionRightRightText = AttributesSectionRightRightText,
				LineSeparatorFilterTitle = LineSeparatorFilterTitle,
				LineSeparatorAttributesSectionTitle = LineSeparatorAttributesSectionTitle,
				LineSeparatorColapseOpenFilterTitle = LineSeparatorColapseOpenFilterTitle,
				LineSeparatorColapseCloseFilterTitle = LineSeparatorColapseCloseFilterTitle,
				LineSeparatorColapseOpenAttributesSectionTitle = LineSeparatorColapseOpenAttributesSectionTitle,
				LineSeparatorColapseCloseAttributesSectionTitle = LineSeparatorColapseCloseAttributesSectionTitle,
				Action = Action,
				GridAction = GridAction,
				ActionAttribute = ActionAttribute,
				AttributeInFilter = AttributeInFilter,
				DateAttributeInFilter = DateAttributeInFilter,
				DateTimeAttributeInFilter = DateTimeAttributeInFilter,
				OrderByComboBox = OrderByComboBox,
				AttributeInGrid = AttributeInGrid,
				ImageInGrid = ImageInGrid,
				ComboBoxInGrid = ComboBoxInGrid,
				CheckBoxInGrid = CheckBoxInGrid,
				AttributesSectionBottomAttribute = AttributesSectionBottomAttribute,
				AttributesSectionTopAttribute = AttributesSectionTopAttribute,
				AttributesSectionLeftAttribute = AttributesSectionLeftAttribute,
				AttributesSectionRightAttribute = AttributesSectionRightAttribute,
				TableActionsLeft = TableActionsLeft,
				TableActionsRight = TableActionsRight,
				TableActionsTop = TableActionsTop,
				TableActionsBottom = TableActionsBottom,
				TableActionCombo = TableActionCombo,
				TablePagingLeft = TablePagingLeft,
				TablePagingRight = TablePagingRight,
				TableFilterNoSkipItems = TableFilterNoSkipItems,
				TableFilterContainer = TableFilterContainer,
				TableFilterTabContainer = TableFilterTabContainer,
				TableFormSectionTopContainer = TableFormSectionTopContainer,
				TableAttributesSectionTop = TableAttributesSectionTop,
				TableAttributesSectionTopNoSkipItems = TableAttributesSectionTopNoSkipItems,
				TableWebComponentTop = TableWebComponentTop,
				TableFormSectionBottomContainer = TableFormSectionBottomContainer,
				TableAttributesSectionBottom = TableAttributesSectionBottom,
				TableAttributesSectionBottomNoSkipItems = TableAttributesSectionBottomNoSkipItems,
				TableWebComponentBottom = TableWebComponentBottom,
				TableFormSectionLeftContainer = TableFormSectionLeftContainer,
				TableAttributesSectionLeft = TableAttributesSectionLeft,
				TableAttributesSectionLeftNoSkipItems = TableAttributesSectionLeftNoSkipItems,
				TableWebComponentLeft = TableWebComponentLeft,
				TableFormSectionRightContainer = TableFormSectionRightContainer,
				TableAttributesSectionRight = TableAttributesSectionRight,
				TableAttributesSectionRightNoSkipItems = TableAttributesSectionRightNoSkipItems,
				TableWebComponentRight = TableWebComponentRight,
				FilterGroup = FilterGroup,
				AttributesSectionTopGroup = AttributesSectionTopGroup,
				AttributesSectionBottomGroup = AttributesSectionBottomGroup,
				AttributesSectionLeftGroup = AttributesSectionLeftGroup,
				AttributesSectionRightGroup = AttributesSectionRightGroup,
				LineSeparatorFilterSection = LineSeparatorFilterSection,
				LineSeparatorAttributesSectionSection = LineSeparatorAttributesSectionSection,
				LineSeparatorColapseContentOpenFilter = LineSeparatorColapseContentOpenFilter,
				LineSeparatorColapseContentCloseFilter = LineSeparatorColapseContentCloseFilter,
				LineSeparatorColapseOpenFilterSection = LineSeparatorColapseOpenFilterSection,
				LineSeparatorColapseCloseFilterSection = LineSeparatorColapseCloseFilterSection,
				LineSeparatorColapseContentOpenAttributesSection = LineSeparatorColapseContentOpenAttributesSection,
				LineSeparatorColapseContentCloseAttributesSection = LineSeparatorColapseContentCloseAttributesSection,
				LineSeparatorColapseOpenAttributesSectionSection = LineSeparatorColapseOpenAttributesSectionSection,
				LineSeparatorColapseCloseAttributesSectionSection = LineSeparatorColapseCloseAttributesSectionSection,
				GridSection = GridSection,
				SectionFilterTabularSectionComponent = SectionFilterTabularSectionComponent,
				SectionAttributesSectionTabularSectionComponent = SectionAttributesSectionTabularSectionComponent,
				RuntimeColumnSelectionButtonTheme = RuntimeColumnSelectionButtonTheme,
            };
        }
        /// <summary>
        /// The interface clone is the same member-by-member copy as the typed Clone, with the same
        /// is-default behaviour.
        /// </summary>
        IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// There are no child elements, so an empty path resolves to this object and any non-empty
        /// path throws, naming its first segment. A null path throws at the Count check.
        /// </summary>
        internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				// Returns the object itself, not a copy, so callers that resolve the empty path
				// edit these settings directly.
				return this;
			}

			// Only the first segment is used, and only for the error message.
			string childName = path[0];

			// Example: a path ["Grid"] throws with the message "Child 'Grid' not found in '...'",
			// where the second part is this type's full name as produced by GetType().
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
		}

        /// <summary>
        /// Always returns the fixed text "SubWorkWith", whatever the element name is.
        /// </summary>
        public override string ToString()
        {
            // ElementName is not part of the text, so two elements with different names print the
            // same.
            return "SubWorkWith";
        }
	}
}
