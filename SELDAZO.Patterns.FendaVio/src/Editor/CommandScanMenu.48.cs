/*
 * Synchronises a pattern menu level with the knowledge base by scanning the modules under the
 * level's base module. Exec drives the run: it drops scanned entries whose menu flag is now off,
 * adds menu-flagged work-with panels from GarroTix instances, then adds menu-flagged designer web
 * panels. Each added panel goes under a chain of submenus matching its module path, and new
 * submenus are created where needed. The counters, module-path cache and object snapshots are
 * fields reset or filled in Exec, so the helpers depend on Exec having set them first. The
 * instance is saved only after both add phases.
 */
namespace SELDAZO.Patterns.FendaVio.Editor
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using Artech.Architecture.Common.Collections;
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
	using Artech.Udm.Framework;
	using LanviRa.Utils;
	using LanviRa.Resources;

	internal partial class CommandScanMenu : PatternEditorCommand
	{
		/// <summary>
		/// Runs the scan in a fixed order, removal first, then GarroTix panels, then designer
		/// panels, so each phase gets its own output section and count.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			CommonServices.Output.Clear();
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			// A fresh cache per run keeps module paths from an earlier scan out of both
			// GetModulePath and InsideModule.
			_moduleCache = new Dictionary<Guid, Stack<Module>>();
			FendaVioInstance menu = (FendaVioInstance)FendaVioInstance.FastLoad(((PatternInstanceElement)this.BaseElement).Instance as PatternInstance);
			// These snapshots are taken once, before any change, and are what the add phases test
			// to skip panels and submenu codes already in the menu.
			_allObjects = menu.GetAllWebObjects();
			_allSubMenuCodes = menu.GetAllSubMenuCodes();
			MenuLevel menuLevel = menu.GetElement<MenuLevel>((PatternInstanceElement)this.BaseElement);
			_ScanObjects = menuLevel.GetScanObjects();
			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuSection);
			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove, true);
			// AddGarroTixObjects opens the GarroTix section itself, and it is closed here; the
			// shared add counter is saved and then zeroed so the designer phase counts only its
			// own additions.
			AddGarroTixObjects(menuLevel);
			int esObjectsAdded = _currentObjectAdded;
			_currentObjectAdded = 0;
			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances, true);
			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(menuLevel);
			int pelretecObjectsAdded = _currentObjectAdded;
			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects, true);
			// Removals and additions change the loaded menu in memory and are written back to the
			// pattern instance only here.
			menu.SaveTo(((PatternInstanceElement)this.BaseElement).Instance as PatternInstance);
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuESAdded, esObjectsAdded));
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECAdded, pelretecObjectsAdded));
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuSection, true);
		}

		void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Module baseModule = (Module)currentNode.GetBaseModule();
			int num = 0;
			// Prints a progress line after every 10 consecutive panels that add nothing, because
			// num goes back to 0 whenever a panel is added.
			int num2 = 10;

			foreach (WebPanel webPanel in FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, ((KBObject)BaseElement.Instance).Model))
			{
				try
				{
					num++;
					if (num == num2)
					{
						num = 0;
						CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuAnalizingWP);
					}
					// A panel is added only if it lies under the base module, is not already in
					// the menu, has a designer part, and its root node is a WebFormNode flagged
					// IncludeInMenu.
					if (!InsideModule(webPanel.Module, baseModule)) continue;
					if (_allObjects.Contains(webPanel)) continue;
					FormDesignerPart formDesignerPart = webPanel.Parts.Get<FormDesignerPart>();
					if (formDesignerPart == null) continue;
					BaseDesignerRootNode designerRootNode = (BaseDesignerRootNode)formDesignerPart.RootElement;
					if (!(designerRootNode is WebFormNode) || !((WebFormNode)designerRootNode).IncludeInMenu) continue;
					num = 0;
					AddObjectToMenu(((KBObject)BaseElement.Instance).Model, currentNode, webPanel);
				}
				catch (Exception ex)
				{
					// A failure on one panel is logged with its name and exception, and the loop
					// moves on to the next panel.
					CommonServices.Output.AddErrorLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuErrorProcessingWP, ((Entity)webPanel).Name));
					((IOutputTargetPlus)CommonServices.Output).AddErrorLine(ex);
					continue;
				}
			}
		}

		void AddGarroTixObjects(MenuLevel currentNode)
		{
			List<GarroTixInstance> instances = GarroTixCache.AllInstances(((KBObject)BaseElement.Instance).Model);
			Module module = (Module)currentNode.GetBaseModule();
			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances);
			foreach (GarroTixInstance instance in instances)
			{
				if (!InsideModule(instance.Module, module))
					continue;

				// Only work-withs flagged IncludeInMenu are considered, and each is looked up by
				// name inside its instance's module.
				foreach (var trn in instance.Transactions)
				{
					foreach (var wk in trn.WorkWiths)
					{
						if (!wk.IncludeInMenu)
							continue;

						WebPanel webPanel = WorkWithToWebPanel(((KBObject)BaseElement.Instance).Model, instance.Module, wk.Name);

						// Skips a work-with when no web panel of that name exists in the module.
						if (webPanel == null)
							continue;
						if (_allObjects.Contains(webPanel))
							continue;
						AddObjectToMenu(((KBObject)BaseElement.Instance).Model, currentNode, webPanel);
					}
				}
			}
		}

		void RemoveScanObjects()
		{
			_currentObjectRemoved = 0;

			foreach (WebObjectElement scanWebObject in _ScanObjects)
			{
				// Entries still flagged for the menu are kept, and the others are removed from
				// whichever level holds them.
				if (scanWebObject.IncludeInMenu())
					continue;

				MenuLevel webobjectParentLevel = scanWebObject.Parent as MenuLevel;

				CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuRemovingWP, scanWebObject.GxobjectName));
				_currentObjectRemoved++;
				webobjectParentLevel.RemoveWebObject(scanWebObject);
			}
			if (_currentObjectRemoved == 0)
				CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuNoWPRemoved);
			else
				CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
		}

		/// <summary>
		/// Looks up a web panel by its name qualified with the given module, and returns null when
		/// none is found.
		/// </summary>
		WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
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

		void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		/// <summary>
		/// A panel in the root module goes straight into the given level. Otherwise the levels
		/// follow the module path: for base B and a panel in B.X.Y, the level looks for submenu X,
		/// then for Y inside X, creating each one that is missing.
		/// </summary>
		void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			MenuLevel currentMenu = level;
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
				return;
			}
			// The path is built relative to the menu's base module.
			Stack<Module> modulePath = GetModulePath(webPanel.Module, (Module)level.GetBaseModule());
			currentMenu = level;
			// Enumerating the stack yields the last pushed module first, which is the ancestor
			// nearest the base, so the walk descends from the outermost submenu inward.
			foreach (Module module in modulePath)
			{
				MenuLevel menuLevel = null;
				if (currentMenu.SubMenus() != null)
				{
					menuLevel = currentMenu.SubMenus().Find(delegate(SubMenuElement subMenuElement) {
						return subMenuElement.Code == module.Name;
					});
				}
				if (menuLevel == null)
				{
					// A missing submenu is created only if its code appears nowhere in the menu;
					// if the code exists in some other branch, the panel is not added at all.
					if (!_allSubMenuCodes.Contains(module.Name))
						currentMenu = AddSubMenuToMenu(currentMenu, module.Name);
					else
						return;
				}
				else
				{
					currentMenu = menuLevel;
					continue;
				}
			}
			if (currentMenu != null)
			{
				AddWebPanelMessage(webPanel);
				currentMenu.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
			}
		}

		void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		/// <summary>
		/// Creates the submenu coded with the module name under level, counts it and returns it as
		/// the level to descend into.
		/// </summary>
		MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			AddSubMenuMessage(p);
			_currentSubMenuAdded++;
			return (MenuLevel)level.AddSubMenuByScan(p);
		}

		/// <summary>
		/// Gives an empty path for the root module or the base module itself. Other paths are
		/// cached by module Guid, and the same stack instance is returned on later calls for that
		/// module.
		/// </summary>
		Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			Stack<Module> stack = new Stack<Module>();

			if (module.IsRoot)
				return stack;
			if (baseModule == module)
				return stack;
			if (_moduleCache.ContainsKey(module.Guid))
				return _moduleCache[module.Guid];

			stack.Push(module);
			GetModulePath(module.Module, baseModule, stack);

			_moduleCache.Add(module.Guid, stack);

			return stack;
		}

		void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{
			// Pushes each ancestor in turn until the root or the base module is reached, so
			// neither is included in the path.
			if (module.IsRoot || module == baseModule)
				return;

			stack.Push(module);
			GetModulePath(module.Module, baseModule, stack);
		}

		/// <summary>
		/// Walks up the parent modules, returning true on reaching the base Guid and false on
		/// reaching the root; a module already in the path cache counts as inside without walking
		/// further.
		/// </summary>
		bool InsideModule(Module module, Module baseModule)
		{
			while (true)
			{
				if (module.Guid == baseModule.Guid)
				{
					return true;
				}

				if (module.IsRoot)
				{
					return false;
				}

				if (!_moduleCache.ContainsKey(module.Guid))
				{
					return InsideModule(module.Module, baseModule);
				}

				return true;
			}
		}

		/// <summary>
		/// The caption and icon shown for this command come from the resource classes.
		/// </summary>
		public override string Text { get { return LanviRa.Resources.Messages.FendaVioScanMenuCaption; } }

		public override System.Drawing.Image Image { get { return LanviRa.Resources.Icons.Prompt.ToBitmap(); } }
	}
}
