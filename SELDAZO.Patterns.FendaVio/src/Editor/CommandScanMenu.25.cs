/*
 * Scans the knowledge base for web panels that belong in the menu and brings the selected menu
 * level up to date. Exec first drops scanned entries whose objects no longer ask to be in the
 * menu. It then adds panels named by work-with elements of GarroTix instances, then panels built
 * with the web panel designer, and finally saves the pattern instance. Both add paths end in
 * AddObjectToMenu, which places each panel under a chain of submenus named after the modules
 * between the instance's module and the panel's module. Counters and a module path cache are
 * fields reset at the start of each Exec and shared by every helper.
 */
using Artech.Architecture.Common.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Messages;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;
using LanviRa.Utils;
using GarmeLin.GarroTix;
using System;
using System.Collections.Generic;
using System.Drawing;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal partial class CommandScanMenu : PatternEditorCommand
	{
		public override void Exec(CommandData cmdData)
		{
			CommonServices.Output.Clear();
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			// The cache is rebuilt on each run because it holds paths relative to this instance's
			// module, and InsideModule treats any cached module as inside.
			_moduleCache = new Dictionary<Guid, Stack<Jalnora.Architecture.Common.Objects.Module>>();

			FendaVioInstance instance = (FendaVioInstance)FendaVioInstance.FastLoad(BaseElement.Instance as PatternInstance);

			//Read all menu objects
			_allObjects = instance.GetAllWebObjects();
			_allSubMenuCodes = instance.GetAllSubMenuCodes();

			MenuLevel level = instance.GetElement<MenuLevel>(this.BaseElement);
			_ScanObjects = level.GetScanObjects();

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);

			//Remove scanned objects that are no longer included in the menu
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

			//Add objects
			AddGarroTixObjects(level);
			// The GarroTix count is kept and the counter zeroed, so the designer count below holds
			// only its own additions.
			int entityServicesObjectsAdded = _currentObjectAdded;
			_currentObjectAdded = 0;
			// This section is opened inside AddGarroTixObjects and closed here.
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(level);
			int webPanelDesignerObjectsAdded = _currentObjectAdded;
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

			//Save menu
			instance.SaveTo(BaseElement.Instance as PatternInstance);

			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, entityServicesObjectsAdded));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, webPanelDesignerObjectsAdded));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
		}

		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Jalnora.Architecture.Common.Objects.Module module = currentNode.GetBaseModule();

			int counter = 0;
			// A progress line is written after every 10 panels examined without an addition;
			// adding a panel restarts the count.
			int progress = 10;
			foreach (WebPanel webPanel in FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, BaseElement.Instance.Model))
			{
				// Each panel has its own try, so a failing panel is reported by name and the scan
				// goes on with the next one.
				try
				{
					counter++;
					if (counter == progress)
					{
						counter = 0;
						CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
					}

					// _allObjects was read once at the start, so only panels that were in the menu
					// when the scan began are skipped here.
					if (InsideModule(webPanel.Module, module) && !_allObjects.Contains(webPanel))
					{
						FormDesignerPart part = webPanel.Parts.Get<FormDesignerPart>();
						// Only panels whose designer root is a WebFormNode with IncludeInMenu set
						// are added.
						if (part != null && part.RootElement is WebFormNode && (part.RootElement as WebFormNode).IncludeInMenu)
						{
							counter = 0;
							AddObjectToMenu(BaseElement.Instance.Model, currentNode, webPanel);
						}
					}
				}
				catch (Exception ex)
				{
					CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
					(CommonServices.Output as IOutputTargetPlus).AddErrorLine(ex);
				}
			}
		}

		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			List<GarroTixInstance> K2BEntityServiceInstances = GarroTixCache.AllInstances(BaseElement.Instance.Model);
			Jalnora.Architecture.Common.Objects.Module module = currentNode.GetBaseModule();
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);
			foreach (GarroTixInstance GarroTix in K2BEntityServiceInstances)
			{
				if (InsideModule(GarroTix.Module, module))
				{
					foreach (TransactionElement transactionElement in GarroTix.Transactions)
					{
						foreach (WorkWithElement workWith in transactionElement.WorkWiths)
						{
							if (workWith.IncludeInMenu)
							{
								// Work-with names are looked up as web panels in the GarroTix
								// instance's module; a name with no such panel gives null and is
								// skipped.
								WebPanel webPanel = WorkWithToWebPanel(BaseElement.Instance.Model, GarroTix.Module, workWith.Name);
								if (webPanel != null && !_allObjects.Contains(webPanel))
								{
									AddObjectToMenu(BaseElement.Instance.Model, currentNode, webPanel);
								}
							}
						}
					}
				}
			}
		}

		private void RemoveScanObjects()
		{
			_currentObjectRemoved = 0;
			// Entries whose IncludeInMenu() is now false are removed from their parent level, and
			// the count feeds both this section and the final summary.
			foreach (WebObjectElement webObject in _ScanObjects)
			{
				if (!webObject.IncludeInMenu())
				{
					MenuLevel menuLevel = webObject.Parent as MenuLevel;
					CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, webObject.GxobjectName));
					_currentObjectRemoved++;
					menuLevel.RemoveWebObject(webObject);
				}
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

		private WebPanel WorkWithToWebPanel(KBModel model, Jalnora.Architecture.Common.Objects.Module module, string objectName)
		{
			WebPanel result = WebPanel.Get(model, new QualifiedName(module, objectName));


			return result;
		}

		/// <summary>
		/// Resolves the name in the given module and does nothing when no web panel is found.
		/// </summary>
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Jalnora.Architecture.Common.Objects.Module module, string objectName)
		{
			WebPanel webPanel = WebPanel.Get(model, new QualifiedName(module, objectName));
			if (webPanel != null)
				AddObjectToMenu(model, menuLevel, webPanel);
		}
		 
		private void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			if (!webPanel.Module.IsRoot)
			{
				// For instance module A with the panel in A.B.C, the path yields B then C, so the
				// panel ends up under submenu B and then submenu C.
				Stack<Jalnora.Architecture.Common.Objects.Module> pathModules = GetModulePath(webPanel.Module, BaseElement.Instance.Module);
				MenuLevel newLevel = level;
				//base menu object
				foreach (Jalnora.Architecture.Common.Objects.Module module in pathModules)
				{
					MenuLevel baseMenu = null;
					if (newLevel.SubMenus() != null)
						baseMenu = newLevel.SubMenus().Find((subMenuElement) => subMenuElement.Code == module.Name);
					if (baseMenu == null)
					{
						// A code that already existed somewhere in the menu when the scan began,
						// but not under this level, stops the whole addition instead of creating a
						// second submenu with the same code.
						if (!_allSubMenuCodes.Contains(module.Name))
						{
							newLevel = AddSubMenuToMenu(newLevel, module.Name);
						}
						else
							return;
					}
					else
						newLevel = baseMenu;
				}

				if (newLevel != null)
				{
					AddWebPanelMessage(webPanel);
					newLevel.AddWebObjectByScan(webPanel);
					_currentObjectAdded++;
				}
			}
			else
			{
				// Panels in the root module go straight into the scanned level with no submenus.
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
			}
		}

		private void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		/// <summary>
		/// Logs and counts the new submenu and returns it, so the caller descends into it for the
		/// next module.
		/// </summary>
		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			AddSubMenuMessage(p);
			_currentSubMenuAdded++;
			return level.AddSubMenuByScan(p);
		}

		/// <summary>
		/// Pushes the module and then its parents until the root or baseModule, neither included.
		/// For base A and module A.B.C it pushes C, then B, so enumerating the stack gives B, then
		/// C, outermost first. A root or base module gives an empty, uncached stack, and a cached
		/// module returns the same stack instance.
		/// </summary>
		private Stack<Jalnora.Architecture.Common.Objects.Module> GetModulePath(Jalnora.Architecture.Common.Objects.Module module, Jalnora.Architecture.Common.Objects.Module baseModule)
		{
			Stack<Jalnora.Architecture.Common.Objects.Module> result = new Stack<Jalnora.Architecture.Common.Objects.Module>();
			if (module.IsRoot)
				return result;

			if (baseModule == module)
				return result;

			if (_moduleCache.ContainsKey(module.Guid))
				return _moduleCache[module.Guid];

			result.Push(module);
			GetModulePath(module.Module, baseModule, result);

			_moduleCache.Add(module.Guid, result);
			return result;
		}

		/// <summary>
		/// Recursive step of the path walk, stopping at the root or at baseModule without pushing
		/// them.
		/// </summary>
		private void GetModulePath(Jalnora.Architecture.Common.Objects.Module module, Jalnora.Architecture.Common.Objects.Module baseModule, Stack<Jalnora.Architecture.Common.Objects.Module> stack)
		{
			if (module.IsRoot || module == baseModule)
				return;

			stack.Push(module);
			GetModulePath(module.Module, baseModule, stack);
		}

		/// <summary>
		/// Walks up the parent chain. It returns true on a Guid match with baseModule or on any
		/// module already in _moduleCache, and returns false for null or on reaching the root.
		/// </summary>
		private bool InsideModule(Jalnora.Architecture.Common.Objects.Module module, Jalnora.Architecture.Common.Objects.Module baseModule)
		{
			if (module == null)
				return false;

			if (module.Guid == baseModule.Guid)
				return true;

			if (_moduleCache.ContainsKey(module.Guid))
				return true;

			if (module.IsRoot)
				return false;

			return InsideModule(module.Module, baseModule);
		}

		/// <summary>
		/// Caption shown for this command in the editor.
		/// </summary>
		public override string Text
		{
			get
			{
				return Messages.FendaVioScanMenuCaption;
			}
		}

		/// <summary>
		/// Command icon, converted from the shared prompt icon.
		/// </summary>
		public override Image Image
		{
			get
			{
				return Icons.Prompt.ToBitmap();
			}
		}
	}
}
