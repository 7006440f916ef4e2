/*
 * Rebuilds the scanned part of a pattern menu level. Scanned web objects that are no longer
 * flagged for the menu are dropped. Web panels inside the level's base module are then added from
 * two sources: GarroTix work-with elements and designer-generated web forms that are flagged for
 * the menu. Exec resets the shared counters and the module cache, loads the instance, runs the
 * remove pass and the two add passes in order, saves the instance back and prints the totals. Both
 * add passes go through AddObjectToMenu, which rebuilds the panel's module chain as nested
 * submenus. GetModulePath and InsideModule share _moduleCache, so Exec must create it before
 * either runs.
 */
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.UI.Framework.Explorer;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Framework.Selection;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

using Artech.Udm.Framework;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Designer;
using Artech.Packages.Patterns.Custom;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal partial class CommandScanMenu : PatternEditorCommand
	{
		#region Public Properties

		/// <summary>
		/// Caption for the command, read from the resource messages.
		/// </summary>
		public override string Text
		{
			get { return LanviRa.Resources.Messages.FendaVioScanMenuCaption; }
		}

		/// <summary>
		/// The icon resource is converted to a new bitmap on each read.
		/// </summary>
		public override System.Drawing.Image Image
		{
			get { return LanviRa.Resources.Icons.Prompt.ToBitmap(); }
		}

		#endregion

		/// <summary>
		/// Every counter and the cache are reset here, so the totals printed at the end cover only
		/// this run.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			CommonServices.Output.Clear();
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			// A new cache per run means module paths and inside-module answers from an earlier run
			// are never reused.
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			FendaVioInstance _instance = FendaVioInstance.FastLoad(((PatternInstanceElement)this.BaseElement).Instance);
			// These snapshots are taken once, before any pass runs. Panels already in _allObjects
			// are skipped by both add passes. A module name found in _allSubMenuCodes stops
			// AddObjectToMenu from placing the panel.
			_allObjects = _instance.GetAllWebObjects();
			_allSubMenuCodes = _instance.GetAllSubMenuCodes();
			MenuLevel menuLevel = _instance.GetElement<MenuLevel>((PatternInstanceElement)this.BaseElement);

			_ScanObjects = menuLevel.GetScanObjects();

			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuSection);

			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove, true);

			// AddGarroTixObjects opens the section that is closed just below. Its count is copied
			// and the counter is zeroed, so the designer pass reports its own number.
			AddGarroTixObjects(menuLevel);
			int _esAddedCount = _currentObjectAdded;
			_currentObjectAdded = 0;
			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances, true);

			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(menuLevel);
			int _pelretecAddedCount = _currentObjectAdded;
			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects, true);

			// The changed menu is written back to the pattern instance before the summary lines
			// are printed.
			_instance.SaveTo(((PatternInstanceElement)this.BaseElement).Instance);

			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuESAdded, _esAddedCount));
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECAdded, _pelretecAddedCount));
			// The submenu count builds up across both add passes, since both create submenus
			// through AddSubMenuToMenu.
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuSection, true);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Module _baseModule = (Module)currentNode.GetBaseModule();
			// Progress counter. After 10 panels checked in a row with nothing added, a message is
			// printed and the count restarts. For example, if 9 panels are rejected, the 10th one
			// triggers the message. Adding a panel also restarts the count.
			int count = 10;
			int _addedCount = 0;

			// The enumerator is driven by hand so that the finally block disposes it however the
			// loop ends.
			IEnumerator<KBObject> _webObjects = FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, ((PatternInstanceElement)this.BaseElement).Instance.Model).GetEnumerator();

			try
			{
				while (_webObjects.MoveNext())
				{
					WebPanel _webPanel = (WebPanel)_webObjects.Current;
					// A failure on one panel logs the panel's name and the exception, and the loop
					// goes on to the next panel.
					try
					{
						_addedCount++;
						if (_addedCount == count)
						{
							_addedCount = 0;
							CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuAnalizingWP);
						}

						// A panel is added only if it lies in the base module's subtree, is not
						// already in the menu, and has a designer part whose root web form is
						// marked IncludeInMenu.
						if (InsideModule(_webPanel.Module, _baseModule) == false)
							continue;

						if (_allObjects.Contains(_webPanel))
							continue;

						FormDesignerPart _part = _webPanel.Parts.Get<FormDesignerPart>();
						if (_part == null)
							continue;

						BaseDesignerRootNode _rootDesignerNode = _part.RootElement;

						if (!(_rootDesignerNode is WebFormNode))
							continue;
						if (((WebFormNode)_rootDesignerNode).IncludeInMenu == false)
							continue;

						_addedCount = 0;
						AddObjectToMenu(((PatternInstanceElement)this.BaseElement).Instance.Model, currentNode, _webPanel);
					}
					catch (Exception ex)
					{
						CommonServices.Output.AddErrorLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuErrorProcessingWP, ((Entity)_webPanel).Name));
						((IOutputTargetPlus)CommonServices.Output).AddErrorLine(ex);
					}
				}
			}
			finally
			{
				_webObjects.Dispose();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			WebPanel _webPanel = null;
			// Every GarroTix instance in the model is checked, but only those inside the menu's
			// base module are used.
			List<GarroTixInstance> _instances = GarroTixCache.AllInstances(((KBObject)((PatternInstanceElement)this.BaseElement).Instance).Model);
			Module _baseModule = (Module)currentNode.GetBaseModule();

			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances);

			foreach (GarroTixInstance _instance in _instances)
			{
				if (InsideModule(_instance.Module, _baseModule) == false)
					continue;

				foreach (TransactionElement _transaction in _instance.Transactions)
					foreach (WorkWithElement _workWith in _transaction.WorkWiths)
					{
						if (_workWith.IncludeInMenu == false)
							continue;

						// The work-with name is looked up as a web panel in the instance's own
						// module. Names with no matching panel are skipped.
						_webPanel = WorkWithToWebPanel(((PatternInstanceElement)this.BaseElement).Instance.Model, _instance.Module, _workWith.Name);
						if (_webPanel == null)
							continue;

						if (_allObjects.Contains(_webPanel))
							continue;

						AddObjectToMenu(((PatternInstanceElement)this.BaseElement).Instance.Model, currentNode, _webPanel);
					}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void RemoveScanObjects()
		{
			// Only scanned objects whose IncludeInMenu() returns false are removed. Each is
			// removed from its own parent level, which can be a submenu below the scanned level.
			_currentObjectRemoved = 0;
			foreach (WebObjectElement _webObjectElement in _ScanObjects)
			{
				if (_webObjectElement.IncludeInMenu())
					continue;
				MenuLevel _parent = _webObjectElement.Parent as MenuLevel;
				CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuRemovingWP, _webObjectElement.GxobjectName));
				_currentObjectRemoved++;
				_parent.RemoveWebObject(_webObjectElement);
			}
			if (_currentObjectRemoved != 0)
				CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
			else
				CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuNoWPRemoved);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			// The lookup is by name qualified by module, so the same name in another module is not
			// matched.
			return WebPanel.Get(model, new QualifiedName(module, objectName));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			// Overload that resolves a panel by module and name, and does nothing when no such
			// panel exists.
			WebPanel _webPanel = WebPanel.Get(model, new QualifiedName(module, objectName));
			if (_webPanel != null)
			{
				AddObjectToMenu(model, menuLevel, _webPanel);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingWP, ((Entity)webPanel).Name));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			// A panel in the root module goes straight into the given level, with no submenus.
			if (((KBObject)webPanel).Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
				return;
			}
			// The path is taken relative to the menu's base module.
			Stack<Module> _modulePath = GetModulePath(((KBObject)webPanel).Module, (Module)level.GetBaseModule());

			MenuLevel _currentLevel = level;
			foreach (Module _module in _modulePath)
			{
				MenuLevel _subLevel = null;
				// If this level already has a submenu whose Code equals the module name, the walk
				// moves into that submenu.
				if (_currentLevel.SubMenus() != null)
					_subLevel = _currentLevel.SubMenus().Find(delegate(SubMenuElement subMenuElement)
						{
							return subMenuElement.Code == _module.Name;
						});
				if (_subLevel != null)
				{
					_currentLevel = _subLevel;
					continue;
				}
				// If no submenu here matches but the name is in the snapshot of existing submenu
				// codes, the panel is left out entirely rather than placed in a new submenu.
				if (_allSubMenuCodes.Contains(_module.Name))
					return;
				_currentLevel = AddSubMenuToMenu(_currentLevel, _module.Name);
			}
			// Nothing is added when the last level in the chain could not be obtained.
			if (_currentLevel == null)
				return;
			AddWebPanelMessage(webPanel);
			_currentLevel.AddWebObjectByScan(webPanel);
			_currentObjectAdded++;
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
			// Counted before the submenu is created, and reported in Exec's summary.
			_currentSubMenuAdded++;
			return level.AddSubMenuByScan(p);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			Stack<Module> _modulePath = new Stack<Module>();
			// Root modules and the base module itself need no submenus, so the path is empty.
			if (module.IsRoot)
				return _modulePath;
			if (baseModule == module)
				return _modulePath;
			// Every caller asking about the same module gets the same cached Stack instance.
			if (_moduleCache.ContainsKey(module.Guid))
				return _moduleCache[module.Guid];
			// The module is pushed first and its parents after it, ending below the base module or
			// the root.
			_modulePath.Push(module);
			GetModulePath(module.Module, baseModule, _modulePath);
			_moduleCache.Add(module.Guid, _modulePath);
			return _modulePath;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{
			// Stops at the root or at the base module, which is never pushed.
			if (module.IsRoot == false && module != baseModule)
			{
				stack.Push(module);
				GetModulePath(module.Module, baseModule, stack);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool InsideModule(Module module, Module baseModule)
		{
			// A missing module is treated as outside.
			if (module == null)
				return false;
			if (module.Guid == baseModule.Guid)
				return true;
			// A cached module counts as inside. In the shown callers, GetModulePath runs only for
			// panels that already passed this check.
			if (_moduleCache.ContainsKey(module.Guid))
				return true;
			if (module.IsRoot)
				return false;
			// Otherwise the check climbs parent by parent until it reaches the base module
			// (inside) or the root (outside).
			return InsideModule(module.Module, baseModule);
		}
	}
}
