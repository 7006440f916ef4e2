/*
 * Models a group container node in a pattern instance tree that holds an ordered mix of child
 * elements such as attributes, variables, nested groups, columns, tabs, grids, actions and text
 * blocks. Every child lives in one collection, and its ItemAdded handler sets each child's Parent
 * to this group or throws for an unsupported type. The typed getters such as Attributes or Groups
 * filter that collection on each read. LoadFrom and SaveTo map the four properties and the
 * children to and from a PatternInstanceElement of type "Group", using the same child names in
 * both directions. GetElement walks a path of segments down through the children, and the default
 * flags decide which properties SaveTo writes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.ValriRex
{
	/// <summary>
	/// Represents a ValriRex Instance group element.
	/// </summary>
	public class GroupElement
		: CommonGroup, IEnumerable<IValriRexInstanceElement>, IValriRexInstanceElement, IK2BInstanceElement
	{
		// Element state
		protected string m_ElementName;
		/// <summary>
		/// Holds the control name; it starts empty and is read back as-is by GetControlName.
		/// </summary>
		private string m_ControlName;
		/// <summary>
		/// True until the ControlName setter or LoadFrom clears it; SaveTo writes "controlName"
		/// only when this is false and the value is non-null. The caption, responsive sizes and
		/// theme class flags work the same way for their own properties.
		/// </summary>
		private bool m_IsControlNameDefault;
		private string m_Caption;
		private bool m_IsCaptionDefault;
		/// <summary>
		/// Null by default, and SaveAttribute skips null values, so an unset value never reaches
		/// the saved element.
		/// </summary>
		private ValriRexResponsiveSizes m_ResponsiveSizes;
		private bool m_IsResponsiveSizesDefault;
		private string m_ThemeClass;
		private bool m_IsThemeClassDefault;
		/// <summary>
		/// The ordered children of every kind; enumeration, the typed getters, SaveTo and Clone all
		/// follow this order.
		/// </summary>
		private BaseCollection<IValriRexInstanceElement> m_Items;
		/// <summary>
		/// Set by the containing group's Items_ItemAdded when this group is added to it, and null
		/// for a group that has not been added anywhere.
		/// </summary>
		private IValriRexInstanceElement m_Parent; // Calculated at runtime
		/// <summary>
		/// Copied from the pattern element on LoadFrom and after SaveTo.
		/// </summary>
		private string m_InternalPath; // Not serializable

		public GroupElement()
		{
			// Initialize also subscribes the child handler, so a group built here already sets
			// Parent on anything added to it.
			Initialize();
		}

		/// <summary>
		/// Initializes this instance of the <see cref="GroupElement" />
		/// class to its default state.
		/// </summary>
		public void Initialize()
		{
			// The name stays "<Unknown>" unless LoadFrom replaces it; Clone does not copy it.
			m_ElementName = "<Unknown>";
			m_ControlName = "";
			m_IsControlNameDefault = true;
			m_Caption = "";
			m_IsCaptionDefault = true;
			m_ResponsiveSizes = null;
			m_IsResponsiveSizesDefault = true;
			m_ThemeClass = "";
			m_IsThemeClassDefault = true;
			// A fresh collection replaces the old one, so calling Initialize drops all children,
			// and a reference obtained earlier from Items no longer reflects this group.
			m_Items = new BaseCollection<IValriRexInstanceElement>();
			// This subscription is what keeps every child's Parent pointing at this group; without
			// it, added children would keep a null Parent and Instance lookups through them would
			// fail.
			m_Items.ItemAdded += Items_ItemAdded;
		}

		public ValriRexInstance Instance
		{
			// Resolved through the parent chain up to the instance root, so it throws
			// NullReferenceException while this group has no Parent.
			get { return Parent.Instance; }
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			// Unlike Instance, this returns null for a detached group because of the
			// null-conditional access; the cast itself throws InvalidCastException if a non-null
			// Parent does not implement IK2BInstanceElement.
			get { return ((IK2BInstanceElement)Parent)?.Instance; }
		}

		public TData GetInstance<TData>() where TData : class
		{
			// Throws InvalidCastException if TData is not compatible with ValriRexInstance. It
			// returns null when Instance is null.
			return (TData)(object)Instance;
		}

		public IValriRexInstanceElement Parent
		{
			get { return m_Parent; }
			// Only code in this assembly assigns it, in practice through the ItemAdded handler.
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
		/// Forwards to the typed Clone so both interfaces yield the same copy.
		/// </summary>
		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return Clone();
		}
		
		/// <summary>
		/// Gets the name of this element.
		/// </summary>
		/// <value>The name of this element.</value>
		internal string ElementName
		{
			get { return m_ElementName; }
		}

		public string ControlName
		{
			get { return m_ControlName; }
			// Any assignment marks the value as explicit, even one equal to the default: setting
			// ControlName to "" clears the flag, and SaveTo then writes "controlName" as "".
			set {
				m_ControlName = value;
				m_IsControlNameDefault = false;
			}
		}
		
		public string Caption
		{
			get { return m_Caption; }
			set {
				m_Caption = value;
				m_IsCaptionDefault = false;
			}
		}

		public ValriRexResponsiveSizes ResponsiveSizes
		{
			get { return m_ResponsiveSizes; }
			// Assigning null still clears the default flag, but SaveAttribute skips null values,
			// so nothing is written for it.
			set {
				m_ResponsiveSizes = value;
				m_IsResponsiveSizesDefault = false;
			}
		}

		public string ThemeClass
		{
			get { return m_ThemeClass; }
			set {
				m_ThemeClass = value;
				m_IsThemeClassDefault = false;
			}
		}
		
		/// <summary>
		/// Gets the attributes from this section.
		/// </summary>
		/// <returns>
		/// The attributes in this section.
		/// </returns>
		public IBaseCollection<AttributeElement> Attributes
		{
			// Builds a new list on each read by type-testing every child in order. For children
			// [attribute A, group G, attribute B] it returns [A, B]; children added later do not
			// show up in a list already returned.
			get {
				IBaseCollection<AttributeElement> list = new BaseCollection<AttributeElement>();
				foreach (IValriRexInstanceElement child in m_Items)
				{
					if (child is AttributeElement)
						list.Add((AttributeElement) child);
				}
				return list.AsReadOnly();
			}
		}

		/// <summary>
		/// Gets the variables in form sections from this section.
		/// </summary>
		/// <returns>
		/// The variables in this section.
		/// </returns>
		public IBaseCollection<VariableInFormSectionElement> Variables
		{
			// Same filtering as Attributes; the position in this list is the index GetElement uses
			// for a "variable" segment.
			get {
				IBaseCollection<VariableInFormSectionElement> list = new BaseCollection<VariableInFormSectionElement>();
				foreach (IValriRexInstanceElement child in m_Items)
				{
					if (child is VariableInFormSectionElement)
						list.Add((VariableInFormSectionElement) child);
				}
				return list.AsReadOnly();
			}
		}

		/// <summary>
		/// Gets the BC variables from this section.
		/// </summary>
		/// <returns>
		/// The BC variables in this section.
		/// </returns>
		public IBaseCollection<BCVariableElement> BcVariables
		{
			get {
				IBaseCollection<BCVariableElement> list = new BaseCollection<BCVariableElement>();
				foreach (IValriRexInstanceElement child in m_Items)
				{
					if (child is BCVariableElement)
						list.Add((BCVariableElement) child);
				}
				return list.AsReadOnly();
			}
		}

		/// <summary>
		/// Gets the line separators from this section.
		/// </summary>
		/// <returns>
		/// The line separators in this section.
		/// </returns>
		public IBaseCollection<LineSeparatorElement> LineSeparators
		{
			get {
				IBaseCollection<LineSeparatorElement> list = new BaseCollection<LineSeparatorElement>();
				foreach (IValriRexInstanceElement child in m_Items)
				{
					if (child is LineSeparatorElement)
						list.Add((LineSeparatorElement) child);
				}
				return list.AsReadOnly();
			}
		}

		/// <summary>
		/// Gets the groups from this section.
		/// </summary>
		/// <returns>
		/// The groups in this section.
		/// </returns>
		public IBaseCollection<GroupElement> Groups
		{
			// Holds only the direct child groups; groups nested inside them are reached through
			// their own Groups.
			get {
				IBaseCollection<GroupElement> list = new BaseCollection<GroupElement>();
				foreach (IValriRexInstanceElement child in m_Items)
				{
					if (child is GroupElement)
						list.Add((GroupElement) child);
				}
				return list.AsReadOnly();
			}
		}

		/// <summary>
		/// Gets the columns from this section.
		/// </summary>
		/// <returns>
		/// The columns in this section.
		/// </returns>
		public IBaseCollection<ColumnsElement> Columns
		{
			get {
				IBaseCollection<ColumnsElement> list = new BaseCollection<ColumnsElement>();
				foreach (IValriRexInstanceElement child in m_Items)
				{
					if (child is ColumnsElement)
						list.Add((ColumnsElement) child);
				}
				return list.AsReadOnly();
			}
		}

		/// <summary>
		/// Gets the tabs from this section.
		/// </summary>
		/// <returns>
		/// The tabs in this section.
		/// </returns>
		public IBaseCollection<TabsElement> Tabs
		{
			get {
				IBaseCollection<TabsElement> list = new BaseCollection<TabsElement>();
				foreach (IValriRexInstanceElement child in m_Items)
				{
					if (child is TabsElement)
						list.Add((TabsElement) child);
				}
				return list.AsReadOnly();
			}
		}

		/// <summary>
		/// Gets the level grids from this section.
		/// </summary>
		/// <returns>
		/// The level grids in this section.
		/// </returns>
		public IBaseCollection<LevelGridElement> LevelGrids
		{
			get {
				IBaseCollection<LevelGridElement> list = new BaseCollection<LevelGridElement>();
				foreach (IValriRexInstanceElement child in m_Items)
				{
					if (child is LevelGridElement)
						list.Add((LevelGridElement) child);
				}
				return list.AsReadOnly();
			}
		}

		/// <summary>
		/// Gets the free style levels from this section.
		/// </summary>
		/// <returns>
		/// The free style levels in this section.
		/// </returns>
		public IBaseCollection<LevelFreeStyleElement> LevelFreeStyles
		{
			get {
				IBaseCollection<LevelFreeStyleElement> list = new BaseCollection<LevelFreeStyleElement>();
				foreach (IValriRexInstanceElement child in m_Items)
				{
					if (child is LevelFreeStyleElement)
						list.Add((LevelFreeStyleElement) child);
				}
				return list.AsReadOnly();
			}
		}

		/// <summary>
		/// Gets the web components from this section.
		/// </summary>
		/// <returns>
		/// The web components in this section.
		/// </returns>
		public IBaseCollection<TrnWebComponentElement> WebComponents
		{
			get {
				IBaseCollection<TrnWebComponentElement> list = new BaseCollection<TrnWebComponentElement>();
				foreach (IValriRexInstanceElement child in m_Items)
				{
					if (child is TrnWebComponentElement)
						list.Add((TrnWebComponentElement) child);
				}
				return list.AsReadOnly();
			}
		}

		/// <summary>
		/// Gets the actions from this section.
		/// </summary>
		/// <returns>
		/// The actions in this section.
		/// </returns>
		public IBaseCollection<TrnFormActionElement> Actions
		{
			get {
				IBaseCollection<TrnFormActionElement> list = new BaseCollection<TrnFormActionElement>();
				foreach (IValriRexInstanceElement child in m_Items)
				{
					if (child is TrnFormActionElement)
						list.Add((TrnFormActionElement) child);
				}
				return list.AsReadOnly();
			}
		}

		/// <summary>
		/// Gets the textblocks from this section.
		/// </summary>
		/// <returns>
		/// The textblocks in this section.
		/// </returns>
		public IBaseCollection<TextblockElement> Textblocks
		{
			get {
				IBaseCollection<TextblockElement> list = new BaseCollection<TextblockElement>();
				foreach (IValriRexInstanceElement child in m_Items)
				{
					if (child is TextblockElement)
						list.Add((TextblockElement) child);
				}
				return list.AsReadOnly();
			}
		}

		/// <summary>
		/// Gets the user regions from this section.
		/// </summary>
		/// <returns>
		/// The user regions in this section.
		/// </returns>
		public IBaseCollection<UserRegionElement> UserRegions
		{
			get {
				IBaseCollection<UserRegionElement> list = new BaseCollection<UserRegionElement>();
				foreach (IValriRexInstanceElement child in m_Items)
				{
					if (child is UserRegionElement)
						list.Add((UserRegionElement) child);
				}
				return list.AsReadOnly();
			}
		}

		/// <summary>
		/// The live collection: adding through it runs the same ItemAdded handler as Add, so Parent
		/// is set and unsupported types are rejected.
		/// </summary>
		public IBaseCollection<IValriRexInstanceElement> Items
		{
			get { return m_Items; }
		}

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>
		/// An enumerator that can be used to iterate through the collection.
		/// </returns>
		public IEnumerator<IValriRexInstanceElement> GetEnumerator()
		{
			// Enumerates children in insertion order, which Clone relies on to keep the copy's
			// order.
			return m_Items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		/// <summary>
		/// Adds an element to this section.
		/// </summary>
		/// <param name="item">The element.</param>
		public void Add(IValriRexInstanceElement item)
		{
			// The collection's ItemAdded event sets the new child's Parent to this group, or
			// throws PatternInstanceException for a type the handler does not accept.
			m_Items.Add(item);
		}

		/// <summary>
		/// Returns the new element with its Parent already set, so the caller can configure it in
		/// place.
		/// </summary>
		public AttributeElement AddAttribute()
		{
			AttributeElement attribute = new AttributeElement();
			m_Items.Add(attribute);
			return attribute;
		}
		
		public AttributeElement AddAttribute(Attribute attribute)
		{
			AttributeElement attributeElement = new AttributeElement(attribute);
			m_Items.Add(attributeElement);
			return attributeElement;
		}

		public AttributeElement FindAttribute(Attribute attribute)
		{
			// Filters the attribute children, then returns the first one whose Attribute compares
			// equal with == to the argument.
			return Attributes.Find(delegate(AttributeElement attributeElement) { return attributeElement.Attribute == attribute; });
		}
		
		private void Attributes_ItemAdded(object sender, CollectionItemEventArgs<AttributeElement> e)
		{
			e.Data.Parent = this;
		}

		public VariableInFormSectionElement AddVariableInFormSection()
		{
			VariableInFormSectionElement variable = new VariableInFormSectionElement();
			m_Items.Add(variable);
			return variable;
		}

		public VariableInFormSectionElement AddVariableInFormSection(string name)
		{
			VariableInFormSectionElement variable = new VariableInFormSectionElement(name);
			m_Items.Add(variable);
			return variable;
		}

		public VariableInFormSectionElement FindVariableInFormSection(string name)
		{
			// Matches Name with string ==, which is ordinal and case-sensitive; with duplicate
			// names the first variable in child order wins.
			return Variables.Find(delegate(VariableInFormSectionElement variableInFormSectionElement) { return variableInFormSectionElement.Name == name; });
		}
		
		private void Variables_ItemAdded(object sender, CollectionItemEventArgs<VariableInFormSectionElement> e)
		{
			e.Data.Parent = this;
		}

		public BCVariableElement AddBCVariable()
		{
			BCVariableElement bcVariable = new BCVariableElement();
			m_Items.Add(bcVariable);
			return bcVariable;
		}

		public BCVariableElement AddBCVariable(string name)
		{
			BCVariableElement bcVariable = new BCVariableElement(name);
			m_Items.Add(bcVariable);
			return bcVariable;
		}

		public BCVariableElement FindBCVariable(string name)
		{
			return BcVariables.Find(delegate(BCVariableElement bCVariableElement) { return bCVariableElement.Name == name; });
		}
		
		private void BcVariables_ItemAdded(object sender, CollectionItemEventArgs<BCVariableElement> e)
		{
			e.Data.Parent = this;
		}

		public LineSeparatorElement AddLineSeparator()
		{
			LineSeparatorElement lineSeparator = new LineSeparatorElement();
			m_Items.Add(lineSeparator);
			return lineSeparator;
		}
		
		private void LineSeparators_ItemAdded(object sender, CollectionItemEventArgs<LineSeparatorElement> e)
		{
			e.Data.Parent = this;
		}

		public GroupElement AddGroup()
		{
			// The nested group gets its own empty collection and handler from its constructor, so
			// groups can nest to any depth.
			GroupElement group = new GroupElement();
			m_Items.Add(group);
			return group;
		}
		
		private void Groups_ItemAdded(object sender, CollectionItemEventArgs<GroupElement> e)
		{
			e.Data.Parent = this;
		}

		public ColumnsElement AddColumns()
		{
			ColumnsElement columns = new ColumnsElement();
			m_Items.Add(columns);
			return columns;
		}
		
		private void Columns_ItemAdded(object sender, CollectionItemEventArgs<ColumnsElement> e)
		{
			e.Data.Parent = this;
		}

		public TabsElement AddTabs()
		{
			TabsElement tabs = new TabsElement();
			m_Items.Add(tabs);
			return tabs;
		}
		
		private void Tabs_ItemAdded(object sender, CollectionItemEventArgs<TabsElement> e)
		{
			e.Data.Parent = this;
		}

		public LevelGridElement AddLevelGrid()
		{
			LevelGridElement levelGrid = new LevelGridElement();
			m_Items.Add(levelGrid);
			return levelGrid;
		}
		
		private void LevelGrids_ItemAdded(object sender, CollectionItemEventArgs<LevelGridElement> e)
		{
			e.Data.Parent = this;
		}

		public LevelFreeStyleElement AddLevelFreeStyle()
		{
			LevelFreeStyleElement levelFreeStyle = new LevelFreeStyleElement();
			m_Items.Add(levelFreeStyle);
			return levelFreeStyle;
		}
		
		private void LevelFreeStyles_ItemAdded(object sender, CollectionItemEventArgs<LevelFreeStyleElement> e)
		{
			e.Data.Parent = this;
		}

		public TrnWebComponentElement AddTrnWebComponent()
		{
			TrnWebComponentElement webComponent = new TrnWebComponentElement();
			m_Items.Add(webComponent);
			return webComponent;
		}
		
		private void WebComponents_ItemAdded(object sender, CollectionItemEventArgs<TrnWebComponentElement> e)
		{
			e.Data.Parent = this;
		}

		public TrnFormActionElement AddTrnFormAction()
		{
			TrnFormActionElement action = new TrnFormActionElement();
			m_Items.Add(action);
			return action;
		}

		public TrnFormActionElement AddTrnFormAction(string name)
		{
			TrnFormActionElement action = new TrnFormActionElement(name);
			m_Items.Add(action);
			return action;
		}

		public TrnFormActionElement FindTrnFormAction(string name)
		{
			return Actions.Find(delegate(TrnFormActionElement trnFormActionElement) { return trnFormActionElement.Name == name; });
		}
		
		private void Actions_ItemAdded(object sender, CollectionItemEventArgs<TrnFormActionElement> e)
		{
			e.Data.Parent = this;
		}

		public TextblockElement AddTextblock()
		{
			TextblockElement textblock = new TextblockElement();
			m_Items.Add(textblock);
			return textblock;
		}

		public TextblockElement AddTextblock(string name)
		{
			TextblockElement textblock = new TextblockElement(name);
			m_Items.Add(textblock);
			return textblock;
		}

		public TextblockElement FindTextblock(string name)
		{
			return Textblocks.Find(delegate(TextblockElement textblockElement) { return textblockElement.Name == name; });
		}
		
		private void Textblocks_ItemAdded(object sender, CollectionItemEventArgs<TextblockElement> e)
		{
			e.Data.Parent = this;
		}

		public UserRegionElement AddUserRegion()
		{
			UserRegionElement userRegion = new UserRegionElement();
			m_Items.Add(userRegion);
			return userRegion;
		}
		
		private void UserRegions_ItemAdded(object sender, CollectionItemEventArgs<UserRegionElement> e)
		{
			e.Data.Parent = this;
		}

		/// <summary>
		/// Handles every addition to m_Items by testing the child against each accepted type in
		/// turn and setting its Parent to this group. Anything else, including a null-free object
		/// of another element type, leads to a PatternInstanceException that names both types.
		/// </summary>
		private void Items_ItemAdded(object sender, CollectionItemEventArgs<IValriRexInstanceElement> e)
		{
			if (e.Data is AttributeElement)
				((AttributeElement) e.Data).Parent = this;
			else if (e.Data is VariableInFormSectionElement)
				((VariableInFormSectionElement) e.Data).Parent = this;
			else if (e.Data is BCVariableElement)
				((BCVariableElement) e.Data).Parent = this;
			else if (e.Data is LineSeparatorElement)
				((LineSeparatorElement) e.Data).Parent = this;
			else if (e.Data is GroupElement)
				((GroupElement) e.Data).Parent = this;
			else if (e.Data is ColumnsElement)
				((ColumnsElement) e.Data).Parent = this;
			else if (e.Data is TabsElement)
				((TabsElement) e.Data).Parent = this;
			else if (e.Data is LevelGridElement)
				((LevelGridElement) e.Data).Parent = this;
			else if (e.Data is LevelFreeStyleElement)
				((LevelFreeStyleElement) e.Data).Parent = this;
			else if (e.Data is TrnWebComponentElement)
				((TrnWebComponentElement) e.Data).Parent = this;
			else if (e.Data is TrnFormActionElement)
				((TrnFormActionElement) e.Data).Parent = this;
			else if (e.Data is TextblockElement)
				((TextblockElement) e.Data).Parent = this;
			else if (e.Data is UserRegionElement)
				((UserRegionElement) e.Data).Parent = this;
			else
				throw new PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), this.GetType()));
		}

		/// <summary>
		/// Holds the element's path inside the pattern instance as last read from or written to a
		/// PatternInstanceElement.
		/// </summary>
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		/// <summary>
		/// Reads this group from a pattern element: it checks the element type, resets to defaults,
		/// reads the four properties with their default flags, then loads each recognised child and
		/// adds it in document order.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");
			// Only elements of type "Group" are accepted, which matches the name SaveTo uses for
			// nested groups.
			if (element.Type != "Group")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Group"));
			// Resetting first means loading into a group that already has content replaces it
			// instead of appending to it.
			Initialize();
			m_ElementName = element.Name;
			// Each value and its default flag are read together, so a property left at its default
			// in the source stays marked default and is not written on the next SaveTo.
			m_ControlName = element.Attributes.GetPropertyValue<string>("controlName");
			m_IsControlNameDefault = element.Attributes.IsPropertyDefault("controlName");
			m_Caption = element.Attributes.GetPropertyValue<string>("caption");
			m_IsCaptionDefault = element.Attributes.IsPropertyDefault("caption");
			m_ResponsiveSizes = element.Attributes.GetPropertyValue<ValriRexResponsiveSizes>("responsiveSizes");
			m_IsResponsiveSizesDefault = element.Attributes.IsPropertyDefault("responsiveSizes");
			m_ThemeClass = element.Attributes.GetPropertyValue<string>("themeClass");
			m_IsThemeClassDefault = element.Attributes.IsPropertyDefault("themeClass");

			// Children are matched by exact, case-sensitive name; a child whose name matches no
			// case is ignored and lost on the next SaveTo.
			foreach (PatternInstanceElement child in element.Children)
			{
				string elementName = child.Name;
				switch (elementName)
				{
					// Each child loads its own subtree before it is added here, and the Add then
					// sets its Parent through the ItemAdded handler.
					case "attribute":
						AttributeElement newAttributeElement = new AttributeElement();
						newAttributeElement.LoadFrom(child);
						Add(newAttributeElement);
						break;
					case "variable":
						VariableInFormSectionElement newVariableElement = new VariableInFormSectionElement();
						newVariableElement.LoadFrom(child);
						Add(newVariableElement);
						break;
					case "bcVariable":
						BCVariableElement newBCVariableElement = new BCVariableElement();
						newBCVariableElement.LoadFrom(child);
						Add(newBCVariableElement);
						break;
					case "lineSeparator":
						LineSeparatorElement newLineSeparatorElement = new LineSeparatorElement();
						newLineSeparatorElement.LoadFrom(child);
						Add(newLineSeparatorElement);
						break;
					// "Group", "Columns" and "Tabs" are capitalised while the other names are not;
					// the same strings appear in SaveTo and GetElement, so all three must change
					// together.
					case "Group":
						GroupElement newGroupElement = new GroupElement();
						newGroupElement.LoadFrom(child);
						Add(newGroupElement);
						break;
					case "Columns":
						ColumnsElement newColumnsElement = new ColumnsElement();
						newColumnsElement.LoadFrom(child);
						Add(newColumnsElement);
						break;
					case "Tabs":
						TabsElement newTabsElement = new TabsElement();
						newTabsElement.LoadFrom(child);
						Add(newTabsElement);
						break;
					case "levelGrid":
						LevelGridElement newLevelGridElement = new LevelGridElement();
						newLevelGridElement.LoadFrom(child);
						Add(newLevelGridElement);
						break;
					case "levelFreeStyle":
						LevelFreeStyleElement newLevelFreeStyleElement = new LevelFreeStyleElement();
						newLevelFreeStyleElement.LoadFrom(child);
						Add(newLevelFreeStyleElement);
						break;
					case "webComponent":
						TrnWebComponentElement newWebComponentElement = new TrnWebComponentElement();
						newWebComponentElement.LoadFrom(child);
						Add(newWebComponentElement);
						break;
					case "action":
						TrnFormActionElement newActionElement = new TrnFormActionElement();
						newActionElement.LoadFrom(child);
						Add(newActionElement);
						break;
					case "textblock":
						TextblockElement newTextblockElement = new TextblockElement();
						newTextblockElement.LoadFrom(child);
						Add(newTextblockElement);
						break;
					case "userRegion":
						UserRegionElement newUserRegionElement = new UserRegionElement();
						newUserRegionElement.LoadFrom(child);
						Add(newUserRegionElement);
						break;
				}
			}
		}

		/// <summary>
		/// Writes this group into a pattern element of type "Group": it resets the element, writes
		/// the explicit properties, then creates one named child element per item in child order
		/// and saves that item into it.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Group")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Group"));

			element.Initialize();
			// The serializing flag is set silently for the duration of the writes and reset
			// silently at the end of this method.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			// Only properties whose default flag is false and whose value is non-null are written,
			// and each is set silently.
			SaveAttribute(element, "controlName", m_ControlName, m_IsControlNameDefault);
			SaveAttribute(element, "caption", m_Caption, m_IsCaptionDefault);
			SaveAttribute(element, "responsiveSizes", m_ResponsiveSizes, m_IsResponsiveSizesDefault);
			SaveAttribute(element, "themeClass", m_ThemeClass, m_IsThemeClassDefault);

			// The child names here mirror the cases in LoadFrom, so a save followed by a load
			// rebuilds the same children in the same order.
			foreach (IValriRexInstanceElement item in m_Items)
			{
				if (item is AttributeElement)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("attribute");
					((AttributeElement) item).SaveTo(childElement);
				}
				else if (item is VariableInFormSectionElement)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("variable");
					((VariableInFormSectionElement) item).SaveTo(childElement);
				}
				else if (item is BCVariableElement)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("bcVariable");
					((BCVariableElement) item).SaveTo(childElement);
				}
				else if (item is LineSeparatorElement)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("lineSeparator");
					((LineSeparatorElement) item).SaveTo(childElement);
				}
				else if (item is GroupElement)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("Group");
					((GroupElement) item).SaveTo(childElement);
				}
				else if (item is ColumnsElement)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("Columns");
					((ColumnsElement) item).SaveTo(childElement);
				}
				else if (item is TabsElement)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("Tabs");
					((TabsElement) item).SaveTo(childElement);
				}
				else if (item is LevelGridElement)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("levelGrid");
					((LevelGridElement) item).SaveTo(childElement);
				}
				else if (item is LevelFreeStyleElement)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("levelFreeStyle");
					((LevelFreeStyleElement) item).SaveTo(childElement);
				}
				else if (item is TrnWebComponentElement)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("webComponent");
					((TrnWebComponentElement) item).SaveTo(childElement);
				}
				else if (item is TrnFormActionElement)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("action");
					((TrnFormActionElement) item).SaveTo(childElement);
				}
				else if (item is TextblockElement)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("textblock");
					((TextblockElement) item).SaveTo(childElement);
				}
				else if (item is UserRegionElement)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("userRegion");
					((UserRegionElement) item).SaveTo(childElement);
				}
			}

			// Taken from the target element after the children are saved, so this group's path
			// follows the element it was last saved to.
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes the value only when it was set explicitly and is non-null. For example, with
		/// Caption never assigned the flag stays true and no "caption" entry is written; with
		/// Caption set to "Main" the entry "caption" = "Main" is written.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		/// <summary>
		/// Copies the four properties and recursively clones each child in order; ElementName,
		/// InternalPath and Parent are not copied, so the copy starts detached with name
		/// "&lt;Unknown&gt;".
		/// </summary>
		public GroupElement Clone()
		{
			GroupElement element = new GroupElement();
			// Copying through the setters marks all four properties as explicit on the copy, so
			// its SaveTo writes every non-null one even where the source still had it at its
			// default.
			element.ControlName = ControlName;
			element.Caption = Caption;
			element.ResponsiveSizes = ResponsiveSizes;
			element.ThemeClass = ThemeClass;
			foreach (var item in this)
			{
				// Adding through Add sets each cloned child's Parent to the new group instead of
				// this one.
				element.Add(item.Clone());
			}
			return element;
		}
		
		IValriRexInstanceElement IValriRexInstanceElement.Clone()
		{
			return Clone();
		}
		
		/// <summary> 
		/// Gets the specified element from the current element. </summary>
		/// <param name="path"> The path of the element to get.
		/// </param> <returns>
		/// The element. If the specified element does not exist then <code>null</code> is returned.
		/// </returns>
		internal object GetElement(List<string> path)
		{
			// An empty path means the caller is pointing at this group itself.
			if (path.Count == 0)
				return this;

			string nodeName;
			int nodeIndex;
			// Splits the first segment into a child name and an index, then removes that segment,
			// so the caller's list shrinks as the walk descends and the rest is passed on to the
			// chosen child.
			ValriRexInstance.ParseChildPath(path[0], out nodeName, out nodeIndex);
			path.RemoveAt(0);

			switch (nodeName)
			{
				// The index counts only children of the named kind, not all children. For items
				// [attribute A, group G, attribute B], the segment "attribute" with index 1
				// selects B, while an index of 2 or a negative index returns null.
				case "attribute":
					if (Attributes != null && nodeIndex >= 0 && nodeIndex < Attributes.Count)
						return ((IList<AttributeElement>) Attributes)[nodeIndex].GetElement(path); 
					else
						return null;
				case "variable":
					if (Variables != null && nodeIndex >= 0 && nodeIndex < Variables.Count)
						return ((IList<VariableInFormSectionElement>) Variables)[nodeIndex].GetElement(path); 
					else
						return null;
				case "bcVariable":
					if (BcVariables != null && nodeIndex >= 0 && nodeIndex < BcVariables.Count)
						return ((IList<BCVariableElement>) BcVariables)[nodeIndex].GetElement(path); 
					else
						return null;
				case "lineSeparator":
					if (LineSeparators != null && nodeIndex >= 0 && nodeIndex < LineSeparators.Count)
						return ((IList<LineSeparatorElement>) LineSeparators)[nodeIndex].GetElement(path); 
					else
						return null;
				case "Group":
					if (Groups != null && nodeIndex >= 0 && nodeIndex < Groups.Count)
						return ((IList<GroupElement>) Groups)[nodeIndex].GetElement(path); 
					else
						return null;
				case "Columns":
					if (Columns != null && nodeIndex >= 0 && nodeIndex < Columns.Count)
						return ((IList<ColumnsElement>) Columns)[nodeIndex].GetElement(path); 
					else
						return null;
				case "Tabs":
					if (Tabs != null && nodeIndex >= 0 && nodeIndex < Tabs.Count)
						return ((IList<TabsElement>) Tabs)[nodeIndex].GetElement(path); 
					else
						return null;
				case "levelGrid":
					if (LevelGrids != null && nodeIndex >= 0 && nodeIndex < LevelGrids.Count)
						return ((IList<LevelGridElement>) LevelGrids)[nodeIndex].GetElement(path); 
					else
						return null;
				case "levelFreeStyle":
					if (LevelFreeStyles != null && nodeIndex >= 0 && nodeIndex < LevelFreeStyles.Count)
						return ((IList<LevelFreeStyleElement>) LevelFreeStyles)[nodeIndex].GetElement(path); 
					else
						return null;
				case "webComponent":
					if (WebComponents != null && nodeIndex >= 0 && nodeIndex < WebComponents.Count)
						return ((IList<TrnWebComponentElement>) WebComponents)[nodeIndex].GetElement(path); 
					else
						return null;
				case "action":
					if (Actions != null && nodeIndex >= 0 && nodeIndex < Actions.Count)
						return ((IList<TrnFormActionElement>) Actions)[nodeIndex].GetElement(path); 
					else
						return null;
				case "textblock":
					if (Textblocks != null && nodeIndex >= 0 && nodeIndex < Textblocks.Count)
						return ((IList<TextblockElement>) Textblocks)[nodeIndex].GetElement(path); 
					else
						return null;
				case "userRegion":
					if (UserRegions != null && nodeIndex >= 0 && nodeIndex < UserRegions.Count)
						return ((IList<UserRegionElement>) UserRegions)[nodeIndex].GetElement(path); 
					else
						return null;
				// An unrecognised child name throws, while a known name with an out-of-range index
				// returns null.
				default:
					throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", nodeName, this.GetType()));
			}
		}

		public override string ToString()
		{
			// Returns the caption, which is an empty string for a group whose caption was never
			// set.
			return string.Format(System.Globalization.CultureInfo.CurrentCulture,"{0}", this.Caption);
		}

		/// <summary>
		/// These overrides expose this group's four properties to the CommonGroup base type,
		/// returning the same values as the matching public properties.
		/// </summary>
		public override LanviRaResponsiveSizes GetLanviRaResponsiveSizes()
		{ return this.ResponsiveSizes; }

		public override string GetControlName()
		{ return this.ControlName; }

		public override string GetCaption()
		{ return this.Caption; }

		public override string GetThemeClass()
		{ return this.ThemeClass; }

		/// <summary>
		/// Builds a new collection from the current children on each read, so later changes to the
		/// group do not show up in a result already returned.
		/// </summary>
		public override IBaseCollection<IK2BInstanceElement> IItems
		{ get { return new BaseCollection<IK2BInstanceElement>(this.Items.ConvertEnumerable<IK2BInstanceElement>()); } }
	}
}
