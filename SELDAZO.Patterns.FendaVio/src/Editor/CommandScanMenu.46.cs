/*
 * Scans a menu level's module for web panels that belong in a generated menu and syncs the menu
 * with what it finds. Exec resets the counters and the module cache, loads the pattern instance,
 * drops scanned entries whose IncludeInMenu is false, then adds work-with panels from GarroTix
 * instances and panels from the web panel designer, and saves the instance back. Both add paths go
 * through AddObjectToMenu, which rebuilds a panel's module path as nested submenus. GetModulePath
 * fills _moduleCache, and InsideModule also reads it, so the cache is rebuilt on each run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using SELDAZO.Patterns.FendaVio.Editor;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	partial class CommandScanMenu : PatternEditorCommand
	{
		public override void Exec(CommandData cmdData)
		{
			CommonServices.Output.Clear();
			// The counters are fields shared with the helper methods, so they are reset here to
			// keep totals from a previous run out of this run's summary.
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			_moduleCache = new Dictionary<Guid, Stack<Module>>();
			FendaVioInstance patternInstance = FendaVioInstance.FastLoad(BaseElement.Instance as PatternInstance);

			_allObjects = patternInstance.GetAllWebObjects();
			_allSubMenuCodes = patternInstance.GetAllSubMenuCodes();

			MenuLevel current = patternInstance.GetElement<MenuLevel>(BaseElement);
			_ScanObjects = current.GetScanObjects();

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

			AddGarroTixObjects(current);
			// The added count is saved and zeroed so the designer pass below is counted apart from
			// the GarroTix pass; _currentSubMenuAdded is not zeroed and covers both passes.
			int objectsESAdded = _currentObjectAdded;
			_currentObjectAdded = 0;
			// This closes the section that AddGarroTixObjects opens, so the two
			// calls must stay paired.
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(current);
			int objectsPELRETECAdded = _currentObjectAdded;
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

			// Submenu and web object changes are written back to the pattern instance only after
			// both passes finish.
			patternInstance.SaveTo(BaseElement.Instance as PatternInstance);

			CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuESAdded, objectsESAdded));
			CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuPELRETECAdded, objectsPELRETECAdded));
			CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
		}

		void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Module modulo = currentNode.GetBaseModule();
			// A progress line is written each time the counter reaches 10, and the counter
			// restarts after every panel that is added. So the message shows up after each run of
			// 10 panels in a row that add nothing.
			int max = 10;
			int i = 0;
			foreach (WebPanel wp in FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, BaseElement.Instance.Model))
			{
				try
				{
					i++;
					if (i == max)
					{
						i = 0;
						CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
					}

					if (!this.InsideModule(wp.Module, modulo))
						continue;
					// Panels that are already anywhere in the menu are skipped, so running the
					// scan again adds no duplicates.
					if (_allObjects.Contains(wp))
						continue;
					FormDesignerPart formDesignerPart = wp.Parts.Get<FormDesignerPart>();
					if (formDesignerPart != null)
					{
						BaseDesignerRootNode rootNode = formDesignerPart.RootElement as BaseDesignerRootNode;
						// Only panels whose designer root is a WebFormNode with IncludeInMenu set
						// are added; any other root node skips the panel.
						if (rootNode is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode)
						{
							if (!((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode)rootNode).IncludeInMenu) 
								continue;
						}
						else
							continue;

						i = 0;

						this.AddObjectToMenu(BaseElement.Instance.Model, currentNode, wp);
					}
				}
				catch (Exception ex)
				{
					CommonServices.Output.AddErrorLine(String.Format(Messages.FendaVioScanMenuErrorProcessingWP, wp.Name));
					((IOutputTargetPlus)CommonServices.Output).AddErrorLine(ex);
				}
			}
		}


		void AddGarroTixObjects(MenuLevel currentNode)
		{
			List<GarroTixInstance> esInstances = GarroTixCache.AllInstances(BaseElement.Instance.Model);
			Module modulo = currentNode.GetBaseModule();
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);
			foreach (GarroTixInstance esInstance in esInstances)
			{
				if (!this.InsideModule(esInstance.Module, modulo))
					continue;
				foreach (TransactionElement transaction in esInstance.Transactions)
				{
					foreach (WorkWithElement ww in transaction.WorkWiths)
					{
						if (!ww.IncludeInMenu)
							continue;

						// The panel is looked up by the work-with's name inside the GarroTix
						// instance's own module; if no such panel exists, the work-with is
						// skipped.
						WebPanel wp = WorkWithToWebPanel(BaseElement.Instance.Model, esInstance.Module, ww.Name);
						if (wp == null)
							continue;
						if (_allObjects.Contains(wp))
							continue;

						AddObjectToMenu(BaseElement.Instance.Model, currentNode, wp);
					}
				}
			}
		}

		void RemoveScanObjects()
		{
			_currentObjectRemoved = 0;
			foreach (WebObjectElement wp in _ScanObjects)
			{
				// Entries that still qualify stay. The others are removed from their parent
				// MenuLevel and counted for the summary.
				if (wp.IncludeInMenu())
					continue;
				
				MenuLevel parent = wp.Parent as MenuLevel;
				CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuRemovingWP, wp.GxobjectName));
				_currentObjectRemoved++;
				parent.RemoveWebObject(wp);
			}
			if (_currentObjectRemoved != 0)
				CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
			else
				CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
		}

		WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			WebPanel wp = null;
			wp = (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
			return wp;
		}

		/// <summary>
		/// Resolves the panel by module and name; if nothing is found, it does nothing.
		/// </summary>
		void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			WebPanel wp = WebPanel.Get(model, new QualifiedName(module, objectName ));

			if (wp != null)
				AddObjectToMenu(model, menuLevel, wp);
		}

		void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			// Panels in the root module go straight into the given level with no submenu path.
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				++_currentObjectAdded;
				return;
			}
			// The path runs from the outermost module down to the panel's own module, and each
			// step moves one submenu level deeper.
			Stack<Module> modulePath = GetModulePath(webPanel.Module, BaseElement.Instance.Module);
			MenuLevel menu = level;
			foreach (Module module in modulePath)
			{
				SubMenuElement subMenuElement = (SubMenuElement)null;
				if (menu.SubMenus() != null)
					subMenuElement = menu.SubMenus().Find((Predicate<SubMenuElement>)(subMenu => subMenu.Code == module.Name));
				if (subMenuElement != null)
				{
					menu = subMenuElement;
				}
				else
				{
					// A missing submenu is created only if its code is not used anywhere in the
					// instance. If the code exists elsewhere, menu is set to null and the panel is
					// not added.
					if (!_allSubMenuCodes.Contains(module.Name))
					{
						menu = this.AddSubMenuToMenu(menu, module.Name);
						continue;
					}
					menu = (MenuLevel)null;
					break;
				}
			}
			if (menu == null)
				return;
			AddWebPanelMessage(webPanel);
			menu.AddWebObjectByScan(webPanel);
			++_currentObjectAdded;
		}

		void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}


		MenuLevel AddSubMenuToMenu(MenuLevel level, string submenuName)
		{
			AddSubMenuMessage(submenuName);
			_currentSubMenuAdded++;
			return level.AddSubMenuByScan(submenuName);
		}

		/// <summary>
		/// Builds the chain of modules from the given module up to the root or the base module,
		/// whichever comes first, leaving out that stopping module. Pushing from the inner module
		/// outward means enumeration yields the outermost first: for A.B.C with base A, C is
		/// pushed, then B, and enumeration gives B, C. The result is cached by Guid and the cached
		/// stack itself is returned.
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
			if (!module.IsRoot && module != baseModule)
			{
				stack.Push(module);
				GetModulePath(module.Module, baseModule, stack);
			}
		}

		bool InsideModule(Module module, Module baseModule)
		{
			// A module is inside if it matches the base module, or if its Guid is already a key in
			// _moduleCache. Otherwise the check climbs parent modules until it reaches the base or
			// the root, which returns false.
			if (module.Guid == baseModule.Guid)
				return true;
			if (_moduleCache.ContainsKey(module.Guid))
				return true;
			if (module.IsRoot)
				return false;
			return InsideModule(module.Module, baseModule);
		}

		#region UI Metadata

		public override string Text// Menu text
		{
			get { return Messages.FendaVioScanMenuCaption; }
		}

		public override Image Image// Menu image
		{
			get { return Icons.Prompt.ToBitmap(); }
		}

		#endregion


	}
}
