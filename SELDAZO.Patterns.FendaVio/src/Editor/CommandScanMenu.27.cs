/*
 * Rebuilds a menu level from the model. Exec first removes scanned web objects whose
 * IncludeInMenu() now returns false. It then adds two kinds of web panels that are marked for the
 * menu and lie inside the level's base module: the work-with panels of GarroTix instances, and
 * panels built with the form designer. Both add passes go through AddObjectToMenu, which mirrors
 * the modules below the base module as submenus and creates any that are missing. The counters and
 * the module-path cache are fields shared by the helpers and reset at the start of Exec; the
 * instance is saved before the summary lines are written.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.GarroTix;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	partial class CommandScanMenu : PatternEditorCommand
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			CommonServices.Output.Clear();

			// The counters are instance fields that the helpers increment; resetting them here
			// keeps totals from an earlier run out of this summary.
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			// A new cache on every run matters because InsideModule accepts any module found in
			// it, so entries left from another level could admit objects from outside this one.
			_moduleCache = new Dictionary<Guid, Stack<Jalnora.Architecture.Common.Objects.Module>>();

			FendaVioInstance instance = FendaVioInstance.FastLoad(BaseElement.Instance as PatternInstance);

			// These are snapshots taken before any edits; both add passes check them to skip
			// panels already listed and submenu codes already used.
			_allObjects = instance.GetAllWebObjects();
			_allSubMenuCodes = instance.GetAllSubMenuCodes();

			MenuLevel startLevel = instance.GetElement<MenuLevel>(BaseElement);

			// Scan objects are read from the start level, so removal covers only what this level
			// reports.
			_ScanObjects = startLevel.GetScanObjects();

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

			AddGarroTixObjects(startLevel);

			// The GarroTix count is captured before the reset because the designer pass reuses the
			// same counter.
			int nonScanWPAdded = _currentObjectAdded;

			_currentObjectAdded = 0;

			// This closes the section that AddGarroTixObjects opens, so the two must stay
			// paired.
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);

			AddWebPanelDesignerObjects(startLevel);

			int scanWPAdded = _currentObjectAdded;

			CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

			// Saving comes after both passes so the removals and additions are persisted together.
			instance.SaveTo(BaseElement.Instance as PatternInstance);

			// The summary reports removed panels, panels from each pass and submenus created.
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, nonScanWPAdded));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, scanWPAdded));
            CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));

            CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Jalnora.Architecture.Common.Objects.Module module = currentNode.GetBaseModule();
			// A progress line is written every tenth panel examined since the last addition,
			// because adding a panel also resets the count; for example, 25 panels skipped in a
			// row print two lines.
			int analizedLimit = 10;
			int analizedCount = 0;
			foreach (Jalnora.Genexus.Common.Objects.WebPanel webPanel in FormDesignerPart.GetObjects(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, BaseElement.Instance.Model))
			{				
				// Each panel gets its own try, so a failure is logged with the panel's name and
				// the scan goes on to the next one.
				try
				{
					analizedCount++;
					if (analizedCount == analizedLimit)
					{
						analizedCount = 0;
						CommonServices.Output.AddLine( LanviRa.Resources.Messages.FendaVioScanMenuAnalizingWP);
					}
					// Panels are filtered in this order: outside the base module, already in the
					// menu, no designer part, then a root that is not a WebFormNode or is not
					// flagged IncludeInMenu.
					if (!InsideModule(webPanel.Module, module)) continue;
					if (_allObjects.Contains(webPanel)) continue;

					FormDesignerPart designerPart = webPanel.Parts.Get<FormDesignerPart>();
					if (designerPart == null) continue;

					// This direct cast throws if the root element has another type, and the catch
					// below reports it.
					BaseDesignerRootNode rootNode = (BaseDesignerRootNode)designerPart.RootElement;
					WebFormNode webForm = rootNode as WebFormNode;
					if (webForm == null || !webForm.IncludeInMenu) continue;

					analizedCount = 0;
					AddObjectToMenu(BaseElement.Instance.Model, currentNode, webPanel);
				}
				catch (Exception ex)
				{
					CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));					
					((IOutputTargetPlus)CommonServices.Output).AddErrorLine(ex); 
				}
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			// Every GarroTix instance in the model is read, then each transaction's work-withs,
			// keeping the ones flagged IncludeInMenu whose web panel exists and is not already
			// listed.
			List<GarroTixInstance> entityServicesexpressions = GarroTixCache.AllInstances(BaseElement.Instance.Model);
			Jalnora.Architecture.Common.Objects.Module module = currentNode.GetBaseModule();
			// The section opened here is closed by Exec after this method returns.
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);
			foreach (GarroTixInstance es in entityServicesexpressions)
				if (InsideModule(es.Module, module))
					foreach (TransactionElement transaction in es.Transactions)
						foreach (WorkWithElement workWith in transaction.WorkWiths)
						{
							if (!workWith.IncludeInMenu) continue;
							// The panel is looked up by the work-with's name qualified with the
							// instance's module; if none is found, the work-with is skipped
							// without a message.
							WebPanel webPanel = WorkWithToWebPanel(BaseElement.Instance.Model, es.Module, workWith.Name);
							if (webPanel == null) continue;

							if (_allObjects.Contains(webPanel)) continue;

							AddObjectToMenu(BaseElement.Instance.Model, currentNode, webPanel);
						}
		}
        
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void RemoveScanObjects()
		{
			// Resetting here too means the count printed below covers only this call.
			_currentObjectRemoved = 0;
			foreach (WebObjectElement el in _ScanObjects)
			{
				// Objects still marked for the menu stay; only those that no longer qualify are
				// taken out of their parent level.
				if (el.IncludeInMenu())
					continue;

				MenuLevel parent = el.Parent as MenuLevel;
				CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, el.GxobjectName));
				_currentObjectRemoved++;
                parent.RemoveWebObject(el);
			}

			if (_currentObjectRemoved == 0)
				CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
			else
				CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private WebPanel WorkWithToWebPanel(Jalnora.Architecture.Common.Objects.KBModel model, Jalnora.Architecture.Common.Objects.Module module, string objectName)
		{
			// Callers treat a null result as meaning no panel by that name exists.
			return WebPanel.Get(model, new QualifiedName(module, objectName));
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Jalnora.Architecture.Common.Objects.Module module, string objectName)
		{
			// This overload resolves the panel by name first, and an unknown name adds nothing.
			WebPanel webPanel = WebPanel.Get(model, new QualifiedName(module, objectName));
			if (webPanel != null)
				AddObjectToMenu(model, menuLevel, webPanel);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			// Panels in the root module skip the submenu walk and go straight into the given
			// level.
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
				return;
			}

			// Example: a panel in module A.B.C under base module A gives a stack with C pushed and
			// then B; enumeration yields B and then C, so submenus are entered or created from the
			// outermost inward.
			Stack<Jalnora.Architecture.Common.Objects.Module> modulesStack = GetModulePath(webPanel.Module, level.GetBaseModule());
			MenuLevel currentLevel = level;
			foreach (Jalnora.Architecture.Common.Objects.Module m in modulesStack)
			{
				MenuLevel lvl = null;
				// An existing child submenu matches when its Code equals the module's name.
				if (currentLevel.SubMenus() != null)
					lvl = currentLevel.SubMenus().Find(c => c.Code == m.Name);

				if (lvl != null)
				{
					currentLevel = lvl;
					continue;
				}

				// If no child matches but the code is already used elsewhere in the instance, the
				// panel is dropped rather than creating a second submenu with that code.
				if (_allSubMenuCodes.Contains(m.Name))
					return;

				currentLevel = AddSubMenuToMenu(currentLevel, m.Name);
			}

			// This guards against the submenu creation returning null.
			if (currentLevel == null)
				return;

			AddWebPanelMessage(webPanel);
			currentLevel.AddWebObjectByScan(webPanel);
			_currentObjectAdded++;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private MenuLevel AddSubMenuToMenu(MenuLevel level, string subMenuCode)
		{
			AddSubMenuMessage(subMenuCode);
			// This counts each created submenu for the summary.
			_currentSubMenuAdded++;
			return level.AddSubMenuByScan(subMenuCode);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Stack<Jalnora.Architecture.Common.Objects.Module> GetModulePath(Jalnora.Architecture.Common.Objects.Module module, Jalnora.Architecture.Common.Objects.Module baseModule)
		{
			Stack<Jalnora.Architecture.Common.Objects.Module> stack = new Stack<Jalnora.Architecture.Common.Objects.Module>();
			// The root module or the base module itself gives an empty stack that is not cached,
			// so the panel goes directly into the level.
			if (module.IsRoot)
				return stack;
			if (baseModule == module)
				return stack;
			// A cached stack is returned as the same object, so callers must only enumerate it and
			// never push or pop.
			if (_moduleCache.ContainsKey(module.Guid))
				return _moduleCache[module.Guid];

			// The module is pushed, then its ancestors up to but not including the base module,
			// which leaves the outermost module on top.
			stack.Push(module);
			GetModulePath(module.Module, baseModule, stack);
			_moduleCache.Add(module.Guid, stack);
			return stack;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void GetModulePath(Jalnora.Architecture.Common.Objects.Module module, Jalnora.Architecture.Common.Objects.Module baseModule, Stack<Jalnora.Architecture.Common.Objects.Module> stack)
		{
			// Recursion stops at the root or the base module; if the base is not an ancestor, the
			// walk climbs all the way to the root.
			if (!module.IsRoot && module != baseModule)
			{
				stack.Push(module);
				GetModulePath(module.Module, baseModule, stack);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool InsideModule(Jalnora.Architecture.Common.Objects.Module module, Jalnora.Architecture.Common.Objects.Module baseModule)
		{
			// A null module counts as outside.
			if (module == null)
				return false;
			if (module.Guid == baseModule.Guid)
				return true;
			// A module already in the cache had its path built during this run, so it is accepted
			// without walking its parents again.
			if (_moduleCache.ContainsKey(module.Guid))
				return true;
			// Reaching the root without a match means outside; otherwise the parent is checked, so
			// base A and module A.B gives false for B, then recurses to A and returns true.
			if (module.IsRoot)
				return false;
			return InsideModule(module.Module, baseModule);
		}

		/// <summary>
		/// The command's caption comes from the resource messages.
		/// </summary>
		public override string Text
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Messages.FendaVioScanMenuCaption; }
		}

		/// <summary>
		/// The icon is converted to a new bitmap on every get.
		/// </summary>
		public override Image Image
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Icons.Prompt.ToBitmap(); }
		}
	}
}
