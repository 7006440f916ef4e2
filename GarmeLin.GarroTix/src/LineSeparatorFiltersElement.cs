/*
 * Models a collapsible line separator in a filters layout: an id, a label, a collapsed state,
 * responsive sizes and two theme classes, plus an ordered list of child elements. Children can be
 * filter attributes, nested line separators, groups, column sets or tabs. Every add goes through
 * m_Items, whose ItemAdded handler sets the child's Parent and throws for any other type. LoadFrom
 * and SaveTo walk this tree recursively, mapping each child to a PatternInstanceElement child
 * named after its kind. GetElement follows a path of name/index segments down the same tree. The
 * CommonLineSeparator overrides expose the settings to shared layout code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Representation of the object 'LineSeparatorFilters'.
	/// </summary>
	public class LineSeparatorFiltersElement : CommonLineSeparator, IEnumerable<IGarroTixInstanceElement>, IGarroTixInstanceElement
	{
		#region Properties

		/// <summary>
		/// Taken from the stored element's name in LoadFrom. It is not copied by Clone.
		/// </summary>
		protected string m_ElementName;

		private string m_Id;
		/// <summary>
		/// Each m_Is...Default flag pairs with the field above it. It starts true, is cleared by
		/// the matching setter, and is read back from the stored attributes by LoadFrom. SaveTo
		/// writes an attribute only while its flag is false.
		/// </summary>
		private bool m_IsIdDefault;

		private string m_Label;
		private bool m_IsLabelDefault;

		private bool m_Collapsed;
		private bool m_IsCollapsedDefault;

		/// <summary>
		/// Starts as null. Because SaveAttribute skips null, an explicitly assigned null is still
		/// not written.
		/// </summary>
		private K2BESResponsiveSizes m_ResponsiveSizes;
		private bool m_IsResponsiveSizesDefault;

		private string m_LabelThemeClass;
		private bool m_IsLabelThemeClassDefault;

		private string m_SectionThemeClass;
		private bool m_IsSectionThemeClassDefault;

		/// <summary>
		/// Holds children of all kinds in one list and keeps their insertion order. The typed
		/// properties below are filtered views built from this list.
		/// </summary>
		private BaseCollection<IGarroTixInstanceElement> m_Items;

		#endregion
		#region Constructors

		public LineSeparatorFiltersElement()
		{
			Initialize();
		}

		/// <summary>
		/// Builds a fresh child list and subscribes Items_ItemAdded to it. Calling this again, as
		/// LoadFrom does, drops all existing children.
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


			// The theme classes start as the literal "<default>" rather than empty, but they are
			// still flagged as default and are not saved.
			m_LabelThemeClass = "<default>";
			m_IsLabelThemeClassDefault = true;


			m_SectionThemeClass = "<default>";
			m_IsSectionThemeClassDefault = true;


			m_Items = new BaseCollection<IGarroTixInstanceElement>();
			m_Items.ItemAdded += Items_ItemAdded;
		}

		#endregion

		#region Private Methods

		public GarroTixInstance Instance
		{
			get
			{
				return Parent.Instance;
			}
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			get
			{
				return ((IK2BInstanceElement) Parent)?.Instance;
			}
		}

		public TData GetInstance<TData>()
			where TData : class
		{
			return (TData) (object) Instance;
		}

		private IGarroTixInstanceElement m_Parent;

		public IGarroTixInstanceElement Parent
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

		#endregion

		#region Public Properties

		/// <summary>
		 /// Gets or sets the property 'Id'.    
		 /// </summary>
		public string Id
		{
			get { return m_Id; }
			set
			{
				m_Id = value;
				m_IsIdDefault = false;
			}
		}

		/// <summary>
		 /// Gets or sets the property 'label'.    
		 /// </summary>
		public string Label
		{
			get { return m_Label; }
			set
			{
				m_Label = value;
				m_IsLabelDefault = false;
			}
		}

		/// <summary>
		 /// Gets or sets the property 'collapsed'. Wether the element is collapsed on initialization   
		 /// </summary>
		public bool Collapsed
		{
			get { return m_Collapsed; }
			// Assigning false still marks the value as set. SaveTo then writes collapsed=false,
			// whereas an untouched default writes nothing.
			set
			{
				m_Collapsed = value;
				m_IsCollapsedDefault = false;
			}
		}

		/// <summary>
		 /// Gets or sets the property 'responsiveSizes'.    
		 /// </summary>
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
		 /// Gets or sets the property 'labelThemeClass'.
		 /// </summary>
		public string LabelThemeClass
		{
			get { return m_LabelThemeClass; }
			set
			{
				m_LabelThemeClass = value;
				m_IsLabelThemeClassDefault = false;
			}
		}

		/// <summary>
		 /// Gets or sets the property 'sectionThemeClass'.
		 /// </summary>
		public string SectionThemeClass
		{
			get { return m_SectionThemeClass; }
			set
			{
				m_SectionThemeClass = value;
				m_IsSectionThemeClassDefault = false;
			}
		}

		/// <summary>
		 /// Gets the children of type 'filterAttribute'.
		/// </summary>
		public IBaseCollection<FilterAttributeElement> FilterAttributes
		{
			// Builds a new read-only list on every read, holding only the FilterAttributeElement
			// children in m_Items order. Indexes into it count only this kind, not positions in
			// Items. The other typed properties below work the same way for their own kinds.
			get
			{
				IBaseCollection<FilterAttributeElement> objects = new BaseCollection<FilterAttributeElement>();
				foreach (IGarroTixInstanceElement subElem in m_Items)
				{
					if (subElem is FilterAttributeElement)
						objects.Add((FilterAttributeElement) subElem);
				}

				return objects.AsReadOnly();
			}
		}

		/// <summary>
		 /// Gets the children of type 'lineSeparator'.
		/// </summary>
		public IBaseCollection<LineSeparatorFiltersElement> LineSeparators
		{
			get
			{
				IBaseCollection<LineSeparatorFiltersElement> objects = new BaseCollection<LineSeparatorFiltersElement>();
				foreach (IGarroTixInstanceElement subElem in m_Items)
				{
					if (subElem is LineSeparatorFiltersElement)
						objects.Add((LineSeparatorFiltersElement) subElem);
				}

				return objects.AsReadOnly();
			}
		}

		/// <summary>
		 /// Gets the children of type 'Group'.
		/// </summary>
		public IBaseCollection<GroupFiltersElement> Groups
		{
			get
			{
				IBaseCollection<GroupFiltersElement> objects = new BaseCollection<GroupFiltersElement>();
				foreach (IGarroTixInstanceElement subElem in m_Items)
				{
					if (subElem is GroupFiltersElement)
						objects.Add((GroupFiltersElement) subElem);
				}

				return objects.AsReadOnly();
			}
		}

		/// <summary>
		 /// Gets the children of type 'Columns'.
		/// </summary>
		public IBaseCollection<ColumnsFiltersElement> Columns
		{
			get
			{
				IBaseCollection<ColumnsFiltersElement> objects = new BaseCollection<ColumnsFiltersElement>();
				foreach (IGarroTixInstanceElement subElem in m_Items)
				{
					if (subElem is ColumnsFiltersElement)
						objects.Add((ColumnsFiltersElement) subElem);
				}

				return objects.AsReadOnly();
			}
		}

		/// <summary>
		 /// Gets the children of type 'Tabs'.
		/// </summary>
		public IBaseCollection<TabsElement> Tabs
		{
			get
			{
				IBaseCollection<TabsElement> objects = new BaseCollection<TabsElement>();
				foreach (IGarroTixInstanceElement subElem in m_Items)
				{
					if (subElem is TabsElement)
						objects.Add((TabsElement) subElem);
				}

				return objects.AsReadOnly();
			}
		}

		/// <summary>
		 /// Gets all child elements.
		/// </summary>
		public IBaseCollection<IGarroTixInstanceElement> Items
		{
			// Returns the live list. Adding to it runs Items_ItemAdded, just as Add and the Add...
			// helpers do.
			get { return m_Items; }
		}

		#endregion
		#region Public Methods

		public IEnumerator<IGarroTixInstanceElement> GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		/// <summary>
		/// Adding an element of an unsupported kind throws from Items_ItemAdded. Adding any
		/// supported kind sets its Parent to this separator.
		/// </summary>
		public void Add(IGarroTixInstanceElement item)
		{
			m_Items.Add(item);
		}


		/// <summary>
		/// Adds a new child 'filterAttribute' to the current instance object.
		/// </summary>
		/// <returns>The added object.</returns>
		public FilterAttributeElement AddFilterAttribute()
		{
			FilterAttributeElement objElement = new FilterAttributeElement();
			m_Items.Add(objElement);

			return objElement;
		}

		/// <summary>
		/// Adds a new child 'filterAttribute' to the current instance object.
		/// </summary>
		/// <returns>The added object.</returns>
		public FilterAttributeElement AddFilterAttribute(string name)
		{
			FilterAttributeElement objElement = new FilterAttributeElement(name);
			m_Items.Add(objElement);

			return objElement;
		}

		public FilterAttributeElement FindFilterAttribute(string name)
		{
			// Searches a freshly filtered copy of the filter attributes by Name.
			return FilterAttributes.Find(filterAttributeElement => filterAttributeElement.Name == name);
		}

		private void FilterAttributes_ItemAdded(object sender, CollectionItemEventArgs<FilterAttributeElement> e)
		{
			e.Data.Parent = this;
		}

		/// <summary>
		/// Adds a new child 'lineSeparator' to the current instance object.
		/// </summary>
		/// <returns>The added object.</returns>
		public LineSeparatorFiltersElement AddLineSeparatorFilters()
		{
			// Separators can nest. The new child is itself a LineSeparatorFiltersElement with its
			// own child list.
			LineSeparatorFiltersElement objElement = new LineSeparatorFiltersElement();
			m_Items.Add(objElement);

			return objElement;
		}

		private void LineSeparators_ItemAdded(object sender, CollectionItemEventArgs<LineSeparatorFiltersElement> e)
		{
			e.Data.Parent = this;
		}

		/// <summary>
		/// Adds a new child 'Group' to the current instance object.
		/// </summary>
		/// <returns>The added object.</returns>
		public GroupFiltersElement AddGroupFilters()
		{
			GroupFiltersElement objElement = new GroupFiltersElement();
			m_Items.Add(objElement);

			return objElement;
		}

		private void Groups_ItemAdded(object sender, CollectionItemEventArgs<GroupFiltersElement> e)
		{
			e.Data.Parent = this;
		}

		/// <summary>
		/// Adds a new child 'Columns' to the current instance object.
		/// </summary>
		/// <returns>The added object.</returns>
		public ColumnsFiltersElement AddColumnsFilters()
		{
			ColumnsFiltersElement objElement = new ColumnsFiltersElement();
			m_Items.Add(objElement);

			return objElement;
		}

		private void Columns_ItemAdded(object sender, CollectionItemEventArgs<ColumnsFiltersElement> e)
		{
			e.Data.Parent = this;
		}

		/// <summary>
		/// Adds a new child 'Tabs' to the current instance object.
		/// </summary>
		/// <returns>The added object.</returns>
		public TabsElement AddTabs()
		{
			TabsElement objElement = new TabsElement();
			m_Items.Add(objElement);

			return objElement;
		}

		private void Tabs_ItemAdded(object sender, CollectionItemEventArgs<TabsElement> e)
		{
			e.Data.Parent = this;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Runs for every add to m_Items. It links the child to this separator by matching it
		/// against the five supported kinds in turn; anything else raises PatternInstanceException.
		/// </summary>
		private void Items_ItemAdded(object sender, CollectionItemEventArgs<IGarroTixInstanceElement> e)
		{
			if (e.Data is FilterAttributeElement)
			{
				((FilterAttributeElement) (object) e.Data).Parent = this;
			}
			else if (e.Data is LineSeparatorFiltersElement)
			{
				((LineSeparatorFiltersElement) (object) e.Data).Parent = this;
			}
			else if (e.Data is GroupFiltersElement)
			{
				((GroupFiltersElement) (object) e.Data).Parent = this;
			}
			else if (e.Data is ColumnsFiltersElement)
			{
				((ColumnsFiltersElement) (object) e.Data).Parent = this;
			}
			else if (e.Data is TabsElement)
			{
				((TabsElement) (object) e.Data).Parent = this;
			}
			else
			{
				throw new PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), GetType()));
			}
		}

		private string m_InternalPath;

		public string InternalPath
		{
			get
			{
				return m_InternalPath;
			}
			internal set
			{
				m_InternalPath = value ;
			}
		}


		/// <summary>
		/// Rejects elements of any other type and re-initializes, which clears the children. It
		/// then reads each attribute with its default flag. Children are rebuilt recursively in
		/// stored order.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;

			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			if (element.Type != "LineSeparatorFilters")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "LineSeparatorFilters"));
			}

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

			foreach (PatternInstanceElement childElement in element.Children)
			{
				// The switch uses the child's Name, matching the names SaveTo passes to
				// AddNewElement. A child with any other name is skipped.
				string elementType = childElement.Name;

				switch (elementType)
				{
					case "filterAttribute":
						FilterAttributeElement filterAttribute = new FilterAttributeElement();
						filterAttribute.LoadFrom(childElement);
						// The child is loaded before it is added, so its Parent is set once it is
						// complete.
						Add(filterAttribute);
						break;

					case "lineSeparator":
						LineSeparatorFiltersElement lineSeparator = new LineSeparatorFiltersElement();
						lineSeparator.LoadFrom(childElement);
						Add(lineSeparator);
						break;

					case "Group":
						GroupFiltersElement group = new GroupFiltersElement();
						group.LoadFrom(childElement);
						Add(group);
						break;

					case "Columns":
						ColumnsFiltersElement columns = new ColumnsFiltersElement();
						columns.LoadFrom(childElement);
						Add(columns);
						break;

					case "Tabs":
						TabsElement tabs = new TabsElement();
						tabs.LoadFrom(childElement);
						Add(tabs);
						break;

				}
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			if (element.Type != "LineSeparatorFilters")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "LineSeparatorFilters"));
			}

			// Clears the target, so only non-default attributes and the current children end up in
			// it.
			element.Initialize();

			// The serializing marker stays set while attributes and the whole child subtree are
			// written. It is reset at the end.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			SaveAttribute(element, "Id", m_Id, m_IsIdDefault);
			SaveAttribute(element, "label", m_Label, m_IsLabelDefault);
			SaveAttribute(element, "collapsed", m_Collapsed, m_IsCollapsedDefault);
			SaveAttribute(element, "responsiveSizes", m_ResponsiveSizes, m_IsResponsiveSizesDefault);
			SaveAttribute(element, "labelThemeClass", m_LabelThemeClass, m_IsLabelThemeClassDefault);
			SaveAttribute(element, "sectionThemeClass", m_SectionThemeClass, m_IsSectionThemeClassDefault);

			// Writes children in Items order rather than grouped by kind, so the order survives a
			// save and load round trip. Each child saves itself into a new named child element.
			foreach (IGarroTixInstanceElement subElem in m_Items)
			{
				if (subElem is FilterAttributeElement)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("filterAttribute");
					((FilterAttributeElement)subElem).SaveTo(childElement);
				}
				else if (subElem is LineSeparatorFiltersElement)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("lineSeparator");
					((LineSeparatorFiltersElement)subElem).SaveTo(childElement);
				}
				else if (subElem is GroupFiltersElement)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("Group");
					((GroupFiltersElement)subElem).SaveTo(childElement);
				}
				else if (subElem is ColumnsFiltersElement)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("Columns");
					((ColumnsFiltersElement)subElem).SaveTo(childElement);
				}
				else if (subElem is TabsElement)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("Tabs");
					((TabsElement)subElem).SaveTo(childElement);
				}
			}

			InternalPath = element.InternalPath;

			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes a value only when it was set and is non-null. A boxed bool is never null, so for
		/// collapsed only the flag decides.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		/// <summary>
		/// Deep copy: each child is cloned and added through Add, which sets the clone as its
		/// Parent. The setters leave every copied setting marked as set, so a saved clone writes
		/// all non-null values even if the source held defaults.
		/// </summary>
		public LineSeparatorFiltersElement Clone()
		{
			LineSeparatorFiltersElement obj = new LineSeparatorFiltersElement();
			obj.Id = this.Id;
			obj.Label = this.Label;
			obj.Collapsed = this.Collapsed;
			obj.ResponsiveSizes = this.ResponsiveSizes;
			obj.LabelThemeClass = this.LabelThemeClass;
			obj.SectionThemeClass = this.SectionThemeClass;

			foreach (IGarroTixInstanceElement child in this)
				obj.Add(child.Clone());

			return obj;
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Consumes the first path segment, removing it from the caller's list, and hands the rest
		/// to the chosen child. The index counts within that kind only. For example, with Items
		/// [filterAttribute A, Group G, filterAttribute B], a filterAttribute segment with index 1
		/// resolves to B. An index out of range gives null, and an unknown name throws.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string elemName;
			int elemIndex;

			GarroTixInstance.ParseChildPath(path[0], out elemName, out elemIndex);
			path.RemoveAt(0);
			switch (elemName)
			{
				case "filterAttribute":
					if (FilterAttributes != null && elemIndex >= 0 && elemIndex < FilterAttributes.Count)
						return FilterAttributes[elemIndex].GetElement(path);
						break;

				case "lineSeparator":
					if (LineSeparators != null && elemIndex >= 0 && elemIndex < LineSeparators.Count)
						return LineSeparators[elemIndex].GetElement(path);
						break;

				case "Group":
					if (Groups != null && elemIndex >= 0 && elemIndex < Groups.Count)
						return Groups[elemIndex].GetElement(path);
						break;

				case "Columns":
					if (Columns != null && elemIndex >= 0 && elemIndex < Columns.Count)
						return Columns[elemIndex].GetElement(path);
						break;

				case "Tabs":
					if (Tabs != null && elemIndex >= 0 && elemIndex < Tabs.Count)
						return Tabs[elemIndex].GetElement(path);
						break;

				default:
					throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", elemName, base.GetType()));
			}

			return null;
		}

		#endregion

		public override string ToString()
		{
			// Shows the label followed by a space.
			return string.Format(CultureInfo.CurrentCulture, "{0} ", Label);
		}

		#region CommonLayoutPart

		public override string GetLabel()
		{
			return Label;
		}

		public override string GetId()
		{
			return Id;
		}

		public override bool GetCollapsed()
		{
			return Collapsed;
		}

		public override LanviRaResponsiveSizes GetLanviRaResponsiveSizes()
		{
			return ResponsiveSizes;
		}

		/// <summary>
		/// Builds a new collection from Items on each read, typed for shared layout code.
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
