/*
 * Models one group node of a filters layout tree: an ordered, mixed list of children (filter
 * attributes, line separators, nested groups, columns and tabs) and four layout settings that each
 * track whether they were explicitly set. LoadFrom rebuilds the node and its subtree from a
 * pattern instance element. SaveTo writes it back using the same child order and element names.
 * Clone makes a detached deep copy, and GetElement follows a path of child segments down the tree.
 * Every child added to the list gets this group as its Parent through the ItemAdded handler that
 * Initialize subscribes, which is what lets Instance climb to the owning instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GarmeLin.GarroTix
{
    public class GroupFiltersElement : GarmeLin.SELDAZO.Common.CommonElements.CommonGroup, IEnumerable<IGarroTixInstanceElement>, IGarroTixInstanceElement, GarmeLin.SELDAZO.Common.IK2BInstanceElement
	{
		/// <summary>
		/// Stays "&lt;Unknown&gt;" until LoadFrom copies the element's name; Clone does not carry
		/// it over.
		/// </summary>
		protected string m_ElementName;
		private string m_ControlName;
		/// <summary>
		/// Each Is...Default flag pairs with the field above it. It stays true until a setter or
		/// LoadFrom marks the value as set, and SaveTo writes a value only when its flag is false.
		/// </summary>
		private bool m_IsControlNameDefault;
		private string m_Caption;
		private bool m_IsCaptionDefault;
		private GarmeLin.SELDAZO.Common.CommonElements.K2BESResponsiveSizes m_ResponsiveSizes;
		private bool m_IsResponsiveSizesDefault;
		private string m_ThemeClass;
		private bool m_IsThemeClassDefault;
		/// <summary>
		/// Single ordered store of all children of every kind; the typed collections below are
		/// filtered snapshots of it.
		/// </summary>
		private Artech.Common.Collections.BaseCollection<IGarroTixInstanceElement> m_Items;
		private IGarroTixInstanceElement m_Parent;
		private string m_InternalPath;
		public GroupFiltersElement()
		{
			Initialize();
		}
		/// <summary>
		/// Resets every setting to its default and replaces the child list with a new empty one, so
		/// existing children are dropped; Parent and InternalPath are left as they were. LoadFrom
		/// relies on this to start from a clean node.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_ControlName = "";
			m_IsControlNameDefault = true;
			m_Caption = "";
			m_IsCaptionDefault = true;
			m_ResponsiveSizes = null;
			m_IsResponsiveSizesDefault = true;
			m_ThemeClass = "";
			m_IsThemeClassDefault = true;
			m_Items = new Artech.Common.Collections.BaseCollection<IGarroTixInstanceElement>();
			// Subscribing on the freshly created list is what makes every later add set the
			// child's Parent.
			m_Items.ItemAdded +=
			new EventHandler<Artech.Common.Collections.CollectionItemEventArgs<IGarroTixInstanceElement>>(Items_ItemAdded);
		}
		/// <summary>
		/// Climbs the Parent chain to the owning instance; on a detached node (Parent null, as
		/// right after Clone) this dereferences null and throws.
		/// </summary>
		public GarroTixInstance Instance
		{
			get
			{
				return
				this.Parent.Instance;
			}
		}
		/// <summary>
		/// Unlike the public Instance, this interface view uses a null-conditional, so a detached
		/// node yields null instead of throwing.
		/// </summary>
		GarmeLin.SELDAZO.Common.IK2BInstance GarmeLin.SELDAZO.Common.IK2BInstanceElement.Instance
		{
			get
			{
				return
				((GarmeLin.SELDAZO.Common.IK2BInstanceElement)this.Parent)?.Instance;
			}
		}
		/// <summary>
		/// Casts through object, so an instance that is not a TData raises InvalidCastException
		/// rather than returning null.
		/// </summary>
		public TData GetInstance<TData>()
		where TData:class
		{
			return
			((TData)(object)(this.Instance));
		}
		public IGarroTixInstanceElement Parent
		{
			get
			{
				return
				m_Parent;
			}
			// Set by the ItemAdded handler of the group that receives this element.
			internal set
			{
				m_Parent = value;
			}
		}
		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get
			{
				return
				this.Parent;
			}
		}
		GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Parent
		{
			get
			{
				return
				this.Parent;
			}
		}
		GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Clone()
		{
			return
			this.Clone();
		}
		internal string ElementName
		{
			get
			{
				return
				m_ElementName;
			}
		}
		public string ControlName
		{
			get
			{
				return
				m_ControlName;
			}
			// Any assignment, even of the current value, clears the default flag so SaveTo will
			// write it; Caption, ResponsiveSizes and ThemeClass behave the same way.
			set
			{
				m_ControlName =
				value;
				m_IsControlNameDefault =
				false;
			}
		}
		public string Caption
		{
			get
			{
				return
				m_Caption;
			}
			set
			{
				m_Caption =
				value;
				m_IsCaptionDefault =
				false;
			}
		}
		public GarmeLin.SELDAZO.Common.CommonElements.K2BESResponsiveSizes ResponsiveSizes
		{
			get
			{
				return
				m_ResponsiveSizes;
			}
			set
			{
				m_ResponsiveSizes =
				value;
				m_IsResponsiveSizesDefault =
				false;
			}
		}
		public string ThemeClass
		{
			get
			{
				return
				m_ThemeClass;
			}
			set
			{
				m_ThemeClass =
				value;
				m_IsThemeClassDefault =
				false;
			}
		}
		/// <summary>
		/// Builds a new read-only list on every call by filtering m_Items by type, keeping their
		/// relative order; a result taken earlier does not see later adds. The other typed views
		/// below work the same way.
		/// </summary>
		public Artech.Common.Collections.IBaseCollection<FilterAttributeElement> FilterAttributes
		{
			get
			{
				Artech.Common.Collections.IBaseCollection<FilterAttributeElement> returnValue = new Artech.Common.Collections.BaseCollection<FilterAttributeElement>();
				foreach (IGarroTixInstanceElement child in
				m_Items)
				{
					if (child is FilterAttributeElement)
						returnValue.Add((FilterAttributeElement)child);
				}
				return
				returnValue.AsReadOnly();
			}
		}
		public Artech.Common.Collections.IBaseCollection<LineSeparatorFiltersElement> LineSeparators
		{
			get
			{
				Artech.Common.Collections.IBaseCollection<LineSeparatorFiltersElement> returnValue = new Artech.Common.Collections.BaseCollection<LineSeparatorFiltersElement>();
				foreach (IGarroTixInstanceElement child in
				m_Items)
				{
					if (child is LineSeparatorFiltersElement)
						returnValue.Add((LineSeparatorFiltersElement)child);
				}
				return
				returnValue.AsReadOnly();
			}
		}
		/// <summary>
		/// Holds only direct child groups, not the groups nested inside them.
		/// </summary>
		public Artech.Common.Collections.IBaseCollection<GroupFiltersElement> Groups
		{
			get
			{
				Artech.Common.Collections.IBaseCollection<GroupFiltersElement> returnValue = new Artech.Common.Collections.BaseCollection<GroupFiltersElement>();
				foreach (IGarroTixInstanceElement child in
				m_Items)
				{
					if (child is GroupFiltersElement)
						returnValue.Add((GroupFiltersElement)child);
				}
				return
				returnValue.AsReadOnly();
			}
		}
		public Artech.Common.Collections.IBaseCollection<ColumnsFiltersElement> Columns
		{
			get
			{
				Artech.Common.Collections.IBaseCollection<ColumnsFiltersElement> returnValue = new Artech.Common.Collections.BaseCollection<ColumnsFiltersElement>();
				foreach (IGarroTixInstanceElement child in
				m_Items)
				{
					if (child is ColumnsFiltersElement)
						returnValue.Add((ColumnsFiltersElement)child);
				}
				return
				returnValue.AsReadOnly();
			}
		}
		public Artech.Common.Collections.IBaseCollection<TabsFiltersElement> Tabs
		{
			get
			{
				Artech.Common.Collections.IBaseCollection<TabsFiltersElement> returnValue = new Artech.Common.Collections.BaseCollection<TabsFiltersElement>();
				foreach (IGarroTixInstanceElement child in
				m_Items)
				{
					if (child is TabsFiltersElement)
						returnValue.Add((TabsFiltersElement)child);
				}
				return
				returnValue.AsReadOnly();
			}
		}
		/// <summary>
		/// Returns the live list, so adding through it also runs Items_ItemAdded and sets the
		/// child's parent.
		/// </summary>
		public Artech.Common.Collections.IBaseCollection<IGarroTixInstanceElement> Items
		{
			get
			{
				return
				m_Items;
			}
		}
		// Access to Items
		public IEnumerator<IGarroTixInstanceElement> GetEnumerator()
		{
			return
			m_Items.GetEnumerator();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return
			((IEnumerable)m_Items).GetEnumerator();
		}
		// Access to Items by specific child name
		public void Add(IGarroTixInstanceElement item)
		{
			m_Items.Add(item);
		}
		/// <summary>
		/// Adding to m_Items lets the ItemAdded handler set the new child's parent before it is
		/// returned for further setup.
		/// </summary>
		public FilterAttributeElement AddFilterAttribute()
		{
			FilterAttributeElement returnValue = new FilterAttributeElement();
			m_Items.Add(returnValue);
			return
			returnValue;
		}
		public FilterAttributeElement AddFilterAttribute(string name)
		{
			FilterAttributeElement returnValue = new FilterAttributeElement(name);
			m_Items.Add(returnValue);
			return
			returnValue;
		}
		/// <summary>
		/// Returns the first filter attribute, in list order, whose Name equals name.
		/// </summary>
		public FilterAttributeElement FindFilterAttribute(string name)
		{
			return
			FilterAttributes.Find(
			delegate(FilterAttributeElement filterAttributeElement) {
				return
				filterAttributeElement.Name == name;
			});
		}
		private void FilterAttributes_ItemAdded(object sender, Artech.Common.Collections.CollectionItemEventArgs<FilterAttributeElement> e)
		{
			e.Data.Parent = this;
		}
		public LineSeparatorFiltersElement AddLineSeparatorFilters()
		{
			LineSeparatorFiltersElement returnValue = new LineSeparatorFiltersElement();
			m_Items.Add(returnValue);
			return
			returnValue;
		}
		private void LineSeparators_ItemAdded(object sender, Artech.Common.Collections.CollectionItemEventArgs<LineSeparatorFiltersElement> e)
		{
			e.Data.Parent = this;
		}
		public GroupFiltersElement AddGroupFilters()
		{
			GroupFiltersElement returnValue = new GroupFiltersElement();
			m_Items.Add(returnValue);
			return
			returnValue;
		}
		private void Groups_ItemAdded(object sender, Artech.Common.Collections.CollectionItemEventArgs<GroupFiltersElement> e)
		{
			e.Data.Parent = this;
		}
		public ColumnsFiltersElement AddColumnsFilters()
		{
			ColumnsFiltersElement returnValue = new ColumnsFiltersElement();
			m_Items.Add(returnValue);
			return
			returnValue;
		}
		private void Columns_ItemAdded(object sender, Artech.Common.Collections.CollectionItemEventArgs<ColumnsFiltersElement> e)
		{
			e.Data.Parent = this;
		}
		public TabsFiltersElement AddTabsFilters()
		{
			TabsFiltersElement returnValue = new TabsFiltersElement();
			m_Items.Add(returnValue);
			return
			returnValue;
		}
		private void Tabs_ItemAdded(object sender, Artech.Common.Collections.CollectionItemEventArgs<TabsFiltersElement> e)
		{
			e.Data.Parent = this;
		}
		/// <summary>
		/// Runs after each add to m_Items and sets the child's Parent to this group. The type chain
		/// mirrors the five kinds handled by LoadFrom, SaveTo and GetElement, so a new child kind
		/// must be added in all four places. Any other type is rejected with a
		/// PatternInstanceException.
		/// </summary>
		private void Items_ItemAdded(object sender, Artech.Common.Collections.CollectionItemEventArgs<IGarroTixInstanceElement> e)
		{
			if (e.Data is FilterAttributeElement)
				((FilterAttributeElement)e.Data).Parent = this;
			else
				if (e.Data is LineSeparatorFiltersElement)
					((LineSeparatorFiltersElement)e.Data).Parent = this;
			else
				if (e.Data is GroupFiltersElement)
					((GroupFiltersElement)e.Data).Parent = this;
			else
				if (e.Data is ColumnsFiltersElement)
					((ColumnsFiltersElement)e.Data).Parent = this;
			else
				if (e.Data is TabsFiltersElement)
					((TabsFiltersElement)e.Data).Parent = this;
			else
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), this.GetType()));
		}
		public string InternalPath
		{
			get
			{
				return
				m_InternalPath;
			}
			internal set
			{
				m_InternalPath =
				value;
			}
		}
		/// <summary>
		/// Checks the element type, resets through Initialize, then copies each setting together
		/// with its default flag. Children are then created by element name, load their own
		/// subtree, and are added through Add so their Parent is set. Child names other than the
		/// five handled ones are skipped without error.
		/// </summary>
		internal void LoadFrom(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
				throw new System.ArgumentNullException("element");
			if (element.Type != "GroupFilters")
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "GroupFilters"));
			Initialize();
			m_ElementName = element.Name;
			m_ControlName =
			element.Attributes.GetPropertyValue<string>("controlName");
			m_IsControlNameDefault =
			element.Attributes.IsPropertyDefault("controlName");
			m_Caption =
			element.Attributes.GetPropertyValue<string>("caption");
			m_IsCaptionDefault =
			element.Attributes.IsPropertyDefault("caption");
			m_ResponsiveSizes =
			element.Attributes.GetPropertyValue<GarmeLin.SELDAZO.Common.CommonElements.K2BESResponsiveSizes>("responsiveSizes");
			m_IsResponsiveSizesDefault =
			element.Attributes.IsPropertyDefault("responsiveSizes");
			m_ThemeClass =
			element.Attributes.GetPropertyValue<string>("themeClass");
			m_IsThemeClassDefault =
			element.Attributes.IsPropertyDefault("themeClass");
			foreach (Artech.Packages.Patterns.Objects.PatternInstanceElement child in
			element.Children)
			{
				// Children keep the element's order, which later decides the per-kind indexes used
				// by GetElement.
				switch (child.Name)
				{
					case "filterAttribute":
						FilterAttributeElement newFilterAttributes = new FilterAttributeElement();
						newFilterAttributes.LoadFrom(child);
						this.Add(newFilterAttributes);
						break;
					case "lineSeparator":
						LineSeparatorFiltersElement newLineSeparatorFilters = new LineSeparatorFiltersElement();
						newLineSeparatorFilters.LoadFrom(child);
						this.Add(newLineSeparatorFilters);
						break;
					case "Group":
						GroupFiltersElement newGroupFilters = new GroupFiltersElement();
						newGroupFilters.LoadFrom(child);
						this.Add(newGroupFilters);
						break;
					case "Columns":
						ColumnsFiltersElement newColumnsFilters = new ColumnsFiltersElement();
						newColumnsFilters.LoadFrom(child);
						this.Add(newColumnsFilters);
						break;
					case "Tabs":
						TabsFiltersElement newTabsFilters = new TabsFiltersElement();
						newTabsFilters.LoadFrom(child);
						this.Add(newTabsFilters);
						break;
				}
			}
		}
		/// <summary>
		/// Overwrites element with this node: Initialize clears it, and the serializing flag is
		/// raised silently while attributes and children are written, then reset at the end.
		/// </summary>
		internal void SaveTo(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
		{
			if (element == null)
				throw new System.ArgumentNullException("element");
			if (element.Type != "GroupFilters")
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "GroupFilters"));
			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing",
			true);
			// Settings still at default, or null, are left unset, so reloading reports them as
			// default again.
			SaveAttribute(element, "controlName",
			m_ControlName,
			m_IsControlNameDefault);
			SaveAttribute(element, "caption",
			m_Caption,
			m_IsCaptionDefault);
			SaveAttribute(element, "responsiveSizes",
			m_ResponsiveSizes,
			m_IsResponsiveSizesDefault);
			SaveAttribute(element, "themeClass",
			m_ThemeClass,
			m_IsThemeClassDefault);
			// Children are written in m_Items order under the names LoadFrom switches on, so a
			// save followed by a reload keeps the mixed order.
			foreach (IGarroTixInstanceElement child in
			m_Items)
			{
                if (child is FilterAttributeElement)
                {
                    Artech.Packages.Patterns.Objects.PatternInstanceElement newChild = element.Children.AddNewElement("filterAttribute");
                    ((FilterAttributeElement)child).SaveTo(newChild);
                }
                else if (child is LineSeparatorFiltersElement)
                {
                    Artech.Packages.Patterns.Objects.PatternInstanceElement newChild = element.Children.AddNewElement("lineSeparator");
                    ((LineSeparatorFiltersElement)child).SaveTo(newChild);
                }
                else if (child is GroupFiltersElement)
                {
                    Artech.Packages.Patterns.Objects.PatternInstanceElement newChild = element.Children.AddNewElement("Group");
                    ((GroupFiltersElement)child).SaveTo(newChild);
                }
                else if (child is ColumnsFiltersElement)
                {
                    Artech.Packages.Patterns.Objects.PatternInstanceElement newChild = element.Children.AddNewElement("Columns");
                    ((ColumnsFiltersElement)child).SaveTo(newChild);
                }
                else if (child is TabsFiltersElement)
                {
                    Artech.Packages.Patterns.Objects.PatternInstanceElement newChild = element.Children.AddNewElement("Tabs");
                    ((TabsFiltersElement)child).SaveTo(newChild);
                }
            }
			// Read back after writing so this node points at the element it was saved to.
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}
		/// <summary>
		/// Writes only explicitly set, non-null values; for example, a caption set to "" is
		/// written, while one never set is not.
		/// </summary>
		private void SaveAttribute(Artech.Packages.Patterns.Objects.PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault &&
			attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}
		/// <summary>
		/// Copies the four settings through their setters, which marks all of them as explicitly
		/// set even where the source still had defaults, so the clone will save them.
		/// ResponsiveSizes is assigned as is, while each child is cloned and added, which gives it
		/// the clone as Parent. The clone has no Parent or InternalPath of its own.
		/// </summary>
		public GroupFiltersElement Clone()
		{
			GroupFiltersElement clone = new GroupFiltersElement();
			clone.ControlName =
			this.ControlName;
			clone.Caption =
			this.Caption;
			clone.ResponsiveSizes =
			this.ResponsiveSizes;
			clone.ThemeClass =
			this.ThemeClass;
			foreach (IGarroTixInstanceElement child in
			this)
			{
				clone.Add(child.Clone());
			}
			return
			clone;
		}
		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return
			this.Clone();
		}
		/// <summary>
		/// Consumes path from the front: the first segment is parsed into a child kind and index,
		/// removed from the caller's list, and the rest is passed on to the selected child. An
		/// empty path returns this node.
		/// </summary>
		internal object GetElement(System.Collections.Generic.List<string> path)
		{
			if (path.Count ==
				0)
				return
				this;
			string complexNodeName;
			int child;
			GarroTixInstance.ParseChildPath(path[0],
			out complexNodeName,
			out child);
			path.RemoveAt(0);
			// The index counts only children of that kind: with items [filter, group, filter],
			// "filterAttribute" index 1 is the third item. An index out of range gives null, and
			// an unknown kind throws.
			switch (complexNodeName)
			{
				case "filterAttribute":
					return
					(this.FilterAttributes != null &&
					child >= 0 && child <
					this.FilterAttributes.Count?this.FilterAttributes[child].GetElement(path):null);
				case "lineSeparator":
					return
					(this.LineSeparators != null &&
					child >= 0 && child <
					this.LineSeparators.Count?this.LineSeparators[child].GetElement(path):null);
				case "Group":
					return
					(this.Groups != null &&
					child >= 0 && child <
					this.Groups.Count?this.Groups[child].GetElement(path):null);
				case "Columns":
					return
					(this.Columns != null &&
					child >= 0 && child <
					this.Columns.Count?this.Columns[child].GetElement(path):null);
				case "Tabs":
					return
					(this.Tabs != null &&
					child >= 0 && child <
					this.Tabs.Count?this.Tabs[child].GetElement(path):null);
				default:
					throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", complexNodeName, this.GetType()));
			}
		}

		/// <summary>
		/// The display text is the caption alone, so an unset caption shows as empty.
		/// </summary>
		public override string ToString ()
		{
			return string.Format ("{0}", Caption);
		}

		/// <summary>
		/// These overrides hand the settings to the CommonGroup base class without further logic.
		/// </summary>
		public override GarmeLin.SELDAZO.Common.CommonElements.LanviRaResponsiveSizes GetLanviRaResponsiveSizes ()
		{
			return ResponsiveSizes;
		}
		public override string GetControlName ()
		{
			return ControlName;
		}
		public override string GetCaption ()
		{
			return Caption;
		}
		public override string GetThemeClass ()
		{
			return ThemeClass;
		}

		/// <summary>
		/// Builds a new collection on each read by converting Items, so changes made to it do not
		/// reach this group.
		/// </summary>
		public override Artech.Common.Collections.IBaseCollection<GarmeLin.SELDAZO.Common.IK2BInstanceElement> IItems
		{
			get
			{
				return new Artech.Common.Collections.BaseCollection<GarmeLin.SELDAZO.Common.IK2BInstanceElement>(this.Items.ConvertEnumerable<GarmeLin.SELDAZO.Common.IK2BInstanceElement>());
			}
		}
	}
}
