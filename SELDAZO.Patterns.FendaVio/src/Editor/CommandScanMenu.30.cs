/*
 * Rebuilds one pattern menu level from the knowledge base. It first drops scanned entries that are
 * no longer flagged for the menu. It then adds web panels from entity service instances and from
 * the form designer, taking only those inside the menu's module and flagged for the menu. Exec
 * resets the shared counters and module-path cache, snapshots the existing menu objects and
 * submenu codes, and runs removal and the two add passes in that order. It then saves the instance
 * and prints the totals. Both add passes call AddObjectToMenu, which nests each panel under
 * submenus that mirror its module path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;

using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;

using Artech.Genexus.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using GarmeLin.GarroTix;

using LanviRa.Resources;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal partial class CommandScanMenu : PatternEditorCommand
	{
		/// <summary>
		/// Number of web panels examined in a row without an addition before a progress line is
		/// printed.
		/// </summary>
		const int AnalyzingMessageStep = 10;

		static IOutputTarget Output => CommonServices.Output;

		KBModel Model => BaseElement.Instance.Model;

		public override void Exec(CommandData cmdData)
		{
			// Fields persist on the command object between runs, so each run starts with zero
			// counts and an empty path cache.
			Output.Clear();

			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			// Menu changes are made on this loaded instance and only persist through SaveTo below.
			var instance = (FendaVioInstance)FendaVioInstance.FastLoad(BaseElement.Instance as PatternInstance);
			// Snapshot of web objects already in the menu, used by both add passes to skip
			// duplicates.
			_allObjects = instance.GetAllWebObjects();
			_allSubMenuCodes = instance.GetAllSubMenuCodes();
			var currentNode = instance.GetElement<MenuLevel>(BaseElement);
			_ScanObjects = currentNode.GetScanObjects();

			Output.StartSection(Messages.FendaVioScanMenuSection);

			Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

			AddGarroTixObjects(currentNode);
			// The entity-services count is kept here and the counter reset, so the designer pass
			// reports only its own additions.
			int entityServicesAdded = _currentObjectAdded;
			_currentObjectAdded = 0;
			// This closes the section that AddGarroTixObjects opened.
			Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

			Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(currentNode);
			int designerObjectsAdded = _currentObjectAdded;
			Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

			// Saved after all three passes, so every removal and addition is written together.
			instance.SaveTo(BaseElement.Instance as PatternInstance);

			Output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			Output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, entityServicesAdded));
			Output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, designerObjectsAdded));
			// The submenu count covers submenus created by both add passes.
			Output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
			Output.EndSection(Messages.FendaVioScanMenuSection, true);
		}

		/// <summary>
		/// Adds the web panels built with the designer that are inside the menu's module and are marked to be included in the menu.
		/// </summary>
		void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Module baseModule = currentNode.GetBaseModule();
			int processed = 0;

			// Only web panels generated by the web panel designer are enumerated.
			foreach (WebPanel webPanel in FormDesignerPart.GetObjects(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, Model))
			{
				try
				{
					processed++;
					// For example, ten skipped panels in a row print one progress line, and the
					// counter restarts.
					if (processed == AnalyzingMessageStep)
					{
						processed = 0;
						Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
					}

					if (!InsideModule(webPanel.Module, baseModule))
						continue;
					if (_allObjects.Contains(webPanel))
						continue;

					FormDesignerPart designerPart = webPanel.Parts.Get<FormDesignerPart>();
					if (designerPart == null)
						continue;

					var rootNode = (BaseDesignerRootNode)designerPart.RootElement;
					var formNode = rootNode as WebFormNode;
					if (formNode == null || !formNode.IncludeInMenu)
						continue;

					// Adding a panel restarts the progress count.
					processed = 0;
					AddObjectToMenu(Model, currentNode, webPanel);
				}
				catch (Exception ex)
				{
					// An error only skips this panel; the loop goes on with the next one.
					Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
					((IOutputTargetPlus)Output).AddErrorLine(ex);
				}
			}
		}

		/// <summary>
		/// Adds the work with web panels of the entity services instances inside the menu's module that are marked to be included in the menu.
		/// </summary>
		void AddGarroTixObjects(MenuLevel currentNode)
		{
			List<GarroTixInstance> instances = GarroTixCache.AllInstances(Model);
			Module baseModule = currentNode.GetBaseModule();
			Output.StartSection(Messages.FendaVioScanMenuEsInstances);

			foreach (GarroTixInstance instance in instances)
			{
				// Instances outside the menu's module contribute nothing, even if their work-withs
				// are flagged.
				if (!InsideModule(instance.Module, baseModule))
					continue;

				foreach (TransactionElement transaction in instance.Transactions)
				{
					foreach (GarmeLin.GarroTix.WorkWithElement workWith in transaction.WorkWiths)
					{
						if (!workWith.IncludeInMenu)
							continue;

						// The work-with name is looked up as a web panel in the instance's own
						// module; an unresolved name is skipped.
						WebPanel webPanel = WorkWithToWebPanel(Model, instance.Module, workWith.Name);
						if (webPanel == null)
							continue;
						if (_allObjects.Contains(webPanel))
							continue;

						AddObjectToMenu(Model, currentNode, webPanel);
					}
				}
			}
		}

		/// <summary>
		/// Removes the scanned objects that are no longer marked to be included in the menu.
		/// </summary>
		void RemoveScanObjects()
		{
			_currentObjectRemoved = 0;

			foreach (WebObjectElement webObject in _ScanObjects)
			{
				// Entries still flagged for the menu are kept.
				if (webObject.IncludeInMenu())
					continue;

				MenuLevel parent = webObject.Parent as MenuLevel;
				Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, webObject.GxobjectName));
				_currentObjectRemoved++;
				parent.RemoveWebObject(webObject);
			}

			if (_currentObjectRemoved != 0)
				Output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
			else
				Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
		}

		/// <summary>
		/// Returns null when no web panel has that name in the module, which callers check.
		/// </summary>
		WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			return WebPanel.Get(model, new QualifiedName(module, objectName));
		}

		void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			WebPanel webPanel = WebPanel.Get(model, new QualifiedName(module, objectName));
			if (webPanel != null)
				AddObjectToMenu(model, menuLevel, webPanel);
		}

		void AddWebPanelMessage(WebPanel webPanel)
		{
			Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		/// <summary>
		/// Adds the web panel to the menu, inside the submenus that match its module path. Missing submenus are created.
		/// </summary>
		void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			// Panels in the root module go straight into the given level, without submenus.
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
				return;
			}

			// Path from the panel's module up to, but excluding, the pattern instance's module.
			Stack<Module> modulePath = GetModulePath(webPanel.Module, BaseElement.Instance.Module);
			MenuLevel currentLevel = level;
			// The stack enumerates the outermost module first: for base B and module B/X/Y, Y then
			// X are pushed, so X is visited before Y.
			foreach (Module module in modulePath)
			{
				MenuLevel subMenu = null;
				if (currentLevel.SubMenus() != null)
					subMenu = currentLevel.SubMenus().Find(x => x.Code == module.Name); // If Submenu already exists, search the current level for it.

				if (subMenu != null)
				{
					currentLevel = subMenu;
					continue;
				}

				// The panel is dropped if its submenu code already exists elsewhere in the menu,
				// so that no second submenu with that code is created.
				if (_allSubMenuCodes.Contains(module.Name))
					return;

				// Creates a submenu and descends into it, so the following modules nest under it.
				currentLevel = AddSubMenuToMenu(currentLevel, module.Name); // If Submenu does not exist, create it.
			}

			if (currentLevel == null)
				return;

			AddWebPanelMessage(webPanel);
			currentLevel.AddWebObjectByScan(webPanel);
			_currentObjectAdded++;
		}

		void AddSubMenuMessage(string subMenu)
		{
			Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			AddSubMenuMessage(p);
			_currentSubMenuAdded++;
			return (MenuLevel)level.AddSubMenuByScan(p);
		}

		Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			var modulePath = new Stack<Module>();
			if (module.IsRoot)
				return modulePath;
			if (baseModule == module)
				return modulePath;
			// The cached stack instance is returned and is shared by every panel in that module.
			if (_moduleCache.ContainsKey(module.Guid))
				return _moduleCache[module.Guid];

			modulePath.Push(module);
			GetModulePath(module.Module, baseModule, modulePath);
			_moduleCache.Add(module.Guid, modulePath);
			return modulePath;
		}

		/// <summary>
		/// Pushes the module and its ancestors until it reaches the root or the base module.
		/// </summary>
		void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{
			if (!module.IsRoot && module != baseModule)
			{
				stack.Push(module);
				GetModulePath(module.Module, baseModule, stack);
			}
		}

		bool InsideModule(Module module, Module baseModule)
		{
			if (module.Guid == baseModule.Guid)
				return true;
			// A module whose path is already cached counts as inside, without walking its parents.
			if (_moduleCache.ContainsKey(module.Guid))
				return true;
			if (module.IsRoot)
				return false;
			// Otherwise it climbs parent modules until it matches the base or reaches the root.
			return InsideModule(module.Module, baseModule);
		}

		/// <summary>
		/// Caption shown for the command.
		/// </summary>
		public override string Text
		{
			get { return Messages.FendaVioScanMenuCaption; }
		}

		/// <summary>
		/// Icon shown for the command.
		/// </summary>
		public override Image Image
		{
			get { return Icons.Prompt.ToBitmap(); }
		}
	}
}
