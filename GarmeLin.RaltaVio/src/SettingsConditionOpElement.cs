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
    /// <summary>
    /// A condition-group node in a layout rule. Its children are nested groups and named
    /// screen-part conditions, kept in one ordered list. The and/or/not logic is evaluated by the
    /// base class, not here.
    /// </summary>
    public class SettingsConditionOpElement : BaseSettingsConditionOpElement, ISettingsConditionOpElement, IValidateRule, IEnumerable<IRaltaVioSettingsElement>, System.Collections.IEnumerable, IRaltaVioSettingsElement
    {
        protected string m_ElementName;

        // Element attributes
        private string m_Operator;
        private bool m_IsOperatorDefault;
        
        // Child collections
        private BaseCollection<IRaltaVioSettingsElement> m_Items;   // Local collection

        // Parent object
        private IRaltaVioSettingsElement m_Parent;

        // Other fields
        private string m_InternalPath;   // The path inside the pattern instance object of the element that corresponds to this object

        /// <summary>
        /// The base class reaches this element's children through this property, so returning this
        /// connects the base evaluation to the live collections.
        /// </summary>
        protected override ISettingsConditionOpElement ISettingsConditionOpElement => this;  
        /// <summary>
        /// This builds a new collection from a filtered snapshot on every read. Changes to the
        /// result do not reach m_Items.
        /// </summary>
        public IBaseCollection<ISettingsConditionOpElement> IConditionOps => new BaseCollection<ISettingsConditionOpElement>(ConditionOps.ConvertEnumerable<ISettingsConditionOpElement>());
        public IBaseCollection<ISettingsPatternConditionElement> IPatternConditions => new BaseCollection<ISettingsPatternConditionElement>(PatternConditions.ConvertEnumerable<ISettingsPatternConditionElement>());
        /// <summary>
        /// Children are exposed as plain objects in their original mixed order, so code that only
        /// sees the interface can still walk nested groups and conditions together.
        /// </summary>
        public IBaseCollection<object> IItems => new BaseCollection<object>(Items.ConvertEnumerable<object>());

        /// <summary>
        /// Creates an empty element.
        /// </summary>
        public SettingsConditionOpElement()
        {
            // All state is set up in Initialize, so LoadFrom can call it again and reset an
            // element that is being reused.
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
            m_Operator = SettingsConditionOpElement.OperatorValue.Not;
            // Marks the operator as not explicitly chosen, so SaveTo leaves the Operator attribute
            // unset and the pattern instance's own default applies.
            m_IsOperatorDefault = true;
            
            // Create child local collection
            m_Items = new BaseCollection<IRaltaVioSettingsElement>();
            // Every insertion into m_Items passes through Items_ItemAdded. That handler sets the
            // parent link and rejects unsupported child types, whether the child comes from Add,
            // AddConditionOp, AddPatternCondition or LoadFrom.
            m_Items.ItemAdded += new System.EventHandler<CollectionItemEventArgs<IRaltaVioSettingsElement>>(Items_ItemAdded);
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

        /// <summary>
        /// Explicit interface form, so the interface sees the same parent object as the public
        /// property.
        /// </summary>
        IRaltaVioSettingsElement IRaltaVioSettingsElement.Parent => Parent;


        /// <summary>
        /// Returns the element name, which depends on the type of element it is.
        /// </summary>
        internal string ElementName => m_ElementName;

        /// <summary>
        /// The operator to evaluate these conditions (Or, And, Not).
        /// </summary>
        public string Operator
        {
            get { return m_Operator; }
            // Any assignment, even the value the element already holds, counts as explicit. After
            // that, SaveTo writes the attribute.
            set
            {
                m_Operator = value;
                m_IsOperatorDefault = false;
            }
        }

        /// <summary>
        /// Collection of embedded Condition Op elements.
        /// </summary>
        public IBaseCollection<SettingsConditionOpElement> ConditionOps
        { 
            // The order of the source list is kept. Each read returns a new read-only collection,
            // so an index from one read only matches the same read as long as m_Items has not
            // changed.
            get
            {
                IBaseCollection<SettingsConditionOpElement> result = new BaseCollection<SettingsConditionOpElement>();
                foreach (IRaltaVioSettingsElement child in m_Items)
                {
                    // This is an exact-type test against the concrete class. Other implementations
                    // of the interface are left out of the result.
                    if (child is SettingsConditionOpElement)
                        result.Add((SettingsConditionOpElement)child);
                }
                return result.AsReadOnly();
            } 
        }

        /// <summary>
        /// Collection of embedded Pattern Condition elements.
        /// </summary>
        public IBaseCollection<SettingsPatternConditionElement> PatternConditions
        { 
            // This has the same filtering and snapshot behaviour as ConditionOps, but keeps only
            // pattern conditions.
            get
            {
                IBaseCollection<SettingsPatternConditionElement> result = new BaseCollection<SettingsPatternConditionElement>();
                foreach (IRaltaVioSettingsElement child in m_Items)
                {
                    if (child is SettingsPatternConditionElement)
                        result.Add((SettingsPatternConditionElement)child);
                }
                return result.AsReadOnly();
            } 
        }

        
        /// <summary>
        /// Collection of embedded child elements.
        /// </summary>
        public IBaseCollection<IRaltaVioSettingsElement> Items => m_Items;

        /// <summary>
        /// Gets the enumerator of the child collection.
        /// </summary>
        public IEnumerator<IRaltaVioSettingsElement> GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }
        
        /// <summary>
        /// Gets the enumerator of the child collection.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator goes through the same collection as the generic one, so
            // both enumerate the same items.
            return ((IEnumerable<IRaltaVioSettingsElement>)m_Items).GetEnumerator();
        }

        /// <summary>
        /// Provides with the syntax to add objects programmatically.
        /// </summary>
        public void Add (IRaltaVioSettingsElement item)
        {
            // Adding raises ItemAdded. A child that is neither a group nor a pattern condition
            // makes this call throw, and the parent link is set before the call returns.
            m_Items.Add(item);
        }
        
        /// <summary>
        /// Programmatically add a child Condition Op object.
        /// </summary>
        public SettingsConditionOpElement AddConditionOp()
        {
            // The new child gets its parent from the ItemAdded handler during the Add call, not
            // here.
            SettingsConditionOpElement newItem = new SettingsConditionOpElement();
            m_Items.Add(newItem);
            return newItem;
        }
        private void ConditionOps_ItemAdded(object sender, CollectionItemEventArgs<SettingsConditionOpElement> e)
        {
            e.Data.Parent = this;
        }

        /// <summary>
        /// Programmatically add a child Pattern Condition object.
        /// </summary>
        public SettingsPatternConditionElement AddPatternCondition()
        {
            SettingsPatternConditionElement newItem = new SettingsPatternConditionElement();
            m_Items.Add(newItem);
            return newItem;
        }
        private void PatternConditions_ItemAdded(object sender, CollectionItemEventArgs<SettingsPatternConditionElement> e)
        {
            e.Data.Parent = this;
        }

        /// <summary>
        /// Only two child types are allowed. Any other type raises PatternInstanceException, so the
        /// tree keeps exactly the shapes that SaveTo and GetElement know how to handle.
        /// </summary>
        private void Items_ItemAdded(object sender, CollectionItemEventArgs<IRaltaVioSettingsElement> e)
        {
            if (e.Data is SettingsConditionOpElement)
                ((SettingsConditionOpElement)e.Data).Parent = this;
            else if (e.Data is SettingsPatternConditionElement)
                ((SettingsPatternConditionElement)e.Data).Parent = this;
            else
                throw new PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), this.GetType()));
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
        /// Rebuilds this element from a pattern instance element of type "ConditionOp". Existing
        /// children are dropped by Initialize before the new ones are loaded.
        /// </summary>
        internal void LoadFrom(PatternInstanceElement element)
        {
            InternalPath = element.InternalPath;

            #region Initial checks
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "ConditionOp")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "ConditionOp"));
            #endregion

            // Initialize the object state
            Initialize();

            // Set data members
            m_ElementName = element.Name;
            // Get the settings for Operator element attribute
            m_Operator = element.Attributes.GetPropertyValue<string>("Operator");
            // Keeps track of whether the attribute was stored or left at its default. This lets a
            // load followed by a save leave the instance unchanged instead of writing the default
            // value explicitly.
            m_IsOperatorDefault = element.Attributes.IsPropertyDefault("Operator");

            // Load child items
            foreach (PatternInstanceElement instanceChildElement in element.Children)
            {
                // Children are matched by element name. A child with any other name is skipped
                // without an error.
                switch (instanceChildElement.Name)
                {
                    case "ConditionOp":
                        SettingsConditionOpElement childConditionOpElement = new SettingsConditionOpElement();
                        // Loading recurses here, so the depth of nested groups follows the depth
                        // of the instance tree.
                        childConditionOpElement.LoadFrom(instanceChildElement);
                        this.Add(childConditionOpElement);
                        break;
                    case "PatternCondition":
                        SettingsPatternConditionElement childPatternConditionElement = new SettingsPatternConditionElement();
                        childPatternConditionElement.LoadFrom(instanceChildElement);
                        this.Add(childPatternConditionElement);
                        break;
                }
            }
        }

        /// <summary>
        /// Writes this element into an element of type "ConditionOp" and replaces whatever children
        /// and attributes it already had.
        /// </summary>
        internal void SaveTo(PatternInstanceElement element)
        {
            #region Initial checks
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "ConditionOp")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "ConditionOp"));
            #endregion

            // Initializes the element, removing those children and attributes if they are already present
            element.Initialize();
            // Indicate the element attributes are being serialized
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            // Set the settings in the Operator element attribute
            SaveAttribute(element, "Operator", m_Operator, m_IsOperatorDefault);
            // Save child items
            foreach (IRaltaVioSettingsElement iChildElement in m_Items)
            {
                if (iChildElement is SettingsConditionOpElement)
                {
                    // Children are written in the same order as m_Items. ConditionOps and
                    // PatternConditions number their items by that same relative order.
                    PatternInstanceElement childElement = element.Children.AddNewElement("ConditionOp");
                    ((SettingsConditionOpElement)iChildElement).SaveTo(childElement);
                }
                else if (iChildElement is SettingsPatternConditionElement)
                {
                    PatternInstanceElement childElement = element.Children.AddNewElement("PatternCondition");
                    ((SettingsPatternConditionElement)iChildElement).SaveTo(childElement);
                }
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
            // A default or null value is not written. After element.Initialize, the attribute
            // keeps the pattern's default value.
            if (!isAttDefault && (attValue != null))
                element.Attributes.SilentSetPropertyValue(attName, attValue);
        }

        /// <summary>
        /// Create a copy of this object.
        /// </summary>
        public SettingsConditionOpElement Clone()
        {
            // The copy has no parent and no internal path. Those are set once the copy is attached
            // to a parent or saved.
            SettingsConditionOpElement newElement = new SettingsConditionOpElement();

            // Copy the element properties
            newElement.Operator = Operator;

            // Copy the child objects
            foreach (IRaltaVioSettingsElement child in this)
                newElement.Add(child.Clone());

            // Child order is kept in the copy, and every child gets its parent link set to the
            // copy as it is added.
            return newElement;
        }

        IRaltaVioSettingsElement IRaltaVioSettingsElement.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Follows the path one segment at a time. The first entry names a child type and index,
        /// and it is removed from the caller's list. For example, ["ConditionOp[1]",
        /// "PatternCondition[0]"] reaches the first pattern condition of the second nested group.
        /// </summary>
        internal object GetElement(List<string> path)
        {
            // An empty path means the path ends at this element.
            if (path.Count == 0) return this;
            string childType;
            int childIndex;
            RaltaVioSettings.ParseChildPath(path[0], out childType, out childIndex);
            path.RemoveAt(0);
            switch (childType)
            {
                case "ConditionOp":
                    // An index outside the range returns null instead of throwing. Only an unknown
                    // child type throws.
                    if (ConditionOps != null && childIndex >=0 && childIndex < ConditionOps.Count)
                        return ConditionOps[childIndex].GetElement(path);
                    break;
                case "PatternCondition":
                    if (PatternConditions != null && childIndex >= 0 && childIndex < PatternConditions.Count)
                        return PatternConditions[childIndex].GetElement(path);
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
            return $"{Operator}";
        }

        bool IValidateRule.IsValid(BaseObjectLayoutHelper webFormHelper, IReplaceObjectLayoutObject baseAllObject)
        {
            return base.IsValid(webFormHelper, baseAllObject);
        }

        /// <summary>
        /// Attribute value constants
        /// </summary>
        public static class OperatorValue
        {
            /// <summary>
            /// These are the stored operator values, in lower case. A saved Operator attribute is
            /// compared against these exact strings.
            /// </summary>
            public const string Or = "or";
            public const string And = "and";
            public const string Not = "not";
        }
    }
}
