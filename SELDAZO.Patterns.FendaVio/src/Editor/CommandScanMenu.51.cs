/*
 * Scans the knowledge base model and brings the selected menu level in line with the web panels
 * marked for inclusion in a menu. Exec drives a fixed sequence: it resets the counters and the
 * module cache, drops earlier scan entries that are no longer included, then adds work-with panels
 * from GarroTix instances, then Web Panel Designer panels, and finally saves the instance. Both
 * add paths filter candidates by module and send them through AddObjectToMenu. AddObjectToMenu
 * rebuilds a panel's module path as nested submenus, using GetModulePath and its per-run cache.
 */
#region Namespaces

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix;
using Artech.Udm.Framework;
using SELDAZO.Patterns.FendaVio;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
#endregion

namespace SELDAZO.Patterns.FendaVio.Editor
{
	partial class CommandScanMenu : PatternEditorCommand
	{
		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			IOutputTarget output = Jalnora.Architecture.Common.Services.CommonServices.Output;
			output.Clear();

			// These counters and the module cache are fields shared by every helper below, so they
			// must be reset before each run. Otherwise totals and cached module paths from an
			// earlier run would carry over.
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			FendaVioInstance instance = (FendaVioInstance) FendaVioInstance.FastLoad(BaseElement.Instance as PatternInstance);

			//Fill dictionary where all the menu objects are contained.
			_allObjects = instance.GetAllWebObjects();
			_allSubMenuCodes = instance.GetAllSubMenuCodes();

			MenuLevel currentNode = instance.GetElement<MenuLevel>(this.BaseElement);
			// _ScanObjects holds the entries this level gained from earlier scans.
			// RemoveScanObjects uses it to decide what to drop.
			_ScanObjects = currentNode.GetScanObjects();

			output.StartSection(Messages.FendaVioScanMenuSection);

			//Remove the objects added by a previous scan.
			output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

			//Analize ES for add the web panels that remain to the menu.
			AddGarroTixObjects(currentNode);
			// The running add counter is saved and zeroed here so that the GarroTix count and the
			// designer count are reported separately.
			int initialWPCount = _currentObjectAdded;
			_currentObjectAdded = 0;
			// This closes the section that AddGarroTixObjects opened, so the two calls must stay
			// paired in this order.
			output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

			//Analize Web Panel Designer for add the wp that remain to the menu.
			output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(currentNode);
			int finalWPCount = _currentObjectAdded;
			output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

			// Removals and additions only change the loaded instance. Nothing reaches the pattern
			// instance until this save.
			instance.SaveTo(BaseElement.Instance as PatternInstance);

			output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, initialWPCount));
			output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, finalWPCount));
			output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
			output.EndSection(Messages.FendaVioScanMenuSection, true);
		}

		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Module baseModule = (Module) currentNode.GetBaseModule();
			// objectCount is zeroed whenever a panel is added. The progress line therefore appears
			// only after 10 visited panels in a row without an addition.
			int objectsPerMessage = 10;
			int objectCount = 0;

			using (IEnumerator<KBObject> wpEnumerator = FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, BaseElement.Instance.Model).GetEnumerator())
			{
				while (wpEnumerator.MoveNext())
				{
					WebPanel webPanel = (WebPanel) wpEnumerator.Current;
					// A failure on one web panel is reported with its name and the exception, and
					// the scan moves on to the next panel.
					try
					{
						objectCount ++;

						//Progress line every objectsPerMessage objects
						if (objectCount == objectsPerMessage)
						{
							objectCount = 0;
							CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
						}

						// Panels outside the level's base module are skipped before the costlier
						// membership and part checks.
						if (!InsideModule(webPanel.Module, baseModule))
							continue;

						if (_allObjects.Contains(webPanel))
						{
							//Ignore wp already added.
							continue;
						}

						FormDesignerPart designerPart = webPanel.Parts.Get<FormDesignerPart>();
						if (designerPart == null)
							continue;

						BaseDesignerRootNode rootNode = (BaseDesignerRootNode) designerPart.RootElement;

						//Skip for objects that are not web panels, since we already have the added as part of ES.
						if (!(rootNode is WebFormNode))
							continue;

						if (!((WebFormNode) rootNode).IncludeInMenu)
						{
							//Do not add in new menu
							continue;
						}

						objectCount = 0;
						AddObjectToMenu(BaseElement.Instance.Model, currentNode, webPanel);
					}
					catch (Exception ex)
					{
						CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
						((IOutputTargetPlus) CommonServices.Output).AddErrorLine(ex);
					}
				}
			}
		}

		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			// Each GarroTix instance outside the base module is skipped. Inside one, every
			// work-with flagged IncludeInMenu is resolved by name within the instance's own
			// module.
			List<GarroTixInstance> esInstances = GarroTixCache.AllInstances(BaseElement.Instance.Model);

			Module baseModule = (Module) currentNode.GetBaseModule();

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);
			foreach (GarroTixInstance esInstance in esInstances)
			{

				if (InsideModule(esInstance.Module, baseModule))
				{
					foreach (TransactionElement trnEl in esInstance.Transactions)
					{
						foreach (WorkWithElement workWithEl in trnEl.WorkWiths)
						{
							WebPanel object2Add = null;
							// A work-with that is not flagged, or whose name does not resolve to a
							// web panel, leaves object2Add null and is skipped.
							if (workWithEl.IncludeInMenu)
								object2Add = WorkWithToWebPanel(BaseElement.Instance.Model, esInstance.Module, workWithEl.Name);
							if (object2Add == null)
								continue;
							if (_allObjects.Contains(object2Add))
								continue;

							AddObjectToMenu(BaseElement.Instance.Model, currentNode, object2Add);

						}
					}
				}
			}
		}

		/// <summary>
		/// An earlier scan entry is removed only when IncludeInMenu() now returns false. Entries
		/// that are still included stay in place.
		/// </summary>
		private void RemoveScanObjects()
		{
			_currentObjectRemoved = 0;

			foreach (WebObjectElement o in _ScanObjects)
			{
				if (o.IncludeInMenu())
					continue;

				MenuLevel menuObject = o.Parent as MenuLevel;
				CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, o.GxobjectName));
				_currentObjectRemoved ++;

				menuObject.RemoveWebObject(o);
			}

			if (_currentObjectRemoved == 0)
				CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
			else
				CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
		}

		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			return WebPanel.Get(model, new QualifiedName(module, objectName));
		}

		/// <summary>
		/// This overload resolves a web panel by module and name and silently ignores names that do
		/// not resolve.
		/// </summary>
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			WebPanel webPanel = WebPanel.Get(model, new QualifiedName(module, objectName));

			if (webPanel != null)
				AddObjectToMenu(model, menuLevel, webPanel);
		}

		private void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		/// <summary>
		/// A panel in the root module goes straight into the given level. Any other panel is placed
		/// under one nested submenu per module between the level's base module and the panel's
		/// module.
		/// </summary>
		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			if (webPanel.Module.IsRoot)
			{
				//Add directly in the level, the web panel does not belong to a module.
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				_currentObjectAdded ++;
				return;
			}

			Stack<Module> moduleList = GetModulePath(webPanel.Module, (Module) level.GetBaseModule());

			MenuLevel nextMenuLevel = level;

			// The path is walked from the outermost module inward. At each step an existing
			// submenu with a matching code is reused, or a new one is created if that code appears
			// nowhere in the menu. If the code exists elsewhere in the menu, the panel is not
			// added at all, so duplicate submenu codes are never made.
			foreach (Module module in moduleList)
			{
				MenuLevel subMenuLevel = null;
				if (nextMenuLevel.SubMenus() != null)
				{
					subMenuLevel = nextMenuLevel.SubMenus().Find(
						(SubMenuElement subMenuElement) =>
						{
							return subMenuElement.Code == module.Name;
						});
				}

				if (subMenuLevel != null)
				{
					nextMenuLevel = subMenuLevel;
				}
				else if (!_allSubMenuCodes.Contains(module.Name))
				{
					nextMenuLevel = AddSubMenuToMenu(nextMenuLevel, module.Name);
				}
				else
				{
					//The submenu exists in another place of the menu.
					return;
				}
			}

			if (nextMenuLevel != null)
			{
				AddWebPanelMessage(webPanel);
				nextMenuLevel.AddWebObjectByScan(webPanel);
				_currentObjectAdded ++;
			}
		}

		private void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		private MenuLevel AddSubMenuToMenu(MenuLevel level, String p)
		{
			AddSubMenuMessage(p);
			_currentSubMenuAdded ++;

			return (MenuLevel) level.AddSubMenuByScan(p);
		}

		/// <summary>
		/// Builds the chain of modules from just below baseModule down to module. It returns an
		/// empty stack for the root module or for baseModule itself.
		/// </summary>
		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			Stack<Module> stack = new Stack<Module>();

			if (module.IsRoot)
				return stack;

			if (baseModule == module)
				return stack;

			if (_moduleCache.ContainsKey(module.Guid))
				return _moduleCache[module.Guid];

			// The module is pushed first and its ancestors after it, so the outermost module ends
			// up on top. For base B and module B/X/Y the stack holds Y then X, and enumeration
			// yields X then Y.
			stack.Push(module);

			GetModulePath(module.Module, baseModule, stack);
			// The stack is cached by module Guid for the rest of the run. A later panel in the
			// same module reuses the same path.
			_moduleCache.Add(module.Guid, stack);
			return stack;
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
		/// Walks up the parent chain until it reaches baseModule (true) or the root (false). Any
		/// module already in the path cache also counts as inside.
		/// </summary>
		private bool InsideModule(Module module, Module baseModule)
		{
			if (module.Guid == baseModule.Guid)
				return true;

			if (_moduleCache.ContainsKey(module.Guid))
				return true;

			if (module.IsRoot)
				return false;

			return InsideModule(module.Module, baseModule);
		}

		/// <summary>
		/// The caption and icon shown for this command in the pattern editor.
		/// </summary>
		public override string Text
		{
			get { return Messages.FendaVioScanMenuCaption; }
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
