/*
 * Rebuilds the contents of one menu level of a FendaVio pattern instance from the knowledge base.
 * Exec clears out scanned entries that no longer want a menu place. It then adds web panels from
 * GarroTix work-with instances, and web panels whose designer form is flagged for the menu, and
 * saves the instance. Both adding passes go through AddObjectToMenu, which uses GetModulePath to
 * turn a panel's module chain into nested submenus. Counters and a module-path cache are instance
 * fields shared by all helpers and reset at the start of each Exec, so helpers are only meaningful
 * when called from inside Exec.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.UI;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Services;
using LanviRa.Resources;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Events;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Common.Properties;
using Artech.Udm.Framework.References;
using Artech.Packages.Patterns;
using System.Drawing;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using GarmeLin.GarroTix;
using GarmeLin.RaltaVio;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    internal partial class CommandScanMenu : PatternEditorCommand
    {
        public override string Text
        {
            get { return Messages.FendaVioScanMenuCaption; }
        }

        public override Image Image
        {
            get { return Icons.Prompt.ToBitmap(); }
        }

        /// <summary>
        /// Order matters: removal runs before the adding passes, and the instance is saved only
        /// after both, so one SaveTo persists every change. The summary lines are written last,
        /// using counts captured between the passes.
        /// </summary>
        public override void Exec(CommandData cmdData)
        {
            Jalnora.Packages.Patterns.Objects.PatternInstanceElement element = BaseElement as Jalnora.Packages.Patterns.Objects.PatternInstanceElement;
            
            CommonServices.Output.Clear();

            // Per-run state read and written by the helpers; without this reset, counts and cached
            // module paths would carry over from a previous scan.
            _currentObjectAdded = 0;
            _currentObjectRemoved = 0;
            _currentSubMenuAdded = 0;
            _moduleCache = new Dictionary<Guid, Stack<Jalnora.Architecture.Common.Objects.Module>>();

            FendaVioInstance instance = FendaVioInstance.FastLoad(element.Instance as Jalnora.Packages.Patterns.Objects.PatternInstance);

			// These snapshots are taken once, before any change, and the adding passes use them to
			// skip panels already in the menu and submenu codes used elsewhere.
			_allObjects = instance.GetAllWebObjects();
			_allSubMenuCodes = instance.GetAllSubMenuCodes();
            MenuLevel menuLevel = instance.GetElement<MenuLevel>(element);

			_ScanObjects = menuLevel.GetScanObjects();

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);

            // Writes its own "none removed" or count line inside the removal section.
            RemoveScanObjects();

			CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

            AddGarroTixObjects(menuLevel); 

            // _currentObjectAdded is shared by both adding passes, so the GarroTix total is saved
            // and the counter zeroed; the designer pass then counts from zero.
            int esObjectsAdded = _currentObjectAdded;
            _currentObjectAdded = 0;

			// This closes the section that AddGarroTixObjects opened.
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);
		
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);

            AddWebPanelDesignerObjects(menuLevel);

            // The submenu counter is not split this way, so its summary line covers submenus
            // created by both passes.
            int pelretecObjectsAdded = _currentObjectAdded;
            
            CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

            instance.SaveTo(BaseElement.Instance as Jalnora.Packages.Patterns.Objects.PatternInstance);

            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved.ToString()));
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, esObjectsAdded.ToString()));
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, pelretecObjectsAdded.ToString()));
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded.ToString()));

			CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
        }

		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
        {
            Jalnora.Architecture.Common.Objects.Module modRoot = currentNode.GetBaseModule();
            int currentDepth;
            
            // Throttles progress output: a line is printed after every 10 consecutive panels that
            // add nothing, since currentDepth also resets whenever a panel is added.
            int maxDepth = 10;

            currentDepth = 0;
            
            IEnumerator<KBObject> pelretecObjects = FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, this.BaseElement.Instance.Model).GetEnumerator();
            try
            {
                while (pelretecObjects.MoveNext())
                {
                    Jalnora.Genexus.Common.Objects.WebPanel currentWebPanel = (Jalnora.Genexus.Common.Objects.WebPanel)pelretecObjects.Current;
                    try
                    {
                        currentDepth++;

                        // Example: nine skipped panels leave currentDepth at 9; the tenth makes it
                        // 10, prints the line and restarts at 0.
                        if (currentDepth == maxDepth)
                        {
                            currentDepth = 0;
                            CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
                        }

                        // A panel is taken only when its module is the menu level's base module or
                        // a descendant of it, and it is not already one of the instance's web
                        // objects.
                        if (InsideModule(currentWebPanel.Module, modRoot) && !_allObjects.Contains(currentWebPanel))
                        {
                            FormDesignerPart formPart = (FormDesignerPart)currentWebPanel.Parts.Get<FormDesignerPart>();
                            if (formPart != null)
                            {
								BaseDesignerRootNode node = (BaseDesignerRootNode)formPart.RootElement;

                                // Only forms whose root is a WebFormNode with IncludeInMenu set
                                // are added; other root node types are ignored.
                                if (node is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode && ((WebFormNode)node).IncludeInMenu)
                                {
                                    currentDepth = 0;
                                    AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, currentWebPanel);
                                }
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        // A failure on one panel is logged with its name and the exception, and
                        // the loop moves on to the next panel.
                        CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, currentWebPanel.Name));
                        ((IOutputTargetPlus)CommonServices.Output).AddErrorLine(e);
                    }
                }
            }
            finally
            {
                // The enumerator is disposed on every exit path, including an exception that
                // escapes the loop.
                if (pelretecObjects != null)
                    pelretecObjects.Dispose();
            }
        }

        /// <summary>
        /// Adds the menu-flagged work-with panels of every GarroTix instance in the level's module
        /// subtree.
        /// </summary>
        private void AddGarroTixObjects(MenuLevel currentNode)
        {
            Jalnora.Architecture.Common.Objects.Module modRoot = currentNode.GetBaseModule();
            List<GarroTixInstance> repository = GarroTixCache.AllInstances(this.BaseElement.Instance.Model);
            // This section is deliberately left open; Exec closes it after this method returns.
            CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);
            foreach (GarroTixInstance instance in repository)
            {
                if (InsideModule(instance.Module, modRoot))
                {
                    foreach (TransactionElement txElement in instance.Transactions)
                    {
                        foreach (WorkWithElement workWith in txElement.WorkWiths)
                        {
                            if (workWith.IncludeInMenu)
                            {
                                // The panel is looked up by name inside the GarroTix instance's
                                // module; a work-with without a matching panel yields null and is
                                // skipped.
                                WebPanel currentWebPanel = WorkWithToWebPanel(this.BaseElement.Instance.Model, instance.Module, workWith.Name);
                                if (currentWebPanel != null && !_allObjects.Contains(currentWebPanel))
                                {
                                    AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, currentWebPanel);
                                }
                            }
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Removes each scanned entry whose IncludeInMenu() is false from its parent MenuLevel;
		/// entries that still ask to be included are kept.
		/// </summary>
		private void RemoveScanObjects()
        {
            _currentObjectRemoved = 0;
            IEnumerator<WebObjectElement> objEn = this._ScanObjects.GetEnumerator();
            try
            {
                while (objEn.MoveNext())
                {
                    WebObjectElement currentItem = objEn.Current;
                    if (currentItem.IncludeInMenu())
                        continue;

                    MenuLevel level = currentItem.Parent as MenuLevel;
                    CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, currentItem.GxobjectName));
                    _currentObjectRemoved++;
                    level.RemoveWebObject(currentItem);
                }
            }
            finally
            {
                if (objEn != null)
                    objEn.Dispose();
            }
			// Exactly one summary line is written, either the "none removed" message or the count.
			if (_currentObjectRemoved == 0)
			{
				CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
			}
			else
            {
				CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
            }
        }

        /// <summary>
        /// Resolves a work-with name to the web panel with that name in the given module.
        /// </summary>
        private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
        {
            return (WebPanel) WebPanel.Get(model, new QualifiedName(module, objectName));
        }

        /// <summary>
        /// Name-based variant: resolves the panel first and does nothing when no panel is found.
        /// </summary>
        private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
        {
            WebPanel webPanel;
            
            webPanel = (WebPanel) WebPanel.Get(model, new QualifiedName(module, objectName));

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
        /// Places a panel under a chain of submenus that mirrors its module path below the level's
        /// base module, creating missing submenus on the way.
        /// </summary>
        private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
        {
            MenuLevel auxMenuLevel = null;

            // Panels in the root module need no submenu path and are added straight to the given
            // level.
            if (webPanel.Module.IsRoot)
            {

				AddWebPanelMessage(webPanel);

                level.AddWebObjectByScan(webPanel);
                _currentObjectAdded++;
                return;

            }

            // Example: base module A and a panel in A.B.C give a stack with B on top of C, so the
            // loop visits B first, then C, and the panel ends up in submenu B, then C.
            Stack<Jalnora.Architecture.Common.Objects.Module> stack = GetModulePath(webPanel.Module, level.GetBaseModule());
            auxMenuLevel = level;
            foreach (Jalnora.Architecture.Common.Objects.Module module in stack)
            {
                MenuLevel nextMenuLevel = null;
                if (auxMenuLevel.SubMenus() != null)
                {
                    nextMenuLevel = auxMenuLevel.SubMenus().Find(delegate(SubMenuElement subMenuElement)
                                                                 {
                                                                     return subMenuElement.Code == module.Name;
                                                                 });
                }

                // An existing child submenu with the module's name is reused. When the name is
                // absent here but is a submenu code elsewhere in the instance, the panel is not
                // added at all and is not counted. Otherwise a new submenu is created.
                if (nextMenuLevel != null)
                {
                    auxMenuLevel = nextMenuLevel;
                }
				else if (_allSubMenuCodes.Contains(module.Name))
				{
					return;
				}
                else 
                {
                    auxMenuLevel = AddSubMenuToMenu(auxMenuLevel, module.Name);
                }
            }

            // Reached after every module in the path was matched or created.
            if (auxMenuLevel != null)
            {
				AddWebPanelMessage(webPanel);

                auxMenuLevel.AddWebObjectByScan(webPanel);
                _currentObjectAdded++;
            }
        }

		private void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

        /// <summary>
        /// Every submenu created through here is logged and counted in _currentSubMenuAdded.
        /// </summary>
        private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
        {
			AddSubMenuMessage(p);
            _currentSubMenuAdded++;
            
            return level.AddSubMenuByScan(p);
        }

        /// <summary>
        /// Returns the modules from the panel's module up to, but excluding, the base module, with
        /// the outermost one on top. The root module or the base module itself gives an empty
        /// stack.
        /// </summary>
        private Stack<Jalnora.Architecture.Common.Objects.Module> GetModulePath(Jalnora.Architecture.Common.Objects.Module module, Jalnora.Architecture.Common.Objects.Module baseModule)
        {
            Stack<Jalnora.Architecture.Common.Objects.Module> modulesStack = new Stack<Jalnora.Architecture.Common.Objects.Module>();
            if (module.IsRoot)
                return modulesStack;

            if (baseModule == module)
            {
                return modulesStack;
            }

            // The cache is keyed only by module Guid and is rebuilt on each Exec. A cached stack
            // object is returned as-is to every caller, so callers must only enumerate it and
            // never push or pop.
            if (_moduleCache.ContainsKey(module.Guid))
            {
                return _moduleCache[module.Guid];
            }

            modulesStack.Push(module);
            GetModulePath(module.Module, baseModule, modulesStack);
            // Adding the path to the cache also makes InsideModule treat this module as inside the
            // base subtree from now on.
            _moduleCache.Add(module.Guid, modulesStack);
            return modulesStack;
        }

        /// <summary>
        /// Pushes ancestors until it reaches the root or the base module. If the base is not an
        /// ancestor, every non-root ancestor is pushed.
        /// </summary>
        private void GetModulePath(Jalnora.Architecture.Common.Objects.Module module, Jalnora.Architecture.Common.Objects.Module baseModule, Stack<Jalnora.Architecture.Common.Objects.Module> stack)
        {
            if (!module.IsRoot && module != baseModule)
            {
                stack.Push(module);
                GetModulePath(module.Module, baseModule, stack);
            }
        }
        
        /// <summary>
        /// Walks up the parent chain comparing Guids. Example: base A and module A.B.C check C,
        /// then B, then A, which matches and gives true.
        /// </summary>
        private bool InsideModule(Jalnora.Architecture.Common.Objects.Module module, Jalnora.Architecture.Common.Objects.Module baseModule)
        {
            if (module.Guid == baseModule.Guid)
                return true;

            // A module with a cached path is treated as inside without walking further. The cache
            // is filled only through AddObjectToMenu, which both passes call after this check has
            // already succeeded.
            if (_moduleCache.ContainsKey(module.Guid))
            {
                return true;
            }

            // Reaching the root without meeting the base module means the module is outside the
            // subtree.
            if (module.IsRoot) 
                return false;

            return InsideModule(module.Module, baseModule);
        }

    }
}
