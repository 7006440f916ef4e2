/*
 * Represents one column of a pattern instance layout as an in-memory tree node that is filled
 * from, and written back to, a PatternInstanceElement. LoadFrom reads five layout properties and
 * builds typed children by child name, and SaveTo writes them back under the same names, so the
 * two form a round trip. All children live in one ordered list, whose ItemAdded handler sets each
 * child's Parent to this column and rejects any unexpected type. Each property tracks whether it
 * still holds its default, and only values changed away from that default are written. GetElement
 * walks a path of child segments down the tree.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Column node whose children are held in a single mixed list; the typed collections below are
	/// filtered views over that list, and the Get overrides at the end adapt it to the CommonColumn
	/// base.
	/// </summary>
	public class ColumnElement : CommonColumn , System.Collections.Generic.IEnumerable<IGarroTixInstanceElement>, IGarroTixInstanceElement, IK2BInstanceElement
	{
		public ColumnElement()
		{
			Initialize();
		}
		/// <summary>
		/// Resets every property to its default and flags it as default, and replaces the child
		/// list with a new empty one wired to Items_ItemAdded. Any children held before are
		/// dropped, which is why LoadFrom calls this before adding the children it loads.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_ResponsiveSizes = null;
			m_IsResponsiveSizesDefault = true;
			m_Align = ColumnElement.AlignValue.Left;
			m_IsAlignDefault = true;
			m_VerticalAlign = ColumnElement.VerticalAlignValue.Top;
			m_IsVerticalAlignDefault = true;
			m_Width = @"";
			m_IsWidthDefault = true;
			m_Height = @"";
			m_IsHeightDefault = true;
			m_Items = new BaseCollection<IGarroTixInstanceElement>();
			m_Items.ItemAdded += Items_ItemAdded;
		}
		#region Common Properties
		protected string m_ElementName;
		/// <summary>
		/// Reads the instance through the parent, so it throws when Parent is null; the explicit
		/// IK2BInstanceElement version below returns null in that case instead.
		/// </summary>
		public GarroTixInstance Instance { get { return ((IGarroTixInstanceElement)Parent).Instance; } }
		IK2BInstance IK2BInstanceElement.Instance { get { return Parent != null ? ((IK2BInstanceElement)Parent).Instance : null; } }
		
		/// <summary>
		/// Casts through object so that any class type compiles; a non-null Instance that is not a
		/// TData throws InvalidCastException, while a null Instance comes back as null.
		/// </summary>
		public TData GetInstance<TData>()
			where TData : class
		{
			return (TData)(object)Instance;
		}

		private ColumnsElement m_Parent;
		/// <summary>
		/// Assignable only from inside the assembly; this class never assigns it itself.
		/// </summary>
		public ColumnsElement Parent { get { return m_Parent; } internal set { m_Parent = value; } }
		IGarroTixInstanceElement IGarroTixInstanceElement.Parent { get { return Parent; } }
		IK2BInstanceElement IK2BInstanceElement.Parent { get { return Parent; } }
		IK2BInstanceElement IK2BInstanceElement.Clone() { return Clone(); }
		internal string ElementName { get { return m_ElementName; } }
		#endregion
		#region IColumnElement

		#region ResponsiveSizes property

		/// <summary>
		/// Each property below pairs a value field with an Is...Default flag. The public setter
		/// always clears the flag, even when the new value equals the default, and SaveAttribute
		/// skips any value still flagged as default.
		/// </summary>
		private K2BESResponsiveSizes m_ResponsiveSizes;
		private bool m_IsResponsiveSizesDefault;
		
		public K2BESResponsiveSizes ResponsiveSizes
		{
			get { return m_ResponsiveSizes; }
			set
			{
				m_ResponsiveSizes = value;
				m_IsResponsiveSizesDefault = false;
			}
		}
		#endregion
		#region Align property

		private string m_Align;
		private bool m_IsAlignDefault;
		/// <summary>
		/// Names for Align; Left is the initial value, and the setter does not check a value
		/// against these.
		/// </summary>
		public static class AlignValue
		{
			public const string Left = "Left";
			public const string Center = "Center";
			public const string Right = "Right";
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
		#endregion
		#region VerticalAlign property

		private string m_VerticalAlign;
		private bool m_IsVerticalAlignDefault;
		/// <summary>
		/// Names for VerticalAlign; Top is the initial value, and the setter accepts any string.
		/// </summary>
		public static class VerticalAlignValue
		{
			public const string BaseLine = "BaseLine";
			public const string Bottom = "Bottom";
			public const string Middle = "Middle";
			public const string Top = "Top";
		}
		public string VerticalAlign
		{
			get { return m_VerticalAlign; }
			set
			{
				m_VerticalAlign = value;
				m_IsVerticalAlignDefault = false;
			}
		}
		#endregion
		#region Width property

		private string m_Width;
		private bool m_IsWidthDefault;
		
		public string Width
		{
			get { return m_Width; }
			set
			{
				m_Width = value;
				m_IsWidthDefault = false;
			}
		}
		#endregion
		#region Height property

		private string m_Height;
		private bool m_IsHeightDefault;
		
		public string Height
		{
			get { return m_Height; }
			set
			{
				m_Height = value;
				m_IsHeightDefault = false;
			}
		}
		#endregion
		
		/// <summary>
		/// Single ordered store for all child kinds; its order is the order in which SaveTo writes
		/// children, and each typed view below keeps that order.
		/// </summary>
		private BaseCollection<IGarroTixInstanceElement> m_Items;
		
		#region Attributes
		/// <summary>
		/// Builds a new read-only list on every access by scanning all items, so each read costs a
		/// pass over the children, and a list already obtained does not show later additions.
		/// </summary>
		public IBaseCollection<AttributeElement> Attributes
		{
			get
			{
				IBaseCollection<AttributeElement> list = new BaseCollection<AttributeElement>();
				foreach (IGarroTixInstanceElement item in m_Items)
				{
					if (item is AttributeElement)
						list.Add((AttributeElement)item);
				}
				return list.AsReadOnly();
			}
		}
		#endregion
		#region Variables
		/// <summary>
		/// Same filtering as Attributes, keeping only variable children in item order.
		/// </summary>
		public IBaseCollection<VariableInFormSectionElement> Variables
		{
			get
			{
				IBaseCollection<VariableInFormSectionElement> list = new BaseCollection<VariableInFormSectionElement>();
				foreach (IGarroTixInstanceElement item in m_Items)
				{
					if (item is VariableInFormSectionElement)
						list.Add((VariableInFormSectionElement)item);
				}
				return list.AsReadOnly();
			}
		}
		#endregion
		#region LineSeparators
		public IBaseCollection<LineSeparatorElement> LineSeparators
		{
			get
			{
				IBaseCollection<LineSeparatorElement> list = new BaseCollection<LineSeparatorElement>();
				foreach (IGarroTixInstanceElement item in m_Items)
				{
					if (item is LineSeparatorElement)
						list.Add((LineSeparatorElement)item);
				}
				return list.AsReadOnly();
			}
		}
		#endregion
		#region Groups
		public IBaseCollection<GroupElement> Groups
		{
			get
			{
				IBaseCollection<GroupElement> list = new BaseCollection<GroupElement>();
				foreach (IGarroTixInstanceElement item in m_Items)
				{
					if (item is GroupElement)
						list.Add((GroupElement)item);
				}
				return list.AsReadOnly();
			}
		}
		#endregion
		#region Columns
		public IBaseCollection<ColumnsElement> Columns
		{
			get
			{
				IBaseCollection<ColumnsElement> list = new BaseCollection<ColumnsElement>();
				foreach (IGarroTixInstanceElement item in m_Items)
				{
					if (item is ColumnsElement)
						list.Add((ColumnsElement)item);
				}
				return list.AsReadOnly();
			}
		}
		#endregion
		#region Tabs
		public IBaseCollection<TabsElement> Tabs
		{
			get
			{
				IBaseCollection<TabsElement> list = new BaseCollection<TabsElement>();
				foreach (IGarroTixInstanceElement item in m_Items)
				{
					if (item is TabsElement)
						list.Add((TabsElement)item);
				}
				return list.AsReadOnly();
			}
		}
		#endregion
		/// <summary>
		/// Returns the live child list, unlike the filtered views, so adding through it also fires
		/// Items_ItemAdded and sets the parent.
		/// </summary>
		public IBaseCollection<IGarroTixInstanceElement> Items
		{
			get { return m_Items; }
		}

		
		
		#endregion
		#region IEnumerable<IGarroTixInstanceElement> Members

		public System.Collections.Generic.IEnumerator<IGarroTixInstanceElement> GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		#endregion
		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return ((System.Collections.IEnumerable)m_Items).GetEnumerator();
		}

		#endregion
		/// <summary>
		/// Adding goes through m_Items, so the ItemAdded handler either sets the child's Parent or
		/// throws for an unsupported type.
		/// </summary>
		public void Add(IGarroTixInstanceElement item)
		{
			m_Items.Add(item);
		}
		public AttributeElement AddAttribute()
		{
			AttributeElement el = new AttributeElement();
			m_Items.Add(el);
			return el;
		}
		public AttributeElement AddAttribute(Attribute attribute)
		{
			AttributeElement el = new AttributeElement(attribute);
			m_Items.Add(el);
			return el;
		}

		/// <summary>
		/// Searches a freshly built Attributes view and returns the first element whose Attribute
		/// == the argument, in item order.
		/// </summary>
		public AttributeElement FindAttribute(Attribute attribute)
		{
			return Attributes.Find(delegate(AttributeElement attributeElement) { return attributeElement.Attribute == attribute; });
		}
		private void Attributes_ItemAdded(object sender, CollectionItemEventArgs<AttributeElement> e)
		{
			e.Data.Parent = this;
		}
		public VariableInFormSectionElement AddVariableInFormSection()
		{
			VariableInFormSectionElement el = new VariableInFormSectionElement();
			m_Items.Add(el);
			return el;
		}
		public VariableInFormSectionElement AddVariableInFormSection(string name)
		{
			VariableInFormSectionElement el = new VariableInFormSectionElement(name);
			m_Items.Add(el);
			return el;
		}

		/// <summary>
		/// Matches on Name with case-sensitive ordinal string equality and takes the first match in
		/// item order.
		/// </summary>
		public VariableInFormSectionElement FindVariableInFormSection(string name)
		{
			return Variables.Find(delegate(VariableInFormSectionElement variableInFormSectionElement) { return variableInFormSectionElement.Name == name; });
		}
		private void Variables_ItemAdded(object sender, CollectionItemEventArgs<VariableInFormSectionElement> e)
		{
			e.Data.Parent = this;
		}
		public LineSeparatorElement AddLineSeparator()
		{
			LineSeparatorElement el = new LineSeparatorElement();
			m_Items.Add(el);
			return el;
		}
		private void LineSeparators_ItemAdded(object sender, CollectionItemEventArgs<LineSeparatorElement> e)
		{
			e.Data.Parent = this;
		}
		public GroupElement AddGroup()
		{
			GroupElement el = new GroupElement();
			m_Items.Add(el);
			return el;
		}
		private void Groups_ItemAdded(object sender, CollectionItemEventArgs<GroupElement> e)
		{
			e.Data.Parent = this;
		}
		public ColumnsElement AddColumns()
		{
			ColumnsElement el = new ColumnsElement();
			m_Items.Add(el);
			return el;
		}
		private void Columns_ItemAdded(object sender, CollectionItemEventArgs<ColumnsElement> e)
		{
			e.Data.Parent = this;
		}
		public TabsElement AddTabs()
		{
			TabsElement el = new TabsElement();
			m_Items.Add(el);
			return el;
		}
		private void Tabs_ItemAdded(object sender, CollectionItemEventArgs<TabsElement> e)
		{
			e.Data.Parent = this;
		}

		/// <summary>
		/// Sole place where children get their parent: each supported kind gets Parent = this, and
		/// any other type throws PatternInstanceException. This is how the column limits its
		/// children to six kinds.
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
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), this.GetType()));
		}

		#region InternalPath
		
		/// <summary>
		/// Path of the backing pattern element, refreshed on every load and save.
		/// </summary>
		private string m_InternalPath;
		
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}
		#endregion
		/// <summary>
		/// Fills this column from a pattern element of type Column. Initialize clears the old state
		/// first, then each property value and its default flag are copied from the element's
		/// attributes, so a property left at its default in the element stays flagged default here.
		/// Children are recreated by name and added through Add, which parents them, and names
		/// outside the six cases are ignored.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			this.InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Column")
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Column"));

			this.Initialize();
			m_ElementName = element.Name;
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
			// Case matters: attribute, variable and lineSeparator are lowercase while Group,
			// Columns and Tabs are capitalised, matching the names SaveTo writes.
			foreach (PatternInstanceElement childElement in element.Children)
			{
				switch (childElement.Name)
				{
					case "attribute":
						AttributeElement newAttributeElement = new AttributeElement();
						newAttributeElement.LoadFrom(childElement);
						Add(newAttributeElement);
						break;
					case "variable":
						VariableInFormSectionElement newVariableInFormSectionElement = new VariableInFormSectionElement();
						newVariableInFormSectionElement.LoadFrom(childElement);
						Add(newVariableInFormSectionElement);
						break;
					case "lineSeparator":
						LineSeparatorElement newLineSeparatorElement = new LineSeparatorElement();
						newLineSeparatorElement.LoadFrom(childElement);
						Add(newLineSeparatorElement);
						break;
					case "Group":
						GroupElement newGroupElement = new GroupElement();
						newGroupElement.LoadFrom(childElement);
						Add(newGroupElement);
						break;
					case "Columns":
						ColumnsElement newColumnsElement = new ColumnsElement();
						newColumnsElement.LoadFrom(childElement);
						Add(newColumnsElement);
						break;
					case "Tabs":
						TabsElement newTabsElement = new TabsElement();
						newTabsElement.LoadFrom(childElement);
						Add(newTabsElement);
						break;
				}
			}
		}
		/// <summary>
		/// Writes this column into a pattern element of type Column; a serializing marker property
		/// is set at the start of the write and reset at the end.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Column")
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Column"));

			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			// Only properties changed since load or construction are stored. For example, a column
			// whose Align was explicitly set to Left still writes align=Left, while a freshly
			// constructed column writes none of these five.
			SaveAttribute(element, "responsiveSizes", m_ResponsiveSizes, m_IsResponsiveSizesDefault);
			SaveAttribute(element, "align", m_Align, m_IsAlignDefault);
			SaveAttribute(element, "verticalAlign", m_VerticalAlign, m_IsVerticalAlignDefault);
			SaveAttribute(element, "width", m_Width, m_IsWidthDefault);
			SaveAttribute(element, "height", m_Height, m_IsHeightDefault);

			// Children are written in list order, each as a new child element named with the same
			// name LoadFrom switches on.
			foreach (IGarroTixInstanceElement childElement in m_Items)
			{
				if (childElement is AttributeElement)
				{
					PatternInstanceElement newElement = element.Children.AddNewElement("attribute");
					((AttributeElement)childElement).SaveTo(newElement);
				}
				else
					if (childElement is VariableInFormSectionElement)
				{
					PatternInstanceElement newElement = element.Children.AddNewElement("variable");
					((VariableInFormSectionElement)childElement).SaveTo(newElement);
				}
				else
						if (childElement is LineSeparatorElement)
				{
					PatternInstanceElement newElement = element.Children.AddNewElement("lineSeparator");
					((LineSeparatorElement)childElement).SaveTo(newElement);
				}
				else
							if (childElement is GroupElement)
				{
					PatternInstanceElement newElement = element.Children.AddNewElement("Group");
					((GroupElement)childElement).SaveTo(newElement);
				}
				else
								if (childElement is ColumnsElement)
				{
					PatternInstanceElement newElement = element.Children.AddNewElement("Columns");
					((ColumnsElement)childElement).SaveTo(newElement);
				}
				else
									if (childElement is TabsElement)
				{
					PatternInstanceElement newElement = element.Children.AddNewElement("Tabs");
					((TabsElement)childElement).SaveTo(newElement);
				}
			}
			// The path is read after the write so that it reflects the element just saved.
			this.InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			// The element type is saved in the Element.Type and not as an attribute, so 
			// it is not necessary to save attributes that are equal to their default values.
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}
		/// <summary>
		/// Builds a detached copy. Properties go through the public setters, so every copied
		/// property is flagged non-default and will be saved if non-null; element name,
		/// InternalPath and Parent are not copied. Children are cloned recursively and re-added,
		/// which sets their Parent to the clone.
		/// </summary>
		public ColumnElement Clone()
		{
			ColumnElement clone = new ColumnElement();
			clone.ResponsiveSizes = ResponsiveSizes;
			clone.Align = Align;
			clone.VerticalAlign = VerticalAlign;
			clone.Width = Width;
			clone.Height = Height;
			foreach (IGarroTixInstanceElement childElement in this)
				clone.Add(childElement.Clone());
			return clone;
		}
		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Resolves a path one segment at a time: the first segment is parsed into a child name and
		/// an index, then removed from the caller's list before recursing. The index counts only
		/// children of that kind; with items [attribute, Group, attribute], attribute index 1 is
		/// the third item. An unknown name throws, and a known name with an out-of-range index
		/// returns null.
		/// </summary>
		internal object GetElement(System.Collections.Generic.List<string> path)
		{
			// An empty path means this column itself is the target.
			if (path.Count == 0)
				return this;
			string childElementName;
			int ind;
			GarroTixInstance.ParseChildPath(path[0], out childElementName, out ind);
			path.RemoveAt(0);
			switch (childElementName)
			{
				case "attribute":
					if (this.Attributes != null && ind >= 0 && ind < this.Attributes.Count)
						return this.Attributes[ind].GetElement(path);
					break;
				case "variable":
					if (this.Variables != null && ind >= 0 && ind < this.Variables.Count)
						return this.Variables[ind].GetElement(path);
					break;
				case "lineSeparator":
					if (this.LineSeparators != null && ind >= 0 && ind < this.LineSeparators.Count)
						return this.LineSeparators[ind].GetElement(path);
					break;
				case "Group":
					if (this.Groups != null && ind >= 0 && ind < this.Groups.Count)
						return this.Groups[ind].GetElement(path);
					break;
				case "Columns":
					if (this.Columns != null && ind >= 0 && ind < this.Columns.Count)
						return this.Columns[ind].GetElement(path);
					break;
				case "Tabs":
					if (this.Tabs != null && ind >= 0 && ind < this.Tabs.Count)
						return this.Tabs[ind].GetElement(path);
					break;
				default:
					throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childElementName, this.GetType()));
			}
			// Reached only when the index check fails.
			return null;
		}

		#region IToString

		/// <summary>
		/// Fixed label, independent of the element's name or content.
		/// </summary>
		public override string ToString()
		{
			return "Column";
		}

		#endregion

		public override string GetWidth()
		{
			return this.Width;
		}

		public override string GetHeight()
		{
			return this.Height;
		}

		public override string GetAlign()
		{
			return this.Align;
		}

		public override string GetVerticalAlign()
		{
			return this.VerticalAlign;
		}

		/// <summary>
		/// Wraps the filtered groups in a new collection typed as the common base.
		/// </summary>
		public override IBaseCollection<CommonGroup> GetGroups()
		{
			return new BaseCollection<CommonGroup>(this.Groups.ConvertEnumerable<CommonGroup>());
		}

		public override LanviRaResponsiveSizes GetLanviRaResponsiveSizes()
		{
			return this.ResponsiveSizes;
		}

		/// <summary>
		/// Combines the parent's control name with this column's position in the parent's Columns;
		/// for example, control name Cols and position 2 give Cols2. Throws if Parent is null.
		/// </summary>
		public override string GetUniqueName()
		{
			return Parent.ControlName + Parent.Columns.IndexOf(this).ToString();
		}

		/// <summary>
		/// Builds a new collection on each read, converting every item to IK2BInstanceElement.
		/// </summary>
		public override IBaseCollection<IK2BInstanceElement> IItems
		{
			get { return new BaseCollection<IK2BInstanceElement>(this.Items.ConvertEnumerable<IK2BInstanceElement>()); }
		}
	}
}
