/*
 * Scans the knowledge base for web panels that belong in the current menu level of a FendaVio
 * pattern instance and updates the menu to match. Exec drives the run: it loads the instance,
 * drops scanned entries no longer flagged for the menu, adds work-with panels of GarroTix
 * instances and then panels built with the web panel designer generator, and saves the instance
 * back. Both add passes go through AddObjectToMenu, which mirrors a panel's module nesting as
 * submenus and creates any that are missing. The counters, object lists and module-path cache are
 * fields set up at the start of Exec and shared by every helper, so the helpers only work after
 * Exec has initialised them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using Messages = LanviRa.Resources.Messages;
using Icons = LanviRa.Resources.Icons;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	partial class CommandScanMenu : PatternEditorCommand
	{
		/// <summary>
		/// Runs a full scan and prints a summary; the counters reset here are read back at the end,
		/// so each run reports only its own changes.
		/// </summary>
		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
            IOutputTarget output = CommonServices.Output;
            output.Clear();
            _currentObjectAdded = 0;
            _currentObjectRemoved = 0;
            _currentSubMenuAdded = 0;
            // A fresh cache for each run keeps module paths from an earlier run out of
            // InsideModule and GetModulePath.
            _moduleCache = new Dictionary<Guid, Stack<Module>>();

            // The element tree is loaded once and edited in memory; nothing reaches the pattern
            // instance until SaveTo below.
            FendaVioInstance e = (FendaVioInstance)FendaVioInstance.FastLoad(((PatternInstanceElement)BaseElement).Instance as PatternInstance);
            // These lists are taken before any add, so objects and submenus created during this
            // run are not in them.
            _allObjects = e.GetAllWebObjects();
            _allSubMenuCodes = e.GetAllSubMenuCodes();

            MenuLevel currentNode = e.GetElement<MenuLevel>((PatternInstanceElement)BaseElement);
            // Only scanned objects under this menu level are candidates for removal.
            _ScanObjects = currentNode.GetScanObjects();

            output.StartSection(Messages.FendaVioScanMenuSection);

            output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
            RemoveScanObjects();
            output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

            // AddGarroTixObjects opens the EsInstances section itself, and it is closed just
            // below; the added count is saved and zeroed so the designer pass is counted
            // separately.
            AddGarroTixObjects(currentNode);
            int scannedInstances = _currentObjectAdded;
            _currentObjectAdded = 0;
            output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

            output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
            AddWebPanelDesignerObjects(currentNode);
            int designerObjects = _currentObjectAdded;
            output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

            // Removals and additions are written back to the pattern instance in a single save.
            e.SaveTo(((PatternInstanceElement)BaseElement).Instance as PatternInstance);

            output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
            output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, scannedInstances));
            output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, designerObjects));
            output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
            output.EndSection(Messages.FendaVioScanMenuSection, true);
        }

		/// <summary>
		/// Adds designer-generated web panels that sit inside the menu level's base module, are not
		/// yet in the menu, and whose designer root is a WebFormNode with IncludeInMenu set.
		/// </summary>
		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
            Module baseModule = currentNode.GetBaseModule();
            KBModel model = ((PatternInstanceElement)BaseElement).Instance.Model;

            // A progress line is printed after every 10 consecutive panels examined without one
            // being added, and adding a panel resets the count to 0; for example, with 25 panels
            // and none added, two lines appear.
            int notifyInterval = 10;
            int i = 0;

            foreach (WebPanel webPanel in FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, model))
            {
                try
                {
                    i++;
                    if (i == notifyInterval)
                    {
                        i = 0;
                        CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
                    }
                    if (!InsideModule(webPanel.Module, baseModule))
                    {
                        continue;
                    }
                    if (_allObjects.Contains(webPanel))
                    {
                        continue;
                    }
                    FormDesignerPart webFormDesignerPart = webPanel.Parts.Get<FormDesignerPart>();
                    if (webFormDesignerPart == null)
                    {
                        continue;
                    }
                    BaseDesignerRootNode node = (BaseDesignerRootNode)webFormDesignerPart.RootElement;
                    WebFormNode webFormNode = node as WebFormNode;
                    if (webFormNode == null || !webFormNode.IncludeInMenu)
                    {
                        continue;
                    }
                    i = 0;
                    AddObjectToMenu(model, currentNode, webPanel);
                }
                catch (Exception ex)
                {
                    // A failure on one panel is reported with its name and the exception, and the
                    // loop then moves on to the next panel.
                    CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
                    ((IOutputTargetPlus)CommonServices.Output).AddErrorLine(ex);
                }
            }
        }

		/// <summary>
		/// Walks each GarroTix instance whose module lies inside the menu level's base module and
		/// adds the web panel of each work-with flagged for the menu. The panel is looked up by the
		/// work-with name in the instance's own module, and work-withs with no such panel, or whose
		/// panel is already in the menu, are skipped.
		/// </summary>
		private void AddGarroTixObjects(MenuLevel currentNode)
		{
            KBModel model = ((PatternInstanceElement)BaseElement).Instance.Model;
            var es = GarroTixCache.AllInstances(model);

            var currentModule = currentNode.GetBaseModule();

            CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);

            foreach (var entityServices in es)
            {
                if (InsideModule(entityServices.Module, currentModule))
                {
                    foreach (var transactionElement in entityServices.Transactions)
                    {
                        foreach (var workWith in transactionElement.WorkWiths)
                        {
                            if (!workWith.IncludeInMenu)
                            {
                                continue;
                            }
                            WebPanel webPanel = WorkWithToWebPanel(model, entityServices.Module, workWith.Name);
                            if (webPanel == null)
                            {
                                continue;
                            }
                            if (_allObjects.Contains(webPanel))
                            {
                                continue;
                            }
                            AddObjectToMenu(model, currentNode, webPanel);
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Removes from its parent menu level each scanned object whose IncludeInMenu now returns
		/// false, and reports how many were removed.
		/// </summary>
		private void RemoveScanObjects()
		{
            _currentObjectRemoved = 0;
            IOutputTarget output = CommonServices.Output;
            foreach (WebObjectElement scanObject in _ScanObjects)
            {
                if (scanObject.IncludeInMenu())
                {
                    continue;
                }
                MenuLevel menuLevel = scanObject.Parent as MenuLevel;
                output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, scanObject.GxobjectName));
                _currentObjectRemoved++;
                menuLevel.RemoveWebObject(scanObject);
            }
            if (_currentObjectRemoved == 0)
            {
                output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
            }
            else
            {
                output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
            }
        }

		/// <summary>
		/// Returns null when no web panel with that name exists in the module; callers skip those.
		/// </summary>
		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
            return WebPanel.Get(model, new QualifiedName(module, objectName));
        }

		/// <summary>
		/// Name-based variant that does nothing when the name does not resolve to a web panel.
		/// </summary>
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
            WebPanel webPanel = WebPanel.Get(model, new QualifiedName(module, objectName));
            if (webPanel != null)
            {
                AddObjectToMenu(model, menuLevel, webPanel);
            }
		}

		private void AddWebPanelMessage(WebPanel webPanel)
		{
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
        }

		/// <summary>
		/// Places a panel under the submenu chain that mirrors its module path below the instance
		/// module. Example: with instance module A and a panel in A.B.C, the path yields B then C,
		/// so the panel goes under submenu B and then C, creating either one when it is missing.
		/// </summary>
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

            Stack<Module> modulePath = GetModulePath(webPanel.Module, ((PatternInstanceElement)BaseElement).Instance.Module);
            MenuLevel parentLevel = level;
            foreach (Module module in modulePath)
            {
                MenuLevel targetLevel = null;
                if (parentLevel.SubMenus() != null)
                {
                    // Submenus are matched to modules by a code equal to the module name.
                    targetLevel = parentLevel.SubMenus().Find((SubMenuElement subMenuElement) => subMenuElement.Code == module.Name);
                }
                if (targetLevel != null)
                {
                    parentLevel = targetLevel;
                    continue;
                }
                // When the code is already used by a submenu elsewhere in the instance but not
                // under this parent, the panel is left out rather than a second submenu with that
                // code being created. Submenus made in this run are not in that list; the lookup
                // above finds them instead.
                if (_allSubMenuCodes.Contains(module.Name))
                {
                    return;
                }
                parentLevel = AddSubMenuToMenu(parentLevel, module.Name);
            }

            // Guards against a null level coming from AddSubMenuByScan before the panel is added.
            if (parentLevel == null)
            {
                return;
            }
            AddWebPanelMessage(webPanel);
            parentLevel.AddWebObjectByScan(webPanel);
            _currentObjectAdded++;
        }

		private void AddSubMenuMessage(string subMenu)
		{
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
        }

		/// <summary>
		/// Creates a submenu with code p under level, counts it for the summary and returns it so
		/// the walk can descend into it.
		/// </summary>
		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
            AddSubMenuMessage(p);
            _currentSubMenuAdded++;
            return level.AddSubMenuByScan(p);
        }

		/// <summary>
		/// Builds the chain of modules from module up to, but not including, baseModule or the
		/// root. The innermost module is pushed first, so enumerating the stack yields the
		/// outermost first. Results are cached by module Guid and the cached stack itself is
		/// returned, so callers must only enumerate it and never pop it.
		/// </summary>
		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
            Stack<Module> value = new Stack<Module>();
            if (module.IsRoot)
            {
                return value;
            }
            if (baseModule == module)
            {
                return value;
            }
            if (_moduleCache.ContainsKey(module.Guid))
            {
                return _moduleCache[module.Guid];
            }
            value.Push(module);
            GetModulePath(module.Module, baseModule, value);
            _moduleCache.Add(module.Guid, value);
            return value;
        }

		/// <summary>
		/// Keeps pushing parents until it reaches the root or baseModule.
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
        /// Reports whether module is baseModule or nested below it, walking up the parents and
        /// comparing by Guid; a null module gives false. A module that already has a cached path
        /// also counts as inside, so the result can depend on which panels were added earlier in
        /// the same run.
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
            if (module.IsRoot)
            {
                return false;
            }
            return InsideModule(module.Module, baseModule);
        }

		#region Abstract PatternEditorCommand implementation
		/// <summary>
		/// Caption shown for the command.
		/// </summary>
		public override string Text
		{
			get
			{
				return LanviRa.Resources.Messages.FendaVioScanMenuCaption;
			}
		}

		/// <summary>
		/// Icon for the command, made as a bitmap from the Prompt icon.
		/// </summary>
		public override Image Image
		{
			get
			{
				return Icons.Prompt.ToBitmap();
			}
		}
		#endregion
	}
}
