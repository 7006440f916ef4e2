/*
 * Scans the knowledge base for web panels that belong in a FendaVio menu level and brings that
 * level up to date. Exec loads the pattern instance and takes a snapshot of its web objects and
 * sub menu codes. It then removes scanned entries that no longer want to be in the menu, adds
 * work-with panels from GarroTix instances, adds designer-built web panels, and saves the
 * instance. Each added panel goes into the sub menu path that mirrors its module below the level's
 * base module. Counters and the module path cache are fields that Exec resets, so the helpers
 * depend on Exec having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Locations;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Types;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;

using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using GarmeLin.RaltaVio;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Architecture.Common.Helpers;
using LanviRa.Resources;


namespace SELDAZO.Patterns.FendaVio.Editor
{
	partial class CommandScanMenu : PatternEditorCommand
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			IOutputTarget output = CommonServices.Output;
			output.Clear();

			// The counters are fields because the helpers increment them, and Exec reads them back
			// for the summary lines.
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			// A new cache on each run, so module paths from an earlier scan are never reused.
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			FendaVioInstance i;
			MenuLevel root;
			i = FendaVioInstance.FastLoad(((PatternInstanceElement)this.BaseElement).Instance as PatternInstance);

			//1. Retrieve all objects in the menu
			_allObjects = i.GetAllWebObjects();
			// Snapshots taken before any change, so objects or sub menu codes added during this
			// scan are not in them.
			_allSubMenuCodes = i.GetAllSubMenuCodes();

			root = i.GetElement<MenuLevel>((PatternInstanceElement)this.BaseElement);
			// The scan objects come from the level the command was run on, not from the whole
			// menu.
			_ScanObjects = root.GetScanObjects();

			output.StartSection(Messages.FendaVioScanMenuSection);

			//2. remove the scanned objects that are no longer included in the menu
			output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

			//3. Add by pattern instances
			AddGarroTixObjects(root);
			// AddGarroTixObjects and AddWebPanelDesignerObjects both increment
			// _currentObjectAdded, so it is saved and zeroed here to report each source
			// separately.
			int entityServicesAdded = _currentObjectAdded;
			_currentObjectAdded = 0;
			// Closes the section that AddGarroTixObjects opened, so the two must stay paired.
			output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

			//4. add by Web Panel Designer
			output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(root);
			int webPanelsAdded = _currentObjectAdded;
			output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

			//5. record in the instance
			i.SaveTo(((PatternInstanceElement)this.BaseElement).Instance as PatternInstance);

			output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, entityServicesAdded));
			output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, webPanelsAdded));
			output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
			output.EndSection(Messages.FendaVioScanMenuSection, true);
		} //Exec

		/// <summary>
		/// Adds each web panel from the designer that sits inside the menu's module, is not already
		/// in the menu and has a WebFormNode root with IncludeInMenu set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			IOutputTarget output = CommonServices.Output;
			Module module = (Module)currentNode.GetBaseModule();

			// Progress is shown once every 10 panels examined in a row without an addition: the
			// counter is bumped for every panel, before filtering.
			int wpCounterLimit = 10;
			int wpCounter = 0;
			IEnumerable<KBObject> objects = Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart.GetObjects(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, ((PatternInstanceElement)this.BaseElement).Instance.Model);
			IEnumerator<KBObject> enobjects = objects.GetEnumerator();
			// The enumerator is disposed in finally, as foreach would do.
			try
			{
				while (enobjects.MoveNext())
				{
					WebPanel webPanel = (WebPanel)enobjects.Current;
					// A failure on one panel is logged and the loop moves on to the next panel.
					try
					{
						wpCounter++;

						if (wpCounter == wpCounterLimit)
						{
							wpCounter = 0;
							output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
						}

						if (!InsideModule(webPanel.Module, module))
							continue;

						if (_allObjects.Contains(webPanel))
							continue;

						Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode rootNode;
						FormDesignerPart formPart = webPanel.Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>();
						// Panels without a FormDesignerPart are skipped.
						if (formPart != null)
						{
							rootNode = (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode)formPart.RootElement;
							if (!(rootNode is WebFormNode))
								continue;

							if (!((WebFormNode)rootNode).IncludeInMenu)
								continue;

							// An addition restarts the progress count.
							wpCounter = 0;
							AddObjectToMenu(((PatternInstanceElement)this.BaseElement).Instance.Model, currentNode, webPanel);
						}
					}
					catch (Exception ex)
					{
						output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
						((IOutputTargetPlus)output).AddErrorLine(ex);
					}
				}
			}
			finally
			{
				if (enobjects != null)
					enobjects.Dispose();
			}			
		}

		/// <summary>
		/// For every GarroTix instance inside the menu module, adds the web panel of each work-with
		/// flagged IncludeInMenu, looked up by name in the instance's module.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			List<GarroTixInstance> instances = GarroTixCache.AllInstances(((PatternInstanceElement)this.BaseElement).Instance.Model);
			Module module = (Module)currentNode.GetBaseModule();

			IOutputTarget output = CommonServices.Output;
			output.StartSection(Messages.FendaVioScanMenuEsInstances);
			foreach (GarroTixInstance instance in instances)
			{
				//only instances inside the menu module
				if (!InsideModule(instance.Module, module))
					continue;

				foreach (TransactionElement item in instance.Transactions)
				{
					foreach (WorkWithElement item0 in item.WorkWiths)
					{
						//check if it is to be included in menu
						if (!item0.IncludeInMenu)
							continue;

						//now look for the WebPanel
						WebPanel webPanel = WorkWithToWebPanel(((PatternInstanceElement)this.BaseElement).Instance.Model, instance.Module, item0.Name);

						// A work-with whose web panel is not found is skipped quietly.
						if (webPanel == null)
							continue;

						if (_allObjects.Contains(webPanel))
							continue;

						AddObjectToMenu(((PatternInstanceElement)this.BaseElement).Instance.Model, currentNode, webPanel);
					}
				}
			}
		}

		//removes the scanned objects that are no longer included in the menu
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveScanObjects()
		{		
			// Removes every scanned entry whose IncludeInMenu() is false from its parent level,
			// counting removals in _currentObjectRemoved.
			IOutputTarget output = CommonServices.Output;
			_currentObjectRemoved = 0;

			foreach (WebObjectElement webObj in _ScanObjects)
			{
				if (webObj.IncludeInMenu())
					continue;

				MenuLevel parentLevel = webObj.Parent as MenuLevel;
				output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, webObj.GxobjectName));
				_currentObjectRemoved++;
				parentLevel.RemoveWebObject(webObj);
			}

			// With nothing removed, only the "none removed" line is written.
			if (_currentObjectRemoved == 0)
			{
				output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
				return;
			}

			output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
		}

		/// <summary>
		/// Resolves a web panel by module and name; returns whatever WebPanel.Get gives, including
		/// null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			QualifiedName webPanelQName = new QualifiedName(module, objectName);
			WebPanel webPanel = WebPanel.Get(model, webPanelQName);
			return webPanel;
		}

		/// <summary>
		/// Name-based overload: returns without change if no such web panel exists.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			WebPanel webPanel;

			webPanel = WebPanel.Get(model, new QualifiedName(module, objectName));

			if (webPanel == null)
				return;

			AddObjectToMenu(model, menuLevel, webPanel);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		/// <summary>
		/// Places a web panel at the level, or at the sub menu that matches its module path, and
		/// counts it in _currentObjectAdded.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			//objects in the root module go straight to the given level
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
				return;
			}

			//Get the sub menu path of the webobject
			Stack<Module> stack = GetModulePath(webPanel.Module, (Module)level.GetBaseModule());
			// The stack yields the outermost module first. For base B and a panel in B/X/Y, the
			// walk goes to sub menu X and then Y, creating each if it is missing.
			MenuLevel current = level;

			foreach (Module module in stack)
			{
				MenuLevel t = null;
				if (current.SubMenus() != null)
					t = current.SubMenus().Find(delegate(SubMenuElement subMenuElement) { return (string)subMenuElement.Code == module.Name; });

				// An existing sub menu with the module's name is reused. A code that exists
				// elsewhere in the menu stops the whole addition, so the panel is not added.
				if (t != null)
				{
					current = t;
					continue;
				}

				//a sub menu with this code already exists elsewhere in the menu
				if (_allSubMenuCodes.Contains(module.Name))
					return;

				current = AddSubMenuToMenu(current, module.Name);
			}
			
			// Nothing is added if AddSubMenuByScan returned null.
			if (current == null)
				return;

			AddWebPanelMessage(webPanel);
			current.AddWebObjectByScan(webPanel);
			_currentObjectAdded++;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		/// <summary>
		/// Creates a sub menu whose code is the module name, reports it and counts it in
		/// _currentSubMenuAdded.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			AddSubMenuMessage(p);
			_currentSubMenuAdded++;
			return level.AddSubMenuByScan(p);
		}

		/// <summary>
		/// Builds the chain of modules from the given one up to, but not including, the base module
		/// or root, with the innermost at the bottom of the stack.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			Stack<Module> stack = new Stack<Module>();

			if (module.IsRoot)
				return stack;

			// A module equal to the base module has an empty path, so its panels go straight into
			// the level.
			if (baseModule == module)
				return stack;

			// The cached stack is handed out again; foreach over a Stack does not pop, so reusing
			// it is harmless.
			if (_moduleCache.ContainsKey(module.Guid))
				return _moduleCache[module.Guid];


			stack.Push(module);

			GetModulePath(module.Module, baseModule, stack);

			_moduleCache.Add(module.Guid, stack);
			
			return stack;
		}

		/// <summary>
		/// Recursive step: pushes each ancestor until the root or the base module is reached.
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
		/// Walks up the parent chain looking for the base module by Guid. Any module already in
		/// _moduleCache counts as inside, because a path was built for it during this scan.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool InsideModule(Module module, Module baseModule)
		{
			//1. Compare with the base module
			if (module.Guid == baseModule.Guid)
				return true;

			//2. Modules already in the cache are accepted
			if (_moduleCache.ContainsKey(module.Guid))
				return true;

			//3. The root was reached without finding the base module
			if (module.IsRoot)
				return false;

			//4. Check the parent module
			return InsideModule(module.Module, baseModule);
		}

		/// <summary>
		/// Caption of the command, taken from the resource messages.
		/// </summary>
		public override string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return LanviRa.Resources.Messages.FendaVioScanMenuCaption; }
		}
		/// <summary>
		/// The icon bitmap is created from the Prompt icon on every read.
		/// </summary>
		public override Image Image
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return LanviRa.Resources.Icons.Prompt.ToBitmap(); }
		}
	}
}
