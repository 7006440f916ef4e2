/*
 * Synchronises the current pattern menu level with the knowledge base by removing scanned entries
 * no longer flagged for the menu and adding web panels that are flagged. Panels come from two
 * sources: work-with panels listed in GarroTix instances and web panels built with the web panel
 * designer. Only panels in the level's base module or below are considered, and panels already
 * known to the instance are skipped. A panel in a nested module is placed under submenus named
 * after each module between the instance module and the panel's module, and missing submenus are
 * created. Exec resets the shared counters and the module-path cache, loads the instance once,
 * runs removal and then the two add passes, saves the instance and prints the totals.
 */
namespace SELDAZO.Patterns.FendaVio.Editor
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using Artech.Architecture.Common;
    using Artech.Architecture.Common.Collections;
    using Artech.Architecture.Common.Helpers;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Properties;
    using Artech.Architecture.Common.Services;
    using Artech.Common.Framework.Commands;
    using Artech.Common.Helpers;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Artech.Packages.Patterns.Custom;
    using Artech.Packages.Patterns.Objects;
    using GarmeLin.GarroTix;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
    using LanviRa.Utils;
    using LanviRa.Resources;

    internal partial class CommandScanMenu : PatternEditorCommand
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Exec(CommandData cmdData)
        {
            IOutputTarget output = CommonServices.Output;
            output.Clear();
            // Counters are fields because the helper methods increment them, so they must be
            // zeroed before each run or totals from an earlier run would carry over.
            this._currentObjectAdded = 0;
            this._currentObjectRemoved = 0;
            this._currentSubMenuAdded = 0;
            // A fresh cache per run; InsideModule and GetModulePath both read it, so paths from an
            // earlier run must not leak in.
            this._moduleCache = new Dictionary<Guid, Stack<Module>>();
            // All menu changes below are made through elements of this loaded instance and only
            // persist through the SaveTo call after both add passes.
            FendaVioInstance instance = FendaVioInstance.FastLoad(this.BaseElement.Instance as PatternInstance);
            // Both sets are read once here, before any additions: _allObjects lets the add passes
            // skip panels already in the menu, and _allSubMenuCodes stops AddObjectToMenu from
            // creating a submenu whose code already exists.
            this._allObjects = instance.GetAllWebObjects();
            this._allSubMenuCodes = instance.GetAllSubMenuCodes();
            MenuLevel currentNode = instance.GetElement<MenuLevel>(this.BaseElement);
            this._ScanObjects = currentNode.GetScanObjects();

            output.StartSection((string) LanviRa.Resources.Messages.FendaVioScanMenuSection);
            output.StartSection((string) LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove);
            // Removal runs before the add passes, so the removal count reflects only entries that
            // were already present before this run.
            this.RemoveScanObjects();
            output.EndSection((string) LanviRa.Resources.Messages.FendaVioScanMenuObjectsToRemove, true);

            // The entity services section is opened inside AddGarroTixObjects and closed
            // here.
            this.AddGarroTixObjects(currentNode);
            // The GarroTix count is kept locally and the field is zeroed, so the designer pass
            // that follows starts its own count from zero.
            int currentObjectAdded = this._currentObjectAdded;
            this._currentObjectAdded = 0;
            output.EndSection((string) LanviRa.Resources.Messages.FendaVioScanMenuEsInstances, true);

            output.StartSection((string) LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects);
            this.AddWebPanelDesignerObjects(currentNode);
            // This count needs no reset because Exec reads it last and zeroes it on its next run.
            int currentObjectAdded2 = this._currentObjectAdded;
            output.EndSection((string) LanviRa.Resources.Messages.FendaVioScanMenuPELRETECObjects, true);

            // Saved before the summary lines, so the totals printed describe changes that are
            // already stored.
            instance.SaveTo(this.BaseElement.Instance as PatternInstance);

            output.AddLine(string.Format((string) LanviRa.Resources.Messages.FendaVioScanMenuWPRemoved, this._currentObjectRemoved));
            output.AddLine(string.Format((string) LanviRa.Resources.Messages.FendaVioScanMenuESAdded, currentObjectAdded));
            output.AddLine(string.Format((string) LanviRa.Resources.Messages.FendaVioScanMenuPELRETECAdded, currentObjectAdded2));
            output.AddLine(string.Format((string) LanviRa.Resources.Messages.FendaVioScanMenuSubmenuAdded, this._currentSubMenuAdded));
            output.EndSection((string) LanviRa.Resources.Messages.FendaVioScanMenuSection, true);
        }

        public override string Text
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (string) LanviRa.Resources.Messages.FendaVioScanMenuCaption;
            }
        }

        public override System.Drawing.Image Image
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return LanviRa.Resources.Icons.Prompt.ToBitmap();
            }
        }

        #region Methods

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddWebPanelDesignerObjects(MenuLevel currentNode)
        {
            Module myModule = currentNode.GetBaseModule();
            // Progress counter: a progress line is printed after ten panels in a row are examined
            // without a message or an addition. For example, if panels 1 to 9 are skipped, the
            // 10th prints the line; if the 5th is added, the count restarts there.
            int step = 10;
            int added = 0;
            KBModel model = this.BaseElement.Instance.Model;

            using (IEnumerator<KBObject> webPanelEnumerator = FormDesignerPart.GetObjects(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, model).GetEnumerator())
            {
                while (webPanelEnumerator.MoveNext())
                {
                    WebPanel current = (WebPanel)webPanelEnumerator.Current;
                    try
                    {
                        added++;
                        if (added == step)
                        {
                            added = 0;
                            CommonServices.Output.AddLine((string) LanviRa.Resources.Messages.FendaVioScanMenuAnalizingWP);
                        }

                        if (!InsideModule(current.Module, myModule))
                            continue;

                        if (_allObjects.Contains(current))
                            continue;

                        FormDesignerPart tmpPart = current.Parts.Get<FormDesignerPart>();
                        if (tmpPart == null)
                            continue;

                        WebFormNode rootNode = tmpPart.RootElement as WebFormNode;
                        if (rootNode == null || !rootNode.IncludeInMenu)
                            continue;

                        // Resetting here means progress lines appear only during long stretches
                        // with no additions.
                        added = 0;
                        AddObjectToMenu(model, currentNode, current);
                    }
                    catch (System.Exception ex)
                    {
                        // A failure on one panel is logged with its name and exception, and the
                        // loop moves on to the next panel.
                        CommonServices.Output.AddErrorLine(string.Format((string) LanviRa.Resources.Messages.FendaVioScanMenuErrorProcessingWP, current.Name));
                        ((IOutputTargetPlus)CommonServices.Output).AddErrorLine(ex);
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddGarroTixObjects(MenuLevel currentNode)
        {
            KBModel model = this.BaseElement.Instance.Model;
            var entityservices = GarroTixCache.AllInstances(model);
            Module myModule = currentNode.GetBaseModule();
            // Exec closes this section, so the section boundaries stay balanced only when Exec
            // calls this method.
            CommonServices.Output.StartSection((string) LanviRa.Resources.Messages.FendaVioScanMenuEsInstances);
            foreach (GarroTixInstance es in entityservices)
            {
                if (InsideModule(es.Module, myModule))
                {
                    foreach (global::GarmeLin.GarroTix.TransactionElement transaction in es.Transactions)
                    {
                        foreach (global::GarmeLin.GarroTix.WorkWithElement workWithElement in transaction.WorkWiths)
                        {
                            if (workWithElement.IncludeInMenu)
                            {
                                // A null result means no web panel with that name exists in the
                                // module, and the element is skipped silently.
                                WebPanel workWith = WorkWithToWebPanel(model, es.Module, workWithElement.Name);
                                if (workWith != null)
                                {
                                    if (!this._allObjects.Contains(workWith))
                                    {
                                        AddObjectToMenu(model, currentNode, workWith);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RemoveScanObjects()
        {
            this._currentObjectRemoved = 0;
            using (IEnumerator<WebObjectElement> enumerator = this._ScanObjects.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    WebObjectElement webObject = enumerator.Current;
                    if (!webObject.IncludeInMenu())
                    {
                        // The parent is taken as a MenuLevel because removal is done through the
                        // level that holds the entry, not through the entry itself.
                        MenuLevel webPanel = webObject.Parent as MenuLevel;
                        CommonServices.Output.AddLine(string.Format((string) LanviRa.Resources.Messages.FendaVioScanMenuRemovingWP, webObject.GxobjectName));
                        this._currentObjectRemoved++;
                        webPanel.RemoveWebObject(webObject);
                    }
                }
            }
            if (this._currentObjectRemoved != 0)
            {
                CommonServices.Output.AddLine(string.Format((string) LanviRa.Resources.Messages.FendaVioScanMenuNWPRemoved, this._currentObjectRemoved.ToString()));
            }
            else
            {
                CommonServices.Output.AddLine((string) LanviRa.Resources.Messages.FendaVioScanMenuNoWPRemoved);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Jalnora.Genexus.Common.Objects.WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
        {
            return (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddObjectToMenu(KBModel model, MenuLevel menuLevel, Module module, string objectName)
        {
            WebPanel webPanel = (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
            if (webPanel != null)
            {
                AddObjectToMenu(model, menuLevel, webPanel);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddWebPanelMessage(WebPanel webPanel)
        {
            CommonServices.Output.AddLine(string.Format((string) LanviRa.Resources.Messages.FendaVioScanMenuAddingWP, webPanel.Name));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddObjectToMenu(KBModel model, MenuLevel level, WebPanel webPanel)
        {
            if (webPanel.Module.IsRoot)
            {
                AddWebPanelMessage(webPanel);
                level.AddWebObjectByScan(webPanel);
                this._currentObjectAdded++;
                return;
            }

            MenuLevel level2 = level;
            // The path comes out outermost first. For a panel in module B inside module A, under
            // the instance module, the path is A and then B, so the panel lands in the A submenu
            // and then in B.
            foreach (Module module in this.GetModulePath(webPanel.Module, this.BaseElement.Instance.Module))
            {
                MenuLevel subMenu = null;
                if (level2.SubMenus() != null)
                {
                    subMenu = level2.SubMenus().Find(delegate(SubMenuElement subMenuElement) { return subMenuElement.Code == module.Name; });
                }

                if (subMenu != null)
                {
                    level2 = subMenu;
                }
                else if (!this._allSubMenuCodes.Contains(module.Name))
                {
                    level2 = this.AddSubMenuToMenu(level2, module.Name);
                }
                else
                {
                    return;
                }
            }

            // When the panel's module is the instance module itself, the path is empty and the
            // panel is added directly to the starting level.
            if (level2 != null)
            {
                AddWebPanelMessage(webPanel);
                level2.AddWebObjectByScan(webPanel);
                this._currentObjectAdded++;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddSubMenuMessage(string subMenu)
        {
            CommonServices.Output.AddLine(string.Format((string) LanviRa.Resources.Messages.FendaVioScanMenuAddingSubMenu, subMenu));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
        {
            AddSubMenuMessage(p);
            this._currentSubMenuAdded++;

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
            if (this._moduleCache.ContainsKey(module.Guid))
            {
                return this._moduleCache[module.Guid];
            }
            stack.Push(module);
            this.GetModulePath(module.Module, baseModule, stack);
            this._moduleCache.Add(module.Guid, stack);
            return stack;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
        {
            if (!module.IsRoot && (module != baseModule))
            {
                stack.Push(module);
                this.GetModulePath(module.Module, baseModule, stack);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool InsideModule(Module module, Module baseModule)
        {
            if (module.Guid == baseModule.Guid)
            {
                return true;
            }
            if (this._moduleCache.ContainsKey(module.Guid))
            {
                return true;
            }
            if (module.IsRoot)
            {
                return false;
            }
            return this.InsideModule(module.Module, baseModule);
        }
        #endregion
    }
}
