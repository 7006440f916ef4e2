/*
 * Holds the style and section names a transaction theme uses, each as a value plus a flag telling
 * whether it is still the default, and moves them to and from a PatternInstanceElement of type
 * "TransactionTheme". Initialize fills every pair with built-in values and marks them default,
 * while the public setters replace a value and clear its flag. LoadFrom resets through Initialize
 * and then reads each value and its default flag from the element's attributes. SaveTo resets the
 * element and writes back only the values whose flag is false, between setting and clearing a
 * serializing marker attribute. Parent links the object into a tree through which Settings is
 * reached, and Clone copies the values into a fresh instance.
 */
using System;
using System.Collections.Generic;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.SettingInterfaces;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// One object serves several theme interfaces at once, so code that asks for image, button,
	/// error-viewer or generic theme data through any of them gets this same instance and the same
	/// stored values.
	/// </summary>
	public class SettingsTransactionThemeElement : IGarroTixSettingsElement, IImageTheme, ISettingsThemeElement, IButtonTheme, IErrorViewerTheme
	{
		#region Fields
		/// <summary>
		/// Holds the element name copied by LoadFrom; it is "&lt;Unknown&gt;" from Initialize until
		/// a load happens. It is protected, so derived classes can read it, and code in this
		/// assembly reads it through ElementName.
		/// </summary>
		protected string m_ElementName;
		/// <summary>
		/// Each value field is paired with an Is...Default flag. The flag is true while the value
		/// comes from Initialize or the loaded element reported it as default, and false once the
		/// public setter runs. SaveTo writes a value only while its flag is false.
		/// </summary>
		private string m_ErrorViewer;
		private bool m_IsErrorViewerDefault;
		private string m_Button;
		private bool m_IsButtonDefault;
		private string m_ButtonConfirm;
		private bool m_IsButtonConfirmDefault;
		private string m_ButtonCheck;
		private bool m_IsButtonCheckDefault;
		private string m_ButtonCancel;
		private bool m_IsButtonCancelDefault;
		private string m_BigButton;
		private bool m_IsBigButtonDefault;
		/// <summary>
		/// This is the only integer setting. Initialize gives it 12, and because it can never be
		/// null, SaveTo writes it whenever its flag is false, including when the value is 0.
		/// </summary>
		private int m_BigButtonLength;
		private bool m_IsBigButtonLengthDefault;
		private string m_Grid;
		private bool m_IsGridDefault;
		private string m_FreeStyleGrid;
		private bool m_IsFreeStyleGridDefault;
		private string m_TabularAttributeDescription;
		private bool m_IsTabularAttributeDescriptionDefault;
		private string m_SummaryAttributeDescription;
		private bool m_IsSummaryAttributeDescriptionDefault;
		private string m_FreeStyleAttributeDescription;
		private bool m_IsFreeStyleAttributeDescriptionDefault;
		private string m_LevelFreeStyleHaderTitle;
		private bool m_IsLevelFreeStyleHaderTitleDefault;
		private string m_LevelGridHeaderTitle;
		private bool m_IsLevelGridHeaderTitleDefault;
		private string m_Action;
		private bool m_IsActionDefault;
		private string m_Attribute;
		private bool m_IsAttributeDefault;
		private string m_CheckBox;
		private bool m_IsCheckBoxDefault;
		private string m_DateAttribute;
		private bool m_IsDateAttributeDefault;
		private string m_DateTimeAttribute;
		private bool m_IsDateTimeAttributeDefault;
		private string m_AttributeInGrid;
		private bool m_IsAttributeInGridDefault;
		private string m_ComboBoxInGrid;
		private bool m_IsComboBoxInGridDefault;
		private string m_CheckBoxInGrid;
		private bool m_IsCheckBoxInGridDefault;
		private string m_CheckBoxGxRemoveVariable;
		private bool m_IsCheckBoxGxRemoveVariableDefault;
		private string m_SummaryAttribute;
		private bool m_IsSummaryAttributeDefault;
		private string m_TableAttributeContainer;
		private bool m_IsTableAttributeContainerDefault;
		private string m_TableSummaryAttributeContainer;
		private bool m_IsTableSummaryAttributeContainerDefault;
		private string m_TableDataAreaContainer;
		private bool m_IsTableDataAreaContainerDefault;
		private string m_TableDataAreaContent;
		private bool m_IsTableDataAreaContentDefault;
		private string m_TableActionsBottom;
		private bool m_IsTableActionsBottomDefault;
		private string m_TableFreeStyleGridContainer;
		private bool m_IsTableFreeStyleGridContainerDefault;
		private string m_SectionTrnMain;
		private bool m_IsSectionTrnMainDefault;
		private string m_SectionErrorViewer;
		private bool m_IsSectionErrorViewerDefault;
		private string m_SectionDataAreaContainer;
		private bool m_IsSectionDataAreaContainerDefault;
		private string m_SectionActionsBottom;
		private bool m_IsSectionActionsBottomDefault;
		private string m_GridLevelHeaderSection;
		private bool m_IsGridLevelHeaderSectionDefault;
		private string m_GridLevelContentSection;
		private bool m_IsGridLevelContentSectionDefault;
		private string m_FreeStyleLevelHeaderSection;
		private bool m_IsFreeStyleLevelHeaderSectionDefault;
		private string m_FreeStyleLevelContentSection;
		private bool m_IsFreeStyleLevelContentSectionDefault;
		/// <summary>
		/// Holds the owning theme element. It is null until the internal Parent setter assigns it,
		/// and Settings reads through it.
		/// </summary>
		private SettingsThemeElement m_Parent;
		/// <summary>
		/// Both LoadFrom and SaveTo copy this path from the element. Initialize does not touch it,
		/// so it keeps its last value across a reset.
		/// </summary>
		private string m_InternalPath;
		#endregion

		#region Members
		// Default constructor
		public SettingsTransactionThemeElement()
		{
			// Calling Initialize gives a new instance the built-in values with every default flag
			// true, which is the same state LoadFrom resets to before reading.
			Initialize();
		}

		/// <summary>
		/// Callers can use this public method to reset an instance at any time. It overwrites every
		/// value and flag pair and the element name, but leaves Parent and InternalPath as they
		/// are. Right after a reset every flag is true, so a SaveTo would write none of the
		/// settings.
		/// </summary>
		public void Initialize()
		{
			// This placeholder name stays until LoadFrom copies element.Name.
			m_ElementName = "<Unknown>";
						
			m_ErrorViewer = "ErrorViewer";
			m_IsErrorViewerDefault = true;
			m_Button = "Button_Standard";
			m_IsButtonDefault = true;
			m_ButtonConfirm = "Button_Standard";
			m_IsButtonConfirmDefault = true;
			m_ButtonCheck = "Button_Standard";
			m_IsButtonCheckDefault = true;
			m_ButtonCancel = "";
			m_IsButtonCancelDefault = true;
			m_BigButton = "Button_Standard";
			m_IsBigButtonDefault = true;
			// This is a number rather than a style name, and 12 is its built-in value.
			m_BigButtonLength = 12;
			m_IsBigButtonLengthDefault = true;
			m_Grid = "Grid_Transaction";
			m_IsGridDefault = true;
			m_FreeStyleGrid = "FreeStyleGrid_Transaction";
			m_IsFreeStyleGridDefault = true;
			m_TabularAttributeDescription = "";
			m_IsTabularAttributeDescriptionDefault = true;
			m_SummaryAttributeDescription = "";
			m_IsSummaryAttributeDescriptionDefault = true;
			m_FreeStyleAttributeDescription = "";
			m_IsFreeStyleAttributeDescriptionDefault = true;
			m_LevelFreeStyleHaderTitle = "TextBlock_LevelHeaderTitle";
			m_IsLevelFreeStyleHaderTitleDefault = true;
			m_LevelGridHeaderTitle = "TextBlock_LevelHeaderTitle";
			m_IsLevelGridHeaderTitleDefault = true;
			m_Action = "Image_Action";
			m_IsActionDefault = true;
			m_Attribute = "Attribute_Trn";
			m_IsAttributeDefault = true;
			m_CheckBox = "CheckBoxAttribute";
			m_IsCheckBoxDefault = true;
			m_DateAttribute = "Attribute_TrnDate";
			m_IsDateAttributeDefault = true;
			m_DateTimeAttribute = "Attribute_TrnDateTime";
			m_IsDateTimeAttributeDefault = true;
			m_AttributeInGrid = "Attribute_Grid";
			m_IsAttributeInGridDefault = true;
			m_ComboBoxInGrid = "ComboAttributeInGrid";
			m_IsComboBoxInGridDefault = true;
			m_CheckBoxInGrid = "CheckBoxInGrid";
			m_IsCheckBoxInGridDefault = true;
			m_CheckBoxGxRemoveVariable = "CheckBoxAttribute";
			m_IsCheckBoxGxRemoveVariableDefault = true;
			m_SummaryAttribute = "Attribute_Box";
			m_IsSummaryAttributeDefault = true;
			m_TableAttributeContainer = "Table_AttributeContainer";
			m_IsTableAttributeContainerDefault = true;
			m_TableSummaryAttributeContainer = "Table_Summary";
			m_IsTableSummaryAttributeContainerDefault = true;
			m_TableDataAreaContainer = "Table_DataAreaContainer";
			m_IsTableDataAreaContainerDefault = true;
			m_TableDataAreaContent = "StandardTable";
			m_IsTableDataAreaContentDefault = true;
			m_TableActionsBottom = "Table_TrnActionsContainer";
			m_IsTableActionsBottomDefault = true;
			m_TableFreeStyleGridContainer = "TableTrnGridContainer";
			m_IsTableFreeStyleGridContainerDefault = true;
			m_SectionTrnMain = "Section_TrnMain";
			m_IsSectionTrnMainDefault = true;
			m_SectionErrorViewer = "Section_ErrorViewer";
			m_IsSectionErrorViewerDefault = true;
			m_SectionDataAreaContainer = "Section_DataAreaContainer";
			m_IsSectionDataAreaContainerDefault = true;
			m_SectionActionsBottom = "Section_ActionsBottomTrn";
			m_IsSectionActionsBottomDefault = true;
			m_GridLevelHeaderSection = "Section_GridLevelHeaderOpen";
			m_IsGridLevelHeaderSectionDefault = true;
			m_GridLevelContentSection = "Section_GridLevelContent";
			m_IsGridLevelContentSectionDefault = true;
			m_FreeStyleLevelHeaderSection = "Section_FreeStyleLevelHeaderOpen";
			m_IsFreeStyleLevelHeaderSectionDefault = true;
			m_FreeStyleLevelContentSection = "Section_FreeStyleLevelContent";
			m_IsFreeStyleLevelContentSectionDefault = true;
		}

		/// <summary>
		/// Settings is not stored here but fetched from the parent on each read. Parent must be set
		/// first, because a null Parent casts to a null interface reference and reading Settings
		/// from it throws NullReferenceException.
		/// </summary>
		public GarroTixSettings Settings => ((IGarroTixSettingsElement)Parent).Settings;

		/// <summary>
		/// The setter is internal, so only code in this assembly can attach the element to a
		/// parent.
		/// </summary>
		public SettingsThemeElement Parent
		{
			get { return this.m_Parent; }
			internal set { this.m_Parent = value; }
		}
		/// <summary>
		/// The explicit interface version returns the same object as the typed Parent, upcast to
		/// the interface.
		/// </summary>
		IGarroTixSettingsElement IGarroTixSettingsElement.Parent => this.Parent;
		
		
		/// <summary>
		/// Gives code in this assembly read-only access to m_ElementName, which LoadFrom fills.
		/// </summary>
		internal string ElementName => m_ElementName;
		
		
		
		
		/// <summary>
		/// Every setting property below follows this pattern: the getter returns the stored value,
		/// and the setter stores the new value and clears the matching default flag. The flag is
		/// cleared even when the new value equals the old one, so any assignment makes SaveTo write
		/// that setting. Assigning null also clears the flag, yet SaveAttribute still skips a null
		/// value.
		/// </summary>
		public string ErrorViewer
		{
			get
			{
				return m_ErrorViewer;
			}
			set
			{
				m_ErrorViewer = value;
				m_IsErrorViewerDefault = false;
			}
		}
				
		public string Button
		{
			get
			{
				return m_Button;
			}
			set
			{
				m_Button = value;
				m_IsButtonDefault = false;
			}
		}
				
		public string ButtonConfirm
		{
			get
			{
				return m_ButtonConfirm;
			}
			set
			{
				m_ButtonConfirm = value;
				m_IsButtonConfirmDefault = false;
			}
		}
				
		public string ButtonCheck
		{
			get
			{
				return m_ButtonCheck;
			}
			set
			{
				m_ButtonCheck = value;
				m_IsButtonCheckDefault = false;
			}
		}
				
		public string ButtonCancel
		{
			get
			{
				return m_ButtonCancel;
			}
			set
			{
				m_ButtonCancel = value;
				m_IsButtonCancelDefault = false;
			}
		}
				
		public string BigButton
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
				
		/// <summary>
		/// This follows the same pattern with an int. The value is boxed when passed to
		/// SaveAttribute, so the null check there never skips it.
		/// </summary>
		public int BigButtonLength
		{
			get
			{
				return m_BigButtonLength;
			}
			set
			{
				m_BigButtonLength = value;
				m_IsBigButtonLengthDefault = false;
			}
		}
				
		public string Grid
		{
			get
			{
				return m_Grid;
			}
			set
			{
				m_Grid = value;
				m_IsGridDefault = false;
			}
		}
				
		public string FreeStyleGrid
		{
			get
			{
				return m_FreeStyleGrid;
			}
			set
			{
				m_FreeStyleGrid = value;
				m_IsFreeStyleGridDefault = false;
			}
		}
				
		public string TabularAttributeDescription
		{
			get
			{
				return m_TabularAttributeDescription;
			}
			set
			{
				m_TabularAttributeDescription = value;
				m_IsTabularAttributeDescriptionDefault = false;
			}
		}
				
		public string SummaryAttributeDescription
		{
			get
			{
				return m_SummaryAttributeDescription;
			}
			set
			{
				m_SummaryAttributeDescription = value;
				m_IsSummaryAttributeDescriptionDefault = false;
			}
		}
				
		public string FreeStyleAttributeDescription
		{
			get
			{
				return m_FreeStyleAttributeDescription;
			}
			set
			{
				m_FreeStyleAttributeDescription = value;
				m_IsFreeStyleAttributeDescriptionDefault = false;
			}
		}
				
		/// <summary>
		/// The attribute key used in LoadFrom and SaveTo is a separate string literal, so renaming
		/// this property alone does not change what is stored in the element.
		/// </summary>
		public string LevelFreeStyleHaderTitle
		{
			get
			{
				return m_LevelFreeStyleHaderTitle;
			}
			set
			{
				m_LevelFreeStyleHaderTitle = value;
				m_IsLevelFreeStyleHaderTitleDefault = false;
			}
		}
				
		public string LevelGridHeaderTitle
		{
			get
			{
				return m_LevelGridHeaderTitle;
			}
			set
			{
				m_LevelGridHeaderTitle = value;
				m_IsLevelGridHeaderTitleDefault = false;
			}
		}
				
		public string Action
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
				
		public string Attribute
		{
			get
			{
				return m_Attribute;
			}
			set
			{
				m_Attribute = value;
				m_IsAttributeDefault = false;
			}
		}
				
		public string CheckBox
		{
			get
			{
				return m_CheckBox;
			}
			set
			{
				m_CheckBox = value;
				m_IsCheckBoxDefault = false;
			}
		}
				
		public string DateAttribute
		{
			get
			{
				return m_DateAttribute;
			}
			set
			{
				m_DateAttribute = value;
				m_IsDateAttributeDefault = false;
			}
		}
				
		public string DateTimeAttribute
		{
			get
			{
				return m_DateTimeAttribute;
			}
			set
			{
				m_DateTimeAttribute = value;
				m_IsDateTimeAttributeDefault = false;
			}
		}
				
		public string AttributeInGrid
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
				
		public string ComboBoxInGrid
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
				
		public string CheckBoxInGrid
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
				
		public string CheckBoxGxRemoveVariable
		{
			get
			{
				return m_CheckBoxGxRemoveVariable;
			}
			set
			{
				m_CheckBoxGxRemoveVariable = value;
				m_IsCheckBoxGxRemoveVariableDefault = false;
			}
		}
				
		public string SummaryAttribute
		{
			get
			{
				return m_SummaryAttribute;
			}
			set
			{
				m_SummaryAttribute = value;
				m_IsSummaryAttributeDefault = false;
			}
		}
				
		/// <summary>
		/// The Table... and Section... properties below store container and section names as plain
		/// strings. The setters accept any value, with no check that the name exists.
		/// </summary>
		public string TableAttributeContainer
		{
			get
			{
				return m_TableAttributeContainer;
			}
			set
			{
				m_TableAttributeContainer = value;
				m_IsTableAttributeContainerDefault = false;
			}
		}
				
		public string TableSummaryAttributeContainer
		{
			get
			{
				return m_TableSummaryAttributeContainer;
			}
			set
			{
				m_TableSummaryAttributeContainer = value;
				m_IsTableSummaryAttributeContainerDefault = false;
			}
		}
				
		public string TableDataAreaContainer
		{
			get
			{
				return m_TableDataAreaContainer;
			}
			set
			{
				m_TableDataAreaContainer = value;
				m_IsTableDataAreaContainerDefault = false;
			}
		}
				
		public string TableDataAreaContent
		{
			get
			{
				return m_TableDataAreaContent;
			}
			set
			{
				m_TableDataAreaContent = value;
				m_IsTableDataAreaContentDefault = false;
			}
		}
				
		public string TableActionsBottom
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
				
		public string TableFreeStyleGridContainer
		{
			get
			{
				return m_TableFreeStyleGridContainer;
			}
			set
			{
				m_TableFreeStyleGridContainer = value;
				m_IsTableFreeStyleGridContainerDefault = false;
			}
		}
				
		public string SectionTrnMain
		{
			get
			{
				return m_SectionTrnMain;
			}
			set
			{
				m_SectionTrnMain = value;
				m_IsSectionTrnMainDefault = false;
			}
		}
				
		public string SectionErrorViewer
		{
			get
			{
				return m_SectionErrorViewer;
			}
			set
			{
				m_SectionErrorViewer = value;
				m_IsSectionErrorViewerDefault = false;
			}
		}
				
		public string SectionDataAreaContainer
		{
			get
			{
				return m_SectionDataAreaContainer;
			}
			set
			{
				m_SectionDataAreaContainer = value;
				m_IsSectionDataAreaContainerDefault = false;
			}
		}
				
		public string SectionActionsBottom
		{
			get
			{
				return m_SectionActionsBottom;
			}
			set
			{
				m_SectionActionsBottom = value;
				m_IsSectionActionsBottomDefault = false;
			}
		}
				
		public string GridLevelHeaderSection
		{
			get
			{
				return m_GridLevelHeaderSection;
			}
			set
			{
				m_GridLevelHeaderSection = value;
				m_IsGridLevelHeaderSectionDefault = false;
			}
		}
				
		public string GridLevelContentSection
		{
			get
			{
				return m_GridLevelContentSection;
			}
			set
			{
				m_GridLevelContentSection = value;
				m_IsGridLevelContentSectionDefault = false;
			}
		}
				
		public string FreeStyleLevelHeaderSection
		{
			get
			{
				return m_FreeStyleLevelHeaderSection;
			}
			set
			{
				m_FreeStyleLevelHeaderSection = value;
				m_IsFreeStyleLevelHeaderSectionDefault = false;
			}
		}
				
		/// <summary>
		/// This is the last value and flag property. Adding a setting needs a field pair, a line in
		/// Initialize, a read in LoadFrom, a SaveAttribute call in SaveTo and an entry in Clone,
		/// each using the same key.
		/// </summary>
		public string FreeStyleLevelContentSection
		{
			get
			{
				return m_FreeStyleLevelContentSection;
			}
			set
			{
				m_FreeStyleLevelContentSection = value;
				m_IsFreeStyleLevelContentSectionDefault = false;
			}
		}
		
		/// <summary>
		/// Both LoadFrom and SaveTo set this, so it holds the path of the element last read or
		/// written. The setter is internal.
		/// </summary>
		public string InternalPath 
		{
			get {
				return m_InternalPath;
			} 
			internal set {
				m_InternalPath = value;
			}
		}
		#endregion
		
		#region Load & Save methods
		/// <summary>
		/// Replaces this object's state with the element's contents. It copies the element's path,
		/// checks the element, resets through Initialize, and then reads every setting with its
		/// default flag. An element whose Type is not "TransactionTheme" throws
		/// PatternInstanceException before any setting changes, though InternalPath has already
		/// been copied from it by then.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");

			// The type name is compared with an ordinal string comparison, so any other type,
			// including one differing only in case, is rejected.
			if (element.Type != "TransactionTheme")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "TransactionTheme"));

			// Resetting first puts the element name and flags in a known state before the reads
			// below overwrite every setting.
			Initialize();
			
			// The element's name replaces the "<Unknown>" placeholder, and ElementName returns it
			// from now on.
			m_ElementName = element.Name;
					
			
			// Each setting is read as a value and a flag: GetPropertyValue supplies the value, and
			// IsPropertyDefault reports whether the element holds it as default. Carrying the flag
			// over means that a load followed by SaveTo writes back only the settings the element
			// held as non-default. For example, if the element has only Grid set, a later SaveTo
			// writes only the Grid key.
			m_ErrorViewer = element.Attributes.GetPropertyValue<string>("ErrorViewer");
			m_IsErrorViewerDefault = element.Attributes.IsPropertyDefault("ErrorViewer");
			m_Button = element.Attributes.GetPropertyValue<string>("Button");
			m_IsButtonDefault = element.Attributes.IsPropertyDefault("Button");
			m_ButtonConfirm = element.Attributes.GetPropertyValue<string>("ButtonConfirm");
			m_IsButtonConfirmDefault = element.Attributes.IsPropertyDefault("ButtonConfirm");
			m_ButtonCheck = element.Attributes.GetPropertyValue<string>("ButtonCheck");
			m_IsButtonCheckDefault = element.Attributes.IsPropertyDefault("ButtonCheck");
			m_ButtonCancel = element.Attributes.GetPropertyValue<string>("ButtonCancel");
			m_IsButtonCancelDefault = element.Attributes.IsPropertyDefault("ButtonCancel");
			m_BigButton = element.Attributes.GetPropertyValue<string>("BigButton");
			m_IsBigButtonDefault = element.Attributes.IsPropertyDefault("BigButton");
			// This setting is read as int to match its field, and the key must match the one
			// SaveTo writes.
			m_BigButtonLength = element.Attributes.GetPropertyValue<int>("BigButtonLength");
			m_IsBigButtonLengthDefault = element.Attributes.IsPropertyDefault("BigButtonLength");
			m_Grid = element.Attributes.GetPropertyValue<string>("Grid");
			m_IsGridDefault = element.Attributes.IsPropertyDefault("Grid");
			m_FreeStyleGrid = element.Attributes.GetPropertyValue<string>("FreeStyleGrid");
			m_IsFreeStyleGridDefault = element.Attributes.IsPropertyDefault("FreeStyleGrid");
			m_TabularAttributeDescription = element.Attributes.GetPropertyValue<string>("TabularAttributeDescription");
			m_IsTabularAttributeDescriptionDefault = element.Attributes.IsPropertyDefault("TabularAttributeDescription");
			m_SummaryAttributeDescription = element.Attributes.GetPropertyValue<string>("SummaryAttributeDescription");
			m_IsSummaryAttributeDescriptionDefault = element.Attributes.IsPropertyDefault("SummaryAttributeDescription");
			m_FreeStyleAttributeDescription = element.Attributes.GetPropertyValue<string>("FreeStyleAttributeDescription");
			m_IsFreeStyleAttributeDescriptionDefault = element.Attributes.IsPropertyDefault("FreeStyleAttributeDescription");
			m_LevelFreeStyleHaderTitle = element.Attributes.GetPropertyValue<string>("LevelFreeStyleHaderTitle");
			m_IsLevelFreeStyleHaderTitleDefault = element.Attributes.IsPropertyDefault("LevelFreeStyleHaderTitle");
			m_LevelGridHeaderTitle = element.Attributes.GetPropertyValue<string>("LevelGridHeaderTitle");
			m_IsLevelGridHeaderTitleDefault = element.Attributes.IsPropertyDefault("LevelGridHeaderTitle");
			m_Action = element.Attributes.GetPropertyValue<string>("Action");
			m_IsActionDefault = element.Attributes.IsPropertyDefault("Action");
			m_Attribute = element.Attributes.GetPropertyValue<string>("Attribute");
			m_IsAttributeDefault = element.Attributes.IsPropertyDefault("Attribute");
			m_CheckBox = element.Attributes.GetPropertyValue<string>("CheckBox");
			m_IsCheckBoxDefault = element.Attributes.IsPropertyDefault("CheckBox");
			m_DateAttribute = element.Attributes.GetPropertyValue<string>("DateAttribute");
			m_IsDateAttributeDefault = element.Attributes.IsPropertyDefault("DateAttribute");
			m_DateTimeAttribute = element.Attributes.GetPropertyValue<string>("DateTimeAttribute");
			m_IsDateTimeAttributeDefault = element.Attributes.IsPropertyDefault("DateTimeAttribute");
			m_AttributeInGrid = element.Attributes.GetPropertyValue<string>("AttributeInGrid");
			m_IsAttributeInGridDefault = element.Attributes.IsPropertyDefault("AttributeInGrid");
			m_ComboBoxInGrid = element.Attributes.GetPropertyValue<string>("ComboBoxInGrid");
			m_IsComboBoxInGridDefault = element.Attributes.IsPropertyDefault("ComboBoxInGrid");
			m_CheckBoxInGrid = element.Attributes.GetPropertyValue<string>("CheckBoxInGrid");
			m_IsCheckBoxInGridDefault = element.Attributes.IsPropertyDefault("CheckBoxInGrid");
			m_CheckBoxGxRemoveVariable = element.Attributes.GetPropertyValue<string>("CheckBoxGxRemoveVariable");
			m_IsCheckBoxGxRemoveVariableDefault = element.Attributes.IsPropertyDefault("CheckBoxGxRemoveVariable");
			m_SummaryAttribute = element.Attributes.GetPropertyValue<string>("SummaryAttribute");
			m_IsSummaryAttributeDefault = element.Attributes.IsPropertyDefault("SummaryAttribute");
			m_TableAttributeContainer = element.Attributes.GetPropertyValue<string>("TableAttributeContainer");
			m_IsTableAttributeContainerDefault = element.Attributes.IsPropertyDefault("TableAttributeContainer");
			m_TableSummaryAttributeContainer = element.Attributes.GetPropertyValue<string>("TableSummaryAttributeContainer");
			m_IsTableSummaryAttributeContainerDefault = element.Attributes.IsPropertyDefault("TableSummaryAttributeContainer");
			m_TableDataAreaContainer = element.Attributes.GetPropertyValue<string>("TableDataAreaContainer");
			m_IsTableDataAreaContainerDefault = element.Attributes.IsPropertyDefault("TableDataAreaContainer");
			m_TableDataAreaContent = element.Attributes.GetPropertyValue<string>("TableDataAreaContent");
			m_IsTableDataAreaContentDefault = element.Attributes.IsPropertyDefault("TableDataAreaContent");
			m_TableActionsBottom = element.Attributes.GetPropertyValue<string>("TableActionsBottom");
			m_IsTableActionsBottomDefault = element.Attributes.IsPropertyDefault("TableActionsBottom");
			m_TableFreeStyleGridContainer = element.Attributes.GetPropertyValue<string>("TableFreeStyleGridContainer");
			m_IsTableFreeStyleGridContainerDefault = element.Attributes.IsPropertyDefault("TableFreeStyleGridContainer");
			m_SectionTrnMain = element.Attributes.GetPropertyValue<string>("SectionTrnMain");
			m_IsSectionTrnMainDefault = element.Attributes.IsPropertyDefault("SectionTrnMain");
			m_SectionErrorViewer = element.Attributes.GetPropertyValue<string>("SectionErrorViewer");
			m_IsSectionErrorViewerDefault = element.Attributes.IsPropertyDefault("SectionErrorViewer");
			m_SectionDataAreaContainer = element.Attributes.GetPropertyValue<string>("SectionDataAreaContainer");
			m_IsSectionDataAreaContainerDefault = element.Attributes.IsPropertyDefault("SectionDataAreaContainer");
			m_SectionActionsBottom = element.Attributes.GetPropertyValue<string>("SectionActionsBottom");
			m_IsSectionActionsBottomDefault = element.Attributes.IsPropertyDefault("SectionActionsBottom");
			m_GridLevelHeaderSection = element.Attributes.GetPropertyValue<string>("GridLevelHeaderSection");
			m_IsGridLevelHeaderSectionDefault = element.Attributes.IsPropertyDefault("GridLevelHeaderSection");
			m_GridLevelContentSection = element.Attributes.GetPropertyValue<string>("GridLevelContentSection");
			m_IsGridLevelContentSectionDefault = element.Attributes.IsPropertyDefault("GridLevelContentSection");
			m_FreeStyleLevelHeaderSection = element.Attributes.GetPropertyValue<string>("FreeStyleLevelHeaderSection");
			m_IsFreeStyleLevelHeaderSectionDefault = element.Attributes.IsPropertyDefault("FreeStyleLevelHeaderSection");
			m_FreeStyleLevelContentSection = element.Attributes.GetPropertyValue<string>("FreeStyleLevelContentSection");
			m_IsFreeStyleLevelContentSectionDefault = element.Attributes.IsPropertyDefault("FreeStyleLevelContentSection");
		}
		
		/// <summary>
		/// Checks the element, resets it with element.Initialize, and then writes this object's
		/// non-default settings into it. A null element throws ArgumentNullException, and a Type
		/// other than "TransactionTheme" throws PatternInstanceException, both before the element
		/// is modified.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "TransactionTheme")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "TransactionTheme"));

			// The element is reset before any writes, so its final contents come from that reset
			// plus the settings written below.
			element.Initialize();

			// This marker attribute is set silently before the settings are written and removed by
			// SilentResetProperty after the last one, so it is present on the element while this
			// method writes.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			// Each call writes one key. SaveAttribute skips the setting when its flag is true or
			// its value is null. For example, if only Button was assigned since the last reset or
			// load, Button is the only key written by these calls.
			SaveAttribute(element, "ErrorViewer", this.m_ErrorViewer, m_IsErrorViewerDefault);

			SaveAttribute(element, "Button", this.m_Button, m_IsButtonDefault);

			SaveAttribute(element, "ButtonConfirm", this.m_ButtonConfirm, m_IsButtonConfirmDefault);

			SaveAttribute(element, "ButtonCheck", this.m_ButtonCheck, m_IsButtonCheckDefault);

			SaveAttribute(element, "ButtonCancel", this.m_ButtonCancel, m_IsButtonCancelDefault);

			SaveAttribute(element, "BigButton", this.m_BigButton, m_IsBigButtonDefault);

			SaveAttribute(element, "BigButtonLength", this.m_BigButtonLength, m_IsBigButtonLengthDefault);

			SaveAttribute(element, "Grid", this.m_Grid, m_IsGridDefault);

			SaveAttribute(element, "FreeStyleGrid", this.m_FreeStyleGrid, m_IsFreeStyleGridDefault);

			SaveAttribute(element, "TabularAttributeDescription", this.m_TabularAttributeDescription, m_IsTabularAttributeDescriptionDefault);

			SaveAttribute(element, "SummaryAttributeDescription", this.m_SummaryAttributeDescription, m_IsSummaryAttributeDescriptionDefault);

			SaveAttribute(element, "FreeStyleAttributeDescription", this.m_FreeStyleAttributeDescription, m_IsFreeStyleAttributeDescriptionDefault);

			SaveAttribute(element, "LevelFreeStyleHaderTitle", this.m_LevelFreeStyleHaderTitle, m_IsLevelFreeStyleHaderTitleDefault);

			SaveAttribute(element, "LevelGridHeaderTitle", this.m_LevelGridHeaderTitle, m_IsLevelGridHeaderTitleDefault);

			SaveAttribute(element, "Action", this.m_Action, m_IsActionDefault);

			SaveAttribute(element, "Attribute", this.m_Attribute, m_IsAttributeDefault);

			SaveAttribute(element, "CheckBox", this.m_CheckBox, m_IsCheckBoxDefault);

			SaveAttribute(element, "DateAttribute", this.m_DateAttribute, m_IsDateAttributeDefault);

			SaveAttribute(element, "DateTimeAttribute", this.m_DateTimeAttribute, m_IsDateTimeAttributeDefault);

			SaveAttribute(element, "AttributeInGrid", this.m_AttributeInGrid, m_IsAttributeInGridDefault);

			SaveAttribute(element, "ComboBoxInGrid", this.m_ComboBoxInGrid, m_IsComboBoxInGridDefault);

			SaveAttribute(element, "CheckBoxInGrid", this.m_CheckBoxInGrid, m_IsCheckBoxInGridDefault);

			SaveAttribute(element, "CheckBoxGxRemoveVariable", this.m_CheckBoxGxRemoveVariable, m_IsCheckBoxGxRemoveVariableDefault);

			SaveAttribute(element, "SummaryAttribute", this.m_SummaryAttribute, m_IsSummaryAttributeDefault);

			SaveAttribute(element, "TableAttributeContainer", this.m_TableAttributeContainer, m_IsTableAttributeContainerDefault);

			SaveAttribute(element, "TableSummaryAttributeContainer", this.m_TableSummaryAttributeContainer, m_IsTableSummaryAttributeContainerDefault);

			SaveAttribute(element, "TableDataAreaContainer", this.m_TableDataAreaContainer, m_IsTableDataAreaContainerDefault);

			SaveAttribute(element, "TableDataAreaContent", this.m_TableDataAreaContent, m_IsTableDataAreaContentDefault);

			SaveAttribute(element, "TableActionsBottom", this.m_TableActionsBottom, m_IsTableActionsBottomDefault);

			SaveAttribute(element, "TableFreeStyleGridContainer", this.m_TableFreeStyleGridContainer, m_IsTableFreeStyleGridContainerDefault);

			SaveAttribute(element, "SectionTrnMain", this.m_SectionTrnMain, m_IsSectionTrnMainDefault);

			SaveAttribute(element, "SectionErrorViewer", this.m_SectionErrorViewer, m_IsSectionErrorViewerDefault);

			SaveAttribute(element, "SectionDataAreaContainer", this.m_SectionDataAreaContainer, m_IsSectionDataAreaContainerDefault);

			SaveAttribute(element, "SectionActionsBottom", this.m_SectionActionsBottom, m_IsSectionActionsBottomDefault);

			SaveAttribute(element, "GridLevelHeaderSection", this.m_GridLevelHeaderSection, m_IsGridLevelHeaderSectionDefault);

			SaveAttribute(element, "GridLevelContentSection", this.m_GridLevelContentSection, m_IsGridLevelContentSectionDefault);

			SaveAttribute(element, "FreeStyleLevelHeaderSection", this.m_FreeStyleLevelHeaderSection, m_IsFreeStyleLevelHeaderSectionDefault);

			SaveAttribute(element, "FreeStyleLevelContentSection", this.m_FreeStyleLevelContentSection, m_IsFreeStyleLevelContentSectionDefault);
			// Records the element's path, as LoadFrom does, so InternalPath refers to the element
			// last saved to.
			this.InternalPath = element.InternalPath;
			// Removes the marker set at the start, now that every setting has been written.
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");

		}

		/// <summary>
		/// Writes one setting silently when it is neither default nor null; otherwise this method
		/// leaves that key untouched. Because the parameter is object, the int setting arrives
		/// boxed and so is never null here.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}
		#endregion
		
		#region Clone methods
		
		/// <summary>
		/// Builds a new instance, whose constructor sets the built-in values, and then assigns
		/// every setting through its public setter. Since the setters clear default flags, every
		/// flag on the copy is false, so SaveTo on the copy writes every non-null setting,
		/// including ones that were still default on the source. On the copy, ElementName stays
		/// "&lt;Unknown&gt;", and Parent and InternalPath stay null.
		/// </summary>
		public SettingsTransactionThemeElement Clone()
		{
			return new SettingsTransactionThemeElement
			{
					
				ErrorViewer = ErrorViewer,
				Button = Button,
				ButtonConfirm = ButtonConfirm,
				ButtonCheck = ButtonCheck,
				ButtonCancel = ButtonCancel,
				BigButton = BigButton,
				BigButtonLength = BigButtonLength,
				Grid = Grid,
				FreeStyleGrid = FreeStyleGrid,
				TabularAttributeDescription = TabularAttributeDescription,
				SummaryAttributeDescription = SummaryAttributeDescription,
				FreeStyleAttributeDescription = FreeStyleAttributeDescription,
				LevelFreeStyleHaderTitle = LevelFreeStyleHaderTitle,
				LevelGridHeaderTitle = LevelGridHeaderTitle,
				Action = Action,
				Attribute = Attribute,
				CheckBox = CheckBox,
				DateAttribute = DateAttribute,
				DateTimeAttribute = DateTimeAttribute,
				AttributeInGrid = AttributeInGrid,
				ComboBoxInGrid = ComboBoxInGrid,
				CheckBoxInGrid = CheckBoxInGrid,
				CheckBoxGxRemoveVariable = CheckBoxGxRemoveVariable,
				SummaryAttribute = SummaryAttribute,
				TableAttributeContainer = TableAttributeContainer,
				TableSummaryAttributeContainer = TableSummaryAttributeContainer,
				TableDataAreaContainer = TableDataAreaContainer,
				TableDataAreaContent = TableDataAreaContent,
				TableActionsBottom = TableActionsBottom,
				TableFreeStyleGridContainer = TableFreeStyleGridContainer,
				SectionTrnMain = SectionTrnMain,
				SectionErrorViewer = SectionErrorViewer,
				SectionDataAreaContainer = SectionDataAreaContainer,
				SectionActionsBottom = SectionActionsBottom,
				GridLevelHeaderSection = GridLevelHeaderSection,
				GridLevelContentSection = GridLevelContentSection,
				FreeStyleLevelHeaderSection = FreeStyleLevelHeaderSection,
				FreeStyleLevelContentSection = FreeStyleLevelContentSection
			};
		}
		
		/// <summary>
		/// The explicit interface version returns the typed Clone result through the interface.
		/// </summary>
		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{
			return this.Clone();
		}
		#endregion

		/// <summary>
		/// Resolves a path of child names below this element, which has no children. An empty path
		/// returns the element itself, and any non-empty path throws PatternInstanceException
		/// naming the first segment; for example, the path ["X"] fails with "Child 'X' not found".
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string elementName = path[0];
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", elementName, this.GetType()));
		}

		/// <summary>
		/// Returns a fixed label, whatever the element name or the settings are.
		/// </summary>
		public override string ToString()
		{
			return "Transaction";
		}

		/// <summary>
		/// This property has no backing field and returns null on every read, whatever the other
		/// settings hold.
		/// </summary>
		public string GridAction => null;
	}
}
