/*
 * Scans the knowledge base for web panels that belong in a menu level of a FendaVio pattern
 * instance and syncs the menu with them. Exec loads the instance, removes scanned entries that no
 * longer ask to be in the menu, then adds GarroTix work-with panels and designer-built web panels
 * whose module lies inside the level's base module. A panel in a nested module goes into a chain
 * of submenus, one per module between the base module and the panel's module, and missing submenus
 * are created. Counters and a per-run module-path cache are kept in fields that Exec resets, so
 * the helper methods are meant to run only inside Exec.
 */
extern alias Resources2;
using System;
using System.Collections.Generic; 
using System.Drawing;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using GarmeLin.GarroTix;
using Artech.Packages.Patterns.Custom;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    internal partial class CommandScanMenu : PatternEditorCommand
	{
        public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
        {
            // Counters and the module cache are reset on every run so totals and cached paths from
            // an earlier scan never leak into this one.
            CommonServices.Output.Clear();
            _currentObjectAdded = 0;
            _currentObjectRemoved = 0;
            _currentSubMenuAdded = 0;
            _moduleCache = new Dictionary<Guid, Stack<Module>>();
            // All later edits are made on this loaded copy and only reach the pattern instance
            // through SaveTo at the end.
            FendaVioInstance menuPatternInstance = (FendaVioInstance)FendaVioInstance.FastLoad(this.BaseElement.Instance as Jalnora.Packages.Patterns.Objects.PatternInstance);
            // The set of objects already in the menu is taken once, before any additions, and is
            // used to skip panels that are already listed.
            _allObjects = menuPatternInstance.GetAllWebObjects();
            _allSubMenuCodes = menuPatternInstance.GetAllSubMenuCodes();
            MenuLevel menuLevel = menuPatternInstance.GetElement<MenuLevel>(this.BaseElement);
            _ScanObjects = menuLevel.GetScanObjects();

            CommonServices.Output.StartSection(Resources2::LanviRa.Resources.Messages.FendaVioScanMenuSection);

            CommonServices.Output.StartSection(Resources2::LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove);
            // Removal runs before any additions, so an entry dropped here is not counted among the
            // added ones.
            RemoveScanObjects();
            CommonServices.Output.EndSection(Resources2::LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove, true);

            AddGarroTixObjects(menuLevel);
            // The added counter is saved and zeroed here so the designer-panel pass counts only
            // its own additions.
            int esAddedValue = _currentObjectAdded;
            _currentObjectAdded = 0;
            // This closes the section opened inside AddGarroTixObjects.
            CommonServices.Output.EndSection(Resources2::LanviRa.Resources.Messages.FendaVioScanMenuEsInstances, true);

            CommonServices.Output.StartSection(Resources2::LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects);
            AddWebPanelDesignerObjects(menuLevel);
            int pelretecAddedValue = _currentObjectAdded;
            CommonServices.Output.EndSection(Resources2::LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects, true);

            // Without this call none of the removals, added submenus or added panels are stored in
            // the pattern instance.
            menuPatternInstance.SaveTo(this.BaseElement.Instance as Jalnora.Packages.Patterns.Objects.PatternInstance);

            CommonServices.Output.AddLine(string.Format(Resources2::LanviRa.Resources.Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
            CommonServices.Output.AddLine(string.Format(Resources2::LanviRa.Resources.Messages.FendaVioScanMenuESAdded, esAddedValue));
            CommonServices.Output.AddLine(string.Format(Resources2::LanviRa.Resources.Messages.FendaVioScanMenuPELRETECAdded, pelretecAddedValue));
            CommonServices.Output.AddLine(string.Format(Resources2::LanviRa.Resources.Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
            CommonServices.Output.EndSection(Resources2::LanviRa.Resources.Messages.FendaVioScanMenuSection, true);
        }

        /// <summary>
        /// Walks every web panel generated by the web panel designer and adds each one that is
        /// inside the base module, not yet in the menu, and marked IncludeInMenu on its WebFormNode
        /// root.
        /// </summary>
        private void AddWebPanelDesignerObjects(MenuLevel currentNode)
        {
            Module baseModule = (Module)currentNode.GetBaseModule();
            int progressStep = 10;
            int processedCount = 0;
            foreach (WebPanel webPanel in FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, (KBModel)this.BaseElement.Instance.Model))
            {
                try
                {
                    // A progress line is written after 10 panels in a row that were not added; an
                    // added panel resets the count, so a long run of skipped panels still shows
                    // activity.
                    processedCount++;
                    if (processedCount == progressStep)
                    {
                        processedCount = 0;
                        CommonServices.Output.AddLine(Resources2::LanviRa.Resources.Messages.FendaVioScanMenuAnalizingWP);
                    }
                    if (false == InsideModule((Module)webPanel.Module, baseModule))
                    {
                        continue;
                    }
                    if (_allObjects.Contains(webPanel))
                    {
                        continue;
                    }
                    var pelretecPart = webPanel.Parts.Get<FormDesignerPart>();
                    if (pelretecPart == null)
                    {
                        continue;
                    }
                    var builderNode = (BaseDesignerRootNode)pelretecPart.RootElement;
                    WebFormNode webFormNode = builderNode as WebFormNode;
                    if (webFormNode == null || false == webFormNode.IncludeInMenu)
                    {
                        continue;
                    }
                    processedCount = 0;
                    // Any exception from one panel is caught below, logged with the panel name and
                    // the full exception, and the loop moves on to the next panel.
                    AddObjectToMenu((KBModel)this.BaseElement.Instance.Model, currentNode, webPanel);
                }
                catch (Exception e)
                {
                    CommonServices.Output.AddErrorLine(string.Format(Resources2::LanviRa.Resources.Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
                    ((IOutputTargetPlus)CommonServices.Output).AddErrorLine(e);
                }                
            }
        }

        /// <summary>
        /// Opens the output section that Exec closes, and adds the web panel behind each work-with
        /// marked IncludeInMenu in every GarroTix instance whose module is inside the base module.
        /// </summary>
        private void AddGarroTixObjects(MenuLevel currentNode)
        {
            List<GarroTixInstance> garroTixInstances = GarroTixCache.AllInstances((KBModel)this.BaseElement.Instance.Model);
            Module baseModule = (Module)currentNode.GetBaseModule();
            CommonServices.Output.StartSection(Resources2::LanviRa.Resources.Messages.FendaVioScanMenuEsInstances);
            foreach (var garroTixInstance in garroTixInstances)
            {
                if (InsideModule((Module)garroTixInstance.Module, baseModule))
                {
                    foreach (TransactionElement t in garroTixInstance.Transactions)
                    {
                        foreach (WorkWithElement workWith in t.WorkWiths)
                        {
                            if (false == workWith.IncludeInMenu)
                            {
                                continue;
                            }
                            // The panel is looked up by the work-with's name in the GarroTix
                            // instance's module; when no such panel exists the work-with is
                            // skipped without a message.
                            WebPanel workWithWP = WorkWithToWebPanel((KBModel)this.BaseElement.Instance.Model, (Module)garroTixInstance.Module, workWith.Name);
                            if (null != workWithWP)
                            {
                                if (true == _allObjects.Contains(workWithWP))
                                {
                                    continue;
                                }

                                AddObjectToMenu((KBModel)this.BaseElement.Instance.Model, currentNode, workWithWP);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops from their parent level all scanned entries that no longer report IncludeInMenu,
        /// and writes the number removed, or a no-removal line when it is zero.
        /// </summary>
        private void RemoveScanObjects()
        {
            _currentObjectRemoved = 0;
            foreach (WebObjectElement webElement in _ScanObjects)
            {
                if (webElement.IncludeInMenu())
                {
                    continue;
                }
                // Each entry is removed from its own parent level, which can be a submenu rather
                // than the level being scanned.
                MenuLevel webElementParent = webElement.Parent as MenuLevel;
                CommonServices.Output.AddLine(string.Format(Resources2::LanviRa.Resources.Messages.FendaVioScanMenuRemovingWP, webElement.GxobjectName));
                _currentObjectRemoved++;
                webElementParent.RemoveWebObject(webElement);
            }
            if (_currentObjectRemoved == 0)
            {
                CommonServices.Output.AddLine(Resources2::LanviRa.Resources.Messages.FendaVioScanMenuNoWPRemoved);
            }
            else
            {
                CommonServices.Output.AddLine(string.Format(Resources2::LanviRa.Resources.Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
            }
        }        

        private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
        {
            WebPanel workWithWP = WebPanel.Get(model, new QualifiedName(module, objectName));
            return workWithWP;
        }

        /// <summary>
        /// Resolves a panel by module and name and adds it, doing nothing when no panel has that
        /// qualified name.
        /// </summary>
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
            CommonServices.Output.AddLine(string.Format(Resources2::LanviRa.Resources.Messages.FendaVioScanMenuAddingWP, webPanel.Name)); 
        }

        /// <summary>
        /// Places a panel in the submenu chain that mirrors its module path below the level's base
        /// module. With base module B and a panel in B/X/Y, the path yields X then Y, so the panel
        /// lands in submenu Y inside submenu X, and each missing submenu is created.
        /// </summary>
        private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
        {
            Stack<Module> path;
            
            // A panel in the root module, like one in the base module itself where the path is
            // empty, goes straight into the given level.
            if (false == webPanel.Module.IsRoot)
            {
                path = GetModulePath((Module)webPanel.Module, (Module)level.GetBaseModule()); 
                MenuLevel menuLevel = level;
                
                foreach (Module module in path)
                {
                    SubMenuElement subMenu = null;
                    
                    if (menuLevel.SubMenus() != null)
                    {
                        // Submenus are matched to modules by comparing the submenu Code with the
                        // module name.
                        subMenu = menuLevel.SubMenus().Find((SubMenuElement subMenuElement) => subMenuElement.Code == module.Name);
                    }
                    if (subMenu != null)
                    {
                        menuLevel = subMenu;
                        continue;
                    }
                    // If a submenu with this code exists somewhere else in the instance, the panel
                    // is not added at all, so no second submenu with the same code is created.
                    if (_allSubMenuCodes.Contains(module.Name))
                    {
                        return;
                    }
                    menuLevel = AddSubMenuToMenu(menuLevel, module.Name);
                }
                // Adding is skipped when AddSubMenuByScan returns null.
                if (null != menuLevel) 
                {
                    AddWebPanelMessage(webPanel);
                    menuLevel.AddWebObjectByScan(webPanel);
                    _currentObjectAdded++;
                }
                return; 
            }
            AddWebPanelMessage(webPanel);
            level.AddWebObjectByScan(webPanel);
            _currentObjectAdded++;
        }

        private void AddSubMenuMessage(string subMenu)
        {
            CommonServices.Output.AddLine(string.Format(Resources2::LanviRa.Resources.Messages.FendaVioScanMenuAddingSubMenu, subMenu)); 
        }

        private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
        {
            AddSubMenuMessage(p);
            _currentSubMenuAdded++;
            return level.AddSubMenuByScan(p);
        }

        /// <summary>
        /// Builds the chain of modules from the given module up to, but not including, the base
        /// module or the root. Each parent is pushed after its child, so enumerating the stack
        /// yields the outermost module first.
        /// </summary>
        private Stack<Module> GetModulePath(Module module, Module baseModule)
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
            // Cached stacks are shared between calls, so callers must only enumerate them and
            // never push or pop.
            if (_moduleCache.ContainsKey(module.Guid))
            {
                return _moduleCache[module.Guid];
            }
            stack.Push(module);
            GetModulePath((Module)module.Module, baseModule, stack);
            // Only the starting module is cached; the root and base cases return a fresh empty
            // stack and are not cached.
            _moduleCache.Add(module.Guid, stack);
            return stack;
        }

        /// <summary>
        /// Recursive helper that pushes each ancestor until it reaches the root or the base module,
        /// which is never pushed.
        /// </summary>
        private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
        {
            if ((!module.IsRoot) && (module != baseModule))
            {
                stack.Push(module);
                GetModulePath((Module)module.Module, baseModule, stack);
            }
        }

        /// <summary>
        /// Checks by Guid whether a module is the base module or nested under it, walking parent
        /// modules until the root. When the base is the root module every module is accepted,
        /// because the root's Guid matches before the root check returns false.
        /// </summary>
        private bool InsideModule(Module module, Module baseModule)
        {
            if (null == module)
            {
                return false;
            }
            if (module.Guid == baseModule.Guid)
            {
                return true;
            }
            // A Guid is in the cache only after AddObjectToMenu computed a path for it, and both
            // scans call that only for modules this method already accepted, so a hit counts as
            // inside.
            if (_moduleCache.ContainsKey(module.Guid))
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
        /// Icon shown for this command, converted to a bitmap on each read.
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
