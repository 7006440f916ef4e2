/*
 * Models one line-separator node of a pattern instance tree as an editable object with scalar
 * settings and an ordered list of typed child elements. LoadFrom fills it from a
 * PatternInstanceElement and SaveTo writes it back. Both map child kinds to the same element
 * names, so a save followed by a load keeps the children and their order. Every child goes through
 * the single m_Items collection, whose ItemAdded handler sets the child's Parent or rejects the
 * type. The typed views and GetElement path lookup are all derived from that one list by filtering
 * it by type.
 */
using System;
using System.Collections.Generic;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Properties;
using System.Linq;
using System.Globalization;
using Artech.Common.Collections;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.ValriRex
{
	/// <summary>
	/// Exposes one tree node under three interfaces (ValriRex, K2B and plain enumeration) and
	/// serves the CommonLineSeparator base through the Get* overrides near the end.
	/// </summary>
	public class LineSeparatorElement : CommonLineSeparator, IEnumerable<IValriRexInstanceElement>, System.Collections.IEnumerable, IValriRexInstanceElement, IK2BInstanceElement
	{
		/// <summary>
		/// Holds the name this node had among its parent's children, copied in LoadFrom. It is not
		/// written back by SaveTo, because the parent chooses the child name when it saves.
		/// </summary>
		protected string m_ElementName = "<Unknown>";
		private string m_Id = "";
		/// <summary>
		/// Each setting pairs a value with an Is...Default flag. The public setters clear the flag,
		/// and SaveAttribute writes only values whose flag is false. A value explicitly set to its
		/// default is therefore still saved.
		/// </summary>
		private bool m_IsIdDefault = true;
		private string m_Label = "";
		private bool m_IsLabelDefault = true;
		private bool m_Collapsed = false;
		private bool m_IsCollapsedDefault = true;
		private ValriRexResponsiveSizes m_ResponsiveSizes = null;
		private bool m_IsResponsiveSizesDefault = true;
		private string m_LabelThemeClass = "<default>";
		private bool m_IsLabelThemeClassDefault = true;
		private string m_SectionThemeClass = "<default>";
		private bool m_IsSectionThemeClassDefault = true;
		/// <summary>
		/// The one store of children for every kind. The typed properties, Find methods, SaveTo and
		/// GetElement all read from it, so its order is the document order.
		/// </summary>
		private BaseCollection<IValriRexInstanceElement> m_Items;
		/// <summary>
		/// Stays null until an owner adds this node to its Items. Instance and the K2B Parent
		/// depend on it.
		/// </summary>
		private IValriRexInstanceElement m_Parent = null;
	
		/// <summary>
		/// Goes through Initialize so that a new object and a reloaded one start from the same
		/// state.
		/// </summary>
		public LineSeparatorElement()
		{
			Initialize();
		}
		/// <summary>
		/// Resets every setting to its default and flags it as default. It also replaces m_Items
		/// with a fresh empty collection, so any children held before are dropped rather than
		/// cleared in place.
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
			m_Items = new BaseCollection<IValriRexInstanceElement>();
			// The subscription must be renewed here because the collection is new on each call.
			// Without it, added children would get no Parent and unknown types would not be
			// rejected.
			m_Items.ItemAdded += new EventHandler<CollectionItemEventArgs<IValriRexInstanceElement>>(Items_ItemAdded);
		}
		/// <summary>
		/// Walks up the Parent chain until some ancestor answers. A detached node has a null
		/// Parent, so this throws a NullReferenceException.
		/// </summary>
		public ValriRexInstance Instance { get { return Parent.Instance; } }
		/// <summary>
		/// Unlike the public Instance, the null-conditional makes a detached node return null here
		/// instead of throwing.
		/// </summary>
		IK2BInstance IK2BInstanceElement.Instance { get { return ((IK2BInstanceElement) Parent)?.Instance; } }
		/// <summary>
		/// The double cast compiles for any TData, but it fails at run time unless TData is
		/// ValriRexInstance or a type it converts to by reference.
		/// </summary>
		public TData GetInstance<TData>() where TData : class { return (TData)(object)Instance; }
		/// <summary>
		/// The setter is internal so that only the owning collection's handler, or code in this
		/// assembly, can re-parent a node.
		/// </summary>
		public IValriRexInstanceElement Parent { get => m_Parent; internal set => m_Parent = value; }
		IValriRexInstanceElement IValriRexInstanceElement.Parent => Parent;
		IK2BInstanceElement IK2BInstanceElement.Parent => Parent;
		IK2BInstanceElement IK2BInstanceElement.Clone() => Clone();
		/// <summary>
		/// Internal only; it is read back after LoadFrom, for example "lineSeparator" when this
		/// node was nested in another separator.
		/// </summary>
		internal string ElementName { get { return m_ElementName; } }
		/// <summary>
		/// The setters below all follow one rule: assigning a value, even the same one, marks the
		/// property as explicitly set for SaveTo.
		/// </summary>
		public string Id
		{ 
			get { return m_Id; }
			set { m_Id = value; m_IsIdDefault = false; }
		}
		public string Label
		{ 
			get { return m_Label; }
			set { m_Label = value; m_IsLabelDefault = false; }
		}
		public bool Collapsed
		{ 
			get { return m_Collapsed; }
			set { m_Collapsed = value; m_IsCollapsedDefault = false; }
		}
		public ValriRexResponsiveSizes ResponsiveSizes
		{ 
			get { return m_ResponsiveSizes; }
			set { m_ResponsiveSizes = value; m_IsResponsiveSizesDefault = false; }
		}
		public string LabelThemeClass
		{ 
			get { return m_LabelThemeClass; }
			set { m_LabelThemeClass = value; m_IsLabelThemeClassDefault = false; }
		}
		public string SectionThemeClass
		{ 
			get { return m_SectionThemeClass; }
			set { m_SectionThemeClass = value; m_IsSectionThemeClassDefault = false; }
		}

		/// <summary>
		/// Builds a new read-only collection on every read by filtering m_Items. It keeps the
		/// relative order of attribute children, and later additions are not seen by a copy taken
		/// earlier. The typed properties that follow work the same way for their own child types.
		/// </summary>
		public IBaseCollection<AttributeElement> Attributes
		{
			get
			{
				IBaseCollection<AttributeElement> returnItems = new BaseCollection<AttributeElement>();
				foreach(IValriRexInstanceElement item in m_Items)
					if (item is AttributeElement)
						returnItems.Add((AttributeElement)item);
				return returnItems.AsReadOnly();
			}
		}

		public IBaseCollection<VariableInFormSectionElement> Variables
		{
			get
			{
				IBaseCollection<VariableInFormSectionElement> returnItems = new BaseCollection<VariableInFormSectionElement>();
				foreach(IValriRexInstanceElement item in m_Items)
					if (item is VariableInFormSectionElement)
						returnItems.Add((VariableInFormSectionElement)item);
				return returnItems.AsReadOnly();
			}
		}

		public IBaseCollection<BCVariableElement> BcVariables
		{
			get
			{
				IBaseCollection<BCVariableElement> returnItems = new BaseCollection<BCVariableElement>();
				foreach(IValriRexInstanceElement item in m_Items)
					if (item is BCVariableElement)
						returnItems.Add((BCVariableElement)item);
				return returnItems.AsReadOnly();
			}
		}

		/// <summary>
		/// Nested separators appear here. A LineSeparatorElement child never shows up in any other
		/// typed view, because each view tests for its own type only.
		/// </summary>
		public IBaseCollection<LineSeparatorElement> LineSeparators
		{
			get
			{
				IBaseCollection<LineSeparatorElement> returnItems = new BaseCollection<LineSeparatorElement>();
				foreach(IValriRexInstanceElement item in m_Items)
					if (item is LineSeparatorElement)
						returnItems.Add((LineSeparatorElement)item);
				return returnItems.AsReadOnly();
			}
		}

		public IBaseCollection<GroupElement> Groups
		{
			get
			{
				IBaseCollection<GroupElement> returnItems = new BaseCollection<GroupElement>();
				foreach(IValriRexInstanceElement item in m_Items)
					if (item is GroupElement)
						returnItems.Add((GroupElement)item);
				return returnItems.AsReadOnly();
			}
		}

		public IBaseCollection<ColumnsElement> Columns
		{
			get
			{
				IBaseCollection<ColumnsElement> returnItems = new BaseCollection<ColumnsElement>();
				foreach(IValriRexInstanceElement item in m_Items)
					if (item is ColumnsElement)
						returnItems.Add((ColumnsElement)item);
				return returnItems.AsReadOnly();
			}
		}

		public IBaseCollection<TabsElement> Tabs
		{
			get
			{
				IBaseCollection<TabsElement> returnItems = new BaseCollection<TabsElement>();
				foreach(IValriRexInstanceElement item in m_Items)
					if (item is TabsElement)
						returnItems.Add((TabsElement)item);
				return returnItems.AsReadOnly();
			}
		}

		/// <summary>
		/// Index positions here count only level-grid children. With Items = [attribute, levelGrid,
		/// textblock, levelGrid], LevelGrids[1] is Items[3].
		/// </summary>
		public IBaseCollection<LevelGridElement> LevelGrids
		{
			get
			{
				IBaseCollection<LevelGridElement> returnItems = new BaseCollection<LevelGridElement>();
				foreach(IValriRexInstanceElement item in m_Items)
					if (item is LevelGridElement)
						returnItems.Add((LevelGridElement)item);
				return returnItems.AsReadOnly();
			}
		}

		public IBaseCollection<LevelFreeStyleElement> LevelFreeStyles
		{
			get
			{
				IBaseCollection<LevelFreeStyleElement> returnItems = new BaseCollection<LevelFreeStyleElement>();
				foreach(IValriRexInstanceElement item in m_Items)
					if (item is LevelFreeStyleElement)
						returnItems.Add((LevelFreeStyleElement)item);
				return returnItems.AsReadOnly();
			}
		}

		public IBaseCollection<TrnWebComponentElement> WebComponents
		{
			get
			{
				IBaseCollection<TrnWebComponentElement> returnItems = new BaseCollection<TrnWebComponentElement>();
				foreach(IValriRexInstanceElement item in m_Items)
					if (item is TrnWebComponentElement)
						returnItems.Add((TrnWebComponentElement)item);
				return returnItems.AsReadOnly();
			}
		}

		public IBaseCollection<TrnFormActionElement> Actions
		{
			get
			{
				IBaseCollection<TrnFormActionElement> returnItems = new BaseCollection<TrnFormActionElement>();
				foreach(IValriRexInstanceElement item in m_Items)
					if (item is TrnFormActionElement)
						returnItems.Add((TrnFormActionElement)item);
				return returnItems.AsReadOnly();
			}
		}

		public IBaseCollection<TextblockElement> Textblocks
		{
			get
			{
				IBaseCollection<TextblockElement> returnItems = new BaseCollection<TextblockElement>();
				foreach(IValriRexInstanceElement item in m_Items)
					if (item is TextblockElement)
						returnItems.Add((TextblockElement)item);
				return returnItems.AsReadOnly();
			}
		}

		public IBaseCollection<UserRegionElement> UserRegions
		{
			get
			{
				IBaseCollection<UserRegionElement> returnItems = new BaseCollection<UserRegionElement>();
				foreach(IValriRexInstanceElement item in m_Items)
					if (item is UserRegionElement)
						returnItems.Add((UserRegionElement)item);
				return returnItems.AsReadOnly();
			}
		}

		/// <summary>
		/// Returns the live collection, unlike the filtered copies above, so adding through it also
		/// fires Items_ItemAdded.
		/// </summary>
		public IBaseCollection<IValriRexInstanceElement> Items { get { return m_Items; } }

		/// <summary>
		/// Enumerating the element itself walks every child in insertion order. Clone relies on
		/// this loop.
		/// </summary>
		public System.Collections.Generic.IEnumerator<IValriRexInstanceElement> GetEnumerator() { return m_Items.GetEnumerator(); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return ((System.Collections.IEnumerable)m_Items).GetEnumerator(); }
	
		/// <summary>
		/// Does not check for duplicates. The same child object can be added twice and will then be
		/// saved twice.
		/// </summary>
		public void Add(IValriRexInstanceElement item) { m_Items.Add(item); }

		/// <summary>
		/// Each Add... factory creates the child, inserts it at the end of Items, and returns it
		/// already parented through the ItemAdded handler, ready for the caller to fill in.
		/// </summary>
		public AttributeElement AddAttribute()
		{
			AttributeElement element = new AttributeElement();
			m_Items.Add(element);
			return element;
		}
		public AttributeElement AddAttribute(Artech.Genexus.Common.Objects.Attribute attribute)
		{
			AttributeElement element = new AttributeElement(attribute);
			m_Items.Add(element);
			return element;
		}
		/// <summary>
		/// Compares with == against each attribute child's Attribute property. The search runs over
		/// a fresh copy produced by the Attributes property.
		/// </summary>
		public AttributeElement FindAttribute(Artech.Genexus.Common.Objects.Attribute attribute)
		{
			return this.Attributes.Find(delegate(AttributeElement attributeElement) { return attributeElement.Attribute == attribute; });
		}
		/// <summary>
		/// Assigns the same parent that the attribute branch of Items_ItemAdded assigns. Initialize
		/// subscribes only Items_ItemAdded to m_Items.
		/// </summary>
		private void Attributes_ItemAdded(object sender, CollectionItemEventArgs<AttributeElement> e)
		{
			e.Data.Parent = this;
		}

		public VariableInFormSectionElement AddVariableInFormSection()
		{
			VariableInFormSectionElement element = new VariableInFormSectionElement();
			m_Items.Add(element);
			return element;
		}
		public VariableInFormSectionElement AddVariableInFormSection(string name)
		{
			VariableInFormSectionElement element = new VariableInFormSectionElement(name);
			m_Items.Add(element);
			return element;
		}
		/// <summary>
		/// Name matching uses string ==, which is ordinal and case-sensitive: "Qty" does not find
		/// "qty".
		/// </summary>
		public VariableInFormSectionElement FindVariableInFormSection(string name)
		{
			return this.Variables.Find(delegate(VariableInFormSectionElement variableInFormSectionElement) { return variableInFormSectionElement.Name == name; });
		}
		private void Variables_ItemAdded(object sender, CollectionItemEventArgs<VariableInFormSectionElement> e)
		{
			e.Data.Parent = this;
		}

		public BCVariableElement AddBCVariable()
		{
			BCVariableElement element = new BCVariableElement();
			m_Items.Add(element);
			return element;
		}
		public BCVariableElement AddBCVariable(string name)
		{
			BCVariableElement element = new BCVariableElement(name);
			m_Items.Add(element);
			return element;
		}
		/// <summary>
		/// Searches only bcVariable children, so a variable child with the same name is not
		/// returned.
		/// </summary>
		public BCVariableElement FindBCVariable(string name)
		{
			return this.BcVariables.Find(delegate(BCVariableElement bCVariableElement) { return bCVariableElement.Name == name; });
		}
		private void BcVariables_ItemAdded(object sender, CollectionItemEventArgs<BCVariableElement> e)
		{
			e.Data.Parent = this;
		}

		/// <summary>
		/// The new separator starts from its constructor defaults and becomes a nested child of
		/// this one.
		/// </summary>
		public LineSeparatorElement AddLineSeparator()
		{
			LineSeparatorElement element = new LineSeparatorElement();
			m_Items.Add(element);
			return element;
		}
		private void LineSeparators_ItemAdded(object sender, CollectionItemEventArgs<LineSeparatorElement> e)
		{
			e.Data.Parent = this;
		}

		public GroupElement AddGroup()
		{
			GroupElement element = new GroupElement();
			m_Items.Add(element);
			return element;
		}
		private void Groups_ItemAdded(object sender, CollectionItemEventArgs<GroupElement> e)
		{
			e.Data.Parent = this;
		}

		public ColumnsElement AddColumns()
		{
			ColumnsElement element = new ColumnsElement();
			m_Items.Add(element);
			return element;
		}
		private void Columns_ItemAdded(object sender, CollectionItemEventArgs<ColumnsElement> e)
		{
			e.Data.Parent = this;
		}

		public TabsElement AddTabs()
		{
			TabsElement element = new TabsElement();
			m_Items.Add(element);
			return element;
		}
		private void Tabs_ItemAdded(object sender, CollectionItemEventArgs<TabsElement> e)
		{
			e.Data.Parent = this;
		}

		public LevelGridElement AddLevelGrid()
		{
			LevelGridElement element = new LevelGridElement();
			m_Items.Add(element);
			return element;
		}
		private void LevelGrids_ItemAdded(object sender, CollectionItemEventArgs<LevelGridElement> e)
		{
			e.Data.Parent = this;
		}

		public LevelFreeStyleElement AddLevelFreeStyle()
		{
			LevelFreeStyleElement element = new LevelFreeStyleElement();
			m_Items.Add(element);
			return element;
		}
		private void LevelFreeStyles_ItemAdded(object sender, CollectionItemEventArgs<LevelFreeStyleElement> e)
		{
			e.Data.Parent = this;
		}

		public TrnWebComponentElement AddTrnWebComponent()
		{
			TrnWebComponentElement element = new TrnWebComponentElement();
			m_Items.Add(element);
			return element;
		}
		private void WebComponents_ItemAdded(object sender, CollectionItemEventArgs<TrnWebComponentElement> e)
		{
			e.Data.Parent = this;
		}

		public TrnFormActionElement AddTrnFormAction()
		{
			TrnFormActionElement element = new TrnFormActionElement();
			m_Items.Add(element);
			return element;
		}
		/// <summary>
		/// The name is passed to the TrnFormActionElement constructor, and FindTrnFormAction later
		/// compares against its Name property.
		/// </summary>
		public TrnFormActionElement AddTrnFormAction(string name)
		{
			TrnFormActionElement element = new TrnFormActionElement(name);
			m_Items.Add(element);
			return element;
		}
		public TrnFormActionElement FindTrnFormAction(string name)
		{
			return this.Actions.Find(delegate(TrnFormActionElement trnFormActionElement) { return trnFormActionElement.Name == name; });
		}
		private void Actions_ItemAdded(object sender, CollectionItemEventArgs<TrnFormActionElement> e)
		{
			e.Data.Parent = this;
		}

		public TextblockElement AddTextblock()
		{
			TextblockElement element = new TextblockElement();
			m_Items.Add(element);
			return element;
		}
		public TextblockElement AddTextblock(string name)
		{
			TextblockElement element = new TextblockElement(name);
			m_Items.Add(element);
			return element;
		}
		/// <summary>
		/// Looks only at textblock children, in the order they were added.
		/// </summary>
		public TextblockElement FindTextblock(string name)
		{
			return this.Textblocks.Find(delegate(TextblockElement textblockElement) { return textblockElement.Name == name; });
		}
		private void Textblocks_ItemAdded(object sender, CollectionItemEventArgs<TextblockElement> e)
		{
			e.Data.Parent = this;
		}

		public UserRegionElement AddUserRegion()
		{
			UserRegionElement element = new UserRegionElement();
			m_Items.Add(element);
			return element;
		}
		private void UserRegions_ItemAdded(object sender, CollectionItemEventArgs<UserRegionElement> e)
		{
			e.Data.Parent = this;
		}
		/// <summary>
		/// Runs after each insertion into m_Items, whether it came from Add, an Add... factory,
		/// LoadFrom or Clone. The type tests run in a fixed order and stop at the first match, so
		/// each child gets this node as Parent exactly once.
		/// </summary>
		private void Items_ItemAdded(object sender, CollectionItemEventArgs<IValriRexInstanceElement> e)
		{
			if (e.Data is AttributeElement)
			{
				((AttributeElement)e.Data).Parent = this;
				return;
			}
			if (e.Data is VariableInFormSectionElement)
			{
				((VariableInFormSectionElement)e.Data).Parent = this;
				return;
			}
			if (e.Data is BCVariableElement)
			{
				((BCVariableElement)e.Data).Parent = this;
				return;
			}
			// A nested separator is parented like any other child, which lets Instance resolve
			// through any depth of separators.
			if (e.Data is LineSeparatorElement)
			{
				((LineSeparatorElement)e.Data).Parent = this;
				return;
			}
			if (e.Data is GroupElement)
			{
				((GroupElement)e.Data).Parent = this;
				return;
			}
			if (e.Data is ColumnsElement)
			{
				((ColumnsElement)e.Data).Parent = this;
				return;
			}
			if (e.Data is TabsElement)
			{
				((TabsElement)e.Data).Parent = this;
				return;
			}
			if (e.Data is LevelGridElement)
			{
				((LevelGridElement)e.Data).Parent = this;
				return;
			}
			if (e.Data is LevelFreeStyleElement)
			{
				((LevelFreeStyleElement)e.Data).Parent = this;
				return;
			}
			if (e.Data is TrnWebComponentElement)
			{
				((TrnWebComponentElement)e.Data).Parent = this;
				return;
			}
			if (e.Data is TrnFormActionElement)
			{
				((TrnFormActionElement)e.Data).Parent = this;
				return;
			}
			if (e.Data is TextblockElement)
			{
				((TextblockElement)e.Data).Parent = this;
				return;
			}
			if (e.Data is UserRegionElement)
			{
				((UserRegionElement)e.Data).Parent = this;
				return;
			}
			// Any other implementation of IValriRexInstanceElement is refused with the runtime
			// types of both child and parent in the message.
			throw new PatternInstanceException(String.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), this.GetType()));
		}
		
		/// <summary>
		/// Records the node's location within the stored pattern instance. It is refreshed both on
		/// load and after save.
		/// </summary>
		public string InternalPath { get { return m_InternalPath; } internal set { m_InternalPath = value; } }
		private string m_InternalPath = null;

		/// <summary>
		/// Rebuilds this node entirely from the given element: it checks the type, resets state,
		/// copies the settings with their default flags, then loads each recognized child.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");
			// The Type check guards against loading a different node kind into this class. The
			// error names the expected type "LineSeparator".
			if (element.Type != "LineSeparator")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "LineSeparator"));

			// Initialize runs after the checks, so a wrong-type element leaves the current
			// settings and children untouched.
			Initialize();
			
			m_ElementName = element.Name;

			// Each setting is read together with its default flag. A value the stored element did
			// not set explicitly stays flagged as default and will not be written back by SaveTo.
			m_Id = element.Attributes.GetPropertyValue<string>("Id");
			m_IsIdDefault = element.Attributes.IsPropertyDefault("Id");
			m_Label = element.Attributes.GetPropertyValue<string>("label");
			m_IsLabelDefault = element.Attributes.IsPropertyDefault("label");
			m_Collapsed = element.Attributes.GetPropertyValue<bool>("collapsed");
			m_IsCollapsedDefault = element.Attributes.IsPropertyDefault("collapsed");
			m_ResponsiveSizes = element.Attributes.GetPropertyValue<ValriRexResponsiveSizes>("responsiveSizes");
			m_IsResponsiveSizesDefault = element.Attributes.IsPropertyDefault("responsiveSizes");
			m_LabelThemeClass = element.Attributes.GetPropertyValue<string>("labelThemeClass");
			m_IsLabelThemeClassDefault = element.Attributes.IsPropertyDefault("labelThemeClass");
			m_SectionThemeClass = element.Attributes.GetPropertyValue<string>("sectionThemeClass");
			m_IsSectionThemeClassDefault = element.Attributes.IsPropertyDefault("sectionThemeClass");
			
			// Children are added in stored order, which keeps the index positions that GetElement
			// uses.
			foreach (PatternInstanceElement elementItem in element.Children)
			{
				// The match is case-sensitive, and "Group", "Columns" and "Tabs" are capitalised
				// while the other names are not. A child whose name matches no case is skipped
				// without error.
				switch (elementItem.Name)
				{
					case "attribute":
						AttributeElement attributeElement = new AttributeElement();
						attributeElement.LoadFrom(elementItem);
						this.Add(attributeElement);
						break;
					
					case "variable":
						VariableInFormSectionElement variableInFormSectionElement = new VariableInFormSectionElement();
						variableInFormSectionElement.LoadFrom(elementItem);
						this.Add(variableInFormSectionElement);
						break;
					
					case "bcVariable":
						BCVariableElement bCVariableElement = new BCVariableElement();
						bCVariableElement.LoadFrom(elementItem);
						this.Add(bCVariableElement);
						break;
					
					// Nested separators load recursively through this same method.
					case "lineSeparator":
						LineSeparatorElement lineSeparatorElement = new LineSeparatorElement();
						lineSeparatorElement.LoadFrom(elementItem);
						this.Add(lineSeparatorElement);
						break;
					
					case "Group":
						GroupElement groupElement = new GroupElement();
						groupElement.LoadFrom(elementItem);
						this.Add(groupElement);
						break;
					
					case "Columns":
						ColumnsElement columnsElement = new ColumnsElement();
						columnsElement.LoadFrom(elementItem);
						this.Add(columnsElement);
						break;
					
					case "Tabs":
						TabsElement tabsElement = new TabsElement();
						tabsElement.LoadFrom(elementItem);
						this.Add(tabsElement);
						break;
					
					case "levelGrid":
						LevelGridElement levelGridElement = new LevelGridElement();
						levelGridElement.LoadFrom(elementItem);
						this.Add(levelGridElement);
						break;
					
					case "levelFreeStyle":
						LevelFreeStyleElement levelFreeStyleElement = new LevelFreeStyleElement();
						levelFreeStyleElement.LoadFrom(elementItem);
						this.Add(levelFreeStyleElement);
						break;
					
					case "webComponent":
						TrnWebComponentElement trnWebComponentElement = new TrnWebComponentElement();
						trnWebComponentElement.LoadFrom(elementItem);
						this.Add(trnWebComponentElement);
						break;
					
					case "action":
						TrnFormActionElement trnFormActionElement = new TrnFormActionElement();
						trnFormActionElement.LoadFrom(elementItem);
						this.Add(trnFormActionElement);
						break;
					
					case "textblock":
						TextblockElement textblockElement = new TextblockElement();
						textblockElement.LoadFrom(elementItem);
						this.Add(textblockElement);
						break;
					
					case "userRegion":
						UserRegionElement userRegionElement = new UserRegionElement();
						userRegionElement.LoadFrom(elementItem);
						this.Add(userRegionElement);
						break;
				}
			}
		}

		/// <summary>
		/// Writes this node's settings and children into the given element. The element must
		/// already have the type "LineSeparator".
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "LineSeparator")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "LineSeparator"));

			// Empties the target first, so saving twice into the same element does not duplicate
			// children or keep stale settings.
			element.Initialize();
			// The flag is set silently before any attribute is written and removed silently at the
			// end, bracketing the whole write.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			
			SaveAttribute(element, "Id", m_Id, m_IsIdDefault);
			SaveAttribute(element, "label", m_Label, m_IsLabelDefault);
			SaveAttribute(element, "collapsed", m_Collapsed, m_IsCollapsedDefault);
			SaveAttribute(element, "responsiveSizes", m_ResponsiveSizes, m_IsResponsiveSizesDefault);
			SaveAttribute(element, "labelThemeClass", m_LabelThemeClass, m_IsLabelThemeClassDefault);
			SaveAttribute(element, "sectionThemeClass", m_SectionThemeClass, m_IsSectionThemeClassDefault);
			
			// Children are written in m_Items order under the same names LoadFrom switches on. For
			// example, Items = [textblock, attribute] saves as child elements "textblock" then
			// "attribute".
			foreach (IValriRexInstanceElement item in m_Items)
			{
				if (item is AttributeElement)
				{
					PatternInstanceElement currentElement = element.Children.AddNewElement("attribute");
					((AttributeElement)item).SaveTo(currentElement);
				}
				
				else if (item is VariableInFormSectionElement)
				{
					PatternInstanceElement currentElement = element.Children.AddNewElement("variable");
					((VariableInFormSectionElement)item).SaveTo(currentElement);
				}
				
				else if (item is BCVariableElement)
				{
					PatternInstanceElement currentElement = element.Children.AddNewElement("bcVariable");
					((BCVariableElement)item).SaveTo(currentElement);
				}
				
				else if (item is LineSeparatorElement)
				{
					PatternInstanceElement currentElement = element.Children.AddNewElement("lineSeparator");
					((LineSeparatorElement)item).SaveTo(currentElement);
				}
				
				else if (item is GroupElement)
				{
					PatternInstanceElement currentElement = element.Children.AddNewElement("Group");
					((GroupElement)item).SaveTo(currentElement);
				}
				
				else if (item is ColumnsElement)
				{
					PatternInstanceElement currentElement = element.Children.AddNewElement("Columns");
					((ColumnsElement)item).SaveTo(currentElement);
				}
				
				else if (item is TabsElement)
				{
					PatternInstanceElement currentElement = element.Children.AddNewElement("Tabs");
					((TabsElement)item).SaveTo(currentElement);
				}
				
				else if (item is LevelGridElement)
				{
					PatternInstanceElement currentElement = element.Children.AddNewElement("levelGrid");
					((LevelGridElement)item).SaveTo(currentElement);
				}
				
				else if (item is LevelFreeStyleElement)
				{
					PatternInstanceElement currentElement = element.Children.AddNewElement("levelFreeStyle");
					((LevelFreeStyleElement)item).SaveTo(currentElement);
				}
				
				else if (item is TrnWebComponentElement)
				{
					PatternInstanceElement currentElement = element.Children.AddNewElement("webComponent");
					((TrnWebComponentElement)item).SaveTo(currentElement);
				}
				
				else if (item is TrnFormActionElement)
				{
					PatternInstanceElement currentElement = element.Children.AddNewElement("action");
					((TrnFormActionElement)item).SaveTo(currentElement);
				}
				
				else if (item is TextblockElement)
				{
					PatternInstanceElement currentElement = element.Children.AddNewElement("textblock");
					((TextblockElement)item).SaveTo(currentElement);
				}
				
				else if (item is UserRegionElement)
				{
					PatternInstanceElement currentElement = element.Children.AddNewElement("userRegion");
					((UserRegionElement)item).SaveTo(currentElement);
				}
			}
			// The path is taken after the children are added, from the element that now holds this
			// node's saved data.
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Skips a value when it is still default or when it is null. A ResponsiveSizes explicitly
		/// set to null is therefore not written, while a bool such as Collapsed is boxed and always
		/// passes the null test.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}
		
		/// <summary>
		/// Copies through the public setters, so every scalar setting in the clone is flagged as
		/// explicitly set even where the source held defaults. A later SaveTo of the clone writes
		/// them, except values that are null.
		/// </summary>
		public LineSeparatorElement Clone()
		{
			LineSeparatorElement lineSeparatorElement = new LineSeparatorElement();
			lineSeparatorElement.Id = Id;
			lineSeparatorElement.Label = Label;
			lineSeparatorElement.Collapsed = Collapsed;
			lineSeparatorElement.ResponsiveSizes = ResponsiveSizes;
			lineSeparatorElement.LabelThemeClass = LabelThemeClass;
			lineSeparatorElement.SectionThemeClass = SectionThemeClass;
			// Children are cloned one by one and added to the clone, so the handler makes the
			// clone, not this node, their parent. The new tree is built with the same order.
			foreach (IValriRexInstanceElement item in this) lineSeparatorElement.Add(item.Clone());
			return lineSeparatorElement;
		}
		/// <summary>
		/// Lets tree-wide cloning through the interface reach this typed Clone.
		/// </summary>
		IValriRexInstanceElement IValriRexInstanceElement.Clone() { return this.Clone(); }

		// 'path' is empty when the calling element was located
		internal object GetElement(List<string> path)
		{
			// The path is consumed from the front: each level removes its own segment and passes
			// the rest down. An empty list means this node is the target.
			if (path.Count == 0)
				return this;
			string name;
			int index;
			// Splits the first segment into a child name and an index. The index counts positions
			// among children of that name only, not among all Items.
			ValriRexInstance.ParseChildPath(path[0], out name, out index);
			// The caller's list is modified here, so it is empty or shortened after the call.
			path.RemoveAt(0);
			switch (name)
			{
				case "attribute":
					// An index that is negative or at least the count of that child type yields
					// null instead of an exception. With two attribute children, "attribute" with
					// index 2 returns null.
					return (Attributes != null && index >= 0 && index < Attributes.Count) ? Attributes[index].GetElement(path) : null;
				case "variable":
					return (Variables != null && index >= 0 && index < Variables.Count) ? Variables[index].GetElement(path) : null;
				case "bcVariable":
					return (BcVariables != null && index >= 0 && index < BcVariables.Count) ? BcVariables[index].GetElement(path) : null;
				case "lineSeparator":
					return (LineSeparators != null && index >= 0 && index < LineSeparators.Count) ? LineSeparators[index].GetElement(path) : null;
				case "Group":
					return (Groups != null && index >= 0 && index < Groups.Count) ? Groups[index].GetElement(path) : null;
				case "Columns":
					return (Columns != null && index >= 0 && index < Columns.Count) ? Columns[index].GetElement(path) : null;
				case "Tabs":
					return (Tabs != null && index >= 0 && index < Tabs.Count) ? Tabs[index].GetElement(path) : null;
				case "levelGrid":
					return (LevelGrids != null && index >= 0 && index < LevelGrids.Count) ? LevelGrids[index].GetElement(path) : null;
				case "levelFreeStyle":
					return (LevelFreeStyles != null && index >= 0 && index < LevelFreeStyles.Count) ? LevelFreeStyles[index].GetElement(path) : null;
				case "webComponent":
					return (WebComponents != null && index >= 0 && index < WebComponents.Count) ? WebComponents[index].GetElement(path) : null;
				case "action":
					return (Actions != null && index >= 0 && index < Actions.Count) ? Actions[index].GetElement(path) : null;
				case "textblock":
					return (Textblocks != null && index >= 0 && index < Textblocks.Count) ? Textblocks[index].GetElement(path) : null;
				case "userRegion":
					return (UserRegions != null && index >= 0 && index < UserRegions.Count) ? UserRegions[index].GetElement(path) : null;
				// An unrecognized name is an error, unlike in LoadFrom, which skips unknown
				// children.
				default:
					throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", name, this.GetType()));
			}
		}
		
		/// <summary>
		/// Shows the label followed by a single space, formatted with the current culture.
		/// </summary>
		public override string ToString() { return string.Format(CultureInfo.CurrentCulture, "{0} ", Label); }

		/// <summary>
		/// These overrides feed the CommonLineSeparator base the same values the public properties
		/// hold.
		/// </summary>
		public override string GetLabel() { return Label; }
		public override string GetId() { return Id; }
		public override bool GetCollapsed() { return Collapsed; }
		/// <summary>
		/// Relies on ValriRexResponsiveSizes converting to LanviRaResponsiveSizes, and passes a
		/// null value through when no sizes are set.
		/// </summary>
		public override LanviRaResponsiveSizes GetLanviRaResponsiveSizes() { return ResponsiveSizes; }
		/// <summary>
		/// Builds a new collection on each read from the current Items, so changes to it do not
		/// reach m_Items and its handler.
		/// </summary>
		public override IBaseCollection<IK2BInstanceElement> IItems { get { return new BaseCollection<IK2BInstanceElement>(this.Items.ConvertEnumerable<IK2BInstanceElement>()); } }
	}
}
