/*
 * Scans the knowledge base for web panels that belong in a pattern menu, removes menu entries that
 * no longer qualify, and reports progress and totals to the output window. Exec loads the menu
 * instance, snapshots its existing web objects and submenu codes, then runs a removal pass, an
 * entity-services pass and a web-panel-designer pass before saving the instance back. Both add
 * passes keep only candidates that InsideModule places under the root level's base module, and
 * they place each one through AddObjectToMenu, which mirrors the panel's module nesting as
 * submenus. The counters and the module path cache are fields shared by these methods, and Exec
 * resets them at the start of each run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Udm.Framework;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Selection;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Forms;
using Artech.Architecture.UI.Framework.UIActions;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.EventBus;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.WinForms;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.RaltaVio;
using GarmeLin.GarroTix;
using Artech.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    internal partial class CommandScanMenu : PatternEditorCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Exec(CommandData cmdData)
        {
            CommonServices.Output.Clear();
            // The counters and the cache are reset here so totals and cached module paths from an
            // earlier run never leak into this one.
            _currentObjectAdded = 0;
            _currentObjectRemoved = 0;
            _currentSubMenuAdded = 0;
            _moduleCache = new Dictionary<Guid, Stack<Module>>();

            // rootNode and every level reached from it belong to this loaded menu. All removals
            // and additions below change it in memory until SaveTo writes it back.
            FendaVioInstance menu = FendaVioInstance.FastLoad((PatternInstance)BaseElement.Instance);
            _allObjects = menu.GetAllWebObjects();
            _allSubMenuCodes = menu.GetAllSubMenuCodes();

            MenuLevel rootNode = menu.GetElement<MenuLevel>((PatternInstanceElement)BaseElement);
            _ScanObjects = rootNode.GetScanObjects();

            CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuSection);
            CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove);
            RemoveScanObjects();
            CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove, true);
            AddGarroTixObjects(rootNode);
            // The entity-services total is captured and the counter is zeroed, so the later
            // web-designer pass reports only its own additions.
            int esObjectsAdded = _currentObjectAdded;
            _currentObjectAdded = 0;
            // This closes the entity-services section that AddGarroTixObjects opened
            // itself.
            CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances, true);
            
            CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects);
            AddWebPanelDesignerObjects(rootNode);
            int pelretecObjectsAdded = _currentObjectAdded;
            CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects, true);

            // Without this call, none of the removals, added panels or new submenus would reach
            // the pattern instance.
            menu.SaveTo((PatternInstance)BaseElement.Instance);

            CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
            CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuESAdded, esObjectsAdded));
            CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECAdded, pelretecObjectsAdded));
            CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));

            CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuSection, true);
        }

        #region WebPanel Designer

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddWebPanelDesignerObjects(MenuLevel currentNode)
        {
            Module baseModule = ((Module)currentNode.GetBaseModule());
            // This is a progress throttle. Every tenth panel processed since the last one added
            // prints an "analyzing" line, so a long scan with no matches still shows activity.
            // Adding a panel restarts the count.
            int max = 10;
            int contObjects = 0;

            var wpCollection = FormDesignerPart.GetObjects(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, (KBModel)((PatternInstance)BaseElement.Instance).Model);

            foreach (WebPanel wp in wpCollection)
            {
                try
                {
                    // Skipped panels are counted too, so ten consecutive panels outside the module
                    // produce one progress line.
                    contObjects++;
                    if (contObjects == max)
                    {
                        contObjects = 0;
                        CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuAnalizingWP);
                    }

                    // Module filtering runs before the membership check and the part lookup, so
                    // panels outside the base module's subtree cost the least work.
                    if (!InsideModule(((Module)wp.Module), baseModule))
                        continue;

                    if (_allObjects.Contains(wp))
                        continue;

                    FormDesignerPart wdPart = wp.Parts.Get<FormDesignerPart>();
                    
                    if (wdPart != null)
                    {
                        BaseDesignerRootNode rootNode = ((BaseDesignerRootNode)wdPart.RootElement);
                        // Only panels whose designer root is a web form flagged for the menu are
                        // added. Any other root node type is ignored silently.
                        if (rootNode is WebFormNode && ((WebFormNode)rootNode).IncludeInMenu)
                        {
                            contObjects = 0;
                            AddObjectToMenu((KBModel)((PatternInstance)BaseElement.Instance).Model, currentNode, wp);
                        }
                    }
                }
                catch (Exception e)
                {
                    CommonServices.Output.AddErrorLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuErrorProcessingWP, wp.Name));
                    ((IOutputTargetPlus)CommonServices.Output).AddErrorLine(e);
                }
            }
        }

        #endregion
        #region Entity Services

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddGarroTixObjects(MenuLevel currentNode)
        {
            List<GarroTixInstance> k2besList = GarroTixCache.AllInstances((KBModel)((PatternInstance)BaseElement.Instance).Model);            
            
            Module baseModule = ((Module)currentNode.GetBaseModule());

            // This section is opened here but closed by Exec once this method returns.
            CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances);

            foreach (GarroTixInstance es in k2besList)
            {
                if (InsideModule(es.Module, baseModule))
                {
                    foreach (TransactionElement te in es.Transactions)
                    {
                        foreach (WorkWithElement wwe in te.WorkWiths)
                        {
                            // Each WorkWith flagged for the menu is resolved to the web panel of
                            // the same name in the instance's module. If no such panel exists, the
                            // WorkWith is skipped.
                            if (wwe.IncludeInMenu)
                            {
                                WebPanel wp = WorkWithToWebPanel((KBModel)((PatternInstance)BaseElement.Instance).Model, es.Module, wwe.Name);
                                if (wp != null)
                                {
                                    if (_allObjects.Contains(wp))
                                        continue;

                                    AddObjectToMenu((KBModel)((PatternInstance)BaseElement.Instance).Model, currentNode, wp);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Remove Scan Objects

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveScanObjects()
        {
            _currentObjectRemoved = 0;
            foreach (WebObjectElement webObject in _ScanObjects)
            {
                // Entries that still report IncludeInMenu() stay. Only entries that no longer
                // qualify are removed from the menu level that owns them.
                if (webObject.IncludeInMenu())
                    continue;

                MenuLevel objOwner = webObject.Parent as MenuLevel;

                CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuRemovingWP, webObject.GxobjectName));

                _currentObjectRemoved++;

                objOwner.RemoveWebObject(webObject);
            }
            if (_currentObjectRemoved != 0)
            {
                CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
            }
            else
            {
                CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuNoWPRemoved);
            }
        }

        #endregion


        [MethodImpl(MethodImplOptions.NoInlining)]
        private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
        {
            // Returns null when the model has no web panel with that qualified name, and both
            // callers check for that.
            return (WebPanel)WebPanel.Get((KBModel)model, (QualifiedName)new QualifiedName(module, objectName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
        {
            WebPanel wp = (WebPanel)WebPanel.Get((KBModel)model, (QualifiedName)new QualifiedName(module, objectName));
            if (wp != null)
                AddObjectToMenu(model, menuLevel, wp);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddWebPanelMessage(WebPanel webPanel)
        {
            CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingWP, webPanel.Name));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
        {             
            // A panel in the root module has no module path to mirror, so it goes straight into
            // the given level.
            if (((KBObject)webPanel).Module.IsRoot)
            {

                AddWebPanelMessage(webPanel);
                level.AddWebObjectByScan(webPanel);

                _currentObjectAdded++;
            }
            else
            {
                // The stack is enumerated last pushed first, so the walk goes from the module
                // nearest the base down to the panel's own module. For example, with base B and a
                // panel in B/X/Y, Y and then X are pushed, and the loop visits X before Y. A panel
                // directly in the base module gets an empty stack and lands on level itself.
                Stack<Module> modules = GetModulePath(((KBObject)webPanel).Module, ((Module)level.GetBaseModule()));
                MenuLevel subLevel = level;

                foreach (Module module in modules)
                {
                    MenuLevel subMenu = null;
                    if (subLevel.SubMenus() != null)
                        subMenu = subLevel.SubMenus().Find((SubMenuElement subMenuElement) => subMenuElement.Code == module.Name);

                    if (subMenu == null)
                    {
                        string submenu = ((Entity)module).Name;

                        // If the code already exists anywhere else in the menu, the whole addition
                        // is abandoned. The panel is not added, and submenus created earlier in
                        // this walk stay in place.
                        if (_allSubMenuCodes.Contains(submenu))
                            return;

                        // A newly created submenu becomes the level for the next module in the
                        // path, and for the panel itself after the last module.
                        subLevel = AddSubMenuToMenu(subLevel, submenu);

                        continue;
                    }

                    subLevel = subMenu;
                }
                if (subLevel != null)
                {
                    AddWebPanelMessage(webPanel);
                    subLevel.AddWebObjectByScan(webPanel);

                    _currentObjectAdded++;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddSubMenuMessage(string subMenu)
        {
            CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingSubMenu, subMenu));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
        {
            AddSubMenuMessage(p);
            _currentSubMenuAdded++;
            // The counter and message come before the creation call, so a submenu counts as added
            // as soon as creation is requested.
            return (MenuLevel)level.AddSubMenuByScan(p);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Stack<Module> GetModulePath(Module module, Module baseModule)
        {
            Stack<Module> stack = new Stack<Module>();

            // No formo parte de la jerarquía
            if (module.IsRoot)
                return stack;

            // Es el módulo base
            if ((KBObject)baseModule == (KBObject)module)
                return stack;

            // The cached stack instance is handed out again for the same module Guid. Callers only
            // enumerate it, which leaves its contents unchanged.
            if (_moduleCache.ContainsKey(module.Guid))
            {
                return (Stack<Module>)_moduleCache[module.Guid];
            }

            stack.Push(module);
            // The recursion pushes each ancestor up to, but not including, the base module or the
            // root. The base module itself never appears in the path.
            GetModulePath(((KBObject)module).Module, baseModule, stack);

            _moduleCache.Add(module.Guid, stack);

            return stack;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
        {
            // Ascent stops at the root or at the base module. A module outside the base subtree
            // therefore collects ancestors all the way to the root.
            if (!module.IsRoot && (KBObject)module != (KBObject)baseModule)
            {
                stack.Push(module);
                GetModulePath(((KBObject)module).Module, baseModule, stack);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool InsideModule(Module module, Module baseModule)
        {
            if ((KBObject)module == null)
            {
                 return false;
            }

            // Modules are compared by Guid, not by reference, unlike the comparison in
            // GetModulePath.
            if (((Entity)module).Guid == ((Entity)baseModule).Guid)
            {
                return true;
            }
            else if (_moduleCache.ContainsKey(((Entity)module).Guid))
            {
                return true;
            }
            else if (module.IsRoot)
            {
                return false;
            }
            
            // The check climbs parent modules. For base B, a panel in B/X/Y checks Y, then X, then
            // B and returns true. A panel in a sibling module Z reaches the root and returns
            // false.
            return InsideModule(((KBObject)module).Module, baseModule);
        }


        public override string Text
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return LanviRa.Resources.Messages.FendaVioScanMenuCaption;
            }
        }

        public override System.Drawing.Image Image
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A new bitmap is converted from the resource icon on every read of this property.
                return (System.Drawing.Image)((System.Drawing.Icon)LanviRa.Resources.Icons.Prompt).ToBitmap();
            }
        }
    }
}
