/*
 * Synchronises one pattern menu level with the knowledge base: it drops scanned web objects that
 * no longer ask to be in the menu, then adds web panels that do ask. Added panels come from two
 * sources: work-with panels of GarroTix instances, and web panels built with the form designer.
 * Each panel is placed under submenus that mirror its module path, creating missing submenus along
 * the way. Exec resets the counters and module cache that the helpers share, runs removal before
 * both add passes, and saves the instance only at the end. It then prints the totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;
using Artech.Packages.Patterns.Custom;
using System.Drawing;
using Artech.Common.Framework.Commands;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Serialization;
using GarmeLin.RaltaVio.ObjectDesigner.UDM;
using GarmeLin.GarroTix;
namespace SELDAZO.Patterns.FendaVio.Editor
{
    internal partial class CommandScanMenu: PatternEditorCommand
    {
        #region Properties
        public override string Text
        {
            get { return Messages.FendaVioScanMenuCaption; }
        }


        public override Image Image
        {
            get { return LanviRa.Resources.Icons.Prompt.ToBitmap(); }
        }
        #endregion

        #region Command implementation

        /// <summary>
        /// Runs the whole scan. Each pass writes into the same counters, so the order of the calls
        /// matters: remove, add GarroTix panels, then add designer panels.
        /// </summary>
        public override void Exec(CommandData cmdData)
        {
            CommonServices.Output.Clear();
            _currentObjectAdded = 0;
            _currentObjectRemoved = 0;
            _currentSubMenuAdded = 0;
            // The module path cache lives only for one run, so module changes made between runs
            // are picked up.
            _moduleCache = new Dictionary<Guid, Stack<Module>>();
            FendaVioInstance instance = FendaVioInstance.FastLoad(BaseElement.Instance as PatternInstance);
            _allObjects = instance.GetAllWebObjects();
            _allSubMenuCodes = instance.GetAllSubMenuCodes();
            MenuLevel currentNode = instance.GetElement<MenuLevel>(BaseElement);
            // The scan objects are read once here. Removal works on this list, not on the live
            // menu.
            _ScanObjects = currentNode.GetScanObjects();
            CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);
            CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
            RemoveScanObjects();
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);
            AddGarroTixObjects(currentNode);
            // The add counter is saved and cleared between the two add passes so each pass reports
            // its own total. For example, 3 GarroTix panels and then 2 designer panels report 3
            // and 2, not 3 and 5.
            int esObjectsAdded = _currentObjectAdded;
            _currentObjectAdded = 0;
            // This section is opened inside AddGarroTixObjects, not here.
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);
            CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
            AddWebPanelDesignerObjects(currentNode);
            int pelretecObjectsAdded = _currentObjectAdded;
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);
            // All removals and additions were made on the loaded instance, so nothing persists
            // without this save.
            instance.SaveTo(BaseElement.Instance as PatternInstance);
            CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved.ToString()));
            CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuESAdded, esObjectsAdded.ToString()));
            CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuPELRETECAdded, pelretecObjectsAdded.ToString()));
            CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded.ToString()));
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
        }
        #endregion Command implementation

        #region Remove Procesor
        /// <summary>
        /// Removes each scanned web object whose IncludeInMenu check is false from its parent menu
        /// level. The object's parent is assumed to be a MenuLevel.
        /// </summary>
        private void RemoveScanObjects()
        {
            _currentObjectRemoved = 0;
            foreach (WebObjectElement webObject in _ScanObjects)
            {
                if (webObject.IncludeInMenu() == false)
                {
                    MenuLevel parent = webObject.Parent as MenuLevel;
                    CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuRemovingWP, webObject.GxobjectName));
                    _currentObjectRemoved++;
                    // Removal goes through the parent, not through the list being iterated, so the
                    // foreach over _ScanObjects is not changed here.
                    parent.RemoveWebObject(webObject);
                }
            }
            if (_currentObjectRemoved == 0)
            {
                CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
            }
            else
            {
                CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
            }
        }
        #endregion Remove Procesor

        #region Webpanelbuilder Procesor
        /// <summary>
        /// Walks every web panel in the model made with the designer generator. It skips panels
        /// outside the node's base module, panels already in the menu, panels with no designer
        /// part, and panels whose root form does not ask to be in the menu.
        /// </summary>
        private void AddWebPanelDesignerObjects(MenuLevel currentNode)
        {
            Module baseModule = currentNode.GetBaseModule();
            // A progress line is printed after every 10 panels handled without an addition. The
            // counter also resets when a panel is added.
            int progressStep = 10;
            int analyzedCount = 0;

            foreach (WebPanel webPanel in FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, BaseElement.Instance.Model))
            {
                try
                {
                    analyzedCount++;
                    if (analyzedCount == progressStep)
                    {
                        analyzedCount = 0;
                        CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
                    }
                    if (!InsideModule(webPanel.Module, baseModule))
                    {
                        continue;
                    }
                    // Checking _allObjects first stops a panel that is already in the menu from
                    // being added a second time.
                    if (_allObjects.Contains(webPanel))
                    {
                        continue;
                    }
                    FormDesignerPart designerPart = webPanel.Parts.Get<FormDesignerPart>();
                    if (designerPart == null)
                    {
                        continue;
                    }
                    WebFormNode webObject = designerPart.RootElement as WebFormNode;
                    if (webObject != null)
                    {
                        if (webObject.IncludeInMenu)
                        {
                            analyzedCount = 0;
                            AddObjectToMenu(BaseElement.Instance.Model, currentNode, webPanel);
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failing panel is logged and skipped, and the loop goes on with the next
                    // panel.
                    CommonServices.Output.AddErrorLine(String.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
                    CommonServices.Output.AddErrorLine(e);
                }

            }


        }
        #endregion Webpanelbuilder Procesor

        #region EntityServices Procesor
        /// <summary>
        /// Opens the GarroTix output section, which Exec closes. For each instance inside the
        /// node's base module, it adds the web panel behind every work-with marked IncludeInMenu.
        /// </summary>
        private void AddGarroTixObjects(MenuLevel currentNode)
        {
            List<GarroTixInstance> instances = GarroTixCache.AllInstances(BaseElement.Instance.Model);
            Module currentNodeModule = currentNode.GetBaseModule();
            CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);
            foreach (GarroTixInstance instance in instances)
            {
                if (InsideModule(instance.Module, currentNodeModule))
                {
                    foreach (TransactionElement transaction in instance.Transactions)
                    {
                        foreach (var workWith in transaction.WorkWiths)
                        {
                            WebPanel formReference;
                            if (workWith.IncludeInMenu)
                            {
                                // The web panel is looked up by the work-with name, qualified with
                                // the instance's module. A missing panel returns null and is
                                // ignored.
                                formReference = WorkWithToWebPanel(BaseElement.Instance.Model, instance.Module, workWith.Name);
                                if (formReference != null)
                                {
                                    if (_allObjects.Contains(formReference))
                                    {
                                        // This continue only skips to the next work-with of the
                                        // same transaction.
                                        continue;
                                    }
                                    AddObjectToMenu(BaseElement.Instance.Model, currentNode, formReference);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion EntityServices Procesor
        #region Helpers
        private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
        {
            return Jalnora.Genexus.Common.Objects.WebPanel.Get(model, new QualifiedName(module, objectName));
        }

        /// <summary>
        /// Overload that resolves a panel by module and name and does nothing when no panel is
        /// found.
        /// </summary>
        private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
        {
            WebPanel webPanel = Jalnora.Genexus.Common.Objects.WebPanel.Get(model, new QualifiedName(module, objectName));
            if (webPanel != null)
            {
                AddObjectToMenu(model, menuLevel, webPanel);
            }
        }

        private void AddWebPanelMessage(WebPanel webPanel)
        {
            CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));            
        }

        /// <summary>
        /// Places a web panel in the menu. Panels in the root module go straight into the given
        /// level. Any other panel walks its module path from the instance's module downward,
        /// reusing or creating a submenu for each module name, and the panel goes into the last
        /// one.
        /// </summary>
        private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
        {
            if (webPanel.Module.IsRoot)
            {
                AddWebPanelMessage(webPanel);
                level.AddWebObjectByScan(webPanel);
                _currentObjectAdded++;
                return;
            }
            // The path holds modules from just below the instance module down to the panel's
            // module. For a panel in A/B/C with instance module A, the stack gives B and then C.
            Stack<Module> stack = GetModulePath(webPanel.Module, BaseElement.Instance.Module);
            MenuLevel toAdd = level;
            foreach (Module module in stack)
            {
                MenuLevel temp = null;
                if (toAdd.SubMenus() != null)
                {
                    // An existing submenu is matched by its Code equal to the module name.
                    temp = toAdd.SubMenus().Find(subMenuElement => subMenuElement.Code == module.Name);
                }
                if (temp != null)
                {
                    toAdd = temp;
                    continue;
                }
                // If the name is already used as a submenu code elsewhere in the instance, the
                // panel is not added at all. This avoids a duplicate submenu code.
                if (_allSubMenuCodes.Contains(module.Name))
                {
                    return;
                }
                toAdd = AddSubMenuToMenu(toAdd, module.Name);
            }
            if (toAdd != null)
            {
                AddWebPanelMessage(webPanel);
                toAdd.AddWebObjectByScan(webPanel);
                _currentObjectAdded++;
            }
        }

        private void AddSubMenuMessage(string subMenu)
        {
            CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
        }

        /// <summary>
        /// Adds and counts a new submenu and returns it, so the caller can descend into it.
        /// </summary>
        private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
        {
            AddSubMenuMessage(p);
            _currentSubMenuAdded++;
            return level.AddSubMenuByScan(p);
        }

        /// <summary>
        /// Builds a stack of the modules between the base module and the given module, with the
        /// closest ancestor on top. An empty stack means root or base. The result is cached by
        /// module Guid, so later calls return the same Stack object.
        /// </summary>
        private Stack<Module> GetModulePath(Module module, Module baseModule)
        {
            Stack<Module> retValue = new Stack<Module>();
            if (module.IsRoot)
            {
                return retValue;
            }
            if (baseModule == module)
            {
                return retValue;
            }
            if (_moduleCache.ContainsKey(module.Guid))
            {
                return _moduleCache[module.Guid];
            }
            // The module itself is pushed first, so it ends up at the bottom and is enumerated
            // last.
            retValue.Push(module);
            GetModulePath(module.Module, baseModule, retValue);
            _moduleCache.Add(module.Guid, retValue);
            return retValue;
        }

        /// <summary>
        /// Recursive helper that pushes each ancestor until it reaches the root or the base module.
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
        /// Walks up the parent chain and returns true on reaching a module whose Guid matches the
        /// base. It also returns true for any module already in the path cache, and false once it
        /// reaches the root. For example, with base A, A/B returns true, and X/Y returns false when
        /// it reaches the root.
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
        #endregion Helpers
    }
}
