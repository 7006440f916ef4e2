/*
 * Rebuilds the selected menu or submenu from the model. Exec loads the pattern instance and
 * removes scanned entries that are no longer flagged for the menu. It then adds work-with panels
 * from GarroTix instances and designer web panels that lie inside the level's base module and are
 * flagged IncludeInMenu. A panel in a nested module is placed through a chain of submenus, one per
 * module, created on demand. The private fields hold per-run state that Exec resets and every
 * helper shares, and results go to the output window in nested sections.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Objects;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Services;
using System;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    class CommandScanMenu : PatternEditorCommand
    {
        /// <summary>
        /// Maps a module Guid to its module path. GetModulePath fills it and InsideModule also
        /// reads it.
        /// </summary>
        private Dictionary<Guid, Stack<Module>> _moduleCache;
        /// <summary>
        /// Entries of the scanned level, read once by Exec and walked by RemoveScanObjects.
        /// </summary>
        private BaseCollection<WebObjectElement> _ScanObjects;
        private BaseCollection<WebPanel> _allObjects;
        private BaseCollection<string> _allSubMenuCodes;
        /// <summary>
        /// Running count of panels added. Exec reads it after each pass and zeroes it in between,
        /// so the GarroTix and designer totals stay separate.
        /// </summary>
        private int _currentObjectAdded;
        private int _currentObjectRemoved;
        /// <summary>
        /// Counts the submenus that AddSubMenuToMenu creates across both passes.
        /// </summary>
        private int _currentSubMenuAdded;

        public CommandScanMenu(PatternInstanceElement onElement) : 
            base(onElement) 
        { 
        }

        /// <summary>
        /// _allObjects and _allSubMenuCodes are captured once, before removal. An entry removed in
        /// this run therefore still counts as present and is not re-added by the same scan. Each
        /// submenu code the scan creates joins _allSubMenuCodes, and each work with the ES pass adds
        /// joins _allObjects. Edits stay on the loaded instance until SaveTo.
        /// </summary>
        public override void Exec(CommandData cmdData)
        {
            // Clears the output window so only this scan's report shows.
            CommonServices.Output.Clear();

            _currentObjectAdded = 0;
            _currentObjectRemoved = 0;
            _currentSubMenuAdded = 0;

            // A fresh cache per run, so paths computed against another level's base module in an
            // earlier run are not reused.
            _moduleCache = new Dictionary<Guid, Stack<Module>>();

            FendaVioInstance instance = FendaVioInstance.FastLoad(this.BaseElement.Instance as PatternInstance);
            
            _allObjects = instance.GetAllWebObjects();
            _allSubMenuCodes = instance.GetAllSubMenuCodes();
            
            // Resolves the clicked node, menu root or submenu, to its MenuLevel within the loaded
            // instance, so all later edits land there.
            MenuLevel currentNode = instance.GetElement<MenuLevel>(BaseElement);

            _ScanObjects = currentNode.GetScanObjects();

            CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuSection);

            CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove);
            RemoveScanObjects();
            CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove, true);

            // AddGarroTixObjects opens this section itself; it is closed here.
            AddGarroTixObjects(currentNode);
            // Captures the GarroTix total, then resets the counter so the designer pass below
            // counts from zero.
            int esObjects = _currentObjectAdded;
            _currentObjectAdded = 0;
            CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances, true);

            CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects);
            AddWebPanelDesignerObjects(currentNode);
            int pelretecObjects = _currentObjectAdded;
            CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects, true);

            // Writes the loaded instance, with all removals and additions, back to the element's
            // pattern instance before the summary lines are printed.
            instance.SaveTo(this.BaseElement.Instance as PatternInstance);

            // The summary reports the removed count, GarroTix additions, designer additions and
            // new submenus, each formatted into its resource message.
            CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved, LevelName(currentNode)));
            CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuESAdded, esObjects));
            CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECAdded, LevelName(currentNode), pelretecObjects));
            CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));

            CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuSection, true);
        }

        /// <summary>
        /// Walks every web panel that FormDesignerPart.GetObjects returns for the designer
        /// generator Guid. It adds those that are inside the base module, not yet in the menu, and
        /// whose designer root is a WebFormNode with IncludeInMenu set.
        /// </summary>
        private void AddWebPanelDesignerObjects(MenuLevel currentNode)
        {
            Module baseModule = currentNode.GetBaseModule();
            // Progress line cadence: the counter rises per panel and, on reaching 10, prints a
            // line and restarts. Adding a panel also restarts it; for example, adding panel 3
            // resets the count, so the next line prints at panel 13.
            int batchSize = 10;
            int transactionCount = 0;

            foreach ( WebPanel pelretecWp in FormDesignerPart.GetObjects ( LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID , this.BaseElement.Instance.Model))
            {
                try
                {
                    transactionCount++;
                    if (transactionCount == batchSize)
                    {
                        transactionCount = 0;
                        CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuAnalizingWP);
                    }

                    // Skips panels outside the base module and panels whose Guid matches an
                    // existing menu object. The ?. lets null entries in _allObjects pass the
                    // check.
                    if ( InsideModule ( pelretecWp.Module , baseModule ) && !_allObjects.Exists ( o => o?.Guid == pelretecWp.Guid ) )
                    {
                        Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart webPanelDesignerPart = pelretecWp.Parts.Get < Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart > ();

                        if(webPanelDesignerPart != null)
                        {
                            Guid generatorGuid = webPanelDesignerPart.Guid;

                            BaseDesignerRootNode rootNode = webPanelDesignerPart.RootElement;

                            // A root of any other node type is passed over.
                            if ( rootNode is WebFormNode webFormNode)
                            {
                                if(webFormNode.IncludeInMenu)
                                {
                                    transactionCount = 0;
                                    AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, pelretecWp);
                                }
                            }

                        }
                    }
                }
                catch(Exception e)
                {
                    // Errors are handled per panel: the failing panel's name and exception are
                    // logged and the loop moves on to the next one.
                    CommonServices.Output.AddErrorLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuErrorProcessingWP, pelretecWp.Name));
                    CommonServices.Output.AddErrorLine(e);
                }
            }
        }

        /// <summary>
        /// Goes through each cached GarroTix instance whose module lies inside the base module. For
        /// each transaction's work-with flagged IncludeInMenu, it looks up the web panel named
        /// after the work-with in that instance's module.
        /// </summary>
        private void AddGarroTixObjects(MenuLevel currentNode)
        {
            List<GarroTixInstance> allInstances = GarroTixCache.AllInstances(this.BaseElement.Instance.Model);

            Module baseModule = currentNode.GetBaseModule();

            CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances);

            foreach (GarroTixInstance esInstance in allInstances)
            {
                if (InsideModule(esInstance.Module, baseModule))
                {
                    foreach (TransactionElement transaction in esInstance.Transactions)
                    {
                        foreach (WorkWithElement workWith in transaction.WorkWiths)
                        {
                            if (workWith.IncludeInMenu)
                            {
                                WebPanel webPanel = WorkWithToWebPanel(this.BaseElement.Instance.Model, esInstance.Module, workWith.Name);

                                // A null lookup result is skipped. Adding the panel to _allObjects
                                // right away means a second work-with resolving to the same panel
                                // is not added twice.
                                if (webPanel != null && !_allObjects.Contains(webPanel))
                                {
                                    AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, webPanel);
                                    _allObjects.Add(webPanel);
                                }
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Removes each scanned entry whose IncludeInMenu() now reports false from its parent
        /// MenuLevel, logging the object and its owning instance name. It then writes either a
        /// none-removed line or the count.
        /// </summary>
        private void RemoveScanObjects()
        {
            // Zeroed here too, so the count reflects this call alone.
            _currentObjectRemoved = 0;

            foreach (WebObjectElement webObject in _ScanObjects)
            {
                if (!webObject.IncludeInMenu())
                {
                    MenuLevel parent = webObject.Parent as MenuLevel;
                    // Gxobject may be null or not owned by a PatternInstance; the ?. chain then
                    // formats an empty instance name.
                    CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuRemovingWP, webObject.GxobjectName, (webObject.Gxobject?.Parent as PatternInstance)?.Name));
                    _currentObjectRemoved++;
                    parent.RemoveWebObject(webObject);
                }
            }

            if (_currentObjectRemoved == 0)
            {
                CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuNoWPRemoved);
            }
            else
            {
                CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
            }
        }

        /// <summary>
        /// Builds the qualified name from module and object name; the caller treats a null result
        /// as not found.
        /// </summary>
        private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
        {
            return WebPanel.Get(model, new QualifiedName(module, objectName));
        }

        /// <summary>
        /// Overload that first resolves the panel by name and does nothing when the lookup gives
        /// null.
        /// </summary>
        private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
        {
            WebPanel webPanel = WebPanel.Get(model, new QualifiedName(module, objectName));
            if(webPanel != null)
            {
                AddObjectToMenu(model, menuLevel, webPanel);
            }
        }

        // A web panel has no printblock: that value is left empty.
        private void AddWebPanelMessage(WebPanel webPanel, MenuLevel level)
        {
            CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingWP, webPanel.Name, LevelName(level), webPanel.Description, string.Empty));
        }

        // A submenu by its code; the menu itself by its instance's name.
        private string LevelName(MenuLevel level) => (level as SubMenuElement)?.Code ?? this.BaseElement.Instance.Name;

        /// <summary>
        /// Root-module panels go straight into the scanned level. Other panels descend one submenu
        /// per module below the level's base module, and missing submenus are created.
        /// </summary>
        private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
        {
            if (webPanel.Module.IsRoot)
            {
                AddWebPanelMessage(webPanel, level);
                level.AddWebObjectByScan(webPanel);
                _currentObjectAdded++;
            }
            else
            {
                // This is the module path below the level's base module. For example, with base B
                // and a panel in B/X/Y, Y then X are pushed, so the foreach yields X first, then
                // Y. A panel directly in B gives an empty stack and lands in level itself.
                Stack<Module> stack = GetModulePath(webPanel.Module, level.GetBaseModule());

                MenuLevel subMenu = level;

                foreach (Module module in stack)
                {
                    MenuLevel nextLevel = null;

                    // SubMenus() may return null, so Find is only tried on a non-null collection.
                    if (subMenu.SubMenus() != null)
                    {
                        nextLevel = subMenu.SubMenus().Find(subMenuElement => subMenuElement.Code == module.Name);
                    }
                    if (nextLevel == null)
                    {
                        // A code already in the instance, or created earlier in this run, is not
                        // created again here. The panel is then returned from without being added
                        // or counted.
                        if (_allSubMenuCodes.Contains(module.Name))
                        {
                            return;
                        }
                        subMenu = AddSubMenuToMenu(subMenu, module.Name);
                    }
                    else
                    {
                        subMenu = nextLevel;
                    }
                }

                if (subMenu != null)
                {
                    AddWebPanelMessage(webPanel, subMenu);
                    subMenu.AddWebObjectByScan(webPanel);
                    _currentObjectAdded++;
                }
            }
        }

        private void AddSubMenuMessage(string subMenu)
        {
            CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingSubMenu, subMenu));
        }

        /// <summary>
        /// Logs and counts the new submenu and records its code in _allSubMenuCodes before the
        /// level creates it. The returned level becomes the next step of the path.
        /// </summary>
        private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
        {
            AddSubMenuMessage(p);
            _currentSubMenuAdded++;
            _allSubMenuCodes.Add(p);
            return level.AddSubMenuByScan(p);
        }

        /// <summary>
        /// Returns an empty stack for a root module or the base module itself. Otherwise it pushes
        /// the module and its ancestors up to, but not including, the base module or root. The
        /// stack is cached under the starting module's Guid, and that same instance is returned on
        /// later calls.
        /// </summary>
        private Stack<Module> GetModulePath(Module module, Module baseModule)
        {
            Stack<Module> stack = new Stack<Module>();

            if (module.IsRoot)
            {
                return stack;
            }

            if (baseModule.Guid == module.Guid)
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
        /// Recursive step that stops at the root or at the base module, so neither is pushed.
        /// </summary>
        private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
        {
            if (!(module.IsRoot || module.Guid == baseModule.Guid))
            {
                stack.Push(module);
                GetModulePath(module.Module, baseModule, stack);
            }
        }

        /// <summary>
        /// Walks up the parent chain. It returns true on reaching the base module or a module
        /// already in _moduleCache, and false on null or on the root. For example, with base B and
        /// module B/X/Y it checks Y, then X, then B, and returns true.
        /// </summary>
        private bool InsideModule(Module module, Module baseModule)
        {
            if (module == null)
            {
                return false;
            }
            if (module.Guid == baseModule.Guid)
            {
                return true;
            }
            if (_moduleCache.ContainsKey(module.Guid))
            {
                return true;
            }
            if(module.IsRoot)
            {
                return false;
            }
            return InsideModule(module.Module, baseModule);
        }

        public override string Text
        {
            get { return LanviRa.Resources.Messages.FendaVioScanMenuCaption; }
        }
    }
}
