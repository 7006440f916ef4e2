/*
 * Rebuilds one menu level of a FendaVio pattern instance by scanning the knowledge base. Exec
 * drives the run: it drops menu entries that are no longer flagged for the menu, then adds
 * work-with panels from GarroTix instances and panels built with the web panel designer whose
 * modules lie under the level's base module, and finally saves the pattern and reports counts.
 * Panels are placed in nested submenus that mirror their module path. The counters, the known
 * objects, the submenu codes and the module path cache are fields shared by every helper, and Exec
 * resets or reloads them at the start of each run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Artech.Packages.Patterns.Custom;
using SELDAZO.Patterns.FendaVio;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Objects.Commons;
using Artech.Genexus.Common.Objects;
using GarmeLin.GarroTix;
using SELDAZO.Patterns.FendaVio.Editor;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    partial class CommandScanMenu : PatternEditorCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
        {
            IOutputTarget output = CommonServices.Output;
            output.Clear();
            // Counters and the path cache live on the command object, so each run starts them
            // fresh; otherwise totals and cached paths from an earlier run would carry over.
            _currentObjectAdded = 0;
            _currentObjectRemoved = 0;
            _currentSubMenuAdded = 0;
            _moduleCache = new Dictionary<Guid, Stack<Module>>();

            // Edits go to this in-memory pattern and reach the instance only through SaveTo after
            // both scan passes.
            FendaVioInstance menuPattern = FendaVioInstance.FastLoad(this.BaseElement.Instance as PatternInstance);
            // _allObjects lets both passes skip panels already on the menu, and _allSubMenuCodes
            // stops a new submenu from reusing a code that exists elsewhere in the pattern.
            _allObjects = menuPattern.GetAllWebObjects();
            _allSubMenuCodes = menuPattern.GetAllSubMenuCodes();
            MenuLevel currentNode = menuPattern.GetElement<MenuLevel>(this.BaseElement);
            _ScanObjects = currentNode.GetScanObjects();

            output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuSection);
            output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove);
            // Removal runs before either add pass, so the add passes see the trimmed menu levels.
            RemoveScanObjects();
            output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove, true);

            // AddGarroTixObjects opens the instances section itself, and Exec closes it below.
            AddGarroTixObjects(currentNode);
            // The count is taken and then reset so the designer pass is counted on its own.
            int esObjectsAdded = _currentObjectAdded;
            _currentObjectAdded = 0;
            var instancesER = LanviRa.Resources.Messages.FendaVioScanMenuEsInstances;
            output.EndSection(instancesER, true);

            var PELRETECObjects = LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects;
            output.StartSection(PELRETECObjects);
            AddWebPanelDesignerObjects(currentNode);
            int pelretecObjectsAdded = _currentObjectAdded;
            output.EndSection(PELRETECObjects, true);

            menuPattern.SaveTo(this.BaseElement.Instance as PatternInstance);
            output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
            output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuESAdded, esObjectsAdded));
            output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECAdded, pelretecObjectsAdded));
            output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
            output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuSection, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddWebPanelDesignerObjects(MenuLevel currentNode)
        {
            IOutputTarget output = CommonServices.Output;
            Module baseModule = currentNode.GetBaseModule();
            // Progress is shown only as a periodic notice instead of one line per panel examined.
            int index = 0;
            int maxCount = 10;
            using (var pelretecInstances = FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, this.BaseElement.Instance.Model).GetEnumerator())
            {
                while (pelretecInstances.MoveNext())
                {
                    WebPanel webPanel = (WebPanel)pelretecInstances.Current;
                    try
                    {
                        index++;
                        // The tenth panel examined since the last notice or addition prints a
                        // notice; index also resets when a panel is added, so nine skipped panels
                        // followed by a tenth print exactly one line.
                        if (index == maxCount)
                        {
                            index = 0;
                            output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuAnalizingWP);
                        }
                        // Only panels in the base module's subtree that are not already on the
                        // menu are considered.
                        if (InsideModule(webPanel.Module, baseModule) && !_allObjects.Contains(webPanel))
                        {
                            FormDesignerPart part = webPanel.Parts.Get<FormDesignerPart>();
                            if (null != part)
                            {
                                BaseDesignerRootNode rootElement = part.RootElement;
                                // A panel is added only when its designer root is a web form
                                // flagged IncludeInMenu.
                                if (rootElement is WebFormNode && (rootElement as WebFormNode).IncludeInMenu)
                                {
                                    index = 0;
                                    AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, webPanel);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one panel is reported with its name and the exception, and
                        // the loop goes on to the next panel.
                        output.AddErrorLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
                        ((IOutputTargetPlus)output).AddErrorLine(ex);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddGarroTixObjects(MenuLevel currentNode)
        {
            List<GarroTixInstance> instances = GarroTixCache.AllInstances(this.BaseElement.Instance.Model);
            Module baseModule = currentNode.GetBaseModule();
            CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances);

            // Walks instance, transaction and work-with in turn, and uses only instances whose
            // module is inside the base module.
            foreach (GarroTixInstance instance in instances)
            {
                if (InsideModule(instance.Module, baseModule))
                {
                    foreach (TransactionElement transaction in instance.Transactions)
                    {
                        foreach (WorkWithElement work in transaction.WorkWiths)
                        {
                            if (work.IncludeInMenu)
                            {
                                // The work-with name is looked up as a web panel in the instance's
                                // module; a missing panel yields null and is skipped.
                                WebPanel webPanel = WorkWithToWebPanel(this.BaseElement.Instance.Model, instance.Module, work.Name);
                                if (webPanel != null)
                                {
                                    if (!_allObjects.Contains(webPanel))
                                    {
                                        AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, webPanel);
                                        // Recording the panel keeps a later work-with or the
                                        // designer pass from adding it a second time.
                                        _allObjects.Add(webPanel);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveScanObjects()
        {
            IOutputTarget output = CommonServices.Output;
            _currentObjectRemoved = 0;
            foreach (WebObjectElement webObject in _ScanObjects)
            {
                // Entries still flagged for the menu are kept; every other scanned entry is
                // removed through its owning level and counted.
                if (webObject.IncludeInMenu())
                {
                    continue;
                }
                MenuLevel ownerMenu = webObject.Parent as MenuLevel;
                output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuRemovingWP, webObject.GxobjectName));
                _currentObjectRemoved++;
                ownerMenu.RemoveWebObject(webObject);
            }
            // Either the count or a "none removed" line is printed, so the section is never left
            // empty.
            if (_currentObjectRemoved != 0)
            {
                output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
            }
            else
            {
                output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuNoWPRemoved);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
        {
            // The name is qualified by module, so panels with the same name in other modules are
            // not matched.
            return (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, String objectName)
        {
            // Resolves the panel by module and name first and adds nothing when it does not exist.
            WebPanel webPanel = (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
            if (webPanel != null)
            {
                AddObjectToMenu(model, menuLevel, webPanel);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddWebPanelMessage(WebPanel webPanel)
        {
            IOutputTarget output = CommonServices.Output;
            output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingWP, webPanel.Name));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
        {
            // Starting at the given level, each module on the path selects or creates one submenu.
            // For a panel in Sales.Orders with base Sales, the path is just Orders: an existing
            // submenu coded Orders is reused, and otherwise one is created unless the code Orders
            // already exists elsewhere.
            MenuLevel currentLevel = level;
            // Panels in the root module go straight into the given level, with no submenus.
            if (webPanel.Module.IsRoot)
            {
                AddWebPanelMessage(webPanel);
                currentLevel.AddWebObjectByScan(webPanel);
                _currentObjectAdded++;
                return;
            }
            // The path is taken relative to the pattern instance's module, and the stack
            // enumerates the outermost module first.
            Stack<Module> modulePath = GetModulePath(webPanel.Module, this.BaseElement.Instance.Module);
            foreach (Module module in modulePath)
            {
                MenuLevel subMenu = null;
                if (currentLevel.SubMenus() != null)
                {
                    // Submenus are matched by their Code against the module name.
                    subMenu = currentLevel.SubMenus().Find(subMenuElement => subMenuElement.Code == module.Name);
                }
                if (subMenu != null)
                {
                    currentLevel = subMenu;
                    continue;
                }
                // When the code already belongs to another submenu in the pattern, the panel is
                // neither added nor counted.
                if (_allSubMenuCodes.Contains(module.Name))
                {
                    return;
                }
                // The new submenu becomes the current level, so deeper modules on the path nest
                // inside it.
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
            IOutputTarget output = CommonServices.Output;
            output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingSubMenu, subMenu));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
        {
            AddSubMenuMessage(p);
            // Each created submenu is counted for the summary Exec prints.
            _currentSubMenuAdded++;
            return level.AddSubMenuByScan(p);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Stack<Module> GetModulePath(Module module, Module baseModule)
        {
            // Builds the chain from the module up to, but excluding, the base module or root. For
            // A.B.C with base A, C is pushed and then B, so enumeration yields B then C.
            Stack<Module> modulePath = new Stack<Module>();
            // Root and base modules get a new empty stack that is not cached, which makes the
            // caller add the panel directly to its starting level.
            if (module.IsRoot)
            {
                return modulePath;
            }
            if (baseModule == module)
            {
                return modulePath;
            }
            if (_moduleCache.ContainsKey(module.Guid))
            {
                // The cached stack instance is shared by every later panel in the same module;
                // callers only enumerate it.
                return _moduleCache[module.Guid];
            }
            modulePath.Push(module);
            // The overload pushes each ancestor in turn until it reaches the root or the base.
            GetModulePath(module.Module, baseModule, modulePath);
            _moduleCache.Add(module.Guid, modulePath);
            return modulePath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
        {
            // module.Module is the parent, so the recursion climbs one level per call.
            if (!module.IsRoot && module != baseModule)
            {
                stack.Push(module);
                GetModulePath(module.Module, baseModule, stack);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool InsideModule(Module module, Module baseModule)
        {
            // Modules are compared by Guid. For A.B.C with base A, the walk checks C, then B, then
            // A and returns true; with base D it reaches the root and returns false.
            if (module.Guid == baseModule.Guid)
            {
                return true;
            }
            // A module whose path is already in the cache is treated as inside without walking
            // further up.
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

        public override String Text
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The command's caption comes from the resource messages.
                return LanviRa.Resources.Messages.FendaVioScanMenuCaption;
            }
        }

      
        public override Image Image
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get 
            {
                // The icon is converted to a new bitmap on each read.
                return Icons.Prompt.ToBitmap();
            }
        }
    }
}
