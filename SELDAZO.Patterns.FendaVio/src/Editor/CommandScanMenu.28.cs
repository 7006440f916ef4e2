/*
 * Scans the model for web panels that belong in a menu and brings the menu tree in line with them.
 * Exec resets the per-run counters and caches, loads the pattern instance and snapshots its
 * existing web objects and submenu codes. It then drops entries whose objects no longer want to be
 * in the menu, adds work-with panels from GarroTix instances, and adds panels built by the web
 * panel designer generator. Both add paths end in AddObjectToMenu, which uses GetModulePath to
 * turn a panel's module chain into nested submenus. InsideModule and GetModulePath share
 * _moduleCache, which lasts for one Exec call.
 */
namespace SELDAZO.Patterns.FendaVio.Editor
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;

    using Artech.Architecture.Common.Collections;
    using Artech.Architecture.Common.Objects;
    using Artech.Genexus.Common.Objects;
    using Artech.Packages.Patterns.Custom;
    using Artech.Packages.Patterns.Objects;
    using Artech.Architecture.Common.Descriptors;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen;

    using LanviRa.Resources;
    using LanviRa.Utils;
    using GarmeLin.GarroTix;
    using Artech.Common.Framework.Commands;
    using Artech.Architecture.Common.Properties;

    internal partial class CommandScanMenu : PatternEditorCommand
    {
        // Panels added to the menu during the current run.
        private HashSet<Guid> _scanAddedPanels = new HashSet<Guid>();
        /// <summary>
        /// Runs one scan. All menu changes are made on the in-memory menuInstance and persist only
        /// through SaveTo, after both the removal and the addition passes have finished.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Exec(CommandData cmdData)
        {
            Jalnora.Architecture.Common.Services.CommonServices.Output.Clear();
            this._currentObjectAdded = 0;
            _currentObjectRemoved = 0;
            this._currentSubMenuAdded = 0;

            // The cache is rebuilt on every run because InsideModule accepts any cached module
            // without walking its parents, so entries left from an earlier run could let modules
            // outside the current base through.
            this._moduleCache = new Dictionary<Guid, Stack<Module>>();
            this._scanAddedPanels = new HashSet<Guid>();

            FendaVioInstance menuInstance = FendaVioInstance.FastLoad(this.BaseElement.Instance as PatternInstance);
            // Both snapshots are taken before anything is added, so panels and submenu codes
            // created later in this run are not in them.
            this._allObjects = menuInstance.GetAllWebObjects();
            this._allSubMenuCodes = menuInstance.GetAllSubMenuCodes();
            MenuLevel rootLevel = menuInstance.GetElement<MenuLevel>(this.BaseElement);
            this._ScanObjects = rootLevel.GetScanObjects();

            Jalnora.Architecture.Common.Services.CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);

            Jalnora.Architecture.Common.Services.CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
            this.RemoveScanObjects();
            Jalnora.Architecture.Common.Services.CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

            // AddGarroTixObjects opens the EsInstances output section itself, and the EndSection
            // call below closes it, so the two must stay paired.
            this.AddGarroTixObjects(rootLevel);
            // The added counter is shared by both add passes, so it is read and zeroed here. For
            // example, 3 GarroTix adds followed by 2 designer adds report esAdded = 3 and
            // pelretecAdded = 2.
            int esAdded = this._currentObjectAdded;
            this._currentObjectAdded = 0;
            Jalnora.Architecture.Common.Services.CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

            Jalnora.Architecture.Common.Services.CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
            this.AddWebPanelDesignerObjects(rootLevel);
            int pelretecAdded = this._currentObjectAdded;
            Jalnora.Architecture.Common.Services.CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

            menuInstance.SaveTo(this.BaseElement.Instance as PatternInstance);

            Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, this._currentObjectRemoved));
            Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, esAdded));
            Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, pelretecAdded));
            Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, this._currentSubMenuAdded));
            Jalnora.Architecture.Common.Services.CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
        }

        /// <summary>
        /// Walks every web panel produced by the designer generator in the model and adds the ones
        /// whose form root is a WebFormNode flagged IncludeInMenu and which lie under the level's
        /// base module.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddWebPanelDesignerObjects(MenuLevel currentNode)
        {
            BaseDesignerRootNode root = null;
            int moduleSearched = 0;
            // Progress is logged after every 10 panels examined since the last add. With 25 panels
            // and no adds, the message appears after the 10th and the 20th.
            int moduleCount = 10;
            FormDesignerPart formDesignerPart = null;
            Module originalModule = currentNode.GetBaseModule() as Module;

            foreach (WebPanel webpanel in FormDesignerPart.GetObjects(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, this.BaseElement.Instance.Model))
            {
                try
                {
                    moduleSearched++;
                    if (moduleSearched == moduleCount)
                    {
                        Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
                        moduleSearched = 0;
                    }

                    // The panel is skipped if it lies outside the base module, is already in the
                    // menu snapshot, or was already added during this run.
                    if (!InsideModule(webpanel.Module as Module, originalModule) || _allObjects.Contains(webpanel) || this._scanAddedPanels.Contains(webpanel.Guid))
                    {
                        continue;
                    }

                    if ((formDesignerPart = webpanel.Parts.Get<FormDesignerPart>()) != null)
                    {
                        root = (BaseDesignerRootNode)formDesignerPart.RootElement;
                        if (root is WebFormNode && ((WebFormNode)root).IncludeInMenu)
                        {
                            // An add restarts the progress count, so the message only appears
                            // after a stretch of 10 panels with no add.
                            moduleSearched = 0;
                            this.AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, webpanel);
                        }
                    }
                }
                catch (Exception ex)
                {

                    // A failure on one panel is logged with the panel's name and the exception,
                    // and the loop goes on with the next panel.
                    Jalnora.Architecture.Common.Services.CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webpanel.Name));
                    ((Jalnora.Architecture.Common.Services.IOutputTargetPlus)Jalnora.Architecture.Common.Services.CommonServices.Output).AddErrorLine(ex);
                }
            }

        }

        /// <summary>
        /// Adds the work-with web panels of each GarroTix instance under the level's base module,
        /// but only for work-withs flagged IncludeInMenu and only when a panel with the work-with's
        /// name exists in the instance's module.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddGarroTixObjects(MenuLevel currentNode)
        {
            List<GarroTixInstance> esInstances = GarroTixCache.AllInstances(this.BaseElement.Instance.Model);
            Jalnora.Architecture.Common.Services.CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);

            Module rootModule = currentNode.GetBaseModule() as Module;

            foreach (GarroTixInstance esInstance in esInstances)
            {
                if (!InsideModule(esInstance.Module, rootModule))
                    continue;

                foreach (TransactionElement transaction in esInstance.Transactions)
                {
                    foreach (WorkWithElement workWith in transaction.WorkWiths)
                    {
                        if (!workWith.IncludeInMenu)
                            continue;

                        // The panel is looked up by the work-with's name in the instance's own
                        // module, and the result is null when no web panel has that name.
                        WebPanel webPanel = this.WorkWithToWebPanel(this.BaseElement.Instance.Model, esInstance.Module, workWith.Name);
                        if (webPanel != null)
                        {
                            // Panels already present in the menu snapshot are left alone, so a
                            // rescan does not duplicate them.
                            if (this._allObjects.Contains(webPanel))
                                continue;

                            this.AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, webPanel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes every scan-collected entry whose IncludeInMenu() is now false from its parent
        /// menu level, counting and logging each removal. The parent is taken to be a MenuLevel.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RemoveScanObjects()
        {
            this._currentObjectRemoved = 0;

            foreach (WebObjectElement webElement in _ScanObjects)
            {
                if (!webElement.IncludeInMenu())
                {
                    MenuLevel nodeParent = webElement.Parent as MenuLevel;

                    Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, webElement.GxobjectName));

                    this._currentObjectRemoved++;
                    nodeParent.RemoveWebObject(webElement);
                }
            }

            // The summary message depends on the count: a "none removed" message for zero,
            // otherwise a message carrying the number.
            if (this._currentObjectRemoved == 0)
            {
                Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
            }
            else
            {
                Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, this._currentObjectRemoved.ToString()));
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
        {
            // The as cast yields null both when nothing is found and when the object found is not
            // a WebPanel.
            return WebPanel.Get(model, new QualifiedName(module, objectName)) as WebPanel;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
        {
            WebPanel webPanel = null;

            // The break makes this loop run at most once, so it acts as an if: the panel is added
            // only when the lookup finds a WebPanel.
            while ((webPanel = WebPanel.Get(model, new QualifiedName(module, objectName)) as WebPanel) != null)
            {
                this.AddObjectToMenu(model, menuLevel, webPanel);
                break;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddWebPanelMessage(WebPanel webPanel)
        {
            Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
        }

        /// <summary>
        /// Places a panel in the menu. A panel in the root module goes directly into the given
        /// level. Any other panel is nested under submenus named after each module between the
        /// instance's module and the panel's own module, and missing submenus are created.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
        {
            if (!webPanel.Module.IsRoot)
            {
                MenuLevel currentLevel = level;
                // The path is relative to the pattern instance's module. For instance module A and
                // a panel in A.B.C, the stack yields B and then C, so the panel lands under
                // submenu B, then submenu C.
                Stack<Module> pModulePath = GetModulePath(webPanel.Module, this.BaseElement.Instance.Module);

                foreach (Module module in pModulePath)
                {
                    MenuLevel currentLevelTmp = null;

                    if (currentLevel.SubMenus() != null)
                    {
                        Module tempModule = module;
                        // An existing child submenu is reused when its Code equals the module's
                        // name.
                        currentLevelTmp = currentLevel.SubMenus().Find(subMenuElement => subMenuElement.Code == tempModule.Name);
                    }

                    if (currentLevelTmp == null)
                    {
                        // If the module name is already used as a submenu code somewhere else in
                        // the original menu, the panel is not added at all. Submenus created
                        // earlier in this loop stay in place.
                        if (this._allSubMenuCodes.Contains(module.Name))
                        {
                            return;
                        }
                        else
                        {
                            currentLevel = AddSubMenuToMenu(currentLevel, module.Name);
                        }
                    }
                    else
                    {
                        currentLevel = currentLevelTmp;
                    }

                }

                // The panel is added, recorded in _scanAddedPanels and counted only when a level
                // was reached.
                if (currentLevel != null)
                {
                    AddWebPanelMessage(webPanel);
                    currentLevel.AddWebObjectByScan(webPanel);
                    this._scanAddedPanels.Add(webPanel.Guid);

                    this._currentObjectAdded++;
                }
            }
            else
            {
                AddWebPanelMessage(webPanel);
                level.AddWebObjectByScan(webPanel);
                this._scanAddedPanels.Add(webPanel.Guid);

                this._currentObjectAdded++;
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddSubMenuMessage(string subMenu)
        {
            Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
        }

        /// <summary>
        /// Logs and counts the new submenu, then returns the level created by AddSubMenuByScan so
        /// the caller can descend into it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
        {
            AddSubMenuMessage(p);
            _currentSubMenuAdded++;
            return level.AddSubMenuByScan(p);
        }

        /// <summary>
        /// Builds the stack of modules from the given module up to, but excluding, baseModule or
        /// the root. The innermost module is pushed first, so enumeration starts from the outermost
        /// one.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Stack<Module> GetModulePath(Module module, Module baseModule)
        {
            Stack<Module> path = new Stack<Module>();
            if (module.IsRoot)
            {
                // Root and base modules produce an empty path and are never cached.
                return path;
            }
            // Detect if module is equal to base module.
            if (baseModule == module)
            {
                return path;
            }
            // Return cached path if exists.
            if (this._moduleCache.ContainsKey(module.Guid))
            {
                // The cached Stack object itself is returned. Callers only enumerate it, which
                // leaves it intact for reuse.
                return this._moduleCache[module.Guid];
            }

            // Add current modulo to the path.
            path.Push(module);
            // Get path from parent module.
            GetModulePath(module.Module, baseModule, path);
            // Add module path to the cache.
            this._moduleCache.Add(module.Guid, path);

            // Only the starting module's Guid is cached. The intermediate modules pushed by the
            // recursive overload get no entry of their own.
            return path;
        }

        /// <summary>
        /// Recursively pushes each parent until reaching the root or baseModule. If baseModule is
        /// not an ancestor, the walk goes all the way up to just below the root.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
        {
            if (!module.IsRoot && module != baseModule)
            {
                stack.Push(module);
                this.GetModulePath(module.Module, baseModule, stack);
            }
        }

        /// <summary>
        /// Tells whether a module is baseModule or lies under it by comparing Guids while walking
        /// up the parent chain.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool InsideModule(Module module, Module baseModule)
        {
            if (module.Guid == baseModule.Guid)
            {
                return true;
            }
            // A cached module is treated as inside without walking further. Entries are added only
            // for modules of panels that already passed this check earlier in the run.
            if (this._moduleCache.ContainsKey(module.Guid))
            {
                return true;
            }
            if (module.IsRoot)
            {
                return false;
            }
            // For base A and module A.B.C, the check moves C to B to A and returns true at A. For
            // a module in a separate branch, the walk reaches the root and returns false.
            return this.InsideModule(module.Module, baseModule);

        }

        /// <summary>
        /// The menu caption shown for this command, taken from the resource messages.
        /// </summary>
        public override string Text
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return Messages.FendaVioScanMenuCaption;
            }
        }

        /// <summary>
        /// The command's icon, converted from the Prompt icon resource to a bitmap on each read.
        /// </summary>
        public override Image Image
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return Icons.Prompt.ToBitmap();
            }
        }
    }
}
