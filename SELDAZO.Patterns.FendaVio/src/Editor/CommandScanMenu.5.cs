/*
 * Rebuilds the menu tree of a FendaVio pattern instance from the model's web panels and saves the
 * result back to the instance. Exec first drops scanned entries whose IncludeInMenu() is false. It
 * then adds the menu-flagged work-with panels of GarroTix instances, followed by the menu-flagged
 * web panels made with the web panel designer generator, and writes progress and totals to the
 * output window. Each added panel is placed under nested submenus named after the modules between
 * the panel and the instance's module, and missing submenus are created on the way. The counters
 * and the module path cache are fields that Exec resets, so the helpers rely on Exec having set
 * them first.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using GarmeLin.GarroTix;
using System.Drawing;
using LanviRa.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;
using System.Linq;


namespace SELDAZO.Patterns.FendaVio.Editor
{
    /// <summary>
    /// Editor command that scans the model and updates the menu levels of the selected pattern
    /// instance.
    /// </summary>
    class CommandScanMenu : PatternEditorCommand
    {
        /// <summary>
        /// Count of scanned entries dropped by RemoveScanObjects, reported in the final summary.
        /// </summary>
        int _currentObjectRemoved;
        /// <summary>
        /// Running count of panels added. Exec reads it after each add phase and resets it between
        /// phases, so that each phase gets its own total.
        /// </summary>
        int _currentObjectAdded;
        /// <summary>
        /// Count of submenus created while placing panels, across both add phases.
        /// </summary>
        int _currentSubMenuAdded = 0;

        /// <summary>
        /// Maps a module Guid to its computed submenu path. InsideModule also treats any cached
        /// module as lying inside the base module.
        /// </summary>
        Dictionary<Guid, Stack<Module>> _moduleCache;
        /// <summary>
        /// Web objects already in the instance when the scan starts. Panels found here are skipped
        /// so they are not added twice.
        /// </summary>
        IEnumerable<KBObject> _allObjects;
        /// <summary>
        /// Submenu codes that exist anywhere in the instance at the start. AddObjectToMenu refuses
        /// to create a submenu whose code is listed here.
        /// </summary>
        ICollection<string> _allSubMenuCodes;

        /// <summary>
        /// Scanned entries of the root menu level that are candidates for removal.
        /// </summary>
        ICollection<WebObjectElement> _ScanObjects;

        public override void Exec(CommandData cmdData)
        {
            CommonServices.Output.Clear();

            _currentObjectAdded = 0;
            _currentObjectRemoved = 0;
            _currentSubMenuAdded = 0;

            _moduleCache = new Dictionary<Guid, Stack<Module>>();

            // The instance is loaded once and edited in memory. Nothing is persisted until SaveTo
            // runs after both add phases.
            FendaVioInstance fendaVioInstance = FendaVioInstance.FastLoad((BaseElement as PatternInstanceElement).Instance as PatternInstance);
            _allObjects = fendaVioInstance.GetAllWebObjects();
            _allSubMenuCodes = fendaVioInstance.GetAllSubMenuCodes();

            MenuLevel root = fendaVioInstance.GetElement<MenuLevel>(BaseElement as PatternInstanceElement);
            _ScanObjects = root.GetScanObjects();

            CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);

            CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
            RemoveScanObjects();
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

            // AddGarroTixObjects opens the entity services output section itself, and that section
            // is closed here in Exec. The two calls must stay paired.
            AddGarroTixObjects(root);

            // Captures the GarroTix total before the counter is reused for the designer objects.
            // For example, 3 added here and 5 later are reported as 3 and 5, not 3 and 8.
            int entityServicesAdded = _currentObjectAdded;
            _currentObjectAdded = 0;
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

            CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
            AddWebPanelDesignerObjects(root);

            int designerObjectsAdded = _currentObjectAdded;
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

            fendaVioInstance.SaveTo((BaseElement as PatternInstanceElement).Instance as PatternInstance);

            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved.ToString()));
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, entityServicesAdded));
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, designerObjectsAdded));
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
        }

        /// <summary>
        /// Walks every web panel produced by the designer generator and adds each one under the
        /// base module whose root form node is a WebFormNode with IncludeInMenu set. A panel that
        /// throws is logged and skipped, and the loop carries on with the next one.
        /// </summary>
        private void AddWebPanelDesignerObjects(MenuLevel currentNode)
        {
            Module baseModule = currentNode.GetBaseModule();

            // A progress line is printed after every 10 panels that are examined without an
            // addition in between. For example, 25 skipped panels print two lines.
            const int COUNTBY = 10;
            int currentCount = 0;

            foreach (KBObject o in FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, (BaseElement as PatternInstanceElement).Instance.Model))
            {
                WebPanel item = (WebPanel)o;
                try
                {
                    currentCount++;
                    if (currentCount == COUNTBY)
                    {
                        currentCount = 0;
                        CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
                    }

                    if (!InsideModule(item.Module, baseModule))
                        continue;

                    if (_allObjects.Contains(item))
                    {
                        continue;
                    }

                    FormDesignerPart webformPart = item.Parts.Get<FormDesignerPart>();

                    if (webformPart != null)
                    {
                        BaseDesignerRootNode rootNode = webformPart.RootElement as BaseDesignerRootNode;

                        if (!(rootNode is WebFormNode))
                        {
                            continue;
                        }

                        if (!((WebFormNode)rootNode).IncludeInMenu)
                        {
                            continue;
                        }

                        // Resetting the counter here means that only runs of skipped panels
                        // trigger progress lines.
                        currentCount = 0;
                        AddObjectToMenu((BaseElement as PatternInstanceElement).Instance.Model, currentNode, item);
                    }
                }
                catch (Exception err)
                {
                    CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, o.Name));
                    ((IOutputTargetPlus)CommonServices.Output).AddErrorLine(err);
                }
            }
        }

        /// <summary>
        /// Adds the menu-flagged work-withs of every GarroTix instance inside the base module. Each
        /// work-with is resolved to a web panel with the same name in that instance's module.
        /// </summary>
        private void AddGarroTixObjects(MenuLevel currentNode)
        {
            WebPanel webPanel;

            KBModel model = (BaseElement as PatternInstanceElement).Instance.Model;
            List<GarroTixInstance> allEntityServices = GarroTixCache.AllInstances(model);
            Module baseModule = currentNode.GetBaseModule();

            // This section is left open and is closed by Exec.
            CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);
            foreach (GarroTixInstance esInstance in allEntityServices)
            {
                if (InsideModule(esInstance.Module, baseModule))
                {
                    foreach (TransactionElement transaction in esInstance.Transactions)
                    {
                        foreach (WorkWithElement workWith in transaction.WorkWiths)
                        {
                            if (!workWith.IncludeInMenu)
                                continue;

                            webPanel = WorkWithToWebPanel(model, esInstance.Module, workWith.Name);

                            // A work-with with no matching web panel in the model is skipped
                            // without a message.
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

        /// <summary>
        /// Drops every scanned entry whose IncludeInMenu() now returns false from its parent menu
        /// level, then prints how many were removed.
        /// </summary>
        private void RemoveScanObjects()
        {
            _currentObjectRemoved = 0;

            foreach (WebObjectElement item in _ScanObjects)
            {
                if (item.IncludeInMenu())
                    continue;

                MenuLevel currentNode = item.Parent as MenuLevel;
                CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, item.GxobjectName));

                _currentObjectRemoved++;
                currentNode.RemoveWebObject(item);
            }

            if (_currentObjectRemoved == 0)
            {
                CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
            }
            else
            {
                CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
            }
        }

        /// <summary>
        /// Looks up a web panel by module and name. The result is null when the object is missing
        /// or is not a WebPanel.
        /// </summary>
        private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
        {
            return WebPanel.Get(model, new QualifiedName(module, objectName)) as WebPanel;
        }

        /// <summary>
        /// Name-based variant of AddObjectToMenu. It does nothing when the name does not resolve to
        /// a web panel.
        /// </summary>
        private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
        {
            WebPanel item = WebPanel.Get(model, new QualifiedName(module, objectName)) as WebPanel;

            if (item != null)
            {
                AddObjectToMenu(model, menuLevel, item);
            }
        }

        private void AddWebPanelMessage(WebPanel webPanel)
        {
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
        }

        /// <summary>
        /// A panel in the root module goes directly into the given level. Any other panel descends
        /// through submenus whose Code matches each module name on its path, creating the ones that
        /// are missing.
        /// </summary>
        private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
        {
            if (webPanel.Module.IsRoot)
            {
                this.AddWebPanelMessage(webPanel);
                level.AddWebObjectByScan(webPanel);
                _currentObjectAdded++;
                return;
            }
            // The path is computed against the instance's own module, not the level's base module.
            // The stack lists the outermost module first.
            Stack<Module> modulePath = GetModulePath(webPanel.Module, ((BaseElement as PatternInstanceElement).Instance as KBObject).Module);

            MenuLevel toLevel = level;
            foreach (Module module in modulePath)
            {
                MenuLevel temp = null;
                if (toLevel.SubMenus() != null)
                {
                    temp = toLevel.SubMenus().Find((SubMenuElement subMenuElement) => subMenuElement.Code == module.Name);
                }
                if (temp != null)
                {
                    toLevel = temp;
                    continue;
                }
                // A code that already exists elsewhere in the instance blocks creating a
                // duplicate. In that case the whole panel is left out of the menu.
                if (_allSubMenuCodes.Contains(module.Name))
                {
                    return;
                }
                toLevel = AddSubMenuToMenu(toLevel, module.Name);
            }

            if (toLevel != null)
            {
                AddWebPanelMessage(webPanel);
                toLevel.AddWebObjectByScan(webPanel);
                _currentObjectAdded++;
            }
        }

        private void AddSubMenuMessage(string subMenu)
        {
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
        }

        /// <summary>
        /// Creates the submenu, counts it and returns the new level, so that placement continues
        /// inside it.
        /// </summary>
        private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
        {
            AddSubMenuMessage(p);
            _currentSubMenuAdded++;
            return level.AddSubMenuByScan(p);
        }

        /// <summary>
        /// Builds the chain of modules from the given module upward, stopping before the root or
        /// the base module. For base B and module B/X/Y, Y is pushed, then X, and enumeration
        /// yields X then Y. A module that is root or equal to the base gets an empty stack. Results
        /// are cached by Guid, and the same stack instance is returned on later calls.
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
        /// Recursive helper that keeps pushing parent modules until it reaches the root or the base
        /// module.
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
        /// Climbs parent modules until it reaches the base module, a cached module or the root. A
        /// null module counts as outside.
        /// </summary>
        private bool InsideModule(Module module, Module baseModule)
        {
            if (module == null)
            {
                return false;
            }

            if ((module.Guid == baseModule.Guid) || (_moduleCache.ContainsKey(module.Guid)))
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
        /// Caption shown for the command.
        /// </summary>
        public override string Text
        {
            get { return Messages.FendaVioScanMenuCaption; }
        }

        /// <summary>
        /// Icon shown for the command, converted to a bitmap on each read.
        /// </summary>
        public override Image Image
        {
            get { return Icons.Prompt.ToBitmap(); }
        }
    }
}
