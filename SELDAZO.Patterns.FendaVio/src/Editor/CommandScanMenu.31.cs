/*
 * Rebuilds the scan-driven part of a menu pattern instance. It removes entries whose objects no
 * longer ask to be in the menu, then adds web panels from two sources that do ask, and saves the
 * instance. Exec drives the run: it resets the per-run counters and the module path cache, loads
 * the instance, and collects the web objects and submenu codes already present so duplicates are
 * skipped. Both sources feed AddObjectToMenu, which walks the panel's module chain below the
 * instance's module and finds or creates one submenu per module before adding the panel. The
 * counters filled along the way feed the summary lines written at the end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Wrappers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Events;
using Artech.Packages.Patterns.Helpers;
using Artech.Packages.Patterns.Helpers.PatternWizard;
using Artech.Packages.Patterns.Objects;
using K2B;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Wizards;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI;
using GarmeLin.GarroTix;
using Messages = LanviRa.Resources.Messages;
namespace SELDAZO.Patterns.FendaVio.Editor
{
    /// <summary>
    /// PatternEditor command that scans the knowledge base and adds the web objects found to the menu.
    /// </summary>
    partial class CommandScanMenu : PatternEditorCommand
    {
        /// <summary>
        /// The counters are fields because AddObjectToMenu and AddSubMenuToMenu increment them
        /// whichever source calls them. Exec snapshots and zeroes the added count after each
        /// source, while the removed and submenu counts span the whole run.
        /// </summary>
        public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
        {
            CommonServices.Output.Clear();
            _currentObjectAdded = 0;
            _currentObjectRemoved = 0;
            _currentSubMenuAdded = 0;
            // A fresh cache each run, so module paths computed in an earlier run are not reused by
            // GetModulePath or InsideModule.
            _moduleCache = new Dictionary<Guid, Stack<Module>>();

            FendaVioInstance menu = FendaVioInstance.FastLoad(this.BaseElement.Instance);

            // Both add passes use this as their duplicate filter, so a panel already anywhere in
            // the menu is not added again.
            _allObjects = menu.GetAllWebObjects(); //All the webpanels objects already on the menu
            // AddObjectToMenu checks these codes and gives up on a panel rather than create a
            // submenu whose code already exists elsewhere in the menu.
            _allSubMenuCodes = menu.GetAllSubMenuCodes();

            MenuLevel rootNode = menu.GetElement<MenuLevel>(this.BaseElement);
            _ScanObjects = rootNode.GetScanObjects();

            CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);

            CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
            RemoveScanObjects();
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

            // AddGarroTixObjects opens the FendaVioScanMenuEsInstances section itself; Exec closes
            // it just below.
            AddGarroTixObjects(rootNode);
            // Snapshot then reset so each summary line gets its own count: 3 panels from this pass
            // and 5 from the designer pass report 3 and 5, not 3 and 8.
            int entityServicesAdded = _currentObjectAdded;
            _currentObjectAdded = 0;
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

            CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
            AddWebPanelDesignerObjects(rootNode);
            int designerAdded = _currentObjectAdded;
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

            // Removals and additions so far only changed the loaded menu object; they are
            // persisted to the pattern instance here.
            menu.SaveTo(this.BaseElement.Instance);

            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, entityServicesAdded));
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, designerAdded));
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));

            CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
        }


        /// <summary>
        /// Adds panels made with the web panel designer generator whose module lies within the
        /// node's base module and whose root form node has IncludeInMenu set.
        /// </summary>
        private void AddWebPanelDesignerObjects(MenuLevel currentNode)
        {
            var module = (Module)currentNode.GetBaseModule();
            // max and current throttle the progress line so it is not written for every panel.
            int max = 10;
            int current = 0;
            ICollection<KBObject> designerWebpanels = FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, this.BaseElement.Instance.Model);

            using (IEnumerator<KBObject> enumerator = designerWebpanels.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var webPanel = (WebPanel)enumerator.Current;
                    try
                    {
                        // After 10 panels in a row without an addition, current reaches max, the
                        // progress line is written and counting restarts. An addition also
                        // restarts it, because the add prints its own line.
                        current = current + 1;
                        if (current == max)
                        {
                            current = 0;
                            CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
                        }
                        // Checks run from module scope to duplicates to designer part before the
                        // root node is inspected.
                        if (!InsideModule(webPanel.Module, module)) continue;
                        if (_allObjects.Contains(webPanel)) continue;
                        var designerPart = webPanel.Parts.Get<FormDesignerPart>();
                        if (designerPart == null) continue;
                        var rootElement = designerPart.RootElement;
                        if (rootElement is WebFormNode webFormNode && webFormNode.IncludeInMenu)
                        {
                            current = 0;
                            AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, webPanel);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one panel is logged with its name and the exception, and
                        // the loop goes on with the next panel.
                        CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
                        ((IOutputTargetPlus)CommonServices.Output).AddErrorLine(ex);
                    }
                }
            }
        }

        /// <summary>
        /// For each GarroTix instance inside the node's base module, adds the panels of every
        /// work-with entry flagged IncludeInMenu, across all its transactions.
        /// </summary>
        private void AddGarroTixObjects(MenuLevel currentNode)
        {
            var services = GarroTixCache.AllInstances(this.BaseElement.Instance.Model);
            var module = (Module)currentNode.GetBaseModule();
            CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);
            foreach (var service in services)
            {                
                if (InsideModule(service.Module, module))
                {
                    foreach (var trn in service.Transactions)
                    {
                        foreach (var workWith in trn.WorkWiths)
                        {
                            if (workWith.IncludeInMenu)
                            {
                                // The panel is looked up by the work-with name in the instance's
                                // own module; a null result means no such panel exists and the
                                // entry is skipped.
                                WebPanel webpanel = WorkWithToWebPanel(this.BaseElement.Instance.Model, service.Module, workWith.Name);
                                if (webpanel == null) continue;
                                if (_allObjects.Contains(webpanel)) continue;
                                AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, webpanel);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Detaches each scan object whose IncludeInMenu() now returns false from its parent level,
        /// logging each name and then a total.
        /// </summary>
        private void RemoveScanObjects()
        {
            // Reset so the total reflects this pass only.
            _currentObjectRemoved = 0;

            using (var enumerator = _ScanObjects.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var scanObject = enumerator.Current;
                    // Entries still flagged for the menu are left in place.
                    if(scanObject.IncludeInMenu())
                        continue;

                    var parent = scanObject.Parent as MenuLevel;

                    CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, scanObject.GxobjectName));
                    _currentObjectRemoved++;

                    parent.RemoveWebObject(scanObject);
                }
            }
            // No removals get their own message instead of a count of zero.
            if(_currentObjectRemoved == 0)
            {
                CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
                return;
            }
            else
            {
                CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));

            }

        }

        /// <summary>
        /// Returns null when the module holds no panel of that name, which the caller uses to skip
        /// the entry.
        /// </summary>
        private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
        {
            return WebPanel.Get(model, new QualifiedName(module, objectName));
        }


        /// <summary>
        /// Name-based variant; a name that resolves to no panel is ignored without output.
        /// </summary>
        private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
        {
            
            var webPanel = WebPanel.Get(model, new QualifiedName(module, objectName));
            if (webPanel != null)
                this.AddObjectToMenu(model, menuLevel, webPanel);
        }


        private void AddWebPanelMessage(WebPanel webPanel)
        {
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
        }

        /// <summary>
        /// Places the panel under a chain of submenus mirroring its module path below the
        /// instance's module, creating missing submenus on the way. Panels in the root module go
        /// straight onto the given level because there is no path to mirror.
        /// </summary>
        private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
        {
            if (webPanel.Module.IsRoot)
            {
                AddWebPanelMessage(webPanel);
                level.AddWebObjectByScan(webPanel);
                ++_currentObjectAdded;
                return;
            }

            // The stack enumerates outermost first: for a panel in A.B.C with instance module A,
            // it yields B then C.
            var stack = GetModulePath(webPanel.Module, this.BaseElement.Instance.Module);

            MenuLevel current = level;
            // Each step descends one module: an existing submenu whose Code equals the module name
            // is reused, otherwise one is created under the current level.
            foreach (var module in stack)
            {
                SubMenuElement subMenu;
                if (current.SubMenus() != null)
                {
                    subMenu = current.SubMenus().Find((subMenuElement) => subMenuElement.Code == module.Name);
                }
                else
                    subMenu = null;

                if (subMenu == null)
                {
                    // The code exists elsewhere but not under this level, so the panel is dropped
                    // without adding a submenu or entry.
                    if (_allSubMenuCodes.Contains(module.Name))
                        return;
                    current = this.AddSubMenuToMenu(current, module.Name);
                    continue;
                }
                else
                {
                    current = subMenu;
                }
            }
            // Guards against a null level coming back from AddSubMenuByScan.
            if (current == null)
                return;

            AddWebPanelMessage(webPanel);
            current.AddWebObjectByScan(webPanel);

            ++_currentObjectAdded;
        }

        private void AddSubMenuMessage(string subMenu)
        {
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
        }

        /// <summary>
        /// Returns the new level so AddObjectToMenu can descend into it.
        /// </summary>
        private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
        {
            this.AddSubMenuMessage(p);            
            this._currentSubMenuAdded++;
            return level.AddSubMenuByScan(p);
        }

        /// <summary>
        /// Builds the chain from module up to, but not including, baseModule or the root, and
        /// caches it by module Guid. Cached stacks are only enumerated, which does not pop them, so
        /// sharing one across calls keeps its contents.
        /// </summary>
        private Stack<Module> GetModulePath(Module module, Module baseModule)
        {

            var stack = new Stack<Module>();
            if (module.IsRoot)
                return stack; // as if the module is root, we could not get to the BaseModule

            if (baseModule == module)
            {
                return stack;
            }

            // The key ignores baseModule; the only caller always passes the instance's module.
            if (_moduleCache.ContainsKey(module.Guid))
            {
                return _moduleCache[module.Guid];
            }

            // The module is pushed first and its ancestors after it, so the outermost module ends
            // on top.
            stack.Push(module);
            GetModulePath(module.Module, baseModule, stack);

            _moduleCache.Add(module.Guid, stack);
            return stack;
        }

        private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
        {
            // Neither the root nor the base module is pushed, so the path holds only the modules
            // in between.
            if (!module.IsRoot && (module != baseModule))
            {
                stack.Push(module);
                GetModulePath(module.Module, baseModule, stack);
            }
        }

        /// <summary>
        /// Walks up the parent chain until it meets baseModule by Guid (true) or reaches the root
        /// (false).
        /// </summary>
        private bool InsideModule(Module module, Module baseModule)
        {
            if (module.Guid == baseModule.Guid)
            {
                return true;
            }

            // A module already in the path cache, meaning a panel from it was placed earlier in
            // this run, counts as inside without walking further up.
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
        /// Caption and icon the pattern editor shows for this command.
        /// </summary>
        public override string Text => Messages.FendaVioScanMenuCaption;

        public override System.Drawing.Image Image => LanviRa.Resources.Icons.Prompt.ToBitmap();
    }
}
