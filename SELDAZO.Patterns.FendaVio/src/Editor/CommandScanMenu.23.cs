/*
 * Scans the knowledge base and brings one menu level of a FendaVio pattern instance in line with
 * it. Exec first removes scanned entries that are no longer marked for the menu. It then adds
 * work-with panels from GarroTix instances and designer-built web panels that are marked for the
 * menu and sit under the level's base module. Each panel goes into sub-menus that mirror its
 * module path, and the pattern is saved once at the end. The counters, the module-path cache and
 * the lists of existing objects and sub-menu codes are shared fields that Exec resets or reloads
 * before the helpers use them.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using GarmeLin.GarroTix;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	using PatternUIResources = LanviRa.Resources;

	internal partial class CommandScanMenu : PatternEditorCommand
	{
		public override void Exec(CommandData cmdData)
		{
			IOutputTarget output = CommonServices.Output;
			output.Clear();

			// Each run starts from zero, so the totals printed at the end cover only this scan.
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			// A fresh cache is needed because cached module paths are only valid for this run's
			// base module.
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			FendaVioInstance menuInstance = FendaVioInstance.FastLoad(BaseElement.Instance as PatternInstance);
			_allObjects = menuInstance.GetAllWebObjects();
			_allSubMenuCodes = menuInstance.GetAllSubMenuCodes();
			MenuLevel menuLevel = menuInstance.GetElement<MenuLevel>(BaseElement);
			// _allObjects and _allSubMenuCodes cover the whole instance, not just this level, so
			// an object or sub-menu code already used anywhere is not added again.
			_ScanObjects = menuLevel.GetScanObjects();

			output.StartSection(PatternUIResources.Messages.FendaVioScanMenuSection);

			output.StartSection(PatternUIResources.Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			output.EndSection(PatternUIResources.Messages.FendaVioScanMenuObjectsToRemove, true);

			AddGarroTixObjects(menuLevel);
			// The count is saved and reset so the designer phase reports only its own additions.
			int entityServicesAdded = _currentObjectAdded;
			_currentObjectAdded = 0;
			// Closes the section that AddGarroTixObjects opened.
			output.EndSection(PatternUIResources.Messages.FendaVioScanMenuEsInstances, true);

			output.StartSection(PatternUIResources.Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(menuLevel);
			int designerAdded = _currentObjectAdded;
			output.EndSection(PatternUIResources.Messages.FendaVioScanMenuPELRETECObjects, true);

			menuInstance.SaveTo(BaseElement.Instance as PatternInstance);

			output.AddLine(string.Format(PatternUIResources.Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			output.AddLine(string.Format(PatternUIResources.Messages.FendaVioScanMenuESAdded, entityServicesAdded));
			output.AddLine(string.Format(PatternUIResources.Messages.FendaVioScanMenuPELRETECAdded, designerAdded));
			output.AddLine(string.Format(PatternUIResources.Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
			output.EndSection(PatternUIResources.Messages.FendaVioScanMenuSection, true);
		}

		/// <summary>
		/// Adds web panels from the designer generator that are inside the base module, not yet in
		/// the menu, and whose root form node has IncludeInMenu set.
		/// </summary>
		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Module baseModule = currentNode.GetBaseModule();
			int messageInterval = 10;
			int analyzedCount = 0;
			KBModel model = BaseElement.Instance.Model;

			foreach (WebPanel webPanel in FormDesignerPart.GetObjects(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, model))
			{
				try
				{
					analyzedCount++;
					// Prints a progress line after every 10 panels analysed since the last
					// addition; for example, 10 skipped panels print one line and 20 print two.
					if (analyzedCount == messageInterval)
					{
						analyzedCount = 0;
						CommonServices.Output.AddLine(PatternUIResources.Messages.FendaVioScanMenuAnalizingWP);
					}

					if (!InsideModule(webPanel.Module, baseModule))
						continue;
					if (_allObjects.Contains(webPanel))
						continue;

					FormDesignerPart designerPart = webPanel.Parts.Get<FormDesignerPart>();
					if (designerPart == null)
						continue;

					BaseDesignerRootNode rootNode = designerPart.RootElement;
					WebFormNode formNode = rootNode as WebFormNode;
					if (formNode == null || !formNode.IncludeInMenu)
						continue;

					// Resets the counter so progress lines only appear during long runs with no
					// additions.
					analyzedCount = 0;
					AddObjectToMenu(model, currentNode, webPanel);
				}
				catch (Exception ex)
				{
					CommonServices.Output.AddErrorLine(string.Format(PatternUIResources.Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
					((IOutputTargetPlus)CommonServices.Output).AddErrorLine(ex);
				}
			}
		}

		/// <summary>
		/// Opens its own output section, which Exec closes after this returns. The method then adds
		/// each menu-flagged work-with of each transaction, looked up as a web panel of the same
		/// name in the instance's module.
		/// </summary>
		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			KBModel model = BaseElement.Instance.Model;
			List<GarroTixInstance> instances = GarroTixCache.AllInstances(model);
			Module baseModule = currentNode.GetBaseModule();
			CommonServices.Output.StartSection(PatternUIResources.Messages.FendaVioScanMenuEsInstances);

			foreach (GarroTixInstance instance in instances)
			{
				if (!InsideModule(instance.Module, baseModule))
					continue;

				foreach (var transaction in instance.Transactions)
				{
					foreach (var workWith in transaction.WorkWiths)
					{
						if (!workWith.IncludeInMenu)
							continue;

						WebPanel webPanel = WorkWithToWebPanel(model, instance.Module, workWith.Name);
						if (webPanel == null)
							continue;
						if (_allObjects.Contains(webPanel))
							continue;

						AddObjectToMenu(model, currentNode, webPanel);
					}
				}
			}
		}

		/// <summary>
		/// Removes scanned entries whose IncludeInMenu() is now false from their parent level and
		/// logs each removal and the total.
		/// </summary>
		private void RemoveScanObjects()
		{
			_currentObjectRemoved = 0;
			foreach (WebObjectElement element in _ScanObjects)
			{
				if (element.IncludeInMenu())
					continue;

				MenuLevel parentLevel = element.Parent as MenuLevel;
				CommonServices.Output.AddLine(string.Format(PatternUIResources.Messages.FendaVioScanMenuRemovingWP, element.GxobjectName));
				_currentObjectRemoved++;
				parentLevel.RemoveWebObject(element);
			}

			if (_currentObjectRemoved != 0)
				CommonServices.Output.AddLine(string.Format(PatternUIResources.Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
			else
				CommonServices.Output.AddLine(PatternUIResources.Messages.FendaVioScanMenuNoWPRemoved);
		}

		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			return WebPanel.Get(model, new QualifiedName(module, objectName));
		}

		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			WebPanel webPanel = WebPanel.Get(model, new QualifiedName(module, objectName));
			if (webPanel != null)
				AddObjectToMenu(model, menuLevel, webPanel);
		}

		private void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(string.Format(PatternUIResources.Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		/// <summary>
		/// A panel in the root module goes straight into the given level. Otherwise the panel is
		/// placed in nested sub-menus named after the modules between the base module and the
		/// panel's module.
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

			// Modules are pushed from innermost outward, so enumeration runs outermost first. For
			// example, a panel in A.B.C with base A yields B then C.
			Stack<Module> modulePath = GetModulePath(webPanel.Module, level.GetBaseModule());
			MenuLevel currentLevel = level;
			foreach (Module module in modulePath)
			{
				MenuLevel subMenu = null;
				if (currentLevel.SubMenus() != null)
					subMenu = currentLevel.SubMenus().Find(element => element.Code == module.Name);

				if (subMenu != null)
					currentLevel = subMenu;
				else if (_allSubMenuCodes.Contains(module.Name))
					return;
				else
					currentLevel = AddSubMenuToMenu(currentLevel, module.Name);
			}

			// Registers the new code so later panels reuse it through the child lookup instead of
			// creating it a second time.
			if (currentLevel != null)
			{
				AddWebPanelMessage(webPanel);
				currentLevel.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
			}
		}

		private void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(string.Format(PatternUIResources.Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		private MenuLevel AddSubMenuToMenu(MenuLevel level, string subMenu)
		{
			AddSubMenuMessage(subMenu);
			_currentSubMenuAdded++;
			_allSubMenuCodes.Add(subMenu);
			return level.AddSubMenuByScan(subMenu);
		}

		/// <summary>
		/// Returns an empty path for the root module or the base module itself. Computed paths are
		/// cached by module Guid and the same Stack is returned on later calls, so callers only
		/// enumerate it.
		/// </summary>
		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			Stack<Module> path = new Stack<Module>();
			if (module.IsRoot)
				return path;
			if (baseModule == module)
				return path;
			if (_moduleCache.ContainsKey(module.Guid))
				return _moduleCache[module.Guid];

			path.Push(module);
			GetModulePath(module.Module, baseModule, path);
			_moduleCache.Add(module.Guid, path);
			return path;
		}

		/// <summary>
		/// Pushes each ancestor until it reaches the root or the base module, so the base module is
		/// never part of the path.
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
		/// Walks up the parent modules until it reaches the base module, which gives true, or the
		/// root, which gives false. A null module gives false, and a module whose path is already
		/// cached counts as inside.
		/// </summary>
		private bool InsideModule(Module module, Module baseModule)
		{
			if (module == null)
				return false;
			if (module.Guid == baseModule.Guid)
				return true;
			if (_moduleCache.ContainsKey(module.Guid))
				return true;
			if (module.IsRoot)
				return false;
			return InsideModule(module.Module, baseModule);
		}

		public override string Text
		{
			get { return PatternUIResources.Messages.FendaVioScanMenuCaption; }
		}

		public override Image Image
		{
			get { return PatternUIResources.Icons.Prompt.ToBitmap(); }
		}
	}
}
