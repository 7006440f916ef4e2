/*
 * Rebuilds a pattern menu level from the knowledge base: scanned entries no longer flagged for the
 * menu are removed, then web panels flagged for the menu are added from GarroTix work-with
 * elements and from designer-generated web panels, and the instance is saved. Exec drives the run
 * and shares counters, a module-path cache and two lookup sets with the helpers through fields, so
 * Exec must set those fields before any helper runs. Each added panel is placed under submenus
 * that follow its module path below the menu's base module, and missing submenus are created on
 * the way. Totals of removed, added and created items are written to the output.
 */
using System;
using System.Collections.Generic;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.GarroTix;
using System.Linq;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal partial class CommandScanMenu : PatternEditorCommand
	{
		public override void Exec(CommandData cmdData)
		{
			MenuLevel BaseMenu;

			Jalnora.Architecture.Common.Services.CommonServices.Output.Clear();

			// These counters are fields because AddObjectToMenu and AddSubMenuToMenu increment
			// them deep inside the scan; resetting them here keeps the totals to this run.
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			// A new cache for each run: an entry maps a module to its submenu path below this
			// run's base module, so entries would not fit another base module.
			_moduleCache = new Dictionary<Guid, Stack<Module>>();
			var instance = (FendaVioInstance)FendaVioInstance.FastLoad((BaseElement as PatternInstanceElement).Instance as Jalnora.Packages.Patterns.Objects.PatternInstance);
			// Both sets are read once, before any change: a panel found in _allObjects is never
			// added again, and a module whose name is in _allSubMenuCodes stops placement instead
			// of getting a new submenu.
			_allObjects = instance.GetAllWebObjects();
			_allSubMenuCodes = instance.GetAllSubMenuCodes();
			BaseMenu = instance.GetElement<MenuLevel>((PatternInstanceElement)BaseElement);
			_ScanObjects = BaseMenu.GetScanObjects();

			Jalnora.Architecture.Common.Services.CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuSection);
			Jalnora.Architecture.Common.Services.CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			Jalnora.Architecture.Common.Services.CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove, true);

			// The entity-services section is opened inside AddGarroTixObjects but closed
			// here.
			AddGarroTixObjects(BaseMenu);
			// The shared counter is saved and zeroed, so the designer-panel count below starts at
			// zero instead of including the GarroTix additions.
			int esObjectsAdded = _currentObjectAdded;
			_currentObjectAdded = 0;
			Jalnora.Architecture.Common.Services.CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances, true);

			Jalnora.Architecture.Common.Services.CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(BaseMenu);
			int pelretecObjectsAdded = _currentObjectAdded;
			Jalnora.Architecture.Common.Services.CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects, true);

			// The menu changes are written back to the pattern instance before the summary lines
			// are logged.
			instance.SaveTo((BaseElement as PatternInstanceElement).Instance as Jalnora.Packages.Patterns.Objects.PatternInstance);

			var logMessage = string.Format(LanviRa.Resources.Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved);
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(logMessage);

			logMessage = string.Format(LanviRa.Resources.Messages.FendaVioScanMenuESAdded, esObjectsAdded);
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(logMessage);

			logMessage = string.Format(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECAdded, pelretecObjectsAdded);
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(logMessage);

			logMessage = string.Format(LanviRa.Resources.Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded);
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(logMessage);

			Jalnora.Architecture.Common.Services.CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuSection, true);
		}

		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Module baseModule = (Module)currentNode.GetBaseModule();
			// The progress line uses count: it restarts at zero after each addition, so it prints
			// after every ten panels examined without one; panels 1 to 9 are silent and the 10th
			// prints.
			int max = 10;

			int count = 0;
			foreach (WebPanel webPanel in FormDesignerPart.GetObjects(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, (BaseElement as PatternInstanceElement).Instance.Model))
			{
				// Each panel has its own try, so a failing panel is logged by name and the loop
				// goes on with the next.
				try
				{
					count++;
					if (count == max)
					{
						count = 0;
						Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuAnalizingWP);
					}

					// Only panels under the base module that are not yet in the instance and whose
					// designer root is a web form marked IncludeInMenu are added.
					if (InsideModule(webPanel.Module, baseModule) && !_allObjects.Contains(webPanel))
					{
						FormDesignerPart part = webPanel.Parts.Get<FormDesignerPart>();
						if (part != null)
						{
							BaseDesignerRootNode node = (BaseDesignerRootNode)part.RootElement;
							if (node is WebFormNode)
							{
								if (((WebFormNode)node).IncludeInMenu)
								{
									count = 0;
									AddObjectToMenu((BaseElement as PatternInstanceElement).Instance.Model, currentNode, webPanel);
								}
							}
						}
					}
				}
				catch (Exception e)
				{
					Jalnora.Architecture.Common.Services.CommonServices.Output.AddErrorLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
					((Jalnora.Architecture.Common.Services.IOutputTargetPlus)Jalnora.Architecture.Common.Services.CommonServices.Output).AddErrorLine(e);
				}
			}
		}

		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			List<GarroTixInstance> instances = GarroTixCache.AllInstances((BaseElement as PatternInstanceElement).Instance.Model);
			Module baseModule = (Module)currentNode.GetBaseModule();

			// This section is closed by Exec, after it has read the number of added objects.
			Jalnora.Architecture.Common.Services.CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances);
			foreach (GarroTixInstance instance in instances)
			{
				if (InsideModule(instance.Module, baseModule))
				{
					foreach (GarmeLin.GarroTix.TransactionElement element in instance.Transactions)
					{
						foreach (GarmeLin.GarroTix.WorkWithElement wwElement in element.WorkWiths)
						{
							if (wwElement.IncludeInMenu)
							{
								// The work-with is resolved by its name inside the instance's
								// module; a null result means no such web panel, and that element
								// is skipped.
								WebPanel webPanel = this.WorkWithToWebPanel((BaseElement as PatternInstanceElement).Instance.Model, instance.Module, wwElement.Name);
								if (webPanel != null)
								{
									if (!_allObjects.Contains(webPanel))
									{
										AddObjectToMenu((BaseElement as PatternInstanceElement).Instance.Model, currentNode, webPanel);
									}
								}
							}
						}
					}
				}
			}
		}

		private void RemoveScanObjects()
		{
			_currentObjectRemoved = 0;
			foreach (WebObjectElement element in _ScanObjects)
			{
				// Entries still flagged for the menu stay; only unflagged ones are counted and
				// removed from their parent level.
				if (element.IncludeInMenu())
				{
					continue;
				}

				MenuLevel menu = element.Parent as MenuLevel;

				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuRemovingWP, element.GxobjectName));

				_currentObjectRemoved++;
				menu.RemoveWebObject(element);
			}
			if (_currentObjectRemoved > 0)
			{
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
			}
			else
			{
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuNoWPRemoved);
			}
		}

		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			return WebPanel.Get(model, new QualifiedName(module, objectName));
		}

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
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			// A panel in the root module has no module path, so it goes straight into the given
			// level.
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
				return;
			}

			MenuLevel menuLevel = level;

			// The path enumerates outermost module first; for base A and a panel in A.B.C, B is
			// visited before C, giving the submenu chain B then C.
			foreach (var module in GetModulePath(webPanel.Module, (Module)level.GetBaseModule()))
			{
				MenuLevel subMenu = null;
				if (menuLevel.SubMenus() != null)
				{
					subMenu = menuLevel.SubMenus().Find(delegate (SubMenuElement subMenuElement)
					{
						return subMenuElement.Code == module.Name;
					});
				}

				if (subMenu != null)
				{
					menuLevel = subMenu;
					continue;
				}

				// A missing submenu whose code already exists elsewhere in the instance ends
				// placement, and the panel is not added.
				if (_allSubMenuCodes.Contains(module.Name))
				{
					return;
				}

				menuLevel = AddSubMenuToMenu(menuLevel, module.Name);
			}

			if (menuLevel != null)
			{
				AddWebPanelMessage(webPanel);
				menuLevel.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
			}
		}

		private void AddSubMenuMessage(string subMenu)
		{
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			AddSubMenuMessage(p);
			_currentSubMenuAdded++;
			return level.AddSubMenuByScan(p);
		}

		/// <summary>
		/// A root module or the base module itself yields an empty path, which puts the panel
		/// directly in the level. Otherwise modules are pushed from the panel's module upward,
		/// stopping before the base module or the root, so the top of the stack is the module
		/// nearest the base. A cached stack is returned as is; enumerating a Stack does not pop, so
		/// one stack can be reused for many panels.
		/// </summary>
		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			Stack<Module> modulePath = new Stack<Module>();

			if (module.IsRoot)
			{
				return modulePath;
			}

			if (baseModule == module)
			{
				return modulePath;
			}

			if (_moduleCache.ContainsKey(module.Guid))
			{
				return _moduleCache[module.Guid];
			}

			modulePath.Push(module);
			GetModulePath(module.Module, baseModule, modulePath);

			_moduleCache.Add(module.Guid, modulePath);
			return modulePath;
		}

		/// <summary>
		/// The base module and the root are never pushed, since they map to the starting level.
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
		/// Walks parent links until it reaches the base module (true) or the root (false). If the
		/// base module is the root, the walk reaches it and every module is inside. A module with a
		/// cached path also counts as inside, since the callers shown here build a path only after
		/// this check has passed.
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
			else
			{
				return InsideModule(module.Module, baseModule);
			}
		}

		/// <summary>
		/// Caption shown for this command.
		/// </summary>
		public override string Text
		{
			get
			{
				return LanviRa.Resources.Messages.FendaVioScanMenuCaption;
			}
		}

		/// <summary>
		/// Icon shown for this command.
		/// </summary>
		public override System.Drawing.Image Image
		{
			get
			{
				return LanviRa.Resources.Icons.Prompt.ToBitmap();
			}
		}
	}
}
