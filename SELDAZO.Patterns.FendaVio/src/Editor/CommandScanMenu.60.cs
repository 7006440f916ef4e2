/*
 * Reconciles a pattern instance's menu level with the knowledge base. It first removes the level's
 * scan objects that no longer report IncludeInMenu, then adds web panels from two sources inside
 * the level's base module: GarroTix work-with elements and web panels built with the web panel
 * designer. Each added panel goes into nested submenus that mirror its module path, and missing
 * submenus are created. Exec resets the shared counters and _moduleCache, runs removal and then
 * both add passes, saves the instance and writes totals to the output. _moduleCache is filled by
 * GetModulePath and also read by InsideModule.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;

using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix;
using Artech.Udm.Framework;
using LanviRa.Utils;
using Resources = LanviRa.Resources;
using Services = Artech.Architecture.Common.Services;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal partial class CommandScanMenu : PatternEditorCommand
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			Services.CommonServices.Output.Clear();
			// Counters are fields because the helper methods increment them, so they are zeroed
			// here to report only this run.
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			// All edits below are made on this loaded instance and only persist through SaveTo at
			// the end.
			FendaVioInstance instance = (FendaVioInstance)FendaVioInstance.FastLoad((BaseElement as PatternInstanceElement).Instance as PatternInstance);
			_allObjects = instance.GetAllWebObjects();
			// AddObjectToMenu uses these codes to avoid creating a submenu whose code already
			// exists elsewhere in the instance.
			_allSubMenuCodes = instance.GetAllSubMenuCodes();
			MenuLevel currentMenu = instance.GetElement<MenuLevel>((PatternInstanceElement)BaseElement);
			_ScanObjects = currentMenu.GetScanObjects();

			Services.CommonServices.Output.StartSection(Resources.Messages.FendaVioScanMenuSection);
			Services.CommonServices.Output.StartSection(Resources.Messages.FendaVioScanMenuObjectsToRemove);

			RemoveScanObjects();

			Services.CommonServices.Output.EndSection(Resources.Messages.FendaVioScanMenuObjectsToRemove, true);

			AddGarroTixObjects(currentMenu);
			// The GarroTix count is kept and the counter reset so the designer pass reports its
			// own total.
			int entityServicesObjectAdded = _currentObjectAdded;
			_currentObjectAdded = 0;
			// This closes the section that AddGarroTixObjects opens.
			Services.CommonServices.Output.EndSection(Resources.Messages.FendaVioScanMenuEsInstances, true);

			Services.CommonServices.Output.StartSection(Resources.Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(currentMenu);
			int webPanelDesignerObjectAdded = _currentObjectAdded;
			Services.CommonServices.Output.EndSection(Resources.Messages.FendaVioScanMenuPELRETECObjects, true);

			instance.SaveTo((BaseElement as PatternInstanceElement).Instance as PatternInstance);

			Services.CommonServices.Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			Services.CommonServices.Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuESAdded, entityServicesObjectAdded));
			Services.CommonServices.Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuPELRETECAdded, webPanelDesignerObjectAdded));
			Services.CommonServices.Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
			Services.CommonServices.Output.EndSection(Resources.Messages.FendaVioScanMenuSection, true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Module baseModule = currentNode.GetBaseModule();
			// The progress line is written each time objCount reaches 10. Adding a panel also
			// resets objCount, so the message marks ten panels in a row that were scanned without
			// being added.
			const int countForWaitDialog = 10;
			int objCount = 0;
			FormDesignerPart part;
			BaseDesignerRootNode root;
			foreach (WebPanel webPanel in FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, (BaseElement as PatternInstanceElement).Instance.Model))
			{
				try
				{
					objCount++;

					if (objCount == countForWaitDialog)
					{
						objCount = 0;
						Services.CommonServices.Output.AddLine(Resources.Messages.FendaVioScanMenuAnalizingWP);
					}

					// Panels outside the base module, or already present anywhere in the menu, are
					// skipped.
					if (!InsideModule(webPanel.Module, baseModule) || _allObjects.Contains(webPanel))
					{
						continue;
					}

					part = webPanel.Parts.Get<FormDesignerPart>();

					if (part == null)
					{
						continue;
					}

					root = (BaseDesignerRootNode)part.RootElement;
					// Only designer roots that are WebFormNode with IncludeInMenu set qualify.
					if (!(root is WebFormNode) || !((WebFormNode)root).IncludeInMenu)
					{
						continue;
					}

					objCount = 0;
					AddObjectToMenu((BaseElement as PatternInstanceElement).Instance.Model, currentNode, webPanel);
				}
				catch (Exception ex)
				{
					// A failure on one panel is logged with its name and the exception, and the
					// loop continues with the next panel.
					Services.CommonServices.Output.AddErrorLine(string.Format(Resources.Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
					((Services.IOutputTargetPlus)Services.CommonServices.Output).AddErrorLine(ex);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			WebPanel webPanel;
			List<GarroTixInstance> allInstances = GarroTixCache.AllInstances((BaseElement as PatternInstanceElement).Instance.Model);
			Module baseModule = currentNode.GetBaseModule();

			// The section opened here is closed by Exec after this method returns.
			Services.CommonServices.Output.StartSection(Resources.Messages.FendaVioScanMenuEsInstances);
			foreach (GarroTixInstance instance in allInstances)
			{
				if (InsideModule(instance.Module, baseModule))
				{
					foreach (TransactionElement transaction in instance.Transactions)
					{
						foreach (WorkWithElement workWith in transaction.WorkWiths)
						{
							if (!workWith.IncludeInMenu)
							{
								continue;
							}
							// The work-with name is resolved in the GarroTix instance's own
							// module. A null result, meaning no such panel, is skipped.
							webPanel = WorkWithToWebPanel((BaseElement as PatternInstanceElement).Instance.Model, instance.Module, workWith.Name);
							if (webPanel != null && !_allObjects.Contains(webPanel))
							{
								AddObjectToMenu((BaseElement as PatternInstanceElement).Instance.Model, currentNode, webPanel);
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

			foreach (WebObjectElement webObject in _ScanObjects)
			{
				// Only objects that no longer report IncludeInMenu are removed from their parent
				// level.
				if (webObject.IncludeInMenu())
				{
					continue;
				}

				MenuLevel subMenu = webObject.Parent as MenuLevel;

				Services.CommonServices.Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuRemovingWP, webObject.GxobjectName));
				_currentObjectRemoved++;
				subMenu.RemoveWebObject(webObject);
			}

			if (_currentObjectRemoved == 0)
			{
				Services.CommonServices.Output.AddLine(Resources.Messages.FendaVioScanMenuNoWPRemoved);
			}
			else
			{
				Services.CommonServices.Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			// Returns whatever WebPanel.Get yields for the module-qualified name, including null
			// when nothing matches.
			return WebPanel.Get(model, new QualifiedName(module, objectName));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			WebPanel webPanel;
			webPanel = WebPanel.Get(model, new QualifiedName(module, objectName));

			if ((webPanel != null))
			{
				AddObjectToMenu(model, menuLevel, webPanel);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddWebPanelMessage(WebPanel webPanel)
		{
			Services.CommonServices.Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			MenuLevel currentSubMenu = null;

			// Panels in the root module go straight onto the given level. Other panels are placed
			// under submenus named after their modules.
			if (!webPanel.Module.IsRoot)
			{
				// The stack enumerates the outermost module first. For example, with instance
				// module A and a panel in A.B.C, the stack holds C and then B, and it is iterated
				// as B, then C.
				Stack<Module> modulePath = GetModulePath(webPanel.Module, (BaseElement as PatternInstanceElement).Instance.Module);

				currentSubMenu = level;
				foreach (Module module in modulePath)
				{
					MenuLevel subMenu = null;
					if (currentSubMenu.SubMenus() != null)
					{
						// An existing submenu is matched by comparing its Code with the module
						// name.
						subMenu = currentSubMenu.SubMenus().Find(delegate (SubMenuElement subMenuElement) { return (string)subMenuElement.Code == module.Name; });
					}

					if (subMenu != null)
					{
						currentSubMenu = subMenu;
						continue;
					}

					// If the code exists elsewhere in the instance but not under the current
					// level, the panel is abandoned. No submenu is created and nothing is counted.
					if (_allSubMenuCodes.Contains(module.Name))
					{
						return;
					}

					// The new submenu becomes the level for the next, deeper module.
					currentSubMenu = AddSubMenuToMenu(currentSubMenu, module.Name);
				}

				if (currentSubMenu != null)
				{
					AddWebPanelMessage(webPanel);
					// The panel is added to the innermost submenu reached by the loop.
					currentSubMenu.AddWebObjectByScan(webPanel);
					_currentObjectAdded++;
				}

				return;
			}

			AddWebPanelMessage(webPanel);
			level.AddWebObjectByScan(webPanel);
			_currentObjectAdded++;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddSubMenuMessage(string subMenu)
		{
			Services.CommonServices.Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			AddSubMenuMessage(p);
			_currentSubMenuAdded++;
			// The created submenu is cast to MenuLevel so it can be used as a parent on the next
			// iteration.
			return (MenuLevel)level.AddSubMenuByScan(p);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			// The path runs from the module up to the base module, which is itself excluded. Root
			// and base modules get an empty stack.
			Stack<Module> modulePath = new Stack<Module>();

			if (module.IsRoot)
			{
				return modulePath;
			}

			if (baseModule == module)
			{
				return modulePath;
			}
			// Cached stacks are returned as the same instance on later calls. Callers must only
			// enumerate them and never pop.
			if (_moduleCache.ContainsKey(module.Guid))
			{
				return _moduleCache[module.Guid];
			}
			modulePath.Push(module);

			GetModulePath(module.Module, baseModule, modulePath);

			_moduleCache.Add(module.Guid, modulePath);
			return modulePath;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{
			// Recursion stops at the root module or at the base module, pushing each ancestor on
			// the way up.
			if (!module.IsRoot && module != baseModule)
			{
				stack.Push(module);
				GetModulePath(module.Module, baseModule, stack);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool InsideModule(Module module, Module baseModule)
		{
			// A module is inside when it or an ancestor has the base module's Guid. For example,
			// with base A and module A.B.C, the walk checks C, then B, then A and returns true. A
			// module whose Guid is already in _moduleCache also counts as inside, with no further
			// walk.
			if (module.Guid == baseModule.Guid)
			{
				return true;
			}
			else if (_moduleCache.ContainsKey(module.Guid))
			{
				return true;
			}
			else if (module.IsRoot)
			{
				return false;
			}
			return InsideModule(module.Module, baseModule);
		}

		public override string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Resources.Messages.FendaVioScanMenuCaption;
			}
		}

		public override Image Image
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The icon is converted to a new bitmap on every read of this property.
				return Resources.Icons.Prompt.ToBitmap();
			}
		}
	}
}
