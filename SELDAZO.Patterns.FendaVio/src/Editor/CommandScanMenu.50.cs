/*
 * Scans a pattern instance's knowledge base model and updates one menu level. It first removes
 * scan-added entries that no longer ask to be in the menu. It then adds web panels found through
 * work-with elements and through form-designer panels. Exec runs these steps in a fixed order
 * (reset, load, remove, add, save, report) because the helpers share the counters, the module
 * cache and the lists read at load time. Each added panel goes under submenus that mirror its
 * module path below the instance module, and these submenus are created on demand.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	using Artech.Common.Framework.Commands;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Services;
	using Artech.Packages.Patterns.Custom;
	using Artech.Packages.Patterns.Objects;
	using Artech.Genexus.Common.Objects;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	using Jalnora.SELDAZO.ObjectDesigner;
	using GarmeLin.GarroTix;
	using LanviRa.Resources;

	internal partial class CommandScanMenu : PatternEditorCommand
	{
		public override string Text
		{ get { return Messages.FendaVioScanMenuCaption; } }

		public override Image Image
		{ 
			get 
			{
				return Icons.Prompt.ToBitmap();
			}
		}
		
		public override void Exec( CommandData cmdData)
		{ 
			CommonServices.Output.Clear();
			// Counters and the module-path cache belong to one run, so resetting them here keeps
			// totals and cached paths from carrying over between executions.
			this._currentObjectAdded = 0;
			this._currentObjectRemoved = 0;
			this._currentSubMenuAdded = 0;
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			FendaVioInstance inst = (FendaVioInstance)FendaVioInstance.FastLoad(this.BaseElement.Instance as PatternInstance);
			// These lists are read once, before any change, so the add passes use them to skip
			// panels already in the menu and to refuse submenu codes that exist somewhere else in
			// the instance.
			_allObjects=inst.GetAllWebObjects();
			this._allSubMenuCodes=inst.GetAllSubMenuCodes();
			MenuLevel dataLevel=inst.GetElement<MenuLevel>(this.BaseElement);
			_ScanObjects=dataLevel.GetScanObjects();
			
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();	
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove,true);

			// AddGarroTixObjects opens the work-with section itself, and the EndSection two lines
			// below closes it, so the two calls must stay paired.
			AddGarroTixObjects(dataLevel);
			// The shared add counter is saved and then zeroed so that the designer pass reports
			// only its own additions.
			int esObjectsCreated=this._currentObjectAdded;
			this._currentObjectAdded=0;
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances,true);

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
			this.AddWebPanelDesignerObjects(dataLevel);
			int pelretecObjectsCreated=this._currentObjectAdded;
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects,true);

			// Removals and additions reach the pattern instance only through this save, which runs
			// after both add passes.
			inst.SaveTo(this.BaseElement.Instance as PatternInstance);

			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, this._currentObjectRemoved));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, esObjectsCreated));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, pelretecObjectsCreated));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, this._currentSubMenuAdded));
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection,true);
		}		
		
		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			var baseModule = (Module)currentNode.GetBaseModule();
			// A progress line is printed after every 10 consecutive panels examined without an
			// addition, because the count restarts whenever a panel is added.
			int progressStep=10;
			int pelretecObject=0;
			foreach (WebPanel webPanel in FormDesignerPart.GetObjects(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, this.BaseElement.Instance.Model))
			{
				try
				{
					++pelretecObject;
					if (pelretecObject == progressStep)
					{
						pelretecObject = 0;
						CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
					}
					// A panel is skipped if it sits outside the level's base module, is already a
					// menu object, has no form-designer part, or its root web form is not marked
					// for the menu.
					if (this.InsideModule(webPanel.Module, baseModule) == false)
						continue;
					if (this._allObjects.Contains(webPanel))
						continue;
					FormDesignerPart formPart = webPanel.Parts.Get<FormDesignerPart>();
					if (formPart == null)
						continue;
					WebFormNode webForm = formPart.RootElement as WebFormNode;
					if (webForm == null || webForm.IncludeInMenu == false)
						continue;
					pelretecObject = 0;
					this.AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, webPanel);
				}
				catch (Exception ex)
				{
					// A failure on one panel is reported with its name, and the loop continues
					// with the next panel.
					CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
					((IOutputTargetPlus)CommonServices.Output).AddErrorLine(ex);
				}
			}
		}
		
		/// <summary>
		/// Method <c>AddGarroTixObjects</c> add methods to menu
		/// </summary>
		/// <param name="currentNode">Current MenuLevel element.</param>
		private void AddGarroTixObjects(MenuLevel currentNode)
		{	
			WebPanel webPanel;
			List<GarroTixInstance> lstES = GarroTixCache.AllInstances(this.BaseElement.Instance.Model);
			Module  baseModule = (Module)currentNode.GetBaseModule();
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);
			foreach (GarroTixInstance es in lstES)
			{
				// Instances outside the level's base module are ignored along with all of their
				// transactions.
				if (InsideModule(es.Module, baseModule) == false)
					continue;
				foreach (TransactionElement trn in es.Transactions)
				{
					foreach (WorkWithElement workWith in trn.WorkWiths)
					{
						if (workWith.IncludeInMenu==true)
						{
							 // The panel is looked up by the work-with's name in the instance's
							 // module, and a missing panel is skipped silently.
							 webPanel = this.WorkWithToWebPanel(this.BaseElement.Instance.Model, es.Module, workWith.Name) as WebPanel;
							if (webPanel == null || this._allObjects.Contains(webPanel))
								continue;
							this.AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, webPanel);	
						}
					}
				}
			}
		}
		
		private void RemoveScanObjects()
		{
			this._currentObjectRemoved=0;
			foreach (WebObjectElement webObject in _ScanObjects)
			{
				// Only entries whose IncludeInMenu() is false are removed, each from its own
				// parent level.
				if (webObject.IncludeInMenu())
					continue;
				MenuLevel mLevel=webObject.Parent as MenuLevel;
				CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, webObject.GxobjectName));
				this._currentObjectRemoved++;
				mLevel.RemoveWebObject(webObject);
			}
			// A summary line is printed in both cases: one message when nothing was removed, and
			// the count otherwise.
			if(this._currentObjectRemoved==0)
				CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
			else
				CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, this._currentObjectRemoved.ToString()));

		}

		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			return WebPanel.Get(model, new QualifiedName(module, objectName));
		}
		
		/// <summary>
		/// This method add a webPanel to the menu.
		/// </summary>
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel,  Module module, string objectName)
		{
			WebPanel webPanel;
			webPanel= WebPanel.Get(model, new QualifiedName(module, objectName));
			if (webPanel != null)
				this.AddObjectToMenu(model, menuLevel, webPanel);
			return;
					
		}

		private void AddWebPanelMessage(WebPanel webPanel)
        {
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));

		}
		
		/// <summary>
		/// This method add a webpanel to a menu level creating correspondent submenus.
		/// </summary>
		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			MenuLevel currentLevel = level;
			// Panels in the root module are added directly to the given level without any
			// submenus.
			if (!webPanel.Module.IsRoot)
			{
				// The path runs from the outermost module to the innermost one. For base B and a
				// panel in B/X/Y, this loop visits X and then Y.
				foreach (Module module in this.GetModulePath(webPanel.Module, this.BaseElement.Instance.Module))
				{
					MenuLevel subLevel = null;
					if (currentLevel.SubMenus() != null)
						subLevel = currentLevel.SubMenus().Find(subMenuElement => { return (subMenuElement.Code == module.Name); });
					if (subLevel != null)
					{
						currentLevel = subLevel;
						continue;
					}
					// If a submenu with this code exists elsewhere in the instance but not at this
					// level, the panel is not added at all.
					if (this._allSubMenuCodes.Contains(module.Name))
						return;
					currentLevel = this.AddSubMenuToMenu(currentLevel, module.Name);
				}
				// This guards against AddSubMenuByScan returning null, in which case nothing is
				// added or counted.
				if (currentLevel != null)
				{
					AddWebPanelMessage(webPanel);
					currentLevel.AddWebObjectByScan(webPanel);
					this._currentObjectAdded++;
				}
			}
			else
			{
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				this._currentObjectAdded++;
			}
			return;	
		}		
		
		private void AddSubMenuMessage(string subMenu)
        {

			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}
		
		
		/// <summary>
		/// This method add a subMenu into a MenuLevel and returns the subMenuLevel where the object was added.
		/// </summary>
		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			this.AddSubMenuMessage(p);
			this._currentSubMenuAdded++;
			// The new submenu is returned so that the caller descends into it for the rest of the
			// module path.
			return (level.AddSubMenuByScan(p));
				
		}
		
		/// <summary>
		/// this method build a stack whith the modules needed for a given module.
		/// </summary>
		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			// The result is empty for the root module or the base module itself. Otherwise the
			// module is pushed first and its ancestors after it, so enumeration yields the
			// outermost module first: Y then X are pushed, and X, Y come out. The same stack
			// object is cached per module Guid and returned again, which is safe because foreach
			// does not pop it.
			Stack<Module> stack = new Stack<Module>();
			if (module.IsRoot)
				return stack;
			else
			{
				if (baseModule == module)
					return stack;
				else
				{
					if (_moduleCache.ContainsKey(module.Guid))
						return _moduleCache[module.Guid];
					stack.Push(module);
					this.GetModulePath(module.Module, baseModule, stack);
					_moduleCache.Add (module.Guid, stack);
					return stack;
				}
					
			}
		}

		private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{
			// Recursion stops at the root or at the base module, so neither is pushed.
			if (module.IsRoot == false && module != baseModule)
			{
				stack.Push(module);
				this.GetModulePath(module.Module, baseModule, stack);
				return;
			}
			else
				return;
		}
		/// <summary>
		/// This method returns true if a module is inside a base module. 
		/// </summary>

		private bool InsideModule(Module module, Module baseModule)
		{
			// Modules are matched by Guid. A module whose path is already cached counts as inside.
			// Otherwise the check climbs parents until it reaches the base module (true) or the
			// root (false).
			if(module.Guid==baseModule.Guid)
				return true;
			// this can take some time to run... with the cache speed is better
			if (_moduleCache.ContainsKey(module.Guid))
				return true;
			// check for root
			if (module.IsRoot)
				return false;
			return this.InsideModule(module.Module, baseModule);
		}
	}
}
