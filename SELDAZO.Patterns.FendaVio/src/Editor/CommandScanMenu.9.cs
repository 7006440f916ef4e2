/*
 * Rebuilds a menu level's automatically scanned entries: web panels that no longer ask to be in
 * the menu are removed, then web panels that do ask are added from two sources, with one submenu
 * per module between each panel's module and the pattern instance's module. Exec resets the shared
 * counters and the module-path cache, loads the instance and its known objects and submenu codes,
 * and runs removal, the pattern-instance scan and the form-designer scan in that order before
 * saving the instance. AddObjectToMenu, GetModulePath and InsideModule share the per-run module
 * cache and the counters that feed the closing summary lines.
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
    partial class CommandScanMenu : PatternEditorCommand
    {
        /// <summary>
        /// Entry point of the command; the order matters because the counters and _moduleCache are
        /// shared fields read by later steps and by the summary.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
        {
            CommonServices.Output.Clear();
            // Counters are reset on every run so the summary reflects only this scan.
            _currentObjectAdded = 0;
            _currentObjectRemoved = 0;
            _currentSubMenuAdded = 0;
            // A fresh cache per run keeps module paths from a previous run or a previous instance
            // from leaking into GetModulePath and InsideModule.
            _moduleCache = new Dictionary<Guid, Stack<Module>>();
            // The instance is loaded once and mutated in memory; nothing is persisted until SaveTo
            // near the end.
            FendaVioInstance currentInstance = (FendaVioInstance)FendaVioInstance.FastLoad(((PatternInstanceElement)this.BaseElement).Instance as PatternInstance);
            _allObjects = currentInstance.GetAllWebObjects();
            _allSubMenuCodes = currentInstance.GetAllSubMenuCodes();
            MenuLevel currentNode = currentInstance.GetElement<MenuLevel>((PatternInstanceElement)this.BaseElement);
            // Only entries already present in this menu level's scan list are candidates for
            // removal.
            _ScanObjects = currentNode.GetScanObjects();
            CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);

            CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
            // Removal runs before the additions, so a panel that is removed here and is still in
            // _allObjects is not added back by the scans below.
            RemoveScanObjects();
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

            // The entity-services section is started inside AddGarroTixObjects and
            // closed in Exec after the count is captured.
            AddGarroTixObjects(currentNode);
            // The shared add counter is captured and zeroed so the form-designer count below
            // starts from zero, for example 3 pattern panels then 2 designer panels report 3 and 2
            // rather than 3 and 5.
            int esObjectsAdded = _currentObjectAdded;
            _currentObjectAdded = 0;
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

            CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
            AddWebPanelDesignerObjects(currentNode);
            int pelretecObjectsAdded = _currentObjectAdded;
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

            // Writes all removals, new submenus and new entries back to the pattern instance in
            // one step.
            currentInstance.SaveTo(((PatternInstanceElement)this.BaseElement).Instance as PatternInstance);

            // The summary lines come after the save and use the counts gathered above;
            // _currentSubMenuAdded includes submenus created by both scans.
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, esObjectsAdded));
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, pelretecObjectsAdded));
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
        }

        /// <summary>
        /// Scans every web panel produced by the form designer generator and adds those whose form
        /// root is flagged for the menu.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void AddWebPanelDesignerObjects(MenuLevel currentNode)
        {
            Module baseModule = currentNode.GetBaseModule();
            // Progress throttle: a progress line is written once ten panels have been examined
            // since the last progress line or the last added panel.
            int authorizedObjectCant = 10;
            int currentObjectCant = 0;
            KBModel model = ((PatternInstanceElement)this.BaseElement).Instance.Model;
            foreach (KBObject webPanelAsKBObject in FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, model))
            {
                WebPanel webPanel = (WebPanel)webPanelAsKBObject;
                try
                {
                    // The counter is bumped before the filters, so skipped panels also count
                    // toward the next progress line.
                    currentObjectCant = currentObjectCant + 1;
                    if (currentObjectCant == authorizedObjectCant)
                    {
                        currentObjectCant = 0;
                        CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
                    }
                    // Panels outside the base module of this menu level, or with no module, are
                    // skipped.
                    if (!InsideModule(webPanel.Module, baseModule))
                        continue;
                    // Panels already in the menu anywhere in the instance are not added twice.
                    if (_allObjects.Contains(webPanel))
                        continue;
                    FormDesignerPart formDesignerPart = webPanel.Parts.Get<FormDesignerPart>();
                    if (formDesignerPart == null)
                        continue;
                    BaseDesignerRootNode profileRootElement = formDesignerPart.RootElement;
                    if (!(profileRootElement is WebFormNode))
                        continue;
                    // Adding a panel restarts the progress count, since the add itself writes an
                    // output line.
                    if (((WebFormNode)(profileRootElement)).IncludeInMenu)
                    {
                        currentObjectCant = 0;
                        AddObjectToMenu(model, currentNode, webPanel);
                    }
                }
                catch (Exception e)
                {
                    // A failure on one panel is logged with its name and the exception, and the
                    // loop moves on to the next panel.
                    CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
                    ((IOutputTargetPlus)CommonServices.Output).AddErrorLine(e);
                }
            }
        }

        /// <summary>
        /// Adds the menu-flagged work-with panels of every cached pattern instance whose module
        /// lies inside this menu level's module; the output section opened here is closed by Exec.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void AddGarroTixObjects(MenuLevel currentNode)
        {
            KBModel model = ((PatternInstanceElement)this.BaseElement).Instance.Model;
            List<GarroTixInstance> allPatternInstances = GarroTixCache.AllInstances(model);
            Module currentNodeModule = currentNode.GetBaseModule();
            CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);
            foreach (GarroTixInstance ESInstance in allPatternInstances)
            {
                // Instances outside the base module are skipped as a whole, transactions included.
                if (InsideModule(ESInstance.Module, currentNodeModule))
                {
                    foreach (TransactionElement transaction in ESInstance.Transactions)
                    {
                        foreach (WorkWithElement workwith in transaction.WorkWiths)
                        {
                            // Each work-with entry is resolved by name inside the instance's
                            // module, not the menu's module.
                            if (workwith.IncludeInMenu)
                            {
                                WebPanel webpanel = WorkWithToWebPanel(model, ESInstance.Module, workwith.Name);
                                // A name that does not resolve to a web panel, or a panel already
                                // in the menu, is silently skipped.
                                if ((webpanel != null) && (!_allObjects.Contains(webpanel)))
                                {
                                    AddObjectToMenu(model, currentNode, webpanel);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes from their parent level every scanned entry whose IncludeInMenu() is now false,
        /// and reports how many went.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void RemoveScanObjects()
        {
            _currentObjectRemoved = 0;

            foreach (var wpPointer in _ScanObjects)
            {
                if (wpPointer.IncludeInMenu() == false)
                {
                    CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, wpPointer.GxobjectName));
                    _currentObjectRemoved++;

                    // Each entry is removed from its own parent level, which may be a nested
                    // submenu rather than the level the command runs on.
                    MenuLevel currentLevel = wpPointer.Parent as MenuLevel;
                    currentLevel.RemoveWebObject(wpPointer);

                }
            }


            // The count chooses between the nothing-removed message and the N-removed message.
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
        /// Resolves a web panel by module and name; a null result means no such panel, and callers
        /// check for it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
        {
            return WebPanel.Get(model, new QualifiedName(module, objectName));
        }

        /// <summary>
        /// Name-based overload: resolves the panel and delegates, doing nothing when the name does
        /// not resolve.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
        {
            WebPanel webPanel = WebPanel.Get(model, new QualifiedName(module, objectName));
            if (webPanel != null)
            {
                AddObjectToMenu(model, menuLevel, webPanel);
            }
        }

        /// <summary>
        /// Writes the progress line for one added panel.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void AddWebPanelMessage(WebPanel webPanel)
        {
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
        }

        /// <summary>
        /// The submenu information is in the transaction menu, so WebPanel is a child element of the Transaction and can be "exported" into the main menu, but the hierarchy is lost.
        /// This search all the modules between the module of WebPanel and the module of the Root Menu (DenormModules) and replicate the structure of folder in the Transaction Menu
        /// </summary>
        /// <param name="webPanel"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
        {

            // Panels in the root module need no submenu path and go straight into the given level.
            if (webPanel.Module.IsRoot)
            {
                AddWebPanelMessage(webPanel);
                level.AddWebObjectByScan(webPanel);
                _currentObjectAdded = _currentObjectAdded + 1;
                return;
            }
            // The path runs from the module just below the instance's module down to the panel's
            // module, outermost first.
            Stack<Module> stack = GetModulePath(webPanel.Module, ((PatternInstanceElement)this.BaseElement).Instance.Module);
            MenuLevel currentParent = level;
            // Example: panel in A.B.C with instance module A gives path B then C, so the panel
            // ends up in submenu B, then its submenu C.
            foreach (Module module in stack)
            {
                MenuLevel subMenu = null;


                if ((currentParent.SubMenus() != null))
                {


                    // An existing submenu is matched when its Code equals the module name.
                    subMenu = currentParent.SubMenus().Find((SubMenuElement subMenuElement) => { return object.Equals(((SubMenuElement)(subMenuElement)).Code, ((Module)(module)).Name); });
                }


                if (subMenu != null)
                {
                    currentParent = subMenu;
                }
                else
                {
                    // If the module name is already used as a submenu code elsewhere in the
                    // instance, the panel is not added at all; this set is read once in Exec, so
                    // submenus created during this run are not in it.
                    if (_allSubMenuCodes.Contains(module.Name))
                        return;
                    currentParent = AddSubMenuToMenu(currentParent, module.Name);

                }

            }

            // After the loop this is the deepest submenu of the path, or the original level when
            // the path is empty.
            if (currentParent != null)
            {
                AddWebPanelMessage(webPanel);
                currentParent.AddWebObjectByScan(webPanel);
                _currentObjectAdded = _currentObjectAdded + 1;
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void AddSubMenuMessage(string subMenu)
        {
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
        }

        /// <summary>
        /// Creates a submenu under the given level and counts it for the summary.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
        {
            AddSubMenuMessage(p);
            _currentSubMenuAdded++;
            return ((MenuLevel)(level)).AddSubMenuByScan(p);
        }

        /// <summary>
        /// From the module up to the base module, put in stack every module, with the current module at the bottom and the outermost module at the top
        /// </summary>
        /// <param name="module">Current module</param>
        /// <param name="baseModule">Base Module (root node)</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        Stack<Module> GetModulePath(Module module, Module baseModule)
        {
            // A new, empty stack is returned for a root module or for the base module itself,
            // giving an empty path.
            Stack<Module> stack = new Stack<Module>();
            if (module.IsRoot)
            {
                return stack;
            }
            else if (baseModule == module)
            {
                return stack;
            }
            else
            if (_moduleCache.ContainsKey(module.Guid))
            {
                // Cached paths are returned as the same stack instance; enumerating a Stack does
                // not pop it, so reuse leaves it intact.
                return _moduleCache[module.Guid];
            }
            stack.Push(module);
            GetModulePath(module.Module, baseModule, stack);
            // The cache key is the starting module only, and every call shown here passes the
            // instance's module as the base.
            _moduleCache.Add(module.Guid, stack);
            return stack;
        }

        /// <summary>
        /// Pushes each module while walking parent links upward, so the outermost module ends on
        /// top; if the base is never met the walk stops at the root.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
        {
            // Stops without pushing at the root or at the base module.
            if (!module.IsRoot && (module != baseModule))
            {
                stack.Push(module);
                GetModulePath(module.Module, baseModule, stack);
            }
        }

        /// <summary>
        /// Tells whether a module is the base module or one of its descendants by walking parent
        /// links upward.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool InsideModule(Module module, Module baseModule)
        {
            if (module == null)
                return false;
            // Modules are compared by Guid here.
            if (module.Guid == baseModule.Guid)
            {
                return true;
            }
            else
            if (_moduleCache.ContainsKey(module.Guid))
            {
                // Any module already in the path cache counts as inside, so the walk can end
                // early.
                return true;
            }
            else
            if (module.IsRoot)
            {
                // Reaching the root without meeting the base module means the module is outside.
                return false;
            }
            return InsideModule(module.Module, baseModule);
        }

        /// <summary>
        /// Caption shown for this command.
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
        /// Icon shown for this command, built from the Prompt icon.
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
