/*
 * Brings one menu level of a pattern instance in line with the knowledge base. First it drops
 * scanned entries that are no longer flagged for the menu. Then it adds flagged work-with panels
 * of GarroTix instances and flagged web panels built with the web panel designer. Exec runs these
 * steps in that order, and the helpers share counters, the instance's existing objects and submenu
 * codes, and a module-path cache through fields that Exec resets first. Each added panel goes
 * under nested submenus that follow its module path. The instance is saved once at the end, and
 * then a summary of counts is printed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.External;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;

using Resources = LanviRa.Resources;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Services;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal partial class CommandScanMenu : PatternEditorCommand
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			FendaVioInstance instance;
			MenuLevel menuElement;
			int currentCount;
			int currentObjectCountForwr;

			CommonServices.Output.Clear();

			// The helpers keep their counts and module paths in fields, so these are reset here;
			// without this a second run would report carried-over totals and reuse old paths.
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			instance = ((FendaVioInstance)FendaVioInstance.FastLoad(this.BaseElement.Instance as PatternInstance));
			// These are read once here, before any change this run makes, and are not refreshed by
			// the add passes.
			_allObjects = instance.GetAllWebObjects();
			_allSubMenuCodes = instance.GetAllSubMenuCodes();
			menuElement = instance.GetElement<MenuLevel>((PatternInstanceElement)this.BaseElement);
			_ScanObjects = menuElement.GetScanObjects();

			CommonServices.Output.StartSection(Resources.Messages.FendaVioScanMenuSection);

			CommonServices.Output.StartSection(Resources.Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			CommonServices.Output.EndSection(Resources.Messages.FendaVioScanMenuObjectsToRemove, true);

			// AddGarroTixObjects opens the EsInstances section itself; it is closed below, once
			// its count is taken.
			AddGarroTixObjects(menuElement);
			// Both add passes use the same counter, so it is copied and zeroed between them to
			// report each pass on its own.
			currentCount = _currentObjectAdded;
			_currentObjectAdded = 0;
			CommonServices.Output.EndSection(Resources.Messages.FendaVioScanMenuEsInstances, true);

			CommonServices.Output.StartSection(Resources.Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(menuElement);
			currentObjectCountForwr = _currentObjectAdded;
			CommonServices.Output.EndSection(Resources.Messages.FendaVioScanMenuPELRETECObjects, true);

			// Reached only if no exception escapes the earlier steps; per-panel errors in the
			// designer pass are caught and do not stop it.
			instance.SaveTo(this.BaseElement.Instance as PatternInstance);

			CommonServices.Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			CommonServices.Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuESAdded, currentCount));
			CommonServices.Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuPELRETECAdded, currentObjectCountForwr));
			CommonServices.Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));

			CommonServices.Output.EndSection(Resources.Messages.FendaVioScanMenuSection, true);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Module baseModule = (Module)currentNode.GetBaseModule();
			// A progress line is printed each time 10 panels pass without an addition: the count
			// also grows for skipped panels and goes back to 0 on each addition.
			int baseMenuCount = 10;
			int count = 0;
			foreach (WebPanel webPanel in FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, this.BaseElement.Instance.Model))
			{
				try
				{
					count++;
					if (count == baseMenuCount)
					{
						count = 0;
						CommonServices.Output.AddLine(Resources.Messages.FendaVioScanMenuAnalizingWP);
					}

					// Panels outside the base module, or its submodules, are ignored.
					if (!InsideModule(webPanel.Module, baseModule))
					{
						continue;
					}

					if (_allObjects.Contains(webPanel))
					{
						//Is already in menu
						continue;
					}

					FormDesignerPart fdPart = webPanel.Parts.Get<FormDesignerPart>();
					if (fdPart == null)
					{
						continue;
					}

					var root = fdPart.RootElement;
					// Only a root element that is a WebFormNode with IncludeInMenu set qualifies.
					if ((root as WebFormNode) != null && (root as WebFormNode).IncludeInMenu)
					{
						count = 0;
						AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, webPanel);
					}
				}
				catch (Exception ex)
				{
					// A failure on one panel is logged with its name and exception, and the loop
					// goes on with the next panel.
					CommonServices.Output.AddErrorLine(string.Format(Resources.Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
					((IOutputTargetPlus)CommonServices.Output).AddErrorLine(ex);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			#region Scan GarroTix
			List<GarmeLin.GarroTix.GarroTixInstance> es = GarmeLin.GarroTix.GarroTixCache.AllInstances(this.BaseElement.Instance.Model);

			Module baseModule = (Module)currentNode.GetBaseModule();

			CommonServices.Output.StartSection(Resources.Messages.FendaVioScanMenuEsInstances);

			foreach (var e in es)
			{
				// Only GarroTix instances whose module lies within the base module are scanned.
				if (InsideModule(e.Module, baseModule))
				{
					foreach (var t in e.Transactions)
					{
						foreach (var at in t.WorkWiths)
						{
							if (!at.IncludeInMenu)
								continue;
							// The panel is found by the work-with's name within the GarroTix
							// instance's module; if no such panel exists, it is skipped.
							WebPanel wp = WorkWithToWebPanel(this.BaseElement.Instance.Model, e.Module, at.Name);

							if (wp == null)
							{
								continue;
							}

							if (_allObjects.Contains(wp))
							{
								//Is already in menu
								continue;
							}

							AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, wp);
						}
					}

				}
			}
			#endregion
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void RemoveScanObjects()
		{
			_currentObjectRemoved = 0;
			foreach (WebObjectElement currentObject in _ScanObjects)
			{
				// Entries still flagged stay; each other entry is removed from its parent, which
				// must be a MenuLevel.
				if (currentObject.IncludeInMenu())
				{
					continue;
				}
				MenuLevel parentLevel = currentObject.Parent as MenuLevel;

				CommonServices.Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuRemovingWP, currentObject.GxobjectName));
				_currentObjectRemoved++;
				parentLevel.RemoveWebObject(currentObject);
			}

			// Reports either that nothing was removed or how many entries were.
			if (_currentObjectRemoved == 0)
			{
				CommonServices.Output.AddLine(Resources.Messages.FendaVioScanMenuNoWPRemoved);
			}
			else
			{
				CommonServices.Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			// Looks up the panel by module and name; the caller treats a null result as "not
			// found".
			return (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			// When no panel has this name the call does nothing, so nothing is counted.
			WebPanel wp = (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
			if (wp != null)
				AddObjectToMenu(model, menuLevel, wp);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			// A panel in the root module goes straight into the given level, with no submenus.
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
				return;
			}
			// The stack lists modules from the one nearest the instance module down to the panel's
			// own module. With base A and a panel in A/B/C, it yields B then C, so the panel ends
			// up in submenu C inside submenu B.
			Stack<Module> stack = GetModulePath(webPanel.Module, this.BaseElement.Instance.Module);
			MenuLevel menu = level;

			foreach (Module module in stack)
			{
				MenuLevel subMenuElement = null;
				if (menu.SubMenus() != null)
				{
					// Submenus are matched by code equal to the module name, so submenus created
					// earlier in this run are reused.
					subMenuElement = menu.SubMenus().Find(delegate (SubMenuElement element)
					{
						return element.Code == module.Name;
					});
				}
				if (subMenuElement == null)
				{
					// If a submenu with this code exists elsewhere in the instance but not under
					// the current menu, the panel is left out entirely rather than given a second
					// submenu of that code.
					if (_allSubMenuCodes.Contains(module.Name))
					{
						return;
					}
					menu = AddSubMenuToMenu(menu, module.Name);
				} else
				{
					menu = subMenuElement;
				}
			}

			if (menu != null)
			{
				AddWebPanelMessage(webPanel);
				menu.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			AddSubMenuMessage(p);
			_currentSubMenuAdded++;
			// The new submenu becomes the level that the next module on the path is placed under.
			return level.AddSubMenuByScan(p);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			Stack<Module> stack = new Stack<Module>();
			// A root module or the base module itself needs no submenus, so an empty stack is
			// returned and nothing is cached.
			if (module.IsRoot)
			{
				return stack;
			}
			if (baseModule == module)
			{
				return stack;
			}
			// Each call for a cached module gets back the same stack object.
			if (_moduleCache.ContainsKey(module.Guid))
			{
				return _moduleCache[module.Guid];
			}
			stack.Push(module);
			this.GetModulePath(module.Module, baseModule, stack);
			_moduleCache.Add(module.Guid, stack);
			return stack;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{
			// Pushes each ancestor above the previous one, stopping at the root or the base
			// module, whichever comes first.
			if (!module.IsRoot && module != baseModule)
			{
				stack.Push(module);
				this.GetModulePath(module.Module, baseModule, stack);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool InsideModule(Module module, Module baseModule)
		{
			// Walks up the parent chain, comparing by Guid. With the root as base every module
			// matches, because the walk always reaches the root.
			if (baseModule.Guid == module.Guid)
			{
				return true;
			}
			else
			{
				// Any module whose path is already cached is also counted as inside.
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
		}

		public override string Text
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Resources.Messages.FendaVioScanMenuCaption; }
		}

		public override System.Drawing.Image Image
		{
			// Turns the resource icon into a new bitmap on each read.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Resources.Icons.Prompt.ToBitmap(); }
		}


	}
}
