/*
 * Rebuilds one menu level of a FendaVio pattern instance from the knowledge base. Exec first drops
 * entries whose IncludeInMenu check now fails. It then adds GarroTix work-with panels and
 * designer-built web panels that lie in the level's base module and are not yet anywhere in the
 * instance. Submenus are created along the way to mirror the module nesting below that base
 * module. Exec resets the shared counters, module cache and object sets, so the private helpers
 * only work after it has set them up; the instance is saved once at the end and the counts are
 * reported.
 */
namespace SELDAZO.Patterns.FendaVio.Editor
{
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Services;
    using Artech.Packages.Patterns.Custom;
    using Artech.Common.Framework.Commands;
    using Artech.Packages.Patterns.Objects;
    using System;
    using GarmeLin.GarroTix;
    using System.Collections.Generic;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
    using Artech.Genexus.Common.Objects;
    using System.Drawing;
    using LanviRa.Utils;
    using LanviRa.Resources;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using KBObject = Artech.Architecture.Common.Objects.KBObject;
    using KBModel = Artech.Architecture.Common.Objects.KBModel;
    using Module = Artech.Architecture.Common.Objects.Module;

    internal partial class CommandScanMenu : PatternEditorCommand
    {
        /// <summary>
        /// Counters and the module cache are reset on every run, so each invocation reports only
        /// its own changes and cached module paths never carry over from an earlier base module.
        /// </summary>
        public override void Exec(CommandData cmdData)
        {
            CommonServices.Output.Clear();

            _currentObjectAdded = 0;
            _currentObjectRemoved = 0;
            _currentSubMenuAdded = 0;
            _moduleCache = new Dictionary<Guid, Stack<Module>>();

            FendaVioInstance instance = FendaVioInstance.FastLoad((BaseElement as PatternInstanceElement).Instance);

            _allObjects = instance.GetAllWebObjects();
            _allSubMenuCodes = instance.GetAllSubMenuCodes();

            MenuLevel currentNode = instance.GetElement<MenuLevel>(BaseElement as PatternInstanceElement);

            _ScanObjects = currentNode.GetScanObjects();
            CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);

            CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
            RemoveScanObjects();
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

            AddGarroTixObjects(currentNode);
            // Both add phases share _currentObjectAdded, so the GarroTix count is captured here
            // and the counter is zeroed before the designer phase starts.
            int esObjectsAdded = _currentObjectAdded;

            _currentObjectAdded = 0;
            // Closes the section that AddGarroTixObjects opened.
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

            CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
            AddWebPanelDesignerObjects(currentNode);
            int oldCountObjects = _currentObjectAdded;
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

            // All edits reach the pattern instance only through this save, so an exception thrown
            // in an earlier step leaves the instance unsaved.
            instance.SaveTo((BaseElement as PatternInstanceElement).Instance);

            CommonServices.Output.AddLine(
                string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
            CommonServices.Output.AddLine(
                string.Format(Messages.FendaVioScanMenuESAdded, esObjectsAdded));
            CommonServices.Output.AddLine(
                string.Format(Messages.FendaVioScanMenuPELRETECAdded, oldCountObjects));
            // The submenu count covers submenus created in both add phases.
            CommonServices.Output.AddLine(
                string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));

            CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
        }

        /// <summary>
        /// Walks every web panel that FormDesignerPart reports for the designer generator GUID. It
        /// adds a panel only when the panel is in the base module, is not already in the instance,
        /// and has a form root flagged for the menu.
        /// </summary>
        private void AddWebPanelDesignerObjects(MenuLevel currentNode)
        {
            Module baseModule = currentNode.GetBaseModule() as Module;
            int maxCount = 10;

            int counter = 0;

            KBModel model = (BaseElement as PatternInstanceElement).Instance.Model;

            IEnumerator<KBObject> enumerator = FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, model).GetEnumerator();

            try
            {
                while (enumerator.MoveNext())
                {
                    WebPanel webPanel = (WebPanel)enumerator.Current;
                    try
                    {
                        // A progress line appears on every tenth panel since the last message or
                        // the last add. For example, after an add on the 4th panel the counter
                        // restarts, so the next message comes ten panels later.
                        counter++;

                        if (counter == maxCount)
                        {
                            counter = 0;
                            CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
                        }

                        // Panels outside the level's base module belong to other levels.
                        if (!InsideModule(webPanel.Module as Module, baseModule))
                            continue;

                        // _allObjects was read at the start of Exec, so a panel already placed
                        // anywhere in the instance is never duplicated.
                        if ((_allObjects.Contains(webPanel)))
                            continue;

                        FormDesignerPart formDesigner = webPanel.Parts.Get<FormDesignerPart>();

                        if (formDesigner == null)
                            continue;

                        BaseDesignerRootNode root = (BaseDesignerRootNode)formDesigner.RootElement;

                        // Only WebFormNode roots carry the IncludeInMenu flag checked here; any
                        // other root type is skipped.
                        if (root is WebFormNode && (root as WebFormNode).IncludeInMenu)
                        {
                            counter = 0;
                            AddObjectToMenu(model, currentNode, webPanel);
                        }
                    }
                    catch (Exception e)
                    {
                        // Failures are logged per panel and the loop goes on, so one broken panel
                        // does not stop the scan.
                        CommonServices.Output.AddErrorLine(
                            string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
                        CommonServices.Output.AddErrorLine(e);
                    }
                }
            }
            finally
            {
                // The enumerator is driven by hand, so it is disposed here even when an exception
                // escapes the loop.
                enumerator?.Dispose();
            }
        }

        /// <summary>
        /// Adds the web panel of every work-with marked IncludeInMenu, taken from the transactions
        /// of each GarroTix instance whose module is inside the base module.
        /// </summary>
        private void AddGarroTixObjects(MenuLevel currentNode)
        {
            WebPanel currentObject;
            KBModel model = (BaseElement as PatternInstanceElement).Instance.Model;
            List<GarroTixInstance> ESs = GarroTixCache.AllInstances(model);
            Module baseModule = currentNode.GetBaseModule() as Module;
            // This section is left open on return; Exec closes it.
            CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);
            foreach (GarroTixInstance es in ESs)
            {
                // The module filter applies to the whole instance, so all of an outside instance's
                // transactions are skipped.
                if (InsideModule((Module)es.Module, baseModule))
                {
                    foreach (TransactionElement transaction in es.Transactions)
                    {
                        foreach (WorkWithElement workWithElement in transaction.WorkWiths)
                        {
                            bool includeInMenu = workWithElement.IncludeInMenu;
                            if (includeInMenu)
                            {
                                // The panel is looked up by the work-with name inside the
                                // instance's own module; when no such panel exists, the result is
                                // null and the entry is skipped.
                                currentObject = WorkWithToWebPanel(model, (Module)es.Module, (string)workWithElement.Name);
                                if (currentObject != null)
                                {
                                    if (!_allObjects.Contains(currentObject))
                                    {
                                        AddObjectToMenu(model, currentNode, currentObject);
                                        continue;
                                    }
                                    else
                                        continue;
                                }
                                else
                                    continue;
                            }
                            else
                                continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes each scanned entry whose IncludeInMenu check fails, then prints either the
        /// removed count or a none-removed line.
        /// </summary>
        private void RemoveScanObjects()
        {
            _currentObjectRemoved = 0;

            foreach (WebObjectElement scanObject in _ScanObjects)
            {
                if (!scanObject.IncludeInMenu())
                {
                    MenuLevel parentMenu = scanObject.Parent as MenuLevel;
                    CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, scanObject.GxobjectName));
                    _currentObjectRemoved++;
                    // The entry is removed from its own parent, which can be a submenu below the
                    // scanned level.
                    parentMenu.RemoveWebObject(scanObject);
                }
            }
            if (_currentObjectRemoved != 0)
            {
                CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
            }
            else
            {
                CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
            }
        }

        private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
        {
            return WebPanel.Get(model, new QualifiedName(module, objectName));
        }

        /// <summary>
        /// Resolves the panel by qualified name and does nothing when no panel matches.
        /// </summary>
        private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
        {
            WebPanel webPanel = WebPanel.Get(model, new QualifiedName(module, objectName));
            if (webPanel != null) AddObjectToMenu(model, menuLevel, webPanel);
        }

        private void AddWebPanelMessage(WebPanel webPanel)
        {
            CommonServices.Output.AddLine(
                string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
        }

        /// <summary>
        /// Places a panel under the level, descending into (or creating) one submenu per module
        /// between the base module and the panel's module.
        /// </summary>
        private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
        {
            // Panels in the root module have no module path, so they go directly on the level.
            if ((webPanel.Module as Module).IsRoot)
            {
                AddWebPanelMessage(webPanel);
                level.AddWebObjectByScan(webPanel);
                _currentObjectAdded++;
                return;
            }

            // The path is measured against the scanned level's base module.
            Stack<Module> moduleStack = GetModulePath(webPanel.Module as Module, level.GetBaseModule() as Module);
            MenuLevel currentSubMenu = level;

            // The stack from GetModulePath enumerates last-pushed first, so this walks from the
            // outermost module below the level's base module down to the panel's own module. For
            // example, with base B and a panel in B.X.Y, Y is pushed then X, and the loop visits
            // X, then Y.
            foreach (Module module in moduleStack)
            {
                SubMenuElement subMenuElement = null;

                // SubMenus() may return null, in which case a submenu is created for this module.
                if (currentSubMenu.SubMenus() != null)
                    subMenuElement = currentSubMenu.SubMenus().Find(subMenu => subMenu.Code == module.Name);

                if (subMenuElement != null)
                {
                    currentSubMenu = subMenuElement;
                    continue;
                }

                // A submenu code that exists elsewhere in the instance but not under the current
                // submenu stops the placement, and the panel is not added.
                if (_allSubMenuCodes.Contains(module.Name))
                    return;

                currentSubMenu = AddSubMenuToMenu(currentSubMenu, module.Name);
            }

            // Guards against AddSubMenuByScan returning null.
            if (currentSubMenu != null)
            {
                AddWebPanelMessage(webPanel);
                currentSubMenu.AddWebObjectByScan(webPanel);
                _currentObjectAdded++;
            }
        }

        private void AddSubMenuMessage(string subMenu)
        {
            CommonServices.Output.AddLine(
                string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
        }

        /// <summary>
        /// Creates a submenu coded with the module name, logs it and counts it toward the submenu
        /// total.
        /// </summary>
        private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
        {
            AddSubMenuMessage(p);
            _currentSubMenuAdded++;
            return level.AddSubMenuByScan(p);
        }

        /// <summary>
        /// Returns the modules from the panel's module up to but excluding the base module, with
        /// the outermost module on top. Root and base modules yield an empty stack that is not
        /// cached. The cached stack instance is shared and callers only enumerate it, so it is
        /// never emptied.
        /// </summary>
        private Stack<Module> GetModulePath(Module module, Module baseModule)
        {
            Stack<Module> stack = new Stack<Module>();

            if (module.IsRoot) return stack;
            if (baseModule == module) return stack;

            if (_moduleCache.ContainsKey(module.Guid))
                return _moduleCache[module.Guid];

            stack.Push(module);

            GetModulePath(module.Module, baseModule, stack);

            // Keying by module alone holds because every caller in this run passes the same base
            // module, and Exec clears the cache on each run.
            _moduleCache.Add(module.Guid, stack);

            return stack;
        }

        /// <summary>
        /// Pushes ancestors until it reaches the root or the base module. If the base module is not
        /// an ancestor, the path runs up to just below the root.
        /// </summary>
        private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
        {
            if (module.IsRoot) return;
            if (module == baseModule) return;

            stack.Push(module);

            GetModulePath(module.Module, baseModule, stack);
        }

        /// <summary>
        /// Climbs parent modules until it meets the base module by Guid or reaches the root. For
        /// example, with base B and module B.X.Y, it checks Y, then X, then B and returns true.
        /// When the base is the root module, every module is inside.
        /// </summary>
        private bool InsideModule(Module module, Module baseModule)
        {
            if (module.Guid == baseModule.Guid)
                return true;

            // A module with a cached path counts as inside. The cache is filled by GetModulePath
            // during this run, starting from the scanned level's base module.
            if (_moduleCache.ContainsKey(module.Guid))
                return true;


            // Reaching the root without meeting the base module means the module lies outside it.
            if (module.IsRoot)
                return false;

            return InsideModule(module.Module, baseModule);

        }

        /// <summary>
        /// The caption shown for the command.
        /// </summary>
        public override string Text
        {
            get { return Messages.FendaVioScanMenuCaption; }
        }

        /// <summary>
        /// A bitmap is built from the prompt icon on each read.
        /// </summary>
        public override Image Image
        {
            get { return Icons.Prompt.ToBitmap(); }
        }
    }
}
