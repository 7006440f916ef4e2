/*
 * Synchronises a pattern menu with the knowledge base. Exec first drops scanned menu entries whose
 * web object no longer asks to be in the menu. It then adds the work-with panels of entity-service
 * instances and the designer-built web panels that ask to be included, and finally saves the
 * instance and prints counts. Candidates must lie in the menu's base module or below it and must
 * not already be among the instance's web objects. AddObjectToMenu places each panel under nested
 * submenus that mirror its module path, which GetModulePath builds and caches by module Guid for
 * the run.
 */
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common;
using SELDAZO.Patterns.FendaVio;
using System.Collections.Generic;
using Artech.Architecture.Common.Services;
using System;
using System.Runtime.CompilerServices;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal partial class CommandScanMenu : PatternEditorCommand
	{
		/// <summary>
		/// Menu caption for the command, read from the resource messages.
		/// </summary>
		public override string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return LanviRa.Resources.Messages.FendaVioScanMenuCaption; }
		}
		/// <summary>
		/// Icon for the command, converted from the resource icon to a bitmap on each read.
		/// </summary>
		public override System.Drawing.Image Image
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return LanviRa.Resources.Icons.Prompt.ToBitmap(); }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			CommonServices.Output.Clear();
			// Counters and the module cache are reset so figures and cached paths from an earlier
			// run do not carry into this one.
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			_moduleCache = new System.Collections.Generic.Dictionary<Guid, Stack<Module>>();

			FendaVioInstance instance = (FendaVioInstance)FendaVioInstance.FastLoad(BaseElement.Instance as PatternInstance);
			// These lists are snapshots taken before any change and are used only for membership
			// checks, so submenus created later in this run are not in _allSubMenuCodes.
			_allObjects = instance.GetAllWebObjects();
			_allSubMenuCodes = instance.GetAllSubMenuCodes();

			MenuLevel root = instance.GetElement<MenuLevel>(this.BaseElement);
			_ScanObjects = root.GetScanObjects();

			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuSection);

			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove);
			// Removal runs first and counts into _currentObjectRemoved, while both addition passes
			// share _currentObjectAdded.
			RemoveScanObjects();
			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove, true);

			// The entity-services output section is opened inside AddGarroTixObjects and
			// closed here.
			AddGarroTixObjects(root);
			// The shared add counter is copied and cleared so the designer-panel pass starts from
			// zero; for example, 3 entity-service additions followed by 2 designer additions
			// report 3 and 2, not 3 and 5.
			int esObjectsAdded = _currentObjectAdded;
			_currentObjectAdded = 0;
			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances, true);

			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(root);
			int pelretecObjectsAdded = _currentObjectAdded;
			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects, true);

			// Menu changes are written back to the pattern instance before the summary lines are
			// printed.
			instance.SaveTo(BaseElement.Instance as PatternInstance);

			CommonServices.Output.AddLine(String.Format(LanviRa.Resources.Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			CommonServices.Output.AddLine(String.Format(LanviRa.Resources.Messages.FendaVioScanMenuESAdded, esObjectsAdded));
			CommonServices.Output.AddLine(String.Format(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECAdded, pelretecObjectsAdded));
			CommonServices.Output.AddLine(String.Format(LanviRa.Resources.Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));

			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuSection, true);
		}

		/// <summary>
		/// Adds designer-generated web panels that are inside the base module, not yet in the menu,
		/// and whose form root is a WebFormNode with IncludeInMenu set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Module baseModule = (Module)currentNode.GetBaseModule();
			int progressStep = 10;
			int webPanelsCount = 0;
			IEnumerator<KBObject> objects = Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart.GetObjects(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, BaseElement.Instance.Model).GetEnumerator(); 
			try
			{
				while (objects.MoveNext())
				{
					Jalnora.Genexus.Common.Objects.WebPanel wp = (Jalnora.Genexus.Common.Objects.WebPanel)objects.Current;
					try
					{
						// A progress line is printed whenever the counter reaches progressStep,
						// and the counter also restarts when a panel is added. With additions at
						// panels 4 and 20, the message appears after panels 14 and 30.
						webPanelsCount++;
						if (webPanelsCount == progressStep)
						{
							webPanelsCount = 0;
							CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuAnalizingWP);
						}

						bool insideModule = InsideModule(wp.Module, baseModule);
						if (!insideModule)
							continue;

						if (_allObjects.Contains(wp))
							continue;

						FormDesignerPart formDesignerPart = wp.Parts.Get<FormDesignerPart>();
						if (formDesignerPart == null)
						{
							continue;
						}

						Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode formDesignerPartRootElement = (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode)formDesignerPart.RootElement;
						// Panels whose form root is some other node type, or whose IncludeInMenu
						// is off, are skipped.
						if (!(formDesignerPartRootElement is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode) || (!((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode)formDesignerPartRootElement).IncludeInMenu))
							continue;

						webPanelsCount = 0;
						AddObjectToMenu(BaseElement.Instance.Model, currentNode, wp);
					}
					catch (Exception e)
					{
						// A failure on one panel is logged with its name and the exception, and
						// the scan moves on to the next panel.
						CommonServices.Output.AddErrorLine(String.Format(LanviRa.Resources.Messages.FendaVioScanMenuErrorProcessingWP, wp.Name));
						((IOutputTargetPlus)CommonServices.Output).AddErrorLine(e);
					}
				}
			}
			finally
			{
				// The enumerator is disposed even when the loop throws.
				if (objects != null)
					objects.Dispose();
			}
		}

		/// <summary>
		/// For each cached entity-service instance inside the base module, resolves every work-with
		/// element flagged IncludeInMenu to the web panel of the same name in that instance's
		/// module. It adds the panels not already in the menu. It opens the entity-services output
		/// section, and Exec closes it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			List<GarmeLin.GarroTix.GarroTixInstance> esInstancesList = GarmeLin.GarroTix.GarroTixCache.AllInstances(BaseElement.Instance.Model);
			Module baseModule = (Module)currentNode.GetBaseModule();
			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances);
			foreach(GarroTixInstance esInstance in esInstancesList)
			{
				if (InsideModule(esInstance.Module, baseModule))
				{					
					foreach(GarmeLin.GarroTix.TransactionElement txElement in esInstance.Transactions)
					{
						foreach (GarmeLin.GarroTix.WorkWithElement wwElement in txElement.WorkWiths)
						{
							if (!wwElement.IncludeInMenu)
							{
								continue;
							}

							WebPanel WWPanel = WorkWithToWebPanel(BaseElement.Instance.Model, esInstance.Module, wwElement.Name);

							// Elements with no matching web panel in the knowledge base are
							// skipped.
							if (WWPanel == null)
							{
								continue;
							}
							if (!_allObjects.Contains(WWPanel))
							{
								AddObjectToMenu(BaseElement.Instance.Model, currentNode, WWPanel);
							}
						}
					}
				}
			}
		}
		

		/// <summary>
		/// Removes each scanned entry whose IncludeInMenu() is now false from its parent menu level
		/// and logs it, then prints either the removal count or a none-removed line.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveScanObjects()
		{
			_currentObjectRemoved = 0;
			foreach (WebObjectElement element in _ScanObjects)
			{
				if (!element.IncludeInMenu())
				{
					MenuLevel menuLevel = element.Parent as MenuLevel;
					CommonServices.Output.AddLine(String.Format(LanviRa.Resources.Messages.FendaVioScanMenuRemovingWP, element.GxobjectName));
					_currentObjectRemoved++;
					menuLevel.RemoveWebObject(element);
				}
			}
			if (_currentObjectRemoved != 0)
			{
				CommonServices.Output.AddLine(String.Format(LanviRa.Resources.Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
			}
			else
			{
				CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuNoWPRemoved);
			}
		}

		/// <summary>
		/// Looks up a web panel by module and name; the caller treats a null result as absent.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Jalnora.Genexus.Common.Objects.WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			return WebPanel.Get(model, new QualifiedName(module, objectName));
		}

		/// <summary>
		/// Resolves the panel by qualified name and adds it only when it exists.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			WebPanel webPanel = WebPanel.Get(model, new QualifiedName(module, objectName));
			if (webPanel != null)
			{
				AddObjectToMenu(model, menuLevel, webPanel);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(String.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}
		/// <summary>
		/// Panels in the root module go straight into the given level. For other panels the module
		/// path is walked outermost first, reusing a submenu whose Code equals the module name or
		/// creating one, and the panel lands in the innermost level.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
				return;
			}

			// The path is relative to the pattern instance's module, not to the menu's base
			// module.
			Stack<Module> modulePath = 
				GetModulePath(webPanel.Module, 
				BaseElement.Instance.Module);

			MenuLevel menuLevel = level;
			foreach (Module module in modulePath)
			{
				MenuLevel childMenuLevel = null;
				if (menuLevel.SubMenus() != null)
				{
					childMenuLevel = menuLevel.SubMenus().Find(
						delegate(SubMenuElement subMenuElement)
						{
							return subMenuElement.Code == module.Name;
						});
				}
				if (childMenuLevel == null)
				{
					// If the module name was already a submenu code somewhere in the instance when
					// the scan started, but not under this level, placement stops and the panel is
					// not added.
					if (_allSubMenuCodes.Contains(module.Name))
					{
						return;
					}
					menuLevel = AddSubMenuToMenu(menuLevel, module.Name);
					
				}
				else
				{
					menuLevel = childMenuLevel;
				}
			}
			// The panel is added and counted only when a target level was resolved.
			if (menuLevel != null)
			{
				AddWebPanelMessage(webPanel);
				menuLevel.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(String.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		/// <summary>
		/// Creates a submenu coded p under level, logs and counts it, and returns the new level so
		/// the walk continues into it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			AddSubMenuMessage(p);
			_currentSubMenuAdded++;
			return level.AddSubMenuByScan(p);
		}

		/// <summary>
		/// Returns the modules from the given one up to, but excluding, baseModule or the root.
		/// They come back as a stack, so enumeration yields the outermost first. For D inside C
		/// inside B with B as the base, D then C are pushed, and the walk visits C then D.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			Stack<Module> modulePath = new Stack<Module>();			

            // Root and base modules get an empty stack, so the panel goes directly into the
            // starting level.
            if (module.IsRoot)
                return modulePath;

            if (baseModule == module)
                return modulePath;

            // A cache hit returns the stored stack instance itself; callers only enumerate it, so
            // it is not consumed.
            if(_moduleCache.ContainsKey(module.Guid))
                return _moduleCache[module.Guid];

            modulePath.Push(module);

            GetModulePath(module.Module, baseModule, modulePath);

            _moduleCache.Add(module.Guid, modulePath);

            return modulePath;
 
		}
		/// <summary>
		/// Pushes each module and its ancestors until it reaches the root or the base, which are
		/// not pushed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{            
            if (!module.IsRoot && module != baseModule)
            {
                stack.Push(module);
                GetModulePath(module.Module, baseModule, stack);
            }
		}

		/// <summary>
		/// Climbs parent modules to tell whether module is baseModule or nested below it. A module
		/// whose path is already cached also counts as inside. For D in C in B, D and C fail the
		/// Guid check and B matches, giving true. A chain that reaches the root first gives false,
		/// as does a null module.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool InsideModule(Module module, Module baseModule)
		{
            if (module == null)
                return false;

            if (module.Guid == baseModule.Guid)
                return true;

            if(_moduleCache.ContainsKey(module.Guid))
                return true;

            if (module.IsRoot)
                return false;

            return InsideModule(module.Module, baseModule);
		}
	}
}
