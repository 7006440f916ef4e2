/*
 * Models one free-style level in a pattern instance tree: a Name and a Description, each with a
 * flag saying whether it still holds its default, plus one ordered list of child elements of eight
 * kinds. Children added through Add, the AddX helpers or Items all pass through the ItemAdded
 * handler, which sets their Parent to this level and rejects any other type. The typed properties
 * filter that list into read-only snapshots. LoadFrom and SaveTo map the tree to and from a
 * PatternInstanceElement of type "LevelFreeStyle", recursing by child element name. Clone makes a
 * deep copy, and GetElement resolves a path of name-and-index segments down to a descendant.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Artech.Common.Collections;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.ValriRex
{
	/// <summary>
	/// Represents a free style level pattern instance element.
	/// </summary>
	public partial class LevelFreeStyleElement : IEnumerable<IValriRexInstanceElement>, IValriRexInstanceElement, GarmeLin.SELDAZO.Common.IK2BInstanceElement
	{
        // Member variables
		protected string m_ElementName;
		/// <summary>
		/// Holds the name of the pattern element this level was loaded from; it stays
		/// "&lt;Unknown&gt;" on objects that were never loaded, including clones.
		/// </summary>
		private string m_Name;
        /// <summary>
        /// Stays true until Name is assigned or a non-default value is loaded; SaveAttribute writes
        /// "name" only when this is false.
        /// </summary>
        private bool m_IsNameDefault;
        private string m_Description;
        private bool m_IsDescriptionDefault;
        /// <summary>
        /// Single ordered store for every child kind; the typed properties and SaveTo walk it in
        /// this order, so sibling order survives a save and load.
        /// </summary>
        private BaseCollection<IValriRexInstanceElement> m_Items;
        /// <summary>
        /// Set by the owning container's ItemAdded handler when this element is added, not by the
        /// constructor, so a new or cloned element has no parent until it is added.
        /// </summary>
        private IValriRexInstanceElement m_Parent;  
        /// <summary>
        /// Copied from the pattern element on LoadFrom and SaveTo; Initialize leaves it untouched.
        /// </summary>
        private string m_InternalPath;
        

		/// <summary>
		/// Constructor.
		/// </summary>
		public LevelFreeStyleElement()
		{
            // Fields must be initialised here, because the Items_ItemAdded subscription made in
            // Initialize is what assigns parents to every child added later.
            Initialize();			
        }

		/// <summary>
		/// Initializes pattern instance element.
		/// </summary>
		public void Initialize()
		{
		    // Resets every loaded value and replaces the child list with a new, empty collection.
		    // It does not reset Parent or InternalPath. LoadFrom calls it, so loading into an
		    // existing object discards all of its previous children.
		    m_ElementName = "<Unknown>";
            m_Name = "";
            m_IsNameDefault = true;
            m_Description = "";
            m_IsDescriptionDefault = true;
            m_Items = new BaseCollection<IValriRexInstanceElement>();
            // Without this subscription, children added to the collection would never get their
            // Parent set.
            m_Items.ItemAdded += Items_ItemAdded;                      
        }

        /// <summary>
        /// Resolves the owning instance by delegating up the Parent chain until some ancestor
        /// answers, so it needs Parent to be set; read it only on an element that is attached to a
        /// tree.
        /// </summary>
        public ValriRexInstance Instance
        {
            get { return Parent.Instance; }
        }

        GarmeLin.SELDAZO.Common.IK2BInstance GarmeLin.SELDAZO.Common.IK2BInstanceElement.Instance
        {
            // This interface form uses a null-conditional, so a detached element yields null here
            // instead of following the parent chain.
            get { return ((GarmeLin.SELDAZO.Common.IK2BInstanceElement)Parent)?.Instance; }
        }

        public TData GetInstance<TData>() where TData : class
        {
            // The cast goes through object, so it compiles for any reference type and throws
            // InvalidCastException at run time when the instance is not a TData.
            return (TData)(object)Instance;
        }
        
        public IValriRexInstanceElement Parent
        {
            get { return m_Parent; }
            // Only the assembly may set this, and in practice it is set by a parent's
            // Items_ItemAdded.
            internal set { m_Parent = value; }
        }

        IValriRexInstanceElement IValriRexInstanceElement.Parent
        {
            get { return Parent; }
        }

        GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Parent
        {
            get { return Parent; }
        }

        GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Clone()
        {
            return Clone();
        }

        internal string ElementName
        {
            get { return m_ElementName; }
        }

        public string Name
        {
            get { return m_Name; }
            // Any assignment, including an empty string or the same value, marks the name as
            // explicitly set, so SaveTo will write it unless it is null.
            set 
            { 
                m_Name = value;
                m_IsNameDefault = false;
            }
        }

        public string Description
        {
            get { return m_Description; }
            // Works like Name: any assignment clears the default flag, and the value is persisted
            // unless it is null.
            set 
            { 
                m_Description = value;
                m_IsDescriptionDefault = false;
            }
        }

        public IBaseCollection<LineSeparatorElement> LineSeparators
        {
            get
            {
                // Builds a new filtered copy of m_Items on every read, keeping item order, and
                // returns it read-only. Later additions do not appear in a snapshot already taken,
                // and children must be added through Add, the AddX methods or Items.
                IBaseCollection<LineSeparatorElement> col = new BaseCollection<LineSeparatorElement>();                
                foreach(IValriRexInstanceElement element in m_Items)
                {
                    if (element is LineSeparatorElement)
                    {
                        col.Add((LineSeparatorElement) element);
                    }
                }

                return col.AsReadOnly();
            }
        }

        /// <summary>
        /// Same snapshot pattern as LineSeparators, but for attribute-section children.
        /// </summary>
        public IBaseCollection<AttributesInFormSectionElement> Attributes
        {
            get
            {
                IBaseCollection<AttributesInFormSectionElement> col = new BaseCollection<AttributesInFormSectionElement>();                
                foreach(IValriRexInstanceElement element in m_Items)
                {
                    if (element is AttributesInFormSectionElement)
                    {
                        col.Add((AttributesInFormSectionElement) element);
                    }
                }

                return col.AsReadOnly();
            }
        }

        /// <summary>
        /// A snapshot of the nested grid levels in item order; GetElement indexes into it and
        /// GenrarateGridRowsSettingsContent recurses through it.
        /// </summary>
        public IBaseCollection<LevelGridElement> LevelGrids
        {
            get
            {
                IBaseCollection<LevelGridElement> col = new BaseCollection<LevelGridElement>();                
                foreach(IValriRexInstanceElement element in m_Items)
                {
                    if (element is LevelGridElement)
                    {
                        col.Add((LevelGridElement) element);
                    }
                }

                return col.AsReadOnly();
            }
        }

        /// <summary>
        /// A snapshot of the directly nested free-style levels only, not their descendants.
        /// </summary>
        public IBaseCollection<LevelFreeStyleElement> LevelFreeStyles
        {
            get
            {
                IBaseCollection<LevelFreeStyleElement> col = new BaseCollection<LevelFreeStyleElement>();                
                foreach(IValriRexInstanceElement element in m_Items)
                {
                    if (element is LevelFreeStyleElement)
                    {
                        col.Add((LevelFreeStyleElement) element);
                    }
                }

                return col.AsReadOnly();
            }
        }

        public IBaseCollection<TrnWebComponentElement> WebComponents
        {
            get
            {
                IBaseCollection<TrnWebComponentElement> col = new BaseCollection<TrnWebComponentElement>();                
                foreach(IValriRexInstanceElement element in m_Items)
                {
                    if (element is TrnWebComponentElement)
                    {
                        col.Add((TrnWebComponentElement) element);
                    }
                }

                return col.AsReadOnly();
            }
        }

        /// <summary>
        /// Also the search space for FindTrnFormAction, which rebuilds this snapshot on each call.
        /// </summary>
        public IBaseCollection<TrnFormActionElement> Actions
        {
            get
            {
                IBaseCollection<TrnFormActionElement> col = new BaseCollection<TrnFormActionElement>();                
                foreach(IValriRexInstanceElement element in m_Items)
                {
                    if (element is TrnFormActionElement)
                    {
                        col.Add((TrnFormActionElement) element);
                    }
                }

                return col.AsReadOnly();
            }
        }

        public IBaseCollection<TextblockElement> Textblocks
        {
            get
            {
                IBaseCollection<TextblockElement> col = new BaseCollection<TextblockElement>();                
                foreach(IValriRexInstanceElement element in m_Items)
                {
                    if (element is TextblockElement)
                    {
                        col.Add((TextblockElement) element);
                    }
                }

                return col.AsReadOnly();
            }
        }

        public IBaseCollection<UserRegionElement> UserRegions
        {
            get
            {
                IBaseCollection<UserRegionElement> col = new BaseCollection<UserRegionElement>();                
                foreach(IValriRexInstanceElement element in m_Items)
                {
                    if (element is UserRegionElement)
                    {
                        col.Add((UserRegionElement) element);
                    }
                }

                return col.AsReadOnly();
            }
        }

        /// <summary>
        /// Exposes the live collection. Adding through it raises ItemAdded too, so the parent
        /// assignment and the type check still apply.
        /// </summary>
        public IBaseCollection<IValriRexInstanceElement> Items
        {
            get { return m_Items; }
        }
        
        #region IEnumerable

        public IEnumerator<IValriRexInstanceElement> GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)m_Items).GetEnumerator();
        }

        #endregion 

        /// <summary>
        /// Parent assignment and type validation happen in Items_ItemAdded, which the collection
        /// raises on this add.
        /// </summary>
        public void Add(IValriRexInstanceElement item)
        {
            m_Items.Add(item);
        }

        /// <summary>
        /// Each AddX helper creates a default child, appends it after the existing items, and
        /// returns it so the caller can configure it.
        /// </summary>
        public LineSeparatorElement AddLineSeparator()
        {
            LineSeparatorElement item = new LineSeparatorElement();
            m_Items.Add(item);
            return item;
        }

        /// <summary>
        /// Sets the parent of an added line separator. The same one-line pattern repeats in the
        /// other typed handlers below; only Items_ItemAdded is subscribed in Initialize.
        /// </summary>
        private void LineSeparators_ItemAdded(object sender, CollectionItemEventArgs<LineSeparatorElement> e)
        {
            e.Data.Parent = this;
        }

        public AttributesInFormSectionElement AddAttributesInFormSection()
        {
            AttributesInFormSectionElement item = new AttributesInFormSectionElement();
            m_Items.Add(item);
            return item;
        }

        private void Attributes_ItemAdded(object sender, CollectionItemEventArgs<AttributesInFormSectionElement> e)
        {
            e.Data.Parent = this;
        }

        public LevelGridElement AddLevelGrid()
        {
            LevelGridElement item = new LevelGridElement();
            m_Items.Add(item);
            return item;
        }

        private void LevelGrids_ItemAdded(object sender, CollectionItemEventArgs<LevelGridElement> e)
        {
            e.Data.Parent = this;
        }

        public LevelFreeStyleElement AddLevelFreeStyle()
        {
            LevelFreeStyleElement item = new LevelFreeStyleElement();
            m_Items.Add(item);
            return item;
        }

        private void LevelFreeStyles_ItemAdded(object sender, CollectionItemEventArgs<LevelFreeStyleElement> e)
        {
            e.Data.Parent = this;
        }

        public TrnWebComponentElement AddTrnWebComponent()
        {
            TrnWebComponentElement item = new TrnWebComponentElement();
            m_Items.Add(item);
            return item;
        }

        private void WebComponents_ItemAdded(object sender, CollectionItemEventArgs<TrnWebComponentElement> e)
        {
            e.Data.Parent = this;
        }

        public TrnFormActionElement AddTrnFormAction()
        {
            TrnFormActionElement item = new TrnFormActionElement();
            m_Items.Add(item);
            return item;
        }

        /// <summary>
        /// Unlike the parameterless overload, this one passes the name to the action's constructor
        /// before the action is added.
        /// </summary>
        public TrnFormActionElement AddTrnFormAction(string name)
        {
            TrnFormActionElement item = new TrnFormActionElement(name);
            m_Items.Add(item);
            return item;
        }

        public TrnFormActionElement FindTrnFormAction(string name)
        {
            // Compares names with ordinal, case-sensitive string equality.
            return Actions.Find(trnFormActionElement => trnFormActionElement.Name == name);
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

        public TextblockElement FindTextblock(string name)
        {
            // Same lookup as FindTrnFormAction, applied to textblock children.
            return Textblocks.Find(textblockElement => textblockElement.Name == name);
        }

        private void Textblocks_ItemAdded(object sender, CollectionItemEventArgs<TextblockElement> e)
        {
            e.Data.Parent = this;
        }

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

        /// <summary>
        /// Assigns this level as Parent through the concrete type's setter, since
        /// IValriRexInstanceElement.Parent is read-only. The tests run in order and the first match
        /// wins. Any other type throws PatternInstanceException, so m_Items is meant to hold only
        /// these eight kinds.
        /// </summary>
        private void Items_ItemAdded(object sender, CollectionItemEventArgs<IValriRexInstanceElement> e)
		{
            if (e.Data is LineSeparatorElement)
            {
                ((LineSeparatorElement)e.Data).Parent = this;
            }
            else if (e.Data is AttributesInFormSectionElement)
            {
                ((AttributesInFormSectionElement)e.Data).Parent = this;
            }
            else if (e.Data is LevelGridElement)
            {
                ((LevelGridElement)e.Data).Parent = this;
            }
            else if (e.Data is LevelFreeStyleElement)
            {
                ((LevelFreeStyleElement)e.Data).Parent = this;
            }
            else if (e.Data is TrnWebComponentElement)
            {
                ((TrnWebComponentElement)e.Data).Parent = this;
            }
            else if (e.Data is TrnFormActionElement)
            {
                ((TrnFormActionElement)e.Data).Parent = this;
            }
            else if (e.Data is TextblockElement)
            {
                ((TextblockElement)e.Data).Parent = this;
            }
            else if (e.Data is UserRegionElement)
            {
                ((UserRegionElement)e.Data).Parent = this;
            }
            else
            {
                throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), this.GetType()));
            }
        }

		/// <summary>
		/// Specifies the internal path locator inside the editor interface..
		/// </summary>
        public string InternalPath
        {
            get
            {
                return m_InternalPath;
            }
            internal set
            {
                m_InternalPath = value;
            }
        }

        /// <summary>
        /// Loads the internal properties of the object from the pattern instance element specified.
        /// </summary>
        /// <param name="element">The pattern instance element.</param> 
        internal void LoadFrom(PatternInstanceElement element)
        {
            // Captured before Initialize runs, and Initialize leaves InternalPath alone, so the
            // value survives the reset.
            InternalPath = element.InternalPath;
            
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // string.Equals(string, string) is ordinal and case-sensitive, so only the exact type
            // "LevelFreeStyle" is accepted.
            if (!string.Equals(element.Type, "LevelFreeStyle"))
            {
                throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "LevelFreeStyle"));
            }

            // Clears the previous state and the previous children before loading, so loading is a
            // replace, not a merge.
            Initialize();

            m_ElementName = element.Name;

            m_Name = element.Attributes.GetPropertyValue<string>("name");
            // Keeps the default flag from the source, so a save after this load writes "name" only
            // if it was explicitly set there.
            m_IsNameDefault = element.Attributes.IsPropertyDefault("name");

            m_Description = element.Attributes.GetPropertyValue<string>("description");
            m_IsDescriptionDefault = element.Attributes.IsPropertyDefault("description");

            // Each child is fully loaded before Add, so its Parent is set after loading. Nested
            // "levelFreeStyle" children recurse into this same method. Child names outside the
            // eight known cases are skipped without error.
            foreach (PatternInstanceElement child in element.Children)
            {
                string name = child.Name;
                switch (name)
                {
                    case "lineSeparator":
                        LineSeparatorElement lineSeparators = new LineSeparatorElement();
                        lineSeparators.LoadFrom(child);
                        Add(lineSeparators);
                        break;
                    case "attributes":
                        AttributesInFormSectionElement attributes = new AttributesInFormSectionElement();
                        attributes.LoadFrom(child);
                        Add(attributes);
                        break;
                    case "levelGrid":
                        LevelGridElement levelGrids = new LevelGridElement();
                        levelGrids.LoadFrom(child);
                        Add(levelGrids);
                        break;
                    case "levelFreeStyle":
                        LevelFreeStyleElement levelFreeStyles = new LevelFreeStyleElement();
                        levelFreeStyles.LoadFrom(child);
                        Add(levelFreeStyles);
                        break;
                    case "webComponent":
                        TrnWebComponentElement webComponents = new TrnWebComponentElement();
                        webComponents.LoadFrom(child);
                        Add(webComponents);
                        break;
                    case "action":
                        TrnFormActionElement actions = new TrnFormActionElement();
                        actions.LoadFrom(child);
                        Add(actions);
                        break;
                    case "textblock":
                        TextblockElement textblocks = new TextblockElement();
                        textblocks.LoadFrom(child);
                        Add(textblocks);
                        break;
                    case "userRegion":
                        UserRegionElement userRegions = new UserRegionElement();
                        userRegions.LoadFrom(child);
                        Add(userRegions);
                        break;
                }
            }
        }

        /// <summary>
        /// Saves the internal properties of the object to the pattern instance element specified.
        /// </summary>
        /// <param name="element">The pattern instance element.</param>
        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            if (!string.Equals(element.Type, "LevelFreeStyle"))
            {
                throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "LevelFreeStyle"));
            }

            // Called before any attribute or child is written to the target.
            element.Initialize();

            // This flag is set silently for the duration of the save and removed at the end.
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
            
            // Writes an attribute only when it was explicitly set and is not null, so defaults
            // stay implicit in the saved element.
            SaveAttribute(element, "name", m_Name, m_IsNameDefault);
            SaveAttribute(element, "description", m_Description, m_IsDescriptionDefault);
            // Maps each child type back to the element name LoadFrom expects. Each child element
            // is created and attached to element.Children first, then filled by that child's own
            // SaveTo.
            foreach (IValriRexInstanceElement child in m_Items)
            {
                if (child is LineSeparatorElement)
                {
                    PatternInstanceElement lineSeparatorElement = element.Children.AddNewElement("lineSeparator");
                    ((LineSeparatorElement)child).SaveTo(lineSeparatorElement);
                }
                else if (child is AttributesInFormSectionElement)
                {
                    PatternInstanceElement attributesInFormSectionElement = element.Children.AddNewElement("attributes");
                    ((AttributesInFormSectionElement)child).SaveTo(attributesInFormSectionElement);
                }
                else if (child is LevelGridElement)
                {
                    PatternInstanceElement levelGridElement = element.Children.AddNewElement("levelGrid");
                    ((LevelGridElement)child).SaveTo(levelGridElement);
                }
                else if (child is LevelFreeStyleElement)
                {
                    PatternInstanceElement levelFreeStyleElement = element.Children.AddNewElement("levelFreeStyle");
                    ((LevelFreeStyleElement)child).SaveTo(levelFreeStyleElement);
                }
                else if (child is TrnWebComponentElement)
                {
                    PatternInstanceElement webComponentElement = element.Children.AddNewElement("webComponent");
                    ((TrnWebComponentElement)child).SaveTo(webComponentElement);
                }
                else if (child is TrnFormActionElement)
                {
                    PatternInstanceElement actionElement = element.Children.AddNewElement("action");
                    ((TrnFormActionElement)child).SaveTo(actionElement);
                }
                else if (child is TextblockElement)
                {
                    PatternInstanceElement textblockElement = element.Children.AddNewElement("textblock");
                    ((TextblockElement)child).SaveTo(textblockElement);
                }
                else if (child is UserRegionElement)
                {
                    PatternInstanceElement userRegionElement = element.Children.AddNewElement("userRegion");
                    ((UserRegionElement)child).SaveTo(userRegionElement);
                }
            }

            // Picks up the path of the element just written, keeping InternalPath aligned with the
            // saved structure.
            InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            // For example, after Name = "Lines" the flag is false and "name" is written, while a
            // never-assigned Description is skipped.
            if (!isAttDefault && attValue != null)
            {
                element.Attributes.SilentSetPropertyValue(attName, attValue);
            }
        }

        /// <summary>
        /// Copies through the property setters, so the clone's Name and Description count as
        /// explicitly set even where the source held defaults. ElementName, InternalPath and Parent
        /// are not copied. Each child is cloned recursively, and Add makes the clone their parent.
        /// </summary>
        public LevelFreeStyleElement Clone()
        {
            LevelFreeStyleElement clone = new LevelFreeStyleElement();

            clone.Name = Name;

            clone.Description = Description;

            foreach (IValriRexInstanceElement child in this)
            {
                clone.Add(child.Clone());
            }

            return clone;
        }

        IValriRexInstanceElement IValriRexInstanceElement.Clone()
        {
            return Clone();
        }

		/// <summary>
		/// Finds the child element given its location path.
		/// </summary>
        /// <param name="path">List of element names that make the path to the desired child object.</param>
        /// <returns>The child object.</returns>
        internal object GetElement(List<string> path)
		{
            // An empty path means the caller wants this level itself. This is also how the
            // recursion ends.
            if (path.Count == 0)
            {
                return this;
            }

            string name;
            int index;
            // The first segment is split into a child kind and an index. The list is consumed in
            // place, so the caller's list shrinks as the walk descends.
            ValriRexInstance.ParseChildPath(path[0], out name, out index);
            path.RemoveAt(0);
            switch (name)
            {
                case "lineSeparator":
                    // The index counts only siblings of the named kind, not positions in m_Items.
                    // For example, name "levelGrid" with index 1 selects the second
                    // LevelGridElement in item order, and that element resolves the rest of the
                    // path.
                    if (LineSeparators != null && index >= 0 && index < LineSeparators.Count)
                    {
                        return LineSeparators[index].GetElement(path);
                    }
                    break;
                case "attributes":
                    if (Attributes != null && index >= 0 && index < Attributes.Count)
                    {
                        return Attributes[index].GetElement(path);
                    }
                    break;
                case "levelGrid":
                    if (LevelGrids != null && index >= 0 && index < LevelGrids.Count)
                    {
                        return LevelGrids[index].GetElement(path);
                    }
                    break;
                case "levelFreeStyle":
                    if (LevelFreeStyles != null && index >= 0 && index < LevelFreeStyles.Count)
                    {
                        return LevelFreeStyles[index].GetElement(path);
                    }
                    break;
                case "webComponent":
                    if (WebComponents != null && index >= 0 && index < WebComponents.Count)
                    {
                        return WebComponents[index].GetElement(path);
                    }
                    break;
                case "action":
                    if (Actions != null && index >= 0 && index < Actions.Count)
                    {
                        return Actions[index].GetElement(path);
                    }
                    break;
                case "textblock":
                    if (Textblocks != null && index >= 0 && index < Textblocks.Count)
                    {
                        return Textblocks[index].GetElement(path);
                    }
                    break;
                case "userRegion":
                    if (UserRegions != null && index >= 0 && index < UserRegions.Count)
                    {
                        return UserRegions[index].GetElement(path);
                    }
                    break;
                default:
                    // An unknown kind throws, while a known kind with an out-of-range index falls
                    // through and returns null.
                    throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", name, this.GetType()));
            }

            return null;
		}


		#region Public Methods

		/// <summary>
		/// Returns a pattern instance element's text string.
		/// </summary>
		/// <returns>The pattern instance element's text string</returns>
		public override string ToString()
		{
			return "FreeStyle Level";
		}

		#endregion

    }
}
