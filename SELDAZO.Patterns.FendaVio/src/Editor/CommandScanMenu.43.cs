/*
 * Rebuilds the pattern menu under the selected level by scanning the knowledge base. First it
 * removes the level's scan objects that no longer report IncludeInMenu. Then it adds web panels
 * marked for the menu that lie inside the level's base module: first from the GarroTix work-with
 * elements, then from the web panel designer. Exec runs these phases in order and shares with the
 * helpers the counters, the set of objects already in the menu, the set of used submenu codes and
 * a per-run module-path cache. A panel outside the root module is placed in nested submenus
 * created on demand, and the edited instance is saved back before the totals are printed.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using Artech.Architecture.Common.Services;
using KBModule = Artech.Architecture.Common.Objects.Module;


namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal partial class CommandScanMenu : PatternEditorCommand
	{
		/// <summary>
		/// Runs the scan phases in a fixed order. Each phase adds its own output section, and the
		/// totals come from the shared counters.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			FendaVioInstance menuInstance;
			MenuLevel rootLevel;
			int esObjectsAdded, pelretecObjectsAdded;
			CommonServices.Output.Clear();
			this._currentObjectAdded = 0;
			this._currentObjectRemoved = 0;
			this._currentSubMenuAdded = 0;
			// The cache is rebuilt on each run because both GetModulePath and InsideModule read
			// it.
			this._moduleCache = new Dictionary<Guid, Stack<KBModule>>();
			menuInstance = (FendaVioInstance)FendaVioInstance.FastLoad(this.BaseElement.Instance as PatternInstance);
			// This set stops a panel that is already anywhere in the menu from being added again.
			// The submenu codes keep new submenus unique across the whole instance.
			this._allObjects = menuInstance.GetAllWebObjects();
			this._allSubMenuCodes = menuInstance.GetAllSubMenuCodes();
			rootLevel = menuInstance.GetElement<MenuLevel>(this.BaseElement);
			this._ScanObjects = rootLevel.GetScanObjects();
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
			this.RemoveScanObjects();
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);
			this.AddGarroTixObjects(rootLevel);
			// The shared add counter is captured and reset here, so the designer phase counts only
			// its own additions.
			esObjectsAdded = this._currentObjectAdded;
			this._currentObjectAdded = 0;
			// This closes the section that AddGarroTixObjects opens.
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
			this.AddWebPanelDesignerObjects(rootLevel);
			pelretecObjectsAdded = this._currentObjectAdded;
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);
			// The changes made on the loaded instance are written back to the pattern instance
			// only after both add phases.
			menuInstance.SaveTo(this.BaseElement.Instance as PatternInstance);
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, this._currentObjectRemoved));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, esObjectsAdded));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, pelretecObjectsAdded));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, this._currentSubMenuAdded));
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
		}

		/// <summary>
		/// Adds web panels built with the web panel designer whose root form node has IncludeInMenu
		/// set. A failure on one panel is logged and the scan moves on to the next.
		/// </summary>
		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			KBModule kbModule;
			IEnumerator<KBObject> enumerator;
			FormDesignerPart formDesignerPart;
			BaseDesignerRootNode root;
			int currentObjectScanned;
			int maxObjectsPerRound;

			kbModule = currentNode.GetBaseModule();
			maxObjectsPerRound = 10;
			currentObjectScanned = 0;
			enumerator = FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, this.BaseElement.Instance.Model).GetEnumerator();
			using (enumerator)
			{
				while (enumerator.MoveNext())
				{
					WebPanel webPanel = (WebPanel)enumerator.Current;
					try
					{
						currentObjectScanned++;
						// The counter is reset after every added panel and on each tenth count. So
						// the progress line appears after ten panels in a row have gone without an
						// addition.
						if (currentObjectScanned == maxObjectsPerRound)
						{
							currentObjectScanned = 0;
							CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
						}
						// Panels outside the level's base module, or already in the menu, are
						// skipped before their designer part is read.
						if (!this.InsideModule(webPanel.Module, kbModule) || this._allObjects.Contains(webPanel))
						{
							continue;
						}
						formDesignerPart = webPanel.Parts.Get<FormDesignerPart>();
						if (formDesignerPart != null)
						{
							root = (BaseDesignerRootNode)formDesignerPart.RootElement;
							// Only a WebFormNode root that opts in is added. Any other root type
							// is skipped.
							if (!(root is WebFormNode) || !((WebFormNode)root).IncludeInMenu)
							{
								continue;
							}
							currentObjectScanned = 0;
							this.AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, webPanel);
						}
					}
					catch (Exception ex)
					{
						// The panel's name is reported first, then the exception itself through
						// the extended output target.
						CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
						((IOutputTargetPlus)CommonServices.Output).AddErrorLine(ex);
					}
				}
			}
		}

		/// <summary>
		/// Adds, for each GarroTix instance inside the base module, the web panel of every
		/// work-with element marked for the menu.
		/// </summary>
		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			WebPanel webPanel;
			IList<GarroTixInstance> iInstance = GarroTixCache.AllInstances(this.BaseElement.Instance.Model);
			KBModule kbModule = currentNode.GetBaseModule();
			// Exec closes this section after reading the phase's add count.
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);
			foreach (GarroTixInstance instance in iInstance)
			{
				if (!this.InsideModule(instance.Module, kbModule))
				{
					continue;
				}
				using (IEnumerator<TransactionElement> enumerator = instance.Transactions.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						using (IEnumerator<WorkWithElement> workWiths = enumerator.Current.WorkWiths.GetEnumerator())
						{
							while (workWiths.MoveNext())
							{
								WorkWithElement current = workWiths.Current;
								if (!current.IncludeInMenu)
								{
									continue;
								}
								// The panel is resolved by the work-with's name in the instance's
								// module. A null result means no such panel, and the element is
								// skipped.
								webPanel = this.WorkWithToWebPanel(this.BaseElement.Instance.Model, instance.Module, current.Name);
								if (webPanel == null || this._allObjects.Contains(webPanel))
								{
									continue;
								}
								this.AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, webPanel);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Takes out of their parent levels the scan objects whose IncludeInMenu returns false,
		/// then reports how many were removed.
		/// </summary>
		private void RemoveScanObjects()
		{
			this._currentObjectRemoved = 0;
			foreach (WebObjectElement element in this._ScanObjects)
			{
				if (element.IncludeInMenu())
				{
					continue;
				}
				MenuLevel parent = element.Parent as MenuLevel;
				CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, element.GxobjectName));
				this._currentObjectRemoved++;
				parent.RemoveWebObject(element);
			}

			if (this._currentObjectRemoved != 0)
			{
				CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, this._currentObjectRemoved.ToString()));
			}
			else
			{
				CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
			}
		}

		private WebPanel WorkWithToWebPanel(KBModel model, KBModule module, string objectName)
		{
			return (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
		}

		/// <summary>
		/// Looks a panel up by module and name and adds it only when it is found.
		/// </summary>
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, KBModule module, string objectName)
		{
			WebPanel webPanel;
			webPanel = (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
			if (webPanel != null)
			{
				this.AddObjectToMenu(model, menuLevel, webPanel);
			}
		}

		private void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		/// <summary>
		/// A panel in the root module goes straight into the given level. Any other panel walks its
		/// module path, reusing a submenu whose code matches the module name or creating one.
		/// </summary>
		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			MenuLevel subMenu;
			if (webPanel.Module.IsRoot)
			{
				this.AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				this._currentObjectAdded++;
				return;
			}
			// For example, with base module A and a panel in A.B.C, the path yields B and then C.
			// The panel then lands in submenu C inside submenu B.
			Stack<KBModule> modulePath = this.GetModulePath(webPanel.Module, this.BaseElement.Instance.Module);
			subMenu = level;
			foreach (KBModule module in modulePath)
			{
				SubMenuElement subMenu1 = subMenu.SubMenus()?.Find((SubMenuElement subMenuElement) =>
				{
					return subMenuElement.Code == module.Name;
				});
				if (subMenu1 != null)
				{
					subMenu = subMenu1;
				}
				else if (!this._allSubMenuCodes.Contains(module.Name))
				{
					subMenu = this.AddSubMenuToMenu(subMenu, module.Name);
					this._allSubMenuCodes.Add(module.Name);
				}
				else
				{
					// The module name is already used as a submenu code elsewhere in the instance
					// but not under this level. The panel is dropped rather than creating a
					// duplicate code.
					return;
				}
			}
			// This guards against AddSubMenuByScan returning no level.
			if (subMenu == null)
			{
				return;
			}
			this.AddWebPanelMessage(webPanel);
			subMenu.AddWebObjectByScan(webPanel);
			this._currentObjectAdded++;
		}

		private void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		/// <summary>
		/// Logs and counts the new submenu, then returns the level that AddSubMenuByScan creates.
		/// </summary>
		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			this.AddSubMenuMessage(p);
			this._currentSubMenuAdded++;
			return level.AddSubMenuByScan(p);
		}

		/// <summary>
		/// Builds the modules from the given one up to, but not including, the base module or the
		/// root. The outermost of them ends up on top of the stack.
		/// </summary>
		private Stack<KBModule> GetModulePath(KBModule module, KBModule baseModule)
		{
			Stack<KBModule> kBModules;
			kBModules = new Stack<KBModule>();
			if (module.IsRoot)
			{
				return kBModules;
			}
			if (baseModule == module)
			{
				return kBModules;
			}
			if (this._moduleCache.ContainsKey(module.Guid))
			{
				// A cached path is returned as the same stack object. Enumerating it with foreach
				// does not pop it, so the cached object can be shared.
				return this._moduleCache[module.Guid];
			}
			kBModules.Push(module);
			this.GetModulePath(module.Module, baseModule, kBModules);
			this._moduleCache.Add(module.Guid, kBModules);
			return kBModules;
		}

		private void GetModulePath(KBModule module, KBModule baseModule, Stack<KBModule> stack)
		{
			// Recursion stops at the root. If the base module is not an ancestor, the path runs
			// all the way up to just below the root.
			if (!module.IsRoot && !(module == baseModule))
			{
				stack.Push(module);
				this.GetModulePath(module.Module, baseModule, stack);
			}
		}

		/// <summary>
		/// Climbs the parent chain until it meets the base module's Guid or the root. A module with
		/// a path already in the cache counts as inside at once.
		/// </summary>
		private bool InsideModule(KBModule module, KBModule baseModule)
		{
			if (module.Guid == baseModule.Guid)
			{
				return true;
			}
			if (this._moduleCache.ContainsKey(module.Guid))
			{
				return true;
			}
			if (module.IsRoot)
			{
				return false;
			}
			return this.InsideModule(module.Module, baseModule);
		}

		public override string Text
		{
			get
			{
				return Messages.FendaVioScanMenuCaption;
			}
		}

		public override Image Image
		{
			get
			{
				return Icons.Prompt.ToBitmap();
			}
		}
	}
}
