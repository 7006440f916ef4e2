/*
 * Scans the knowledge base model for web panels and adds them to the pattern instance's menu
 * level, after first removing scanned entries that no longer report IncludeInMenu. Exec drives one
 * run: it resets the counters and module-path cache, loads the instance, removes stale scan
 * entries, adds work-with panels from GarroTix instances, then adds designer web panels flagged
 * for the menu, saves the instance and prints totals. Both add passes go through AddObjectToMenu,
 * which uses GetModulePath to find or create one submenu per module level between the instance
 * module and the panel's module. Panels already listed in the instance when the run began are
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal partial class CommandScanMenu : PatternEditorCommand
	{
		/// <summary>
		/// Output pane used by the helper methods; Exec reads the output service into a local
		/// instead.
		/// </summary>
		private IOutputTarget output
		{
			get { return CommonServices.Output; }
		}

		/// <summary>
		/// Model of the pattern instance that owns the edited element; every lookup of web panels
		/// and GarroTix instances runs against it.
		/// </summary>
		private KBModel CurrentModel
		{
			get { return (KBModel)((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)this.BaseElement).Instance.Model; }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{

			IOutputTarget output = Jalnora.Architecture.Common.Services.CommonServices.Output;
			output.Clear();

			// Counters and the module-path cache belong to a single run, so they start from zero
			// and empty before any pass.
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			// The menu changes made below on this loaded instance are written back by SaveTo near
			// the end.
			FendaVioInstance instance = (FendaVioInstance)FendaVioInstance.FastLoad(((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)this.BaseElement).Instance as Jalnora.Packages.Patterns.Objects.PatternInstance);
			// Snapshot taken before removal and adding; both add passes skip any panel in it, and
			// panels added during this run are not put into it.
			_allObjects = instance.GetAllWebObjects();
			// Submenu codes already present in the instance; AddObjectToMenu will not create a
			// second submenu with one of these codes.
			_allSubMenuCodes = instance.GetAllSubMenuCodes();
			MenuLevel MenuLevel = instance.GetElement<MenuLevel>((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)this.BaseElement);
			_ScanObjects = MenuLevel.GetScanObjects();

			output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuSection);

			//Remove WebObjects
			output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove, true);

			//Add GarroTix objects
			AddGarroTixObjects(MenuLevel);
			// _currentObjectAdded is shared by both add passes, so its value is kept and reset
			// here to report each pass separately.
			int entityServicesAdded = _currentObjectAdded;
			_currentObjectAdded = 0;
			output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances, true);

			//Load all objects of the model
			output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(MenuLevel); //Add webpanels
			int webPanelsAdded = _currentObjectAdded;
			output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects, true);

			// Persists the removals, added panels and new submenus; the totals are printed after
			// saving.
			instance.SaveTo(((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)this.BaseElement).Instance as Jalnora.Packages.Patterns.Objects.PatternInstance);

			output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuESAdded, entityServicesAdded));
			output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECAdded, webPanelsAdded));
			output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));

			output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuSection, true);
		}


		/// <summary>
		/// Walks every web panel made by the web panel designer generator and adds those whose form
		/// root is a WebFormNode with IncludeInMenu set.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			#region Search
			Module baseModule = (Module)currentNode.GetBaseModule();
			// A progress line is printed after every 10 consecutive panels not added, and the
			// count restarts when one is added; with no additions, lines appear after panels 10,
			// 20 and 30.
			int numberToSearch = 10;
			int currentNearSearch = 0;

			foreach (WebPanel bzWebPanel in FormDesignerPart.GetObjects(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, CurrentModel))
			{
				try
				{
					currentNearSearch++;
					if (currentNearSearch == numberToSearch)
					{
						currentNearSearch = 0;
						output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuAnalizingWP);
					}

					// Panels outside the menu level's base module or already in the instance are
					// skipped.
					if (!InsideModule(bzWebPanel.Module, baseModule)) continue;

					if (_allObjects.Contains(bzWebPanel)) continue;

					FormDesignerPart formPart = bzWebPanel.Parts.Get<FormDesignerPart>();
					if (formPart == null) continue;

					Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode webFormNode = (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode)formPart.RootElement;
					if (!((object)webFormNode is WebFormNode)) continue;
					if (!((WebFormNode)(object)webFormNode).IncludeInMenu) continue;

					currentNearSearch = 0;
					this.AddObjectToMenu(CurrentModel, currentNode, bzWebPanel);
				}
				catch (Exception ex)
				{

					// An error on one panel is reported with its name and the exception, and the
					// loop goes on to the next panel.
					output.AddErrorLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuErrorProcessingWP, bzWebPanel.Name));
					((IOutputTargetPlus)output).AddErrorLine(ex);
				}
			}
			#endregion
		}

		///<summary>
		/// Busca en las instancias de GarroTix la propiedad include in menu y agrega WK.
		///</summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			#region Search
			WebPanel toAdd;
			
			List<GarroTixInstance> instances = GarroTixCache.AllInstances(CurrentModel);
			Module baseModule = (Module)currentNode.GetBaseModule();
			output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances);
			// Only work withs with IncludeInMenu, in GarroTix instances inside the base module,
			// are considered; each is resolved to the web panel with the work with's name in that
			// instance's module.
			foreach (GarroTixInstance instance in instances)
			{
				if (InsideModule(instance.Module, baseModule))
				{
					foreach (TransactionElement transaction in instance.Transactions)
					{

						foreach (WorkWithElement ww in transaction.WorkWiths)
						{
							if (ww.IncludeInMenu)
							{
								toAdd = WorkWithToWebPanel(CurrentModel, instance.Module, ww.Name);
								if (toAdd != null) //Main end point may be null
								{
									if (!_allObjects.Contains(toAdd))
									{
										AddObjectToMenu(CurrentModel, currentNode, toAdd);
									}
								}
							}
						}
					}
				}
			}
			#endregion
			
		}

		/// <summary>
		/// Drops each scanned entry whose IncludeInMenu reports false from its parent menu level;
		/// entries that report it stay in place.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void RemoveScanObjects()
		{
			_currentObjectRemoved = 0;

			foreach (WebObjectElement webObjElement in this._ScanObjects)
			{
				if (webObjElement.IncludeInMenu()) continue; //Remove only non-include in menu objects

				MenuLevel menuLevel = webObjElement.Parent as MenuLevel;
				output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuRemovingWP, webObjElement.GxobjectName));
				_currentObjectRemoved++;
				menuLevel.RemoveWebObject(webObjElement);
			}

			// The summary line differs for zero removals and for one or more.
			if (_currentObjectRemoved != 0)
			{
				output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
			}
			else
			{
				output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuNoWPRemoved);
			}
		}


		/// <summary>
		/// Returns null when the module has no web panel of that name.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			return Jalnora.Genexus.Common.Objects.WebPanel.Get(model, new QualifiedName(module, objectName));
		}

		/// <summary>
		/// Resolves the panel by module and name, and does nothing if none exists.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			Jalnora.Genexus.Common.Objects.WebPanel toAdd = Jalnora.Genexus.Common.Objects.WebPanel.Get(model, new QualifiedName(module, objectName));
			if (toAdd != null) AddObjectToMenu(model, menuLevel, toAdd);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddWebPanelMessage(WebPanel webPanel)
		{
			this.output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		/// <summary>
		/// Root-module panels go straight into the given level. Otherwise one submenu per module
		/// from the instance module down to the panel's module is found by code or created, and the
		/// panel is placed in the deepest one.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel level, Jalnora.Genexus.Common.Objects.WebPanel webPanel)
		{
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);

				_currentObjectAdded++;
				return;
			}

			//Look up for submenu in the module:
			Stack<Module> modulesToAdd = GetModulePath(webPanel.Module, ((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)this.BaseElement).Instance.Module);

			//Get the correct level to add the object:
			MenuLevel levelToAdd = level;
			// The stack yields the outermost module first: for a panel in module A.B under the
			// instance module, the path is A then B, so submenu A is found or created in level and
			// B inside A.
			foreach (Module module in modulesToAdd) //Create all submenus
			{
				MenuLevel pathMenu = null;
				if (levelToAdd.SubMenus() != null)
				{
					pathMenu = levelToAdd.SubMenus().Find(
						delegate(SubMenuElement subMenuElement) { return subMenuElement.Code == module.Name; });
				}

				if (pathMenu != null)
				{
					levelToAdd = pathMenu;
				}
				else
				{
					// A missing submenu whose code already exists elsewhere in the instance is not
					// recreated; the panel is then left out of the menu entirely.
					if (this._allSubMenuCodes.Contains(module.Name)) return;
					levelToAdd = AddSubMenuToMenu(levelToAdd, module.Name);
				}
			}

			// If submenu creation gave null, nothing is added or counted.
			if (levelToAdd == null) return;

			AddWebPanelMessage(webPanel);
			levelToAdd.AddWebObjectByScan(webPanel);
			_currentObjectAdded++;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddSubMenuMessage(string subMenu)
		{
			output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		/// <summary>
		/// Add a subMenu to the specified menu
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			AddSubMenuMessage(p);

			// Counts the new submenu and returns the created level so the caller can descend into
			// it.
			_currentSubMenuAdded++;
			return (MenuLevel)level.AddSubMenuByScan(p);
		}


		/// <summary>
		/// Find the module path key.
		/// </summary>
		/// <returns>Stack with module path</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			Stack<Module> modulePath = new Stack<Module>();

			if (module.IsRoot) return modulePath;
			if (baseModule != null && baseModule.Guid == module.Guid) return modulePath;

			// Cached by module Guid for the rest of the run; the same stack object is returned
			// again, and the caller only enumerates it, which does not pop entries.
			if (_moduleCache.ContainsKey(module.Guid))
			{
				return this._moduleCache[module.Guid];
			}

			modulePath.Push(module);
			GetModulePath(module.Module, baseModule, modulePath);

			this._moduleCache.Add(module.Guid, modulePath);


			return modulePath;
		}

		/// <summary>
		/// Checks whether the module is the base module or lies inside it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool InsideModule(Module module, Module baseModule)
		{
			if (module == null) return false;

			if (module.Guid == baseModule.Guid) return true;

			if (_moduleCache.ContainsKey(module.Guid))
			{
				return true;
			}

			if (module.IsRoot) return false;

			return InsideModule(module.Module, baseModule);
		}

		/// <summary>
		/// Recursive step that pushes each ancestor in turn, stopping at the root or the base
		/// module.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{
			if (!module.IsRoot && (baseModule == null || module.Guid != baseModule.Guid))
			{
				stack.Push(module);
				GetModulePath(module.Module, baseModule, stack);
			}


		}

		/// <summary>
		/// Caption shown for this command.
		/// </summary>
		public override string Text
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return LanviRa.Resources.Messages.FendaVioScanMenuCaption;
			}
		}

		public override Image Image
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Icon shown for this command, converted to a bitmap on each read.
				return LanviRa.Resources.Icons.Prompt.ToBitmap();
			}
		}
	}
}
