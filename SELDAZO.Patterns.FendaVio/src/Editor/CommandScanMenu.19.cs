/*
 * Syncs a pattern menu level with the web panels in the knowledge base. Exec loads the menu
 * instance and first removes scanned entries that are no longer flagged for the menu. It then adds
 * work-with panels from GarroTix instances and designer-built web panels whose module lies under
 * the level's base module, and finally saves the instance and reports counts. Adding a panel walks
 * the module chain and reuses or creates one submenu per module along the way. The counters,
 * module-path cache, object list and submenu codes are fields that Exec resets or loads before any
 * helper runs.
 */
using Artech.Architecture.Common.Services;
using LanviRa.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using Artech.Genexus.Common.Objects;
using System.Collections.Generic;
using System.Drawing;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Udm.Framework;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using GarmeLin.RaltaVio;

using Artech.Architecture.Common.Properties;
using GarmeLin.GarroTix;
using System.Linq;


namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal partial class CommandScanMenu : PatternEditorCommand
	{

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			IOutputTarget output = CommonServices.Output;
			output.Clear();

			// Counters are reset here so that a second run of the command starts from zero instead
			// of adding to the previous totals.
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			// A fresh cache is made for each run; InsideModule also accepts any module already in
			// this cache, so its contents affect later filtering.
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			FendaVioInstance menuInstance = FendaVioInstance.FastLoad(BaseElement.Instance as PatternInstance);
			// Both lists are snapshots taken before any change; panels and submenus added later in
			// this run are not appended to them.
			_allObjects = menuInstance.GetAllWebObjects();
			_allSubMenuCodes = menuInstance.GetAllSubMenuCodes();

			MenuLevel menu = menuInstance.GetElement<MenuLevel>(BaseElement);
			_ScanObjects = menu.GetScanObjects();

			output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuSection);

			output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove);
			// Removal runs before both add passes, so a panel dropped here can be re-added below
			// if it still qualifies.
			RemoveScanObjects();
			output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove, true);

			AddGarroTixObjects(menu);
			// The GarroTix count is captured and the counter zeroed so the designer pass below
			// reports only its own additions.
			int iESAdded = _currentObjectAdded;
			_currentObjectAdded = 0;
			// Closes the section that AddGarroTixObjects opens itself.
			output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances, true);

			output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(menu);
			int iPELRETECAdded = _currentObjectAdded;
			output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects, true);

			// Nothing is persisted until both passes finish; an exception before this line leaves
			// the saved instance unchanged.
			menuInstance.SaveTo(BaseElement.Instance as PatternInstance);

			output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuESAdded, iESAdded));
			output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECAdded, iPELRETECAdded));
			output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
			output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuSection, true);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Module module = currentNode.GetBaseModule();

			// A progress line is written after every ten panels examined since the last message or
			// the last addition.
			const int iExpectedCount = 10;
			int i = 0;

			using (IEnumerator<KBObject> itemsEnumerator = FormDesignerPart.GetObjects(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, BaseElement.Instance.Model).GetEnumerator())
			{
				while (itemsEnumerator.MoveNext())
				{
					WebPanel webPanel = (WebPanel)itemsEnumerator.Current;
					try
					{
						i++;

						// For example, with no additions, messages appear after the 10th, 20th and
						// later panels; an addition at the 7th panel resets i, so the next message
						// comes ten panels later.
						if (i == iExpectedCount)
						{
							i = 0;
							CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuAnalizingWP);
						}

						// A panel is skipped if it is outside the base module, already listed in
						// the Exec snapshot, has no designer part, has a root that is not a web
						// form, or is not flagged IncludeInMenu.
						if (!InsideModule(webPanel.Module, module))
							continue;

						if (_allObjects.Contains(webPanel))
							continue;

						FormDesignerPart part = webPanel.Parts.Get<FormDesignerPart>();
						if (part == null)
							continue;

						BaseDesignerRootNode n = part.RootElement;

						if (!(n is WebFormNode))
							continue;

						if (!((WebFormNode)n).IncludeInMenu)
							continue;

						// Resetting after an addition keeps the progress line for stretches where
						// nothing is being added.
						i = 0;

						AddObjectToMenu(BaseElement.Instance.Model, currentNode, webPanel);
					}
					catch (Exception e)
					{
						// A failure is logged with the panel name and the exception, and the loop
						// moves on to the next panel.
						CommonServices.Output.AddErrorLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
						((IOutputTargetPlus)CommonServices.Output).AddErrorLine(e);
					}
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			List<GarroTixInstance> allInstances = GarroTixCache.AllInstances(BaseElement.Instance.Model);
			Module module = currentNode.GetBaseModule();

			// This section is opened here but closed by Exec after the method returns.
			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances);
			foreach (GarroTixInstance esinstance in allInstances)
			{
				if (InsideModule(esinstance.Module, module))
				{
					foreach (TransactionElement transactionElement in esinstance.Transactions)
					{
						foreach (WorkWithElement workWithElement in transactionElement.WorkWiths)
						{
							if (!workWithElement.IncludeInMenu)
								continue;

							// The work-with name is resolved in the GarroTix instance's module; a
							// null result, meaning no matching panel, is skipped.
							WebPanel webPanel = WorkWithToWebPanel(BaseElement.Instance.Model, esinstance.Module, workWithElement.Name);
							if (webPanel == null)
								continue;

							if (_allObjects.Contains(webPanel))
								continue;

							AddObjectToMenu(BaseElement.Instance.Model, currentNode, webPanel);
						}
					}
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void RemoveScanObjects()
		{
			_currentObjectRemoved = 0;

			foreach (WebObjectElement element in _ScanObjects)
			{
				// Objects included in menu are kept
				if (element.IncludeInMenu())
					continue;

				// Each entry is removed through its parent level, and every removal is counted for
				// the summary.
				MenuLevel parent = element.Parent as MenuLevel;

				CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuRemovingWP, element.GxobjectName));
				_currentObjectRemoved++;
				parent.RemoveWebObject(element);
			}

			// Summarises the removals, with a separate message when none were made.
			if (_currentObjectRemoved == 0)
				CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuNoWPRemoved);
			else
				CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			WebPanel wp = (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
			return wp;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			// Looks up the panel by module and name and adds it only when the lookup returns a
			// panel.
			WebPanel wp = (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
			if (wp != null)
				AddObjectToMenu(model, menuLevel, wp);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			// If starting from the root module, just add the object there. (adding the object to the menu)
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
				return;
			}

			// The path runs from just below the instance's module down to the panel's own module.
			// For example, with base A and a panel in A.B.C, it yields B, then C.
			Stack<Module> stack = GetModulePath(webPanel.Module, BaseElement.Instance.Module);
			MenuLevel currentLevel = level;

			foreach (Module module in stack)
			{
				MenuLevel subMenu = null;
				// A child submenu matches when its Code equals the module's Name.
				if (currentLevel.SubMenus() != null)
					subMenu = currentLevel.SubMenus().Find(delegate (SubMenuElement subMenuElement) { return subMenuElement.Code == module.Name; });

				// When no child matches and the module name is already a submenu code elsewhere in
				// the snapshot, the whole add is abandoned and no counter changes; otherwise a new
				// submenu is created and the walk descends into it.
				if (subMenu != null) // SubMenu exists
				{
					currentLevel = subMenu;
					continue;
				}

				// A submenu with this code already exists elsewhere in the menu
				if (_allSubMenuCodes.Contains(module.Name))
					return;

				// SubMenu not exists, creating it and continue
				currentLevel = AddSubMenuToMenu(currentLevel, module.Name);
			}
			// After path, all the parents are in the currentLevel

			if (currentLevel != null)
			{
				AddWebPanelMessage(webPanel);
				currentLevel.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
				return;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			AddSubMenuMessage(p);
			_currentSubMenuAdded++;
			// Returns the new level so the caller's walk can continue inside it.
			return level.AddSubMenuByScan(p);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			// Returns an empty stack for the root module or the base module; otherwise it pushes
			// the module and its ancestors, so enumeration yields the outermost module first.
			Stack<Module> stack = new Stack<Module>();
			if (module.IsRoot)
				return stack;

			if (baseModule == module)
				return stack;

			// The cache key is the starting module only; the shown caller always passes the
			// instance's module as base. A cached stack is returned as the same object, which
			// foreach reads without popping.
			if (_moduleCache.ContainsKey(module.Guid))
				return _moduleCache[module.Guid];

			stack.Push(module);

			// The recursion stops at the base module or the root; if the base is not an ancestor,
			// the stack holds every ancestor up to the root.
			GetModulePath(module.Module, baseModule, stack);

			_moduleCache.Add(module.Guid, stack);
			return stack;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{
			if (module.IsRoot)
				return;
			if (module == baseModule)
				return;
			stack.Push(module);
			GetModulePath(module.Module, baseModule, stack);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool InsideModule(Module module, Module baseModule)
		{
			// A null module is never inside; otherwise the method climbs parents until it reaches
			// the base (by Guid), a cached module, or the root.
			if (module == null)
				return false;

			if (module.Guid.Equals(baseModule.Guid))
				return true;

			// A module whose path was already cached this run counts as inside without climbing
			// any further.
			if (_moduleCache.ContainsKey(module.Guid))
				return true;

			if (module.IsRoot)
				return false;

			return InsideModule(module.Module, baseModule);
		}

		public override string Text
		{
			// Caption shown for the command.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return LanviRa.Resources.Messages.FendaVioScanMenuCaption; }
		}
		public override System.Drawing.Image Image
		{
			// Icon shown for the command, converted to a bitmap on each read.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return LanviRa.Resources.Icons.Prompt.ToBitmap(); }
		}
	}

}
