/*
 * Scans a pattern menu and brings it in line with the knowledge base. Exec resets the run counters
 * and the module cache, then drops scanned entries that no longer ask to be in the menu. It then
 * adds work-with web panels from GarroTix instances and web panels tied to the web panel designer
 * generator. Both add paths filter panels with InsideModule and the list of objects already in the
 * menu. AddObjectToMenu then places each panel under a chain of submenus built from GetModulePath.
 * The helpers depend on state that Exec sets up, and the edited menu is saved back before the
 * summary is printed.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.Common.Collections;
using Artech.Udm.Framework;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.Drawing;
using Artech.Architecture.UI.Framework.Packaging;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using LanviRa.Utils;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    partial class CommandScanMenu : PatternEditorCommand
    {
        public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
        {
            int iEsCount, iPelretecCount;

            IOutputTarget output = CommonServices.Output;
            // Clears earlier output so the report shows only this scan.
            output.Clear();

            _currentObjectAdded = 0;
            _currentObjectRemoved = 0;
            _currentSubMenuAdded = 0;
            // Recreated on every run; GetModulePath fills it and InsideModule reads it, so module
            // paths from an earlier run are not reused.
            _moduleCache = new Dictionary<Guid, Stack<Module>>();

            FendaVioInstance instanceAPM = FendaVioInstance.FastLoad(this.BaseElement.Instance as PatternInstance);

            // Objects already in the menu; both add phases skip any panel found here.
            _allObjects = instanceAPM.GetAllWebObjects();

            // Submenu codes already used in the instance; AddObjectToMenu stops rather than create
            // a submenu whose code is listed here.
            _allSubMenuCodes = instanceAPM.GetAllSubMenuCodes();

            MenuLevel baseMenu = instanceAPM.GetElement<MenuLevel>(BaseElement);

            _ScanObjects = baseMenu.GetScanObjects();

            output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuSection);

            output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove);

            // Removal runs before either add phase, and its count is kept in _currentObjectRemoved
            // for the summary.
            RemoveScanObjects();

            output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove, true);

            // AddGarroTixObjects opens the EsInstances section and it is closed below, so the two
            // calls stay paired. The counter is copied and reset so the designer phase counts only
            // its own additions.
            AddGarroTixObjects(baseMenu);
            iEsCount = _currentObjectAdded;
            _currentObjectAdded = 0;

            output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances, true);

            output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects);

            AddWebPanelDesignerObjects(baseMenu);
            iPelretecCount = _currentObjectAdded;

            output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects, true);

            // Writes the edited menu back to the pattern instance; the additions and removals made
            // on instanceAPM reach the instance only through this call.
            instanceAPM.SaveTo(this.BaseElement.Instance as PatternInstance);

            output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
            output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuESAdded, iEsCount));
            output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECAdded, iPelretecCount));
            output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));

            output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuSection, true);
        }

        /// <summary>
        /// Adds every GarroTix work-with marked IncludeInMenu whose instance module lies inside the
        /// menu's base module. Each work-with is resolved by name in that module, and names with no
        /// web panel or already in the menu are skipped.
        /// </summary>
        private void AddGarroTixObjects(MenuLevel currentNode)
        {
            List<GarroTixInstance> apmss = GarroTixCache.AllInstances(BaseElement.Instance.Model);

            Module baseModule = currentNode.GetBaseModule();

            CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances);

            foreach (GarroTixInstance apms in apmss)
            {
                if (this.InsideModule(apms.Module, baseModule))
                {
                    foreach (TransactionElement transaction in apms.Transactions)
                    {
                        foreach (WorkWithElement workWith in transaction.WorkWiths)
                        {
                            if (!workWith.IncludeInMenu)
                            {
                                continue;
                            }

                            WebPanel wp = this.WorkWithToWebPanel(BaseElement.Instance.Model, apms.Module, workWith.Name);

                            if (wp != null)
                            {
                                if (!_allObjects.Contains(wp))
                                {
                                    this.AddObjectToMenu(BaseElement.Instance.Model, currentNode, wp);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each scanned entry whose IncludeInMenu() returns false is detached from its parent,
        /// which is cast to MenuLevel, and counted. The final line reports either the count or that
        /// nothing was removed.
        /// </summary>
        private void RemoveScanObjects()
        {
            _currentObjectRemoved = 0;
            foreach (WebObjectElement currentObject in _ScanObjects)
            {
                if (currentObject.IncludeInMenu())
                    continue;

                MenuLevel parent = currentObject.Parent as MenuLevel;

                CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuRemovingWP, currentObject.GxobjectName));

                _currentObjectRemoved++;
                parent.RemoveWebObject(currentObject);
            }

            if (_currentObjectRemoved == 0)
            {
                CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuNoWPRemoved);
                return;
            }

            CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
        }

        private void AddWebPanelDesignerObjects(MenuLevel currentNode)
        {

            Module baseModule = currentNode.GetBaseModule();

            // Progress line every 10 panels: with no additions, panels 10, 20 and 30 print it. An
            // addition resets the count, so after an addition at panel 4 the next message comes at
            // panel 14.
            int iModu = 10;
            int iCount = 0;

            // Only web panels tied to the web panel designer generator GUID are scanned.
            foreach (WebPanel webPanel in FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, BaseElement.Instance.Model))
            {
                // Errors are caught per panel and logged with its name and the exception, and the
                // loop goes on to the next panel.
                try
                {
                    iCount++;

                    if (iCount == iModu)
                    {
                        iCount = 0;
                        CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuAnalizingWP);
                    }

                    if (!InsideModule(webPanel.Module, baseModule))
                    {
                        continue;
                    }

                    if (_allObjects.Contains(webPanel))
                    {
                        continue;
                    }

                    // A panel without a FormDesignerPart, or whose root is not a WebFormNode, is
                    // left out without any message.
                    FormDesignerPart webFormDesignerPart = webPanel.Parts.Get<FormDesignerPart>();

                    // check if it has WebForm and IncludeOnMenu = true
                    if (webFormDesignerPart != null && webFormDesignerPart.RootElement as WebFormNode != null && (webFormDesignerPart.RootElement as WebFormNode).IncludeInMenu == true)
                    {
                        // Restarts the progress interval, since the addition writes its own line.
                        iCount = 0;
                        AddObjectToMenu(BaseElement.Instance.Model, currentNode, webPanel);
                    }
                }
                catch (Exception ex)
                {
                    CommonServices.Output.AddErrorLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
                    (CommonServices.Output as IOutputTargetPlus).AddErrorLine(ex);
                }

            }

        }

        /// <summary>
        /// Returns null when the module has no web panel of that name; AddGarroTixObjects checks
        /// for that.
        /// </summary>
        private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
        {

            return Jalnora.Genexus.Common.Objects.WebPanel.Get(model, new QualifiedName(module, objectName));

        }

        /// <summary>
        /// Name-based overload: looks the panel up in the given module and adds it only when the
        /// lookup finds one.
        /// </summary>
        private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
        {
            WebPanel webPanel = Jalnora.Genexus.Common.Objects.WebPanel.Get(model, new QualifiedName(module, objectName));

            // apm reference could be lost?
            if ((webPanel != null))
            {
                this.AddObjectToMenu(model, menuLevel, webPanel);
            }

        }

        private void AddWebPanelMessage(WebPanel webPanel)
        {
            CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingWP, webPanel.Name));
        }

        /// <summary>
        /// A panel in the root module goes directly under level. Otherwise the method walks the
        /// module path from outermost to innermost, entering the submenu whose Code equals each
        /// module name and creating it when missing. The panel is added under the last level
        /// reached.
        /// </summary>
        private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
        {
            MenuLevel currentLevel  = null;

            // Root level "module"
            if (webPanel.Module.IsRoot)
            {
                // only add elements
                AddWebPanelMessage(webPanel);
                level.AddWebObjectByScan(webPanel);
                this._currentObjectAdded++;
            }
            else
            {
                currentLevel = level;

                // The path is measured from the pattern instance's module. For modules Root > A >
                // B > C with base A, it yields B then C, so the panel lands in submenu B, then C,
                // under level. An empty path adds it directly to level.
                foreach (Module module in GetModulePath(webPanel.Module, BaseElement.Instance.Module))
                {
                    SubMenuElement childLevel = null;

                    // was added AS "module"?
                    if ((currentLevel.SubMenus()) != null)
                    {
                        // Matching is by module name only; null means no child submenu has that
                        // code.
                        childLevel = currentLevel.SubMenus().Find(delegate(SubMenuElement subMenuElement)
                        { return subMenuElement.Code == module.Name; });
                    }

                    if (childLevel != null)
                    {
                        currentLevel = childLevel;
                        continue;
                    }

                    // referenced by another submenu, leave it there
                    if (this._allSubMenuCodes.Contains(module.Name))
                    {
                        // Returning here skips the panel and any deeper submenus, and nothing is
                        // counted.
                        return;
                    }

                    currentLevel = AddSubMenuToMenu(currentLevel, module.Name);
                }

                // if it is valid add it to the tree
                if ((currentLevel != null))
                {
                    // only add elements
                    AddWebPanelMessage(webPanel);
                    currentLevel.AddWebObjectByScan(webPanel);
                    this._currentObjectAdded++;
                }
            }

        }

        private void AddSubMenuMessage(string subMenu)
        {
            CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingSubMenu, subMenu));
        }

        /// <summary>
        /// Creates a submenu with code p under level, reports and counts it, and returns it as the
        /// next level to enter.
        /// </summary>
        private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
        {
            AddSubMenuMessage(p);
            this._currentSubMenuAdded = this._currentSubMenuAdded + 1;
            return (MenuLevel)level.AddSubMenuByScan(p);
        }

        /// <summary>
        /// Returns the modules between module and baseModule, leaving out both baseModule and the
        /// root. Modules are pushed innermost first, so enumerating the Stack gives the outermost
        /// module first. Root or base input returns an empty stack that is not cached.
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
            // find took a lot of time, this will speed up the process
            if (_moduleCache.ContainsKey(module.Guid))
            {
                return _moduleCache[module.Guid];
            }

            stack.Push(module);
            this.GetModulePath(module.Module, baseModule, stack);

            // speed up the search use cache
            _moduleCache.Add(module.Guid, stack);

            return stack;
        }

        /// <summary>
        /// Pushes each ancestor in turn until it reaches the root or baseModule.
        /// </summary>
        private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
        {
            if (!module.IsRoot && module != baseModule)
            {
                stack.Push(module);
                this.GetModulePath(module.Module, baseModule, stack);
            }
        }

        /// <summary>
        /// Written by GetModulePath and read by InsideModule; it is created in Exec, so these
        /// helpers rely on Exec having run first.
        /// </summary>
        private Dictionary<Guid, Stack<Module>> _moduleCache;

        /// <summary>
        /// Walks up the parent chain and returns true on reaching baseModule by GUID, or false on
        /// reaching the root. A module that already has a cached path counts as inside without
        /// further walking. Example: for C under B under A with base A, the check goes C, then B,
        /// then A, and returns true.
        /// </summary>
        private bool InsideModule(Module module, Module baseModule)
        {
            bool ret = false;

            if (module.Guid == baseModule.Guid)
            {
                return true;
            }

            if (this._moduleCache.ContainsKey((module.Guid)))
            {
                return true;
            }

            if (module.IsRoot)
            {
                return false;
            }
            else
            {
                ret = this.InsideModule(module.Module, baseModule);
            }

            return ret;   
        }

        /// <summary>
        /// Caption and icon shown for this command.
        /// </summary>
        public override string Text
        {
            get { return LanviRa.Resources.Messages.FendaVioScanMenuCaption; }
        }

        public override Image Image
        {
            get { return LanviRa.Resources.Icons.Prompt.ToBitmap(); }
        }

    }

}
