/*
 * Synchronises one menu level with the knowledge base. It first drops scanned entries whose
 * objects no longer ask to be in the menu. It then adds GarroTix work-with panels and designer web
 * panels that are flagged for the menu, sit inside the node's base module and are not already
 * listed, creating submenus along each panel's module path. Finally it saves the instance and
 * reports counts. All helpers share run state (counters, `_moduleCache`, `_allObjects`,
 * `_allSubMenuCodes`), so `Exec` must set that state before calling them.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Framework;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal partial class CommandScanMenu : PatternEditorCommand
	{
		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
            CommonServices.Output.Clear();
            // Counters and the module cache are reset per run; `InsideModule` treats any module
            // cached here as inside the base, so a stale cache from an earlier run would skew
            // filtering.
            _currentObjectAdded = 0;
            _currentObjectRemoved = 0;
            _currentSubMenuAdded = 0;
            _moduleCache = new Dictionary<Guid, Stack<Module>>();

            // Helpers change the instance loaded here, and those changes reach the pattern
            // instance only through `SaveTo` at the end of `Exec`.
            FendaVioInstance fendaVioInstance = (FendaVioInstance)FendaVioInstance.FastLoad((BaseElement as PatternInstanceElement).Instance as PatternInstance);
            _allObjects = fendaVioInstance.GetAllWebObjects();
            _allSubMenuCodes = fendaVioInstance.GetAllSubMenuCodes();

            MenuLevel currentNode = fendaVioInstance.GetElement<MenuLevel>((PatternInstanceElement)BaseElement);
            // Scan objects are captured before removal so `RemoveScanObjects` works from this
            // list.
            _ScanObjects = currentNode.GetScanObjects();

            CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);

            CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
            RemoveScanObjects();
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

			// `AddGarroTixObjects` opens the `EsInstances` section itself, and it is closed here.
			AddGarroTixObjects(currentNode);
			// The added count is snapshotted and reset so the web panel pass reports its own total
			// separately from the GarroTix pass.
			int _addedEntityServicesObjects = _currentObjectAdded;
			_currentObjectAdded = 0;
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

            CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(currentNode);
			int _addedWebPanelDesignerObjects = _currentObjectAdded;
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

			fendaVioInstance.SaveTo((BaseElement as PatternInstanceElement).Instance as PatternInstance);

			CommonServices.Output.AddLine(
                string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			CommonServices.Output.AddLine(
                string.Format(Messages.FendaVioScanMenuESAdded, _addedEntityServicesObjects));
			CommonServices.Output.AddLine(
                string.Format(Messages.FendaVioScanMenuPELRETECAdded, _addedWebPanelDesignerObjects));
			CommonServices.Output.AddLine(
                string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));

			CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
		}

        private void AddWebPanelDesignerObjects(MenuLevel currentNode)
        {
            Module baseModule = (Module)currentNode.GetBaseModule();
            KBModel model = (BaseElement as PatternInstanceElement).Instance.Model;

			// Prints a progress line after every 10 panels examined without an addition; `found`
			// is also reset to 0 when a panel is added, so 10 skipped panels in a row produce one
			// line.
			int searchcount = 10;
			int found = 0;
			foreach (WebPanel webPanel in FormDesignerPart.GetObjects(
				LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, model))
			{
				try
				{
                    found++;
                    if (found == searchcount)
                    {
                        found = 0;
                        CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
                    }

                    // Panels outside the base module, already in the menu, without a designer
                    // part, or whose root is not a `WebFormNode` with `IncludeInMenu` set are
                    // skipped.
                    if (!InsideModule(webPanel.Module, baseModule))
                        continue;

					if(_allObjects.Contains(webPanel))
                        continue;

					FormDesignerPart formDesignerPart = webPanel.Parts.Get<FormDesignerPart>();
					if (formDesignerPart == null)
						continue;

					BaseDesignerRootNode node = formDesignerPart.RootElement;
					if (!(node is WebFormNode))
						continue;

					if (!((WebFormNode)node).IncludeInMenu)
						continue;

					found = 0;
					AddObjectToMenu(model, currentNode, webPanel);
				}
				catch (System.Exception e)
				{
					// A failure on one panel is logged with its name and the exception, and the
					// loop continues with the next panel.
					CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
					((IOutputTargetPlus)CommonServices.Output).AddErrorLine(e);
				}
            }
        }

        private void AddGarroTixObjects(MenuLevel currentNode)
        {
            KBModel model = (BaseElement as PatternInstanceElement).Instance.Model;
            List<GarroTixInstance> instances = GarroTixCache.AllInstances(
                model);

            Module baseModule = (Module)currentNode.GetBaseModule();
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);

			foreach (GarroTixInstance instance in instances)
            {
                // Only instances within the base module are considered; each work-with flagged for
                // the menu is resolved to a web panel in the instance's module by its name.
                if (InsideModule(instance.Module, baseModule))
                {
                    foreach (TransactionElement transaction in instance.Transactions)
                    {
                        foreach (WorkWithElement workWith in transaction.WorkWiths)
                        {
							if (!workWith.IncludeInMenu)
								continue;
							WebPanel webPanel = WorkWithToWebPanel(model, instance.Module, workWith.Name);
							// A work-with with no matching web panel is skipped silently.
							if (webPanel == null)
								continue;
							if (_allObjects.Contains(webPanel))
                                continue;
							AddObjectToMenu(model, currentNode, webPanel);
                        }
                    }
                }
            }
        }

        private void RemoveScanObjects()
        {
			_currentObjectRemoved =0;
			foreach (WebObjectElement element in _ScanObjects)
            {
                // Entries whose object still wants to be in the menu stay; the rest are removed
                // from their parent level and counted.
                if (element.IncludeInMenu())
                    continue;
                MenuLevel p = element.Parent as MenuLevel;

                CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, element.GxobjectName));
                _currentObjectRemoved++;
                p.RemoveWebObject(element);
            }
            if(_currentObjectRemoved==0)
                CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
			else
				CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
		}
		

        private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
            return (WebPanel)WebPanel.Get(model,
                new QualifiedName(module, objectName));
        }

		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			// Resolves the panel by module and name and does nothing when no such panel exists.
			WebPanel webPanel = (WebPanel)WebPanel.Get(model,
                new QualifiedName(module, objectName));
            if (webPanel != null)
                AddObjectToMenu(model, menuLevel, webPanel);
        }

        private void AddWebPanelMessage(WebPanel webPanel)
        {
            CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
        }

        private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
        {
            // Panels in the root module go straight into the given level, with no submenu path.
            if (webPanel.Module.IsRoot)
            {
                AddWebPanelMessage(webPanel);
                level.AddWebObjectByScan(webPanel);
                _currentObjectAdded++;
            }
            else
            {
				// The path is relative to the pattern instance's module, not to the node's base
				// module. For a panel in B/X/Y with base B, Y and then X are pushed, so the
				// enumeration visits X then Y, from the outer module to the inner one.
				Stack<Module> stack = GetModulePath(webPanel.Module, (Module)(BaseElement as PatternInstanceElement).Instance.Module);
                MenuLevel currentNode = level;
                MenuLevel lastWithSubmenu;

				foreach (Module module in stack)
                {
                    if (currentNode.SubMenus() == null)
                    {
                        lastWithSubmenu = null;
                    }
                    else
                    {
                        // An existing submenu matches when its `Code` equals the module name; the
                        // walk then descends into it.
                        lastWithSubmenu = currentNode.SubMenus().Find(subMenuElement => subMenuElement.Code == module.Name);
                    }
                    if (lastWithSubmenu != null)
                    {
                        currentNode = lastWithSubmenu;
                        continue;
                    }

                    // If the module name is already a submenu code elsewhere in the instance (as
                    // loaded at the start), the panel is not added at all, so no second submenu
                    // with that code is created.
                    bool anyParentInSubmenus = _allSubMenuCodes.Contains(module.Name);

                    if (anyParentInSubmenus)	
                        return;

                    // Missing levels are created one by one, each new submenu becoming the parent
                    // of the next.
                    currentNode = (MenuLevel)AddSubMenuToMenu(currentNode, module.Name);
                }

                // The panel goes into the innermost level reached, and the added counter goes up.
                if (currentNode != null)
                {
					AddWebPanelMessage(webPanel);
					currentNode.AddWebObjectByScan(webPanel);
                    _currentObjectAdded++;

                }
            }
        }

        private void AddSubMenuMessage(String subMenu)
        {
            CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
        }

        private MenuLevel AddSubMenuToMenu(MenuLevel level, String p)
        {
            AddSubMenuMessage(p);
            _currentSubMenuAdded++;
            // Creates the submenu with the module name as its code and counts it for the final
            // report.
            return (MenuLevel)level.AddSubMenuByScan(p);
        }

        private Stack<Module> GetModulePath(Module module, Module baseModule)
        {
            Stack<Module> stack = new Stack<Module>();

            // A panel in the root module or in the base module itself yields an empty path, which
            // is not cached.
            if (module.IsRoot)
                return stack;

            if (baseModule == module)
                return stack;

            // A cached stack is returned as the same object; callers only enumerate it, which
            // leaves its contents intact for later reuse.
            if (_moduleCache.ContainsKey(module.Guid))
                return _moduleCache[module.Guid];
			stack.Push(module);
			GetModulePath(module.Module, baseModule, stack);

			// The finished path is cached by module `Guid` so later panels in the same module skip
			// the parent walk.
			_moduleCache.Add(module.Guid, stack);
   
            return stack;
        }
        
        private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
        {
			// Recursion stops at the root or the base module; if the base is not an ancestor, the
			// path runs up to the root.
			if (!module.IsRoot && module!=baseModule)
            {
				stack.Push(module);
				GetModulePath(module.Module, baseModule, stack);
            }
        }

        /// <summary>
        /// Walks up the parent chain comparing `Guid`s with the base. A null module is outside, and
        /// reaching the root without a match is also outside.
        /// </summary>
        private bool InsideModule(Module module, Module baseModule)
        {
            if (module == null)
            {
                return false;
            }

            if (baseModule.Guid == module.Guid)
            {
                return true;
            }

            // Any module whose path was already cached in this run counts as inside without
            // walking further.
            if(_moduleCache.ContainsKey(module.Guid))
            {
                return true;
            }

            if (module.IsRoot)
            {
                return false;
            }

            return InsideModule((Module)module.Module, baseModule);
        }

        /// <summary>
        /// Caption shown for the command.
        /// </summary>
        public override string Text
        {
            get
            {
                return Messages.FendaVioScanMenuCaption;
            }
        }

        /// <summary>
        /// Icon shown for the command.
        /// </summary>
        public override Image Image
        {
            get
            {
                return LanviRa.Resources.Icons.Prompt.ToBitmap();
            }
        }
	}
}
