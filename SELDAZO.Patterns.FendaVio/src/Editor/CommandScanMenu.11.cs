/*
 * Scans the knowledge base to rebuild one menu level of a menu pattern instance. It first drops
 * scanned entries whose objects no longer ask to be in a menu. It then adds the work-with panels
 * of entity-service instances and the designer web panels that sit in the level's base module or
 * below it. Each added panel goes into a chain of submenus that mirrors its module path under the
 * base module, and missing submenus are created on the way. Exec runs these passes in order,
 * shares running counters and a per-run module path cache with the helpers, then saves the
 * instance and prints totals.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using LanviRa.Resources;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    #region Commands
    
    partial class CommandScanMenu : PatternEditorCommand
    {
        /// <summary>
        /// Maps a module Guid to its module path below the base module, so panels from the same
        /// module reuse one stack. InsideModule also treats any module with an entry as being
        /// inside the base module. It is recreated on each Exec, so entries never outlive one run.
        /// </summary>
        private Dictionary<Guid, Stack<Module>> _moduleCache;

        public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
        {
            IOutputTarget outData = CommonServices.Output;

            outData.Clear();

            // The counters are reset on each run because the helpers only ever increment them and
            // the final report reads them.
            _currentObjectAdded = 0;
            _currentObjectRemoved = 0;
            _currentSubMenuAdded = 0;
            _moduleCache = new Dictionary<Guid, Stack<Module>>();

            // Menu changes made below go through patternInstance and reach the pattern instance
            // only when SaveTo runs at the end.
            FendaVioInstance patternInstance = (FendaVioInstance)FendaVioInstance.FastLoad(((PatternInstanceElement)this.BaseElement).Instance as PatternInstance);
            _allObjects = patternInstance.GetAllWebObjects();
            _allSubMenuCodes = patternInstance.GetAllSubMenuCodes();

            // Resolves the menu level on which the command was invoked; its base module bounds
            // every scan below.
            MenuLevel currentNode = patternInstance.GetElement<MenuLevel>(this.BaseElement as Jalnora.Packages.Patterns.Objects.PatternInstanceElement);
            _ScanObjects = currentNode.GetScanObjects();

            outData.StartSection(Messages.FendaVioScanMenuSection);

            outData.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
            // Removal runs first, in its own subsection, before anything is added.
            RemoveScanObjects();
            outData.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

            // agregar objetos del construidor de servicios de entidades *K2B*
            AddGarroTixObjects(currentNode);

            // The entity-service count is captured and the counter is zeroed, so the next pass
            // counts only designer panels; both values feed the report lines below.
            int esObjectsAdded = _currentObjectAdded;

            _currentObjectAdded = 0;

            // This ends the section that AddGarroTixObjects started.
            outData.EndSection(Messages.FendaVioScanMenuEsInstances, true);

            outData.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
            AddWebPanelDesignerObjects(currentNode);

            int wpObjectsAdded = _currentObjectAdded;

            outData.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

            // Saving comes after the removal pass and both add passes, so all of their menu
            // changes are persisted together.
            patternInstance.SaveTo(((PatternInstanceElement)this.BaseElement).Instance as PatternInstance);

            outData.AddLine(String.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
            outData.AddLine(String.Format(Messages.FendaVioScanMenuESAdded, esObjectsAdded));
            outData.AddLine(String.Format(Messages.FendaVioScanMenuPELRETECAdded, wpObjectsAdded));
            // Unlike the object counter, the submenu counter accumulates across both add passes.
            outData.AddLine(String.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));

            outData.EndSection(Messages.FendaVioScanMenuSection, true);
        }

        // add web panel designer dependent objects
        private void AddWebPanelDesignerObjects(MenuLevel currentNode)
        {
            Module baseModule = (Module)currentNode.GetBaseModule();
            KBModel model = ((PatternInstanceElement)this.BaseElement).Instance.Model;

            // A progress line is printed after every 10 consecutive panels without an addition.
            // For example, 25 panels with none added print two lines, at the 10th and at the 20th.
            int objectsChange = 10;
            int currentObjectsChange = 0;

            // iterar por todos los paneles web en el módulo y SUS submódulos
            IEnumerator<KBObject> objectsEnum = FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, model).GetEnumerator();

            try
            {
                while (objectsEnum.MoveNext())
                {
                    WebPanel webPanel = ((WebPanel)objectsEnum.Current);

                    // Any exception while checking or adding a single panel is reported with the
                    // panel's name, and the loop moves on to the next panel.
                    try
                    {
                        currentObjectsChange++;

                        if (currentObjectsChange == objectsChange)
                        {
                            // reset counter
                            currentObjectsChange = 0;
                            CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
                        }

                        // skip if this object doesn't belong to the starting menu

                        if (!InsideModule(webPanel.Module, baseModule))
                            continue;

                        // si este panel web ya está en el construidor de menú, saltear
                        if (_allObjects.Contains(webPanel))
                            continue;

                        // Panels with no designer part, with a root that is not a web form node,
                        // or with a form not marked for menu inclusion are skipped in turn.
                        FormDesignerPart formDesignerPart = webPanel.Parts.Get<FormDesignerPart>();

                        if (formDesignerPart == null)
                            continue;

                        BaseDesignerRootNode root = (BaseDesignerRootNode)formDesignerPart.RootElement;

                        if (!(root is WebFormNode))
                            continue;

                        if (!((WebFormNode)root).IncludeInMenu)
                            continue;

                        // An addition restarts the progress counter, so progress lines appear only
                        // during long runs of skipped panels.
                        currentObjectsChange = 0;

                        AddObjectToMenu(model, currentNode, webPanel);
                    }
                    catch (Exception ex)
                    {
                        CommonServices.Output.AddErrorLine(String.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
                        ((IOutputTargetPlus)CommonServices.Output).AddErrorLine(ex);
                    }
                }
            }
            finally
            {
                // The enumerator is disposed here by hand because it is walked with MoveNext
                // rather than with foreach.
                if (objectsEnum != null)
                    objectsEnum.Dispose();
            }
        }

        // add *K2B*entity services dependeant objects
        private void AddGarroTixObjects(MenuLevel currentNode)
        {
            KBModel model = ((PatternInstanceElement)this.BaseElement).Instance.Model;
            List<GarroTixInstance> garroTixInstances = GarroTixCache.AllInstances(model);
            Jalnora.Architecture.Common.Objects.Module baseModule = (Jalnora.Architecture.Common.Objects.Module)currentNode.GetBaseModule();

            // Opens the entity-service section, which Exec closes after this method returns.
            CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);

            // Instances outside the base module are skipped. For the others, each work-with marked
            // for the menu is resolved to a web panel of the same name in the instance's module.
            foreach (GarroTixInstance instance in garroTixInstances)
            {
                // beginning module check
                if (!InsideModule(instance.Module, baseModule))
                    continue;

                // check works
                foreach (TransactionElement transaction in instance.Transactions)
                {
                    foreach (WorkWithElement workWith in transaction.WorkWiths)
                    {
                        if (!workWith.IncludeInMenu)
                            continue;

                        WebPanel panel = WorkWithToWebPanel(model, instance.Module, workWith.Name);

                        // Work-withs with no matching web panel in the model are skipped without
                        // any message.
                        if (panel == null)
                            continue;

                        if (_allObjects.Contains(panel))
                            continue;

                        AddObjectToMenu(model, currentNode, panel);
                    }
                }
            }
        }

        /// <summary>
        /// Only scanned entries that no longer report IncludeInMenu are removed, each from its own
        /// parent menu level; entries still included are left as they are.
        /// </summary>
        private void RemoveScanObjects()
        {
            _currentObjectRemoved = 0;

            foreach (WebObjectElement removedObject in _ScanObjects)
            {
                if ((removedObject.IncludeInMenu()))
                {
                    continue;
                }
                MenuLevel objectParent = removedObject.Parent as MenuLevel;
                CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuRemovingWP, removedObject.GxobjectName));
                _currentObjectRemoved++;
                objectParent.RemoveWebObject(removedObject);
            }

            // Picks the "none removed" message for zero; otherwise it reports the count.
            if (_currentObjectRemoved == 0)
            {
                CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
            }
            else
            {
                CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
            }
        }

        /// <summary>
        /// Looks up the panel by its module-qualified name; callers treat a null result as no
        /// panel.
        /// </summary>
        private WebPanel WorkWithToWebPanel(KBModel model, Module module, String objectName)
        {
            return WebPanel.Get(model, new QualifiedName(module, objectName));
        }

        /// <summary>
        /// Resolves a panel by module and name and hands it to the main overload only when it is
        /// found.
        /// </summary>
        private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, String objectName)
        {
            WebPanel webPanel = (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));

            if (webPanel != null)
                AddObjectToMenu(model, menuLevel, webPanel);
        }

        private void AddWebPanelMessage(WebPanel webPanel)
        {
            CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
        }

        /// <summary>
        /// Añade un panel web a un men&uacute;.
        /// </summary>
        private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
        {
            // Panels in the root module go straight into level. Otherwise the module path from
            // just below the base module down to the panel's module is walked: the code descends
            // into the submenu whose code equals each module name and creates that submenu when it
            // is absent. Example: with base B and a panel in B/X/Y, the path is X then Y; if level
            // has X but X has no Y, then Y is created under X and the panel goes into Y.
            MenuLevel currentLevel = level;

            if (!webPanel.Module.IsRoot)
            {
                // GetModulePath pushes the panel's module first and its ancestors after it, so
                // enumerating the stack yields the outermost module first.
                Stack<Module> webPanelModulePath = GetModulePath(webPanel.Module, (Module)level.GetBaseModule());
                foreach (Module module in webPanelModulePath)
                {
                    MenuLevel nextMenuLevel = null;
                    // A null submenu list is treated the same as having no matching submenu.
                    if (currentLevel.SubMenus() != null)
                    {
                        nextMenuLevel = currentLevel.SubMenus().Find(delegate(SubMenuElement subMenuElement)
                        {
                            return subMenuElement.Code == module.Name;
                        });
                    }
                    ;
                    // When the code already exists elsewhere in the instance but not under this
                    // level, the panel is not added at all, rather than a second submenu with that
                    // code being created.
                    if (nextMenuLevel != null)
                    {
                        // Ok, el submen&uacute; de este m&oacute;dulo ya existe. Pasamos entonces al siguiente
                        // nivel de men&uacute;.
                        currentLevel = nextMenuLevel;
                    }
                    else if (_allSubMenuCodes.Contains(module.Name))
                    {
                        // Ya existe, evitamos la creaci&oacute;n de uno nuevo.
                        return;
                    }
                    else
                    {
                        // No, no existe el submen&uacute; para este m&oacute;dulo, entonces creamos uno.
                        currentLevel = AddSubMenuToMenu(currentLevel, module.Name);
                    }
                    ;
                }
                ;
                // A null level from submenu creation ends the method without adding the panel.
                if (currentLevel == null)
                    return;

                // Agregamos el panel web al men&uacute;.
                AddWebPanelMessage(webPanel);
                currentLevel.AddWebObjectByScan(webPanel);
                _currentObjectAdded++;
            }
            else
            {
                AddWebPanelMessage(webPanel);
                level.AddWebObjectByScan(webPanel);
                _currentObjectAdded++;
            }
            ;
        }

        private void AddSubMenuMessage(string subMenu)
        {
            CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
        }

        /// <summary>
        /// Creates a submenu coded with the module name under level, counts it, and returns it as
        /// the next level to descend into.
        /// </summary>
        private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
        {
            AddSubMenuMessage (p);
            _currentSubMenuAdded++;
            return ((MenuLevel)(level.AddSubMenuByScan(p)));
        }

        /// <summary>
        /// Returns an empty stack for a root module or the base module itself. Otherwise it builds
        /// the full path, caches it under the module's Guid, and returns that same stack instance
        /// to later callers, which only enumerate it.
        /// </summary>
        private Stack<Module> GetModulePath(Module module, Module baseModule)
        {
            Stack<Module> modules = new Stack<Module>();

            // si el módulo es raíz (no debería pasar de acá), salimos
            if (module.IsRoot)
                return modules;

            // si es el módulo base, retornamos (no está en el path!)
            if (baseModule == module)
                return modules;

            if (_moduleCache.ContainsKey(module.Guid))
                return _moduleCache[module.Guid];

            modules.Push(module);

            // obtenemos el módulo padre
            GetModulePath(module.Module, baseModule, modules);

            _moduleCache.Add(module.Guid, modules);

            return modules;
        }

        /// <summary>
        /// Climbs through parent modules and pushes each one, stopping at the root or the base
        /// module, neither of which is pushed.
        /// </summary>
        private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
        {
            if (module.IsRoot)
                return;

            if (module == baseModule)
                return;

            stack.Push(module);

            GetModulePath(module.Module, baseModule, stack);
        }

        /// <summary>
        /// Walks up from module through its parents. It returns true on reaching the base module or
        /// any module already in the path cache, and false on null or a root module. Example: with
        /// base B, the module B/X/Y is checked as Y, then X, then B, and gives true.
        /// </summary>
        private bool InsideModule(Module module, Module baseModule)
        {
            while (true)
            {
                if (module == null)
                    return false;

                if (module.Guid == baseModule.Guid)
                    return true;

                if (_moduleCache.ContainsKey(module.Guid))
                    return true;

                if (module.IsRoot)
                    return false;

                module = module.Module;
            }
        }

        #region Overrides

        /// <summary>
        /// Caption shown for this command.
        /// </summary>
        public override string Text
        {
            get { return Messages.FendaVioScanMenuCaption; }
        }

        /// <summary>
        /// Icon shown for this command, converted to a bitmap on each read.
        /// </summary>
        public override System.Drawing.Image Image
        {
            get { return Icons.Prompt.ToBitmap(); }
        }
        #endregion
    }


    #endregion

    
}
