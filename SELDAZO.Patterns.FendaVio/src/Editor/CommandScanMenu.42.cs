/*
 * Scans the model for web panels that belong in a menu level and brings the level in line with
 * them, reporting each step to the output window. Exec drives the sequence: it resets the per-run
 * counters and the module path cache, takes a snapshot of the instance's web objects and submenu
 * codes, and removes scan entries that no longer ask to be in the menu. It then adds panels from
 * GarroTix work-with elements and from the web panel designer. Both add passes go through
 * AddObjectToMenu, which rebuilds the module hierarchy as nested submenus using GetModulePath. The
 * edited instance is saved back at the end of Exec.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using LanviRa.Resources;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal partial class CommandScanMenu : PatternEditorCommand
	{
		public override void Exec(CommandData cmdData)
		{
			CommonServices.Output.Clear();

			// These counters are fields shared with the helper methods; they are reset on each run
			// so the summary reports only this execution.
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;

			// A fresh cache is needed on each run because InsideModule accepts any module already
			// in it, so entries from an earlier run would change the filtering.
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			FendaVioInstance instance = FendaVioInstance.FastLoad(BaseElement.Instance);

			// These snapshots are taken before any change; both add passes check them to skip
			// panels already in the menu and submenu codes already in use.
			_allObjects = instance.GetAllWebObjects();
			_allSubMenuCodes = instance.GetAllSubMenuCodes();

			MenuLevel CurrentNode = instance.GetElement<MenuLevel>(BaseElement);

			_ScanObjects = CurrentNode.GetScanObjects();

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

			// The section for this step is opened inside AddGarroTixObjects and closed on
			// the next line.
			AddGarroTixObjects(CurrentNode);
			// Keeps the GarroTix count and resets the shared counter so the designer pass starts
			// from zero; for example, 3 added here and 2 below report 3 and 2, not 3 and 5.
			int entityServicesAdded = _currentObjectAdded;
			_currentObjectAdded = 0;
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(CurrentNode);
			int webPanelDesignerAdded = _currentObjectAdded;
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

			// Saving after both passes writes removals and additions together.
			instance.SaveTo(BaseElement.Instance);

			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, entityServicesAdded));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, webPanelDesignerAdded));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));

			CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
		}

		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Module currentModule = currentNode.GetBaseModule();

			// Progress throttle: s counts panels since the last progress line or the last
			// addition, so a line is printed after every 10 panels in a row that add nothing; for
			// example, 25 skipped panels print it twice.
			const int MAX = 10;
			int s = 0;

			foreach (WebPanel webPanel in FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, BaseElement.Instance.Model))
			{
				// Each panel is handled in its own try, so a failing panel is logged with its name
				// and the scan moves on to the next.
				try
				{
					s++;

					if (s == MAX)
					{
						s = 0;
						CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
					}

					//si el webpanel no pertenece al módulo donde esta ubicado el 
					//menú lo omite
					if (!InsideModule(webPanel.Module, currentModule))
						continue;

					//si el web panel ya existe en el scan menu lo omite
					if (_allObjects.Contains(webPanel))
						continue;

					FormDesignerPart fdp = webPanel.Parts.Get<FormDesignerPart>();

					if (fdp == null) continue;

					BaseDesignerRootNode node = fdp.RootElement as BaseDesignerRootNode;

					//si el elemento no esta incluido en menu lo omite
					if (!(node is WebFormNode) || !((WebFormNode)node).IncludeInMenu)
						continue;

					// Adding the panel writes its own output line, so the progress count restarts
					// here.
					s = 0;

					AddObjectToMenu(BaseElement.Instance.Model, currentNode, webPanel);
				}
				catch (Exception e)
				{
					CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
					((IOutputTargetPlus)CommonServices.Output).AddErrorLine(e);
				}
			}
		}

		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			List<GarmeLin.GarroTix.GarroTixInstance> instances =
				GarroTixCache.AllInstances(BaseElement.Instance.Model);

			Module currentModule = currentNode.GetBaseModule();
			// Opens the section that Exec closes after reading the count.
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);
			foreach (GarmeLin.GarroTix.GarroTixInstance es in instances)
			{
				if (InsideModule(es.Module, currentModule))
				{
					foreach (GarmeLin.GarroTix.TransactionElement transaction in es.Transactions)
					{
						foreach (GarmeLin.GarroTix.WorkWithElement workWith in transaction.WorkWiths)
						{
							if (workWith.IncludeInMenu)
							{
								// The panel is looked up by the work-with name qualified with the
								// GarroTix instance's module; work-withs with no matching panel
								// are skipped.
								WebPanel webPanel = WorkWithToWebPanel(BaseElement.Instance.Model, es.Module, workWith.Name);

								if (webPanel != null && !_allObjects.Contains(webPanel))
								{
									AddObjectToMenu(BaseElement.Instance.Model, currentNode, webPanel);
								}
							}

						}
					}
				}
			}
		}

		/// <summary>
		/// Obtiene del metodo del menu los WebPanels que estan agregados al menu y no tienen un valor definido en IncludeInMenu
		/// y luego los elimina. 
		/// </summary>
		private void RemoveScanObjects()
		{
			_currentObjectRemoved = 0;
			foreach (WebObjectElement webObjectElement in _ScanObjects)
			{
				// Only entries whose IncludeInMenu() returns false are removed, from whichever
				// menu level holds them.
				if (!webObjectElement.IncludeInMenu())
				{
					MenuLevel parentElement = webObjectElement.Parent as MenuLevel;

					CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, webObjectElement.GxobjectName));
					_currentObjectRemoved++;

					//elimina el objeto
					parentElement.RemoveWebObject(webObjectElement);
				}
			}

			if (_currentObjectRemoved == 0)
				CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
			else
				CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
		}

		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			return WebPanel.Get(model, new QualifiedName(module, objectName));
		}		

		/// <summary>
		/// Name-based variant: does nothing when no web panel with that qualified name exists.
		/// </summary>
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			WebPanel wp = WebPanel.Get(model, new QualifiedName(module, objectName));

			if (wp != null)
				AddObjectToMenu(model, menuLevel, wp);
		}

		private void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			// Panels in the root module need no submenu path and go straight into the given level.
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
				return;

			}

			// The path is computed relative to the instance's module, not the level's, and runs
			// outermost first because a Stack yields the last pushed module first.
			Stack<Module> modulePath = GetModulePath(webPanel.Module, BaseElement.Instance.Module);

			MenuLevel menuLevel = level;

			foreach (Module module in modulePath)
			{
				MenuLevel subMenu = null;

				// Descends into an existing submenu whose Code equals the module name; for path X,
				// Y it reuses submenu X if present and then looks for Y under it.
				if (menuLevel.SubMenus() != null)
					subMenu = menuLevel.SubMenus().Find(subMenuElement => subMenuElement.Code == module.Name);

				if (subMenu != null)
				{
					menuLevel = subMenu;
					continue;
				}

				// A module name that was in the starting snapshot of submenu codes but is not a
				// child of this level stops the addition, so the panel is not added anywhere.
				if (_allSubMenuCodes.Contains(module.Name))
					return;

				menuLevel = AddSubMenuToMenu(menuLevel, module.Name);
			}

			// If AddSubMenuByScan returned null, nothing is added or counted.
			if (menuLevel == null)
				return;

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
			return level.AddSubMenuByScan(p);
		}

		/// <summary>
		/// Builds the chain from the panel's module up to, but not including, baseModule or the
		/// root; with base B and module B/X/Y it pushes Y then X and yields X, Y. Results are
		/// cached by module Guid for the rest of the run, and later callers receive the same Stack
		/// instance, so it must not be popped.
		/// </summary>
		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			Stack<Module> stack = new Stack<Module>();

			if (module.IsRoot) return stack;

			//check if we're already there
			if (baseModule == module) return stack;

			//check cache
			if (_moduleCache.ContainsKey(module.Guid)) return _moduleCache[module.Guid];

			stack.Push(module);

			GetModulePath(module.Module, baseModule, stack);

			_moduleCache.Add(module.Guid, stack);

			return stack;

		}

		/// <summary>
		/// Keeps pushing parents until it reaches the root or baseModule, neither of which is
		/// pushed.
		/// </summary>
		private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{
			if (module.IsRoot) return;

			if (module != baseModule)
			{
				stack.Push(module);
				GetModulePath(module.Module, baseModule, stack);
			}
		}

		/// <summary>
		/// True when baseModule is the module itself or one of its ancestors, compared by Guid; a
		/// module whose Guid is already in the path cache is accepted without walking up.
		/// </summary>
		private bool InsideModule(Module module, Module baseModule)
		{
			if (module.Guid == baseModule.Guid) return true;

			if (_moduleCache.ContainsKey(module.Guid)) return true;

			if (module.IsRoot) return false;

			return InsideModule(module.Module, baseModule);
		}

		/// <summary>
		/// Caption and icon shown for the command.
		/// </summary>
		public override string Text
		{
			get { return Messages.FendaVioScanMenuCaption; }
		}

		public override Image Image
		{
			get { return Icons.Prompt.ToBitmap(); }
		}
	}
}
