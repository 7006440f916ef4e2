/*
 * Scans the model for web panels that belong in the menu and brings the menu instance into line
 * with them. It first removes entries that are no longer marked for the menu. It then adds the
 * work-with panels of GarroTix instances and the designer-generated web panels that are marked for
 * the menu. Exec drives the run: it resets the shared counters and module cache, runs the remove
 * and add phases, saves the instance, and writes progress to the output pane in nested sections.
 * Added panels go into submenus that mirror their module path, and resolved module paths are
 * cached by Guid for both path building and the inside-module test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;

using LanviRa.Resources;
using LanviRa.Utils;

using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Objects;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.SDTHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal partial class CommandScanMenu : PatternEditorCommand
	{
		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			FendaVioInstance menu;
			int i;
			int j;

			Jalnora.Architecture.Common.Services.CommonServices.Output.Clear();

			// The counters and the module cache are instance state shared by the helper methods,
			// so they are reset at the start of each run rather than carried over from an earlier
			// scan.
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			menu = (FendaVioInstance)FendaVioInstance.FastLoad(((PatternInstanceElement)this.BaseElement).Instance as PatternInstance);
			_allObjects = menu.GetAllWebObjects();
			_allSubMenuCodes = menu.GetAllSubMenuCodes();
			MenuLevel menuLevel = menu.GetElement<MenuLevel>((PatternInstanceElement)this.BaseElement);
			_ScanObjects = menuLevel.GetScanObjects();

			Jalnora.Architecture.Common.Services.CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);
			Jalnora.Architecture.Common.Services.CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			Jalnora.Architecture.Common.Services.CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

			AddGarroTixObjects(menuLevel);
			// Both add phases increment _currentObjectAdded, so its value is copied to i and reset
			// here. That way j holds only the designer-panel count. For example, 3 GarroTix adds
			// and 2 designer adds print 3 and 2, not 3 and 5.
			i = _currentObjectAdded;
			_currentObjectAdded = 0;
			// This closes the section that AddGarroTixObjects opened.
			Jalnora.Architecture.Common.Services.CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

			Jalnora.Architecture.Common.Services.CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(menuLevel);
			j = _currentObjectAdded;
			Jalnora.Architecture.Common.Services.CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

			// The pattern instance is written back only after both phases finish, so an exception
			// escaping a phase skips the save.
			menu.SaveTo(((PatternInstanceElement)this.BaseElement).Instance as PatternInstance);

			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, i));
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, j));
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
			Jalnora.Architecture.Common.Services.CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
		}

		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Module parentModule = currentNode.GetBaseModule();

			// wcount counts panels examined since the last progress line or the last add, skipped
			// panels included. A progress line therefore appears after every 10 consecutive panels
			// with no add.
			int wcount = 0;
			foreach (WebPanel webPanel in FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, ((PatternInstanceElement)this.BaseElement).Instance.Model))
			{
				try
				{
					wcount++;
					if (wcount == 10)
					{
						wcount = 0;
						Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
					}

					// Panels outside the menu level's base module, or already listed in the menu,
					// are passed over.
					if (!InsideModule(webPanel.Module, parentModule))
						continue;

					if (_allObjects.Contains(webPanel))
						continue;

					FormDesignerPart part = webPanel.Parts.Get<FormDesignerPart>();
					if (part != null)
					{
						BaseDesignerRootNode rootNode = (BaseDesignerRootNode)part.RootElement;
						// Only panels whose designer root is a WebFormNode flagged IncludeInMenu
						// are added.
						if ((rootNode is WebFormNode))
						{
							if (((WebFormNode)rootNode).IncludeInMenu)
							{
								wcount = 0;
								AddObjectToMenu(((PatternInstanceElement)this.BaseElement).Instance.Model, currentNode, webPanel);
							}
						}
					}
				}
				catch (Exception ex)
				{
					// A failing panel is reported with its name and the exception, and the loop
					// continues with the next panel.
					Jalnora.Architecture.Common.Services.CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
					((IOutputTargetPlus)Jalnora.Architecture.Common.Services.CommonServices.Output).AddErrorLine(ex);
				}
			}
		}

		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			WebPanel webPanel;
			List<GarroTixInstance> eSinstances = GarroTixCache.AllInstances(((PatternInstanceElement)this.BaseElement).Instance.Model);
			Module parentModule = currentNode.GetBaseModule();

			// This section is left open here and closed by Exec after it reads the add count.
			Jalnora.Architecture.Common.Services.CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);
			foreach (GarroTixInstance esInstance in eSinstances)
			{
				if (InsideModule(esInstance.Module, parentModule))
				{
					foreach (TransactionElement transaction in esInstance.Transactions)
					{
						foreach (WorkWithElement workWith in transaction.WorkWiths)
						{
							if (!workWith.IncludeInMenu)
								continue;

							// The work-with's name is looked up as a web panel in the GarroTix
							// instance's own module. Work-withs with no such panel are skipped.
							webPanel = WorkWithToWebPanel(((PatternInstanceElement)this.BaseElement).Instance.Model, esInstance.Module, workWith.Name);
							if (webPanel == null)
								continue;

							if (_allObjects.Contains(webPanel))
								continue;

							AddObjectToMenu(((PatternInstanceElement)this.BaseElement).Instance.Model, currentNode, webPanel);
						}
					}
				}
			}
		}

		private void RemoveScanObjects()
		{
			_currentObjectRemoved = 0;

			foreach (WebObjectElement element in _ScanObjects)
			{
				// Only entries whose IncludeInMenu() now returns false are removed, each from the
				// menu level that holds it.
				if (element.IncludeInMenu())
					continue;

				MenuLevel baseField = element.Parent as MenuLevel;
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, element.GxobjectName));
				_currentObjectRemoved++;
				baseField.RemoveWebObject(element);
			}

			if (_currentObjectRemoved == 0)
			{
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
				return;
			}

			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
		}

		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			return WebPanel.Get(model, new QualifiedName(module, objectName));
		}

		/// <summary>
		/// Resolves the panel by module and name and adds it only when found; if it is not found,
		/// nothing happens.
		/// </summary>
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			WebPanel webPanel = WebPanel.Get(model, new QualifiedName(module, objectName));

			if (webPanel != null)
			{
				AddObjectToMenu(model, menuLevel, webPanel);
			}
		}

		void AddWebPanelMessage(WebPanel webPanel)
		{
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			MenuLevel subMenu = level;
			// Panels in the root module go straight into the given level, with no submenus.
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				subMenu.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
				return;
			}

			Stack<Module> stackModules = GetModulePath(webPanel.Module, ((PatternInstanceElement)this.BaseElement).Instance.Module);

			subMenu = level;
			// A Stack enumerates the last pushed item first, so this walk goes from the outermost
			// module inward. For a panel in A/B/C under the root, the walk visits A, then B, then
			// C. At each step it reuses the child submenu whose Code equals the module name, or
			// creates one.
			foreach (Module module in stackModules)
			{
				MenuLevel auxLevel = null;
				if (subMenu.SubMenus() != null)
				{
					auxLevel = subMenu.SubMenus().Find(delegate(SubMenuElement subMenuElement) { return subMenuElement.Code == module.Name; });
				}

				if (auxLevel != null)
				{
					subMenu = auxLevel;
				}
				else
				{
					// If no child has that code but a submenu with it already exists elsewhere in
					// the menu, the panel is not added at all, so no second submenu with the same
					// code appears.
					if (_allSubMenuCodes.Contains(module.Name))
						return;

					subMenu = AddSubMenuToMenu(subMenu, module.Name);
				}
			}

			if (subMenu != null)
			{
				AddWebPanelMessage(webPanel);
				subMenu.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
			}
		}

		void AddSubMenuMessage(string subMenu)
		{
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			AddSubMenuMessage(p);
			_currentSubMenuAdded++;
			return level.AddSubMenuByScan(p);
		}

		/// <summary>
		/// Returns the chain of modules from module up to, but not including, baseModule or the
		/// root. A root or base module yields an empty stack that is not cached. Otherwise the
		/// stack is stored under the module's Guid, and later calls for that module get the same
		/// stack instance back.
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
		/// Pushes each ancestor in turn, so the outermost module ends on top of the stack.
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
		/// Walks up the parent chain. It returns true on reaching baseModule's Guid or any module
		/// whose path was already cached this run, and false on null or at the root. Because the
		/// root test comes after the Guid test, every module counts as inside when baseModule is
		/// the root.
		/// </summary>
		private bool InsideModule(Module module, Module baseModule)
		{
			if (module == null)
				return false;

			if (module.Guid == baseModule.Guid)
				return true;

			if (_moduleCache.ContainsKey(module.Guid))
				return true;

			if (module.IsRoot)
				return false;

			return InsideModule(module.Module, baseModule);
		}

		public override string Text
		{
			// Caption and icon shown for this command in the editor.
			get { return Messages.FendaVioScanMenuCaption; }
		}

		public override System.Drawing.Image Image
		{
			get { return Icons.Prompt.ToBitmap(); }
		}
	}
}
