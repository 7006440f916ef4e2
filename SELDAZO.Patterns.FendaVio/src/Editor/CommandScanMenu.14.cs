/*
 * Scans the knowledge base and brings one menu level of a pattern instance in line with it. It
 * first drops scanned entries whose IncludeInMenu() now returns false. It then adds web panels
 * from two sources: work-with elements of GarroTix instances and web panels built with the web
 * panel designer. Each panel added gets a chain of submenus that mirrors its module path below the
 * instance's module. The run shares counters, cached object lists and a module-path cache across
 * its helpers, saves the instance once at the end and writes a per-phase summary to the output
 * window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    internal partial class CommandScanMenu : PatternEditorCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Exec(CommandData cmdData)
        {
            CommonServices.Output.Clear();

            // The counters are fields rather than locals because AddObjectToMenu and
            // AddSubMenuToMenu increment them from deep inside both scan phases.
            _currentObjectAdded = 0;
            _currentObjectRemoved = 0;
            _currentSubMenuAdded = 0;
            // A fresh cache per run means module paths computed in an earlier execution are never
            // reused.
            _moduleCache = new Dictionary<Guid, Stack<Module>>();

            FendaVioInstance menuInstance = (FendaVioInstance)FendaVioInstance.FastLoad(BaseElement.Instance as PatternInstance);

            // Both lists are read once here, before any change, and are then used as membership
            // tests during the scan.
            _allObjects = menuInstance.GetAllWebObjects();
            _allSubMenuCodes = menuInstance.GetAllSubMenuCodes();

            MenuLevel currentNode = menuInstance.GetElement<MenuLevel>(BaseElement);
            // Only these previously scanned entries are candidates for removal; the removal phase
            // looks at nothing else.
            _ScanObjects = currentNode.GetScanObjects();

            // Escaneo
            CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);

            CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
            // Removal runs before both add phases, so an entry that is no longer flagged is gone
            // before any new panels are placed.
            RemoveScanObjects();
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

            // Its output section is opened inside AddGarroTixObjects and closed here.
            AddGarroTixObjects(currentNode);
            int esObjectsAdded = _currentObjectAdded;
            // The added counter is shared by both phases, so it is captured and reset here to
            // report GarroTix and designer additions separately.
            _currentObjectAdded = 0;
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

            CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
            AddWebPanelDesignerObjects(currentNode);
            int pelretecObjectsAdded = _currentObjectAdded;
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

            // Every removal and addition so far has only changed the loaded instance in memory;
            // this single save writes them all back.
            menuInstance.SaveTo(BaseElement.Instance as PatternInstance);

            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, esObjectsAdded));
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, pelretecObjectsAdded));
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));

            CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
        }

        // Procesa los Web Forms
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddWebPanelDesignerObjects(MenuLevel currentNode)
        {
            Module Module = currentNode.GetBaseModule();
            // The processed counter drives a progress line: it rises per web panel examined and
            // resets on each addition. For example, 25 panels with none added print the progress
            // message at the 10th and 20th.
            int MaxProcess = 10;
            int processed = 0;

            // The enumerator is walked by hand, with a finally block that disposes of it, which
            // gives the same cleanup a foreach would.
            IEnumerator<KBObject> enumerator = FormDesignerPart.GetObjects(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, BaseElement.Instance.Model).GetEnumerator();

            try
            {
                while (enumerator.MoveNext())
                {
                    Jalnora.Genexus.Common.Objects.WebPanel webPanel = (Jalnora.Genexus.Common.Objects.WebPanel)enumerator.Current;

                    try
                    {
                        processed++;

                        if (processed == MaxProcess)
                        {
                            processed = 0;
                            CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
                        }

                        // Panels outside the menu's base module subtree, and panels already in the
                        // menu, are skipped before their designer part is loaded.
                        if (!InsideModule(webPanel.Module, Module))
                        {
                            continue;
                        }

                        if (_allObjects.Contains(webPanel))
                        {
                            continue;
                        }

                        FormDesignerPart part = (FormDesignerPart)webPanel.Parts.Get<FormDesignerPart>();

                        if (part == null)
                        {
                            continue;
                        }

                        BaseDesignerRootNode root = (BaseDesignerRootNode)part.RootElement;

                        // A panel is added only if its designer root is a WebFormNode with
                        // IncludeInMenu set.
                        if (!(root is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode))
                        {
                            continue;
                        }

                        if (!((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode)root).IncludeInMenu)
                        {
                            continue;
                        }

                        // Resetting here means the progress message counts only panels examined
                        // since the last addition.
                        processed = 0;
                        AddObjectToMenu(BaseElement.Instance.Model, currentNode, webPanel);
                    }
                    catch (Exception ex)
                    {
                        // A failure on one panel is logged with its name and the full exception,
                        // and the loop then moves to the next panel.
                        CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
                        ((IOutputTargetPlus)CommonServices.Output).AddErrorLine(ex);
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                    enumerator.Dispose();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddGarroTixObjects(MenuLevel currentNode)
        {
            // Only instances whose module lies inside the base module are used. Within each, only
            // work-with elements flagged IncludeInMenu are considered.
            List<GarmeLin.GarroTix.GarroTixInstance> ESInstances = GarmeLin.GarroTix.GarroTixCache.AllInstances(BaseElement.Instance.Model);
            Module Module = currentNode.GetBaseModule();

            CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);

            foreach (var item in ESInstances)
            {
                if (InsideModule(item.Module, Module))
                {
                    foreach (GarmeLin.GarroTix.TransactionElement transaction in item.Transactions)
                    {
                        foreach (GarmeLin.GarroTix.WorkWithElement workWith in transaction.WorkWiths)
                        {
                            if (!workWith.IncludeInMenu)
                            {
                                continue;
                            }

                            // The web panel is looked up by the work-with name in the instance's
                            // own module. If no such panel exists, the result is null and the
                            // element is skipped.
                            Jalnora.Genexus.Common.Objects.WebPanel webPanel = WorkWithToWebPanel(BaseElement.Instance.Model, item.Module, workWith.Name);

                            if (webPanel == null)
                            {
                                continue;
                            }

                            if (_allObjects.Contains(webPanel))
                            {
                                continue;
                            }

                            AddObjectToMenu(BaseElement.Instance.Model, currentNode, webPanel);
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveScanObjects()
        {
            // The count is reset here so the messages below report this phase only.
            _currentObjectRemoved = 0;

            foreach (WebObjectElement item in _ScanObjects)
            {
                if (item.IncludeInMenu())
                {
                    continue;
                }

                MenuLevel menuLevel = item.Parent as MenuLevel;

                CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, item.GxobjectName));
                _currentObjectRemoved++;
                // The entry is removed through its own parent level, since scanned entries can sit
                // in nested submenus.
                menuLevel.RemoveWebObject(item);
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Jalnora.Genexus.Common.Objects.WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
        {
            // The lookup may return null, and callers check for this.
            Jalnora.Genexus.Common.Objects.WebPanel wp = (Jalnora.Genexus.Common.Objects.WebPanel)Jalnora.Genexus.Common.Objects.WebPanel.Get(model, new QualifiedName(module, objectName));
            return wp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
        {
            // This overload resolves a panel by module and name, does nothing if the panel is not
            // found, and otherwise places it through the web panel overload.
            Jalnora.Genexus.Common.Objects.WebPanel webPanel = (Jalnora.Genexus.Common.Objects.WebPanel)Jalnora.Genexus.Common.Objects.WebPanel.Get(model, new QualifiedName(module, objectName));

            if (webPanel == null)
            {
                return;
            }

            AddObjectToMenu(model, menuLevel, webPanel);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddWebPanelMessage(Jalnora.Genexus.Common.Objects.WebPanel webPanel)
        {
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddObjectToMenu(KBModel model, MenuLevel level, Jalnora.Genexus.Common.Objects.WebPanel webPanel)
        {
            // Panels in the root module need no submenu chain, so they go straight into the given
            // level.
            if (webPanel.Module.IsRoot)
            {
                AddWebPanelMessage(webPanel);
                level.AddWebObjectByScan(webPanel);
                _currentObjectAdded++;
                return;
            }

            // The path runs from the module just below the instance's module down to the panel's
            // own module. Stack enumeration starts from the last module pushed, which is the
            // outermost one. For example, with base B and panel module B/Sales/Orders, the loop
            // visits Sales, then Orders.
            Stack<Module> path = GetModulePath(webPanel.Module, BaseElement.Instance.Module);
            MenuLevel currentNode = level;

            foreach (var module in path)
            {
                SubMenuElement choice = null;

                if (currentNode.SubMenus() != null)
                {
                    // An existing submenu whose Code equals the module name is reused instead of
                    // being created again.
                    choice = currentNode.SubMenus().Find(delegate (SubMenuElement subMenuElement)
                    {
                        return subMenuElement.Code == module.Name;
                    });
                }

                if (choice != null)
                {
                    currentNode = choice;
                    continue;
                }

                // If that code already exists elsewhere in the menu, the panel is not added at
                // all. This avoids a second submenu with the same code.
                if (_allSubMenuCodes.Contains(module.Name))
                {
                    return;
                }

                currentNode = AddSubMenuToMenu(currentNode, module.Name);
            }

            // The null check guards the placement step in case a submenu could not be provided.
            if (currentNode == null)
            {
                return;
            }

            AddWebPanelMessage(webPanel);
            currentNode.AddWebObjectByScan(webPanel);
            _currentObjectAdded++;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddSubMenuMessage(string subMenu)
        {
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
        {
            AddSubMenuMessage(p);

            _currentSubMenuAdded++;
            // The new submenu is returned so the caller can keep descending into it.
            return level.AddSubMenuByScan(p);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Stack<Module> GetModulePath(Module module, Module baseModule)
        {
            Stack<Module> stack = new Stack<Module>();

            // Root modules and the base module itself produce an empty path, so the panel goes
            // directly into the starting level.
            if (module.IsRoot)
            {
                return stack;
            }

            if (baseModule == module)
            {
                return stack;
            }

            // cache
            if (_moduleCache.ContainsKey(module.Guid))
            {
                // The cached stack object itself is returned. Callers only enumerate it, which
                // leaves its contents unchanged.
                return _moduleCache[module.Guid];
            }

            // The panel's own module is pushed first, and the recursion then pushes ancestors
            // until it reaches the base or the root.
            stack.Push(module);
            GetModulePath(module.Module, baseModule, stack);
            _moduleCache.Add(module.Guid, stack);

            return stack;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
        {
            // Recursion stops at the root or the base module, and the base module itself is never
            // pushed onto the path.
            if (module.IsRoot || module == baseModule)
            {
                return;
            }

            stack.Push(module);
            GetModulePath(module.Module, baseModule, stack);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool InsideModule(Module module, Module baseModule)
        {
            // A panel with no module is treated as outside the base module.
            if (module == null)
            {
                return false;
            }

            if (module.Guid == baseModule.Guid)
            {
                return true;
            }

            // A module whose path is already cached counts as inside without walking its
            // ancestors.
            if (_moduleCache.ContainsKey(module.Guid))
            {
                return true;
            }

            // Reaching the root without meeting the base module means the module lies outside the
            // subtree.
            if (module.IsRoot)
            {
                return false;
            }

            // Otherwise the check walks up one level to the parent module and repeats.
            return InsideModule(module.Module, baseModule);
        }

        /// <summary>
        /// The caption shown for this command comes from the message resources.
        /// </summary>
        public override string Text
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Messages.FendaVioScanMenuCaption; }
        }

        public override Image Image
        {
            // A new bitmap is created from the prompt icon on every read.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Icons.Prompt.ToBitmap(); }
        }
    }
}
