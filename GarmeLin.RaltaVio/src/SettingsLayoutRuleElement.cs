/*
 * Models one layout rule in the settings tree: a node with at most one condition-operator child,
 * one pattern-condition child and one transformations child, each optional. LoadFrom rebuilds the
 * node from a pattern instance element of type LayoutRule, and Clone makes a deep copy; both
 * attach children through the property setters, so each attached child gets this rule as its
 * Parent. SaveTo writes the present children back, one child element each, through the children's
 * own SaveTo. GetElement resolves a list of path segments by stepping into the named child and
 * passing it the rest of the path.
 */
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

namespace GarmeLin.RaltaVio
{
    public class SettingsLayoutRuleElement : BaseSettingsLayoutRuleElement, ISettingsLayoutRuleElement, IValidateRule, IRaltaVioSettingsElement
    {
        protected string m_ElementName;

        // Children elements
        private SettingsConditionOpElement m_ConditionOp;
        private SettingsPatternConditionElement m_PatternCondition;
        private SettingsTransformationsElement m_Transformations;
        
        // Parent object
        private SettingsPromptRulesLayoutElement m_Parent;

        // Other fields
        private string m_InternalPath;   // The path inside the pattern instance object of the element that corresponds to this object

        /// <summary>
        /// Interface-typed views of the three children; each returns null while that child is
        /// absent.
        /// </summary>
        public ISettingsConditionOpElement IConditionOp => ConditionOp;
        public ISettingsPatternConditionElement IPatternCondition => PatternCondition;
        /// <summary>
        /// Overrides the base member to return this rule itself.
        /// </summary>
        protected override ISettingsLayoutRuleElement ISettingsLayoutRuleElement => this;
        public ISettingsTransformationsElement ITransformations => Transformations;

        /// <summary>
        /// Creates an empty element.
        /// </summary>
        public SettingsLayoutRuleElement()
        {
            // A new rule starts with all three children null, so it has no condition or
            // transformations until one is assigned or loaded.
            Initialize();
        }

        /// <summary>
        /// Initializes the state of the object.
        /// </summary>
        public void Initialize()
        {
            // Fields
            m_ElementName = "<Unknown>";
            
            // LoadFrom also calls this method, so reloading drops any children held before; a
            // dropped child keeps its old Parent link because nothing clears it.
            m_ConditionOp = null;
            m_PatternCondition = null;
            m_Transformations = null;
        }


        /// <summary>
        /// Returns the settings object this element belongs to.
        /// </summary>
        public RaltaVioSettings Settings => ((IRaltaVioSettingsElement)Parent).Settings;

        /// <summary>
        /// Parent object.
        /// </summary>
        public SettingsPromptRulesLayoutElement Parent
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
        /// Condition Op child element of this rule.
        /// </summary>
        public SettingsConditionOpElement ConditionOp
        { 
            get { return m_ConditionOp; }
            set 
            { 
                // A non-null value is made a child of this rule by pointing its Parent here;
                // assigning null only drops the reference and leaves the old child's Parent
                // untouched. The same object assigned to two rules ends up pointing at whichever
                // rule set it last.
                m_ConditionOp = value;
                if (m_ConditionOp != null)
                    m_ConditionOp.Parent = this;
            }
        }

        /// <summary>
        /// Pattern Condition child element of this rule.
        /// </summary>
        public SettingsPatternConditionElement PatternCondition
        { 
            get { return m_PatternCondition; }
            set 
            { 
                m_PatternCondition = value;
                if (m_PatternCondition != null)
                    m_PatternCondition.Parent = this;
            }
        }

        /// <summary>
        /// Transformations child element of this rule.
        /// </summary>
        public SettingsTransformationsElement Transformations
        { 
            get { return m_Transformations; }
            set 
            { 
                m_Transformations = value;
                if (m_Transformations != null)
                    m_Transformations.Parent = this;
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

        /// <summary>
        /// Replaces this rule's state with the content of element; children whose Name is none of
        /// the three known names are skipped without error.
        /// </summary>
        internal void LoadFrom(PatternInstanceElement element)
        {
            InternalPath = element.InternalPath;

            #region Initial checks
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "LayoutRule")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "LayoutRule"));
            #endregion

            // Initialize the object state
            Initialize();

            // Set data members
            m_ElementName = element.Name;

            // Load child items
            foreach (PatternInstanceElement instanceChildElement in element.Children)
            {
                // Children are matched by Name; if two children share a name the later one
                // replaces the earlier, so two ConditionOp children leave only the second
                // attached.
                switch (instanceChildElement.Name)
                {
                    case "ConditionOp":
                        SettingsConditionOpElement settingsConditionOpElement = new SettingsConditionOpElement();
                        // The child loads its own subtree before the setter attaches it, so its
                        // Parent is set to this rule once it is fully built.
                        settingsConditionOpElement.LoadFrom(instanceChildElement);
                        ConditionOp = settingsConditionOpElement;
                        break;
                    case "PatternCondition":
                        SettingsPatternConditionElement patternConditionElement = new SettingsPatternConditionElement();
                        patternConditionElement.LoadFrom(instanceChildElement);
                        PatternCondition = patternConditionElement;
                        break;
                    case "Transformations":
                        SettingsTransformationsElement settingsTransformationsElement = new SettingsTransformationsElement();
                        settingsTransformationsElement.LoadFrom(instanceChildElement);
                        Transformations = settingsTransformationsElement;
                        break;
                }
            }
        }

        /// <summary>
        /// Clears element, then adds one child element per non-null child, always in the order
        /// ConditionOp, PatternCondition, Transformations, whatever order they were loaded in;
        /// absent children add nothing.
        /// </summary>
        internal void SaveTo(PatternInstanceElement element)
        {
            #region Initial checks
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "LayoutRule")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "LayoutRule"));
            #endregion

            // Initializes the element, removing those children and attributes if they are already present
            element.Initialize();

            // Save child items
            if (m_ConditionOp != null)
            {
                PatternInstanceElement childElement = element.Children.AddNewElement("ConditionOp");
                m_ConditionOp.SaveTo(childElement);
            }
            if (m_PatternCondition != null)
            {
                PatternInstanceElement childElement = element.Children.AddNewElement("PatternCondition");
                m_PatternCondition.SaveTo(childElement);
            }
            if (m_Transformations != null)
            {
                PatternInstanceElement childElement = element.Children.AddNewElement("Transformations");
                m_Transformations.SaveTo(childElement);
            }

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
            if (!isAttDefault && (attValue != null))
                element.Attributes.SilentSetPropertyValue(attName, attValue);
        }

        /// <summary>
        /// Create a copy of this object.
        /// </summary>
        public SettingsLayoutRuleElement Clone()
        {
            // Each present child is cloned and attached through its setter, so the copies point to
            // the new rule as Parent. ElementName, InternalPath and Parent are not copied, so the
            // clone stays detached until its owner sets Parent.
            SettingsLayoutRuleElement newElement = new SettingsLayoutRuleElement();

            // Copy the child objects
            if (this.ConditionOp != null)
                newElement.ConditionOp = this.ConditionOp.Clone();
            if (this.PatternCondition != null)
                newElement.PatternCondition = this.PatternCondition.Clone();
            if (this.Transformations != null)
                newElement.Transformations = this.Transformations.Clone();

            return newElement;
        }

        IRaltaVioSettingsElement IRaltaVioSettingsElement.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Consumes path in place: the first segment is parsed into a child type and index, removed
        /// from the caller's list, and the remainder is handed to that child. For a two-segment
        /// path naming ConditionOp then a deeper child, this rule removes the first segment and
        /// lets its ConditionOp resolve the second. The parsed index is not checked here, since
        /// each child kind is held at most once.
        /// </summary>
        internal object GetElement(List<string> path)
        {
            // An empty path means the target is this rule itself.
            if (path.Count == 0) return this;
            string childType;
            int childIndex;
            RaltaVioSettings.ParseChildPath(path[0], out childType, out childIndex);
            path.RemoveAt(0);
            switch (childType)
            {
                case "ConditionOp":
                    // A known child name whose child is absent falls through to the null return,
                    // whereas an unknown name throws.
                    if (ConditionOp != null)
                        return ConditionOp.GetElement(path);
                    break;
                case "PatternCondition":
                    if (PatternCondition != null)
                        return PatternCondition.GetElement(path);
                    break;
                case "Transformations":
                    if (Transformations != null)
                        return Transformations.GetElement(path);
                    break;
                default:
                    throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childType, this.GetType()));
            }
            return null;
        }


        /// <summary>
        /// Gets the display text for this item.
        /// </summary>
        public override string ToString()
        {
            // Fixed text, so every rule shows the same label whatever its children are.
            return "LayoutRule";
        }

        /// <summary>
        /// Explicit interface implementation that forwards to the base class's IsValid with the
        /// same arguments.
        /// </summary>
        bool IValidateRule.IsValid(BaseObjectLayoutHelper webFormHelper, IReplaceObjectLayoutObject baseAllObject)
        {
            return base.IsValid(webFormHelper, baseAllObject);
        }
    }
}
