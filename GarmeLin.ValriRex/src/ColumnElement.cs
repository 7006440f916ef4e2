/*
 * Models one layout column as a node in an editable tree. Its layout properties (responsive sizes,
 * alignment, vertical alignment, width, height) are each paired with a flag telling whether the
 * value is still default, and the node holds an ordered list of mixed child elements. LoadFrom
 * fills the node from a stored PatternInstanceElement of type "Column", SaveTo writes it back
 * using the same child names, and GetElement follows a path of child segments down the tree. Every
 * child enters through m_Items, whose ItemAdded handler makes this column the child's Parent and
 * rejects unknown types. The typed views such as Attributes or Groups are filtered snapshots
 * rebuilt from m_Items on each access, and the CommonColumn overrides hand the same data to shared
 * layout code.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO;

using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Artech.Packages.Patterns.WorkWithDevices;

namespace GarmeLin.ValriRex
{
	/// <summary>
	/// Serves both IValriRexInstanceElement and IK2BInstanceElement; the explicit interface members
	/// below route Parent, Instance and Clone for each interface to the public members.
	/// </summary>
	public class ColumnElement : CommonColumn, IEnumerable<IValriRexInstanceElement>, IValriRexInstanceElement, IK2BInstanceElement
	{
		#region Type and Default values
		/// <summary>
		/// Initialize assigns Left as the starting value; the Align setter accepts any string, so
		/// these constants are not enforced.
		/// </summary>
		public static class AlignValue
		{
			public const string Left = "Left";
			public const string Center = "Center";
			public const string Right = "Right";
		}

		/// <summary>
		/// Initialize starts with Top; as with AlignValue, the setter does not check against this
		/// list.
		/// </summary>
		public static class VerticalAlignValue
		{
			public const string BaseLine = "BaseLine";
			public const string Bottom = "Bottom";
			public const string Middle = "Middle";
			public const string Top = "Top";
		}
		#endregion

		#region 
		protected string m_ElementName;
		private ValriRexResponsiveSizes m_ResponsiveSizes;
		/// <summary>
		/// Each m_Is...Default flag is true until the matching property is assigned, or as LoadFrom
		/// reports it; SaveAttribute skips flagged values, so defaults are left out of the saved
		/// element.
		/// </summary>
		private bool m_IsResponsiveSizesDefault;
		private string m_Align;
		private bool m_IsAlignDefault;
		private string m_VerticalAlign;
		private bool m_IsVerticalAlignDefault;
		private string m_Width;
		private bool m_IsWidthDefault;
		private string m_Height;
		private bool m_IsHeightDefault;
		/// <summary>
		/// The single ordered store for all children of every kind; the typed views, the
		/// enumerator, SaveTo and Clone all read from it.
		/// </summary>
		private BaseCollection<IValriRexInstanceElement> m_Items;
		#endregion

		#region Initialize
		public ColumnElement()
		{
			Initialize();
		}

		/// <summary>
		/// Resets every field to its starting value and replaces m_Items with a new empty
		/// collection. The ItemAdded handler must be attached again here, because the new
		/// collection has no subscription. Since LoadFrom calls this, loading discards any children
		/// held before.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_ResponsiveSizes = null;
			m_IsResponsiveSizesDefault = true;
			m_Align = AlignValue.Left;
			m_IsAlignDefault = true;
			m_VerticalAlign = VerticalAlignValue.Top;
			m_IsVerticalAlignDefault = true;
			m_Width = "";
			m_IsWidthDefault = true;
			m_Height = "";
			m_IsHeightDefault = true;
			m_Items = new BaseCollection<IValriRexInstanceElement>();
			m_Items.ItemAdded += new EventHandler<CollectionItemEventArgs<IValriRexInstanceElement>>(Items_ItemAdded);
		}
		#endregion

		#region IK2BInstanceElement methods and properties
		public ValriRexInstance Instance
		{
			get
			{
				// Reaches the instance through the parent ColumnsElement, so a parent must already
				// be set; a null Parent makes this member access throw.
				return ((IValriRexInstanceElement)Parent).Instance;
			}
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			get
			{
				// With no parent, the null-conditional makes this return null instead of throwing.
				return ((IK2BInstanceElement)Parent)?.Instance;
			}
		}

		/// <summary>
		/// The double cast goes through object, so a TData that ValriRexInstance cannot be
		/// converted to fails with InvalidCastException at run time.
		/// </summary>
		public TData GetInstance<TData> () where TData : class
		{
			return (TData)(object)Instance;
		}

		private ColumnsElement m_Parent;
		public ColumnsElement Parent
		{
			get
			{
				return m_Parent;
			}
			internal set
			{
				m_Parent = value;
			}
		}

		IValriRexInstanceElement IValriRexInstanceElement.Parent
		{
			get
			{
				return Parent;
			}
		}

		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get
			{
				return Parent;
			}
		}

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return Clone();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Holds the stored element's Name after LoadFrom, and "&lt;Unknown&gt;" for a column built
		/// in code.
		/// </summary>
		internal string ElementName
		{
			get
			{
				return m_ElementName;
			}
		}

		/// <summary>
		/// Any assignment, including null, clears the default flag; SaveAttribute still skips a
		/// null value, so null is never written.
		/// </summary>
		public ValriRexResponsiveSizes ResponsiveSizes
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

		/// <summary>
		/// Assigning a value clears m_IsAlignDefault, even when the value is the starting "Left",
		/// so SaveTo will then write it.
		/// </summary>
		public string Align
		{
			get
			{
				return m_Align;
			}
			set
			{
				m_Align = value;
				m_IsAlignDefault = false;
			}
		}

		public string VerticalAlign
		{
			get
			{
				return m_VerticalAlign;
			}
			set
			{
				m_VerticalAlign = value;
				m_IsVerticalAlignDefault = false;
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

		/// <summary>
		/// Builds a new read-only collection on every access by filtering m_Items, keeping their
		/// relative order. Changes must go through Add or the Add methods, not through this view.
		/// Each typed view below follows the same pattern for its own element type.
		/// </summary>
		public IBaseCollection<AttributeElement> Attributes
		{
            get
			{
				IBaseCollection<AttributeElement> result = new BaseCollection<AttributeElement>();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is AttributeElement)
						result.Add((AttributeElement)item);
				}
				return result.AsReadOnly();
			}
		}

		public IBaseCollection<VariableInFormSectionElement> Variables
		{
            get
			{
				IBaseCollection<VariableInFormSectionElement> result = new BaseCollection<VariableInFormSectionElement>();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is VariableInFormSectionElement)
						result.Add((VariableInFormSectionElement)item);
				}
				return result.AsReadOnly();
			}
		}

		public IBaseCollection<BCVariableElement> BcVariables
		{
            get
			{
				IBaseCollection<BCVariableElement> result = new BaseCollection<BCVariableElement>();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is BCVariableElement)
						result.Add((BCVariableElement)item);
				}
				return result.AsReadOnly();
			}
		}

		public IBaseCollection<LineSeparatorElement> LineSeparators
		{
            get
			{
				IBaseCollection<LineSeparatorElement> result = new BaseCollection<LineSeparatorElement>();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is LineSeparatorElement)
						result.Add((LineSeparatorElement)item);
				}
				return result.AsReadOnly();
			}
		}

		public IBaseCollection<GroupElement> Groups
		{
            get
			{
				IBaseCollection<GroupElement> result = new BaseCollection<GroupElement>();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is GroupElement)
						result.Add((GroupElement)item);
				}
				return result.AsReadOnly();
			}
		}

		public IBaseCollection<ColumnsElement> Columns
		{
            get
			{
				IBaseCollection<ColumnsElement> result = new BaseCollection<ColumnsElement>();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is ColumnsElement)
						result.Add((ColumnsElement)item);
				}
				return result.AsReadOnly();
			}
		}

		public IBaseCollection<TabsElement> Tabs
		{
            get
			{
				IBaseCollection<TabsElement> result = new BaseCollection<TabsElement>();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is TabsElement)
						result.Add((TabsElement)item);
				}
				return result.AsReadOnly();
			}
		}

		public IBaseCollection<LevelGridElement> LevelGrids
		{
            get
			{
				IBaseCollection<LevelGridElement> result = new BaseCollection<LevelGridElement>();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is LevelGridElement)
						result.Add((LevelGridElement)item);
				}
				return result.AsReadOnly();
			}
		}

		public IBaseCollection<LevelFreeStyleElement> LevelFreeStyles
		{
            get
			{
				IBaseCollection<LevelFreeStyleElement> result = new BaseCollection<LevelFreeStyleElement>();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is LevelFreeStyleElement)
						result.Add((LevelFreeStyleElement)item);
				}
				return result.AsReadOnly();
			}
		}

		public IBaseCollection<TrnWebComponentElement> WebComponents
		{
            get
			{
				IBaseCollection<TrnWebComponentElement> result = new BaseCollection<TrnWebComponentElement>();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is TrnWebComponentElement)
						result.Add((TrnWebComponentElement)item);
				}
				return result.AsReadOnly();
			}
		}

		public IBaseCollection<TrnFormActionElement> Actions
		{
            get
			{
				IBaseCollection<TrnFormActionElement> result = new BaseCollection<TrnFormActionElement>();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is TrnFormActionElement)
						result.Add((TrnFormActionElement)item);
				}
				return result.AsReadOnly();
			}
		}

		public IBaseCollection<TextblockElement> Textblocks
		{
            get
			{
				IBaseCollection<TextblockElement> result = new BaseCollection<TextblockElement>();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is TextblockElement)
						result.Add((TextblockElement)item);
				}
				return result.AsReadOnly();
			}
		}

		public IBaseCollection<UserRegionElement> UserRegions
		{
            get
			{
				IBaseCollection<UserRegionElement> result = new BaseCollection<UserRegionElement>();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is UserRegionElement)
						result.Add((UserRegionElement)item);
				}
				return result.AsReadOnly();
			}
		}

		/// <summary>
		/// Unlike the typed views, this is the live collection, so adding to it fires
		/// Items_ItemAdded just as Add does.
		/// </summary>
		public IBaseCollection<IValriRexInstanceElement> Items
		{
            get
			{
				return m_Items;
			}
		}
		#endregion

		#region Enumerator
		/// <summary>
		/// Enumerates children in insertion order, which is also the order SaveTo writes them and
		/// Clone copies them.
		/// </summary>
		public IEnumerator<IValriRexInstanceElement> GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return ((System.Collections.IEnumerable)m_Items).GetEnumerator();
		}
		#endregion

		#region Operations
		/// <summary>
		/// Every item passed in goes through Items_ItemAdded, which sets its Parent or throws
		/// PatternInstanceException when the type is none of the thirteen kinds handled there.
		/// </summary>
		public void Add(IValriRexInstanceElement item)
		{
			m_Items.Add(item);
		}

		/// <summary>
		/// Creates an empty element, adds it and returns it; Parent is set during the add, so the
		/// returned element already belongs to this column.
		/// </summary>
		public AttributeElement AddAttribute()
		{
			AttributeElement newAttribute = new AttributeElement();
			m_Items.Add(newAttribute);
            return newAttribute;
		}
		public AttributeElement AddAttribute(Attribute attribute)
		{
			AttributeElement newAttribute = new AttributeElement(attribute);
			m_Items.Add(newAttribute);
            return newAttribute;
		}

		/// <summary>
		/// Searches a fresh Attributes snapshot with a predicate that compares the wrapped
		/// Attribute by ==.
		/// </summary>
		public AttributeElement FindAttribute(Attribute attribute)
		{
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
			VariableInFormSectionElement newVariableInFormSection = new VariableInFormSectionElement();
			m_Items.Add(newVariableInFormSection);
            return newVariableInFormSection;
		}
		public VariableInFormSectionElement AddVariableInFormSection(string name)
		{
			VariableInFormSectionElement newVariableInFormSection = new VariableInFormSectionElement(name);
			m_Items.Add(newVariableInFormSection);
            return newVariableInFormSection;
		}

		/// <summary>
		/// Names are compared with string ==, which is ordinal and case-sensitive, so "Name" does
		/// not match "name".
		/// </summary>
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
		public BCVariableElement AddBCVariable()
		{
			BCVariableElement newBCVariable = new BCVariableElement();
			m_Items.Add(newBCVariable);
            return newBCVariable;
		}
		public BCVariableElement AddBCVariable(string name)
		{
			BCVariableElement newBCVariable = new BCVariableElement(name);
			m_Items.Add(newBCVariable);
            return newBCVariable;
		}

		public BCVariableElement FindBCVariable(string name)
		{
			return BcVariables.Find(delegate(BCVariableElement bCVariableElement)
				{
					return bCVariableElement.Name == name;
				});
		}

		private void BcVariables_ItemAdded(object sender, CollectionItemEventArgs<BCVariableElement> e)
		{
			e.Data.Parent = this;
		}
		public LineSeparatorElement AddLineSeparator()
		{
			LineSeparatorElement newLineSeparator = new LineSeparatorElement();
			m_Items.Add(newLineSeparator);
            return newLineSeparator;
		}

		private void LineSeparators_ItemAdded(object sender, CollectionItemEventArgs<LineSeparatorElement> e)
		{
			e.Data.Parent = this;
		}
		public GroupElement AddGroup()
		{
			GroupElement newGroup = new GroupElement();
			m_Items.Add(newGroup);
            return newGroup;
		}

		private void Groups_ItemAdded(object sender, CollectionItemEventArgs<GroupElement> e)
		{
			e.Data.Parent = this;
		}
		/// <summary>
		/// A ColumnsElement can be nested inside a column, and Items_ItemAdded then makes this
		/// column its parent.
		/// </summary>
		public ColumnsElement AddColumns()
		{
			ColumnsElement newColumns = new ColumnsElement();
			m_Items.Add(newColumns);
            return newColumns;
		}

		private void Columns_ItemAdded(object sender, CollectionItemEventArgs<ColumnsElement> e)
		{
			e.Data.Parent = this;
		}
		public TabsElement AddTabs()
		{
			TabsElement newTabs = new TabsElement();
			m_Items.Add(newTabs);
            return newTabs;
		}

		private void Tabs_ItemAdded(object sender, CollectionItemEventArgs<TabsElement> e)
		{
			e.Data.Parent = this;
		}
		public LevelGridElement AddLevelGrid()
		{
			LevelGridElement newLevelGrid = new LevelGridElement();
			m_Items.Add(newLevelGrid);
            return newLevelGrid;
		}

		private void LevelGrids_ItemAdded(object sender, CollectionItemEventArgs<LevelGridElement> e)
		{
			e.Data.Parent = this;
		}
		public LevelFreeStyleElement AddLevelFreeStyle()
		{
			LevelFreeStyleElement newLevelFreeStyle = new LevelFreeStyleElement();
			m_Items.Add(newLevelFreeStyle);
            return newLevelFreeStyle;
		}

		private void LevelFreeStyles_ItemAdded(object sender, CollectionItemEventArgs<LevelFreeStyleElement> e)
		{
			e.Data.Parent = this;
		}
		public TrnWebComponentElement AddTrnWebComponent()
		{
			TrnWebComponentElement newTrnWebComponent = new TrnWebComponentElement();
			m_Items.Add(newTrnWebComponent);
            return newTrnWebComponent;
		}

		private void WebComponents_ItemAdded(object sender, CollectionItemEventArgs<TrnWebComponentElement> e)
		{
			e.Data.Parent = this;
		}
		public TrnFormActionElement AddTrnFormAction()
		{
			TrnFormActionElement newTrnFormAction = new TrnFormActionElement();
			m_Items.Add(newTrnFormAction);
            return newTrnFormAction;
		}
		public TrnFormActionElement AddTrnFormAction(string name)
		{
			TrnFormActionElement newTrnFormAction = new TrnFormActionElement(name);
			m_Items.Add(newTrnFormAction);
            return newTrnFormAction;
		}

		public TrnFormActionElement FindTrnFormAction(string name)
		{
			return Actions.Find(delegate(TrnFormActionElement trnFormActionElement)
				{
					return trnFormActionElement.Name == name;
				});
		}

		private void Actions_ItemAdded(object sender, CollectionItemEventArgs<TrnFormActionElement> e)
		{
			e.Data.Parent = this;
		}
		public TextblockElement AddTextblock()
		{
			TextblockElement newTextblock = new TextblockElement();
			m_Items.Add(newTextblock);
            return newTextblock;
		}
		public TextblockElement AddTextblock(string name)
		{
			TextblockElement newTextblock = new TextblockElement(name);
			m_Items.Add(newTextblock);
            return newTextblock;
		}

		public TextblockElement FindTextblock(string name)
		{
			return Textblocks.Find(delegate(TextblockElement textblockElement)
				{
					return textblockElement.Name == name;
				});
		}

		private void Textblocks_ItemAdded(object sender, CollectionItemEventArgs<TextblockElement> e)
		{
			e.Data.Parent = this;
		}
		public UserRegionElement AddUserRegion()
		{
			UserRegionElement newUserRegion = new UserRegionElement();
			m_Items.Add(newUserRegion);
            return newUserRegion;
		}

		private void UserRegions_ItemAdded(object sender, CollectionItemEventArgs<UserRegionElement> e)
		{
			e.Data.Parent = this;
		}

		/// <summary>
		/// Tests the concrete type of each added child in turn and sets its Parent; Parent is
		/// declared separately on each type, which is why every branch has its own cast. Any other
		/// type throws. This keeps m_Items limited to the kinds that SaveTo and GetElement handle.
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
			else if (e.Data is LevelGridElement)
				((LevelGridElement)e.Data).Parent = this;
			else if (e.Data is LevelFreeStyleElement)
				((LevelFreeStyleElement)e.Data).Parent = this;
			else if (e.Data is TrnWebComponentElement)
				((TrnWebComponentElement)e.Data).Parent = this;
			else if (e.Data is TrnFormActionElement)
				((TrnFormActionElement)e.Data).Parent = this;
			else if (e.Data is TextblockElement)
				((TextblockElement)e.Data).Parent = this;
			else if (e.Data is UserRegionElement)
				((UserRegionElement)e.Data).Parent = this;
			else
				throw new PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), this.GetType()));
		}
		#endregion

		#region Internal properties, operations and events
		/// <summary>
		/// Copied from the stored element on load and again after a save, so it tracks this
		/// column's place in the stored tree.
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
		/// Rebuilds the column from a stored element. It checks that the element's Type is
		/// "Column", resets all state, then copies each property together with the default flag the
		/// element reports for it. It then creates, loads and adds one child for each child element
		/// whose Name it recognizes. Child elements with any other Name are skipped without error.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Column")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Column"));

			// Called after the type check, so an element of the wrong type leaves the current
			// state untouched.
			Initialize();

			m_ElementName = element.Name;
			m_ResponsiveSizes = element.Attributes.GetPropertyValue<ValriRexResponsiveSizes>("responsiveSizes");
			m_IsResponsiveSizesDefault = element.Attributes.IsPropertyDefault("responsiveSizes");
			m_Align = element.Attributes.GetPropertyValue<string>("align");
			m_IsAlignDefault = element.Attributes.IsPropertyDefault("align");
			m_VerticalAlign = element.Attributes.GetPropertyValue<string>("verticalAlign");
			m_IsVerticalAlignDefault = element.Attributes.IsPropertyDefault("verticalAlign");
			m_Width = element.Attributes.GetPropertyValue<string>("width");
			m_IsWidthDefault = element.Attributes.IsPropertyDefault("width");
			m_Height = element.Attributes.GetPropertyValue<string>("height");
			m_IsHeightDefault = element.Attributes.IsPropertyDefault("height");
			// Dispatch is on each child's Name, not its Type, and the names are case-sensitive
			// ("Group" but "attribute"). Each child is loaded fully before Add, and children are
			// added in the order of element.Children.
			foreach (PatternInstanceElement childElement in element.Children)
			{
				switch (childElement.Name)
				{
					case "attribute":
						AttributeElement newAttribute = new AttributeElement();
						newAttribute.LoadFrom(childElement);
						this.Add(newAttribute);
						break;
					case "variable":
						VariableInFormSectionElement newVariableInFormSection = new VariableInFormSectionElement();
						newVariableInFormSection.LoadFrom(childElement);
						this.Add(newVariableInFormSection);
						break;
					case "bcVariable":
						BCVariableElement newBCVariable = new BCVariableElement();
						newBCVariable.LoadFrom(childElement);
						this.Add(newBCVariable);
						break;
					case "lineSeparator":
						LineSeparatorElement newLineSeparator = new LineSeparatorElement();
						newLineSeparator.LoadFrom(childElement);
						this.Add(newLineSeparator);
						break;
					case "Group":
						GroupElement newGroup = new GroupElement();
						newGroup.LoadFrom(childElement);
						this.Add(newGroup);
						break;
					case "Columns":
						ColumnsElement newColumns = new ColumnsElement();
						newColumns.LoadFrom(childElement);
						this.Add(newColumns);
						break;
					case "Tabs":
						TabsElement newTabs = new TabsElement();
						newTabs.LoadFrom(childElement);
						this.Add(newTabs);
						break;
					case "levelGrid":
						LevelGridElement newLevelGrid = new LevelGridElement();
						newLevelGrid.LoadFrom(childElement);
						this.Add(newLevelGrid);
						break;
					case "levelFreeStyle":
						LevelFreeStyleElement newLevelFreeStyle = new LevelFreeStyleElement();
						newLevelFreeStyle.LoadFrom(childElement);
						this.Add(newLevelFreeStyle);
						break;
					case "webComponent":
						TrnWebComponentElement newTrnWebComponent = new TrnWebComponentElement();
						newTrnWebComponent.LoadFrom(childElement);
						this.Add(newTrnWebComponent);
						break;
					case "action":
						TrnFormActionElement newTrnFormAction = new TrnFormActionElement();
						newTrnFormAction.LoadFrom(childElement);
						this.Add(newTrnFormAction);
						break;
					case "textblock":
						TextblockElement newTextblock = new TextblockElement();
						newTextblock.LoadFrom(childElement);
						this.Add(newTextblock);
						break;
					case "userRegion":
						UserRegionElement newUserRegion = new UserRegionElement();
						newUserRegion.LoadFrom(childElement);
						this.Add(newUserRegion);
						break;
				}
			}
		}

		/// <summary>
		/// Writes this column in the shape LoadFrom reads. Only non-default, non-null properties
		/// are written, followed by one child element per item in m_Items order. Children are named
		/// with the same strings LoadFrom switches on, so saving and then loading rebuilds the same
		/// child list.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Column")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Column"));
			element.Initialize();
			// The serializing marker is set silently before any property or child is written, and
			// reset silently after the last child.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "responsiveSizes", m_ResponsiveSizes, m_IsResponsiveSizesDefault);
			SaveAttribute(element, "align", m_Align, m_IsAlignDefault);
			SaveAttribute(element, "verticalAlign", m_VerticalAlign, m_IsVerticalAlignDefault);
			SaveAttribute(element, "width", m_Width, m_IsWidthDefault);
			SaveAttribute(element, "height", m_Height, m_IsHeightDefault);
			// Each item kind maps to one child element name, matching a LoadFrom case; the
			// if-chain stops at the first type that matches.
			foreach (IValriRexInstanceElement item in m_Items)
			{
				if (item is AttributeElement)
				{
					PatternInstanceElement newElement = element.Children.AddNewElement("attribute");
					((AttributeElement)item).SaveTo(newElement);
				}
				else if (item is VariableInFormSectionElement)
				{
					PatternInstanceElement newElement = element.Children.AddNewElement("variable");
					((VariableInFormSectionElement)item).SaveTo(newElement);
				}
				else if (item is BCVariableElement)
				{
					PatternInstanceElement newElement = element.Children.AddNewElement("bcVariable");
					((BCVariableElement)item).SaveTo(newElement);
				}
				else if (item is LineSeparatorElement)
				{
					PatternInstanceElement newElement = element.Children.AddNewElement("lineSeparator");
					((LineSeparatorElement)item).SaveTo(newElement);
				}
				else if (item is GroupElement)
				{
					PatternInstanceElement newElement = element.Children.AddNewElement("Group");
					((GroupElement)item).SaveTo(newElement);
				}
				else if (item is ColumnsElement)
				{
					PatternInstanceElement newElement = element.Children.AddNewElement("Columns");
					((ColumnsElement)item).SaveTo(newElement);
				}
				else if (item is TabsElement)
				{
					PatternInstanceElement newElement = element.Children.AddNewElement("Tabs");
					((TabsElement)item).SaveTo(newElement);
				}
				else if (item is LevelGridElement)
				{
					PatternInstanceElement newElement = element.Children.AddNewElement("levelGrid");
					((LevelGridElement)item).SaveTo(newElement);
				}
				else if (item is LevelFreeStyleElement)
				{
					PatternInstanceElement newElement = element.Children.AddNewElement("levelFreeStyle");
					((LevelFreeStyleElement)item).SaveTo(newElement);
				}
				else if (item is TrnWebComponentElement)
				{
					PatternInstanceElement newElement = element.Children.AddNewElement("webComponent");
					((TrnWebComponentElement)item).SaveTo(newElement);
				}
				else if (item is TrnFormActionElement)
				{
					PatternInstanceElement newElement = element.Children.AddNewElement("action");
					((TrnFormActionElement)item).SaveTo(newElement);
				}
				else if (item is TextblockElement)
				{
					PatternInstanceElement newElement = element.Children.AddNewElement("textblock");
					((TextblockElement)item).SaveTo(newElement);
				}
				else if (item is UserRegionElement)
				{
					PatternInstanceElement newElement = element.Children.AddNewElement("userRegion");
					((UserRegionElement)item).SaveTo(newElement);
				}
			}
			// Refreshes InternalPath from the element this column has just been saved into.
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// A value is written only when its flag is false and it is non-null. For example, after
		/// Width = "50%" is assigned, width is saved; a freshly initialized column writes none of
		/// the five properties, because all of its flags are true.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && (attValue != null))
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		/// <summary>
		/// Deep-copies the children through each child's Clone and adds the copies, so their parent
		/// becomes the new column. The properties are copied through the public setters, which
		/// clears every default flag on the copy, so SaveTo on the copy writes each non-null value.
		/// The copy has no parent until one is assigned.
		/// </summary>
		public ColumnElement Clone()
		{
			ColumnElement newColumnElement = new ColumnElement();
			newColumnElement.ResponsiveSizes = ResponsiveSizes;
			newColumnElement.Align = Align;
			newColumnElement.VerticalAlign = VerticalAlign;
			newColumnElement.Width = Width;
			newColumnElement.Height = Height;
			foreach (IValriRexInstanceElement item in this)
			{
				newColumnElement.Add(item.Clone());
			}
			return newColumnElement;
		}

		IValriRexInstanceElement IValriRexInstanceElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Resolves a path one segment at a time. ValriRexInstance.ParseChildPath splits the first
		/// segment into a child name and an index, the segment is removed from the caller's list,
		/// and the rest of the list is passed to the chosen child. The index counts only children
		/// of that kind: name "Group" with index 1 selects the second GroupElement in m_Items, even
		/// if attributes lie between the groups. An empty path returns this column.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;
			string name;
			int index;
			ValriRexInstance.ParseChildPath(path[0], out name, out index);
			path.RemoveAt(0);
			switch (name)
			{
				case "attribute":
					// An index outside the typed view returns null rather than throwing; the same
					// check guards every case below.
					if ((Attributes == null) || (index < 0) || (index >= Attributes.Count))
						return null;
					return Attributes[index].GetElement(path);
				case "variable":
					if ((Variables == null) || (index < 0) || (index >= Variables.Count))
						return null;
					return Variables[index].GetElement(path);
				case "bcVariable":
					if ((BcVariables == null) || (index < 0) || (index >= BcVariables.Count))
						return null;
					return BcVariables[index].GetElement(path);
				case "lineSeparator":
					if ((LineSeparators == null) || (index < 0) || (index >= LineSeparators.Count))
						return null;
					return LineSeparators[index].GetElement(path);
				case "Group":
					if ((Groups == null) || (index < 0) || (index >= Groups.Count))
						return null;
					return Groups[index].GetElement(path);
				case "Columns":
					if ((Columns == null) || (index < 0) || (index >= Columns.Count))
						return null;
					return Columns[index].GetElement(path);
				case "Tabs":
					if ((Tabs == null) || (index < 0) || (index >= Tabs.Count))
						return null;
					return Tabs[index].GetElement(path);
				case "levelGrid":
					if ((LevelGrids == null) || (index < 0) || (index >= LevelGrids.Count))
						return null;
					return LevelGrids[index].GetElement(path);
				case "levelFreeStyle":
					if ((LevelFreeStyles == null) || (index < 0) || (index >= LevelFreeStyles.Count))
						return null;
					return LevelFreeStyles[index].GetElement(path);
				case "webComponent":
					if ((WebComponents == null) || (index < 0) || (index >= WebComponents.Count))
						return null;
					return WebComponents[index].GetElement(path);
				case "action":
					if ((Actions == null) || (index < 0) || (index >= Actions.Count))
						return null;
					return Actions[index].GetElement(path);
				case "textblock":
					if ((Textblocks == null) || (index < 0) || (index >= Textblocks.Count))
						return null;
					return Textblocks[index].GetElement(path);
				case "userRegion":
					if ((UserRegions == null) || (index < 0) || (index >= UserRegions.Count))
						return null;
					return UserRegions[index].GetElement(path);
			}
			// Reached only when no case matches the name. The match is case-sensitive as in
			// LoadFrom, so "group" throws while "Group" is accepted.
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", name, this.GetType()));
		}

		public override string ToString()
		{
			return "Column";
		}

		/// <summary>
		/// This override and the three after it pass the column's own property values to
		/// CommonColumn callers unchanged.
		/// </summary>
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
		/// Builds a new collection on every call from the filtered Groups snapshot, viewed as
		/// CommonGroup.
		/// </summary>
		public override IBaseCollection<CommonGroup> GetGroups()
		{
			return new BaseCollection<CommonGroup>(Groups.ConvertEnumerable<CommonGroup>());
		}

		/// <summary>
		/// Returns the stored ResponsiveSizes directly, which is null for a column that was only
		/// initialized.
		/// </summary>
		public override LanviRaResponsiveSizes GetLanviRaResponsiveSizes()
		{
			return ResponsiveSizes;
		}

		/// <summary>
		/// Concatenates the parent's ControlName with this column's position in the parent's
		/// Columns. For example, a ControlName of "Main" and position 2 give "Main2". The method
		/// needs a parent to be set.
		/// </summary>
		public override string GetUniqueName()
		{
			return this.Parent.ControlName + Parent.Columns.IndexOf(this);
		}

		/// <summary>
		/// A new collection on each access, holding the same children as Items viewed as
		/// IK2BInstanceElement; adding to it does not change this column.
		/// </summary>
		public override IBaseCollection<IK2BInstanceElement> IItems
		{
			get { return new BaseCollection<IK2BInstanceElement>(Items.ConvertEnumerable<IK2BInstanceElement>()); }
		}
		#endregion
	}
}
