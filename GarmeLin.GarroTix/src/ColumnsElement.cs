// The "Columns" element of an instance (a row of columns in an attributes section, a tab, a column
// or beside a line separator), loaded, saved and walked by AttributesInFormSectionElement, TabElement, ColumnElement
// and LineSeparatorElement. Like TabsElement it is a container of one kind of child (here ColumnElement, whose
// Parent is this class), over 008's CommonColumns as 012's elements are.
using System;
using Artech.Common.Collections;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.GarroTix
{
	public class ColumnsElement : CommonColumns, IGarroTixInstanceElement, IK2BInstanceElement
	{
		public ColumnsElement()
		{
			Initialize();
		}

		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_ControlName = @"";
			m_IsControlNameDefault = true;
			m_ThemeClass = @"";
			m_IsThemeClassDefault = true;
			m_ResponsiveSizes = null;
			m_IsResponsiveSizesDefault = true;
			m_Columns = new BaseCollection<ColumnElement>();
			m_Columns.ItemAdded += Columns_ItemAdded;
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

		private BaseCollection<ColumnElement> m_Columns;
		public IBaseCollection<ColumnElement> Columns { get { return m_Columns; } }

		public ColumnElement AddColumn()
		{
			ColumnElement el = new ColumnElement();
			m_Columns.Add(el);
			return el;
		}

		private void Columns_ItemAdded(object sender, CollectionItemEventArgs<ColumnElement> e)
		{
			e.Data.Parent = this;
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
			if (element.Type != "Columns")
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Columns"));
			this.InternalPath = element.InternalPath;
			this.Initialize();
			m_ElementName = element.Name;
			m_ControlName = element.Attributes.GetPropertyValue<string>("controlName");
			m_IsControlNameDefault = element.Attributes.IsPropertyDefault("controlName");
			m_ThemeClass = element.Attributes.GetPropertyValue<string>("themeClass");
			m_IsThemeClassDefault = element.Attributes.IsPropertyDefault("themeClass");
			m_ResponsiveSizes = element.Attributes.GetPropertyValue<K2BESResponsiveSizes>("responsiveSizes");
			m_IsResponsiveSizesDefault = element.Attributes.IsPropertyDefault("responsiveSizes");
			LoadPropertiesFromPatternElement(element);
			foreach (PatternInstanceElement childElement in element.Children)
			{
				if (childElement.Name == "Column")
				{
					ColumnElement newColumnElement = new ColumnElement();
					newColumnElement.LoadFrom(childElement);
					this.Columns.Add(newColumnElement);
				}
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Columns")
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Columns"));
			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "controlName", m_ControlName, m_IsControlNameDefault);
			SaveAttribute(element, "themeClass", m_ThemeClass, m_IsThemeClassDefault);
			SaveAttribute(element, "responsiveSizes", m_ResponsiveSizes, m_IsResponsiveSizesDefault);
			foreach (ColumnElement childElement in this.Columns)
				childElement.SaveTo(element.Children.AddNewElement("Column"));
			this.InternalPath = element.InternalPath;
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
			foreach (ColumnElement childElement in this.Columns)
				clone.Columns.Add(childElement.Clone());
			return clone;
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return this.Clone();
		}

		internal object GetElement(System.Collections.Generic.List<string> path)
		{
			if (path.Count == 0)
				return this;
			string childElementName;
			int ind;
			GarroTixInstance.ParseChildPath(path[0], out childElementName, out ind);
			path.RemoveAt(0);
			if (childElementName != "Column")
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childElementName, this.GetType()));
			if (ind >= 0 && ind < this.Columns.Count)
				return this.Columns[ind].GetElement(path);
			return null;
		}

		public override string ToString()
		{
			return "Columns";
		}

		#region CommonColumns Members
		public override string GetControlName()
		{
			return this.ControlName;
		}

		public override string GetThemeClass()
		{
			return this.ThemeClass;
		}

		public override LanviRaResponsiveSizes GetLanviRaResponsiveSizes()
		{
			return this.ResponsiveSizes;
		}

		public override IBaseCollection<CommonColumn> GetColumns()
		{
			return new BaseCollection<CommonColumn>(this.Columns.ConvertEnumerable<CommonColumn>());
		}

		public override IBaseCollection<IK2BInstanceElement> IItems
		{
			get { return new BaseCollection<IK2BInstanceElement>(this.Columns.ConvertEnumerable<IK2BInstanceElement>()); }
		}
		#endregion
	}
}
