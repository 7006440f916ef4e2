/*
 * Holds the settings and child columns of a grid's column list. There are ten scalar settings,
 * such as code, page size, paging mode, scroll and size, and each is paired with a flag that stays
 * true until a setter or a load marks the value as explicitly given. Children live in one ordered
 * collection that accepts only attribute and variable elements. LoadFrom rebuilds this state from
 * a pattern instance element of type "Attributes", and SaveTo writes it back while skipping values
 * still flagged as default, so the two form a round trip. Every child added goes through the
 * collection's ItemAdded handler, which sets the child's parent to this object; Instance, Clone
 * and GetElement rely on that parent link and on child order.
 */
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using System;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;
using AllowRuntimeColumnReorderProperty = GarmeLin.SELDAZO.Common.AllowRuntimeColumnReorderProperty;
using GridRowDetailComponent = Jalnora.SELDAZO.Common.PropertyDefinitions.GridRowDetailComponent;

namespace GarmeLin.GarroTix
{
	public partial class AttributesElement : IEnumerable<IGarroTixInstanceElement>, IGarroTixInstanceElement, IK2BInstanceElement
	{
        /// <summary>
        /// Name of the pattern element this was loaded from; it stays "&lt;Unknown&gt;" until
        /// LoadFrom runs.
        /// </summary>
        protected string m_ElementName;        
        
        /// <summary>
        /// Each m_Is...Default flag belongs to the field just above it. It is true while that value
        /// is the built-in default, is cleared by the property setter, and is read back from the
        /// element on load. SaveTo writes a value only when its flag is false.
        /// </summary>
        private string m_Code;
        private bool m_IsCodeDefault;
        private int m_Page;
        private bool m_IsPageDefault;
        private string m_PagingMode;
        private bool m_IsPagingModeDefault;
        private string m_ScrollBar;
        private bool m_IsScrollBarDefault;
        private string m_PageOptions;
        private bool m_IsPageOptionsDefault;
        private bool m_AllowRuntimeColumnSelection;
        private bool m_IsAllowRuntimeColumnSelectionDefault;
        private string m_CustomRender;
        private bool m_IsCustomRenderDefault;
        private string m_Scroll;
        private bool m_IsScrollDefault;
        private string m_Height;
        private bool m_IsHeightDefault;
        private string m_Width;
        private bool m_IsWidthDefault;
        /// <summary>
        /// Ordered children, with attributes and variables mixed. Attributes and Variables are
        /// filtered views of it, and SaveTo and GetElement depend on its order.
        /// </summary>
        private BaseCollection<IGarroTixInstanceElement > m_Items;
	
	    public AttributesElement()
		{
			Initialize();			
		}
	
		/// <summary>
		/// Resets every setting to its default, marks each as default, and replaces the child
		/// collection with an empty one, so calling it again drops existing children.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
            m_Code = "Grid";
            m_IsCodeDefault = true;
            m_Page = 0;
            m_IsPageDefault = true;
            m_PagingMode = "OnePageAtATime";
            m_IsPagingModeDefault = true;
            m_ScrollBar = "Form";
            m_IsScrollBarDefault = true;
            m_PageOptions = "";
            m_IsPageOptionsDefault = true;
            m_AllowRuntimeColumnSelection = false;
            m_IsAllowRuntimeColumnSelectionDefault = true;
            m_CustomRender = "<default>";
            m_IsCustomRenderDefault = true;
            m_Scroll = "<default>";
            m_IsScrollDefault = true;
            m_Height = "<default>";
            m_IsHeightDefault = true;
            m_Width = "<default>";
            m_IsWidthDefault = true;
			m_Items = new BaseCollection<IGarroTixInstanceElement >();
			// The handler must be attached to each new collection, or added children would get no
			// parent. Hooking the collection, rather than Add, also covers children added directly
			// through Items.
			m_Items.ItemAdded += new EventHandler<CollectionItemEventArgs<IGarroTixInstanceElement >>(Items_ItemAdded);
		}	
		
		public GarroTixInstance Instance
        {
            // Walks up the parent chain until an element returns the instance. It throws
            // NullReferenceException while Parent is unset, as on a freshly constructed or cloned
            // element that has not been added anywhere.
            get { return Parent.Instance; }
        }

        IK2BInstance IK2BInstanceElement.Instance
        {
            // Unlike Instance, this yields null when there is no parent; a parent that is not an
            // IK2BInstanceElement makes the cast throw.
            get { return ((IK2BInstanceElement)Parent)?.Instance; }
        }

        public TData GetInstance<TData>()
            where TData : class
        {
            // Casting through object lets any class type be requested. If the instance is not a
            // TData, the cast throws InvalidCastException rather than returning null.
            return (TData)(object)Instance;
        }
        
        private IGarroTixInstanceElement m_Parent;
        
        public IGarroTixInstanceElement Parent
        {
            get { return m_Parent; }
            // Only code in this assembly can set it; the ItemAdded handler below sets it on each
            // child added here.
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
        
        /// <summary>
        /// Each setter marks its value as explicitly set even when it assigns the default itself.
        /// For example, setting Page to 0 still makes SaveTo write page = 0.
        /// </summary>
        public string Code
        {
            get
            {
                return m_Code;
            }
            set
            {
                m_Code = value;
                m_IsCodeDefault = false;
            }
        }
        
        public int Page
        {
            get
            {
                return m_Page;
            }
            set
            {
                m_Page = value;
                m_IsPageDefault = false;
            }
        }
        
        public string PagingMode
        {
            get
            {
                return m_PagingMode;
            }
            set
            {
                m_PagingMode = value;
                m_IsPagingModeDefault = false;
            }
        }
        
        public string ScrollBar
        {
            get
            {
                return m_ScrollBar;
            }
            set
            {
                m_ScrollBar = value;
                m_IsScrollBarDefault = false;
            }
        }
        
        public string PageOptions
        {
            get
            {
                return m_PageOptions;
            }
            set
            {
                m_PageOptions = value;
                m_IsPageOptionsDefault = false;
            }
        }
        
        public bool AllowRuntimeColumnSelection
        {
            get
            {
                return m_AllowRuntimeColumnSelection;
            }
            set
            {
                m_AllowRuntimeColumnSelection = value;
                m_IsAllowRuntimeColumnSelectionDefault = false;
            }
        }
        
        public string CustomRender
        {
            get
            {
                return m_CustomRender;
            }
            set
            {
                m_CustomRender = value;
                m_IsCustomRenderDefault = false;
            }
        }
        
        public string Scroll
        {
            get
            {
                return m_Scroll;
            }
            set
            {
                m_Scroll = value;
                m_IsScrollDefault = false;
            }
        }
        
        public string Height
        {
            get
            {
                return m_Height;
            }
            set
            {
                m_Height = value;
                m_IsHeightDefault = false;
            }
        }
        
        public string Width
        {
            get
            {
                return m_Width;
            }
            set
            {
                m_Width = value;
                m_IsWidthDefault = false;
            }
        }

        /// <summary>
        /// Builds a new read-only snapshot on each call by filtering m_Items, so indexes count only
        /// attributes. With items [attribute, variable, attribute], Attributes[1] is the third
        /// item. Items added later do not appear in an earlier snapshot.
        /// </summary>
        public IBaseCollection<AttributeElement> Attributes
        {
            get
            {
                IBaseCollection<AttributeElement> result = new BaseCollection<AttributeElement>();
                foreach(var i in m_Items)
                {
                    if(i is AttributeElement)
                    {
                        result.Add((AttributeElement)i);
                    }
                }
                return result.AsReadOnly();
            }
        }
        
        /// <summary>
        /// Filters the same way as Attributes, so a variable's index ignores any attributes placed
        /// between variables.
        /// </summary>
        public IBaseCollection<VariableElement> Variables
        {
            get
            {
                IBaseCollection<VariableElement> result = new BaseCollection<VariableElement>();
                foreach(var i in m_Items)
                {
                    if(i is VariableElement)
                    {
                        result.Add((VariableElement)i);
                    }
                }
                return result.AsReadOnly();
            }
        }

        public IBaseCollection<IGarroTixInstanceElement > Items
		{
			get { return m_Items; }
		}
		
		public IEnumerator<IGarroTixInstanceElement > GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		System.Collections.IEnumerator IEnumerable.GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		/// <summary>
		/// Accepts any element type, but the ItemAdded handler throws PatternInstanceException for
		/// anything other than an attribute or a variable.
		/// </summary>
		public void Add (IGarroTixInstanceElement  item)
		{
			m_Items.Add(item);			
		}	

		/// <summary>
		/// Returns the new child, already parented by the ItemAdded handler, so the caller can fill
		/// it in.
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
		
		public AttributeElement FindAttribute(Artech.Genexus.Common.Objects.Attribute attribute)
        {
            // Compares Attribute references with == and looks through a fresh Attributes snapshot
            // in item order.
            return this.Attributes.Find(delegate(AttributeElement attributeElement) { return attributeElement.Attribute == attribute; });

        }
		
		private void Attributes_ItemAdded(object sender, CollectionItemEventArgs<AttributeElement> e)
        {
            e.Data.Parent = this;
        }

		public VariableElement AddVariable()
		{
			VariableElement item = new VariableElement();
			m_Items.Add(item);
			return item;
		}
		
		public VariableElement AddVariable(string name)
		{
			VariableElement item = new VariableElement(name);
			m_Items.Add(item);
			return item;
		}
		
		public VariableElement FindVariable(string name)
        {
            // Uses string ==, so the name match is ordinal and case-sensitive.
            return this.Variables.Find(delegate(VariableElement variableElement) { return variableElement.Name == name; });

        }
		
		private void Variables_ItemAdded(object sender,
											CollectionItemEventArgs<VariableElement> e)
        {
            e.Data.Parent = this;
        }

		/// <summary>
		/// Runs for every addition to m_Items and points the child's Parent at this element, so
		/// Instance lookups on the child resolve through here.
		/// </summary>
		private void Items_ItemAdded(object sender,
									 CollectionItemEventArgs<IGarroTixInstanceElement > e)
		{
			if (e.Data is AttributeElement) {
				((AttributeElement)e.Data).Parent = this;
				return;
			}
			
			if (e.Data is VariableElement) {
				((VariableElement)e.Data).Parent = this;
				return;
			}
			
        	// Rejecting other types keeps SaveTo and GetElement limited to the two child kinds
        	// they handle.
        	throw new PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), this.GetType()));
		}

		private string m_InternalPath;
		
		/// <summary>
		/// Gets the internal path in the pattern instance element.
		/// </summary>
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

        /// <summary>
        /// Requires an element of type "Attributes". It calls Initialize before reading, so loading
        /// into an object that already holds data replaces that data rather than merging with it.
        /// </summary>
        internal void LoadFrom(PatternInstanceElement element)
        {
            this.InternalPath = element.InternalPath;
            
            if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			
			if (element.Type != "Attributes")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Attributes"));
			}
			
			Initialize();
			
			m_ElementName = element.Name;
            // For each setting, both the value and whether the source left it at default are read,
            // so a later SaveTo omits exactly the values that were default when loaded.
            m_Code = element.Attributes.GetPropertyValue<string>("code");
            m_IsCodeDefault = element.Attributes.IsPropertyDefault("code");
            m_Page = element.Attributes.GetPropertyValue<int>("page");
            m_IsPageDefault = element.Attributes.IsPropertyDefault("page");
            m_PagingMode = element.Attributes.GetPropertyValue<string>("pagingMode");
            m_IsPagingModeDefault = element.Attributes.IsPropertyDefault("pagingMode");
            m_ScrollBar = element.Attributes.GetPropertyValue<string>("scrollBar");
            m_IsScrollBarDefault = element.Attributes.IsPropertyDefault("scrollBar");
            m_PageOptions = element.Attributes.GetPropertyValue<string>("pageOptions");
            m_IsPageOptionsDefault = element.Attributes.IsPropertyDefault("pageOptions");
            m_AllowRuntimeColumnSelection = element.Attributes.GetPropertyValue<bool>("AllowRuntimeColumnSelection");
            m_IsAllowRuntimeColumnSelectionDefault = element.Attributes.IsPropertyDefault("AllowRuntimeColumnSelection");
            m_CustomRender = element.Attributes.GetPropertyValue<string>("customRender");
            m_IsCustomRenderDefault = element.Attributes.IsPropertyDefault("customRender");
            m_Scroll = element.Attributes.GetPropertyValue<string>("scroll");
            m_IsScrollDefault = element.Attributes.IsPropertyDefault("scroll");
            m_Height = element.Attributes.GetPropertyValue<string>("height");
            m_IsHeightDefault = element.Attributes.IsPropertyDefault("height");
            m_Width = element.Attributes.GetPropertyValue<string>("width");
            m_IsWidthDefault = element.Attributes.IsPropertyDefault("width");

			// Children are matched by name and kept in source order, so child indexes match the
			// source; names other than "attribute" and "variable" are skipped.
			foreach (PatternInstanceElement child in element.Children)
			{
				switch (child.Name)
				{
					case "attribute":
					    var AttributeElement = new AttributeElement();
                        AttributeElement.LoadFrom(child);
                        this.Add(AttributeElement);
						break;
					case "variable":
					    var VariableElement = new VariableElement();
                        VariableElement.LoadFrom(child);
                        this.Add(VariableElement);
						break;
				}
			}

            // Runs last, after the scalar settings and children, to read the settings held outside
            // the m_ fields.
            OnLoadedFrom(element);
        }

        /// <summary>
        /// Reads, through their property definitions, the settings stored by the other part of this
        /// class and by the base class.
        /// </summary>
        private void OnLoadedFrom(PatternInstanceElement element)
        {
            FreezeColumnTitles = FreezeColumnTitleProperty.Instance.GetValue(element.Attributes);
            HorizontalScroll = HorizontalScrollProperty.Instance.GetValue(element.Attributes);
            this.m_ConditionalRowClasses = element.Attributes.GetPropertyValue<Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses>("conditionalRowClasses");
            base.AllowRuntimeColumnOrderCustomization = AllowRuntimeColumnReorderProperty.Instance.GetValue(element.Attributes);
            base.DetailWebComponent = GridRowDetailComponent.RowDetailWebComponentProperty.Instance.GetValue(element.Attributes);
            base.DetailWebComponentParameters = GridRowDetailComponent.RowDetailWebComponentParametersProperty.Instance.GetValue(element.Attributes);
        }

        /// <summary>
        /// Writes the settings, then the children in item order under the names "attribute" and
        /// "variable", which are the names LoadFrom expects.
        /// </summary>
        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			
			if (element.Type != "Attributes")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Attributes"));
			}
			
			element.Initialize();

            // The serializing marker is set before any value is written and reset only after the
            // children and InternalPath are done.
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
            SaveAttribute(element, "code", m_Code, m_IsCodeDefault);
            SaveAttribute(element, "page", m_Page, m_IsPageDefault);
            SaveAttribute(element, "pagingMode", m_PagingMode, m_IsPagingModeDefault);
            SaveAttribute(element, "scrollBar", m_ScrollBar, m_IsScrollBarDefault);
            SaveAttribute(element, "pageOptions", m_PageOptions, m_IsPageOptionsDefault);
            SaveAttribute(element, "AllowRuntimeColumnSelection", m_AllowRuntimeColumnSelection, m_IsAllowRuntimeColumnSelectionDefault);
            SaveAttribute(element, "customRender", m_CustomRender, m_IsCustomRenderDefault);
            SaveAttribute(element, "scroll", m_Scroll, m_IsScrollDefault);
            SaveAttribute(element, "height", m_Height, m_IsHeightDefault);
            SaveAttribute(element, "width", m_Width, m_IsWidthDefault);
            foreach (var i in m_Items)
            {
                if(i is AttributeElement)
                {
                    PatternInstanceElement childElement = element.Children.AddNewElement("attribute");
                    ((AttributeElement)i).SaveTo(childElement);
                }
                else if(i is VariableElement)
                {
                    PatternInstanceElement childElement = element.Children.AddNewElement("variable");
                    ((VariableElement)i).SaveTo(childElement);
                }
            }
            
            // Copied from the target, so it reflects where this element was last saved.
            InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        /// <summary>
        /// Skips a value that is still marked default or is null. Page and
        /// AllowRuntimeColumnSelection arrive boxed and are never null, so for them only the flag
        /// decides. Example: right after Initialize, Code is "Grid" with its flag true, so no code
        /// property is written.
        /// </summary>
        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if(!isAttDefault && attValue != null)
            {
                element.Attributes.SilentSetPropertyValue(attName, attValue);
            }
        }
        
		/// <summary>
		/// Copies the settings through the setters, which clears every default flag on the copy, so
		/// saving the copy writes every non-null setting. Children are deep-cloned in order and
		/// reparented by the copy's own handler; the copy's Parent is left unset.
		/// </summary>
		public AttributesElement Clone()
		{
			AttributesElement result = new AttributesElement ();

			// Clonar campos de datos
			result.Code = Code;
            result.Page = Page;
            result.PagingMode = PagingMode;
            result.ScrollBar = ScrollBar;
            result.PageOptions = PageOptions;
            result.AllowRuntimeColumnSelection = AllowRuntimeColumnSelection;
            result.CustomRender = CustomRender;
            result.Scroll = Scroll;
            result.Height = Height;
            result.Width = Width;
			
			foreach(var i in this)
			{
                result.Add(i.Clone());
			}			
			
			return result;
		}
		
		IGarroTixInstanceElement  IGarroTixInstanceElement .Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Resolves a path one level at a time and removes the first entry from the caller's list
		/// as it goes; an empty list means this element itself.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string type;

			int index;

			// The segment yields a child kind and an index counted within that kind, numbered the
			// same way as Attributes and Variables.
			GarroTixInstance.ParseChildPath(path[0], out type, out index);

			path.RemoveAt(0);

			switch (type)
			{
				case "attribute":
                    // An index outside the range falls through to return null, while an unknown
                    // kind throws.
                    if(this.Attributes != null && index >= 0 && index < this.Attributes.Count) 
                      return this.Attributes[index].GetElement(path);
					break;
				
				case "variable":
                    if(this.Variables != null && index >= 0 && index < this.Variables.Count) 
                      return this.Variables[index].GetElement(path);
					break;

				default:
					throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", type, GetType()));
			}
            return null;
		}
		/// <summary>
		/// Known string values for the matching properties; "&lt;default&gt;" is the same text
		/// Initialize assigns to Height, Width, Scroll and CustomRender.
		/// </summary>
		public static class HeightValue
        {
            public const string Default = "<default>";
        }
        public static class PagingModeValue
        {
            public const string OnePageAtATime = "OnePageAtATime";
            public const string InfiniteScrolling = "InfiniteScrolling";
        }
        public static class ScrollBarValue
        {
            public const string Form = "Form";
            public const string Grid = "Grid";
        }
        public static class ScrollValue
        {
            public const string Default = "<default>";
            public const string True = "True";
            public const string False = "False";
        }
        public static class WidthValue
        {
            public const string Default = "<default>";
        }

        /// <summary>
        /// Returns the same label for every instance, whatever its settings or children.
        /// </summary>
        public override string  ToString()
        {
            return "Grid Columns";
        }
        
    }
}
