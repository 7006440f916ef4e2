/*
 * Holds the settings of one variable placed in a form section and turns them into pattern data,
 * generated rule and event code, and HTML. Each setting is stored as a value plus a flag that
 * records whether it still has its default. LoadFrom reads the values, the flags and the "link",
 * "popOver" and "controlInfo" children from a PatternInstanceElement, and SaveTo writes back only
 * the values that were set. The Get... overrides expose the settings to the inherited template
 * code under common names. The Append... methods write rule and event text into StringBuilders,
 * and HtmlValue, HtmlDescription and AbstractLayoutValue add a separate prompt image or a
 * required-field label. Instance, the grid checks and FindParent all walk the Parent chain, so
 * most members that reach the model need the element to be attached under a parent first.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.ValriRex.Helpers;
using System;
using System.Linq;
using CommonControlInfo = GarmeLin.SELDAZO.Common.CommonElements.CommonControlInfo;
using CommonLink = Jalnora.SELDAZO.Common.CommonLink;
using ElementRelativePositionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty;
using VariableIsCollectionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.VariableIsCollectionProperty;

namespace GarmeLin.ValriRex
{
    /// <summary>
    /// Implements IValriRexInstanceElement on top of CommonVariableInFormSection. The base class
    /// supplies members such as TypeInfo, IsCollection, VariableName and the default HTML and
    /// layout builders.
    /// </summary>
    public class VariableInFormSectionElement : CommonVariableInFormSection, IValriRexInstanceElement
    {
        #region Attributes

        /// <summary>
        /// LoadFrom fills this with the name of the pattern element. Elements built in code keep
        /// "&lt;Unknown&gt;". It is exposed internally through ElementName.
        /// </summary>
        protected string m_ElementName = "<Unknown>";

        /// <summary>
        /// Each setting below comes as a pair: a value and an m_Is...Default flag. The flag starts
        /// true and turns false as soon as the public setter runs, even when the new value equals
        /// the old one. SaveTo writes a value only when its flag is false, so settings that were
        /// never set are left out of the saved element.
        /// </summary>
        private string m_Name = "";
        private bool m_IsNameDefault = true;

        /// <summary>
        /// Only the reference is loaded and saved. The BasedOn getter resolves the object from the
        /// reference and caches it in m_BasedOn.
        /// </summary>
        private KBObject m_BasedOn = null;
        private KBObjectReference m_BasedOnReference = null;
        private bool m_IsBasedOnDefault = true;

        private string m_Description = "";
        private bool m_IsDescriptionDefault = true;

        private bool m_Visible = true;
        private bool m_IsVisibleDefault = true;

        private bool m_ReadOnly = true;
        private bool m_IsReadOnlyDefault = true;

        private string m_InviteMessage = "";
        private bool m_IsInviteMessageDefault = true;

        private string m_Tooltip = "";
        private bool m_IsTooltipDefault = true;

        private string m_LeftText = "";
        private bool m_IsLeftTextDefault = true;

        private string m_RightText = "";
        private bool m_IsRightTextDefault = true;

        private string m_ContextualHelpValue = "";
        private bool m_IsContextualHelpValueDefault = true;

        private string m_AlternateText = "";
        private bool m_IsAlternateTextDefault = true;

        private bool m_GenerateSeparatePromptImage = false;
        private bool m_IsGenerateSeparatePromptImageDefault = true;

        /// <summary>
        /// Format starts as FormatValue.Default, the "&lt;default&gt;" marker, and not as an empty
        /// string like the other text settings.
        /// </summary>
        private string m_Format = FormatValue.Default;
        private bool m_IsFormatDefault = true;

        private int m_MaxNumbersOfLines = 0;
        private bool m_IsMaxNumbersOfLinesDefault = true;

        private string m_OnStartValue = "";
        private bool m_IsOnStartValueDefault = true;

        private string m_OnRefreshValue = "";
        private bool m_IsOnRefreshValueDefault = true;


        private string m_OnLoadValue = "";
        private bool m_IsOnLoadValueDefault = true;

        private bool m_Required = false;
        private bool m_IsRequiredDefault = true;

        private string m_RequiredMessage = "";
        private bool m_IsRequiredMessageDefault = true;

        private bool m_DatePicker = false;
        private bool m_IsDatePickerDefault = true;

        private bool m_DisplayFlat = false;
        private bool m_IsDisplayFlatDefault = true;

        private string m_ThemeClass = "";
        private bool m_IsThemeClassDefault = true;

        private string m_DescriptionThemeClass = "";
        private bool m_IsDescriptionThemeClassDefault = true;

        /// <summary>
        /// Each child slot holds null unless a child of that name was loaded or assigned. The
        /// matching property setter makes this element the child's Parent.
        /// </summary>
        private LinkElement m_Link = null;

        private PopOverElement m_PopOver = null;

        private ControlInfoElement m_ControlInfo = null;

        /// <summary>
        /// Set by the containing element. Instance and FindParent, as well as the grid checks,
        /// climb through this link. A detached element therefore throws NullReferenceException from
        /// Instance.
        /// </summary>
        private IValriRexInstanceElement m_Parent = null;

        /// <summary>
        /// Copied from the pattern element in LoadFrom and SaveTo. Initialize does not reset it,
        /// and neither does Clone copy it.
        /// </summary>
        private string m_InternalPath = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Starts from the default state only. Parent stays null until a container sets it.
        /// </summary>
        public VariableInFormSectionElement()
        {
            Initialize();
        }

        /// <summary>
        /// The Name setter clears m_IsNameDefault, so a name passed here is saved even when it is
        /// an empty string. Only null is skipped on save.
        /// </summary>
        public VariableInFormSectionElement(string name)
        {
            Initialize();
            Name = name;
        }

        /// <summary>
        /// Restores every value and its default flag to the starting state and drops the three
        /// child elements. m_Parent, m_InternalPath, ElementRelativePosition and IsCollection are
        /// left as they are. LoadFrom calls this before reading, so nothing from an earlier load
        /// survives a reload.
        /// </summary>
        public void Initialize()
        {
            m_ElementName = "<Unknown>";

            m_Name = "";
            m_IsNameDefault = true;

            m_BasedOn = null;
            m_BasedOnReference = null;
            m_IsBasedOnDefault = true;

            m_Description = "";
            m_IsDescriptionDefault = true;

            m_Visible = true;
            m_IsVisibleDefault = true;

            m_ReadOnly = true;
            m_IsReadOnlyDefault = true;

            m_InviteMessage = "";
            m_IsInviteMessageDefault = true;

            m_Tooltip = "";
            m_IsTooltipDefault = true;

            m_LeftText = "";
            m_IsLeftTextDefault = true;

            m_RightText = "";
            m_IsRightTextDefault = true;

            m_ContextualHelpValue = "";
            m_IsContextualHelpValueDefault = true;

            m_AlternateText = "";
            m_IsAlternateTextDefault = true;

            m_GenerateSeparatePromptImage = false;
            m_IsGenerateSeparatePromptImageDefault = true;

            m_Format = FormatValue.Default;
            m_IsFormatDefault = true;

            m_MaxNumbersOfLines = 0;
            m_IsMaxNumbersOfLinesDefault = true;

            m_OnStartValue = "";
            m_IsOnStartValueDefault = true;

            m_OnRefreshValue = "";
            m_IsOnRefreshValueDefault = true;

            m_OnLoadValue = "";
            m_IsOnLoadValueDefault = true;

            m_Required = false;
            m_IsRequiredDefault = true;

            m_RequiredMessage = "";
            m_IsRequiredMessageDefault = true;

            m_DatePicker = false;
            m_IsDatePickerDefault = true;

            m_DisplayFlat = false;
            m_IsDisplayFlatDefault = true;

            m_ThemeClass = "";
            m_IsThemeClassDefault = true;

            m_DescriptionThemeClass = "";
            m_IsDescriptionThemeClassDefault = true;

            m_Link = null;

            m_PopOver = null;

            m_ControlInfo = null;
        }

        #endregion

        #region Instance and Parent
        /// <summary>
        /// Delegates up the chain. Each ancestor answers through its own Parent until some element
        /// returns the instance.
        /// </summary>
        public ValriRexInstance Instance
        {
            get { return Parent.Instance; }
        }

        /// <summary>
        /// Uses as and ?. so this interface view yields null instead of throwing when Parent is
        /// null or is not an IK2BInstanceElement.
        /// </summary>
        IK2BInstance IK2BInstanceElement.Instance
        {
            get { return (Parent as IK2BInstanceElement)?.Instance; }
        }

        /// <summary>
        /// The cast throws InvalidCastException when TData is not compatible with
        /// ValriRexInstance.
        /// </summary>
        public TData GetInstance<TData>()
            where TData : class
        {
            // Casting through object lets the compiler accept any class TData, because the type
            // check is deferred to run time. A null Instance gives null for any TData.
            return (TData)(object)Instance;
        }

        public IValriRexInstanceElement Parent
        {
            get { return m_Parent; }
            internal set { m_Parent = value; }
        }

        IValriRexInstanceElement IValriRexInstanceElement.Parent
        {
            get { return Parent; }
        }

        IK2BInstanceElement IK2BInstanceElement.Parent
        {
            get { return Parent; }
        }
        #endregion

        #region Clone
        /// <summary>
        /// Returns the same deep copy as the public Clone, typed for the IK2BInstanceElement
        /// interface.
        /// </summary>
        IK2BInstanceElement IK2BInstanceElement.Clone()
        {
            return Clone();
        }
        #endregion


        #region Element attributes
        //--------------------------------------//
        // Attributes and Properties 			//
        //--------------------------------------//
        internal string ElementName
        {
            get { return m_ElementName; }
        }

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; m_IsNameDefault = false; }
        }

        /// <summary>
        /// The model lookup needs Instance. An element that holds only a loaded reference must
        /// therefore be attached before this getter is read.
        /// </summary>
        public KBObject BasedOn
        {
            get
            {
                // Resolves the reference at most once per successful lookup. If the lookup returns
                // null, the next read tries again.
                if (m_BasedOn == null && m_BasedOnReference != null)
                    m_BasedOn = m_BasedOnReference.GetKBObject(Instance.Model);
                return m_BasedOn;
            }
            set
            {
                // Keeps the value and the reference in step. A non-null value gets a fresh
                // KBObjectReference and null clears both. Either way the setting counts as
                // explicitly set.
                m_BasedOn = value;
                m_BasedOnReference = (value != null) ? new KBObjectReference(value) : null;
                m_IsBasedOnDefault = false;
            }
        }

        /// <summary>
        /// Reads BasedOn, so it may trigger the model lookup. It yields null when there is no
        /// based-on object.
        /// </summary>
        public string BasedOnName
        {
            get
            {
                return BasedOn != null ? BasedOn.Name : null;
            }
        }

        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; m_IsDescriptionDefault = false; }
        }

        public bool Visible
        {
            get { return m_Visible; }
            set { m_Visible = value; m_IsVisibleDefault = false; }
        }

        public bool ReadOnly
        {
            get { return m_ReadOnly; }
            set { m_ReadOnly = value; m_IsReadOnlyDefault = false; }
        }

        public string InviteMessage
        {
            get { return m_InviteMessage; }
            set { m_InviteMessage = value; m_IsInviteMessageDefault = false; }
        }

        public string Tooltip
        {
            get { return m_Tooltip; }
            set { m_Tooltip = value; m_IsTooltipDefault = false; }
        }

        public string LeftText
        {
            get { return m_LeftText; }
            set { m_LeftText = value; m_IsLeftTextDefault = false; }
        }

        public string RightText
        {
            get { return m_RightText; }
            set { m_RightText = value; m_IsRightTextDefault = false; }
        }

        public string ContextualHelpValue
        {
            get { return m_ContextualHelpValue; }
            set { m_ContextualHelpValue = value; m_IsContextualHelpValueDefault = false; }
        }


        public string AlternateText
        {
            get { return m_AlternateText; }
            set { m_AlternateText = value; m_IsAlternateTextDefault = false; }
        }

        public bool GenerateSeparatePromptImage
        {
            get { return m_GenerateSeparatePromptImage; }
            set { m_GenerateSeparatePromptImage = value; m_IsGenerateSeparatePromptImageDefault = false; }
        }

        public string Format
        {
            get { return m_Format; }
            set { m_Format = value; m_IsFormatDefault = false; }
        }

        public int MaxNumbersOfLines
        {
            get { return m_MaxNumbersOfLines; }
            set { m_MaxNumbersOfLines = value; m_IsMaxNumbersOfLinesDefault = false; }
        }

        public string OnStartValue
        {
            get { return m_OnStartValue; }
            set { m_OnStartValue = value; m_IsOnStartValueDefault = false; }
        }

        public string OnRefreshValue
        {
            get { return m_OnRefreshValue; }
            set { m_OnRefreshValue = value; m_IsOnRefreshValueDefault = false; }
        }

        public string OnLoadValue
        {
            get { return m_OnLoadValue; }
            set { m_OnLoadValue = value; m_IsOnLoadValueDefault = false; }
        }

        public bool Required
        {
            get { return m_Required; }
            set { m_Required = value; m_IsRequiredDefault = false; }
        }

        public string RequiredMessage
        {
            get { return m_RequiredMessage; }
            set { m_RequiredMessage = value; m_IsRequiredMessageDefault = false; }
        }

        public bool DatePicker
        {
            get { return m_DatePicker; }
            set { m_DatePicker = value; m_IsDatePickerDefault = false; }
        }

        public bool DisplayFlat
        {
            get { return m_DisplayFlat; }
            set { m_DisplayFlat = value; m_IsDisplayFlatDefault = false; }
        }

        public string ThemeClass
        {
            get { return m_ThemeClass; }
            set { m_ThemeClass = value; m_IsThemeClassDefault = false; }
        }

        public string DescriptionThemeClass
        {
            get { return m_DescriptionThemeClass; }
            set { m_DescriptionThemeClass = value; m_IsDescriptionThemeClassDefault = false; }
        }

        /// <summary>
        /// Assigning a child re-parents it to this element so the child can reach Instance through
        /// the chain. Assigning null only empties the slot.
        /// </summary>
        public LinkElement Link
        {
            get { return m_Link; }
            set
            {
                m_Link = value;
                if (m_Link != null)
                    m_Link.Parent = this;
            }
        }
        public PopOverElement PopOver
        {
            get { return m_PopOver; }
            set
            {
                m_PopOver = value;
                if (m_PopOver != null)
                    m_PopOver.Parent = this;
            }
        }

        public ControlInfoElement ControlInfo
        {
            get { return m_ControlInfo; }
            set
            {
                m_ControlInfo = value;
                if (m_ControlInfo != null)
                    m_ControlInfo.Parent = this;
            }
        }

        /// <summary>
        /// The setter is internal. Only LoadFrom and SaveTo update the path from the pattern
        /// element.
        /// </summary>
        public string InternalPath
        {
            get { return m_InternalPath; }
            internal set { m_InternalPath = value; }
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Rebuilds the whole state from a pattern element of type "VariableInFormSection". It
        /// resets the state, reads each attribute value together with its default flag, then loads
        /// the known children, and finally computes the derived values in OnLoadedFrom.
        /// </summary>
        internal void LoadFrom(PatternInstanceElement element)
        {
            InternalPath = element.InternalPath;

            if (element == null)
                throw new ArgumentNullException("element");

            // Any other element type is rejected before any field has changed, apart from
            // InternalPath.
            if (element.Type != "VariableInFormSection")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "VariableInFormSection"));

            // Clears the children to null. A child that is missing from this element then stays
            // null instead of keeping an old value.
            Initialize();

            m_ElementName = element.Name;

            // These keys must match the ones SaveTo writes. "Required" and "RequiredMessage" start
            // with a capital letter, unlike the others.
            m_Name = element.Attributes.GetPropertyValue<string>("name");
            m_IsNameDefault = element.Attributes.IsPropertyDefault("name");

            // Only the reference is read here. The object is resolved on demand by the BasedOn
            // getter.
            m_BasedOnReference = element.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference");
            m_IsBasedOnDefault = element.Attributes.IsPropertyDefault("basedOn");

            m_Description = element.Attributes.GetPropertyValue<string>("description");
            m_IsDescriptionDefault = element.Attributes.IsPropertyDefault("description");

            m_Visible = element.Attributes.GetPropertyValue<bool>("visible");
            m_IsVisibleDefault = element.Attributes.IsPropertyDefault("visible");

            m_ReadOnly = element.Attributes.GetPropertyValue<bool>("readOnly");
            m_IsReadOnlyDefault = element.Attributes.IsPropertyDefault("readOnly");

            m_InviteMessage = element.Attributes.GetPropertyValue<string>("inviteMessage");
            m_IsInviteMessageDefault = element.Attributes.IsPropertyDefault("inviteMessage");

            m_Tooltip = element.Attributes.GetPropertyValue<string>("tooltip");
            m_IsTooltipDefault = element.Attributes.IsPropertyDefault("tooltip");

            m_LeftText = element.Attributes.GetPropertyValue<string>("leftText");
            m_IsLeftTextDefault = element.Attributes.IsPropertyDefault("leftText");

            m_RightText = element.Attributes.GetPropertyValue<string>("rightText");
            m_IsRightTextDefault = element.Attributes.IsPropertyDefault("rightText");

            m_ContextualHelpValue = element.Attributes.GetPropertyValue<string>("contextualHelpValue");
            m_IsContextualHelpValueDefault = element.Attributes.IsPropertyDefault("contextualHelpValue");

            m_AlternateText = element.Attributes.GetPropertyValue<string>("alternateText");
            m_IsAlternateTextDefault = element.Attributes.IsPropertyDefault("alternateText");

            m_GenerateSeparatePromptImage = element.Attributes.GetPropertyValue<bool>("generateSeparatePromptImage");
            m_IsGenerateSeparatePromptImageDefault = element.Attributes.IsPropertyDefault("generateSeparatePromptImage");

            m_Format = element.Attributes.GetPropertyValue<string>("format");
            m_IsFormatDefault = element.Attributes.IsPropertyDefault("format");

            m_MaxNumbersOfLines = element.Attributes.GetPropertyValue<int>("maxNumbersOfLines");
            m_IsMaxNumbersOfLinesDefault = element.Attributes.IsPropertyDefault("maxNumbersOfLines");

            m_OnStartValue = element.Attributes.GetPropertyValue<string>("onStartValue");
            m_IsOnStartValueDefault = element.Attributes.IsPropertyDefault("onStartValue");

            m_OnRefreshValue = element.Attributes.GetPropertyValue<string>("onRefreshValue");
            m_IsOnRefreshValueDefault = element.Attributes.IsPropertyDefault("onRefreshValue");

            m_OnLoadValue = element.Attributes.GetPropertyValue<string>("onLoadValue");
            m_IsOnLoadValueDefault = element.Attributes.IsPropertyDefault("onLoadValue");

            m_Required = element.Attributes.GetPropertyValue<bool>("Required");
            m_IsRequiredDefault = element.Attributes.IsPropertyDefault("Required");

            m_RequiredMessage = element.Attributes.GetPropertyValue<string>("RequiredMessage");
            m_IsRequiredMessageDefault = element.Attributes.IsPropertyDefault("RequiredMessage");

            m_DatePicker = element.Attributes.GetPropertyValue<bool>("datePicker");
            m_IsDatePickerDefault = element.Attributes.IsPropertyDefault("datePicker");

            m_DisplayFlat = element.Attributes.GetPropertyValue<bool>("displayFlat");
            m_IsDisplayFlatDefault = element.Attributes.IsPropertyDefault("displayFlat");

            m_ThemeClass = element.Attributes.GetPropertyValue<string>("themeClass");
            m_IsThemeClassDefault = element.Attributes.IsPropertyDefault("themeClass");

            m_DescriptionThemeClass = element.Attributes.GetPropertyValue<string>("descriptionThemeClass");
            m_IsDescriptionThemeClassDefault = element.Attributes.IsPropertyDefault("descriptionThemeClass");

            // Child names other than "link", "popOver" and "controlInfo" are ignored. If a name
            // appears twice, the later child replaces the earlier one.
            foreach (PatternInstanceElement childElement in element.Children)
            {
                string s = childElement.Name;

                switch (s)
                {
                    case "link":
                        LinkElement linkElementLink = new LinkElement();
                        linkElementLink.LoadFrom(childElement);
                        // Assigning through the property rather than the field makes this element
                        // the Parent of the loaded child.
                        Link = linkElementLink;
                        break;
                    case "popOver":
                        PopOverElement popOverElementPopOver = new PopOverElement();
                        popOverElementPopOver.LoadFrom(childElement);
                        PopOver = popOverElementPopOver;
                        break;
                    case "controlInfo":
                        ControlInfoElement controlInfoElementControlInfo = new ControlInfoElement();
                        controlInfoElementControlInfo.LoadFrom(childElement);
                        ControlInfo = controlInfoElementControlInfo;
                        break;
                }
            }

            // Runs after the attributes and children are in place, because it reads derived values
            // from the same element.
            OnLoadedFrom(element);
        }

        /// <summary>
        /// Fills the derived values ElementRelativePosition and IsCollection from the element's
        /// attributes through their property definitions. It then hands the element to
        /// LoadPropertiesFromElement.
        /// </summary>
        private void OnLoadedFrom(PatternInstanceElement element)
        {
            // Inicializa el atributo ElementRelativePosition
            ElementRelativePosition = ElementRelativePositionProperty.Instance.GetValue(element.Attributes);
            // Inicializa el atributo IsCollection
            this.IsCollection = VariableIsCollectionProperty.Instance.GetValue(element.Attributes);
            this.LoadPropertiesFromElement(element);
        }

        /// <summary>
        /// Writes the state into an emptied pattern element of type "VariableInFormSection".
        /// Attributes are written first, then the children under the same names that LoadFrom
        /// switches on, so a save followed by a load restores the element.
        /// </summary>
        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            if (element.Type != "VariableInFormSection")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "VariableInFormSection"));

            // Limpio el objeto
            element.Initialize();
            // A "PatternInstanceElementIsSerializing" marker is set silently for the duration of
            // the writes and reset silently at the end of this method.
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            // Each call below goes through SaveAttribute, which skips settings whose default flag
            // is still true and also skips null values.
            SaveAttribute(element, "name", m_Name, m_IsNameDefault);
            SaveAttribute(element, "basedOnReference", m_BasedOnReference, m_IsBasedOnDefault);
            SaveAttribute(element, "description", m_Description, m_IsDescriptionDefault);
            SaveAttribute(element, "visible", m_Visible, m_IsVisibleDefault);
            SaveAttribute(element, "readOnly", m_ReadOnly, m_IsReadOnlyDefault);
            SaveAttribute(element, "inviteMessage", m_InviteMessage, m_IsInviteMessageDefault);
            SaveAttribute(element, "tooltip", m_Tooltip, m_IsTooltipDefault);
            SaveAttribute(element, "leftText", m_LeftText, m_IsLeftTextDefault);
            SaveAttribute(element, "rightText", m_RightText, m_IsRightTextDefault);
            SaveAttribute(element, "contextualHelpValue", m_ContextualHelpValue, m_IsContextualHelpValueDefault);
            SaveAttribute(element, "alternateText", m_AlternateText, m_IsAlternateTextDefault);
            SaveAttribute(element, "generateSeparatePromptImage", m_GenerateSeparatePromptImage, m_IsGenerateSeparatePromptImageDefault);
            SaveAttribute(element, "format", m_Format, m_IsFormatDefault);
            SaveAttribute(element, "maxNumbersOfLines", m_MaxNumbersOfLines, m_IsMaxNumbersOfLinesDefault);
            SaveAttribute(element, "onStartValue", m_OnStartValue, m_IsOnStartValueDefault);
            SaveAttribute(element, "onRefreshValue", m_OnRefreshValue, m_IsOnRefreshValueDefault);
            SaveAttribute(element, "onLoadValue", m_OnLoadValue, m_IsOnLoadValueDefault);
            SaveAttribute(element, "Required", m_Required, m_IsRequiredDefault);
            SaveAttribute(element, "RequiredMessage", m_RequiredMessage, m_IsRequiredMessageDefault);
            SaveAttribute(element, "datePicker", m_DatePicker, m_IsDatePickerDefault);
            SaveAttribute(element, "displayFlat", m_DisplayFlat, m_IsDisplayFlatDefault);
            SaveAttribute(element, "themeClass", m_ThemeClass, m_IsThemeClassDefault);
            SaveAttribute(element, "descriptionThemeClass", m_DescriptionThemeClass, m_IsDescriptionThemeClassDefault);

            // Each child is written into a freshly added element whose name is the key that
            // LoadFrom and GetElement look for.
            if (m_Link != null)
            {
                PatternInstanceElement childElement = element.Children.AddNewElement("link");
                m_Link.SaveTo(childElement);
            }

            if (m_PopOver != null)
            {
                PatternInstanceElement childElement = element.Children.AddNewElement("popOver");
                m_PopOver.SaveTo(childElement);
            }

            if (m_ControlInfo != null)
            {
                PatternInstanceElement childElement = element.Children.AddNewElement("controlInfo");
                m_ControlInfo.SaveTo(childElement);
            }

            // Takes the element's path after saving, so InternalPath reflects where this element
            // was last written.
            InternalPath = element.InternalPath;

            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        /// <summary>
        /// Writes one attribute only when it was explicitly set and is not null. For example, a
        /// Description set to null has its flag cleared but is still left out, exactly like an
        /// untouched description.
        /// </summary>
        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if (!isAttDefault && attValue != null)
            {
                element.Attributes.SilentSetPropertyValue(attName, attValue);
            }
        }
        #endregion

        #region Clone
        /// <summary>
        /// Builds a deep copy through the public setters. Every copied setting is therefore marked
        /// non-default in the copy, even if it was a default in the source. The copy has no Parent
        /// and no InternalPath. Reading BasedOn on the source may resolve its reference first,
        /// which needs the source to be attached.
        /// </summary>
        public VariableInFormSectionElement Clone()
        {
            VariableInFormSectionElement newElement = new VariableInFormSectionElement();
            newElement.Name = this.Name;
            newElement.BasedOn = this.BasedOn;
            newElement.Description = this.Description;
            newElement.Visible = this.Visible;
            newElement.ReadOnly = this.ReadOnly;
            newElement.InviteMessage = this.InviteMessage;
            newElement.Tooltip = this.Tooltip;
            newElement.LeftText = this.LeftText;
            newElement.RightText = this.RightText;
            newElement.ContextualHelpValue = this.ContextualHelpValue;
            newElement.AlternateText = this.AlternateText;
            newElement.GenerateSeparatePromptImage = this.GenerateSeparatePromptImage;
            newElement.Format = this.Format;
            newElement.MaxNumbersOfLines = this.MaxNumbersOfLines;
            newElement.OnStartValue = this.OnStartValue;
            newElement.OnRefreshValue = this.OnRefreshValue;
            newElement.OnLoadValue = this.OnLoadValue;
            newElement.Required = this.Required;
            newElement.RequiredMessage = this.RequiredMessage;
            newElement.DatePicker = this.DatePicker;
            newElement.DisplayFlat = this.DisplayFlat;
            newElement.ThemeClass = this.ThemeClass;
            newElement.DescriptionThemeClass = this.DescriptionThemeClass;
            // Children are cloned instead of shared. The setters on the copy make it their Parent.
            if (Link != null)
            {
                newElement.Link = Link.Clone();
            }
            if (PopOver != null)
            {
                newElement.PopOver = PopOver.Clone();
            }
            if (ControlInfo != null)
            {
                newElement.ControlInfo = ControlInfo.Clone();
            }
            return newElement;
        }

        /// <summary>
        /// Same deep copy, typed for IValriRexInstanceElement.
        /// </summary>
        IValriRexInstanceElement IValriRexInstanceElement.Clone()
        {
            return Clone();
        }
        #endregion

        #region Get Element

        /// <summary>
        /// Resolves a path of child segments to a nested element. An empty path returns this
        /// element. The first segment is parsed into a name and an id (the id is not used here),
        /// removed, and the rest is passed to the matching child.
        /// </summary>
        internal object GetElement(System.Collections.Generic.List<string> path)
        {
            if (path.Count == 0)
                return this;

            string childName;
            int childId;

            // The caller's list is changed in place. After a successful walk it has been emptied
            // segment by segment.
            ValriRexInstance.ParseChildPath(path[0], out childName, out childId);

            path.RemoveAt(0);

            // For example, ["popOver", ...] passes the remaining segments to PopOver.GetElement. A
            // known child name with no child set gives null, while an unknown name throws.
            switch (childName)
            {
                case "link":
                    if (Link != null)
                        return Link.GetElement(path);
                    break;
                case "popOver":
                    if (PopOver != null)
                        return PopOver.GetElement(path);
                    break;
                case "controlInfo":
                    if (ControlInfo != null)
                        return ControlInfo.GetElement(path);
                    break;
                default:
                    throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
            }

            return null;
        }

        #endregion

        #region ToString()
        /// <summary>
        /// Shows only Name. A null Name formats as an empty string.
        /// </summary>
        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}", Name);
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Values that Format can hold. Default is the starting value of m_Format.
        /// </summary>
        public static class FormatValue
        {
            public const string Default = "<default>";

            public const string Text = "Text";

            public const string HTML = "HTML";

            public const string RawHTML = "Raw HTML";

            public const string TextWithMeaningfulSpaces = "Text with meaningful spaces";
        }

        #endregion

        #region Helpers For Templates

        #region Overrides

        /// <summary>
        /// The overrides in this region let the inherited template code read this element's
        /// settings under the common getter names.
        /// </summary>
        public override ITypedObject GetTypeInfo()
        {
            return this.TypeInfo;
        }

        public override string GetDescription()
        {
            return this.Description;
        }

        public override bool GetVisible()
        {
            return this.Visible;
        }

        public override string GetThemeClass()
        {
            return this.ThemeClass;
        }

        public override string GetFormat()
        {
            return this.Format;
        }

        public override string GetContextualHelpValue()
        {
            return this.ContextualHelpValue;
        }

        public override CommonLink GetLink()
        {
            // Goes through ILink, which exposes Link as a CommonLink.
            return this.ILink;
        }

        public override CommonPopOver GetPopOver()
        {
            return this.PopOver;
        }

        public override string GetLeftText()
        {
            return this.LeftText;
        }

        public override string GetRightText()
        {
            return this.RightText;
        }

        public override bool IsRequired()
        {
            return this.Required;
        }

        public override CommonControlInfo GetControlInfo()
        {
            return this.ControlInfo;
        }

        public override ElementRelativePositionEnum GetElementRelativePosition()
        {
            return this.ElementRelativePosition;
        }

        public override string GetName()
        {
            return this.Name;
        }

        public override KBObject GetBasedOn()
        {
            return this.BasedOn;
        }

        public override string GetBasedOnName()
        {
            return this.BasedOnName;
        }

        public override bool GetReadOnly()
        {
            return this.ReadOnly;
        }

        public override string GetDescriptionThemeClass()
        {
            return this.DescriptionThemeClass;
        }

        public override string GetOnStartValue()
        {
            return this.OnStartValue;
        }

        public override string GetOnRefreshValue()
        {
            return this.OnRefreshValue;
        }

        public override string GetOnLoadValue()
        {
            return this.OnLoadValue;
        }

        public override bool GetDatePicker()
        {
            return this.DatePicker;
        }

        public override bool GetDisplayFlat()
        {
            return this.DisplayFlat;
        }

        public override CommonPromptInItem GetPrompt()
        {
            // Variables in a form section supply no prompt item, so this is null every time.
            return null;
        }

        public override string GetTooltip()
        {
            return Tooltip;
        }

        public override string GetAlternateText()
        {
            return this.AlternateText;
        }

        public override string GetInviteMessage()
        {
            return this.InviteMessage;
        }

        public override int GetMaxNumberOfLines()
        {
            return this.MaxNumbersOfLines;
        }

        #endregion

        /// <summary>
        /// Control id of the required-symbol text block, for example "TextBlock_RequiredCustomer"
        /// for the name "Customer". HtmlDescription creates the block and
        /// AppendRequiredUIInitializationForReadonlyModes hides it by this id.
        /// </summary>
        protected string GetRequiredTextBlockControlId()
        {
            return "TextBlock_Required" + this.GetName();
        }

        /// <summary>
        /// Propeidad calculada que indica la forma en que un elemento hijo se debe posicionar en relacion al elemento padre.
        /// </summary>
        public ElementRelativePositionEnum ElementRelativePosition { get; private set; }

        /// <summary>
        /// Asks the item helper for the required-symbol class and merges it with the description
        /// theme class through Helper.MergeProperty.
        /// </summary>
        protected string GetRequiredSymbolThemeClass()
        {
            string required = this.GetIGetItemHelper().GetItemHelper(this).RequiredSymbolThemeClass(new System.Collections.Generic.Dictionary<string, object>(), this);
            return Helper.MergeProperty(GetDescriptionThemeClass(), required);
        }

        /// <summary>
        /// Read from the instance settings, so the element must be attached.
        /// </summary>
        protected string GetRequiredSymbol()
        {
            return Instance.Settings.Labels.RequiredSymbol;
        }
        /// <summary>
        /// Obtiene la configuracion de descripcion antes o despues para el Page Control.
        /// </summary>
        /// <returns>DescriptionLayoutValue</returns>
        public override DescriptionLayoutValue DescriptionLayout()
        {
            // Inside an enclosing AttributesInFormSectionElement, the section's DescriptionsLayout
            // and the model-wide "TransactionDescriptionsLayout" setting are both passed to
            // ValidValue. Without such an ancestor, only the model setting is converted.
            if (this.FindParent(this) != null)
            {
                return Helper.ToDescriptionLayoutValue(Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(this.FindParent(this).DescriptionsLayout, SELDAZOGeneralSettings.Get(Instance.Model).GetPropertyValue<string>("TransactionDescriptionsLayout")));
            }
            return Helper.ToDescriptionLayoutValue(SELDAZOGeneralSettings.Get(Instance.Model).GetPropertyValue<string>("TransactionDescriptionsLayout"));
        }
        /// <summary>
        /// Obtiene la TA Form asociada.
        /// </summary>
        /// <param name="item">VariableInFormSectionElement</param>
        /// <returns>AttributesInFormSectionElement</returns>
        public AttributesInFormSectionElement FindParent(IK2BInstanceElement item)
        {
            // Climbs recursively and returns the nearest AttributesInFormSectionElement ancestor
            // of item, not item itself. It returns null once a null parent is reached.
            if (item.Parent == null)
            {
                return null;
            }
            if (item.Parent is AttributesInFormSectionElement)
            {
                return item.Parent as AttributesInFormSectionElement;
            }
            return FindParent(item.Parent);
        }

        #endregion

        #region Properties for templates

        /// <summary>
        /// Exposes Link as CommonLink for the template code and for GetLink.
        /// </summary>
        public CommonLink ILink
        {
            get { return this.Link; }
        }

        #endregion

        /// <summary>
        /// Emits event code only when contextual help text exists, the instance is generating
        /// responsive output, and the variable is visible. The code sets the help image's tooltip
        /// to the help value and hides the image when &amp;Mode is the display or delete mode.
        /// </summary>
        internal void AppendInitializeContextualHelpImageEventCode(System.Text.StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(this.ContextualHelpValue) && Instance.IsGeneratingResponsive)
            {
                if (this.Visible)
                {
                    sb.AppendLine(GetContextualHelpImageControlName() + ".TooltipText = " + GetContextualHelpValue());
                    sb.AppendLine("If &Mode = K2BTrnMode.Display or &Mode = K2BTrnMode.Delete");
                    sb.AppendLine(GetContextualHelpImageControlName() + ".Visible = false");
                    sb.AppendLine("EndIf");
                }
               
            }

        }

        /// <summary>
        /// When Required, wraps one Error rule in a "[web]" block. For message M and variable V it
        /// emits the lines "[web]", "{", "Error('M') if V.IsEmpty();" and "}". The message is
        /// inserted between single quotes exactly as stored.
        /// </summary>
        internal void AppendRequiredRules(System.Text.StringBuilder rules)
        {
            if (this.Required)
            {
                rules.AppendLine("[web]\n{");
                // A based-on object whose type is BOOLEAN gets the "on aftervalidate" suffix.
                // Reading BasedOn may resolve the reference, which needs Instance.
                if (BasedOn as ITypedObject != null && (BasedOn as ITypedObject).Type == eDBType.BOOLEAN)
                {
                    rules.AppendLine("Error('" + RequiredMessage + "') if " + this.VariableName + ".IsEmpty() on aftervalidate;");

                }
                else
                {
                    rules.AppendLine("Error('" + RequiredMessage + "') if " + this.VariableName + ".IsEmpty();");
                }
                rules.AppendLine("}");
            }
        }

        /// <summary>
        /// Appends a single accept rule for the variable, with no conditions.
        /// </summary>
        internal void AppendAcceptRule(System.Text.StringBuilder rules)
        {
            rules.AppendLine("accept(" + this.VariableName + ");");
        }

        /// <summary>
        /// Convierte las clases del tema en una expresion de StyleClass para las reglas.
        /// </summary>
        public string SplitThemeClassForRule(string themeClass)
        {
            // Turns space-separated classes into a concatenation expression. "A  B" splits into
            // "A", "" and "B". The empty piece is dropped, which gives StyleClass:A + !" " +
            // StyleClass:B. A single class "A" gives StyleClass:A. A null argument throws from
            // Contains.
            if (themeClass.Contains(" "))
            {
                return string.Join(" + !\" \" +  ", themeClass.Split(' ').Where(s=>!string.IsNullOrEmpty(s)).Select(classInTheme => "StyleClass:" + classInTheme));
            }
            return "StyleClass:" + themeClass;

        }

        /// <summary>
        /// Setea la clase que hace los atributos readonly y obligatorios.
        /// </summary>
        public void AppendRequiredUIInitializationForReadonlyModes(bool isGeneratingResponsive, System.Text.StringBuilder sb)
        {
            // Outside responsive generation, the only step is hiding the required-symbol text
            // block.
            if (!isGeneratingResponsive)
            {
                sb.AppendLine(GetRequiredTextBlockControlId() + ".Visible = false");
            }
            else
            {
                // In responsive generation, the variable's class is set to its standard theme plus
                // Attribute_RequiredReadOnly. The separate description block, if there is one,
                // gets Attribute_RequiredReadOnlyLabel.
                ITabularSectionThemeHelper theme = Instance.GetItemHelper(this);
                string standardTheme = theme.StandardThemeClass(new System.Collections.Generic.Dictionary<string, object>(), this);

                // A separate description needs the helper to agree and, in addition, either the
                // default relative position or a non-empty description.
                bool generateSeparateDescription = TabularWebFormHelper.ShouldGenerateSeparateDescription(GetDescription(), GetLeftText(), GetRightText(), IsRequired()) && (ElementRelativePosition == ElementRelativePositionEnum.Default || !string.IsNullOrEmpty(GetDescription()));

                string classToAddToReadOnlyAttribute = SplitThemeClassForRule(standardTheme);
                sb.AppendLine($"{this.VariableName}.{GetClassPropertyName()} = {classToAddToReadOnlyAttribute} + !\" \" + StyleClass:Attribute_RequiredReadOnly");
                // Inside a LevelGridElement ancestor there is no separate description block to
                // restyle, so the line is skipped.
                if (generateSeparateDescription && !this.IsInGrid())
                {
                    string standardDescriptionTheme = theme.StandardDescriptionThemeClass(new System.Collections.Generic.Dictionary<string, object>(), this);
                    string descriptionControlId = TabularWebFormHelper.GetDescriptionTextBlockControlId(GetName());
                    sb.AppendLine( $"{descriptionControlId}.Class = {SplitThemeClassForRule(standardDescriptionTheme)} + !\" \" +  StyleClass:Attribute_RequiredReadOnlyLabel");
                }
            }
        }

        private object GetClassPropertyName()
        {
            // Checkboxes take their class through "AttributeClass" and every other control through
            // "Class". A null ControlInfo makes the comparison false, which gives "Class".
            return GetControlInfo()?.ControlType == Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.CheckBox ? "AttributeClass" : "Class";
        }

        /// <summary>
        /// Setea la clase que hace los atributos obligatorios.
        /// </summary>
        public void AppendRequiredUIInitializationForEditableModes(System.Text.StringBuilder sb)
        {
            // Editable-mode counterpart of the responsive branch above. It uses Attribute_Required
            // and Attribute_RequiredLabel and has no check of the responsive flag.
            ITabularSectionThemeHelper theme = Instance.GetItemHelper(this);
            string standardTheme = theme.StandardThemeClass(new System.Collections.Generic.Dictionary<string, object>(), this);
            bool generateSeparateDescription = TabularWebFormHelper.ShouldGenerateSeparateDescription(GetDescription(), GetLeftText(), GetRightText(), IsRequired()) && (ElementRelativePosition == ElementRelativePositionEnum.Default || !string.IsNullOrEmpty(GetDescription()));
            string classToAddToReadOnlyAttribute = SplitThemeClassForRule(standardTheme);
                sb.AppendLine($"{this.VariableName}.{GetClassPropertyName()} = {classToAddToReadOnlyAttribute} + !\" \" +  StyleClass:Attribute_Required");
            if (generateSeparateDescription && !this.IsInGrid())
            {
                string standardDescriptionTheme = theme.StandardDescriptionThemeClass(new System.Collections.Generic.Dictionary<string, object>(), this);
                string descriptionControlId = TabularWebFormHelper.GetDescriptionTextBlockControlId(GetName());
                sb.AppendLine($"{descriptionControlId}.Class = {SplitThemeClassForRule(standardDescriptionTheme)} + !\" \" +  StyleClass:Attribute_RequiredLabel");
            }
        }

        /// <summary>
        /// Indica si el atributo esta dentro de una grilla.
        /// </summary>
        /// <returns>bool</returns>
        public bool IsInAnyGrid()
        {
            // Looks through all ancestors for a LevelGridElement or a LevelFreeStyleElement.
            // IsInGrid accepts only LevelGridElement.
            var parent = Parent;
            while (parent != null)
            {
                if (parent is LevelGridElement || parent is LevelFreeStyleElement)
                {
                    return true;

                }
                parent = parent.Parent;

            }
            return false;
        }

        /// <summary>
        /// Used to skip restyling the separate description when any ancestor is a LevelGridElement.
        /// </summary>
        private bool IsInGrid(){
            var parent = Parent;
            while (parent != null)
            {
                if (parent is LevelGridElement)
                {
                    return true;
                }
                parent = parent.Parent;
            }
            return false;
        }
        #region Helpers for abstract
        /// <summary>
        /// Devuelve el html del control, con la imagen del prompt separada si corresponde.
        /// </summary>
        /// <param name="properties">La configuración personalizada para el control.</param>
        public override string HtmlValue(System.Collections.Generic.Dictionary<string, object> properties)
        {
            // Without a separate prompt image, the base HTML is used unchanged.
            if (!GenerateSeparatePromptImage)
            {
                return base.HtmlValue(properties);
            }
            // The prompt image comes from the model's PROMPT_IMAGE property. The image control id
            // is "ImagePrompt" plus the name.
            Image promptImage = Instance.Model.GetPropertyValue<LocalizableImageReference>("PROMPT_IMAGE").GetKBObject(Instance.Model) as Image;
            string promptImageHtml = WebForm.Image("ImagePrompt" + GetName(), "gx-prompt Image", promptImage.Key.ToString());
            ITabularSectionThemeHelper theme = this.GetIGetItemHelper().GetItemHelper(this);
            string controlThemeClass;
            System.Collections.Generic.Dictionary<string, object> controlProperties;
            GetPropertiesAndThemeForControl(theme, properties, out controlThemeClass, out controlProperties);
            // Caller-supplied USE_DATEPICKER and FLAT_DATEPICKER entries win. FLAT_DATEPICKER is
            // added only when the date picker is on.
            if (!controlProperties.ContainsKey("USE_DATEPICKER"))
            {
                controlProperties.Add("USE_DATEPICKER", GetDatePicker());
            }
            if (GetDatePicker() && !controlProperties.ContainsKey("FLAT_DATEPICKER"))
            {
                controlProperties.Add("FLAT_DATEPICKER", GetDisplayFlat());
            }
            // With left or right text, the order is: left text block, variable control (own theme
            // class merged with the control class), prompt image, right text block.
            if (!string.IsNullOrEmpty(GetRightText()) || !string.IsNullOrEmpty(GetLeftText()))
            {
                string name = GetName();
                System.Text.StringBuilder html = new System.Text.StringBuilder();
                if (!string.IsNullOrEmpty(GetLeftText()))
                {
                    html.Append(WebForm.TextBlock(string.Format("{0}LeftText", name), CommonAttribute.GetLeftTextClasses(theme, this), GetLeftText()));
                }
                html.Append(WebForm.Variable(GetName(), Helper.MergeProperty(GetThemeClass(), controlThemeClass), null, controlProperties));
                html.Append(promptImageHtml);
                if (!string.IsNullOrEmpty(GetRightText()))
                {
                    html.Append(WebForm.TextBlock(string.Format("{0}RightText", name), theme.StandardRightTextThemeClass(this), GetRightText()));
                }
                return html.ToString();
            }
            // Without side texts, the variable uses only the control theme class, followed
            // directly by the prompt image.
            return WebForm.Variable(GetName(), controlThemeClass, null, controlProperties) + promptImageHtml;
        }
        /// <summary>
        /// Devuelve el html de la descripción del control.
        /// </summary>
        /// <param name="properties">La configuración personalizada para el control.</param>
        public override string HtmlDescription(System.Collections.Generic.Dictionary<string, object> properties)
        {
            // Only required variables get the custom label. The others use the base description.
            if (!Required)
            {
                return base.HtmlDescription(properties);
            }
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            // The required-symbol block always comes first. It uses the id from
            // GetRequiredTextBlockControlId, which the readonly-mode code hides.
            html.Append(WebForm.TextBlock(GetRequiredTextBlockControlId(), GetRequiredSymbolThemeClass(), GetRequiredSymbol(), properties));

            // An empty description leaves only the required symbol. Otherwise a "TextBlock" plus
            // name block follows with the merged required-description class.
            if (!string.IsNullOrEmpty(Description))
            {
                string standardDescriptionThemeClass = this.GetIGetItemHelper().GetItemHelper(this).RequiredDescriptionThemeClass(new System.Collections.Generic.Dictionary<string, object>(), this);
                html.Append(WebForm.TextBlock("TextBlock" + GetName(), Helper.MergeProperty(GetDescriptionThemeClass(), standardDescriptionThemeClass), GetDescription(), properties));
            }

            return html.ToString();
        }

        #endregion

        #region Abstract Layout
        /// <summary>
        /// Determina si el valor de la variable debe definirse en un text block separado del input
        /// </summary>
        /// <returns>bool</returns>
        public override bool ForceGenerateSeparateDescription()
        {
            // A separate prompt image also forces the description into its own block, on top of
            // whatever the base class decides.
            return base.ForceGenerateSeparateDescription() || GenerateSeparatePromptImage;
        }

        /// <summary>
        /// Abstract del view de un atributo. 
        /// </summary>
        /// <param name="properties">Lista de propiedades que se pasa al abstract.</param>
        public override string AbstractLayoutValue(System.Collections.Generic.Dictionary<string, object> properties)
        {
            // Both branches start from the base layout. With the flag set, SeparatePromptImage
            // rewrites that layout for this variable's name using the model.
            if (!GenerateSeparatePromptImage)
            {
                return base.AbstractLayoutValue(properties);
            }
            string htmlValue = base.AbstractLayoutValue(properties);
            string attributeName = GetName();
            return TabularAbstractFormHelper.SeparatePromptImage(Instance.Model, attributeName, htmlValue);
        }

        #endregion
    }
}
