/*
 * Adds web panels to a menu level of a FendaVio pattern instance by scanning the knowledge base,
 * and removes scanned entries that are no longer flagged for the menu. Exec loads the instance and
 * first removes the stale scan entries. It then adds work-with panels of GarroTix instances, then
 * panels built with the web panel designer whose form is marked for the menu, and finally saves
 * and prints the counts. Both adding passes skip panels outside the level's base module or already
 * in the menu, and route each panel through AddObjectToMenu, which finds or creates submenus
 * mirroring the panel's module path. The counters, the known-object and submenu-code sets and the
 * module path cache are rebuilt at the start of each Exec and shared by all helpers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix;
using SELDAZO.Patterns.FendaVio;
using LanviRa.Resources;
using LanviRa.Utils;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	partial class CommandScanMenu: PatternEditorCommand
	{

		public override string Text
		{
			get { return Messages.FendaVioScanMenuCaption; }
		}

		/// <summary>
		/// The icon is converted to a new bitmap on every read.
		/// </summary>
		public override System.Drawing.Image Image
		{
			get { return Icons.Prompt.ToBitmap(); }
		}

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			IOutputTarget output = CommonServices.Output;
			output.Clear();

			FendaVioInstance menu;
			MenuLevel currentMenu = null;
			int esObjectAdded;
			int pelretecObjectAdded;

			// Counters and the module path cache are reset so a repeated run starts from zero and
			// reuses no paths cached in an earlier run.
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			menu = (FendaVioInstance)FendaVioInstance.FastLoad(this.BaseElement.Instance as PatternInstance);

			// These sets let both adding passes skip panels already in the menu, and stop a
			// submenu being created with a code already used elsewhere in the menu.
			_allObjects = menu.GetAllWebObjects();
			_allSubMenuCodes = menu.GetAllSubMenuCodes();

			currentMenu = menu.GetElement<MenuLevel>(this.BaseElement);
			_ScanObjects = currentMenu.GetScanObjects();

			output.StartSection(Messages.FendaVioScanMenuSection);

			output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

			// The es instances section is opened inside AddGarroTixObjects and closed here. The
			// added count is copied and reset so the designer pass reports its own figure: 3
			// work-with panels and then 2 designer panels print as 3 and 2, not 3 and 5.
			AddGarroTixObjects(currentMenu);
			esObjectAdded = _currentObjectAdded;
			_currentObjectAdded = 0;
			output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

			output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(currentMenu);
			pelretecObjectAdded = _currentObjectAdded;
			output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

			// Saving comes only after removals and both adding passes have changed the loaded
			// instance.
			menu.SaveTo(this.BaseElement.Instance as PatternInstance);

			output.AddLine(String.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			output.AddLine(String.Format(Messages.FendaVioScanMenuESAdded, esObjectAdded));
			output.AddLine(String.Format(Messages.FendaVioScanMenuPELRETECAdded, pelretecObjectAdded));
			output.AddLine(String.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));

			output.EndSection(Messages.FendaVioScanMenuSection, true);
		}

		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			// A progress line is printed after every 10 panels examined without an addition;
			// adding a panel resets the counter, so the run of 10 starts over.
			int description_size = 10;
			int cont = 0;
			IEnumerator<KBObject> objs;

			Module currentModule = (Module)currentNode.GetBaseModule();
			objs = FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, this.BaseElement.Instance.Model).GetEnumerator();

			try
			{
				while (objs.MoveNext())
				{
					WebPanel obj = (WebPanel)objs.Current;
					try
					{
						cont++;

						IOutputTarget output = CommonServices.Output;

						if (cont % description_size == 0)
						{
							cont = 0;
							output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
						}

						// Module scope and menu presence are checked before the designer part and
						// its root node are loaded.
						if (!InsideModule(obj.Module, currentModule))
							continue;

						if (_allObjects.Contains(obj))
							continue;

						FormDesignerPart designerPart = obj.Parts.Get<FormDesignerPart>();

						if (designerPart != null)
						{
							BaseDesignerRootNode node = (BaseDesignerRootNode)designerPart.RootElement;

							// Only a designer root that is a WebFormNode with IncludeInMenu set
							// qualifies; other designed panels are skipped.
							if (!(node is WebFormNode) || !((WebFormNode)node).IncludeInMenu)
								continue;

							cont = 0;
							AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, obj);
						}
					}
					catch (Exception ex)
					{
						// A failure on one panel is reported with its name and the full exception,
						// and the scan continues with the next panel.
						CommonServices.Output.AddErrorLine(String.Format(Messages.FendaVioScanMenuErrorProcessingWP, obj.Name));
						((IOutputTargetPlus)CommonServices.Output).AddErrorLine(ex);
					}
				}
			}
			finally { if (objs != null) objs.Dispose(); }
		}

		/// <summary>
		/// For each GarroTix instance inside the level's base module, every work-with marked for
		/// the menu is matched to the web panel of the same name in that instance's module;
		/// work-withs without such a panel are skipped.
		/// </summary>
		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			List<GarroTixInstance> instances = GarroTixCache.AllInstances(this.BaseElement.Instance.Model);
			Module currentModule = (Module)currentNode.GetBaseModule();

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);

			foreach (GarroTixInstance obj in instances)
			{
				if (InsideModule(obj.Module, currentModule))
				{
					foreach (TransactionElement transaction in obj.Transactions)
					{
						foreach (WorkWithElement workWith in transaction.WorkWiths)
						{
							if (!workWith.IncludeInMenu)
								continue;

							WebPanel webPanel = WorkWithToWebPanel(this.BaseElement.Instance.Model, obj.Module, workWith.Name);

							if (webPanel == null)
								continue;

							if (_allObjects.Contains(webPanel))
								continue;

							AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, webPanel);
							// Recording the panel stops a second work-with resolving to the same
							// panel, and the later designer pass, from adding it again.
							_allObjects.Add(webPanel);
						}
					}
				}
			}
		}

		/// <summary>
		/// Removes each scanned entry whose IncludeInMenu() is now false from the menu level that
		/// holds it, logging each name and the total.
		/// </summary>
		void RemoveScanObjects()
		{
			_currentObjectRemoved = 0;

			foreach (WebObjectElement obj in _ScanObjects)
			{
				if (obj.IncludeInMenu())
					continue;

				MenuLevel level = obj.Parent as MenuLevel;

				CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuRemovingWP, obj.GxobjectName));

				_currentObjectRemoved++;

				level.RemoveWebObject(obj);
			}

			if (_currentObjectRemoved == 0)
				CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
			else
				CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
		}

		/// <summary>
		/// Returns null when the module holds no web panel of that name; callers test for it.
		/// </summary>
		WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			WebPanel wp = (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
			return wp;
		}

		/// <summary>
		/// Resolves the panel by module and name and adds it only if found.
		/// </summary>
		void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			WebPanel webPanel = (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));

			if (webPanel != null)
				AddObjectToMenu(model, menuLevel, webPanel);
		}

		void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		/// <summary>
		/// Places the panel in the submenu chain matching its module path below the level's base
		/// module; a panel in a root module goes straight into the given level. Example: base
		/// module A and a panel in A.B.C give the path B then C; submenus coded B and C are found
		/// or created in turn and the panel is added under C.
		/// </summary>
		void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
				return;
			}

			Stack<Module> path = GetModulePath(webPanel.Module, (Module)level.GetBaseModule());
			MenuLevel currentLevel = level;
			
			foreach (Module module in path)
			{
				SubMenuElement subMenu = null;

				if (currentLevel.SubMenus() != null)
					subMenu = currentLevel.SubMenus().Find(subMenuElement => subMenuElement.Code == module.Name);

				if (subMenu == null)
				{
					// A missing submenu is created only if its code is unused elsewhere in the
					// menu; otherwise the method returns without adding the panel.
					if (!_allSubMenuCodes.Contains(module.Name))
					{
						currentLevel = AddSubMenuToMenu(currentLevel, module.Name);
						continue;
					}

					return;
				}

				currentLevel = subMenu;
			}

			if (currentLevel != null)
			{
				AddWebPanelMessage(webPanel);
				currentLevel.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
			}
		}

		void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		/// <summary>
		/// Creates the submenu, logs it and counts it for the final summary.
		/// </summary>
		MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			AddSubMenuMessage(p);
			_currentSubMenuAdded++;
			return (MenuLevel)level.AddSubMenuByScan(p);
		}

		/// <summary>
		/// Builds the chain from the panel's module up to, but excluding, the base module, and
		/// caches it by module Guid. The innermost module is pushed first, so enumerating the stack
		/// yields the outermost module first, the order in which submenus are walked. A root or the
		/// base module itself gives an empty stack, placing the panel directly in the level.
		/// </summary>
		Stack<Module> GetModulePath(Module module, Module baseModule)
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
		/// Pushes each ancestor in turn and stops at the root or the base module, neither of which
		/// is pushed.
		/// </summary>
		void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{
			if (!module.IsRoot && module != baseModule)
			{
				stack.Push(module);
				GetModulePath(module.Module, baseModule, stack);
			}
		}

		/// <summary>
		/// Walks up the parent chain until it meets the base module, compared by Guid, or a root.
		/// With base A, module A.B steps to A and returns true; module X directly under the root
		/// reaches the root and returns false. A module with a cached path also counts as inside,
		/// since this command caches paths only for panels that passed this check.
		/// </summary>
		bool InsideModule(Module module, Module baseModule)
		{
			while (true)
			{
				if (_moduleCache.ContainsKey(module.Guid))
				{
					return true;
				}

				if (module.Guid == baseModule.Guid)
				{
					return true;
				}

				if (module.IsRoot)
					return false;

				module = module.Module;
			}
		}
	}
}
