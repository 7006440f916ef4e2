/*
 * Stores the style class names and two int values for one work-with theme, and pairs each one with
 * a flag that is true while it still holds its built-in default. Initialize sets the built-in
 * values and sets every flag true, and each public setter stores a value and clears its flag.
 * LoadFrom resets the object, then copies each value and its flag from a pattern instance element
 * of type WorkWithTheme. SaveTo clears such an element and writes back only values that are
 * flagged as changed and are not null, while a serializing marker is set on the element. Clone
 * rebuilds a copy through the setters, and GetElement resolves only the empty path. Initialize,
 * LoadFrom, SaveTo and Clone handle the properties in one shared order, and each attribute name
 * string equals its property name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.SettingInterfaces;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Per-theme style names for generated "work with" pages. Every value has a paired flag that is
	/// true while it still holds its built-in default. Setters clear the flag, LoadFrom takes it
	/// from the element, and SaveTo writes only values whose flag is false. One class serves all
	/// the theme interfaces listed.
	/// </summary>
	public class SettingsWorkWithThemeElement : IGarroTixSettingsElement, 
	GarmeLin.SELDAZO.Common.SettingInterfaces.IActionsTheme, 
	GarmeLin.SELDAZO.Common.SettingInterfaces.IGridObjectTheme, 
	GarmeLin.SELDAZO.Common.SettingInterfaces.IGridTheme, 
	GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsThemeElement, 
	GarmeLin.SELDAZO.Common.SettingInterfaces.IComponentTheme, 
	GarmeLin.SELDAZO.Common.SettingInterfaces.IButtonTheme, 
	GarmeLin.SELDAZO.Common.SettingInterfaces.ITitleTheme, 
	GarmeLin.SELDAZO.Common.SettingInterfaces.IImageTheme, 
	GarmeLin.SELDAZO.Common.SettingInterfaces.IErrorViewerTheme, 
	GarmeLin.SELDAZO.Common.SettingInterfaces.IFormSectionTheme, 
	GarmeLin.SELDAZO.Common.SettingInterfaces.IActionGroupTheme, 
	GarmeLin.SELDAZO.Common.SettingInterfaces.IFixedDataTheme, 
	GarmeLin.SELDAZO.Common.SettingInterfaces.ISearchButtonTheme
{
		
		
		/// <summary>
		/// Protected, unlike the other fields, so derived types can read or change the name.
		/// Initialize sets it to "&lt;Unknown&gt;".
		/// </summary>
		protected string m_ElementName;
		/// <summary>
		/// This string field and every string field after it comes with a bool named
		/// m_Is...Default. Initialize, the property setter and LoadFrom always assign both halves
		/// of a pair together, and SaveTo reads them together. If one half is changed anywhere
		/// else, SaveTo can write a value that should be skipped, or skip one that should be
		/// written.
		/// </summary>
		private string m_ErrorViewer;
		/// <summary>
		/// The flag is true after Initialize, and also after a load in which the element reports
		/// ErrorViewer as default. Any assignment through the ErrorViewer property sets it to
		/// false. SaveTo looks only at this flag and at null, and never compares the string with
		/// the literal "ErrorViewer", so a value equal to the default is still written once the
		/// flag is false.
		/// </summary>
		private bool m_IsErrorViewerDefault;
		private string m_Button;
		private bool m_IsButtonDefault;
		/// <summary>
		/// m_BigButton is a separate style with its own flag. It is not derived from m_Button, and
		/// setting either property leaves the other one untouched.
		/// </summary>
		private string m_BigButton;
		private bool m_IsBigButtonDefault;
		/// <summary>
		/// Integer setting with a default of 12. The int type matters for LoadFrom, which reads it
		/// as int.
		/// </summary>
		private int m_BigButtonLength;
		/// <summary>
		/// This flag alone decides whether SaveTo writes m_BigButtonLength. An int boxed into an
		/// object is never null, so the null test in SaveAttribute cannot skip it.
		/// </summary>
		private bool m_IsBigButtonLengthDefault;
		/// <summary>
		/// The grid style is kept apart from m_GridSection further down and from the per-cell grid
		/// styles such as m_AttributeInGrid. Each has its own attribute name, so changing one does
		/// not affect the others.
		/// </summary>
		private string m_Grid;
		private bool m_IsGridDefault;
		private string m_SearchButton;
		private bool m_IsSearchButtonDefault;
		/// <summary>
		/// Integer setting with a default of 50, read as int by LoadFrom.
		/// </summary>
		private int m_FirstColumnResizeValue;
		/// <summary>
		/// Worked example: on a fresh instance the value is 50 and this flag is true, so SaveTo
		/// writes nothing for it. After FirstColumnResizeValue = 80, the flag is false and SaveTo
		/// writes 80 under "FirstColumnResizeValue".
		/// </summary>
		private bool m_IsFirstColumnResizeValueDefault;
		private string m_Title;
		private bool m_IsTitleDefault;
		/// <summary>
		/// m_PageCount and m_OrderCaption are text-block styles, grouped with m_Title and the
		/// fixed-data bottom description that follows.
		/// </summary>
		private string m_PageCount;
		private bool m_IsPageCountDefault;
		private string m_OrderCaption;
		private bool m_IsOrderCaptionDefault;
		/// <summary>
		/// The fixed-data bottom area has three styles: a description, a left text and a right
		/// text. Each has its own flag, so setting one of them makes SaveTo write only that one.
		/// </summary>
		private string m_FixedDataBottomDescription;
		private bool m_IsFixedDataBottomDescriptionDefault;
		private string m_FixedDataBottomLeftText;
		private bool m_IsFixedDataBottomLeftTextDefault;
		private string m_FixedDataBottomRightText;
		private bool m_IsFixedDataBottomRightTextDefault;
		/// <summary>
		/// The filter attributes follow the same pattern of description, left text and right text
		/// as the fixed-data bottom area above.
		/// </summary>
		private string m_FilterAttributeDescription;
		private bool m_IsFilterAttributeDescriptionDefault;
		private string m_FilterAttributeLeftText;
		private bool m_IsFilterAttributeLeftTextDefault;
		private string m_FilterAttributeRightText;
		private bool m_IsFilterAttributeRightTextDefault;
		/// <summary>
		/// Twelve string fields follow for the attributes sections. Each of Bottom, Top, Left and
		/// Right, in that order, has a description, a left text and a right text. Initialize,
		/// LoadFrom, SaveTo and Clone handle them in this same order.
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
		/// Title styles for the plain line separators of the filter, fixed data and attributes
		/// sections, one for each area.
		/// </summary>
		private string m_LineSeparatorFilterTitle;
		private bool m_IsLineSeparatorFilterTitleDefault;
		private string m_LineSeparatorFixedDataTitle;
		private bool m_IsLineSeparatorFixedDataTitleDefault;
		private string m_LineSeparatorAttributesSectionTitle;
		private bool m_IsLineSeparatorAttributesSectionTitleDefault;
		/// <summary>
		/// Six collapse title fields follow, an open one and a close one for each of fixed data,
		/// filter and attributes section. Each field has its own flag, so the open and close titles
		/// of an area can be saved independently.
		/// </summary>
		private string m_LineSeparatorColapseOpenFixedDataTitle;
		private bool m_IsLineSeparatorColapseOpenFixedDataTitleDefault;
		private string m_LineSeparatorColapseCloseFixedDataTitle;
		private bool m_IsLineSeparatorColapseCloseFixedDataTitleDefault;
		private string m_LineSeparatorColapseOpenFilterTitle;
		private bool m_IsLineSeparatorColapseOpenFilterTitleDefault;
		private string m_LineSeparatorColapseCloseFilterTitle;
		private bool m_IsLineSeparatorColapseCloseFilterTitleDefault;
		private string m_LineSeparatorColapseOpenAttributesSectionTitle;
		private bool m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault;
		private string m_LineSeparatorColapseCloseAttributesSectionTitle;
		private bool m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault;
		/// <summary>
		/// Three action styles: one for actions, one for grid actions and one for the action
		/// attribute. Each is loaded and saved under its own attribute name.
		/// </summary>
		private string m_Action;
		private bool m_IsActionDefault;
		private string m_GridAction;
		private bool m_IsGridActionDefault;
		private string m_ActionAttribute;
		private bool m_IsActionAttributeDefault;
		/// <summary>
		/// Attribute styles by placement: fixed data, bottom fixed data, filter, date filter and
		/// date-time filter, followed by the order-by combo box.
		/// </summary>
		private string m_AttributeInFixedData;
		private bool m_IsAttributeInFixedDataDefault;
		private string m_AttributeInBottomFixedData;
		private bool m_IsAttributeInBottomFixedDataDefault;
		private string m_AttributeInFilter;
		private bool m_IsAttributeInFilterDefault;
		private string m_DateAttributeInFilter;
		private bool m_IsDateAttributeInFilterDefault;
		private string m_DateTimeAttributeInFilter;
		private bool m_IsDateTimeAttributeInFilterDefault;
		private string m_OrderByComboBox;
		private bool m_IsOrderByComboBoxDefault;
		/// <summary>
		/// Grid cell styles for a plain attribute, an image, a combo box and a check box shown in
		/// the grid.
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
		/// One attribute style per attributes section, in the order Bottom, Top, Left, Right.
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
		/// Three table styles for fixed data: the first row, the bottom area and the no-skip-items
		/// table.
		/// </summary>
		private string m_TableFirstRowFixedData;
		private bool m_IsTableFirstRowFixedDataDefault;
		private string m_TableBottomFixedData;
		private bool m_IsTableBottomFixedDataDefault;
		private string m_TableFixedDataNoSkipItems;
		private bool m_IsTableFixedDataNoSkipItemsDefault;
		/// <summary>
		/// Five action table styles: left, right, top and bottom, plus the action combo table. Each
		/// has its own flag, so changing one writes only that one.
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
		/// Left and right paging table styles.
		/// </summary>
		private string m_TablePagingLeft;
		private bool m_IsTablePagingLeftDefault;
		private string m_TablePagingRight;
		private bool m_IsTablePagingRightDefault;
		/// <summary>
		/// Three filter table styles: no-skip items, the container and the tab container.
		/// </summary>
		private string m_TableFilterNoSkipItems;
		private bool m_IsTableFilterNoSkipItemsDefault;
		private string m_TableFilterContainer;
		private bool m_IsTableFilterContainerDefault;
		private string m_TableFilterTabContainer;
		private bool m_IsTableFilterTabContainerDefault;
		/// <summary>
		/// From here the tables come in four blocks, Top, Bottom, Left and Right. Each block holds
		/// a form-section container, an attributes-section table, a no-skip-items table and a
		/// web-component table, which makes sixteen pairs in all.
		/// </summary>
		private string m_TableFormSectionTopContainer;
		private bool m_IsTableFormSectionTopContainerDefault;
		private string m_TableAttributesSectionTop;
		private bool m_IsTableAttributesSectionTopDefault;
		private string m_TableAttributesSectionTopNoSkipItems;
		private bool m_IsTableAttributesSectionTopNoSkipItemsDefault;
		private string m_TableWebComponentTop;
		private bool m_IsTableWebComponentTopDefault;
		private string m_TableFormSectionBottomContainer;
		private bool m_IsTableFormSectionBottomContainerDefault;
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
		/// Group styles for filter, fixed data and the four attributes sections.
		/// </summary>
		private string m_FilterGroup;
		private bool m_IsFilterGroupDefault;
		private string m_FixedDataGroup;
		private bool m_IsFixedDataGroupDefault;
		private string m_AttributesSectionTopGroup;
		private bool m_IsAttributesSectionTopGroupDefault;
		private string m_AttributesSectionBottomGroup;
		private bool m_IsAttributesSectionBottomGroupDefault;
		private string m_AttributesSectionLeftGroup;
		private bool m_IsAttributesSectionLeftGroupDefault;
		private string m_AttributesSectionRightGroup;
		private bool m_IsAttributesSectionRightGroupDefault;
		/// <summary>
		/// Section styles for the plain separators, one each for fixed data, filter and attributes
		/// section.
		/// </summary>
		private string m_LineSeparatorFixedDataSection;
		private bool m_IsLineSeparatorFixedDataSectionDefault;
		private string m_LineSeparatorFilterSection;
		private bool m_IsLineSeparatorFilterSectionDefault;
		private string m_LineSeparatorAttributesSectionSection;
		private bool m_IsLineSeparatorAttributesSectionSectionDefault;
		/// <summary>
		/// For each of fixed data, filter and attributes section, four collapse styles follow in
		/// this order: content open, content close, separator open and separator close. That makes
		/// twelve pairs in total.
		/// </summary>
		private string m_LineSeparatorColapseContentOpenFixedData;
		private bool m_IsLineSeparatorColapseContentOpenFixedDataDefault;
		private string m_LineSeparatorColapseContentCloseFixedData;
		private bool m_IsLineSeparatorColapseContentCloseFixedDataDefault;
		private string m_LineSeparatorColapseOpenFixedDataSection;
		private bool m_IsLineSeparatorColapseOpenFixedDataSectionDefault;
		private string m_LineSeparatorColapseCloseFixedDataSection;
		private bool m_IsLineSeparatorColapseCloseFixedDataSectionDefault;
		private string m_LineSeparatorColapseContentOpenFilter;
		private bool m_IsLineSeparatorColapseContentOpenFilterDefault;
		private string m_LineSeparatorColapseContentCloseFilter;
		private bool m_IsLineSeparatorColapseContentCloseFilterDefault;
		private string m_LineSeparatorColapseOpenFilterSection;
		private bool m_IsLineSeparatorColapseOpenFilterSectionDefault;
		private string m_LineSeparatorColapseCloseFilterSection;
		private bool m_IsLineSeparatorColapseCloseFilterSectionDefault;
		private string m_LineSeparatorColapseContentOpenAttributesSection;
		private bool m_IsLineSeparatorColapseContentOpenAttributesSectionDefault;
		private string m_LineSeparatorColapseContentCloseAttributesSection;
		private bool m_IsLineSeparatorColapseContentCloseAttributesSectionDefault;
		private string m_LineSeparatorColapseOpenAttributesSectionSection;
		private bool m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault;
		private string m_LineSeparatorColapseCloseAttributesSectionSection;
		private bool m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault;
		/// <summary>
		/// Section style for the grid. The next three fields are the tabular section components for
		/// fixed data, filter and attributes section.
		/// </summary>
		private string m_GridSection;
		private bool m_IsGridSectionDefault;
		private string m_SectionFixedDataTabularSectionComponent;
		private bool m_IsSectionFixedDataTabularSectionComponentDefault;
		private string m_SectionFilterTabularSectionComponent;
		private bool m_IsSectionFilterTabularSectionComponentDefault;
		private string m_SectionAttributesSectionTabularSectionComponent;
		private bool m_IsSectionAttributesSectionTabularSectionComponentDefault;
		/// <summary>
		/// The last pair. Initialize, LoadFrom, SaveTo and Clone each handle it as their final
		/// entry.
		/// </summary>
		private string m_RuntimeColumnSelectionButtonTheme;
		private bool m_IsRuntimeColumnSelectionButtonThemeDefault;


		/// <summary>
		/// Set only through the internal Parent setter. It stays null after construction and in
		/// clones.
		/// </summary>
		private SettingsThemeElement m_Parent;
		/// <summary>
		/// Null on a new instance and on a clone, and Initialize does not reset it. LoadFrom and
		/// SaveTo both overwrite it with the element's path, so after a save it holds the path of
		/// the element that was last written.
		/// </summary>
		private string m_InternalPath;

		/// <summary>
		/// A new instance starts with all built-in defaults and every default flag true.
		/// </summary>
		public SettingsWorkWithThemeElement()
		{
			// Without this call every string field would be null and every flag false. SaveTo
			// would then skip the strings but write both ints as 0, because their flags would be
			// false and a boxed int is never null.
			Initialize();
		}

		/// <summary>
		/// Restores every style value to its built-in default and marks each as default. LoadFrom
		/// calls it before reading so that no earlier state leaks through. It also resets the
		/// element name but leaves Parent and InternalPath untouched.
		/// </summary>
		public void Initialize()
		{
			// If Initialize is called on an instance that has already been loaded, the name goes
			// back to this placeholder while InternalPath keeps the loaded path. The two then no
			// longer match until the next LoadFrom.
			m_ElementName = "<Unknown>";
			// Defaults are assigned to the fields directly and not through the properties, and
			// that is what keeps each flag true. Going through a setter here would clear the flag
			// and make SaveTo write every default.
			m_ErrorViewer = "ErrorViewer";
			m_IsErrorViewerDefault = true;
			// Button and BigButton both start as "Button_Standard". Because each has its own flag,
			// changing one leaves the other at its default, and SaveTo does not write the
			// unchanged one.
			m_Button = "Button_Standard";
			m_IsButtonDefault = true;
			m_BigButton = "Button_Standard";
			m_IsBigButtonDefault = true;
			// Default BigButtonLength of 12, flagged as default so SaveTo will not write it.
			m_BigButtonLength = 12;
			m_IsBigButtonLengthDefault = true;
			// The default grid style is "Grid_WorkWith". The grid section style further down has a
			// different default, "Section_Grid".
			m_Grid = "Grid_WorkWith";
			m_IsGridDefault = true;
			// Several defaults are empty strings, for example SearchButton and the left and right
			// text styles. An empty string is not null, so once its flag is cleared SaveTo does
			// write it.
			m_SearchButton = "";
			m_IsSearchButtonDefault = true;
			// Default FirstColumnResizeValue of 50.
			m_FirstColumnResizeValue = 50;
			m_IsFirstColumnResizeValueDefault = true;
			// The title, page count, order caption and fixed-data bottom description defaults all
			// begin with "TextBlock_", and so do the line separator titles further down.
			m_Title = "TextBlock_Title";
			m_IsTitleDefault = true;
			m_PageCount = "TextBlock_Page";
			m_IsPageCountDefault = true;
			m_OrderCaption = "TextBlock_OrderBy";
			m_IsOrderCaptionDefault = true;
			// In the fixed-data bottom area only the description has a non-empty default; its left
			// and right texts start as "".
			m_FixedDataBottomDescription = "TextBlock_FixedDataBottomDesc";
			m_IsFixedDataBottomDescriptionDefault = true;
			m_FixedDataBottomLeftText = "";
			m_IsFixedDataBottomLeftTextDefault = true;
			m_FixedDataBottomRightText = "";
			m_IsFixedDataBottomRightTextDefault = true;
			// From here through the right attributes section, fifteen text fields start as "":
			// three for the filter attribute and twelve for the attributes sections. On a fresh
			// instance each of them reads as "" and not null.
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
			// The plain separator titles are "TextBlock_LineSeparator" followed by the area name.
			// The collapse titles below use the same names with "Colapse" added at the end, for
			// example "TextBlock_LineSeparatorFixedData" becomes
			// "TextBlock_LineSeparatorFixedDataColapse".
			m_LineSeparatorFilterTitle = "TextBlock_LineSeparatorFilter";
			m_IsLineSeparatorFilterTitleDefault = true;
			m_LineSeparatorFixedDataTitle = "TextBlock_LineSeparatorFixedData";
			m_IsLineSeparatorFixedDataTitleDefault = true;
			m_LineSeparatorAttributesSectionTitle = "TextBlock_LineSeparatorAttributesSection";
			m_IsLineSeparatorAttributesSectionTitleDefault = true;
			// The open and close title styles of each collapsible separator share one default
			// name. Changing one does not change the other, because each has its own field and
			// flag.
			m_LineSeparatorColapseOpenFixedDataTitle = "TextBlock_LineSeparatorFixedDataColapse";
			m_IsLineSeparatorColapseOpenFixedDataTitleDefault = true;
			m_LineSeparatorColapseCloseFixedDataTitle = "TextBlock_LineSeparatorFixedDataColapse";
			m_IsLineSeparatorColapseCloseFixedDataTitleDefault = true;
			m_LineSeparatorColapseOpenFilterTitle = "TextBlock_LineSeparatorFilterColapse";
			m_IsLineSeparatorColapseOpenFilterTitleDefault = true;
			m_LineSeparatorColapseCloseFilterTitle = "TextBlock_LineSeparatorFilterColapse";
			m_IsLineSeparatorColapseCloseFilterTitleDefault = true;
			m_LineSeparatorColapseOpenAttributesSectionTitle = "TextBlock_LineSeparatorAttributesSectionColapse";
			m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault = true;
			m_LineSeparatorColapseCloseAttributesSectionTitle = "TextBlock_LineSeparatorAttributesSectionColapse";
			m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault = true;
			// Action and GridAction both start as "Image_Action", while ActionAttribute two lines
			// down starts as "Attribute_Action".
			m_Action = "Image_Action";
			m_IsActionDefault = true;
			m_GridAction = "Image_Action";
			m_IsGridActionDefault = true;
			m_ActionAttribute = "Attribute_Action";
			m_IsActionAttributeDefault = true;
			// The fixed-data, bottom fixed-data and filter attribute defaults all begin with
			// "Attribute_". The date and date-time filter defaults add "Date" or "DateTime" to the
			// filter name.
			m_AttributeInFixedData = "Attribute_FixedData";
			m_IsAttributeInFixedDataDefault = true;
			m_AttributeInBottomFixedData = "Attribute_FixedDataBottom";
			m_IsAttributeInBottomFixedDataDefault = true;
			m_AttributeInFilter = "Attribute_Filter";
			m_IsAttributeInFilterDefault = true;
			m_DateAttributeInFilter = "Attribute_FilterDate";
			m_IsDateAttributeInFilterDefault = true;
			m_DateTimeAttributeInFilter = "Attribute_FilterDateTime";
			m_IsDateTimeAttributeInFilterDefault = true;
			m_OrderByComboBox = "Attribute_Combo_OrderBy";
			m_IsOrderByComboBoxDefault = true;
			// The attribute and image grid cell defaults begin with "Attribute_", while the combo
			// box and check box defaults, "ComboAttributeInGrid" and "CheckBoxInGrid", do not.
			m_AttributeInGrid = "Attribute_Grid";
			m_IsAttributeInGridDefault = true;
			m_ImageInGrid = "Attribute_Image_Grid";
			m_IsImageInGridDefault = true;
			m_ComboBoxInGrid = "ComboAttributeInGrid";
			m_IsComboBoxInGridDefault = true;
			m_CheckBoxInGrid = "CheckBoxInGrid";
			m_IsCheckBoxInGridDefault = true;
			// Bottom starts as "Attribute_Box", while Top, Left and Right share
			// "Attribute_FormSection". On a fresh instance the bottom section therefore differs
			// from the other three.
			m_AttributesSectionBottomAttribute = "Attribute_Box";
			m_IsAttributesSectionBottomAttributeDefault = true;
			m_AttributesSectionTopAttribute = "Attribute_FormSection";
			m_IsAttributesSectionTopAttributeDefault = true;
			m_AttributesSectionLeftAttribute = "Attribute_FormSection";
			m_IsAttributesSectionLeftAttributeDefault = true;
			m_AttributesSectionRightAttribute = "Attribute_FormSection";
			m_IsAttributesSectionRightAttributeDefault = true;
			// The first-row and bottom fixed-data tables start as "", while the fixed-data no-skip
			// table starts as "Table_NoSkipItems". That is the same name used by the four
			// attributes-section no-skip tables, so five fields share it.
			m_TableFirstRowFixedData = "";
			m_IsTableFirstRowFixedDataDefault = true;
			m_TableBottomFixedData = "";
			m_IsTableBottomFixedDataDefault = true;
			m_TableFixedDataNoSkipItems = "Table_NoSkipItems";
			m_IsTableFixedDataNoSkipItemsDefault = true;
			// The four side action tables and the action combo table all start as
			// "Table_ActionsContainer": five fields with one shared starting value and five
			// separate flags.
			m_TableActionsLeft = "Table_ActionsContainer";
			m_IsTableActionsLeftDefault = true;
			m_TableActionsRight = "Table_ActionsContainer";
			m_IsTableActionsRightDefault = true;
			m_TableActionsTop = "Table_ActionsContainer";
			m_IsTableActionsTopDefault = true;
			m_TableActionsBottom = "Table_ActionsContainer";
			m_IsTableActionsBottomDefault = true;
			m_TableActionCombo = "Table_ActionsContainer";
			m_IsTableActionComboDefault = true;
			// Both paging tables start as "".
			m_TablePagingLeft = "";
			m_IsTablePagingLeftDefault = true;
			m_TablePagingRight = "";
			m_IsTablePagingRightDefault = true;
			// The filter no-skip table starts as "Table_NoSkipFilters", not the
			// "Table_NoSkipItems" used elsewhere. The filter container and filter tab container
			// both start as "FilterContainerTable".
			m_TableFilterNoSkipItems = "Table_NoSkipFilters";
			m_IsTableFilterNoSkipItemsDefault = true;
			m_TableFilterContainer = "FilterContainerTable";
			m_IsTableFilterContainerDefault = true;
			m_TableFilterTabContainer = "FilterContainerTable";
			m_IsTableFilterTabContainerDefault = true;
			// Top block defaults: the container and web-component tables are
			// "Table_FormSectionContainer", the attributes-section table is "StandardTable", and
			// the no-skip table is "Table_NoSkipItems". The Left and Right blocks start the same
			// way.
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
			// The Bottom block differs from the other three sides only here: its
			// attributes-section table starts as "Table_Summary" instead of "StandardTable".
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
			// The filter and fixed-data groups have their own defaults, while the four
			// attributes-section groups share "Group_FormSection".
			m_FilterGroup = "Group_Filter";
			m_IsFilterGroupDefault = true;
			m_FixedDataGroup = "Group_FixedData";
			m_IsFixedDataGroupDefault = true;
			m_AttributesSectionTopGroup = "Group_FormSection";
			m_IsAttributesSectionTopGroupDefault = true;
			m_AttributesSectionBottomGroup = "Group_FormSection";
			m_IsAttributesSectionBottomGroupDefault = true;
			m_AttributesSectionLeftGroup = "Group_FormSection";
			m_IsAttributesSectionLeftGroupDefault = true;
			m_AttributesSectionRightGroup = "Group_FormSection";
			m_IsAttributesSectionRightGroupDefault = true;
			// Each plain separator section is "Section_LineSeparator" followed by the area name,
			// for example "Section_LineSeparatorFilter".
			m_LineSeparatorFixedDataSection = "Section_LineSeparatorFixedData";
			m_IsLineSeparatorFixedDataSectionDefault = true;
			m_LineSeparatorFilterSection = "Section_LineSeparatorFilter";
			m_IsLineSeparatorFilterSectionDefault = true;
			m_LineSeparatorAttributesSectionSection = "Section_LineSeparatorAttributesSection";
			m_IsLineSeparatorAttributesSectionSectionDefault = true;
			// The content-open styles default to the same section class as the tabular section
			// components. The content-close styles use a separate name.
			m_LineSeparatorColapseContentOpenFixedData = "Section_TabularSectionComponent";
			m_IsLineSeparatorColapseContentOpenFixedDataDefault = true;
			// All three content-close styles, for fixed data, filter and attributes section, start
			// as "Section_Basic_DisplayNone".
			m_LineSeparatorColapseContentCloseFixedData = "Section_Basic_DisplayNone";
			m_IsLineSeparatorColapseContentCloseFixedDataDefault = true;
			// The separator open and close section styles add "ColapseOpen" or "ColapseClose" to
			// the plain separator section name, for example "Section_LineSeparatorFixedData"
			// becomes "Section_LineSeparatorFixedDataColapseOpen".
			m_LineSeparatorColapseOpenFixedDataSection = "Section_LineSeparatorFixedDataColapseOpen";
			m_IsLineSeparatorColapseOpenFixedDataSectionDefault = true;
			m_LineSeparatorColapseCloseFixedDataSection = "Section_LineSeparatorFixedDataColapseClose";
			m_IsLineSeparatorColapseCloseFixedDataSectionDefault = true;
			m_LineSeparatorColapseContentOpenFilter = "Section_TabularSectionComponent";
			m_IsLineSeparatorColapseContentOpenFilterDefault = true;
			m_LineSeparatorColapseContentCloseFilter = "Section_Basic_DisplayNone";
			m_IsLineSeparatorColapseContentCloseFilterDefault = true;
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
			// The grid section starts as "Section_Grid", which is separate from the
			// "Grid_WorkWith" default of Grid.
			m_GridSection = "Section_Grid";
			m_IsGridSectionDefault = true;
			// Six fields start as "Section_TabularSectionComponent": the three content-open
			// collapse styles above and these three tabular section components.
			m_SectionFixedDataTabularSectionComponent = "Section_TabularSectionComponent";
			m_IsSectionFixedDataTabularSectionComponentDefault = true;
			m_SectionFilterTabularSectionComponent = "Section_TabularSectionComponent";
			m_IsSectionFilterTabularSectionComponentDefault = true;
			m_SectionAttributesSectionTabularSectionComponent = "Section_TabularSectionComponent";
			m_IsSectionAttributesSectionTabularSectionComponentDefault = true;
			// The last default. It must stay in step with the matching entries in LoadFrom, SaveTo
			// and Clone.
			m_RuntimeColumnSelectionButtonTheme = "SELDAZOActionGridImage";
			m_IsRuntimeColumnSelectionButtonThemeDefault = true;
		}
		
		/// <summary>
		/// Reaches the settings through the parent cast to IGarroTixSettingsElement. It requires
		/// Parent to be set, which the constructor and Initialize do not do.
		/// </summary>
		public GarroTixSettings Settings
		{ 
			// For a non-null Parent the cast always succeeds, because the explicit interface
			// Parent below returns a SettingsThemeElement as an IGarroTixSettingsElement without a
			// cast. If Parent is null, reading .Settings throws NullReferenceException, so this
			// getter fails on a new or cloned instance.
			get { return (((IGarroTixSettingsElement)this.Parent)).Settings; }
		}
			
		/// <summary>
		/// The owning theme element. Only code in this assembly can assign it, and Clone does not
		/// copy it.
		/// </summary>
		public SettingsThemeElement Parent
		{ 
			// Returns the stored reference. Settings and the explicit interface Parent both read
			// through this getter, so all three always see the same object.
			get { return m_Parent; }
			internal set
			{
				// There is no null check and no other side effect. Assigning null detaches the
				// element, after which Settings throws again, and InternalPath and the style
				// values stay as they were.
				m_Parent = value;
			}		
		}

		/// <summary>
		/// Explicit interface view of Parent, returning the same SettingsThemeElement.
		/// </summary>
		IGarroTixSettingsElement IGarroTixSettingsElement.Parent
		{
			// Callers that hold only IGarroTixSettingsElement get null here while Parent is unset.
			get { return this.Parent; }
		}
				
		/// <summary>
		/// Holds "&lt;Unknown&gt;" until LoadFrom takes the element's name. It has no setter.
		/// </summary>
		internal string ElementName
		{ 
			// Within this class only Initialize and LoadFrom write m_ElementName.
			get { return m_ElementName; }
		}
			
		/// <summary>
		/// The getter returns the field unchanged. After LoadFrom it holds whatever the element
		/// returned, which can differ from "ErrorViewer" even while the flag is true.
		/// </summary>
		public string ErrorViewer
		{ 
			get { return m_ErrorViewer; }
			// Every setter stores the value and marks it as no longer default, even when the new
			// value equals the default or is null. A null value still counts as set here, but
			// SaveAttribute skips it.
			set
			{
				m_ErrorViewer = value;
				m_IsErrorViewerDefault = false;				
			}		
		}
			
		public string Button
		{ 
			get { return m_Button; }
			set
			{
				m_Button = value;
				m_IsButtonDefault = false;				
			}		
		}
			
		public string BigButton
		{ 
			get { return m_BigButton; }
			set
			{
				m_BigButton = value;
				m_IsBigButtonDefault = false;				
			}		
		}
			
		/// <summary>
		/// The setter accepts any int, including 0 and negative values. For example,
		/// BigButtonLength = -1 stores -1, clears the flag, and SaveTo then writes -1.
		/// </summary>
		public int BigButtonLength
		{ 
			get { return m_BigButtonLength; }
			// Any assignment clears the default flag, so SaveTo will write this int even if it is
			// set back to 12.
			set
			{
				m_BigButtonLength = value;
				m_IsBigButtonLengthDefault = false;				
			}		
		}
			
		public string Grid
		{ 
			get { return m_Grid; }
			set
			{
				m_Grid = value;
				m_IsGridDefault = false;				
			}		
		}
			
		public string SearchButton
		{ 
			get { return m_SearchButton; }
			set
			{
				m_SearchButton = value;
				m_IsSearchButtonDefault = false;				
			}		
		}
			
		/// <summary>
		/// As with BigButtonLength there is no range check, so any int is stored and later written.
		/// </summary>
		public int FirstColumnResizeValue
		{ 
			get { return m_FirstColumnResizeValue; }
			// Any assignment clears the default flag, so SaveTo will write this int even if it is
			// set back to 50.
			set
			{
				m_FirstColumnResizeValue = value;
				m_IsFirstColumnResizeValueDefault = false;				
			}		
		}
			
		/// <summary>
		/// Worked example: on a fresh instance, Title = "Custom_Title" is the only assignment.
		/// SaveTo then calls SilentSetPropertyValue with a value only for "Title", because every
		/// other flag is still true.
		/// </summary>
		public string Title
		{ 
			get { return m_Title; }
			set
			{
				m_Title = value;
				m_IsTitleDefault = false;				
			}		
		}
			
		public string PageCount
		{ 
			get { return m_PageCount; }
			set
			{
				m_PageCount = value;
				m_IsPageCountDefault = false;				
			}		
		}
			
		public string OrderCaption
		{ 
			get { return m_OrderCaption; }
			set
			{
				m_OrderCaption = value;
				m_IsOrderCaptionDefault = false;				
			}		
		}
			
		public string FixedDataBottomDescription
		{ 
			get { return m_FixedDataBottomDescription; }
			set
			{
				m_FixedDataBottomDescription = value;
				m_IsFixedDataBottomDescriptionDefault = false;				
			}		
		}
			
		public string FixedDataBottomLeftText
		{ 
			get { return m_FixedDataBottomLeftText; }
			set
			{
				m_FixedDataBottomLeftText = value;
				m_IsFixedDataBottomLeftTextDefault = false;				
			}		
		}
			
		public string FixedDataBottomRightText
		{ 
			get { return m_FixedDataBottomRightText; }
			set
			{
				m_FixedDataBottomRightText = value;
				m_IsFixedDataBottomRightTextDefault = false;				
			}		
		}
			
		public string FilterAttributeDescription
		{ 
			get { return m_FilterAttributeDescription; }
			set
			{
				m_FilterAttributeDescription = value;
				m_IsFilterAttributeDescriptionDefault = false;				
			}		
		}
			
		public string FilterAttributeLeftText
		{ 
			get { return m_FilterAttributeLeftText; }
			set
			{
				m_FilterAttributeLeftText = value;
				m_IsFilterAttributeLeftTextDefault = false;				
			}		
		}
			
		public string FilterAttributeRightText
		{ 
			get { return m_FilterAttributeRightText; }
			set
			{
				m_FilterAttributeRightText = value;
				m_IsFilterAttributeRightTextDefault = false;				
			}		
		}
			
		public string AttributesSectionBottomDescription
		{ 
			get { return m_AttributesSectionBottomDescription; }
			set
			{
				m_AttributesSectionBottomDescription = value;
				m_IsAttributesSectionBottomDescriptionDefault = false;				
			}		
		}
			
		public string AttributesSectionBottomLeftText
		{ 
			get { return m_AttributesSectionBottomLeftText; }
			set
			{
				m_AttributesSectionBottomLeftText = value;
				m_IsAttributesSectionBottomLeftTextDefault = false;				
			}		
		}
			
		public string AttributesSectionBottomRightText
		{ 
			get { return m_AttributesSectionBottomRightText; }
			set
			{
				m_AttributesSectionBottomRightText = value;
				m_IsAttributesSectionBottomRightTextDefault = false;				
			}		
		}
			
		public string AttributesSectionTopDescription
		{ 
			get { return m_AttributesSectionTopDescription; }
			set
			{
				m_AttributesSectionTopDescription = value;
				m_IsAttributesSectionTopDescriptionDefault = false;				
			}		
		}
			
		public string AttributesSectionTopLeftText
		{ 
			get { return m_AttributesSectionTopLeftText; }
			set
			{
				m_AttributesSectionTopLeftText = value;
				m_IsAttributesSectionTopLeftTextDefault = false;				
			}		
		}
			
		public string AttributesSectionTopRightText
		{ 
			get { return m_AttributesSectionTopRightText; }
			set
			{
				m_AttributesSectionTopRightText = value;
				m_IsAttributesSectionTopRightTextDefault = false;				
			}		
		}
			
		public string AttributesSectionLeftDescription
		{ 
			get { return m_AttributesSectionLeftDescription; }
			set
			{
				m_AttributesSectionLeftDescription = value;
				m_IsAttributesSectionLeftDescriptionDefault = false;				
			}		
		}
			
		public string AttributesSectionLeftLeftText
		{ 
			get { return m_AttributesSectionLeftLeftText; }
			set
			{
				m_AttributesSectionLeftLeftText = value;
				m_IsAttributesSectionLeftLeftTextDefault = false;				
			}		
		}
			
		public string AttributesSectionLeftRightText
		{ 
			get { return m_AttributesSectionLeftRightText; }
			set
			{
				m_AttributesSectionLeftRightText = value;
				m_IsAttributesSectionLeftRightTextDefault = false;				
			}		
		}
			
		public string AttributesSectionRightDescription
		{ 
			get { return m_AttributesSectionRightDescription; }
			set
			{
				m_AttributesSectionRightDescription = value;
				m_IsAttributesSectionRightDescriptionDefault = false;				
			}		
		}
			
		public string AttributesSectionRightLeftText
		{ 
			get { return m_AttributesSectionRightLeftText; }
			set
			{
				m_AttributesSectionRightLeftText = value;
				m_IsAttributesSectionRightLeftTextDefault = false;				
			}		
		}
			
		public string AttributesSectionRightRightText
		{ 
			get { return m_AttributesSectionRightRightText; }
			set
			{
				m_AttributesSectionRightRightText = value;
				m_IsAttributesSectionRightRightTextDefault = false;				
			}		
		}
			
		public string LineSeparatorFilterTitle
		{ 
			get { return m_LineSeparatorFilterTitle; }
			set
			{
				m_LineSeparatorFilterTitle = value;
				m_IsLineSeparatorFilterTitleDefault = false;				
			}		
		}
			
		public string LineSeparatorFixedDataTitle
		{ 
			get { return m_LineSeparatorFixedDataTitle; }
			set
			{
				m_LineSeparatorFixedDataTitle = value;
				m_IsLineSeparatorFixedDataTitleDefault = false;				
			}		
		}
			
		public string LineSeparatorAttributesSectionTitle
		{ 
			get { return m_LineSeparatorAttributesSectionTitle; }
			set
			{
				m_LineSeparatorAttributesSectionTitle = value;
				m_IsLineSeparatorAttributesSectionTitleDefault = false;				
			}		
		}
			
		public string LineSeparatorColapseOpenFixedDataTitle
		{ 
			get { return m_LineSeparatorColapseOpenFixedDataTitle; }
			set
			{
				m_LineSeparatorColapseOpenFixedDataTitle = value;
				m_IsLineSeparatorColapseOpenFixedDataTitleDefault = false;				
			}		
		}
			
		public string LineSeparatorColapseCloseFixedDataTitle
		{ 
			get { return m_LineSeparatorColapseCloseFixedDataTitle; }
			set
			{
				m_LineSeparatorColapseCloseFixedDataTitle = value;
				m_IsLineSeparatorColapseCloseFixedDataTitleDefault = false;				
			}		
		}
			
		public string LineSeparatorColapseOpenFilterTitle
		{ 
			get { return m_LineSeparatorColapseOpenFilterTitle; }
			set
			{
				m_LineSeparatorColapseOpenFilterTitle = value;
				m_IsLineSeparatorColapseOpenFilterTitleDefault = false;				
			}		
		}
			
		public string LineSeparatorColapseCloseFilterTitle
		{ 
			get { return m_LineSeparatorColapseCloseFilterTitle; }
			set
			{
				m_LineSeparatorColapseCloseFilterTitle = value;
				m_IsLineSeparatorColapseCloseFilterTitleDefault = false;				
			}		
		}
			
		public string LineSeparatorColapseOpenAttributesSectionTitle
		{ 
			get { return m_LineSeparatorColapseOpenAttributesSectionTitle; }
			set
			{
				m_LineSeparatorColapseOpenAttributesSectionTitle = value;
				m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault = false;				
			}		
		}
			
		public string LineSeparatorColapseCloseAttributesSectionTitle
		{ 
			get { return m_LineSeparatorColapseCloseAttributesSectionTitle; }
			set
			{
				m_LineSeparatorColapseCloseAttributesSectionTitle = value;
				m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault = false;				
			}		
		}
			
		public string Action
		{ 
			get { return m_Action; }
			set
			{
				m_Action = value;
				m_IsActionDefault = false;				
			}		
		}
			
		public string GridAction
		{ 
			get { return m_GridAction; }
			set
			{
				m_GridAction = value;
				m_IsGridActionDefault = false;				
			}		
		}
			
		public string ActionAttribute
		{ 
			get { return m_ActionAttribute; }
			set
			{
				m_ActionAttribute = value;
				m_IsActionAttributeDefault = false;				
			}		
		}
			
		public string AttributeInFixedData
		{ 
			get { return m_AttributeInFixedData; }
			set
			{
				m_AttributeInFixedData = value;
				m_IsAttributeInFixedDataDefault = false;				
			}		
		}
			
		public string AttributeInBottomFixedData
		{ 
			get { return m_AttributeInBottomFixedData; }
			set
			{
				m_AttributeInBottomFixedData = value;
				m_IsAttributeInBottomFixedDataDefault = false;				
			}		
		}
			
		public string AttributeInFilter
		{ 
			get { return m_AttributeInFilter; }
			set
			{
				m_AttributeInFilter = value;
				m_IsAttributeInFilterDefault = false;				
			}		
		}
			
		public string DateAttributeInFilter
		{ 
			get { return m_DateAttributeInFilter; }
			set
			{
				m_DateAttributeInFilter = value;
				m_IsDateAttributeInFilterDefault = false;				
			}		
		}
			
		public string DateTimeAttributeInFilter
		{ 
			get { return m_DateTimeAttributeInFilter; }
			set
			{
				m_DateTimeAttributeInFilter = value;
				m_IsDateTimeAttributeInFilterDefault = false;				
			}		
		}
			
		public string OrderByComboBox
		{ 
			get { return m_OrderByComboBox; }
			set
			{
				m_OrderByComboBox = value;
				m_IsOrderByComboBoxDefault = false;				
			}		
		}
			
		public string AttributeInGrid
		{ 
			get { return m_AttributeInGrid; }
			set
			{
				m_AttributeInGrid = value;
				m_IsAttributeInGridDefault = false;				
			}		
		}
			
		public string ImageInGrid
		{ 
			get { return m_ImageInGrid; }
			set
			{
				m_ImageInGrid = value;
				m_IsImageInGridDefault = false;				
			}		
		}
			
		public string ComboBoxInGrid
		{ 
			get { return m_ComboBoxInGrid; }
			set
			{
				m_ComboBoxInGrid = value;
				m_IsComboBoxInGridDefault = false;				
			}		
		}
			
		public string CheckBoxInGrid
		{ 
			get { return m_CheckBoxInGrid; }
			set
			{
				m_CheckBoxInGrid = value;
				m_IsCheckBoxInGridDefault = false;				
			}		
		}
			
		public string AttributesSectionBottomAttribute
		{ 
			get { return m_AttributesSectionBottomAttribute; }
			set
			{
				m_AttributesSectionBottomAttribute = value;
				m_IsAttributesSectionBottomAttributeDefault = false;				
			}		
		}
			
		public string AttributesSectionTopAttribute
		{ 
			get { return m_AttributesSectionTopAttribute; }
			set
			{
				m_AttributesSectionTopAttribute = value;
				m_IsAttributesSectionTopAttributeDefault = false;				
			}		
		}
			
		public string AttributesSectionLeftAttribute
		{ 
			get { return m_AttributesSectionLeftAttribute; }
			set
			{
				m_AttributesSectionLeftAttribute = value;
				m_IsAttributesSectionLeftAttributeDefault = false;				
			}		
		}
			
		public string AttributesSectionRightAttribute
		{ 
			get { return m_AttributesSectionRightAttribute; }
			set
			{
				m_AttributesSectionRightAttribute = value;
				m_IsAttributesSectionRightAttributeDefault = false;				
			}		
		}
			
		public string TableFirstRowFixedData
		{ 
			get { return m_TableFirstRowFixedData; }
			set
			{
				m_TableFirstRowFixedData = value;
				m_IsTableFirstRowFixedDataDefault = false;				
			}		
		}
			
		public string TableBottomFixedData
		{ 
			get { return m_TableBottomFixedData; }
			set
			{
				m_TableBottomFixedData = value;
				m_IsTableBottomFixedDataDefault = false;				
			}		
		}
			
		public string TableFixedDataNoSkipItems
		{ 
			get { return m_TableFixedDataNoSkipItems; }
			set
			{
				m_TableFixedDataNoSkipItems = value;
				m_IsTableFixedDataNoSkipItemsDefault = false;				
			}		
		}
			
		public string TableActionsLeft
		{ 
			get { return m_TableActionsLeft; }
			set
			{
				m_TableActionsLeft = value;
				m_IsTableActionsLeftDefault = false;				
			}		
		}
			
		public string TableActionsRight
		{ 
			get { return m_TableActionsRight; }
			set
			{
				m_TableActionsRight = value;
				m_IsTableActionsRightDefault = false;				
			}		
		}
			
		public string TableActionsTop
		{ 
			get { return m_TableActionsTop; }
			set
			{
				m_TableActionsTop = value;
				m_IsTableActionsTopDefault = false;				
			}		
		}
			
		public string TableActionsBottom
		{ 
			get { return m_TableActionsBottom; }
			set
			{
				m_TableActionsBottom = value;
				m_IsTableActionsBottomDefault = false;				
			}		
		}
			
		public string TableActionCombo
		{ 
			get { return m_TableActionCombo; }
			set
			{
				m_TableActionCombo = value;
				m_IsTableActionComboDefault = false;				
			}		
		}
			
		public string TablePagingLeft
		{ 
			get { return m_TablePagingLeft; }
			set
			{
				m_TablePagingLeft = value;
				m_IsTablePagingLeftDefault = false;				
			}		
		}
			
		public string TablePagingRight
		{ 
			get { return m_TablePagingRight; }
			set
			{
				m_TablePagingRight = value;
				m_IsTablePagingRightDefault = false;				
			}		
		}
			
		public string TableFilterNoSkipItems
		{ 
			get { return m_TableFilterNoSkipItems; }
			set
			{
				m_TableFilterNoSkipItems = value;
				m_IsTableFilterNoSkipItemsDefault = false;				
			}		
		}
			
		public string TableFilterContainer
		{ 
			get { return m_TableFilterContainer; }
			set
			{
				m_TableFilterContainer = value;
				m_IsTableFilterContainerDefault = false;				
			}		
		}
			
		public string TableFilterTabContainer
		{ 
			get { return m_TableFilterTabContainer; }
			set
			{
				m_TableFilterTabContainer = value;
				m_IsTableFilterTabContainerDefault = false;				
			}		
		}
			
		public string TableFormSectionTopContainer
		{ 
			get { return m_TableFormSectionTopContainer; }
			set
			{
				m_TableFormSectionTopContainer = value;
				m_IsTableFormSectionTopContainerDefault = false;				
			}		
		}
			
		public string TableAttributesSectionTop
		{ 
			get { return m_TableAttributesSectionTop; }
			set
			{
				m_TableAttributesSectionTop = value;
				m_IsTableAttributesSectionTopDefault = false;				
			}		
		}
			
		public string TableAttributesSectionTopNoSkipItems
		{ 
			get { return m_TableAttributesSectionTopNoSkipItems; }
			set
			{
				m_TableAttributesSectionTopNoSkipItems = value;
				m_IsTableAttributesSectionTopNoSkipItemsDefault = false;				
			}		
		}
			
		public string TableWebComponentTop
		{ 
			get { return m_TableWebComponentTop; }
			set
			{
				m_TableWebComponentTop = value;
				m_IsTableWebComponentTopDefault = false;				
			}		
		}
			
		public string TableFormSectionBottomContainer
		{ 
			get { return m_TableFormSectionBottomContainer; }
			set
			{
				m_TableFormSectionBottomContainer = value;
				m_IsTableFormSectionBottomContainerDefault = false;				
			}		
		}
			
		public string TableAttributesSectionBottom
		{ 
			get { return m_TableAttributesSectionBottom; }
			set
			{
				m_TableAttributesSectionBottom = value;
				m_IsTableAttributesSectionBottomDefault = false;				
			}		
		}
			
		public string TableAttributesSectionBottomNoSkipItems
		{ 
			get { return m_TableAttributesSectionBottomNoSkipItems; }
			set
			{
				m_TableAttributesSectionBottomNoSkipItems = value;
				m_IsTableAttributesSectionBottomNoSkipItemsDefault = false;				
			}		
		}
			
		public string TableWebComponentBottom
		{ 
			get { return m_TableWebComponentBottom; }
			set
			{
				m_TableWebComponentBottom = value;
				m_IsTableWebComponentBottomDefault = false;				
			}		
		}
			
		public string TableFormSectionLeftContainer
		{ 
			get { return m_TableFormSectionLeftContainer; }
			set
			{
				m_TableFormSectionLeftContainer = value;
				m_IsTableFormSectionLeftContainerDefault = false;				
			}		
		}
			
		public string TableAttributesSectionLeft
		{ 
			get { return m_TableAttributesSectionLeft; }
			set
			{
				m_TableAttributesSectionLeft = value;
				m_IsTableAttributesSectionLeftDefault = false;				
			}		
		}
			
		public string TableAttributesSectionLeftNoSkipItems
		{ 
			get { return m_TableAttributesSectionLeftNoSkipItems; }
			set
			{
				m_TableAttributesSectionLeftNoSkipItems = value;
				m_IsTableAttributesSectionLeftNoSkipItemsDefault = false;				
			}		
		}
			
		public string TableWebComponentLeft
		{ 
			get { return m_TableWebComponentLeft; }
			set
			{
				m_TableWebComponentLeft = value;
				m_IsTableWebComponentLeftDefault = false;				
			}		
		}
			
		public string TableFormSectionRightContainer
		{ 
			get { return m_TableFormSectionRightContainer; }
			set
			{
				m_TableFormSectionRightContainer = value;
				m_IsTableFormSectionRightContainerDefault = false;				
			}		
		}
			
		public string TableAttributesSectionRight
		{ 
			get { return m_TableAttributesSectionRight; }
			set
			{
				m_TableAttributesSectionRight = value;
				m_IsTableAttributesSectionRightDefault = false;				
			}		
		}
			
		public string TableAttributesSectionRightNoSkipItems
		{ 
			get { return m_TableAttributesSectionRightNoSkipItems; }
			set
			{
				m_TableAttributesSectionRightNoSkipItems = value;
				m_IsTableAttributesSectionRightNoSkipItemsDefault = false;				
			}		
		}
			
		public string TableWebComponentRight
		{ 
			get { return m_TableWebComponentRight; }
			set
			{
				m_TableWebComponentRight = value;
				m_IsTableWebComponentRightDefault = false;				
			}		
		}
			
		public string FilterGroup
		{ 
			get { return m_FilterGroup; }
			set
			{
				m_FilterGroup = value;
				m_IsFilterGroupDefault = false;				
			}		
		}
			
		public string FixedDataGroup
		{ 
			get { return m_FixedDataGroup; }
			set
			{
				m_FixedDataGroup = value;
				m_IsFixedDataGroupDefault = false;				
			}		
		}
			
		public string AttributesSectionTopGroup
		{ 
			get { return m_AttributesSectionTopGroup; }
			set
			{
				m_AttributesSectionTopGroup = value;
				m_IsAttributesSectionTopGroupDefault = false;				
			}		
		}
			
		public string AttributesSectionBottomGroup
		{ 
			get { return m_AttributesSectionBottomGroup; }
			set
			{
				m_AttributesSectionBottomGroup = value;
				m_IsAttributesSectionBottomGroupDefault = false;				
			}		
		}
			
		public string AttributesSectionLeftGroup
		{ 
			get { return m_AttributesSectionLeftGroup; }
			set
			{
				m_AttributesSectionLeftGroup = value;
				m_IsAttributesSectionLeftGroupDefault = false;				
			}		
		}
			
		public string AttributesSectionRightGroup
		{ 
			get { return m_AttributesSectionRightGroup; }
			set
			{
				m_AttributesSectionRightGroup = value;
				m_IsAttributesSectionRightGroupDefault = false;				
			}		
		}
			
		public string LineSeparatorFixedDataSection
		{ 
			get { return m_LineSeparatorFixedDataSection; }
			set
			{
				m_LineSeparatorFixedDataSection = value;
				m_IsLineSeparatorFixedDataSectionDefault = false;				
			}		
		}
			
		public string LineSeparatorFilterSection
		{ 
			get { return m_LineSeparatorFilterSection; }
			set
			{
				m_LineSeparatorFilterSection = value;
				m_IsLineSeparatorFilterSectionDefault = false;				
			}		
		}
			
		public string LineSeparatorAttributesSectionSection
		{ 
			get { return m_LineSeparatorAttributesSectionSection; }
			set
			{
				m_LineSeparatorAttributesSectionSection = value;
				m_IsLineSeparatorAttributesSectionSectionDefault = false;				
			}		
		}
			
		public string LineSeparatorColapseContentOpenFixedData
		{ 
			get { return m_LineSeparatorColapseContentOpenFixedData; }
			set
			{
				m_LineSeparatorColapseContentOpenFixedData = value;
				m_IsLineSeparatorColapseContentOpenFixedDataDefault = false;				
			}		
		}
			
		public string LineSeparatorColapseContentCloseFixedData
		{ 
			get { return m_LineSeparatorColapseContentCloseFixedData; }
			set
			{
				m_LineSeparatorColapseContentCloseFixedData = value;
				m_IsLineSeparatorColapseContentCloseFixedDataDefault = false;				
			}		
		}
			
		public string LineSeparatorColapseOpenFixedDataSection
		{ 
			get { return m_LineSeparatorColapseOpenFixedDataSection; }
			set
			{
				m_LineSeparatorColapseOpenFixedDataSection = value;
				m_IsLineSeparatorColapseOpenFixedDataSectionDefault = false;				
			}		
		}
			
		public string LineSeparatorColapseCloseFixedDataSection
		{ 
			get { return m_LineSeparatorColapseCloseFixedDataSection; }
			set
			{
				m_LineSeparatorColapseCloseFixedDataSection = value;
				m_IsLineSeparatorColapseCloseFixedDataSectionDefault = false;				
			}		
		}
			
		public string LineSeparatorColapseContentOpenFilter
		{ 
			get { return m_LineSeparatorColapseContentOpenFilter; }
			set
			{
				m_LineSeparatorColapseContentOpenFilter = value;
				m_IsLineSeparatorColapseContentOpenFilterDefault = false;				
			}		
		}
			
		public string LineSeparatorColapseContentCloseFilter
		{ 
			get { return m_LineSeparatorColapseContentCloseFilter; }
			set
			{
				m_LineSeparatorColapseContentCloseFilter = value;
				m_IsLineSeparatorColapseContentCloseFilterDefault = false;				
			}		
		}
			
		public string LineSeparatorColapseOpenFilterSection
		{ 
			get { return m_LineSeparatorColapseOpenFilterSection; }
			set
			{
				m_LineSeparatorColapseOpenFilterSection = value;
				m_IsLineSeparatorColapseOpenFilterSectionDefault = false;				
			}		
		}
			
		public string LineSeparatorColapseCloseFilterSection
		{ 
			get { return m_LineSeparatorColapseCloseFilterSection; }
			set
			{
				m_LineSeparatorColapseCloseFilterSection = value;
				m_IsLineSeparatorColapseCloseFilterSectionDefault = false;				
			}		
		}
			
		public string LineSeparatorColapseContentOpenAttributesSection
		{ 
			get { return m_LineSeparatorColapseContentOpenAttributesSection; }
			set
			{
				m_LineSeparatorColapseContentOpenAttributesSection = value;
				m_IsLineSeparatorColapseContentOpenAttributesSectionDefault = false;				
			}		
		}
			
		public string LineSeparatorColapseContentCloseAttributesSection
		{ 
			get { return m_LineSeparatorColapseContentCloseAttributesSection; }
			set
			{
				m_LineSeparatorColapseContentCloseAttributesSection = value;
				m_IsLineSeparatorColapseContentCloseAttributesSectionDefault = false;				
			}		
		}
			
		public string LineSeparatorColapseOpenAttributesSectionSection
		{ 
			get { return m_LineSeparatorColapseOpenAttributesSectionSection; }
			set
			{
				m_LineSeparatorColapseOpenAttributesSectionSection = value;
				m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault = false;				
			}		
		}
			
		public string LineSeparatorColapseCloseAttributesSectionSection
		{ 
			get { return m_LineSeparatorColapseCloseAttributesSectionSection; }
			set
			{
				m_LineSeparatorColapseCloseAttributesSectionSection = value;
				m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault = false;				
			}		
		}
			
		public string GridSection
		{ 
			get { return m_GridSection; }
			set
			{
				m_GridSection = value;
				m_IsGridSectionDefault = false;				
			}		
		}
			
		public string SectionFixedDataTabularSectionComponent
		{ 
			get { return m_SectionFixedDataTabularSectionComponent; }
			set
			{
				m_SectionFixedDataTabularSectionComponent = value;
				m_IsSectionFixedDataTabularSectionComponentDefault = false;				
			}		
		}
			
		public string SectionFilterTabularSectionComponent
		{ 
			get { return m_SectionFilterTabularSectionComponent; }
			set
			{
				m_SectionFilterTabularSectionComponent = value;
				m_IsSectionFilterTabularSectionComponentDefault = false;				
			}		
		}
			
		public string SectionAttributesSectionTabularSectionComponent
		{ 
			get { return m_SectionAttributesSectionTabularSectionComponent; }
			set
			{
				m_SectionAttributesSectionTabularSectionComponent = value;
				m_IsSectionAttributesSectionTabularSectionComponentDefault = false;				
			}		
		}
			
		/// <summary>
		/// The last property. Its assignment is also the last entry in Clone's object initializer.
		/// </summary>
		public string RuntimeColumnSelectionButtonTheme
		{ 
			get { return m_RuntimeColumnSelectionButtonTheme; }
			set
			{
				m_RuntimeColumnSelectionButtonTheme = value;
				m_IsRuntimeColumnSelectionButtonThemeDefault = false;				
			}		
		}
			
		/// <summary>
		/// Path of the pattern element this object was last loaded from or saved to. LoadFrom sets
		/// it before validating the element type, and SaveTo sets it after writing.
		/// </summary>
		public string InternalPath
		{ 
			// Returns null until the first LoadFrom or SaveTo on this instance, and also on a
			// clone.
			get { return m_InternalPath; }
			// LoadFrom and SaveTo assign it. Because the setter is internal, code outside this
			// assembly can read the path but cannot set it.
			internal set { m_InternalPath = value; }
		}
					
		/// <summary>
		/// Fills this object from a pattern instance element of type "WorkWithTheme", replacing
		/// every style value and default flag. The element must not be null.
		/// </summary>
		internal void LoadFrom(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
		{
			// The null check runs first, so a null element throws before InternalPath or any field
			// changes.
			if (element == null) { throw new ArgumentNullException("element"); }
			// InternalPath is copied before the type check. An element of the wrong type still
			// updates the path on this object before the exception is thrown.
			InternalPath = element.InternalPath;
		
			// Only "WorkWithTheme" elements are accepted. The same literal is checked in SaveTo
			// and must stay in sync with it.
			if (element.Type != "WorkWithTheme")
			{
				// Example message for this class: "Objects of class
				// 'GarmeLin.GarroTix.SettingsWorkWithThemeElement' can only be loaded from
				// elements of type 'WorkWithTheme'". GetType() names the runtime type, so an
				// instance of a derived class reports that class instead.
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "WorkWithTheme"));
			}
			
			// Resets every field to its built-in default and the element name to "<Unknown>"
			// before reading. Each value below is then overwritten with whatever the element
			// returns, so nothing from an earlier load survives.
			Initialize();
			// The element name is taken from the element after the reset. It is the only place in
			// the shown code where ElementName changes from "<Unknown>".
			m_ElementName = element.Name;
			

			// Each pair reads the stored value and then asks whether that attribute is still at
			// its default. The flag comes from the element, not from comparing against the values
			// in Initialize. The attribute name strings here must match the ones passed to
			// SaveAttribute.
			m_ErrorViewer = element.Attributes.GetPropertyValue<string>("ErrorViewer");
			// Worked example: if the element holds ErrorViewer = "MyViewer" and reports it as
			// non-default, the field becomes "MyViewer" with its flag false, and the next SaveTo
			// writes "MyViewer" back.
			m_IsErrorViewerDefault = element.Attributes.IsPropertyDefault("ErrorViewer");
			
			

			// The value is read even when the element reports Button as default. In that case the
			// field takes whatever was returned, its flag is true, and SaveTo will leave Button
			// off the element even if the value differs from "Button_Standard".
			m_Button = element.Attributes.GetPropertyValue<string>("Button");
			m_IsButtonDefault = element.Attributes.IsPropertyDefault("Button");
			
			

			m_BigButton = element.Attributes.GetPropertyValue<string>("BigButton");
			m_IsBigButtonDefault = element.Attributes.IsPropertyDefault("BigButton");
			
			

			// Read as int. The element must supply an int-compatible value under this name.
			m_BigButtonLength = element.Attributes.GetPropertyValue<int>("BigButtonLength");
			// Both halves come from the element, so after a load the flag can be true while the
			// int is not 12. Every successful load overwrites the 12 from Initialize on the line
			// above.
			m_IsBigButtonLengthDefault = element.Attributes.IsPropertyDefault("BigButtonLength");
			
			

			m_Grid = element.Attributes.GetPropertyValue<string>("Grid");
			m_IsGridDefault = element.Attributes.IsPropertyDefault("Grid");
			
			

			// The string read here replaces the "" from Initialize. If the call returns null, the
			// field is null and SearchButton returns null until it is set again.
			m_SearchButton = element.Attributes.GetPropertyValue<string>("SearchButton");
			m_IsSearchButtonDefault = element.Attributes.IsPropertyDefault("SearchButton");
			
			

			// Read as int, like BigButtonLength.
			m_FirstColumnResizeValue = element.Attributes.GetPropertyValue<int>("FirstColumnResizeValue");
			// Worked example: if the element holds 50 and marks it as non-default, the flag is
			// false and the next SaveTo writes 50, even though 50 equals the default from
			// Initialize.
			m_IsFirstColumnResizeValueDefault = element.Attributes.IsPropertyDefault("FirstColumnResizeValue");
			
			

			// Like every string pair here, the value is stored as read, with no check against the
			// "TextBlock_" names.
			m_Title = element.Attributes.GetPropertyValue<string>("Title");
			m_IsTitleDefault = element.Attributes.IsPropertyDefault("Title");
			
			

			m_PageCount = element.Attributes.GetPropertyValue<string>("PageCount");
			m_IsPageCountDefault = element.Attributes.IsPropertyDefault("PageCount");
			
			

			m_OrderCaption = element.Attributes.GetPropertyValue<string>("OrderCaption");
			m_IsOrderCaptionDefault = element.Attributes.IsPropertyDefault("OrderCaption");
			
			

			m_FixedDataBottomDescription = element.Attributes.GetPropertyValue<string>("FixedDataBottomDescription");
			m_IsFixedDataBottomDescriptionDefault = element.Attributes.IsPropertyDefault("FixedDataBottomDescription");
			
			

			m_FixedDataBottomLeftText = element.Attributes.GetPropertyValue<string>("FixedDataBottomLeftText");
			m_IsFixedDataBottomLeftTextDefault = element.Attributes.IsPropertyDefault("FixedDataBottomLeftText");
			
			

			m_FixedDataBottomRightText = element.Attributes.GetPropertyValue<string>("FixedDataBottomRightText");
			m_IsFixedDataBottomRightTextDefault = element.Attributes.IsPropertyDefault("FixedDataBottomRightText");
			
			

			m_FilterAttributeDescription = element.Attributes.GetPropertyValue<string>("FilterAttributeDescription");
			m_IsFilterAttributeDescriptionDefault = element.Attributes.IsPropertyDefault("FilterAttributeDescription");
			
			

			m_FilterAttributeLeftText = element.Attributes.GetPropertyValue<string>("FilterAttributeLeftText");
			m_IsFilterAttributeLeftTextDefault = element.Attributes.IsPropertyDefault("FilterAttributeLeftText");
			
			

			m_FilterAttributeRightText = element.Attributes.GetPropertyValue<string>("FilterAttributeRightText");
			m_IsFilterAttributeRightTextDefault = element.Attributes.IsPropertyDefault("FilterAttributeRightText");
			
			

			// The twelve attributes-section texts are read Bottom, Top, Left, Right, each as
			// description, left text, right text, in the same order as the field declarations.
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
			
			

			m_LineSeparatorFixedDataTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorFixedDataTitle");
			m_IsLineSeparatorFixedDataTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorFixedDataTitle");
			
			

			m_LineSeparatorAttributesSectionTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorAttributesSectionTitle");
			m_IsLineSeparatorAttributesSectionTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorAttributesSectionTitle");
			
			

			// The open and close collapse titles are read separately, so a loaded element can give
			// them different values, even though Initialize gives both the same name.
			m_LineSeparatorColapseOpenFixedDataTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseOpenFixedDataTitle");
			m_IsLineSeparatorColapseOpenFixedDataTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseOpenFixedDataTitle");
			
			

			m_LineSeparatorColapseCloseFixedDataTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseCloseFixedDataTitle");
			m_IsLineSeparatorColapseCloseFixedDataTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseCloseFixedDataTitle");
			
			

			m_LineSeparatorColapseOpenFilterTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseOpenFilterTitle");
			m_IsLineSeparatorColapseOpenFilterTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseOpenFilterTitle");
			
			

			m_LineSeparatorColapseCloseFilterTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseCloseFilterTitle");
			m_IsLineSeparatorColapseCloseFilterTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseCloseFilterTitle");
			
			

			m_LineSeparatorColapseOpenAttributesSectionTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseOpenAttributesSectionTitle");
			m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseOpenAttributesSectionTitle");
			
			

			m_LineSeparatorColapseCloseAttributesSectionTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseCloseAttributesSectionTitle");
			m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseCloseAttributesSectionTitle");
			
			

			// Action and GridAction are read under their own names. Nothing here copies one into
			// the other when only one of them is set on the element.
			m_Action = element.Attributes.GetPropertyValue<string>("Action");
			m_IsActionDefault = element.Attributes.IsPropertyDefault("Action");
			
			

			m_GridAction = element.Attributes.GetPropertyValue<string>("GridAction");
			m_IsGridActionDefault = element.Attributes.IsPropertyDefault("GridAction");
			
			

			m_ActionAttribute = element.Attributes.GetPropertyValue<string>("ActionAttribute");
			m_IsActionAttributeDefault = element.Attributes.IsPropertyDefault("ActionAttribute");
			
			

			m_AttributeInFixedData = element.Attributes.GetPropertyValue<string>("AttributeInFixedData");
			m_IsAttributeInFixedDataDefault = element.Attributes.IsPropertyDefault("AttributeInFixedData");
			
			

			m_AttributeInBottomFixedData = element.Attributes.GetPropertyValue<string>("AttributeInBottomFixedData");
			m_IsAttributeInBottomFixedDataDefault = element.Attributes.IsPropertyDefault("AttributeInBottomFixedData");
			
			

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
			
			

			// From here to the last web-component table, each attribute name is the exact property
			// name. If a property is renamed, its string has to change here and in SaveTo, or a
			// load reads a different attribute from the one a save writes.
			m_TableFirstRowFixedData = element.Attributes.GetPropertyValue<string>("TableFirstRowFixedData");
			m_IsTableFirstRowFixedDataDefault = element.Attributes.IsPropertyDefault("TableFirstRowFixedData");
			
			

			m_TableBottomFixedData = element.Attributes.GetPropertyValue<string>("TableBottomFixedData");
			m_IsTableBottomFixedDataDefault = element.Attributes.IsPropertyDefault("TableBottomFixedData");
			
			

			m_TableFixedDataNoSkipItems = element.Attributes.GetPropertyValue<string>("TableFixedDataNoSkipItems");
			m_IsTableFixedDataNoSkipItemsDefault = element.Attributes.IsPropertyDefault("TableFixedDataNoSkipItems");
			
			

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
			
			

			m_FilterGroup = element.Attributes.GetPropertyValue<string>("FilterGroup");
			m_IsFilterGroupDefault = element.Attributes.IsPropertyDefault("FilterGroup");
			
			

			m_FixedDataGroup = element.Attributes.GetPropertyValue<string>("FixedDataGroup");
			m_IsFixedDataGroupDefault = element.Attributes.IsPropertyDefault("FixedDataGroup");
			
			

			m_AttributesSectionTopGroup = element.Attributes.GetPropertyValue<string>("AttributesSectionTopGroup");
			m_IsAttributesSectionTopGroupDefault = element.Attributes.IsPropertyDefault("AttributesSectionTopGroup");
			
			

			m_AttributesSectionBottomGroup = element.Attributes.GetPropertyValue<string>("AttributesSectionBottomGroup");
			m_IsAttributesSectionBottomGroupDefault = element.Attributes.IsPropertyDefault("AttributesSectionBottomGroup");
			
			

			m_AttributesSectionLeftGroup = element.Attributes.GetPropertyValue<string>("AttributesSectionLeftGroup");
			m_IsAttributesSectionLeftGroupDefault = element.Attributes.IsPropertyDefault("AttributesSectionLeftGroup");
			
			

			m_AttributesSectionRightGroup = element.Attributes.GetPropertyValue<string>("AttributesSectionRightGroup");
			m_IsAttributesSectionRightGroupDefault = element.Attributes.IsPropertyDefault("AttributesSectionRightGroup");
			
			

			m_LineSeparatorFixedDataSection = element.Attributes.GetPropertyValue<string>("LineSeparatorFixedDataSection");
			m_IsLineSeparatorFixedDataSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorFixedDataSection");
			
			

			m_LineSeparatorFilterSection = element.Attributes.GetPropertyValue<string>("LineSeparatorFilterSection");
			m_IsLineSeparatorFilterSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorFilterSection");
			
			

			m_LineSeparatorAttributesSectionSection = element.Attributes.GetPropertyValue<string>("LineSeparatorAttributesSectionSection");
			m_IsLineSeparatorAttributesSectionSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorAttributesSectionSection");
			
			

			// The fixed-data collapse styles are read first, then the filter ones, then the
			// attributes-section ones, four per area in the order content open, content close,
			// separator open, separator close.
			m_LineSeparatorColapseContentOpenFixedData = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseContentOpenFixedData");
			m_IsLineSeparatorColapseContentOpenFixedDataDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseContentOpenFixedData");
			
			

			m_LineSeparatorColapseContentCloseFixedData = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseContentCloseFixedData");
			m_IsLineSeparatorColapseContentCloseFixedDataDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseContentCloseFixedData");
			
			

			m_LineSeparatorColapseOpenFixedDataSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseOpenFixedDataSection");
			m_IsLineSeparatorColapseOpenFixedDataSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseOpenFixedDataSection");
			
			

			m_LineSeparatorColapseCloseFixedDataSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseCloseFixedDataSection");
			m_IsLineSeparatorColapseCloseFixedDataSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseCloseFixedDataSection");
			
			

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
			
			

			m_SectionFixedDataTabularSectionComponent = element.Attributes.GetPropertyValue<string>("SectionFixedDataTabularSectionComponent");
			m_IsSectionFixedDataTabularSectionComponentDefault = element.Attributes.IsPropertyDefault("SectionFixedDataTabularSectionComponent");
			
			

			m_SectionFilterTabularSectionComponent = element.Attributes.GetPropertyValue<string>("SectionFilterTabularSectionComponent");
			m_IsSectionFilterTabularSectionComponentDefault = element.Attributes.IsPropertyDefault("SectionFilterTabularSectionComponent");
			
			

			m_SectionAttributesSectionTabularSectionComponent = element.Attributes.GetPropertyValue<string>("SectionAttributesSectionTabularSectionComponent");
			m_IsSectionAttributesSectionTabularSectionComponentDefault = element.Attributes.IsPropertyDefault("SectionAttributesSectionTabularSectionComponent");
			
			

			// A style field that is added to the class but not read here keeps its Initialize
			// value and a true flag after every load, and SaveTo then skips it.
			m_RuntimeColumnSelectionButtonTheme = element.Attributes.GetPropertyValue<string>("RuntimeColumnSelectionButtonTheme");
			m_IsRuntimeColumnSelectionButtonThemeDefault = element.Attributes.IsPropertyDefault("RuntimeColumnSelectionButtonTheme");
			
			
		}
		
		/// <summary>
		/// Writes every style value onto a pattern instance element of type "WorkWithTheme". Only
		/// values whose default flag is false are written, one SaveAttribute call per property. The
		/// element must be non-null and of that type, or an exception is thrown before anything on
		/// it is touched.
		/// </summary>
		internal void SaveTo(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
		{
			
			// The null check comes first. A null element throws before the type is read.
			if (element == null) { throw new ArgumentNullException("element"); }
			// The type is validated before element.Initialize, so a wrong-type element is left
			// unchanged.
			if (element.Type != "WorkWithTheme")
			{
				// Example message: "Objects of class
				// 'GarmeLin.GarroTix.SettingsWorkWithThemeElement' can only be saved to elements
				// of type 'WorkWithTheme'". It differs from the LoadFrom message only in "saved
				// to" versus "loaded from".
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "WorkWithTheme"));
			}
				
			// The element is initialized before any attribute is written, so only the calls below
			// decide which attributes end up set.
			element.Initialize();
			// Raises the serializing marker with a silent set for the duration of the writes. It
			// is cleared at the end of the method only when every write before it succeeds. An
			// exception from any SaveAttribute call leaves the marker set on the element.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			
			// The order of these calls follows the field and property order used in Initialize,
			// LoadFrom and Clone. A new property needs a matching entry in all four places, or it
			// will not round-trip.
			SaveAttribute(element, "ErrorViewer", m_ErrorViewer, m_IsErrorViewerDefault);

			// When Button's flag is true this call does nothing, and the element keeps whatever
			// element.Initialize left for Button. Each call runs on its own, so an exception here
			// stops all the writes that follow.
			SaveAttribute(element, "Button", m_Button, m_IsButtonDefault);

			SaveAttribute(element, "BigButton", m_BigButton, m_IsBigButtonDefault);

			// BigButtonLength is an int and is boxed on the way into SaveAttribute. Since it is
			// never null, its default flag alone decides whether it is written.
			SaveAttribute(element, "BigButtonLength", m_BigButtonLength, m_IsBigButtonLengthDefault);

			SaveAttribute(element, "Grid", m_Grid, m_IsGridDefault);

			SaveAttribute(element, "SearchButton", m_SearchButton, m_IsSearchButtonDefault);

			// FirstColumnResizeValue is an int like BigButtonLength. It is written whenever its
			// flag is false, including when it holds 0.
			SaveAttribute(element, "FirstColumnResizeValue", m_FirstColumnResizeValue, m_IsFirstColumnResizeValueDefault);

			// Worked example: with Title = null set through the property, the flag is false but
			// the value is null. The call is skipped, and a later LoadFrom from this element reads
			// whatever element.Initialize left for Title, not null.
			SaveAttribute(element, "Title", m_Title, m_IsTitleDefault);

			SaveAttribute(element, "PageCount", m_PageCount, m_IsPageCountDefault);

			SaveAttribute(element, "OrderCaption", m_OrderCaption, m_IsOrderCaptionDefault);

			SaveAttribute(element, "FixedDataBottomDescription", m_FixedDataBottomDescription, m_IsFixedDataBottomDescriptionDefault);

			SaveAttribute(element, "FixedDataBottomLeftText", m_FixedDataBottomLeftText, m_IsFixedDataBottomLeftTextDefault);

			SaveAttribute(element, "FixedDataBottomRightText", m_FixedDataBottomRightText, m_IsFixedDataBottomRightTextDefault);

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

			SaveAttribute(element, "LineSeparatorFixedDataTitle", m_LineSeparatorFixedDataTitle, m_IsLineSeparatorFixedDataTitleDefault);

			SaveAttribute(element, "LineSeparatorAttributesSectionTitle", m_LineSeparatorAttributesSectionTitle, m_IsLineSeparatorAttributesSectionTitleDefault);

			SaveAttribute(element, "LineSeparatorColapseOpenFixedDataTitle", m_LineSeparatorColapseOpenFixedDataTitle, m_IsLineSeparatorColapseOpenFixedDataTitleDefault);

			SaveAttribute(element, "LineSeparatorColapseCloseFixedDataTitle", m_LineSeparatorColapseCloseFixedDataTitle, m_IsLineSeparatorColapseCloseFixedDataTitleDefault);

			SaveAttribute(element, "LineSeparatorColapseOpenFilterTitle", m_LineSeparatorColapseOpenFilterTitle, m_IsLineSeparatorColapseOpenFilterTitleDefault);

			SaveAttribute(element, "LineSeparatorColapseCloseFilterTitle", m_LineSeparatorColapseCloseFilterTitle, m_IsLineSeparatorColapseCloseFilterTitleDefault);

			SaveAttribute(element, "LineSeparatorColapseOpenAttributesSectionTitle", m_LineSeparatorColapseOpenAttributesSectionTitle, m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault);

			SaveAttribute(element, "LineSeparatorColapseCloseAttributesSectionTitle", m_LineSeparatorColapseCloseAttributesSectionTitle, m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault);

			// On a clone this writes Action even when it equals "Image_Action", because Clone
			// leaves every flag false.
			SaveAttribute(element, "Action", m_Action, m_IsActionDefault);

			SaveAttribute(element, "GridAction", m_GridAction, m_IsGridActionDefault);

			SaveAttribute(element, "ActionAttribute", m_ActionAttribute, m_IsActionAttributeDefault);

			SaveAttribute(element, "AttributeInFixedData", m_AttributeInFixedData, m_IsAttributeInFixedDataDefault);

			SaveAttribute(element, "AttributeInBottomFixedData", m_AttributeInBottomFixedData, m_IsAttributeInBottomFixedDataDefault);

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

			// This field's default is "". Once set to "" through the property, that non-null empty
			// string is written, whereas setting it to null writes nothing.
			SaveAttribute(element, "TableFirstRowFixedData", m_TableFirstRowFixedData, m_IsTableFirstRowFixedDataDefault);

			SaveAttribute(element, "TableBottomFixedData", m_TableBottomFixedData, m_IsTableBottomFixedDataDefault);

			SaveAttribute(element, "TableFixedDataNoSkipItems", m_TableFixedDataNoSkipItems, m_IsTableFixedDataNoSkipItemsDefault);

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

			// No call depends on another. Each one reads only its own field and flag and writes
			// only its own attribute name, so changing the order does not change what ends up on
			// the element.
			SaveAttribute(element, "FilterGroup", m_FilterGroup, m_IsFilterGroupDefault);

			SaveAttribute(element, "FixedDataGroup", m_FixedDataGroup, m_IsFixedDataGroupDefault);

			SaveAttribute(element, "AttributesSectionTopGroup", m_AttributesSectionTopGroup, m_IsAttributesSectionTopGroupDefault);

			SaveAttribute(element, "AttributesSectionBottomGroup", m_AttributesSectionBottomGroup, m_IsAttributesSectionBottomGroupDefault);

			SaveAttribute(element, "AttributesSectionLeftGroup", m_AttributesSectionLeftGroup, m_IsAttributesSectionLeftGroupDefault);

			SaveAttribute(element, "AttributesSectionRightGroup", m_AttributesSectionRightGroup, m_IsAttributesSectionRightGroupDefault);

			SaveAttribute(element, "LineSeparatorFixedDataSection", m_LineSeparatorFixedDataSection, m_IsLineSeparatorFixedDataSectionDefault);

			SaveAttribute(element, "LineSeparatorFilterSection", m_LineSeparatorFilterSection, m_IsLineSeparatorFilterSectionDefault);

			SaveAttribute(element, "LineSeparatorAttributesSectionSection", m_LineSeparatorAttributesSectionSection, m_IsLineSeparatorAttributesSectionSectionDefault);

			// The four collapse styles of an area are separate attributes. Changing only the
			// content-close style writes one attribute and leaves the other three unwritten.
			SaveAttribute(element, "LineSeparatorColapseContentOpenFixedData", m_LineSeparatorColapseContentOpenFixedData, m_IsLineSeparatorColapseContentOpenFixedDataDefault);

			SaveAttribute(element, "LineSeparatorColapseContentCloseFixedData", m_LineSeparatorColapseContentCloseFixedData, m_IsLineSeparatorColapseContentCloseFixedDataDefault);

			SaveAttribute(element, "LineSeparatorColapseOpenFixedDataSection", m_LineSeparatorColapseOpenFixedDataSection, m_IsLineSeparatorColapseOpenFixedDataSectionDefault);

			SaveAttribute(element, "LineSeparatorColapseCloseFixedDataSection", m_LineSeparatorColapseCloseFixedDataSection, m_IsLineSeparatorColapseCloseFixedDataSectionDefault);

			SaveAttribute(element, "LineSeparatorColapseContentOpenFilter", m_LineSeparatorColapseContentOpenFilter, m_IsLineSeparatorColapseContentOpenFilterDefault);

			SaveAttribute(element, "LineSeparatorColapseContentCloseFilter", m_LineSeparatorColapseContentCloseFilter, m_IsLineSeparatorColapseContentCloseFilterDefault);

			SaveAttribute(element, "LineSeparatorColapseOpenFilterSection", m_LineSeparatorColapseOpenFilterSection, m_IsLineSeparatorColapseOpenFilterSectionDefault);

			SaveAttribute(element, "LineSeparatorColapseCloseFilterSection", m_LineSeparatorColapseCloseFilterSection, m_IsLineSeparatorColapseCloseFilterSectionDefault);

			SaveAttribute(element, "LineSeparatorColapseContentOpenAttributesSection", m_LineSeparatorColapseContentOpenAttributesSection, m_IsLineSeparatorColapseContentOpenAttributesSectionDefault);

			SaveAttribute(element, "LineSeparatorColapseContentCloseAttributesSection", m_LineSeparatorColapseContentCloseAttributesSection, m_IsLineSeparatorColapseContentCloseAttributesSectionDefault);

			SaveAttribute(element, "LineSeparatorColapseOpenAttributesSectionSection", m_LineSeparatorColapseOpenAttributesSectionSection, m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault);

			SaveAttribute(element, "LineSeparatorColapseCloseAttributesSectionSection", m_LineSeparatorColapseCloseAttributesSectionSection, m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault);

			SaveAttribute(element, "GridSection", m_GridSection, m_IsGridSectionDefault);

			SaveAttribute(element, "SectionFixedDataTabularSectionComponent", m_SectionFixedDataTabularSectionComponent, m_IsSectionFixedDataTabularSectionComponentDefault);

			SaveAttribute(element, "SectionFilterTabularSectionComponent", m_SectionFilterTabularSectionComponent, m_IsSectionFilterTabularSectionComponentDefault);

			SaveAttribute(element, "SectionAttributesSectionTabularSectionComponent", m_SectionAttributesSectionTabularSectionComponent, m_IsSectionAttributesSectionTabularSectionComponentDefault);

			SaveAttribute(element, "RuntimeColumnSelectionButtonTheme", m_RuntimeColumnSelectionButtonTheme, m_IsRuntimeColumnSelectionButtonThemeDefault);


			// The path is taken from the element only after all attributes are written. A failed
			// save leaves this object's previous InternalPath in place.
			InternalPath = element.InternalPath;
			// Clears the marker raised before the writes. It uses the silent reset to match the
			// silent set above.
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}
		
		/// <summary>
		/// Writes one attribute only when it was changed from its default and is not null. Default
		/// values are left off the element, so the element's own defaults apply when it is read
		/// back. For the int values the boxed argument is never null, so only the default flag
		/// decides whether they are written.
		/// </summary>
		private void SaveAttribute(Artech.Packages.Patterns.Objects.PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			// A null value is skipped even when its flag says it was set. A property set to null
			// is therefore saved as if it were still the default.
			if (!isAttDefault && attValue != null)
			{
				// Uses the silent setter, matching the silent marker set around the whole save.
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}
		
		/// <summary>
		/// Returns a new element whose style values equal this one's. Every value is assigned
		/// through its public setter, so every IsXDefault flag on the copy ends up false, even
		/// where the source still held a default. Saving the copy therefore writes every non-null
		/// value, including ones equal to the built-in defaults. The element name, Parent and
		/// InternalPath are not assigned, so the copy keeps "&lt;Unknown&gt;" and a null Parent and
		/// path until it is attached or loaded.
		/// </summary>
		public SettingsWorkWithThemeElement Clone()
		{
			// The initializer runs after the parameterless constructor, so Initialize has already
			// set every default and flag, and each assignment then replaces a value and clears its
			// flag. For a fresh source, the copy has BigButtonLength 12 with its flag false, so
			// SaveTo on the copy writes 12 where the source writes nothing. Strings are shared
			// between the two objects, which is harmless because strings are immutable, and the
			// two ints are copied by value.
			return new SettingsWorkWithThemeElement()
			{
				ErrorViewer = this.ErrorViewer,
				Button = this.Button,
				BigButton = this.BigButton,
				BigButtonLength = this.BigButtonLength,
				Grid = this.Grid,
				SearchButton = this.SearchButton,
				FirstColumnResizeValue = this.FirstColumnResizeValue,
				Title = this.Title,
				PageCount = this.PageCount,
				OrderCaption = this.OrderCaption,
				FixedDataBottomDescription = this.FixedDataBottomDescription,
				FixedDataBottomLeftText = this.FixedDataBottomLeftText,
				FixedDataBottomRightText = this.FixedDataBottomRightText,
				FilterAttributeDescription = this.FilterAttributeDescription,
				FilterAttributeLeftText = this.FilterAttributeLeftText,
				FilterAttributeRightText = this.FilterAttributeRightText,
				AttributesSectionBottomDescription = this.AttributesSectionBottomDescription,
				AttributesSectionBottomLeftText = this.AttributesSectionBottomLeftText,
				AttributesSectionBottomRightText = this.AttributesSectionBottomRightText,
				AttributesSectionTopDescription = this.AttributesSectionTopDescription,
				AttributesSectionTopLeftText = this.AttributesSectionTopLeftText,
				AttributesSectionTopRightText = this.AttributesSectionTopRightText,
				AttributesSectionLeftDescription = this.AttributesSectionLeftDescription,
				AttributesSectionLeftLeftText = this.AttributesSectionLeftLeftText,
				AttributesSectionLeftRightText = this.AttributesSectionLeftRightText,
				AttributesSectionRightDescription = this.AttributesSectionRightDescription,
				AttributesSectionRightLeftText = this.AttributesSectionRightLeftText,
				AttributesSectionRightRightText = this.AttributesSectionRightRightText,
				LineSeparatorFilterTitle = this.LineSeparatorFilterTitle,
				LineSeparatorFixedDataTitle = this.LineSeparatorFixedDataTitle,
				LineSeparatorAttributesSectionTitle = this.LineSeparatorAttributesSectionTitle,
				LineSeparatorColapseOpenFixedDataTitle = this.LineSeparatorColapseOpenFixedDataTitle,
				LineSeparatorColapseCloseFixedDataTitle = this.LineSeparatorColapseCloseFixedDataTitle,
				LineSeparatorColapseOpenFilterTitle = this.LineSeparatorColapseOpenFilterTitle,
				LineSeparatorColapseCloseFilterTitle = this.LineSeparatorColapseCloseFilterTitle,
				LineSeparatorColapseOpenAttributesSectionTitle = this.LineSeparatorColapseOpenAttributesSectionTitle,
				LineSeparatorColapseCloseAttributesSectionTitle = this.LineSeparatorColapseCloseAttributesSectionTitle,
				Action = this.Action,
				GridAction = this.GridAction,
				ActionAttribute = this.ActionAttribute,
				AttributeInFixedData = this.AttributeInFixedData,
				AttributeInBottomFixedData = this.AttributeInBottomFixedData,
				AttributeInFilter = this.AttributeInFilter,
				DateAttributeInFilter = this.DateAttributeInFilter,
				DateTimeAttributeInFilter = this.DateTimeAttributeInFilter,
				OrderByComboBox = this.OrderByComboBox,
				AttributeInGrid = this.AttributeInGrid,
				ImageInGrid = this.ImageInGrid,
				ComboBoxInGrid = this.ComboBoxInGrid,
				CheckBoxInGrid = this.CheckBoxInGrid,
				AttributesSectionBottomAttribute = this.AttributesSectionBottomAttribute,
				AttributesSectionTopAttribute = this.AttributesSectionTopAttribute,
				AttributesSectionLeftAttribute = this.AttributesSectionLeftAttribute,
				AttributesSectionRightAttribute = this.AttributesSectionRightAttribute,
				TableFirstRowFixedData = this.TableFirstRowFixedData,
				TableBottomFixedData = this.TableBottomFixedData,
				TableFixedDataNoSkipItems = this.TableFixedDataNoSkipItems,
				TableActionsLeft = this.TableActionsLeft,
				TableActionsRight = this.TableActionsRight,
				TableActionsTop = this.TableActionsTop,
				TableActionsBottom = this.TableActionsBottom,
				TableActionCombo = this.TableActionCombo,
				TablePagingLeft = this.TablePagingLeft,
				TablePagingRight = this.TablePagingRight,
				TableFilterNoSkipItems = this.TableFilterNoSkipItems,
				TableFilterContainer = this.TableFilterContainer,
				TableFilterTabContainer = this.TableFilterTabContainer,
				TableFormSectionTopContainer = this.TableFormSectionTopContainer,
				TableAttributesSectionTop = this.TableAttributesSectionTop,
				TableAttributesSectionTopNoSkipItems = this.TableAttributesSectionTopNoSkipItems,
				TableWebComponentTop = this.TableWebComponentTop,
				TableFormSectionBottomContainer = this.TableFormSectionBottomContainer,
				TableAttributesSectionBottom = this.TableAttributesSectionBottom,
				TableAttributesSectionBottomNoSkipItems = this.TableAttributesSectionBottomNoSkipItems,
				TableWebComponentBottom = this.TableWebComponentBottom,
				TableFormSectionLeftContainer = this.TableFormSectionLeftContainer,
				TableAttributesSectionLeft = this.TableAttributesSectionLeft,
				TableAttributesSectionLeftNoSkipItems = this.TableAttributesSectionLeftNoSkipItems,
				TableWebComponentLeft = this.TableWebComponentLeft,
				TableFormSectionRightContainer = this.TableFormSectionRightContainer,
				TableAttributesSectionRight = this.TableAttributesSectionRight,
				TableAttributesSectionRightNoSkipItems = this.TableAttributesSectionRightNoSkipItems,
				TableWebComponentRight = this.TableWebComponentRight,
				FilterGroup = this.FilterGroup,
				FixedDataGroup = this.FixedDataGroup,
				AttributesSectionTopGroup = this.AttributesSectionTopGroup,
				AttributesSectionBottomGroup = this.AttributesSectionBottomGroup,
				AttributesSectionLeftGroup = this.AttributesSectionLeftGroup,
				AttributesSectionRightGroup = this.AttributesSectionRightGroup,
				LineSeparatorFixedDataSection = this.LineSeparatorFixedDataSection,
				LineSeparatorFilterSection = this.LineSeparatorFilterSection,
				LineSeparatorAttributesSectionSection = this.LineSeparatorAttributesSectionSection,
				LineSeparatorColapseContentOpenFixedData = this.LineSeparatorColapseContentOpenFixedData,
				LineSeparatorColapseContentCloseFixedData = this.LineSeparatorColapseContentCloseFixedData,
				LineSeparatorColapseOpenFixedDataSection = this.LineSeparatorColapseOpenFixedDataSection,
				LineSeparatorColapseCloseFixedDataSection = this.LineSeparatorColapseCloseFixedDataSection,
				LineSeparatorColapseContentOpenFilter = this.LineSeparatorColapseContentOpenFilter,
				LineSeparatorColapseContentCloseFilter = this.LineSeparatorColapseContentCloseFilter,
				LineSeparatorColapseOpenFilterSection = this.LineSeparatorColapseOpenFilterSection,
				LineSeparatorColapseCloseFilterSection = this.LineSeparatorColapseCloseFilterSection,
				LineSeparatorColapseContentOpenAttributesSection = this.LineSeparatorColapseContentOpenAttributesSection,
				LineSeparatorColapseContentCloseAttributesSection = this.LineSeparatorColapseContentCloseAttributesSection,
				LineSeparatorColapseOpenAttributesSectionSection = this.LineSeparatorColapseOpenAttributesSectionSection,
				LineSeparatorColapseCloseAttributesSectionSection = this.LineSeparatorColapseCloseAttributesSectionSection,
				GridSection = this.GridSection,
				SectionFixedDataTabularSectionComponent = this.SectionFixedDataTabularSectionComponent,
				SectionFilterTabularSectionComponent = this.SectionFilterTabularSectionComponent,
				SectionAttributesSectionTabularSectionComponent = this.SectionAttributesSectionTabularSectionComponent,
				RuntimeColumnSelectionButtonTheme = this.RuntimeColumnSelectionButtonTheme
			};
		}

		/// <summary>
		/// Explicit interface form of Clone. It forwards to the public Clone, so the copy has the
		/// same all-non-default flags described there.
		/// </summary>
		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{ 
			// The result is a SettingsWorkWithThemeElement typed as the interface, so a caller can
			// cast it back to the concrete class.
			return this.Clone();
		}
		
		/// <summary>
		/// Resolves a child by path. An empty path means this element itself. This element exposes
		/// no children, so any non-empty path throws a PatternInstanceException naming the first
		/// key. For example, ["Grid"] fails with "Child 'Grid' not found in ...". The path must not
		/// be null, since Count is read first.
		/// </summary>
		internal object GetElement(System.Collections.Generic.List<string> path)
		{
			// An empty path stops here and returns this instance, not a copy.
			if (path.Count == 0) { return this; }
			// Only the first key is used in the error. Deeper keys are never looked at.
			string key = path[0];
			// string.Format renders this.GetType() as the type's full name. The path ["Grid",
			// "Sub"] therefore fails with "Child 'Grid' not found in
			// 'GarmeLin.GarroTix.SettingsWorkWithThemeElement'.", and an instance of a derived
			// class names that class instead.
			throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", key, this.GetType()));			
		}
		
		/// <summary>
		/// Fixed display text, the same for every instance regardless of its name or values.
		/// </summary>
		public override string ToString()
		{
			// The text does not include ElementName or any style value, so two themes with
			// different names print the same. To tell them apart, read ElementName or
			// InternalPath.
			return "WorkWith";
		}
	}
}
