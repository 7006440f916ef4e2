/*
 * Keeps one general theme as pairs of a value and a default flag: style class names, description
 * and side texts, and one integer length. Initialize fills built-in values with every flag true.
 * LoadFrom replaces each pair with what a "GeneralTheme" pattern instance element holds, and each
 * public setter replaces a value and clears its flag. SaveTo resets such an element and writes
 * back, through SaveAttribute, only values whose flag is false and which are not null. LoadFrom
 * and SaveTo must use the same property name strings. Parent and InternalPath are set only inside
 * the assembly, and Settings is reached through Parent.
 */
using System;
using System.Collections.Generic;


using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.SettingInterfaces;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Settings element for the general theme of the pattern. It holds style class names for
	/// buttons, actions, tables, form sections and tabular groups, and for each value a flag that
	/// stays true until the value is changed. Only changed values are saved.
	/// </summary>
	public class SettingsGeneralThemeElement : IGarroTixSettingsElement,
		IActionsTheme,
		IComponentTheme,
		IButtonTheme,
		ISettingsThemeElement,
		IImageTheme,
		IErrorViewerTheme,
		IFormSectionTheme,
		IActionGroupTheme
	{
		#region Fields

		/// <summary>
		/// Protected, so derived classes can read it. Only Initialize (the placeholder) and
		/// LoadFrom (the source element's name) assign it. SaveTo never writes it, and Clone does
		/// not copy it.
		/// </summary>
		protected string m_ElementName;
		/// <summary>
		/// Each value field is followed by its own flag field. A flag set to true means the value
		/// counts as default, and SaveTo leaves it out of the element.
		/// </summary>
		private string m_ErrorViewer;
		/// <summary>
		/// Set to true by Initialize, copied from the element's IsPropertyDefault by LoadFrom, and
		/// set to false by the ErrorViewer setter. Every other flag below follows the same three
		/// rules for its own value.
		/// </summary>
		private bool m_IsErrorViewerDefault;
		private string m_Button;
		private bool m_IsButtonDefault;
		private string m_BigButton;
		private bool m_IsBigButtonDefault;
		/// <summary>
		/// The only numeric value in the element. SaveTo passes it boxed as an object, so
		/// SaveAttribute's null test never skips it, and only its flag decides whether it is
		/// written. No setter or load step checks its range.
		/// </summary>
		private Int32 m_BigButtonLength;
		private bool m_IsBigButtonLengthDefault;
		/// <summary>
		/// Twelve text fields follow in a fixed order: description, left text and right text for
		/// the bottom, top, left and right sides. Initialize, LoadFrom, SaveTo and Clone all list
		/// them in this same order.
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
		/// Three style names for line separator titles: the plain title, and the titles shown when
		/// the collapsible section is open or closed.
		/// </summary>
		private string m_LineSeparatorAttributesSectionTitle;
		private bool m_IsLineSeparatorAttributesSectionTitleDefault;
		private string m_LineSeparatorColapseOpenAttributesSectionTitle;
		private bool m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault;
		private string m_LineSeparatorColapseCloseAttributesSectionTitle;
		private bool m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault;
		private string m_Action;
		private bool m_IsActionDefault;
		private string m_ActionAttribute;
		private bool m_IsActionAttributeDefault;
		/// <summary>
		/// One attribute style per side of the attributes section. Only the bottom side starts from
		/// a different built-in name than the other three.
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
		/// Style names for the tables that hold actions: one on each of the left, right, top and
		/// bottom sides, and one for the action combo.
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
		/// Four table style values per side, in the order form section container, attributes
		/// section table, no-skip-items table and web component table. Top comes first, then
		/// bottom, left and right, and each block is four value/flag pairs.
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
		/// One group style per side of the attributes section. All four share the same built-in
		/// name but can be changed separately.
		/// </summary>
		private string m_AttributesSectionTopGroup;
		private bool m_IsAttributesSectionTopGroupDefault;
		private string m_AttributesSectionBottomGroup;
		private bool m_IsAttributesSectionBottomGroupDefault;
		private string m_AttributesSectionLeftGroup;
		private bool m_IsAttributesSectionLeftGroupDefault;
		private string m_AttributesSectionRightGroup;
		private bool m_IsAttributesSectionRightGroupDefault;
		/// <summary>
		/// Style names for the attributes section's line separator, and for its collapsible
		/// variant: the content when open or closed, and the separator section when open or closed.
		/// </summary>
		private string m_LineSeparatorAttributesSectionSection;
		private bool m_IsLineSeparatorAttributesSectionSectionDefault;
		private string m_LineSeparatorColapseContentOpenAttributesSection;
		private bool m_IsLineSeparatorColapseContentOpenAttributesSectionDefault;
		private string m_LineSeparatorColapseContentCloseAttributesSection;
		private bool m_IsLineSeparatorColapseContentCloseAttributesSectionDefault;
		private string m_LineSeparatorColapseOpenAttributesSectionSection;
		private bool m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault;
		private string m_LineSeparatorColapseCloseAttributesSectionSection;
		private bool m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault;
		/// <summary>
		/// A section style used by the attributes section for its tabular section component. Its
		/// built-in name matches the default of the collapse-open content above, but the two fields
		/// are set and saved separately.
		/// </summary>
		private string m_SectionAttributesSectionTabularSectionComponent;
		private bool m_IsSectionAttributesSectionTabularSectionComponentDefault;
		private string m_TabularAttributeDescription;
		private bool m_IsTabularAttributeDescriptionDefault;
		/// <summary>
		/// Per-kind attribute styles (plain, check box, radio button, date, date-time) and the
		/// attribute container table, which together cover input controls.
		/// </summary>
		private string m_Attribute;
		private bool m_IsAttributeDefault;
		private string m_CheckBox;
		private bool m_IsCheckBoxDefault;
		private string m_RadioButton;
		private bool m_IsRadioButtonDefault;
		private string m_DateAttribute;
		private bool m_IsDateAttributeDefault;
		private string m_DateTimeAttribute;
		private bool m_IsDateTimeAttributeDefault;
		private string m_TableAttributeContainer;
		private bool m_IsTableAttributeContainerDefault;
		/// <summary>
		/// Tabular texts and styles: left and right texts, the line separator title and section,
		/// the tabular group, and the collapse content and section styles for open and closed
		/// states.
		/// </summary>
		private string m_TabularLeftText;
		private bool m_IsTabularLeftTextDefault;
		private string m_TabularRightText;
		private bool m_IsTabularRightTextDefault;
		private string m_LineSeparatorTabularTitle;
		private bool m_IsLineSeparatorTabularTitleDefault;
		private string m_LineSeparatorTabularSection;
		private bool m_IsLineSeparatorTabularSectionDefault;
		private string m_TabularGroup;
		private bool m_IsTabularGroupDefault;
		private string m_LineSeparatorColapseContentOpenTabular;
		private bool m_IsLineSeparatorColapseContentOpenTabularDefault;
		private string m_LineSeparatorColapseContentCloseTabular;
		private bool m_IsLineSeparatorColapseContentCloseTabularDefault;
		private string m_LineSeparatorColapseOpenTabularSection;
		private bool m_IsLineSeparatorColapseOpenTabularSectionDefault;
		private string m_LineSeparatorColapseCloseTabularSection;
		private bool m_IsLineSeparatorColapseCloseTabularSectionDefault;
		/// <summary>
		/// No constructor, Initialize or LoadFrom assigns it. It stays null until assembly code
		/// sets Parent, and Settings needs it to be non-null.
		/// </summary>
		private SettingsThemeElement m_Parent;
		/// <summary>
		/// Null after construction. LoadFrom and SaveTo both copy it from the element they work on,
		/// and the internal setter can also assign it.
		/// </summary>
		private string m_InternalPath;

		#endregion

		#region Constructors

		/// <summary>
		/// The parameterless constructor is also what Clone uses, through an object initializer,
		/// before it overwrites the values with the public setters.
		/// </summary>
		public SettingsGeneralThemeElement()
		{
			// Initialize does not touch m_Parent or m_InternalPath, so both are null here. A later
			// call to the public Initialize on a loaded element discards every loaded value, flag
			// and the element name, but keeps Parent and InternalPath.
			Initialize();
		}

		/// <summary>
		/// Sets every value to its built-in style name and marks it as default. Both the
		/// constructor and LoadFrom call this, so a new element and a freshly loaded one start from
		/// the same state.
		/// </summary>
		public void Initialize()
		{
			// Placeholder name until LoadFrom copies the name of the source element.
			m_ElementName = "<Unknown>";
			// Each value is assigned together with its flag set to true. A new theme value needs a
			// field pair, a line pair here, a read pair in LoadFrom, a SaveAttribute call in
			// SaveTo and an entry in Clone.
			m_ErrorViewer = "ErrorViewer";
			m_IsErrorViewerDefault = true;
			// Button and BigButton start with the same style name, but they are separate fields
			// with separate flags, so changing one leaves the other and its flag as they are.
			m_Button = "Button_Standard";
			m_IsButtonDefault = true;
			m_BigButton = "Button_Standard";
			m_IsBigButtonDefault = true;
			// Default length for BigButton.
			m_BigButtonLength = 12;
			// The length is set through its own flag like the strings, so it is written only after
			// a setter or a loaded non-default attribute clears the flag.
			m_IsBigButtonLengthDefault = true;
			// An empty string is the default for description and side texts, meaning no extra
			// text.
			m_AttributesSectionBottomDescription = "";
			// An empty string here is still a non-null value. If its flag is later cleared while
			// the value is still empty, SaveAttribute writes the empty string.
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
			// The open and close collapse titles below start with the same style name. The plain
			// title has a different one.
			m_LineSeparatorAttributesSectionTitle = "TextBlock_LineSeparatorAttributesSection";
			m_IsLineSeparatorAttributesSectionTitleDefault = true;
			m_LineSeparatorColapseOpenAttributesSectionTitle = "TextBlock_LineSeparatorAttributesSectionColapse";
			m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault = true;
			m_LineSeparatorColapseCloseAttributesSectionTitle = "TextBlock_LineSeparatorAttributesSectionColapse";
			m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault = true;
			// The action image style and the action attribute style are two different values that
			// can be changed separately.
			m_Action = "Image_Action";
			m_IsActionDefault = true;
			m_ActionAttribute = "Attribute_Action";
			m_IsActionAttributeDefault = true;
			// The bottom side starts with a box attribute style, while top, left and right start
			// with the form section style.
			m_AttributesSectionBottomAttribute = "Attribute_Box";
			m_IsAttributesSectionBottomAttributeDefault = true;
			m_AttributesSectionTopAttribute = "Attribute_FormSection";
			m_IsAttributesSectionTopAttributeDefault = true;
			m_AttributesSectionLeftAttribute = "Attribute_FormSection";
			m_IsAttributesSectionLeftAttributeDefault = true;
			m_AttributesSectionRightAttribute = "Attribute_FormSection";
			m_IsAttributesSectionRightAttributeDefault = true;
			// Left and right action tables use these names as they stand. Top, bottom and the
			// combo share the actions container name.
			m_TableActionsLeft = "LanviRaTable_FloatLeft";
			m_IsTableActionsLeftDefault = true;
			m_TableActionsRight = "LanviRaTable_FloatRight";
			m_IsTableActionsRightDefault = true;
			m_TableActionsTop = "Table_ActionsContainer";
			m_IsTableActionsTopDefault = true;
			m_TableActionsBottom = "Table_ActionsContainer";
			m_IsTableActionsBottomDefault = true;
			m_TableActionCombo = "Table_ActionsContainer";
			m_IsTableActionComboDefault = true;
			// For each side, the form section container and the web component table share one
			// built-in name. The attributes section table starts as StandardTable on top, left and
			// right, and as Table_Summary on the bottom.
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
			// The bottom side is the only one whose attributes section table does not start as
			// StandardTable.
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
			// All four side groups share this built-in name, and each keeps its own flag.
			m_AttributesSectionTopGroup = "Group_FormSection";
			m_IsAttributesSectionTopGroupDefault = true;
			m_AttributesSectionBottomGroup = "Group_FormSection";
			m_IsAttributesSectionBottomGroupDefault = true;
			m_AttributesSectionLeftGroup = "Group_FormSection";
			m_IsAttributesSectionLeftGroupDefault = true;
			m_AttributesSectionRightGroup = "Group_FormSection";
			m_IsAttributesSectionRightGroupDefault = true;
			m_LineSeparatorAttributesSectionSection = "Section_LineSeparatorAttributesSection";
			m_IsLineSeparatorAttributesSectionSectionDefault = true;
			// The open collapse content reuses the tabular section component style name, and the
			// closed content uses Section_Basic_DisplayNone. The tabular collapse pair further
			// down starts from the same two names.
			m_LineSeparatorColapseContentOpenAttributesSection = "Section_TabularSectionComponent";
			m_IsLineSeparatorColapseContentOpenAttributesSectionDefault = true;
			m_LineSeparatorColapseContentCloseAttributesSection = "Section_Basic_DisplayNone";
			m_IsLineSeparatorColapseContentCloseAttributesSectionDefault = true;
			m_LineSeparatorColapseOpenAttributesSectionSection = "Section_LineSeparatorAttributesSectionColapseOpen";
			m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault = true;
			m_LineSeparatorColapseCloseAttributesSectionSection = "Section_LineSeparatorAttributesSectionColapseClose";
			m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault = true;
			m_SectionAttributesSectionTabularSectionComponent = "Section_TabularSectionComponent";
			m_IsSectionAttributesSectionTabularSectionComponentDefault = true;
			// The tabular attribute description is empty by default, like the side texts above,
			// and is written only after its flag is cleared.
			m_TabularAttributeDescription = "";
			m_IsTabularAttributeDescriptionDefault = true;
			// Date and date-time attributes start with their own style names rather than the plain
			// attribute name.
			m_Attribute = "Attribute_Trn";
			m_IsAttributeDefault = true;
			m_CheckBox = "CheckBoxAttribute";
			m_IsCheckBoxDefault = true;
			// Radio buttons share the check box style name by default.
			m_RadioButton = "CheckBoxAttribute";
			m_IsRadioButtonDefault = true;
			m_DateAttribute = "Attribute_TrnDate";
			m_IsDateAttributeDefault = true;
			m_DateTimeAttribute = "Attribute_TrnDateTime";
			m_IsDateTimeAttributeDefault = true;
			m_TableAttributeContainer = "Table_AttributeContainer";
			m_IsTableAttributeContainerDefault = true;
			m_TabularLeftText = "";
			m_IsTabularLeftTextDefault = true;
			m_TabularRightText = "";
			m_IsTabularRightTextDefault = true;
			// The tabular line separator title and section use names distinct from the attributes
			// section ones, so the two layouts can be styled apart.
			m_LineSeparatorTabularTitle = "TextBlock_LineSeparatorTrnTabular";
			m_IsLineSeparatorTabularTitleDefault = true;
			m_LineSeparatorTabularSection = "Section_LineSeparatorTrnTabular";
			m_IsLineSeparatorTabularSectionDefault = true;
			m_TabularGroup = "Group_TransactionTabular";
			m_IsTabularGroupDefault = true;
			// Same default names as the attributes section collapse content pair, held in separate
			// fields.
			m_LineSeparatorColapseContentOpenTabular = "Section_TabularSectionComponent";
			m_IsLineSeparatorColapseContentOpenTabularDefault = true;
			m_LineSeparatorColapseContentCloseTabular = "Section_Basic_DisplayNone";
			m_IsLineSeparatorColapseContentCloseTabularDefault = true;
			m_LineSeparatorColapseOpenTabularSection = "Section_LineSeparatorTrnTabularColapseOpen";
			m_IsLineSeparatorColapseOpenTabularSectionDefault = true;
			m_LineSeparatorColapseCloseTabularSection = "Section_LineSeparatorTrnTabularColapseClose";
			// This is the last pair. After it every value has its built-in name and every flag is
			// true, so a SaveTo right after construction writes no values.
			m_IsLineSeparatorColapseCloseTabularSectionDefault = true;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Reaches the settings through the parent, so it needs Parent to be set first.
		/// </summary>
		public GarroTixSettings Settings
		{
			get { return ((IGarroTixSettingsElement)Parent).Settings; }
		}

		/// <summary>
		/// Only code in this assembly can set the parent; a new element and a clone start with no
		/// parent.
		/// </summary>
		public SettingsThemeElement Parent
		{
			get { return m_Parent; }
			// Nothing here checks for null or for a parent that is already set. The last
			// assignment wins.
			internal set { m_Parent = value; }
		}

		/// <summary>
		/// Explicit implementation that hands interface callers the same object as the public
		/// Parent, typed as the interface.
		/// </summary>
		IGarroTixSettingsElement IGarroTixSettingsElement.Parent
		{
			get { return Parent; }
		}

		/// <summary>
		/// Read-only inside the assembly. To change it, call LoadFrom or Initialize; there is no
		/// setter.
		/// </summary>
		internal string ElementName
		{
			get { return m_ElementName; }
		}
		public string ErrorViewer
		{
			get { return m_ErrorViewer; }
			// Each setter also clears its default flag, even when the new value equals the
			// default, so that value is saved from then on.
			set { m_ErrorViewer = value; m_IsErrorViewerDefault = false; }
		}
		public string Button
		{
			get { return m_Button; }
			set { m_Button = value; m_IsButtonDefault = false; }
		}
		public string BigButton
		{
			get { return m_BigButton; }
			set { m_BigButton = value; m_IsBigButtonDefault = false; }
		}
		/// <summary>
		/// Any Int32 is accepted, including zero and negative numbers. The value is stored and
		/// later saved exactly as given.
		/// </summary>
		public Int32 BigButtonLength
		{
			get { return m_BigButtonLength; }
			set { m_BigButtonLength = value; m_IsBigButtonLengthDefault = false; }
		}
		/// <summary>
		/// The text setters accept null. A null value stays readable through the getter, but SaveTo
		/// skips it even though the flag is now false, so the element keeps whatever its own
		/// default is for that name.
		/// </summary>
		public string AttributesSectionBottomDescription
		{
			get { return m_AttributesSectionBottomDescription; }
			set { m_AttributesSectionBottomDescription = value; m_IsAttributesSectionBottomDescriptionDefault = false; }
		}
		/// <summary>
		/// Same pattern as every other setter: the value is replaced and its flag is cleared, with
		/// no comparison against the old or built-in value.
		/// </summary>
		public string AttributesSectionBottomLeftText
		{
			get { return m_AttributesSectionBottomLeftText; }
			set { m_AttributesSectionBottomLeftText = value; m_IsAttributesSectionBottomLeftTextDefault = false; }
		}
		public string AttributesSectionBottomRightText
		{
			get { return m_AttributesSectionBottomRightText; }
			set { m_AttributesSectionBottomRightText = value; m_IsAttributesSectionBottomRightTextDefault = false; }
		}
		public string AttributesSectionTopDescription
		{
			get { return m_AttributesSectionTopDescription; }
			set { m_AttributesSectionTopDescription = value; m_IsAttributesSectionTopDescriptionDefault = false; }
		}
		public string AttributesSectionTopLeftText
		{
			get { return m_AttributesSectionTopLeftText; }
			set { m_AttributesSectionTopLeftText = value; m_IsAttributesSectionTopLeftTextDefault = false; }
		}
		public string AttributesSectionTopRightText
		{
			get { return m_AttributesSectionTopRightText; }
			set { m_AttributesSectionTopRightText = value; m_IsAttributesSectionTopRightTextDefault = false; }
		}
		public string AttributesSectionLeftDescription
		{
			get { return m_AttributesSectionLeftDescription; }
			set { m_AttributesSectionLeftDescription = value; m_IsAttributesSectionLeftDescriptionDefault = false; }
		}
		public string AttributesSectionLeftLeftText
		{
			get { return m_AttributesSectionLeftLeftText; }
			set { m_AttributesSectionLeftLeftText = value; m_IsAttributesSectionLeftLeftTextDefault = false; }
		}
		public string AttributesSectionLeftRightText
		{
			get { return m_AttributesSectionLeftRightText; }
			set { m_AttributesSectionLeftRightText = value; m_IsAttributesSectionLeftRightTextDefault = false; }
		}
		public string AttributesSectionRightDescription
		{
			get { return m_AttributesSectionRightDescription; }
			set { m_AttributesSectionRightDescription = value; m_IsAttributesSectionRightDescriptionDefault = false; }
		}
		public string AttributesSectionRightLeftText
		{
			get { return m_AttributesSectionRightLeftText; }
			set { m_AttributesSectionRightLeftText = value; m_IsAttributesSectionRightLeftTextDefault = false; }
		}
		public string AttributesSectionRightRightText
		{
			get { return m_AttributesSectionRightRightText; }
			set { m_AttributesSectionRightRightText = value; m_IsAttributesSectionRightRightTextDefault = false; }
		}
		public string LineSeparatorAttributesSectionTitle
		{
			get { return m_LineSeparatorAttributesSectionTitle; }
			set { m_LineSeparatorAttributesSectionTitle = value; m_IsLineSeparatorAttributesSectionTitleDefault = false; }
		}
		public string LineSeparatorColapseOpenAttributesSectionTitle
		{
			get { return m_LineSeparatorColapseOpenAttributesSectionTitle; }
			set { m_LineSeparatorColapseOpenAttributesSectionTitle = value; m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault = false; }
		}
		public string LineSeparatorColapseCloseAttributesSectionTitle
		{
			get { return m_LineSeparatorColapseCloseAttributesSectionTitle; }
			set { m_LineSeparatorColapseCloseAttributesSectionTitle = value; m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault = false; }
		}
		/// <summary>
		/// A changed value only reaches a pattern instance element on the next SaveTo call; the
		/// setter itself writes nothing to any element.
		/// </summary>
		public string Action
		{
			get { return m_Action; }
			set { m_Action = value; m_IsActionDefault = false; }
		}
		public string ActionAttribute
		{
			get { return m_ActionAttribute; }
			set { m_ActionAttribute = value; m_IsActionAttributeDefault = false; }
		}
		public string AttributesSectionBottomAttribute
		{
			get { return m_AttributesSectionBottomAttribute; }
			set { m_AttributesSectionBottomAttribute = value; m_IsAttributesSectionBottomAttributeDefault = false; }
		}
		public string AttributesSectionTopAttribute
		{
			get { return m_AttributesSectionTopAttribute; }
			set { m_AttributesSectionTopAttribute = value; m_IsAttributesSectionTopAttributeDefault = false; }
		}
		public string AttributesSectionLeftAttribute
		{
			get { return m_AttributesSectionLeftAttribute; }
			set { m_AttributesSectionLeftAttribute = value; m_IsAttributesSectionLeftAttributeDefault = false; }
		}
		public string AttributesSectionRightAttribute
		{
			get { return m_AttributesSectionRightAttribute; }
			set { m_AttributesSectionRightAttribute = value; m_IsAttributesSectionRightAttributeDefault = false; }
		}
		/// <summary>
		/// The table action setters are independent. Setting TableActionsTop does not change
		/// TableActionsBottom or TableActionCombo, even though all three start with the same name.
		/// </summary>
		public string TableActionsLeft
		{
			get { return m_TableActionsLeft; }
			set { m_TableActionsLeft = value; m_IsTableActionsLeftDefault = false; }
		}
		public string TableActionsRight
		{
			get { return m_TableActionsRight; }
			set { m_TableActionsRight = value; m_IsTableActionsRightDefault = false; }
		}
		public string TableActionsTop
		{
			get { return m_TableActionsTop; }
			set { m_TableActionsTop = value; m_IsTableActionsTopDefault = false; }
		}
		public string TableActionsBottom
		{
			get { return m_TableActionsBottom; }
			set { m_TableActionsBottom = value; m_IsTableActionsBottomDefault = false; }
		}
		public string TableActionCombo
		{
			get { return m_TableActionCombo; }
			set { m_TableActionCombo = value; m_IsTableActionComboDefault = false; }
		}
		/// <summary>
		/// Each side's four table values have their own setters and flags, so a change on one side
		/// does not spread to the others.
		/// </summary>
		public string TableFormSectionTopContainer
		{
			get { return m_TableFormSectionTopContainer; }
			set { m_TableFormSectionTopContainer = value; m_IsTableFormSectionTopContainerDefault = false; }
		}
		public string TableAttributesSectionTop
		{
			get { return m_TableAttributesSectionTop; }
			set { m_TableAttributesSectionTop = value; m_IsTableAttributesSectionTopDefault = false; }
		}
		public string TableAttributesSectionTopNoSkipItems
		{
			get { return m_TableAttributesSectionTopNoSkipItems; }
			set { m_TableAttributesSectionTopNoSkipItems = value; m_IsTableAttributesSectionTopNoSkipItemsDefault = false; }
		}
		public string TableWebComponentTop
		{
			get { return m_TableWebComponentTop; }
			set { m_TableWebComponentTop = value; m_IsTableWebComponentTopDefault = false; }
		}
		public string TableFormSectionBottomContainer
		{
			get { return m_TableFormSectionBottomContainer; }
			set { m_TableFormSectionBottomContainer = value; m_IsTableFormSectionBottomContainerDefault = false; }
		}
		public string TableAttributesSectionBottom
		{
			get { return m_TableAttributesSectionBottom; }
			set { m_TableAttributesSectionBottom = value; m_IsTableAttributesSectionBottomDefault = false; }
		}
		public string TableAttributesSectionBottomNoSkipItems
		{
			get { return m_TableAttributesSectionBottomNoSkipItems; }
			set { m_TableAttributesSectionBottomNoSkipItems = value; m_IsTableAttributesSectionBottomNoSkipItemsDefault = false; }
		}
		public string TableWebComponentBottom
		{
			get { return m_TableWebComponentBottom; }
			set { m_TableWebComponentBottom = value; m_IsTableWebComponentBottomDefault = false; }
		}
		public string TableFormSectionLeftContainer
		{
			get { return m_TableFormSectionLeftContainer; }
			set { m_TableFormSectionLeftContainer = value; m_IsTableFormSectionLeftContainerDefault = false; }
		}
		public string TableAttributesSectionLeft
		{
			get { return m_TableAttributesSectionLeft; }
			set { m_TableAttributesSectionLeft = value; m_IsTableAttributesSectionLeftDefault = false; }
		}
		public string TableAttributesSectionLeftNoSkipItems
		{
			get { return m_TableAttributesSectionLeftNoSkipItems; }
			set { m_TableAttributesSectionLeftNoSkipItems = value; m_IsTableAttributesSectionLeftNoSkipItemsDefault = false; }
		}
		public string TableWebComponentLeft
		{
			get { return m_TableWebComponentLeft; }
			set { m_TableWebComponentLeft = value; m_IsTableWebComponentLeftDefault = false; }
		}
		public string TableFormSectionRightContainer
		{
			get { return m_TableFormSectionRightContainer; }
			set { m_TableFormSectionRightContainer = value; m_IsTableFormSectionRightContainerDefault = false; }
		}
		public string TableAttributesSectionRight
		{
			get { return m_TableAttributesSectionRight; }
			set { m_TableAttributesSectionRight = value; m_IsTableAttributesSectionRightDefault = false; }
		}
		public string TableAttributesSectionRightNoSkipItems
		{
			get { return m_TableAttributesSectionRightNoSkipItems; }
			set { m_TableAttributesSectionRightNoSkipItems = value; m_IsTableAttributesSectionRightNoSkipItemsDefault = false; }
		}
		public string TableWebComponentRight
		{
			get { return m_TableWebComponentRight; }
			set { m_TableWebComponentRight = value; m_IsTableWebComponentRightDefault = false; }
		}
		/// <summary>
		/// Group setters follow the same rule. Changing one side clears only that side's flag.
		/// </summary>
		public string AttributesSectionTopGroup
		{
			get { return m_AttributesSectionTopGroup; }
			set { m_AttributesSectionTopGroup = value; m_IsAttributesSectionTopGroupDefault = false; }
		}
		public string AttributesSectionBottomGroup
		{
			get { return m_AttributesSectionBottomGroup; }
			set { m_AttributesSectionBottomGroup = value; m_IsAttributesSectionBottomGroupDefault = false; }
		}
		public string AttributesSectionLeftGroup
		{
			get { return m_AttributesSectionLeftGroup; }
			set { m_AttributesSectionLeftGroup = value; m_IsAttributesSectionLeftGroupDefault = false; }
		}
		public string AttributesSectionRightGroup
		{
			get { return m_AttributesSectionRightGroup; }
			set { m_AttributesSectionRightGroup = value; m_IsAttributesSectionRightGroupDefault = false; }
		}
		public string LineSeparatorAttributesSectionSection
		{
			get { return m_LineSeparatorAttributesSectionSection; }
			set { m_LineSeparatorAttributesSectionSection = value; m_IsLineSeparatorAttributesSectionSectionDefault = false; }
		}
		public string LineSeparatorColapseContentOpenAttributesSection
		{
			get { return m_LineSeparatorColapseContentOpenAttributesSection; }
			set { m_LineSeparatorColapseContentOpenAttributesSection = value; m_IsLineSeparatorColapseContentOpenAttributesSectionDefault = false; }
		}
		public string LineSeparatorColapseContentCloseAttributesSection
		{
			get { return m_LineSeparatorColapseContentCloseAttributesSection; }
			set { m_LineSeparatorColapseContentCloseAttributesSection = value; m_IsLineSeparatorColapseContentCloseAttributesSectionDefault = false; }
		}
		public string LineSeparatorColapseOpenAttributesSectionSection
		{
			get { return m_LineSeparatorColapseOpenAttributesSectionSection; }
			set { m_LineSeparatorColapseOpenAttributesSectionSection = value; m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault = false; }
		}
		public string LineSeparatorColapseCloseAttributesSectionSection
		{
			get { return m_LineSeparatorColapseCloseAttributesSectionSection; }
			set { m_LineSeparatorColapseCloseAttributesSectionSection = value; m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault = false; }
		}
		/// <summary>
		/// Setting this value does not change the collapse content defaults that share its built-in
		/// name.
		/// </summary>
		public string SectionAttributesSectionTabularSectionComponent
		{
			get { return m_SectionAttributesSectionTabularSectionComponent; }
			set { m_SectionAttributesSectionTabularSectionComponent = value; m_IsSectionAttributesSectionTabularSectionComponentDefault = false; }
		}
		public string TabularAttributeDescription
		{
			get { return m_TabularAttributeDescription; }
			set { m_TabularAttributeDescription = value; m_IsTabularAttributeDescriptionDefault = false; }
		}
		public string Attribute
		{
			get { return m_Attribute; }
			set { m_Attribute = value; m_IsAttributeDefault = false; }
		}
		/// <summary>
		/// Changing CheckBox does not change RadioButton, even though RadioButton starts with the
		/// same style name. Each keeps its own value and flag.
		/// </summary>
		public string CheckBox
		{
			get { return m_CheckBox; }
			set { m_CheckBox = value; m_IsCheckBoxDefault = false; }
		}
		public string RadioButton
		{
			get { return m_RadioButton; }
			set { m_RadioButton = value; m_IsRadioButtonDefault = false; }
		}
		public string DateAttribute
		{
			get { return m_DateAttribute; }
			set { m_DateAttribute = value; m_IsDateAttributeDefault = false; }
		}
		public string DateTimeAttribute
		{
			get { return m_DateTimeAttribute; }
			set { m_DateTimeAttribute = value; m_IsDateTimeAttributeDefault = false; }
		}
		public string TableAttributeContainer
		{
			get { return m_TableAttributeContainer; }
			set { m_TableAttributeContainer = value; m_IsTableAttributeContainerDefault = false; }
		}
		public string TabularLeftText
		{
			get { return m_TabularLeftText; }
			set { m_TabularLeftText = value; m_IsTabularLeftTextDefault = false; }
		}
		public string TabularRightText
		{
			get { return m_TabularRightText; }
			set { m_TabularRightText = value; m_IsTabularRightTextDefault = false; }
		}
		public string LineSeparatorTabularTitle
		{
			get { return m_LineSeparatorTabularTitle; }
			set { m_LineSeparatorTabularTitle = value; m_IsLineSeparatorTabularTitleDefault = false; }
		}
		public string LineSeparatorTabularSection
		{
			get { return m_LineSeparatorTabularSection; }
			set { m_LineSeparatorTabularSection = value; m_IsLineSeparatorTabularSectionDefault = false; }
		}
		/// <summary>
		/// The tabular group has its own flag, separate from the four attributes section groups.
		/// </summary>
		public string TabularGroup
		{
			get { return m_TabularGroup; }
			set { m_TabularGroup = value; m_IsTabularGroupDefault = false; }
		}
		public string LineSeparatorColapseContentOpenTabular
		{
			get { return m_LineSeparatorColapseContentOpenTabular; }
			set { m_LineSeparatorColapseContentOpenTabular = value; m_IsLineSeparatorColapseContentOpenTabularDefault = false; }
		}
		public string LineSeparatorColapseContentCloseTabular
		{
			get { return m_LineSeparatorColapseContentCloseTabular; }
			set { m_LineSeparatorColapseContentCloseTabular = value; m_IsLineSeparatorColapseContentCloseTabularDefault = false; }
		}
		public string LineSeparatorColapseOpenTabularSection
		{
			get { return m_LineSeparatorColapseOpenTabularSection; }
			set { m_LineSeparatorColapseOpenTabularSection = value; m_IsLineSeparatorColapseOpenTabularSectionDefault = false; }
		}
		public string LineSeparatorColapseCloseTabularSection
		{
			get { return m_LineSeparatorColapseCloseTabularSection; }
			set { m_LineSeparatorColapseCloseTabularSection = value; m_IsLineSeparatorColapseCloseTabularSectionDefault = false; }
		}

		/// <summary>
		/// No flag goes with it, and SaveTo never writes it. It is an output of LoadFrom and
		/// SaveTo, read from the element's own InternalPath.
		/// </summary>
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		#endregion

		#region Package API

		/// <summary>
		/// Fills this element from a pattern instance element of type "GeneralTheme". Every value
		/// and its default flag come from the element's attributes, and the internal path is taken
		/// from the element.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");

			// Only elements of type "GeneralTheme" are accepted; any other type throws before a
			// field changes.
			if (element.Type != "GeneralTheme")
				throw new PatternInstanceException(
					string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
						GetType().FullName,
						"GeneralTheme"));

			// Resets every field to its built-in value before reading, so nothing from an earlier
			// load or edit is left behind.
			Initialize();

			// The name is copied only on load. SaveTo never writes m_ElementName back to an
			// element.
			m_ElementName = element.Name;
			// Each value is read together with its default flag, so SaveTo later writes back only
			// what the element itself marks as non-default. The property name strings must match
			// the ones used in SaveTo.
			m_ErrorViewer = element.Attributes.GetPropertyValue<string>("ErrorViewer");
			// Example trace: if the element's ErrorViewer was explicitly set to "MyViewer",
			// IsPropertyDefault returns false, the flag becomes false, and SaveTo writes
			// "MyViewer" back. If it was never set, the flag becomes true and SaveTo skips the
			// name, whatever value GetPropertyValue returned.
			m_IsErrorViewerDefault = element.Attributes.IsPropertyDefault("ErrorViewer");
			m_Button = element.Attributes.GetPropertyValue<string>("Button");
			m_IsButtonDefault = element.Attributes.IsPropertyDefault("Button");
			m_BigButton = element.Attributes.GetPropertyValue<string>("BigButton");
			m_IsBigButtonDefault = element.Attributes.IsPropertyDefault("BigButton");
			// Stored as an Int32, unlike the other values, which are style class names or texts.
			m_BigButtonLength = element.Attributes.GetPropertyValue<Int32>("BigButtonLength");
			m_IsBigButtonLengthDefault = element.Attributes.IsPropertyDefault("BigButtonLength");
			// The twelve side text reads follow the field order: bottom, top, left, right, and
			// within each side the description, then the left and right texts.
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
			// Line separator title reads. The name strings must match both the fields'
			// SaveAttribute names and the names the element stores.
			m_LineSeparatorAttributesSectionTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorAttributesSectionTitle");
			m_IsLineSeparatorAttributesSectionTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorAttributesSectionTitle");
			m_LineSeparatorColapseOpenAttributesSectionTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseOpenAttributesSectionTitle");
			m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseOpenAttributesSectionTitle");
			m_LineSeparatorColapseCloseAttributesSectionTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseCloseAttributesSectionTitle");
			m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseCloseAttributesSectionTitle");
			// The reads have no try/catch. If one throws, the fields read before it hold the
			// element's values, and the rest keep the values Initialize just set.
			m_Action = element.Attributes.GetPropertyValue<string>("Action");
			m_IsActionDefault = element.Attributes.IsPropertyDefault("Action");
			m_ActionAttribute = element.Attributes.GetPropertyValue<string>("ActionAttribute");
			m_IsActionAttributeDefault = element.Attributes.IsPropertyDefault("ActionAttribute");
			// Per-side attribute style reads, in the order bottom, top, left, right, which differs
			// from the top, bottom, left, right order of the table blocks below.
			m_AttributesSectionBottomAttribute = element.Attributes.GetPropertyValue<string>("AttributesSectionBottomAttribute");
			m_IsAttributesSectionBottomAttributeDefault = element.Attributes.IsPropertyDefault("AttributesSectionBottomAttribute");
			m_AttributesSectionTopAttribute = element.Attributes.GetPropertyValue<string>("AttributesSectionTopAttribute");
			m_IsAttributesSectionTopAttributeDefault = element.Attributes.IsPropertyDefault("AttributesSectionTopAttribute");
			m_AttributesSectionLeftAttribute = element.Attributes.GetPropertyValue<string>("AttributesSectionLeftAttribute");
			m_IsAttributesSectionLeftAttributeDefault = element.Attributes.IsPropertyDefault("AttributesSectionLeftAttribute");
			m_AttributesSectionRightAttribute = element.Attributes.GetPropertyValue<string>("AttributesSectionRightAttribute");
			m_IsAttributesSectionRightAttributeDefault = element.Attributes.IsPropertyDefault("AttributesSectionRightAttribute");
			// Action table reads: left, right, top and bottom, then the combo.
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
			// Four table reads per side, in the order top, bottom, left, right, each block being
			// container, attributes table, no-skip-items table and web component.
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
			// Group reads in the order top, bottom, left, right.
			m_AttributesSectionTopGroup = element.Attributes.GetPropertyValue<string>("AttributesSectionTopGroup");
			m_IsAttributesSectionTopGroupDefault = element.Attributes.IsPropertyDefault("AttributesSectionTopGroup");
			m_AttributesSectionBottomGroup = element.Attributes.GetPropertyValue<string>("AttributesSectionBottomGroup");
			m_IsAttributesSectionBottomGroupDefault = element.Attributes.IsPropertyDefault("AttributesSectionBottomGroup");
			m_AttributesSectionLeftGroup = element.Attributes.GetPropertyValue<string>("AttributesSectionLeftGroup");
			m_IsAttributesSectionLeftGroupDefault = element.Attributes.IsPropertyDefault("AttributesSectionLeftGroup");
			m_AttributesSectionRightGroup = element.Attributes.GetPropertyValue<string>("AttributesSectionRightGroup");
			m_IsAttributesSectionRightGroupDefault = element.Attributes.IsPropertyDefault("AttributesSectionRightGroup");
			// Attributes section line separator and collapse reads. After this come the tabular
			// section component and the attribute kinds.
			m_LineSeparatorAttributesSectionSection = element.Attributes.GetPropertyValue<string>("LineSeparatorAttributesSectionSection");
			m_IsLineSeparatorAttributesSectionSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorAttributesSectionSection");
			m_LineSeparatorColapseContentOpenAttributesSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseContentOpenAttributesSection");
			m_IsLineSeparatorColapseContentOpenAttributesSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseContentOpenAttributesSection");
			m_LineSeparatorColapseContentCloseAttributesSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseContentCloseAttributesSection");
			m_IsLineSeparatorColapseContentCloseAttributesSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseContentCloseAttributesSection");
			m_LineSeparatorColapseOpenAttributesSectionSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseOpenAttributesSectionSection");
			m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseOpenAttributesSectionSection");
			m_LineSeparatorColapseCloseAttributesSectionSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseCloseAttributesSectionSection");
			m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseCloseAttributesSectionSection");
			m_SectionAttributesSectionTabularSectionComponent = element.Attributes.GetPropertyValue<string>("SectionAttributesSectionTabularSectionComponent");
			m_IsSectionAttributesSectionTabularSectionComponentDefault = element.Attributes.IsPropertyDefault("SectionAttributesSectionTabularSectionComponent");
			m_TabularAttributeDescription = element.Attributes.GetPropertyValue<string>("TabularAttributeDescription");
			m_IsTabularAttributeDescriptionDefault = element.Attributes.IsPropertyDefault("TabularAttributeDescription");
			// Attribute kind reads: plain, check box, radio button, date and date-time, then the
			// attribute container table.
			m_Attribute = element.Attributes.GetPropertyValue<string>("Attribute");
			m_IsAttributeDefault = element.Attributes.IsPropertyDefault("Attribute");
			m_CheckBox = element.Attributes.GetPropertyValue<string>("CheckBox");
			m_IsCheckBoxDefault = element.Attributes.IsPropertyDefault("CheckBox");
			m_RadioButton = element.Attributes.GetPropertyValue<string>("RadioButton");
			m_IsRadioButtonDefault = element.Attributes.IsPropertyDefault("RadioButton");
			m_DateAttribute = element.Attributes.GetPropertyValue<string>("DateAttribute");
			m_IsDateAttributeDefault = element.Attributes.IsPropertyDefault("DateAttribute");
			m_DateTimeAttribute = element.Attributes.GetPropertyValue<string>("DateTimeAttribute");
			m_IsDateTimeAttributeDefault = element.Attributes.IsPropertyDefault("DateTimeAttribute");
			m_TableAttributeContainer = element.Attributes.GetPropertyValue<string>("TableAttributeContainer");
			m_IsTableAttributeContainerDefault = element.Attributes.IsPropertyDefault("TableAttributeContainer");
			// Tabular reads: the two texts, the separator title and section, the group, and the
			// four collapse styles.
			m_TabularLeftText = element.Attributes.GetPropertyValue<string>("TabularLeftText");
			m_IsTabularLeftTextDefault = element.Attributes.IsPropertyDefault("TabularLeftText");
			m_TabularRightText = element.Attributes.GetPropertyValue<string>("TabularRightText");
			m_IsTabularRightTextDefault = element.Attributes.IsPropertyDefault("TabularRightText");
			m_LineSeparatorTabularTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorTabularTitle");
			m_IsLineSeparatorTabularTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorTabularTitle");
			m_LineSeparatorTabularSection = element.Attributes.GetPropertyValue<string>("LineSeparatorTabularSection");
			m_IsLineSeparatorTabularSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorTabularSection");
			m_TabularGroup = element.Attributes.GetPropertyValue<string>("TabularGroup");
			m_IsTabularGroupDefault = element.Attributes.IsPropertyDefault("TabularGroup");
			m_LineSeparatorColapseContentOpenTabular = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseContentOpenTabular");
			m_IsLineSeparatorColapseContentOpenTabularDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseContentOpenTabular");
			m_LineSeparatorColapseContentCloseTabular = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseContentCloseTabular");
			m_IsLineSeparatorColapseContentCloseTabularDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseContentCloseTabular");
			m_LineSeparatorColapseOpenTabularSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseOpenTabularSection");
			m_IsLineSeparatorColapseOpenTabularSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseOpenTabularSection");
			// Last read. After it every value and flag mirrors the element, and only m_Parent is
			// still untouched by the load.
			m_LineSeparatorColapseCloseTabularSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseCloseTabularSection");
			m_IsLineSeparatorColapseCloseTabularSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseCloseTabularSection");
		}

		/// <summary>
		/// Writes the changed theme values into a pattern instance element of type "GeneralTheme".
		/// A null element or one of another type throws, and then nothing is written.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			// Checked before anything else, so a null element leaves this object, the element and
			// InternalPath unchanged.
			if (element == null)
				throw new ArgumentNullException("element");

			// Uses the same type check as LoadFrom, so an element can only be written if it could
			// be read back.
			if (element.Type != "GeneralTheme")
				throw new PatternInstanceException(
					string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
						GetType().FullName,
						"GeneralTheme"));

			// The element is reset first so values left from an earlier save do not survive. Only
			// values that differ from the default are written after this.
			element.Initialize();
			// This flag is raised for the length of the writes and cleared at the end. Any
			// attribute write added to this method belongs between the two.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			// Example trace: with m_Button "Button_Standard" and its flag true, nothing is
			// written. After Button = "Big", the flag is false and "Big" is written under the name
			// "Button".
			SaveAttribute(element, "ErrorViewer", m_ErrorViewer, m_IsErrorViewerDefault);
			SaveAttribute(element, "Button", m_Button, m_IsButtonDefault);
			SaveAttribute(element, "BigButton", m_BigButton, m_IsBigButtonDefault);
			// m_BigButtonLength is boxed here. Example: after BigButtonLength = 0, the flag is
			// false and the boxed 0 is not null, so 0 is written.
			SaveAttribute(element, "BigButtonLength", m_BigButtonLength, m_IsBigButtonLengthDefault);
			// A side text changed to the empty string is written, because SaveAttribute tests for
			// null and not for emptiness. A text changed to null is not written.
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
			// The name strings passed here must match those LoadFrom reads. A name that differs
			// only on one side would save a value that never loads back, or load one that is never
			// saved.
			SaveAttribute(element, "LineSeparatorAttributesSectionTitle", m_LineSeparatorAttributesSectionTitle, m_IsLineSeparatorAttributesSectionTitleDefault);
			SaveAttribute(element, "LineSeparatorColapseOpenAttributesSectionTitle", m_LineSeparatorColapseOpenAttributesSectionTitle, m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault);
			SaveAttribute(element, "LineSeparatorColapseCloseAttributesSectionTitle", m_LineSeparatorColapseCloseAttributesSectionTitle, m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault);
			SaveAttribute(element, "Action", m_Action, m_IsActionDefault);
			SaveAttribute(element, "ActionAttribute", m_ActionAttribute, m_IsActionAttributeDefault);
			SaveAttribute(element, "AttributesSectionBottomAttribute", m_AttributesSectionBottomAttribute, m_IsAttributesSectionBottomAttributeDefault);
			SaveAttribute(element, "AttributesSectionTopAttribute", m_AttributesSectionTopAttribute, m_IsAttributesSectionTopAttributeDefault);
			SaveAttribute(element, "AttributesSectionLeftAttribute", m_AttributesSectionLeftAttribute, m_IsAttributesSectionLeftAttributeDefault);
			SaveAttribute(element, "AttributesSectionRightAttribute", m_AttributesSectionRightAttribute, m_IsAttributesSectionRightAttributeDefault);
			SaveAttribute(element, "TableActionsLeft", m_TableActionsLeft, m_IsTableActionsLeftDefault);
			SaveAttribute(element, "TableActionsRight", m_TableActionsRight, m_IsTableActionsRightDefault);
			SaveAttribute(element, "TableActionsTop", m_TableActionsTop, m_IsTableActionsTopDefault);
			SaveAttribute(element, "TableActionsBottom", m_TableActionsBottom, m_IsTableActionsBottomDefault);
			SaveAttribute(element, "TableActionCombo", m_TableActionCombo, m_IsTableActionComboDefault);
			// The table blocks are written per side in the same order LoadFrom reads them.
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
			SaveAttribute(element, "AttributesSectionTopGroup", m_AttributesSectionTopGroup, m_IsAttributesSectionTopGroupDefault);
			SaveAttribute(element, "AttributesSectionBottomGroup", m_AttributesSectionBottomGroup, m_IsAttributesSectionBottomGroupDefault);
			SaveAttribute(element, "AttributesSectionLeftGroup", m_AttributesSectionLeftGroup, m_IsAttributesSectionLeftGroupDefault);
			SaveAttribute(element, "AttributesSectionRightGroup", m_AttributesSectionRightGroup, m_IsAttributesSectionRightGroupDefault);
			SaveAttribute(element, "LineSeparatorAttributesSectionSection", m_LineSeparatorAttributesSectionSection, m_IsLineSeparatorAttributesSectionSectionDefault);
			SaveAttribute(element, "LineSeparatorColapseContentOpenAttributesSection", m_LineSeparatorColapseContentOpenAttributesSection, m_IsLineSeparatorColapseContentOpenAttributesSectionDefault);
			SaveAttribute(element, "LineSeparatorColapseContentCloseAttributesSection", m_LineSeparatorColapseContentCloseAttributesSection, m_IsLineSeparatorColapseContentCloseAttributesSectionDefault);
			SaveAttribute(element, "LineSeparatorColapseOpenAttributesSectionSection", m_LineSeparatorColapseOpenAttributesSectionSection, m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault);
			SaveAttribute(element, "LineSeparatorColapseCloseAttributesSectionSection", m_LineSeparatorColapseCloseAttributesSectionSection, m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault);
			SaveAttribute(element, "SectionAttributesSectionTabularSectionComponent", m_SectionAttributesSectionTabularSectionComponent, m_IsSectionAttributesSectionTabularSectionComponentDefault);
			SaveAttribute(element, "TabularAttributeDescription", m_TabularAttributeDescription, m_IsTabularAttributeDescriptionDefault);
			// The attribute kind styles are written one by one. A RadioButton left at its default
			// is skipped even when CheckBox is written.
			SaveAttribute(element, "Attribute", m_Attribute, m_IsAttributeDefault);
			SaveAttribute(element, "CheckBox", m_CheckBox, m_IsCheckBoxDefault);
			SaveAttribute(element, "RadioButton", m_RadioButton, m_IsRadioButtonDefault);
			SaveAttribute(element, "DateAttribute", m_DateAttribute, m_IsDateAttributeDefault);
			SaveAttribute(element, "DateTimeAttribute", m_DateTimeAttribute, m_IsDateTimeAttributeDefault);
			SaveAttribute(element, "TableAttributeContainer", m_TableAttributeContainer, m_IsTableAttributeContainerDefault);
			SaveAttribute(element, "TabularLeftText", m_TabularLeftText, m_IsTabularLeftTextDefault);
			SaveAttribute(element, "TabularRightText", m_TabularRightText, m_IsTabularRightTextDefault);
			SaveAttribute(element, "LineSeparatorTabularTitle", m_LineSeparatorTabularTitle, m_IsLineSeparatorTabularTitleDefault);
			SaveAttribute(element, "LineSeparatorTabularSection", m_LineSeparatorTabularSection, m_IsLineSeparatorTabularSectionDefault);
			SaveAttribute(element, "TabularGroup", m_TabularGroup, m_IsTabularGroupDefault);
			SaveAttribute(element, "LineSeparatorColapseContentOpenTabular", m_LineSeparatorColapseContentOpenTabular, m_IsLineSeparatorColapseContentOpenTabularDefault);
			SaveAttribute(element, "LineSeparatorColapseContentCloseTabular", m_LineSeparatorColapseContentCloseTabular, m_IsLineSeparatorColapseContentCloseTabularDefault);
			SaveAttribute(element, "LineSeparatorColapseOpenTabularSection", m_LineSeparatorColapseOpenTabularSection, m_IsLineSeparatorColapseOpenTabularSectionDefault);
			// Last value write. After it, the element holds exactly the values that were changed
			// and not null, and nothing else from this object.
			SaveAttribute(element, "LineSeparatorColapseCloseTabularSection", m_LineSeparatorColapseCloseTabularSection, m_IsLineSeparatorColapseCloseTabularSectionDefault);

			// The path is read after the writes, once the element holds the current values.
			InternalPath = element.InternalPath;

			// Clears the flag set before the writes. This must stay the last step, after every
			// value and the internal path are stored.
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// The single point through which SaveTo writes values. It writes only when the flag is
		/// false and the value is not null. A value that is written replaces any existing attribute
		/// of that name, through the silent setter.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			// Both conditions must hold. A default value is skipped even when non-null, and a
			// changed value is skipped when null, so the element's own default applies to it.
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		/// <summary>
		/// Copies every theme value through the public setters, and each setter clears its default
		/// flag, so in the copy every value counts as user-set and SaveTo writes all of them. The
		/// element name, parent and internal path are not copied: the copy keeps "&lt;Unknown&gt;"
		/// and has no parent until one is assigned.
		/// </summary>
		public SettingsGeneralThemeElement Clone()
		{
			// The object initializer runs after the parameterless constructor, so Initialize first
			// sets built-ins and each listed setter then overwrites one value and clears its flag.
			// A property left out of this list would keep its built-in value and stay default in
			// the copy.
			return new SettingsGeneralThemeElement
			{
				ErrorViewer = ErrorViewer,
				Button = Button,
				BigButton = BigButton,
				BigButtonLength = BigButtonLength,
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
				LineSeparatorAttributesSectionTitle = LineSeparatorAttributesSectionTitle,
				LineSeparatorColapseOpenAttributesSectionTitle = LineSeparatorColapseOpenAttributesSectionTitle,
				LineSeparatorColapseCloseAttributesSectionTitle = LineSeparatorColapseCloseAttributesSectionTitle,
				Action = Action,
				ActionAttribute = ActionAttribute,
				AttributesSectionBottomAttribute = AttributesSectionBottomAttribute,
				AttributesSectionTopAttribute = AttributesSectionTopAttribute,
				AttributesSectionLeftAttribute = AttributesSectionLeftAttribute,
				AttributesSectionRightAttribute = AttributesSectionRightAttribute,
				TableActionsLeft = TableActionsLeft,
				TableActionsRight = TableActionsRight,
				TableActionsTop = TableActionsTop,
				TableActionsBottom = TableActionsBottom,
				TableActionCombo = TableActionCombo,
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
				AttributesSectionTopGroup = AttributesSectionTopGroup,
				AttributesSectionBottomGroup = AttributesSectionBottomGroup,
				AttributesSectionLeftGroup = AttributesSectionLeftGroup,
				AttributesSectionRightGroup = AttributesSectionRightGroup,
				LineSeparatorAttributesSectionSection = LineSeparatorAttributesSectionSection,
				LineSeparatorColapseContentOpenAttributesSection = LineSeparatorColapseContentOpenAttributesSection,
				LineSeparatorColapseContentCloseAttributesSection = LineSeparatorColapseContentCloseAttributesSection,
				LineSeparatorColapseOpenAttributesSectionSection = LineSeparatorColapseOpenAttributesSectionSection,
				LineSeparatorColapseCloseAttributesSectionSection = LineSeparatorColapseCloseAttributesSectionSection,
				SectionAttributesSectionTabularSectionComponent = SectionAttributesSectionTabularSectionComponent,
				TabularAttributeDescription = TabularAttributeDescription,
				Attribute = Attribute,
				CheckBox = CheckBox,
				RadioButton = RadioButton,
				DateAttribute = DateAttribute,
				DateTimeAttribute = DateTimeAttribute,
				TableAttributeContainer = TableAttributeContainer,
				TabularLeftText = TabularLeftText,
				TabularRightText = TabularRightText,
				LineSeparatorTabularTitle = LineSeparatorTabularTitle,
				LineSeparatorTabularSection = LineSeparatorTabularSection,
				TabularGroup = TabularGroup,
				LineSeparatorColapseContentOpenTabular = LineSeparatorColapseContentOpenTabular,
				LineSeparatorColapseContentCloseTabular = LineSeparatorColapseContentCloseTabular,
				LineSeparatorColapseOpenTabularSection = LineSeparatorColapseOpenTabularSection,
				LineSeparatorColapseCloseTabularSection = LineSeparatorColapseCloseTabularSection,
			};
		}

		/// <summary>
		/// Explicit interface version. It returns the same typed copy, with the same rules for
		/// flags, name, parent and path.
		/// </summary>
		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Resolves a path below this element. An empty path gives this element; any other path
		/// throws, since this element has no children.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			// Only an empty path succeeds. There is no child lookup, because the element holds
			// only value/flag pairs.
			if (path.Count == 0)
				return this;

			// Only the first path segment is used, and only in the exception message. Later
			// segments are not looked at.
			string childName = path[0];
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
		}

		/// <summary>
		/// Fixed display name, not taken from ElementName.
		/// </summary>
		public override string ToString()
		{
			// Example: an element loaded from one named "Main" still prints as "General", because
			// this does not read m_ElementName.
			return "General";
		}

		/// <summary>
		/// Always null; this theme defines no style for grid actions.
		/// </summary>
		public string GridAction
		{
			// No field or flag backs this value, so LoadFrom, SaveTo and Clone neither read, write
			// nor copy it.
			get { return null; }
		}

		#endregion
	}
}
