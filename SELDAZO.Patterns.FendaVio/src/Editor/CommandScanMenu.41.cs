/*
 * Keeps a pattern's menu tree in step with the knowledge base's web panels. Exec first drops
 * scanned menu entries whose objects no longer ask to be in the menu. It then adds work-with
 * panels of GarroTix instances, then panels built by the web panel designer generator, and finally
 * saves the instance and prints the counts. Both add passes go through AddObjectToMenu, which
 * rebuilds each panel's module path as nested submenus under the chosen level. The counters, the
 * sets loaded at the start of Exec and the module path cache are fields shared by all these
 * methods, and Exec resets them on each run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using Services = Artech.Architecture.Common.Services;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    /// <summary>
    /// Editor command run on a menu level element; its caption and icon come from resource classes.
    /// </summary>
    class CommandScanMenu : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return LanviRa.Resources.Messages.FendaVioScanMenuCaption;
            }
        }

        public override System.Drawing.Image Image
        {
            // ToBitmap builds a new Bitmap every time the property is read.
            get { return LanviRa.Resources.Icons.Prompt.ToBitmap(); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        
        public override void Exec(CommandData cmdData)
        {
            // Every helper adds to these fields, so the counters and the cache must be cleared
            // here for each run of the command.
            Services.CommonServices.Output.Clear();
            _currentObjectAdded = 0;
            _currentObjectRemoved = 0;
            _currentSubMenuAdded = 0;

            _moduleCache = new Dictionary<Guid, Stack<Module>>();

            // FastLoad gives an editable model of the instance, and changes made below reach the
            // KB only through SaveTo at the end.
            FendaVioInstance instance = FendaVioInstance.FastLoad(BaseElement.Instance as PatternInstance);
            // These sets are snapshots taken before any change, and panels or submenus added
            // during this run are not put into them.
            _allObjects = instance.GetAllWebObjects();
            _allSubMenuCodes = instance.GetAllSubMenuCodes();
            // The element the command was invoked on is the level that everything is added under.
            MenuLevel rootNode = instance.GetElement<MenuLevel>(BaseElement as PatternInstanceElement);
            _ScanObjects = rootNode.GetScanObjects();
            Services.CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuSection);

            Services.CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove);
            RemoveScanObjects();
            Services.CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove, true);

            // AddGarroTixObjects opens the EsInstances section itself, and its matching EndSection
            // is the call below, so the two must stay paired.
            AddGarroTixObjects(rootNode);

            // Both add passes share _currentObjectAdded, so the first pass's count is copied and
            // the counter zeroed before the second pass.
            int esObjectsAdded = _currentObjectAdded;
            _currentObjectAdded = 0;

            Services.CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances, true);

            Services.CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects);

            AddWebPanelDesignerObjects(rootNode);

            int pelretecObjectsAdded = _currentObjectAdded;

            Services.CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects, true);

            instance.SaveTo(BaseElement.Instance as PatternInstance);

            Services.CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));

            Services.CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuESAdded, esObjectsAdded));

            Services.CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECAdded, pelretecObjectsAdded));

            Services.CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));

            Services.CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuSection, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddWebPanelDesignerObjects(MenuLevel currentNode)
        {
            // Only panels whose module is the level's base module or one of its descendants are
            // considered.
            Module baseModule = currentNode.GetBaseModule();
            // The counter rises for each panel examined and is zeroed when one is added, so a
            // progress line appears after 10 panels in a row without an addition. For example, 5
            // skipped then 1 added resets the counter, and 10 more skipped prints once, at the
            // sixteenth panel.
            int messageInterval = 10;
            int objectsCount = 0;

            using (IEnumerator<KBObject> instEnum = FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, BaseElement.Instance.Model).GetEnumerator())
            {

                while (instEnum.MoveNext())
                {
                    WebPanel wFormPanel = (WebPanel)instEnum.Current;
                    // Errors are caught per panel, so a bad object is reported by name and the
                    // scan goes on with the next one.
                    try
                    {

                        objectsCount++;
                        if (objectsCount == messageInterval)
                        {
                            objectsCount = 0;
                            Services.CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuAnalizingWP);
                        }
                        if (!InsideModule(wFormPanel.Module, baseModule))
                            continue;
                        // Panels already somewhere in the menu are not added again.
                        if (_allObjects.Contains(wFormPanel))
                            continue;

                        FormDesignerPart part = wFormPanel.Parts.Get<FormDesignerPart>();
                        if (part == null)
                            continue;
                        // Only designer roots that are web forms carry the IncludeInMenu flag
                        // checked next, and other roots are skipped.
                        BaseDesignerRootNode at = part.RootElement as BaseDesignerRootNode;
                        if (!(at is WebFormNode))
                            continue;
                        if (!(at as WebFormNode).IncludeInMenu)
                            continue;

                        objectsCount = 0;
                        AddObjectToMenu(BaseElement.Instance.Model, currentNode, wFormPanel);
                    }
                    catch (Exception ex)
                    {
                        Services.CommonServices.Output.AddErrorLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuErrorProcessingWP, wFormPanel.Name));
                        ((IOutputTargetPlus)Services.CommonServices.Output).AddErrorLine(ex);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddGarroTixObjects(MenuLevel currentNode)
        {
            // An instance is kept only if its module lies inside the level's base module. Its
            // transactions' work-with elements flagged for the menu are then resolved to web
            // panels by name within the instance's module.
            List<GarroTixInstance> allInstances = GarroTixCache.AllInstances(BaseElement.Instance.Model);
            Module baseModule = currentNode.GetBaseModule();
            Services.CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances);
            foreach (GarroTixInstance inst in allInstances)
            {
                if (InsideModule(inst.Module, baseModule))
                {
                    foreach (TransactionElement trn in inst.Transactions)
                    {
                        foreach (WorkWithElement ww in trn.WorkWiths)
                        {
                            if (!ww.IncludeInMenu)
                                continue;
                            WebPanel wFormPanel = WorkWithToWebPanel(BaseElement.Instance.Model, inst.Module, ww.Name);
                            if (_allObjects.Contains(wFormPanel))
                                continue;
                            // When the lookup finds no panel, that work-with is skipped.
                            if(wFormPanel != null)
                                AddObjectToMenu(BaseElement.Instance.Model, currentNode, wFormPanel);
                        }
                    }
                }

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveScanObjects()
        {
            // Removes from their parent MenuLevel the scanned entries whose IncludeInMenu now
            // reports false, then prints either a no-removal line or the count.
            _currentObjectRemoved = 0;
            using (IEnumerator<WebObjectElement> webObj = _ScanObjects.GetEnumerator())
                while (webObj.MoveNext())
                {
                    WebObjectElement webObjElem = webObj.Current;

                    if (!webObjElem.IncludeInMenu())
                    {
                        MenuLevel level = webObjElem.Parent as MenuLevel;

                        Services.CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuRemovingWP, webObjElem.GxobjectName));

                        _currentObjectRemoved++;

                        level.RemoveWebObject(webObjElem);
                    }
                }
            if (_currentObjectRemoved == 0)
                Services.CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuNoWPRemoved);

            else
                Services.CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
        {
            // The cast assumes that the object found under that qualified name is a WebPanel.
            return (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
        }

        /// <summary>
        /// Resolves a panel by module and name and adds it, and a name that resolves to nothing is
        /// ignored without a message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
        {
            WebPanel webPanel = (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));

            if (webPanel == null)
                return;

            AddObjectToMenu(model, menuLevel, webPanel);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddWebPanelMessage(WebPanel webPanel)
        {
            Services.CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingWP, webPanel.Name));
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
        {
            // Panels in the root module have no module path, so they go straight into the given
            // level.
            if (webPanel.Module.IsRoot)
            {
                AddWebPanelMessage(webPanel);
                level.AddWebObjectByScan(webPanel);
                _currentObjectAdded++;
                return;
            }

            MenuLevel currentLevel = null;
            // The path is measured from the pattern instance's own module, not from the level's
            // base module used for filtering.
            Stack<Module> reverseModulePath = GetModulePath(webPanel.Module, BaseElement.Instance.Module);

            currentLevel = level;
            // Enumerating a Stack yields the last item pushed first, which is the outermost
            // module. For example, a panel in module A.B.C with instance module A gives a stack
            // pushed C then B, enumerated B then C. The panel then lands under level, B, C,
            // reusing submenus whose Code equals the module name and creating missing ones.
            foreach (Module module in reverseModulePath)
            {
                MenuLevel subMenu = null;
                if (currentLevel.SubMenus() != null)
                    subMenu = currentLevel.SubMenus().Find(
                        subMenuElement => subMenuElement.Code == (module.Name));
                if (subMenu != null)
                {
                    currentLevel = subMenu;
                    continue;
                }
                // When a submenu with this module's name already exists elsewhere in the snapshot,
                // the panel is not added at all, so no second submenu with the same code is
                // created.
                if (_allSubMenuCodes.Contains(module.Name))
                    return;
                currentLevel = AddSubMenuToMenu(currentLevel, module.Name);

            }
            if (currentLevel != null)
            {
                AddWebPanelMessage(webPanel);
                currentLevel.AddWebObjectByScan(webPanel);
                _currentObjectAdded++;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddSubMenuMessage(string subMenu)
        {
            Services.CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingSubMenu, subMenu));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
        {
            AddSubMenuMessage(p);
            _currentSubMenuAdded++;
            return level.AddSubMenuByScan(p);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Stack<Module> GetModulePath(Module module, Module baseModule)
        {
            Stack<Module> stack = new Stack<Module>();
            if (module.IsRoot)
                return stack;

            if (baseModule == module)
                return stack;

            // A cached stack is returned as the same object, and enumerating a Stack does not pop
            // it, so the foreach in AddObjectToMenu leaves it intact.
            if (_moduleCache.ContainsKey(module.Guid))
                return _moduleCache[module.Guid];
            stack.Push(module);

            GetModulePath(module.Module, baseModule, stack);
            // The cache key is only the module, so an entry reflects the baseModule of the first
            // call, and each caller in this class passes the instance module.
            _moduleCache.Add(module.Guid, stack);
            return stack;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
        {
            if (!module.IsRoot && module != baseModule)
            {
                stack.Push(module);
                GetModulePath(module.Module, baseModule, stack);
            }
            return;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool InsideModule(Module module, Module baseModule)
        {
            if (module.Guid == baseModule.Guid)
                return true;
            if (_moduleCache.ContainsKey(module.Guid))
                return true;
            if (module.IsRoot)
                return false;
            return InsideModule(module.Module, baseModule);
        }

        /// <summary>
        /// Counters for the summary lines, reset at the start of each Exec.
        /// </summary>
        private int _currentObjectAdded = 0;
        private int _currentSubMenuAdded = 0;
        private int _currentObjectRemoved = 0;

        private IEnumerable<WebObjectElement> _ScanObjects;
        /// <summary>
        /// Panels already on the menu, used to skip duplicates in both add passes.
        /// </summary>
        private HashSet<WebPanel> _allObjects;
        /// <summary>
        /// Submenu codes present in the menu before the scan.
        /// </summary>
        private HashSet<string> _allSubMenuCodes;
        /// <summary>
        /// Maps a module Guid to its path below the instance module; GetModulePath fills it and
        /// InsideModule consults it.
        /// </summary>
        private Dictionary<Guid, Stack<Module>> _moduleCache;
    }
}
