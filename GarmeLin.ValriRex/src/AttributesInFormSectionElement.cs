/*
 * Models one section of a transaction form that lays out attributes, variables, groups, columns,
 * tabs, actions and other child elements, and turns it into pattern-instance XML and HTML.
 * Children enter through the Add methods or LoadFrom, and all of them land in one ordered
 * collection whose ItemAdded handler points each child's Parent back at this section. The typed
 * views such as Attributes or Groups are filtered copies of that collection and are rebuilt on
 * every read. LoadFrom and SaveTo mirror each other: each scalar property has a paired default
 * flag, and only values flagged non-default are written back. Whether the section renders as
 * tabular or summary depends on DisplayAs or, when that is "<default>", on the siblings that come
 * before it in the parent.
 */
#region Namespace Imports

using System;
using System.Text;
using System.Collections.Generic;

using Artech.Common.Collections;

using Artech.Packages.Patterns.Objects;

using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;

using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;

using Artech.Packages.Patterns;

using Artech.Architecture.Common.Objects;

#endregion

namespace GarmeLin.ValriRex
{
    /// <summary>
    /// A section element that is also its own child container: it enumerates its children and is
    /// itself an element that can be nested under a form or a free-style level.
    /// </summary>
    public class AttributesInFormSectionElement : CommonAttributesInFormSection, IEnumerable<IValriRexInstanceElement>, IValriRexInstanceElement
    {
        #region Constants

        /// <summary>
        /// Accepted Align strings. Default is the same "&lt;default&gt;" text that Initialize
        /// stores and that GenerateBeginToHTml compares against.
        /// </summary>
        public static class AlignValue
        {
            public const string Default = "<default>";
            public const string Left = "Left";
            public const string Center = "Center";
            public const string Right = "Right";
        }
        /// <summary>
        /// Accepted DescriptionsLayout strings. Default matches the value Initialize assigns.
        /// </summary>
        public static class DescriptionsLayoutValue
        {
            public const string Default = "<default>";
            public const string Left = "Left";
            public const string Top = "Top";
        }
        /// <summary>
        /// Accepted DisplayAs strings. IsTabular checks Tabular and Summary explicitly and treats
        /// anything else as the default.
        /// </summary>
        public static class DisplayAsValue
        {
            public const string Default = "<default>";
            public const string Tabular = "Tabular";
            public const string Summary = "Summary";
        }

        #endregion

        #region Declarations

        /// <summary>
        /// Element name read from the pattern-instance XML. Initialize sets it to "&lt;Unknown&gt;"
        /// until LoadFrom overwrites it.
        /// </summary>
        protected string m_ElementName;

        #endregion

        #region TransactionAttributes

        private string m_Name;
        /// <summary>
        /// Each property below has a paired Is...Default flag. Setters clear the flag, and SaveTo
        /// writes a value only while its flag is false.
        /// </summary>
        private bool m_IsNameDefault;

        private string m_Align;
        private bool m_IsAlignDefault;

        private string m_DescriptionsLayout;
        private bool m_IsDescriptionsLayoutDefault;

        /// <summary>
        /// Starts as null. SaveAttribute skips null values, so it is only written after an explicit
        /// non-null assignment or load.
        /// </summary>
        private ValriRexResponsiveSizes m_ResponsiveSizes;
        private bool m_IsResponsiveSizesDefault;

        /// <summary>
        /// Opens a full-width table and a single cell whose horizontal alignment comes from Align.
        /// GenerateEndToHTml must follow it to close the cell, the row and the table in reverse
        /// order.
        /// </summary>
        protected override void GenerateBeginToHTml(StringBuilder sb)
        {
            string align = Align;
            // "<default>" is resolved by layout: summary sections align right and tabular ones
            // align left. An explicit value such as "Center" is emitted lowercased, as
            // align="center".
            if (align == "<default>")
            {
                if (IsSummary)
                    align = "Right";
                else
                    align = "Left";
            }

            Dictionary<string, object> attributes = new Dictionary<string, object>();
            attributes.Add("width", "100%");
            sb.Append(WebForm.BeginTable("", "", 0, 0, attributes));
            sb.Append("<TR>");
            sb.Append(string.Format("<TD align=\"{0}\">", align.ToLowerInvariant()));
        }

        /// <summary>
        /// Closes what GenerateBeginToHTml opened: the cell and the row first, then the table.
        /// </summary>
        protected override void GenerateEndToHTml(StringBuilder sb)
        {
            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndTable());
        }

        /// <summary>
        /// The opposite of IsTabular, so it throws in the same cases, for example when the parent
        /// is neither a TrnFormElement nor a LevelFreeStyleElement.
        /// </summary>
        public bool IsSummary
        {
            get { return !IsTabular; }
        }

        /// <summary>
        /// An explicit DisplayAs of Tabular or Summary decides directly. Otherwise the section is
        /// summary when any earlier sibling in its parent is a free-style level or a grid, and
        /// tabular when none is.
        /// </summary>
        public bool IsTabular
        {
            get
            {
                if (this.DisplayAs == AttributesInFormSectionElement.DisplayAsValue.Tabular)
                    return true;
                else if (this.DisplayAs == AttributesInFormSectionElement.DisplayAsValue.Summary)
                    return false;
                else if (this.Parent is TrnFormElement)
                {
                    //the behavior was to set the section as summary if it comes after a freestyle or a Grid
                    TrnFormElement parentForm = this.Parent as TrnFormElement;
                    // Example: with parent items [grid, this], the index is 1, the loop finds the
                    // grid at 0 and the section is summary. If this is the first item, the index
                    // is 0, the loop does not run and the section is tabular. The same holds when
                    // IndexOf returns -1.
                    int currentSectionIndex = parentForm.Items.IndexOf(this);
                    bool isSummary = false;
                    for (int i = 0; i < currentSectionIndex; i++)
                    {
                        if (parentForm.Items[i] is LevelFreeStyleElement || parentForm.Items[i] is LevelGridElement)
                        {
                            isSummary = true;
                            break;
                        }
                    }
                    if (isSummary)
                        return false;
                    return true;
                }
                else if (this.Parent is LevelFreeStyleElement)
                {
                    //the behavior was to set the section as summary if it comes after a freestyle or a Grid
                    LevelFreeStyleElement parentLevel = this.Parent as LevelFreeStyleElement;
                    // Same scan as the form branch, but over a free-style level's items, so a
                    // section nested after a grid inside that level is also summary.
                    int currentSectionIndex = parentLevel.Items.IndexOf(this);
                    bool isSummary = false;
                    for (int i = 0; i < currentSectionIndex; i++)
                    {
                        if (parentLevel.Items[i] is LevelFreeStyleElement || parentLevel.Items[i] is LevelGridElement)
                        {
                            isSummary = true;
                            break;
                        }
                    }
                    if (isSummary)
                        return false;
                    return true;
                }
                else
                    throw new PatternApplicationException();
            }
        }

        /// <summary>
        /// Tabular sections return null, meaning no layout-table class. Summary sections take the
        /// class name from the instance theme's transaction settings.
        /// </summary>
        protected override string GetAbstractLayoutTableClass()
        {
            if (!this.IsSummary)
                return null;
            return this.Instance.Settings.Theme.Transaction.TableSummaryAttributeContainer;
        }

        protected override KBModel GetModel()
        {
            return Instance.Model;
        }

        /// <summary>
        /// DisplayAs feeds IsTabular. It defaults to "&lt;default&gt;", which lets sibling position
        /// decide the layout.
        /// </summary>
        private string m_DisplayAs;
        private bool m_IsDisplayAsDefault;

        /// <summary>
        /// Cached transaction, resolved lazily from m_BusinessComponentReference in the
        /// BusinessComponent getter. LoadFrom restores only the reference.
        /// </summary>
        private Transaction m_BusinessComponent;
        /// <summary>
        /// Persisted handle to the business component. SaveTo writes this reference, not the
        /// Transaction object.
        /// </summary>
        private KBObjectReference m_BusinessComponentReference;

        private bool m_IsBusinessComponentDefault;

        #endregion

        #region Constructors

        /// <summary>
        /// Every new instance starts in the state that Initialize sets up, with all properties
        /// flagged as default and an empty, subscribed child collection.
        /// </summary>
        public AttributesInFormSectionElement()
        {
            Initialize();
        }

        /// <summary>
        /// Resets every property to its default and replaces the child collection with a new, empty
        /// one wired to Items_ItemAdded. Calling it again drops all existing children but keeps
        /// Parent and InternalPath.
        /// </summary>
        public void Initialize()
        {
            // Elements
            m_ElementName = "<Unknown>";
            m_Name = "";
            m_IsNameDefault = true;
            m_Align = "<default>";
            m_IsAlignDefault = true;
            m_DescriptionsLayout = "<default>";
            m_IsDescriptionsLayoutDefault = true;
            m_ResponsiveSizes = null;
            m_IsResponsiveSizesDefault = true;
            m_DisplayAs = "<default>";
            m_IsDisplayAsDefault = true;

            m_BusinessComponent = null;
            m_BusinessComponentReference = null;
            m_IsBusinessComponentDefault = true;

            // Items_ItemAdded must be attached to every new collection. Without it, added children
            // would get no Parent and unexpected types would not be rejected.
            m_Items = new BaseCollection<IValriRexInstanceElement>();
            m_Items.ItemAdded += new EventHandler<CollectionItemEventArgs<IValriRexInstanceElement>>(Items_ItemAdded);
        }

        #endregion

        #region Instance

        /// <summary>
        /// Reads the instance through Parent without a null check. The explicit IK2BInstanceElement
        /// version below returns null when there is no parent.
        /// </summary>
        public ValriRexInstance Instance
        {
            get { return Parent.Instance; }
        }

        /// <summary>
        /// Gives the generic interface view of the instance, and null while the section is not
        /// attached to a parent.
        /// </summary>
        IK2BInstance IK2BInstanceElement.Instance
        {
            get
            {
                if (Parent != null)
                    return (Parent as IK2BInstanceElement).Instance;
                return null;
            }
        }
        /// <summary>
        /// The cast goes through object so that any reference type compiles. A TData incompatible
        /// with ValriRexInstance raises InvalidCastException at run time.
        /// </summary>
        public TData GetInstance<TData>() where TData : class
        {
            return (TData)(object)Instance;
        }

        #endregion

        #region Parent

        private IValriRexInstanceElement m_Parent;

        /// <summary>
        /// Assigned by the owning container's ItemAdded handler. The setter is internal, so code
        /// outside the assembly cannot reparent the section.
        /// </summary>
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
        /// <summary>
        /// The interface clone returns the strongly typed deep Clone below.
        /// </summary>
        IK2BInstanceElement IK2BInstanceElement.Clone()
        {
            return Clone();
        }

        #endregion

        #region TransactionAttributes

        /// <summary>
        /// Exposes the element name captured by LoadFrom, or "&lt;Unknown&gt;" if the section was
        /// never loaded.
        /// </summary>
        internal string ElementName
        {
            get { return m_ElementName; }
        }

        /// <summary>
        /// Every setter here marks its property as non-default, even when the assigned value equals
        /// the default. A later SaveTo therefore writes it out.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;
                m_IsNameDefault = false;
            }
        }

        public string Align
        {
            get { return m_Align; }
            set
            {
                m_Align = value;
                m_IsAlignDefault = false;
            }
        }

        public string DescriptionsLayout
        {
            get { return m_DescriptionsLayout; }
            set
            {
                m_DescriptionsLayout = value;
                m_IsDescriptionsLayoutDefault = false;
            }
        }

        public ValriRexResponsiveSizes ResponsiveSizes
        {
            get { return m_ResponsiveSizes; }
            set
            {
                m_ResponsiveSizes = value;
                m_IsResponsiveSizesDefault = false;
            }
        }

        public string DisplayAs
        {
            get { return m_DisplayAs; }
            set
            {
                m_DisplayAs = value;
                m_IsDisplayAsDefault = false;
            }
        }

        /// <summary>
        /// On first read after a load, the transaction is resolved from the stored reference
        /// against the instance's model and cached. Later reads reuse the cache until the setter
        /// replaces it.
        /// </summary>
        public Transaction BusinessComponent
        {
            get
            {
                if ((m_BusinessComponent == null) && (m_BusinessComponentReference != null))
                    m_BusinessComponent = (Transaction)m_BusinessComponentReference.GetKBObject(this.Instance.Model);
                return m_BusinessComponent;
            }
            // Keeps the object and its reference in step: assigning null clears both, while any
            // other value stores a new reference built from the transaction.
            set
            {
                m_BusinessComponent = value;
                m_BusinessComponentReference = value != null ? new KBObjectReference(value) : null;
                m_IsBusinessComponentDefault = false;
            }
        }

        /// <summary>
        /// Returns null when no business component is set or resolvable. Otherwise it is the
        /// transaction's name.
        /// </summary>
        public string BusinessComponentName
        {
            get { return BusinessComponent != null ? BusinessComponent.Name : null; }
        }

        /// <summary>
        /// Builds a new read-only list on each read, holding the AttributeElement children in Items
        /// order. Changes to Items do not reach a list that was read earlier.
        /// </summary>
        public IBaseCollection<AttributeElement> Attributes
        {
            get
            {
                IBaseCollection<AttributeElement> returnValue = new BaseCollection<AttributeElement>();
                foreach (IValriRexInstanceElement item in m_Items)
                    if (item is AttributeElement)
                        returnValue.Add((AttributeElement)item);
                return returnValue.AsReadOnly();
            }
        }

        /// <summary>
        /// A filtered, read-only copy of the variable children, in Items order and rebuilt per
        /// call.
        /// </summary>
        public IBaseCollection<VariableInFormSectionElement> Variables
        {
            get
            {
                IBaseCollection<VariableInFormSectionElement> returnValue = new BaseCollection<VariableInFormSectionElement>();
                foreach (IValriRexInstanceElement item in m_Items)
                    if (item is VariableInFormSectionElement)
                        returnValue.Add((VariableInFormSectionElement)item);
                return returnValue.AsReadOnly();
            }
        }

        /// <summary>
        /// A filtered, read-only copy of the BC variable children, in Items order.
        /// </summary>
        public IBaseCollection<BCVariableElement> BcVariables
        {
            get
            {
                IBaseCollection<BCVariableElement> returnValue = new BaseCollection<BCVariableElement>();
                foreach (IValriRexInstanceElement item in m_Items)
                    if (item is BCVariableElement)
                        returnValue.Add((BCVariableElement)item);
                return returnValue.AsReadOnly();
            }
        }

        /// <summary>
        /// A filtered, read-only copy of the line separator children.
        /// </summary>
        public IBaseCollection<LineSeparatorElement> LineSeparators
        {
            get
            {
                IBaseCollection<LineSeparatorElement> returnValue = new BaseCollection<LineSeparatorElement>();
                foreach (IValriRexInstanceElement item in m_Items)
                    if (item is LineSeparatorElement)
                        returnValue.Add((LineSeparatorElement)item);
                return returnValue.AsReadOnly();
            }
        }

        /// <summary>
        /// A filtered, read-only copy of the group children. GetGroups converts this list for the
        /// common base class.
        /// </summary>
        public IBaseCollection<GroupElement> Groups
        {
            get
            {
                IBaseCollection<GroupElement> returnValue = new BaseCollection<GroupElement>();
                foreach (IValriRexInstanceElement item in m_Items)
                    if (item is GroupElement)
                        returnValue.Add((GroupElement)item);
                return returnValue.AsReadOnly();
            }
        }

        /// <summary>
        /// A filtered, read-only copy of the columns children.
        /// </summary>
        public IBaseCollection<ColumnsElement> Columns
        {
            get
            {
                IBaseCollection<ColumnsElement> returnValue = new BaseCollection<ColumnsElement>();
                foreach (IValriRexInstanceElement item in m_Items)
                    if (item is ColumnsElement)
                        returnValue.Add((ColumnsElement)item);
                return returnValue.AsReadOnly();
            }
        }

        /// <summary>
        /// A filtered, read-only copy of the tabs children.
        /// </summary>
        public IBaseCollection<TabsElement> Tabs
        {
            get
            {
                IBaseCollection<TabsElement> returnValue = new BaseCollection<TabsElement>();
                foreach (IValriRexInstanceElement item in m_Items)
                    if (item is TabsElement)
                        returnValue.Add((TabsElement)item);
                return returnValue.AsReadOnly();
            }
        }

        /// <summary>
        /// A filtered, read-only copy of the user region children.
        /// </summary>
        public IBaseCollection<UserRegionElement> UserRegions
        {
            get
            {
                IBaseCollection<UserRegionElement> returnValue = new BaseCollection<UserRegionElement>();
                foreach (IValriRexInstanceElement item in m_Items)
                    if (item is UserRegionElement)
                        returnValue.Add((UserRegionElement)item);
                return returnValue.AsReadOnly();
            }
        }

        /// <summary>
        /// A filtered, read-only copy of the action children. FindTrnFormAction searches this list.
        /// </summary>
        public IBaseCollection<TrnFormActionElement> Actions
        {
            get
            {
                IBaseCollection<TrnFormActionElement> returnValue = new BaseCollection<TrnFormActionElement>();
                foreach (IValriRexInstanceElement item in m_Items)
                    if (item is TrnFormActionElement)
                        returnValue.Add((TrnFormActionElement)item);
                return returnValue.AsReadOnly();
            }
        }

        /// <summary>
        /// A filtered, read-only copy of the textblock children.
        /// </summary>
        public IBaseCollection<TextblockElement> Textblocks
        {
            get
            {
                IBaseCollection<TextblockElement> returnValue = new BaseCollection<TextblockElement>();
                foreach (IValriRexInstanceElement item in m_Items)
                    if (item is TextblockElement)
                        returnValue.Add((TextblockElement)item);
                return returnValue.AsReadOnly();
            }
        }

        /// <summary>
        /// The live, mixed-type child collection. Adding to it goes through Items_ItemAdded, which
        /// sets the parent or rejects the type.
        /// </summary>
        public IBaseCollection<IValriRexInstanceElement> Items
        {
            get { return m_Items; }
        }

        #endregion

        #region IEnumerable<IValriRexInstanceElement> Members

        /// <summary>
        /// Enumerates all children in insertion order, whatever their type. Clone relies on this to
        /// copy every child.
        /// </summary>
        public IEnumerator<IValriRexInstanceElement> GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds any child to the mixed collection. Only the ten types accepted by Items_ItemAdded
        /// are allowed; any other type raises PatternInstanceException.
        /// </summary>
        public void Add(IValriRexInstanceElement item)
        {
            m_Items.Add(item);
        }

        /// <summary>
        /// Creates an empty attribute element, appends it after the existing children and returns
        /// it so the caller can fill it in.
        /// </summary>
        public AttributeElement AddAttribute()
        {
            AttributeElement item = new AttributeElement();
            m_Items.Add(item);
            return item;
        }

        public AttributeElement AddAttribute(Artech.Genexus.Common.Objects.Attribute attribute)
        {
            AttributeElement item = new AttributeElement(attribute);
            m_Items.Add(item);
            return item;
        }

        /// <summary>
        /// Searches the filtered attribute copy for an element whose Attribute equals the given
        /// one, in Items order.
        /// </summary>
        public AttributeElement FindAttribute(Artech.Genexus.Common.Objects.Attribute attribute)
        {
            return Attributes.Find(delegate(AttributeElement attributeElement)
            { return attributeElement.Attribute == attribute; });
        }
        private void Attributes_ItemAdded(object sender, CollectionItemEventArgs<AttributeElement> e)
        {
            e.Data.Parent = this;
        }
        /// <summary>
        /// Creates an unnamed variable element, appends it and returns it.
        /// </summary>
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

        /// <summary>
        /// Matches by exact, case-sensitive string equality on Name, checking variable children in
        /// Items order.
        /// </summary>
        public VariableInFormSectionElement FindVariableInFormSection(string name)
        {
            return Variables.Find(delegate(VariableInFormSectionElement variableInFormSectionElement)
            { return variableInFormSectionElement.Name == name; });
        }
        private void Variables_ItemAdded(object sender, CollectionItemEventArgs<VariableInFormSectionElement> e)
        {
            e.Data.Parent = this;
        }
        public BCVariableElement AddBCVariable()
        {
            BCVariableElement item = new BCVariableElement();
            m_Items.Add(item);
            return item;
        }

        public BCVariableElement AddBCVariable(string name)
        {
            BCVariableElement item = new BCVariableElement(name);
            m_Items.Add(item);
            return item;
        }

        /// <summary>
        /// Looks up a BC variable by exact Name among the BC variable children only.
        /// </summary>
        public BCVariableElement FindBCVariable(string name)
        {
            return BcVariables.Find(delegate(BCVariableElement bCVariableElement)
            { return bCVariableElement.Name == name; });
        }
        private void BcVariables_ItemAdded(object sender, CollectionItemEventArgs<BCVariableElement> e)
        {
            e.Data.Parent = this;
        }
        /// <summary>
        /// Appends a line separator. Its position among the other children is where it will be
        /// saved and enumerated.
        /// </summary>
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
        /// <summary>
        /// Appends an empty group. Its parent is set by Items_ItemAdded when it is added.
        /// </summary>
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
        /// <summary>
        /// Appends an empty columns element.
        /// </summary>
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
        /// <summary>
        /// Appends an empty tabs element.
        /// </summary>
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
        /// <summary>
        /// Appends an empty user region element.
        /// </summary>
        public UserRegionElement AddUserRegion()
        {
            UserRegionElement item = new UserRegionElement();
            m_Items.Add(item);
            return item;
        }
        private void UserRegions_ItemAdded(object sender, CollectionItemEventArgs<UserRegionElement> e)
        {
            e.Data.Parent = this;
        }
        public TrnFormActionElement AddTrnFormAction()
        {
            TrnFormActionElement item = new TrnFormActionElement();
            m_Items.Add(item);
            return item;
        }

        public TrnFormActionElement AddTrnFormAction(string name)
        {
            TrnFormActionElement item = new TrnFormActionElement(name);
            m_Items.Add(item);
            return item;
        }

        /// <summary>
        /// Looks up an action by exact Name among the action children only.
        /// </summary>
        public TrnFormActionElement FindTrnFormAction(string name)
        {
            return Actions.Find(delegate(TrnFormActionElement trnFormActionElement)
            { return trnFormActionElement.Name == name; });
        }
        private void Actions_ItemAdded(object sender, CollectionItemEventArgs<TrnFormActionElement> e)
        {
            e.Data.Parent = this;
        }
        public TextblockElement AddTextblock()
        {
            TextblockElement item = new TextblockElement();
            m_Items.Add(item);
            return item;
        }

        public TextblockElement AddTextblock(string name)
        {
            TextblockElement item = new TextblockElement(name);
            m_Items.Add(item);
            return item;
        }

        /// <summary>
        /// Looks up a textblock by exact Name among the textblock children only.
        /// </summary>
        public TextblockElement FindTextblock(string name)
        {
            return Textblocks.Find(delegate(TextblockElement textblockElement)
            { return textblockElement.Name == name; });
        }
        private void Textblocks_ItemAdded(object sender, CollectionItemEventArgs<TextblockElement> e)
        {
            e.Data.Parent = this;
        }
        /// <summary>
        /// Runs on every add to m_Items and claims the child by setting its Parent to this section.
        /// Any type outside the ten listed makes the add fail with a message naming both types.
        /// </summary>
        private void Items_ItemAdded(object sender, CollectionItemEventArgs<IValriRexInstanceElement> e)
        {
            if (e.Data is AttributeElement)
                ((AttributeElement)e.Data).Parent = this;
            else if (e.Data is VariableInFormSectionElement)
                ((VariableInFormSectionElement)e.Data).Parent = this;
            else if (e.Data is BCVariableElement)
                ((BCVariableElement)e.Data).Parent = this;
            else if (e.Data is LineSeparatorElement)
                ((LineSeparatorElement)e.Data).Parent = this;
            else if (e.Data is GroupElement)
                ((GroupElement)e.Data).Parent = this;
            else if (e.Data is ColumnsElement)
                ((ColumnsElement)e.Data).Parent = this;
            else if (e.Data is TabsElement)
                ((TabsElement)e.Data).Parent = this;
            else if (e.Data is UserRegionElement)
                ((UserRegionElement)e.Data).Parent = this;
            else if (e.Data is TrnFormActionElement)
                ((TrnFormActionElement)e.Data).Parent = this;
            else if (e.Data is TextblockElement)
                ((TextblockElement)e.Data).Parent = this;
            else
                throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), this.GetType()));
        }

        #endregion

        #region XML Serialization

        /// <summary>
        /// Path of this section inside the pattern instance, taken from the XML element during
        /// LoadFrom and after SaveTo.
        /// </summary>
        private string m_InternalPath;

        public string InternalPath
        {
            get { return m_InternalPath; }
            internal set { m_InternalPath = value; }
        }

        /// <summary>
        /// Rebuilds the section from a pattern-instance element of type "AttributesInFormSection".
        /// Initialize runs first, so existing children and settings are discarded before the loaded
        /// values replace them.
        /// </summary>
        internal void LoadFrom(PatternInstanceElement element)
        {
            this.InternalPath = element.InternalPath;
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "AttributesInFormSection")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "AttributesInFormSection"));

            Initialize();

            m_ElementName = element.Name;
            m_Name = element.Attributes.GetPropertyValue<string>("Name");
            m_IsNameDefault = element.Attributes.IsPropertyDefault("Name");
            m_Align = element.Attributes.GetPropertyValue<string>("Align");
            m_IsAlignDefault = element.Attributes.IsPropertyDefault("Align");
            m_DescriptionsLayout = element.Attributes.GetPropertyValue<string>("descriptionsLayout");
            m_IsDescriptionsLayoutDefault = element.Attributes.IsPropertyDefault("descriptionsLayout");
            m_ResponsiveSizes = element.Attributes.GetPropertyValue<ValriRexResponsiveSizes>("responsiveSizes");
            m_IsResponsiveSizesDefault = element.Attributes.IsPropertyDefault("responsiveSizes");
            m_DisplayAs = element.Attributes.GetPropertyValue<string>("DisplayAs");
            m_IsDisplayAsDefault = element.Attributes.IsPropertyDefault("DisplayAs");
            // Only the reference is loaded. BusinessComponent resolves it to a Transaction on
            // first read.
            m_BusinessComponentReference = element.Attributes.GetPropertyValue<KBObjectReference>("BusinessComponentReference");
            m_IsBusinessComponentDefault = element.Attributes.IsPropertyDefault("BusinessComponent");

            // Dispatch uses each child's Name, and the tags match those that SaveTo writes, so a
            // save followed by a load keeps the children and their order. Children whose name
            // matches no case are skipped.
            foreach (PatternInstanceElement childElement in element.Children)
            {
                string childElementType = childElement.Name;
                switch (childElementType)
                {
                    case "attribute":
                        AttributeElement attribute = new AttributeElement();
                        attribute.LoadFrom(childElement);
                        // Adding through Add triggers Items_ItemAdded, so every loaded child gets
                        // this section as its Parent.
                        Add(attribute);
                        break;
                    case "variable":
                        VariableInFormSectionElement variable = new VariableInFormSectionElement();
                        variable.LoadFrom(childElement);
                        Add(variable);
                        break;
                    case "bcVariable":
                        BCVariableElement bCVariable = new BCVariableElement();
                        bCVariable.LoadFrom(childElement);
                        Add(bCVariable);
                        break;
                    case "lineSeparator":
                        LineSeparatorElement lineSeparator = new LineSeparatorElement();
                        lineSeparator.LoadFrom(childElement);
                        Add(lineSeparator);
                        break;
                    case "Group":
                        GroupElement group = new GroupElement();
                        group.LoadFrom(childElement);
                        Add(group);
                        break;
                    case "Columns":
                        ColumnsElement columns = new ColumnsElement();
                        columns.LoadFrom(childElement);
                        Add(columns);
                        break;
                    case "Tabs":
                        TabsElement tabs = new TabsElement();
                        tabs.LoadFrom(childElement);
                        Add(tabs);
                        break;
                    case "userRegion":
                        UserRegionElement userRegion = new UserRegionElement();
                        userRegion.LoadFrom(childElement);
                        Add(userRegion);
                        break;
                    case "action":
                        TrnFormActionElement action = new TrnFormActionElement();
                        action.LoadFrom(childElement);
                        Add(action);
                        break;
                    case "textblock":
                        TextblockElement textblock = new TextblockElement();
                        textblock.LoadFrom(childElement);
                        Add(textblock);
                        break;
                }
            }
        }

        /// <summary>
        /// Serializes into an element of type "AttributesInFormSection". The element is cleared
        /// first, so it holds only what this call writes.
        /// </summary>
        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "AttributesInFormSection")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "AttributesInFormSection"));

            element.Initialize();
            // Sets a serializing flag before any property or child is written, and resets it as
            // the last step.
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            // Values still flagged as default, and null values, are left out entirely rather than
            // written as "<default>".
            SaveAttribute(element, "Name", m_Name, m_IsNameDefault);
            SaveAttribute(element, "Align", m_Align, m_IsAlignDefault);
            SaveAttribute(element, "descriptionsLayout", m_DescriptionsLayout, m_IsDescriptionsLayoutDefault);
            SaveAttribute(element, "responsiveSizes", m_ResponsiveSizes, m_IsResponsiveSizesDefault);
            SaveAttribute(element, "DisplayAs", m_DisplayAs, m_IsDisplayAsDefault);
            SaveAttribute(element, "BusinessComponentReference", m_BusinessComponentReference, m_IsBusinessComponentDefault);

            // Children are written in Items order, each under the tag that LoadFrom expects for
            // its type. The if chain tests one type per branch.
            foreach (IValriRexInstanceElement item in m_Items)
            {
                if (item is AttributeElement)
                {
                    PatternInstanceElement childElement = element.Children.AddNewElement("attribute");
                    ((AttributeElement)item).SaveTo(childElement);
                }
                else if (item is VariableInFormSectionElement)
                {
                    PatternInstanceElement childElement = element.Children.AddNewElement("variable");
                    ((VariableInFormSectionElement)item).SaveTo(childElement);
                }
                else if (item is BCVariableElement)
                {
                    PatternInstanceElement childElement = element.Children.AddNewElement("bcVariable");
                    ((BCVariableElement)item).SaveTo(childElement);
                }
                else if (item is LineSeparatorElement)
                {
                    PatternInstanceElement childElement = element.Children.AddNewElement("lineSeparator");
                    ((LineSeparatorElement)item).SaveTo(childElement);
                }
                else if (item is GroupElement)
                {
                    PatternInstanceElement childElement = element.Children.AddNewElement("Group");
                    ((GroupElement)item).SaveTo(childElement);
                }
                else if (item is ColumnsElement)
                {
                    PatternInstanceElement childElement = element.Children.AddNewElement("Columns");
                    ((ColumnsElement)item).SaveTo(childElement);
                }
                else if (item is TabsElement)
                {
                    PatternInstanceElement childElement = element.Children.AddNewElement("Tabs");
                    ((TabsElement)item).SaveTo(childElement);
                }
                else if (item is UserRegionElement)
                {
                    PatternInstanceElement childElement = element.Children.AddNewElement("userRegion");
                    ((UserRegionElement)item).SaveTo(childElement);
                }
                else if (item is TrnFormActionElement)
                {
                    PatternInstanceElement childElement = element.Children.AddNewElement("action");
                    ((TrnFormActionElement)item).SaveTo(childElement);
                }
                else if (item is TextblockElement)
                {
                    PatternInstanceElement childElement = element.Children.AddNewElement("textblock");
                    ((TextblockElement)item).SaveTo(childElement);
                }
            }
            // The path is copied after the children have been written, once the element is fully
            // populated.
            this.InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }
        /// <summary>
        /// Writes a property only when it was set explicitly and is non-null. For example,
        /// Align="Center" with the flag false is written, while ResponsiveSizes=null is skipped
        /// even if flagged non-default.
        /// </summary>
        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if ((!isAttDefault) && (attValue != null))
                element.Attributes.SilentSetPropertyValue(attName, attValue);
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Produces a detached copy with no Parent. Children are cloned through their own Clone and
        /// re-added, so each child clone gets the new section as its Parent.
        /// </summary>
        public AttributesInFormSectionElement Clone()
        {
            AttributesInFormSectionElement clone = new AttributesInFormSectionElement();

            // These assignments go through the setters, so every copied property counts as
            // non-default on the clone. SaveTo on the clone writes all non-null values, including
            // "<default>".
            clone.Name = this.Name;
            clone.Align = this.Align;
            clone.DescriptionsLayout = this.DescriptionsLayout;
            clone.ResponsiveSizes = this.ResponsiveSizes;
            clone.DisplayAs = this.DisplayAs;
            // The getter runs here, so a business component known only by reference is resolved
            // against the source's model before it is copied.
            clone.BusinessComponent = this.BusinessComponent;
            foreach (IValriRexInstanceElement item in this)
                clone.Add(item.Clone());
            return clone;
        }

        IValriRexInstanceElement IValriRexInstanceElement.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region Extensibility

        /// <summary>
        /// Follows a path of child segments: the first segment names a child type and an index, is
        /// removed from the list, and the rest is passed on to that child. The caller's list is
        /// consumed in place.
        /// </summary>
        internal object GetElement(List<string> path)
        {
            if (path.Count == 0)
                return this;
            string elementType;
            int elementIndex;
            // The index refers to the position within children of that type only. For example,
            // with items [attribute A, group G, attribute B], "attribute" index 1 selects B.
            ValriRexInstance.ParseChildPath(path[0], out elementType, out elementIndex);
            path.RemoveAt(0);
            switch (elementType)
            {
                case "attribute":
                    // An out-of-range index falls through to return null. The typed property
                    // builds a fresh list on each access in this test.
                    if ((Attributes != null) && (elementIndex >= 0) && (elementIndex < Attributes.Count))
                        return Attributes[elementIndex].GetElement(path);
                    break;
                case "variable":
                    if ((Variables != null) && (elementIndex >= 0) && (elementIndex < Variables.Count))
                        return Variables[elementIndex].GetElement(path);
                    break;
                case "bcVariable":
                    if ((BcVariables != null) && (elementIndex >= 0) && (elementIndex < BcVariables.Count))
                        return BcVariables[elementIndex].GetElement(path);
                    break;
                case "lineSeparator":
                    if ((LineSeparators != null) && (elementIndex >= 0) && (elementIndex < LineSeparators.Count))
                        return LineSeparators[elementIndex].GetElement(path);
                    break;
                case "Group":
                    if ((Groups != null) && (elementIndex >= 0) && (elementIndex < Groups.Count))
                        return Groups[elementIndex].GetElement(path);
                    break;
                case "Columns":
                    if ((Columns != null) && (elementIndex >= 0) && (elementIndex < Columns.Count))
                        return Columns[elementIndex].GetElement(path);
                    break;
                case "Tabs":
                    if ((Tabs != null) && (elementIndex >= 0) && (elementIndex < Tabs.Count))
                        return Tabs[elementIndex].GetElement(path);
                    break;
                case "userRegion":
                    if ((UserRegions != null) && (elementIndex >= 0) && (elementIndex < UserRegions.Count))
                        return UserRegions[elementIndex].GetElement(path);
                    break;
                case "action":
                    if ((Actions != null) && (elementIndex >= 0) && (elementIndex < Actions.Count))
                        return Actions[elementIndex].GetElement(path);
                    break;
                case "textblock":
                    if ((Textblocks != null) && (elementIndex >= 0) && (elementIndex < Textblocks.Count))
                        return Textblocks[elementIndex].GetElement(path);
                    break;
                // An unknown type name throws, whereas a known name with a bad index only returns
                // null.
                default:
                    throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", elementType, this.GetType()));
            }
            return null;
        }

        public override string ToString()
        {
            return "Attributes";
        }

        /// <summary>
        /// Converts the filtered attribute list into a new collection of the common base type for
        /// shared code.
        /// </summary>
        public override IBaseCollection<CommonAttribute> GetAttributes()
        {
            return new BaseCollection<CommonAttribute>(Attributes.ConvertEnumerable<CommonAttribute>());
        }

        /// <summary>
        /// Same conversion for groups, giving a new collection typed as CommonGroup.
        /// </summary>
        public override IBaseCollection<CommonGroup> GetGroups()
        {
            return new BaseCollection<CommonGroup>(Groups.ConvertEnumerable<CommonGroup>());
        }

        /// <summary>
        /// Each call draws the next number from a counter shared by every instance. Just after
        /// ResetIndex, the calls return "AttributesInFormSection1", then
        /// "AttributesInFormSection2".
        /// </summary>
        public override string GetUniqueName()
        {
            return "AttributesInFormSection" + GetNextIndex();
        }

        /// <summary>
        /// Appends "_BC" to the business component's name, so "Customer" gives "Customer_BC".
        /// Returns null when no component is set.
        /// </summary>
        internal string GetBusinessComponentVariableName()
        {
            return this.BusinessComponent == null ? null : this.BusinessComponent.Name + "_BC";
        }

        #endregion
        

        #region Implementation of CommonAttributesInFormSection
        /// <summary>
        /// A new collection holding all children retyped to the generic interface, rebuilt on each
        /// read.
        /// </summary>
        public override IBaseCollection<IK2BInstanceElement> IItems
        {
            get
            {
                return new BaseCollection<IK2BInstanceElement>(this.Items.ConvertEnumerable<IK2BInstanceElement>());
            }
        }

        /// <summary>
        /// Returns the section's own responsive sizes to the common base, or null if they were
        /// never set or loaded.
        /// </summary>
        public override LanviRaResponsiveSizes GetLanviRaResponsiveSizes()
        {
            return this.ResponsiveSizes;
        }
        #endregion

        #region Number Utilities
        /// <summary>
        /// Static, so one counter serves all sections in the process until ResetIndex clears it.
        /// </summary>
        private static int _UniqueNameIndex;

        private static int GetNextIndex()
        {
            _UniqueNameIndex++;
            return _UniqueNameIndex;
        }

        /// <summary>
        /// Sets the counter back to zero, so the next GetUniqueName yields suffix 1.
        /// </summary>
        public static void ResetIndex()
        {
            _UniqueNameIndex = 0;
        }
        #endregion



        /// <summary>
        /// Created and subscribed in Initialize, so it is non-null after construction and replaced
        /// on each LoadFrom.
        /// </summary>
        private Artech.Common.Collections.BaseCollection<IValriRexInstanceElement> m_Items;
    }
}
