/*
 * Syncs one menu level of a pattern instance with the web panels in the model. Exec loads the
 * instance and takes snapshots into fields: the existing menu objects, the submenu codes and the
 * level's scan objects. It then removes entries that no longer ask to be in the menu and runs two
 * add passes. The first adds web panels from work-with elements of GarroTix instances, and the
 * second adds web panels built by the web panel designer. Both add passes go through
 * AddObjectToMenu, which rebuilds the module hierarchy below the level's base module as submenus.
 * A per-run module path cache is shared with InsideModule.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.ComparerHelper;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Helpers.Errors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Editor.UI;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.RaltaVio;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.Common.Ranking;
using Artech.Common.Framework.Selection;
using Artech.Common.Framework.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Common.Helpers;

using LanviRa.Resources;
using LanviRa.Utils;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	partial class CommandScanMenu: PatternEditorCommand
	{
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
            CommonServices.Output.Clear();
            // The counters are fields that live as long as the command object, so each run starts
            // them at zero to report only its own changes.
            _currentObjectAdded = 0;
            _currentObjectRemoved = 0;
            _currentSubMenuAdded = 0;
            // A new cache per run matters because cached paths are only valid for one base module,
            // and that module can differ between runs.
            _moduleCache = new Dictionary<Guid, Stack<Module>>();
            FendaVioInstance instance = FendaVioInstance.FastLoad(this.BaseElement.Instance as PatternInstance);
            // Taken before removal, so an object removed in this run is still in the snapshot and
            // both add passes skip it.
            _allObjects = instance.GetAllWebObjects();
            _allSubMenuCodes = instance.GetAllSubMenuCodes();
            MenuLevel currentNode = instance.GetElement<MenuLevel>(this.BaseElement);
            // Taken before the add passes, so entries added in this run are never checked for
            // removal.
            _ScanObjects = currentNode.GetScanObjects();
            CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);

            // remove objects no longer included in the menu
            CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
            RemoveScanObjects();
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

            // add entity services and web panels
            AddGarroTixObjects(currentNode);
            // The Work With count is saved and the counter reset, so the designer pass reports
            // only its own additions.
            int entityServicesAdded = _currentObjectAdded;
            _currentObjectAdded = 0;
            // This closes the section that AddGarroTixObjects opens, so the start and end
            // must stay paired across the two methods.
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

            CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
            AddWebPanelDesignerObjects(currentNode);
            // Counts only designer additions, because the counter was reset after the Work With
            // pass.
            int webPanelDesignerAdded = _currentObjectAdded;
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

            // save menu instance
            instance.SaveTo(this.BaseElement.Instance as PatternInstance);

            // output results
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
            // The removal count comes from RemoveScanObjects, and the submenu count covers
            // submenus created by both add passes.
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, entityServicesAdded));
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, webPanelDesignerAdded));
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
		}

        /// <summary>
        /// Adds every designer-built web panel that lies inside the level's base module, is not
        /// already in the menu, and whose root form node has IncludeInMenu set. An error on one
        /// panel is logged and the loop moves on to the next panel.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddWebPanelDesignerObjects(MenuLevel currentNode)
        {
            Module BaseModule = currentNode.GetBaseModule();
            // Every tenth panel since the last reset prints a progress line. For example, after
            // nine skipped panels the tenth prints and the count returns to 0.
            int totalToProcess = 10;
            int processedCount = 0;

            foreach (WebPanel WP in FormDesignerPart.GetObjects(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, this.BaseElement.Instance.Model))
            {
                try
                {
                    processedCount += 1;
                    if (processedCount == totalToProcess)
                    {
                        processedCount = 0;
                        CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
                    }
                    // Module checks come before the part lookup so that panels outside the base
                    // module are rejected cheaply.
                    if (!InsideModule(WP.Module, BaseModule))
                        continue;
                    if (_allObjects.Contains(WP))
                        continue;
                    FormDesignerPart pelretecGeneratorPart = WP.Parts.Get<FormDesignerPart>();
                    if (pelretecGeneratorPart == null)
                        continue;

                    BaseDesignerRootNode baseNode = pelretecGeneratorPart.RootElement;
                    if (!(baseNode is WebFormNode))
                        continue;
                    if (!(baseNode as WebFormNode).IncludeInMenu)
                        continue;
                    // Adding a panel restarts the progress count, so a progress line appears only
                    // after ten panels in a row with no addition.
                    processedCount = 0;

                    AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, WP);
                }
                catch (Exception e)
                {
                    // Only the panel name and the exception are reported, and the remaining panels
                    // are still processed.
                    CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, WP.Name));
                    ((IOutputTargetPlus)CommonServices.Output).AddErrorLine(e);
                }
            }
        }

        /// <summary>
        /// Opens the Work With output section, which Exec closes after this method returns.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddGarroTixObjects(MenuLevel currentNode)
        {
            List<GarroTixInstance> allInstances = GarroTixCache.AllInstances(this.BaseElement.Instance.Model);
            Module BaseModule = currentNode.GetBaseModule();
            CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);
            foreach (GarroTixInstance _instance in allInstances)
            {
                // Whole GarroTix instances outside the base module are skipped before their
                // transactions are visited.
                if (!InsideModule(_instance.Module, BaseModule))
                    continue;
                foreach (TransactionElement trn in _instance.Transactions)
                {
                    foreach (WorkWithElement workWith in trn.WorkWiths)
                    {
                        if (workWith.IncludeInMenu == false)
                            continue;
                        // The web panel is looked up by the work-with name inside the GarroTix
                        // instance's module. Null means there is no web panel with that name.
                        WebPanel wp = WorkWithToWebPanel(this.BaseElement.Instance.Model, _instance.Module, workWith.Name);
                        if (wp == null)
                            continue;
                        if (_allObjects.Contains(wp))
                            continue;

                        AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, wp);
                    }
                }
            }
        }

        /// <summary>
        /// Removes each scan object whose IncludeInMenu() is false from its parent menu level, then
        /// prints either a "none removed" line or the count.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RemoveScanObjects()
        {
            _currentObjectRemoved = 0;
            foreach (WebObjectElement channelElementToRemove in _ScanObjects)
            {
                if (channelElementToRemove.IncludeInMenu())
                    continue;
                MenuLevel ml = channelElementToRemove.Parent as MenuLevel;
                CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, channelElementToRemove.GxobjectName));
                _currentObjectRemoved += 1;
                ml.RemoveWebObject(channelElementToRemove);
            }
            if (_currentObjectRemoved == 0)
                CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
            else
                CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
        }

        /// <summary>
        /// The as-cast turns a found object that is not a WebPanel into null, which the caller
        /// treats as "skip".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
        {   
            return WebPanel.Get(model, new Jalnora.Architecture.Common.Objects.QualifiedName(module, objectName)) as WebPanel;
        }

        /// <summary>
        /// Name-based overload: a name that does not resolve to a web panel adds nothing and prints
        /// nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
        {
            WebPanel webPanel = null;
            webPanel = WebPanel.Get(model, new Jalnora.Architecture.Common.Objects.QualifiedName(module, objectName)) as WebPanel;
            if (webPanel != null)
                AddObjectToMenu(model, menuLevel, webPanel);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddWebPanelMessage(WebPanel webPanel)
        {
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
        }
        
        /// <summary>
        /// Panels in the root module go straight onto the given level. Other panels are placed
        /// under submenus that mirror their module path below the level's base module.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
        {
            if (webPanel.Module.IsRoot)
            {
                AddWebPanelMessage(webPanel);
                level.AddWebObjectByScan(webPanel);
                _currentObjectAdded += 1;
                return;
            }

            // Create module path
            Stack<Module> modulePath = GetModulePath(webPanel.Module, level.GetBaseModule());
            MenuLevel node = level;

            // Stack enumeration is LIFO, so the outermost module comes first. For example, with
            // base B and a panel in B/X/Y, Y is pushed before X and the loop visits X and then Y.
            foreach (Module module in modulePath)
            {
                SubMenuElement subMenuModule = null;
                var nodeList = node.SubMenus();
                if (nodeList != null)
                    subMenuModule = nodeList.Find(subMenuElement => subMenuElement.Code == module.Name);

                // An existing submenu with the same code is reused. If the code exists elsewhere
                // in the menu snapshot, the panel is dropped without being added or counted.
                // Otherwise a new submenu is created.
                if (subMenuModule != null)
                    node = subMenuModule;
                else if (_allSubMenuCodes.Contains(module.Name))
                    return;
                else
                    node = AddSubMenuToMenu(node, module.Name);
            }

            // Reached only after the whole path was walked or created, so the panel is added to
            // the deepest submenu.
            if (node != null)
            {
                AddWebPanelMessage(webPanel);
                node.AddWebObjectByScan(webPanel);
                _currentObjectAdded += 1;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddSubMenuMessage(string subMenu)
        {
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
        {
            AddSubMenuMessage(p);
            _currentSubMenuAdded += 1;
            return level.AddSubMenuByScan(p);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Stack<Module> GetModulePath(Module module, Module baseModule)
        {
            Stack<Module> stack = new Stack<Module>();
            if (module.IsRoot)
                return stack;
            if (baseModule == module)
                return stack;
            // The cache key is the module alone, which works because Exec passes the same base
            // module throughout a run. The cached stack object itself is returned.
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
            if (!module.IsRoot && module != baseModule)
            {
                stack.Push(module);
                GetModulePath(module.Module, baseModule, stack);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool InsideModule(Module module, Module baseModule)
        {
            if (baseModule.Guid == module.Guid)
                return true;
            // A cached module already had a path built for a panel that passed this check, so it
            // is treated as inside without walking further up.
            if (_moduleCache.ContainsKey(module.Guid))
                return true;
            if (module.IsRoot)
                return false;
            return InsideModule(module.Module, baseModule);
        }

        /// <summary>
        /// Caption shown for the command.
        /// </summary>
        public override string Text
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {return Messages.FendaVioScanMenuCaption;}
		}

		/// <summary>
		/// Icon shown for the command, converted to a bitmap each time it is read.
		/// </summary>
		public override Image Image
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Icons.Prompt.ToBitmap();}
		}
	}
}
