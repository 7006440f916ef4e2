/*
 * Rebuilds one menu level of a pattern instance from the knowledge base in three phases. First,
 * scanned entries whose include-in-menu flag is now off are removed. Then web panels are added for
 * work-withs marked for the menu and for designer web panels flagged for the menu, provided they
 * lie under the level's base module and are not already listed. Panels in nested modules are
 * placed under submenus that mirror their module path, creating missing submenus as needed.
 * Counters and the module-path cache are instance fields reset at the start of each run; the
 * result is saved once, then the totals are reported.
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
using LanviRa.Resources;
using LanviRa.Utils;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    internal partial class CommandScanMenu : PatternEditorCommand
    {
        #region Overrides of Command

        public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
        {
            IOutputTarget output = CommonServices.Output;
            output.Clear();

            // The counters and the cache are instance state shared with the helper methods, so
            // they must be reset here or totals and cached paths would carry over from a previous
            // run.
            _currentObjectAdded = 0;
            _currentObjectRemoved = 0;
            _currentSubMenuAdded = 0;
            _moduleCache = new Dictionary<Guid, Stack<Module>>();

            FendaVioInstance instance = FendaVioInstance.FastLoad(BaseElement.Instance);

            _allObjects = instance.GetAllWebObjects();
            // These two collections are used as "already present" sets. The adding phases skip any
            // panel in the first, and any submenu code in the second, which is also extended as
            // submenus are created.
            _allSubMenuCodes = instance.GetAllSubMenuCodes();

            MenuLevel currentNode = instance.GetElement<MenuLevel>(BaseElement);

            _ScanObjects = currentNode.GetScanObjects();

            output.StartSection(Messages.FendaVioScanMenuSection);

            output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
            RemoveScanObjects();
            output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

            //Calculates the esSubMenus
            AddGarroTixObjects(currentNode);
            // Both adding phases increment the same counter, so its value is captured and reset
            // here to report each phase separately.
            int currentESAdded = _currentObjectAdded;
            _currentObjectAdded = 0;
            // Closes the section that AddGarroTixObjects opened, so the start and end calls must
            // stay paired across the two methods.
            output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

            //Calculates the WebpanelsDesigner objects that has the property "Include In Menu" as True
            output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
            AddWebPanelDesignerObjects(currentNode);
            int currentPELRETECAdded = _currentObjectAdded;
            output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

            // Removals and additions are made on the loaded instance and persist only through this
            // single save after all phases.
            instance.SaveTo(BaseElement.Instance);

            output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
            output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, currentESAdded));
            output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, currentPELRETECAdded));
            output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
            output.EndSection(Messages.FendaVioScanMenuSection, true);
        }

        /// <summary>
        /// Scans every web panel produced by the designer generator and adds each one whose form
        /// root is a WebFormNode with IncludeInMenu set. Panels outside the base module, or already
        /// in the menu, are skipped.
        /// </summary>
        void AddWebPanelDesignerObjects(MenuLevel currentNode)
        {
            IOutputTarget output = CommonServices.Output;
            Module baseModule = (Module)currentNode.GetBaseModule();
            int WPCounterLimit = 10;
            int WPCounterList = 0;

            foreach (WebPanel wp in FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, BaseElement.Instance.Model))
            {
                try
                {
                    WPCounterList++;
                    // Prints a progress line after every 10 consecutive panels that were examined
                    // without being added. Adding a panel restarts the count.
                    if (WPCounterList == WPCounterLimit)
                    {
                        WPCounterList = 0;
                        output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
                    }

                    // Cheap checks run before the designer part is loaded, so excluded panels are
                    // never opened.
                    if (!InsideModule(wp.Module, baseModule))
                        continue;
                    if (_allObjects.Contains(wp))
                        continue;

                    FormDesignerPart p = wp.Parts.Get<FormDesignerPart>();
                    if (p != null)
                    {
                        BaseDesignerRootNode rootNode = (BaseDesignerRootNode)p.RootElement;
                        if (rootNode is WebFormNode && ((WebFormNode)rootNode).IncludeInMenu)
                        {
                            WPCounterList = 0;
                            AddObjectToMenu(BaseElement.Instance.Model, currentNode, wp);
                        }
                    }
                }
                catch (Exception e)
                {
                    output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, wp.Name));
                    ((IOutputTargetPlus)output).AddErrorLine(e);
                }
            }
        }

        /// <summary>
        /// For each GarroTix instance under the base module, it walks transactions and their
        /// work-withs. Each work-with flagged IncludeInMenu is resolved to the web panel of the
        /// same name in the instance's module, and that panel is added unless it cannot be found or
        /// is already listed.
        /// </summary>
        void AddGarroTixObjects(MenuLevel currentNode)
        {
            List<GarroTixInstance> allInstances = GarroTixCache.AllInstances(BaseElement.Instance.Model);
            Module baseModule = (Module)currentNode.GetBaseModule();

            //Calculates the WebPanels for Work With's and instances
            IOutputTarget output = CommonServices.Output;
            // The section is opened here but closed by Exec after this method returns.
            output.StartSection(Messages.FendaVioScanMenuEsInstances);
            foreach(var service in allInstances)
            {
                if (InsideModule(service.Module, baseModule))
                {
                    foreach (var transaction in service.Transactions)
                    {
                        foreach (var workWith in transaction.WorkWiths)
                        {
                            WebPanel wp = null;
                            if (workWith.IncludeInMenu)
                            {
                                wp = WorkWithToWebPanel(BaseElement.Instance.Model, service.Module, workWith.Name);
                                if (wp != null)
                                {
                                    if (_allObjects.Contains(wp))
                                        continue;
                                }
                                else
                                {
                                    continue;
                                }

                                AddObjectToMenu(BaseElement.Instance.Model, currentNode, wp);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes from their parent level the scanned entries whose IncludeInMenu() now returns
        /// false, counting each removal and reporting either "none removed" or the count.
        /// </summary>
        void RemoveScanObjects()
        {
            IOutputTarget output = CommonServices.Output;
            _currentObjectRemoved = 0;

            foreach (WebObjectElement webObjectElement in _ScanObjects)
            {
                if (webObjectElement.IncludeInMenu())
                    continue;

                MenuLevel menuLevel = webObjectElement.Parent as MenuLevel;
                output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, webObjectElement.GxobjectName));
                _currentObjectRemoved = _currentObjectRemoved + 1;
                menuLevel.RemoveWebObject(webObjectElement);
            }

            if (_currentObjectRemoved == 0)
            {
                output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
            }
            else
            {
                output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
            }
        }

        /// <summary>
        /// Returns the web panel with this name in the given module, or null when the lookup finds
        /// none; the caller skips null results.
        /// </summary>
        WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
        {
            WebPanel wp = WebPanel.Get(model, new QualifiedName(module, objectName));

            return wp;
        }

        /// <summary>
        /// Resolves a panel by module and name, then delegates to the WebPanel overload, doing
        /// nothing when the lookup returns null.
        /// </summary>
        void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
        {
            WebPanel wp = WebPanel.Get(model, new QualifiedName(module, objectName));
            if (wp != null)
            {
                AddObjectToMenu(model, menuLevel, wp);
            }
        }

        void AddWebPanelMessage(WebPanel webPanel)
        {
            IOutputTarget output = CommonServices.Output;
            output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
        }

        /// <summary>
        /// Root-module panels go directly into the given level. Otherwise the panel's module path
        /// below the level's base module is followed one submenu per module name, matching submenus
        /// by Code and creating missing ones.
        /// </summary>
        void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
        {
            if (webPanel.Module.IsRoot)
            {
                AddWebPanelMessage(webPanel);
                level.AddWebObjectByScan(webPanel);
                _currentObjectAdded = _currentObjectAdded + 1;
            }
            else
            {
                Stack<Module> stack = GetModulePath(webPanel.Module, (Module)level.GetBaseModule());
                MenuLevel subMenu = level;
                foreach (Module module in stack)
                {
                    MenuLevel currentSubMenu = null;
                    if (subMenu.SubMenus() != null)
                    {
                        currentSubMenu = subMenu.SubMenus().Find(sm => sm.Code == module.Name);
                    }

                    if (currentSubMenu != null)
                    {
                        subMenu = currentSubMenu;
                    }
                    else
                    {
                        // When no submenu with this code exists at this position but the code is
                        // already used somewhere in the menu, the whole addition is abandoned, so
                        // the panel is not added and nothing is counted.
                        if (_allSubMenuCodes.Contains(module.Name))
                        {
                            return;
                        }
                        subMenu = AddSubMenuToMenu(subMenu, module.Name);
                        // Recording the new code means later panels will reuse this submenu by
                        // path, and the same module name will not be created again elsewhere.
                        _allSubMenuCodes.Add(module.Name);
                    }
                }
                if (subMenu != null)
                {
                    AddWebPanelMessage(webPanel);
                    subMenu.AddWebObjectByScan(webPanel);
                    _currentObjectAdded = _currentObjectAdded + 1;
                }
            }
        }

        void AddSubMenuMessage(string subMenu)
        {
            IOutputTarget output = CommonServices.Output;
            output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
        }

        /// <summary>
        /// Creates a submenu with code p under level, reports it and counts it in the submenu
        /// total.
        /// </summary>
        MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
        {
            AddSubMenuMessage(p);
            _currentSubMenuAdded = _currentSubMenuAdded + 1;
            return level.AddSubMenuByScan(p);
        }

        /// <summary>
        /// Builds the modules between the panel's module and the base module, with both the root
        /// and the base excluded. Modules are pushed innermost first, so enumeration yields them
        /// outermost first. Example: base B and module B/X/Y push Y then X, and the foreach in
        /// AddObjectToMenu visits X and then Y.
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

            // Computed paths are cached per module Guid, and the same Stack instance is returned
            // on later calls. The empty results for root and base are not cached.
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
        /// Recursively pushes each ancestor until it reaches the root or the base module.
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
        /// Walks up the parent chain until it reaches the base module (true) or the root (false). A
        /// module whose path is already in _moduleCache is treated as inside without walking
        /// further.
        /// </summary>
        bool InsideModule(Module module, Module baseModule)
        {
            if (module.Guid == baseModule.Guid)
                return true;

            //Cached already
            if (_moduleCache.ContainsKey(module.Guid))
            {
                return true;
            }

            if (module.IsRoot)
                return false;

            return InsideModule(module.Module, baseModule);
        }
        #endregion

        #region Overrides of PatternEditorCommand

        /// <summary>
        /// Gets the text for the menu item.
        /// </summary>
        public override string Text => Messages.FendaVioScanMenuCaption;

        /// <summary>
        /// Gets the icon of the editor command to be displayed in the toolbar.
        /// </summary>
        public override Image Image => Icons.Prompt.ToBitmap();

        #endregion
    }
}
