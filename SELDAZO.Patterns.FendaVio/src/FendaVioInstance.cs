/*
 * Holds one pattern instance in memory as a menu tree that is read from and written back to the
 * instance's root element, and turns that tree into the menu procedure's code and variable
 * declarations. Load builds the object from a PatternInstance and caches it on that instance under
 * a fixed property. The cache is dropped when the pattern part reports a change, while FastLoad
 * builds an uncached object. GetMenuCode and GetMenuVariables walk the same Menu and hand per-node
 * work to menu, submenu and included-menu elements together with a MenuProcedure. GetElement
 * resolves an element path back to its object one segment at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using System.Text;
using Artech.Genexus.Common.Helpers;

namespace SELDAZO.Patterns.FendaVio
{
	public class FendaVioInstance : IFendaVioInstanceElement
	{
		private readonly KBModel m_Model;
		/// <summary>
		/// Key under which Load stores the built object on the PatternInstance; the InstanceChanged
		/// handler clears the same key.
		/// </summary>
		private const string k_CacheProperty = "FendaVioInstance-Object";
		/// <summary>
		/// Splits one path segment into a word name and an optional bracketed number, e.g.
		/// "item[3]" gives name "item" and index "3".
		/// </summary>
		static Regex ms_Regex = new Regex(@"(?<name>\w*)(\[(?<index>[0-9]+)\])?");
		
		/// <summary>
		/// Read from the model-wide settings cache on every access rather than held in a field.
		/// </summary>
		public FendaVioSettings Settings { get { return FendaVioSettings.Get(Model); } }
		//-------------------------STATIC-------------------------//
		
		public static FendaVioInstance Load(PatternInstance instance)
		{
			if (instance == null) throw new ArgumentNullException("instance");
			
			// A hit returns the object built earlier, so repeated calls share one object until the
			// instance changes.
			FendaVioInstance retVal = instance.GetPropertyValue<FendaVioInstance>(k_CacheProperty);
			if (retVal != null) return retVal;
			
			retVal = new FendaVioInstance(instance);
			// The handler is attached before caching, so any later change to the pattern part
			// clears the key and the next Load rebuilds from the stored elements.
			instance.PatternPart.InstanceChanged += new EventHandler<InstanceChangedEventArgs>(retVal.AssociatedInstance_InstanceChanged);
			instance.SilentSetPropertyValue(k_CacheProperty, retVal);
			
			return retVal;
		}
		
		/// <summary>
		/// Returns an instance that is not associated and will not be cached. It is useful when creating a new pattern
		/// instance in a KNET client
		/// </summary>
		public static FendaVioInstance FastLoad(PatternInstance instance)
		{
			if (instance == null) throw new ArgumentNullException("instance");
			
			return new FendaVioInstance(instance);
		}
		
		/// <summary>
		/// Clears only the cached object; rebuilding waits for the next Load call.
		/// </summary>
		private void AssociatedInstance_InstanceChanged(object sender, InstanceChangedEventArgs args)
		{
			args.Instance.ResetProperty(k_CacheProperty);
		}
		
		/// <summary>
		/// Adds the root menu's own web objects first, then lets each submenu add its panels to the
		/// same collection, so root entries come before submenu entries.
		/// </summary>
		public BaseCollection<WebPanel> GetAllWebObjects()
		{
			BaseCollection<WebPanel> webPanels = new BaseCollection<WebPanel>();
			foreach(WebObjectElement webObj in Menu.WebObjects)
			{
				webPanels.Add(webObj.Gxobject);	
			}
			
			foreach(SubMenuElement submenu in Menu.SubMenus)
			{
				submenu.GetAllWebObjects(webPanels);
			}
			
			return webPanels;
		}
		
		public BaseCollection<string> GetAllSubMenuCodes()
		{
			BaseCollection<string> subMenuCodes = new BaseCollection<string>();
			// Each top-level code is added before that submenu adds its descendants, giving a
			// depth-first list with parents before children.
			foreach(SubMenuElement submenu in Menu.SubMenus)
			{
				subMenuCodes.Add(submenu.Code);
				submenu.GetAllSubMenuCodes(subMenuCodes);
			}
			
			return subMenuCodes;
		}
		
		/// <summary>
		/// Builds the procedure source in a fixed order: security code, the body of each top-level
		/// MenuNode at level 0, a blank line, the end code from menuProcedure, the buffered node
		/// subroutines, then the security subroutines, and indents the whole result.
		/// </summary>
		public string GetMenuCode(MenuProcedure menuProcedure)
		{
			string initialSecurityCode;
			string securitySubroutines;
			GetSecurityCode(out initialSecurityCode, out securitySubroutines, menuProcedure);
		
      
			StringBuilder menuEvents = new StringBuilder();
			StringBuilder menuCode = new StringBuilder();
			menuCode.Append(initialSecurityCode);
			int menuLevel = 0;
			foreach(MenuNode menu in Menu.Items.OfType<MenuNode>())
			{
				menuCode.AppendLine(menu.GetMenuCode(menuLevel, menuProcedure));
				// Bodies are emitted at level 0 but subroutines are requested at level 1 and
				// buffered, so they land after the end code rather than inside the body.
				string menuSubroutines = menu.GetMenuSubroutines(menuLevel + 1, menuProcedure);
				
				// Nodes with no subroutines add no empty line.
				if (!String.IsNullOrEmpty(menuSubroutines))
					menuEvents.AppendLine(menuSubroutines);
			}
			
			menuCode.AppendLine();
			menuProcedure.AddMenuEndCode(menuCode, Name);
			menuCode.Append(menuEvents.ToString());
			menuCode.Append(securitySubroutines);
			
			return Jalnora.SELDAZO.Common.Helpers.EventCodeIndenter.IndentEventCode(menuCode.ToString());
		}
		
		/// <summary>
		/// The level counter and menuItemCodes are threaded through every MenuNode, each call
		/// returning the level the next node starts at, so all nodes share one numbering and one
		/// code list.
		/// </summary>
		private void GetSecurityCode(out string securityCode, out string securitySubroutines, MenuProcedure menuProcedure)
		{
			BaseCollection<string> menuItemCodes = new BaseCollection<string>();
			StringBuilder sbSecurity = new StringBuilder();
			StringBuilder sbSubroutines = new StringBuilder();
			int menuLevel = 1; // Main menu is 0, so Activity menu starts at 1.
            foreach(MenuNode menu in Menu.Items.OfType<MenuNode>())
            {
            	string menuSecurityCode,menuSubroutines;
            	menuLevel = menu.GetSecurityCode(out menuSecurityCode, out menuSubroutines, menuLevel, menuItemCodes);
            	sbSecurity.Append(menuSecurityCode);
            	sbSubroutines.Append(menuSubroutines);
            }
            
			// The authorization call is appended after every node's security code has been
			// collected.
			if (menuProcedure.CallSecurityProcedure())
				sbSecurity.AppendLine("K2BIsAuthorizedActivityList.Call(&activityList)");
			
			securityCode = sbSecurity.ToString();
			securitySubroutines = sbSubroutines.ToString();
		}
		
		/// <summary>
		/// Top-level submenu codes and all nested codes share one set, and the first duplicate
		/// stops the walk and reports its code and path; top-level codes A, B, A fail on the third
		/// with repeatedCode "A". With no submenus the result is true and both outs stay empty.
		/// </summary>
		public bool ValidateCode(out string repeatedCode, out string instancePath)
		{
			BaseCollection<string> menuItemCodes = new BaseCollection<string>();
			repeatedCode = String.Empty;
			instancePath = String.Empty;
			foreach(SubMenuElement subMenuElement in Menu.SubMenus) //Submenus will call validate for each subMenu.Items
			{
				if (menuItemCodes.Contains(subMenuElement.Code))
				{
					repeatedCode = subMenuElement.Code;
					instancePath = subMenuElement.InternalPath;
					return false;
				}
				
            	menuItemCodes.Add(subMenuElement.Code);
            	// The submenu continues the check into its own items using the same set, and its
            	// failure outs are returned as they are.
            	if (!subMenuElement.ValidateCode(menuItemCodes, out repeatedCode, out instancePath))
            		return false;
			}
			
			return true;
        }

		/// <summary>
		/// Checks the included menus directly under the root, then those under each top-level
		/// submenu, stopping at the first whose IsValidMenuObject fails; errorMessage holds
		/// whatever the last check wrote.
		/// </summary>
		internal bool ValidateIncludedSubMenus(out IncludedMenuElement includedMenuWithError, out string errorMessage)
		{
			errorMessage = String.Empty;
			includedMenuWithError = null;
			foreach(IncludedMenuElement incMenu in Menu.IncludedMenus)
			{
				if(!incMenu.IsValidMenuObject(out errorMessage))
				{
					includedMenuWithError = incMenu;
					break;
				}
			}

			if(includedMenuWithError == null)
			{
				foreach(SubMenuElement subMenu in Menu.SubMenus)
				{
					foreach(IncludedMenuElement incMenu in subMenu.IncludedMenus)
					{
						if(!incMenu.IsValidMenuObject(out errorMessage))
						{
							includedMenuWithError = incMenu;
							break;
						}
					}

					if(includedMenuWithError != null)
						break;
				}
			}

			return includedMenuWithError == null;
		}
		
		public string GetMenuVariables(MenuProcedure menuProcedure)
		{
			// Variables are keyed by name; the activity list, activity item and level-0 main menu
			// types come first, then menuProcedure's own, then per-submenu definitions from level
			// 1, and the values are joined one per line.
			Dictionary<string,string> variablesList = new Dictionary<string, string>(){
				{"ActivityList", Variables.Sdt("ActivityList", "K2BActivityList")},
				{"ActivityItem", Variables.Sdt("ActivityItem", "K2BActivityList.K2BActivityListItem")},
				{"MenuLevel0", Variables.Sdt("MenuLevel0", menuProcedure.SDTMainMenuName())}};
			
			menuProcedure.AddVariables(variablesList);
			
			foreach(SubMenuElement menu in Menu.SubMenus)
			{
				menu.DefineMenuVariables(1, variablesList, menuProcedure);
			}
			
			// Load variables for included menus are added only when the tree holds at least one
			// included menu.
			if (ContainsIncludedMenus())
				IncludedMenuElement.GetIncludedMenuLoadVariables(variablesList, menuProcedure);
			return string.Join(Environment.NewLine, variablesList.Values.ToArray());
		}
		
		private bool ContainsIncludedMenus()
		{
			return Menu.ContainsIncludedMenus();
		}
		
		//-------------------------INSTANCE FUNCTIONS-------------------------//		
		private Module m_Module;
		private int m_Id;
		private string m_Name;
		protected string m_ElementName;
		protected IDictionary<string, object> m_XProperties;
		private MenuElement m_Menu;
		private string m_InternalPath;

		/// <summary>
		/// Starts from the model's root module and an empty menu; the PatternInstance constructor
		/// then replaces the module, id and name.
		/// </summary>
		public FendaVioInstance(KBModel model)
		{
			m_Model = model;
			m_Module = model.RootModule;
			Initialize();
		}

		public FendaVioInstance(PatternInstance instance): this(instance.Model)
		{
			LoadFrom(instance);
		}

		/// <summary>
		/// Resets to an empty menu with no extra properties; LoadFrom calls it again, so anything
		/// set before loading is dropped.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			
			m_XProperties = new Dictionary<string, object>();
			
			m_Menu = new MenuElement();
			m_Menu.Parent = this;
		}

		public KBModel Model
		{
			get
			{
				return m_Model;
			}
		}

		public Module Module
		{
			get
			{
				return m_Module;
			}
		}
		
		public int Id
		{
			get
			{
				return m_Id;
			}
		}
		
		public string Name
		{
			get
			{
				return m_Name;
			}
			internal set
			{
				m_Name = value;
			}
		}

		FendaVioInstance IFendaVioInstanceElement.Instance
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Null marks this object as the root of the element tree.
		/// </summary>
		IFendaVioInstanceElement IFendaVioInstanceElement.Parent
		{
			get
			{
				return null;
			}
		}

		internal string ElementName
		{
			get
			{
				return m_ElementName;
			}
		}
		
		public void SetPropertyValue(string name, object val)
		{
			m_XProperties[name] = val;
		}

		public bool TryGetPropertyValue(string name, out object val)
		{
			return m_XProperties.TryGetValue(name, out val);
		}

		public MenuElement Menu
		{
			get
			{
				return m_Menu;
			}
			set
			{
				// Null is rejected, and the new menu's Parent is pointed here so its elements can
				// walk up to this instance.
				if (value == null)
					throw new ArgumentNullException("value");
				m_Menu = value;
				m_Menu.Parent = this;
			}
		}

		private void LoadFrom(PatternInstance instance)
		{
			Initialize();
			m_Id = instance.Id;
			m_Name = instance.Name;
			m_Module = instance.Module;
			
			LoadFrom(instance.PatternPart.RootElement);
		}

		public void SaveTo(PatternInstance instance)
		{
			SaveTo(instance.PatternPart.RootElement);
		}	
		
		/// <summary>
		/// Gets the Menu element internal path (e.g. "Instance/Element[@Name='FendaVioMakerPatternInstance'][@Type='Instance']")
		/// </summary>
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
		/// Accepts only an element of type Instance and reads only children named menu; if there
		/// are several, the last one loaded becomes Menu, and other children are ignored.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Instance")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Instance"));
			
			Initialize();
			m_ElementName = element.Name;
			
			foreach (PatternInstanceElement child in element.Children)
			{
				if(child.Name == "menu")
				{
					var newChild = new MenuElement();
					newChild.LoadFrom(child);
					Menu = newChild;
				}
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Instance")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Instance"));
			
			// The element is reinitialized before the menu is written into its menu child, and
			// InternalPath is taken from the element after the save.
			element.Initialize();

			//Child Elements
			if (m_Menu != null)
			{
				//Menu
				var menuChild = element.Children["menu"];
				m_Menu.SaveTo(menuChild);
			}
			
			InternalPath = element.InternalPath;
			
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}
		
		/// <summary>
		/// Writes a value only when it was explicitly set and is not null.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		public FendaVioInstance Clone()
		{
			// The copy starts from the model constructor, so only a cloned menu is carried over;
			// Id, Name and extra properties keep their initial values.
			return new FendaVioInstance(Model)
   			{
				Menu = Menu.Clone()
			};
		}

		IFendaVioInstanceElement IFendaVioInstanceElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// The first path segment must be "instance" and the rest is resolved by GetElement; a null
		/// result passes through, while a non-null object of another type throws.
		/// </summary>
		public TElement GetElement<TElement>(PatternInstanceElement element)
			where TElement: class
		{
			if (element == null)
				throw new ArgumentNullException("element");

			string path = element.InternalPath;
			List<string> parts = new List<string>(path.Split(new char[] {'/'}, StringSplitOptions.RemoveEmptyEntries));
			if (parts.Count < 1 || parts[0] != "instance")
				throw new PatternInstanceException(string.Format("Element with path {0} not found in instance", element.Path));
			parts.RemoveAt(0);
			object retObj = GetElement(parts);
			if (retObj != null && !(retObj is TElement))
				throw new PatternInstanceException(string.Format("Element with path {0} is not of type {1}", path, typeof(TElement).FullName));
			return (TElement)retObj;
		}

		/// <summary>
		/// The bracketed number is one-based in the path and comes out zero-based: "menu[2]" gives
		/// name "menu" and index 1, and plain "menu" gives index 0. If the name group is empty, the
		/// whole segment is kept as the name.
		/// </summary>
		internal static void ParseChildPath(string childPath, out string childName, out int childIndex)
		{
			Match m = ms_Regex.Match(childPath);
			childName = childPath;
			if (m.Groups["name"].Length > 0)
				childName = m.Groups["name"].Value;
			childIndex = 0;
			if (m.Groups["index"].Length > 0 && int.TryParse(m.Groups["index"].Value, out childIndex))
				childIndex--;
		}

		/// <summary>
		/// Consumes the head of the list in place, and an empty list means the path ends here. Only
		/// "menu" is known at this level, and the bracket index is not used.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string childName;
			int childIndex;
			ParseChildPath(path[0], out childName, out childIndex) ;
			path.RemoveAt(0);

			if(childName == "menu")
			{
				if (Menu != null)
					return Menu.GetElement(path);
				
				return null;
			}
			
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
		}


		/// <summary>
		/// Returns a fixed label whatever the instance holds.
		/// </summary>
		public override string ToString()
		{
			// Not localizable
			return "FendaVio Pattern Instance";
		}

	}
}
