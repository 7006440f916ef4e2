/*
 * Scans the knowledge base for web panels that sit under a menu level's base module, brings the
 * menu in line with them, and logs each step to the output window. Exec resets the per-run
 * counters and the module cache and loads the pattern instance. It then drops scanned entries
 * whose IncludeInMenu() is false, and adds work-with panels from GarroTix instances and then
 * panels built by the web panel designer. Finally it saves the instance and prints the totals.
 * Both adding passes go through AddObjectToMenu, which rebuilds the panel's module nesting below
 * the base module as submenus, using GetModulePath and InsideModule over the shared _moduleCache.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;
using LanviRa.Utils;


namespace SELDAZO.Patterns.FendaVio.Editor
{
  internal partial class CommandScanMenu: PatternEditorCommand
  {
    public override string Text
    {
      get { return Messages.FendaVioScanMenuCaption; }
    }

    public override System.Drawing.Image Image
    {
      get { return Icons.Prompt.ToBitmap(); }
    }

      [MethodImpl(MethodImplOptions.NoInlining)]
   
    public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
    {
      var output = CommonServices.Output;
      output.Clear();
      // The counters and the module cache are fields shared by the helper methods, so they are
      // reset on every run; otherwise totals and cached module paths from an earlier scan would
      // carry into this one.
      _currentObjectAdded = 0;
      _currentObjectRemoved = 0;
      _currentSubMenuAdded = 0;
      _moduleCache = new Dictionary<Guid, Stack<Module>>();

      FendaVioInstance instance = FendaVioInstance.FastLoad(this.BaseElement.Instance as PatternInstance);
      // _allObjects lets both adding passes skip panels already in the menu, and _allSubMenuCodes
      // lets AddObjectToMenu refuse to create a submenu whose code is already used elsewhere.
      _allObjects = instance.GetAllWebObjects();
      _allSubMenuCodes = instance.GetAllSubMenuCodes();
      MenuLevel menu = instance.GetElement<MenuLevel>(this.BaseElement);
      _ScanObjects = menu.GetScanObjects();

      output.StartSection(Messages.FendaVioScanMenuSection);

      output.StartSection(Messages.FendaVioScanMenuObjectsToRemove);
      RemoveScanObjects();
      output.EndSection(Messages.FendaVioScanMenuObjectsToRemove, true);

      // AddGarroTixObjects opens the GarroTix section itself, and it is closed here after its
      // count is captured; the counter is then reset so the designer pass reports only its own
      // additions.
      AddGarroTixObjects(menu);
      int esAdded = _currentObjectAdded;
      _currentObjectAdded = 0;
      output.EndSection(Messages.FendaVioScanMenuEsInstances, true);

      output.StartSection(Messages.FendaVioScanMenuPELRETECObjects);
      AddWebPanelDesignerObjects(menu);
      int pelretecAdded = _currentObjectAdded;
      output.EndSection(Messages.FendaVioScanMenuPELRETECObjects, true);

      // Changes made to the loaded instance are written back only here, after removal and both
      // adding passes.
      instance.SaveTo(this.BaseElement.Instance as PatternInstance);

      output.AddLine(String.Format(Messages.FendaVioScanMenuWPRemoved, _currentObjectRemoved));
      output.AddLine(String.Format(Messages.FendaVioScanMenuESAdded, esAdded));
      output.AddLine(String.Format(Messages.FendaVioScanMenuPELRETECAdded, pelretecAdded));
      output.AddLine(String.Format(Messages.FendaVioScanMenuSubmenuAdded, _currentSubMenuAdded));

      output.EndSection(Messages.FendaVioScanMenuSection, true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
   
    private void AddWebPanelDesignerObjects(MenuLevel currentNode)
    {
      Module baseModule = currentNode.GetBaseModule();

      // A progress line is printed when ten panels in a row have been examined without an
      // addition, because adding a panel also restarts the count.
      int metricsSubmenuValue = 10;

      int count = 0;

      foreach (KBObject kbObj in FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, this.BaseElement.Instance.Model))
      {
        WebPanel webPanel = (WebPanel)kbObj;

        // A failure on one panel is logged with its name and the exception, and the loop goes on
        // with the next panel.
        try
        {
          count++;
          if (count == metricsSubmenuValue)
          {
            count = 0;
            CommonServices.Output.AddLine(Messages.FendaVioScanMenuAnalizingWP);
          }

          if (!InsideModule(webPanel.Module, baseModule))
            continue;

          if (_allObjects.Contains(webPanel)) continue;

          FormDesignerPart partWeb = webPanel.Parts.Get<FormDesignerPart>();
          if (partWeb != null)
          {
            // Only panels whose designer root is a WebFormNode flagged IncludeInMenu are added; a
            // panel without a FormDesignerPart is skipped without a message.
            if ((partWeb.RootElement as WebFormNode) == null)
              continue;
            if (!(partWeb.RootElement as WebFormNode).IncludeInMenu)
              continue;

            count = 0;
            AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, webPanel); 
          }
        }
        catch (Exception ex)
        {
          CommonServices.Output.AddErrorLine(String.Format(Messages.FendaVioScanMenuErrorProcessingWP, webPanel.Name));
          ((IOutputTargetPlus)CommonServices.Output).AddErrorLine(ex);
        }
      }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
   
    private void AddGarroTixObjects(MenuLevel currentNode)
    {
      WebPanel webPanel;
      List<GarmeLin.GarroTix.GarroTixInstance> esInstances = GarmeLin.GarroTix.GarroTixCache.AllInstances(this.BaseElement.Instance.Model);
      Module baseModule = currentNode.GetBaseModule();

      CommonServices.Output.StartSection(Messages.FendaVioScanMenuEsInstances);

      foreach (GarroTixInstance instance in esInstances)
      {


        // Only instances whose module is the menu's base module or lies below it are considered.
        if (InsideModule(instance.Module, baseModule))
        {
          foreach (TransactionElement transaction in instance.Transactions)
          {
            foreach (WorkWithElement workwith in transaction.WorkWiths)
            {
              if (!workwith.IncludeInMenu)
                continue;
              // The work-with panel is looked up by the element's name in the instance's own
              // module; a null result skips the element.
              webPanel = WorkWithToWebPanel(this.BaseElement.Instance.Model, instance.Module, workwith.Name);
              if (webPanel == null)
                continue;
              if (_allObjects.Contains(webPanel)) continue;
              AddObjectToMenu(this.BaseElement.Instance.Model, currentNode, webPanel);

            }
          }
        }
      }
    }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveScanObjects()
    {
      // An entry is removed from its parent MenuLevel when IncludeInMenu() is false; the count
      // feeds both the message below and the total that Exec prints.
      _currentObjectRemoved = 0;
      foreach (WebObjectElement el in _ScanObjects)
      {
        if (!el.IncludeInMenu())
        {
          MenuLevel menu = el.Parent as MenuLevel;
          CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuRemovingWP, el.GxobjectName));
          _currentObjectRemoved++;
          menu.RemoveWebObject(el);
        }
      }
        if (_currentObjectRemoved == 0)
        {
            CommonServices.Output.AddLine(Messages.FendaVioScanMenuNoWPRemoved);
        }
        else
        {
            CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuNWPRemoved, _currentObjectRemoved.ToString()));
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]   
    private WebPanel WorkWithToWebPanel(KBModel model, Module module, string objectName)
    {
      // Callers treat a null result as meaning there is no such panel.
      return (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]   
    private void AddObjectToMenu(KBModel model,MenuLevel menuLevel, Module module, string objectName)
    {
      // Same lookup as WorkWithToWebPanel, but the panel is added when found and nothing happens
      // otherwise.
      WebPanel webPanel = (WebPanel)WebPanel.Get(model, new QualifiedName(module, objectName));
      if (webPanel != null)
        AddObjectToMenu(model, menuLevel, webPanel);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
   
    private void AddWebPanelMessage(WebPanel webPanel)
    {
      CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuAddingWP, webPanel.Name));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
   
    private void AddObjectToMenu(KBModel model, MenuLevel level,  WebPanel webPanel)
    {
      // Panels in the root module go straight into the given level, with no submenus.
      if (webPanel.Module.IsRoot)
      {
        _currentObjectAdded++;
        AddWebPanelMessage(webPanel);
        level.AddWebObjectByScan(webPanel);
        return;
      }
      Stack<Module> stack;
      MenuLevel subMenu;

      // Example: with base module A and a panel in A.B.C, the stack holds B on top and then C, so
      // the loop finds or creates submenu B under the level, then C under B, and adds the panel to
      // C.
      stack = GetModulePath(webPanel.Module, level.GetBaseModule());
      subMenu = level;
      foreach (Module module in stack)
      {
        SubMenuElement temp = null;
        if (subMenu.SubMenus() != null)
        {
          temp = subMenu.SubMenus().Find(subMenuElement => subMenuElement.Code == module.Name);
        }

        if (temp != null)
        {
          subMenu = temp;
          continue;
        }

        // When the current level has no submenu with this code but the code is used elsewhere in
        // the menu, the panel is not added at all, so the scan never creates a duplicate submenu
        // code.
        if (_allSubMenuCodes.Contains(module.Name))
          return;

        subMenu = AddSubMenuToMenu(subMenu, module.Name);
      }
      if (subMenu != null)
      {
        _currentObjectAdded++;
        AddWebPanelMessage(webPanel);
        subMenu.AddWebObjectByScan(webPanel);
      }

    }
    private void AddSubMenuMessage(string subMenu)
    {
      CommonServices.Output.AddLine(String.Format(Messages.FendaVioScanMenuAddingSubMenu, subMenu));
    }
        [MethodImpl(MethodImplOptions.NoInlining)]
   
    private MenuLevel AddSubMenuToMenu(MenuLevel level, string p)
    {
      AddSubMenuMessage(p);
      _currentSubMenuAdded++;
      return level.AddSubMenuByScan(p);
    }


    /// <summary>
    /// Returns the modules from the given module up to, but not including, the base module or the
    /// root, with the outermost on top. Results are cached by module Guid and the same Stack is
    /// returned on every hit; enumerating with foreach does not pop it, so reuse keeps its
    /// contents. The key is the module alone, and within one Exec every call passes the same menu's
    /// base module.
    /// </summary>
    Stack<Module> GetModulePath(Module module, Module baseModule)
    {
      Stack<Module> stack = new Stack<Module>();
      if (module.IsRoot)
        return stack;
      if (baseModule == module)
        return stack;
      if (_moduleCache.ContainsKey(module.Guid))
        return _moduleCache[module.Guid];
      stack.Push(module);
      GetModulePath(module.Module, baseModule, stack);
      _moduleCache.Add(module.Guid, stack);
      return stack;

    }

    void GetModulePath(Module module, Module baseModule, Stack<Module> stack)
    {
      // Pushes each ancestor in turn until it reaches the root or the base module.
      if (!module.IsRoot && module != baseModule)
      {
        stack.Push(module);
        GetModulePath(module.Module, baseModule, stack);
      }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
   
    private bool InsideModule(Module module, Module baseModule)
    {
      // Walks up the parent modules until it meets the base module by Guid (true) or the root
      // (false). A module already in _moduleCache counts as inside, because in this class paths
      // are computed only for panels whose module has already passed this check.
      if (module.Guid == baseModule.Guid)
        return true;
      if (_moduleCache.ContainsKey(module.Guid))
        return true;
      if (module.IsRoot)
        return false;
      return InsideModule(module.Module, baseModule);
    }
  }
}
