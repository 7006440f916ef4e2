/*
 * Two settings elements, one for a "Transaction" pattern element and one for a "Layout" pattern
 * element, copied to and from PatternInstanceElement nodes. Each class loads its fields from an
 * element, saves them back, clones itself and resolves a child path through GetElement. Each
 * attribute has a default flag, and SaveTo writes a value only when that flag is false, so values
 * left at their defaults are not written. The layout element keeps two WebPanel references that
 * are resolved lazily through Settings.Model, plus a collection of prompt-rule layout children
 * whose Parent is set whenever an item is added. Parent must be assigned before Settings or any
 * lazy getter is read.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.RaltaVio
{
    public class SettingsTransactionElement : IRaltaVioSettingsElement
    {
        /// <summary>
        /// Holds the loaded element's Name, or "&lt;Unknown&gt;" if nothing has been loaded.
        /// </summary>
        protected string m_ElementName;

        public SettingsTransactionElement()
        {
            Initialize();
        }

        /// <summary>
        /// Resets all fields to their defaults. Both the constructor and LoadFrom call it, so
        /// loading replaces any earlier state.
        /// </summary>
        public void Initialize()
        {
            m_ElementName = "<Unknown>";
            // The default value equals AfterInsertActionValue.ReturnToTransaction and is flagged
            // as default, so SaveTo leaves it out.
            m_AfterInsertAction = "ReturnToTransaction"; m_IsAfterInsertActionDefault = true;
        }

        /// <summary>
        /// Reaches the root settings through Parent. If Parent is unset, the cast yields null and
        /// the member access throws.
        /// </summary>
        public RaltaVioSettings Settings
        {
            get { return ((IRaltaVioSettingsElement)Parent).Settings; }
        }

        private RaltaVioSettings m_Parent;
        public RaltaVioSettings Parent
        {
            get { return m_Parent; }
            internal set
            {
                m_Parent = value;
            }
        }

        /// <summary>
        /// Explicit interface implementation that exposes the typed parent as the interface type.
        /// </summary>
        IRaltaVioSettingsElement IRaltaVioSettingsElement.Parent
        {
            get { return Parent; }
        }

        internal string ElementName
        {
            get { return m_ElementName; }
        }

        private string m_AfterInsertAction;
        /// <summary>
        /// Any assignment clears the default flag, even one that sets "ReturnToTransaction" again.
        /// After that, SaveTo writes the value.
        /// </summary>
        public string AfterInsertAction
        {
            get { return m_AfterInsertAction; }
            set
            {
                m_AfterInsertAction = value;
                m_IsAfterInsertActionDefault = false;
            }
        }
        private bool m_IsAfterInsertActionDefault;

        private string m_InternalPath;
        public string InternalPath { get { return m_InternalPath; } internal set { m_InternalPath = value; } }

        /// <summary>
        /// Only elements of Type "Transaction" are accepted. The name, the afterInsertAction value
        /// and whether that property is still at its default are all read from the element.
        /// </summary>
        internal void LoadFrom(PatternInstanceElement element)
        {
            InternalPath = element.InternalPath;
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "Transaction")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Transaction"));
            Initialize();

            m_ElementName = element.Name;
            m_AfterInsertAction = element.Attributes.GetPropertyValue<string>("afterInsertAction");
            // The default flag is taken from the element, so a value that was default when loaded
            // stays unwritten when saved back.
            m_IsAfterInsertActionDefault = element.Attributes.IsPropertyDefault("afterInsertAction");
        }

        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "Transaction")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Transaction"));
            // The target is initialized first. The PatternInstanceElementIsSerializing property is
            // set silently during the write and reset at the end.
            element.Initialize();
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            SaveAttribute(element, "afterInsertAction", m_AfterInsertAction, m_IsAfterInsertActionDefault);
            
            InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        /// <summary>
        /// Writes the value only when it is non-default and non-null. With a freshly initialized
        /// instance nothing is written. After AfterInsertAction = "ReturnToPrompt", the pair
        /// afterInsertAction = "ReturnToPrompt" is written.
        /// </summary>
        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if (!isAttDefault && attValue != null)
            {
                element.Attributes.SilentSetPropertyValue(attName, attValue);
            }
        }
        
        /// <summary>
        /// Copies only AfterInsertAction. Because the copy goes through the setter, the clone's
        /// flag is non-default even when the source's was default. Parent, name and InternalPath
        /// are not copied.
        /// </summary>
        public SettingsTransactionElement Clone()
        {
            SettingsTransactionElement result = new SettingsTransactionElement();
            result.AfterInsertAction = this.AfterInsertAction;
            return result;
        }

        IRaltaVioSettingsElement IRaltaVioSettingsElement.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// An empty path resolves to this element. This element has no children, so any remaining
        /// segment throws with the segment's name.
        /// </summary>
        internal object GetElement(List<string> path)
        {
            if (path.Count == 0)
            {
                return this;
            }
            string name = path[0];
           
            throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", name, this.GetType()));
        }

        public override string ToString()
        {
            return "Transaction";
        }
        /// <summary>
        /// The two named values for afterInsertAction.
        /// </summary>
        public static class AfterInsertActionValue
        {
            public const string ReturnToTransaction = "ReturnToTransaction";
            public const string ReturnToPrompt = "ReturnToPrompt";
        }
    }
    public class SettingsLayoutElement : IRaltaVioSettingsElement
    {
        protected string m_ElementName;

        public SettingsLayoutElement()
        {
            Initialize();
        }

        /// <summary>
        /// Creates a new PromptLayouts collection and subscribes the handler that sets Parent on
        /// each added item. After a LoadFrom, the earlier items are no longer in the collection.
        /// </summary>
        public void Initialize()
        {
            m_ElementName = "<Unknown>";
            m_PromptLayout = null;
            m_PromptLayoutReference = null;
            m_PromptLayoutName = null;
            m_IsPromptLayoutDefault = true;
            m_ResponsivePromptLayout = null;
            m_ResponsivePromptLayoutReference = null;
            m_ResponsivePromptLayoutName = null;
            m_IsResponsivePromptLayoutDefault = true;
            m_PromptLayouts = new BaseCollection<SettingsPromptRulesLayoutElement>();
            m_PromptLayouts.ItemAdded += PromptLayouts_ItemAdded;
        }

        public RaltaVioSettings Settings
        {
            get { return ((IRaltaVioSettingsElement)Parent).Settings; }
        }

        private RaltaVioSettings m_Parent;
        public RaltaVioSettings Parent
        {
            get { return m_Parent; }
            internal set
            {
                m_Parent = value;
            }
        }

        IRaltaVioSettingsElement IRaltaVioSettingsElement.Parent
        {
            get { return Parent; }
        }

        internal string ElementName
        {
            get { return m_ElementName; }
        }

        private WebPanel m_PromptLayout;
        /// <summary>
        /// The getter resolves the stored reference against Settings.Model on first read and caches
        /// the WebPanel. The setter keeps the object, the reference and the name in step and marks
        /// the value non-default. Setting null clears all three, and SaveAttribute then writes
        /// nothing.
        /// </summary>
        public WebPanel PromptLayout
        {
            get
            {
                if (m_PromptLayout == null && m_PromptLayoutReference != null)
                {
                    m_PromptLayout = (WebPanel)m_PromptLayoutReference.GetKBObject(Settings.Model);
                }
                return m_PromptLayout;
            }
            set
            {
                m_PromptLayout = value;
                m_PromptLayoutReference = value != null ? new KBObjectReference(value) : null;
                m_PromptLayoutName = value != null ? value.Name : null;
                m_IsPromptLayoutDefault = false;
            }
        }
        private KBObjectReference m_PromptLayoutReference;
        private string m_PromptLayoutName;
        /// <summary>
        /// After LoadFrom only the reference is set. The name is looked up through Settings.Model
        /// on the first read and then cached.
        /// </summary>
        public string PromptLayoutName
        {
            get
            {
                if (m_PromptLayoutName == null && m_PromptLayoutReference != null)
                {
                    m_PromptLayoutName = m_PromptLayoutReference.GetName(Settings.Model);
                }
                return m_PromptLayoutName;
            }
        }
        private bool m_IsPromptLayoutDefault;

        private WebPanel m_ResponsivePromptLayout;
        /// <summary>
        /// Follows the same lazy pattern as PromptLayout, using its own reference, name and default
        /// flag.
        /// </summary>
        public WebPanel ResponsivePromptLayout
        {
            get
            {
                if (m_ResponsivePromptLayout == null && m_ResponsivePromptLayoutReference != null)
                {
                    m_ResponsivePromptLayout = (WebPanel)m_ResponsivePromptLayoutReference.GetKBObject(Settings.Model);
                }
                return m_ResponsivePromptLayout;
            }
            set
            {
                m_ResponsivePromptLayout = value;
                m_ResponsivePromptLayoutReference = value != null ? new KBObjectReference(value) : null;
                m_ResponsivePromptLayoutName = value != null ? value.Name : null;
                m_IsResponsivePromptLayoutDefault = false;
            }
        }
        private KBObjectReference m_ResponsivePromptLayoutReference;
        private string m_ResponsivePromptLayoutName;
        /// <summary>
        /// Resolved lazily from the responsive reference, in the same way as PromptLayoutName.
        /// </summary>
        public string ResponsivePromptLayoutName
        {
            get
            {
                if (m_ResponsivePromptLayoutName == null && m_ResponsivePromptLayoutReference != null)
                {
                    m_ResponsivePromptLayoutName = m_ResponsivePromptLayoutReference.GetName(Settings.Model);
                }
                return m_ResponsivePromptLayoutName;
            }
        }
        private bool m_IsResponsivePromptLayoutDefault;

        private BaseCollection<SettingsPromptRulesLayoutElement> m_PromptLayouts;
        /// <summary>
        /// Exposed through the interface type. Items added here still get their Parent set by
        /// PromptLayouts_ItemAdded.
        /// </summary>
        public IBaseCollection<SettingsPromptRulesLayoutElement> PromptLayouts
        {
            get
            {
                return m_PromptLayouts;
            }
        }
        /// <summary>
        /// Creates an empty rule layout and adds it. The add raises ItemAdded, which makes this
        /// element its Parent before it is returned.
        /// </summary>
        public SettingsPromptRulesLayoutElement AddPromptRulesLayout()
        {
            var item = new SettingsPromptRulesLayoutElement();
            m_PromptLayouts.Add(item);
            return item;
        }
        /// <summary>
        /// Runs on every add, including those made by LoadFrom and Clone, so each item in the
        /// collection has this element as its Parent.
        /// </summary>
        private void PromptLayouts_ItemAdded(object sender, CollectionItemEventArgs<SettingsPromptRulesLayoutElement> e)
        {
            e.Data.Parent = this;
        }

        private string m_InternalPath;
        public string InternalPath { get { return m_InternalPath; } internal set { m_InternalPath = value; } }

        internal void LoadFrom(PatternInstanceElement element)
        {
            InternalPath = element.InternalPath;
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "Layout")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Layout"));
            Initialize();

            m_ElementName = element.Name;
            // Only the references are read here. The WebPanel objects and their names are resolved
            // later by the getters. The default flags are read from the PromptLayout and
            // ResponsivePromptLayout properties.
            m_PromptLayoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("PromptLayoutReference");
            m_IsPromptLayoutDefault = element.Attributes.IsPropertyDefault("PromptLayout");
            m_ResponsivePromptLayoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("ResponsivePromptLayoutReference");
            m_IsResponsivePromptLayoutDefault = element.Attributes.IsPropertyDefault("ResponsivePromptLayout");

            // Only children named "PromptLayout" become rule layout items, and they keep the order
            // of element.Children. Other children are skipped.
            foreach (PatternInstanceElement child in element.Children)
            {
                if (child.Name == "PromptLayout")
                {
                    SettingsPromptRulesLayoutElement item = new SettingsPromptRulesLayoutElement();
                    item.LoadFrom(child);
                    this.PromptLayouts.Add(item);
                }
            }
        }

        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "Layout")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Layout"));
            element.Initialize();
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            // Each reference is written only when it is non-default and non-null.
            SaveAttribute(element, "PromptLayoutReference", m_PromptLayoutReference, m_IsPromptLayoutDefault);
            SaveAttribute(element, "ResponsivePromptLayoutReference", m_ResponsivePromptLayoutReference, m_IsResponsivePromptLayoutDefault);

            // Each rule layout is saved into a new "PromptLayout" child in collection order.
            // LoadFrom reads that same child name back.
            if (m_PromptLayouts != null)
            {
                foreach (var item in PromptLayouts)
                {
                    PatternInstanceElement child = element.Children.AddNewElement("PromptLayout");
                    item.SaveTo(child);
                }
            }

            InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if (!isAttDefault && attValue != null)
            {
                element.Attributes.SilentSetPropertyValue(attName, attValue);
            }
        }
        
        /// <summary>
        /// Copies through the property getters and setters. Reading a layout therefore resolves the
        /// source's reference via the source's Settings.Model, which needs its Parent set. The
        /// clone's layout flags become non-default. Each child is cloned on its own and gets the
        /// clone as Parent through ItemAdded.
        /// </summary>
        public SettingsLayoutElement Clone()
        {
            SettingsLayoutElement result = new SettingsLayoutElement();
            result.PromptLayout = this.PromptLayout;
            result.ResponsivePromptLayout = this.ResponsivePromptLayout;
            foreach (var item in this.PromptLayouts)
            {
                result.PromptLayouts.Add(item.Clone());
            }
            return result;
        }

        IRaltaVioSettingsElement IRaltaVioSettingsElement.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Removes the first segment from the caller's list and splits it with ParseChildPath into
        /// a name and an index. The rest of the path goes to the indexed child. With two items,
        /// name "PromptLayout" and index 1 delegate to PromptLayouts[1]. Index 2 or a negative
        /// index returns null. Any other name throws.
        /// </summary>
        internal object GetElement(List<string> path)
        {
            if (path.Count == 0)
            {
                return this;
            }
            string part = path[0];
            string name;
            int index;
            RaltaVioSettings.ParseChildPath(part, out name, out index);
            path.RemoveAt(0);

            if (name == "PromptLayout")
            {
                if (PromptLayouts != null && index >= 0 && index < PromptLayouts.Count)
                {
                    return PromptLayouts[index].GetElement(path);
                }
                return null;
            }
            
            throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", name, this.GetType()));
        }

        public override string ToString()
        {
            return "Layout";
        }
    }
}
