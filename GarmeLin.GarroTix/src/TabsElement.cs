/*
 * Represents a tab strip in a pattern instance tree: a control name, a render mode and an ordered
 * list of TabElement children. LoadFrom fills it from a pattern element of type Tabs and recreates
 * only children named Tab, and SaveTo writes the same shape back, storing only properties changed
 * away from their defaults. Adding to the tab list, whether through AddTab, LoadFrom, Clone or the
 * exposed Tabs collection, fires Tabs_ItemAdded, which sets each tab's Parent to this node.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Unlike ColumnElement, its parent may be any IGarroTixInstanceElement.
	/// </summary>
	public class TabsElement : CommonTabs , IGarroTixInstanceElement, IK2BInstanceElement
	{
		public TabsElement()
		{
			Initialize();
		}
		/// <summary>
		/// Resets both properties to their defaults and replaces the tab list with a new one wired
		/// to Tabs_ItemAdded, dropping any earlier tabs.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_ControlName = @"";
			m_IsControlNameDefault = true;
			m_Render = TabsElement.RenderValue.Default;
			m_IsRenderDefault = true;
			m_Tabs = new BaseCollection<TabElement>();
			m_Tabs.ItemAdded += Tabs_ItemAdded;
		}
		#region Common Properties
		protected string m_ElementName;
		/// <summary>
		/// Throws when Parent is null; the explicit interface version below returns null instead.
		/// </summary>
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
		#region ITabsElement

		#region ControlName property

		/// <summary>
		/// The setters for ControlName and Render clear their default flags even when the assigned
		/// value equals the default, so such a value is still saved.
		/// </summary>
		private string m_ControlName;
		private bool m_IsControlNameDefault;
		
		public string ControlName
		{
			get { return m_ControlName; }
			set
			{
				m_ControlName = value;
				m_IsControlNameDefault = false;
			}
		}
		#endregion
		#region Render property

		private string m_Render;
		private bool m_IsRenderDefault;
		
		/// <summary>
		/// Render names; Default is the initial value, and the setter does not restrict values to
		/// these.
		/// </summary>
		public static class RenderValue
		{
			public const string Default = "Default";
			public const string Gxui = "gxui";
		}
		public string Render
		{
			get { return m_Render; }
			set
			{
				m_Render = value;
				m_IsRenderDefault = false;
			}
		}
		#endregion
		#region Tabs
		
		private BaseCollection<TabElement> m_Tabs;
		/// <summary>
		/// Exposes the live collection, so callers adding through it still get the tab's parent
		/// set.
		/// </summary>
		public IBaseCollection<TabElement> Tabs { get { return m_Tabs; } }
		#endregion

		
		
		#endregion
		public TabElement AddTab()
		{
			TabElement el = new TabElement();
			m_Tabs.Add(el);
			return el;
		}

		private void Tabs_ItemAdded(object sender, CollectionItemEventArgs<TabElement> e)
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
		/// <summary>
		/// The element must be of type Tabs. Initialize runs first, then both properties and their
		/// default flags are read, and each child named Tab becomes a TabElement; all other
		/// children are skipped.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			this.InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Tabs")
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Tabs"));

			this.Initialize();
			m_ElementName = element.Name;
			m_ControlName = element.Attributes.GetPropertyValue<string>("ControlName");
			m_IsControlNameDefault = element.Attributes.IsPropertyDefault("ControlName");
			m_Render = element.Attributes.GetPropertyValue<string>("Render");
			m_IsRenderDefault = element.Attributes.IsPropertyDefault("Render");
			foreach (PatternInstanceElement childElement in element.Children)
			{
				switch (childElement.Name)
				{
					case "Tab":
						TabElement newTabElement = new TabElement();
						newTabElement.LoadFrom(childElement);
						this.Tabs.Add(newTabElement);
						break;
				}
			}
		}
		/// <summary>
		/// Writes the non-default properties and one Tab child per tab in list order, between
		/// setting and resetting the serializing marker, then refreshes InternalPath from the
		/// element.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Tabs")
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Tabs"));

			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			SaveAttribute(element, "ControlName", m_ControlName, m_IsControlNameDefault);
			SaveAttribute(element, "Render", m_Render, m_IsRenderDefault);

			if (m_Tabs != null)
			{
				foreach (TabElement childElement in this.Tabs)
				{
					PatternInstanceElement newElement = element.Children.AddNewElement("Tab");
					childElement.SaveTo(newElement);
				}
			}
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
		/// Copies through the setters, so both properties become non-default. Tabs are cloned and
		/// re-parented to the clone, while element name, InternalPath and Parent are left unset.
		/// </summary>
		public TabsElement Clone()
		{
			TabsElement clone = new TabsElement();
			clone.ControlName = ControlName;
			clone.Render = Render;
			foreach (TabElement childElement in this.Tabs)
				clone.Tabs.Add(childElement.Clone());
			return clone;
		}
		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Removes the first path segment from the caller's list. Only Tab is accepted: other names
		/// throw, and an out-of-range index returns null.
		/// </summary>
		internal object GetElement(System.Collections.Generic.List<string> path)
		{
			if (path.Count == 0)
				return this;
			string childElementName;
			int ind;
			GarroTixInstance.ParseChildPath(path[0], out childElementName, out ind);
			path.RemoveAt(0);
			switch (childElementName)
			{
				case "Tab":
					if (this.Tabs != null && ind >= 0 && ind < this.Tabs.Count)
						return this.Tabs[ind].GetElement(path);
					break;
				default:
					throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childElementName, this.GetType()));
			}
			return null;
		}

		#region IToString

		public override string ToString()
		{
			return "Tabs";
		}

		#endregion

		#region CommonTabs Members

		public override string GetRender()
		{
			return this.Render;
		}

		public override string GetControlName()
		{
			return this.ControlName;
		}

		/// <summary>
		/// Returns a new collection of the tabs viewed as CommonTab.
		/// </summary>
		public override IBaseCollection<CommonTab> GetBaseTabs()
		{
			return new BaseCollection<CommonTab>(this.Tabs.ConvertEnumerable<CommonTab>());
		}

		#endregion
	}
}
