/*
 * Runs the menu scan command of the pattern editor. It reloads the menu instance and drops
 * previously scanned web objects whose menu flag is now off. It then adds web panels from two
 * sources: work-with panels of GarroTix instances and WebPanelBuilder form panels. Each panel goes
 * under submenus that mirror its module path, and the instance is then saved. The counters and the
 * _moduleCache of module paths are reset at the start of Exec and shared by every helper, so the
 * helpers rely on Exec having run that setup first.
 */
using System;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Services;
using System.Collections.Generic;
using System.Drawing;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Collections;
using Artech.Common.Properties;
using Artech.Architecture.Common.Helpers;


namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal partial class CommandScanMenu : PatternEditorCommand
	{
		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			// The output window is cleared so only this run's sections and totals show.
			CommonServices.Output.Clear();

			// Counters are fields so the helpers can bump them; resetting them here makes the
			// totals describe this run only.
			_currentObjectAdded = 0;

			_currentObjectRemoved = 0;

			_currentSubMenuAdded = 0;

			// reset menu caches
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			// Edits go through this loaded instance, which SaveTo writes back to the pattern
			// instance after both add passes.
			FendaVioInstance instance = (FendaVioInstance)FendaVioInstance.FastLoad(((PatternInstanceElement)this.BaseElement).Instance as PatternInstance);

			// Web objects already in the menu; both add passes skip any panel found here, so an
			// existing entry is not added again.
			_allObjects = instance.GetAllWebObjects();

			// Submenu codes already used anywhere in the menu; AddObjectToMenu gives up on a panel
			// rather than create a second submenu with one of these codes.
			_allSubMenuCodes = instance.GetAllSubMenuCodes();

			MenuLevel scanObjects = instance.GetElement<MenuLevel>(((PatternInstanceElement)this.BaseElement));

			// Only these scanned objects are candidates for removal in RemoveScanObjects.
			_ScanObjects = scanObjects.GetScanObjects();

			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuSection);

			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove);

			// remove all existing objects processed by scan
			RemoveScanObjects();

			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove, true);

			// GarroTix instances
			AddGarroTixObjects(scanObjects);

			// The GarroTix count is kept before the reset so the designer pass counts from zero
			// and both totals can be reported separately.
			int entityServicesAdded = _currentObjectAdded;

			_currentObjectAdded = 0;

			// This section is opened inside AddGarroTixObjects and closed here.
			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances, true);

			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects);

			// SELDAZO WebPanelBuilder form patterns
			AddWebPanelDesignerObjects(scanObjects);

			int webPanelDesignerAdded = _currentObjectAdded;

			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects, true);

			// Saved after both passes; the summary lines below only read counters.
			instance.SaveTo(((PatternInstanceElement)this.BaseElement).Instance as PatternInstance);

			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));

			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuESAdded, entityServicesAdded));

			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECAdded, webPanelDesignerAdded));

			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));

			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuSection, true);
		}

		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Module module = (Module)currentNode.GetBaseModule();

			// cRecords counts panels examined since the last progress line or the last addition.
			// Reaching 10 prints a progress line and restarts the count, so ten skipped panels in
			// a row yield one line, while an addition resets it to zero.
			int batchCommit = 10;
			int cRecords = 0;

			foreach (WebPanel wp in FormDesignerPart.GetObjects(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, this.BaseElement.Instance.Model))
			{
				try
				{
					cRecords++;

					if (cRecords == batchCommit)
					{
						// reset cRecords
						cRecords = 0;

						CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuAnalizingWP);
					}

					// only scan objects of same module as menu and sub modules
					if (!InsideModule(wp.Module, module))
						continue;

					if (_allObjects.Contains(wp))
						continue;

					// Panels without a form designer part are skipped without a message; only a
					// WebFormNode root flagged IncludeInMenu gets added.
					FormDesignerPart formPart = wp.Parts.Get<FormDesignerPart>();
					if (formPart != null)
					{
						BaseDesignerRootNode root = (BaseDesignerRootNode)formPart.RootElement;
						if (!(root is WebFormNode) || !((root as WebFormNode).IncludeInMenu))
							continue;

						cRecords = 0;

						AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, wp);	
					}
				}
				catch (Exception e)
				{
					// A failure on one panel is logged with its name and the exception, and the
					// loop goes on with the next panel.
					CommonServices.Output.AddErrorLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuErrorProcessingWP, wp.Name));
					((IOutputTargetPlus)CommonServices.Output).AddErrorLine(e);
				}
			}
		}

		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			// Only instances whose module is the menu's base module or lies below it are scanned.
			List<GarroTixInstance> entityServices = GarroTixCache.AllInstances(this.BaseElement.Instance.Model);
			Module module = (Module)currentNode.GetBaseModule();

			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances);

			foreach(GarroTixInstance es in entityServices)
			{
				if (!InsideModule(es.Module, module))
					continue;

				foreach (TransactionElement trn in es.Transactions)
				{
					foreach (WorkWithElement ww in trn.WorkWiths)
					{
						if (!ww.IncludeInMenu)
							continue;

						// The panel is looked up by the work-with name in the instance's module;
						// when no such panel exists, that work-with is skipped.
						WebPanel wp = WorkWithToWebPanel(this.BaseElement.Instance.Model, es.Module, ww.Name);
						if (wp != null)
						{
							if (_allObjects.Contains(wp))
								continue;

							AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, wp);
						}
					}
				}

			}
		}

		private void RemoveScanObjects()
		{
			_currentObjectRemoved = 0;

			foreach (WebObjectElement webObject in _ScanObjects)
			{
				// Objects still flagged for the menu stay; the rest are removed from their parent
				// level and counted.
				if (webObject.IncludeInMenu())
					continue;

				MenuLevel parent = webObject.Parent as MenuLevel;

				CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuRemovingWP, webObject.GxobjectName));
				_currentObjectRemoved++;

				parent.RemoveWebObject(webObject);
			}

			if (_currentObjectRemoved == 0)
				CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuNoWPRemoved);
			else
				CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
		}

		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			QualifiedName qualifiedName = new QualifiedName(module, objectName);

			return WebPanel.Get(model, qualifiedName);
		}

		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			WebPanel webPanel = null;

			webPanel = WebPanel.Get(model, new QualifiedName(module, objectName));

			if (webPanel != null)
				AddObjectToMenu(model, menuLevel, webPanel);
		}

		private void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			// Panels in the root module go straight under the given level, with no submenus.
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);

				// add wp
				level.AddWebObjectByScan(webPanel);

				_currentObjectAdded++;

				return;
			}

			// get object modules path (with backward link)
			Stack<Module> path = GetModulePath(webPanel.Module, this.BaseElement.Instance.Module);

			// to zero menu
			MenuLevel currentMenuNode = level;

			// The stack enumerates from the module just below the instance module down to the
			// panel's own module. Example: instance module A and panel module C inside B inside A
			// give B then C. Submenu B is found or made under level, then C under B, and the panel
			// goes into C.
			foreach(Module module in path)
			{
				SubMenuElement find = null;

				if (currentMenuNode.SubMenus() != null)
					find = currentMenuNode.SubMenus().Find(delegate(SubMenuElement subMenuElement)
					{
						return subMenuElement.Code == module.Name;
					});

				if (find != null)
				{
					currentMenuNode = find;

					continue;
				}

				// submenu already defined elsewhere in the menu
				if (_allSubMenuCodes.Contains(module.Name))
					return;

				// A submenu is created only when no child has the module name and the code is not
				// used elsewhere; in the latter case the return above leaves the panel out
				// entirely.
				currentMenuNode = AddSubMenuToMenu(currentMenuNode, module.Name);
			}

			// When AddSubMenuByScan yields null, the panel is not added.
			if (currentMenuNode == null)
				return;

			AddWebPanelMessage(webPanel);

			// add wp
			currentMenuNode.AddWebObjectByScan(webPanel);

			_currentObjectAdded++;
		}

		private void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			AddSubMenuMessage(p);
			// Counted here so the summary reports every submenu created by either pass.
			_currentSubMenuAdded++;
			return level.AddSubMenuByScan(p);
		}

		/// <summary>
		/// Modules inside submenus
		/// </summary>
		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			// The panel's module ends at the bottom of the stack and the module just under
			// baseModule on top. An empty stack places the panel directly at the menu level.
			// Cached stacks are handed back as is and shared between calls, so callers only
			// enumerate them.
			Stack<Module> stack = new Stack<Module>();

			// extremo base, no usar cache
			if (module.IsRoot)
				return stack;

			// partimos del submenu base
			if (baseModule == module)
				return stack;

			// cache
			if (_moduleCache.ContainsKey(module.Guid))
				return _moduleCache[module.Guid];

			// anadir submenu del la wp
			stack.Push(module);

			// llamada recursiva para llegar al principio de los submenus
			GetModulePath(module.Module, baseModule, stack);

			// guardar en cache
			_moduleCache.Add(module.Guid, stack);

			// devolver stack
			return stack;
		}

		private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{
			// termino la recursividad
			// hemos llegado al módulo base (deberia ser menuInstance.Module), se usa para los menus independientes
			if (module.IsRoot)
				return;

			// The walk stops at the base module or at the root. If baseModule is not an ancestor,
			// the stack holds every module up to the root.
			if (baseModule == module)
				return;

			stack.Push(module);

			GetModulePath(module.Module, baseModule, stack);
		}

		/// <summary>
		/// Verificar si el módulo está dentro del módulo de menú o más precisamente dentro de este Módulo y sus hijos
		/// </summary>
		private bool InsideModule(Module module, Module baseModule)
		{
			// A null module counts as outside. The method walks up the parents comparing Guids
			// until it finds the base or reaches the root. A module whose path is already cached
			// in this run is taken as inside without walking further.
			if (null == module)
				return false;

			// el módulo es el mismo
			if (module.Guid == baseModule.Guid)
				return true;

			// cache
			if (_moduleCache.ContainsKey(module.Guid))
				return true;

			// se ha llegado al root
			if (module.IsRoot)
				return false;

			// llamada recursiva
			return InsideModule(module.Module, baseModule);
		}

		/// <summary>
		/// Caption shown for the command in the editor.
		/// </summary>
		public override string Text
		{
			get
			{
				return LanviRa.Resources.Messages.FendaVioScanMenuCaption;
			}
		}

		public override Image Image
		{
			get
			{
				// Icon.ToBitmap creates a new bitmap on each read of the property.
				return LanviRa.Resources.Icons.Prompt.ToBitmap();
			}
		}
	}
}
