/*
 * Rebuilds the web-object entries of a menu level by scanning the model, then saves the result.
 * Exec first drops scanned entries that are no longer flagged for the menu. It then adds work-with
 * panels of GarroTix instances, followed by web panels from the designer generator, that lie under
 * the level's base module. Each added panel is placed in nested submenus that mirror its module
 * path below the instance module, creating missing submenus as needed. Counters, the module-path
 * cache and the object and code lists are fields set up by Exec and shared by every helper it
 * calls.
 */
using System.Collections.Generic;
using System.Drawing;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix;
using LanviRa.Resources;
using LanviRa.Utils;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    /// <summary>
    /// Comando del editor.
    /// </summary>
	internal partial class CommandScanMenu : PatternEditorCommand
	{
        /// <summary>
        /// Ejecuta el comando.
        /// </summary>
        /// <param name="cmdData">Un objeto CommandData que contiene datos asociados con la ejecución de este comando.</param>
		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
		    IOutputTarget output = CommonServices.Output;
            output.Clear();
            // Every counter and the module-path cache are reset here, so each run reports its own
            // totals and never reuses paths from an earlier run.
            _currentObjectAdded = 0;
            _currentObjectRemoved = 0;
            _currentSubMenuAdded = 0;
            _moduleCache = new Dictionary<System.Guid, Stack<Module>>();

			FendaVioInstance e = FendaVioInstance.FastLoad(BaseElement.Instance);
            // These snapshots are taken before any change and are not refreshed during the run, so
            // objects and submenu codes added now are not in them.
            _allObjects = e.GetAllWebObjects();
            _allSubMenuCodes = e.GetAllSubMenuCodes();
            MenuLevel p = e.GetElement<MenuLevel>(BaseElement);
            _ScanObjects = p.GetScanObjects();

            output.StartSection(Messages.FendaVioScanMenuSection);
            output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
            RemoveScanObjects();
            output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

            // AddGarroTixObjects opens the EsInstances section itself, and it is closed here, so
            // that call must stay between this line and the EndSection below.
            AddGarroTixObjects(p);
            int entityServicesAdded = _currentObjectAdded;
            // The shared counter is read and then cleared so the GarroTix total and the designer
            // total are reported separately; the submenu counter is not cleared and totals both
            // phases.
            _currentObjectAdded = 0;
            output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

            output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
            AddWebPanelDesignerObjects(p);
            int webPanelDesignerAdded = _currentObjectAdded;
            output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

            // Nothing above is persisted until this save.
            e.SaveTo(BaseElement.Instance);

            output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
            output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, entityServicesAdded));
            output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, webPanelDesignerAdded));
            output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
            output.EndSection(Messages.FendaVioScanMenuSection, true);
		}

        /// <summary>
        /// Walks the designer generator's web panels and adds each one that passes every filter,
        /// using the same placement rules as the GarroTix phase.
        /// </summary>
        private void AddWebPanelDesignerObjects(MenuLevel currentNode)
        {
            Module moduleBase = (currentNode.GetBaseModule());
            IEnumerator<KBObject> e = FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, BaseElement.Instance.Model).GetEnumerator();
            // Progress output: a line is written once every 10 panels in a row that are not added,
            // because adding a panel also resets s.
            int p = 10;
            int s = 0;
            try
            {
                while (e.MoveNext())
                {
                    WebPanel v = (WebPanel)e.Current;
                    s++;
                    try
                    {
                        if (s == p)
                        {
                            s = 0;
                            CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
                        }
                        // The checks run from cheapest to costliest, and any failure moves on to
                        // the next panel.
                        if (!InsideModule(v.Module, moduleBase))
                        {
                            continue;
                        }
                        if (_allObjects.Contains(v))
                        {
                            continue;
                        }
                        FormDesignerPart part = v.Parts.Get<FormDesignerPart>();
                        if (part == null)
                        {
                            continue;
                        }
                        BaseDesignerRootNode root = (BaseDesignerRootNode)part.RootElement;
                        // Only a WebFormNode root whose IncludeInMenu flag is set is added; any
                        // other root type is skipped.
                        if (!(root is WebFormNode) || !((WebFormNode)root).IncludeInMenu)
                        {
                            continue;
                        }
                        s = 0;
                        AddObjectToMenu(BaseElement.Instance.Model, currentNode, v);
                    }
                    catch (System.Exception exception)
                    {
                        CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, v.Name));
                        ((IOutputTargetPlus)CommonServices.Output).AddErrorLine(exception);
                    }
                }
            }
            finally
            {
                // The enumerator is disposed even when a cast or MoveNext throws outside the
                // per-panel try.
                if (e != null)
                    ((System.IDisposable)e).Dispose();
            }
        }

        /// <summary>
        /// Adds the work-with panels flagged IncludeInMenu from every cached GarroTix instance
        /// whose module lies inside the level's base module.
        /// </summary>
        private void AddGarroTixObjects(MenuLevel currentNode)
        {
            List<GarroTixInstance> instances = GarroTixCache.AllInstances(BaseElement.Instance.Model);
            Module baseModule = (currentNode.GetBaseModule());

            CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);
            foreach (GarroTixInstance garroTixInstance in instances)
            {
                if (InsideModule(garroTixInstance.Module, baseModule))
                {
                    foreach (TransactionElement element in garroTixInstance.Transactions)
                    {
                        foreach (WorkWithElement workWith in element.WorkWiths)
                        {
                            WebPanel wp = null;
                            if (workWith.IncludeInMenu)
                            {
                                // The panel is resolved by the work-with name inside the
                                // instance's own module, and a name that does not resolve gives
                                // null and is skipped.
                                wp = WorkWithToWebPanel(BaseElement.Instance.Model, garroTixInstance.Module, workWith.Name);
                                if (wp != null && !_allObjects.Contains(wp))
                                    AddObjectToMenu(BaseElement.Instance.Model, currentNode, wp);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes every scanned entry whose IncludeInMenu is now false from its parent level, then
        /// reports either a "none" line or the count.
        /// </summary>
        private void RemoveScanObjects()
        {
            _currentObjectRemoved = 0;
            foreach (var item in _ScanObjects)
            {
                if (item.IncludeInMenu())
                    continue;

                // The parent is taken to be a MenuLevel, because RemoveWebObject is called on it
                // without a null check.
                MenuLevel parent = item.Parent as MenuLevel;

                CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, item.GxobjectName));
                _currentObjectRemoved++;
                parent.RemoveWebObject(item);
            }
            if (_currentObjectRemoved == 0)
            {
                CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
                return;
            }
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
        }

        private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
        {
            return (WebPanel)WebPanel.Get(model, new QualifiedName(module,objectName));
        }

        /// <summary>
        /// Looks up a web panel by module and name and adds it through the overload below; nothing
        /// happens if it is not found.
        /// </summary>
        private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
        {
            WebPanel webPanel = (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
            if (webPanel != null)
                AddObjectToMenu(model, menuLevel, webPanel);
        }

        private void AddWebPanelMessage(WebPanel webPanel)
        {
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
        }

        /// <summary>
        /// Root-module panels go straight into the given level. Any other panel follows its module
        /// path, reusing a matching submenu at each step or creating one.
        /// </summary>
        private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
        {
            MenuLevel current = null;
            if (webPanel.Module.IsRoot)
            {
                AddWebPanelMessage(webPanel);
                level.AddWebObjectByScan(webPanel);
                _currentObjectAdded++;
            }
            else 
            {
                // Example: with instance module B and panel module B.X.Y, the path holds X then Y,
                // so submenu X is found or created under level and Y under X. If the panel's
                // module is B itself, the path is empty and the panel goes into level.
                Stack<Module> fullModule = GetModulePath(webPanel.Module, BaseElement.Instance.Module);
                current = level;
                foreach (Module module in fullModule)
                {
                    SubMenuElement submenu = null;
                    if (current.SubMenus() != null)
                        submenu = current.SubMenus().Find(subMenuElement => subMenuElement.Code == module.Name);

                    if (submenu != null)
                    {
                        current = submenu;
                        continue;
                    }

                    // A code that already exists elsewhere in the menu is not created again here,
                    // so the whole panel is left out of the menu.
                    if (_allSubMenuCodes.Contains(module.Name))
                        return;
                    current = AddSubMenuToMenu(current, module.Name);
                }
                // This guards against AddSubMenuByScan returning null.
                if (current == null)
                    return;
                AddWebPanelMessage(webPanel);
                current.AddWebObjectByScan(webPanel);
                _currentObjectAdded++;
            }
        }

        private void AddSubMenuMessage(string subMenu)
        {
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
        }
        
        /// <summary>
        /// Creates a submenu with code p, logs it and counts it; the result is cast to MenuLevel so
        /// the walk can descend into it.
        /// </summary>
        private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
        {
            AddSubMenuMessage(p);
            _currentSubMenuAdded++;
            return (MenuLevel)level.AddSubMenuByScan(p);
        }

        /// <summary>
        /// Builds the chain of modules from the given module up to, but not including, the root or
        /// baseModule. Pushing innermost first makes a foreach yield outermost first. Results are
        /// cached per module Guid, and the same Stack instance is returned on a cache hit.
        /// </summary>
        private Stack<Module> GetModulePath(Module module, Module baseModule)
        {
            Stack<Module> stack = new Stack<Module>();
            if (module.IsRoot)
                return stack;
            if (baseModule == module)
                return stack;
            if (_moduleCache.ContainsKey(module.Guid))
                return _moduleCache[module.Guid];

            stack.Push(module);
            GetModulePath(module.Module, baseModule, stack);
            _moduleCache.Add(module.Guid, stack);
            
            return stack;
        }

        /// <summary>
        /// Recursive helper that keeps pushing parents until it reaches the root or baseModule.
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
        /// Walks parent modules until it matches baseModule by Guid, which gives true, or reaches
        /// the root, which gives false; a null module gives false.
        /// </summary>
        private bool InsideModule(Module module,Module baseModule)
        {
            if (module == null)
                return false;
            if (module.Guid == baseModule.Guid)
                return true;
            // A module that already has a cached path is accepted without walking its parents.
            if (_moduleCache.ContainsKey(module.Guid))
                return true;
            if (module.IsRoot)
                return false;
            return InsideModule(module.Module, baseModule);
        }

        /// <summary>
        /// Caption shown for the command, read from resources.
        /// </summary>
        public override string Text
		{
			get {return LanviRa.Resources.Messages.FendaVioScanMenuCaption;}
		}

		/// <summary>
		/// A new bitmap is created from the Prompt icon on each read.
		/// </summary>
		public override Image Image
		{ 
			get{return LanviRa.Resources.Icons.Prompt.ToBitmap();}
		}
    }
}
