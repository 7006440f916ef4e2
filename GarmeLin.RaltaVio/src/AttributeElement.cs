/*
 * Models one attribute entry of a pattern instance: a referenced knowledge-base attribute with
 * display, layout and grid settings, plus optional link, pop-over and control-info children. Each
 * setting is kept as a value field paired with a default flag that starts true and turns false
 * once a setter assigns it, or as LoadFrom reads it from the store. SaveTo writes only settings
 * whose flag is false and whose value is non-null. LoadFrom first resets everything through
 * Initialize, then reads each value and flag and rebuilds the children by name. The parent link
 * supplies the instance and model used to resolve the attribute reference lazily, and the many
 * overrides hand these settings to the shared CommonAttribute logic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Framework;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Types;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using GarmeLin.SELDAZO.Common;
using System.Globalization;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Resolvers;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.RaltaVio
{
    /// <summary>
    /// Implements both the RaltaVio and the IK2B element interfaces. Several members therefore
    /// exist twice: once as a public member and once as an explicit interface member that forwards
    /// to it.
    /// </summary>
    public class AttributeElement : CommonAttribute,  IRaltaVioInstanceElement, IK2BInstanceElement
    {
        /// <summary>
        /// Name of the pattern element this was loaded from. It stays "&lt;Unknown&gt;" for
        /// elements built in code, since only LoadFrom overwrites it.
        /// </summary>
        protected string m_ElementName;

        // Main properties
        Artech.Genexus.Common.Objects.Attribute m_Attribute;
        /// <summary>
        /// The attribute is held two ways: m_Attribute caches the resolved object and
        /// m_AttributeReference is what gets saved. LoadFrom fills only the reference, so the
        /// object is resolved on the first read of Attribute.
        /// </summary>
        Artech.Architecture.Common.Objects.KBObjectReference m_AttributeReference;
            /// <summary>
            /// Each setting has a companion Is...Default flag. True means the value came from
            /// Initialize or was reported default by the loaded element, and SaveAttribute then
            /// skips it. Every public setter turns the flag false.
            /// </summary>
            bool m_IsAttributeDefault;

        string m_Description;
            bool m_IsDescriptionDefault;

        bool m_Visible;
            bool m_IsVisibleDefault;

        string m_Tooltip;
            bool m_IsTooltipDefault;

        string m_LeftText;
            bool m_IsLeftTextDefault;

        string m_RightText;
            bool m_IsRightTextDefault;

        string m_ContextualHelpValue;
            bool m_IsContextualHelpValueDefault;

        string m_Format;
            bool m_IsFormatDefault;

        string m_AlternateText;
            bool m_IsAlternateTextDefault;

        string m_HorizontalAlignment;
            bool m_IsHorizontalAlignmentDefault;

        bool m_Autolink;
            bool m_IsAutolinkDefault;

        bool m_AutomaticSummaryPopOver;
            bool m_IsAutomaticSummaryPopOverDefault;

        bool m_SelectedKey;
            bool m_IsSelectedKeyDefault;

        bool m_DatePicker;
            bool m_IsDatePickerDefault;

        bool m_DisplayFlat;
            bool m_IsDisplayFlatDefault;

        bool m_ReturnOnClick;
            bool m_IsReturnOnClickDefault;

        bool m_AllowRuntimeColumnSelection;
            bool m_IsAllowRuntimeColumnSelectionDefault;

        bool m_SelectedByDefault;
            bool m_IsSelectedByDefaultDefault;

        string m_ThemeClass;
            bool m_IsThemeClassDefault;

        string m_DescriptionThemeClass;
            bool m_IsDescriptionThemeClassDefault;

        string m_Display;
            bool m_IsDisplayDefault;

        // Layout
        bool m_ShowInExtraSmall;
            bool m_IsShowInExtraSmallDefault;

        bool m_ShowInSmall;
            bool m_IsShowInSmallDefault;

        bool m_ShowInMedium;
            bool m_IsShowInMediumDefault;

        bool m_ShowInLarge;
            bool m_IsShowInLargeDefault;

        // Children
        LinkElement m_Link;
        /// <summary>
        /// Child elements, each null until assigned or loaded. The matching setters make this
        /// element their Parent.
        /// </summary>
        PopOverElement m_PopOver;
        ControlInfoElement m_ControlInfo;

        // Parent
        IRaltaVioInstanceElement m_Parent;

        // LinkedElement
        string m_InternalPath;
        #region Constructors

        /// <summary>
        /// Creates an element with every setting at its default and no attribute, parent or
        /// children.
        /// </summary>
        public AttributeElement()
        {
            this.Initialize();
        }

        /// <summary>
        /// Goes through the Attribute setter rather than the field, so the reference is built too
        /// and the attribute is marked non-default, which means SaveTo will write it.
        /// </summary>
        public AttributeElement(Artech.Genexus.Common.Objects.Attribute attribute)
        {
            this.Initialize();
            this.Attribute = attribute;
        }

        /// <summary>
        /// Resets every setting to its built-in value, marks all of them default, and drops the
        /// attribute and all three children. LoadFrom calls it before reading, so nothing from an
        /// earlier load survives. Parent and InternalPath are left as they are.
        /// </summary>
        public void Initialize()
        {
            this.m_ElementName = "<Unknown>";

            // Main
            m_Attribute = null;
            // Both the cached attribute and its reference are cleared, so Attribute returns null
            // until it is set or loaded.
            m_AttributeReference = null;
            m_IsAttributeDefault = true;

            m_Description = "";
                m_IsDescriptionDefault = true;

            // Visible starts true. Together with AllowRuntimeColumnSelection, it decides whether
            // runtime column selection is generated.
            m_Visible = true;
                m_IsVisibleDefault = true;

            m_Tooltip = "";
                m_IsTooltipDefault = true;

            m_LeftText = "";
                m_IsLeftTextDefault = true;

            m_RightText = "";
                m_IsRightTextDefault = true;

            m_ContextualHelpValue = "";
                m_IsContextualHelpValueDefault = true;

            // Format and HorizontalAlignment start at the "<default>" marker string from the
            // nested value classes, not at an empty string.
            m_Format = AttributeElement.FormatValue.Default;
                m_IsFormatDefault = true;

            m_AlternateText = "";
                m_IsAlternateTextDefault = true;

            m_HorizontalAlignment = AttributeElement.HorizontalAlignmentValue.Default;
                m_IsHorizontalAlignmentDefault = true;

            // Autolink, AutomaticSummaryPopOver and DatePicker start on. SelectedKey, DisplayFlat,
            // ReturnOnClick, AllowRuntimeColumnSelection and SelectedByDefault start off.
            m_Autolink = true;
                m_IsAutolinkDefault = true;

            m_AutomaticSummaryPopOver = true;
                m_IsAutomaticSummaryPopOverDefault = true;

            m_SelectedKey = false;
                m_IsSelectedKeyDefault = true;

            m_DatePicker = true;
                m_IsDatePickerDefault = true;

            m_DisplayFlat = false;
                m_IsDisplayFlatDefault = true;

            m_ReturnOnClick = false;
                m_IsReturnOnClickDefault = true;

            m_AllowRuntimeColumnSelection = false;
                m_IsAllowRuntimeColumnSelectionDefault = true;

            m_SelectedByDefault = false;
                m_IsSelectedByDefaultDefault = true;

            m_ThemeClass = "";
                m_IsThemeClassDefault = true;

            m_DescriptionThemeClass = "";
                m_IsDescriptionThemeClassDefault = true;

            // Display starts at "Inline", which GetDisplay later parses into the enum.
            m_Display = AttributeElement.DisplayValue.Inline;
                m_IsDisplayDefault = true;

            // Main - Layout
            m_ShowInExtraSmall = true;
                // All four screen-size flags start true, so the attribute shows at every size
                // until one of them is turned off.
                m_IsShowInExtraSmallDefault = true;

            m_ShowInSmall = true;
                m_IsShowInSmallDefault = true;

            m_ShowInMedium = true;
                m_IsShowInMediumDefault = true;

            m_ShowInLarge = true;
                m_IsShowInLargeDefault = true;

            // Children
            m_Link = null;
            // Children are dropped rather than cleared, so a reload builds fresh child objects.
            m_PopOver = null;
            m_ControlInfo = null;
        }

        #endregion

        #region Public Accessors

        /// <summary>
        /// Reached through the parent, so this element needs a parent before this is read. The
        /// Attribute getter and DescriptionLayout both depend on it.
        /// </summary>
        public RaltaVioInstance Instance
        {
            get { return Parent.Instance; }
        }

        /// <summary>
        /// Unlike the public Instance, this explicit form uses a null-conditional call and yields
        /// null when there is no parent.
        /// </summary>
        GarmeLin.SELDAZO.Common.IK2BInstance GarmeLin.SELDAZO.Common.IK2BInstanceElement.Instance
        {
            get { return ((IK2BInstanceElement)this.Parent)?.Instance; }
        }

        /// <summary>
        /// Casts the RaltaVio instance through object to the requested type. A mismatched type
        /// throws InvalidCastException, while a null instance passes through as null.
        /// </summary>
        public TData GetInstance<TData>() where TData : class
        {
            return (TData)(object)Instance;
        }

        /// <summary>
        /// Element's parent. Returns null if the element has no parent.
        /// </summary>
        public IRaltaVioInstanceElement Parent
        {
            get { return m_Parent; }
            // Only code inside the assembly sets the parent. The child setters of this class do it
            // for their children.
            internal set { m_Parent = value; }
        }

        IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent
        {
            get { return Parent; }
        }

        GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Parent
        {
            get { return Parent; }
        }

        /// <summary>
        /// Forwards to the public Clone, so the interface copy follows the same rules.
        /// </summary>
        GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Clone()
        {
            return Clone();
        }

        internal string ElementName
        {
            get { return m_ElementName; }
        }

        // Main
        public Artech.Genexus.Common.Objects.Attribute Attribute
        {
            // Resolves lazily. When only a reference is held, as after LoadFrom, the first read
            // looks the object up in the instance's model and caches it, which needs the parent
            // chain in place. With no reference, the result stays null.
            get
            {
                if (m_Attribute == null && m_AttributeReference != null)
                    m_Attribute = (Artech.Genexus.Common.Objects.Attribute)m_AttributeReference.GetKBObject(Instance.Model);
                return m_Attribute;
            }
            set
            {
                // Keeps the object and its reference in step, and null clears both. Either way the
                // attribute counts as non-default; a null reference is then left out of SaveTo
                // only because SaveAttribute drops null values.
                m_Attribute = value;
                m_AttributeReference = (value != null) ? new KBObjectReference(value) : null;
                m_IsAttributeDefault = false;
            }
        }

        public string AttributeName
        {
            get
            {
                // Null when no attribute is set.
                return (Attribute != null) ? Attribute.Name : null;
            }
        }

        public string Description
        {
            get { return m_Description; }
            // Like every setter that follows, this marks the setting non-default even when the
            // value equals the default. For example, assigning "" still makes SaveTo write an
            // empty description.
            set
            {
                m_Description = value;
                m_IsDescriptionDefault = false;
            }
        }

        public bool Visible
        {
            get { return m_Visible; }
            set
            {
                m_Visible = value;
                m_IsVisibleDefault = false;
            }
        }

        public string Tooltip
        {
            get { return m_Tooltip; }
            set
            {
                m_Tooltip = value;
                m_IsTooltipDefault = false;
            }
        }

        public string LeftText
        {
            get { return m_LeftText; }
            set
            {
                m_LeftText = value;
                m_IsLeftTextDefault = false;
            }
        }

        public string RightText
        {
            get { return m_RightText; }
            set
            {
                m_RightText = value;
                m_IsRightTextDefault = false;
            }
        }

        public string ContextualHelpValue
        {
            get { return m_ContextualHelpValue; }
            set
            {
                m_ContextualHelpValue = value;
                m_IsContextualHelpValueDefault = false;
            }
        }

        public string Format
        {
            get { return m_Format; }
            set
            {
                m_Format = value;
                m_IsFormatDefault = false;
            }
        }

        public string AlternateText
        {
            get { return m_AlternateText; }
            set
            {
                m_AlternateText = value;
                m_IsAlternateTextDefault = false;
            }
        }

        public string HorizontalAlignment
        {
            get { return m_HorizontalAlignment; }
            set
            {
                m_HorizontalAlignment = value;
                m_IsHorizontalAlignmentDefault = false;
            }
        }

        public bool Autolink
        {
            get { return m_Autolink; }
            set
            {
                m_Autolink = value;
                m_IsAutolinkDefault = false;
            }
        }

        public bool AutomaticSummaryPopOver
        {
            get { return m_AutomaticSummaryPopOver; }
            set
            {
                m_AutomaticSummaryPopOver = value;
                m_IsAutomaticSummaryPopOverDefault = false;
            }
        }

        public bool SelectedKey
        {
            get { return m_SelectedKey; }
            set
            {
                m_SelectedKey = value;
                m_IsSelectedKeyDefault = false;
            }
        }

        public bool DatePicker
        {
            get { return m_DatePicker; }
            set
            {
                m_DatePicker = value;
                m_IsDatePickerDefault = false;
            }
        }

        public bool DisplayFlat
        {
            get { return m_DisplayFlat; }
            set
            {
                m_DisplayFlat = value;
                m_IsDisplayFlatDefault = false;
            }
        }

        /// <summary>
        /// When true, AddGridColumnPatternSpecificProperties makes the grid column read-only and
        /// adds ReturnOnClick to it.
        /// </summary>
        public bool ReturnOnClick
        {
            get { return m_ReturnOnClick; }
            set
            {
                m_ReturnOnClick = value;
                m_IsReturnOnClickDefault = false;
            }
        }

        /// <summary>
        /// Takes effect only together with Visible; see ShouldGenerateRuntimeColumnSelection.
        /// </summary>
        public bool AllowRuntimeColumnSelection
        {
            get { return m_AllowRuntimeColumnSelection; }
            set
            {
                m_AllowRuntimeColumnSelection = value;
                m_IsAllowRuntimeColumnSelectionDefault = false;
            }
        }

        public bool SelectedByDefault
        {
            get { return m_SelectedByDefault; }
            set
            {
                m_SelectedByDefault = value;
                m_IsSelectedByDefaultDefault = false;
            }
        }

        public string ThemeClass
        {
            get { return m_ThemeClass; }
            set
            {
                m_ThemeClass = value;
                m_IsThemeClassDefault = false;
            }
        }

        public string DescriptionThemeClass
        {
            get { return m_DescriptionThemeClass; }
            set
            {
                m_DescriptionThemeClass = value;
                m_IsDescriptionThemeClassDefault = false;
            }
        }

        /// <summary>
        /// Must hold a name that GetDisplay can parse into Display_Enum. DisplayValue lists the two
        /// strings this class uses.
        /// </summary>
        public string Display
        {
            get { return m_Display; }
            set
            {
                m_Display = value;
                m_IsDisplayDefault = false;
            }
        }

        // Layout properties
        public bool ShowInExtraSmall
        {
            get { return m_ShowInExtraSmall; }
            set
            {
                m_ShowInExtraSmall = value;
                m_IsShowInExtraSmallDefault = false;
            }
        }

        public bool ShowInSmall
        {
            get { return m_ShowInSmall; }
            set
            {
                m_ShowInSmall = value;
                m_IsShowInSmallDefault = false;
            }
        }

        public bool ShowInMedium
        {
            get { return m_ShowInMedium; }
            set
            {
                m_ShowInMedium = value;
                m_IsShowInMediumDefault = false;
            }
        }

        public bool ShowInLarge
        {
            get { return m_ShowInLarge; }
            set
            {
                m_ShowInLarge = value;
                m_IsShowInLargeDefault = false;
            }
        }

        // Children
        public LinkElement Link
        {
            get { return m_Link; }
            set
            {
                // Assigning a child makes this element its parent. Assigning null only clears the
                // slot and leaves the old child's Parent as it was.
                m_Link = value;
                if (m_Link != null)
                {
                    m_Link.Parent = this;
                }
            }
        }

        public PopOverElement PopOver
        {
            get { return m_PopOver; }
            set
            {
                // Same parenting rule as Link.
                m_PopOver = value;
                if (m_PopOver != null)
                {
                    m_PopOver.Parent = this;
                }
            }
        }

        public ControlInfoElement ControlInfo
        {
            get { return m_ControlInfo; }
            set
            {
                // Same parenting rule as Link.
                m_ControlInfo = value;
                if (m_ControlInfo != null)
                {
                    m_ControlInfo.Parent = this;
                }
            }
        }

        // LinkedElement
        public string InternalPath
        {
            get { return m_InternalPath; }
            // Set from the pattern element on both load and save, and only from inside the
            // assembly.
            internal set { m_InternalPath = value; }
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Rebuilds this element from a stored pattern element of type "Attribute"; any other type
        /// throws PatternInstanceException. It resets every field, reads each setting together with
        /// whether the store reports it as default, builds the children, and finishes in
        /// OnLoadedFrom.
        /// </summary>
        internal void LoadFrom(PatternInstanceElement element)
        {
            // InternalPath is copied before anything else, and the Initialize call below leaves it
            // untouched.
            this.InternalPath = element.InternalPath;

            if (element == null)
                throw new ArgumentNullException("element");

            if (element.Type != "Attribute")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Attribute"));

            // Resetting here clears the children and the cached attribute left by any earlier
            // load, so stale values cannot survive.
            Initialize();

            this.m_ElementName = element.Name;

            // Main
            m_AttributeReference = element.Attributes.GetPropertyValue<KBObjectReference>("attributeReference");
            // Only the reference is loaded. The Attribute object is resolved later, on first
            // access.
            m_IsAttributeDefault = element.Attributes.IsPropertyDefault("attribute");

            m_Description = element.Attributes.GetPropertyValue<string>("description");
            m_IsDescriptionDefault = element.Attributes.IsPropertyDefault("description");

            // Values and default flags are taken from the store as they are. A setting reported
            // default keeps a true flag and is therefore skipped again by SaveTo.
            m_Visible = element.Attributes.GetPropertyValue<bool>("visible");
            m_IsVisibleDefault = element.Attributes.IsPropertyDefault("visible");

            m_Tooltip = element.Attributes.GetPropertyValue<string>("tooltip");
            m_IsTooltipDefault = element.Attributes.IsPropertyDefault("tooltip");

            m_LeftText = element.Attributes.GetPropertyValue<string>("leftText");
            m_IsLeftTextDefault = element.Attributes.IsPropertyDefault("leftText");

            m_RightText = element.Attributes.GetPropertyValue<string>("rightText");
            m_IsRightTextDefault = element.Attributes.IsPropertyDefault("rightText");

            m_ContextualHelpValue = element.Attributes.GetPropertyValue<string>("contextualHelpValue");
            m_IsContextualHelpValueDefault = element.Attributes.IsPropertyDefault("contextualHelpValue");

            m_Format = element.Attributes.GetPropertyValue<string>("format");
            m_IsFormatDefault = element.Attributes.IsPropertyDefault("format");

            m_AlternateText = element.Attributes.GetPropertyValue<string>("alternateText");
            m_IsAlternateTextDefault = element.Attributes.IsPropertyDefault("alternateText");

            m_HorizontalAlignment = element.Attributes.GetPropertyValue<string>("horizontalAlignment");
            m_IsHorizontalAlignmentDefault = element.Attributes.IsPropertyDefault("horizontalAlignment");

            m_Autolink = element.Attributes.GetPropertyValue<bool>("autolink");
            m_IsAutolinkDefault = element.Attributes.IsPropertyDefault("autolink");

            m_AutomaticSummaryPopOver = element.Attributes.GetPropertyValue<bool>("automaticSummaryPopOver");
            m_IsAutomaticSummaryPopOverDefault = element.Attributes.IsPropertyDefault("automaticSummaryPopOver");

            m_SelectedKey = element.Attributes.GetPropertyValue<bool>("selectedKey");
            m_IsSelectedKeyDefault = element.Attributes.IsPropertyDefault("selectedKey");

            m_DatePicker = element.Attributes.GetPropertyValue<bool>("datePicker");
            m_IsDatePickerDefault = element.Attributes.IsPropertyDefault("datePicker");

            m_DisplayFlat = element.Attributes.GetPropertyValue<bool>("displayFlat");
            m_IsDisplayFlatDefault = element.Attributes.IsPropertyDefault("displayFlat");

            m_ReturnOnClick = element.Attributes.GetPropertyValue<bool>("returnOnClick");
            m_IsReturnOnClickDefault = element.Attributes.IsPropertyDefault("returnOnClick");

            // These two property names start with a capital letter, unlike the rest. SaveTo uses
            // the same spelling, so both sides must change together.
            m_AllowRuntimeColumnSelection = element.Attributes.GetPropertyValue<bool>("AllowRuntimeColumnSelection");
            m_IsAllowRuntimeColumnSelectionDefault = element.Attributes.IsPropertyDefault("AllowRuntimeColumnSelection");

            m_SelectedByDefault = element.Attributes.GetPropertyValue<bool>("SelectedByDefault");
            m_IsSelectedByDefaultDefault = element.Attributes.IsPropertyDefault("SelectedByDefault");

            m_ThemeClass = element.Attributes.GetPropertyValue<string>("themeClass");
            m_IsThemeClassDefault = element.Attributes.IsPropertyDefault("themeClass");

            m_DescriptionThemeClass = element.Attributes.GetPropertyValue<string>("descriptionThemeClass");
            m_IsDescriptionThemeClassDefault = element.Attributes.IsPropertyDefault("descriptionThemeClass");

            m_Display = element.Attributes.GetPropertyValue<string>("display");
            m_IsDisplayDefault = element.Attributes.IsPropertyDefault("display");

            // Layout
            m_ShowInExtraSmall = element.Attributes.GetPropertyValue<bool>("showInExtraSmall");
            m_IsShowInExtraSmallDefault = element.Attributes.IsPropertyDefault("showInExtraSmall");

            m_ShowInSmall = element.Attributes.GetPropertyValue<bool>("showInSmall");
            m_IsShowInSmallDefault = element.Attributes.IsPropertyDefault("showInSmall");

            m_ShowInMedium = element.Attributes.GetPropertyValue<bool>("showInMedium");
            m_IsShowInMediumDefault = element.Attributes.IsPropertyDefault("showInMedium");

            m_ShowInLarge = element.Attributes.GetPropertyValue<bool>("showInLarge");
            m_IsShowInLargeDefault = element.Attributes.IsPropertyDefault("showInLarge");
            
            // Children
            foreach (PatternInstanceElement childElement in element.Children)
            {
                // Children are matched by element name, and unknown names are skipped. A repeated
                // name replaces the earlier child, because each setter keeps only the last one.
                switch (childElement.Name)
                {
                    case "link":
                        // Each child is loaded before it is assigned, and the setter then sets its
                        // Parent to this element.
                        LinkElement LinkElement = new LinkElement();
                        LinkElement.LoadFrom(childElement);
                        this.Link = LinkElement;
                        break;
                    case "popOver":
                        PopOverElement PopOverElement = new PopOverElement();
                        PopOverElement.LoadFrom(childElement);
                        this.PopOver = PopOverElement;
                        break;
                    case "controlInfo":
                        ControlInfoElement ControlInfoElement = new ControlInfoElement();
                        ControlInfoElement.LoadFrom(childElement);
                        this.ControlInfo = ControlInfoElement;
                        break;
                }
            }

            // Runs after the children exist, so the size properties and the base-class properties
            // are read last.
            this.OnLoadedFrom(element);
        }

        /// <summary>
        /// Reads AutoResize, Width and Height through shared property definitions rather than
        /// paired fields. It then lets the base class read its own properties from the same
        /// element.
        /// </summary>
        void OnLoadedFrom(PatternInstanceElement element)
        {
            // AutoResize
            this.AutoResize = GarmeLin.RaltaVio.PropertiesDefinition.AutoResizeProperty.Instance.GetValue(element.Attributes);
            
            // Width
            this.Width = GarmeLin.RaltaVio.PropertiesDefinition.WidthProperty.Instance.GetValue(element.Attributes);
            // Height
            this.Height = GarmeLin.RaltaVio.PropertiesDefinition.HeightProperty.Instance.GetValue(element.Attributes);
            
            this.LoadPropertiesFromElement(element);
        }

        /// <summary>
        /// Writes this element into a pattern element of type "Attribute", first clearing it with
        /// element.Initialize so nothing from an earlier save remains. Only non-default, non-null
        /// settings are written, and then each child that is set is added as a new child element.
        /// </summary>
        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            if (element.Type != "Attribute")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Attribute"));

            element.Initialize();

            // A marker property is set silently here and reset silently at the end, bracketing all
            // the writes below.
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            // Main
            SaveAttribute(element, "attributeReference", m_AttributeReference, m_IsAttributeDefault);
            
            // Settings are written in the same order, and under the same names, that LoadFrom
            // reads the values from.
            SaveAttribute(element, "description", m_Description, m_IsDescriptionDefault);
            
            SaveAttribute(element, "visible", m_Visible, m_IsVisibleDefault);
            
            SaveAttribute(element, "tooltip", m_Tooltip, m_IsTooltipDefault);
            
            SaveAttribute(element, "leftText", m_LeftText, m_IsLeftTextDefault);
            
            SaveAttribute(element, "rightText", m_RightText, m_IsRightTextDefault);
            
            SaveAttribute(element, "contextualHelpValue", m_ContextualHelpValue, m_IsContextualHelpValueDefault);
            
            SaveAttribute(element, "format", m_Format, m_IsFormatDefault);
            
            SaveAttribute(element, "alternateText", m_AlternateText, m_IsAlternateTextDefault);
            
            SaveAttribute(element, "horizontalAlignment", m_HorizontalAlignment, m_IsHorizontalAlignmentDefault);
            
            SaveAttribute(element, "autolink", m_Autolink, m_IsAutolinkDefault);
            
            SaveAttribute(element, "automaticSummaryPopOver", m_AutomaticSummaryPopOver, m_IsAutomaticSummaryPopOverDefault);
            
            SaveAttribute(element, "selectedKey", m_SelectedKey, m_IsSelectedKeyDefault);
            
            SaveAttribute(element, "datePicker", m_DatePicker, m_IsDatePickerDefault);
            
            SaveAttribute(element, "displayFlat", m_DisplayFlat, m_IsDisplayFlatDefault);
            
            SaveAttribute(element, "returnOnClick", m_ReturnOnClick, m_IsReturnOnClickDefault);
            
            SaveAttribute(element, "AllowRuntimeColumnSelection", m_AllowRuntimeColumnSelection, m_IsAllowRuntimeColumnSelectionDefault);
            
            SaveAttribute(element, "SelectedByDefault", m_SelectedByDefault, m_IsSelectedByDefaultDefault);
            
            SaveAttribute(element, "themeClass", m_ThemeClass, m_IsThemeClassDefault);
           
            SaveAttribute(element, "descriptionThemeClass", m_DescriptionThemeClass, m_IsDescriptionThemeClassDefault);
            
            SaveAttribute(element, "display", m_Display, m_IsDisplayDefault);
            
            
            // Layout
            SaveAttribute(element, "showInExtraSmall", m_ShowInExtraSmall, m_IsShowInExtraSmallDefault);
            SaveAttribute(element, "showInSmall", m_ShowInSmall, m_IsShowInSmallDefault);
            SaveAttribute(element, "showInMedium", m_ShowInMedium, m_IsShowInMediumDefault);
            SaveAttribute(element, "showInLarge", m_ShowInLarge, m_IsShowInLargeDefault);

            // Children
            if (m_Link != null)
            {
                // Child element names match the cases in LoadFrom and GetElement, so a saved
                // element loads back into the same slots.
                var LinkChildElement = element.Children.AddNewElement("link");
                m_Link.SaveTo(LinkChildElement);
            }
            if (m_PopOver != null)
            {
                var PopOverChildElement = element.Children.AddNewElement("popOver");
                m_PopOver.SaveTo(PopOverChildElement);
            }
            if (m_ControlInfo != null)
            {
                var ControlInfoChildElement = element.Children.AddNewElement("controlInfo");
                m_ControlInfo.SaveTo(ControlInfoChildElement);
            }

            // LinkedElement
            this.InternalPath = element.InternalPath;

            // InternalPath was just taken from the target element, so it follows the latest save.
            // The marker is removed only once all writes are done.
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        /// <summary>
        /// Writes one setting only when it is non-default and non-null. For example, Visible left
        /// at its initial true has isAttDefault true and is skipped, while a Tooltip set to "Hi" is
        /// written as "Hi".
        /// </summary>
        void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if (!isAttDefault && attValue != null)
            {
                element.Attributes.SilentSetPropertyValue(attName, attValue);
            }
        }

        #endregion

        #region Clone

        /// <summary>
        /// Copies every setting through the public setters, so in the copy each setting is marked
        /// non-default and SaveTo writes every non-null one. Reading this.Attribute may resolve the
        /// reference, which needs the source to have a parent. Parent, InternalPath, the element
        /// name and the size properties read in OnLoadedFrom are not copied.
        /// </summary>
        public AttributeElement Clone()
        {
            var instCopy = new AttributeElement();
            instCopy.Attribute = this.Attribute;
            instCopy.Description = this.Description;
            instCopy.Visible = this.Visible;
            instCopy.Tooltip = this.Tooltip;
            instCopy.LeftText = this.LeftText;
            instCopy.RightText = this.RightText;
            instCopy.ContextualHelpValue = this.ContextualHelpValue;
            instCopy.Format = this.Format;
            instCopy.AlternateText = this.AlternateText;
            instCopy.HorizontalAlignment = this.HorizontalAlignment;
            instCopy.Autolink = this.Autolink;
            instCopy.AutomaticSummaryPopOver = this.AutomaticSummaryPopOver;
            instCopy.SelectedKey = this.SelectedKey;
            instCopy.DatePicker = this.DatePicker;
            instCopy.DisplayFlat = this.DisplayFlat;
            instCopy.ReturnOnClick = this.ReturnOnClick;
            instCopy.AllowRuntimeColumnSelection = this.AllowRuntimeColumnSelection;
            instCopy.SelectedByDefault = this.SelectedByDefault;
            instCopy.ThemeClass = this.ThemeClass;
            instCopy.DescriptionThemeClass = this.DescriptionThemeClass;
            instCopy.Display = this.Display;
            
            // Layout
            instCopy.ShowInExtraSmall = this.ShowInExtraSmall;
            instCopy.ShowInSmall = this.ShowInSmall;
            instCopy.ShowInMedium = this.ShowInMedium;
            instCopy.ShowInLarge = this.ShowInLarge;

            // Children
            if (this.Link != null) instCopy.Link = this.Link.Clone();
            if (this.PopOver != null) instCopy.PopOver = this.PopOver.Clone();
            if (this.ControlInfo != null) instCopy.ControlInfo = this.ControlInfo.Clone();

            return instCopy;
        }

        IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone()
        {
            return Clone();
        }

        #endregion

        #region Paths

        /// <summary>
        /// Walks a path of child segments, and an empty list yields this element. Otherwise the
        /// first segment is parsed, removed, and used to pick a child, which resolves the rest. For
        /// example, if it parses to "popOver", the remaining list goes to PopOver.GetElement. A
        /// known child that is not set yields null, and an unknown name throws
        /// PatternInstanceException.
        /// </summary>
        internal object GetElement(List<string> path)
        {
            if (path.Count == 0)
                return this;

            string childName;
            int childIndex;
            RaltaVioInstance.ParseChildPath(path[0], out childName, out childIndex);
            // The list is changed in place, so a caller that needs the path afterwards must pass a
            // copy.
            path.RemoveAt(0);

            switch (childName)
            {
                case "link":
                    if (this.Link != null)
                        return this.Link.GetElement(path);
                    break;
                case "popOver":
                    if (this.PopOver != null)
                        return this.PopOver.GetElement(path);
                    break;
                case "controlInfo":
                    if (this.ControlInfo != null)
                        return this.ControlInfo.GetElement(path);
                    break;
                default:
                    throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
            }

            return null;
        }
        #endregion

        #region Base Class Methods

        public override string ToString()
        {
            // String.Format turns a null AttributeName into an empty string, so an element without
            // an attribute prints as empty.
            return String.Format(CultureInfo.CurrentCulture, "{0}", AttributeName);
        }

        /// <summary>
        /// The overrides below expose this element's settings to CommonAttribute, and most of them
        /// return the matching property unchanged.
        /// </summary>
        public override Artech.Genexus.Common.Objects.Attribute GetAttribute()
        {
            return Attribute;
        }

        public override string GetAttributeName()
        {
            return AttributeName;
        }

        /// <summary>
        /// Resolves the name directly from the reference in the given model, bypassing both the
        /// cache and the parent chain. It needs a reference to be set.
        /// </summary>
        protected override string GetAttributeName(KBModel model)
        {
            return m_AttributeReference.GetKBObject(model).Name;
        }

        public override bool GetAutolink()
        {
            return Autolink;
        }

        public override string GetDescription()
        {
            return Description;
        }

        public override bool GetVisible()
        {
            return Visible;
        }

        public override string GetThemeClass()
        {
            return ThemeClass;
        }

        public override string GetFormat()
        {
            return Format;
        }

        public override string GetContextualHelpValue()
        {
            return ContextualHelpValue;
        }

        public override Jalnora.SELDAZO.Common.CommonLink GetLink()
        {
            // Returns the Link child through ILink, typed as the common link. The result is null
            // when there is no link.
            return ILink;
        }

        public override CommonPopOver GetPopOver()
        {
            return PopOver;
        }

        public override bool GetAutoPopOver()
        {
            return AutomaticSummaryPopOver;
        }

        public override CommonPopOver CreateAndSetPopOverElement()
        {
            // Replaces any existing pop-over with a fresh one, which the setter parents to this
            // element. The new pop-over is returned for the caller to fill in.
            PopOverElement result = new PopOverElement();
            PopOver = result;
            return result;
        }

        public override CommonControlInfo GetControlInfo()
        {
            return ControlInfo;
        }

        public override ElementRelativePositionEnum GetElementRelativePosition()
        {
            return this.ElementRelativePosition;
        }

        public override string GetDescriptionThemeClass()
        {
            return DescriptionThemeClass;
        }

        public override bool GetDatePicker()
        {
            return DatePicker;
        }

        public override bool GetDisplayFlat()
        {
            return DisplayFlat;
        }

        public override string GetTooltip()
        {
            return Tooltip;
        }

        public override string GetAlternateText()
        {
            return AlternateText;
        }

        public override string GetInviteMessage()
        {
            // InviteMessage, Required and RequiredMessage are fixed in this class. These overrides
            // therefore always report no invite message, not required, and no required message.
            return InviteMessage;
        }

        public override Int32 GetMaxNumberOfLines()
        {
            // Fixed at 0 for this element type.
            return 0;
        }

        public override string GetHorizontalAlignment()
        {
            return HorizontalAlignment;
        }

        public override bool GetShowInExtraSmall()
        {
            return ShowInExtraSmall;
        }

        public override bool GetShowInSmall()
        {
            return ShowInSmall;
        }

        public override bool GetShowInMedium()
        {
            return ShowInMedium;
        }

        public override bool GetShowInLarge()
        {
            return ShowInLarge;
        }

        public override string GetLeftText()
        {
            return LeftText;
        }

        public override string GetRightText()
        {
            return RightText;
        }

        public override bool IsRequired()
        {
            return Required;
        }

        public override string GetRequiredMessage()
        {
            return RequiredMessage;
        }

        public override bool IsUsedInWebPanelGrid()
        {
            // The usage flags are fixed: used in the web panel grid, but not in reports, export or
            // CSV import/export.
            return true;
        }

        public override bool IsUsedInReport
        {
            get { return false; }
        }

        public override bool IsUsedInExport()
        {
            return false;
        }

        public override bool IsUsedInCSVImportExport()
        {
            return false;
        }

        public override bool GetIsSelectedKey()
        {
            return SelectedKey;
        }

        public override bool GetHasRunTimeColumnSelection()
        {
            // Delegates, so both members always give the same answer.
            return ShouldGenerateRuntimeColumnSelection();
        }

        public override bool ShouldGenerateRuntimeColumnSelection()
        {
            // Needs both flags. A hidden attribute with AllowRuntimeColumnSelection true still
            // yields false, and so does a visible one with it false.
            return Visible && AllowRuntimeColumnSelection;
        }

        public override bool ShouldBeSelectedByDefault()
        {
            return SelectedByDefault;
        }

        public override Artech.Genexus.Common.Properties.ATT.Display_Enum GetDisplay()
        {
            // Parses the Display string by exact, case-sensitive name. A string naming no member
            // of Display_Enum throws ArgumentException, and null throws ArgumentNullException.
            return (Artech.Genexus.Common.Properties.ATT.Display_Enum)Enum.Parse(typeof(Artech.Genexus.Common.Properties.ATT.Display_Enum), Display);
        }

        public override bool HasAssociatedOrder()
        {
            // Only grid attributes, whose parent is an AttributesElement, can have an order. The
            // grandparent is taken as the PromptElement. The result is true when that prompt
            // generates the order-by control and any entry of its GecyviLorptions has an attribute
            // with the same Key as this one.
            if (IsGridAttribute)
            {
                var prompt = this.Parent.Parent as PromptElement;
                return prompt.Attributes.ShouldGenerateOrderByUserControl() 
                    && prompt.Orders.GecyviLorptions().Any(o => o.Attribute != null && o.Attribute.Key == this.Attribute.Key);
            }
            return false;
        }

        public override DescriptionLayoutValue DescriptionLayout()
        {
            // Inside a form section, the general TransactionDescriptionsLayout setting is passed
            // through the section's DescriptionsLayout.ValidValue before conversion. Elsewhere the
            // general setting is converted directly. Both paths read the model through Instance,
            // so a parent is needed.
            if (this.GetParent<AttributesInFormSectionElement>() != null)
                return GarmeLin.SELDAZO.Common.Helper.ToDescriptionLayoutValue(this.GetParent<AttributesInFormSectionElement>().DescriptionsLayout.ValidValue(Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get(this.Instance.Model).GetPropertyValue<string>("TransactionDescriptionsLayout")));
            else
                return GarmeLin.SELDAZO.Common.Helper.ToDescriptionLayoutValue(Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get(this.Instance.Model).GetPropertyValue<string>("TransactionDescriptionsLayout"));
        }

        protected override void AddGridColumnPatternSpecificProperties(Dictionary<string, object> properties)
        {
            // Adds the two grid column properties only when ReturnOnClick is on. Dictionary.Add
            // throws ArgumentException if either key is already present in the dictionary.
            if (this.ReturnOnClick)
            {
                properties.Add("ColReadOnly", true);
                properties.Add("ReturnOnClick", true);
            }

        }
        #endregion

        #region Additional Public Properties
        protected override bool IsGridAttribute
        {

            // Grid membership depends on the parent's type alone. An element without a parent is
            // not a grid attribute.
            get { return this.Parent is AttributesElement; }
        }

        public string InviteMessage
        {
            get { return null; }
        }
        public bool Required
        {
            get { return false; }
        }
        public string RequiredMessage
        {
            get { return null; }
        }
        /// <summary>
        /// ILink and IControlInfo expose the children under the common base types that the
        /// overrides use.
        /// </summary>
        public Jalnora.SELDAZO.Common.CommonLink ILink
        {
            get { return this.Link; }
        }
        public GarmeLin.SELDAZO.Common.CommonElements.CommonControlInfo IControlInfo
        {
            get { return this.ControlInfo; }
        }

        #endregion

        /// <summary>
        /// Display strings used by this class; Inline is the initial value.
        /// </summary>
        public static class DisplayValue
        {
            public const string Inline = "Inline";
            public const string Link = "Link";
        }

        /// <summary>
        /// Format strings; "&lt;default&gt;" is the initial marker, and the others name specific
        /// formats.
        /// </summary>
        public static class FormatValue
        {
            public const string Default = "<default>";
            public const string Text = "Text";
            public const string HTML = "HTML";
            public const string RawHTML = "Raw HTML";
            public const string TextWithMeaningfulSpaces = "Text with meaningful spaces";
        }

        /// <summary>
        /// Alignment strings; "&lt;default&gt;" is the initial marker.
        /// </summary>
        public static class HorizontalAlignmentValue
        {
            public const string Default = "<default>";
            public const string Left = "Left";
            public const string Center = "Center";
            public const string Right = "Right";
        }
    }
}
