/*
 * Rebuilds one menu level of a pattern instance from the model: it drops entries whose
 * IncludeInMenu() is false, then adds web panels for GarroTix work-with transactions and web
 * panels built with the form designer that are flagged for the menu. Exec resets the counters and
 * caches, runs the removal and the two add passes in that order, saves the instance and prints the
 * totals. Both add passes go through AddObjectToMenu, which turns a panel's module chain into
 * nested submenus, using the shared _moduleCache, _allObjects and _allSubMenuCodes.
 */
using System;
using System.Collections.Generic;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common;
using Artech.Architecture.UI.Framework.ObjectDesigner.Properties.ObjectPart;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using GarmeLin.GarroTix;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    internal partial class CommandScanMenu : Jalnora.Packages.Patterns.Custom.PatternEditorCommand
    {
        
        public override void Exec(CommandData cmdData)
        {
            CommonServices.Output.Clear();
            _currentObjectAdded = 0;
            _currentObjectRemoved = 0;
            _currentSubMenuAdded = 0;
            // Recreated on every run because InsideModule treats any module already cached as
            // inside the menu's base module, so entries from an earlier run would change which
            // panels qualify.
            _moduleCache = new Dictionary<Guid, Stack<Module>>();
            FendaVioInstance patternInstance = (FendaVioInstance)FendaVioInstance.FastLoad(this.BaseElement.Instance as PatternInstance);
            // _allObjects lets both add passes skip panels already in the menu; _allSubMenuCodes
            // grows as submenus are created, so a code is created at most once per run.
            _allObjects = patternInstance.GetAllWebObjects();
            _allSubMenuCodes = patternInstance.GetAllSubMenuCodes();
            
            MenuLevel menuLevel = patternInstance.GetElement<MenuLevel>(this.BaseElement);
            _ScanObjects = menuLevel.GetScanObjects();
            
            CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);
            CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
            RemoveScanObjects();
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);
            
            // Add
            AddGarroTixObjects(menuLevel);
            // The counter is captured and reset here so the GarroTix total and the designer total
            // are reported separately rather than added together.
            int eServices = _currentObjectAdded;
            _currentObjectAdded = 0;
            // This closes the section that AddGarroTixObjects opened. Moving that call or
            // this line would unbalance the output sections.
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);
            CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
            AddWebPanelDesignerObjects(menuLevel);
            int pelretec = _currentObjectAdded;
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

            // The pattern instance is written back only here, after removal and both add passes
            // have finished.
            patternInstance.SaveTo(this.BaseElement.Instance as PatternInstance);
            
            // Add message
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, eServices));
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, pelretec));
            
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));

            CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
        }

        private void AddWebPanelDesignerObjects(MenuLevel currentNode)
        {
            Module module = (Module)currentNode.GetBaseModule();
            // A progress line is printed after every 10 panels seen since the last progress line
            // or the last added panel, since cont is also reset on each add.
            int step = 10;
            int cont = 0;
            foreach (WebPanel item in FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, this.BaseElement.Instance.Model))
            {
                try
                {
                    cont++;
                    if (cont == step)
                    {
                        cont = 0;
                        CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
                    }
                    if (!InsideModule(item.Module, module))
                    {
                        continue;
                    }
                    // Panels already referenced anywhere in the pattern are skipped, so rerunning
                    // the scan does not duplicate entries.
                    if (_allObjects.Contains(item))
                    {
                        continue;
                    }
                    FormDesignerPart parte = item.Parts.Get<FormDesignerPart>() as FormDesignerPart;
                    if (parte == null)
                    {
                        continue;
                    }
                    BaseDesignerRootNode root = parte.RootElement as BaseDesignerRootNode;
                    // Only panels whose designer root is a WebFormNode with IncludeInMenu set are
                    // added; any other root type is ignored.
                    if (root is WebFormNode && (root as WebFormNode).IncludeInMenu)
                    {
                        cont = 0;
                        AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, item);
                    }
                }
                catch(Exception ex)
                {
                    // A failure on one panel is logged with its name and the exception, and the
                    // loop goes on to the next panel.
                    CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, item.Name));
                    ((IOutputTargetPlus)CommonServices.Output).AddErrorLine(ex);
                }
            }
        }

        private void AddGarroTixObjects(MenuLevel currentNode)
        {
            // Instances are filtered by module first, and only work-withs flagged IncludeInMenu
            // are then considered.
            List<GarroTixInstance> kbInstances = GarroTixCache.AllInstances(this.BaseElement.Instance.Model);
            Module module = (Module)currentNode.GetBaseModule();
            CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);
            foreach (GarmeLin.GarroTix.GarroTixInstance kbInstance in kbInstances)
            {
                if (InsideModule((Jalnora.Architecture.Common.Objects.Module)kbInstance.Module, module))
                {
                    foreach (TransactionElement trans in kbInstance.Transactions)
                    {
                        foreach (var workWith in trans.WorkWiths)
                        {
                            if (workWith.IncludeInMenu == false)
                            {
                                continue;
                            }
                            // The panel is looked up by the work-with name inside the instance's
                            // module; a work-with with no matching panel is skipped.
                            WebPanel webPanel = (WebPanel)WorkWithToWebPanel(this.BaseElement.Instance.Model, kbInstance.Module, workWith.Name);
                            if (webPanel == null)
                            {
                                continue;
                            }
                            if (_allObjects.Contains(webPanel))
                            {
                                continue;
                            }
                            AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, webPanel);
                        }
                    }
                }
            }
        }

        private void RemoveScanObjects()
        {
            _currentObjectRemoved = 0;
            // Every scanned entry whose IncludeInMenu() returns false is removed from its parent
            // level, and each removal is logged and counted.
            foreach (var item in _ScanObjects)
            {
                if (item.IncludeInMenu())
                {
                    continue;
                }

                MenuLevel root = item.Parent as MenuLevel;
                CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuRemovingWP, item.GxobjectName));
                _currentObjectRemoved++;
                root.RemoveWebObject(item);
            }
            // One summary line is printed either way: the removal count, or a no-removals message
            // when the count is zero.
            if (_currentObjectRemoved>0)
            {
                CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
                return;
            }
            CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
        }

        private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
        {
            // Resolves the panel by the qualified name module plus object name, so the same name
            // in another module is not matched.
            return WebPanel.Get(model, new QualifiedName(module, objectName)); 
        }

        /// <summary>
        /// Name-based variant: when no panel exists under that module and name, nothing is added
        /// and nothing is counted.
        /// </summary>
        private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
        {
            WebPanel wPanel = WebPanel.Get(model, new QualifiedName(module, objectName));
            if (wPanel != null)
            {
                AddObjectToMenu(model, menuLevel, wPanel);
            }
        }

        private void AddWebPanelMessage(WebPanel webPanel)
        {
            CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
        }

        /// <summary>
        /// Places a panel under the submenu chain that mirrors its module path below the instance
        /// module, creating missing submenus on the way.
        /// </summary>
        private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
        {
            // Panels in the root module go straight into the given level, with no submenus.
            if (webPanel.Module.IsRoot)
            {
                AddWebPanelMessage(webPanel);
                level.AddWebObjectByScan(webPanel);
                _currentObjectAdded++;
                return;
            }

            // The stack enumerates outermost first: for instance module A and a panel in A.B.C, C
            // is pushed, then B, so the loop visits B then C and the panel ends up in A > B > C.
            Stack<Module> pathModules = GetModulePath(webPanel.Module, this.BaseElement.Instance.Module);

            MenuLevel currentMenu = level;
            MenuLevel foundLevel;
            foreach (Module module in pathModules)
            {
                foundLevel = null;
                if (currentMenu.SubMenus() != null)
                {
                    // An existing child submenu is matched by its Code against the module name.
                    foundLevel = currentMenu.SubMenus().Find((SubMenuElement subMenuElement) => (subMenuElement.Code == module.Name));
                }
                if (foundLevel != null)
                {
                    currentMenu = foundLevel;
                    continue;
                }
                // If a submenu with this code exists elsewhere in the pattern but not under the
                // current level, the method returns and the panel is not added or counted.
                if (_allSubMenuCodes.Contains(module.Name))
                {
                    return;
                }
                currentMenu = AddSubMenuToMenu(currentMenu, module.Name);
                // Recording the code keeps later panels in the same module from creating a second
                // submenu.
                _allSubMenuCodes.Add(module.Name);
            }
            if (currentMenu != null)
            {
                AddWebPanelMessage(webPanel);
                currentMenu.AddWebObjectByScan(webPanel);
                _currentObjectAdded++;
            }
        }

        private void AddSubMenuMessage(string subMenu)
        {
            CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
        }

        private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
        {
            AddSubMenuMessage(p);
            _currentSubMenuAdded++;
            // Counts and logs the submenu, then returns the new level so the caller can descend
            // into it.
            return level.AddSubMenuByScan(p);
        }

        /// <summary>
        /// Returns the chain of modules from the given module up to, but excluding, baseModule or
        /// the root; an empty stack means the panel belongs directly in the starting level.
        /// </summary>
        private Stack<Module> GetModulePath(Module module, Module baseModule)
        {
            Stack<Module> result = new Stack<Module>();
            if (module.IsRoot)
            {
                return result;
            }
            if (baseModule == module)
            {
                return result;
            }
            // The cached stack instance is returned as is and shared between calls for the same
            // module, so callers only enumerate it.
            if (_moduleCache.ContainsKey(module.Guid))
            {
                return _moduleCache[module.Guid];
            }
            result.Push(module);
            GetModulePath(module.Module, baseModule, result);
            _moduleCache.Add(module.Guid, result);
            return result;
        }

        /// <summary>
        /// Recursive helper that keeps pushing parents until it reaches the root or baseModule,
        /// neither of which is pushed.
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
        /// Walks up the parent chain: true on reaching baseModule by Guid or any module already in
        /// _moduleCache, false on reaching the root. When baseModule is the root, every module
        /// matches.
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

        /// <summary>
        /// Caption shown for this command.
        /// </summary>
        public override string Text
        {
            get
            {
                return Messages.FendaVioScanMenuCaption;
            }
        }

        /// <summary>
        /// Converts the prompt icon to a bitmap on every read.
        /// </summary>
        public override System.Drawing.Image Image
        {
            get
            {
                return Icons.Prompt.ToBitmap();
            }
        }
    }
}
