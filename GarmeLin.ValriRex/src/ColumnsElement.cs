// The "Columns" element of an instance (a row of columns in an attributes section, a group, a tab,
// a column or beside a line separator), loaded, saved, cloned and walked by AttributesInFormSectionElement,
// GroupElement, TabElement, ColumnElement and LineSeparatorElement. Like its siblings 009's ColumnsElement and
// TabsElement, it is a container of one kind of child (here ColumnElement, whose Parent is this class), over
// 008's CommonColumns, which lays the columns out.
using System;
using System.Collections.Generic;
using Artech.Common.Collections;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.ValriRex
{
	public class ColumnsElement : CommonColumns, IValriRexInstanceElement
	{
		public ColumnsElement()
		{
			Initialize();
		}

		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_ControlName = "";
			m_IsControlNameDefault = true;
			m_ThemeClass = "";
			m_IsThemeClassDefault = true;
			m_ResponsiveSizes = null;
			m_IsResponsiveSizesDefault = true;
			m_Columns = new BaseCollection<ColumnElement>();
			m_Columns.ItemAdded += Columns_ItemAdded;
		}

		protected string m_ElementName;
		private IValriRexInstanceElement m_Parent;
		private string m_InternalPath;

		public ValriRexInstance Instance { get { return Parent.Instance; } }
		IK2BInstance IK2BInstanceElement.Instance { get { return ((IK2BInstanceElement)Parent)?.Instance; } }

		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)Instance;
		}

		public IValriRexInstanceElement Parent { get { return m_Parent; } internal set { m_Parent = value; } }
		IValriRexInstanceElement IValriRexInstanceElement.Parent { get { return Parent; } }
		IK2BInstanceElement IK2BInstanceElement.Parent { get { return Parent; } }
		IK2BInstanceElement IK2BInstanceElement.Clone() { return Clone(); }
		IValriRexInstanceElement IValriRexInstanceElement.Clone() { return Clone(); }

		internal string ElementName { get { return m_ElementName; } }

		public string InternalPath { get { return m_InternalPath; } internal set { m_InternalPath = value; } }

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

		private ValriRexResponsiveSizes m_ResponsiveSizes;
		private bool m_IsResponsiveSizesDefault;
		public ValriRexResponsiveSizes ResponsiveSizes
		{
			get { return m_ResponsiveSizes; }
			set { m_ResponsiveSizes = value; m_IsResponsiveSizesDefault = false; }
		}

		private BaseCollection<ColumnElement> m_Columns;
		public IBaseCollection<ColumnElement> Columns { get { return m_Columns; } }

		public ColumnElement AddColumn()
		{
			ColumnElement column = new ColumnElement();
			m_Columns.Add(column);
			return column;
		}

		private void Columns_ItemAdded(object sender, CollectionItemEventArgs<ColumnElement> e)
		{
			e.Data.Parent = this;
		}

		internal void LoadFrom(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Columns")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Columns"));
			InternalPath = element.InternalPath;
			Initialize();
			m_ElementName = element.Name;
			m_ControlName = element.Attributes.GetPropertyValue<string>("controlName");
			m_IsControlNameDefault = element.Attributes.IsPropertyDefault("controlName");
			m_ThemeClass = element.Attributes.GetPropertyValue<string>("themeClass");
			m_IsThemeClassDefault = element.Attributes.IsPropertyDefault("themeClass");
			m_ResponsiveSizes = element.Attributes.GetPropertyValue<ValriRexResponsiveSizes>("responsiveSizes");
			m_IsResponsiveSizesDefault = element.Attributes.IsPropertyDefault("responsiveSizes");
			foreach (PatternInstanceElement child in element.Children)
			{
				if (child.Name == "Column")
				{
					ColumnElement column = new ColumnElement();
					column.LoadFrom(child);
					Columns.Add(column);
				}
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Columns")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Columns"));
			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "controlName", m_ControlName, m_IsControlNameDefault);
			SaveAttribute(element, "themeClass", m_ThemeClass, m_IsThemeClassDefault);
			SaveAttribute(element, "responsiveSizes", m_ResponsiveSizes, m_IsResponsiveSizesDefault);
			foreach (ColumnElement column in Columns)
				column.SaveTo(element.Children.AddNewElement("Column"));
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		public ColumnsElement Clone()
		{
			ColumnsElement clone = new ColumnsElement();
			clone.ControlName = ControlName;
			clone.ThemeClass = ThemeClass;
			clone.ResponsiveSizes = ResponsiveSizes;
			foreach (ColumnElement column in Columns)
				clone.Columns.Add(column.Clone());
			return clone;
		}

		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;
			string childName;
			int index;
			ValriRexInstance.ParseChildPath(path[0], out childName, out index);
			path.RemoveAt(0);
			if (childName != "Column")
				throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
			if (index >= 0 && index < Columns.Count)
				return Columns[index].GetElement(path);
			return null;
		}

		public override string ToString()
		{
			return "Columns";
		}

		public override string GetControlName()
		{
			return ControlName;
		}

		public override string GetThemeClass()
		{
			return ThemeClass;
		}

		public override LanviRaResponsiveSizes GetLanviRaResponsiveSizes()
		{
			return ResponsiveSizes;
		}

		public override IBaseCollection<CommonColumn> GetColumns()
		{
			return new BaseCollection<CommonColumn>(Columns.ConvertEnumerable<CommonColumn>());
		}

		public override IBaseCollection<IK2BInstanceElement> IItems
		{
			get { return new BaseCollection<IK2BInstanceElement>(Columns.ConvertEnumerable<IK2BInstanceElement>()); }
		}
	}
}
