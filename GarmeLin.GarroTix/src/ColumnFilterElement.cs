/*
 * Models one column of a filters layout as a node in an editable tree. It holds layout attributes
 * (responsive sizes, alignment, width, height) and one ordered list of mixed child elements, and
 * every child points back to this column as its parent once it is added. LoadFrom rebuilds the
 * node from a PatternInstanceElement of type ColumnFilter, and SaveTo writes it back, storing only
 * the attributes that were set explicitly. GetElement walks a path of child steps down the tree.
 * The typed child views filter the single list by runtime type, so an index in a path counts only
 * children of that kind.
 */
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using System;
using System.Collections.Generic;
using System.Collections;

namespace GarmeLin.GarroTix
{
    public class ColumnFilterElement : CommonColumn, IEnumerable<IGarroTixInstanceElement>, IGarroTixInstanceElement
    {
        #region Protected attributes
        /// <summary>
        /// Name of the pattern element this node was loaded from; Initialize resets it to
        /// "&lt;Unknown&gt;" and only LoadFrom replaces it.
        /// </summary>
        protected string m_ElementName;

        #endregion

        #region Options
        /// <summary>
        /// Accepted values for Align; Initialize starts from Left.
        /// </summary>
        public static class AlignValue {
            public const string Left = "Left";
            public const string Center = "Center";
            public const string Right = "Right";
        }

        /// <summary>
        /// Accepted values for VerticalAlign; Initialize starts from Top.
        /// </summary>
        public static class VerticalAlignValue {
            public const string BaseLine = "BaseLine";
            public const string Bottom = "Bottom";
            public const string Middle = "Middle";
            public const string Top = "Top";
        }
        #endregion

        #region Generated members
        #region Fields

        /// <summary>
        /// Each attribute field is paired with an Is...Default flag. The flag starts true, the
        /// matching property setter clears it, and SaveTo writes the attribute only when the flag
        /// is false, so values left at their defaults are not persisted.
        /// </summary>
        private K2BESResponsiveSizes m_ResponsiveSizes;
        private bool m_IsResponsiveSizesDefault;
        private string  m_Align;
        private bool m_IsAlignDefault;
        private string  m_VerticalAlign;
        private bool m_IsVerticalAlignDefault;
        private string  m_Width;
        private bool m_IsWidthDefault;
        private string  m_Height;
        private bool m_IsHeightDefault;
        /// <summary>
        /// Single ordered list holding every kind of child; the typed collections below are
        /// computed from it, and its ItemAdded handler assigns parents and rejects unsupported
        /// types.
        /// </summary>
        private BaseCollection<IGarroTixInstanceElement> m_Items;
        #endregion

        public ColumnFilterElement()
        {
            Initialize();
        }

        /// <summary>
        /// Resets every attribute to its default and replaces the child list with a fresh empty
        /// one, so LoadFrom can discard earlier state by calling it. Because the list object is
        /// replaced, the ItemAdded handler has to be subscribed again each time.
        /// </summary>
        public void Initialize()
        {
            m_ElementName = "<Unknown>";
            m_ResponsiveSizes = null;
            m_IsResponsiveSizesDefault = true;
            m_Align = "Left";
            m_IsAlignDefault = true;
            m_VerticalAlign = "Top";
            m_IsVerticalAlignDefault = true;
            m_Width = "";
            m_IsWidthDefault = true;
            m_Height = "";
            m_IsHeightDefault = true;
            m_Items = new BaseCollection<IGarroTixInstanceElement>();
            m_Items.ItemAdded += Items_ItemAdded;
        }

        #region Instance

        /// <summary>
        /// Delegates up the parent chain and fails with a null reference while the column has no
        /// parent; the explicit IK2BInstanceElement version below returns null instead through the
        /// null-conditional.
        /// </summary>
        public GarroTixInstance Instance => ((IGarroTixInstanceElement)Parent).Instance;

        /// <inheritdoc />
        IK2BInstance IK2BInstanceElement.Instance => ((IK2BInstanceElement)Parent)?.Instance;

        /// <inheritdoc />
        public TData GetInstance<TData>() where TData : class
        {
            // Reinterprets the instance through object; a TData unrelated to GarroTixInstance
            // raises an InvalidCastException, while a null instance yields null.
            return (TData)(object)Instance;
        }

        #endregion

        #region Parent

        /// <summary>
        /// Set by the owning ColumnsFiltersElement when this column is added to its Columns list.
        /// </summary>
        private ColumnsFiltersElement m_Parent;

        public ColumnsFiltersElement Parent
        {
            get => m_Parent;

            internal set => m_Parent = value;
        }

        IGarroTixInstanceElement IGarroTixInstanceElement.Parent => Parent;

        IK2BInstanceElement IK2BInstanceElement.Parent => Parent;

        IK2BInstanceElement IK2BInstanceElement.Clone()
        {
            return Clone();
        }

        #endregion

        #region Properties

        internal string ElementName => m_ElementName;

        public K2BESResponsiveSizes ResponsiveSizes
        {
            get => m_ResponsiveSizes;
            set { m_ResponsiveSizes = value; m_IsResponsiveSizesDefault = false; }
        }

        public string Align
        {
            get => m_Align;
            set { m_Align = value; m_IsAlignDefault = false; }
        }

        public string VerticalAlign
        {
            get => m_VerticalAlign;
            set { m_VerticalAlign = value; m_IsVerticalAlignDefault = false; }
        }

        public string Width
        {
            get => m_Width;
            set { m_Width = value; m_IsWidthDefault = false; }
        }

        public string Height
        {
            get => m_Height;
            set { m_Height = value; m_IsHeightDefault = false; }
        }
        #endregion

        #region Children
        /// <summary>
        /// Builds a new read-only snapshot on every access by scanning m_Items, so each read costs
        /// time linear in the child count and later additions do not appear in an earlier snapshot.
        /// Positions count only this kind: with items [Group, filterAttribute, Group], the filter
        /// attribute is index 0 here, while Groups holds indices 0 and 1.
        /// </summary>
        public IBaseCollection<FilterAttributeElement> FilterAttributes
        {
            get
            {
                IBaseCollection<FilterAttributeElement> coll = new BaseCollection<FilterAttributeElement>();

                foreach (IGarroTixInstanceElement item in m_Items)
                    if (item is FilterAttributeElement)
                        coll.Add((FilterAttributeElement)item);

                return coll.AsReadOnly();
            }
        }

        /// <summary>
        /// Same per-access filtered snapshot as FilterAttributes, for line separators.
        /// </summary>
        public IBaseCollection<LineSeparatorFiltersElement> LineSeparators
        {
            get
            {
                IBaseCollection<LineSeparatorFiltersElement> coll = new BaseCollection<LineSeparatorFiltersElement>();

                foreach (IGarroTixInstanceElement item in m_Items)
                    if (item is LineSeparatorFiltersElement)
                        coll.Add((LineSeparatorFiltersElement)item);

                return coll.AsReadOnly();
            }
        }

        /// <summary>
        /// Same per-access filtered snapshot, for groups; GetGroups and GetElement both read
        /// through it.
        /// </summary>
        public IBaseCollection<GroupFiltersElement> Groups
        {
            get
            {
                IBaseCollection<GroupFiltersElement> coll = new BaseCollection<GroupFiltersElement>();

                foreach (IGarroTixInstanceElement item in m_Items)
                    if (item is GroupFiltersElement)
                        coll.Add((GroupFiltersElement)item);

                return coll.AsReadOnly();
            }
        }

        /// <summary>
        /// Nested ColumnsFiltersElement children, which lets column layouts nest recursively; built
        /// as a fresh snapshot like the other views.
        /// </summary>
        public IBaseCollection<ColumnsFiltersElement> Columns
        {
            get
            {
                IBaseCollection<ColumnsFiltersElement> coll = new BaseCollection<ColumnsFiltersElement>();

                foreach (IGarroTixInstanceElement item in m_Items)
                    if (item is ColumnsFiltersElement)
                        coll.Add((ColumnsFiltersElement)item);

                return coll.AsReadOnly();
            }
        }

        /// <summary>
        /// Same per-access filtered snapshot, for tab children.
        /// </summary>
        public IBaseCollection<TabsFiltersElement> Tabs
        {
            get
            {
                IBaseCollection<TabsFiltersElement> coll = new BaseCollection<TabsFiltersElement>();

                foreach (IGarroTixInstanceElement item in m_Items)
                    if (item is TabsFiltersElement)
                        coll.Add((TabsFiltersElement)item);

                return coll.AsReadOnly();
            }
        }

        /// <summary>
        /// Exposes the live list rather than a snapshot, so adding through it still runs
        /// Items_ItemAdded with its parent assignment and type check.
        /// </summary>
        public IBaseCollection<IGarroTixInstanceElement> Items => m_Items;

        public IEnumerator<IGarroTixInstanceElement> GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)m_Items).GetEnumerator();
        }

        /// <summary>
        /// Every child goes through m_Items, so a type the ItemAdded handler does not recognise
        /// raises a PatternInstanceException here.
        /// </summary>
        public void Add(IGarroTixInstanceElement item)
        {
            m_Items.Add(item);
        }

        public FilterAttributeElement AddFilterAttribute()
        {
            // Creates, appends and returns the new child; the ItemAdded handler sets its Parent
            // during the Add call.
            FilterAttributeElement newObj = new FilterAttributeElement();
            m_Items.Add(newObj);
            return newObj;
        }

        public FilterAttributeElement AddFilterAttribute(string name)
        {
            FilterAttributeElement newObj = new FilterAttributeElement(name);
            m_Items.Add(newObj);
            return newObj;
        }

        /// <summary>
        /// Matches Name with string equality, which is ordinal and case-sensitive, against a fresh
        /// snapshot of the filter attributes.
        /// </summary>
        public FilterAttributeElement FindFilterAttribute(string name)
        {
            return FilterAttributes.Find(filterAttributeElement => filterAttributeElement.Name == name);
        }

        private void FilterAttributes_ItemAdded(object sender, CollectionItemEventArgs<FilterAttributeElement> e)
        {
            e.Data.Parent = this;
        }

        public LineSeparatorFiltersElement AddLineSeparatorFilters()
        {
            LineSeparatorFiltersElement newObj = new LineSeparatorFiltersElement();
            m_Items.Add(newObj);
            return newObj;
        }

        private void LineSeparators_ItemAdded(object sender, CollectionItemEventArgs<LineSeparatorFiltersElement> e)
        {
            e.Data.Parent = this;
        }

        public GroupFiltersElement AddGroupFilters()
        {
            GroupFiltersElement newObj = new GroupFiltersElement();
            m_Items.Add(newObj);
            return newObj;
        }

        private void Groups_ItemAdded(object sender, CollectionItemEventArgs<GroupFiltersElement> e)
        {
            e.Data.Parent = this;
        }

        public ColumnsFiltersElement AddColumnsFilters()
        {
            ColumnsFiltersElement newObj = new ColumnsFiltersElement();
            m_Items.Add(newObj);
            return newObj;
        }

        private void Columns_ItemAdded(object sender, CollectionItemEventArgs<ColumnsFiltersElement> e)
        {
            e.Data.Parent = this;
        }

        public TabsFiltersElement AddTabsFilters()
        {
            TabsFiltersElement newObj = new TabsFiltersElement();
            m_Items.Add(newObj);
            return newObj;
        }

        private void Tabs_ItemAdded(object sender, CollectionItemEventArgs<TabsFiltersElement> e)
        {
            e.Data.Parent = this;
        }


        /// <summary>
        /// Central hook for every insertion into m_Items. Each supported child kind gets this
        /// column as its Parent, which a nested ColumnsFiltersElement needs in order to resolve
        /// Instance. Any other type raises a PatternInstanceException naming both types. A new
        /// child kind must be handled here, in LoadFrom, in SaveTo and in GetElement together.
        /// </summary>
        private void Items_ItemAdded(object sender, CollectionItemEventArgs<IGarroTixInstanceElement> e)
        {
            if (e.Data is FilterAttributeElement)
            {
                ((FilterAttributeElement)e.Data).Parent = this;
            }
            else if (e.Data is LineSeparatorFiltersElement)
            {
                ((LineSeparatorFiltersElement)e.Data).Parent = this;
            }
            else if (e.Data is GroupFiltersElement)
            {
                ((GroupFiltersElement)e.Data).Parent = this;
            }
            else if (e.Data is ColumnsFiltersElement)
            {
                ((ColumnsFiltersElement)e.Data).Parent = this;
            }
            else if (e.Data is TabsFiltersElement)
            {
                ((TabsFiltersElement)e.Data).Parent = this;
            }
            else
            {
                throw new PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), GetType()));
            }
        }

        #endregion

        #endregion

        #region Serialization

        /// <summary>
        /// Copied from the pattern element on every load and save, linking the node to the element
        /// it was last serialized with.
        /// </summary>
        public string InternalPath { get;  internal set; }

#pragma warning disable RECS0154 // Parameter is never used
        /// <summary>
        /// Replaces all state from a ColumnFilter element. Initialize first clears attributes and
        /// children, then each attribute value and its default flag are read from the element, and
        /// children are rebuilt in document order.
        /// </summary>
        internal void LoadFrom(PatternInstanceElement element)
        {
            InternalPath = element.InternalPath;
            if (element == null)
                throw new ArgumentNullException(nameof(element));

            // Rejects any other element type before Initialize discards the current attributes and
            // children.
            if (element.Type != "ColumnFilter")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "ColumnFilter"));

            Initialize();
            m_ElementName = element.Name;
#pragma warning restore RECS0154 // Parameter is never used

#pragma warning disable 612, 618
            m_ResponsiveSizes = element.Attributes.GetPropertyValue<K2BESResponsiveSizes>("responsiveSizes");
            m_IsResponsiveSizesDefault = element.Attributes.IsPropertyDefault("responsiveSizes");
            m_Align = element.Attributes.GetPropertyValue<string>("align");
            m_IsAlignDefault = element.Attributes.IsPropertyDefault("align");
            m_VerticalAlign = element.Attributes.GetPropertyValue<string>("verticalAlign");
            m_IsVerticalAlignDefault = element.Attributes.IsPropertyDefault("verticalAlign");
            m_Width = element.Attributes.GetPropertyValue<string>("width");
            m_IsWidthDefault = element.Attributes.IsPropertyDefault("width");
            m_Height = element.Attributes.GetPropertyValue<string>("height");
            m_IsHeightDefault = element.Attributes.IsPropertyDefault("height");
#pragma warning restore 612, 618

            // Children are dispatched on the element Name, not its Type, and names matching no
            // case are skipped silently. Each child loads itself before Add gives it its parent.
            foreach (PatternInstanceElement childElement in element.Children)
            {
                switch (childElement.Name)
                {
                    case "filterAttribute":
                        FilterAttributeElement filterAttributeChildElement = new FilterAttributeElement();
                        filterAttributeChildElement.LoadFrom(childElement);
                        Add(filterAttributeChildElement);
                        break;

                    case "lineSeparator":
                        LineSeparatorFiltersElement lineSeparatorFiltersChildElement = new LineSeparatorFiltersElement();
                        lineSeparatorFiltersChildElement.LoadFrom(childElement);
                        Add(lineSeparatorFiltersChildElement);
                        break;

                    case "Group":
                        GroupFiltersElement groupFiltersChildElement = new GroupFiltersElement();
                        groupFiltersChildElement.LoadFrom(childElement);
                        Add(groupFiltersChildElement);
                        break;

                    case "Columns":
                        ColumnsFiltersElement columnsFiltersChildElement = new ColumnsFiltersElement();
                        columnsFiltersChildElement.LoadFrom(childElement);
                        Add(columnsFiltersChildElement);
                        break;

                    case "Tabs":
                        TabsFiltersElement tabsFiltersChildElement = new TabsFiltersElement();
                        tabsFiltersChildElement.LoadFrom(childElement);
                        Add(tabsFiltersChildElement);
                        break;
                }
            }
        }

#pragma warning disable RECS0154 // Parameter is never used
        /// <summary>
        /// Writes the node into an element of type ColumnFilter after Initialize empties that
        /// element. The serializing flag is set silently before the writes and reset at the end.
        /// Children are emitted in m_Items order under the same names LoadFrom reads, so saving and
        /// then loading keeps both their order and their kinds.
        /// </summary>
        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));

            if (element.Type != "ColumnFilter")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "ColumnFilter"));

            element.Initialize();
#pragma warning restore RECS0154 // Parameter is never used

            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
#pragma warning disable 612, 618
            SaveAttribute(element, "responsiveSizes", m_ResponsiveSizes, m_IsResponsiveSizesDefault);
            SaveAttribute(element, "align", m_Align, m_IsAlignDefault);
            SaveAttribute(element, "verticalAlign", m_VerticalAlign, m_IsVerticalAlignDefault);
            SaveAttribute(element, "width", m_Width, m_IsWidthDefault);
            SaveAttribute(element, "height", m_Height, m_IsHeightDefault);
#pragma warning restore 612, 618

            // The branch order mirrors Items_ItemAdded; the child names here must stay in sync
            // with the switch statements in LoadFrom and GetElement.
            foreach (IGarroTixInstanceElement instanceElement in m_Items)
            {
                if (instanceElement is FilterAttributeElement)
                {
                    PatternInstanceElement childElement = element.Children.AddNewElement("filterAttribute");
                    ((FilterAttributeElement)instanceElement).SaveTo(childElement);
                }
                else if (instanceElement is LineSeparatorFiltersElement)
                {
                    PatternInstanceElement childElement = element.Children.AddNewElement("lineSeparator");
                    ((LineSeparatorFiltersElement)instanceElement).SaveTo(childElement);
                }
                else if (instanceElement is GroupFiltersElement)
                {
                    PatternInstanceElement childElement = element.Children.AddNewElement("Group");
                    ((GroupFiltersElement)instanceElement).SaveTo(childElement);
                }
                else if (instanceElement is ColumnsFiltersElement)
                {
                    PatternInstanceElement childElement = element.Children.AddNewElement("Columns");
                    ((ColumnsFiltersElement)instanceElement).SaveTo(childElement);
                }
                else if (instanceElement is TabsFiltersElement)
                {
                    PatternInstanceElement childElement = element.Children.AddNewElement("Tabs");
                    ((TabsFiltersElement)instanceElement).SaveTo(childElement);
                }
            }

            InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");

        }

        /// <summary>
        /// Skips the write when the value was never set explicitly or is null, which leaves that
        /// property at its default in the element; for example, after only Width = "50%", only
        /// width is stored.
        /// </summary>
        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if (!isAttDefault && attValue != null)
                element.Attributes.SilentSetPropertyValue(attName, attValue);
        }

        #endregion

        #region Other Methods

        /// <summary>
        /// Creates a detached copy. Attributes go through the public setters, so every attribute of
        /// the clone is flagged non-default and will be saved even where the source held defaults.
        /// ResponsiveSizes is assigned as is, not cloned. Each child is cloned recursively and
        /// re-parented to the clone by Add. ElementName and InternalPath are not carried over.
        /// </summary>
        public ColumnFilterElement Clone()
        {
            ColumnFilterElement clone = new ColumnFilterElement();
            // Attributes

            clone.ResponsiveSizes = ResponsiveSizes;
            clone.Align = Align;
            clone.VerticalAlign = VerticalAlign;
            clone.Width = Width;
            clone.Height = Height;


            // Children

            foreach (IGarroTixInstanceElement item in this)
            {
                clone.Add(item.Clone());
            }

            return clone;
        }

        IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Resolves a path of child steps. Each call removes the first entry from the caller's
        /// list, parses it into a child name and an index, and recurses into the indexed child of
        /// that kind; an empty path returns this node. For example, a step parsed as Group with
        /// index 1, while two groups exist, continues the rest of the path in the second group. An
        /// index out of range gives null, and an unknown name throws.
        /// </summary>
        internal object GetElement(List<string> path)
        {
            if (path.Count == 0)
                return this;

            int iter;
            string child;

            GarroTixInstance.ParseChildPath(path[0], out child, out iter);
            path.RemoveAt(0);

            switch (child)
            {
                case "filterAttribute":
                    // Each access to FilterAttributes rebuilds the snapshot, so this check and the
                    // indexing build it up to three times; the same holds for the other branches.
                    if (FilterAttributes != null && iter >= 0 && iter < FilterAttributes.Count)
                        return FilterAttributes[iter].GetElement(path);
                    return null;
                case "lineSeparator":
                    if (LineSeparators != null && iter >= 0 && iter < LineSeparators.Count)
                        return LineSeparators[iter].GetElement(path);
                    return null;
                case "Group":
                    if (Groups != null && iter >= 0 && iter < Groups.Count)
                        return Groups[iter].GetElement(path);
                    return null;
                case "Columns":
                    if (Columns != null && iter >= 0 && iter < Columns.Count)
                        return Columns[iter].GetElement(path);
                    return null;
                case "Tabs":
                    if (Tabs != null && iter >= 0 && iter < Tabs.Count)
                        return Tabs[iter].GetElement(path);
                    return null;
            }

            throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", child, GetType()));
        }

        #endregion

        /// <summary>
        /// Fixed label, identical for every column.
        /// </summary>
        public override string ToString()
        {
            return "Column";
        }

        public override string GetWidth()
        {
            return Width;
        }

        public override string GetHeight()
        {
            return Height;
        }

        public override string GetAlign()
        {
            return Align;
        }

        public override string GetVerticalAlign()
        {
            return VerticalAlign;
        }

        /// <summary>
        /// Wraps a fresh Groups snapshot in a new collection, so the result reflects the group
        /// children only at the moment of the call.
        /// </summary>
        public override IBaseCollection<CommonGroup> GetGroups()
        {
            return new BaseCollection<CommonGroup>(Groups.ConvertEnumerable<CommonGroup>());
        }

        public override LanviRaResponsiveSizes GetLanviRaResponsiveSizes()
        {
            return ResponsiveSizes;
        }

        /// <summary>
        /// Concatenates the parent's ControlName with this column's position in the parent's
        /// Columns; for example, ControlName "Filters" at index 2 gives "Filters2". It requires a
        /// parent, and the name shifts when earlier columns are removed or reordered.
        /// </summary>
        public override string GetUniqueName()
        {
            return Parent.ControlName + Parent.Columns.IndexOf(this);
        }

        #region IItems Members

        /// <summary>
        /// Lists every child in m_Items order as IK2BInstanceElement, in a new collection built on
        /// each access.
        /// </summary>
        public override IBaseCollection<IK2BInstanceElement> IItems
        {
            get
            {
                return new BaseCollection<IK2BInstanceElement>(Items.ConvertEnumerable<IK2BInstanceElement>());
            }
        }
        #endregion
    }
}
