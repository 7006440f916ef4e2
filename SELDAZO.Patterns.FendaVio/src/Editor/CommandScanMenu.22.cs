/*
 * Synchronises a pattern instance's menu tree with the web panels in the knowledge base. Exec
 * resets the shared counters and the module-path cache, then loads the instance. It drops scan
 * objects no longer flagged for the menu and adds flagged work-with panels from GarroTix
 * instances. It also adds flagged form-designer web panels, provided each panel's module lies
 * under the menu level's base module. New panels are placed under submenus that mirror their
 * module path; the instance is then saved and totals are printed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix;
using LanviRa.Resources;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Collections;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal partial class CommandScanMenu : PatternEditorCommand
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			// Counters and _moduleCache are fields shared by every helper below, so they must be
			// reset before each run or totals and cached paths would carry over.
			CommonServices.Output.Clear();
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			_moduleCache = new Dictionary<Guid, Stack<Module>>();
			// All menu edits are made on this loaded copy and only take effect through the SaveTo
			// call near the end.
			FendaVioInstance currentInstance = (FendaVioInstance)FendaVioInstance.FastLoad((BaseElement as PatternInstanceElement).Instance as PatternInstance);
			// Panels already in this set are skipped by both add passes, so a rescan does not
			// duplicate existing menu entries.
			_allObjects = currentInstance.GetAllWebObjects();
			_allSubMenuCodes = currentInstance.GetAllSubMenuCodes();
			MenuLevel initialMenuLevel = currentInstance.GetElement<MenuLevel>((BaseElement as PatternInstanceElement));
			_ScanObjects = initialMenuLevel.GetScanObjects();
			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuSection);
			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove, true);
			AddGarroTixObjects(initialMenuLevel);
			// The GarroTix count is saved and the counter zeroed so the designer pass below
			// reports only its own additions.
			int objectsAdded = _currentObjectAdded;
			_currentObjectAdded = 0;
			// Closes the section that AddGarroTixObjects opened itself.
			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances, true);
			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(initialMenuLevel);
			int webPanelDesignerAdded = _currentObjectAdded;
			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects, true);
			currentInstance.SaveTo((BaseElement as PatternInstanceElement).Instance as PatternInstance);
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, objectsAdded));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, webPanelDesignerAdded));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuSection, true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			// A progress line is written after every 10 consecutive panels examined without an
			// addition; the counter restarts at zero after each addition.
			int maxCount = 10;
			int analyzedCount = 0;
			Module baseModule = (Module)currentNode.GetBaseModule();
			KBModel model = (BaseElement as PatternInstanceElement).Instance.Model;
			foreach (WebPanel webPanel in FormDesignerPart.GetObjects(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, model))
			{
				try
				{
					// Counting happens before the module and membership filters, so skipped panels
					// also advance the progress counter.
					analyzedCount++;
					if (analyzedCount == maxCount)
					{
						analyzedCount = 0;
						CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuAnalizingWP);
					}
					if (!InsideModule(webPanel.Module, baseModule))
					{
						continue;
					}
					if (_allObjects.Contains(webPanel))
					{
						continue;
					}
					FormDesignerPart formDesignerPart = webPanel.Parts.Get<FormDesignerPart>();
					if (formDesignerPart != null)
					{
						BaseDesignerRootNode root = (BaseDesignerRootNode)formDesignerPart.RootElement;
						if (root is WebFormNode)
						{
							// Only panels whose designer root is a web form marked IncludeInMenu
							// are added; other root node types are ignored.
							if (((WebFormNode)root).IncludeInMenu)
							{
								analyzedCount = 0;
								AddObjectToMenu(model, currentNode, webPanel);
							}
						}
					}
				}
				catch (Exception ex)
				{
					// A failure on one panel is logged with its name and exception, and the loop
					// moves on to the next panel.
					CommonServices.Output.AddErrorLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
					((IOutputTargetPlus)CommonServices.Output).AddErrorLine(ex);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			KBModel model = (BaseElement as PatternInstanceElement).Instance.Model;
			List<GarroTixInstance> instances = GarroTixCache.AllInstances(model);
			Module baseModule = (Module)currentNode.GetBaseModule();
			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances);
			foreach (GarroTixInstance ES in instances)
			{
				// An instance outside the base module is skipped as a whole, along with all its
				// transactions and work-withs.
				if (InsideModule(ES.Module, baseModule))
				{
					foreach (TransactionElement transaction in ES.Transactions)
					{
						foreach (WorkWithElement workWith in transaction.WorkWiths)
						{
							if (workWith.IncludeInMenu)
							{
								// The panel is looked up by the work-with name inside the GarroTix
								// instance's module; the null check below handles a missing panel.
								WebPanel webPanel = WorkWithToWebPanel(model, ES.Module, workWith.Name);
								if (webPanel != null)
								{
									if (!_allObjects.Contains(webPanel))
									{
										AddObjectToMenu(model, currentNode, webPanel);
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
			_currentObjectRemoved = 0;
			foreach (WebObjectElement wpo in _ScanObjects)
			{
				// Entries still flagged for the menu stay; each other scan object is removed from
				// its parent menu level and counted.
				if (wpo.IncludeInMenu())
				{
					continue;
				}
				MenuLevel parent = wpo.Parent as MenuLevel;
				CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuRemovingWP, wpo.GxobjectName));
				_currentObjectRemoved++;
				parent.RemoveWebObject(wpo);
			}
			if (_currentObjectRemoved == 0)
			{
				CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuNoWPRemoved);
				return;
			}
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			return (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			// Overload that resolves a panel by module and name, then delegates to the WebPanel
			// overload; unresolved names are silently skipped.
			WebPanel webPanel = (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
			if (webPanel != null)
			{
				AddObjectToMenu(model, menuLevel, webPanel);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			// Panels in the root module need no submenu chain and go straight into the given
			// level.
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
				return;
			}
			MenuLevel lvl = level;
			// The path is enumerated from the module nearest the instance module down to the
			// panel's own module, so parent submenus are found or created first.
			foreach (Module module in GetModulePath(webPanel.Module, (BaseElement as PatternInstanceElement).Instance.Module))
			{
				MenuLevel foundElement = null;
				if (lvl.SubMenus() != null)
				{
					foundElement = lvl.SubMenus().Find(subMenuElement => subMenuElement.Code == module.Name);
				}
				if (foundElement != null)
				{
					lvl = foundElement;
					continue;
				}
				// If no child here has this code but the instance already has a submenu with it
				// elsewhere, the panel is not added, rather than creating a second submenu with
				// the same code.
				if (_allSubMenuCodes.Contains(module.Name))
				{
					return;
				}
				lvl = AddSubMenuToMenu(lvl, module.Name);
			}
			// The panel is added only when a level was reached at the end of the path walk.
			if (lvl != null)
			{
				AddWebPanelMessage(webPanel);
				lvl.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			AddSubMenuMessage(p);
			_currentSubMenuAdded++;
			return level.AddSubMenuByScan(p);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			// Example: instance module B and a panel in B/X/Y push Y, then X; a Stack enumerates
			// last-in first, giving X then Y.
			Stack<Module> modulePath = new Stack<Module>();
			if (module.IsRoot)
			{
				return modulePath;
			}
			if ((KBObject)baseModule == (KBObject)module)
			{
				return modulePath;
			}
			// The cached stack instance itself is returned, so callers must only enumerate it and
			// never pop from it.
			if (_moduleCache.ContainsKey(module.Guid))
			{
				return _moduleCache[module.Guid];
			}
			modulePath.Push(module);
			GetModulePath(module.Module, baseModule, modulePath);
			// After caching, this module's Guid also counts as inside in InsideModule.
			_moduleCache.Add(module.Guid, modulePath);
			return modulePath;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{
			// Recursion stops at the root module or at the base module, so neither is pushed onto
			// the path.
			if (!module.IsRoot && (KBObject)module != (KBObject)baseModule)
			{
				stack.Push(module);
				GetModulePath(module.Module, baseModule, stack);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool InsideModule(Module module, Module baseModule)
		{
			// A null module counts as outside.
			if ((KBObject)module == null)
			{
				return false;
			}
			if (module.Guid == baseModule.Guid)
			{
				return true;
			}
			// A module whose path was cached earlier in this run is treated as inside without
			// walking its parents.
			if (_moduleCache.ContainsKey(module.Guid))
			{
				return true;
			}
			if (module.IsRoot)
			{
				return false;
			}
			// Otherwise the check moves up to the parent module until it reaches the base module
			// or the root.
			return InsideModule(module.Module, baseModule);
		}

		public override string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return LanviRa.Resources.Messages.FendaVioScanMenuCaption; }
		}

		public override Image Image
		{
			// A fresh bitmap is built from the icon on every read.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return LanviRa.Resources.Icons.Prompt.ToBitmap(); }
		}
	}
}
