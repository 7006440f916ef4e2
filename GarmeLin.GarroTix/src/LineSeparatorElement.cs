/*
 * Models one line-separator node in a pattern instance's form tree, holding its own settings and
 * an ordered list of child form elements. Settings and children are read from a
 * PatternInstanceElement by LoadFrom and written back by SaveTo. Each setting has a paired default
 * flag that decides whether SaveTo writes it. Every child goes through m_Items, whose ItemAdded
 * handler points the child's Parent at this node, so Instance and InternalPath lookups can climb
 * the tree. GetElement walks a parsed path down through the typed child views to reach a nested
 * element.
 */
namespace GarmeLin.GarroTix
{
	using System;
	using System.Collections.Generic;
	using Artech.Common.Collections;
	using Artech.Genexus.Common.Objects;
	using Artech.Packages.Patterns;
	using Artech.Packages.Patterns.Objects;
	using GarmeLin.SELDAZO.Common;
	using GarmeLin.SELDAZO.Common.CommonElements;
	using Artech.Genexus.Common.Entities;

	public class LineSeparatorElement: CommonLineSeparator, IEnumerable<IGarroTixInstanceElement>, IGarroTixInstanceElement, IK2BInstanceElement
	{
		/// <summary>
		/// Stays "&lt;Unknown&gt;" until LoadFrom copies the source element's name; Clone and the
		/// constructors do not set it.
		/// </summary>
		protected string m_ElementName = "<Unknown>";
		private string m_Id;
		/// <summary>
		/// Each m_Is...Default flag starts true and turns false once the matching setter runs or a
		/// loaded value is non-default, and SaveAttribute skips flagged values.
		/// </summary>
		private bool m_IsIdDefault = true;
		private string m_Label;
		private bool m_IsLabelDefault = true;
		private bool m_Collapsed;
		private bool m_IsCollapsedDefault = true;
		private K2BESResponsiveSizes m_ResponsiveSizes;
		private bool m_IsResponsiveSizesDefault = true;
		private string m_LabelThemeClass;
		private bool m_IsLabelThemeClassDefault = true;
		private string m_SectionThemeClass;
		private bool m_IsSectionThemeClassDefault = true;
		/// <summary>
		/// The single ordered store for all child kinds; the typed properties below are filtered
		/// views built from it on each read.
		/// </summary>
		private BaseCollection<IGarroTixInstanceElement> m_Items;
		private IGarroTixInstanceElement m_Parent;

		public LineSeparatorElement()
		{
			Initialize();
		}

		/// <summary>
		/// Resets every setting and its default flag and replaces m_Items with a new, empty
		/// collection, so calling it from LoadFrom discards any children already present. The
		/// ItemAdded subscription has to be made again on each new collection, or added children
		/// would never get a Parent.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Id = "";
			m_IsIdDefault = true;
			m_Label = "";
			m_IsLabelDefault = true;
			m_Collapsed = false;
			m_IsCollapsedDefault = true;
			m_ResponsiveSizes = null;
			m_IsResponsiveSizesDefault = true;
			m_LabelThemeClass = "<default>";
			m_IsLabelThemeClassDefault = true;
			m_SectionThemeClass = "<default>";
			m_IsSectionThemeClassDefault = true;
			m_Items = new BaseCollection<IGarroTixInstanceElement>();
			m_Items.ItemAdded += new EventHandler<CollectionItemEventArgs<IGarroTixInstanceElement>>(Items_ItemAdded);
		}

		/// <summary>
		/// Delegates to the parent chain, so this throws a NullReferenceException on a detached
		/// node whose Parent is null.
		/// </summary>
		public GarroTixInstance Instance
		{
			get { return Parent.Instance; }
		}

		/// <summary>
		/// Unlike the public Instance, this uses a null-conditional, so a detached node yields null
		/// instead of throwing.
		/// </summary>
		IK2BInstance IK2BInstanceElement.Instance 
		{
			get { return ((IK2BInstanceElement)Parent)?.Instance; }
		}

		/// <summary>
		/// The double cast through object lets any reference type be requested; an incompatible
		/// TData throws InvalidCastException, while a null Instance comes back as null.
		/// </summary>
		public TData GetInstance<TData>()
			where TData : class
		{
			return (TData)(object)Instance;
		}

		public IGarroTixInstanceElement Parent
		{
			get { return m_Parent; }
			// Set by Items_ItemAdded when this node is added to another container's children.
			internal set { m_Parent = value; }
		}


		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get { return this.Parent; }
		}


		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get { return this.Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return Clone();
		}

		internal string ElementName
		{
			get { return m_ElementName; }
		}

		public string Id
		{
			get 
			{ 
				return m_Id; 
			}
			set 
			{ 
				// Assigning any value, even the one already held, clears the default flag, so
				// SaveTo will write it whenever it is non-null.
				m_Id = value;
				m_IsIdDefault = false;
			}
		}

		public string Label
		{
			get 
			{ 
				return m_Label; 
			}
			set 
			{ 
				m_Label = value;
				m_IsLabelDefault = false;
			}
		}

		public bool Collapsed
		{
			get 
			{ 
				return m_Collapsed; 
			}
			set 
			{ 
				m_Collapsed = value;
				m_IsCollapsedDefault = false;
			}
		}

		public K2BESResponsiveSizes ResponsiveSizes
		{
			get 
			{
				return m_ResponsiveSizes; 
			}
			set 
			{
				m_ResponsiveSizes = value;
				m_IsResponsiveSizesDefault = false;
			}
		}

		public string LabelThemeClass
		{
			get 
			{ 
				return m_LabelThemeClass; 
			}
			set 
			{ 
				m_LabelThemeClass = value;
				m_IsLabelThemeClassDefault = false;
			}
		}

		public string SectionThemeClass
		{
			get 
			{ 
				return m_SectionThemeClass; 
			}
			set 
			{ 
				m_SectionThemeClass = value;
				m_IsSectionThemeClassDefault = false;
			}
		}

		/// <summary>
		/// Builds a new read-only snapshot on every read by scanning m_Items, so later additions do
		/// not appear in a copy already taken, and each access costs a full pass over the children.
		/// </summary>
		public IBaseCollection<AttributeElement> Attributes
		{
			get
			{
				BaseCollection<AttributeElement> retVal = new BaseCollection<AttributeElement>();

				foreach(IGarroTixInstanceElement element in m_Items)
				{
					if (element is AttributeElement)
						retVal.Add((AttributeElement)element);
				}
				return retVal.AsReadOnly();
			}
		}

		public IBaseCollection<VariableInFormSectionElement> Variables
		{
			get
			{
				BaseCollection<VariableInFormSectionElement> retVal = new BaseCollection<VariableInFormSectionElement>();

				foreach(IGarroTixInstanceElement element in m_Items)
				{
					if (element is VariableInFormSectionElement)
						retVal.Add((VariableInFormSectionElement)element);
				}
				return retVal.AsReadOnly();
			}
		}

		public IBaseCollection<LineSeparatorElement> LineSeparators
		{
			get
			{
				BaseCollection<LineSeparatorElement> retVal = new BaseCollection<LineSeparatorElement>();

				foreach(IGarroTixInstanceElement element in m_Items)
				{
					if (element is LineSeparatorElement)
						retVal.Add((LineSeparatorElement)element);
				}
				return retVal.AsReadOnly();
			}
		}

		public IBaseCollection<GroupElement> Groups
		{
			get
			{
				BaseCollection<GroupElement> retVal = new BaseCollection<GroupElement>();

				foreach(IGarroTixInstanceElement element in m_Items)
				{
					if (element is GroupElement)
						retVal.Add((GroupElement)element);
				}
				return retVal.AsReadOnly();
			}
		}

		public IBaseCollection<ColumnsElement> Columns
		{
			get
			{
				BaseCollection<ColumnsElement> retVal = new BaseCollection<ColumnsElement>();

				foreach(IGarroTixInstanceElement element in m_Items)
				{
					if (element is ColumnsElement)
						retVal.Add((ColumnsElement)element);
				}
				return retVal.AsReadOnly();
			}
		}

		public IBaseCollection<TabsElement> Tabs
		{
			get
			{
				BaseCollection<TabsElement> retVal = new BaseCollection<TabsElement>();

				foreach(IGarroTixInstanceElement element in m_Items)
				{
					if (element is TabsElement)
						retVal.Add((TabsElement)element);
				}
				return retVal.AsReadOnly();
			}
		}

		/// <summary>
		/// The live collection: adding through it still fires Items_ItemAdded, so parenting and the
		/// type check apply here too.
		/// </summary>
		public IBaseCollection<IGarroTixInstanceElement> Items
		{
			get { return m_Items; }
		}

		public IEnumerator<IGarroTixInstanceElement> GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		/// <summary>
		/// Goes through m_Items so Items_ItemAdded sets the parent, or throws for a child type this
		/// node does not accept.
		/// </summary>
		public void Add(IGarroTixInstanceElement item)
		{
			m_Items.Add(item);
		}


		public AttributeElement AddAttribute()
		{
			AttributeElement newItem = new AttributeElement();
			m_Items.Add(newItem);
			return newItem;
		}

		public AttributeElement AddAttribute(Artech.Genexus.Common.Objects.Attribute attribute)
		{
			AttributeElement newItem = new AttributeElement(attribute);
			m_Items.Add(newItem);
			return newItem;
		}

		public AttributeElement FindAttribute(Artech.Genexus.Common.Objects.Attribute attribute)
		{
			// Compares with ==, so matching depends on how Attribute defines equality; returns
			// whatever Find gives when nothing matches.
			return Attributes.Find(delegate(AttributeElement attributeElement)
			{
				return attributeElement.Attribute == attribute;
			});
		}

		private void Attributes_ItemAdded(object sender, CollectionItemEventArgs<AttributeElement> e)
		{
			e.Data.Parent = this;
		}

		public VariableInFormSectionElement AddVariableInFormSection()
		{
			VariableInFormSectionElement newItem = new VariableInFormSectionElement();
			m_Items.Add(newItem);
			return newItem;
		}

		public VariableInFormSectionElement AddVariableInFormSection(string name)
		{
			VariableInFormSectionElement newItem = new VariableInFormSectionElement(name);
			m_Items.Add(newItem);
			return newItem;
		}

		public VariableInFormSectionElement FindVariableInFormSection(string name)
		{
			return Variables.Find(delegate(VariableInFormSectionElement variableInFormSectionElement)
			{
				return variableInFormSectionElement.Name == name;
			});
		}

		private void Variables_ItemAdded(object sender, CollectionItemEventArgs<VariableInFormSectionElement> e)
		{
			e.Data.Parent = this;
		}

		public LineSeparatorElement AddLineSeparator()
		{
			LineSeparatorElement newItem = new LineSeparatorElement();
			m_Items.Add(newItem);
			return newItem;
		}

		private void LineSeparators_ItemAdded(object sender, CollectionItemEventArgs<LineSeparatorElement> e)
		{
			e.Data.Parent = this;
		}

		public GroupElement AddGroup()
		{
			GroupElement newItem = new GroupElement();
			m_Items.Add(newItem);
			return newItem;
		}

		private void Groups_ItemAdded(object sender, CollectionItemEventArgs<GroupElement> e)
		{
			e.Data.Parent = this;
		}

		public ColumnsElement AddColumns()
		{
			ColumnsElement newItem = new ColumnsElement();
			m_Items.Add(newItem);
			return newItem;
		}

		private void Columns_ItemAdded(object sender, CollectionItemEventArgs<ColumnsElement> e)
		{
			e.Data.Parent = this;
		}

		public TabsElement AddTabs()
		{
			TabsElement newItem = new TabsElement();
			m_Items.Add(newItem);
			return newItem;
		}

		private void Tabs_ItemAdded(object sender, CollectionItemEventArgs<TabsElement> e)
		{
			e.Data.Parent = this;
		}

		/// <summary>
		/// Runs for every child added through m_Items, including children added in LoadFrom and
		/// Clone. Only the six known element kinds get this node as Parent; any other
		/// IGarroTixInstanceElement raises a PatternInstanceException naming both types.
		/// </summary>
		private void Items_ItemAdded(object sender, CollectionItemEventArgs<IGarroTixInstanceElement> e)
		{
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
				throw new PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), this.GetType()));
		}
		/// <summary>
		/// Set from the backing element's InternalPath on both load and save, and left untouched by
		/// Initialize.
		/// </summary>
		private string m_InternalPath;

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
		/// Replaces this node's entire state from the element: Initialize clears everything, then
		/// each setting is read together with whether the element still holds it at its default.
		/// Property names are case-sensitive strings ("Id" but "label") and must match those used
		/// in SaveTo.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;

			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "LineSeparator")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "LineSeparator"));
			Initialize();
			m_ElementName = element.Name;
			m_Id = element.Attributes.GetPropertyValue<string>("Id");
			m_IsIdDefault = element.Attributes.IsPropertyDefault("Id");
			m_Label = element.Attributes.GetPropertyValue<string>("label");
			m_IsLabelDefault = element.Attributes.IsPropertyDefault("label");
			m_Collapsed = element.Attributes.GetPropertyValue<bool>("collapsed");
			m_IsCollapsedDefault = element.Attributes.IsPropertyDefault("collapsed");
			m_ResponsiveSizes = element.Attributes.GetPropertyValue<K2BESResponsiveSizes>("responsiveSizes");
			m_IsResponsiveSizesDefault = element.Attributes.IsPropertyDefault("responsiveSizes");
			m_LabelThemeClass = element.Attributes.GetPropertyValue<string>("labelThemeClass");
			m_IsLabelThemeClassDefault = element.Attributes.IsPropertyDefault("labelThemeClass");
			m_SectionThemeClass = element.Attributes.GetPropertyValue<string>("sectionThemeClass");
			m_IsSectionThemeClassDefault = element.Attributes.IsPropertyDefault("sectionThemeClass");



			// Children are matched by Name, with each kind's own casing; any child whose name is
			// not listed here is skipped silently. Each child is loaded before it is added, so its
			// parent is set only after its own subtree is complete.
			foreach (PatternInstanceElement child in element.Children)
			{
				switch (child.Name)
				{
					case "attribute":
						AttributeElement item = new AttributeElement();
						item.LoadFrom(child);
						this.Add(item);
						break;					
					case "variable":
						VariableInFormSectionElement newVariableElement = new VariableInFormSectionElement();
						newVariableElement.LoadFrom(child);
						this.Add(newVariableElement);
						break;					
					case "lineSeparator":
						LineSeparatorElement newLineSeparatorElement = new LineSeparatorElement();
						newLineSeparatorElement.LoadFrom(child);
						this.Add(newLineSeparatorElement);
						break;					
					case "Group":
						GroupElement newGroupElement = new GroupElement();
						newGroupElement.LoadFrom(child);
						this.Add(newGroupElement);
						break;					
					case "Columns":
						ColumnsElement newColumnsElement = new ColumnsElement();
						newColumnsElement.LoadFrom(child);
						this.Add(newColumnsElement);
						break;					
					case "Tabs":
						TabsElement newTabsElement = new TabsElement();
						newTabsElement.LoadFrom(child);
						this.Add(newTabsElement);
						break;					
				}
			}
		}

		/// <summary>
		/// Clears the target element first, so any earlier content is replaced, not merged. Only
		/// settings that are non-default and non-null are written, and children are saved in
		/// m_Items order under the same names LoadFrom recognises, so a load after a save rebuilds
		/// the same sequence.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "LineSeparator")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "LineSeparator"));
			element.Initialize();

			// The serializing marker is set silently before writing and reset at the end, marking
			// the span during which the element is being filled.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);



			SaveAttribute(element, "Id", m_Id, m_IsIdDefault);
			SaveAttribute(element, "label", m_Label, m_IsLabelDefault);
			SaveAttribute(element, "collapsed", m_Collapsed, m_IsCollapsedDefault);
			SaveAttribute(element, "responsiveSizes", m_ResponsiveSizes, m_IsResponsiveSizesDefault);
			SaveAttribute(element, "labelThemeClass", m_LabelThemeClass, m_IsLabelThemeClassDefault);
			SaveAttribute(element, "sectionThemeClass", m_SectionThemeClass, m_IsSectionThemeClassDefault);



			// Children of any other type would be left out of the output; Items_ItemAdded refuses
			// such types, so m_Items should hold only these six.
			foreach(IGarroTixInstanceElement child in m_Items)
			{
				if (child is AttributeElement)
				{
					PatternInstanceElement childElem = element.Children.AddNewElement("attribute");
					((AttributeElement)child).SaveTo(childElem);
				}
				else if (child is VariableInFormSectionElement)
				{
					PatternInstanceElement childElem = element.Children.AddNewElement("variable");
					((VariableInFormSectionElement)child).SaveTo(childElem);
				}
				else if (child is LineSeparatorElement)
				{
					PatternInstanceElement childElem = element.Children.AddNewElement("lineSeparator");
					((LineSeparatorElement)child).SaveTo(childElem);
				}
				else if (child is GroupElement)
				{
					PatternInstanceElement childElem = element.Children.AddNewElement("Group");
					((GroupElement)child).SaveTo(childElem);
				}
				else if (child is ColumnsElement)
				{
					PatternInstanceElement childElem = element.Children.AddNewElement("Columns");
					((ColumnsElement)child).SaveTo(childElem);
				}
				else if (child is TabsElement)
				{
					PatternInstanceElement childElem = element.Children.AddNewElement("Tabs");
					((TabsElement)child).SaveTo(childElem);
				}
			}

			// Read back after the children are written, so this node's InternalPath reflects the
			// element as saved.
			InternalPath = element.InternalPath;

			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}
		/// <summary>
		/// A setting whose flag is still true is not written at all, so the element keeps its own
		/// default. For example, Label never assigned is omitted, while Label set to "" is stored
		/// as an empty string.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);		
		}

		/// <summary>
		/// The copy is filled through the public setters, so every default flag on it becomes false
		/// and its SaveTo writes each non-null setting. Children are cloned one by one and added
		/// through Add, which makes the copy their Parent.
		/// </summary>
		public LineSeparatorElement Clone()
		{
			LineSeparatorElement element = new LineSeparatorElement();
			element.Id = this.Id;
			element.Label = this.Label;
			element.Collapsed = this.Collapsed;
			element.ResponsiveSizes = this.ResponsiveSizes;
			element.LabelThemeClass = this.LabelThemeClass;
			element.SectionThemeClass = this.SectionThemeClass;
			foreach(IGarroTixInstanceElement child in this)
			{
				element.Add(child.Clone());
			}
			return element;
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}


		/// <summary>
		/// Consumes the caller's list by removing the first entry at each level, so the list is
		/// left shortened after the call. The index counts only children of the named kind: for
		/// children [Group, attribute, Group], name Group with index 1 selects the second Group,
		/// not the third item. An empty path returns this node, an out-of-range index returns null,
		/// and an unknown name throws.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string name;
			int index;
			GarroTixInstance.ParseChildPath(path[0], out name, out index);
			path.RemoveAt(0);
			switch (name)
			{
				case "attribute":
					// Each typed property builds a fresh snapshot, so this branch scans m_Items
					// more than once.
					if (Attributes != null && index >= 0 && index < Attributes.Count)
						return Attributes[index].GetElement(path);
					break;
				case "variable":
					if (Variables != null && index >= 0 && index < Variables.Count)
						return Variables[index].GetElement(path);
					break;
				case "lineSeparator":
					if (LineSeparators != null && index >= 0 && index < LineSeparators.Count)
						return LineSeparators[index].GetElement(path);
					break;
				case "Group":
					if (Groups != null && index >= 0 && index < Groups.Count)
						return Groups[index].GetElement(path);
					break;
				case "Columns":
					if (Columns != null && index >= 0 && index < Columns.Count)
						return Columns[index].GetElement(path);
					break;
				case "Tabs":
					if (Tabs != null && index >= 0 && index < Tabs.Count)
						return Tabs[index].GetElement(path);
					break;
				default:
					throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", name, this.GetType()));
			}
			return null;
		}

		public override string ToString()
		{
			// Yields the label followed by a single trailing space, formatted with the current
			// culture.
			return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} ", this.Label);
		}

		public override string GetLabel()
		{
			return this.Label;
		}

		public override string GetId()
		{
			return this.Id;
		}

		public override bool GetCollapsed()
		{
			return this.Collapsed;
		}

		/// <summary>
		/// Returns the stored K2BESResponsiveSizes value as the base class's LanviRaResponsiveSizes
		/// type.
		/// </summary>
		public override LanviRaResponsiveSizes GetLanviRaResponsiveSizes()
		{
			return this.ResponsiveSizes;
		}

		public override IBaseCollection<IK2BInstanceElement> IItems
		{
			// Builds a new collection on each read from the current items viewed as
			// IK2BInstanceElement, so changes to the returned collection do not reach m_Items.
			get { return new BaseCollection<IK2BInstanceElement>(Items.ConvertEnumerable<IK2BInstanceElement>()); }
		}
	}
}
