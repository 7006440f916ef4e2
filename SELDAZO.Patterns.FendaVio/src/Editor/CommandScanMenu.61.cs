/*
 * Rebuilds the scan-generated entries of one menu level and saves the pattern instance. Exec first
 * removes the level's scan objects that are not flagged IncludeInMenu. It then adds web panels
 * from GarroTix work-with elements and from web-panel-designer forms marked for the menu, creating
 * sub-menus that mirror module nesting. The add paths share the object and sub-menu-code lists
 * loaded in Exec to skip duplicates, and they share counters that Exec resets on each run and
 * reports at the end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix;
using SELDAZO.Patterns.FendaVio;
using LanviRa.Resources;
using LanviRa.Utils;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal partial class CommandScanMenu : PatternEditorCommand
	{
		public override string Text
		{
			get { return LanviRa.Resources.Messages.FendaVioScanMenuCaption; }
		}

		public override System.Drawing.Image Image
		{
			get { return LanviRa.Resources.Icons.Prompt.ToBitmap(); }
		}

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			IOutputTarget output = CommonServices.Output;
			output.Clear();

			// These fields persist across Exec calls, so each run zeroes the counters and starts a
			// fresh module-path cache that InsideModule and GetModulePath rely on.
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			PatternInstanceElement element = (PatternInstanceElement)this.BaseElement;
			FendaVioInstance instance = FendaVioInstance.FastLoad(element.Instance);
			// Loaded once, before any removal; the add passes check it so a panel already in the
			// instance is not added again.
			_allObjects = instance.GetAllWebObjects();
			_allSubMenuCodes = instance.GetAllSubMenuCodes();
			MenuLevel menuLevel = instance.GetElement<MenuLevel>(element);
			_ScanObjects = menuLevel.GetScanObjects();

			output.StartSection(Messages.FendaVioScanMenuSection);

			output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

			AddGarroTixObjects(menuLevel);
			// Both add passes increment the same counter, so it is captured and zeroed here to
			// report each pass separately.
			int esObjectsAdded = _currentObjectAdded;
			_currentObjectAdded = 0;
			// The section is started inside AddGarroTixObjects but closed here.
			output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

			output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(menuLevel);
			int pelretecObjectsAdded = _currentObjectAdded;
			output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

			// Persists every removal and addition made above in one save.
			instance.SaveTo(element.Instance);

			output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, esObjectsAdded));
			output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, pelretecObjectsAdded));
			output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
			output.EndSection(Messages.FendaVioScanMenuSection, true);
		}

		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			// A progress line is printed after 10 panels in a row have been examined without one
			// being added, e.g. ten skipped panels print it once and the count restarts at zero.
			const int MaxToFind = 10;
			int counter = 0;

			Module moduleNode = currentNode.GetBaseModule();
			KBModel model = ((PatternInstanceElement)this.BaseElement).Instance.Model;
			// Each panel is handled in its own try block, so one failing panel is logged and the
			// scan moves on to the next.
			foreach (WebPanel webPanel in FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, model))
			{
				try
				{
					FormDesignerPart designerPart;

					counter++;
					if (counter == MaxToFind)
					{
						counter = 0;
						CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
					}

					// Skips panels outside the base module's subtree and panels the instance
					// already lists.
					if (!InsideModule(webPanel.Module, moduleNode) || _allObjects.Contains(webPanel))
						continue;

					designerPart = webPanel.Parts.Get<FormDesignerPart>();
					if (designerPart == null)
						continue;

					BaseDesignerRootNode node;
					node = designerPart.RootElement;
					// Only forms whose designer root is a WebFormNode with IncludeInMenu set are
					// added.
					if ((!(node is WebFormNode)) || !((WebFormNode)node).IncludeInMenu)
						continue;

					// Adding a panel restarts the progress count.
					counter = 0;
					AddObjectToMenu(model, currentNode, webPanel);
				}
				catch(Exception ex)
				{
					CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
					((IOutputTargetPlus)CommonServices.Output).AddErrorLine(ex);
				}
			}
		}

		/// <summary>
		/// Opens the section that Exec closes, then resolves each menu-flagged work-with of every
		/// GarroTix instance inside the base module to the web panel of the same name in that
		/// instance's module.
		/// </summary>
		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			KBModel model = ((PatternInstanceElement)this.BaseElement).Instance.Model;
			List<GarroTixInstance> l = GarroTixCache.AllInstances(model);
			Module moduleNode = currentNode.GetBaseModule();

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);

			foreach (GarroTixInstance esInstance in l)
			{
				if (InsideModule(esInstance.Module, moduleNode))
				{
					foreach (TransactionElement tr in esInstance.Transactions)
					{
						foreach (WorkWithElement wWith in tr.WorkWiths)
						{
							if (wWith.IncludeInMenu)
							{
								WebPanel wp = WorkWithToWebPanel(model, esInstance.Module, wWith.Name);
								// A null result means no such panel exists in the model, and it is
								// silently skipped.
								if (wp != null && !_allObjects.Contains(wp))
								{
									AddObjectToMenu(model, currentNode, wp);
								}
							}
						}
					}
				}
			}
		}

		private void RemoveScanObjects()
		{
			IOutputTarget output = CommonServices.Output;
			_currentObjectRemoved = 0;
			foreach (WebObjectElement obj in _ScanObjects)
			{
				// Objects still flagged IncludeInMenu are kept; only the rest are removed from
				// their parent level.
				if (obj.IncludeInMenu())
					continue; //The object was changed by the user no need to remove.
				MenuLevel parent = obj.Parent as MenuLevel;
				output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, obj.GxobjectName));
				_currentObjectRemoved++;
				parent.RemoveWebObject(obj);
			}

			if (_currentObjectRemoved == 0)
			{
				output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
			}
			else
			{
				output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
			}
		}

		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			WebPanel wp = WebPanel.Get(model, new QualifiedName(module, objectName));

			return wp;
		}

		/// <summary>
		/// Resolves the panel by module and name and does nothing when it is not found.
		/// </summary>
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			WebPanel wp = WebPanel.Get(model, new QualifiedName(module, objectName));
			if (wp != null)
				AddObjectToMenu(model, menuLevel, wp);
		}

		private void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		/// <summary>
		/// Panels in the root module go straight into the given level. Otherwise the module path is
		/// walked outermost first; an existing child sub-menu whose Code matches the module name is
		/// entered, and a missing one is created. If the name is already a sub-menu code elsewhere
		/// in the instance but not under the current level, the panel is not added. For example, a
		/// panel in module A.B below the instance module walks A, then B.
		/// </summary>
		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
				return;
			}

			// Stack enumeration yields the last pushed, outermost module first.
			Stack<Module> modulePath = GetModulePath(webPanel.Module, ((PatternInstanceElement)this.BaseElement).Instance.Module);
			MenuLevel currentLevel = level;

			foreach (Module module in modulePath)
			{
				MenuLevel actualLevel = null;
				if (currentLevel.SubMenus() != null)
				{
					actualLevel = currentLevel.SubMenus().Find(subMenuElement => subMenuElement.Code == module.Name);
				}

				if (actualLevel != null)
				{
					currentLevel = actualLevel;
				}
				else if (_allSubMenuCodes.Contains(module.Name))
				{
					return;
				}
				else
				{
					currentLevel = AddSubMenuToMenu(currentLevel, module.Name);
				}
			}
			if (currentLevel != null)
			{
				AddWebPanelMessage(webPanel);
				currentLevel.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
			}
		}

		private void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			AddSubMenuMessage(p);
			_currentSubMenuAdded++;
			return level.AddSubMenuByScan(p);
		}

		/// <summary>
		/// Returns an empty stack for the root or base module. Otherwise it pushes the module and
		/// its ancestors up to, but excluding, the base module or root. The stack is cached by Guid
		/// and the same instance is returned on later calls.
		/// </summary>
		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			Stack<Module> stack;
			stack = new Stack<Module>();
			if (module.IsRoot)
			{
				return stack;
			}
			if (baseModule == module)
			{
				return stack;
			}
			else
			{
				if (_moduleCache.ContainsKey(module.Guid))
				{
					return _moduleCache[module.Guid];
				}
				stack.Push(module);
				GetModulePath(module.Module, baseModule, stack);
				_moduleCache.Add(module.Guid, stack);
				return stack;
			}
		}

		private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{
			if (!module.IsRoot && module != baseModule)
			{
				stack.Push(module);
				GetModulePath(module.Module, baseModule, stack);
			}
		}

		/// <summary>
		/// Climbs parent modules until one matches the base module by Guid (inside) or the root is
		/// reached (outside). A module with a cached path also counts as inside.
		/// </summary>
		private bool InsideModule(Module module, Module baseModule)
		{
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
	}
}
