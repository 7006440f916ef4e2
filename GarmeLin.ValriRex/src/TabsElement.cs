// The "Tabs" element of an instance (a tab control in an attributes section, a group, a tab, a
// column or beside a line separator), loaded, saved, cloned and walked by AttributesInFormSectionElement,
// GroupElement, TabElement, ColumnElement and LineSeparatorElement.
// Like 009's TabsElement, it is a container of "Tab" children, whose Parent is this class, over 008's
// CommonTabs, which lays the tabs out.
using System;
using System.Collections.Generic;
using Artech.Common.Collections;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.ValriRex
{
	public class TabsElement : CommonTabs, IValriRexInstanceElement
	{
		public static class RenderValue
		{
			public const string Default = "Default";
			public const string Gxui = "gxui";
		}

		public TabsElement()
		{
			Initialize();
		}

		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_ControlName = "";
			m_IsControlNameDefault = true;
			m_Render = RenderValue.Default;
			m_IsRenderDefault = true;
			m_Tabs = new BaseCollection<TabElement>();
			m_Tabs.ItemAdded += Tabs_ItemAdded;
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

		private string m_Render;
		private bool m_IsRenderDefault;
		public string Render
		{
			get { return m_Render; }
			set { m_Render = value; m_IsRenderDefault = false; }
		}

		private BaseCollection<TabElement> m_Tabs;
		public IBaseCollection<TabElement> Tabs { get { return m_Tabs; } }

		public TabElement AddTab()
		{
			TabElement tab = new TabElement();
			m_Tabs.Add(tab);
			return tab;
		}

		private void Tabs_ItemAdded(object sender, CollectionItemEventArgs<TabElement> e)
		{
			e.Data.Parent = this;
		}

		internal void LoadFrom(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Tabs")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Tabs"));
			InternalPath = element.InternalPath;
			Initialize();
			m_ElementName = element.Name;
			m_ControlName = element.Attributes.GetPropertyValue<string>("ControlName");
			m_IsControlNameDefault = element.Attributes.IsPropertyDefault("ControlName");
			m_Render = element.Attributes.GetPropertyValue<string>("Render");
			m_IsRenderDefault = element.Attributes.IsPropertyDefault("Render");
			foreach (PatternInstanceElement child in element.Children)
			{
				if (child.Name == "Tab")
				{
					TabElement tab = new TabElement();
					tab.LoadFrom(child);
					Tabs.Add(tab);
				}
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Tabs")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Tabs"));
			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "ControlName", m_ControlName, m_IsControlNameDefault);
			SaveAttribute(element, "Render", m_Render, m_IsRenderDefault);
			foreach (TabElement tab in Tabs)
				tab.SaveTo(element.Children.AddNewElement("Tab"));
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		public TabsElement Clone()
		{
			TabsElement clone = new TabsElement();
			clone.ControlName = ControlName;
			clone.Render = Render;
			foreach (TabElement tab in Tabs)
				clone.Tabs.Add(tab.Clone());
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
			if (childName != "Tab")
				throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
			if (index >= 0 && index < Tabs.Count)
				return Tabs[index].GetElement(path);
			return null;
		}

		public override string ToString()
		{
			return "Tabs";
		}

		public override string GetRender()
		{
			return Render;
		}

		public override string GetControlName()
		{
			return ControlName;
		}

		public override IBaseCollection<CommonTab> GetBaseTabs()
		{
			return new BaseCollection<CommonTab>(Tabs.ConvertEnumerable<CommonTab>());
		}
	}
}
