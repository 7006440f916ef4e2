/*
 * Scans the knowledge base for web panels that belong in the menu and brings the current menu
 * level in line with them. Scan objects that no longer ask to be in the menu are removed. Panels
 * from GarroTix work-with elements are added, then panels built with the web panel designer. Exec
 * drives the run: it resets the counters and the module-path cache, then calls removal, the two
 * add passes and the save, in that order. Both add passes filter by the level's base module
 * through InsideModule and hand each new panel to AddObjectToMenu, which creates submenus that
 * mirror the panel's module path.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using LanviRa.Resources;
using System.Drawing;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal partial class CommandScanMenu : PatternEditorCommand
	{
		#region Properties
		public override string Text
		{
			get
			{
				return Messages.FendaVioScanMenuCaption;
			}
		}
		public override System.Drawing.Image Image
		{
			get
			{
				return LanviRa.Resources.Icons.Prompt.ToBitmap();
			}
		}
		#endregion
		#region Overrides
		/// <summary>
		/// Counters and the cache are reset first because all helpers share them as fields. The
		/// cache must be new on every run because its paths are relative to this level's base
		/// module. _allObjects and _allSubMenuCodes are snapshots taken before any change, so
		/// panels and submenus added during this run are not in them.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			Jalnora.Architecture.Common.Services.CommonServices.Output.Clear();
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			FendaVioInstance patternInstance = (FendaVioInstance)FendaVioInstance.FastLoad(BaseElement.Instance as PatternInstance);
			_allObjects = patternInstance.GetAllWebObjects();
			_allSubMenuCodes = patternInstance.GetAllSubMenuCodes();

			MenuLevel currentNode = patternInstance.GetElement<MenuLevel>(BaseElement);
			_ScanObjects = currentNode.GetScanObjects();

			string root = Messages.FendaVioScanMenuSection;
			Jalnora.Architecture.Common.Services.CommonServices.Output.StartSection(root);
			Jalnora.Architecture.Common.Services.CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			Jalnora.Architecture.Common.Services.CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

			// The entity services section is started inside AddGarroTixObjects and closed
			// here.
			AddGarroTixObjects(currentNode);
			// The added count is captured and reset between passes so that the summary reports
			// GarroTix and designer additions separately.
			int esAdded = _currentObjectAdded;
			_currentObjectAdded = 0;
			Jalnora.Architecture.Common.Services.CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

			Jalnora.Architecture.Common.Services.CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(currentNode);
			int objAdded = _currentObjectAdded;
			Jalnora.Architecture.Common.Services.CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

			// Every change is made on the fast-loaded copy and reaches the pattern instance only
			// here, after both add passes.
			patternInstance.SaveTo(BaseElement.Instance as PatternInstance);

			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuESAdded, esAdded));
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuPELRETECAdded, objAdded));
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
			Jalnora.Architecture.Common.Services.CommonServices.Output.EndSection(root, true);
		}
		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Module moduleNode = currentNode.GetBaseModule();
			// A progress line is printed once 10 panels have been examined since the last one was
			// added or printed. Adding a panel resets the counter, so the message appears only
			// during long runs of skipped panels.
			int loop = 10;
			int counter = 0;
			foreach (KBObject obj in FormDesignerPart.GetObjects(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, BaseElement.Instance.Model))
			{
				WebPanel webPanel = (WebPanel)obj;
				try
				{
					counter++;
					if (counter == loop)
					{
						counter = 0;
						Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
					}
					// A panel is skipped if it is outside the base module, already in the menu, or
					// has no designer part. It is also skipped if its designer root is not a web
					// form marked IncludeInMenu.
					if (!InsideModule(webPanel.Module, moduleNode))
						continue;
					if (_allObjects.Contains(webPanel))
						continue;
					FormDesignerPart formDesignerPart = webPanel.Parts.Get<FormDesignerPart>();
					if (formDesignerPart == null)
						continue;
					BaseDesignerRootNode designerRootNode = (BaseDesignerRootNode)formDesignerPart.RootElement;
					WebFormNode webFormNode = designerRootNode as WebFormNode;
					if (webFormNode == null || !webFormNode.IncludeInMenu)
						continue;
					counter = 0;
					AddObjectToMenu(BaseElement.Instance.Model, currentNode, webPanel);
				}
				catch (Exception ex)
				{
					// A failure on one panel is logged with the panel's name and the exception,
					// and the scan continues with the next panel.
					Jalnora.Architecture.Common.Services.CommonServices.Output.AddErrorLine(String.Format(Messages.FendaVioScanMenuErrorProcessingWP, (webPanel).Name));
					((IOutputTargetPlus)Jalnora.Architecture.Common.Services.CommonServices.Output).AddErrorLine(ex);
				}
			}
		}
		/// <summary>
		/// Opens the entity services section, which Exec closes. For every GarroTix instance within
		/// the base module, each work-with flagged for the menu is resolved to the web panel of the
		/// same name in the instance's module. Names with no panel, or whose panel is already in
		/// the menu, are skipped.
		/// </summary>
		private void AddGarroTixObjects(MenuLevel currentNode)
		{

			List<GarroTixInstance> lstInstances = GarroTixCache.AllInstances(BaseElement.Instance.Model);

			Module moduleNode = currentNode.GetBaseModule();
			Jalnora.Architecture.Common.Services.CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);
			foreach (GarroTixInstance instance in lstInstances)
			{
				if (!InsideModule(instance.Module, moduleNode))
				{
					continue;
				}
				foreach (TransactionElement transaction in instance.Transactions)
				{

					foreach (WorkWithElement workWith in transaction.WorkWiths)
					{
						WebPanel webPanel = null;
						if (!workWith.IncludeInMenu)
						{
							continue;
						}
						webPanel = WorkWithToWebPanel(BaseElement.Instance.Model, instance.Module, workWith.Name);
						if (webPanel == null)
						{
							continue;
						}
						if (_allObjects.Contains(webPanel))
						{
							continue;
						}
						AddObjectToMenu(BaseElement.Instance.Model, currentNode, webPanel);
					}
				}
			}
		}
		/// <summary>
		/// Removes each scan object whose IncludeInMenu() returns false from its parent level. It
		/// then logs the count, or a no-removal message when the count is zero. The count stays in
		/// the field for Exec's summary.
		/// </summary>
		private void RemoveScanObjects()
		{
			_currentObjectRemoved = 0;
			foreach (WebObjectElement webObject in _ScanObjects)
			{
				if (webObject.IncludeInMenu())
				{
					continue;
				}
				MenuLevel currentNode = webObject.Parent as MenuLevel;
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, webObject.GxobjectName));
				_currentObjectRemoved++;
				currentNode.RemoveWebObject(webObject);
			}
			if (_currentObjectRemoved == 0)
			{
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
			}
			else
			{
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
			}
		}
		private WebPanel WorkWithToWebPanel(Jalnora.Architecture.Common.Objects.KBModel model, Module module, string objectName)
		{
			return (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
		}
		/// <summary>
		/// Resolves the panel by name in the given module and adds it only when the lookup finds
		/// one.
		/// </summary>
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
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}
		/// <summary>
		/// Panels in the root module go straight into the given level. Other panels walk their
		/// module path from outermost to innermost, descending into an existing submenu whose Code
		/// equals the module name or creating one. For example, base module M and panel module
		/// M.X.Y give the path X, Y, so the panel lands in submenu Y under submenu X of this level.
		/// </summary>
		private void AddObjectToMenu(Jalnora.Architecture.Common.Objects.KBModel model, MenuLevel level, WebPanel webPanel)
		{
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
				return;
			}
			Stack<Module> stack = GetModulePath(webPanel.Module, level.GetBaseModule());
			MenuLevel level2 = level;
			foreach (Module module in stack)
			{
				SubMenuElement target = null;
				if (level2.SubMenus() != null)
				{
					target = level2.SubMenus().Find(r => r.Code == module.Name);
				}
				if (target != null)
				{
					level2 = target;
				}
				else
				{
					// If a needed submenu is missing here but its code already exists elsewhere in
					// the menu, the panel is not added at all and nothing is counted.
					if (_allSubMenuCodes.Contains(module.Name))
					{
						return;
					}
					level2 = AddSubMenuToMenu(level2, module.Name);
				}
			}
			if (level2 != null)
			{
				AddWebPanelMessage(webPanel);
				level2.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
			}
		}
		private void AddSubMenuMessage(string subMenu)
		{
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}
		/// <summary>
		/// Counts the new submenu and returns it so the caller can keep descending into it.
		/// </summary>
		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			AddSubMenuMessage(p);
			_currentSubMenuAdded++;
			return level.AddSubMenuByScan(p);
		}
		/// <summary>
		/// Collects the modules from the given one up to, but not including, the base module or the
		/// root. The innermost module is pushed first, so enumerating the stack yields the
		/// outermost first. Results are cached by module Guid, and later calls get the same stack
		/// instance back, so callers must only read it.
		/// </summary>
		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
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
		/// <summary>
		/// Recursive step that pushes each ancestor until it reaches the root or the base module.
		/// </summary>
		private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{
			if (!module.IsRoot && module != baseModule)
			{
				stack.Push(module);
				GetModulePath(module.Module, baseModule, stack);
			}
		}
		/// <summary>
		/// Walks up the parent chain. The Guid test runs before the root test, so when the base
		/// module is the root, every module counts as inside. A module that already has a cached
		/// path also counts as inside, which ends the walk early.
		/// </summary>
		private bool InsideModule(Module module, Module baseModule)
		{
			while (true)
			{
				if ((module.Guid == baseModule.Guid))
					return true;
				if (_moduleCache.ContainsKey(module.Guid))
					return true;

				if (module.IsRoot)
					return false;

				module = module.Module;
			}
		}
		#endregion

		#region Fields
		/// <summary>
		/// Maps a module Guid to its path stack under the current base module; every Exec creates
		/// it anew.
		/// </summary>
		private Dictionary<Guid, Stack<Module>> _moduleCache;
		#endregion
	}
}
