// The "Group" element of an instance (a captioned group of attributes, variables, line separators,
// groups, columns and tabs), loaded, saved and walked by AttributesInFormSectionElement, TabElement, ColumnElement
// and LineSeparatorElement. It holds the same children as ColumnElement (kept in one ordered list) and the
// same settings as 012's GroupElement (caption, control name, theme class and responsive sizes), over 008's CommonGroup.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Collections;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.GarroTix
{
	public class GroupElement : CommonGroup, IEnumerable<IGarroTixInstanceElement>, IGarroTixInstanceElement, IK2BInstanceElement
	{
		public GroupElement()
		{
			Initialize();
		}

		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Caption = @"";
			m_IsCaptionDefault = true;
			m_ControlName = @"";
			m_IsControlNameDefault = true;
			m_ThemeClass = @"";
			m_IsThemeClassDefault = true;
			m_ResponsiveSizes = null;
			m_IsResponsiveSizesDefault = true;
			m_Items = new BaseCollection<IGarroTixInstanceElement>();
			m_Items.ItemAdded += Items_ItemAdded;
		}

		#region Common Properties
		protected string m_ElementName;
		public GarroTixInstance Instance { get { return Parent.Instance; } }
		IK2BInstance IK2BInstanceElement.Instance { get { return Parent != null ? ((IK2BInstanceElement)Parent).Instance : null; } }
		public TData GetInstance<TData>()
			where TData : class
		{
			return (TData)(object)Instance;
		}
		private IGarroTixInstanceElement m_Parent;
		public IGarroTixInstanceElement Parent { get { return m_Parent; } internal set { m_Parent = value; } }
		IGarroTixInstanceElement IGarroTixInstanceElement.Parent { get { return Parent; } }
		IK2BInstanceElement IK2BInstanceElement.Parent { get { return Parent; } }
		IK2BInstanceElement IK2BInstanceElement.Clone() { return Clone(); }
		internal string ElementName { get { return m_ElementName; } }
		#endregion

		private string m_Caption;
		private bool m_IsCaptionDefault;
		public string Caption
		{
			get { return m_Caption; }
			set { m_Caption = value; m_IsCaptionDefault = false; }
		}

		private string m_ControlName;
		private bool m_IsControlNameDefault;
		public string ControlName
		{
			get { return m_ControlName; }
			set { m_ControlName = value; m_IsControlNameDefault = false; }
		}

		private string m_ThemeClass;
		private bool m_IsThemeClassDefault;
		public string ThemeClass
		{
			get { return m_ThemeClass; }
			set { m_ThemeClass = value; m_IsThemeClassDefault = false; }
		}

		private K2BESResponsiveSizes m_ResponsiveSizes;
		private bool m_IsResponsiveSizesDefault;
		public K2BESResponsiveSizes ResponsiveSizes
		{
			get { return m_ResponsiveSizes; }
			set { m_ResponsiveSizes = value; m_IsResponsiveSizesDefault = false; }
		}

		private BaseCollection<IGarroTixInstanceElement> m_Items;
		public IBaseCollection<IGarroTixInstanceElement> Items { get { return m_Items; } }

		private IBaseCollection<T> ItemsOf<T>() where T : IGarroTixInstanceElement
		{
			return new BaseCollection<T>(m_Items.OfType<T>()).AsReadOnly();
		}

		public IBaseCollection<AttributeElement> Attributes { get { return ItemsOf<AttributeElement>(); } }
		public IBaseCollection<VariableInFormSectionElement> Variables { get { return ItemsOf<VariableInFormSectionElement>(); } }
		public IBaseCollection<LineSeparatorElement> LineSeparators { get { return ItemsOf<LineSeparatorElement>(); } }
		public IBaseCollection<GroupElement> Groups { get { return ItemsOf<GroupElement>(); } }
		public IBaseCollection<ColumnsElement> Columns { get { return ItemsOf<ColumnsElement>(); } }
		public IBaseCollection<TabsElement> Tabs { get { return ItemsOf<TabsElement>(); } }

		public IEnumerator<IGarroTixInstanceElement> GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return ((System.Collections.IEnumerable)m_Items).GetEnumerator();
		}

		public void Add(IGarroTixInstanceElement item)
		{
			m_Items.Add(item);
		}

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
		private string m_InternalPath;
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}
		#endregion

		internal void LoadFrom(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Group")
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Group"));
			this.InternalPath = element.InternalPath;
			this.Initialize();
			m_ElementName = element.Name;
			m_Caption = element.Attributes.GetPropertyValue<string>("caption");
			m_IsCaptionDefault = element.Attributes.IsPropertyDefault("caption");
			m_ControlName = element.Attributes.GetPropertyValue<string>("controlName");
			m_IsControlNameDefault = element.Attributes.IsPropertyDefault("controlName");
			m_ThemeClass = element.Attributes.GetPropertyValue<string>("themeClass");
			m_IsThemeClassDefault = element.Attributes.IsPropertyDefault("themeClass");
			m_ResponsiveSizes = element.Attributes.GetPropertyValue<K2BESResponsiveSizes>("responsiveSizes");
			m_IsResponsiveSizesDefault = element.Attributes.IsPropertyDefault("responsiveSizes");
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
						VariableInFormSectionElement newVariableElement = new VariableInFormSectionElement();
						newVariableElement.LoadFrom(childElement);
						Add(newVariableElement);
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

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Group")
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Group"));
			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "caption", m_Caption, m_IsCaptionDefault);
			SaveAttribute(element, "controlName", m_ControlName, m_IsControlNameDefault);
			SaveAttribute(element, "themeClass", m_ThemeClass, m_IsThemeClassDefault);
			SaveAttribute(element, "responsiveSizes", m_ResponsiveSizes, m_IsResponsiveSizesDefault);
			foreach (IGarroTixInstanceElement childElement in m_Items)
			{
				if (childElement is AttributeElement)
					((AttributeElement)childElement).SaveTo(element.Children.AddNewElement("attribute"));
				else if (childElement is VariableInFormSectionElement)
					((VariableInFormSectionElement)childElement).SaveTo(element.Children.AddNewElement("variable"));
				else if (childElement is LineSeparatorElement)
					((LineSeparatorElement)childElement).SaveTo(element.Children.AddNewElement("lineSeparator"));
				else if (childElement is GroupElement)
					((GroupElement)childElement).SaveTo(element.Children.AddNewElement("Group"));
				else if (childElement is ColumnsElement)
					((ColumnsElement)childElement).SaveTo(element.Children.AddNewElement("Columns"));
				else if (childElement is TabsElement)
					((TabsElement)childElement).SaveTo(element.Children.AddNewElement("Tabs"));
			}
			this.InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		public GroupElement Clone()
		{
			GroupElement clone = new GroupElement();
			clone.Caption = Caption;
			clone.ControlName = ControlName;
			clone.ThemeClass = ThemeClass;
			clone.ResponsiveSizes = ResponsiveSizes;
			foreach (IGarroTixInstanceElement childElement in this)
				clone.Add(childElement.Clone());
			return clone;
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// As in ColumnElement, the index counts only children of the named kind.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;
			string childElementName;
			int ind;
			GarroTixInstance.ParseChildPath(path[0], out childElementName, out ind);
			path.RemoveAt(0);
			switch (childElementName)
			{
				case "attribute":
					return ind >= 0 && ind < Attributes.Count ? Attributes[ind].GetElement(path) : null;
				case "variable":
					return ind >= 0 && ind < Variables.Count ? Variables[ind].GetElement(path) : null;
				case "lineSeparator":
					return ind >= 0 && ind < LineSeparators.Count ? LineSeparators[ind].GetElement(path) : null;
				case "Group":
					return ind >= 0 && ind < Groups.Count ? Groups[ind].GetElement(path) : null;
				case "Columns":
					return ind >= 0 && ind < Columns.Count ? Columns[ind].GetElement(path) : null;
				case "Tabs":
					return ind >= 0 && ind < Tabs.Count ? Tabs[ind].GetElement(path) : null;
				default:
					throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childElementName, this.GetType()));
			}
		}

		public override string ToString()
		{
			return "Group";
		}

		#region CommonGroup Members
		public override LanviRaResponsiveSizes GetLanviRaResponsiveSizes()
		{
			return this.ResponsiveSizes;
		}

		public override string GetControlName()
		{
			return this.ControlName;
		}

		public override string GetCaption()
		{
			return this.Caption;
		}

		public override string GetThemeClass()
		{
			return this.ThemeClass;
		}

		public override IBaseCollection<IK2BInstanceElement> IItems
		{
			get { return new BaseCollection<IK2BInstanceElement>(this.Items.ConvertEnumerable<IK2BInstanceElement>()); }
		}
		#endregion
	}
}
