/*
 * Runs as an editor command that syncs a FendaVio menu instance with the web panels of the model.
 * Exec first removes scanned entries whose IncludeInMenu() now returns false. It then adds web
 * panels from work-with elements of GarroTix instances and from web panels built with the designer
 * generator, each only if its module is inside the root level's base module and the panel is not
 * already in the menu. AddObjectToMenu copies a panel's module chain below the instance module
 * into nested submenus, creating the ones that are missing, and relies on the counters and module
 * path cache that Exec resets on each run. Exec saves the changed instance back and writes totals
 * per category to the output.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix;
using GarmeLin.RaltaVio;

using System.Drawing;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    partial class CommandScanMenu : PatternEditorCommand
    {
        /// <summary>
        /// Runs the whole scan on the selected element, which is cast to PatternInstanceElement;
        /// removal runs before the two add passes, and nothing reaches the pattern instance until
        /// SaveTo runs after all three.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Exec(CommandData cmdData)
        {
            IOutputTarget outputSnap = CommonServices.Output;
            outputSnap.Clear();

            // The counters and the cache are fields shared with the helper methods, so they are
            // reset here; otherwise totals from an earlier run would carry into this run's
            // summary.
            _currentObjectAdded = 0;
            _currentObjectRemoved = 0;
            _currentSubMenuAdded = 0;
            // Fresh on each run because InsideModule accepts any cached module without walking its
            // parents, so stale entries from an earlier run would change which panels count as
            // inside.
            _moduleCache = new Dictionary<Guid, Stack<Module>>();

            PatternInstanceElement element = BaseElement as PatternInstanceElement;
            FendaVioInstance instance = FendaVioInstance.FastLoad(element.Instance) as FendaVioInstance;
            // These sets are read once here; the add passes use them to skip panels already in the
            // menu and submenu codes already in use.
            _allObjects = instance.GetAllWebObjects();
            _allSubMenuCodes = instance.GetAllSubMenuCodes();
            MenuLevel rootLevel = instance.GetElement<MenuLevel>(element);
            // The entries that RemoveScanObjects checks come from the root level.
            _ScanObjects = rootLevel.GetScanObjects();

            outputSnap.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuSection);

            outputSnap.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove);
            RemoveScanObjects();
            outputSnap.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove, true);

            AddGarroTixObjects(rootLevel);
            // Both add passes share one counter, so the GarroTix total is kept and the counter
            // zeroed before the designer pass. For example, 3 work-with panels and 5 designer
            // panels report 3 and 5, not 3 and 8.
            int entityServicesAdded = _currentObjectAdded;
            _currentObjectAdded = 0;
            // This section is opened inside AddGarroTixObjects and is closed here.
            outputSnap.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances, true);

            outputSnap.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects);
            AddWebPanelDesignerObjects(rootLevel);
            int webPanelDesignerAdded = _currentObjectAdded;
            outputSnap.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects, true);

            // All edits were made on the loaded FendaVioInstance and reach the pattern instance
            // element only through this call.
            instance.SaveTo(element.Instance);

            outputSnap.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
            outputSnap.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuESAdded, entityServicesAdded));
            outputSnap.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECAdded, webPanelDesignerAdded));
            outputSnap.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));

            outputSnap.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuSection, true);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddWebPanelDesignerObjects(MenuLevel currentNode)
        {
            // Only panels whose module is this base module or one below it are considered.
            Module baseModule = currentNode.GetBaseModule();
            KBModel model = (BaseElement as PatternInstanceElement).Instance.Model;
            int messageInterval = 10;
            int analyzedCount = 0;
            // The web panels come from those registered in this model against the designer
            // generator GUID constant.
            foreach (WebPanel webPanel in FormDesignerPart.GetObjects(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, model))
            {
                try
                {
                    analyzedCount++;
                    // Prints a progress line after every tenth panel checked since the last
                    // progress line or the last addition; for example, after a panel is added, the
                    // next message comes only once 10 more have been checked.
                    if (analyzedCount == messageInterval)
                    {
                        analyzedCount = 0;
                        CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuAnalizingWP);
                    }
                    if (InsideModule(webPanel.Module, baseModule))
                    {
                        if (!_allObjects.Contains(webPanel))
                        {
                            // A panel is added only if it has a designer form part whose root node
                            // is a WebFormNode marked IncludeInMenu; any other root node type is
                            // skipped.
                            FormDesignerPart bpFormPart = webPanel.Parts.Get<FormDesignerPart>();
                            if (bpFormPart != null)
                            {
                                BaseDesignerRootNode rootNode = bpFormPart.RootElement as BaseDesignerRootNode;
                                if (rootNode is WebFormNode)
                                {
                                    if (((WebFormNode)rootNode).IncludeInMenu)
                                    {
                                        analyzedCount = 0;
                                        AddObjectToMenu(model, currentNode, webPanel);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one web panel is reported with its name and the exception, and
                    // the loop goes on with the next panel.
                    CommonServices.Output.AddErrorLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
                    ((IOutputTargetPlus)CommonServices.Output).AddErrorLine(ex);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddGarroTixObjects(MenuLevel currentNode)
        {
            KBModel model = (BaseElement as PatternInstanceElement).Instance.Model;
            List<GarroTixInstance> instances = GarroTixCache.AllInstances(model);
            Module baseModule = currentNode.GetBaseModule();

            // This section is opened here but closed by Exec after this method returns.
            CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances);

            foreach (GarroTixInstance instance in instances)
            {
                if (InsideModule(instance.Module, baseModule))
                {

                    foreach (TransactionElement trn in instance.Transactions)
                    {
                        foreach (WorkWithElement wwelem in trn.WorkWiths)
                        {
                            if (wwelem.IncludeInMenu)
                            {
                                // The panel is looked up by the work-with name in the GarroTix
                                // instance's own module; a null result is skipped.
                                WebPanel wp = WorkWithToWebPanel(model, instance.Module, wwelem.Name);
                                if (wp != null)
                                {
                                    if (!_allObjects.Contains(wp))
                                    {
                                        AddObjectToMenu(model, currentNode, wp);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RemoveScanObjects()
        {
            _currentObjectRemoved = 0;

            foreach (WebObjectElement webObject in _ScanObjects)
            {
                // Each entry is removed from its own parent, which is cast to MenuLevel.
                if (!webObject.IncludeInMenu())
                {
                    MenuLevel parent = webObject.Parent as MenuLevel;
                    CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuRemovingWP, webObject.GxobjectName));
                    _currentObjectRemoved++;
                    parent.RemoveWebObject(webObject);
                }
            }

            // The summary line depends on whether any entry was removed.
            if (_currentObjectRemoved == 0)
            {
                CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuNoWPRemoved);
            }
            else
            {
                CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
        {
            // Builds the qualified name from the module and the name and returns what WebPanel.Get
            // finds.
            return WebPanel.Get(model, new QualifiedName(module, objectName));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
        {
            // Looks the panel up by module and name and passes it to the WebPanel overload only if
            // it was found.
            WebPanel webPanel = null;

            webPanel = WebPanel.Get(model, new QualifiedName(module, objectName));
            if (webPanel != null)
            {
                AddObjectToMenu(model, menuLevel, webPanel);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddWebPanelMessage(WebPanel webPanel)
        {
            CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingWP, webPanel.Name));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
        {
            // Panels in the root module go straight into the given level; all others are placed
            // under submenus that copy their module path.
            if (!webPanel.Module.IsRoot)
            {
                // The path is taken relative to the pattern instance's module, not the level's
                // base module. Example: for a panel in A.B.C with instance module A, C is pushed
                // first and B ends on top, so the loop visits B, then C.
                Stack<Module> moduleStack = GetModulePath(webPanel.Module, (BaseElement as PatternInstanceElement).Instance.Module);
                MenuLevel currentLevel = level;
                foreach (Module current in moduleStack)
                {
                    MenuLevel tmpLevel = null;
                    string subMenuName = null;

                    if (currentLevel.SubMenus() != null)
                    {
                        // An existing submenu matches when its Code equals the module name.
                        tmpLevel = currentLevel.SubMenus().Find(subMenuElement => subMenuElement.Code == current.Name);
                    }

                    subMenuName = current.Name;

                    if (tmpLevel == null)
                    {
                        // If no submenu at this level has the code but it is among the codes read
                        // at the start of Exec, the panel is dropped and not counted.
                        if (_allSubMenuCodes.Contains(subMenuName))
                            return;

                        currentLevel = AddSubMenuToMenu(currentLevel, subMenuName);
                    }
                    else
                    {
                        currentLevel = tmpLevel;
                    }
                }
                // AddSubMenuByScan's result is cast with as, so a null level ends the addition
                // without adding or counting the panel.
                if (currentLevel != null)
                {
                    AddWebPanelMessage(webPanel);
                    currentLevel.AddWebObjectByScan(webPanel);
                    _currentObjectAdded++;
                }
            }
            else
            {
                AddWebPanelMessage(webPanel);
                level.AddWebObjectByScan(webPanel);
                _currentObjectAdded++;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddSubMenuMessage(string subMenu)
        {
            CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingSubMenu, subMenu));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
        {
            AddSubMenuMessage(p);
            // Each submenu created here is counted in the total that Exec reports.
            _currentSubMenuAdded++;
            return level.AddSubMenuByScan(p) as MenuLevel;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Stack<Module> GetModulePath(Module module, Module baseModule)
        {
            Stack<Module> stack = new Stack<Module>();
            // An empty stack means no submenus are needed, because the module is the root or the
            // base module itself.
            if (module.IsRoot)
                return stack;
            if (baseModule == module)
                return stack;
            // The result is cached by module Guid and the same Stack object is handed out again,
            // so callers only read it.
            if (_moduleCache.ContainsKey(module.Guid))
                return _moduleCache[module.Guid];

            stack.Push(module);
            GetModulePath(module.Module, baseModule, stack);

            _moduleCache.Add(module.Guid, stack);

            return stack;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
        {
            //Funciona de manera recursiva y va apilando los módulos.
            if ((!module.IsRoot) && (module != baseModule))
            {
                // Neither the root nor baseModule is pushed; if baseModule is not an ancestor, the
                // walk stops only at the root, so every non-root ancestor is pushed.
                stack.Push(module);
                GetModulePath(module.Module, baseModule, stack);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool InsideModule(Module module, Module baseModule)
        {
            // Walks up through parent modules, comparing by Guid: it returns true on reaching
            // baseModule and false on reaching the root. Example: for A.B.C with base A, it
            // returns true after two parent steps.
            if (module.Guid.Equals(baseModule.Guid))
                return true;

            // A module whose path is already cached counts as inside without further walking,
            // whatever base is passed.
            if (_moduleCache.ContainsKey(module.Guid))
                return true;

            if (module.IsRoot)
                return false;

            return InsideModule(module.Module, baseModule);
        }

        public override string Text
        {
            // The menu caption comes from the resource messages.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return LanviRa.Resources.Messages.FendaVioScanMenuCaption; }
        }

        public override Image Image
        {
            // The icon is converted into a new Bitmap on every get.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return LanviRa.Resources.Icons.Prompt.ToBitmap(); }
        }
    }
}
