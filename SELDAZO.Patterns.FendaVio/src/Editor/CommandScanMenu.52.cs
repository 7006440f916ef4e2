/*
 * Rebuilds the web objects of one menu level in a FendaVio pattern instance by scanning the
 * knowledge base, and reports each step to the output window. Exec drops scanned entries no longer
 * marked for the menu, then adds work-with panels of GarroTix instances, then designer web panels,
 * and saves the instance. Both add passes admit only objects inside the level's base module and
 * not already in the menu. They share AddObjectToMenu, which builds missing submenus from the
 * module path. Counters and a per-run module path cache are reset at the start of each Exec, so
 * results do not carry over between runs.
 */
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Reflection;

using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using GarmeLin.GarroTix;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal partial class CommandScanMenu : PatternEditorCommand
	{

		public override string Text
		{
			get { return Messages.FendaVioScanMenuCaption; }
		}
		public override Image Image
		{
			get { return LanviRa.Resources.Icons.Prompt.ToBitmap(); }
		}

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			IOutputTarget output = CommonServices.Output;

			output.Clear();

			// Counters and the cache are fields, so they must be reset here; without this a second
			// run would report totals that include the earlier run and reuse stale module paths.
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			FendaVioInstance instance = FendaVioInstance.FastLoad(BaseElement.Instance as PatternInstance);
			_allObjects = instance.GetAllWebObjects();
			_allSubMenuCodes = instance.GetAllSubMenuCodes();

			MenuLevel currentNode = instance.GetElement<MenuLevel>(BaseElement);
			_ScanObjects = currentNode.GetScanObjects();

			output.StartSection(Messages.FendaVioScanMenuSection);

			output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

			AddGarroTixObjects(currentNode);
			// Both add passes bump the same counter, so the GarroTix total is captured and the
			// counter zeroed before the designer pass starts counting its own.
			int esAdded = _currentObjectAdded;
			_currentObjectAdded = 0;
			// This closes the section that AddGarroTixObjects opens itself.
			output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

			output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(currentNode);
			int pelretecAdded = _currentObjectAdded;
			output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

			// Changes are made on the loaded instance and only reach the pattern instance when
			// saved here, after both passes.
			instance.SaveTo(BaseElement.Instance as PatternInstance);

			output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, esAdded));
			output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, pelretecAdded));
			output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
			output.EndSection(Messages.FendaVioScanMenuSection, true);
		}

		private int _currentObjectAdded = 0;
		private int _currentObjectRemoved = 0;
		private int _currentSubMenuAdded = 0;

		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
            // level of object selected on the menu
            Module currentModule = (Module)currentNode.GetBaseModule();
            // The counter drives a progress line: after 10 panels are checked with no add, the
            // message is printed and counting restarts. Adding a panel also restarts it.
            int cantMaxObjects = 10;

			int cant = 0;
			foreach (WebPanel webPanel in FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, (KBModel)BaseElement.Instance.Model).Cast<WebPanel>())
			{
				try
				{
					cant++;

					if (cant == cantMaxObjects)
					{
						cant = 0;
						CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
					}

					Module module = webPanel.Module;

					// Panels outside the level's base module or its descendants are skipped.
					if (!InsideModule(module, currentModule))
					{
						continue;
					}

                    // if already exists in the menu, not insert again
                    if (_allObjects.Contains(webPanel))
                    {
                        continue;
                    }

					FormDesignerPart part = webPanel.Parts.Get<FormDesignerPart>();

					if (part == null)
					{
						continue;
					}

					BaseDesignerRootNode rootNode = part.RootElement;

					// Only panels whose designer root is a web form flagged for the menu are
					// added; other root kinds fall through and are skipped.
					if (rootNode is WebFormNode)
					{
						if(!((WebFormNode) rootNode).IncludeInMenu)
						{
							continue;
						}

						cant = 0;
						AddObjectToMenu((KBModel)BaseElement.Instance.Model, currentNode, webPanel);

						continue;
					}
                }
                catch (Exception ex)
				{
					// A failure on one panel is logged with its name and the exception, and the
					// loop goes on to the next panel.
					CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
					((IOutputTargetPlus)CommonServices.Output).AddErrorLine(ex);
				}
			}


		}

		private void AddGarroTixObjects(MenuLevel currentNode)
		{

			List<GarroTixInstance> instances = GarroTixCache.AllInstances((KBModel)BaseElement.Instance.Model);

			Module currentModule = (Module)currentNode.GetBaseModule();

			// This section is left open on return; Exec closes it.
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);

			foreach (GarroTixInstance instance in instances)
			{
				if (!InsideModule(instance.Module, currentModule))
				{
					continue;
				}

				foreach (TransactionElement trn in instance.Transactions)
				{
					foreach (WorkWithElement workWithElem in trn.WorkWiths)
					{
						if (!workWithElem.IncludeInMenu)
						{
							continue;
						}

						// The work-with panel is looked up by the element's name in the instance's
						// module; a null result means no such panel, and the element is skipped.
						WebPanel workWithWebpanel = WorkWithToWebPanel((KBModel)BaseElement.Instance.Model, instance.Module, workWithElem.Name);

						if (workWithWebpanel == null)
						{
							continue;
						}

						if (_allObjects.Contains(workWithWebpanel))
						{
							continue;
						}

						AddObjectToMenu((KBModel)BaseElement.Instance.Model, currentNode, workWithWebpanel);
                    }
				}



			}


		}

		private void RemoveScanObjects()
		{
			// Counts only this pass, and Exec reports the same value in its summary.
			_currentObjectRemoved = 0;

			foreach (WebObjectElement element in _ScanObjects)
			{
				// Entries still marked for the menu are kept; only those whose flag was cleared
				// are taken out of their parent level.
				if (element.IncludeInMenu())
				{
					continue;
				}

				MenuLevel parent = element.Parent as MenuLevel;
				CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, element.GxobjectName));
				_currentObjectRemoved++;
				parent.RemoveWebObject(element);
			}

			if (_currentObjectRemoved == 0)
			{
				CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
			}
			else
			{
				CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
			}
		}
		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{

            return (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
        }
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			WebPanel webPanel = (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));

			if (webPanel != null)
			{
				AddObjectToMenu(model, menuLevel, webPanel);
			}

        }

		private void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}
		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			// Panels in the root module need no submenu path and go straight into the given level.
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);

				level.AddWebObjectByScan(webPanel);

				_currentObjectAdded++;
				return;
			}

            MenuLevel currentLevel = level;

            // The stack holds the modules from just below the base module down to the panel's
            // module, and enumerates outermost first. Example: base A, panel in A/B/C gives B then
            // C, so the walk descends B before C.
            Stack<Module> modulesList = GetModulePath(webPanel.Module, (Module)level.GetBaseModule());

            // must loop the module path adding the submenu if does not exists
            // begin with the least module

            foreach (Module module in modulesList)
            {
				MenuLevel subMenu = null;

				if (currentLevel.SubMenus() != null)
				{
					// An existing child whose code equals the module name is reused rather than
					// created again.
					subMenu = currentLevel.SubMenus().Find(subMenuElement => subMenuElement.Code == module.Name);
				}

				if (subMenu != null)
				{
					currentLevel = subMenu;
					continue;
				}

				// If a submenu with this code exists elsewhere in the menu but not on this path,
				// the panel is not added at all, and no duplicate submenu is created.
				if (_allSubMenuCodes.Contains(module.Name))
				{
					return;
				}

                currentLevel = AddSubMenuToMenu(currentLevel, module.Name);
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
			// The new submenu becomes the level that the next module in the path, or the panel
			// itself, is placed under.
			return level.AddSubMenuByScan(p);
		}

		/// <summary>
		/// Maps a module's Guid to its path below the base module; Exec clears it on each run, and
		/// within one run every path is built against the same current level.
		/// </summary>
		private Dictionary<Guid, Stack<Module>> _moduleCache = new Dictionary<Guid, Stack<Module>>();

		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			Stack<Module> retValue = new Stack<Module>();

			// Root and base modules yield an empty path, which is not cached.
			if (module.IsRoot)
			{
				return retValue;
			}

			if (baseModule == module)
			{
				return retValue;
			}

			if (_moduleCache.ContainsKey(module.Guid))
			{
				// The cached stack is returned as is, so callers must only enumerate it, not pop
				// it.
				return _moduleCache[module.Guid];
			}

			retValue.Push(module);
			GetModulePath(module.Module, baseModule, retValue);
			_moduleCache.Add(module.Guid, retValue);
			return retValue;
		}

		private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{
			// Pushes each ancestor until reaching the root or the base module, neither of which is
			// pushed.
			if (!module.IsRoot && module != baseModule)
			{
				stack.Push(module);
				GetModulePath(module.Module, baseModule, stack);
			}
		}


		private bool InsideModule(Module module, Module baseModule)
		{

			// Comparing Guids here, before the root check, lets a root base module contain every
			// module.
			if (module.Guid == baseModule.Guid)
			{
				return true;
			}

			// A module with a cached path is already known to be below the base, so the upward
			// walk can stop early.
			if (_moduleCache.ContainsKey(module.Guid))
			{
				return true;
			}

			if (module.IsRoot)
			{
				return false;
			}

			// Walks one parent up per call; reaching the root without matching the base means the
			// module lies outside it.
			return InsideModule(module.Module, baseModule);
		}


	}

}
