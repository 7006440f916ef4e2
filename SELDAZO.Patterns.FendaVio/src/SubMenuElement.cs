/*
 * Represents one submenu node in a menu tree and keeps all of its children (submenus, included
 * menus and web objects) in a single ordered list, with typed, read-only views filtered from it.
 * Recursive methods walk that tree to collect web panels and submenu codes, pick out scan-created
 * children, check codes and object names for duplicates, declare one menu variable per depth and
 * emit the generated source text that builds the menu at run time. LoadFrom and SaveTo copy every
 * property to and from a PatternInstanceElement together with a per-property default flag, so only
 * explicitly set values are written back. A child's Parent is assigned by the ItemAdded handler
 * when it enters the list, and Instance, Image and GetBaseModule all depend on that Parent chain
 * reaching an instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using LanviRa.Utils.Helpers;
using System.Globalization;
using Artech.Genexus.Common.Helpers;

namespace SELDAZO.Patterns.FendaVio
{
	/// <summary>
	/// Acts both as a generated menu entry through MenuNode and as a container that scan logic can
	/// add to through MenuLevel.
	/// </summary>
	public class SubMenuElement : MenuNode, MenuLevel, IEnumerable<IFendaVioInstanceElement>, IFendaVioInstanceElement
	{
		/// <summary>
		/// Returns a new flat collection holding the web panels of this submenu and of all nested
		/// submenus; included menus are not walked.
		/// </summary>
		public BaseCollection<WebPanel> GetAllWebObjects()
		{
			BaseCollection<WebPanel> allObjects = new BaseCollection<WebPanel>();

			GetAllWebObjects(allObjects);

			return allObjects;
		}

		/// <summary>
		/// Appends to the caller's collection this level's web objects first, then recurses into
		/// each submenu in order, without removing duplicates. Example: A holds W1 and submenu B
		/// holding W2, so the result is W1, W2.
		/// </summary>
		public void GetAllWebObjects(BaseCollection<WebPanel> allObjects)
		{
			// Objetos web que contiene el submenú actual
			foreach (WebObjectElement webObject in WebObjects)
			{
				allObjects.Add(webObject.Gxobject);
			}

			// Para cada elemento que tiene el submenú actual...
			foreach (SubMenuElement subMenu in SubMenus)
			{
				subMenu.GetAllWebObjects(allObjects);
			}
		}

		/// <summary>
		/// Collects the codes of descendant submenus in pre-order but not this submenu's own code.
		/// Example: for A containing B containing C, called on A it yields B, C.
		/// </summary>
		public void GetAllSubMenuCodes(BaseCollection<string> allCodes)
		{
			foreach (SubMenuElement subMenu in SubMenus)
			{
				allCodes.Add(subMenu.Code);

				subMenu.GetAllSubMenuCodes(allCodes);
			}
		}

		// Devuelve los web panels hijos creados por scan

		public BaseCollection<WebObjectElement> GetScanObjects()
		{
			// Only the direct web objects of this submenu are examined; nested submenus are not
			// visited, so a caller must recurse itself.
			BaseCollection<WebObjectElement> scanObjects = new BaseCollection<WebObjectElement>();

			GetScanObjects(scanObjects);

			return scanObjects;
		}

		/// <summary>
		/// Either collects or mutates: a submenu not created by scan clears the flag on its own web
		/// objects and adds nothing to the collection.
		/// </summary>
		public void GetScanObjects(BaseCollection<WebObjectElement> scanObjects)
		{
			// Si el sub menu actual no es creado por scan
			if (!GeneratedByScanMenu)
			{
				// el GeneratedByScan es seteado a false para que
				// los objetos no creados por scan no sean contemplados
				// en caso de que el usuario luego lo elija
				foreach (WebObjectElement webObject in WebObjects)
				{
					webObject.GeneratedByScanMenu = false;
				}
			}
			else // si el sub menu actual es creado por el scan
			{
				// Se agregan los objetos creados por Scan a la coleccion scanObjects
				foreach (WebObjectElement webObject in WebObjects)
				{
					if (webObject.GeneratedByScanMenu)
					{
						scanObjects.Add(webObject);
					}
				}
			}
		}

		// Este metodo devuelve el modulo donde fue creado el submenu
		public Module GetBaseModule()
		{
			// Resolves up the Parent chain to the root; Parent must already be set and implement
			// MenuLevel, otherwise the cast yields null and the call throws.
			Module moduleBase = (this.Parent as MenuLevel).GetBaseModule();
			// A module named after this submenu's Code inside the parent's base module takes
			// precedence; otherwise the parent's module is used.
			Module submenuModule = Module.Get(Instance.Model, new QualifiedName(moduleBase, Code));

			if (submenuModule != null)
			{
				return submenuModule;
			}

			return moduleBase;
		}

		/// <summary>
		/// The new child is flagged as scan-generated so that GetScanObjects can later pick it out.
		/// </summary>
		void MenuLevel.AddWebObjectByScan(WebPanel webPanel)
		{
			WebObjectElement webObject = AddWebObject();
			webObject.Gxobject = webPanel;
			webObject.GeneratedByScanMenu = true;
		}

		/// <summary>
		/// Returns a filtered read-only snapshot, not the live child list.
		/// </summary>
		IBaseCollection<SubMenuElement> MenuLevel.SubMenus()
		{
			return SubMenus;
		}

		/// <summary>
		/// Items is the live list, so the removal takes effect in this submenu directly.
		/// </summary>
		public void RemoveWebObject(WebObjectElement webObject)
		{
			Items.Remove(webObject);
		}

		// Este metodo agrega un submenu y lo marca con la propiedad generatedByScanMenu
		// el cual sirve para diferenciar webpanels hijos creados por el scan y eliminarlos
		// en caso de que el usuario ya no desee realizar navegación entre pantallas
		public MenuLevel AddSubMenuByScan(string subMenuCode)
		{
			// The new child's Parent is assigned by Items_ItemAdded when AddSubMenu adds it.
			SubMenuElement subMenu = AddSubMenu(subMenuCode);
			subMenu.GeneratedByScanMenu = true;

			return subMenu;
		}

		/// <summary>
		/// Threads the security index through the MenuNode children in list order, each receiving
		/// the value returned by the previous one. Example: start 3, first child returns 5, second
		/// returns 6, so 6 is returned. Codes are concatenated as is; non-empty subroutines are
		/// joined one per line.
		/// </summary>
		public override int GetSecurityCode(out string securityCode, out string securitySubroutine, int securityIndex, BaseCollection<string> allSecuritySubroutines)
		{
			StringBuilder securityCodes = new StringBuilder();
			StringBuilder securitySubroutines = new StringBuilder();
			int newSecurityIndex = securityIndex;

			foreach (MenuNode menuNode in Items.OfType<MenuNode>())
			{
				string itemSecurityCode;
				string itemSecuritySubroutine;

				newSecurityIndex = menuNode.GetSecurityCode(out itemSecurityCode, out itemSecuritySubroutine, newSecurityIndex, allSecuritySubroutines);

				securityCodes.Append(itemSecurityCode);

				if (!string.IsNullOrEmpty(itemSecuritySubroutine))
				{
					securitySubroutines.AppendLine(itemSecuritySubroutine);
				}
			}

			securityCode = securityCodes.ToString();
			securitySubroutine = securitySubroutines.ToString();

			return newSecurityIndex;
		}

		/// <summary>
		/// The submenu's body lives in the subroutine built by GetMenuSubroutines; here only a call
		/// to it is emitted, such as Do 'AddReports'.
		/// </summary>
		public override String GetMenuCode(int currentLevel, MenuProcedure menuProcedure)
		{
			return "Do '" + AddMenuSubroutineName() + "'";
		}

		/// <summary>
		/// Prefixes the codes of each enclosing SubMenuElement, stopping at the first parent of
		/// another type. Example: Roles under Users under Admin gives AddAdmin_Users_Roles, so
		/// equal codes in different branches get distinct names.
		/// </summary>
		public String AddMenuSubroutineName()
		{
			String name = Code;
			IFendaVioInstanceElement parent = Parent;
			while (parent != null && parent is SubMenuElement)
			{
				name = (parent as SubMenuElement).Code + "_" + name;
				parent = parent.Parent;
			}
			return String.Format("Add{0}", name);
		}

		/// <summary>
		/// Emits one Sub block that creates the level variable, fills its properties, inserts each
		/// child's call and attaches the item to the level above; children's own subroutines are
		/// appended after EndSub so blocks are never nested.
		/// </summary>
		public override String GetMenuSubroutines(int currentLevel, MenuProcedure menuProcedure)
		{
			StringBuilder menuSubroutines = new StringBuilder();
			StringBuilder securitySubroutines = new StringBuilder();

			menuSubroutines.AppendLine("Sub '" + AddMenuSubroutineName() + "'");

			String currentInstanceMenuVariable = "&MenuLevel" + currentLevel.ToString();
			// Example: at level 2 the item is &MenuLevel2 and it is attached to &MenuLevel1.
			String parentInstanceMenuVariable = "&MenuLevel" + (currentLevel - 1).ToString();

			menuSubroutines.AppendLine(currentInstanceMenuVariable + " = new()");
			menuSubroutines.AppendLine(currentInstanceMenuVariable + ".Code = !" + Code.DelimitText());
			menuSubroutines.AppendLine(currentInstanceMenuVariable + ".Title = " + Description.DelimitText());
			menuSubroutines.AppendLine(currentInstanceMenuVariable + ".ShowAs = LanviRa.MenuLevelShowAs." + ShowAs);
			// The four C# booleans are formatted by String.Format straight into the generated call
			// arguments.
			menuSubroutines.AppendLine(String.Format("{0}.Call({1}, {2}, {3}, {4}, {5})", menuProcedure.SetShowInProcedure(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge, currentInstanceMenuVariable));
			// Items must exist before the child calls below add their entries into it.
			menuSubroutines.AppendLine(currentInstanceMenuVariable + ".Items = new " + menuProcedure.SDTMainMenuName() + "()");

			if (Image != null)
			{
				menuSubroutines.AppendLine(currentInstanceMenuVariable + ".ImageUrl = " + ImageName + ".Link()");
			}

			if (!string.IsNullOrEmpty(ImageClass))
			{
				menuSubroutines.AppendLine(currentInstanceMenuVariable + ".ImageClass = !'" + ImageClass + "'");
			}
			// Children add themselves into this level's variable, so their subroutines are
			// generated one level deeper.
			foreach (MenuNode node in Items.OfType<MenuNode>())
			{
				menuSubroutines.AppendLine(node.GetMenuCode(currentLevel, menuProcedure));

				string childMenuSubroutines = node.GetMenuSubroutines(currentLevel + 1, menuProcedure);

				if (!string.IsNullOrEmpty(childMenuSubroutines))
				{
					securitySubroutines.AppendLine(childMenuSubroutines);
				}
			}

			string addSubMenu = string.Empty;
			// At level 1 the parent variable is used as a collection itself; deeper parents are
			// items whose Items collection receives the child.
			if (currentLevel != 1)
			{
				addSubMenu = parentInstanceMenuVariable + ".Items.Add(" + currentInstanceMenuVariable + ")";
			}
			else
			{
				addSubMenu = parentInstanceMenuVariable + ".Add(" + currentInstanceMenuVariable + ")";
			}
			// With security enabled, the submenu is attached only when at least one child
			// remained, so submenus left empty by security filtering are not shown.
			if (menuProcedure.CallSecurityProcedure())
			{
				menuSubroutines.AppendLine("If " + currentInstanceMenuVariable + ".Items.Count > 0");
				menuSubroutines.AppendLine(addSubMenu);
				menuSubroutines.AppendLine("EndIf");
			}
			else
			{
				menuSubroutines.AppendLine(addSubMenu);
			}
			menuSubroutines.AppendLine("EndSub");

			// Descendant subroutines follow after a blank line.
			if (!string.IsNullOrEmpty(securitySubroutines.ToString()))
			{
				menuSubroutines.AppendLine();
				menuSubroutines.Append(securitySubroutines.ToString());
			}

			return menuSubroutines.ToString();
		}

		/// <summary>
		/// The shared codes collection spans the whole walk, so duplicates across different
		/// branches are caught; the first repeat returns false with its code and path. This
		/// submenu's own code is not checked here. Example: codes already holding Sales and a child
		/// coded Sales gives false.
		/// </summary>
		public bool ValidateCode(BaseCollection<string> codes, out string repeatedCode, out string instancePath)
		{
			repeatedCode = string.Empty;
			instancePath = string.Empty;

			foreach (SubMenuElement subMenu in SubMenus)
			{
				if (codes.Contains(subMenu.Code))
				{
					repeatedCode = subMenu.Code;
					instancePath = subMenu.InternalPath;
					return false;
				}
				codes.Add(subMenu.Code);

				// The recursive call's out values already carry the duplicate found deeper, so
				// they are passed up unchanged.
				if (!subMenu.ValidateCode(codes, out repeatedCode, out instancePath))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Checks full web panel names, this level's objects before nested submenus, and stops at
		/// the first name already present in the shared collection.
		/// </summary>
		public bool ValidateGXObject(BaseCollection<string> objectNames, out string repeatedWebPanel, out string repeatedInstancePath)
		{
			repeatedWebPanel = string.Empty;
			repeatedInstancePath = string.Empty;

			foreach (WebObjectElement webPanel in WebObjects)
			{
				if (objectNames.Contains(webPanel.Gxobject.GetFullName()))
				{
					repeatedWebPanel = webPanel.Gxobject.GetFullName();
					repeatedInstancePath = webPanel.InternalPath;
					return false;
				}
				objectNames.Add(webPanel.Gxobject.GetFullName());
			}

			foreach (SubMenuElement subMenu in SubMenus)
			{
				if (!subMenu.ValidateGXObject(objectNames, out repeatedWebPanel, out repeatedInstancePath))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Keyed by variable name, so each depth is declared once however many branches reach it.
		/// Example: two submenus at level 2 add a single MenuLevel2.
		/// </summary>
		public void DefineMenuVariables(int currentLevel, Dictionary<string, string> menuVariables, MenuProcedure menuProcedure)
		{
			string menuVariable = "MenuLevel" + currentLevel.ToString();
			if (!menuVariables.ContainsKey(menuVariable))
			{
				menuVariables.Add(menuVariable, Variables.Sdt(menuVariable, menuProcedure.SDTITemName()));
			}

			foreach (SubMenuElement subMenu in SubMenus)
			{
				subMenu.DefineMenuVariables(currentLevel + 1, menuVariables, menuProcedure);
			}
		}

		/// <summary>
		/// True when this submenu or any nested one has an included menu; Any stops at the first
		/// match.
		/// </summary>
		internal bool ContainsIncludedMenus()
		{
			return IncludedMenus.IsEmpty() ? SubMenus.Any(sm => sm.ContainsIncludedMenus()) : true;
		}

		public SubMenuElement()
		{
			Initialize();
		}

		public SubMenuElement(string code)
		{
			Initialize();
			Code = code;
		}

		/// <summary>
		/// Resets every property to its default and flags each as default so SaveTo skips it; it
		/// also replaces m_Items with a new empty list, which is how LoadFrom discards prior
		/// children.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";

			m_XProperties = new Dictionary<string, object>();

			m_Code = "";
			m_IsCodeDefault = true;

			 m_Description = "";
			 m_IsDescriptionDefault = true;

			 m_Image = null;
			 m_ImageReference = null;
			 m_IsImageDefault = true;

			 m_ImageClass = "";
			 m_IsImageClassDefault = true;

			 m_ShowAs = "Default";
			 m_IsShowAsDefault = true;

			 m_GeneratedByScanMenu = false;
			 m_IsGeneratedByScanMenuDefault = true;

			 m_ShowInExtraSmall = false;
			 m_IsShowInExtraSmallDefault = true;

			 m_ShowInSmall = false;
			 m_IsShowInSmallDefault = true;

			 m_ShowInMedium = false;
			 m_IsShowInMediumDefault = true;

			 m_ShowInLarge = false;
			 m_IsShowInLargeDefault = true;

			m_Items = new BaseCollection<IFendaVioInstanceElement>();
			// Every addition to m_Items goes through this handler, which assigns Parent; children
			// added without it would have no Parent for Instance or GetBaseModule.
			m_Items.ItemAdded +=new EventHandler<CollectionItemEventArgs<IFendaVioInstanceElement>>(Items_ItemAdded);
		}

		public FendaVioInstance Instance 
		{
			// Walks up the Parent chain on every call; a detached submenu with no Parent throws
			// here.
			get { return this.Parent.Instance; }
		}

		public IFendaVioInstanceElement Parent 
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		IFendaVioInstanceElement IFendaVioInstanceElement.Parent 
		{
			get { return this.Parent; }
		}

		internal string ElementName 
		{
			get { return m_ElementName; }
		}

		/// <summary>
		/// Extra properties are written by SaveTo before the named ones, so a named attribute that
		/// is not default is written afterwards under the same key.
		/// </summary>
		public void SetPropertyValue(string name, object val)
		{
			m_XProperties[name] = val;
		}

		public bool TryGetPropertyValue(string name, out object val)
		{
			return m_XProperties.TryGetValue(name, out val);
		}

		/// <summary>
		/// Each setter marks the property non-default even when the value is unchanged, so SaveTo
		/// will write it.
		/// </summary>
		public string Code
		{
			get
			{
				return m_Code;
			}
			set
			{
				m_Code = value;
				m_IsCodeDefault = false;
			}
		}

		public string Description
		{
			get
			{
				return m_Description;
			}
			set
			{
				m_Description = value;
				m_IsDescriptionDefault = false;
			}
		}

		/// <summary>
		/// After loading only the reference is known; it is resolved against the model on first
		/// read and cached, which needs a working Instance.
		/// </summary>
		public Image Image
		{
			get
			{
				if ((m_Image == null) && (m_ImageReference != null))
					m_Image = m_ImageReference.GetKBObject(Instance.Model) as Image;
				return m_Image;
			}
			set
			{
				m_Image = value;
				// The reference is kept in step with the image because SaveTo persists the
				// reference, not the image.
				m_ImageReference = (value == null ? null : new KBObjectReference(value));
				m_IsImageDefault = false;
			}
		}

		public string ImageName
		{
			get
			{
				return this.Image == null ? null : this.Image.Name;
			}
		}

		public string ImageClass
		{
			get
			{
				return m_ImageClass;
			}
			set
			{
				m_ImageClass = value;
				m_IsImageClassDefault = false;
			}
		}

		/// <summary>
		/// Free text expected to match a ShowAsValue constant; it is written unchecked after
		/// LanviRa.MenuLevelShowAs. in generated code.
		/// </summary>
		public string ShowAs
		{
			get
			{
				return m_ShowAs;
			}
			set
			{
				m_ShowAs = value;
				m_IsShowAsDefault = false;
			}
		}

		public bool GeneratedByScanMenu
		{
			get
			{
				return m_GeneratedByScanMenu;
			}
			set
			{
				m_GeneratedByScanMenu = value;
				m_IsGeneratedByScanMenuDefault = false;
			}
		}

		public bool ShowInExtraSmall
		{
			get
			{
				return m_ShowInExtraSmall;
			}
			set
			{
				m_ShowInExtraSmall = value;
				m_IsShowInExtraSmallDefault = false;
			}
		}

		public bool ShowInSmall
		{
			get
			{
				return m_ShowInSmall;
			}
			set
			{
				m_ShowInSmall = value;
				m_IsShowInSmallDefault = false;
			}
		}

		public bool ShowInMedium
		{
			get
			{
				return m_ShowInMedium;
			}
			set
			{
				m_ShowInMedium = value;
				m_IsShowInMediumDefault = false;
			}
		}

		public bool ShowInLarge
		{
			get
			{
				return m_ShowInLarge;
			}
			set
			{
				m_ShowInLarge = value;
				m_IsShowInLargeDefault = false;
			}
		}

	    /// <summary>
	    /// Builds a new read-only snapshot on every access, preserving list order; indexes in
	    /// GetElement count only items of this type.
	    /// </summary>
	    public IBaseCollection<SubMenuElement> SubMenus
		{
			get
			{
				IBaseCollection<SubMenuElement> res = new BaseCollection<SubMenuElement>();
				foreach (IFendaVioInstanceElement item in m_Items)
				{
					if (item is SubMenuElement)
						res.Add((SubMenuElement) item);
				}
				return res.AsReadOnly();
			}
		}
		public IBaseCollection<IncludedMenuElement> IncludedMenus
		{
			get
			{
				IBaseCollection<IncludedMenuElement> res = new BaseCollection<IncludedMenuElement>();
				foreach (IFendaVioInstanceElement item in m_Items)
				{
					if (item is IncludedMenuElement)
						res.Add((IncludedMenuElement) item);
				}
				return res.AsReadOnly();
			}
		}
		public IBaseCollection<WebObjectElement> WebObjects
		{
			get
			{
				IBaseCollection<WebObjectElement> res = new BaseCollection<WebObjectElement>();
				foreach (IFendaVioInstanceElement item in m_Items)
				{
					if (item is WebObjectElement)
						res.Add((WebObjectElement) item);
				}
				return res.AsReadOnly();
			}
		}
		/// <summary>
		/// The live list, so additions made through it also reach Items_ItemAdded.
		/// </summary>
		public IBaseCollection<IFendaVioInstanceElement> Items
		{
			get
			{
				return m_Items;
			}
		}

		public IEnumerator<IFendaVioInstanceElement> GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		public void Add(IFendaVioInstanceElement item)
		{
			m_Items.Add(item);
		}

		public SubMenuElement AddSubMenu()
		{
			SubMenuElement item = new SubMenuElement();
			m_Items.Add(item);
			return item;
		}

		public SubMenuElement AddSubMenu(string code)
		{
			SubMenuElement item = new SubMenuElement(code);
			m_Items.Add(item);
			return item;
		}

		/// <summary>
		/// Searches direct children only.
		/// </summary>
		public SubMenuElement FindSubMenu(string code)
		{
			return SubMenus.Find(subMenuElement => subMenuElement.Code == code);
		}

		void SubMenus_ItemAdded(object sender, CollectionItemEventArgs<SubMenuElement> e)
		{
			e.Data.Parent = this;
		}
		public IncludedMenuElement AddIncludedMenu()
		{
			IncludedMenuElement item = new IncludedMenuElement();
			m_Items.Add(item);
			return item;
		}

		void IncludedMenus_ItemAdded(object sender, CollectionItemEventArgs<IncludedMenuElement> e)
		{
			e.Data.Parent = this;
		}
		public WebObjectElement AddWebObject()
		{
			WebObjectElement item = new WebObjectElement();
			m_Items.Add(item);
			return item;
		}

		public WebObjectElement AddWebObject(string code)
		{
			WebObjectElement item = new WebObjectElement(code);
			m_Items.Add(item);
			return item;
		}

		public WebObjectElement FindWebObject(string code)
		{
			return WebObjects.Find(webObjectElement => webObjectElement.Code == code);
		}

		void WebObjects_ItemAdded(object sender, CollectionItemEventArgs<WebObjectElement> e)
		{
			e.Data.Parent = this;
		}
		/// <summary>
		/// Assigns Parent for the three accepted child types and throws for anything else.
		/// </summary>
		void Items_ItemAdded(object sender, CollectionItemEventArgs<IFendaVioInstanceElement> e)
		{
			if (e.Data is SubMenuElement)
				((SubMenuElement) e.Data).Parent = this;
			else if (e.Data is IncludedMenuElement)
				((IncludedMenuElement) e.Data).Parent = this;
			else if (e.Data is WebObjectElement)
				((WebObjectElement) e.Data).Parent = this;
			else
				throw new PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), GetType()));
		}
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
		/// The InternalPath is copied before the type check; Initialize then clears state before
		/// each attribute and its default flag are read.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			this.InternalPath = element.InternalPath;
			if (element.Type != "SubMenu")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "SubMenu"));

			Initialize();

			m_ElementName = element.Name;

			m_Code = element.Attributes.GetPropertyValue<string>("code");
			m_IsCodeDefault = element.Attributes.IsPropertyDefault("code");
			m_Description = element.Attributes.GetPropertyValue<string>("description");
			m_IsDescriptionDefault = element.Attributes.IsPropertyDefault("description");
			m_ImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("imageReference");
			m_IsImageDefault = element.Attributes.IsPropertyDefault("image");
			m_ImageClass = element.Attributes.GetPropertyValue<string>("imageClass");
			m_IsImageClassDefault = element.Attributes.IsPropertyDefault("imageClass");
			m_ShowAs = element.Attributes.GetPropertyValue<string>("showAs");
			m_IsShowAsDefault = element.Attributes.IsPropertyDefault("showAs");
			m_GeneratedByScanMenu = element.Attributes.GetPropertyValue<bool>("generatedByScanMenu");
			m_IsGeneratedByScanMenuDefault = element.Attributes.IsPropertyDefault("generatedByScanMenu");
			m_ShowInExtraSmall = element.Attributes.GetPropertyValue<bool>("showInExtraSmall");
			m_IsShowInExtraSmallDefault = element.Attributes.IsPropertyDefault("showInExtraSmall");
			m_ShowInSmall = element.Attributes.GetPropertyValue<bool>("showInSmall");
			m_IsShowInSmallDefault = element.Attributes.IsPropertyDefault("showInSmall");
			m_ShowInMedium = element.Attributes.GetPropertyValue<bool>("showInMedium");
			m_IsShowInMediumDefault = element.Attributes.IsPropertyDefault("showInMedium");
			m_ShowInLarge = element.Attributes.GetPropertyValue<bool>("showInLarge");
			m_IsShowInLargeDefault = element.Attributes.IsPropertyDefault("showInLarge");

			// Children are rebuilt recursively in element order and unknown child names are
			// skipped; each child's Parent is set when it is added.
			foreach (PatternInstanceElement childElement in element.Children)
			{
				string name = childElement.Name;
	            if(name == "subMenu")
	            {
				SubMenuElement child = new SubMenuElement();
				child.LoadFrom(childElement);
	            	this.Add(child);
	            }
	            else if(name == "includedMenu")
	            {
				IncludedMenuElement child = new IncludedMenuElement();
				child.LoadFrom(childElement);
	            	this.Add(child);
	            }
	            else if(name == "webObject")
	            {
				WebObjectElement child = new WebObjectElement();
				child.LoadFrom(childElement);
	            	this.Add(child);
	            }
	        }
		}

		/// <summary>
		/// Writes extra properties, then the named ones that are non-default and non-null, then
		/// each child in list order under the same names LoadFrom reads.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "SubMenu")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "SubMenu"));

			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true); //Un-reset at the end of this method.

			foreach (KeyValuePair<string, object> keyVal in m_XProperties)
				SaveAttribute(element, keyVal.Key, keyVal.Value, false);

			SaveAttribute(element, "code", m_Code, m_IsCodeDefault);
			SaveAttribute(element, "description", m_Description, m_IsDescriptionDefault);
			SaveAttribute(element, "imageReference", m_ImageReference, m_IsImageDefault);
			SaveAttribute(element, "imageClass", m_ImageClass, m_IsImageClassDefault);
			SaveAttribute(element, "showAs", m_ShowAs, m_IsShowAsDefault);
			SaveAttribute(element, "generatedByScanMenu", m_GeneratedByScanMenu, m_IsGeneratedByScanMenuDefault);
			SaveAttribute(element, "showInExtraSmall", m_ShowInExtraSmall, m_IsShowInExtraSmallDefault);
			SaveAttribute(element, "showInSmall", m_ShowInSmall, m_IsShowInSmallDefault);
			SaveAttribute(element, "showInMedium", m_ShowInMedium, m_IsShowInMediumDefault);
			SaveAttribute(element, "showInLarge", m_ShowInLarge, m_IsShowInLargeDefault);

			foreach(IFendaVioInstanceElement item in m_Items)
			{
				if(item is SubMenuElement)
				{
				PatternInstanceElement child = element.Children.AddNewElement("subMenu");
				((SubMenuElement)item).SaveTo(child);
			}
				else if(item is IncludedMenuElement)
				{
				PatternInstanceElement child = element.Children.AddNewElement("includedMenu");
				((IncludedMenuElement)item).SaveTo(child);
			}
				else if(item is WebObjectElement)
				{
				PatternInstanceElement child = element.Children.AddNewElement("webObject");
				((WebObjectElement)item).SaveTo(child);
			}
			}
			// The element's path is adopted after saving so later lookups use the path of the
			// element just written.
			this.InternalPath = element.InternalPath;

			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// A value is skipped when flagged default or null, leaving the attribute as Initialize
		/// left it.
		/// </summary>
		void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if((!isAttDefault) && (attValue != null))
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		/// <summary>
		/// Children are cloned through their own Clone; the setters mark every copied value
		/// non-default, so the copy saves values that were default on the source. Extra properties,
		/// Parent and InternalPath are not copied, and reading Image resolves the reference through
		/// the source's Instance.
		/// </summary>
		public SubMenuElement Clone()
		{
			SubMenuElement clon = new SubMenuElement();
			clon.Code = this.Code;
			clon.Description = this.Description;
			clon.Image = this.Image;
			clon.ImageClass = this.ImageClass;
			clon.ShowAs = this.ShowAs;
			clon.GeneratedByScanMenu = this.GeneratedByScanMenu;
			clon.ShowInExtraSmall = this.ShowInExtraSmall;
			clon.ShowInSmall = this.ShowInSmall;
			clon.ShowInMedium = this.ShowInMedium;
			clon.ShowInLarge = this.ShowInLarge;
			foreach (IFendaVioInstanceElement item in this)
				clon.Add(item.Clone());
			return clon;
		}

		IFendaVioInstanceElement IFendaVioInstanceElement.Clone()
		{
			return (this.Clone());
		}

		/// <summary>
		/// Consumes the caller's path list one segment at a time, so the list is changed. The index
		/// counts within one child type: subMenu with index 1 picks the second submenu. An
		/// out-of-range index returns null and an unknown child name throws.
		/// </summary>
		internal object GetElement(System.Collections.Generic.List<string> path)
		{
			if (path.Count == 0)
				return this;

			string chName;
			int chIndex;
			FendaVioInstance.ParseChildPath(path[0], out chName, out chIndex);
			path.RemoveAt(0);

			if (chName == "subMenu")
			{
				if ((SubMenus != null) && (chIndex >= 0) && (chIndex < SubMenus.Count))
					return SubMenus[chIndex].GetElement(path);
			}
			else if (chName == "includedMenu")
			{
				if ((IncludedMenus != null) && (chIndex >= 0) && (chIndex < IncludedMenus.Count))
					return IncludedMenus[chIndex].GetElement(path);
			}
			else if (chName == "webObject")
			{
				if ((WebObjects != null) && (chIndex >= 0) && (chIndex < WebObjects.Count))
					return WebObjects[chIndex].GetElement(path);
			}
			else
				throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", chName, this.GetType()));
			return null;
		}

		/// <summary>
		/// Display text is the Description, not the Code.
		/// </summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, "{0}", Description);
		}

		/// <summary>
		/// Accepted ShowAs values.
		/// </summary>
		public static class ShowAsValue
		{
			public const string Default = "Default";
			public const string Group = "Group";
			public const string GroupWithoutTitle = "GroupWithoutTitle";
			public const string Collapsible = "Collapsible";
		}

		protected String  m_ElementName;
		/// <summary>
		/// Properties without a dedicated field, persisted by SaveTo as attributes.
		/// </summary>
		protected System.Collections.Generic.IDictionary<String, object> m_XProperties;
		private String  m_Code;
		/// <summary>
		/// Each Is...Default flag records whether its property was ever set; SaveTo writes only
		/// those that were.
		/// </summary>
		private bool  m_IsCodeDefault;
		private String  m_Description;
		private bool  m_IsDescriptionDefault;
		private Image  m_Image;
		/// <summary>
		/// The persisted form of the image; m_Image is only a cache of its resolution.
		/// </summary>
		private KBObjectReference  m_ImageReference;
		private bool  m_IsImageDefault;
		private String  m_ImageClass;
		private bool  m_IsImageClassDefault;
		private String  m_ShowAs;
		private bool  m_IsShowAsDefault;
		private bool  m_GeneratedByScanMenu;
		private bool  m_IsGeneratedByScanMenuDefault;
		private bool  m_ShowInExtraSmall;
		private bool  m_IsShowInExtraSmallDefault;
		private bool  m_ShowInSmall;
		private bool  m_IsShowInSmallDefault;
		private bool  m_ShowInMedium;
		private bool  m_IsShowInMediumDefault;
		private bool  m_ShowInLarge;
		private bool  m_IsShowInLargeDefault;
	    /// <summary>
	    /// Single ordered list of every child type; typed views and serialization order both come
	    /// from it.
	    /// </summary>
	    private   BaseCollection<IFendaVioInstanceElement>   m_Items;
		private IFendaVioInstanceElement m_Parent;
		private string m_InternalPath;
	}
}
