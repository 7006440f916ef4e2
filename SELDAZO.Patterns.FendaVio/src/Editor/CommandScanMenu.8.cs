/*
 * Adds a menu command that rebuilds one menu level from the objects in the model. It first removes
 * scanned web objects that no longer ask to be in the menu. Then it adds web panels for GarroTix
 * work-withs that are flagged for the menu, and designer web panels whose form is flagged the same
 * way. Panels outside the root module are placed under submenus that mirror their module path.
 * Counters and a module-path cache live in fields that Exec resets at the start, so every other
 * method relies on Exec having run first.
 */
#region Imports

using System;
using System.Collections.Generic;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects.Patterns;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Collections;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Helpers;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Designer;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

#endregion	

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal partial class CommandScanMenu : PatternEditorCommand
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			CommonServices.Output.Clear();

			// Counters are fields because the add and remove helpers update them. The summary
			// lines at the end read them back.
			this._currentObjectAdded = 0;
			this._currentObjectRemoved = 0;
			this._currentSubMenuAdded = 0;
			// A fresh cache on each run keeps module paths from an earlier run out of this one.
			// InsideModule and GetModulePath both read it.
			this._moduleCache = new Dictionary<Guid, Stack<Module>>();

			FendaVioInstance generatorIns = (FendaVioInstance)FendaVioInstance.FastLoad(this.BaseElement.Instance as PatternInstance);
			// These two sets hold the objects and submenu codes already in the whole menu. They
			// are taken once, before any change, and are used to skip duplicates.
			this._allObjects = generatorIns.GetAllWebObjects();
			this._allSubMenuCodes = generatorIns.GetAllSubMenuCodes();
			MenuLevel baseNode = generatorIns.GetElement<MenuLevel>((PatternInstanceElement)this.BaseElement);
			this._ScanObjects = baseNode.GetScanObjects();

			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuSection);

			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove);
			this.RemoveScanObjects();
			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove, true);

			this.AddGarroTixObjects(baseNode);
			int currentESAdded = this._currentObjectAdded;
			// The counter is shared, so it is reset here to let the designer pass count only its
			// own additions.
			this._currentObjectAdded = 0;
			// This closes the section that AddGarroTixObjects opens. Moving either call
			// would leave the output sections unbalanced.
			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances, true);

			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects);
			this.AddWebPanelDesignerObjects(baseNode);
			int currentWPAdded = this._currentObjectAdded;
			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects, true);

			// None of the changes made above are kept in the pattern instance until this save.
			generatorIns.SaveTo(this.BaseElement.Instance as PatternInstance);

			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuWPRemoved, this._currentObjectRemoved));
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuESAdded, currentESAdded));
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuPELRETECAdded, currentWPAdded));
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuSubmenuAdded, this._currentSubMenuAdded));

			CommonServices.Output.EndSection(LanviRa.Resources.Messages.FendaVioScanMenuSection, true);
		}

		/// <summary>
		/// Adds designer web panels that are inside the level's module, not yet in the menu, and
		/// whose root form node is a WebFormNode with IncludeInMenu set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Module currentModule = (Module)currentNode.GetBaseModule();
			int messageInterval = 10;
			int analyzedCount = 0;
			foreach (WebPanel kbo in FormDesignerPart.GetObjects(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, ((Jalnora.Architecture.Common.Objects.KBObject)((PatternInstanceElement)this.BaseElement).Instance).Model))
			{
				try
				{
					analyzedCount++;
					// Prints a progress line after every 10 panels in a row that were not added.
					// The counter also restarts when a panel is added.
					if (analyzedCount == messageInterval)
					{
						analyzedCount = 0;
						CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuAnalizingWP);
					}

					if (!InsideModule(kbo.Module, currentModule))
					{
						continue;
					}

					if (this._allObjects.Contains(kbo))
					{
						continue;
					}

					FormDesignerPart formDesignerPart = kbo.Parts.Get<FormDesignerPart>();
					if (formDesignerPart == null)
						continue;

					BaseDesignerRootNode rootElement = formDesignerPart.RootElement;
					if (!(rootElement is WebFormNode))
						continue;
					if (!((WebFormNode)rootElement).IncludeInMenu)
						continue;

					analyzedCount = 0;
					AddObjectToMenu(((Jalnora.Architecture.Common.Objects.KBObject)this.BaseElement.Instance).Model,
					currentNode, kbo);

				}
				catch (Exception e)
				{
					// A failure on one panel is reported with its name, and the loop goes on to
					// the next panel.
					CommonServices.Output.AddErrorLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuErrorProcessingWP, kbo.Name));
					CommonServices.Output.AddErrorLine(e);
				}
			}
		}

		/// <summary>
		/// Opens an output section that Exec closes. Each work-with marked for the menu is resolved
		/// to a web panel with the same name in its instance's module.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			List<GarroTixInstance> allEntityServices = GarroTixCache.AllInstances(((Jalnora.Architecture.Common.Objects.KBObject)this.BaseElement.Instance).Model);
			Module currentModule = (Module)currentNode.GetBaseModule();
			CommonServices.Output.StartSection(LanviRa.Resources.Messages.FendaVioScanMenuEsInstances);
			foreach (GarroTixInstance instance in allEntityServices)
			{
				if (!InsideModule(instance.Module, currentModule))
					continue;

				foreach (TransactionElement transaction in instance.Transactions)
				{
					foreach (WorkWithElement ww in transaction.WorkWiths)
					{
						if (!ww.IncludeInMenu)
							continue;

						WebPanel wp = WorkWithToWebPanel(((Jalnora.Architecture.Common.Objects.KBObject)this.BaseElement.Instance).Model, instance.Module, ww.Name);
						// No web panel with that name in the module means there is nothing to add.
						if (wp == null)
							continue;
						if (this._allObjects.Contains(wp))
							continue;

						AddObjectToMenu(((Jalnora.Architecture.Common.Objects.KBObject)this.BaseElement.Instance).Model,
							currentNode, wp);
					}
				}
			}
		}

		/// <summary>
		/// Scanned entries whose IncludeInMenu() returns true stay in the menu. Every other entry
		/// is removed from its parent level and counted.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveScanObjects()
		{
			this._currentObjectRemoved = 0;
			foreach (WebObjectElement ScanElement in this._ScanObjects)
			{
				if (ScanElement.IncludeInMenu())
					continue;

				MenuLevel parent = ScanElement.Parent as MenuLevel;
				CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuRemovingWP, ScanElement.GxobjectName));
				this._currentObjectRemoved++;
				parent.RemoveWebObject(ScanElement);
			}

			if (this._currentObjectRemoved != 0)
				CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuNWPRemoved, this._currentObjectRemoved.ToString()));
			else
				CommonServices.Output.AddLine(LanviRa.Resources.Messages.FendaVioScanMenuNoWPRemoved);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			return (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
		}

		/// <summary>
		/// Resolves a web panel by module and name, then uses the panel overload. Nothing happens
		/// if the panel is not found.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			WebPanel panel = (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
			if (panel != null)
			{
				this.AddObjectToMenu(model, menuLevel, panel);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		/// <summary>
		/// Root-module panels go straight into the given level. Other panels are placed under
		/// nested submenus that are found or created for each module between the instance's module
		/// and the panel's module.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			if (webPanel.Module.IsRoot)
			{
				this.AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				this._currentObjectAdded++;

				return;
			}

			Stack<Module> moduleStack = this.GetModulePath(webPanel.Module, (Module)this.BaseElement.Instance.Module);

			MenuLevel currentLevel = level;

			MenuLevel sublevel;
			// The stack yields the outermost module first. For a panel in A.B.C with base module
			// A, the loop visits B and then C, so it creates or reuses level→B→C.
			foreach (Module module in moduleStack)
			{
				sublevel = null;
				if (currentLevel.SubMenus() != null)
					sublevel = currentLevel.SubMenus().Find(delegate (SubMenuElement subMenuElement) { return subMenuElement.Code == module.Name; });

				if (sublevel != null)
				{
					currentLevel = sublevel;
					continue;
				}

				// The code exists elsewhere in the menu but not at this level. The panel is
				// dropped instead of making a second submenu with that code.
				if (this._allSubMenuCodes.Contains(module.Name))
					return;

				currentLevel = this.AddSubMenuToMenu(currentLevel, module.Name);
			}

			// Guards against AddSubMenuByScan returning null.
			if (currentLevel == null)
				return;

			AddWebPanelMessage(webPanel);
			currentLevel.AddWebObjectByScan(webPanel);
			this._currentObjectAdded++;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		/// <summary>
		/// Each created submenu is logged and counted for the closing summary.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			this.AddSubMenuMessage(p);
			this._currentSubMenuAdded++;
			return level.AddSubMenuByScan(p);
		}

		/// <summary>
		/// Builds the stack of modules from the given module up to, but not including, the base
		/// module or the root. A panel in the base module itself gets an empty stack and is added
		/// to the level directly.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Stack<Module> GetModulePath(Module module, Module baseModule)
		{
			Stack<Module> stack = new Stack<Module>();
			if (module.IsRoot)
				return stack;

			if (baseModule == module)
				return stack;

			// The cache key is only the module's Guid. A cached stack is therefore reused for any
			// base module, and the same Stack instance is handed out each time.
			if (this._moduleCache.ContainsKey(module.Guid))
				return this._moduleCache[module.Guid];

			stack.Push(module);
			GetModulePath(module.Module, baseModule, stack);
			this._moduleCache.Add(module.Guid, stack);
			return stack;
		}

		/// <summary>
		/// Recursive helper that pushes parents until it reaches the root or the base module.
		/// Pushing inner modules first makes enumeration start at the outermost one.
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
		/// Walks up through parent modules until it finds the base module (true) or the root
		/// (false). A null module counts as outside.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool InsideModule(Module module, Module baseModule)
		{
			if (module == null)
				return false;

			if (module.Guid == baseModule.Guid)
				return true;

			// A module whose path is already in the cache is treated as inside without walking
			// further up.
			if (this._moduleCache.ContainsKey(module.Guid))
				return true;

			if (module.IsRoot)
				return false;

			return InsideModule(module.Module, baseModule);
		}

		/// <summary>
		/// Caption shown for the command.
		/// </summary>
		public override string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return LanviRa.Resources.Messages.FendaVioScanMenuCaption;
			}
		}
		/// <summary>
		/// The command icon, converted from the Prompt icon resource to a bitmap each time it is
		/// read.
		/// </summary>
		public override System.Drawing.Image Image
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return LanviRa.Resources.Icons.Prompt.ToBitmap();
			}
		}
	}
}
