/*
 * Models one tab of a tabbed form section: an ordered list of child elements (attributes,
 * variables, line separators, groups, column sets and nested tab sets) plus a description and
 * responsive sizes. LoadFrom rebuilds the tab from a PatternInstanceElement of type "Tab", and
 * SaveTo writes it back using the same child names, so a save followed by a load keeps the same
 * children in the same order. Every child goes into one shared collection whose ItemAdded handler
 * sets the child's Parent to this tab. The typed properties such as Attributes are filtered views
 * rebuilt from that collection on every read. GetElement resolves a path of child segments down
 * the tree, and Clone copies the tab deeply through each child's own Clone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;

using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix
{
    public class TabElement : CommonTab, IEnumerable<IGarroTixInstanceElement>, IGarroTixInstanceElement, IK2BInstanceElement
    {
        /// <summary>
        /// Name taken from the pattern element in LoadFrom; it stays "&lt;Unknown&gt;" for tabs
        /// built in code or by Clone.
        /// </summary>
        protected string m_ElementName;
        private string m_Description;
        /// <summary>
        /// True while the description still holds the "Tab" placeholder or the loaded default.
        /// SaveAttribute then leaves the property unwritten.
        /// </summary>
        private bool m_IsDescriptionDefault;
        private K2BESResponsiveSizes m_ResponsiveSizes;
        /// <summary>
        /// Same role as m_IsDescriptionDefault, but for m_ResponsiveSizes, which starts out null.
        /// </summary>
        private bool m_IsResponsiveSizesDefault;

        /// <summary>
        /// The single ordered store for all children of every kind. The typed properties and
        /// GetElement indices are computed from it, so its order defines child positions.
        /// </summary>
        private BaseCollection<IGarroTixInstanceElement> m_Items;
        private TabsElement m_Parent;

        /// <summary>
        /// Copied from the pattern element in LoadFrom and again after SaveTo. Initialize does not
        /// touch it, so it survives a reload.
        /// </summary>
        private string m_InternalPath;


        public TabElement()
        {
            // Runs the same reset that LoadFrom uses, so a new tab and a freshly loaded one start
            // from identical defaults.
            Initialize();
        }

        /// <summary>
        /// Resets the tab to defaults and replaces the child collection with an empty one, so any
        /// previous children are dropped rather than cleared in place.
        /// </summary>
        public void Initialize()
        {
            m_ElementName = "<Unknown>";
            m_Description = "Tab";
            m_IsDescriptionDefault = true;
            m_ResponsiveSizes = null;
            m_IsResponsiveSizesDefault = true;

            m_Items = new BaseCollection<IGarroTixInstanceElement>();
            // This subscription is what gives each added child its Parent. Without it, children
            // added through Add or the Add* helpers would have no link back to this tab.
            m_Items.ItemAdded += new EventHandler<CollectionItemEventArgs<IGarroTixInstanceElement>>(Items_ItemAdded);
        }


        //------------------------------------------------------------------------------
        // Referencing
        //------------------------------------------------------------------------------

        public GarroTixInstance Instance
        {
            // Walks up through the owning tab set to reach the instance. This requires Parent to
            // have been assigned through its internal setter; with no parent the member access on
            // null throws.
            get { return ((IGarroTixInstanceElement)Parent).Instance; }
        }

        IK2BInstance IK2BInstanceElement.Instance
        {
            // Unlike the public Instance, a missing parent yields null here instead of an
            // exception.
            get { return ((IK2BInstanceElement)Parent)?.Instance; }
        }

        public TData GetInstance<TData>() where TData : class
        {
            // The double cast through object lets any reference type be requested. A TData not
            // compatible with GarroTixInstance throws InvalidCastException, and a null instance
            // comes back as null.
            return (TData)(object)Instance;
        }

        public TabsElement Parent
        {
            get { return m_Parent; }
            internal set { m_Parent = value; }
        }

        IGarroTixInstanceElement IGarroTixInstanceElement.Parent
        {
            get { return Parent; }
        }

        IK2BInstanceElement IK2BInstanceElement.Parent
        {
            get { return Parent; }
        }

        IK2BInstanceElement IK2BInstanceElement.Clone()
        {
            return Clone();
        }

        internal string ElementName
        {
            get { return m_ElementName; }
        }

        //------------------------------------------------------------------------------
        // Properties
        //------------------------------------------------------------------------------

        public string Description
        {
            get { return m_Description; }
            // Any assignment, even of the same text, marks the description as explicitly set, so
            // SaveTo will write it whenever it is non-null.
            set { m_Description = value;  m_IsDescriptionDefault = false; }
        }

        public K2BESResponsiveSizes ResponsiveSizes
        {
            get { return m_ResponsiveSizes; }
            // As with Description, assigning clears the default flag. Assigning null still leaves
            // nothing written, because SaveAttribute skips null values.
            set { m_ResponsiveSizes = value;  m_IsResponsiveSizesDefault = false; }
        }

        //------------------------------------------------------------------------------
        // Attributes
        //------------------------------------------------------------------------------

        public IBaseCollection<AttributeElement> Attributes
        {
            get
            {
                // Builds a new filtered list on every read. Positions count only attribute
                // children: for children [Attribute, Group, Attribute], index 1 here is the third
                // item of Items.
                IBaseCollection<AttributeElement> items = new BaseCollection<AttributeElement>();

                foreach (IGarroTixInstanceElement item in m_Items)
                {
                    if (item is AttributeElement)
                        items.Add((AttributeElement)item);
                }

                // The read-only wrapper means additions must go through Add or AddAttribute, not
                // through this view.
                return items.AsReadOnly();
            }
        }

        public IBaseCollection<VariableInFormSectionElement> Variables
        {
            get
            {
                // Same filtered, read-only, rebuilt-per-read view as Attributes, selecting
                // VariableInFormSectionElement children in insertion order.
                IBaseCollection<VariableInFormSectionElement> items = new BaseCollection<VariableInFormSectionElement>();

                foreach (IGarroTixInstanceElement item in m_Items)
                {
                    if (item is VariableInFormSectionElement)
                        items.Add((VariableInFormSectionElement)item);
                }

                return items.AsReadOnly();
            }
        }

        public IBaseCollection<LineSeparatorElement> LineSeparators
        {
            get
            {
                // Filtered view of line separator children, rebuilt on each read, in insertion
                // order.
                IBaseCollection<LineSeparatorElement> items = new BaseCollection<LineSeparatorElement>();

                foreach (IGarroTixInstanceElement item in m_Items)
                {
                    if (item is LineSeparatorElement)
                        items.Add((LineSeparatorElement)item);
                }

                return items.AsReadOnly();
            }
        }

        public IBaseCollection<GroupElement> Groups
        {
            get
            {
                // Filtered view of group children, rebuilt on each read, in insertion order.
                IBaseCollection<GroupElement> items = new BaseCollection<GroupElement>();

                foreach (IGarroTixInstanceElement item in m_Items)
                {
                    if (item is GroupElement)
                        items.Add((GroupElement)item);
                }

                return items.AsReadOnly();
            }
        }

        public IBaseCollection<ColumnsElement> Columns
        {
            get
            {
                // Filtered view of column-set children, rebuilt on each read, in insertion order.
                IBaseCollection<ColumnsElement> items = new BaseCollection<ColumnsElement>();

                foreach (IGarroTixInstanceElement item in m_Items)
                {
                    if (item is ColumnsElement)
                        items.Add((ColumnsElement)item);
                }

                return items.AsReadOnly();
            }
        }

        public IBaseCollection<TabsElement> Tabs
        {
            get
            {
                // Filtered view of nested tab-set children, rebuilt on each read, in insertion
                // order.
                IBaseCollection<TabsElement> items = new BaseCollection<TabsElement>();

                foreach (IGarroTixInstanceElement item in m_Items)
                {
                    if (item is TabsElement)
                        items.Add((TabsElement)item);
                }

                return items.AsReadOnly();
            }
        }

        public IBaseCollection<IGarroTixInstanceElement> Items
        {
            // Unlike the typed views, this returns the live collection. Adding through it still
            // fires Items_ItemAdded and sets the child's Parent.
            get { return m_Items; }
        }

        //------------------------------------------------------------------------------
        // Collection operations
        //------------------------------------------------------------------------------

        public IEnumerator<IGarroTixInstanceElement> GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)m_Items).GetEnumerator();
        }

        public void Add(IGarroTixInstanceElement item)
        {
            // Goes through m_Items so the ItemAdded handler runs. A child whose type is not one of
            // the six handled kinds makes that handler throw.
            m_Items.Add(item);
        }

        //------------------------------------------------------------------------------
        // Attributes
        //------------------------------------------------------------------------------

        public AttributeElement AddAttribute()
        {
            AttributeElement item = new AttributeElement();
            m_Items.Add(item);

            return item;
        }

        public AttributeElement AddAttribute(Attribute attribute)
        {
            // Each Add* helper creates the child, appends it at the end of Items and returns it,
            // so the caller can fill it in after its Parent is already set.
            AttributeElement item = new AttributeElement(attribute);
            m_Items.Add(item);

            return item;
        }

        public AttributeElement FindAttribute(Attribute attribute)
        {
            // Compares Attribute references with ==, so it returns the first matching attribute
            // child in order, or the collection's Find result when none matches.
            return Attributes.Find(delegate(AttributeElement attributeElement) { return attributeElement.Attribute == attribute; });
        }

        private void Attributes_ItemAdded(object sender, CollectionItemEventArgs<AttributeElement> e)
        {
            e.Data.Parent = this;
        }

        public VariableInFormSectionElement AddVariableInFormSection()
        {
            VariableInFormSectionElement item = new VariableInFormSectionElement();
            m_Items.Add(item);

            return item;
        }

        public VariableInFormSectionElement AddVariableInFormSection(string name)
        {
            VariableInFormSectionElement item = new VariableInFormSectionElement(name);
            m_Items.Add(item);

            return item;
        }

        public VariableInFormSectionElement FindVariableInFormSection(string name)
        {
            // Matches by exact Name string and returns the first variable child with that name.
            return Variables.Find(delegate(VariableInFormSectionElement variableInFormSectionElement) { return variableInFormSectionElement.Name == name; });
        }

        private void Variables_ItemAdded(object sender, CollectionItemEventArgs<VariableInFormSectionElement> e)
        {
            e.Data.Parent = this;
        }

        public LineSeparatorElement AddLineSeparator()
        {
            LineSeparatorElement item = new LineSeparatorElement();
            m_Items.Add(item);

            return item;
        }

        private void LineSeparators_ItemAdded(object sender, CollectionItemEventArgs<LineSeparatorElement> e)
        {
            e.Data.Parent = this;
        }

        public GroupElement AddGroup()
        {
            GroupElement item = new GroupElement();
            m_Items.Add(item);

            return item;
        }

        private void Groups_ItemAdded(object sender, CollectionItemEventArgs<GroupElement> e)
        {
            e.Data.Parent = this;
        }

        public ColumnsElement AddColumns()
        {
            ColumnsElement item = new ColumnsElement();
            m_Items.Add(item);

            return item;
        }

        private void Columns_ItemAdded(object sender, CollectionItemEventArgs<ColumnsElement> e)
        {
            e.Data.Parent = this;
        }

        public TabsElement AddTabs()
        {
            TabsElement item = new TabsElement();
            m_Items.Add(item);

            return item;
        }

        private void Tabs_ItemAdded(object sender, CollectionItemEventArgs<TabsElement> e)
        {
            e.Data.Parent = this;
        }


        //------------------------------------------------------------------------------
        // Other members
        //------------------------------------------------------------------------------

        private void Items_ItemAdded(object sender, CollectionItemEventArgs<IGarroTixInstanceElement> e)
        {
            // Sets Parent through each concrete type, checked in this order. Any other element
            // type raises PatternInstanceException naming both the child's type and this class.
            if (e.Data is AttributeElement)
                ((AttributeElement)e.Data).Parent = this;
    else if (e.Data is VariableInFormSectionElement)
                ((VariableInFormSectionElement)e.Data).Parent = this;
    else if (e.Data is LineSeparatorElement)
                ((LineSeparatorElement)e.Data).Parent = this;
    else if (e.Data is GroupElement)
                ((GroupElement)e.Data).Parent = this;
    else if (e.Data is ColumnsElement)
                ((ColumnsElement)e.Data).Parent = this;
    else if (e.Data is TabsElement)
                ((TabsElement)e.Data).Parent = this;
            else
                throw new PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), GetType()));
    }

        public string InternalPath
        {
            get { return m_InternalPath; }
            internal set { m_InternalPath = value; }
        }

        internal void LoadFrom(PatternInstanceElement element)
        {
            // Reads the path from the source element before the remaining checks run.
            InternalPath = element.InternalPath;

            if (element == null)
                throw new ArgumentNullException("element");

            // Only elements whose Type is exactly "Tab" are accepted; anything else raises
            // PatternInstanceException.
            if (element.Type != "Tab")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Tab"));

            // Clears existing children and restores default flags before reading, so loading twice
            // replaces the content instead of appending to it.
            Initialize();

            m_ElementName = element.Name;

            m_Description = element.Attributes.GetPropertyValue<string>("description");
            // Each value is paired with its default flag, so SaveTo later writes back only what
            // the source had set explicitly.
            m_IsDescriptionDefault = element.Attributes.IsPropertyDefault("description");
            m_ResponsiveSizes = element.Attributes.GetPropertyValue<K2BESResponsiveSizes>("responsiveSizes");
            m_IsResponsiveSizesDefault = element.Attributes.IsPropertyDefault("responsiveSizes");

            foreach (Artech.Packages.Patterns.Objects.PatternInstanceElement child in element.Children)
            {
                // Child names are case-sensitive and mirror those used in SaveTo ("attribute",
                // "variable", "lineSeparator", "Group", "Columns", "Tabs"). Children with any
                // other name are skipped without error.
                switch (child.Name)
                {
                    case "attribute":
                        AttributeElement attribute = new AttributeElement();
                        attribute.LoadFrom(child);
                        // Each child is fully loaded before being added, so by the time the
                        // ItemAdded handler sets its Parent it already holds its data.
                        Add(attribute);
                        break;

                    case "variable":
                        VariableInFormSectionElement variableInFormSection = new VariableInFormSectionElement();
                        variableInFormSection.LoadFrom(child);
                        Add(variableInFormSection);
                        break;

                    case "lineSeparator":
                        LineSeparatorElement lineSeparator = new LineSeparatorElement();
                        lineSeparator.LoadFrom(child);
                        Add(lineSeparator);
                        break;

                    case "Group":
                        GroupElement group = new GroupElement();
                        group.LoadFrom(child);
                        Add(group);
                        break;

                    case "Columns":
                        ColumnsElement columns = new ColumnsElement();
                        columns.LoadFrom(child);
                        Add(columns);
                        break;

                    case "Tabs":
                        TabsElement tabs = new TabsElement();
                        tabs.LoadFrom(child);
                        Add(tabs);
                        break;
                }
            }
        }

        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            if (element.Type != "Tab")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Tab"));

            // The target is initialized before anything is written, and the serializing flag is
            // raised silently for the duration of the write.
            element.Initialize();
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            // Only explicitly set, non-null values are stored. For example, a tab whose
            // Description was set to "Customer" writes it, while an untouched tab writes no
            // description property.
            SaveAttribute(element, "description", m_Description, m_IsDescriptionDefault);
            SaveAttribute(element, "responsiveSizes", m_ResponsiveSizes, m_IsResponsiveSizesDefault);

            // Children are written in Items order, each under the name LoadFrom expects, so
            // positions and kinds survive a round trip.
            foreach (IGarroTixInstanceElement item in m_Items)
            {
                if (item is AttributeElement)
                {
                    PatternInstanceElement child = element.Children.AddNewElement("attribute");
                    ((AttributeElement)item).SaveTo(child);
                }
    else if (item is VariableInFormSectionElement)
                {
                    PatternInstanceElement child = element.Children.AddNewElement("variable");
                    ((VariableInFormSectionElement)item).SaveTo(child);
                }
    else if (item is LineSeparatorElement)
                {
                    PatternInstanceElement child = element.Children.AddNewElement("lineSeparator");
                    ((LineSeparatorElement)item).SaveTo(child);
                }
    else if (item is GroupElement)
                {
                    PatternInstanceElement child = element.Children.AddNewElement("Group");
                    ((GroupElement)item).SaveTo(child);
                }
    else if (item is ColumnsElement)
                {
                    PatternInstanceElement child = element.Children.AddNewElement("Columns");
                    ((ColumnsElement)item).SaveTo(child);
                }
    else if (item is TabsElement)
                {
                    PatternInstanceElement child = element.Children.AddNewElement("Tabs");
                    ((TabsElement)item).SaveTo(child);
                }
            }

            // Taken after the children are written, so it reflects the saved element.
            InternalPath = element.InternalPath;

            // Clears the flag raised at the start. An exception thrown by a child's SaveTo leaves
            // the method before this line runs.
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            // Both conditions must hold: a value that is explicitly set but null is not written
            // either.
            if (!isAttDefault && attValue != null)
                element.Attributes.SilentSetPropertyValue(attName, attValue);
        }

        public TabElement Clone()
        {
            // The new tab starts from Initialize defaults, so its ElementName is "<Unknown>" and
            // its InternalPath is unset.
            TabElement clone = new TabElement();

            // These go through the public setters, which clear the default flags, so the clone
            // treats both values as explicitly set even when the source held defaults.
            clone.Description = Description;
            clone.ResponsiveSizes = ResponsiveSizes;

            foreach (IGarroTixInstanceElement item in this)
            {
                // Each child is cloned through its own Clone and added, which sets the copy's
                // Parent to the clone rather than to this tab.
                clone.Add(item.Clone());
            }

            return clone;
        }

        IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Consumes the caller's list: the first segment is removed before recursing, so the list
        /// is shorter on return.
        /// </summary>
        internal object GetElement(List<string> path)
        {
            // An empty path means this tab itself is the target.
            if (path.Count == 0)
                return this;

            string childId;
            int childNumber;

            // Splits the leading segment into a child kind and a position within that kind.
            GarroTixInstance.ParseChildPath(path[0], out childId, out childNumber);
            path.RemoveAt(0);

            switch (childId)
            {
                case "attribute":
                    // The index counts only children of the named kind. For "Group" with number 1
                    // and children [Group, Attribute, Group], the search continues in the third
                    // item. An index outside the range falls through and the method returns null.
                    if (Attributes != null && childNumber >= 0 && childNumber < Attributes.Count)
                        return Attributes[childNumber].GetElement(path);
                    break;

                case "variable":
                    if (Variables != null && childNumber >= 0 && childNumber < Variables.Count)
                        return Variables[childNumber].GetElement(path);
                    break;

                case "lineSeparator":
                    if (LineSeparators != null && childNumber >= 0 && childNumber < LineSeparators.Count)
                        return LineSeparators[childNumber].GetElement(path);
                    break;

                case "Group":
                    if (Groups != null && childNumber >= 0 && childNumber < Groups.Count)
                        return Groups[childNumber].GetElement(path);
                    break;

                case "Columns":
                    if (Columns != null && childNumber >= 0 && childNumber < Columns.Count)
                        return Columns[childNumber].GetElement(path);
                    break;

                case "Tabs":
                    if (Tabs != null && childNumber >= 0 && childNumber < Tabs.Count)
                        return Tabs[childNumber].GetElement(path);
                    break;

                default:
                    // An unknown kind raises an exception, whereas a known kind with a bad index
                    // only returns null.
                    throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childId, GetType()));
            }

            return null;
        }

        public override string ToString()
        {
            // Shows the description; a null description formats as an empty string.
            return string.Format(CultureInfo.CurrentCulture, "{0}", Description);
        }

        public override string GetDescription()
        {
            return Description;
        }
        public override LanviRaResponsiveSizes GetLanviRaResponsiveSizes()
        {
            // Returns the same value as ResponsiveSizes, which is null until it is set or loaded.
            return ResponsiveSizes;
        }

        public override string GetUniqueName()
        {
            // Concatenates the parent's ControlName with this tab's position among the parent's
            // tabs, so a parent named "MainTabs" and position 2 give "MainTabs2". This requires
            // Parent to be set.
            return Parent.ControlName + Parent.Tabs.IndexOf(this).ToString();
        }

        public override IBaseCollection<IK2BInstanceElement> IItems
        {
            // Builds a new collection over Items on every read, exposing the same children through
            // the IK2BInstanceElement interface.
            get { return new BaseCollection<IK2BInstanceElement>(Items.ConvertEnumerable<IK2BInstanceElement>()); }
        }
    }
}
