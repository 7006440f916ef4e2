/*
 * Holds the label and caption settings of a "Labels" element, each stored as a value paired with a
 * flag that says whether it still holds its default. The constructor and Initialize fill in
 * built-in values with every flag true, and each public setter stores the new value and clears its
 * flag. LoadFrom copies values and flags from a PatternInstanceElement's attributes, and SaveTo
 * writes back only the values whose flag is false. Parent links the object into a GarroTixSettings
 * tree, and Settings is resolved through that link. GetElement ends path lookups here, because
 * this element has no children.
 */
using System;
using System.Collections.Generic;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using GarmeLin.SELDAZO.Common.SettingInterfaces;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Implements both the settings-element contract used for tree navigation and cloning, and
	/// IPaginationLabelsSettings, which the Page, Of and other label properties serve.
	/// </summary>
	public class SettingsLabelsElement : IGarroTixSettingsElement, IPaginationLabelsSettings
	{
		/// <summary>
		/// Set to a placeholder by Initialize and replaced by the element's name in LoadFrom; only
		/// the internal ElementName getter exposes it.
		/// </summary>
		protected string m_ElementName;

		/// <summary>
		/// Each setting below is a value field followed by an Is...Default flag; the flag decides
		/// whether SaveTo persists the value, so any new setting needs both fields plus matching
		/// lines in Initialize, the setter, LoadFrom, SaveTo and Clone.
		/// </summary>
		private string m_TitleWithFixedData;
		private Boolean m_IsTitleWithFixedDataDefault;
		private string m_FixedDataListItem;
		private Boolean m_IsFixedDataListItemDefault;
		private string m_GeneralTab;
		private Boolean m_IsGeneralTabDefault;
		private string m_ButtonConfirm;
		private Boolean m_IsButtonConfirmDefault;
		private string m_ButtonCheck;
		private Boolean m_IsButtonCheckDefault;
		private string m_ButtonCancel;
		private Boolean m_IsButtonCancelDefault;
		private string m_ButtonUpdate;
		private Boolean m_IsButtonUpdateDefault;
		private string m_ButtonDelete;
		private Boolean m_IsButtonDeleteDefault;
		private string m_ButtonConfirmTooltip;
		private Boolean m_IsButtonConfirmTooltipDefault;
		private string m_ButtonCheckTooltip;
		private Boolean m_IsButtonCheckTooltipDefault;
		private string m_ButtonCancelTooltip;
		private Boolean m_IsButtonCancelTooltipDefault;
		private string m_ButtonUpdateTooltip;
		private Boolean m_IsButtonUpdateTooltipDefault;
		private string m_ButtonDeleteTooltip;
		private Boolean m_IsButtonDeleteTooltipDefault;
		/// <summary>
		/// The only non-string setting; because SaveAttribute receives it boxed, its value is never
		/// null, so only its default flag decides whether it is written.
		/// </summary>
		private bool m_UseDeprecatedTranslationScheme;
		private Boolean m_IsUseDeprecatedTranslationSchemeDefault;
		private string m_Page;
		private Boolean m_IsPageDefault;
		private string m_Of;
		private Boolean m_IsOfDefault;
		private string m_Filters;
		private Boolean m_IsFiltersDefault;
		private string m_HistoryComponentDescription;
		private Boolean m_IsHistoryComponentDescriptionDefault;
		private string m_BackToWorkWithCaption;
		private Boolean m_IsBackToWorkWithCaptionDefault;

		/// <summary>
		/// Runs Initialize so a new instance starts with every built-in value and every default
		/// flag set to true.
		/// </summary>
		public SettingsLabelsElement()
		{
			this.Initialize();
		}

		/// <summary>
		/// Public, so callers can reset an existing instance; it overwrites every setting and sets
		/// all flags back to true, discarding any value assigned through the setters.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";

			m_TitleWithFixedData = "K2BT_TitleWithFixedData";
			m_IsTitleWithFixedDataDefault = true;
			m_FixedDataListItem = "K2BT_FixedDataListItem";
			m_IsFixedDataListItemDefault = true;
			m_GeneralTab = "K2BT_General";
			m_IsGeneralTabDefault = true;
			m_ButtonConfirm = "GX_BtnEnter";
			m_IsButtonConfirmDefault = true;
			m_ButtonCheck = "GX_BtnCheck";
			m_IsButtonCheckDefault = true;
			m_ButtonCancel = "GX_BtnCancel";
			m_IsButtonCancelDefault = true;
			m_ButtonUpdate = "GXM_captionupdate";
			m_IsButtonUpdateDefault = true;
			m_ButtonDelete = "GX_BtnDelete";
			m_IsButtonDeleteDefault = true;
			// The tooltip defaults reuse the same strings as the matching button captions, but
			// each tooltip keeps its own field and flag, so they can be changed independently.
			m_ButtonConfirmTooltip = "GX_BtnEnter";
			m_IsButtonConfirmTooltipDefault = true;
			m_ButtonCheckTooltip = "GX_BtnCheck";
			m_IsButtonCheckTooltipDefault = true;
			m_ButtonCancelTooltip = "GX_BtnCancel";
			m_IsButtonCancelTooltipDefault = true;
			m_ButtonUpdateTooltip = "GXM_captionupdate";
			m_IsButtonUpdateTooltipDefault = true;
			m_ButtonDeleteTooltip = "GX_BtnDelete";
			m_IsButtonDeleteTooltipDefault = true;
			m_UseDeprecatedTranslationScheme = false;
			m_IsUseDeprecatedTranslationSchemeDefault = true;
			m_Page = "K2BT_Page";
			m_IsPageDefault = true;
			m_Of = "K2BT_Of";
			m_IsOfDefault = true;
			m_Filters = "K2BT_Filters";
			m_IsFiltersDefault = true;
			m_HistoryComponentDescription = "K2BT_EntityInstanceHistory";
			m_IsHistoryComponentDescriptionDefault = true;
			m_BackToWorkWithCaption = "K2BT_BackToWorkWithCaption";
			m_IsBackToWorkWithCaptionDefault = true;
		}
		/// <summary>
		/// Delegates to the parent through the IGarroTixSettingsElement view of GarroTixSettings;
		/// with no Parent assigned this getter throws a NullReferenceException.
		/// </summary>
		public GarroTixSettings Settings
		{
			get 
			{
				return ((IGarroTixSettingsElement)Parent).Settings; 
			}
		}


		/// <summary>
		/// Assigned only through the internal setter of Parent, so code outside the assembly cannot
		/// re-parent the element.
		/// </summary>
		private GarroTixSettings m_Parent;

		public GarroTixSettings Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		/// <summary>
		/// Explicit implementation that exposes the same m_Parent as the interface type, letting
		/// generic tree code walk upward without knowing the concrete class.
		/// </summary>
		IGarroTixSettingsElement IGarroTixSettingsElement.Parent
		{
			get { return this.Parent; }
		}

		internal string ElementName
		{
			get { return m_ElementName; }
		}
		/// <summary>
		/// Every setter follows one pattern: store the value and clear the default flag. Assigning
		/// the default string itself still counts as a change, so SaveTo will then write it.
		/// </summary>
		public string TitleWithFixedData
		{
			get { return m_TitleWithFixedData; }
			set
			{
				m_TitleWithFixedData = value;
				m_IsTitleWithFixedDataDefault = false;
			}
		}
		public string FixedDataListItem
		{
			get { return m_FixedDataListItem; }
			set
			{
				m_FixedDataListItem = value;
				m_IsFixedDataListItemDefault = false;
			}
		}
		public string GeneralTab
		{
			get { return m_GeneralTab; }
			set
			{
				m_GeneralTab = value;
				m_IsGeneralTabDefault = false;
			}
		}
		public string ButtonConfirm
		{
			get { return m_ButtonConfirm; }
			set
			{
				m_ButtonConfirm = value;
				m_IsButtonConfirmDefault = false;
			}
		}
		public string ButtonCheck
		{
			get { return m_ButtonCheck; }
			set
			{
				m_ButtonCheck = value;
				m_IsButtonCheckDefault = false;
			}
		}
		public string ButtonCancel
		{
			get { return m_ButtonCancel; }
			set
			{
				m_ButtonCancel = value;
				m_IsButtonCancelDefault = false;
			}
		}
		public string ButtonUpdate
		{
			get { return m_ButtonUpdate; }
			set
			{
				m_ButtonUpdate = value;
				m_IsButtonUpdateDefault = false;
			}
		}
		public string ButtonDelete
		{
			get { return m_ButtonDelete; }
			set
			{
				m_ButtonDelete = value;
				m_IsButtonDeleteDefault = false;
			}
		}
		public string ButtonConfirmTooltip
		{
			get { return m_ButtonConfirmTooltip; }
			set
			{
				m_ButtonConfirmTooltip = value;
				m_IsButtonConfirmTooltipDefault = false;
			}
		}
		public string ButtonCheckTooltip
		{
			get { return m_ButtonCheckTooltip; }
			set
			{
				m_ButtonCheckTooltip = value;
				m_IsButtonCheckTooltipDefault = false;
			}
		}
		public string ButtonCancelTooltip
		{
			get { return m_ButtonCancelTooltip; }
			set
			{
				m_ButtonCancelTooltip = value;
				m_IsButtonCancelTooltipDefault = false;
			}
		}
		public string ButtonUpdateTooltip
		{
			get { return m_ButtonUpdateTooltip; }
			set
			{
				m_ButtonUpdateTooltip = value;
				m_IsButtonUpdateTooltipDefault = false;
			}
		}
		public string ButtonDeleteTooltip
		{
			get { return m_ButtonDeleteTooltip; }
			set
			{
				m_ButtonDeleteTooltip = value;
				m_IsButtonDeleteTooltipDefault = false;
			}
		}
		public bool UseDeprecatedTranslationScheme
		{
			get { return m_UseDeprecatedTranslationScheme; }
			set
			{
				m_UseDeprecatedTranslationScheme = value;
				m_IsUseDeprecatedTranslationSchemeDefault = false;
			}
		}
		public string Page
		{
			get { return m_Page; }
			set
			{
				m_Page = value;
				m_IsPageDefault = false;
			}
		}
		public string Of
		{
			get { return m_Of; }
			set
			{
				m_Of = value;
				m_IsOfDefault = false;
			}
		}
		public string Filters
		{
			get { return m_Filters; }
			set
			{
				m_Filters = value;
				m_IsFiltersDefault = false;
			}
		}
		public string HistoryComponentDescription
		{
			get { return m_HistoryComponentDescription; }
			set
			{
				m_HistoryComponentDescription = value;
				m_IsHistoryComponentDescriptionDefault = false;
			}
		}
		public string BackToWorkWithCaption
		{
			get { return m_BackToWorkWithCaption; }
			set
			{
				m_BackToWorkWithCaption = value;
				m_IsBackToWorkWithCaptionDefault = false;
			}
		}

		/// <summary>
		/// Mirrors the path of the pattern element last loaded from or saved to, and is refreshed
		/// by both LoadFrom and SaveTo.
		/// </summary>
		private string m_InternalPath;
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		/// <summary>
		/// Reads every setting from the element's attributes. The element's type must be "Labels";
		/// any other type raises PatternInstanceException before a field changes.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			this.InternalPath = element.InternalPath;
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "Labels")
			{
				throw new PatternInstanceException(
					String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'"
					, this.GetType().FullName, "Labels"));
			}
			// Resets everything first; each field is then overwritten from the attributes, and
			// each default flag comes from IsPropertyDefault rather than from whether the value
			// differs.
			this.Initialize();
			m_ElementName = element.Name;

			m_TitleWithFixedData = element.Attributes.GetPropertyValue<string>("TitleWithFixedData");
			m_IsTitleWithFixedDataDefault = element.Attributes.IsPropertyDefault("TitleWithFixedData");
			m_FixedDataListItem = element.Attributes.GetPropertyValue<string>("FixedDataListItem");
			m_IsFixedDataListItemDefault = element.Attributes.IsPropertyDefault("FixedDataListItem");
			m_GeneralTab = element.Attributes.GetPropertyValue<string>("GeneralTab");
			m_IsGeneralTabDefault = element.Attributes.IsPropertyDefault("GeneralTab");
			m_ButtonConfirm = element.Attributes.GetPropertyValue<string>("ButtonConfirm");
			m_IsButtonConfirmDefault = element.Attributes.IsPropertyDefault("ButtonConfirm");
			m_ButtonCheck = element.Attributes.GetPropertyValue<string>("ButtonCheck");
			m_IsButtonCheckDefault = element.Attributes.IsPropertyDefault("ButtonCheck");
			m_ButtonCancel = element.Attributes.GetPropertyValue<string>("ButtonCancel");
			m_IsButtonCancelDefault = element.Attributes.IsPropertyDefault("ButtonCancel");
			m_ButtonUpdate = element.Attributes.GetPropertyValue<string>("ButtonUpdate");
			m_IsButtonUpdateDefault = element.Attributes.IsPropertyDefault("ButtonUpdate");
			m_ButtonDelete = element.Attributes.GetPropertyValue<string>("ButtonDelete");
			m_IsButtonDeleteDefault = element.Attributes.IsPropertyDefault("ButtonDelete");
			m_ButtonConfirmTooltip = element.Attributes.GetPropertyValue<string>("ButtonConfirmTooltip");
			m_IsButtonConfirmTooltipDefault = element.Attributes.IsPropertyDefault("ButtonConfirmTooltip");
			m_ButtonCheckTooltip = element.Attributes.GetPropertyValue<string>("ButtonCheckTooltip");
			m_IsButtonCheckTooltipDefault = element.Attributes.IsPropertyDefault("ButtonCheckTooltip");
			m_ButtonCancelTooltip = element.Attributes.GetPropertyValue<string>("ButtonCancelTooltip");
			m_IsButtonCancelTooltipDefault = element.Attributes.IsPropertyDefault("ButtonCancelTooltip");
			m_ButtonUpdateTooltip = element.Attributes.GetPropertyValue<string>("ButtonUpdateTooltip");
			m_IsButtonUpdateTooltipDefault = element.Attributes.IsPropertyDefault("ButtonUpdateTooltip");
			m_ButtonDeleteTooltip = element.Attributes.GetPropertyValue<string>("ButtonDeleteTooltip");
			m_IsButtonDeleteTooltipDefault = element.Attributes.IsPropertyDefault("ButtonDeleteTooltip");
			// Read with GetPropertyValue<bool>, unlike the string settings, so the attribute's
			// type must match the field's.
			m_UseDeprecatedTranslationScheme = element.Attributes.GetPropertyValue<bool>("UseDeprecatedTranslationScheme");
			m_IsUseDeprecatedTranslationSchemeDefault = element.Attributes.IsPropertyDefault("UseDeprecatedTranslationScheme");
			m_Page = element.Attributes.GetPropertyValue<string>("Page");
			m_IsPageDefault = element.Attributes.IsPropertyDefault("Page");
			m_Of = element.Attributes.GetPropertyValue<string>("Of");
			m_IsOfDefault = element.Attributes.IsPropertyDefault("Of");
			m_Filters = element.Attributes.GetPropertyValue<string>("Filters");
			m_IsFiltersDefault = element.Attributes.IsPropertyDefault("Filters");
			m_HistoryComponentDescription = element.Attributes.GetPropertyValue<string>("HistoryComponentDescription");
			m_IsHistoryComponentDescriptionDefault = element.Attributes.IsPropertyDefault("HistoryComponentDescription");
			m_BackToWorkWithCaption = element.Attributes.GetPropertyValue<string>("BackToWorkWithCaption");
			m_IsBackToWorkWithCaptionDefault = element.Attributes.IsPropertyDefault("BackToWorkWithCaption");

		}

		/// <summary>
		/// Writes the settings into the element. It checks for null and for a "Labels" type, then
		/// reinitializes the element, so attributes not rewritten below keep whatever state
		/// element.Initialize() leaves them in.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "Labels")
			{
				throw new PatternInstanceException(
					String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'"
					, this.GetType().FullName, "Labels"));
			}

			element.Initialize();

			// The serializing marker is set before the attribute writes and cleared after them, so
			// it surrounds every SaveAttribute call; all writes here use the Silent variants.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			// For example, a freshly constructed instance has every flag true, so none of these
			// calls writes anything; after setting Page = "X", only the Page attribute is written.
			SaveAttribute(element, "TitleWithFixedData", m_TitleWithFixedData, m_IsTitleWithFixedDataDefault);
			SaveAttribute(element, "FixedDataListItem", m_FixedDataListItem, m_IsFixedDataListItemDefault);
			SaveAttribute(element, "GeneralTab", m_GeneralTab, m_IsGeneralTabDefault);
			SaveAttribute(element, "ButtonConfirm", m_ButtonConfirm, m_IsButtonConfirmDefault);
			SaveAttribute(element, "ButtonCheck", m_ButtonCheck, m_IsButtonCheckDefault);
			SaveAttribute(element, "ButtonCancel", m_ButtonCancel, m_IsButtonCancelDefault);
			SaveAttribute(element, "ButtonUpdate", m_ButtonUpdate, m_IsButtonUpdateDefault);
			SaveAttribute(element, "ButtonDelete", m_ButtonDelete, m_IsButtonDeleteDefault);
			SaveAttribute(element, "ButtonConfirmTooltip", m_ButtonConfirmTooltip, m_IsButtonConfirmTooltipDefault);
			SaveAttribute(element, "ButtonCheckTooltip", m_ButtonCheckTooltip, m_IsButtonCheckTooltipDefault);
			SaveAttribute(element, "ButtonCancelTooltip", m_ButtonCancelTooltip, m_IsButtonCancelTooltipDefault);
			SaveAttribute(element, "ButtonUpdateTooltip", m_ButtonUpdateTooltip, m_IsButtonUpdateTooltipDefault);
			SaveAttribute(element, "ButtonDeleteTooltip", m_ButtonDeleteTooltip, m_IsButtonDeleteTooltipDefault);
			SaveAttribute(element, "UseDeprecatedTranslationScheme", m_UseDeprecatedTranslationScheme, m_IsUseDeprecatedTranslationSchemeDefault);
			SaveAttribute(element, "Page", m_Page, m_IsPageDefault);
			SaveAttribute(element, "Of", m_Of, m_IsOfDefault);
			SaveAttribute(element, "Filters", m_Filters, m_IsFiltersDefault);
			SaveAttribute(element, "HistoryComponentDescription", m_HistoryComponentDescription, m_IsHistoryComponentDescriptionDefault);
			SaveAttribute(element, "BackToWorkWithCaption", m_BackToWorkWithCaption, m_IsBackToWorkWithCaptionDefault);

			// Captured after the writes so InternalPath matches the element this object was just
			// saved into.
			this.InternalPath = element.InternalPath;

			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");

		}

		/// <summary>
		/// Writes one attribute only when its value was changed from the default and is non-null; a
		/// setting explicitly set to null is therefore skipped, like a default one.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, String attName, Object attValue, Boolean isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		/// <summary>
		/// Copies the nineteen settings through the public setters, so every default flag in the
		/// copy ends up false and SaveTo on the copy writes every non-null value. Parent,
		/// ElementName and InternalPath stay as the constructor leaves them.
		/// </summary>
		public SettingsLabelsElement Clone()
		{
			SettingsLabelsElement result = new SettingsLabelsElement
			{
				TitleWithFixedData = this.TitleWithFixedData,
				FixedDataListItem = this.FixedDataListItem,
				GeneralTab = this.GeneralTab,
				ButtonConfirm = this.ButtonConfirm,
				ButtonCheck = this.ButtonCheck,
				ButtonCancel = this.ButtonCancel,
				ButtonUpdate = this.ButtonUpdate,
				ButtonDelete = this.ButtonDelete,
				ButtonConfirmTooltip = this.ButtonConfirmTooltip,
				ButtonCheckTooltip = this.ButtonCheckTooltip,
				ButtonCancelTooltip = this.ButtonCancelTooltip,
				ButtonUpdateTooltip = this.ButtonUpdateTooltip,
				ButtonDeleteTooltip = this.ButtonDeleteTooltip,
				UseDeprecatedTranslationScheme = this.UseDeprecatedTranslationScheme,
				Page = this.Page,
				Of = this.Of,
				Filters = this.Filters,
				HistoryComponentDescription = this.HistoryComponentDescription,
				BackToWorkWithCaption = this.BackToWorkWithCaption
			};
			return result;
		}

		/// <summary>
		/// Explicit interface version that returns the typed Clone result, so both call paths
		/// produce the same copy.
		/// </summary>
		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Resolves the remainder of a navigation path. An empty list means this element is the
		/// target; any other list throws at its first key, because this element has no children.
		/// For example, ["Foo"] raises "Child 'Foo' not found in
		/// 'GarmeLin.GarroTix.SettingsLabelsElement'."
		/// </summary>
		internal Object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			string curKey = path[0];
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", curKey, this.GetType()));
		}

		/// <summary>
		/// Returns a fixed label that matches the element type checked in LoadFrom and SaveTo, not
		/// the loaded ElementName.
		/// </summary>
		public override string ToString()
		{
			return "Labels";
		}
	}
}
