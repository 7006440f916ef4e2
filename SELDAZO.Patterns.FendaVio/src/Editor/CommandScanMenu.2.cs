/*
 * Rebuilds the menu of one pattern instance from a scan of the knowledge base and reports each
 * step to the output window. Exec drops scanned entries that no longer ask to be in the menu. It
 * then adds the web panels of GarroTix work-with entries and of designer-built web panels that ask
 * to be included. Panels that are already somewhere in the menu are skipped, and missing submenus
 * are created along each panel's module path. A per-run module-path cache is shared by the path
 * lookup and the inside-module check, so Exec must reset it and the counters before either is
 * used.
 */
namespace SELDAZO.Patterns.FendaVio.Editor 
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using Artech.Packages.Patterns.Extensions;
	using Artech.Common.Framework.Commands;
	using Artech.Packages.Patterns.Custom;
	using Artech.Packages.Patterns.Objects;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.UI.Framework.Services;
	using Jalnora.SELDAZO.Common;
	using Artech.Architecture.Common.Host;
	using Artech.Packages.Patterns;
	using Artech.Genexus.Common.Objects;
	using Artech.Architecture.Common.Events;
	using Artech.Architecture.Common.Packages;
	using Artech.Genexus.Common;
	using Artech.Architecture.Common.Description;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	using Artech.Architecture.Common.Collections;
	using Artech.Architecture.UI.Framework;
	using Artech.Architecture.UI.Framework.UIHandlers;
	using Artech.Architecture.Common.Framework;
	using Artech.Architecture.Common.CodeGen;
	using Artech.Architecture.Common.Descriptors;
	using Artech.Architecture.Common.Diff;
	using Artech.Architecture.Common.Objects.Attributes;
	using Artech.Architecture.Common.Parts;
	using Artech.Common.Framework.Commands.ImportExport;
	using Artech.Architecture.Common.Services;
	using Artech.Architecture.UI.Framework.Controls;
	using Artech.Architecture.UI.Framework.Editor;
	using Artech.Architecture.UI.Framework.Host;
	using Artech.Architecture.UI.Framework.Ribbon;
	using Artech.Common.ErrorsList;
	using Artech.Common.Framework;
	
	using Artech.Common.Properties;
	using Artech.Common.Helpers.Version;
	
	using Artech.Packages.Patterns.WinForms;
	using Artech.Packages.Patterns.WinForms.Controls;
	using Artech.Packages.Patterns.WinForms.Controls.Dof;
	using Artech.Udm.Framework;
	using Jalnora.SELDAZO.Common.BuildCommon;
	using Artech.Architecture.UI.Framework.Designer;
	using Artech.Architecture.UI.Framework.Selection;
	using LanviRa.Resources;
	using Artech.Architecture.Common.Entities;
	using Artech.Architecture.Language.Analysis;
	using Artech.Genexus.Common.CodeFiles;
	using GarmeLin.GarroTix;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.WebPanelBuilderGen;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using System.Collections;
	using System.Collections.Generic;
	
	
	internal partial class CommandScanMenu : PatternEditorCommand
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			// Clearing output and resetting every counter and the cache first means the summary
			// lines at the end describe only this run.
			Jalnora.Architecture.Common.Services.CommonServices.Output.Clear();

			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			// The cache maps a module Guid to its path below the instance module; it is rebuilt
			// each run so paths from an earlier scan are never reused.
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			FendaVioInstance instance = FendaVioInstance.FastLoad(BaseElement.Instance as PatternInstance);

			// These two snapshots are taken once, before any change, so objects and submenu codes
			// added during this run are not in them.
			_allObjects = instance.GetAllWebObjects();
			_allSubMenuCodes = instance.GetAllSubMenuCodes(); 

			MenuLevel baseLevel = instance.GetElement<MenuLevel>(BaseElement);
			this._ScanObjects = baseLevel.GetScanObjects();

			Jalnora.Architecture.Common.Services.CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);
			Jalnora.Architecture.Common.Services.CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);

			// Removal runs before any addition, so an entry removed here is still in the
			// _allObjects snapshot and will not be re-added in this run.
			RemoveScanObjects();

			Jalnora.Architecture.Common.Services.CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);
			
			// AddGarroTixObjects opens its own output section; the EndSection call below closes
			// it.
			AddGarroTixObjects(baseLevel);

			// Both add phases increment the same counter, so the work-with total is stored and the
			// counter zeroed before the designer phase. Example: 3 work-withs and then 2 panels
			// give aux 3 and webPanelsAdded 2, not 5.
			int aux = _currentObjectAdded;
			_currentObjectAdded = 0;
			
			Jalnora.Architecture.Common.Services.CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);
			Jalnora.Architecture.Common.Services.CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);

			AddWebPanelDesignerObjects(baseLevel);

			int webPanelsAdded = _currentObjectAdded;

			Jalnora.Architecture.Common.Services.CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

			// Removals and additions only change the loaded instance until it is written back
			// here, before the summary is printed.
			instance.SaveTo(BaseElement.Instance as PatternInstance);
			
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuESAdded, aux));
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuPELRETECAdded, webPanelsAdded));
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuSubmenuAdded, this._currentSubMenuAdded));

			Jalnora.Architecture.Common.Services.CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			// A progress line is printed once every 10 panels examined; count is zeroed whenever a
			// panel is added, so the next progress line comes 10 panels after the last addition.
			int size = 10, count = 0;
			Module baseModule = currentNode.GetBaseModule();
			
			foreach (WebPanel webPanel in FormDesignerPart.GetObjects(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, this.BaseElement.Instance.Model))
			{
				try
				{
					count++;
					if (count == size)
					{
						count = 0;
						Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuAnalizingWP);
					}

					// A panel is considered only if its module lies under the menu level's base
					// module and it is not already in the menu.
					if (InsideModule(webPanel.Module, baseModule) && !_allObjects.Contains(webPanel))
					{							
						FormDesignerPart fd = webPanel.Parts.Get<FormDesignerPart>();
					
						if (fd != null)
						{
							BaseDesignerRootNode tn = fd.RootElement;
							
							if ((tn is WebFormNode) && (((WebFormNode)tn).IncludeInMenu))
							{
								// The roots accepted here are WebFormNode instances with
								// IncludeInMenu set; any other root type leaves the panel out.
								count = 0;
								AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, webPanel);
							}
						}
					}
				}
				catch (Exception e)
				{
					// A failure is logged with the panel name and the exception, and the loop goes
					// on, so one broken panel does not stop the scan.
					Jalnora.Architecture.Common.Services.CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
					((IOutputTargetPlus)Jalnora.Architecture.Common.Services.CommonServices.Output).AddErrorLine(e);
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddGarroTixObjects(MenuLevel currentNode)
		{	
			// Instances whose module is outside the base module are skipped; inside ones
			// contribute every work-with flagged IncludeInMenu across all their transactions.
			List<GarroTixInstance> egss = GarroTixCache.AllInstances(this.BaseElement.Instance.Model);
			Module baseModule = currentNode.GetBaseModule();
			
			Jalnora.Architecture.Common.Services.CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);

			foreach(GarroTixInstance egs in egss)
			{
				if (InsideModule(egs.Module, baseModule))
				{
					foreach (var transaction in egs.Transactions)
					{
						foreach (var workWith in transaction.WorkWiths)
						{
							if (workWith.IncludeInMenu)
							{
								// The work-with name is looked up as a web panel in the instance's
								// own module; a null result means no such panel, and nothing is
								// added.
								WebPanel webPanel = WorkWithToWebPanel(this.BaseElement.Instance.Model, egs.Module, workWith.Name);
								
								if (webPanel != null)
								{						
									if (!_allObjects.Contains(webPanel))
									{
										AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, webPanel);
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
			// The counter is zeroed again here, so this method reports correctly even when called
			// outside Exec.
			_currentObjectRemoved = 0;

			foreach (WebObjectElement websObj in this._ScanObjects)
			{
				// Each scanned entry whose IncludeInMenu() now returns false is removed from the
				// menu level that is its parent.
				if (!websObj.IncludeInMenu())
				{
					MenuLevel m = websObj.Parent as MenuLevel;

					Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, websObj.GxobjectName));
					_currentObjectRemoved++;

					m.RemoveWebObject(websObj);
				}
			}
			
			if (_currentObjectRemoved == 0)
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
			else
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));		
		}
		

		[MethodImpl(MethodImplOptions.NoInlining)]
		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			// The panel is looked up by module plus name; callers treat a null result as no such
			// panel.
			return WebPanel.Get(model, new QualifiedName(module, objectName)); 
		}
		
		/// <summary>
		/// Check if it is possible to add the webPanel to menu
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			// This overload resolves a name within a module and forwards to the WebPanel overload
			// only when a panel is found.
			WebPanel webPanel = WebPanel.Get(model, new QualifiedName(module, objectName));
			
			if (webPanel != null)
			{								
				AddObjectToMenu(model, menuLevel, webPanel);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddWebPanelMessage(WebPanel webPanel)
		{
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			// A panel in the root module is added directly at the given level, with no submenus.
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
				return;
			}

			// The path is measured from the pattern instance's module, which can differ from the
			// base module that InsideModule tested against.
			var stack = GetModulePath(webPanel.Module, this.BaseElement.Instance.Module);
			MenuLevel current = level;

			// Enumerating a Stack gives the last pushed module first, so the walk goes from the
			// outermost module down to the panel's own. Example: for base B and module B.X.Y, Y
			// then X are pushed, and X is visited before Y.
			foreach (var subMenu in stack)
			{
				SubMenuElement subMenuCurrent = null;
			
				// An existing submenu is matched by comparing its Code with the module name, and
				// the walk descends into it.
				if (current.SubMenus() != null)
				{
					subMenuCurrent = current.SubMenus().Find((SubMenuElement subMenuElement) => {
						return subMenuElement.Code == subMenu.Name; 
					});
				}
				
				if (subMenuCurrent != null)
				{
					current = subMenuCurrent;
					continue;
				}

				// If the code already exists elsewhere in the menu but not under the current
				// level, the panel is not added at all rather than creating a duplicate submenu.
				if (_allSubMenuCodes.Contains(subMenu.Name))
					return;

				// The new submenu becomes the current level, so deeper modules on the path are
				// created inside it.
				current = AddSubMenuToMenu(current, subMenu.Name);
			}
			
			// When every module on the path matched or was created, the panel goes into the
			// deepest submenu reached.
			if (current != null)
			{
				AddWebPanelMessage(webPanel);
				current.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
			}
		} 
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddSubMenuMessage(string subMenu)
		{
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		/// <summary>
		/// Add submenu to level
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			// Every created submenu is logged and counted; the total is shown in Exec's summary.
			AddSubMenuMessage(p);
			_currentSubMenuAdded++;
			return level.AddSubMenuByScan(p);
		}
	
		/// <summary>
		/// Get module stack
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			// An empty stack is returned for the root module or the base module itself, which
			// places the panel directly at the starting level.
			Stack<Module> list = new Stack<Module>();

			if (module.IsRoot)
			{
				return list;
			}

			if (baseModule == module)
			{
				return list;
			}

			// A cached stack is returned as the same instance for later calls; the walk in
			// AddObjectToMenu only enumerates it, so it is never emptied.
			if (_moduleCache.ContainsKey(module.Guid))
			{
				return _moduleCache[module.Guid];
			}

			list.Push(module);

			GetModulePath(module.Module, baseModule, list);

			// Only non-empty paths are cached, so a module key is present only after a panel from
			// that module went through AddObjectToMenu in this run.
			_moduleCache.Add(module.Guid, list);

			return list;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{
			// The recursion climbs parent modules and pushes each one until it reaches either the
			// root or the base module; neither of those is pushed.
			if (!module.IsRoot && (module != baseModule))
			{
				stack.Push(module);
				GetModulePath(module.Module, baseModule, stack);
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool InsideModule(Module module, Module baseModule)
		{
			while (true)
			{
				if (module == null)
				{
					return false;
				}

				// Modules are compared by Guid while walking from the module up through its
				// parents. When the base module is the root, every module with a parent chain up
				// to the root matches.
				if (baseModule.Guid == module.Guid)
				{
					return true;
				}

				// A module that already has a cached path counts as inside without walking further
				// up.
				if (_moduleCache.ContainsKey(module.Guid))
				{
					return true;
				}

				// Reaching the root without a match means the module is outside the base module.
				if (module.IsRoot)
				{
					return false;
				}

				module = module.Module;
			}
		}

		public override string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The command's caption comes from the resource messages.
				return Messages.FendaVioScanMenuCaption;
			}
		}
	}

}
