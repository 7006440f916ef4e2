/*
 * Scans a pattern menu instance and brings its menu entries in line with the knowledge base model.
 * Exec first drops scanned web objects whose IncludeInMenu check fails. It then adds two kinds of
 * web panel: those generated for GarroTix work-with transactions, and those whose designer root
 * form is marked for inclusion. Both kinds are limited to panels under the menu level's base
 * module that the menu did not list at the start. Each added panel is placed under submenus that
 * mirror its module nesting, with a per-run module path cache shared by placement and the
 * containment test. Counters kept in fields across the helpers are reported after the instance is
 * saved.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Services;
using GarmeLin.GarroTix;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Webform.MasterPage;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Linq;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Theme.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Webform;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	partial class CommandScanMenu : PatternEditorCommand
	{
		/// <summary>
		/// The counters and the module cache are fields shared by the helper methods, so they are
		/// reset at the start of every run. The section order matters because AddGarroTixObjects
		/// opens a section that this method closes.
		/// </summary>
		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			IOutputTarget output = CommonServices.Output;
			output.Clear();
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			_moduleCache = new Dictionary<Guid,Stack<Module>>();
			FendaVioInstance menu = (FendaVioInstance)FendaVioInstance.FastLoad(this.BaseElement.Instance as PatternInstance);
			// These two collections are the duplicate filters for every panel and submenu added
			// later in the run.
			_allObjects = menu.GetAllWebObjects();
			_allSubMenuCodes = menu.GetAllSubMenuCodes();


            MenuLevel level = menu.GetElement<MenuLevel>(BaseElement);
            _ScanObjects = level.GetScanObjects();
			output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuSection);
			output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove, true);

            AddGarroTixObjects(level);

            // eSAdded keeps the GarroTix pass count, and the counter is then reset so objectsAdded
            // covers only the designer pass. _currentSubMenuAdded is never reset, so it sums the
            // submenus from both passes.
            int objectsRemoved = _currentObjectRemoved;
            int eSAdded        = _currentObjectAdded;
            _currentObjectAdded = 0;
            // This closes the section that AddGarroTixObjects opened.
            output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances, true);
            output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects);
            AddWebPanelDesignerObjects(level);
            int objectsAdded   = _currentObjectAdded;
            output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects, true);
            // The instance is saved only after all three passes. The lines that follow only report
            // the counters.
            menu.SaveTo(this.BaseElement.Instance as PatternInstance);
            output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuWPRemoved, objectsRemoved));
            output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuESAdded, eSAdded));
			output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECAdded, objectsAdded));
			output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
			output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuSection, true);

		}

        void AddWebPanelDesignerObjects(MenuLevel currentNode )
        {
            // Navegar el modelo y encontrar todos los PELRETEC
            Module    currentModule = currentNode.GetBaseModule();

            // counter drives a progress line. Every 10 panels examined without an addition print
            // one message, and adding a panel resets the count. Example: with no additions, panels
            // 1 to 9 print nothing, the 10th prints the line and the count restarts.
            int counter = 0;

			int y = 10;

		   // The objects come from the designer generator GUID in the instance's model. The
		   // enumerator is walked by hand so the finally block can dispose it.
		   IEnumerator<KBObject> objEnumerator = FormDesignerPart.GetObjects(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, this.BaseElement.Instance.Model).GetEnumerator();
			try
			{
				while (objEnumerator.MoveNext())
				{
					WebPanel webPanel = (WebPanel)objEnumerator.Current;
					// A failure on one panel writes the panel name and the exception to the
					// output, and the loop moves on to the next panel.
					try
					{
						counter++;
						if (counter == y)
						{
							counter = 0;
							CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuAnalizingWP);
						}

						// Only panels under the level's base module and not yet in the menu are
						// checked. Of those, a panel is added only if its designer root is a web
						// form marked IncludeInMenu.
						if (InsideModule(webPanel.Module,currentModule) && !_allObjects.Contains(webPanel))
						{
							FormDesignerPart formDesigner = webPanel.Parts.Get<FormDesignerPart>();
							if (formDesigner != null)
							{
								BaseDesignerRootNode node = formDesigner.RootElement;
								if (node is WebFormNode)
								{
									if (((WebFormNode)node).IncludeInMenu == true)
									{
										counter = 0;
										AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, webPanel);
									}
								}
							}
						}
					}
					catch (Exception eWP)
					{
	                    CommonServices.Output.AddErrorLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
						((IOutputTargetPlus)CommonServices.Output).AddErrorLine(eWP);
					}
				}
			}
			finally
			{
				if (objEnumerator != null)
					objEnumerator.Dispose();
			}
        }

        /// <summary>
        /// Goes through every cached GarroTix instance whose module lies under the level's base
        /// module. For each transaction's work-with marked IncludeInMenu, it looks up the web panel
        /// with the same name in that instance's module. Panels that are missing or already in the
        /// menu are skipped. The output section opened here is left open for Exec to close.
        /// </summary>
        void AddGarroTixObjects(MenuLevel currentNode)
        {
            List<GarroTixInstance> list = GarroTixCache.AllInstances(this.BaseElement.Instance.Model);
            Module currentModule = currentNode.GetBaseModule();

            CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances);
            foreach (GarroTixInstance instance in list)
            {
                if (InsideModule(instance.Module,currentModule))
                    foreach (var trn in instance.Transactions)
                    {
                        foreach (var wwObj in trn.WorkWiths)
                        {
                            if (!wwObj.IncludeInMenu)
                                continue;
                            WebPanel panel = WorkWithToWebPanel(this.BaseElement.Instance.Model, instance.Module, wwObj.Name);
                            if(panel == null)
                                continue;
                            if(! _allObjects.Contains(panel))
                                AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, panel);
                        }
                    }
            }
        }

        /// <summary>
        /// Removes each scanned web object whose IncludeInMenu() returns false from its parent
        /// level and logs its name. It then prints either the number removed or a message that
        /// nothing was removed.
        /// </summary>
        void RemoveScanObjects()
        {
            _currentObjectRemoved = 0;
            foreach (WebObjectElement weo in _ScanObjects)
            {
                if (!weo.IncludeInMenu())
                {

                    MenuLevel level = weo.Parent as MenuLevel;
                    CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuRemovingWP, weo.GxobjectName));
                    _currentObjectRemoved++;
                    level.RemoveWebObject(weo);
                }
            }
            if (_currentObjectRemoved > 0)
            {
                CommonServices.Output.AddLine(String.Format(LanviRa.Resources.Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString() ));
            }
            else
            {
                CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuNoWPRemoved);
            }

        }

        /// <summary>
        /// Returns null when the module has no web panel of that name, and the GarroTix pass treats
        /// that as a skip.
        /// </summary>
        WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
        {
            return WebPanel.Get(model, new QualifiedName( module,objectName));
        }

        /// <summary>
        /// A name that resolves to no panel adds nothing. A found panel is placed by the overload
        /// below.
        /// </summary>
        void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
        {
            WebPanel webPanel;
            webPanel = (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
            if (webPanel != null)
                AddObjectToMenu(model, menuLevel, webPanel);
        }


        void AddWebPanelMessage(WebPanel webPanel )
        {
            CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingWP, webPanel.Name));
        }

        // Agrega un objeto de tipo WebPanel al nivel recibido como parámetro de forma que quede respetada la jerarquía "sugerida"  por la organización del módulo

        void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
        {
            // Se trata de ubicar en el menú el objeto según la organización del módulo donde esta. Si se creó un módulo que representa 
            // al submenú que dependa del módulo base del menú entonces se arma la jerarquía correspondiente.
            MenuLevel currentLevel = level;
            // A panel in the root module has no module path, so it goes straight into the given
            // level.
            if (webPanel.Module.IsRoot)
            {
                AddWebPanelMessage(webPanel);
                currentLevel.AddWebObjectByScan(webPanel);
                _currentObjectAdded++;

                return;
            }

            // Enumerating a Stack yields the last pushed module first, so the loop runs from the
            // outermost module down to the panel's own module. Example: instance module M, panel
            // in M/A/B: B then A are pushed, and the loop visits A and then B, finding or creating
            // submenu A and then B inside it.
            Stack<Module> stack = GetModulePath(webPanel.Module, this.BaseElement.Instance.Module);
            foreach (Module module in stack)
            {
                SubMenuElement subMenu = null;
                if (currentLevel.SubMenus() != null)
                    subMenu = currentLevel.SubMenus().Find(delegate(SubMenuElement subMenuElement) { return subMenuElement.Code == module.Name; });
                if (subMenu != null)
                    currentLevel = subMenu;
                else if (!_allSubMenuCodes.Contains(module.Name))
                    currentLevel = AddSubMenuToMenu(currentLevel, module.Name);
                else
                    return;

            }
            // Guards against AddSubMenuByScan returning no level.
            if (currentLevel == null)
                return;
            AddWebPanelMessage(webPanel);
            currentLevel.AddWebObjectByScan(webPanel);
            _currentObjectAdded++;

        }

        void AddSubMenuMessage(string subMenu)
        {
            CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingSubMenu, subMenu));
        }
        MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
        {
            AddSubMenuMessage(p);
            _currentSubMenuAdded++;
            return level.AddSubMenuByScan(p);
        }

        /// <summary>
        /// Builds the chain from the module up to, but not including, the base module or the root,
        /// with the nearest module pushed first. Results are cached by module Guid, and later calls
        /// get the same Stack instance back. The empty results for the root or the base module are
        /// not cached.
        /// </summary>
        Stack<Module> GetModulePath(Module module, Module baseModule)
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
        /// Keeps pushing parent modules until it reaches the root or the base module.
        /// </summary>
        void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
        {
            if (!module.IsRoot && module != baseModule)
            {
                stack.Push(module);
                GetModulePath(module.Module, baseModule, stack);
            }
        }

        /// <summary>
        /// Walks up through the parent modules. It returns true on meeting the base module's Guid
        /// or any module whose path is already cached, and false on reaching the root. Because the
        /// base check comes before the root check, a root base module makes every module count as
        /// inside.
        /// </summary>
        bool InsideModule(Module module, Module baseModule)
        {
            while (true)
            {
                if(module.Guid == baseModule.Guid)
                    return true;
                if(_moduleCache.ContainsKey(module.Guid))
                    return true;
                if (module.IsRoot)
                    return false;
                module = module.Module;
            }
        }

        /// <summary>
        /// The command's caption and icon both come from the package resources.
        /// </summary>
        public override string Text  =>   LanviRa.Resources.Messages.FendaVioScanMenuCaption;

        public override System.Drawing.Image Image  => LanviRa.Resources.Icons.Prompt.ToBitmap();

    }
}
