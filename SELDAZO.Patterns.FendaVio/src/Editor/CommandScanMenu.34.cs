/*
 * Scans the knowledge base and brings a menu pattern instance in line with it. It first drops menu
 * web objects whose IncludeInMenu() check fails. It then adds GarroTix work-with panels and
 * designer-built web panels flagged for the menu, saves the instance and reports counts. Both add
 * passes go through AddObjectToMenu, which mirrors a panel's module nesting below the instance
 * module as submenus and creates the missing ones. Counters and the module path cache are reset at
 * the start of each Exec and shared by every helper during that run.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Reflection;

using LanviRa.Utils;
using LanviRa.Resources;

using Artech.Common.Helpers.Structure;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Services;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns.Objects;
using GarmeLin.RaltaVio;

using Jalnora.SELDAZO.Common.UDM.Sections;
using Jalnora.SELDAZO.Common.UDM.Nodes;
using Artech.Architecture.Common.Objects;
using Module = Artech.Architecture.Common.Objects.Module;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Resources;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Location;
using Artech.Architecture.Common.Helpers.Location;
using Artech.Common.Helpers.Errors;
using Artech.Architecture.UI.Framework.Services;
using WpbNode = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using GarmeLin.GarroTix;
using BaseDesignerRootNode = Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	partial class CommandScanMenu : Jalnora.Packages.Patterns.Custom.PatternEditorCommand
	{

		/// <summary>
		/// Counts for the summary lines. Exec resets them, and it reads and resets
		/// _currentObjectAdded after the GarroTix pass so each pass reports its own total.
		/// </summary>
		private int _currentSubMenuAdded = 0;
		private int _currentObjectAdded = 0;
		private int _currentObjectRemoved = 0;
		/// <summary>
		/// Maps a module Guid to its path stack from GetModulePath; InsideModule also treats any
		/// module found here as inside the base module. Exec replaces it on each run.
		/// </summary>
		private Dictionary<Guid, Stack<Module>> _moduleCache = new Dictionary<Guid, Stack<Module>>();

		public override void Exec(CommandData cmdData)
		{
			CommonServices.Output.Clear();
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			_moduleCache = new Dictionary<Guid, Stack<Module>>();

			FendaVioInstance menuInstance = (FendaVioInstance)FendaVioInstance.FastLoad(base.BaseElement.Instance as PatternInstance);
			_allObjects = menuInstance.GetAllWebObjects();
			_allSubMenuCodes = menuInstance.GetAllSubMenuCodes();
			MenuLevel rootLevel = menuInstance.GetElement<MenuLevel>((PatternInstanceElement)base.BaseElement);
			_ScanObjects = rootLevel.GetScanObjects();

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
			// remove not existing object from menu
			RemoveScanObjects();
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

			// AddGarroTixObjects opens the EsInstances section itself and it is closed here, so
			// this call and the EndSection below must stay paired.
			AddGarroTixObjects(rootLevel);
			int entityServicesAdded = _currentObjectAdded;
			_currentObjectAdded = 0;
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(rootLevel);
			int webPanelDesignerAdded = _currentObjectAdded;
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

			menuInstance.SaveTo(base.BaseElement.Instance as PatternInstance);

			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuESAdded, entityServicesAdded));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuPELRETECAdded, webPanelDesignerAdded));
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));

			CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
		}

		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Module baseModule = currentNode.GetBaseModule();
			// Progress throttle: noIncludeCount counts panels since the last message or added
			// panel. For example, nine skipped panels in a row make the tenth print the analyzing
			// line and restart at zero; any added panel also restarts it.
			int maximumMissing = 10;
			int noIncludeCount = 0;

			IEnumerable<KBObject> webPanels = FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, ((FendaVioInstance)this.BaseElement.Instance).Model);

			foreach (WebPanel webPanel in webPanels)
			{
				// A failure on one panel is logged with the panel's name, and the loop moves on to
				// the next.
				try
				{
					noIncludeCount++;

					if (noIncludeCount == maximumMissing)
					{
						noIncludeCount = 0;
						CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
					}

					if (!InsideModule(webPanel.Module, baseModule))
					{
						continue;
					}

					// Panels already on the menu are skipped, so repeated scans don't add
					// duplicate entries.
					if (_allObjects.Contains(webPanel))
					{
						continue;
					}

					FormDesignerPart fd = webPanel.Parts.Get<FormDesignerPart>();

					if (fd != null)
					{
						BaseDesignerRootNode rootElement = (BaseDesignerRootNode)fd.RootElement;

						// Only panels whose designer root is a web form flagged IncludeInMenu are
						// added; other designer roots and panels without the part are skipped.
						if (!(rootElement is WpbNode.WebFormNode))
						{
							continue;
						}

						if (!((WpbNode.WebFormNode)rootElement).IncludeInMenu)
						{
							continue;
						}

						noIncludeCount = 0;
						AddObjectToMenu(((FendaVioInstance)this.BaseElement.Instance).Model, currentNode, webPanel);
					}
				}
				catch (Exception e)
				{
					CommonServices.Output.AddErrorLine(string.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
					((IOutputTargetPlus)CommonServices.Output).AddErrorLine(e);
				}

			}
		}

		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			WebPanel w;
			List<GarroTixInstance> objects = GarroTixCache.AllInstances(((FendaVioInstance)this.BaseElement.Instance).Model);
			Module baseModule = currentNode.GetBaseModule();

			CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);

			foreach (GarroTixInstance entityService in objects)
			{
				if (InsideModule(entityService.Module, baseModule))
				{
					foreach (TransactionElement trn in entityService.Transactions)
					{
						foreach (WorkWithElement ww in trn.WorkWiths)
						{
							if (!ww.IncludeInMenu)
							{
								continue;
							}

							// The work-with panel is looked up by its name inside the GarroTix
							// instance's module; a missing panel is silently skipped.
							w = WorkWithToWebPanel(((FendaVioInstance)this.BaseElement.Instance).Model,
								entityService.Module,
								ww.Name);

							if (w == null)
							{
								continue;
							}

							if (_allObjects.Contains(w))
							{
								continue;
							}
							AddObjectToMenu(((FendaVioInstance)this.BaseElement.Instance).Model, currentNode,w);
						}
					}
				}
			}

		}

		private void RemoveScanObjects()
		{
			_currentObjectRemoved = 0;
			// Each scan object whose IncludeInMenu() returns false is removed from the menu level
			// that holds it and counted; a summary line follows, with its own message when nothing
			// was removed.
			foreach (WebObjectElement webObject in _ScanObjects)
			{
				if (webObject.IncludeInMenu())
				{
					continue;
				}
				MenuLevel parentLevel = webObject.Parent as MenuLevel;
				CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuRemovingWP, webObject.GxobjectName));
				_currentObjectRemoved++;

				parentLevel.RemoveWebObject(webObject);
			}

			if (_currentObjectRemoved == 0)
			{
				CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
			}
			else
			{
				CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
			}

		}

		private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
		{
			return WebPanel.Get(model, new QualifiedName(module, objectName));
		}

		/// <summary>
		/// Overload that resolves a module plus a name to a web panel and returns quietly if none
		/// exists.
		/// </summary>
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
		{
			WebPanel webPanel = WebPanel.Get(model, new QualifiedName(module, objectName));

			if (webPanel == null)
			{
				return;
			}

			this.AddObjectToMenu(model, menuLevel, webPanel);
		}

		private void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		/// <summary>
		/// Places a panel at the menu level that matches its module. Root-module panels go straight
		/// into level; otherwise each module between the instance module and the panel's module
		/// becomes a nested submenu whose code is the module name.
		/// </summary>
		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			if (webPanel.Module.IsRoot)
			{
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
				return;
			}

			// Stack enumeration yields the outermost module first. For example, instance module A
			// and panel module A.B.C give B, then C, so submenu B is found or made under level and
			// C under B.
			Stack<Module> stack = GetModulePath(webPanel.Module, BaseElement.Instance.Module);

			MenuLevel accLevel = level;
			foreach (Module module in stack)
			{
				MenuLevel lvl = null;

				if (accLevel.SubMenus() != null)
				{
					lvl = accLevel.SubMenus().Find(delegate (SubMenuElement subMenuElement)
					{
						return subMenuElement.Code == module.Name;
					});
				}

				if (lvl != null)
				{
					accLevel = lvl;
				}
				else
				{
					// A code that is used elsewhere in the menu but not under this level stops the
					// add, so no second submenu with that code is made and the panel is not
					// placed.
					if (_allSubMenuCodes.Contains(module.Name))
					{
						return;
					}
					accLevel = AddSubMenuToMenu(accLevel, module.Name);
				}
			}

			// accLevel can only be null here through AddSubMenuByScan or a null level argument; in
			// that case the panel is not added.
			if (accLevel == null)
			{
				return;
			}

			AddWebPanelMessage(webPanel);
			accLevel.AddWebObjectByScan(webPanel);
			_currentObjectAdded++;
		}

		private void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(string.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			AddSubMenuMessage(p);
			_currentSubMenuAdded++;
			return level.AddSubMenuByScan(p);
		}

		/// <summary>
		/// Builds the stack of modules from module up to, but excluding, baseModule or the root,
		/// with the innermost pushed first; an empty stack means the panel belongs directly at the
		/// starting level. Results are cached per module Guid, and the cached stack instance is
		/// handed to later callers as-is, so it must not be modified.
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

			this.GetModulePath(module.Module, baseModule, stack);
			_moduleCache.Add(module.Guid, stack);
			return stack;
		}

		/// <summary>
		/// Recursive step that pushes each ancestor until it reaches the root or baseModule,
		/// neither of which is pushed.
		/// </summary>
		private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
		{
			if (!module.IsRoot && module != baseModule)
			{
				stack.Push(module);
				this.GetModulePath(module.Module, baseModule, stack);
			}
			return;

		}
		/// <summary>
		/// Walks from module up through its parents. It returns true on reaching baseModule or a
		/// module already in the path cache, and false on reaching the root first. The Guid test
		/// comes before the root test, so a root baseModule accepts every module.
		/// </summary>
		private bool InsideModule(Module module, Module baseModule)
		{
			while (true)
			{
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

				// Try with module parent
				module = module.Module;
			}
		}

		/// <summary>
		/// Caption shown for the command; Image supplies its icon as a bitmap.
		/// </summary>
		public override string Text
		{
			get { return Messages.FendaVioScanMenuCaption; }
		}

		public override System.Drawing.Image Image
		{
			get { return Icons.Prompt.ToBitmap(); }
		}
	}
}
