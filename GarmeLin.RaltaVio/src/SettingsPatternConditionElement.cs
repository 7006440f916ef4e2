using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using LanviRa.Resources;


namespace GarmeLin.RaltaVio
{
    /// <summary>
    /// A leaf condition that checks whether the generated form has one named screen part, such as
    /// filters, actions, paging or a form section.
    /// </summary>
    public class SettingsPatternConditionElement : ISettingsPatternConditionElement, IValidateRule, IRaltaVioSettingsElement
    {
        protected string m_ElementName;

        // Element attributes
        private string m_Condition;
        private bool m_IsConditionDefault;

        // Parent object
        private IRaltaVioSettingsElement m_Parent;

        // Other fields
        private string m_InternalPath;   // The path inside the pattern instance object of the element that corresponds to this object

        /// <summary>
        /// Each condition name maps to one helper check. The string passed with action and section
        /// checks has to match the placement names the helper recognises, for example "Top (Left)".
        /// </summary>
        public bool IsValid(BaseObjectLayoutHelper webFormHelper, IReplaceObjectLayoutObject baseAllObject)
        {
            switch (Condition)
            {
                case SettingsPatternConditionElement.ConditionValue.BottomActions:
                    return webFormHelper.HasActions(baseAllObject, "Bottom");
                case SettingsPatternConditionElement.ConditionValue.BottomFixedData:
                    return webFormHelper.HasBottomFixedData(baseAllObject);
                case SettingsPatternConditionElement.ConditionValue.Filters:
                    return webFormHelper.HasFilters(baseAllObject);
                case SettingsPatternConditionElement.ConditionValue.FirstRowFixedData:
                    return webFormHelper.HasFirstRowFixedData(baseAllObject);
                case SettingsPatternConditionElement.ConditionValue.TopActions:
                    return webFormHelper.HasActions(baseAllObject, "Top");
                case SettingsPatternConditionElement.ConditionValue.TopLeftActions:
                    return webFormHelper.HasActions(baseAllObject, "Top (Left)");
                case SettingsPatternConditionElement.ConditionValue.TopRightActions:
                    return webFormHelper.HasActions(baseAllObject, "Top (Right)");
                case SettingsPatternConditionElement.ConditionValue.UserPagingCaption:
                    return webFormHelper.HasUserPagingCaption(baseAllObject);
                // Left and right paging run the same check. Paging that is present makes both
                // conditions true, whichever side it is on.
                case SettingsPatternConditionElement.ConditionValue.UserPagingLeft:
                    return webFormHelper.HasUserPaging(baseAllObject);
                case SettingsPatternConditionElement.ConditionValue.UserPagingRight:
                    return webFormHelper.HasUserPaging(baseAllObject);
                case SettingsPatternConditionElement.ConditionValue.OrderByComboBox:
                    return webFormHelper.HasOrderByCombo(baseAllObject);
                case SettingsPatternConditionElement.ConditionValue.FormSectionBottom:
                    return webFormHelper.HasFormSection(baseAllObject, "Bottom");
                case SettingsPatternConditionElement.ConditionValue.FormSectionTop:
                    return webFormHelper.HasFormSection(baseAllObject, "Top");
                case SettingsPatternConditionElement.ConditionValue.FormSectionRight:
                    return webFormHelper.HasFormSection(baseAllObject, "Right");
                case SettingsPatternConditionElement.ConditionValue.FormSectionLeft:
                    return webFormHelper.HasFormSection(baseAllObject, "Left");
                // An unrecognised condition name, including null, raises a
                // PatternApplicationException with a localized message instead of returning false.
                default:
                    throw new PatternApplicationException(string.Format(Messages.PatternConditionNotFoundExceptionMessage, Condition));
            }
        }


        /// <summary>
        /// Creates an empty element.
        /// </summary>
        public SettingsPatternConditionElement()
        {
            Initialize();
        }

        /// <summary>
        /// Initializes the state of the object.
        /// </summary>
        public void Initialize()
        {
            // Fields
            m_ElementName = "<Unknown>";
            
            // Default values for element attributes
            m_Condition = SettingsPatternConditionElement.ConditionValue.Filters;
            // A new element counts as a Filters check, but it is marked default, so SaveTo leaves
            // the attribute unset.
            m_IsConditionDefault = true;
        }

        /// <summary>
        /// Returns the settings object this element belongs to.
        /// </summary>
        public RaltaVioSettings Settings => Parent.Settings;

        /// <summary>
        /// Parent object.
        /// </summary>
        public IRaltaVioSettingsElement Parent
        {
            get { return m_Parent; }
            internal set { m_Parent = value; }
        }

        IRaltaVioSettingsElement IRaltaVioSettingsElement.Parent => Parent;

        /// <summary>
        /// Returns the element name, which depends on the type of element it is.
        /// </summary>
        internal string ElementName => m_ElementName;

        /// <summary>
        /// The name of the pattern item for the condition.
        /// </summary>
        public string Condition
        {
            get { return m_Condition; }
            // Any assignment marks the condition as explicit, so it is written on save even when
            // it equals the default.
            set
            {
                m_Condition = value;
                m_IsConditionDefault = false;
            }
        }

        /// <summary>
        /// The path inside the pattern instance object of the element that corresponds to this object.
        /// </summary>
        public string InternalPath
        {
            get { return m_InternalPath; }
            internal set { m_InternalPath = value; }
        }

        internal void LoadFrom(PatternInstanceElement element)
        {
            InternalPath = element.InternalPath;

            #region Initial checks
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "PatternCondition")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "PatternCondition"));
            #endregion

            // Initialize the object state
            Initialize();

            // Set data members
            m_ElementName = element.Name;
            // Get the settings for Condition element attribute
            m_Condition = element.Attributes.GetPropertyValue<string>("Condition");
            // Keeps the stored-or-default state so that a load followed by a save does not turn an
            // inherited default into an explicit value.
            m_IsConditionDefault = element.Attributes.IsPropertyDefault("Condition");
        }

        /// <summary>
        /// Writes this leaf into an element of type "PatternCondition". This element has no
        /// children, only the Condition attribute.
        /// </summary>
        internal void SaveTo(PatternInstanceElement element)
        {
            #region Initial checks
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "PatternCondition")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "PatternCondition"));
            #endregion

            // Initializes the element, removing those children and attributes if they are already present
            element.Initialize();
            // Indicate the element attributes are being serialized
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            // Set the settings in the Condition element attribute
            SaveAttribute(element, "Condition", m_Condition, m_IsConditionDefault);

            // Get the resulting internal path
            InternalPath = element.InternalPath;

            // Indicate the element attributes are no longer being serialized
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        /// <summary>
        /// Assigns the default value to an attribute if it's default or null.
        /// </summary>
        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            // A default or null condition is not written, so the element keeps the pattern
            // default.
            if (!isAttDefault && (attValue != null))
                element.Attributes.SilentSetPropertyValue(attName, attValue);
        }

        /// <summary>
        /// Create a copy of this object.
        /// </summary>
        public SettingsPatternConditionElement Clone()
        {
            // The copy has no parent. It gets one when the copy is attached to a group or a rule.
            SettingsPatternConditionElement newElement = new SettingsPatternConditionElement();

            // Copy the element properties
            newElement.Condition = Condition;

            return newElement;
        }

        IRaltaVioSettingsElement IRaltaVioSettingsElement.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// This is a leaf. An empty path returns this element, and any further segment throws,
        /// because it has no children to resolve.
        /// </summary>
        internal object GetElement(List<string> path)
        {
            if (path.Count == 0) return this;
            string childType = path[0];
            throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childType, this.GetType()));
        }


        /// <summary>
        /// Gets the display text for this item.
        /// </summary>
        public override string ToString()
        {
            return $"{Condition}";
        }

        /// <summary>
        /// Attribute value constants
        /// </summary>
        public static class ConditionValue
        {
            /// <summary>
            /// These are the stored condition names. IsValid compares against these exact strings,
            /// so renaming one breaks rules that were saved under the old name.
            /// </summary>
            public const string Filters = "Filters";
            public const string BottomActions = "BottomActions";
            public const string TopLeftActions = "TopLeftActions";
            public const string TopRightActions = "TopRightActions";
            public const string TopActions = "TopActions";
            public const string FirstRowFixedData = "FirstRowFixedData";
            public const string BottomFixedData = "BottomFixedData";
            public const string UserPagingLeft = "UserPagingLeft";
            public const string UserPagingRight = "UserPagingRight";
            public const string UserPagingCaption = "UserPagingCaption";
            public const string FormSectionTop = "FormSectionTop";
            public const string FormSectionBottom = "FormSectionBottom";
            public const string FormSectionLeft = "FormSectionLeft";
            public const string FormSectionRight = "FormSectionRight";
            public const string OrderByComboBox = "OrderByComboBox";
        }
    }
}
