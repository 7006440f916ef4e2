/*
 * Holds one form section of a pattern instance as an ordered, mixed list of child elements
 * (attributes, variables, line separators, groups, columns and tabs) plus two optional settings: a
 * descriptions layout and responsive sizes. Every child goes into one collection whose ItemAdded
 * handler sets the child's Parent to this section and rejects any other type, and the typed
 * properties are filtered read-only snapshots of that list. LoadFrom and SaveTo convert between
 * this object and a PatternInstanceElement of type "AttributesInFormSection", using the same child
 * names that GetElement uses to walk a path. Instance and model lookups go up through Parent, so
 * they work only once the section is attached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;

namespace GarmeLin.GarroTix
{
	public class AttributesInFormSectionElement : CommonAttributesInFormSection,
		IEnumerable<IGarroTixInstanceElement>, IGarroTixInstanceElement, GarmeLin.SELDAZO.Common.IK2BInstanceElement
	{
		protected string m_ElementName;
		private string m_DescriptionsLayout;
		/// <summary>
		/// True while the descriptions layout has not been set explicitly; SaveAttribute skips
		/// writing the value while this stays true.
		/// </summary>
		private bool m_IsDescriptionsLayoutDefault;
		private K2BESResponsiveSizes m_ResponsiveSizes;
		private bool m_IsResponsiveSizesDefault;
		/// <summary>
		/// Single ordered store for all kinds of children; insertion order is the order SaveTo
		/// writes them and the order the typed views return them.
		/// </summary>
		private BaseCollection<IGarroTixInstanceElement> m_Items;
		private IGarroTixInstanceElement m_Parent;
		private string m_InternalPath;

		public AttributesInFormSectionElement()
		{
			Initialize();
		}

		/// <summary>
		/// Replaces the child collection with a new empty one, so calling it on a populated section
		/// drops all children, and resets both settings and their default flags. The handler must
		/// be attached to each new collection, or added children would get no Parent and
		/// unsupported types would not be rejected.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_DescriptionsLayout = "<default>";
			m_IsDescriptionsLayoutDefault = true;
			m_ResponsiveSizes = null;
			m_IsResponsiveSizesDefault = true;
			m_Items = new BaseCollection<IGarroTixInstanceElement>();
			m_Items.ItemAdded += new EventHandler<CollectionItemEventArgs<IGarroTixInstanceElement>>(Items_ItemAdded);
		}

		public GarroTixInstance Instance
		{
			// Walks up the Parent chain, so this throws a NullReferenceException on a section that
			// has not been attached to a parent yet.
			get { return Parent.Instance; }
		}

		GarmeLin.SELDAZO.Common.IK2BInstance IK2BInstanceElement.Instance
		{
			// Unlike the public Instance, this returns null instead of throwing when Parent is
			// null or is not an IK2BInstanceElement.
			get { return (Parent as GarmeLin.SELDAZO.Common.IK2BInstanceElement)?.Instance; }
		}

		public TData GetInstance<TData>() where TData : class
		{
			// The cast throws if TData is not compatible with GarroTixInstance.
			return (TData)(object)Instance;
		}

		public IGarroTixInstanceElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get { return this.Parent; }
		}

		GarmeLin.SELDAZO.Common.IK2BInstanceElement IK2BInstanceElement.Parent
		{	
			get { return this.Parent; }
		}

		GarmeLin.SELDAZO.Common.IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return this.Clone();
		}

		internal string ElementName
		{
			get{ return m_ElementName; }
		}

		public static class DescriptionsLayoutValue
		{
			/// <summary>
			/// Matches the initial value Initialize assigns, so a fresh section reports
			/// "&lt;default&gt;" until something else is set.
			/// </summary>
			public const string Default = "<default>";
			public const string Left = "Left";
			public const string Top = "Top";
		}

		public string DescriptionsLayout
		{
			get { return m_DescriptionsLayout; }
			// Any assignment, even of the default text, clears the default flag, which makes
			// SaveTo write the value.
			set { m_DescriptionsLayout = value;  m_IsDescriptionsLayoutDefault = false;}
		}

		public K2BESResponsiveSizes ResponsiveSizes
		{
			get { return m_ResponsiveSizes; }
			set { m_ResponsiveSizes = value;  m_IsResponsiveSizesDefault = false;}
		}

		public IBaseCollection<AttributeElement> Attributes
		{
			get 
			{
				// Builds a fresh read-only snapshot on each call, keeping only AttributeElement
				// items in their original order; later additions through Items do not appear in a
				// snapshot already taken. The other typed views below follow the same pattern.
				IBaseCollection<AttributeElement> items = new BaseCollection<AttributeElement>();
				foreach (IGarroTixInstanceElement item in m_Items)
				{
					if (item is AttributeElement)
						items.Add(item as AttributeElement);
				}
				return items.AsReadOnly();
			}
		}

		public IBaseCollection<VariableInFormSectionElement> Variables
		{
			get 
			{
				IBaseCollection<VariableInFormSectionElement> items = new BaseCollection<VariableInFormSectionElement>();
				foreach (IGarroTixInstanceElement item in m_Items)
				{
					if (item is VariableInFormSectionElement)
						items.Add(item as VariableInFormSectionElement);
				}
				return items.AsReadOnly();
			}
		}

		public IBaseCollection<LineSeparatorElement> LineSeparators
		{
			get 
			{
				IBaseCollection<LineSeparatorElement> items = new BaseCollection<LineSeparatorElement>();
				foreach (IGarroTixInstanceElement item in m_Items)
				{
					if (item is LineSeparatorElement)
						items.Add(item as LineSeparatorElement);
				}
				return items.AsReadOnly();
			}
		}

		public IBaseCollection<GroupElement> Groups
		{
			get 
			{
				IBaseCollection<GroupElement> items = new BaseCollection<GroupElement>();
				foreach (IGarroTixInstanceElement item in m_Items)
				{
					if (item is GroupElement)
						items.Add(item as GroupElement);
				}
				return items.AsReadOnly();
			}
		}

		public IBaseCollection<ColumnsElement> Columns
		{
			get 
			{
				IBaseCollection<ColumnsElement> items = new BaseCollection<ColumnsElement>();
				foreach (IGarroTixInstanceElement item in m_Items)
				{
					if (item is ColumnsElement)
						items.Add(item as ColumnsElement);
				}
				return items.AsReadOnly();
			}
		}

		public IBaseCollection<TabsElement> Tabs
		{
			get
			{
				IBaseCollection<TabsElement> items = new BaseCollection<TabsElement>();
				foreach (IGarroTixInstanceElement item in m_Items)
				{
					if (item is TabsElement)
						items.Add(item as TabsElement);
				}
				return items.AsReadOnly();
			}
		}

		public IBaseCollection<IGarroTixInstanceElement> Items
		{
			get 
			{
				// Returns the live collection, so adding through it also runs Items_ItemAdded and
				// sets the child's Parent.
				return m_Items;
			}
		}

		public IEnumerator<IGarroTixInstanceElement> GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		System.Collections.IEnumerator IEnumerable.GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		public void Add(IGarroTixInstanceElement item)
		{
			m_Items.Add(item);
		}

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

		public AttributeElement FindAttribute(Artech.Genexus.Common.Objects.Attribute attribute)
		{
			// Returns the first attribute element whose Attribute compares equal to the argument
			// with ==.
			return Attributes.Find(attributeElement => { return attributeElement.Attribute == attribute; });
		}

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

		public VariableInFormSectionElement FindVariableInFormSection(string name)
		{
			return Variables.Find(variableInFormSectionElement => { return variableInFormSectionElement.Name == name; });
		}

		private void Variables_ItemAdded(object sender, CollectionItemEventArgs<VariableInFormSectionElement> e)
		{
			e.Data.Parent = this;
		}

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

		/// <summary>
		/// Every insertion into m_Items goes through here, whether from Add, an Add method,
		/// LoadFrom or Clone. An item of an unsupported type makes the insertion throw a
		/// PatternInstanceException out of the adding call.
		/// </summary>
		private void Items_ItemAdded(object sender, CollectionItemEventArgs<IGarroTixInstanceElement> e)
		{
			if (e.Data is AttributeElement)
			{
				((AttributeElement)e.Data).Parent = this;
			}
			else if (e.Data is VariableInFormSectionElement)
			{
				((VariableInFormSectionElement)e.Data).Parent = this;
			}
			else if (e.Data is LineSeparatorElement)
			{
				((LineSeparatorElement)e.Data).Parent = this;
			}
			else if (e.Data is GroupElement)
			{
				((GroupElement)e.Data).Parent = this;
			}
			else if (e.Data is ColumnsElement)
			{
				((ColumnsElement)e.Data).Parent = this;
			}
			else if (e.Data is TabsElement)
			{
				((TabsElement)e.Data).Parent = this;
			}
			else
			{
				throw new PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), GetType()));
			}
		}

		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "AttributesInFormSection")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "AttributesInFormSection"));

			// Clears any existing children before loading, so loading twice does not duplicate
			// them.
			Initialize();
			m_ElementName = element.Name;
			// The setter clears the default flag, so the next line must follow it to restore the
			// element's real default state; swapping the two lines would mark every loaded value
			// as explicit.
			DescriptionsLayout = element.Attributes.GetPropertyValue<string>("descriptionsLayout");
			m_IsDescriptionsLayoutDefault = element.Attributes.IsPropertyDefault("descriptionsLayout");
			ResponsiveSizes = element.Attributes.GetPropertyValue<K2BESResponsiveSizes>("responsiveSizes");
			m_IsResponsiveSizesDefault = element.Attributes.IsPropertyDefault("responsiveSizes");

			// Children are added in document order, which keeps the same interleaving of kinds
			// that SaveTo wrote. A child whose name is not one of the six cases is skipped without
			// error.
			foreach (PatternInstanceElement subElement in element.Children)
			{
				switch (subElement.Name)
				{
					case "attribute":
						{
							AttributeElement child = new AttributeElement();
							child.LoadFrom(subElement);
							Add(child);
							break;
						}

					case "variable":
						{
							VariableInFormSectionElement child = new VariableInFormSectionElement();
							child.LoadFrom(subElement);
							Add(child);
							break;
						}

					case "lineSeparator":
						{
							LineSeparatorElement child = new LineSeparatorElement();
							child.LoadFrom(subElement);
							Add(child);
							break;
						}

					case "Group":
						{
							GroupElement child = new GroupElement();
							child.LoadFrom(subElement);
							Add(child);
							break;
						}

					case "Columns":
						{
							ColumnsElement child = new ColumnsElement();
							child.LoadFrom(subElement);
							Add(child);
							break;
						}

					case "Tabs":
						{
							TabsElement child = new TabsElement();
							child.LoadFrom(subElement);
							Add(child);
							break;
						}
				}
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "AttributesInFormSection")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "AttributesInFormSection"));

			// Clears the target first, so whatever it held before is replaced rather than merged.
			element.Initialize();
			// This flag is raised for the duration of the writes and lowered at the end,
			// bracketing the serialization of the settings and all children.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "descriptionsLayout", m_DescriptionsLayout, m_IsDescriptionsLayoutDefault);
			SaveAttribute(element, "responsiveSizes", m_ResponsiveSizes, m_IsResponsiveSizesDefault);
			// Child element names here must match those in LoadFrom and GetElement; for example, a
			// GroupElement is written as "Group" and read back by the "Group" case.
			foreach (IGarroTixInstanceElement item in m_Items)
			{
				if (item is AttributeElement)
				{
					PatternInstanceElement subElement = element.Children.AddNewElement("attribute");
					((AttributeElement)item).SaveTo(subElement);
				}
				else if (item is VariableInFormSectionElement)
				{
					PatternInstanceElement subElement = element.Children.AddNewElement("variable");
					((VariableInFormSectionElement)item).SaveTo(subElement);
				}
				else if (item is LineSeparatorElement)
				{
					PatternInstanceElement subElement = element.Children.AddNewElement("lineSeparator");
					((LineSeparatorElement)item).SaveTo(subElement);
				}
				else if (item is GroupElement)
				{
					PatternInstanceElement subElement = element.Children.AddNewElement("Group");
					((GroupElement)item).SaveTo(subElement);
				}
				else if (item is ColumnsElement)
				{
					PatternInstanceElement subElement = element.Children.AddNewElement("Columns");
					((ColumnsElement)item).SaveTo(subElement);
				}
				else if (item is TabsElement)
				{
					PatternInstanceElement subElement = element.Children.AddNewElement("Tabs");
					((TabsElement)item).SaveTo(subElement);
				}
			}
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes only explicit, non-null values. For example, after loading a section whose
		/// descriptionsLayout was default, the flag is true, nothing is written, and the saved
		/// element keeps its own default.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		public AttributesInFormSectionElement Clone()
		{
			AttributesInFormSectionElement CloneObject = new AttributesInFormSectionElement();
			// Assigning through the properties clears the copy's default flags, so a later SaveTo
			// of the clone writes both values whenever they are non-null.
			CloneObject.DescriptionsLayout = this.DescriptionsLayout;
			CloneObject.ResponsiveSizes = this.ResponsiveSizes;
			foreach (IGarroTixInstanceElement item in this)
			{
				// Each child is cloned and added through Add, so the handler sets the copies'
				// Parent to the new section rather than to this one.
				CloneObject.Add(item.Clone());
			}
			return CloneObject;
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Consumes the caller's list: the first segment is removed before recursing, so the list
		/// is shorter on return. The index counts only children of the named kind, so "attribute"
		/// with index 1 selects the second AttributeElement even when variables are interleaved
		/// between attributes.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string elementName;
			int elementIndex;
			GarroTixInstance.ParseChildPath(path[0], out elementName, out elementIndex);
			path.RemoveAt(0);
			switch (elementName)
			{
				case "attribute":
					if (Attributes != null && elementIndex >= 0 && elementIndex < Attributes.Count)
						return Attributes[elementIndex].GetElement(path);
					break;
				case "variable":
					if (Variables != null && elementIndex >= 0 && elementIndex < Variables.Count)
						return Variables[elementIndex].GetElement(path);
					break;
				case "lineSeparator":
					if (LineSeparators != null && elementIndex >= 0 && elementIndex < LineSeparators.Count)
						return LineSeparators[elementIndex].GetElement(path);
					break;
				case "Group":
					if (Groups != null && elementIndex >= 0 && elementIndex < Groups.Count)
						return Groups[elementIndex].GetElement(path);
					break;
				case "Columns":
					if (Columns != null && elementIndex >= 0 && elementIndex < Columns.Count)
						return Columns[elementIndex].GetElement(path);
					break;
				case "Tabs":
					if (Tabs != null && elementIndex >= 0 && elementIndex < Tabs.Count)
						return Tabs[elementIndex].GetElement(path);
					break;
				// An unknown name throws, while a known name with an out-of-range index falls
				// through and returns null.
				default:
					throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", elementName, GetType()));
			}
			return null;
		}

		public override string ToString()
		{
			return "Attributes";
		}

		public override IBaseCollection<CommonAttribute> GetAttributes()
		{
			return new BaseCollection<CommonAttribute>(Attributes.ConvertEnumerable<CommonAttribute>());
		}

		public override IBaseCollection<CommonGroup> GetGroups()
		{
			return new BaseCollection<CommonGroup>(Groups.ConvertEnumerable<CommonGroup>());
		}

		public override string GetUniqueName()
		{
			// The counter is shared by all sections and increments before use, so the first call
			// after ResetIndex yields "AttributesInFormSection1" and the next
			// "AttributesInFormSection2".
			return "AttributesInFormSection" + GetNextIndex();
		}

		public override LanviRaResponsiveSizes GetLanviRaResponsiveSizes()
		{
			return ResponsiveSizes;
		}

		/// <summary>
		/// Static, so its value persists across every section until ResetIndex sets it back to
		/// zero.
		/// </summary>
		private static int _UniqueNameIndex = 0;

		static int GetNextIndex()
		{
			_UniqueNameIndex++;
			return _UniqueNameIndex;
		}

		public static void ResetIndex()
		{
			_UniqueNameIndex = 0;
		}

		public override IBaseCollection<IK2BInstanceElement> IItems
		{
			get
			{
				// Builds a new collection on each call rather than exposing the live child list,
				// so adding to the result does not add a child here.
				return new BaseCollection<IK2BInstanceElement>(Items.ConvertEnumerable<IK2BInstanceElement>());
			}
		}

		protected override KBModel GetModel()
		{
			// Depends on Instance, so it needs an attached Parent chain just like the Instance
			// property.
			return Instance.Model;
		}
	}
}
