/*
 * Rebuilds one menu level from the knowledge base. It first removes scanned web objects that are
 * no longer flagged for the menu. It then adds web panels from GarroTix work-with elements and
 * from designer-generated web panels, creating submenus that mirror each panel's module path below
 * the pattern instance's module. Finally it saves the instance and reports counts. Exec resets the
 * counters and the module path cache that GetModulePath fills and InsideModule reads, so those
 * helpers depend on Exec having run first.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using GarmeLin.GarroTix;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Patterns.FendaVio.DataModel;
using LanviRa.Utils;
using System;
using System.Collections;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Classes;
using LanviRa.Resources;
using System.Drawing;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	partial class CommandScanMenu : PatternEditorCommand
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			FendaVioInstance menuInstance;
			int esObjectsAdded;
			int pelretecObjectsAdded;

			CommonServices.Output.Clear();

			// These counters are fields shared with AddObjectToMenu, AddSubMenuToMenu and
			// RemoveScanObjects; resetting them here keeps the totals per run, and the cache is
			// rebuilt so module paths are not carried over between runs.
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			menuInstance = FendaVioInstance.FastLoad(BaseElement.Instance as PatternInstance);
			// Read once here and used to skip panels already in the menu, and to avoid creating a
			// submenu whose code already exists elsewhere in the instance.
			_allObjects = menuInstance.GetAllWebObjects();
			_allSubMenuCodes = menuInstance.GetAllSubMenuCodes();
			MenuLevel currentNode = menuInstance.GetElement<MenuLevel>(BaseElement);
			_ScanObjects = currentNode.GetScanObjects();

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

			AddGarroTixObjects(currentNode);
			// The shared add counter is copied and reset between the two add phases so each phase
			// reports its own total: 3 GarroTix panels followed by 2 designer panels report 3 and
			// 2, not 3 and 5.
			esObjectsAdded = _currentObjectAdded;
			_currentObjectAdded = 0;
			// This closes the section that AddGarroTixObjects opens.
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(currentNode);
			pelretecObjectsAdded = _currentObjectAdded;
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

			// Changes made to the loaded instance are written back to the pattern instance here.
			menuInstance.SaveTo(BaseElement.Instance as PatternInstance);

			CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuESAdded, esObjectsAdded));
			CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuPELRETECAdded, pelretecObjectsAdded));
			CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));

			CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
		}
		
		/// <summary>
		/// Adds designer-generated web panels that sit inside the level's base module, are not
		/// already in the menu, and have a WebFormNode root with IncludeInMenu set; a failure on
		/// one panel is logged and the loop continues.
		/// </summary>
		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Module module;
			int count;

			module = (Module)currentNode.GetBaseModule();
			count = 0;
			foreach (WebPanel webPanel in FormDesignerPart.GetObjects(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, this.BaseElement.Instance.Model))
			{
				try
				{
					count++;
					// A progress line is printed every tenth panel examined; count also restarts
					// after each addition, so the line appears only after ten consecutive panels
					// without one.
					if (count == 10)
					{
						count = 0;
						CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
					}
					if (!InsideModule(webPanel.Module, module)) continue;
					if (_allObjects.Contains(webPanel)) continue;
					FormDesignerPart part = webPanel.Parts.Get<FormDesignerPart>();
					// A panel with no designer part is skipped.
					if (part == null) continue;
					BaseDesignerRootNode node = (BaseDesignerRootNode)part.RootElement;
					if (node is WebFormNode && ((WebFormNode)node).IncludeInMenu)
					{
						count = 0;
						AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, webPanel);
					}
				}
				catch (Exception ex)
				{
					CommonServices.Output.AddErrorLine(String.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
					((IOutputTargetPlus)CommonServices.Output).AddErrorLine(ex);
				}
			}
		}

		/// <summary>
		/// Checks every GarroTix instance whose module lies inside the level's base module, and for
		/// each work-with flagged IncludeInMenu looks up the web panel with that name in the
		/// instance's module. It also opens the output section that Exec closes.
		/// </summary>
		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			List<GarroTixInstance> listNodes = GarroTixCache.AllInstances(this.BaseElement.Instance.Model);
			Module module = (Module)currentNode.GetBaseModule();
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);
			foreach (GarroTixInstance GarroTixInstance in listNodes)
			{
				if (InsideModule(GarroTixInstance.Module, module))
				{
					foreach (TransactionElement tr in GarroTixInstance.Transactions)
					{
						foreach (WorkWithElement workWithElem in tr.WorkWiths)
						{
							if (workWithElem.IncludeInMenu)
							{
								WebPanel webPanel = WorkWithToWebPanel(this.BaseElement.Instance.Model, GarroTixInstance.Module, workWithElem.Name);
								if (webPanel != null)
								{
									// This continue moves to the next work-with element.
									if (_allObjects.Contains(webPanel)) continue;
									AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, webPanel);
								}
							}
						}
					}
				}
			}
		}

		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			// The as cast yields null when the name resolves to no web panel.
			return WebPanel.Get(model, new QualifiedName(module, objectName)) as WebPanel;
		}

		private void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		/// <summary>
		/// Overload by name; returns without adding when the lookup finds no web panel.
		/// </summary>
		private void AddObjectToMenu(KBModel model, MenuLevel level, Module module, string objectName)
		{
			WebPanel webPanel = WebPanel.Get(model, new QualifiedName(module, objectName)) as WebPanel;
			if (webPanel == null) return;
			AddObjectToMenu(model, level, webPanel);
		}

		/// <summary>
		/// Descends from level along the panel's module path, reusing submenus whose Code matches a
		/// module name and creating the missing ones. For a panel in module A.B with the instance
		/// module at the root, the path yields A then B, so the panel lands under A &gt; B.
		/// </summary>
		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			MenuLevel searchLevel = level;
			Stack<Module> path;

			MenuLevel auxLevel;

			path = GetModulePath(webPanel.Module, this.BaseElement.Instance.Module);
			foreach (var module in path)
			{
				auxLevel = null;
				if (searchLevel.SubMenus() != null)
				{
					auxLevel = searchLevel.SubMenus().Find(subMenuElement => subMenuElement.Code == module.Name);
				}
				if (auxLevel == null)
				{
					if (_allSubMenuCodes.Contains(module.Name))
					{
						// If a missing submenu's code is already used elsewhere in the instance,
						// the panel is not added at all.
						return;
					}
					searchLevel = AddSubMenuToMenu(searchLevel, module.Name);
				}
				else
				{
					searchLevel = auxLevel;
					continue;
				}

			}

			// The panel goes on the deepest level reached and is counted in _currentObjectAdded.
			if (webPanel.Module.IsRoot)
			{
				if (searchLevel != null)
				{
					AddWebPanelMessage(webPanel);
					searchLevel.AddWebObjectByScan(webPanel);
					_currentObjectAdded++;
				}
			}
			else if (searchLevel != null)
			{
				AddWebPanelMessage(webPanel);
				searchLevel.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
			}
		}

		private void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			AddSubMenuMessage(p);
			_currentSubMenuAdded++;
			// The new submenu is returned so the caller keeps descending into it.
			return level.AddSubMenuByScan(p);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			Stack<Module> stack = new Stack<Module>();
			// An empty path means the panel goes directly on the starting level.
			if (module.IsRoot) return stack;
			if (baseModule == module) return stack;
			// Paths are cached per module GUID for the run, and the cached stack itself is
			// returned; enumerating a Stack does not pop it, so reuse is harmless.
			if (_moduleCache.ContainsKey(module.Guid))
			{
				return _moduleCache[module.Guid];
			}
			stack.Push(module);
			GetModulePath(module.Module, baseModule, stack);
			_moduleCache.Add(module.Guid, stack);
			return stack;
		}
		/// <summary>
		/// Pushes each ancestor until the root or the base module is reached, leaving the outermost
		/// module on top.
		/// </summary>
		private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{
			if (!module.IsRoot)
			{
				if (module != baseModule)
				{
					stack.Push(module);
					GetModulePath(module.Module, baseModule, stack);
				}
			}
		}

		/// <summary>
		/// Walks up the parent chain to see whether module is baseModule or a descendant of it. A
		/// null module or reaching the root gives false, and a module already cached by
		/// GetModulePath counts as inside and ends the walk.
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
			if (module.IsRoot) return false;

			return InsideModule(module.Module, baseModule);
		}
		
		public override string Text
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return Messages.FendaVioScanMenuCaption;
			}
		}
		
		public override Image Image
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return Icons.Prompt.ToBitmap();
			}
		}
		
		private void RemoveScanObjects()
		{
			_currentObjectRemoved = 0;
			foreach (var scanObject in _ScanObjects)
			{
				var webObjectElement = scanObject;
				// Objects still marked for the menu stay; the others are removed from their parent
				// level.
				if (scanObject.IncludeInMenu())
				{
					continue;
				}

				MenuLevel auxLevel = webObjectElement.Parent as MenuLevel;
				CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuRemovingWP, webObjectElement.GxobjectName));
				++_currentObjectRemoved;
				auxLevel.RemoveWebObject(webObjectElement);
			}
			// When nothing was removed a separate message is printed instead of the count.
			if (_currentObjectRemoved == 0)
			{
				CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
				return;
			}
			CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuNWPRemoved, (_currentObjectRemoved).ToString()));
		}
	}
}
