/*
 * Rebuilds the scanned entries of one menu level in a FendaVio pattern instance. Exec first drops
 * scanned web objects that are no longer marked for the menu. It then adds web panels from
 * GarroTix work-with elements and from web panel designer objects, saves the instance and prints a
 * count summary. Both add passes feed AddObjectToMenu, which accepts a panel only if its module
 * lies under the level's base module and the panel is not already in the instance. For a non-root
 * module it walks or creates one submenu per module on the path, using a per-run cache of module
 * paths that InsideModule also reads.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.UI;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Events;
using Artech.Architecture.UI.Framework.Services;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Widgets;
using LanviRa.Utils;

using Artech.Packages.Patterns.Custom;
using LanviRa.Resources;
using Artech.Packages.Patterns;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal partial class CommandScanMenu : PatternEditorCommand
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			CommonServices.Output.Clear();
			// Counters and the module cache are per-run state shared by every helper, so they are
			// reset before any pass; InsideModule treats any cached module as inside, so entries
			// kept from an earlier run would change its answers.
			_currentObjectAdded = 0;
			_currentObjectRemoved = 0;
			_currentSubMenuAdded = 0;
			_moduleCache = new Dictionary<Guid, Stack<Module>>();
			FendaVioInstance instance = FendaVioInstance.FastLoad(BaseElement.Instance as Jalnora.Packages.Patterns.Objects.PatternInstance);
			// Snapshot taken once; both add passes check it to skip panels the instance already
			// holds.
			_allObjects = instance.GetAllWebObjects();
			_allSubMenuCodes = instance.GetAllSubMenuCodes();
			MenuLevel menuLevel = instance.GetElement<MenuLevel>(BaseElement);
			// scan objects
			_ScanObjects = menuLevel.GetScanObjects();
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuSection);
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
			// Removal runs before the add passes, so the removal count covers only entries that
			// existed before this scan.
			RemoveScanObjects();
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);
			// AddGarroTixObjects opens the ES instances section itself, and the EndSection after
			// it closes that section, so the two calls must stay paired.
			AddGarroTixObjects(menuLevel);
			// The GarroTix pass count is set aside and the counter cleared, so the designer pass
			// reports only its own additions.
			int oldObjectAddedCount = _currentObjectAdded;
			_currentObjectAdded = 0;
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuEsInstances, true);
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
			AddWebPanelDesignerObjects(menuLevel);
			int objectAddedCount = _currentObjectAdded;
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);
			// Nothing is written back until both passes finish; an exception before this line
			// leaves the stored instance unchanged.
			instance.SaveTo(BaseElement.Instance as Jalnora.Packages.Patterns.Objects.PatternInstance);
			CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
			CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuESAdded, oldObjectAddedCount));
			CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuPELRETECAdded, objectAddedCount));
			CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));
			CommonServices.Output.EndSection(Messages.FendaVioScanMenuSection, true);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddWebPanelDesignerObjects(MenuLevel currentNode)
		{
			Module baseModule = currentNode.GetBaseModule();
			// Drives a progress line: after 10 panels are examined in a row without an add or
			// another progress line, one message is printed and the count restarts.
			int maxScanObjectsRetrieved = 10;
			int recordsCount = 0;
			IEnumerator<KBObject> iterator = FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, BaseElement.Instance.Model).GetEnumerator();
			try
			{ 
				while (iterator.MoveNext())
				{ 
					WebPanel webPanel = (WebPanel)iterator.Current;
					try
					{ 
						recordsCount++;
						// Example: nine panels skipped leave the count at 9; the tenth makes it
						// 10, prints the message and resets it to 0.
						if (recordsCount == maxScanObjectsRetrieved)
						{ 
							recordsCount = 0;
							CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
						}
						// The base module comes from the menu level, so panels outside that module
						// subtree are ignored.
						if (InsideModule(webPanel.Module, baseModule))
						{ 
							// maybe its duplicated by the ES scan
							if (_allObjects.Contains(webPanel))
							{ 
								// Panels already in the instance, including those just added by
								// the GarroTix pass, are skipped.
								continue;
							}
							FormDesignerPart part = webPanel.Parts.Get<FormDesignerPart>();
							if (part != null)
							{ 
								// Only designer roots that are web forms carry the IncludeInMenu
								// flag checked here; other root kinds are passed over.
								BaseDesignerRootNode node = (BaseDesignerRootNode)part.RootElement;
								if (node is WebFormNode)
								{ 
									if (((WebFormNode)node).IncludeInMenu)
									{ 
										// An add also restarts the progress count, so progress
										// lines appear only during long runs without additions.
										recordsCount = 0;
										AddObjectToMenu(BaseElement.Instance.Model, currentNode, webPanel);
									}
								}
							}
						}
					}
					catch (Exception e)
					{ 
						// A failure on one panel is logged with its name and details, and the loop
						// goes on to the next panel.
						CommonServices.Output.AddErrorLine(String.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
						((IOutputTargetPlus)CommonServices.Output).AddErrorLine(e);
					}

				}
			}
			finally
			{ 
				if (iterator != null)
				{ 
					iterator.Dispose();
				}

			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddGarroTixObjects(MenuLevel currentNode)
		{
			List<GarroTixInstance> instances = GarroTixCache.AllInstances(BaseElement.Instance.Model);
			Jalnora.Architecture.Common.Objects.Module baseModule = (Jalnora.Architecture.Common.Objects.Module)currentNode.GetBaseModule();
			CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances); 
			foreach (GarroTixInstance instance in instances)
			{ 
				// Whole GarroTix instances whose module is outside the base subtree are skipped
				// before their transactions are read.
				if (InsideModule(instance.Module, baseModule))
				{ 
					foreach (TransactionElement transaction in instance.Transactions)
					{ 
						foreach (WorkWithElement workWith in transaction.WorkWiths)
						{ 
							if (workWith.IncludeInMenu)
							{ 
								// The work-with name is looked up as a web panel in the GarroTix
								// instance's module; a missing panel is silently skipped.
								WebPanel webPanel = WorkWithToWebPanel(BaseElement.Instance.Model, instance.Module, workWith.Name);
								if (webPanel == null)
								{ 
									continue;
								}
								// maybe its duplicated
								if (_allObjects.Contains(webPanel))
								{ 
									continue;
								}
								AddObjectToMenu(BaseElement.Instance.Model, currentNode, webPanel);
							}
						}
					}
				}
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void RemoveScanObjects()
		{
			_currentObjectRemoved = 0;
			IEnumerator <WebObjectElement> iterator = _ScanObjects.GetEnumerator();
			try
			{ 
				while (iterator.MoveNext())
				{ 
					WebObjectElement scanObject = iterator.Current;
					// Only scanned entries whose IncludeInMenu now returns false are removed from
					// their parent level.
					if (!scanObject.IncludeInMenu())
					{ 
						MenuLevel child = scanObject.Parent as MenuLevel;
						CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuRemovingWP, scanObject.GxobjectName));
						_currentObjectRemoved = _currentObjectRemoved + 1;
						child.RemoveWebObject(scanObject);
					}
				}
			}
			finally
			{ 
				if (iterator != null)
				{ 
					iterator.Dispose();
				}

			}
			// The summary line reports either that no panel was removed or the number removed.
			if (_currentObjectRemoved == 0)
			{ 
				CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
			} 
			else
			{ 
				CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private WebPanel WorkWithToWebPanel(KBModel model, Jalnora.Architecture.Common.Objects.Module module, string objectName)
		{
			return WebPanel.Get(model, new QualifiedName(module, objectName));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Jalnora.Architecture.Common.Objects.Module module, string objectName)
		{
			// Resolves the name in the given module and does nothing when no such web panel
			// exists.
			WebPanel webPanel = WebPanel.Get(model, new QualifiedName(module, objectName));
			if (webPanel != null)
			{ 
				AddObjectToMenu(model, menuLevel, webPanel);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddWebPanelMessage(WebPanel webPanel)
		{
			CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
		{
			// Panels in the root module need no submenu path and go straight onto the given level.
			if (webPanel.Module.IsRoot)
			{ 
				AddWebPanelMessage(webPanel);
				level.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
				return;
			}
			MenuLevel current = level;
			// Example: with instance module B and a panel in B/X/Y, the stack holds Y then X
			// pushed, so foreach visits X first, then Y, descending one submenu per module.
			Stack <Jalnora.Architecture.Common.Objects.Module> paths = GetModulePath(webPanel.Module, BaseElement.Instance.Module);
			foreach (Jalnora.Architecture.Common.Objects.Module module in paths)
			{ 
				SubMenuElement subMenu = null;
				if (current.SubMenus() != null)
				{ 
					// Existing submenus are matched by their Code against the module name.
					subMenu = current.SubMenus().Find(delegate (SubMenuElement subMenuElement)
						{ 
							return subMenuElement.Code == module.Name;
						})
					;
				}
				if (subMenu == null)
				{ 
					// If the code exists elsewhere in the menu as snapshotted at the start of
					// Exec, no submenu is created here and the panel is not added at all.
					if (_allSubMenuCodes.Contains(module.Name))
					{ 
						return;
					}
					// Creating the submenu also counts it and makes it the level for the next
					// module on the path.
					current = AddSubMenuToMenu(current, module.Name);
				} 
				else
				{ 
					current = subMenu;
				}
			}

			// The panel is placed on the deepest level reached, or on the given level when the
			// path is empty.
			if (current != null)
			{ 
				AddWebPanelMessage(webPanel);
				current.AddWebObjectByScan(webPanel);
				_currentObjectAdded++;
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddSubMenuMessage(string subMenu)
		{
			CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
		{
			AddSubMenuMessage(p);
			_currentSubMenuAdded++;
			// The created element is cast to MenuLevel so that the path walk can descend into it.
			return (MenuLevel)level.AddSubMenuByScan(p);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Stack <Jalnora.Architecture.Common.Objects.Module> GetModulePath(Jalnora.Architecture.Common.Objects.Module module, Jalnora.Architecture.Common.Objects.Module baseModule)
		{
			Stack <Jalnora.Architecture.Common.Objects.Module> stack = new Stack<Jalnora.Architecture.Common.Objects.Module>();
			// Root and base modules yield an empty path, meaning the panel belongs directly on the
			// level.
			if (module.IsRoot)
			{ 
				return stack;
			}
			if (baseModule == module)
			{ 
				return stack;
			}
			// A cached path returns the same stack object; callers only enumerate it, which does
			// not pop its items.
			if (_moduleCache.ContainsKey(module.Guid))
			{ 
				return _moduleCache[module.Guid];
			}
			// The panel's own module is pushed first, then its ancestors, so the module nearest
			// the base ends on top.
			stack.Push(module);
			GetModulePath(module.Module, baseModule, stack);
			_moduleCache.Add(module.Guid, stack);
			return stack;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void GetModulePath(Jalnora.Architecture.Common.Objects.Module module, Jalnora.Architecture.Common.Objects.Module baseModule, Stack <Jalnora.Architecture.Common.Objects.Module> stack)
		{
			// Recursion stops at the root or at the base module, whichever comes first; the base
			// itself is never pushed.
			if (!module.IsRoot && (module != baseModule))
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
			{ 
				return false;
			}
			if (module.Guid == baseModule.Guid)
			{ 
				return true;
			} 
			else if (_moduleCache.ContainsKey(module.Guid)) 
			{ 
				return true;
			}
			else if (module.IsRoot)
			{ 
				return false;
			}
			// Otherwise it climbs one parent at a time until it reaches the base module's Guid
			// (inside) or the root (outside).
			return InsideModule(module.Module, baseModule);
		}

		public override string Text
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{ 
				// The caption is read from the resource messages.
				return Messages.FendaVioScanMenuCaption;
			}
		}

	}
}
