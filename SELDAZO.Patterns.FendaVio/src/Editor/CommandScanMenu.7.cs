/*
 * Rebuilds the pattern instance's menu from a scan. It first removes scan-added entries whose
 * objects say they should no longer be in the menu, then adds web panels from GarroTix work-with
 * instances and from the web panel designer that lie inside the menu's base module, creating
 * submenus that mirror the module folders in between. Exec fixes the order: it resets the counters
 * and module cache, loads the instance, snapshots the existing objects and submenu codes, runs
 * removal and the two add passes, saves, and prints the totals. Both add passes go through
 * AddObjectToMenu, which walks a cached module path down the menu tree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner;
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
        public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
        {
			// The counters and the module cache are fields, so each run starts them fresh;
			// otherwise totals and cached paths from an earlier run would carry over.
			CommonServices.Output.Clear();
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;

			//Module cache
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			FendaVioInstance menuInstance = (FendaVioInstance)FendaVioInstance.FastLoad(BaseElement.Instance as PatternInstance);
			_allObjects = menuInstance.GetAllWebObjects();
			_allSubMenuCodes = menuInstance.GetAllSubMenuCodes();
			MenuLevel mainMenu = menuInstance.GetElement<MenuLevel>(BaseElement);
			_ScanObjects = mainMenu.GetScanObjects();

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

			AddGarroTixObjects(mainMenu);
			// The ES total is captured and the counter zeroed, so the later PELRETEC total counts
			// only designer panels.
			int objectsAddedES = _currentObjectAdded;
			_currentObjectAdded = 0;
			// This closes the section that AddGarroTixObjects opens itself, so the two
			// calls must stay paired across the method boundary.
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(mainMenu);
			int objectsAddedPELRETEC = _currentObjectAdded;
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

			// The removals and additions above are made on menuInstance, and this writes them to
			// the pattern instance.
			menuInstance.SaveTo(BaseElement.Instance as PatternInstance);

			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, objectsAddedES));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, objectsAddedPELRETEC));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
		}

		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			// A progress line is printed after every tenth panel checked without an addition. For
			// example, with twenty skipped panels in a row it is written after the 10th and the
			// 20th, and any addition restarts the count.
			const int MaxAnalyzeObjects = 10;

			int objectAnalyzed = 0;

			Module baseModule = currentNode.GetBaseModule();
			foreach (WebPanel webPanel in FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, BaseElement.Instance.Model))
			{
				try
				{
					++objectAnalyzed;

					//Separar la busqueda de PELRETEC en grupos.
					if (objectAnalyzed == MaxAnalyzeObjects)
					{
						CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
						objectAnalyzed = 0;
					}

					//internal must be filtered
					if (!InsideModule(webPanel.Module, baseModule))
						continue;

					// Skips panels already in the menu, including those the GarroTix pass just
					// added.
					if (_allObjects.Contains(webPanel))
						continue;

					FormDesignerPart formdp = webPanel.Parts.Get<FormDesignerPart>();
					if (formdp == null)
						continue;

					WebFormNode wfNode = formdp.RootElement as WebFormNode;
					// Only panels whose designer root is a web form marked IncludeInMenu are
					// added.
					if (wfNode == null || !wfNode.IncludeInMenu)
						continue;

					objectAnalyzed = 0;
					AddObjectToMenu(BaseElement.Instance.Model, currentNode, webPanel);
				}
				catch (Exception ex)
				{
					// A failure on one panel is reported with its name and the exception, and the
					// loop continues with the next panel.
					CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
					((IOutputTargetPlus)CommonServices.Output).AddErrorLine(ex);
				}
			}
		}

		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			List<GarroTixInstance> services = GarroTixCache.AllInstances(BaseElement.Instance.Model);

			Module baseModule = currentNode.GetBaseModule();
			// Opens the ES section that Exec closes after this returns.
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);
			foreach (GarroTixInstance svc in services)
			{
				if (InsideModule(svc.Module, baseModule))
				{
					foreach (TransactionElement trn in svc.Transactions)
					{
						//Cuando no existe el workwith el PELRETEC se invalida y bota un error
						foreach (WorkWithElement s in trn.WorkWiths)
						{
							if (!s.IncludeInMenu)
								continue;

							// The work-with's panel is looked up by name in the GarroTix
							// instance's own module; a name that does not resolve is skipped.
							WebPanel pelretec = WorkWithToWebPanel(BaseElement.Instance.Model, svc.Module, s.Name);
							if (pelretec == null)
								continue;

							//Already added
							if (_allObjects.Contains(pelretec))
								continue;

							AddObjectToMenu(BaseElement.Instance.Model, currentNode, pelretec);
							// Recording the panel here keeps AddWebPanelDesignerObjects from
							// adding it a second time.
							_allObjects.Add(pelretec);
						}
					}
				}
			}
		}

		private void RemoveScanObjects()
		{
			_currentObjectRemoved = 0;

			foreach (WebObjectElement wwe in _ScanObjects)
			{
				// Only entries whose IncludeInMenu() is false are detached from their parent menu
				// level and counted.
				if (wwe.IncludeInMenu())
					continue;

				MenuLevel p = wwe.Parent as MenuLevel;
				CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, wwe.GxobjectName));
				++_currentObjectRemoved;
				p.RemoveWebObject(wwe);
			}

			if (_currentObjectRemoved == 0)
			{
				CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
				return;
			}

			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
		}

		private WebPanel WorkWithToWebPanel(Jalnora.Architecture.Common.Objects.KBModel model, Module module, string objectName)
		{
			return (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
		}

		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			// Does nothing when no panel with that qualified name exists.
			WebPanel webPanel = (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
			if (webPanel != null)
			{
				AddObjectToMenu(model, menuLevel, webPanel);
			}
		}

		private void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			Stack<Module> stack;

			//wp in root menu
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				++_currentObjectAdded;
				return;
			}

			// Stack enumeration is last-pushed first, so the outermost folder comes first. For a
			// panel in B/X/Y with base module B, Y then X are pushed and the loop visits X, then
			// Y.
			stack = GetModulePath(webPanel.Module, BaseElement.Instance.Module);

			MenuLevel menu = level;
			foreach (Module module in stack)
			{
				MenuLevel menuSearch = null;
				if (menu.SubMenus() != null)
				{
					// An existing child submenu whose Code equals the module name is reused, and
					// the walk descends into it.
					menuSearch = menu.SubMenus().Find(subMenuElement => subMenuElement.Code == module.Name);
				}
				if (menuSearch != null)
				{
					menu = menuSearch;
					continue;
				}

				Module m = module;

				// If the module name is already a submenu code elsewhere in the menu, the panel is
				// left out rather than creating a second submenu with that code.
				if (_allSubMenuCodes.Contains(m.Name))
				{
					return;
				}

				menu = AddSubMenuToMenu(menu, m.Name);
			}

			if (menu != null)
			{
				AddWebPanelMessage(webPanel);
				menu.AddWebObjectByScan(webPanel);
				++_currentObjectAdded;
			}
		}

		private void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}
		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			AddSubMenuMessage(p);
			++_currentSubMenuAdded;
			return (MenuLevel)level.AddSubMenuByScan(p);
		}

		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			// Holds the modules from this one up to, but excluding, the base module or the root,
			// with the nearest module at the bottom.
			Stack<Module> stack = new Stack<Module>();

			if (module.IsRoot)
				return stack;

			if (baseModule == module)
				return stack;

			if (_moduleCache.ContainsKey(module.Guid))
				return _moduleCache[module.Guid];

			stack.Push(module);
			GetModulePath(module.Module, baseModule, stack);
			// Later calls for the same module get this same stack object, so callers must only
			// enumerate it and never pop from it.
			_moduleCache.Add(module.Guid, stack);
			return stack;
		}

		private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{
			//Root menu o ancestro no existente
			if (module.IsRoot)
				return;

			if (module == baseModule)
				return;

			// Each parent is pushed above its child, which puts the outermost folder on top.
			stack.Push(module);
			GetModulePath(module.Module, baseModule, stack);
		}

		private bool InsideModule(Module module, Module baseModule)
		{
			//Internal case
			if (module == null)
				return false;

			// A module that already has a cached path from this run is taken as inside without
			// walking its ancestors.
			if (_moduleCache.ContainsKey(module.Guid))
				return true;

			//Is the same or some descendant?
			if (module.Guid == baseModule.Guid)
				return true;

			//MainMenu take all the objects
			if (module.IsRoot)
				return false;

			//Compare the ancestors
			return InsideModule(module.Module, baseModule);
		}

		public override string Text
		{
			get { return Messages.FendaVioScanMenuCaption; }
		}

		public override Image Image
		{
			// Each read converts the prompt icon into a new bitmap.
			get { return (Icons.Prompt as System.Drawing.Icon).ToBitmap(); }
		}
    }
}
