/*
 * Synchronizes a menu level of the pattern instance with the knowledge base. Exec loads the
 * instance and removes scanned web objects that no longer report being in the menu. It then adds
 * web panels from GarroTix work-with elements, and designer-generated web panels flagged for the
 * menu, that lie inside the node's base module. Both adding passes go through AddObjectToMenu,
 * which uses GetModulePath to reuse or create one submenu per module level. Fields are reset on
 * each Exec and shared by every helper, and the instance is saved before the counts are printed.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal class CommandScanMenu : PatternEditorCommand
	{
		/// <summary>
		/// Web panels already in the instance; both adding passes skip any panel found here, so a
		/// rescan does not add it twice.
		/// </summary>
		private List<WebPanel> _allObjects;
		/// <summary>
		/// Submenu codes present in the instance when Exec starts; AddObjectToMenu drops a panel
		/// whose module name matches one of these but is not found along its own path.
		/// </summary>
		private List<string> _allSubMenuCodes;
		/// <summary>
		/// Module paths keyed by module Guid, filled by GetModulePath and also read by
		/// InsideModule, which treats any cached module as inside. Recreated on each Exec.
		/// </summary>
		private Dictionary<Guid, Stack<Module>> _moduleCache;

		/// <summary>
		/// _currentObjectAdded is zeroed between the two adding passes so each pass reports its own
		/// count, while the submenu count runs across the whole scan.
		/// </summary>
		private int _currentObjectAdded;
		private int _currentObjectRemoved;
		private int _currentSubMenuAdded;

		private List<WebObjectElement> _ScanObjects;

		public override string Text
		{
			get
			{
				return Messages.FendaVioScanMenuCaption;
			}
		}

		public override Image Image
		{
			get
			{
				return Icons.Prompt.ToBitmap();
			}
		}

		public override void Exec(CommandData cmdData)
		{
			CommonServices.Output.Clear();
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			_moduleCache = new Dictionary<Guid, Stack<Module>>();
			FendaVioInstance fendaVioInstance = FendaVioInstance.FastLoad(base.BaseElement.Instance);
			_allObjects = fendaVioInstance.GetAllWebObjects();
			_allSubMenuCodes = fendaVioInstance.GetAllSubMenuCodes();
			MenuLevel currentNode = fendaVioInstance.GetElement<MenuLevel>(base.BaseElement);
			_ScanObjects = currentNode.GetScanObjects();
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);
			AddGarroTixObjects(currentNode);
			// AddGarroTixObjects opens the work-with section itself and it is closed below; the
			// count is captured and zeroed so the designer pass starts from 0.
			int entityServicesAdded = _currentObjectAdded;
			_currentObjectAdded = 0;
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(currentNode);
			int webPanelDesignerAdded = _currentObjectAdded;
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);
			// Persist the changes before printing the summary.
			fendaVioInstance.SaveTo(base.BaseElement.Instance);
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, entityServicesAdded));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, webPanelDesignerAdded));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
		}

		/// <summary>
		/// Adds designer-generated web panels whose form root is a WebFormNode with IncludeInMenu
		/// set, if they lie inside the node's base module and are not already listed. A failure on
		/// one panel is logged with its name and the loop moves on.
		/// </summary>
		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Module baseModule = currentNode.GetBaseModule();
			int analyzeInterval = 10;
			int analyzedCount = 0;
			KBModel model = base.BaseElement.Instance.Model;
			foreach (KBObject kbObject in FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, model))
			{
				WebPanel webPanel = (WebPanel)kbObject;
				try
				{
					analyzedCount++;
					// Progress line after 10 panels analyzed since the last message or the last
					// addition, since adding a panel also resets the counter.
					if (analyzedCount == analyzeInterval)
					{
						analyzedCount = 0;
						CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
					}
					if (!InsideModule(webPanel.Module, baseModule))
					{
						continue;
					}
					if (_allObjects.Contains(webPanel))
					{
						continue;
					}
					FormDesignerPart formDesignerPart = webPanel.Parts.Get<FormDesignerPart>();
					if (formDesignerPart == null)
					{
						continue;
					}
					BaseDesignerRootNode rootElement = formDesignerPart.RootElement;
					WebFormNode webFormNode = rootElement as WebFormNode;
					if (webFormNode == null || !webFormNode.IncludeInMenu)
					{
						continue;
					}
					analyzedCount = 0;
					AddObjectToMenu(model, currentNode, webPanel);
				}
				catch (Exception ex)
				{
					CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
					((IOutputTargetPlus)CommonServices.Output).AddErrorLine(ex);
				}
			}
		}

		/// <summary>
		/// For every GarroTix instance inside the base module, resolves each transaction's
		/// IncludeInMenu work-with to the web panel of that name in the instance's module;
		/// unresolved names and panels already listed are skipped.
		/// </summary>
		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			KBModel model = base.BaseElement.Instance.Model;
			List<GarroTixInstance> instances = GarroTixCache.AllInstances(model);
			Module baseModule = currentNode.GetBaseModule();
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);
			foreach (GarroTixInstance instance in instances)
			{
				if (!InsideModule(instance.Module, baseModule))
				{
					continue;
				}
				foreach (TransactionElement transaction in instance.Transactions)
				{
					foreach (WorkWithElement workWith in transaction.WorkWiths)
					{
						if (!workWith.IncludeInMenu)
						{
							continue;
						}
						WebPanel webPanel = WorkWithToWebPanel(model, instance.Module, workWith.Name);
						if (webPanel == null)
						{
							continue;
						}
						if (_allObjects.Contains(webPanel))
						{
							continue;
						}
						AddObjectToMenu(model, currentNode, webPanel);
					}
				}
			}
		}

		/// <summary>
		/// Removes from their parent menu level the scanned objects that no longer report
		/// IncludeInMenu, logging each, then prints the total or a none-removed line.
		/// </summary>
		private void RemoveScanObjects()
		{
			_currentObjectRemoved = 0;
			foreach (WebObjectElement current in _ScanObjects)
			{
				if (current.IncludeInMenu())
				{
					continue;
				}
				MenuLevel menuLevel = current.Parent as MenuLevel;
				CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, current.GxobjectName));
				_currentObjectRemoved++;
				menuLevel.RemoveWebObject(current);
			}
			if (_currentObjectRemoved != 0)
			{
				CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
			}
			else
			{
				CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
			}
		}

		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			return WebPanel.Get(model, new QualifiedName(module, objectName));
		}

		/// <summary>
		/// Looks the panel up by module and name and adds it only when it exists.
		/// </summary>
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			WebPanel webPanel = WebPanel.Get(model, new QualifiedName(module, objectName));
			if (webPanel != null)
			{
				AddObjectToMenu(model, menuLevel, webPanel);
			}
		}

		private void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		/// <summary>
		/// Root-module panels go straight into the given level. Otherwise the module path is walked
		/// outermost first: an existing submenu whose Code equals the module name is entered, and a
		/// missing one is created.
		/// </summary>
		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
				return;
			}
			Stack<Module> modulePath = GetModulePath(webPanel.Module, base.BaseElement.Instance.Module);
			MenuLevel menuLevel = level;
			foreach (Module current in modulePath)
			{
				string moduleToCheck = current.Name;
				MenuLevel subMenuElement = null;
				if (menuLevel.SubMenus() != null)
				{
					subMenuElement = menuLevel.SubMenus().Find((SubMenuElement sbm) => sbm.Code == moduleToCheck);
				}
				if (subMenuElement != null)
				{
					menuLevel = subMenuElement;
					continue;
				}
				// The code already exists elsewhere in the instance, so the panel is dropped
				// without being counted rather than creating a second submenu with that code.
				if (_allSubMenuCodes.Contains(moduleToCheck))
				{
					return;
				}
				menuLevel = AddSubMenuToMenu(menuLevel, moduleToCheck);
			}
			// Guards against a null level returned while creating a submenu.
			if (menuLevel == null)
			{
				return;
			}
			AddWebPanelMessage(webPanel);
			menuLevel.AddWebObjectByScan(webPanel);
			_currentObjectAdded++;
		}

		private void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			AddSubMenuMessage(p);
			_currentSubMenuAdded++;
			return (MenuLevel)level.AddSubMenuByScan(p);
		}

		/// <summary>
		/// Builds the chain of modules between a panel's module and the base, excluding the base
		/// and the root. The module is pushed first and each parent after it, so enumerating the
		/// stack yields the outermost first: with base B and module B/Sales/Orders, Orders then
		/// Sales are pushed and iteration gives Sales, Orders. Results are cached by Guid and the
		/// same stack object is returned on later hits.
		/// </summary>
		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			Stack<Module> stack = new Stack<Module>();
			if (module.IsRoot)
			{
				return stack;
			}
			if (baseModule == module)
			{
				return stack;
			}
			if (_moduleCache.ContainsKey(module.Guid))
			{
				return _moduleCache[module.Guid];
			}
			stack.Push(module);
			GetModulePath(module.Module, baseModule, stack);
			_moduleCache.Add(module.Guid, stack);
			return stack;
		}

		/// <summary>
		/// Keeps pushing parents until it reaches the root or the base module.
		/// </summary>
		private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{
			if (!module.IsRoot && module != baseModule)
			{
				stack.Push(module);
				GetModulePath(module.Module, baseModule, stack);
			}
		}

		/// <summary>
		/// Climbs parent modules until one has the base module's Guid; reaching the root returns
		/// false. A module already in _moduleCache returns true at once, whatever base is passed.
		/// </summary>
		private bool InsideModule(Module module, Module baseModule)
		{
			if (module.Guid == baseModule.Guid)
			{
				return true;
			}
			if (_moduleCache.ContainsKey(module.Guid))
			{
				return true;
			}
			if (module.IsRoot)
			{
				return false;
			}
			return InsideModule(module.Module, baseModule);
		}
	}
}
