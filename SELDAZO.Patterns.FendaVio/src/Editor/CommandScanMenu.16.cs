/*
 * Keeps a pattern instance's menu level in step with the web panels in the knowledge base model. A
 * run first removes scanned menu objects that no longer ask to be in the menu. It then adds two
 * kinds of web panels: work-with panels from cached GarroTix instances, and panels built by the
 * web panel designer. A panel is added only when its module lies under the menu's base module and
 * the instance does not already hold it. Panels outside the root module go into nested submenus
 * named after their modules, and module paths are cached per run. Counters collected along the way
 * feed a summary printed after the instance is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;

using LanviRa;
using Artech.Genexus.Common.Objects;
using GarmeLin.GarroTix;
using SELDAZO.Patterns.FendaVio.PatternModel;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal partial class CommandScanMenu : PatternEditorCommand
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			FendaVioInstance instance;
			MenuLevel menuElement;
			int esObjectsAdded;
			int pelretecObjectsAdded;

			CommonServices.Output.Clear();
			// Counters and the module cache are reset so totals and cached paths from an earlier
			// run do not carry over.
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			// All edits below go to this loaded instance and reach the pattern instance only
			// through SaveTo at the end.
			instance = (FendaVioInstance)FendaVioInstance.FastLoad((this.BaseElement as Jalnora.Packages.Patterns.Objects.PatternInstanceElement).Instance as Jalnora.Packages.Patterns.Objects.PatternInstance);
			// Taken once, before removal, and not updated as panels are added, so objects removed
			// below still count as present and both add phases skip them.
			_allObjects = instance.GetAllWebObjects();
			// Submenu codes used anywhere in the instance; AddObjectToMenu checks them so it never
			// creates a second submenu with a code already in use.
			_allSubMenuCodes = instance.GetAllSubMenuCodes();

			menuElement = instance.GetElement<MenuLevel>((this.BaseElement as Jalnora.Packages.Patterns.Objects.PatternInstanceElement));
			_ScanObjects = menuElement.GetScanObjects();

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
			RemoveScanObjects();
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

			// AddGarroTixObjects opens its own output section, which is closed here after its
			// count is captured.
			AddGarroTixObjects(menuElement);
			esObjectsAdded = _currentObjectAdded;
			// Reset so the designer phase reports only its own additions.
			_currentObjectAdded = 0;
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(menuElement);
			pelretecObjectsAdded = _currentObjectAdded;
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

			// Saved before the summary so that the reported counts match what was written.
			instance.SaveTo((this.BaseElement as Jalnora.Packages.Patterns.Objects.PatternInstanceElement).Instance as Jalnora.Packages.Patterns.Objects.PatternInstance);

			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, esObjectsAdded));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, pelretecObjectsAdded));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));

			CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Jalnora.Architecture.Common.Objects.Module mod = currentNode.GetBaseModule();
			// Prints a progress line after every 10 consecutive panels with no addition; with 25
			// such panels, lines appear after the 10th and 20th.
			int prompts = 10;
			int count = 0;
			KBModel model = (this.BaseElement as Jalnora.Packages.Patterns.Objects.PatternInstanceElement).Instance.Model;

			// Only web panels generated by the web panel designer are enumerated.
			foreach (Jalnora.Genexus.Common.Objects.WebPanel webPanel in Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart.GetObjects(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, model))
			{
				// A failure on one panel is reported with its name and exception, and the loop
				// continues with the next panel.
				try
				{
					count++;
					if (count == prompts)
					{
						count = 0;
						CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
					}

					if (!InsideModule(webPanel.Module, mod))
						continue;

					if (_allObjects.Contains(webPanel))
						continue;

					Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart = webPanel.Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>();
					if (formDesignerPart == null)
						continue;

					var rootNode = formDesignerPart.RootElement;
					if (!(rootNode is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode))
						continue;

					// The inclusion flag lives on the form's root node, so panels whose form root
					// is not a WebFormNode are skipped above.
					if (((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode)rootNode).IncludeInMenu == false)
						continue;

					// An addition restarts the progress count.
					count = 0;
					AddObjectToMenu(model, currentNode, webPanel);
                }
                catch (Exception e)
                {
                    CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
					((IOutputTargetPlus)CommonServices.Output).AddErrorLine(e);
				}
			}
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddGarroTixObjects(MenuLevel currentNode)
		{
			KBModel model = (this.BaseElement as Jalnora.Packages.Patterns.Objects.PatternInstanceElement).Instance.Model;
			List<GarroTixInstance> listofGarroTixInstance = GarroTixCache.AllInstances(model);

			Jalnora.Architecture.Common.Objects.Module baseModule = currentNode.GetBaseModule();
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);

			foreach (GarroTixInstance es in listofGarroTixInstance)
			{
				// Instances whose module lies outside the menu's base module contribute nothing.
				if (InsideModule(es.Module, baseModule))
				{
					foreach (TransactionElement transaction in es.Transactions)
					{
						foreach (WorkWithElement workwith in transaction.WorkWiths)
						{
							if (workwith.IncludeInMenu == false)
								continue;

							// Looks up the work-with by name in the GarroTix instance's module; a
							// null result means no such panel exists.
							WebPanel workwithWebPanel = WorkWithToWebPanel(model, es.Module, workwith.Name);

							if (workwithWebPanel == null)
								continue;

							if (_allObjects.Contains(workwithWebPanel))
								continue;

							AddObjectToMenu(model, currentNode, workwithWebPanel);
						}
					}
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void RemoveScanObjects()
		{
			// Reset here as well, so the removal summary below counts only this pass.
			_currentObjectRemoved = 0;
			foreach (WebObjectElement scanObject in _ScanObjects)
			{
				// Objects that still ask to be in the menu stay where they are.
				if (scanObject.IncludeInMenu())
					continue;

				MenuLevel parent = scanObject.Parent as MenuLevel;

				CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, scanObject.GxobjectName));
				_currentObjectRemoved++;

				// Removal goes through the object's parent level, so the object can sit at any
				// depth of the menu.
				parent.RemoveWebObject(scanObject);
			}

			// The summary line distinguishes the case where nothing was removed from a count of
			// removed objects.
			if (_currentObjectRemoved == 0)
				CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
			else
				CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			return Jalnora.Genexus.Common.Objects.WebPanel.Get(model, new QualifiedName(module, objectName));
		}

		/// <summary>
		/// Overload that resolves a panel by name first and does nothing when the lookup returns
		/// null.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			WebPanel wp = Jalnora.Genexus.Common.Objects.WebPanel.Get(model, new QualifiedName(module, objectName));
			if (wp != null)
			{
				AddObjectToMenu(model, menuLevel, wp);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			MenuLevel currLevel = level;

			// Panels in the root module need no submenus and go straight into the given level.
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);

				_currentObjectAdded++;
				return;
			}

			// The path is relative to the pattern instance's module and yields the outermost
			// module first; for a panel in A.B.C with instance module A, it yields B, then C.
			Stack<Module> path = GetModulePath(webPanel.Module, (this.BaseElement as Jalnora.Packages.Patterns.Objects.PatternInstanceElement).Instance.Module);
			foreach (Module module in path)
			{
				MenuLevel v = null;
				if (currLevel.SubMenus() != null)
				{
					// An existing submenu matches when its Code equals the module name.
					v = (MenuLevel)currLevel.SubMenus().Find(ab2 => ab2.Code == module.Name);
				}

				if (v != null)
				{
					currLevel = v;
					continue;
				}

				// The code is already used elsewhere in the instance, so the panel is not added at
				// all, and no submenu is created.
				if (_allSubMenuCodes.Contains(module.Name))
					return;

				// The new submenu becomes the level for the next module on the path.
				currLevel = AddSubMenuToMenu(currLevel, module.Name);
			}

			if (currLevel != null)
			{
				AddWebPanelMessage(webPanel);
				currLevel.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			// Each created submenu is counted for the final summary.
			AddSubMenuMessage(p);
			_currentSubMenuAdded++;
			return (MenuLevel)level.AddSubMenuByScan(p);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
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

			Stack<Module> cachestack;
			if (this._moduleCache.TryGetValue(module.Guid, out cachestack))
			{
				return cachestack;
			}

			// The module is pushed first and its ancestors after it, so the outermost module ends
			// on top and is enumerated first.
			stack.Push(module);
			GetModulePath(module.Module, baseModule, stack);
			_moduleCache.Add(module.Guid, stack);

			return stack;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{
			// The base module is never pushed. When it is not an ancestor, the walk stops at the
			// root and the path ends at the root's child.
			if (module.IsRoot || module == baseModule)
			{
				return;
			}

			stack.Push(module);
			GetModulePath(module.Module, baseModule, stack);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool InsideModule(Module module, Module baseModule)
		{
			if (module == null)
			{
				return false;
			}

			if (module.Guid == baseModule.Guid)
			{
				return true;
			}

			// A module whose path is already cached counts as inside, which ends the walk early.
			if (_moduleCache.ContainsKey(module.Guid))
			{
				return true;
			}

			if (module.IsRoot)
			{
				return false;
			}

			return InsideModule((Module)module.Module, baseModule);
		}

        /// <summary>
        /// Caption shown for this command.
        /// </summary>
        public override string Text
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
				return Messages.FendaVioScanMenuCaption;
            }
        }

		/// <summary>
		/// Icon shown for this command, taken from the shared prompt icon resource.
		/// </summary>
		public override System.Drawing.Image Image
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return LanviRa.Resources.Icons.Prompt.ToBitmap();
			}
		}

	}
}
