/*
 * Holds one menu level of a pattern instance: six generation settings, each paired with an "is
 * default" flag, free-form extension properties, and an ordered list of child submenus, included
 * menus and web objects. LoadFrom fills it from a PatternInstanceElement of type "Menu", and
 * SaveTo writes it back, omitting settings still at their default. Every child goes into m_Items,
 * whose ItemAdded handler points the child's Parent at this menu. The SubMenus, IncludedMenus and
 * WebObjects views are rebuilt from m_Items on each access. GetElement walks a path of child
 * segments down the tree.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SELDAZO.Patterns.FendaVio
{
	public class MenuElement : MenuLevel, IEnumerable<IFendaVioInstanceElement>, IEnumerable, IFendaVioInstanceElement
	{
		/// <summary>
		/// Set only by LoadFrom from the source element's name; stays "&lt;Unknown&gt;" for menus
		/// built in code or by Clone.
		/// </summary>
		protected string m_ElementName;

		/// <summary>
		/// Extension properties set through SetPropertyValue; SaveTo writes each one ahead of the
		/// fixed settings without a default check, and Initialize (so also LoadFrom) empties them.
		/// </summary>
		protected IDictionary<string, object> m_XProperties;

		/// <summary>
		/// Each setting has an Is...Default partner: while it is true, SaveAttribute leaves the
		/// attribute out of the saved element. The public setters always clear it.
		/// </summary>
		private bool m_GenerateStaticLoadMenuProcedure;

		private bool m_IsGenerateStaticLoadMenuProcedureDefault;

		private bool m_GenerateInitializationProcedure;

		private bool m_IsGenerateInitializationProcedureDefault;

		private string m_ProcedureName;

		private bool m_IsProcedureNameDefault;

		private string m_InitializationProcedureName;

		private bool m_IsInitializationProcedureNameDefault;

		private bool m_IncludeInStaticMenuList;

		private bool m_IsIncludeInStaticMenuListDefault;

		private bool m_IncludeInMenuInitializationList;

		private bool m_IsIncludeInMenuInitializationListDefault;

		/// <summary>
		/// Single ordered store for all three child kinds; the typed views filter it, and SaveTo
		/// and Clone walk it in this order.
		/// </summary>
		private BaseCollection<IFendaVioInstanceElement> m_Items;

		private FendaVioInstance m_Parent;

		/// <summary>
		/// Copied from the element at the start of LoadFrom and at the end of SaveTo.
		/// </summary>
		private string m_InternalPath;

		public MenuElement()
		{
			this.Initialize();
		}

		/// <summary>
		/// Called by the constructor and again by LoadFrom, so a reload drops earlier children and
		/// extension properties. It builds a new item collection and hooks Items_ItemAdded;
		/// children added afterwards get their Parent set through that handler.
		/// </summary>
		public void Initialize()
		{
			this.m_ElementName = "<Unknown>";
			this.m_XProperties = new Dictionary<string, object>();
			this.m_GenerateStaticLoadMenuProcedure = false;
			this.m_IsGenerateStaticLoadMenuProcedureDefault = true;
			this.m_GenerateInitializationProcedure = false;
			this.m_IsGenerateInitializationProcedureDefault = true;
			this.m_ProcedureName = "";
			this.m_IsProcedureNameDefault = true;
			this.m_InitializationProcedureName = "";
			this.m_IsInitializationProcedureNameDefault = true;
			this.m_IncludeInStaticMenuList = true;
			this.m_IsIncludeInStaticMenuListDefault = true;
			this.m_IncludeInMenuInitializationList = true;
			this.m_IsIncludeInMenuInitializationListDefault = true;
			this.m_Items = new BaseCollection<IFendaVioInstanceElement>();
			this.m_Items.ItemAdded += new EventHandler<CollectionItemEventArgs<IFendaVioInstanceElement>>(this.Items_ItemAdded);
		}

		public BaseCollection<WebPanel> GetAllWebObjects()
		{
			return null;
		}

		/// <summary>
		/// Starts with this level's web objects that are flagged GeneratedByScanMenu, then passes
		/// the same list to each submenu's GetScanObjects to append theirs. Example: this level has
		/// A (scanned) and B (manual), and a submenu holds C (scanned); the result is [A, C].
		/// </summary>
		public BaseCollection<WebObjectElement> GetScanObjects()
		{
			BaseCollection<WebObjectElement> items = new BaseCollection<WebObjectElement>();
			foreach (WebObjectElement webObject in this.WebObjects)
			{
				if (webObject.GeneratedByScanMenu)
				{
					items.Add(webObject);
				}
			}
			foreach (SubMenuElement subMenu in this.SubMenus)
			{
				subMenu.GetScanObjects(items);
			}
			return items;
		}

		public Module GetBaseModule()
		{
			return this.Instance.Module;
		}

		/// <summary>
		/// The new web object goes to the end of Items, and the flag makes GetScanObjects return
		/// it.
		/// </summary>
		public void AddWebObjectByScan(WebPanel webPanel)
		{
			WebObjectElement webObject = this.AddWebObject();
			webObject.Gxobject = webPanel;
			webObject.GeneratedByScanMenu = true;
		}

		public MenuLevel AddSubMenuByScan(string subMenuCode)
		{
			SubMenuElement subMenu = this.AddSubMenu(subMenuCode);
			subMenu.GeneratedByScanMenu = true;
			return subMenu;
		}

		/// <summary>
		/// Explicit MenuLevel member that hands back the read-only SubMenus snapshot.
		/// </summary>
		IBaseCollection<SubMenuElement> MenuLevel.SubMenus()
		{
			return this.SubMenus;
		}

		/// <summary>
		/// Removes from the live Items collection, because WebObjects is only a read-only copy.
		/// </summary>
		public void RemoveWebObject(WebObjectElement webObject)
		{
			this.Items.Remove(webObject);
		}

		/// <summary>
		/// True if this level has an included menu; otherwise asks each submenu recursively. A menu
		/// with no children returns false.
		/// </summary>
		internal bool ContainsIncludedMenus()
		{
			if (!this.IncludedMenus.IsEmpty<IncludedMenuElement>())
			{
				return true;
			}
			return this.SubMenus.Any<SubMenuElement>((SubMenuElement sm) => sm.ContainsIncludedMenus());
		}

		/// <summary>
		/// Resolved through Parent, so Parent must be set first; with a null Parent this throws
		/// NullReferenceException.
		/// </summary>
		public FendaVioInstance Instance
		{
			get
			{
				return ((IFendaVioInstanceElement)this.Parent).Instance;
			}
		}

		public FendaVioInstance Parent
		{
			get
			{
				return this.m_Parent;
			}
			internal set
			{
				this.m_Parent = value;
			}
		}

		IFendaVioInstanceElement IFendaVioInstanceElement.Parent
		{
			get
			{
				return this.Parent;
			}
		}

		internal string ElementName
		{
			get
			{
				return this.m_ElementName;
			}
		}

		/// <summary>
		/// Overwrites any value already stored under the same name.
		/// </summary>
		public void SetPropertyValue(string name, object val)
		{
			this.m_XProperties[name] = val;
		}

		public bool TryGetPropertyValue(string name, out object val)
		{
			return this.m_XProperties.TryGetValue(name, out val);
		}

		/// <summary>
		/// The setter clears the default flag even when the value is unchanged, so SaveTo then
		/// writes the attribute explicitly.
		/// </summary>
		public bool GenerateStaticLoadMenuProcedure
		{
			get
			{
				return this.m_GenerateStaticLoadMenuProcedure;
			}
			set
			{
				this.m_GenerateStaticLoadMenuProcedure = value;
				this.m_IsGenerateStaticLoadMenuProcedureDefault = false;
			}
		}

		public bool GenerateInitializationProcedure
		{
			get
			{
				return this.m_GenerateInitializationProcedure;
			}
			set
			{
				this.m_GenerateInitializationProcedure = value;
				this.m_IsGenerateInitializationProcedureDefault = false;
			}
		}

		public string ProcedureName
		{
			get
			{
				return this.m_ProcedureName;
			}
			set
			{
				this.m_ProcedureName = value;
				this.m_IsProcedureNameDefault = false;
			}
		}

		public string InitializationProcedureName
		{
			get
			{
				return this.m_InitializationProcedureName;
			}
			set
			{
				this.m_InitializationProcedureName = value;
				this.m_IsInitializationProcedureNameDefault = false;
			}
		}

		public bool IncludeInStaticMenuList
		{
			get
			{
				return this.m_IncludeInStaticMenuList;
			}
			set
			{
				this.m_IncludeInStaticMenuList = value;
				this.m_IsIncludeInStaticMenuListDefault = false;
			}
		}

		public bool IncludeInMenuInitializationList
		{
			get
			{
				return this.m_IncludeInMenuInitializationList;
			}
			set
			{
				this.m_IncludeInMenuInitializationList = value;
				this.m_IsIncludeInMenuInitializationListDefault = false;
			}
		}

		/// <summary>
		/// Builds a new list on every access by filtering m_Items for SubMenuElement, keeping
		/// insertion order. Index i means the i-th submenu, not the i-th item.
		/// </summary>
		public IBaseCollection<SubMenuElement> SubMenus
		{
			get
			{
				IBaseCollection<SubMenuElement> items = new BaseCollection<SubMenuElement>();
				foreach (IFendaVioInstanceElement item in this.m_Items)
				{
					if (item is SubMenuElement)
					{
						items.Add((SubMenuElement)item);
					}
				}
				return items.AsReadOnly();
			}
		}

		/// <summary>
		/// Same filtering as SubMenus, for IncludedMenuElement.
		/// </summary>
		public IBaseCollection<IncludedMenuElement> IncludedMenus
		{
			get
			{
				IBaseCollection<IncludedMenuElement> items = new BaseCollection<IncludedMenuElement>();
				foreach (IFendaVioInstanceElement item in this.m_Items)
				{
					if (item is IncludedMenuElement)
					{
						items.Add((IncludedMenuElement)item);
					}
				}
				return items.AsReadOnly();
			}
		}

		/// <summary>
		/// Same filtering as SubMenus, for WebObjectElement.
		/// </summary>
		public IBaseCollection<WebObjectElement> WebObjects
		{
			get
			{
				IBaseCollection<WebObjectElement> items = new BaseCollection<WebObjectElement>();
				foreach (IFendaVioInstanceElement item in this.m_Items)
				{
					if (item is WebObjectElement)
					{
						items.Add((WebObjectElement)item);
					}
				}
				return items.AsReadOnly();
			}
		}

		/// <summary>
		/// The live collection: adding through it fires Items_ItemAdded just as Add does.
		/// </summary>
		public IBaseCollection<IFendaVioInstanceElement> Items
		{
			get
			{
				return this.m_Items;
			}
		}

		public IEnumerator<IFendaVioInstanceElement> GetEnumerator()
		{
			return this.m_Items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return ((IEnumerable)this.m_Items).GetEnumerator();
		}

		/// <summary>
		/// Parent assignment comes from the ItemAdded handler, not from this method.
		/// </summary>
		public void Add(IFendaVioInstanceElement item)
		{
			this.m_Items.Add(item);
		}

		public SubMenuElement AddSubMenu()
		{
			SubMenuElement subMenu = new SubMenuElement();
			this.m_Items.Add(subMenu);
			return subMenu;
		}

		public SubMenuElement AddSubMenu(string code)
		{
			SubMenuElement subMenu = new SubMenuElement(code);
			this.m_Items.Add(subMenu);
			return subMenu;
		}

		/// <summary>
		/// Matches on Code with ordinal string equality and returns the first hit in insertion
		/// order.
		/// </summary>
		public SubMenuElement FindSubMenu(string code)
		{
			return this.SubMenus.Find((SubMenuElement subMenuElement) => subMenuElement.Code == code);
		}

		private void SubMenus_ItemAdded(object sender, CollectionItemEventArgs<SubMenuElement> e)
		{
			e.Data.Parent = this;
		}

		public IncludedMenuElement AddIncludedMenu()
		{
			IncludedMenuElement includedMenu = new IncludedMenuElement();
			this.m_Items.Add(includedMenu);
			return includedMenu;
		}

		private void IncludedMenus_ItemAdded(object sender, CollectionItemEventArgs<IncludedMenuElement> e)
		{
			e.Data.Parent = this;
		}

		public WebObjectElement AddWebObject()
		{
			WebObjectElement webObject = new WebObjectElement();
			this.m_Items.Add(webObject);
			return webObject;
		}

		public WebObjectElement AddWebObject(string code)
		{
			WebObjectElement webObject = new WebObjectElement(code);
			this.m_Items.Add(webObject);
			return webObject;
		}

		public WebObjectElement FindWebObject(string code)
		{
			return this.WebObjects.Find((WebObjectElement webObjectElement) => webObjectElement.Code == code);
		}

		private void WebObjects_ItemAdded(object sender, CollectionItemEventArgs<WebObjectElement> e)
		{
			e.Data.Parent = this;
		}

		/// <summary>
		/// Assigns Parent for the three accepted child kinds. Any other type throws
		/// PatternInstanceException naming both types.
		/// </summary>
		private void Items_ItemAdded(object sender, CollectionItemEventArgs<IFendaVioInstanceElement> e)
		{
			if (e.Data is SubMenuElement)
			{
				((SubMenuElement)e.Data).Parent = this;
				return;
			}
			if (e.Data is IncludedMenuElement)
			{
				((IncludedMenuElement)e.Data).Parent = this;
				return;
			}
			if (!(e.Data is WebObjectElement))
			{
				throw new PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), base.GetType()));
			}
			((WebObjectElement)e.Data).Parent = this;
		}

		public string InternalPath
		{
			get
			{
				return this.m_InternalPath;
			}
			internal set
			{
				this.m_InternalPath = value;
			}
		}

		/// <summary>
		/// The element must be of type "Menu". After resetting, it reads each setting together with
		/// its default flag and loads the known child kinds in document order.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			this.InternalPath = element.InternalPath;
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "Menu")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", base.GetType().FullName, "Menu"));
			}
			// Clears any existing children so a repeated load does not duplicate them.
			this.Initialize();
			this.m_ElementName = element.Name;
			this.m_GenerateStaticLoadMenuProcedure = element.Attributes.GetPropertyValue<bool>("generateStaticLoadMenuProcedure");
			this.m_IsGenerateStaticLoadMenuProcedureDefault = element.Attributes.IsPropertyDefault("generateStaticLoadMenuProcedure");
			this.m_GenerateInitializationProcedure = element.Attributes.GetPropertyValue<bool>("generateInitializationProcedure");
			this.m_IsGenerateInitializationProcedureDefault = element.Attributes.IsPropertyDefault("generateInitializationProcedure");
			this.m_ProcedureName = element.Attributes.GetPropertyValue<string>("procedureName");
			this.m_IsProcedureNameDefault = element.Attributes.IsPropertyDefault("procedureName");
			this.m_InitializationProcedureName = element.Attributes.GetPropertyValue<string>("initializationProcedureName");
			this.m_IsInitializationProcedureNameDefault = element.Attributes.IsPropertyDefault("initializationProcedureName");
			this.m_IncludeInStaticMenuList = element.Attributes.GetPropertyValue<bool>("includeInStaticMenuList");
			this.m_IsIncludeInStaticMenuListDefault = element.Attributes.IsPropertyDefault("includeInStaticMenuList");
			this.m_IncludeInMenuInitializationList = element.Attributes.GetPropertyValue<bool>("includeInMenuInitializationList");
			this.m_IsIncludeInMenuInitializationListDefault = element.Attributes.IsPropertyDefault("includeInMenuInitializationList");
			// Children whose name is null or is not subMenu, includedMenu or webObject are skipped
			// silently.
			foreach (PatternInstanceElement child in element.Children)
			{
				string name = child.Name;
				if (name != null)
				{
					if (name == "subMenu")
					{
						SubMenuElement subMenu = new SubMenuElement();
						subMenu.LoadFrom(child);
						// Add, not a direct parent assignment, so the ItemAdded handler sets the
						// child's Parent.
						this.Add(subMenu);
						continue;
					}
					else if (name == "includedMenu")
					{
						IncludedMenuElement includedMenu = new IncludedMenuElement();
						includedMenu.LoadFrom(child);
						this.Add(includedMenu);
						continue;
					}
					else if (name == "webObject")
					{
						WebObjectElement webObject = new WebObjectElement();
						webObject.LoadFrom(child);
						this.Add(webObject);
						continue;
					}
				}
			}
		}

		/// <summary>
		/// Requires a "Menu" element and clears it first, so its previous attributes and children
		/// are replaced by this menu's state.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "Menu")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", base.GetType().FullName, "Menu"));
			}
			element.Initialize();
			// A marker attribute stays set while this element is being written and is reset at the
			// end of the method.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true, null);
			foreach (KeyValuePair<string, object> xProperty in this.m_XProperties)
			{
				this.SaveAttribute(element, xProperty.Key, xProperty.Value, false);
			}
			this.SaveAttribute(element, "generateStaticLoadMenuProcedure", this.m_GenerateStaticLoadMenuProcedure, this.m_IsGenerateStaticLoadMenuProcedureDefault);
			this.SaveAttribute(element, "generateInitializationProcedure", this.m_GenerateInitializationProcedure, this.m_IsGenerateInitializationProcedureDefault);
			this.SaveAttribute(element, "procedureName", this.m_ProcedureName, this.m_IsProcedureNameDefault);
			this.SaveAttribute(element, "initializationProcedureName", this.m_InitializationProcedureName, this.m_IsInitializationProcedureNameDefault);
			this.SaveAttribute(element, "includeInStaticMenuList", this.m_IncludeInStaticMenuList, this.m_IsIncludeInStaticMenuListDefault);
			this.SaveAttribute(element, "includeInMenuInitializationList", this.m_IncludeInMenuInitializationList, this.m_IsIncludeInMenuInitializationListDefault);
			// Each child is saved into a new child element named for its kind, in m_Items order.
			// LoadFrom rebuilds the same order from these names.
			foreach (IFendaVioInstanceElement child in this.m_Items)
			{
				if (child is SubMenuElement)
				{
					((SubMenuElement)child).SaveTo(element.Children.AddNewElement("subMenu"));
				}
				else if (child is IncludedMenuElement)
				{
					((IncludedMenuElement)child).SaveTo(element.Children.AddNewElement("includedMenu"));
				}
				else if (child is WebObjectElement)
				{
					((WebObjectElement)child).SaveTo(element.Children.AddNewElement("webObject"));
				}
			}
			this.InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes only values that are non-null and explicitly set. Example: ProcedureName "" with
		/// its default flag true writes nothing; after ProcedureName = "LoadMenu" the flag is false
		/// and the value is written.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue, null);
			}
		}

		/// <summary>
		/// Copies the six settings through the public setters, so every default flag is false in
		/// the clone and SaveTo writes all six. Children are cloned one by one and re-parented by
		/// Add. Element name, extension properties, InternalPath and Parent keep the values set by
		/// the constructor.
		/// </summary>
		public MenuElement Clone()
		{
			MenuElement menuClon = new MenuElement();
			menuClon.GenerateStaticLoadMenuProcedure = this.GenerateStaticLoadMenuProcedure;
			menuClon.GenerateInitializationProcedure = this.GenerateInitializationProcedure;
			menuClon.ProcedureName = this.ProcedureName;
			menuClon.InitializationProcedureName = this.InitializationProcedureName;
			menuClon.IncludeInStaticMenuList = this.IncludeInStaticMenuList;
			menuClon.IncludeInMenuInitializationList = this.IncludeInMenuInitializationList;
			foreach (IFendaVioInstanceElement item in this)
			{
				menuClon.Add(item.Clone());
			}
			return menuClon;
		}

		IFendaVioInstanceElement IFendaVioInstanceElement.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// An empty path returns this menu. Otherwise it removes the first segment from the
		/// caller's list, parses it into a kind and an index, and passes the rest of the path to
		/// that child. Example: the segment parses to ("subMenu", 1) and Items is [web object,
		/// submenu A, submenu B]; the call goes to B. An index out of range returns null, and an
		/// unknown kind throws.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			string childName;
			int index;
			FendaVioInstance.ParseChildPath(path[0], out childName, out index);
			path.RemoveAt(0);
			string str = childName;
			if (str == "subMenu")
			{
				if (this.SubMenus != null && index >= 0 && index < this.SubMenus.Count)
				{
					return this.SubMenus[index].GetElement(path);
				}
			}
			else if (str == "includedMenu")
			{
				if (this.IncludedMenus != null && index >= 0 && index < this.IncludedMenus.Count)
				{
					return this.IncludedMenus[index].GetElement(path);
				}
			}
			else
			{
				if (str != "webObject")
				{
					throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, base.GetType()));
				}
				if (this.WebObjects != null && index >= 0 && index < this.WebObjects.Count)
				{
					return this.WebObjects[index].GetElement(path);
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the same literal as the required element type.
		/// </summary>
		public override string ToString()
		{
			return "Menu";
		}
	}
}
