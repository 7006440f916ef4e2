/*
 * Models a nested, tabbed layout of filters: a tab container holds tab pages, and each page holds
 * an ordered mix of filter attributes, line separators, groups, column blocks and further tab
 * containers. LoadFrom reads a PatternInstanceElement tree into these objects and SaveTo writes it
 * back, both recursing through the children, while GetElement consumes a list of path segments to
 * reach a nested element. Parent links are assigned by ItemAdded handlers as children enter a
 * collection, and Instance is found by walking Parent upward, so a detached element has no
 * instance. Each attribute carries an is-default flag that setters clear and SaveTo uses to decide
 * what to write.
 */
using Artech.Common.Collections;
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Packages.Patterns;
using Artech.Architecture.Common.Objects;
using System.Globalization;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Container of tab pages. Parent is typed as the general element interface because a container
    /// can be nested inside a TabFilterElement, giving recursive Tabs, Tab, Tabs trees.
    /// </summary>
    public class TabsFiltersElement :
        CommonTabs,
        IGarroTixInstanceElement
    {

        /// <summary>
        /// Stays "&lt;Unknown&gt;" until LoadFrom copies the source element's Name. Clone does not
        /// copy it.
        /// </summary>
        protected string m_ElementName;

        private string m_ControlName;
        /// <summary>
        /// True while ControlName still holds its initial or loaded-default value. The ControlName
        /// setter clears it, and SaveTo writes ControlName only when it is false.
        /// </summary>
        private bool m_IsControlNameDefault;

        private string m_Render;
        private bool m_IsRenderDefault;

        /// <summary>
        /// Every tab added here gets this container as its Parent through Tabs_ItemAdded.
        /// </summary>
        private BaseCollection<TabFilterElement> m_Tabs;

        private IGarroTixInstanceElement m_Parent;
        
        public TabsFiltersElement()
        {
            Initialize();
        }

        /// <summary>
        /// Called by the constructor and again at the start of LoadFrom. It replaces the tab
        /// collection, so any tabs held before a load are dropped.
        /// </summary>
        public void Initialize()
        {
            m_ElementName = "<Unknown>";


            m_ControlName = "";
            m_IsControlNameDefault = true;

            m_Render = RenderValue.Default;
            m_IsRenderDefault = true;

            m_Tabs = new BaseCollection<TabFilterElement>();
            // The handler must be attached to each new collection. Without it, added tabs keep a
            // null Parent and their Instance lookup fails.
            m_Tabs.ItemAdded += Tabs_ItemAdded;

        }
        #region IGarroTixInstanceElement Members

        public GarroTixInstance Instance
        {
            get
            {
                // Delegates up the Parent chain, so it throws when no Parent has been assigned.
                return Parent.Instance;
            }
        }


        IK2BInstance GarmeLin.SELDAZO.Common.IK2BInstanceElement.Instance
        {
            get
            {
                // Unlike the public Instance, this path uses ?. and yields null for a detached
                // container.
                return ((IK2BInstanceElement)this.Parent)?.Instance;
            }
        }

        public TData GetInstance<TData>() where TData: class
        {
            // The double cast lets any reference type be requested. A null Instance passes through
            // as null, and an Instance that is not a TData throws InvalidCastException.
            return (TData)(object)Instance;
        }

        public IGarroTixInstanceElement Parent
        {
            get { return m_Parent; }
            // Assigned by the owning TabFilterElement's Items_ItemAdded when this container is
            // added to its items.
            internal set
            {
                m_Parent = value;
            }
        }


        IGarroTixInstanceElement IGarroTixInstanceElement.Parent
        {
            get { return Parent; }
        }

        
        IK2BInstanceElement IK2BInstanceElement.Parent
        {
            get
            {
                return this.Parent;
            }
        }

        IK2BInstanceElement IK2BInstanceElement.Clone()
        {
            return this.Clone();
        }
        #endregion

        internal string ElementName
        {
            get { return m_ElementName; }
        }

        public string ControlName
        {
            get { return m_ControlName; }
            set
            {
                m_ControlName = value;
                // Any assignment, even of the same value, marks the name as explicitly set, so
                // SaveTo will persist it.
                m_IsControlNameDefault = false;
            }
        }

        public string Render
        {
            get { return m_Render; }
            set
            {
                m_Render = value;
                // As with ControlName, this clears the default flag so SaveTo persists the value.
                m_IsRenderDefault = false;
            }
        }

        /// <summary>
        /// Returns the live collection rather than a copy. Adds made through it still fire
        /// Tabs_ItemAdded and set the tab's Parent.
        /// </summary>
        public IBaseCollection<TabFilterElement> Tabs
        {
            get
            {
                return m_Tabs;
            }
        }

        /// <summary>
        /// The new tab gets its Parent from the ItemAdded handler during Add, so it is attached
        /// before it is returned.
        /// </summary>
        public TabFilterElement AddTabFilter()
        {
            TabFilterElement child = new TabFilterElement();
            m_Tabs.Add(child);
            return child;
        }

        public TabFilterElement AddTabFilter(string description)
        {
            TabFilterElement child = new TabFilterElement(description);
            m_Tabs.Add(child);
            return child;
        }

        public TabFilterElement FindTabFilter(string description)
        {
            // Compares with string ==, so the match is exact and case-sensitive. The first tab
            // whose Description matches is the one returned by Find.
            return Tabs.Find(tabFilterElement => tabFilterElement.Description == description);
        }

        void Tabs_ItemAdded(object sender, CollectionItemEventArgs<TabFilterElement> e)
        {
            // Links each tab back to this container. Instance and GetUniqueName on the tab rely on
            // this link.
            e.Data.Parent = this;
        }


        /// <summary>
        /// Taken from the PatternInstanceElement on each load or save, and not copied by Clone.
        /// </summary>
        private string m_InternalPath;

        public string InternalPath 
        {
            get { return m_InternalPath; }
            internal set { m_InternalPath = value; }
        }

        /// <summary>
        /// Replaces this object's whole state with what the element describes, recursing into every
        /// child named "Tab".
        /// </summary>
        internal void LoadFrom(PatternInstanceElement element)
        {
            InternalPath = element.InternalPath;

            #region Checks
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "TabsFilters")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "TabsFilters"));
            #endregion

            // Resets all fields and swaps in an empty tab collection before reading, so a second
            // load does not accumulate tabs.
            Initialize();

            m_ElementName = element.Name;

            m_ControlName = element.Attributes.GetPropertyValue<string>("ControlName");
            // Recorded separately from the value so a default that was loaded stays unwritten on
            // the next SaveTo.
            m_IsControlNameDefault = element.Attributes.IsPropertyDefault("ControlName");

            m_Render = element.Attributes.GetPropertyValue<string>("Render");
            m_IsRenderDefault = element.Attributes.IsPropertyDefault("Render");
            // Children are matched by Name, not Type. Any child not named "Tab" is ignored. Tabs
            // are added through the collection, so each loaded tab gets this container as Parent.
            foreach (PatternInstanceElement tabsChild in element.Children)
            {
                switch (tabsChild.Name)
                {
                    case "Tab":
                        TabFilterElement tab = new TabFilterElement();
                        tab.LoadFrom(tabsChild);
                        Tabs.Add(tab);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Writes this container into the element, creating one "Tab" child per tab in collection
        /// order. A load followed by a save therefore keeps the tab order.
        /// </summary>
        internal void SaveTo(PatternInstanceElement element)
        {
            #region Checks
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "TabsFilters")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "TabsFilters"));
            #endregion

            // Initialize is called on the target before anything is written to it.
            element.Initialize();

            // The serializing marker is raised through the silent setter for the duration of the
            // write and cleared again at the end.
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            // For example, a container loaded with Render at its default has m_IsRenderDefault
            // true. Render is then skipped, while a ControlName set through the property is
            // written.
            SaveAttribute(element, "ControlName", m_ControlName, m_IsControlNameDefault);
            SaveAttribute(element, "Render", m_Render, m_IsRenderDefault);
            if (m_Tabs != null)
            {
                foreach (TabFilterElement tab in Tabs)
                {
                    // The child is created by the name "Tab". tab.SaveTo then checks that its Type
                    // is "TabFilter" and throws otherwise.
                    PatternInstanceElement tabsElement = element.Children.AddNewElement("Tab");
                    tab.SaveTo(tabsElement);
                }
            }

            // Set after the children are written, from the target element.
            InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        /// <summary>
        /// Writes only values that were explicitly set and are non-null, so default and null values
        /// leave the attribute absent from the element.
        /// </summary>
        void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if (!isAttDefault && (attValue != null))
                element.Attributes.SilentSetPropertyValue(attName, attValue);
        }

        /// <summary>
        /// Deep-copies the tabs, each through its own Clone. They are added through the clone's
        /// collection, so their Parent becomes the clone. The clone itself has no Parent until it
        /// is added somewhere.
        /// </summary>
        public TabsFiltersElement Clone()
        {
            TabsFiltersElement clone = new TabsFiltersElement();

            // These go through the setters, so on the clone both values count as explicitly set
            // even when the source held defaults.
            clone.ControlName = ControlName;
            clone.Render = Render;

            foreach (TabFilterElement element in Tabs)
                clone.Tabs.Add(element.Clone());
            return clone;
        }

        IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Resolves a path of child segments: an empty list means this object; otherwise the first
        /// segment selects a child and the rest is passed down to it.
        /// </summary>
        internal object GetElement(List<string> path)
        {
            if (path.Count == 0)
                return this;


            string childType;
            int childIndex;
            // ParseChildPath splits the leading segment into a child type name and a zero-based
            // index.
            GarroTixInstance.ParseChildPath(path[0], out childType, out childIndex);
            // Consumes the caller's list in place, so after the call the list no longer holds the
            // segments used on the way down.
            path.RemoveAt(0);
            switch (childType)
            {
                case "Tab":
                    // For example, type "Tab" with index 1 recurses into the second tab with the
                    // remaining segments. An index below zero or at or past Count gives null
                    // instead of throwing.
                    return this.Tabs != null && childIndex >= 0 && childIndex < this.Tabs.Count ? this.Tabs[childIndex].GetElement(path) : null;
                default:
                    // An unknown child type is treated as an error, unlike a bad index.
                    throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childType, this.GetType()));

            }
        }

        public override string ToString()
        {
            return "Tabs";
        }


        public override string GetRender()
        {
            return Render;
        }

        public override string GetControlName()
        {
            return ControlName;
        }

        public override IBaseCollection<CommonTab> GetBaseTabs()
        {
            // Builds a new collection on each call, so changes to the result do not reach m_Tabs.
            return new BaseCollection<CommonTab>(this.Tabs.ConvertEnumerable<CommonTab>());
        }

        

        /// <summary>
        /// Named Render values. A new container starts with Default.
        /// </summary>
        public static class RenderValue
        {
            public const string Default = "Default";
            public const string Gxui = "gxui";
        }
    }


    /// <summary>
    /// One tab page. Its items are kept in a single ordered list of mixed element kinds, and typed
    /// views such as FilterAttributes are filtered from that list on demand.
    /// </summary>
    public class TabFilterElement :
        CommonTab,
        IEnumerable<IGarroTixInstanceElement>,
        IGarroTixInstanceElement
    {

        protected string m_ElementName;

        private string m_Description;
        /// <summary>
        /// Cleared by the Description setter and by the description constructor. Only when false
        /// does SaveTo write the description.
        /// </summary>
        private bool m_IsDescriptionDefault;

        /// <summary>
        /// Null until set or loaded. SaveAttribute never writes a null value.
        /// </summary>
        private K2BESResponsiveSizes m_ResponsiveSizes;
        private bool m_IsResponsiveSizesDefault;

        /// <summary>
        /// Single ordered store for every child kind. The order here is the order that SaveTo
        /// writes and that enumeration yields.
        /// </summary>
        private BaseCollection<IGarroTixInstanceElement> m_Items;

        /// <summary>
        /// A tab's parent is always the concrete container type, which GetUniqueName needs for
        /// ControlName and the tab list.
        /// </summary>
        private TabsFiltersElement m_Parent;

        public TabFilterElement()
        {
            Initialize();
        }

        /// <summary>
        /// Assigning through the setter marks the description as explicit. The parameterless
        /// constructor instead leaves "Tab" as a default that SaveTo omits.
        /// </summary>
        public TabFilterElement(string description)
        {
            Initialize();
            Description = description;
        }

        /// <summary>
        /// Also called at the start of LoadFrom, replacing the item list and discarding existing
        /// children.
        /// </summary>
        public void Initialize()
        {
            m_ElementName = "<Unknown>";


            m_Description = "Tab";
            m_IsDescriptionDefault = true;

            m_ResponsiveSizes = null;
            m_IsResponsiveSizesDefault = true;

            m_Items = new BaseCollection<IGarroTixInstanceElement>();
            m_Items.ItemAdded += Items_ItemAdded;

        }
        #region IGarroTixInstanceElement Members

        public GarroTixInstance Instance
        {
            get
            {
                // Needs a Parent container that in turn reaches an instance, otherwise it throws.
                return Parent.Instance;
            }
        }


        IK2BInstance GarmeLin.SELDAZO.Common.IK2BInstanceElement.Instance
        {
            get
            {
                // Returns null instead of throwing when the tab has no Parent.
                return ((IK2BInstanceElement)this.Parent)?.Instance;
            }
        }

        public TData GetInstance<TData>() where TData: class
        {
            // Fails with InvalidCastException when Instance is not a TData, and passes null
            // through.
            return (TData)(object)Instance;
        }

        public TabsFiltersElement Parent
        {
            get { return m_Parent; }
            internal set
            {
                m_Parent = value;
            }
        }


        IGarroTixInstanceElement IGarroTixInstanceElement.Parent
        {
            get { return this.Parent; }
        }


        IK2BInstanceElement IK2BInstanceElement.Parent
        {
            get
            {
                return this.Parent;
            }
        }

        IK2BInstanceElement IK2BInstanceElement.Clone()
        {
            return this.Clone();
        }
        #endregion

        internal string ElementName
        {
            get { return m_ElementName; }
        }

        public string Description
        {
            get { return m_Description; }
            set
            {
                m_Description = value;
                m_IsDescriptionDefault = false;
            }
        }

        public K2BESResponsiveSizes ResponsiveSizes
        {
            get { return m_ResponsiveSizes; }
            set
            {
                m_ResponsiveSizes = value;
                m_IsResponsiveSizesDefault = false;
            }
        }

        /// <summary>
        /// Rebuilt from m_Items on every access and returned read-only. Adding to it is not
        /// possible; use AddFilterAttribute or Add instead.
        /// </summary>
        public IBaseCollection<FilterAttributeElement> FilterAttributes
        {
            get
            {
                IBaseCollection<FilterAttributeElement> list = new BaseCollection<FilterAttributeElement>();
                foreach (IGarroTixInstanceElement element in m_Items)
                {
                    if (element is FilterAttributeElement)
                        list.Add((FilterAttributeElement)element);
                }
                return list.AsReadOnly();
            }
        }


        public IBaseCollection<LineSeparatorFiltersElement> LineSeparators
        {
            get
            {
                IBaseCollection<LineSeparatorFiltersElement> list = new BaseCollection<LineSeparatorFiltersElement>();
                foreach (IGarroTixInstanceElement element in m_Items)
                {
                    if (element is LineSeparatorFiltersElement)
                        list.Add((LineSeparatorFiltersElement)element);
                }
                return list.AsReadOnly();
            }
        }


        public IBaseCollection<GroupFiltersElement> Groups
        {
            get
            {
                IBaseCollection<GroupFiltersElement> list = new BaseCollection<GroupFiltersElement>();
                foreach (IGarroTixInstanceElement element in m_Items)
                {
                    if (element is GroupFiltersElement)
                        list.Add((GroupFiltersElement)element);
                }
                return list.AsReadOnly();
            }
        }


        public IBaseCollection<ColumnsFiltersElement> Columns
        {
            get
            {
                IBaseCollection<ColumnsFiltersElement> list = new BaseCollection<ColumnsFiltersElement>();
                foreach (IGarroTixInstanceElement element in m_Items)
                {
                    if (element is ColumnsFiltersElement)
                        list.Add((ColumnsFiltersElement)element);
                }
                return list.AsReadOnly();
            }
        }


        /// <summary>
        /// Nested tab containers on this page, filtered from m_Items like the other typed views.
        /// </summary>
        public IBaseCollection<TabsFiltersElement> Tabs
        {
            get
            {
                IBaseCollection<TabsFiltersElement> list = new BaseCollection<TabsFiltersElement>();
                foreach (IGarroTixInstanceElement element in m_Items)
                {
                    if (element is TabsFiltersElement)
                        list.Add((TabsFiltersElement)element);
                }
                return list.AsReadOnly();
            }
        }


        /// <summary>
        /// The live item list. Adding through it runs Items_ItemAdded, which sets Parent or rejects
        /// unsupported types.
        /// </summary>
        public IBaseCollection<IGarroTixInstanceElement> Items
        {
            get
            {
                return m_Items;
            }
        }

        #region IEnumerable Members

        /// <summary>
        /// Enumerates the mixed items in insertion order. Clone relies on this to copy items in
        /// sequence.
        /// </summary>
        public IEnumerator<IGarroTixInstanceElement> GetEnumerator()
        {
            return this.m_Items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Routes through m_Items so the ItemAdded handler assigns Parent and checks the type.
        /// </summary>
        public void Add(IGarroTixInstanceElement item)
        {
            m_Items.Add(item);
        }

        #region FilterAttribute
        /// <summary>
        /// Like the other Add methods, this appends to the shared item list, so the new filter
        /// lands after all existing items of any kind.
        /// </summary>
        public FilterAttributeElement AddFilterAttribute()
        {
            FilterAttributeElement child = new FilterAttributeElement();
            m_Items.Add(child);
            return child;
        }

        public FilterAttributeElement AddFilterAttribute(string name)
        {
            FilterAttributeElement child = new FilterAttributeElement(name);
            m_Items.Add(child);
            return child;
        }

        public FilterAttributeElement FindFilterAttribute(string name)
        {
            // Searches a freshly built snapshot of the filter attributes, comparing Name with
            // exact string equality.
            return FilterAttributes.Find(filterAttributeElement => filterAttributeElement.Name == name);
        }

        void FilterAttributes_ItemAdded(object sender, CollectionItemEventArgs<FilterAttributeElement> e)
        {
            e.Data.Parent = this;
        }


        #endregion

        #region LineSeparator
        public LineSeparatorFiltersElement AddLineSeparatorFilters()
        {
            LineSeparatorFiltersElement child = new LineSeparatorFiltersElement();
            m_Items.Add(child);
            return child;
        }


        void LineSeparators_ItemAdded(object sender, CollectionItemEventArgs<LineSeparatorFiltersElement> e)
        {
            e.Data.Parent = this;
        }


        #endregion

        #region Group
        public GroupFiltersElement AddGroupFilters()
        {
            GroupFiltersElement child = new GroupFiltersElement();
            m_Items.Add(child);
            return child;
        }


        void Groups_ItemAdded(object sender, CollectionItemEventArgs<GroupFiltersElement> e)
        {
            e.Data.Parent = this;
        }


        #endregion

        #region Columns
        public ColumnsFiltersElement AddColumnsFilters()
        {
            ColumnsFiltersElement child = new ColumnsFiltersElement();
            m_Items.Add(child);
            return child;
        }


        void Columns_ItemAdded(object sender, CollectionItemEventArgs<ColumnsFiltersElement> e)
        {
            e.Data.Parent = this;
        }


        #endregion

        #region Tabs
        public TabsFiltersElement AddTabsFilters()
        {
            TabsFiltersElement child = new TabsFiltersElement();
            m_Items.Add(child);
            return child;
        }


        void Tabs_ItemAdded(object sender, CollectionItemEventArgs<TabsFiltersElement> e)
        {
            e.Data.Parent = this;
        }


        #endregion

        /// <summary>
        /// Assigns this tab as Parent for each of the five supported kinds. The casts are needed
        /// because each kind declares its own typed Parent.
        /// </summary>
        void Items_ItemAdded(object sender, CollectionItemEventArgs<IGarroTixInstanceElement> e)
        {
            if (e.Data is FilterAttributeElement)
            {
                ((FilterAttributeElement)e.Data).Parent = this;
                return;
            }
            if (e.Data is LineSeparatorFiltersElement)
            {
                ((LineSeparatorFiltersElement)e.Data).Parent = this;
                return;
            }
            if (e.Data is GroupFiltersElement)
            {
                ((GroupFiltersElement)e.Data).Parent = this;
                return;
            }
            if (e.Data is ColumnsFiltersElement)
            {
                ((ColumnsFiltersElement)e.Data).Parent = this;
                return;
            }
            // A nested container's Parent is the general element interface, which is what allows a
            // tab container to live inside a tab.
            if (e.Data is TabsFiltersElement)
            {
                ((TabsFiltersElement)e.Data).Parent = this;
                return;
            }
            // Any other element kind makes the add fail with PatternInstanceException.
            throw new PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), this.GetType()));
        }


        private string m_InternalPath;

        public string InternalPath 
        {
            get { return m_InternalPath; }
            internal set { m_InternalPath = value; }
        }

        /// <summary>
        /// Rebuilds the page from the element, dispatching each child by Name to the matching
        /// type's LoadFrom and adding it in document order.
        /// </summary>
        internal void LoadFrom(PatternInstanceElement element)
        {
            InternalPath = element.InternalPath;

            #region Checks
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "TabFilter")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "TabFilter"));
            #endregion

            // Clears the previous items and restores default flags before reading attributes.
            Initialize();

            m_ElementName = element.Name;

            m_Description = element.Attributes.GetPropertyValue<string>("description");
            // Attribute keys here are lower-case "description" and "responsiveSizes", unlike the
            // container's "ControlName" and "Render".
            m_IsDescriptionDefault = element.Attributes.IsPropertyDefault("description");

            m_ResponsiveSizes = element.Attributes.GetPropertyValue<K2BESResponsiveSizes>("responsiveSizes");
            m_IsResponsiveSizesDefault = element.Attributes.IsPropertyDefault("responsiveSizes");
            // Children with any other name are skipped without error.
            foreach (PatternInstanceElement childrenElement in element.Children)
            {
                switch (childrenElement.Name)
                {
                    case "filterAttribute":
                        FilterAttributeElement filterAttribute = new FilterAttributeElement();
                        filterAttribute.LoadFrom(childrenElement);
                        Add(filterAttribute);
                        break;
                    case "lineSeparator":
                        LineSeparatorFiltersElement filterLineSeparators = new LineSeparatorFiltersElement();
                        filterLineSeparators.LoadFrom(childrenElement);
                        Add(filterLineSeparators);
                        break;
                    case "Group":
                        GroupFiltersElement filterGroups = new GroupFiltersElement();
                        filterGroups.LoadFrom(childrenElement);
                        Add(filterGroups);
                        break;
                    case "Columns":
                        ColumnsFiltersElement filterColumns = new ColumnsFiltersElement();
                        filterColumns.LoadFrom(childrenElement);
                        Add(filterColumns);
                        break;
                    // Recurses into a nested container, which in turn loads its own "Tab"
                    // children, so arbitrarily deep nesting is read.
                    case "Tabs":
                        TabsFiltersElement filterTabs = new TabsFiltersElement();
                        filterTabs.LoadFrom(childrenElement);
                        Add(filterTabs);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the page's attributes and then one child per item. Child names match the cases in
        /// LoadFrom, so a saved page loads back into the same structure.
        /// </summary>
        internal void SaveTo(PatternInstanceElement element)
        {
            #region Checks
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "TabFilter")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "TabFilter"));
            #endregion

            element.Initialize();

            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            SaveAttribute(element, "description", m_Description, m_IsDescriptionDefault);
            SaveAttribute(element, "responsiveSizes", m_ResponsiveSizes, m_IsResponsiveSizesDefault);

            // Walks m_Items directly rather than the typed views, so interleaved kinds keep their
            // relative order. For example, filter, separator, filter is saved in that order.
            foreach (IGarroTixInstanceElement item in this.m_Items)
            {
                if (item is FilterAttributeElement)
                {
                    PatternInstanceElement elementFilter = element.Children.AddNewElement("filterAttribute");
                    ((FilterAttributeElement)item).SaveTo(elementFilter);
                    continue;
                }
                if (item is LineSeparatorFiltersElement)
                {
                    PatternInstanceElement elementFilter = element.Children.AddNewElement("lineSeparator");
                    ((LineSeparatorFiltersElement)item).SaveTo(elementFilter);
                    continue;
                }
                if (item is GroupFiltersElement)
                {
                    PatternInstanceElement elementFilter = element.Children.AddNewElement("Group");
                    ((GroupFiltersElement)item).SaveTo(elementFilter);
                    continue;
                }
                if (item is ColumnsFiltersElement)
                {
                    PatternInstanceElement elementFilter = element.Children.AddNewElement("Columns");
                    ((ColumnsFiltersElement)item).SaveTo(elementFilter);
                    continue;
                }
                if (item is TabsFiltersElement)
                {
                    PatternInstanceElement elementFilter = element.Children.AddNewElement("Tabs");
                    ((TabsFiltersElement)item).SaveTo(elementFilter);
                    continue;
                }
            }
            // Updated from the target after all children are written.
            InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        /// <summary>
        /// Writes only non-null values that are not flagged as default.
        /// </summary>
        void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if (!isAttDefault && (attValue != null))
                element.Attributes.SilentSetPropertyValue(attName, attValue);
        }

        /// <summary>
        /// Copies Description and ResponsiveSizes through the setters, which marks both as explicit
        /// on the clone. It then clones each item in order; Add sets each copy's Parent to the
        /// clone.
        /// </summary>
        public TabFilterElement Clone()
        {
            TabFilterElement clone = new TabFilterElement();

            clone.Description = Description;
            clone.ResponsiveSizes = ResponsiveSizes;

            foreach (IGarroTixInstanceElement element in this)
                clone.Add(element.Clone());
            return clone;
        }

        IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Same path scheme as the container's GetElement. It consumes the caller's list and
        /// returns null for an out-of-range index.
        /// </summary>
        internal object GetElement(List<string> path)
        {
            if (path.Count == 0)
                return this;


            string childType;
            int childIndex;
            GarroTixInstance.ParseChildPath(path[0], out childType, out childIndex);
            path.RemoveAt(0);
            switch (childType)
            {
                case "filterAttribute":
                    // The index counts only items of the named kind, not positions in m_Items.
                    // With items filter, separator, filter, the path "filterAttribute" with index
                    // 1 selects the second filter, which is the third item overall.
                    return this.FilterAttributes != null && childIndex >= 0 && childIndex < this.FilterAttributes.Count ? this.FilterAttributes[childIndex].GetElement(path) : null;
                case "lineSeparator":
                    return this.LineSeparators != null && childIndex >= 0 && childIndex < this.LineSeparators.Count ? this.LineSeparators[childIndex].GetElement(path) : null;
                case "Group":
                    return this.Groups != null && childIndex >= 0 && childIndex < this.Groups.Count ? this.Groups[childIndex].GetElement(path) : null;
                case "Columns":
                    return this.Columns != null && childIndex >= 0 && childIndex < this.Columns.Count ? this.Columns[childIndex].GetElement(path) : null;
                case "Tabs":
                    // Each typed view used here is rebuilt from m_Items on every access in this
                    // expression.
                    return this.Tabs != null && childIndex >= 0 && childIndex < this.Tabs.Count ? this.Tabs[childIndex].GetElement(path) : null;
                default:
                    throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childType, this.GetType()));

            }
        }

        public override string ToString()
        {
            // A null Description formats as an empty string.
            return string.Format(CultureInfo.CurrentCulture, "{0}", Description);
        }


        public override string GetDescription()
        {
            return Description;
        }

        public override LanviRaResponsiveSizes GetLanviRaResponsiveSizes()
        {
            return ResponsiveSizes;
        }

        public override string GetUniqueName()
        {
            // Concatenates the parent's ControlName with this tab's zero-based position. For
            // example, ControlName "Tabs" and the third tab give "Tabs2". Requires Parent to be
            // set.
            return Parent.ControlName + Parent.Tabs.IndexOf(this);
        }

        public override IBaseCollection<IK2BInstanceElement> IItems
        {
            // A new collection is built per call from the current items, so later item changes are
            // not reflected in a result already taken.
            get { return new BaseCollection<IK2BInstanceElement>(this.Items.ConvertEnumerable<IK2BInstanceElement>()); }
        }
    }
}
