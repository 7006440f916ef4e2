/*
 * Holds the entity manager theme settings as strings plus two image references, and moves them to
 * and from a PatternInstanceElement of type "EntityManagerTheme". Each string has a paired flag:
 * Initialize sets every flag true, any setter clears one, and LoadFrom copies each flag from the
 * element's IsPropertyDefault. SaveTo resets the element, then writes through SaveAttribute only
 * values whose flag is cleared and that are not null, inside a serializing marker on the element.
 * Images are kept as KBObjectReference and turned into Image objects and names lazily through
 * Settings.Model, which is reached through Parent, so those reads need a parent attached.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Types;
using System.Drawing;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using Artech.Architecture.UI.Framework.Controls;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using GarmeLin.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Theme settings for the entity manager screen. Each value carries a flag that says whether it
	/// is still the default. Setters clear that flag, LoadFrom takes it from the element, and
	/// SaveTo writes only values whose flag is cleared.
	/// </summary>
	public class SettingsEntityManagerThemeElement : IGarroTixSettingsElement, ITitleTheme, ISettingsThemeElement, IFixedDataTheme, IFormSectionTheme
	{
		/************************************
        ** CODE FOR SUBTYPES SETTINGSELEMENT
        ************************************/
		private SettingsThemeElement m_Parent;
		/// <summary>
		/// Cached copy of the element's InternalPath; only the InternalPath accessors touch it, and
		/// LoadFrom and SaveTo are the calls in this class that write it.
		/// </summary>
		private string m_InternalPath;
		/// <summary>
		/// The constructor runs Initialize, so a new instance holds the built-in values with every
		/// flag set to default.
		/// </summary>
		public SettingsEntityManagerThemeElement()
		{
			// Clone depends on this call: the new copy begins with every flag true, and each
			// setter Clone then calls clears the flag it touches.
			Initialize();
		}

		/// <summary>
		/// Restores the built-in values and marks every one as default. LoadFrom calls this before
		/// reading, so the values here apply to anything the element leaves out.
		/// </summary>
		public void 	Initialize()
		{
			// Placeholder kept until LoadFrom assigns the element's name.
			m_ElementName = "<Unknown>";
			//EntityManagerTheme Element Type Attributes
			m_Title = "TextBlock_Title";
			// Every assignment in this method is paired with its flag set to true. A value added
			// here without its flag would be treated as user-set and written out by SaveTo.
			m_IsTitleDefault = true;
			// The bottom description starts with a named class, while the left and right texts
			// that follow start empty; LoadFrom overwrites all three from the element.
			m_FixedDataBottomDescription = "TextBlock_FixedDataBottomDesc";
			m_IsFixedDataBottomDescriptionDefault = true;
			// An empty string still counts as a value for SaveAttribute. Only null is skipped.
			m_FixedDataBottomLeftText = "";
			m_IsFixedDataBottomLeftTextDefault = true;
			m_FixedDataBottomRightText = "";
			m_IsFixedDataBottomRightTextDefault = true;
			// Each of the four attributes sections (bottom, top, left, right) gets a description,
			// a left text and a right text, and all twelve start empty.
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
			// BackToWorkWith and the two line separator title classes after it each start with
			// their own class name, none shared with another setting.
			m_BackToWorkWith = "TextBlock_BackToWorkWith";
			m_IsBackToWorkWithDefault = true;
			m_LineSeparatorFixedDataTitle = "TextBlock_LineSeparatorFixedData";
			m_IsLineSeparatorFixedDataTitleDefault = true;
			m_LineSeparatorAttributesSectionTitle = "TextBlock_LineSeparatorAttributesSection";
			m_IsLineSeparatorAttributesSectionTitleDefault = true;
			// The open and close title classes start out equal. They are kept as two settings so
			// either can be changed on its own.
			m_LineSeparatorColapseOpenFixedDataTitle = "TextBlock_LineSeparatorFixedDataColapse";
			m_IsLineSeparatorColapseOpenFixedDataTitleDefault = true;
			m_LineSeparatorColapseCloseFixedDataTitle = "TextBlock_LineSeparatorFixedDataColapse";
			m_IsLineSeparatorColapseCloseFixedDataTitleDefault = true;
			// The attributes-section collapse titles follow the fixed-data pair above: open and
			// close start as the same class, each with its own flag.
			m_LineSeparatorColapseOpenAttributesSectionTitle = "TextBlock_LineSeparatorAttributesSectionColapse";
			m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault = true;
			m_LineSeparatorColapseCloseAttributesSectionTitle = "TextBlock_LineSeparatorAttributesSectionColapse";
			m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault = true;
			// Both subtitle settings start as "TextBlock_Subtitle"; setting one leaves the other
			// and its flag as they were.
			m_ComponentGroupSubtitle = "TextBlock_Subtitle";
			m_IsComponentGroupSubtitleDefault = true;
			m_ComponentSubtitle = "TextBlock_Subtitle";
			m_IsComponentSubtitleDefault = true;
			// ComponentIcon starts empty rather than null, so once its flag is cleared even an
			// unchanged "" is written by SaveTo.
			m_ComponentIcon = "";
			m_IsComponentIconDefault = true;
			// The fixed-data attribute classes for the main and bottom parts start with different
			// names and are stored under separate keys.
			m_AttributeInFixedData = "Attribute_FixedData";
			m_IsAttributeInFixedDataDefault = true;
			m_AttributeInBottomFixedData = "Attribute_FixedDataBottom";
			m_IsAttributeInBottomFixedDataDefault = true;
			// The bottom section attribute starts as "Attribute_Box", while top, left and right
			// share "Attribute_FormSection".
			m_AttributesSectionBottomAttribute = "Attribute_Box";
			m_IsAttributesSectionBottomAttributeDefault = true;
			m_AttributesSectionTopAttribute = "Attribute_FormSection";
			m_IsAttributesSectionTopAttributeDefault = true;
			m_AttributesSectionLeftAttribute = "Attribute_FormSection";
			m_IsAttributesSectionLeftAttributeDefault = true;
			m_AttributesSectionRightAttribute = "Attribute_FormSection";
			m_IsAttributesSectionRightAttributeDefault = true;
			// The first-row and bottom fixed-data tables start empty; of the fixed-data tables,
			// only the NoSkipItems one has a named class.
			m_TableFirstRowFixedData = "";
			m_IsTableFirstRowFixedDataDefault = true;
			m_TableBottomFixedData = "";
			m_IsTableBottomFixedDataDefault = true;
			m_TableFixedDataNoSkipItems = "Table_NoSkipItems";
			m_IsTableFixedDataNoSkipItemsDefault = true;
			// From here the four sides each get a container, a section table, a NoSkipItems table
			// and a web component table, in the order top, bottom, left, right.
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
			// The bottom section table is the only one of the four that starts as "Table_Summary";
			// top, left and right start as "StandardTable".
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
			// The plain and collapsed component containers start empty, while the container for
			// components without a title has a named class.
			m_TableComponentContainer = "";
			m_IsTableComponentContainerDefault = true;
			m_TableCollapsedComponentContainer = "";
			m_IsTableCollapsedComponentContainerDefault = true;
			m_TableComponentWithoutTitleContainer = "LanviRaTable_ComponentWithoutTitleContainer";
			m_IsTableComponentWithoutTitleContainerDefault = true;
			// Fixed data has its own group class; the four attribute-section groups below all
			// start as "Group_FormSection".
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
			// Each line separator has one section class for the fixed data and one for the
			// attributes section, with separate flags.
			m_LineSeparatorFixedDataSection = "Section_LineSeparatorFixedData";
			m_IsLineSeparatorFixedDataSectionDefault = true;
			m_LineSeparatorAttributesSectionSection = "Section_LineSeparatorAttributesSection";
			m_IsLineSeparatorAttributesSectionSectionDefault = true;
			// This open-content default is the same class as
			// SectionFixedDataTabularSectionComponent.
			m_LineSeparatorColapseContentOpenFixedData = "Section_TabularSectionComponent";
			m_IsLineSeparatorColapseContentOpenFixedDataDefault = true;
			// The closed-content default differs from the open one, which is what lets the two
			// collapse states look different.
			m_LineSeparatorColapseContentCloseFixedData = "Section_Basic_DisplayNone";
			m_IsLineSeparatorColapseContentCloseFixedDataDefault = true;
			m_LineSeparatorColapseOpenFixedDataSection = "Section_LineSeparatorFixedDataColapseOpen";
			m_IsLineSeparatorColapseOpenFixedDataSectionDefault = true;
			m_LineSeparatorColapseCloseFixedDataSection = "Section_LineSeparatorFixedDataColapseClose";
			m_IsLineSeparatorColapseCloseFixedDataSectionDefault = true;
			// The attributes-section collapse content repeats the fixed-data pattern: open shares
			// the tabular section class and closed uses the display-none section.
			m_LineSeparatorColapseContentOpenAttributesSection = "Section_TabularSectionComponent";
			m_IsLineSeparatorColapseContentOpenAttributesSectionDefault = true;
			m_LineSeparatorColapseContentCloseAttributesSection = "Section_Basic_DisplayNone";
			m_IsLineSeparatorColapseContentCloseAttributesSectionDefault = true;
			m_LineSeparatorColapseOpenAttributesSectionSection = "Section_LineSeparatorAttributesSectionColapseOpen";
			m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault = true;
			m_LineSeparatorColapseCloseAttributesSectionSection = "Section_LineSeparatorAttributesSectionColapseClose";
			m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault = true;
			// Both tabular section components start with the same string as the two open collapse
			// contents, so four settings hold one value until one of them is set.
			m_SectionFixedDataTabularSectionComponent = "Section_TabularSectionComponent";
			m_IsSectionFixedDataTabularSectionComponentDefault = true;
			m_SectionAttributesSectionTabularSectionComponent = "Section_TabularSectionComponent";
			m_IsSectionAttributesSectionTabularSectionComponentDefault = true;
			// Images start with no Image, no reference and no name. Their getters then return
			// null, since there is nothing to resolve.
			m_CollapsedImage = null;
			m_CollapsedImageReference = null;
			m_CollapsedImageName = null;
			m_IsCollapsedImageDefault = true;
			// OpenImage is cleared the same way as CollapsedImage: no Image, no reference and no
			// name, with its flag true.
			m_OpenImage = null;
			m_OpenImageReference = null;
			m_OpenImageName = null;
			m_IsOpenImageDefault = true;
		}

		
		/// <summary>
		/// Goes through Parent. With no parent set, for example on a fresh instance or a clone,
		/// this throws instead of returning null.
		/// </summary>
		public GarroTixSettings 	Settings
		{
			// The cast through the interface picks up the parent's explicit Settings
			// implementation.
			get { return ((IGarroTixSettingsElement)Parent).Settings; }
		}

        /// <summary>
        /// Only code in this assembly can attach a parent. Until that happens, anything that
        /// reaches Settings fails.
        /// </summary>
        public SettingsThemeElement 	Parent
		{
			// Returns the stored field as is; nothing checks it, so a missing parent shows up only
			// when Settings or an image lookup runs.
			get { return m_Parent; }
			// Accepts null without a check, which detaches the element again and makes Settings
			// fail on the next read.
			internal set { m_Parent = value; }
		}

        /// <summary>
        /// Exposes the same parent through the interface type.
        /// </summary>
        IGarroTixSettingsElement IGarroTixSettingsElement.Parent 
		{
			// SettingsThemeElement converts implicitly to IGarroTixSettingsElement, so callers
			// through the interface get the same object, or null before a parent is attached.
			get { return Parent; }
		}
		/************************************
        ** SETTINGS ELEMENT INTERFACE SECTION
        ************************************/
		protected string m_ElementName;

		/// <summary>
		/// Read-only outside LoadFrom and Initialize, so the name always reflects the last loaded
		/// element or "&lt;Unknown&gt;".
		/// </summary>
		internal

		string 	ElementName
		{
			// SaveTo neither writes nor reads the name, so the element keeps whatever name it
			// already had when this object is saved into it.
			get { return m_ElementName; }
		}

		/****************************
        ** ELEMENT ATTRIBUTES SECTION
        *****************************/
		
		#region Title

		private string m_Title;
		/// <summary>
		/// Copied from the element's IsPropertyDefault("Title") on load and handed to SaveAttribute
		/// as isAttDefault on save.
		/// </summary>
		private bool m_IsTitleDefault;

		/// <summary>
		/// Example: a fresh instance returns "TextBlock_Title" with the flag true, so SaveTo skips
		/// it; after Title = "TextBlock_Title" the text is the same, but SaveTo now writes it under
		/// the key "Title".
		/// </summary>
		public string Title
        {
			// Returns the field directly; after LoadFrom it holds whatever GetPropertyValue gave
			// for "Title", which replaces the built-in value.
			get { return m_Title; }
            // Any assignment, even of the current or built-in value, clears the default flag. From
            // then on SaveTo writes the value to the element. This holds for every string setter
            // below.
            set
			{ 
				// Example: Title = null clears the flag, but SaveAttribute skips null values, so
				// SaveTo leaves "Title" unwritten after resetting the element.
				m_Title = value;
				// Only LoadFrom and Initialize can set the flag back to true; no setter does.
				m_IsTitleDefault = false;
			}
        }
		#endregion

		#region FixedDataBottomDescription

		private string m_FixedDataBottomDescription;
		private bool m_IsFixedDataBottomDescriptionDefault;

		/// <summary>
		/// Starts as "TextBlock_FixedDataBottomDesc"; loaded and saved under the key
		/// "FixedDataBottomDescription", the same text as the property name.
		/// </summary>
		public string FixedDataBottomDescription
        {
			get { return m_FixedDataBottomDescription; }
            set
			{ 
				m_FixedDataBottomDescription = value;
				m_IsFixedDataBottomDescriptionDefault = false;
			}
        }
		#endregion

		#region FixedDataBottomLeftText

		private string m_FixedDataBottomLeftText;
		private bool m_IsFixedDataBottomLeftTextDefault;

		/// <summary>
		/// Starts as "" with the flag true. Setting "" explicitly clears the flag, and SaveTo then
		/// writes the empty string, since SaveAttribute skips only null.
		/// </summary>
		public string FixedDataBottomLeftText
        {
			get { return m_FixedDataBottomLeftText; }
            set
			{ 
				m_FixedDataBottomLeftText = value;
				m_IsFixedDataBottomLeftTextDefault = false;
			}
        }
		#endregion

		#region FixedDataBottomRightText

		private string m_FixedDataBottomRightText;
		private bool m_IsFixedDataBottomRightTextDefault;

		/// <summary>
		/// Paired with FixedDataBottomLeftText, but each keeps its own flag, so setting one writes
		/// only that one on the next SaveTo.
		/// </summary>
		public string FixedDataBottomRightText
        {
			get { return m_FixedDataBottomRightText; }
            set
			{ 
				m_FixedDataBottomRightText = value;
				m_IsFixedDataBottomRightTextDefault = false;
			}
        }
		#endregion

		#region AttributesSectionBottomDescription

		private string m_AttributesSectionBottomDescription;
		private bool m_IsAttributesSectionBottomDescriptionDefault;

		/// <summary>
		/// Uses the key "AttributesSectionBottomDescription" in both LoadFrom and SaveTo; starts
		/// empty like all twelve per-side texts of the attributes sections.
		/// </summary>
		public string AttributesSectionBottomDescription
        {
			get { return m_AttributesSectionBottomDescription; }
            set
			{ 
				m_AttributesSectionBottomDescription = value;
				m_IsAttributesSectionBottomDescriptionDefault = false;
			}
        }
		#endregion

		#region AttributesSectionBottomLeftText

		private string m_AttributesSectionBottomLeftText;
		private bool m_IsAttributesSectionBottomLeftTextDefault;

		/// <summary>
		/// Left text of the bottom section; its setter, like every string setter here, stores any
		/// value, null included, without a check.
		/// </summary>
		public string AttributesSectionBottomLeftText
        {
			get { return m_AttributesSectionBottomLeftText; }
            set
			{ 
				m_AttributesSectionBottomLeftText = value;
				m_IsAttributesSectionBottomLeftTextDefault = false;
			}
        }
		#endregion

		#region AttributesSectionBottomRightText

		private string m_AttributesSectionBottomRightText;
		private bool m_IsAttributesSectionBottomRightTextDefault;

		/// <summary>
		/// Right text of the bottom section; read on load under "AttributesSectionBottomRightText"
		/// and written back under the same key only when set and not null.
		/// </summary>
		public string AttributesSectionBottomRightText
        {
			get { return m_AttributesSectionBottomRightText; }
            set
			{ 
				m_AttributesSectionBottomRightText = value;
				m_IsAttributesSectionBottomRightTextDefault = false;
			}
        }
		#endregion

		#region AttributesSectionTopDescription

		private string m_AttributesSectionTopDescription;
		private bool m_IsAttributesSectionTopDescriptionDefault;

		/// <summary>
		/// Top section description; starts empty and follows the same load, set and save rules as
		/// the bottom one.
		/// </summary>
		public string AttributesSectionTopDescription
        {
			get { return m_AttributesSectionTopDescription; }
            set
			{ 
				m_AttributesSectionTopDescription = value;
				m_IsAttributesSectionTopDescriptionDefault = false;
			}
        }
		#endregion

		#region AttributesSectionTopLeftText

		private string m_AttributesSectionTopLeftText;
		private bool m_IsAttributesSectionTopLeftTextDefault;

		/// <summary>
		/// Top section left text. Its flag after LoadFrom is the element's answer, not a comparison
		/// with "", so a value of "" can still be marked as set.
		/// </summary>
		public string AttributesSectionTopLeftText
        {
			get { return m_AttributesSectionTopLeftText; }
            set
			{ 
				m_AttributesSectionTopLeftText = value;
				m_IsAttributesSectionTopLeftTextDefault = false;
			}
        }
		#endregion

		#region AttributesSectionTopRightText

		private string m_AttributesSectionTopRightText;
		private bool m_IsAttributesSectionTopRightTextDefault;

		/// <summary>
		/// Top section right text; Clone gives it to the copy through this setter, so on the copy
		/// its flag is always false.
		/// </summary>
		public string AttributesSectionTopRightText
        {
			get { return m_AttributesSectionTopRightText; }
            set
			{ 
				m_AttributesSectionTopRightText = value;
				m_IsAttributesSectionTopRightTextDefault = false;
			}
        }
		#endregion

		#region AttributesSectionLeftDescription

		private string m_AttributesSectionLeftDescription;
		private bool m_IsAttributesSectionLeftDescriptionDefault;

		/// <summary>
		/// Left section description, key "AttributesSectionLeftDescription"; Initialize resets it
		/// to "" on every LoadFrom before the element's value replaces it.
		/// </summary>
		public string AttributesSectionLeftDescription
        {
			get { return m_AttributesSectionLeftDescription; }
            set
			{ 
				m_AttributesSectionLeftDescription = value;
				m_IsAttributesSectionLeftDescriptionDefault = false;
			}
        }
		#endregion

		#region AttributesSectionLeftLeftText

		private string m_AttributesSectionLeftLeftText;
		private bool m_IsAttributesSectionLeftLeftTextDefault;

		/// <summary>
		/// Left text of the left section; it shares nothing with AttributesSectionLeftRightText but
		/// the section, and each has its own flag and key.
		/// </summary>
		public string AttributesSectionLeftLeftText
        {
			get { return m_AttributesSectionLeftLeftText; }
            set
			{ 
				m_AttributesSectionLeftLeftText = value;
				m_IsAttributesSectionLeftLeftTextDefault = false;
			}
        }
		#endregion

		#region AttributesSectionLeftRightText

		private string m_AttributesSectionLeftRightText;
		private bool m_IsAttributesSectionLeftRightTextDefault;

		/// <summary>
		/// Right text of the left section, loaded, saved and cloned in the same way as the other
		/// per-side texts.
		/// </summary>
		public string AttributesSectionLeftRightText
        {
			get { return m_AttributesSectionLeftRightText; }
            set
			{ 
				m_AttributesSectionLeftRightText = value;
				m_IsAttributesSectionLeftRightTextDefault = false;
			}
        }
		#endregion

		#region AttributesSectionRightDescription

		private string m_AttributesSectionRightDescription;
		private bool m_IsAttributesSectionRightDescriptionDefault;

		/// <summary>
		/// Right section description; starts empty, and after a set SaveTo writes it even when it
		/// still holds "".
		/// </summary>
		public string AttributesSectionRightDescription
        {
			get { return m_AttributesSectionRightDescription; }
            set
			{ 
				m_AttributesSectionRightDescription = value;
				m_IsAttributesSectionRightDescriptionDefault = false;
			}
        }
		#endregion

		#region AttributesSectionRightLeftText

		private string m_AttributesSectionRightLeftText;
		private bool m_IsAttributesSectionRightLeftTextDefault;

		/// <summary>
		/// Left text of the right section, stored under the key "AttributesSectionRightLeftText" on
		/// both load and save.
		/// </summary>
		public string AttributesSectionRightLeftText
        {
			get { return m_AttributesSectionRightLeftText; }
            set
			{ 
				m_AttributesSectionRightLeftText = value;
				m_IsAttributesSectionRightLeftTextDefault = false;
			}
        }
		#endregion

		#region AttributesSectionRightRightText

		private string m_AttributesSectionRightRightText;
		private bool m_IsAttributesSectionRightRightTextDefault;

		/// <summary>
		/// Right text of the right section and the last of the twelve per-side texts; SaveTo writes
		/// them in the same order LoadFrom reads them.
		/// </summary>
		public string AttributesSectionRightRightText
        {
			get { return m_AttributesSectionRightRightText; }
            set
			{ 
				m_AttributesSectionRightRightText = value;
				m_IsAttributesSectionRightRightTextDefault = false;
			}
        }
		#endregion

		#region BackToWorkWith

		private string m_BackToWorkWith;
		private bool m_IsBackToWorkWithDefault;

		/// <summary>
		/// Starts as "TextBlock_BackToWorkWith"; saved under "BackToWorkWith" only once a setter or
		/// the element has marked it non-default.
		/// </summary>
		public string BackToWorkWith
        {
			get { return m_BackToWorkWith; }
            set
			{ 
				m_BackToWorkWith = value;
				m_IsBackToWorkWithDefault = false;
			}
        }
		#endregion

		#region LineSeparatorFixedDataTitle

		private string m_LineSeparatorFixedDataTitle;
		private bool m_IsLineSeparatorFixedDataTitleDefault;

		/// <summary>
		/// Title class for the fixed-data line separator, starting as
		/// "TextBlock_LineSeparatorFixedData"; its collapse open and close variants are separate
		/// settings below.
		/// </summary>
		public string LineSeparatorFixedDataTitle
        {
			get { return m_LineSeparatorFixedDataTitle; }
            set
			{ 
				m_LineSeparatorFixedDataTitle = value;
				m_IsLineSeparatorFixedDataTitleDefault = false;
			}
        }
		#endregion

		#region LineSeparatorAttributesSectionTitle

		private string m_LineSeparatorAttributesSectionTitle;
		private bool m_IsLineSeparatorAttributesSectionTitleDefault;

		/// <summary>
		/// Attributes-section counterpart of LineSeparatorFixedDataTitle, starting as
		/// "TextBlock_LineSeparatorAttributesSection" and kept under its own key.
		/// </summary>
		public string LineSeparatorAttributesSectionTitle
        {
			get { return m_LineSeparatorAttributesSectionTitle; }
            set
			{ 
				m_LineSeparatorAttributesSectionTitle = value;
				m_IsLineSeparatorAttributesSectionTitleDefault = false;
			}
        }
		#endregion

		#region LineSeparatorColapseOpenFixedDataTitle

		private string m_LineSeparatorColapseOpenFixedDataTitle;
		private bool m_IsLineSeparatorColapseOpenFixedDataTitleDefault;

		/// <summary>
		/// Open-state title for the collapsible fixed-data separator; the key uses the same
		/// "Colapse" spelling as the property, and LoadFrom and SaveTo must keep that text
		/// identical for the value to be read back.
		/// </summary>
		public string LineSeparatorColapseOpenFixedDataTitle
        {
			get { return m_LineSeparatorColapseOpenFixedDataTitle; }
            set
			{ 
				m_LineSeparatorColapseOpenFixedDataTitle = value;
				m_IsLineSeparatorColapseOpenFixedDataTitleDefault = false;
			}
        }
		#endregion

		#region LineSeparatorColapseCloseFixedDataTitle

		private string m_LineSeparatorColapseCloseFixedDataTitle;
		private bool m_IsLineSeparatorColapseCloseFixedDataTitleDefault;

		/// <summary>
		/// Close-state title for the same separator. Example: setting only this one leaves the open
		/// title's flag true, so SaveTo writes just one of the two keys.
		/// </summary>
		public string LineSeparatorColapseCloseFixedDataTitle
        {
			get { return m_LineSeparatorColapseCloseFixedDataTitle; }
            set
			{ 
				m_LineSeparatorColapseCloseFixedDataTitle = value;
				m_IsLineSeparatorColapseCloseFixedDataTitleDefault = false;
			}
        }
		#endregion

		#region LineSeparatorColapseOpenAttributesSectionTitle

		private string m_LineSeparatorColapseOpenAttributesSectionTitle;
		private bool m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault;

		/// <summary>
		/// Open-state title for the collapsible attributes-section separator, starting as
		/// "TextBlock_LineSeparatorAttributesSectionColapse".
		/// </summary>
		public string LineSeparatorColapseOpenAttributesSectionTitle
        {
			get { return m_LineSeparatorColapseOpenAttributesSectionTitle; }
            set
			{ 
				m_LineSeparatorColapseOpenAttributesSectionTitle = value;
				m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault = false;
			}
        }
		#endregion

		#region LineSeparatorColapseCloseAttributesSectionTitle

		private string m_LineSeparatorColapseCloseAttributesSectionTitle;
		private bool m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault;

		/// <summary>
		/// Close-state counterpart of the one above; loaded, saved and cloned with its own flag.
		/// </summary>
		public string LineSeparatorColapseCloseAttributesSectionTitle
        {
			get { return m_LineSeparatorColapseCloseAttributesSectionTitle; }
            set
			{ 
				m_LineSeparatorColapseCloseAttributesSectionTitle = value;
				m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault = false;
			}
        }
		#endregion

		#region ComponentGroupSubtitle

		private string m_ComponentGroupSubtitle;
		private bool m_IsComponentGroupSubtitleDefault;

		/// <summary>
		/// Subtitle class for component groups; it starts with the same value as ComponentSubtitle
		/// but is stored under its own key "ComponentGroupSubtitle".
		/// </summary>
		public string ComponentGroupSubtitle
        {
			get { return m_ComponentGroupSubtitle; }
            set
			{ 
				m_ComponentGroupSubtitle = value;
				m_IsComponentGroupSubtitleDefault = false;
			}
        }
		#endregion

		#region ComponentSubtitle

		private string m_ComponentSubtitle;
		private bool m_IsComponentSubtitleDefault;

		/// <summary>
		/// Subtitle class for single components, key "ComponentSubtitle"; its flag is independent
		/// of the group subtitle's.
		/// </summary>
		public string ComponentSubtitle
        {
			get { return m_ComponentSubtitle; }
            set
			{ 
				m_ComponentSubtitle = value;
				m_IsComponentSubtitleDefault = false;
			}
        }
		#endregion

		#region ComponentIcon

		private string m_ComponentIcon;
		private bool m_IsComponentIconDefault;

		/// <summary>
		/// Starts as ""; LoadFrom reads it as a plain string with no model lookup, unlike the two
		/// image settings at the end of the class.
		/// </summary>
		public string ComponentIcon
        {
			get { return m_ComponentIcon; }
            set
			{ 
				m_ComponentIcon = value;
				m_IsComponentIconDefault = false;
			}
        }
		#endregion

		#region AttributeInFixedData

		private string m_AttributeInFixedData;
		private bool m_IsAttributeInFixedDataDefault;

		/// <summary>
		/// Attribute class in the fixed data, starting as "Attribute_FixedData" and saved under
		/// "AttributeInFixedData".
		/// </summary>
		public string AttributeInFixedData
        {
			get { return m_AttributeInFixedData; }
            set
			{ 
				m_AttributeInFixedData = value;
				m_IsAttributeInFixedDataDefault = false;
			}
        }
		#endregion

		#region AttributeInBottomFixedData

		private string m_AttributeInBottomFixedData;
		private bool m_IsAttributeInBottomFixedDataDefault;

		/// <summary>
		/// Attribute class in the bottom fixed data, starting as "Attribute_FixedDataBottom";
		/// separate from AttributeInFixedData in value, flag and key.
		/// </summary>
		public string AttributeInBottomFixedData
        {
			get { return m_AttributeInBottomFixedData; }
            set
			{ 
				m_AttributeInBottomFixedData = value;
				m_IsAttributeInBottomFixedDataDefault = false;
			}
        }
		#endregion

		#region AttributesSectionBottomAttribute

		private string m_AttributesSectionBottomAttribute;
		private bool m_IsAttributesSectionBottomAttributeDefault;

		/// <summary>
		/// Bottom section attribute class, starting as "Attribute_Box", the one side that differs
		/// from the other three.
		/// </summary>
		public string AttributesSectionBottomAttribute
        {
			get { return m_AttributesSectionBottomAttribute; }
            set
			{ 
				m_AttributesSectionBottomAttribute = value;
				m_IsAttributesSectionBottomAttributeDefault = false;
			}
        }
		#endregion

		#region AttributesSectionTopAttribute

		private string m_AttributesSectionTopAttribute;
		private bool m_IsAttributesSectionTopAttributeDefault;

		/// <summary>
		/// Top section attribute class; top, left and right all start as "Attribute_FormSection",
		/// yet each is saved on its own flag.
		/// </summary>
		public string AttributesSectionTopAttribute
        {
			get { return m_AttributesSectionTopAttribute; }
            set
			{ 
				m_AttributesSectionTopAttribute = value;
				m_IsAttributesSectionTopAttributeDefault = false;
			}
        }
		#endregion

		#region AttributesSectionLeftAttribute

		private string m_AttributesSectionLeftAttribute;
		private bool m_IsAttributesSectionLeftAttributeDefault;

		/// <summary>
		/// Left section attribute class, key "AttributesSectionLeftAttribute" on both load and
		/// save.
		/// </summary>
		public string AttributesSectionLeftAttribute
        {
			get { return m_AttributesSectionLeftAttribute; }
            set
			{ 
				m_AttributesSectionLeftAttribute = value;
				m_IsAttributesSectionLeftAttributeDefault = false;
			}
        }
		#endregion

		#region AttributesSectionRightAttribute

		private string m_AttributesSectionRightAttribute;
		private bool m_IsAttributesSectionRightAttributeDefault;

		/// <summary>
		/// Right section attribute class, key "AttributesSectionRightAttribute" on both load and
		/// save.
		/// </summary>
		public string AttributesSectionRightAttribute
        {
			get { return m_AttributesSectionRightAttribute; }
            set
			{ 
				m_AttributesSectionRightAttribute = value;
				m_IsAttributesSectionRightAttributeDefault = false;
			}
        }
		#endregion

		#region TableFirstRowFixedData

		private string m_TableFirstRowFixedData;
		private bool m_IsTableFirstRowFixedDataDefault;

		/// <summary>
		/// Table class for the first fixed-data row; starts empty, so an untouched value and an
		/// explicit "" differ only in the flag.
		/// </summary>
		public string TableFirstRowFixedData
        {
			get { return m_TableFirstRowFixedData; }
            set
			{ 
				m_TableFirstRowFixedData = value;
				m_IsTableFirstRowFixedDataDefault = false;
			}
        }
		#endregion

		#region TableBottomFixedData

		private string m_TableBottomFixedData;
		private bool m_IsTableBottomFixedDataDefault;

		/// <summary>
		/// Table class for the bottom fixed data; like the first-row table it starts empty and is
		/// written only after being marked as set.
		/// </summary>
		public string TableBottomFixedData
        {
			get { return m_TableBottomFixedData; }
            set
			{ 
				m_TableBottomFixedData = value;
				m_IsTableBottomFixedDataDefault = false;
			}
        }
		#endregion

		#region TableFixedDataNoSkipItems

		private string m_TableFixedDataNoSkipItems;
		private bool m_IsTableFixedDataNoSkipItemsDefault;

		/// <summary>
		/// Starts as "Table_NoSkipItems", the same value as the four per-side NoSkipItems tables
		/// further down.
		/// </summary>
		public string TableFixedDataNoSkipItems
        {
			get { return m_TableFixedDataNoSkipItems; }
            set
			{ 
				m_TableFixedDataNoSkipItems = value;
				m_IsTableFixedDataNoSkipItemsDefault = false;
			}
        }
		#endregion

		#region TableFormSectionTopContainer

		private string m_TableFormSectionTopContainer;
		private bool m_IsTableFormSectionTopContainerDefault;

		/// <summary>
		/// Top form-section container, starting as "Table_FormSectionContainer"; the other three
		/// containers and all four web component tables start the same, eight settings in all.
		/// </summary>
		public string TableFormSectionTopContainer
        {
			get { return m_TableFormSectionTopContainer; }
            set
			{ 
				m_TableFormSectionTopContainer = value;
				m_IsTableFormSectionTopContainerDefault = false;
			}
        }
		#endregion

		#region TableAttributesSectionTop

		private string m_TableAttributesSectionTop;
		private bool m_IsTableAttributesSectionTopDefault;

		/// <summary>
		/// Table class for the top section, starting as "StandardTable", as the left and right ones
		/// do.
		/// </summary>
		public string TableAttributesSectionTop
        {
			get { return m_TableAttributesSectionTop; }
            set
			{ 
				m_TableAttributesSectionTop = value;
				m_IsTableAttributesSectionTopDefault = false;
			}
        }
		#endregion

		#region TableAttributesSectionTopNoSkipItems

		private string m_TableAttributesSectionTopNoSkipItems;
		private bool m_IsTableAttributesSectionTopNoSkipItemsDefault;

		/// <summary>
		/// NoSkipItems table for the top section, key "TableAttributesSectionTopNoSkipItems".
		/// </summary>
		public string TableAttributesSectionTopNoSkipItems
        {
			get { return m_TableAttributesSectionTopNoSkipItems; }
            set
			{ 
				m_TableAttributesSectionTopNoSkipItems = value;
				m_IsTableAttributesSectionTopNoSkipItemsDefault = false;
			}
        }
		#endregion

		#region TableWebComponentTop

		private string m_TableWebComponentTop;
		private bool m_IsTableWebComponentTopDefault;

		/// <summary>
		/// Web component table for the top side, one of the eight settings that start as
		/// "Table_FormSectionContainer".
		/// </summary>
		public string TableWebComponentTop
        {
			get { return m_TableWebComponentTop; }
            set
			{ 
				m_TableWebComponentTop = value;
				m_IsTableWebComponentTopDefault = false;
			}
        }
		#endregion

		#region TableFormSectionBottomContainer

		private string m_TableFormSectionBottomContainer;
		private bool m_IsTableFormSectionBottomContainerDefault;

		/// <summary>
		/// Bottom form-section container, starting as "Table_FormSectionContainer" and saved on its
		/// own flag.
		/// </summary>
		public string TableFormSectionBottomContainer
        {
			get { return m_TableFormSectionBottomContainer; }
            set
			{ 
				m_TableFormSectionBottomContainer = value;
				m_IsTableFormSectionBottomContainerDefault = false;
			}
        }
		#endregion

		#region TableAttributesSectionBottom

		private string m_TableAttributesSectionBottom;
		private bool m_IsTableAttributesSectionBottomDefault;

		/// <summary>
		/// Bottom section table; starts as "Table_Summary", not "StandardTable" as the other sides
		/// do.
		/// </summary>
		public string TableAttributesSectionBottom
        {
			get { return m_TableAttributesSectionBottom; }
            set
			{ 
				m_TableAttributesSectionBottom = value;
				m_IsTableAttributesSectionBottomDefault = false;
			}
        }
		#endregion

		#region TableAttributesSectionBottomNoSkipItems

		private string m_TableAttributesSectionBottomNoSkipItems;
		private bool m_IsTableAttributesSectionBottomNoSkipItemsDefault;

		/// <summary>
		/// NoSkipItems table for the bottom section, key "TableAttributesSectionBottomNoSkipItems".
		/// </summary>
		public string TableAttributesSectionBottomNoSkipItems
        {
			get { return m_TableAttributesSectionBottomNoSkipItems; }
            set
			{ 
				m_TableAttributesSectionBottomNoSkipItems = value;
				m_IsTableAttributesSectionBottomNoSkipItemsDefault = false;
			}
        }
		#endregion

		#region TableWebComponentBottom

		private string m_TableWebComponentBottom;
		private bool m_IsTableWebComponentBottomDefault;

		/// <summary>
		/// Web component table for the bottom side, key "TableWebComponentBottom".
		/// </summary>
		public string TableWebComponentBottom
        {
			get { return m_TableWebComponentBottom; }
            set
			{ 
				m_TableWebComponentBottom = value;
				m_IsTableWebComponentBottomDefault = false;
			}
        }
		#endregion

		#region TableFormSectionLeftContainer

		private string m_TableFormSectionLeftContainer;
		private bool m_IsTableFormSectionLeftContainerDefault;

		/// <summary>
		/// Left form-section container, key "TableFormSectionLeftContainer".
		/// </summary>
		public string TableFormSectionLeftContainer
        {
			get { return m_TableFormSectionLeftContainer; }
            set
			{ 
				m_TableFormSectionLeftContainer = value;
				m_IsTableFormSectionLeftContainerDefault = false;
			}
        }
		#endregion

		#region TableAttributesSectionLeft

		private string m_TableAttributesSectionLeft;
		private bool m_IsTableAttributesSectionLeftDefault;

		/// <summary>
		/// Left section table, starting as "StandardTable".
		/// </summary>
		public string TableAttributesSectionLeft
        {
			get { return m_TableAttributesSectionLeft; }
            set
			{ 
				m_TableAttributesSectionLeft = value;
				m_IsTableAttributesSectionLeftDefault = false;
			}
        }
		#endregion

		#region TableAttributesSectionLeftNoSkipItems

		private string m_TableAttributesSectionLeftNoSkipItems;
		private bool m_IsTableAttributesSectionLeftNoSkipItemsDefault;

		/// <summary>
		/// NoSkipItems table for the left section, key "TableAttributesSectionLeftNoSkipItems".
		/// </summary>
		public string TableAttributesSectionLeftNoSkipItems
        {
			get { return m_TableAttributesSectionLeftNoSkipItems; }
            set
			{ 
				m_TableAttributesSectionLeftNoSkipItems = value;
				m_IsTableAttributesSectionLeftNoSkipItemsDefault = false;
			}
        }
		#endregion

		#region TableWebComponentLeft

		private string m_TableWebComponentLeft;
		private bool m_IsTableWebComponentLeftDefault;

		/// <summary>
		/// Web component table for the left side, key "TableWebComponentLeft".
		/// </summary>
		public string TableWebComponentLeft
        {
			get { return m_TableWebComponentLeft; }
            set
			{ 
				m_TableWebComponentLeft = value;
				m_IsTableWebComponentLeftDefault = false;
			}
        }
		#endregion

		#region TableFormSectionRightContainer

		private string m_TableFormSectionRightContainer;
		private bool m_IsTableFormSectionRightContainerDefault;

		/// <summary>
		/// Right form-section container, key "TableFormSectionRightContainer".
		/// </summary>
		public string TableFormSectionRightContainer
        {
			get { return m_TableFormSectionRightContainer; }
            set
			{ 
				m_TableFormSectionRightContainer = value;
				m_IsTableFormSectionRightContainerDefault = false;
			}
        }
		#endregion

		#region TableAttributesSectionRight

		private string m_TableAttributesSectionRight;
		private bool m_IsTableAttributesSectionRightDefault;

		/// <summary>
		/// Right section table, starting as "StandardTable".
		/// </summary>
		public string TableAttributesSectionRight
        {
			get { return m_TableAttributesSectionRight; }
            set
			{ 
				m_TableAttributesSectionRight = value;
				m_IsTableAttributesSectionRightDefault = false;
			}
        }
		#endregion

		#region TableAttributesSectionRightNoSkipItems

		private string m_TableAttributesSectionRightNoSkipItems;
		private bool m_IsTableAttributesSectionRightNoSkipItemsDefault;

		/// <summary>
		/// NoSkipItems table for the right section, key "TableAttributesSectionRightNoSkipItems".
		/// </summary>
		public string TableAttributesSectionRightNoSkipItems
        {
			get { return m_TableAttributesSectionRightNoSkipItems; }
            set
			{ 
				m_TableAttributesSectionRightNoSkipItems = value;
				m_IsTableAttributesSectionRightNoSkipItemsDefault = false;
			}
        }
		#endregion

		#region TableWebComponentRight

		private string m_TableWebComponentRight;
		private bool m_IsTableWebComponentRightDefault;

		/// <summary>
		/// Web component table for the right side, the last of the sixteen per-side table settings.
		/// </summary>
		public string TableWebComponentRight
        {
			get { return m_TableWebComponentRight; }
            set
			{ 
				m_TableWebComponentRight = value;
				m_IsTableWebComponentRightDefault = false;
			}
        }
		#endregion

		#region TableComponentContainer

		private string m_TableComponentContainer;
		private bool m_IsTableComponentContainerDefault;

		/// <summary>
		/// Component container class; starts empty and, like every string here, is written by
		/// SaveTo only after a setter or the element marks it set.
		/// </summary>
		public string TableComponentContainer
        {
			get { return m_TableComponentContainer; }
            set
			{ 
				m_TableComponentContainer = value;
				m_IsTableComponentContainerDefault = false;
			}
        }
		#endregion

		#region TableCollapsedComponentContainer

		private string m_TableCollapsedComponentContainer;
		private bool m_IsTableCollapsedComponentContainerDefault;

		/// <summary>
		/// Container class for collapsed components; starts empty, and its flag is independent of
		/// TableComponentContainer's.
		/// </summary>
		public string TableCollapsedComponentContainer
        {
			get { return m_TableCollapsedComponentContainer; }
            set
			{ 
				m_TableCollapsedComponentContainer = value;
				m_IsTableCollapsedComponentContainerDefault = false;
			}
        }
		#endregion

		#region TableComponentWithoutTitleContainer

		private string m_TableComponentWithoutTitleContainer;
		private bool m_IsTableComponentWithoutTitleContainerDefault;

		/// <summary>
		/// Container class for components without a title, starting as
		/// "LanviRaTable_ComponentWithoutTitleContainer".
		/// </summary>
		public string TableComponentWithoutTitleContainer
        {
			get { return m_TableComponentWithoutTitleContainer; }
            set
			{ 
				m_TableComponentWithoutTitleContainer = value;
				m_IsTableComponentWithoutTitleContainerDefault = false;
			}
        }
		#endregion

		#region FixedDataGroup

		private string m_FixedDataGroup;
		private bool m_IsFixedDataGroupDefault;

		/// <summary>
		/// Group class for the fixed data, starting as "Group_FixedData".
		/// </summary>
		public string FixedDataGroup
        {
			get { return m_FixedDataGroup; }
            set
			{ 
				m_FixedDataGroup = value;
				m_IsFixedDataGroupDefault = false;
			}
        }
		#endregion

		#region AttributesSectionTopGroup

		private string m_AttributesSectionTopGroup;
		private bool m_IsAttributesSectionTopGroupDefault;

		/// <summary>
		/// Top section group; the four section groups start as "Group_FormSection" and are saved
		/// one by one on their own flags.
		/// </summary>
		public string AttributesSectionTopGroup
        {
			get { return m_AttributesSectionTopGroup; }
            set
			{ 
				m_AttributesSectionTopGroup = value;
				m_IsAttributesSectionTopGroupDefault = false;
			}
        }
		#endregion

		#region AttributesSectionBottomGroup

		private string m_AttributesSectionBottomGroup;
		private bool m_IsAttributesSectionBottomGroupDefault;

		/// <summary>
		/// Bottom section group, key "AttributesSectionBottomGroup".
		/// </summary>
		public string AttributesSectionBottomGroup
        {
			get { return m_AttributesSectionBottomGroup; }
            set
			{ 
				m_AttributesSectionBottomGroup = value;
				m_IsAttributesSectionBottomGroupDefault = false;
			}
        }
		#endregion

		#region AttributesSectionLeftGroup

		private string m_AttributesSectionLeftGroup;
		private bool m_IsAttributesSectionLeftGroupDefault;

		/// <summary>
		/// Left section group, key "AttributesSectionLeftGroup".
		/// </summary>
		public string AttributesSectionLeftGroup
        {
			get { return m_AttributesSectionLeftGroup; }
            set
			{ 
				m_AttributesSectionLeftGroup = value;
				m_IsAttributesSectionLeftGroupDefault = false;
			}
        }
		#endregion

		#region AttributesSectionRightGroup

		private string m_AttributesSectionRightGroup;
		private bool m_IsAttributesSectionRightGroupDefault;

		/// <summary>
		/// Right section group, key "AttributesSectionRightGroup".
		/// </summary>
		public string AttributesSectionRightGroup
        {
			get { return m_AttributesSectionRightGroup; }
            set
			{ 
				m_AttributesSectionRightGroup = value;
				m_IsAttributesSectionRightGroupDefault = false;
			}
        }
		#endregion

		#region LineSeparatorFixedDataSection

		private string m_LineSeparatorFixedDataSection;
		private bool m_IsLineSeparatorFixedDataSectionDefault;

		/// <summary>
		/// Section class for the fixed-data line separator, starting as
		/// "Section_LineSeparatorFixedData".
		/// </summary>
		public string LineSeparatorFixedDataSection
        {
			get { return m_LineSeparatorFixedDataSection; }
            set
			{ 
				m_LineSeparatorFixedDataSection = value;
				m_IsLineSeparatorFixedDataSectionDefault = false;
			}
        }
		#endregion

		#region LineSeparatorAttributesSectionSection

		private string m_LineSeparatorAttributesSectionSection;
		private bool m_IsLineSeparatorAttributesSectionSectionDefault;

		/// <summary>
		/// Section class for the attributes-section line separator; the key keeps the doubled
		/// "Section" in both LoadFrom and SaveTo.
		/// </summary>
		public string LineSeparatorAttributesSectionSection
        {
			get { return m_LineSeparatorAttributesSectionSection; }
            set
			{ 
				m_LineSeparatorAttributesSectionSection = value;
				m_IsLineSeparatorAttributesSectionSectionDefault = false;
			}
        }
		#endregion

		#region LineSeparatorColapseContentOpenFixedData

		private string m_LineSeparatorColapseContentOpenFixedData;
		private bool m_IsLineSeparatorColapseContentOpenFixedDataDefault;

		/// <summary>
		/// Content class for the open state of the collapsible fixed-data separator; it starts
		/// equal to SectionFixedDataTabularSectionComponent, yet setting one does not change the
		/// other.
		/// </summary>
		public string LineSeparatorColapseContentOpenFixedData
        {
			get { return m_LineSeparatorColapseContentOpenFixedData; }
            set
			{ 
				m_LineSeparatorColapseContentOpenFixedData = value;
				m_IsLineSeparatorColapseContentOpenFixedDataDefault = false;
			}
        }
		#endregion

		#region LineSeparatorColapseContentCloseFixedData

		private string m_LineSeparatorColapseContentCloseFixedData;
		private bool m_IsLineSeparatorColapseContentCloseFixedDataDefault;

		/// <summary>
		/// Content class for the closed state of the same separator, starting as
		/// "Section_Basic_DisplayNone".
		/// </summary>
		public string LineSeparatorColapseContentCloseFixedData
        {
			get { return m_LineSeparatorColapseContentCloseFixedData; }
            set
			{ 
				m_LineSeparatorColapseContentCloseFixedData = value;
				m_IsLineSeparatorColapseContentCloseFixedDataDefault = false;
			}
        }
		#endregion

		#region LineSeparatorColapseOpenFixedDataSection

		private string m_LineSeparatorColapseOpenFixedDataSection;
		private bool m_IsLineSeparatorColapseOpenFixedDataSectionDefault;

		/// <summary>
		/// Section class for the fixed-data separator itself in its open state.
		/// </summary>
		public string LineSeparatorColapseOpenFixedDataSection
        {
			get { return m_LineSeparatorColapseOpenFixedDataSection; }
            set
			{ 
				m_LineSeparatorColapseOpenFixedDataSection = value;
				m_IsLineSeparatorColapseOpenFixedDataSectionDefault = false;
			}
        }
		#endregion

		#region LineSeparatorColapseCloseFixedDataSection

		private string m_LineSeparatorColapseCloseFixedDataSection;
		private bool m_IsLineSeparatorColapseCloseFixedDataSectionDefault;

		/// <summary>
		/// Section class for the fixed-data separator in its closed state.
		/// </summary>
		public string LineSeparatorColapseCloseFixedDataSection
        {
			get { return m_LineSeparatorColapseCloseFixedDataSection; }
            set
			{ 
				m_LineSeparatorColapseCloseFixedDataSection = value;
				m_IsLineSeparatorColapseCloseFixedDataSectionDefault = false;
			}
        }
		#endregion

		#region LineSeparatorColapseContentOpenAttributesSection

		private string m_LineSeparatorColapseContentOpenAttributesSection;
		private bool m_IsLineSeparatorColapseContentOpenAttributesSectionDefault;

		/// <summary>
		/// Open-state content for the attributes-section separator, starting as
		/// "Section_TabularSectionComponent".
		/// </summary>
		public string LineSeparatorColapseContentOpenAttributesSection
        {
			get { return m_LineSeparatorColapseContentOpenAttributesSection; }
            set
			{ 
				m_LineSeparatorColapseContentOpenAttributesSection = value;
				m_IsLineSeparatorColapseContentOpenAttributesSectionDefault = false;
			}
        }
		#endregion

		#region LineSeparatorColapseContentCloseAttributesSection

		private string m_LineSeparatorColapseContentCloseAttributesSection;
		private bool m_IsLineSeparatorColapseContentCloseAttributesSectionDefault;

		/// <summary>
		/// Closed-state content for the attributes-section separator, starting as
		/// "Section_Basic_DisplayNone".
		/// </summary>
		public string LineSeparatorColapseContentCloseAttributesSection
        {
			get { return m_LineSeparatorColapseContentCloseAttributesSection; }
            set
			{ 
				m_LineSeparatorColapseContentCloseAttributesSection = value;
				m_IsLineSeparatorColapseContentCloseAttributesSectionDefault = false;
			}
        }
		#endregion

		#region LineSeparatorColapseOpenAttributesSectionSection

		private string m_LineSeparatorColapseOpenAttributesSectionSection;
		private bool m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault;

		/// <summary>
		/// Section class for the attributes-section separator in its open state.
		/// </summary>
		public string LineSeparatorColapseOpenAttributesSectionSection
        {
			get { return m_LineSeparatorColapseOpenAttributesSectionSection; }
            set
			{ 
				m_LineSeparatorColapseOpenAttributesSectionSection = value;
				m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault = false;
			}
        }
		#endregion

		#region LineSeparatorColapseCloseAttributesSectionSection

		private string m_LineSeparatorColapseCloseAttributesSectionSection;
		private bool m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault;

		/// <summary>
		/// Section class for the attributes-section separator in its closed state.
		/// </summary>
		public string LineSeparatorColapseCloseAttributesSectionSection
        {
			get { return m_LineSeparatorColapseCloseAttributesSectionSection; }
            set
			{ 
				m_LineSeparatorColapseCloseAttributesSectionSection = value;
				m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault = false;
			}
        }
		#endregion

		#region SectionFixedDataTabularSectionComponent

		private string m_SectionFixedDataTabularSectionComponent;
		private bool m_IsSectionFixedDataTabularSectionComponentDefault;

		/// <summary>
		/// Tabular section class for the fixed data, key "SectionFixedDataTabularSectionComponent".
		/// </summary>
		public string SectionFixedDataTabularSectionComponent
        {
			get { return m_SectionFixedDataTabularSectionComponent; }
            set
			{ 
				m_SectionFixedDataTabularSectionComponent = value;
				m_IsSectionFixedDataTabularSectionComponentDefault = false;
			}
        }
		#endregion

		#region SectionAttributesSectionTabularSectionComponent

		private string m_SectionAttributesSectionTabularSectionComponent;
		private bool m_IsSectionAttributesSectionTabularSectionComponentDefault;

		/// <summary>
		/// Tabular section class for the attributes section; the last string setting, after which
		/// only the two images remain.
		/// </summary>
		public string SectionAttributesSectionTabularSectionComponent
        {
			get { return m_SectionAttributesSectionTabularSectionComponent; }
            set
			{ 
				m_SectionAttributesSectionTabularSectionComponent = value;
				m_IsSectionAttributesSectionTabularSectionComponentDefault = false;
			}
        }
		#endregion

		#region CollapsedImage

		/// <summary>
		/// Resolved Image, or null when there is none or it has not been looked up yet; the getter
		/// tells the two apart by the reference.
		/// </summary>
		private Artech.Genexus.Common.Objects.Image m_CollapsedImage;
		/// <summary>
		/// The only image part that is persisted: read from "CollapsedImageReference" in LoadFrom
		/// and written under that key in SaveTo.
		/// </summary>
		private KBObjectReference m_CollapsedImageReference;
		/// <summary>
		/// Cached name, filled by the setter from the Image or by CollapsedImageName from the
		/// reference.
		/// </summary>
		private string m_CollapsedImageName;
		/// <summary>
		/// After any assignment to CollapsedImage this is false; SaveTo uses it to decide whether
		/// the reference is written.
		/// </summary>
		private bool m_IsCollapsedImageDefault;

		/// <summary>
		/// Example: after LoadFrom supplies a reference, the first read calls GetKBObject once and
		/// stores the Image; the second read returns that Image with no lookup.
		/// </summary>
		public Artech.Genexus.Common.Objects.Image CollapsedImage
        {
			// Resolves the Image from its reference on first read and keeps it. A null result from
			// GetKBObject leaves the field null, so later reads try again.
			get 
			{
				// A held Image skips the lookup, and a null reference means there is nothing to
				// look up, so a cleared image never reaches Settings.
				if ( m_CollapsedImage == null && m_CollapsedImageReference != null )
				{
					// Needs Parent to be set, because Settings goes through Parent and
					// Settings.Model supplies the model for the lookup.
					m_CollapsedImage = (Artech.Genexus.Common.Objects.Image)m_CollapsedImageReference.GetKBObject(Settings.Model);
				}
				return m_CollapsedImage; 
			}
            // Keeps the Image, its reference and its name in step. Setting null clears all three,
            // and after that the getters return null without any lookup.
            set
			{ 
				m_CollapsedImage = value;
				// A new KBObjectReference is built from the assigned Image, replacing any
				// reference loaded before.
				m_CollapsedImageReference = m_CollapsedImage != null ? new KBObjectReference(m_CollapsedImage) : null;
				// Taking the name from the Image here lets CollapsedImageName answer without a
				// model lookup after a set.
				m_CollapsedImageName = m_CollapsedImage != null ? m_CollapsedImage.Name : null;
				// Set even when the value is null, so an explicit null counts as set.
				// SaveAttribute still skips writing the null reference.
				m_IsCollapsedImageDefault = false;
			}
        }
		/// <summary>
		/// Read-only: the name changes only through CollapsedImage, Initialize, or the lookup
		/// below.
		/// </summary>
		public string CollapsedImageName
		{
			get
			{
				// Resolves the name from the reference only when no name is held yet. A loaded
				// element starts with a reference and no name, so this is where its name first
				// appears.
				if ( m_CollapsedImageName == null && m_CollapsedImageReference != null )
				{
					// Like the image lookup, this needs Settings.Model and therefore a parent.
					m_CollapsedImageName = m_CollapsedImageReference.GetName(Settings.Model);
				}
				// Example: after CollapsedImage = null, both reference and name are null, so this
				// returns null without reaching Settings, even with no parent.
				return m_CollapsedImageName;
			}
		}
		#endregion

		#region OpenImage

		/// <summary>
		/// Plays the same role for the open image as m_CollapsedImage does for the collapsed one.
		/// </summary>
		private Artech.Genexus.Common.Objects.Image m_OpenImage;
		/// <summary>
		/// Persisted reference for the open image, key "OpenImageReference".
		/// </summary>
		private KBObjectReference m_OpenImageReference;
		/// <summary>
		/// Cached name, set by the setter or by the lazy lookup in OpenImageName.
		/// </summary>
		private string m_OpenImageName;
		/// <summary>
		/// Decides in SaveTo whether OpenImageReference is written; any assignment to OpenImage
		/// sets it false.
		/// </summary>
		private bool m_IsOpenImageDefault;

		/// <summary>
		/// Resolves on demand through the parent's model, so reading it on an instance with a
		/// reference but no parent throws in Settings.
		/// </summary>
		public Artech.Genexus.Common.Objects.Image OpenImage
        {
			get 
			{
				// Lazy resolution on first read, as for CollapsedImage. A null result is not
				// remembered, so later reads look it up again.
				if ( m_OpenImage == null && m_OpenImageReference != null )
				{
					// The result of GetKBObject is cast to Image, so the referenced object has to
					// be an Image for this read to succeed.
					m_OpenImage = (Artech.Genexus.Common.Objects.Image)m_OpenImageReference.GetKBObject(Settings.Model);
				}
				return m_OpenImage; 
			}
            // Image, reference and name change together; setting null clears all three.
            set
			{ 
				m_OpenImage = value;
				// The reference is rebuilt from the Image, so right after a set the stored
				// reference matches the Image just assigned.
				m_OpenImageReference = m_OpenImage != null ? new KBObjectReference(m_OpenImage) : null;
				// The name is copied from the Image at set time, so the lookup in OpenImageName is
				// skipped afterwards.
				m_OpenImageName = m_OpenImage != null ? m_OpenImage.Name : null;
				// Marked as set even for a null value.
				m_IsOpenImageDefault = false;
			}
        }
		/// <summary>
		/// Has no setter; the name follows OpenImage, Initialize or the lookup below.
		/// </summary>
		public string OpenImageName
		{
			get
			{
				// Filled from the reference on first read when only a reference was loaded.
				if ( m_OpenImageName == null && m_OpenImageReference != null )
				{
					// Requires Parent for Settings.Model.
					m_OpenImageName = m_OpenImageReference.GetName(Settings.Model);
				}
				// Returns null when both the name and the reference are null, which is the state
				// Initialize leaves.
				return m_OpenImageName;
			}
		}
		#endregion

		

		
		/// <summary>
		/// Set from the element during LoadFrom and SaveTo. Stays null on instances that have done
		/// neither, including clones.
		/// </summary>
		public string InternalPath
		{
			// Returns the cached copy only; a path change on the element shows here after the next
			// LoadFrom or SaveTo.
			get { return m_InternalPath; }
			// The setter is internal, so only LoadFrom, SaveTo and code in the same assembly
			// change the path.
			internal set { m_InternalPath = value; }
		}

		

		
		
		/************************************
        ** EXTERNAL SERIALIZATION/DESERIALIZATION FUNCTIONS
        ************************************/
		internal void 	LoadFrom(PatternInstanceElement element)
		{
			// InternalPath is taken from the element at the start of the load.
			InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");

			// A type mismatch is rejected before Initialize runs, so a failed load leaves the
			// current values untouched.
			if (element.Type != "EntityManagerTheme")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "EntityManagerTheme"));

			// Resets every field and default flag before reading. This way a LoadFrom on a used
			// instance leaves no value from an earlier load or set behind, and any image Image or
			// name cached from before is dropped.
			Initialize();

			// The element name comes only from LoadFrom. An instance that was never loaded keeps
			// the "<Unknown>" set in Initialize.
			m_ElementName = element.Name;
			//EntityManagerTheme Element Type Attributes
			m_Title = element.Attributes.GetPropertyValue<string>("Title");
			// The flag comes from the element's own IsPropertyDefault, not from comparing the text
			// with "TextBlock_Title", so value and flag are read independently.
			m_IsTitleDefault = element.Attributes.IsPropertyDefault("Title");
			// Every following pair reads a value and then its flag under one key; these keys are
			// the ones SaveTo writes, so renaming a key in one place and not the other loses that
			// setting.
			m_FixedDataBottomDescription = element.Attributes.GetPropertyValue<string>("FixedDataBottomDescription");
			m_IsFixedDataBottomDescriptionDefault = element.Attributes.IsPropertyDefault("FixedDataBottomDescription");
			// Replaces the "" that Initialize just set with the element's value for this key.
			m_FixedDataBottomLeftText = element.Attributes.GetPropertyValue<string>("FixedDataBottomLeftText");
			m_IsFixedDataBottomLeftTextDefault = element.Attributes.IsPropertyDefault("FixedDataBottomLeftText");
			m_FixedDataBottomRightText = element.Attributes.GetPropertyValue<string>("FixedDataBottomRightText");
			m_IsFixedDataBottomRightTextDefault = element.Attributes.IsPropertyDefault("FixedDataBottomRightText");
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
			// BackToWorkWith is read under its own key and has no link to any section setting.
			m_BackToWorkWith = element.Attributes.GetPropertyValue<string>("BackToWorkWith");
			m_IsBackToWorkWithDefault = element.Attributes.IsPropertyDefault("BackToWorkWith");
			m_LineSeparatorFixedDataTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorFixedDataTitle");
			m_IsLineSeparatorFixedDataTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorFixedDataTitle");
			m_LineSeparatorAttributesSectionTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorAttributesSectionTitle");
			m_IsLineSeparatorAttributesSectionTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorAttributesSectionTitle");
			// The collapse keys keep the "Colapse" spelling used in SaveTo; both sides must change
			// together.
			m_LineSeparatorColapseOpenFixedDataTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseOpenFixedDataTitle");
			m_IsLineSeparatorColapseOpenFixedDataTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseOpenFixedDataTitle");
			m_LineSeparatorColapseCloseFixedDataTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseCloseFixedDataTitle");
			m_IsLineSeparatorColapseCloseFixedDataTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseCloseFixedDataTitle");
			m_LineSeparatorColapseOpenAttributesSectionTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseOpenAttributesSectionTitle");
			m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseOpenAttributesSectionTitle");
			m_LineSeparatorColapseCloseAttributesSectionTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseCloseAttributesSectionTitle");
			m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseCloseAttributesSectionTitle");
			m_ComponentGroupSubtitle = element.Attributes.GetPropertyValue<string>("ComponentGroupSubtitle");
			m_IsComponentGroupSubtitleDefault = element.Attributes.IsPropertyDefault("ComponentGroupSubtitle");
			m_ComponentSubtitle = element.Attributes.GetPropertyValue<string>("ComponentSubtitle");
			m_IsComponentSubtitleDefault = element.Attributes.IsPropertyDefault("ComponentSubtitle");
			// ComponentIcon is a plain string here; LoadFrom does no model lookup for any setting,
			// images included.
			m_ComponentIcon = element.Attributes.GetPropertyValue<string>("ComponentIcon");
			m_IsComponentIconDefault = element.Attributes.IsPropertyDefault("ComponentIcon");
			m_AttributeInFixedData = element.Attributes.GetPropertyValue<string>("AttributeInFixedData");
			m_IsAttributeInFixedDataDefault = element.Attributes.IsPropertyDefault("AttributeInFixedData");
			m_AttributeInBottomFixedData = element.Attributes.GetPropertyValue<string>("AttributeInBottomFixedData");
			m_IsAttributeInBottomFixedDataDefault = element.Attributes.IsPropertyDefault("AttributeInBottomFixedData");
			m_AttributesSectionBottomAttribute = element.Attributes.GetPropertyValue<string>("AttributesSectionBottomAttribute");
			m_IsAttributesSectionBottomAttributeDefault = element.Attributes.IsPropertyDefault("AttributesSectionBottomAttribute");
			m_AttributesSectionTopAttribute = element.Attributes.GetPropertyValue<string>("AttributesSectionTopAttribute");
			m_IsAttributesSectionTopAttributeDefault = element.Attributes.IsPropertyDefault("AttributesSectionTopAttribute");
			m_AttributesSectionLeftAttribute = element.Attributes.GetPropertyValue<string>("AttributesSectionLeftAttribute");
			m_IsAttributesSectionLeftAttributeDefault = element.Attributes.IsPropertyDefault("AttributesSectionLeftAttribute");
			m_AttributesSectionRightAttribute = element.Attributes.GetPropertyValue<string>("AttributesSectionRightAttribute");
			m_IsAttributesSectionRightAttributeDefault = element.Attributes.IsPropertyDefault("AttributesSectionRightAttribute");
			// The table settings start here; each side's container, section, NoSkipItems and web
			// component values follow in the same order Initialize sets them.
			m_TableFirstRowFixedData = element.Attributes.GetPropertyValue<string>("TableFirstRowFixedData");
			m_IsTableFirstRowFixedDataDefault = element.Attributes.IsPropertyDefault("TableFirstRowFixedData");
			m_TableBottomFixedData = element.Attributes.GetPropertyValue<string>("TableBottomFixedData");
			m_IsTableBottomFixedDataDefault = element.Attributes.IsPropertyDefault("TableBottomFixedData");
			m_TableFixedDataNoSkipItems = element.Attributes.GetPropertyValue<string>("TableFixedDataNoSkipItems");
			m_IsTableFixedDataNoSkipItemsDefault = element.Attributes.IsPropertyDefault("TableFixedDataNoSkipItems");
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
			m_TableComponentContainer = element.Attributes.GetPropertyValue<string>("TableComponentContainer");
			m_IsTableComponentContainerDefault = element.Attributes.IsPropertyDefault("TableComponentContainer");
			m_TableCollapsedComponentContainer = element.Attributes.GetPropertyValue<string>("TableCollapsedComponentContainer");
			m_IsTableCollapsedComponentContainerDefault = element.Attributes.IsPropertyDefault("TableCollapsedComponentContainer");
			m_TableComponentWithoutTitleContainer = element.Attributes.GetPropertyValue<string>("TableComponentWithoutTitleContainer");
			m_IsTableComponentWithoutTitleContainerDefault = element.Attributes.IsPropertyDefault("TableComponentWithoutTitleContainer");
			// Group settings come next: one for the fixed data, then top, bottom, left and right.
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
			m_LineSeparatorAttributesSectionSection = element.Attributes.GetPropertyValue<string>("LineSeparatorAttributesSectionSection");
			m_IsLineSeparatorAttributesSectionSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorAttributesSectionSection");
			// Open and closed collapse contents are read under separate keys, so an element can
			// mark one state as set and leave the other default.
			m_LineSeparatorColapseContentOpenFixedData = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseContentOpenFixedData");
			m_IsLineSeparatorColapseContentOpenFixedDataDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseContentOpenFixedData");
			m_LineSeparatorColapseContentCloseFixedData = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseContentCloseFixedData");
			m_IsLineSeparatorColapseContentCloseFixedDataDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseContentCloseFixedData");
			m_LineSeparatorColapseOpenFixedDataSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseOpenFixedDataSection");
			m_IsLineSeparatorColapseOpenFixedDataSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseOpenFixedDataSection");
			m_LineSeparatorColapseCloseFixedDataSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseCloseFixedDataSection");
			m_IsLineSeparatorColapseCloseFixedDataSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseCloseFixedDataSection");
			m_LineSeparatorColapseContentOpenAttributesSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseContentOpenAttributesSection");
			m_IsLineSeparatorColapseContentOpenAttributesSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseContentOpenAttributesSection");
			m_LineSeparatorColapseContentCloseAttributesSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseContentCloseAttributesSection");
			m_IsLineSeparatorColapseContentCloseAttributesSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseContentCloseAttributesSection");
			m_LineSeparatorColapseOpenAttributesSectionSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseOpenAttributesSectionSection");
			m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseOpenAttributesSectionSection");
			m_LineSeparatorColapseCloseAttributesSectionSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseCloseAttributesSectionSection");
			m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseCloseAttributesSectionSection");
			// The last two string settings; after them only the image references remain.
			m_SectionFixedDataTabularSectionComponent = element.Attributes.GetPropertyValue<string>("SectionFixedDataTabularSectionComponent");
			m_IsSectionFixedDataTabularSectionComponentDefault = element.Attributes.IsPropertyDefault("SectionFixedDataTabularSectionComponent");
			m_SectionAttributesSectionTabularSectionComponent = element.Attributes.GetPropertyValue<string>("SectionAttributesSectionTabularSectionComponent");
			m_IsSectionAttributesSectionTabularSectionComponentDefault = element.Attributes.IsPropertyDefault("SectionAttributesSectionTabularSectionComponent");
			// Only the reference is read here. The Image object and its name stay null until
			// CollapsedImage or CollapsedImageName is first read, and that first read resolves
			// them through Settings.Model.
			m_CollapsedImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("CollapsedImageReference");
			// The default flag is read under the property name "CollapsedImage", while the value
			// is read under "CollapsedImageReference".
			m_IsCollapsedImageDefault = element.Attributes.IsPropertyDefault("CollapsedImage");
			// Initialize has already cleared OpenImage and OpenImageName, so an Image cached
			// before this load is not reused with the new reference.
			m_OpenImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("OpenImageReference");
			// Same pattern as the collapsed image: the flag comes from "OpenImage", the value from
			// "OpenImageReference".
			m_IsOpenImageDefault = element.Attributes.IsPropertyDefault("OpenImage");
		}

		/// <summary>
		/// Writes every setting into the element. Only values marked as non-default are stored; the
		/// rest are left to the element's defaults.
		/// </summary>
		internal void 	SaveTo(PatternInstanceElement element)
		{
			// The argument is checked before anything is read or written, so a null element leaves
			// both this object and its InternalPath unchanged.
			if (element == null)
				throw new ArgumentNullException("element");

			// Only "EntityManagerTheme" elements match this class. Any other type is rejected
			// before the element is cleared, so nothing is lost on a mismatch.
			if (element.Type != "EntityManagerTheme")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "EntityManagerTheme"));

			// Clears the element first, so any attribute not written below goes back to its
			// default. Together with SaveAttribute skipping defaults, this means the element ends
			// up with only the values this object has marked as set.
			element.Initialize();
			// The serializing marker is raised before any attribute is written and cleared only
			// after the last one (see the reset at the end). Moving writes outside that bracket
			// changes what the element sees while it is being filled.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			//EntityManagerTheme Element Type Attributes
			SaveAttribute(element, "Title", m_Title, m_IsTitleDefault);
			// Each call passes the field and its flag, never the property, so no getter runs and
			// no model lookup happens during the save.
			SaveAttribute(element, "FixedDataBottomDescription", m_FixedDataBottomDescription, m_IsFixedDataBottomDescriptionDefault);
			SaveAttribute(element, "FixedDataBottomLeftText", m_FixedDataBottomLeftText, m_IsFixedDataBottomLeftTextDefault);
			SaveAttribute(element, "FixedDataBottomRightText", m_FixedDataBottomRightText, m_IsFixedDataBottomRightTextDefault);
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
			SaveAttribute(element, "BackToWorkWith", m_BackToWorkWith, m_IsBackToWorkWithDefault);
			SaveAttribute(element, "LineSeparatorFixedDataTitle", m_LineSeparatorFixedDataTitle, m_IsLineSeparatorFixedDataTitleDefault);
			SaveAttribute(element, "LineSeparatorAttributesSectionTitle", m_LineSeparatorAttributesSectionTitle, m_IsLineSeparatorAttributesSectionTitleDefault);
			SaveAttribute(element, "LineSeparatorColapseOpenFixedDataTitle", m_LineSeparatorColapseOpenFixedDataTitle, m_IsLineSeparatorColapseOpenFixedDataTitleDefault);
			SaveAttribute(element, "LineSeparatorColapseCloseFixedDataTitle", m_LineSeparatorColapseCloseFixedDataTitle, m_IsLineSeparatorColapseCloseFixedDataTitleDefault);
			SaveAttribute(element, "LineSeparatorColapseOpenAttributesSectionTitle", m_LineSeparatorColapseOpenAttributesSectionTitle, m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault);
			SaveAttribute(element, "LineSeparatorColapseCloseAttributesSectionTitle", m_LineSeparatorColapseCloseAttributesSectionTitle, m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault);
			SaveAttribute(element, "ComponentGroupSubtitle", m_ComponentGroupSubtitle, m_IsComponentGroupSubtitleDefault);
			SaveAttribute(element, "ComponentSubtitle", m_ComponentSubtitle, m_IsComponentSubtitleDefault);
			// A ComponentIcon that was set to "" is written as "", since SaveAttribute checks only
			// for null.
			SaveAttribute(element, "ComponentIcon", m_ComponentIcon, m_IsComponentIconDefault);
			SaveAttribute(element, "AttributeInFixedData", m_AttributeInFixedData, m_IsAttributeInFixedDataDefault);
			SaveAttribute(element, "AttributeInBottomFixedData", m_AttributeInBottomFixedData, m_IsAttributeInBottomFixedDataDefault);
			SaveAttribute(element, "AttributesSectionBottomAttribute", m_AttributesSectionBottomAttribute, m_IsAttributesSectionBottomAttributeDefault);
			SaveAttribute(element, "AttributesSectionTopAttribute", m_AttributesSectionTopAttribute, m_IsAttributesSectionTopAttributeDefault);
			SaveAttribute(element, "AttributesSectionLeftAttribute", m_AttributesSectionLeftAttribute, m_IsAttributesSectionLeftAttributeDefault);
			SaveAttribute(element, "AttributesSectionRightAttribute", m_AttributesSectionRightAttribute, m_IsAttributesSectionRightAttributeDefault);
			// Table settings are written in the same order LoadFrom reads them, each under its own
			// key.
			SaveAttribute(element, "TableFirstRowFixedData", m_TableFirstRowFixedData, m_IsTableFirstRowFixedDataDefault);
			SaveAttribute(element, "TableBottomFixedData", m_TableBottomFixedData, m_IsTableBottomFixedDataDefault);
			SaveAttribute(element, "TableFixedDataNoSkipItems", m_TableFixedDataNoSkipItems, m_IsTableFixedDataNoSkipItemsDefault);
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
			SaveAttribute(element, "TableComponentContainer", m_TableComponentContainer, m_IsTableComponentContainerDefault);
			SaveAttribute(element, "TableCollapsedComponentContainer", m_TableCollapsedComponentContainer, m_IsTableCollapsedComponentContainerDefault);
			SaveAttribute(element, "TableComponentWithoutTitleContainer", m_TableComponentWithoutTitleContainer, m_IsTableComponentWithoutTitleContainerDefault);
			SaveAttribute(element, "FixedDataGroup", m_FixedDataGroup, m_IsFixedDataGroupDefault);
			SaveAttribute(element, "AttributesSectionTopGroup", m_AttributesSectionTopGroup, m_IsAttributesSectionTopGroupDefault);
			SaveAttribute(element, "AttributesSectionBottomGroup", m_AttributesSectionBottomGroup, m_IsAttributesSectionBottomGroupDefault);
			SaveAttribute(element, "AttributesSectionLeftGroup", m_AttributesSectionLeftGroup, m_IsAttributesSectionLeftGroupDefault);
			SaveAttribute(element, "AttributesSectionRightGroup", m_AttributesSectionRightGroup, m_IsAttributesSectionRightGroupDefault);
			SaveAttribute(element, "LineSeparatorFixedDataSection", m_LineSeparatorFixedDataSection, m_IsLineSeparatorFixedDataSectionDefault);
			SaveAttribute(element, "LineSeparatorAttributesSectionSection", m_LineSeparatorAttributesSectionSection, m_IsLineSeparatorAttributesSectionSectionDefault);
			// Open and closed collapse contents are written under separate keys, each on its own
			// flag.
			SaveAttribute(element, "LineSeparatorColapseContentOpenFixedData", m_LineSeparatorColapseContentOpenFixedData, m_IsLineSeparatorColapseContentOpenFixedDataDefault);
			SaveAttribute(element, "LineSeparatorColapseContentCloseFixedData", m_LineSeparatorColapseContentCloseFixedData, m_IsLineSeparatorColapseContentCloseFixedDataDefault);
			SaveAttribute(element, "LineSeparatorColapseOpenFixedDataSection", m_LineSeparatorColapseOpenFixedDataSection, m_IsLineSeparatorColapseOpenFixedDataSectionDefault);
			SaveAttribute(element, "LineSeparatorColapseCloseFixedDataSection", m_LineSeparatorColapseCloseFixedDataSection, m_IsLineSeparatorColapseCloseFixedDataSectionDefault);
			SaveAttribute(element, "LineSeparatorColapseContentOpenAttributesSection", m_LineSeparatorColapseContentOpenAttributesSection, m_IsLineSeparatorColapseContentOpenAttributesSectionDefault);
			SaveAttribute(element, "LineSeparatorColapseContentCloseAttributesSection", m_LineSeparatorColapseContentCloseAttributesSection, m_IsLineSeparatorColapseContentCloseAttributesSectionDefault);
			SaveAttribute(element, "LineSeparatorColapseOpenAttributesSectionSection", m_LineSeparatorColapseOpenAttributesSectionSection, m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault);
			SaveAttribute(element, "LineSeparatorColapseCloseAttributesSectionSection", m_LineSeparatorColapseCloseAttributesSectionSection, m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault);
			SaveAttribute(element, "SectionFixedDataTabularSectionComponent", m_SectionFixedDataTabularSectionComponent, m_IsSectionFixedDataTabularSectionComponentDefault);
			SaveAttribute(element, "SectionAttributesSectionTabularSectionComponent", m_SectionAttributesSectionTabularSectionComponent, m_IsSectionAttributesSectionTabularSectionComponentDefault);
			// Only the reference is persisted for each image, not the Image object or its name.
			// Both are rebuilt lazily from the reference on the next read.
			SaveAttribute(element, "CollapsedImageReference", m_CollapsedImageReference, m_IsCollapsedImageDefault);
			// Passing the reference fields means SaveTo needs no parent and does no model access,
			// even when the images were never resolved. Example: OpenImage = null gives a false
			// flag and a null reference, so nothing is written for it.
			SaveAttribute(element, "OpenImageReference", m_OpenImageReference, m_IsOpenImageDefault);
			// Read back after the writes, so the cached path matches the element just saved to.
			InternalPath = element.InternalPath;
			// Closes the bracket opened by the marker set above. If a write in between throws,
			// this line is never reached and the marker stays set.
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes an attribute only when it has been set away from its default and holds a value. A
		/// null value is never written, even when its flag says it was set, so after
		/// element.Initialize() that property falls back to the element's own default.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			// Both conditions are needed. A default value is left out so the element keeps
			// reporting it as default, and a null is left out because there is nothing to store.
			if ( !isAttDefault && attValue != null)
			{
				// Example: Title set to "X" passes isAttDefault false and a non-null value, so "X"
				// is stored; an untouched Title passes true and is skipped although the field
				// holds "TextBlock_Title".
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		
		
		
		/******************************************************
        ** CLONE
        ******************************************************/
		public SettingsEntityManagerThemeElement 	Clone()
		{
			// The copy starts from the constructor, so its Parent and InternalPath stay null and
			// its element name stays "<Unknown>". Settings on the copy throws until a parent is
			// assigned.
			SettingsEntityManagerThemeElement clon = new SettingsEntityManagerThemeElement();
			// Every copy goes through a public setter, so each flag on the copy ends up false.
			// Example: a source that never set Title writes nothing for it on SaveTo, but its copy
			// writes "TextBlock_Title".
			clon.Title = Title;
			// The string getters used here return the stored fields with no lookup, so only the
			// image copies below can touch the model.
			clon.FixedDataBottomDescription = FixedDataBottomDescription;
			clon.FixedDataBottomLeftText = FixedDataBottomLeftText;
			clon.FixedDataBottomRightText = FixedDataBottomRightText;
			clon.AttributesSectionBottomDescription = AttributesSectionBottomDescription;
			clon.AttributesSectionBottomLeftText = AttributesSectionBottomLeftText;
			clon.AttributesSectionBottomRightText = AttributesSectionBottomRightText;
			clon.AttributesSectionTopDescription = AttributesSectionTopDescription;
			clon.AttributesSectionTopLeftText = AttributesSectionTopLeftText;
			clon.AttributesSectionTopRightText = AttributesSectionTopRightText;
			clon.AttributesSectionLeftDescription = AttributesSectionLeftDescription;
			clon.AttributesSectionLeftLeftText = AttributesSectionLeftLeftText;
			clon.AttributesSectionLeftRightText = AttributesSectionLeftRightText;
			clon.AttributesSectionRightDescription = AttributesSectionRightDescription;
			clon.AttributesSectionRightLeftText = AttributesSectionRightLeftText;
			clon.AttributesSectionRightRightText = AttributesSectionRightRightText;
			clon.BackToWorkWith = BackToWorkWith;
			clon.LineSeparatorFixedDataTitle = LineSeparatorFixedDataTitle;
			clon.LineSeparatorAttributesSectionTitle = LineSeparatorAttributesSectionTitle;
			clon.LineSeparatorColapseOpenFixedDataTitle = LineSeparatorColapseOpenFixedDataTitle;
			clon.LineSeparatorColapseCloseFixedDataTitle = LineSeparatorColapseCloseFixedDataTitle;
			clon.LineSeparatorColapseOpenAttributesSectionTitle = LineSeparatorColapseOpenAttributesSectionTitle;
			clon.LineSeparatorColapseCloseAttributesSectionTitle = LineSeparatorColapseCloseAttributesSectionTitle;
			clon.ComponentGroupSubtitle = ComponentGroupSubtitle;
			clon.ComponentSubtitle = ComponentSubtitle;
			// A source ComponentIcon of "" becomes a set "" on the copy, which the copy's SaveTo
			// writes since only null is skipped.
			clon.ComponentIcon = ComponentIcon;
			clon.AttributeInFixedData = AttributeInFixedData;
			clon.AttributeInBottomFixedData = AttributeInBottomFixedData;
			clon.AttributesSectionBottomAttribute = AttributesSectionBottomAttribute;
			clon.AttributesSectionTopAttribute = AttributesSectionTopAttribute;
			clon.AttributesSectionLeftAttribute = AttributesSectionLeftAttribute;
			clon.AttributesSectionRightAttribute = AttributesSectionRightAttribute;
			// Table settings are copied in the same order Initialize and LoadFrom use.
			clon.TableFirstRowFixedData = TableFirstRowFixedData;
			clon.TableBottomFixedData = TableBottomFixedData;
			clon.TableFixedDataNoSkipItems = TableFixedDataNoSkipItems;
			clon.TableFormSectionTopContainer = TableFormSectionTopContainer;
			clon.TableAttributesSectionTop = TableAttributesSectionTop;
			clon.TableAttributesSectionTopNoSkipItems = TableAttributesSectionTopNoSkipItems;
			clon.TableWebComponentTop = TableWebComponentTop;
			clon.TableFormSectionBottomContainer = TableFormSectionBottomContainer;
			clon.TableAttributesSectionBottom = TableAttributesSectionBottom;
			clon.TableAttributesSectionBottomNoSkipItems = TableAttributesSectionBottomNoSkipItems;
			clon.TableWebComponentBottom = TableWebComponentBottom;
			clon.TableFormSectionLeftContainer = TableFormSectionLeftContainer;
			clon.TableAttributesSectionLeft = TableAttributesSectionLeft;
			clon.TableAttributesSectionLeftNoSkipItems = TableAttributesSectionLeftNoSkipItems;
			clon.TableWebComponentLeft = TableWebComponentLeft;
			clon.TableFormSectionRightContainer = TableFormSectionRightContainer;
			clon.TableAttributesSectionRight = TableAttributesSectionRight;
			clon.TableAttributesSectionRightNoSkipItems = TableAttributesSectionRightNoSkipItems;
			clon.TableWebComponentRight = TableWebComponentRight;
			clon.TableComponentContainer = TableComponentContainer;
			clon.TableCollapsedComponentContainer = TableCollapsedComponentContainer;
			clon.TableComponentWithoutTitleContainer = TableComponentWithoutTitleContainer;
			clon.FixedDataGroup = FixedDataGroup;
			clon.AttributesSectionTopGroup = AttributesSectionTopGroup;
			clon.AttributesSectionBottomGroup = AttributesSectionBottomGroup;
			clon.AttributesSectionLeftGroup = AttributesSectionLeftGroup;
			clon.AttributesSectionRightGroup = AttributesSectionRightGroup;
			clon.LineSeparatorFixedDataSection = LineSeparatorFixedDataSection;
			clon.LineSeparatorAttributesSectionSection = LineSeparatorAttributesSectionSection;
			clon.LineSeparatorColapseContentOpenFixedData = LineSeparatorColapseContentOpenFixedData;
			clon.LineSeparatorColapseContentCloseFixedData = LineSeparatorColapseContentCloseFixedData;
			clon.LineSeparatorColapseOpenFixedDataSection = LineSeparatorColapseOpenFixedDataSection;
			clon.LineSeparatorColapseCloseFixedDataSection = LineSeparatorColapseCloseFixedDataSection;
			clon.LineSeparatorColapseContentOpenAttributesSection = LineSeparatorColapseContentOpenAttributesSection;
			clon.LineSeparatorColapseContentCloseAttributesSection = LineSeparatorColapseContentCloseAttributesSection;
			clon.LineSeparatorColapseOpenAttributesSectionSection = LineSeparatorColapseOpenAttributesSectionSection;
			clon.LineSeparatorColapseCloseAttributesSectionSection = LineSeparatorColapseCloseAttributesSectionSection;
			clon.SectionFixedDataTabularSectionComponent = SectionFixedDataTabularSectionComponent;
			// The last string copy; the images follow separately because their getters can call
			// into the model.
			clon.SectionAttributesSectionTabularSectionComponent = SectionAttributesSectionTabularSectionComponent;
			// Reading CollapsedImage here resolves the source's reference through Settings.Model,
			// so the source needs a parent at this point if it holds only a reference. The setter
			// on the copy then builds a new reference and name from the resolved Image.
			clon.CollapsedImage = CollapsedImage;
			// Same resolution through the source's Settings.Model as for CollapsedImage.
			clon.OpenImage = OpenImage;
			// The copy holds the same Image objects as the source, each with a new
			// KBObjectReference built by the setter; the strings are shared too, but cannot change
			// in place.
			return clon;
		}

		/// <summary>
		/// The interface version returns the same copy as the typed Clone above.
		/// </summary>
		IGarroTixSettingsElement 	IGarroTixSettingsElement.Clone()
		{
			// Returns the typed copy, whose Parent is null, so Settings on it throws until a
			// parent is attached.
			return Clone();
		}
		/*************************
        ** NAVIGATION
        **************************/
		internal object 	GetElement(List<string> path)
		{
			// An empty path returns this object; a non-empty path throws, since there is no child
			// to descend into.
			if (path.Count == 0)
				return this;
			// path[0] is read only after the Count check, so an empty list never reaches the
			// index. Example: a path of "Foo", "Bar" throws naming "Foo".
			string child = path[0];
			// Only the first segment is named in the error; the rest of the path is not looked at.
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", child, GetType()));
		}
		/// <summary>
		/// Returns a fixed label. It does not include the element name.
		/// </summary>
		public override string 	ToString()
		{
			// Example: two instances loaded from differently named elements both return
			// "EntityManager"; ElementName is what tells them apart.
			return "EntityManager";
		}
	}
}
