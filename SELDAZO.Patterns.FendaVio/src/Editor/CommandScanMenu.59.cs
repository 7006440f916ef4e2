/*
 * Scans the model for web panels that belong in a menu level and updates the pattern instance to
 * match. Exec drives the run: it resets the counters and the module path cache, removes scanned
 * entries whose IncludeInMenu() is false, then adds work-with panels from GarroTix instances and
 * panels built by the web panel designer, and finally saves the instance and prints totals. Both
 * add paths go through AddObjectToMenu, which recreates a panel's module nesting as submenus by
 * using GetModulePath. The counters and _moduleCache are shared by these methods and are reset at
 * the start of each Exec, so totals and cached paths cover one run only.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.WorkWith;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using GarmeLin.GarroTix;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Queries;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using LanviRa.Resources;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal partial class CommandScanMenu : PatternEditorCommand
	{
		/// <summary>
		/// Caption and icon shown for this editor command.
		/// </summary>
		public override string Text => Messages.FendaVioScanMenuCaption;
		public override Image Image => Icons.Prompt.ToBitmap();
		
		

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			CommonServices.Output.Clear();
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			// The cache maps a module Guid to its submenu path, and InsideModule treats any cached
			// module as inside the base module, so starting empty keeps entries from an earlier
			// run out.
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			FendaVioInstance instance =
				(FendaVioInstance) FendaVioInstance.FastLoad(BaseElement.Instance as PatternInstance);
			// Web objects already in the instance; both add paths skip these, so a rescan does not
			// add duplicates.
			_allObjects = instance.GetAllWebObjects();
			// AddObjectToMenu uses these codes to stop when a module name is already a submenu
			// code somewhere other than the current path.
			_allSubMenuCodes = instance.GetAllSubMenuCodes();
			MenuLevel menuLevel = instance.GetElement<MenuLevel>((PatternInstanceElement) BaseElement);

			//remove objects
			_ScanObjects = menuLevel.GetScanObjects();
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

			// The entity services section is started inside AddGarroTixObjects but ended
			// here.
			AddGarroTixObjects(menuLevel);
			// Keep the GarroTix total, then reset it so that pelretecAmount counts only designer
			// panels.
			int esAmount = _currentObjectAdded;
			_currentObjectAdded = 0;
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(menuLevel);
			int pelretecAmount = _currentObjectAdded;
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

			// Writes the changes made through menuLevel back into the pattern instance before the
			// summary lines are printed.
			instance.SaveTo(BaseElement.Instance as PatternInstance);

			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, esAmount));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, pelretecAmount));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Module baseModule = (Module) currentNode.GetBaseModule();
			int messageInterval = 10;
			int analyzedCount = 0;
			foreach (WebPanel webPanel in
				FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, ((KBObject)BaseElement.Instance).Model))
			{
				try
				{
					analyzedCount++;
					// A progress line is printed after ten panels in a row are analyzed without an
					// addition; an addition resets the count, so nine skips followed by one add
					// print nothing.
					if (analyzedCount == messageInterval)
					{
						analyzedCount = 0;
						CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
					}

					if (!InsideModule(webPanel.Module, baseModule))
					{
						continue;
					}

					// Already listed, so it is skipped to avoid a duplicate entry.
					if (_allObjects.Contains(webPanel))
					{
						continue;
					}
					
					FormDesignerPart part = webPanel.Parts.Get<FormDesignerPart>();
					if (part == null)
					{
						continue;
					}
					
					// Only panels whose designer root is a WebFormNode with IncludeInMenu set go
					// on to be added.
					BaseDesignerRootNode ds = (BaseDesignerRootNode) part.RootElement;
					if (!(ds is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode))
					{
						continue;
					}

					if (!((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode)ds).IncludeInMenu)
					{
						continue;
					}

					analyzedCount = 0;
					AddObjectToMenu(((KBObject)BaseElement.Instance).Model, currentNode, webPanel);
				
				}
				catch (Exception e)
				{
					// A failure on one panel is logged with the panel's name and the exception,
					// and the scan goes on with the next panel.
					CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
					((IOutputTargetPlus) CommonServices.Output).AddErrorLine(e);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			List<GarroTixInstance> lEsInstances =
				GarroTixCache.AllInstances(((KBObject)BaseElement.Instance).Model);
			Module baseModule = (Module) currentNode.GetBaseModule();
			

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);
			foreach (var service in lEsInstances)
			{
				// Instances outside the base module's subtree are skipped.
				if (!InsideModule(service.Module, baseModule))
				{
					continue;
				}

				foreach (TransactionElement te in service.Transactions)
				{
					foreach (WorkWithElement vw in te.WorkWiths)
					{
						WebPanel objectToUse;
						
						
						// Only work-with elements marked IncludeInMenu whose web panel exists and
						// is not already listed are added.
						if (!vw.IncludeInMenu)
						{
							continue;
						}

						// Looks up the panel by the element name inside the GarroTix instance's
						// module; null means no such panel.
						objectToUse = WorkWithToWebPanel(((KBObject) BaseElement.Instance).Model, service.Module, vw.Name);

						if (objectToUse == null)
						{
							continue;
						}

						if (_allObjects.Contains(objectToUse))
						{
							continue;
						}
						AddObjectToMenu(((KBObject) BaseElement.Instance).Model, currentNode, objectToUse);
					}
				}
			}
		}
	

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveScanObjects()
		{
			_currentObjectRemoved = 0;

			foreach (WebObjectElement el in _ScanObjects)
			{
				// Entries still flagged IncludeInMenu() stay; every other entry is logged, counted
				// and removed from its parent MenuLevel.
				if (el.IncludeInMenu())
				{
					continue;
				}

				MenuLevel map = el.Parent as MenuLevel;


				CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP,
					el.GxobjectName));
				_currentObjectRemoved++;
				map.RemoveWebObject(el);
			}

			
			if (_currentObjectRemoved == 0)
			{
				CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
			}
			else
			{
				CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved,
					_currentObjectRemoved.ToString()));
			}
			
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			return (Jalnora.Genexus.Common.Objects.WebPanel) WebPanel.Get(model,
				new QualifiedName(module, objectName));
		}

		
		/// <summary>
		/// Resolves the panel by module and name, and does nothing when no such panel exists.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			WebPanel objectToUse = (Jalnora.Genexus.Common.Objects.WebPanel) WebPanel.Get(model,
				new QualifiedName(module, objectName));

			if (objectToUse == null) return;
			AddObjectToMenu(model, menuLevel, objectToUse);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			// Panels in the root module go straight into the given level without any submenus.
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
				return;
			}

			
			// The path runs from the panel's module upward, excluding the root and the module of
			// the pattern instance, and enumerates outermost first.
			Stack<Module> mods = GetModulePath(webPanel.Module, ((Module)(((KBObject)BaseElement.Instance).Module)));
			MenuLevel currentLevel = level;
			//create menu structure
			foreach (Module module in mods)
			{
				MenuLevel sb = null;
				if (currentLevel.SubMenus() != null)
				{
					// Submenus are matched by a Code equal to the module name.
					sb = currentLevel.SubMenus().Find(subMenu => subMenu.Code == module.Name);
				}

				if (sb != null)
				{
					currentLevel = sb;
					continue;
				}

				// This ends the call: the panel is not added, although submenus created in earlier
				// iterations stay in place.
				if (_allSubMenuCodes.Contains(module.Name))
				{
					return;
				}

				// A missing level is created and becomes the level the next module is looked up
				// in.
				currentLevel = AddSubMenuToMenu(currentLevel, module.Name);
			}

			if (currentLevel == null)
			{
				return;
			}
			
			AddWebPanelMessage(webPanel);
			currentLevel.AddWebObjectByScan(webPanel);
			_currentObjectAdded++;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			// Each created submenu is logged and counted toward the submenu total that Exec
			// prints.
			AddSubMenuMessage(p);
			_currentSubMenuAdded++;
			return (MenuLevel) level.AddSubMenuByScan(p);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			// Example: for module C under B under A under the root, with the root as baseModule,
			// C, B and A are pushed, and enumerating the Stack yields A, B, C, which is the
			// nesting order for submenus. Results are cached by the starting module's Guid, and
			// the cached Stack itself is returned.
			Stack<Module> response = new Stack<Module>();
			if (module.IsRoot)
			{
				return response;
			}

			if (baseModule == module)
			{
				return response;
			}

			if (_moduleCache.ContainsKey(module.Guid))
			{
				return _moduleCache[module.Guid];
			}
			
			response.Push(module);
			GetModulePath(module.Module, baseModule, response);

			
			_moduleCache.Add(module.Guid, response);
			
			return response;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{
			if (module.IsRoot) return;
			if (module == baseModule) return;
			stack.Push(module);
			GetModulePath(module.Module, baseModule, stack);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool InsideModule(Module module, Module baseModule)
		{
			// Climbs parent modules until it meets baseModule (true) or the root (false); a module
			// whose Guid is already in _moduleCache also counts as inside, so the climb stops
			// early for paths built earlier in the run.
			if (baseModule.Guid == module.Guid)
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
	}
	
}
