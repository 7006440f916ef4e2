/*
 * Rebuilds a pattern instance's menu from what the knowledge base holds, as an editor command.
 * Exec resets the shared counters and the module-path cache, then loads the instance. It first
 * removes scanned entries that are no longer flagged for the menu. It then adds pattern work-with
 * panels and designer-built web panels that sit under the menu's base module, creating a submenu
 * for each module level on the way, and finally saves the instance back. The helpers all share the
 * counters, `_moduleCache`, `_allObjects` and `_allSubMenuCodes`, so Exec must set these before
 * calling any of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Framework.Commands;
using System.Drawing;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;
using System.Runtime.CompilerServices;

using static Jalnora.Architecture.Common.Services.CommonServices;
using Resources = LanviRa.Resources;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal partial class CommandScanMenu : PatternEditorCommand
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			Output.Clear();

			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			// `InsideModule` treats any module cached here as inside the base module, so the cache
			// is rebuilt on every run instead of carrying over paths from an earlier one.
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			FendaVioInstance fendaVioInstance = (FendaVioInstance)FendaVioInstance.FastLoad(((PatternInstanceElement)this.BaseElement).Instance as PatternInstance);

			_allObjects = fendaVioInstance.GetAllWebObjects();
			_allSubMenuCodes = fendaVioInstance.GetAllSubMenuCodes();

			MenuLevel mainMenu = fendaVioInstance.GetElement<MenuLevel>((PatternInstanceElement)this.BaseElement);

			_ScanObjects = mainMenu.GetScanObjects();

			Output.StartSection(Resources.Messages.FendaVioScanMenuSection);

			Output.StartSection(Resources.Messages.FendaVioScanMenuObjectsToRemove);
			this.RemoveScanObjects();
			Output.EndSection(Resources.Messages.FendaVioScanMenuObjectsToRemove, true);

			this.AddGarroTixObjects(mainMenu);
			// The add count is copied and then zeroed, so the web panel step below reports only
			// its own additions.
			int currentObjectAdded = _currentObjectAdded;
			_currentObjectAdded = 0;
			// This closes the section that `AddGarroTixObjects` opened itself.
			Output.EndSection(Resources.Messages.FendaVioScanMenuEsInstances, true);

			Output.StartSection(Resources.Messages.FendaVioScanMenuPELRETECObjects);
			this.AddWebPanelDesignerObjects(mainMenu);
			int webPanelDesignerObjectsAdded = _currentObjectAdded;
			Output.EndSection(Resources.Messages.FendaVioScanMenuPELRETECObjects, true);			

			// Every removal and addition so far was made on the in-memory `fendaVioInstance`, and
			// this call writes them into the pattern instance.
			fendaVioInstance.SaveTo((Jalnora.Packages.Patterns.Objects.PatternInstance)(((PatternInstanceElement)this.BaseElement).Instance as PatternInstance));
			
			Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuESAdded, currentObjectAdded));
			Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuPELRETECAdded, webPanelDesignerObjectsAdded));
			Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
			
			Output.EndSection(Resources.Messages.FendaVioScanMenuSection, true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Module baseModule = currentNode.GetBaseModule();

			// A progress line is printed every tenth panel examined. The counter is also zeroed
			// whenever a panel is added, so the line shows only after ten panels in a row were
			// skipped: panels 1 to 9 skipped, the 10th prints and resets to 0.
			int maxWorkWithByMenu = 10;
			int cantCurrentWorkWith = 0;

			// The enumerator is walked by hand and disposed in the `finally` block below, much as
			// a foreach loop would do.
			IEnumerator<KBObject> currentWPs = FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, ((PatternInstanceElement)this.BaseElement).Instance.Model).GetEnumerator();
			
			try
			{
				while (currentWPs.MoveNext())
				{
					WebPanel currentWebPanel = (WebPanel)currentWPs.Current;
					// Each panel has its own try, so one that throws is logged by name with its
					// exception and the scan moves on to the next.
					try
					{
						cantCurrentWorkWith++;

						if (cantCurrentWorkWith == maxWorkWithByMenu)
						{
							cantCurrentWorkWith = 0;
							Output.AddLine(Resources.Messages.FendaVioScanMenuAnalizingWP);
						}
						
						// Only panels under the base module that are not yet in the menu are
						// looked at.
						if (this.InsideModule(currentWebPanel.Module, baseModule) &&
							!_allObjects.Contains(currentWebPanel))
						{
                            FormDesignerPart formDesignerPart = (FormDesignerPart)currentWebPanel.Parts.Get<FormDesignerPart>();

							if (formDesignerPart != null)
							{
								BaseDesignerRootNode root = (BaseDesignerRootNode)formDesignerPart.RootElement;

								// A panel is added only if its designer root is a web form node
								// marked `IncludeInMenu`.
								if (root is WebFormNode &&
									((WebFormNode)root).IncludeInMenu == true)
								{
									cantCurrentWorkWith = 0;
									this.AddObjectToMenu(((PatternInstanceElement)this.BaseElement).Instance.Model, currentNode, currentWebPanel);										
								}
							}
						}
					}
					catch (Exception ex)
					{
						Output.AddErrorLine(string.Format(Resources.Messages.FendaVioScanMenuErrorProcessingWP, currentWebPanel.Name));
						((IOutputTargetPlus)Output).AddErrorLine(ex);
					}
				}
			}
			finally
			{
				if (currentWPs != null)
					currentWPs.Dispose();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			List<GarroTixInstance> allGarroTixInstance = GarroTixCache.AllInstances(((PatternInstanceElement)this.BaseElement).Instance.Model);
			Module baseModule = currentNode.GetBaseModule();
			
			Output.StartSection(Resources.Messages.FendaVioScanMenuEsInstances);
			foreach (GarroTixInstance currentK2BES in allGarroTixInstance)
			{
				if (this.InsideModule(currentK2BES.Module, baseModule))
				{
					foreach (TransactionElement currentTransactionElement in currentK2BES.Transactions)
					{
						foreach (WorkWithElement currentWorkWith in currentTransactionElement.WorkWiths)
						{
							WebPanel workWith = null;
                            if (!currentWorkWith.IncludeInMenu)
                            {
                                continue;
                            }

                            // The work-with is looked up by name in its pattern instance's module.
                            // No matching panel gives null, and that work-with is skipped.
                            if ((workWith = WorkWithToWebPanel(((PatternInstanceElement)this.BaseElement).Instance.Model, currentK2BES.Module, currentWorkWith.Name)) != null)
							{
								if (_allObjects.Contains(workWith))
								{
									continue;
								}

								this.AddObjectToMenu(((PatternInstanceElement)this.BaseElement).Instance.Model, currentNode, workWith);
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

			// Entries still flagged for inclusion stay. Each other entry is taken off its parent
			// menu level and counted.
			foreach (WebObjectElement currentWebObjectToRemove in _ScanObjects)
			{
				if (currentWebObjectToRemove.IncludeInMenu())
				{
					continue;
				}

				MenuLevel parent = currentWebObjectToRemove.Parent as MenuLevel;
				Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuRemovingWP, currentWebObjectToRemove.GxobjectName));
				_currentObjectRemoved++;
				parent.RemoveWebObject(currentWebObjectToRemove);
			}

			if (_currentObjectRemoved == 0)
			{
				Output.AddLine(Resources.Messages.FendaVioScanMenuNoWPRemoved);
			}
			else
			{
				Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));	
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			return (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			WebPanel webPanel = null;
			if ((webPanel = (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName))) != null)
			{
				AddObjectToMenu(model, menuLevel, webPanel);			
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddWebPanelMessage(WebPanel webPanel)
		{
			Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			// Panels in the root module go straight into the given level, with no submenus.
			if (webPanel.Module.IsRoot)
			{
				this.AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
				return;
			}

			MenuLevel lastLevel = level;			
			// The path stack enumerates in pop order, outermost module first. For example, with
			// base B and a panel in B/X/Y, Y then X are pushed, so the loop visits X, then Y.
			foreach(Module module in this.GetModulePath(webPanel.Module, ((PatternInstanceElement)this.BaseElement).Instance.Module))
			{
				MenuLevel menu = null;

				if (lastLevel.SubMenus() != null) {
					menu = lastLevel.SubMenus().Find(
						delegate(SubMenuElement subMenuElement) { return subMenuElement.Code == module.Name; }
					);
				}

				// The code descends into an existing submenu whose code equals the module name, or
				// creates one if that code is used nowhere in the instance. If the code already
				// exists elsewhere in the instance, the panel is not added at all.
				if (menu != null) {
					lastLevel = menu;
				} else if (!_allSubMenuCodes.Contains(module.Name)) {
					lastLevel = this.AddSubMenuToMenu(lastLevel, module.Name);
				} else {
					return;
				}
			}

			if (lastLevel != null)
			{
				this.AddWebPanelMessage(webPanel);
				lastLevel.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddSubMenuMessage(string subMenu)
		{
			Output.AddLine(string.Format(Resources.Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			AddSubMenuMessage(p);
			// This counter is reported by Exec as the number of submenus added.
			_currentSubMenuAdded++;
			return (MenuLevel)level.AddSubMenuByScan(p);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			// The result is empty for the root module or the base module itself. Otherwise the
			// module is pushed, followed by each ancestor up to the base module or the root. The
			// stack is stored by module Guid, and later calls get that same stack object back.
			Stack<Module> stack = new Stack<Module>();
			if (module.IsRoot)
			{
				return stack;
			}

			if (baseModule == module)
			{
				return stack;
			}

			if (_moduleCache.ContainsKey(module.Guid))
			{
				return _moduleCache[module.Guid];
			}

			stack.Push(module);

			GetModulePath(module.Module, baseModule, stack);

			_moduleCache.Add(module.Guid, stack);

			return stack;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetModulePath (Module module, Module baseModule, Stack<Module> stack)
		{
			if (!module.IsRoot && module != baseModule)
			{
			    stack.Push(module);
                GetModulePath(module.Module, baseModule, stack);
			}			
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool InsideModule (Module module, Module baseModule)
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
			else if (module.IsRoot)
			{
				return false;
			}
			else
			{
				return InsideModule(module.Module, baseModule);
			}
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
				return Resources.Icons.Prompt.ToBitmap();
			}
		}
	}
}
