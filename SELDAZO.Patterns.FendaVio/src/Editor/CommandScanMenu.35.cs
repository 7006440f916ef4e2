/*
 * Syncs a menu level of a pattern instance with the web panels in the model. Entries whose objects
 * no longer ask to be in the menu are removed, then panels from GarroTix work-with elements and
 * from designer-generated web forms are added. Exec drives the run: it resets the counters and the
 * module path cache, reports each phase in nested output sections and saves the instance at the
 * end. Both add phases go through AddObjectToMenu, which places a panel under submenus that follow
 * its module chain and creates any that are missing. GetModulePath and InsideModule share
 * _moduleCache, which lasts for one Exec call.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

using Artech.Architecture.BL;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using GarmeLin.Prompt;
using Artech.Packages.Patterns.Custom.Services;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Common.Framework.ContentManagement;
using Artech.Common.Framework.BL;
using Artech.Common.Framework.Options;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns;
using Artech.Architecture.UI.Framework.Services;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.AutomaticGeneratedNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.Prompt.Helpers;

using LanviRa.Resources;

#endregion
namespace SELDAZO.Patterns.FendaVio.Editor 
{
	partial class CommandScanMenu : PatternEditorCommand
	{
		#region Public Properties
		public override string Text
		{ get { return Messages.FendaVioScanMenuCaption; } }
		/// <summary>
		/// Icon.ToBitmap builds a new Bitmap on every read, so each caller gets its own image to
		/// dispose.
		/// </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		public override Image Image
		{ get { return Icons.Prompt.ToBitmap(); } }
		#endregion Public Properties
		#region Public methods
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		public override void Exec(CommandData cmdData)
		{
			// Counters and the cache are reset so that a repeated run starts fresh and the summary
			// lines count only this run.
			CommonServices.Output.Clear();
			this._currentObjectAdded = 0;
			this._currentObjectRemoved = 0;
			this._currentSubMenuAdded = 0;
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			// The lists of existing objects and submenu codes are taken once here; the add phases
			// use them to skip panels already in the menu and to avoid creating a submenu whose
			// code is already used.
			FendaVioInstance menuInstance = FendaVioInstance.FastLoad(BaseElement.Instance as PatternInstance);
			this._allObjects = menuInstance.GetAllWebObjects();
			this._allSubMenuCodes = menuInstance.GetAllSubMenuCodes();
			MenuLevel currentNode = menuInstance.GetElement<MenuLevel>(BaseElement as PatternInstanceElement);
			this._ScanObjects = currentNode.GetScanObjects();

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

			AddGarroTixObjects(currentNode);
			// The GarroTix total is kept and the counter is zeroed so the designer phase counts
			// from zero; the submenu counter is not reset, so its summary line covers both phases.
			int esAdded = this._currentObjectAdded;
			this._currentObjectAdded = 0;
			// This closes the section that AddGarroTixObjects opened.
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(currentNode);
			int pelretecAdded = this._currentObjectAdded;
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

			// Until SaveTo runs, every removal and addition exists only in menuInstance.
			menuInstance.SaveTo(BaseElement.Instance as PatternInstance);

			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, this._currentObjectRemoved));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, esAdded));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, pelretecAdded));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, this._currentSubMenuAdded));
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
		}
		#endregion Public methods
		#region Private methods

		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Module initModule = currentNode.GetBaseModule();
			// cont counts panels since the last progress line or the last added panel, and a line
			// is written at every 10th. For example, 25 panels with none added produce lines after
			// the 10th and the 20th.
			int progressInterval = 10;
			int cont = 0;
			var allPELRETEC = FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, BaseElement.Instance.Model);
			foreach (WebPanel pelretec in allPELRETEC)
			{
				try
				{
					cont++;
					FormDesignerPart webFormDesigner = null;
					BaseDesignerRootNode rootNode = null;
					if (cont == progressInterval)
					{
						cont = 0;
						CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
					}
					// Filters run from cheapest to costliest: module scope, already in the menu,
					// has a designer part, root is a web form, and that form requests menu
					// inclusion.
					if (!InsideModule(pelretec.Module, initModule))
					{
						continue;
					}
					if (_allObjects.Contains(pelretec))
					{
						continue;
					}
					webFormDesigner = pelretec.Parts.Get<FormDesignerPart>();
					if (webFormDesigner == null)
					{
						continue;
					}
					rootNode = webFormDesigner.RootElement;
					if (!(rootNode is WebFormNode))
					{
						continue;
					}
					if (!((WebFormNode)rootNode).IncludeInMenu)
					{
						continue;
					}
					cont = 0;
					AddObjectToMenu(BaseElement.Instance.Model, currentNode, pelretec);
				}
				catch (Exception e)
				{
					// A failure on one panel is logged with its name and the exception, and the
					// scan goes on with the next panel.
					CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, pelretec.Name));
					((IOutputTargetPlus)CommonServices.Output).AddErrorLine(e);
				}

			}
		}


		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			var esInstances = GarroTixCache.AllInstances(BaseElement.Instance.Model);
			Module moduleOfMenu = currentNode.GetBaseModule();
			// The section opened here is closed by Exec once the GarroTix count has been read.
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);
			foreach (var es in esInstances)
			{
				if (InsideModule(es.Module, moduleOfMenu))
				{
					foreach (TransactionElement transaction in es.Transactions)
					{
						foreach (WorkWithElement workWith in transaction.WorkWiths)
						{
							if (!workWith.IncludeInMenu)
							{
								continue;
							}
							string workWithName = workWith.Name;

							// The work-with name is looked up as a web panel in the GarroTix
							// instance's module; a null result means no such panel, and it is
							// skipped.
							WebPanel workPELRETEC = WorkWithToWebPanel(BaseElement.Instance.Model, es.Module, workWithName);
							if (workPELRETEC == null || _allObjects.Contains(workPELRETEC))
							{
								continue;
							}
							AddObjectToMenu(BaseElement.Instance.Model, currentNode, workPELRETEC);
						}
					}
				}
			}
		}
		
		private void RemoveScanObjects()
		{
			this._currentObjectRemoved = 0;
			foreach (WebObjectElement webObject in this._ScanObjects)
			{
				if (webObject.IncludeInMenu())
				{
					continue;
				}
				// Removal goes through the object's own parent, which may be a nested submenu
				// rather than the scanned level.
				MenuLevel parentElement = webObject.Parent as MenuLevel;
				CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, webObject.GxobjectName));
				this._currentObjectRemoved++;
				parentElement.RemoveWebObject(webObject);
			}
			// The summary distinguishes the case where nothing was removed from a count of
			// removals.
			if (this._currentObjectRemoved == 0)
			{
				CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
			}
			else
			{
				CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, this._currentObjectRemoved.ToString()));
			}
		}

		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			return WebPanel.Get(model, new QualifiedName(module, objectName));
		}

		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			WebPanel webPanel = WebPanel.Get(model, new QualifiedName(module, objectName));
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
			MenuLevel currentLevel = level;
			Stack<Module> modulesToAdd;
			// A panel in the root module has no submenu path, so it goes straight onto the given
			// level.
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				currentLevel.AddWebObjectByScan(webPanel);
			}
			else
			{
				// The path runs from the panel's module up to the instance's module, exclusive.
				// For a panel in A.B.C with the instance in A, C then B are pushed, and the
				// foreach visits B then C, building or descending submenus B and C.
				modulesToAdd = GetModulePath(webPanel.Module, BaseElement.Instance.Module);
				currentLevel = level;
				foreach (Module module in modulesToAdd)
				{
					MenuLevel subMenu = null;
					if (currentLevel.SubMenus() != null)
					{
						// An existing submenu whose Code matches the module name is reused rather
						// than duplicated.
						subMenu = currentLevel.SubMenus().Find(subMenuElement => subMenuElement.Code == module.Name);
					}
					if (subMenu != null)
					{
						currentLevel = subMenu;
						continue;
					}
					// The name is already a submenu code somewhere in the menu, so the panel is
					// not added and not counted.
					if (_allSubMenuCodes.Contains(module.Name))
					{
						return;
					}
					currentLevel = this.AddSubMenuToMenu(currentLevel, module.Name);
				}
				// A null level after the loop skips the panel without counting it.
				if (currentLevel == null)
				{
					return;
				}
				AddWebPanelMessage(webPanel);
				currentLevel.AddWebObjectByScan(webPanel);
			}
			// Reached only after an actual add, so both phase totals count placed panels.
			this._currentObjectAdded++;
		}

		private void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		/// <summary>
		/// Each created submenu is logged and counted toward the summary.
		/// </summary>
		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			AddSubMenuMessage(p);
			this._currentSubMenuAdded++;
			return level.AddSubMenuByScan(p);
		}

		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			Stack<Module> ls = new Stack<Module>();
			if (module.IsRoot)
			{
				return ls;
			}
			if (baseModule == module)
			{
				return ls;
			}
			// On a cache hit the same Stack object is returned for every panel in that module;
			// enumerating it with foreach leaves it unchanged.
			if (_moduleCache.ContainsKey(module.Guid))
			{
				return _moduleCache[module.Guid];
			}
			ls.Push(module);
			GetModulePath(module.Module, baseModule, ls);
			_moduleCache.Add(module.Guid, ls);
			return ls;
		}
		/// <summary>
		/// Pushes each ancestor until the root or the base module is reached, so the topmost module
		/// pops first.
		/// </summary>
		private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{
			if (module.IsRoot)
			{
				return;
			}
			if (module == baseModule)
			{
				return;
			}
			stack.Push(module);
			GetModulePath(module.Module, baseModule, stack);
		}
		private bool InsideModule(Module module, Module baseModule)
		{
			// The search walks up the parent chain; it succeeds on a Guid match with the base
			// module or on a module already in _moduleCache, and fails at the root.
			if (module.Guid == baseModule.Guid)
			{
				return true;
			}
			if (_moduleCache.ContainsKey(module.Guid))
			{
				return true;
			}
			if (module.IsRoot)
			{
				return false;
			}
			return InsideModule(module.Module, baseModule);
		}
		#endregion Private methods

		#region Variables
		/// <summary>
		/// Maps a module Guid to its submenu path stack; Exec replaces it at the start of each run.
		/// </summary>
		private Dictionary<Guid, Stack<Module>> _moduleCache = new Dictionary<Guid, Stack<Module>>();
		#endregion Variables
	}
}
