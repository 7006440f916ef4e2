// The prompt settings' grid (SettingsGridElement.PromptGrid), in the
// form of the other settings elements (RaltaVioSettings.Objects.cs) with the attributes SettingsAttributes.PromptGrid
// names (a page of 10 rows, images as references to image objects).
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.RaltaVio
{
    /// <summary>
    /// Defines SettingsPromptGridElement class (Element = PromptGrid)
    /// </summary>
    public class SettingsPromptGridElement : IRaltaVioSettingsElement, GarmeLin.SELDAZO.Common.SettingInterfaces.IGridSettings
    {
        public SettingsPromptGridElement() { Initialize(); }

        public void Initialize()
        {
            m_ElementName = "<Unknown>";
            m_ActionsLayout = "";
            m_IsActionsLayoutDefault = true;
            m_CellSpacing = 0;
            m_IsCellSpacingDefault = true;
            m_CellPadding = 0;
            m_IsCellPaddingDefault = true;
            m_Page = 10;
            m_IsPageDefault = true;
            m_CustomRender = "";
            m_IsCustomRenderDefault = true;
            m_SaveGridState = false;
            m_IsSaveGridStateDefault = true;
            m_DisplayPageCount = false;
            m_IsDisplayPageCountDefault = true;
            m_Scroll = false;
            m_IsScrollDefault = true;
            m_Height = "";
            m_IsHeightDefault = true;
            m_Width = "";
            m_IsWidthDefault = true;
            m_AutomaticRefresh = false;
            m_IsAutomaticRefreshDefault = true;
            m_SearchButtonCaption = "";
            m_IsSearchButtonCaptionDefault = true;
            m_SearchButtonTooltip = "";
            m_IsSearchButtonTooltipDefault = true;
            m_SearchButtonImage = null;
            m_SearchButtonImageReference = null;
            m_SearchButtonImageName = null;
            m_IsSearchButtonImageDefault = true;
            m_FirstButtonCaption = "";
            m_IsFirstButtonCaptionDefault = true;
            m_FirstButtonTooltip = "";
            m_IsFirstButtonTooltipDefault = true;
            m_FirstButtonImage = null;
            m_FirstButtonImageReference = null;
            m_FirstButtonImageName = null;
            m_IsFirstButtonImageDefault = true;
            m_FirstButtonDisableImage = null;
            m_FirstButtonDisableImageReference = null;
            m_FirstButtonDisableImageName = null;
            m_IsFirstButtonDisableImageDefault = true;
            m_LastButtonCaption = "";
            m_IsLastButtonCaptionDefault = true;
            m_LastButtonTooltip = "";
            m_IsLastButtonTooltipDefault = true;
            m_LastButtonImage = null;
            m_LastButtonImageReference = null;
            m_LastButtonImageName = null;
            m_IsLastButtonImageDefault = true;
            m_LastButtonDisableImage = null;
            m_LastButtonDisableImageReference = null;
            m_LastButtonDisableImageName = null;
            m_IsLastButtonDisableImageDefault = true;
            m_NextButtonCaption = "";
            m_IsNextButtonCaptionDefault = true;
            m_NextButtonTooltip = "";
            m_IsNextButtonTooltipDefault = true;
            m_NextButtonImage = null;
            m_NextButtonImageReference = null;
            m_NextButtonImageName = null;
            m_IsNextButtonImageDefault = true;
            m_NextButtonDisableImage = null;
            m_NextButtonDisableImageReference = null;
            m_NextButtonDisableImageName = null;
            m_IsNextButtonDisableImageDefault = true;
            m_PreviousButtonCaption = "";
            m_IsPreviousButtonCaptionDefault = true;
            m_PreviousButtonTooltip = "";
            m_IsPreviousButtonTooltipDefault = true;
            m_PreviousButtonImage = null;
            m_PreviousButtonImageReference = null;
            m_PreviousButtonImageName = null;
            m_IsPreviousButtonImageDefault = true;
            m_PreviousButtonDisableImage = null;
            m_PreviousButtonDisableImageReference = null;
            m_PreviousButtonDisableImageName = null;
            m_IsPreviousButtonDisableImageDefault = true;
        }

        public RaltaVioSettings Settings { get { return ((IRaltaVioSettingsElement)Parent).Settings; } }

        public SettingsGridElement Parent
        {
            get { return m_Parent; }
            internal set { m_Parent = value; }
        }

        IRaltaVioSettingsElement IRaltaVioSettingsElement.Parent { get { return this.Parent; } }

        internal string ElementName { get { return m_ElementName; } }

        public string InternalPath
        {
            get { return m_InternalPath; }
            internal set { m_InternalPath = value; }
        }

        public string ActionsLayout
        {
            get { return m_ActionsLayout; }
            set { m_ActionsLayout = value; m_IsActionsLayoutDefault = false; }
        }

        public int CellSpacing
        {
            get { return m_CellSpacing; }
            set { m_CellSpacing = value; m_IsCellSpacingDefault = false; }
        }

        public int CellPadding
        {
            get { return m_CellPadding; }
            set { m_CellPadding = value; m_IsCellPaddingDefault = false; }
        }

        public int Page
        {
            get { return m_Page; }
            set { m_Page = value; m_IsPageDefault = false; }
        }

        public string CustomRender
        {
            get { return m_CustomRender; }
            set { m_CustomRender = value; m_IsCustomRenderDefault = false; }
        }

        public bool SaveGridState
        {
            get { return m_SaveGridState; }
            set { m_SaveGridState = value; m_IsSaveGridStateDefault = false; }
        }

        public bool DisplayPageCount
        {
            get { return m_DisplayPageCount; }
            set { m_DisplayPageCount = value; m_IsDisplayPageCountDefault = false; }
        }

        public bool Scroll
        {
            get { return m_Scroll; }
            set { m_Scroll = value; m_IsScrollDefault = false; }
        }

        public string Height
        {
            get { return m_Height; }
            set { m_Height = value; m_IsHeightDefault = false; }
        }

        public string Width
        {
            get { return m_Width; }
            set { m_Width = value; m_IsWidthDefault = false; }
        }

        public bool AutomaticRefresh
        {
            get { return m_AutomaticRefresh; }
            set { m_AutomaticRefresh = value; m_IsAutomaticRefreshDefault = false; }
        }

        public string SearchButtonCaption
        {
            get { return m_SearchButtonCaption; }
            set { m_SearchButtonCaption = value; m_IsSearchButtonCaptionDefault = false; }
        }

        public string SearchButtonTooltip
        {
            get { return m_SearchButtonTooltip; }
            set { m_SearchButtonTooltip = value; m_IsSearchButtonTooltipDefault = false; }
        }

        public Image SearchButtonImage
        {
            get { if (m_SearchButtonImage == null && m_SearchButtonImageReference != null) m_SearchButtonImage = (Image)m_SearchButtonImageReference.GetKBObject(this.Settings.Model); return m_SearchButtonImage; }
            set { m_SearchButtonImage = value; m_SearchButtonImageReference = (value != null ? new KBObjectReference(value) : null); m_SearchButtonImageName = (value != null ? value.Name : null); m_IsSearchButtonImageDefault = false; }
        }

        public string SearchButtonImageName
        {
            get { if (m_SearchButtonImageName == null && m_SearchButtonImageReference != null) m_SearchButtonImageName = m_SearchButtonImageReference.GetName(Settings.Model); return m_SearchButtonImageName; }
        }

        public string FirstButtonCaption
        {
            get { return m_FirstButtonCaption; }
            set { m_FirstButtonCaption = value; m_IsFirstButtonCaptionDefault = false; }
        }

        public string FirstButtonTooltip
        {
            get { return m_FirstButtonTooltip; }
            set { m_FirstButtonTooltip = value; m_IsFirstButtonTooltipDefault = false; }
        }

        public Image FirstButtonImage
        {
            get { if (m_FirstButtonImage == null && m_FirstButtonImageReference != null) m_FirstButtonImage = (Image)m_FirstButtonImageReference.GetKBObject(this.Settings.Model); return m_FirstButtonImage; }
            set { m_FirstButtonImage = value; m_FirstButtonImageReference = (value != null ? new KBObjectReference(value) : null); m_FirstButtonImageName = (value != null ? value.Name : null); m_IsFirstButtonImageDefault = false; }
        }

        public string FirstButtonImageName
        {
            get { if (m_FirstButtonImageName == null && m_FirstButtonImageReference != null) m_FirstButtonImageName = m_FirstButtonImageReference.GetName(Settings.Model); return m_FirstButtonImageName; }
        }

        public Image FirstButtonDisableImage
        {
            get { if (m_FirstButtonDisableImage == null && m_FirstButtonDisableImageReference != null) m_FirstButtonDisableImage = (Image)m_FirstButtonDisableImageReference.GetKBObject(this.Settings.Model); return m_FirstButtonDisableImage; }
            set { m_FirstButtonDisableImage = value; m_FirstButtonDisableImageReference = (value != null ? new KBObjectReference(value) : null); m_FirstButtonDisableImageName = (value != null ? value.Name : null); m_IsFirstButtonDisableImageDefault = false; }
        }

        public string FirstButtonDisableImageName
        {
            get { if (m_FirstButtonDisableImageName == null && m_FirstButtonDisableImageReference != null) m_FirstButtonDisableImageName = m_FirstButtonDisableImageReference.GetName(Settings.Model); return m_FirstButtonDisableImageName; }
        }

        public string LastButtonCaption
        {
            get { return m_LastButtonCaption; }
            set { m_LastButtonCaption = value; m_IsLastButtonCaptionDefault = false; }
        }

        public string LastButtonTooltip
        {
            get { return m_LastButtonTooltip; }
            set { m_LastButtonTooltip = value; m_IsLastButtonTooltipDefault = false; }
        }

        public Image LastButtonImage
        {
            get { if (m_LastButtonImage == null && m_LastButtonImageReference != null) m_LastButtonImage = (Image)m_LastButtonImageReference.GetKBObject(this.Settings.Model); return m_LastButtonImage; }
            set { m_LastButtonImage = value; m_LastButtonImageReference = (value != null ? new KBObjectReference(value) : null); m_LastButtonImageName = (value != null ? value.Name : null); m_IsLastButtonImageDefault = false; }
        }

        public string LastButtonImageName
        {
            get { if (m_LastButtonImageName == null && m_LastButtonImageReference != null) m_LastButtonImageName = m_LastButtonImageReference.GetName(Settings.Model); return m_LastButtonImageName; }
        }

        public Image LastButtonDisableImage
        {
            get { if (m_LastButtonDisableImage == null && m_LastButtonDisableImageReference != null) m_LastButtonDisableImage = (Image)m_LastButtonDisableImageReference.GetKBObject(this.Settings.Model); return m_LastButtonDisableImage; }
            set { m_LastButtonDisableImage = value; m_LastButtonDisableImageReference = (value != null ? new KBObjectReference(value) : null); m_LastButtonDisableImageName = (value != null ? value.Name : null); m_IsLastButtonDisableImageDefault = false; }
        }

        public string LastButtonDisableImageName
        {
            get { if (m_LastButtonDisableImageName == null && m_LastButtonDisableImageReference != null) m_LastButtonDisableImageName = m_LastButtonDisableImageReference.GetName(Settings.Model); return m_LastButtonDisableImageName; }
        }

        public string NextButtonCaption
        {
            get { return m_NextButtonCaption; }
            set { m_NextButtonCaption = value; m_IsNextButtonCaptionDefault = false; }
        }

        public string NextButtonTooltip
        {
            get { return m_NextButtonTooltip; }
            set { m_NextButtonTooltip = value; m_IsNextButtonTooltipDefault = false; }
        }

        public Image NextButtonImage
        {
            get { if (m_NextButtonImage == null && m_NextButtonImageReference != null) m_NextButtonImage = (Image)m_NextButtonImageReference.GetKBObject(this.Settings.Model); return m_NextButtonImage; }
            set { m_NextButtonImage = value; m_NextButtonImageReference = (value != null ? new KBObjectReference(value) : null); m_NextButtonImageName = (value != null ? value.Name : null); m_IsNextButtonImageDefault = false; }
        }

        public string NextButtonImageName
        {
            get { if (m_NextButtonImageName == null && m_NextButtonImageReference != null) m_NextButtonImageName = m_NextButtonImageReference.GetName(Settings.Model); return m_NextButtonImageName; }
        }

        public Image NextButtonDisableImage
        {
            get { if (m_NextButtonDisableImage == null && m_NextButtonDisableImageReference != null) m_NextButtonDisableImage = (Image)m_NextButtonDisableImageReference.GetKBObject(this.Settings.Model); return m_NextButtonDisableImage; }
            set { m_NextButtonDisableImage = value; m_NextButtonDisableImageReference = (value != null ? new KBObjectReference(value) : null); m_NextButtonDisableImageName = (value != null ? value.Name : null); m_IsNextButtonDisableImageDefault = false; }
        }

        public string NextButtonDisableImageName
        {
            get { if (m_NextButtonDisableImageName == null && m_NextButtonDisableImageReference != null) m_NextButtonDisableImageName = m_NextButtonDisableImageReference.GetName(Settings.Model); return m_NextButtonDisableImageName; }
        }

        public string PreviousButtonCaption
        {
            get { return m_PreviousButtonCaption; }
            set { m_PreviousButtonCaption = value; m_IsPreviousButtonCaptionDefault = false; }
        }

        public string PreviousButtonTooltip
        {
            get { return m_PreviousButtonTooltip; }
            set { m_PreviousButtonTooltip = value; m_IsPreviousButtonTooltipDefault = false; }
        }

        public Image PreviousButtonImage
        {
            get { if (m_PreviousButtonImage == null && m_PreviousButtonImageReference != null) m_PreviousButtonImage = (Image)m_PreviousButtonImageReference.GetKBObject(this.Settings.Model); return m_PreviousButtonImage; }
            set { m_PreviousButtonImage = value; m_PreviousButtonImageReference = (value != null ? new KBObjectReference(value) : null); m_PreviousButtonImageName = (value != null ? value.Name : null); m_IsPreviousButtonImageDefault = false; }
        }

        public string PreviousButtonImageName
        {
            get { if (m_PreviousButtonImageName == null && m_PreviousButtonImageReference != null) m_PreviousButtonImageName = m_PreviousButtonImageReference.GetName(Settings.Model); return m_PreviousButtonImageName; }
        }

        public Image PreviousButtonDisableImage
        {
            get { if (m_PreviousButtonDisableImage == null && m_PreviousButtonDisableImageReference != null) m_PreviousButtonDisableImage = (Image)m_PreviousButtonDisableImageReference.GetKBObject(this.Settings.Model); return m_PreviousButtonDisableImage; }
            set { m_PreviousButtonDisableImage = value; m_PreviousButtonDisableImageReference = (value != null ? new KBObjectReference(value) : null); m_PreviousButtonDisableImageName = (value != null ? value.Name : null); m_IsPreviousButtonDisableImageDefault = false; }
        }

        public string PreviousButtonDisableImageName
        {
            get { if (m_PreviousButtonDisableImageName == null && m_PreviousButtonDisableImageReference != null) m_PreviousButtonDisableImageName = m_PreviousButtonDisableImageReference.GetName(Settings.Model); return m_PreviousButtonDisableImageName; }
        }

        internal void LoadFrom(PatternInstanceElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            this.InternalPath = element.InternalPath;
            if (element.Type != "PromptGrid")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
                    this.GetType().FullName, "PromptGrid"));

            this.Initialize();
            m_ElementName = element.Name;

            m_ActionsLayout = element.Attributes.GetPropertyValue<string>("ActionsLayout");
            m_IsActionsLayoutDefault = element.Attributes.IsPropertyDefault("ActionsLayout");
            m_CellSpacing = element.Attributes.GetPropertyValue<int>("CellSpacing");
            m_IsCellSpacingDefault = element.Attributes.IsPropertyDefault("CellSpacing");
            m_CellPadding = element.Attributes.GetPropertyValue<int>("CellPadding");
            m_IsCellPaddingDefault = element.Attributes.IsPropertyDefault("CellPadding");
            m_Page = element.Attributes.GetPropertyValue<int>("Page");
            m_IsPageDefault = element.Attributes.IsPropertyDefault("Page");
            m_CustomRender = element.Attributes.GetPropertyValue<string>("CustomRender");
            m_IsCustomRenderDefault = element.Attributes.IsPropertyDefault("CustomRender");
            m_SaveGridState = element.Attributes.GetPropertyValue<bool>("SaveGridState");
            m_IsSaveGridStateDefault = element.Attributes.IsPropertyDefault("SaveGridState");
            m_DisplayPageCount = element.Attributes.GetPropertyValue<bool>("DisplayPageCount");
            m_IsDisplayPageCountDefault = element.Attributes.IsPropertyDefault("DisplayPageCount");
            m_Scroll = element.Attributes.GetPropertyValue<bool>("scroll");
            m_IsScrollDefault = element.Attributes.IsPropertyDefault("scroll");
            m_Height = element.Attributes.GetPropertyValue<string>("height");
            m_IsHeightDefault = element.Attributes.IsPropertyDefault("height");
            m_Width = element.Attributes.GetPropertyValue<string>("width");
            m_IsWidthDefault = element.Attributes.IsPropertyDefault("width");
            m_AutomaticRefresh = element.Attributes.GetPropertyValue<bool>("AutomaticRefresh");
            m_IsAutomaticRefreshDefault = element.Attributes.IsPropertyDefault("AutomaticRefresh");
            m_SearchButtonCaption = element.Attributes.GetPropertyValue<string>("SearchButtonCaption");
            m_IsSearchButtonCaptionDefault = element.Attributes.IsPropertyDefault("SearchButtonCaption");
            m_SearchButtonTooltip = element.Attributes.GetPropertyValue<string>("SearchButtonTooltip");
            m_IsSearchButtonTooltipDefault = element.Attributes.IsPropertyDefault("SearchButtonTooltip");
            m_SearchButtonImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("SearchButtonImageReference");
            m_IsSearchButtonImageDefault = element.Attributes.IsPropertyDefault("SearchButtonImage");
            m_FirstButtonCaption = element.Attributes.GetPropertyValue<string>("FirstButtonCaption");
            m_IsFirstButtonCaptionDefault = element.Attributes.IsPropertyDefault("FirstButtonCaption");
            m_FirstButtonTooltip = element.Attributes.GetPropertyValue<string>("FirstButtonTooltip");
            m_IsFirstButtonTooltipDefault = element.Attributes.IsPropertyDefault("FirstButtonTooltip");
            m_FirstButtonImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("FirstButtonImageReference");
            m_IsFirstButtonImageDefault = element.Attributes.IsPropertyDefault("FirstButtonImage");
            m_FirstButtonDisableImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("FirstButtonDisableImageReference");
            m_IsFirstButtonDisableImageDefault = element.Attributes.IsPropertyDefault("FirstButtonDisableImage");
            m_LastButtonCaption = element.Attributes.GetPropertyValue<string>("LastButtonCaption");
            m_IsLastButtonCaptionDefault = element.Attributes.IsPropertyDefault("LastButtonCaption");
            m_LastButtonTooltip = element.Attributes.GetPropertyValue<string>("LastButtonTooltip");
            m_IsLastButtonTooltipDefault = element.Attributes.IsPropertyDefault("LastButtonTooltip");
            m_LastButtonImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("LastButtonImageReference");
            m_IsLastButtonImageDefault = element.Attributes.IsPropertyDefault("LastButtonImage");
            m_LastButtonDisableImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("LastButtonDisableImageReference");
            m_IsLastButtonDisableImageDefault = element.Attributes.IsPropertyDefault("LastButtonDisableImage");
            m_NextButtonCaption = element.Attributes.GetPropertyValue<string>("NextButtonCaption");
            m_IsNextButtonCaptionDefault = element.Attributes.IsPropertyDefault("NextButtonCaption");
            m_NextButtonTooltip = element.Attributes.GetPropertyValue<string>("NextButtonTooltip");
            m_IsNextButtonTooltipDefault = element.Attributes.IsPropertyDefault("NextButtonTooltip");
            m_NextButtonImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("NextButtonImageReference");
            m_IsNextButtonImageDefault = element.Attributes.IsPropertyDefault("NextButtonImage");
            m_NextButtonDisableImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("NextButtonDisableImageReference");
            m_IsNextButtonDisableImageDefault = element.Attributes.IsPropertyDefault("NextButtonDisableImage");
            m_PreviousButtonCaption = element.Attributes.GetPropertyValue<string>("PreviousButtonCaption");
            m_IsPreviousButtonCaptionDefault = element.Attributes.IsPropertyDefault("PreviousButtonCaption");
            m_PreviousButtonTooltip = element.Attributes.GetPropertyValue<string>("PreviousButtonTooltip");
            m_IsPreviousButtonTooltipDefault = element.Attributes.IsPropertyDefault("PreviousButtonTooltip");
            m_PreviousButtonImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("PreviousButtonImageReference");
            m_IsPreviousButtonImageDefault = element.Attributes.IsPropertyDefault("PreviousButtonImage");
            m_PreviousButtonDisableImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("PreviousButtonDisableImageReference");
            m_IsPreviousButtonDisableImageDefault = element.Attributes.IsPropertyDefault("PreviousButtonDisableImage");
        }

        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "PromptGrid")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
                    this.GetType().FullName, "PromptGrid"));

            element.Initialize();
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
            SaveAttribute(element, "ActionsLayout", m_ActionsLayout, m_IsActionsLayoutDefault);
            SaveAttribute(element, "CellSpacing", m_CellSpacing, m_IsCellSpacingDefault);
            SaveAttribute(element, "CellPadding", m_CellPadding, m_IsCellPaddingDefault);
            SaveAttribute(element, "Page", m_Page, m_IsPageDefault);
            SaveAttribute(element, "CustomRender", m_CustomRender, m_IsCustomRenderDefault);
            SaveAttribute(element, "SaveGridState", m_SaveGridState, m_IsSaveGridStateDefault);
            SaveAttribute(element, "DisplayPageCount", m_DisplayPageCount, m_IsDisplayPageCountDefault);
            SaveAttribute(element, "scroll", m_Scroll, m_IsScrollDefault);
            SaveAttribute(element, "height", m_Height, m_IsHeightDefault);
            SaveAttribute(element, "width", m_Width, m_IsWidthDefault);
            SaveAttribute(element, "AutomaticRefresh", m_AutomaticRefresh, m_IsAutomaticRefreshDefault);
            SaveAttribute(element, "SearchButtonCaption", m_SearchButtonCaption, m_IsSearchButtonCaptionDefault);
            SaveAttribute(element, "SearchButtonTooltip", m_SearchButtonTooltip, m_IsSearchButtonTooltipDefault);
            SaveAttribute(element, "SearchButtonImageReference", m_SearchButtonImageReference, m_IsSearchButtonImageDefault);
            SaveAttribute(element, "FirstButtonCaption", m_FirstButtonCaption, m_IsFirstButtonCaptionDefault);
            SaveAttribute(element, "FirstButtonTooltip", m_FirstButtonTooltip, m_IsFirstButtonTooltipDefault);
            SaveAttribute(element, "FirstButtonImageReference", m_FirstButtonImageReference, m_IsFirstButtonImageDefault);
            SaveAttribute(element, "FirstButtonDisableImageReference", m_FirstButtonDisableImageReference, m_IsFirstButtonDisableImageDefault);
            SaveAttribute(element, "LastButtonCaption", m_LastButtonCaption, m_IsLastButtonCaptionDefault);
            SaveAttribute(element, "LastButtonTooltip", m_LastButtonTooltip, m_IsLastButtonTooltipDefault);
            SaveAttribute(element, "LastButtonImageReference", m_LastButtonImageReference, m_IsLastButtonImageDefault);
            SaveAttribute(element, "LastButtonDisableImageReference", m_LastButtonDisableImageReference, m_IsLastButtonDisableImageDefault);
            SaveAttribute(element, "NextButtonCaption", m_NextButtonCaption, m_IsNextButtonCaptionDefault);
            SaveAttribute(element, "NextButtonTooltip", m_NextButtonTooltip, m_IsNextButtonTooltipDefault);
            SaveAttribute(element, "NextButtonImageReference", m_NextButtonImageReference, m_IsNextButtonImageDefault);
            SaveAttribute(element, "NextButtonDisableImageReference", m_NextButtonDisableImageReference, m_IsNextButtonDisableImageDefault);
            SaveAttribute(element, "PreviousButtonCaption", m_PreviousButtonCaption, m_IsPreviousButtonCaptionDefault);
            SaveAttribute(element, "PreviousButtonTooltip", m_PreviousButtonTooltip, m_IsPreviousButtonTooltipDefault);
            SaveAttribute(element, "PreviousButtonImageReference", m_PreviousButtonImageReference, m_IsPreviousButtonImageDefault);
            SaveAttribute(element, "PreviousButtonDisableImageReference", m_PreviousButtonDisableImageReference, m_IsPreviousButtonDisableImageDefault);
            this.InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if (!isAttDefault && attValue != null)
                element.Attributes.SilentSetPropertyValue(attName, attValue);
        }

        public SettingsPromptGridElement Clone()
        {
            SettingsPromptGridElement cloned = new SettingsPromptGridElement();
            if (!m_IsActionsLayoutDefault) cloned.ActionsLayout = this.ActionsLayout;
            if (!m_IsCellSpacingDefault) cloned.CellSpacing = this.CellSpacing;
            if (!m_IsCellPaddingDefault) cloned.CellPadding = this.CellPadding;
            if (!m_IsPageDefault) cloned.Page = this.Page;
            if (!m_IsCustomRenderDefault) cloned.CustomRender = this.CustomRender;
            if (!m_IsSaveGridStateDefault) cloned.SaveGridState = this.SaveGridState;
            if (!m_IsDisplayPageCountDefault) cloned.DisplayPageCount = this.DisplayPageCount;
            if (!m_IsScrollDefault) cloned.Scroll = this.Scroll;
            if (!m_IsHeightDefault) cloned.Height = this.Height;
            if (!m_IsWidthDefault) cloned.Width = this.Width;
            if (!m_IsAutomaticRefreshDefault) cloned.AutomaticRefresh = this.AutomaticRefresh;
            if (!m_IsSearchButtonCaptionDefault) cloned.SearchButtonCaption = this.SearchButtonCaption;
            if (!m_IsSearchButtonTooltipDefault) cloned.SearchButtonTooltip = this.SearchButtonTooltip;
            if (!m_IsSearchButtonImageDefault) cloned.SearchButtonImage = this.SearchButtonImage;
            if (!m_IsFirstButtonCaptionDefault) cloned.FirstButtonCaption = this.FirstButtonCaption;
            if (!m_IsFirstButtonTooltipDefault) cloned.FirstButtonTooltip = this.FirstButtonTooltip;
            if (!m_IsFirstButtonImageDefault) cloned.FirstButtonImage = this.FirstButtonImage;
            if (!m_IsFirstButtonDisableImageDefault) cloned.FirstButtonDisableImage = this.FirstButtonDisableImage;
            if (!m_IsLastButtonCaptionDefault) cloned.LastButtonCaption = this.LastButtonCaption;
            if (!m_IsLastButtonTooltipDefault) cloned.LastButtonTooltip = this.LastButtonTooltip;
            if (!m_IsLastButtonImageDefault) cloned.LastButtonImage = this.LastButtonImage;
            if (!m_IsLastButtonDisableImageDefault) cloned.LastButtonDisableImage = this.LastButtonDisableImage;
            if (!m_IsNextButtonCaptionDefault) cloned.NextButtonCaption = this.NextButtonCaption;
            if (!m_IsNextButtonTooltipDefault) cloned.NextButtonTooltip = this.NextButtonTooltip;
            if (!m_IsNextButtonImageDefault) cloned.NextButtonImage = this.NextButtonImage;
            if (!m_IsNextButtonDisableImageDefault) cloned.NextButtonDisableImage = this.NextButtonDisableImage;
            if (!m_IsPreviousButtonCaptionDefault) cloned.PreviousButtonCaption = this.PreviousButtonCaption;
            if (!m_IsPreviousButtonTooltipDefault) cloned.PreviousButtonTooltip = this.PreviousButtonTooltip;
            if (!m_IsPreviousButtonImageDefault) cloned.PreviousButtonImage = this.PreviousButtonImage;
            if (!m_IsPreviousButtonDisableImageDefault) cloned.PreviousButtonDisableImage = this.PreviousButtonDisableImage;
            return cloned;
        }

        IRaltaVioSettingsElement IRaltaVioSettingsElement.Clone() { return this.Clone(); }

        internal object GetElement(List<string> path)
        {
            if (path.Count == 0)
                return this;
            throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", path[0], this.GetType()));
        }

        public override string ToString()
        {
            return "PromptGrid";
        }

        private string m_ActionsLayout;
        private bool m_IsActionsLayoutDefault;
        private int m_CellSpacing;
        private bool m_IsCellSpacingDefault;
        private int m_CellPadding;
        private bool m_IsCellPaddingDefault;
        private int m_Page;
        private bool m_IsPageDefault;
        private string m_CustomRender;
        private bool m_IsCustomRenderDefault;
        private bool m_SaveGridState;
        private bool m_IsSaveGridStateDefault;
        private bool m_DisplayPageCount;
        private bool m_IsDisplayPageCountDefault;
        private bool m_Scroll;
        private bool m_IsScrollDefault;
        private string m_Height;
        private bool m_IsHeightDefault;
        private string m_Width;
        private bool m_IsWidthDefault;
        private bool m_AutomaticRefresh;
        private bool m_IsAutomaticRefreshDefault;
        private string m_SearchButtonCaption;
        private bool m_IsSearchButtonCaptionDefault;
        private string m_SearchButtonTooltip;
        private bool m_IsSearchButtonTooltipDefault;
        private Image m_SearchButtonImage;
        private KBObjectReference m_SearchButtonImageReference;
        private string m_SearchButtonImageName;
        private bool m_IsSearchButtonImageDefault;
        private string m_FirstButtonCaption;
        private bool m_IsFirstButtonCaptionDefault;
        private string m_FirstButtonTooltip;
        private bool m_IsFirstButtonTooltipDefault;
        private Image m_FirstButtonImage;
        private KBObjectReference m_FirstButtonImageReference;
        private string m_FirstButtonImageName;
        private bool m_IsFirstButtonImageDefault;
        private Image m_FirstButtonDisableImage;
        private KBObjectReference m_FirstButtonDisableImageReference;
        private string m_FirstButtonDisableImageName;
        private bool m_IsFirstButtonDisableImageDefault;
        private string m_LastButtonCaption;
        private bool m_IsLastButtonCaptionDefault;
        private string m_LastButtonTooltip;
        private bool m_IsLastButtonTooltipDefault;
        private Image m_LastButtonImage;
        private KBObjectReference m_LastButtonImageReference;
        private string m_LastButtonImageName;
        private bool m_IsLastButtonImageDefault;
        private Image m_LastButtonDisableImage;
        private KBObjectReference m_LastButtonDisableImageReference;
        private string m_LastButtonDisableImageName;
        private bool m_IsLastButtonDisableImageDefault;
        private string m_NextButtonCaption;
        private bool m_IsNextButtonCaptionDefault;
        private string m_NextButtonTooltip;
        private bool m_IsNextButtonTooltipDefault;
        private Image m_NextButtonImage;
        private KBObjectReference m_NextButtonImageReference;
        private string m_NextButtonImageName;
        private bool m_IsNextButtonImageDefault;
        private Image m_NextButtonDisableImage;
        private KBObjectReference m_NextButtonDisableImageReference;
        private string m_NextButtonDisableImageName;
        private bool m_IsNextButtonDisableImageDefault;
        private string m_PreviousButtonCaption;
        private bool m_IsPreviousButtonCaptionDefault;
        private string m_PreviousButtonTooltip;
        private bool m_IsPreviousButtonTooltipDefault;
        private Image m_PreviousButtonImage;
        private KBObjectReference m_PreviousButtonImageReference;
        private string m_PreviousButtonImageName;
        private bool m_IsPreviousButtonImageDefault;
        private Image m_PreviousButtonDisableImage;
        private KBObjectReference m_PreviousButtonDisableImageReference;
        private string m_PreviousButtonDisableImageName;
        private bool m_IsPreviousButtonDisableImageDefault;
        private SettingsGridElement m_Parent;
        protected string m_ElementName;
        private string m_InternalPath;
    }
}
